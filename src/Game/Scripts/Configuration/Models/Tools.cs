/*
 * Serializable tool data: Draw and Use strings, damage, distance, a mesh object, and sets of audio
 * clips each tagged with a ToolsAudioState.
 */
using JetBrains.Annotations;
using Survival.Views;
using UnityEngine;

namespace Survival.Models
{
    [System.Serializable]
    public class Tools
    {
        public string Name;
        public string Draw;
        public string Use;
        public int Damage;
        public int Distance;
        public GameObject MeshObject;
        public ToolsAudio[] Clips;
    }

    [System.Serializable]
    public class ToolsAudio
    {
        public ToolsAudioState AudioState;
        public AudioClip[] Clips;
    }
}
