/*
 * Asset holding world clock settings: start hour, day length in clock units, and a TimeSpeed
 * multiplier.
 */
using UnityEngine;

namespace Other.ScriptableObject
{
    [CreateAssetMenu(menuName = "Survival/Time", fileName = "WorldTime")]
    public class WorldTime : UnityEngine.ScriptableObject
    {
        [SerializeField] private int _startHour = 7;
        /// <summary>
        /// Day length that WorldTimeManager and Sun both divide by.
        /// </summary>
        [SerializeField] private int _minutesInDay = 7;
        public float TimeSpeed = 1f;

        public int StartHour => _startHour;
        public int MinutesInDay => _minutesInDay;
    }
}
