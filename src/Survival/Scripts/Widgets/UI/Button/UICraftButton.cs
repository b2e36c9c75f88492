/*
 * Craft button that plays an action animation on click instead of calling back at once. Listen
 * routes the base click callback to AnimateCraft. When the button is active and idle, AnimateCraft
 * sets Playing, fires the Action trigger and runs the start action. OnAnimationDone later clears
 * Playing and runs the completion action. Activate and Deactivate swap the sprite and fade the
 * label color over 0.25 seconds.
 */
using System;
using DG.Tweening;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Widgets.Craft
{
    public class UICraftButton : UISimpleButton
    {
        [SerializeField] private Animator _anim;
        [SerializeField] private Sprite _active;
        [SerializeField] private Sprite _deactive;
        [SerializeField] private Image _image;
        [SerializeField] private Text _label;
        [SerializeField] private Color _activeColor;
        [SerializeField] private Color _inactiveColor;
        
        /// <summary>
        /// This stays false until Activate is called, so clicks do nothing on a fresh button.
        /// </summary>
        private bool _isActive;
        private Action _onCraftStart;
        private Action _actionDone = () => { };

        public bool Playing { get; private set; } = false;

        public void Activate()
        {
            _isActive = true;
            _image.sprite = _active;
            _label.DOColor(_activeColor, 0.25f);
        }

        public void Deactivate()
        {
            _isActive = false;
            _image.sprite = _deactive;
            _label.DOColor(_inactiveColor, 0.25f);
        }
        
        public void Listen(Action onCraftStart, Action onClick)
        {
            _callback = AnimateCraft;
            _onCraftStart = onCraftStart;
            _actionDone = onClick;
        }

        public override void Unlisten()
        {
            base.Unlisten();
            // A craft that is still animating is finished here, so its completion action runs once
            // before the handlers are cleared.
            if (Playing)
            {
                Playing = false;
                _actionDone();
            }
            _actionDone = () => { };
        }

        public void AnimateCraft()
        {
            if (!_isActive) return;
            if (Playing) return;
            Playing = true;
            _anim.SetTrigger("Action");
            _onCraftStart();
        }

        private void OnAnimationDone()
        {
            Playing = false;
            _actionDone();
        }
    }
}
