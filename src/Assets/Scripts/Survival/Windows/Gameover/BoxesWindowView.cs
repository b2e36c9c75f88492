/*
 * View of the game-over boxes window. It wires numbered buttons to a click callback and routes the
 * last button, close and skip to a close callback. It creates box views inside wrapper objects,
 * moves the selection arrow as buttons advance, and shows the player's dublons. Hiding plays an
 * end animation and deactivates the window after a fixed delay.
 */
using System;
using Acme.Gui.Abstractions;
using Acme.Helpers;
using DG.Tweening;
using Other.UISupport;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.GameOver
{
    public class BoxesWindowView : AbstractWindowPrefab
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private Transform _container;
        [SerializeField] private UISimpleButton[] _buttons;
        [SerializeField] private GameObject _noInternet;
        [SerializeField] private Text _dublonPlayer;
        [SerializeField] private UISimpleButton _close;
        [SerializeField] private Image _arrow;
        [SerializeField] private UISimpleButton _skip;
        /// <summary>
        /// Click callback stored by Listen.
        /// </summary>
        private Action<int> _onClick;

        /// <summary>
        /// The buttons before the last one report their own index, and the last button acts as a
        /// close button.
        /// </summary>
        public void Listen(Action<int> onClick, Action onClose)
        {
            _noInternet.Deactivate();
            _onClick = onClick;
            for (var index = 0; index < _buttons.Length - 1; index++)
            {
                // Each closure gets its own copy of the index, so every button reports its own
                // position instead of the final loop value.
                int i = index;
                _buttons[index].Listen(() => { onClick(i); });
            }

            // The last button, the close button and the skip button all call the same close
            // callback.
            _buttons[_buttons.Length - 1].Listen(onClose);
            _close.Listen(onClose);
            _skip.Listen(onClose);
        }

        public override void Unlisten()
        {
            foreach (var button in _buttons)
                button.Unlisten();

            _close.Unlisten();
        }

        /// <summary>
        /// The 1.25 second delay gives the "End" animation time to play; then the window is
        /// deactivated and the callback runs.
        /// </summary>
        public override void Hide(Action onComplete)
        {
            _animator.SetTrigger("End");
            DOVirtual.DelayedCall(1.25f, ()=>
            {
                gameObject.SetActive(false);
                onComplete();
            });
        }

        public BoxView Create(BoxView prefab)
        {
            // Each box gets its own new RectTransform wrapper under the container. It is parented
            // without keeping its world position, so it takes the container's layout.
            var pool = new GameObject().AddComponent<RectTransform>();
            pool.SetParent(_container, false);
            return Instantiate(prefab, pool);
        }

        public void AddButton()
        {
            _animator.SetBool("Button", true);
        }

        private void OnClick() => _onClick(0);

        /// <summary>
        /// Sets the animator's "Internet" flag; NoInternet clears it.
        /// </summary>
        public void HasInternet()
        {
            _animator.SetBool("Internet", true);
        }

        public void NoInternet()
        {
            _animator.SetBool("Internet", false);
        }

        public void SetDublonsVisible()
        {
            // The parent animator is turned off first; otherwise it would keep driving the canvas
            // group alpha that is forced to 1 here.
            _dublonPlayer.GetComponentInParent<Animator>().enabled = false;
            _dublonPlayer.GetComponentInParent<CanvasGroup>().alpha = 1;
        }

        public void SetPlayerDublon(int count)
        {
            _dublonPlayer.text = count.ToString();
        }

        /// <summary>
        /// Hides the button at index and shows the next one with the new count, so index plus one
        /// must be a valid button. For index 0, button 1 appears with the count.
        /// </summary>
        public void RefreshButton(int index, int count)
        {
            _buttons[index].gameObject.SetActive(false);
            _buttons[index + 1].gameObject.SetActive(true);
            _buttons[index + 1].GetComponentInChildren<Text>().text = count.ToString();

            // Each call moves the arrow 210 units to the right, one step per advanced button.
            _arrow.rectTransform.anchoredPosition += new Vector2(210, 0);
        }

        /// <summary>
        /// Shakes the button for 1 second with strength 5 and vibrato 10.
        /// </summary>
        public void ShakeButton(int index)
        {
            _buttons[index].transform.DOShakePosition(1, 5, 10);
        }

        public void HideArrow()
        {
            _arrow.gameObject.SetActive(false);
        }
    }
}
