/*
 * Forwards damage to two screen effects and scales the integer amount by one tenth, so 25 damage
 * gives an intensity of 2.5. Zone damage also passes its position vector.
 */
using UnityEngine;
using Acme.Gui.Abstractions;
using Survival.Widgets;

namespace Survival.Views.Panels
{
    public class UIHudDamagePanel : AbstractPanel
    {
        [SerializeField]
        private UIAlphaDecaying _damageScreen;

        [SerializeField]
        private UIZoneDamage _zoneDamage;

        public void OnDamage(int amount)
        {
            _damageScreen.Act((float)amount / 10);
        }

        public void OnDamageZone(int amount, Vector3 damage)
        {
            _zoneDamage.Act((float)amount / 10, damage);
        }
    }
}
