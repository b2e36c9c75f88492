/*
 * Holds at most one click action for a world button. Listen replaces it, Unlisten drops it, and
 * OnClick does nothing when none is set.
 */
using System;
using Survival.Widgets.UI.Button.Interfaces;
using UnityEngine;

namespace Survival.Widgets.UI.Button
{
    public class UIWorldButton : MonoBehaviour, IWorldButton
    {
        private Action _onClick;

        public void Listen(Action onClick)
        {
            _onClick = onClick;
        }

        public void Unlisten()
        {
            _onClick = null;
        }

        public void OnClick()
        {
            _onClick?.Invoke();
        }
    }
}
