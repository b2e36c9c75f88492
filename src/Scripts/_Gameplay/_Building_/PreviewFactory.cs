/*
 * Creates one preview instance per construction uid from its prefab, scaled by Scale, at the local
 * origin, with colliders on active children disabled. It caches the instance, so later calls for
 * that uid return the same shared GameObject.
 */
namespace Construct.Model
{
    using System.Collections.Generic;
    using UnityEngine;
    using Object = UnityEngine.Object;

    public class PreviewFactory
    {
        private readonly Dictionary<string, GameObject> _meshes = new Dictionary<string, GameObject>();

        public GameObject Get(Construction construction)
        {
            if (_meshes.ContainsKey(construction.Uid))
            {
                return _meshes[construction.Uid];
            }

            var mesh = Object.Instantiate(construction.Prefab);
            mesh.transform.localScale *= construction.Scale;
            mesh.transform.localPosition = default;
            var collider = mesh.GetComponentsInChildren<Collider>();
            foreach (var c in collider)
            {
                c.enabled = false;
            }

            _meshes[construction.Uid] = mesh;

            return _meshes[construction.Uid];
        }
    }
}
