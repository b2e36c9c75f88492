/*
 * Status icon that names its ObjectDescription "Status.<uid>" on Awake and shows or hides itself
 * through animator triggers. Show activates the object before triggering, while Hide only
 * triggers, so the object stays active until OnAnimationDone deactivates it. _isVisible makes
 * repeated Show or Hide calls do nothing.
 */
using InteractableDescription.Views;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Views.UIPanels
{
    [RequireComponent(typeof(ObjectDescription))]
    public class UIStatus : MonoBehaviour
    {
        [SerializeField] private string _uid;
        [SerializeField] private Animator _animator;
        [SerializeField] private Text _text;
        [SerializeField] private Image _image;

        private bool _isVisible;

        public string Uid => _uid;

        private void Awake()
        {
            var desc = GetComponent<ObjectDescription>();
            desc.SetName($"Status.{Uid}");
        }

        private void OnEnable()
        {
            // Re-enabling the object fires SetShow or SetHide so the animator matches the
            // remembered visibility.
            _animator.SetTrigger(_isVisible ? "SetShow" : "SetHide");
        }

        public void Show()
        {
            if (_isVisible) return;
            gameObject.SetActive(true);
            _isVisible = true;
            _animator.SetTrigger("Show");
        }

        public void Hide()
        {
            if (!_isVisible) return;
            _isVisible = false;
            _animator.SetTrigger("Hide");
        }

        /// <summary>
        /// This is what finally deactivates the object after Hide.
        /// </summary>
        public void OnAnimationDone()
        {
            gameObject.SetActive(false);
        }

        public void SetValue(int value, Color color)
        {
            _text.text = value.ToString();
            _text.color = color;
            _image.color = color;
        }
    }
}
