/*
 * Asset holding all quest definitions; Get finds one by uid, returns null when none matches, and
 * throws through SingleOrDefault if two share a uid.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace Quests
{
    [CreateAssetMenu(menuName = "Quests/QuestsDatabase", fileName = "QuestsDatabase")]
    public class QuestsDatabase : ScriptableObject
    {
        [FormerlySerializedAs("_quests")] [SerializeField] private Quest[] _quests;

        public Quest[] GetAll() => _quests;

        public Quest Get(string uid)
        {
            return _quests.SingleOrDefault(f => f.Uid == uid);
        }
    }
}
