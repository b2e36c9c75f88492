/*
 * A pointer-pressable description marker with an Inspector-set or runtime name that fires
 * DescriptionClick with itself when pressed. Its layout places the marker on the target rect's top
 * or bottom edge, slid horizontally toward _centerVect and kept _offsetX away from the corners.
 */
using InteractableDescription.Enums;
using InteractableDescription.Signals;
using InteractableDescription.Test;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace InteractableDescription.Views
{
    public class ObjectDescription : BaseObjectDescription, IPointerDownHandler
    {
        [SerializeField] string _name;
        [Inject] DescriptionClick _onClick;
        public override ObjectDescriptionType Type => ObjectDescriptionType.Standart;
        public override string Name => _name;

        public void SetName(string name)
        {
            _name = name;
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            _onClick.Fire(this);
        }

        protected override void Calculate()
        {
            // Half sizes give the corner diagonal; _dotUD is its cosine against the right axis and
            // _dotUDFull the full range of cosines the edge covers.
            float width = _target.rect.size.x / 2f;
            float height = _target.rect.size.y / 2f;

            var leftDownVect = new Vector2(-width, -height);
            var rightUpVect = new Vector2(width, height);

            _dotUD = Vector3.Dot(rightUpVect.normalized, Vector3.right);
            _dotUDFull = _dotUD * 2;

            _vectMin = new Vector3(leftDownVect.x - _gapX, leftDownVect.y - _gapY, 0);
            _vectMax = new Vector3(rightUpVect.x + _gapX, rightUpVect.y + _gapY, 0);

            _vector3Left = new Vector3(_vectMax.x * 2, 0, 0);

            _leftUp = new Vector3(leftDownVect.x - _gapX, rightUpVect.y + _gapY);
            _leftDown = new Vector3(leftDownVect.x - _gapX, leftDownVect.y - _gapY);

            Draw();
            _onScaled.Invoke();
        }
        protected override void Draw()
        {
            // Vector from this object to _centerVect; its sign in y picks the top or bottom edge.
            var transVect = _centerVect - transform.position;

            var neededDotUD = Vector3.Dot(transVect.normalized, Vector3.right);

            _currentSide = transVect.y > 0 ? _leftUp : _leftDown;

            // For a 100x100 target, _dotUD is about 0.707; pointing straight up gives a cosine of
            // 0, so lerp is 0.5 and the marker sits in the middle of the top edge.
            var lerp = (neededDotUD + _dotUD) / _dotUDFull;
            _currentPosition = _currentSide + (_vector3Left * lerp);
            _currentPosition.x = Mathf.Clamp(_currentPosition.x, _vectMin.x + _offsetX, _vectMax.x - _offsetX);
            _target.position = _rectTransform.TransformPoint(_currentPosition);
        }
    }
}
