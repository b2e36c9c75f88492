/*
 * Zenject signal carrying a ThingType and a Vector3 aliased to Unity's type.
 */
using Things.Models;
using Zenject;
using Vector3 = UnityEngine.Vector3;

namespace Things
{
    public static partial class Signals
    {
        public class OnPickUp : Signal<ThingType, Vector3, OnPickUp>
        {
        }
    }

}
