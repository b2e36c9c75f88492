/*
 * Health alert window that shows a health number and offers close and open-inventory buttons wired
 * to caller actions.
 */
using System;
using Acme.Gui.Abstractions;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Views.UIView
{
    public class UIHpAlertView : AbstractWindowPrefab
    {
        [SerializeField] private UISimpleButton _close;
        [SerializeField] private UISimpleButton _inventory;
        [SerializeField] private Text _hpText;

        public void Listen(Action onClose, Action onInventory)
        {
            _close.Listen(onClose);
            _inventory.Listen(onInventory); 
        }

        public override void Unlisten()
        {
            _close.Unlisten();
            _inventory.Unlisten();
        }

        public void SetHp(int count)
        {
            _hpText.text = count.ToString();
        }
    }
}
