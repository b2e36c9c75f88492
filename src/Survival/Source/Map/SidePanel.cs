/*
 * Map side panel with settings and back buttons and a row of social buttons. Construct spawns one
 * SocialButton under the container for each settings entry, Listen wires the callbacks into all of
 * them, and Unlisten clears them. Message and SetBack switch on the message animator and show or
 * hide the back button.
 */
using System;
using System.Collections.Generic;
using Acme.Gui.Abstractions;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Map
{
    public class SidePanel : AbstractPanel
    {
        [SerializeField] private Button _settings;
        [SerializeField] private Button _back;
        [SerializeField] private Animator _message;
        [SerializeField] private SocialButton _prefab;
        [SerializeField] private Transform _container;
        private readonly List<SocialButton> _socials = new List<SocialButton>();

        /// <summary>
        /// Buttons are appended to _socials and never removed here.
        /// </summary>
        public void Construct(List<SocialButton.Settings> list)
        {
            foreach (var settings in list)
            {
                var button = Instantiate(_prefab, _container, false);
                button.Set(settings);
                _socials.Add(button);
            }
        }
        
        public void Listen(Action onSettings, Action onBack, Action<SocialButton.Settings> onSocial)
        {
            // Invoke is read when Listen runs, so later changes to the passed delegates have no
            // effect.
            _settings.onClick.AddListener(onSettings.Invoke);
            _back.onClick.AddListener(onBack.Invoke);

            foreach (var social in _socials)
            {
                social.Listen(onSocial);
            }
        }

        public override void Unlisten()
        {
            // RemoveAllListeners also drops any listeners added to these buttons elsewhere, not
            // only the ones added in Listen.
            _settings.onClick.RemoveAllListeners();
            _back.onClick.RemoveAllListeners();

            foreach (var social in _socials)
            {
                social.Unlisten();
            }
        }

        public void Message()
        {
            // Only switches the animator on, and nothing in this class turns it off again.
            _message.enabled = true;
        }

        public void SetBack(bool value)
        {
            _back.gameObject.SetActive(value);
        }
    }
}
