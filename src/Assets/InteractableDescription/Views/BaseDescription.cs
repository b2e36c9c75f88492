/*
 * Base for description popups. On Awake, a view moves under the scene's UIHudController, and on
 * Start it becomes the last child, so it is drawn above its siblings. Subclasses fill the content
 * and call Active, which shows the view and starts a timer. Draw is called once the owning object
 * has placed the view; it sets the arrow on the edge facing the stored target and makes the view
 * opaque. Update hides the view five seconds after Active or the last AddLifeTime.
 */
using UnityEngine;

namespace InteractableDescription.Views
{
    public abstract class BaseDescription : MonoBehaviour
    {
        [SerializeField]
        protected CanvasGroup _canvasGroup;

        [SerializeField]
        protected RectTransform _arrow;

        [SerializeField]
        protected float _offset;

        private float _height;
        private float _width;
        private Vector3 _currentPosition;
        private RectTransform _rectTransform;
        private float _dotRL;
        private float _dotUD;


        protected Vector3 _target;
        protected bool _moveable;
        private Vector2 _oldSize;
        private float _xOffsetMax;
        private float _xOffsetMin;
        private float _yOffsetMax;
        private float _yOffsetMin;

        protected Coroutine _coroutine;

        public abstract Enums.DescriptionType Type { get; }

        private void Awake()
        {
            // Throws if no UIHudController exists when the view awakes; passing false keeps the
            // view's local position and scale.
            transform.SetParent(FindObjectOfType<Acme.Gui.UIHudController>().transform, false);
        }

        private void Start()
        {
            transform.SetAsLastSibling();
        }

        protected void Init(Vector3 target, bool moveable = false)
        {
            _target = target;
            _rectTransform = (RectTransform)transform;
            _moveable = moveable;
            Calculate();
        }

        protected virtual void Active()
        {
            gameObject.SetActive(true);
            _active = true;
            _activeTime = Time.time;
        }

        public virtual void Draw()
        {
            // Recomputes the arrow with the view at its current position, because the owning
            // object moves the view just before calling this.
            Init(_target, _moveable);

            _canvasGroup.alpha = 1;
        }

        private void Calculate()
        {
            // Size-dependent values are cached and rebuilt only when the view's size changes.
            // _oldSize starts at zero, so the first call builds them. Example: a 200 by 100 view
            // with an _offset of 10 gives x bounds of ±110 and y bounds of ±60.
            if (_oldSize != _rectTransform.rect.size)
            {
                var rect = new Vector2(_rectTransform.rect.size.x / 2, _rectTransform.rect.size.y / 2);
                _dotRL = Vector3.Dot(rect.normalized, Vector3.up);
                _dotUD = Vector3.Dot(rect.normalized, Vector3.right);
                _xOffsetMax = _rectTransform.rect.size.x / 2 + _offset;
                _xOffsetMin = -_rectTransform.rect.size.x / 2 - _offset;
                _yOffsetMax = _rectTransform.rect.size.y / 2 + _offset;
                _yOffsetMin = -_rectTransform.rect.size.y / 2 - _offset;
                _oldSize = _rectTransform.rect.size;
            }

            // The target is taken into the view's local space, so the checks below work relative
            // to the view's center.
            var transVec3 = transform.InverseTransformPoint(_target);
            var dotRL = Vector3.Dot(transVec3.normalized, Vector3.up);
            var dotUD = Vector3.Dot(transVec3.normalized, Vector3.right);

            // When the target is beside the view, the arrow goes on the right edge (rotation -180)
            // or the left edge (rotation 0), with its y clamped to the target's y.
            if (dotRL < _dotRL && dotRL > -_dotRL)
            {
                if (dotUD > _dotUD || dotUD < -_dotUD)
                {
                    if (transVec3.x > 0)
                    {
                        _currentPosition = new Vector3(_xOffsetMax, Mathf.Clamp(transVec3.y, _yOffsetMin, _yOffsetMax), 0);
                        _arrow.localEulerAngles = new Vector3(0, 0, -180);
                    }
                    else
                    {
                        _currentPosition = new Vector3(_xOffsetMin, Mathf.Clamp(transVec3.y, _yOffsetMin, _yOffsetMax), 0);
                        _arrow.localEulerAngles = new Vector3(0, 0, 0);
                    }
                }
            }
            // When the target is above or below the view, the arrow goes on the top edge (-90) or
            // the bottom edge (90), with its x clamped. On an exact boundary, neither branch runs
            // and the arrow keeps its last position.
            if (dotRL > _dotRL || dotRL < -_dotRL)
            {
                if (dotUD < _dotUD && dotUD > -_dotUD)
                {
                    if (transVec3.y > 0)
                    {
                        _currentPosition = new Vector3(Mathf.Clamp(transVec3.x, _xOffsetMin, _xOffsetMax), _yOffsetMax, 0);
                        _arrow.localEulerAngles = new Vector3(0, 0, -90);
                    }
                    else
                    {
                        _currentPosition = new Vector3(Mathf.Clamp(transVec3.x, _xOffsetMin, _xOffsetMax), _yOffsetMin, 0);
                        _arrow.localEulerAngles = new Vector3(0, 0, 90);
                    }
                }
            }
            _arrow.localPosition = _currentPosition;
        }


        protected bool _active;
        protected float _activeTime;

        private void Update()
        {
            if (!_active) return;

            if (Time.time - _activeTime > 5f)
            {
                Hide();
            }
        }


        public virtual void Hide()
        {
            _active = false;
            _canvasGroup.alpha = 0;
            gameObject.SetActive(false);
        }

        public void AddLifeTime()
        {
            _activeTime = Time.time;
        }
    }
}
