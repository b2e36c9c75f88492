/*
 * In-game HUD panel that feeds the move stick and look touchpad into a JoysPlayer's axis values
 * and wires the HUD buttons to caller actions. Awake caches the input widgets, and Listen relies
 * on them. While the tutorial is running, the first look and move touches drive tutorial steps
 * through the TutorialStepDone signal. The panel also shows the power bar, action icon and blink,
 * currency button and timer, and item pickup splash.
 */
using System;
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Acme.Interfaces;
using Acme.Joys;
using DG.Tweening;
using Survival.Signals;
using Survival.Views.PrimitiveView;
using Survival.Views.PrimitiveView.Models;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using Survival.Widgets.UI.Controll;
using Survival.Windows;
using Tutorial;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Survival.Views.UIView
{
    public class UIHudControlsPanel : AbstractPanel
    {
        /// <summary>
        /// Both pads are assigned in Awake from the joystick objects.
        /// </summary>
        public UITouchpad LookTouchpad { get; private set; }
        public UIStick MoveTouchpad { get; private set; }

        [SerializeField] private GameObject _joystickLook;
        [SerializeField] private GameObject _joystickMove;
        [SerializeField] private UISimpleButton _pauseButton;
        [SerializeField] private UISimpleButton _mapButton;
        [SerializeField] private UISimpleButton _backpackButton;
        [SerializeField] private UISimpleButton _craftingButton;
        [SerializeField] private UISimpleButton _actionButton;
        [SerializeField] private Image _actionImage;
        [SerializeField] private UIProgressBarHideable _power;
        [SerializeField] private UITutorialView _tutorialView;
        [Inject] private TutorialStepDone _stepDone;
        [Header("----- Dublon -----")]
        [SerializeField] private Text _dublonTime;
        [SerializeField] private UISimpleButton _buttonDubli;
        [SerializeField] private Animator _animDublonDescr;
        [SerializeField] private SplashView _itemAdd;

        /// <summary>
        /// Kept so OnHideBelt can re-attach the backpack action after detaching it.
        /// </summary>
        private Action _onBackpack;
        private ScreenState _opened;
        /// <summary>
        /// True while OnLookDone is subscribed to the step signal, so it is subscribed only once.
        /// </summary>
        private bool _listenStep;
        private Animator _actionButtonAnimator;
        /// <summary>
        /// Ensures the tutorial hooks are added once even when Listen is called again.
        /// </summary>
        private bool _listenTutorial;

        private void Awake()
        {
            LookTouchpad = _joystickLook.GetComponent<UITouchpad>();
            MoveTouchpad = _joystickMove.GetComponent<UIStick>();
            _actionButtonAnimator = _actionButton.GetComponent<Animator>();
        }

        public void Listen(JoysPlayer player, Action onPause, Action onMap, Action onBackpack, Action onCrafting,
            Action onAction, Action<bool, PointerEventData> onPress, Action onDubli)
        {
            // Stick x and y set Sideways and Straight, and touchpad x and y set Yaw and Pitch.
            MoveTouchpad.Listen(x => player.Sideways.Value = x, y => player.Straight.Value = y);
            LookTouchpad.Listen(x => player.Yaw.Value = x, y => player.Pitch.Value = y);
            _pauseButton.Listen(onPause);
            _mapButton.Listen(onMap);
            _onBackpack = onBackpack;
            _backpackButton.Listen(onBackpack);
            _craftingButton.Listen(onCrafting);
            _actionButton.Listen(onAction, onPress);
            _buttonDubli.Listen(onDubli);

            if (UITutorialView.IsStart && !_listenTutorial)
            {
                _listenTutorial = true;
                ListenTutorial();
            }
        }

        private void ListenTutorial()
        {
            // The move handler is added with +=, leaving other subscribers, while the look handler
            // replaces whatever was assigned.
            MoveTouchpad.OnTouch += OnTouchMove;
            LookTouchpad.OnTouch = OnTouchLook;
            _tutorialView.Listen();
            _tutorialView.StartTutorial();
        }

        /// <summary>
        /// Clearing OnTouch makes this run only on the first look touch, after which the panel
        /// waits for the "Look" step signal.
        /// </summary>
        private void OnTouchLook()
        {
            LookTouchpad.OnTouch = null;
            
            if (!_listenStep)
            {
                _stepDone.Listen(OnLookDone);
                _listenStep = true;
               
            }
        }

        /// <summary>
        /// Unsubscribes only when the reported step is "Look". Any other step leaves the
        /// subscription in place.
        /// </summary>
        private void OnLookDone(string obj)
        {
            if (obj == "Look" && _listenStep)
            {
                _stepDone.Unlisten(OnLookDone);
                _listenStep = false;
            }
        }

        /// <summary>
        /// Unsubscribes after the first move touch. Two seconds later it stops the stick and
        /// reports the "Move" step.
        /// </summary>
        private void OnTouchMove()
        {
            MoveTouchpad.OnTouch -= OnTouchMove;
            DOVirtual.DelayedCall(2f, () =>
            {
                MoveTouchpad.StopMove();
                _stepDone.Fire("Move");
            });
        }

        /// <summary>
        /// Both pads are stopped before they are unlistened through IJoypad on the same objects.
        /// </summary>
        public override void Unlisten()
        {
            LookTouchpad.StopMove();
            MoveTouchpad.StopMove();
            _joystickLook.GetComponent<IJoypad>().Unlisten();
            _joystickMove.GetComponent<IJoypad>().Unlisten();
            _actionButton.Unlisten();
            _pauseButton.Unlisten();
            _mapButton.Unlisten();
            _backpackButton.Unlisten();
            _craftingButton.Unlisten();
            _buttonDubli.Unlisten();
        }

        public void SetDublonButton(bool active)
        {
            _buttonDubli.gameObject.SetActive(active);

            // Making it the first sibling draws it behind the later siblings under the same
            // parent.
            _buttonDubli.transform.SetAsFirstSibling();
        }

        public void SetPower(float amount)
        {
            // The value is clamped to 0..1, so 1.3 shows as full and -0.2 as empty.
            _power.Set(Mathf.Clamp(amount, 0, 1));
        }

        public void SetAction(string icon)
        {
            _actionImage.sprite = Other.UISupport.UISupport.GetSprite(icon);
        }

        /// <summary>
        /// A hidden belt detaches the backpack action, and a shown belt re-attaches the action
        /// saved by Listen, so Listen must have run first.
        /// </summary>
        public void OnHideBelt(bool isBeltHide)
        {
            if (!isBeltHide)
            {
                _backpackButton.Listen(_onBackpack);
            }
            else
            {
                _backpackButton.Unlisten();
            }

          

        }

        public void OnScreenStateChange(ScreenState obj)
        {            
            _opened = obj;
            // Any state other than Idle stops the move stick so the player does not keep walking
            // under an open screen.
            if (_opened != ScreenState.Idle) MoveTouchpad.StopMove();
        }

        public void DublonClose()
        {
            // Completing any running tween first keeps repeated shakes from leaving the button
            // offset before the new 0.2 second shake starts.
            _buttonDubli.transform.DOKill(true);
            _buttonDubli.transform.DOShakePosition(0.2f, 1f);
        }

        public void SetDublonTime(string time)
        {
            _dublonTime.text = time;
        }

        public void ShowItemGet(ItemAdd item)
        {
            _itemAdd.ShowItemGet(item);
        }

        public void ShowDublonDescription()
        {
            _animDublonDescr.SetTrigger("Show");
        }

        public void SetBlink(bool cond)
        {
            // Drives the action button's "Cond" animator bool.
            _actionButtonAnimator.SetBool("Cond",cond);
        }
    }
}
