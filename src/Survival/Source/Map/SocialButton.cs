/*
 * One social link button. Set gives it an icon and its settings, Listen stores a callback and
 * hooks the click, and a click passes the stored settings to that callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Map
{
    public class SocialButton : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Button _button;

        private Settings _settings;
        private Action<Settings> _callback;

        public void Set(Settings settings)
        {
            _icon.sprite = settings.Icon;
            _settings = settings;
        }

        public void Listen(Action<Settings> callback)
        {
            _callback = callback;
            _button.onClick.AddListener(OnClick);
        }

        public void Unlisten()
        {
            _button.onClick.RemoveAllListeners();
            _callback = null;
        }

        private void OnClick()
        {
            // A click before Set or after Unlisten does nothing.
            if(_settings != null && _callback != null)
            {
                _callback.Invoke(_settings);
            }
        }
        
        [Serializable]
        public class Settings
        {
            /// <summary>
            /// SidePanelManager matches Id against localized text and logs it, and it opens Url.
            /// </summary>
            public string Id;
            public string Url;
            public Sprite Icon;
        }
    }
}
