/*
 * Serializable tutorial step identified by _uid. Activate shows its element and background and
 * moves the touch target to the end of its sibling list, which draws it above its siblings.
 * Deactivate hides both and moves the target to the start of the list.
 */
using System;
using UnityEngine;

namespace Tutorial
{
    [Serializable]
    public class UITutorialElement
    {
        [SerializeField] private string _uid;
        [SerializeField] private GameObject _element;
        [SerializeField] private GameObject _background;
        [SerializeField] private Transform _elementTouch;

        public string Uid => _uid;

        public void Activate()
        {
            _element.SetActive(true);
            _background.SetActive(true);
            _elementTouch.SetAsLastSibling();
        }
        public void Deactivate()
        {
            _element.SetActive(false);
            _background.SetActive(false);
            _elementTouch.SetAsFirstSibling();
        }
    }

}
