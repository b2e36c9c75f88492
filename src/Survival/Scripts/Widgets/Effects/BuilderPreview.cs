/*
 * Shows one ghost copy of a construction at a given pose, tinted with a right or wrong material.
 * Right and Wrong fetch the construction's object from the injected PreviewFactory and hand it to
 * Show. Show turns the preview back on, swaps in the object only when it differs from the current
 * one, recolors the renderers and moves the root. Hide and Show share _isActive, so SetActive is
 * called only when the state really changes.
 */
using Construct.Model;
using UnityEngine;
using Zenject;

namespace Survival.Widgets
{
    public class BuilderPreview : MonoBehaviour
    {
        [SerializeField] private Material _right;
        [SerializeField] private Material _wrong;
        [Inject] private PreviewFactory _factory;

        private MeshRenderer[] _renderer;
        private Transform _transform;
        private GameObject _mesh;
        /// <summary>
        /// Mirrors the active state of gameObject and starts true, matching an object that begins
        /// enabled.
        /// </summary>
        private bool _isActive = true;

        private void Start()
        {
            _transform = GetComponent<Transform>();
        }

        public void Hide()
        {
            if (_isActive)
            {
                gameObject.SetActive(false);
                _isActive = false;
            }
        }

        public void Right(Construction construction, Vector3 position, Quaternion rotation)
        {
            Show(_right, _factory.Get(construction), position, rotation);
        }

        public void Wrong(Construction construction, Vector3 position, Quaternion rotation)
        {
            Show(_wrong, _factory.Get(construction), position, rotation);
        }

        private void Show(Material material, GameObject prefab, Vector3 position, Quaternion rotation)
        {
            if (!_isActive)
            {
                gameObject.SetActive(true);
                _isActive = true;
            }

            // The old object is switched off before the renderer search, and
            // GetComponentsInChildren skips inactive objects by default, so only the new object's
            // renderers are collected.
            if (_mesh != prefab)
            {
                if (_mesh != null)
                {
                    _mesh.SetActive(false);
                }
                _mesh = prefab;
                _mesh.SetActive(true);
                _mesh.transform.SetParent(_transform, false);
                _mesh.transform.localPosition = default;
                _mesh.transform.rotation = default;
                _renderer = GetComponentsInChildren<MeshRenderer>();
            }
            foreach (var item in _renderer)
            {
                item.material = material;
            }
            _transform.SetPositionAndRotation(position, rotation);
        }
    }
}
