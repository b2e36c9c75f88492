/*
 * Serializable pairing of a tool name and mesh object with its Draw and Use strings.
 */
using UnityEngine;

namespace Survival.Models
{
    [System.Serializable]
    public class ToolsSettings
    {
        public string Name;
        public GameObject ObjectMesh;
        public string Draw;
        public string Use;
    }
}
