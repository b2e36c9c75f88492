/*
 * Drives a HUD panel built from a fixed, serialized pool of quest buttons. A quest is shown by
 * taking the first inactive button and freed by hiding the button whose Uid matches. Listen wires
 * every button's click to report its Uid, and stores a callback that runs each time the panel is
 * enabled.
 */
using System;
using System.Linq;
using Acme.Gui.Abstractions;
using JetBrains.Annotations;
using Survival.Widgets;
using UnityEngine;

namespace Survival.Views
{
    // ReSharper disable once ClassNeverInstantiated.Global
    [UsedImplicitly]
    public class UIHudQuestPanel : AbstractPanel
    {
        [SerializeField] private UIQuestButton[] _buttons;

        private Action _onActive;

        public void Add(string uid, Sprite icon)
        {
            // If every button is already active, First throws, so the size of the serialized array
            // caps how many quests can be shown at once.
            var availableButton = _buttons.First(x => !x.gameObject.activeInHierarchy);
            availableButton.Show(uid, icon);
            availableButton.Highlight();
        }

        public void Remove(string uid)
        {
            var availableButton = _buttons.First(x => x.Uid == uid);
            availableButton.Hide();
        }

        public void Highlight(string uid)
        {
            var availableButton = _buttons.First(x => x != null && x.Uid == uid);
        }

        public void Shade(string uid)
        {
            var availableButton = _buttons.First(x =>  x.Uid == uid);
            availableButton.Shade();
        }

        public void Listen(Action<string> onClick, Action onActive)
        {
            _onActive = onActive;
            foreach (var button in _buttons)
            {
                // The Uid is read at click time, not here, so a reused button reports the quest it
                // currently shows.
                var currentButton = button;
                button.Listen(() => onClick(currentButton.Uid));
            }
        }

        public override void Unlisten()
        {
            foreach (var button in _buttons)
            {
                if (button)
                    button.Unlisten();
            }
        }

        private void OnEnable()
        {
            if (_onActive != null)
                _onActive();
        }
    }
}
