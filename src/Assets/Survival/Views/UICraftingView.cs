/*
 * Crafting window that routes its close button to a caller's action and places a recipe panel
 * under the main anchor and an info panel under the secondary one.
 */
using System;
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Survival.Widgets.UI.Button;
using UnityEngine;

namespace Survival.Views
{
    public class UICraftingView : AbstractWindowPrefab
    {
        [SerializeField] private UISimpleButton _close;
        [SerializeField] private Transform _main;
        [SerializeField] private Transform _secondary;

        public void Listen(Action onClose)
        {
            _close.Listen(onClose);
        }

        public override void Unlisten()
        {
            _close.Unlisten();
        }
      
        public void AttachRecipes(IPanel panel)
        {
            panel.Attach(_main);
        }
        public void AttachInfo(IPanel panel)
        {
            panel.Attach(_secondary);
        }

        /// <summary>
        /// Detaching goes through the panel itself, so the caller does not have to say which anchor
        /// the panel used.
        /// </summary>
        public void DetachPanel(IPanel panel)
        {
            panel.Detach();
        }
    }
}
