/*
 * Shows one quest entry in the HUD and keeps its animator in step across activation. Every change
 * to the Close or Marked flags records the animator's current state hash and normalized time.
 * Update replays that snapshot when the object becomes visible again or a new snapshot is pending.
 * Show fills in the entry, activates it and, one frame later, opens its description.
 */
using System.Collections;
using Acme.Helpers;
using InteractableDescription.Views;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Survival.Widgets
{
    public class UIQuestButton : UISimpleButton, IPointerDownHandler
    {
        [SerializeField] private QuestObjectDescription _description;
        [SerializeField] private Image _iconSprite;
        [SerializeField] private Animator _animator;

        private bool _highlight;
        private float _normTime;
        private int _nameHash;

        public string Uid { get; private set; }
        private bool _visible;
        private bool _saved;
        private bool _close;
        private bool _marked;

        public void Show(string uid, Sprite icon)
        {
            Uid = uid;
            _description.SetName(Uid);
            _iconSprite.sprite = icon;
            Active();
            StartCoroutine(ShowDescription());
        }

        private IEnumerator ShowDescription()
        {
            // Yielding 0 delays by one frame, so the description opens only after the freshly
            // activated object has run a frame.
            yield return 0;
            _description.OnPointerDown(null);   
        }

        public void Hide()
        {
            Deactivate();
        }

        private void Active()
        {
            gameObject.Activate();
            SetClosed(false);
        }

        private void Deactivate()
        {
            gameObject.Deactivate();
            SetClosed(true);
        }

        public void Highlight()
        {
            SetMarked(true);
            _highlight = true;
        }

        public void Shade()
        {
            _highlight = false;
            SetMarked(false);
        }

        private void SetClosed(bool b)
        {
            _animator.SetBool("Close", b);
            _close = b;
            SaveState();
        }

        private void SetMarked(bool b)
        {
            _animator.SetBool("Marked", b);
            _marked = b;
            SaveState();
        }

        private void Update()
        {
            // Proceeds only on the first Update after re-enabling (OnDisable cleared _visible) or
            // after SaveState set _saved; otherwise the animator is left alone.
            if (_visible && !_saved) return;

            _animator.SetBool("Close", _close);
            _animator.SetBool("Marked", _marked);
            // Restores the recorded state on layer 0 at its recorded normalized time, along with
            // both flags set just above.
            _animator.Play(_nameHash, 0, _normTime);
            _saved = false;
            _visible = true;
        }

        private void OnDisable()
        {
            _visible = false;
        }

        private void SaveState()
        {
            _saved = true;
            var state = _animator.GetCurrentAnimatorStateInfo(0);
            _nameHash = state.shortNameHash;
            _normTime = state.normalizedTime;
        }

        /// <summary>
        /// Pressing the button clears the Marked animator flag and records a snapshot, but leaves
        /// _highlight unchanged.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            SetMarked(false);
        }
    }
}
