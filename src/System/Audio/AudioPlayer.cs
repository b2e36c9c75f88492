/*
 * Plays clips one-shot on the required AudioSource, so clips can overlap, and records the name of
 * the last clip played; a null clip is ignored and leaves ClipName as it was.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Other
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioPlayer : MonoBehaviour
    {
        public string ClipName { get; private set; }
        public bool IsPlay => _source.isPlaying;
        private AudioSource _source;

        public void Awake()
        {
            _source = GetComponent<AudioSource>();
        }

        public void Play(AudioClip clip)
        {
            if(clip == null)return;
            ClipName = clip.name;
            _source.PlayOneShot(clip);
        }
    }
}
