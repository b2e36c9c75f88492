/*
 * Smoothly scrolls a grid list so that a given element index comes into view. MoveToObject
 * computes a target scrollbar value one frame later from the grid and rect sizes, and Update moves
 * the scrollbar toward that value at _speed units per second until it gets there.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.UIController
{
    
    public class ScrollToObject : MonoBehaviour
    {
        [Range(1,10)]
        [SerializeField] private float _speed;

        [SerializeField] private Scrollbar _scrollbar;

        [SerializeField] private RectTransform _rectView;

        [SerializeField] private RectTransform _rectContent;

        [SerializeField] private GridLayoutGroup _grid;

        private Image _selected;
        private float _linesInViewRect;

        private float _countElementInLine;

        private float _linesCount;

        private float _linesHalf;

        private int _position;
        private float _scrollposition;
        private bool _move;
        private float _oldScrollPosition;

        private void Start()
        {
            CalculateRect();
        }

        /// <summary>
        /// Counts derived from rect size divided by cell size plus spacing, kept as floats; for
        /// example, a 400-high view with 100 per line gives 4 visible lines.
        /// </summary>
        private void CalculateRect()
        {
            var size = _grid.cellSize + _grid.spacing;
            _linesInViewRect = _rectView.rect.height / (size.y);
            _linesCount = _rectContent.rect.height / (size.y);
            _countElementInLine = _rectView.rect.width / (size.x);
        }

        public void MoveToObject(int position)
        {
            _position = position;
            StartCoroutine(Move());
        }

        IEnumerator Move()
        {
            // Waits one frame, so the rects are measured after the frame in which the move was
            // requested.
            yield return 0;
            _oldScrollPosition = _scrollbar.value;
            CalculateRect();
            var line = Mathf.Round(_position / _countElementInLine);
            var half = _linesInViewRect / (_linesCount * 2);
            var value = (line/_linesCount);
            value = value > 0.5 ? value + half * (value - 0.5f) * 2 : value - half * (0.5f - value)*2;
            Debug.Log(value);
            var scrollPosition = 1 - Mathf.Clamp(value, 0, 1);
            Debug.Log(scrollPosition);
            _scrollposition = scrollPosition;
            _move = true;
        }

        private void Update()
        {
            if (_move)
            {
                // Stops once the last value written equals the target; MoveTowards lands exactly
                // on the target, so the move ends.
                if (_oldScrollPosition == _scrollposition)
                {
                    _move = false;
                    return;
                }
                _scrollbar.value = Mathf.MoveTowards(_scrollbar.value, _scrollposition, _speed * Time.deltaTime);
                _oldScrollPosition = _scrollbar.value;
            }
        }

        /// <summary>
        /// position is 1-based: the previous selection is reset to white, and the element at
        /// position - 1 is tinted blue.
        /// </summary>
        private void SelectElement(int position)
        {
            if (_selected != null)
            {
                _selected.color = Color.white;
            }
            var obj = _rectContent.GetChild(position-1);
            _selected = obj.GetComponent<Image>();
            _selected.color = Color.blue;
        }
    }
}
