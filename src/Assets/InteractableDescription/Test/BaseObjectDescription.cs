/*
 * Base for UI objects that own a description popup. Show fires the click signal, and
 * DescriptionManager then has a manager fill a view and call Init with the view's transform and
 * its Draw method. One frame later, Calculate measures the view and builds a rectangle around this
 * object. Draw then moves the view onto the side of that rectangle that faces the screen center,
 * and finally the view's Draw is called to aim its arrow. Dispose and disabling fire the hide
 * signal, while OnHide only clears IsVisible.
 */
using InteractableDescription.Enums;
using InteractableDescription.Signals;
using System.Collections;
using UnityEngine;
using Zenject;

namespace InteractableDescription.Test
{
    public abstract class BaseObjectDescription : MonoBehaviour
    {
        [SerializeField]
        protected float _arrowGap = 30.0f;

        [SerializeField]
        protected float _offset = 50.0f;

        [Inject]
        private DescriptionClick _onClick;

        [Inject]
        private DescriptionHide _onHide;

        protected RectTransform _target;

        /// <summary>
        /// Half this object's size plus _arrowGap; Calculate adds half the view's size to it, so
        /// the view's edge ends _arrowGap beyond this object's edge.
        /// </summary>
        protected float _gapX;
        protected float _gapY;

        protected Vector3 _rightDown;
        protected Vector3 _leftUp;
        protected Vector3 _leftDown;
        protected Vector3 _vectMax;
        protected Vector3 _vectMin;
        protected Vector3 _vector3Up;
        protected Vector3 _vector3Left;
        protected Vector3 _currentSide;
        protected Vector3 _currentPosition;

        protected RectTransform _rectTransform;

        protected Vector3 _centerVect;
        protected float _dotRL;
        protected float _dotUD;
        protected float _dotRLFull;
        protected float _dotUDFull;

        protected float _offsetX;
        protected float _offsetY;

        protected System.Action _onScaled;


        public abstract ObjectDescriptionType Type { get; }
        public abstract string Name { get; }

        public bool IsVisible { get; private set; }

        private void Start()
        {
            // Example: a width of 100 with the default _arrowGap 30 and _offset 50 gives _gapX 80
            // and _offsetX 100.
            _rectTransform = (RectTransform)transform;
            _gapX = _arrowGap + _rectTransform.rect.size.x / 2;
            _gapY = _arrowGap + _rectTransform.rect.size.y / 2;
            _offsetX = _offset + _rectTransform.rect.size.x / 2;
            _offsetY = _offset + _rectTransform.rect.size.y / 2;
            _centerVect = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }

        public void Init(Transform target, System.Action onScaled)
        {
            _onScaled = onScaled;
            _target = (RectTransform)target;
            // Calculate runs one frame later, so it reads the view's size after that frame's
            // changes.
            StartCoroutine(WaitFrame());
        }

        private IEnumerator WaitFrame()
        {
            yield return 0;
            Calculate();
        }

        protected virtual void Calculate()
        {
            //Розміри таргет елемента
            var xSize = _target.rect.size.x / 2;
            var ySize = _target.rect.size.y / 2;
            //Ліва нижня та права верхня точки
            var leftDown = new Vector2(-xSize, -ySize);
            var rightUp = new Vector2(xSize, ySize);
            // These are the y and x of the normalized diagonal, which split directions into side
            // sectors and top or bottom sectors. Example: a 200 by 100 view gives a diagonal of
            // (100, 50), so _dotRL is about 0.447 and _dotUD about 0.894.
            _dotRL = Vector3.Dot(rightUp.normalized, Vector3.up);
            _dotUD = Vector3.Dot(rightUp.normalized, Vector3.right);

            _dotRLFull = _dotRL * 2;
            _dotUDFull = _dotUD * 2;

            //Встановлення координати мін/макс куди можна переходити стрілкою
            _vectMin = new Vector3(leftDown.x - _gapX, leftDown.y - _gapY, 0);
            _vectMax = new Vector3(rightUp.x + _gapX, rightUp.y + _gapY, 0);

            //діапазони куди можна переходити стрілкою
            _vector3Up = new Vector3(0, (_vectMax.y * 2), 0);
            _vector3Left = new Vector3((_vectMax.x * 2), 0, 0);


            //координати кутів таргет прямокутничка
            _rightDown = new Vector3(rightUp.x + _gapX, leftDown.y - _gapY);
            _leftUp = new Vector3(leftDown.x - _gapX, rightUp.y + _gapY);
            _leftDown = new Vector3(leftDown.x - _gapX, leftDown.y - _gapY);

            Draw();

            _onScaled.Invoke();
        }

        protected virtual void Draw()
        {
            //Dot для перехрестя координатних осей
            var transVect = _centerVect - transform.position;
            var dotRL = Vector3.Dot(transVect.normalized, Vector3.up);
            var dotUD = Vector3.Dot(transVect.normalized, Vector3.right);

            //Переносяться в 0 та діляться на подвоєне значення (lerp = (dotRL + _dotRL) / _dotRLFull)
            if (dotRL < _dotRL && dotRL > -_dotRL)
            {
                if (dotUD > _dotUD || dotUD < -_dotUD)
                {
                    _currentSide = transVect.x > 0 ? _rightDown : _leftDown;
                    //Вертикальна переміщення
                    var lerp = (dotRL + _dotRL) / _dotRLFull;
                    _currentPosition = _currentSide + _vector3Up * lerp;
                    _currentPosition.y = Mathf.Clamp(_currentPosition.y, _vectMin.y + _offsetY, _vectMax.y - _offsetY);
                }
            }

            //Переносяться в 0 та діляться на подвоєне значення (lerp = (dotUD + _dotUD) / _dotUDFull)
            if (dotRL > _dotRL || dotRL < -_dotRL)
            {
                if (dotUD < _dotUD && dotUD > -_dotUD)
                {
                    _currentSide = transVect.y > 0 ? _leftUp : _leftDown;
                    //Горизонтальне переміщення
                    var lerp = (dotUD + _dotUD) / _dotUDFull;
                    _currentPosition = _currentSide + _vector3Left * lerp;
                    _currentPosition.x = Mathf.Clamp(_currentPosition.x, _vectMin.x + _offsetX, _vectMax.x - _offsetX);
                }
            }

            // _currentPosition is in this object's local space, so the view follows this object's
            // position and scale.
            _target.position = _rectTransform.TransformPoint(_currentPosition);
            IsVisible = true;
        }

        public virtual void Show()
        {
            IsVisible = true;
            _onClick.Fire(this);
        }

        public virtual void Dispose()
        {
            IsVisible = false;
            _onHide.Fire(this);
        }

        public virtual void OnHide()
        {
            IsVisible = false;
        }

        private void OnDisable()
        {
            IsVisible = false;
            _onHide.Fire(this);
        }
    }
}
