/*
 * A quest marker that toggles with each pointer press: it shows when hidden and disposes when
 * visible. Unlike the other markers, its layout puts it on the left or right edge of the target
 * rect, sliding vertically toward _centerVect and kept _offsetY from the corners.
 */
using InteractableDescription.Enums;
using InteractableDescription.Signals;
using InteractableDescription.Test;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace InteractableDescription.Views
{
    public class QuestObjectDescription : BaseObjectDescription, IPointerDownHandler
    {
        [Inject] DescriptionClick _onClick;
        string _name;
        public override ObjectDescriptionType Type => ObjectDescriptionType.Quest;
        public override string Name => _name;

        public void SetName(string name)
        {
            _name = name;
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            if (!IsVisible)
            {
                Show();
                return;
            }
            Dispose();
        }
        protected override void Calculate()
        {
            float width = _target.rect.size.x / 2f;
            float height = _target.rect.size.y / 2f;

            var leftDownVect = new Vector2(-width, -height);
            var rightUpVect = new Vector2(width, height);

            // _dotRL is the sine of the corner diagonal; Draw reads only the RL values, the UD
            // ones are computed alongside.
            _dotRL = Vector3.Dot(rightUpVect.normalized, Vector3.up);
            _dotUD = Vector3.Dot(rightUpVect.normalized, Vector3.right);
            _dotRLFull = _dotRL * 2;
            _dotUDFull = _dotUD * 2;

            _vectMin = new Vector3(leftDownVect.x - _gapX, leftDownVect.y - _gapY, 0);
            _vectMax = new Vector3(rightUpVect.x + _gapX, rightUpVect.y + _gapY, 0);

            _vector3Up = new Vector3(0, _vectMax.y * 2, 0);
            _vector3Left = new Vector3(_vectMax.x * 2, 0, 0);

            _rightDown = new Vector3(rightUpVect.x + _gapX, leftDownVect.y - _gapY);
            _leftUp = new Vector3(leftDownVect.x - _gapX, rightUpVect.y + _gapY);
            _leftDown = new Vector3(leftDownVect.x - _gapX, leftDownVect.y - _gapY);

            Draw();
            _onScaled.Invoke();
        }
        protected override void Draw()
        {
            var transVect = _centerVect - transform.position;

            var neededDotRL = Vector3.Dot(transVect.normalized, Vector3.up);

            // A positive x toward _centerVect picks the right edge, otherwise the left.
            _currentSide = transVect.x > 0 ? _rightDown : _leftDown;

            // For a 200x100 target, _dotRL is about 0.447; pointing straight up gives a cosine of
            // 1, so lerp is about 1.62, past the top, and the clamp on the next line pulls y back
            // to _vectMax.y minus _offsetY.
            var lerp = (neededDotRL + _dotRL) / _dotRLFull;
            _currentPosition = _currentSide + (_vector3Up * lerp);
            _currentPosition.y = Mathf.Clamp(_currentPosition.y, _vectMin.y + _offsetY, _vectMax.y - _offsetY);
            _target.position = _rectTransform.TransformPoint(_currentPosition);
        }
    }
}
