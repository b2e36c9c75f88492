/*
 * One reward box in the game-over boxes window. Set fills it with an index, a kind, an item icon
 * and an amount label. Its button then reports that index to the click callback passed to Listen.
 * Opening, waiting and locked states are driven through animator parameters.
 */
using System;
using Acme.Helpers;
using DG.Tweening;
using Other.UISupport;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.GameOver
{
    public class BoxView : MonoBehaviour
    {
        [SerializeField] private Image _box;
        [SerializeField] private Image _item;
        [SerializeField] private Image _video;
        [SerializeField] private Image _top;
        [SerializeField] private Image _count;
        [SerializeField] private Button _button;
        [SerializeField] private Text _label;
        [SerializeField] private Animator _animator;
        public BoxesWindowManager.BoxKind Kind { get; private set; }
        /// <summary>
        /// True while the video image object is active.
        /// </summary>
        public bool Video => _video.gameObject.activeSelf;

        private int _index;
        private Action _onComplete;
        private bool _active = true;

        /// <summary>
        /// The top image is hidden on every Set, and the index is stored for the click handler.
        /// </summary>
        public void Set(int index, BoxesWindowManager.BoxKind kind, string icon, string amount)
        {
            _index = index;
            _top.Deactivate();
            _item.SetSprite(icon); 
            _label.text = amount;
            Kind = kind;
        }

        public void Listen(Action<int> callback, Action onComplete)
        {
            // The index saved by Set is passed to the click callback, so Set must run before
            // Listen.
            _button.ListenClick(callback, _index);
            _onComplete = onComplete;
        }

        public void Unlisten()
        {
            _button.UnlistenAll();
            _onComplete = null;
        }

        public void Open()
        {
            _animator.SetBool("Open", true);
        }

        /// <summary>
        /// Turns the animator's "Wait" state on or off.
        /// </summary>
        public void IsLoading(bool state)
        {
            _animator.SetBool("Wait", state);
        }

        public void Locked()
        {
            _animator.SetTrigger("Locked");
        }
    }
}
