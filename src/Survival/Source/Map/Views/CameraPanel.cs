/*
 * Camera control panel. Init stores the player and the touchpad on the same object, Listen
 * connects the zoom-out button and starts touch panning, and Unlisten reverses both. While
 * panning, touchpad x drives the player's Pitch and y drives its Yaw.
 */
using System.Collections.Generic;
using Acme.Gui.Abstractions;
using Acme.Joys;
using Survival.Widgets.UI.Button;
using Survival.Widgets.UI.Controll;
using TMPro;
using UnityEngine;

namespace Survival.Map
{
    public partial class CameraPanel : AbstractPanel
    {
        [SerializeField] private UISimpleButton _zoomOutButton;

        private List<LocationView> _locations;
        private Acme.Localization.Controllers.LocalizationManager _localization;
        private bool _isPlaying;
        private JoysPlayer _player;
        private UITouchpad PanView;

        private void Start()
        {
            // As first sibling it is drawn before, and so behind, the other UI under the same
            // parent.
            transform.SetAsFirstSibling();
        }
        
        public void Init(JoysPlayer player)
        {
            _player = player;
            // Init must run before Listen, because EnableScroll uses PanView and _player.
            PanView = GetComponent<UITouchpad>();
        }

        public void Listen(System.Action onZoomOut)
        {
            _zoomOutButton.Listen(onZoomOut);
            EnableScroll();          
        }
        
        public override void Unlisten()
        {
            _zoomOutButton.Unlisten();
            DisableScroll();
        }

        public void EnableScroll()
        {
            PanView.Listen(x => _player.Pitch.Value = x, y => _player.Yaw.Value = y);
            // The zoom-out button is hidden while scrolling is enabled and shown again by
            // DisableScroll.
            ActiveZoomButton(false);
        }

        public void DisableScroll()
        {
            PanView.StopMove();
            PanView.Unlisten();
            ActiveZoomButton(true);
        }

        public void ActiveZoomButton(bool active)
        {
            _zoomOutButton.gameObject.SetActive(active);
        }
    }
}
