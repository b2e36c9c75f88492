// Stands in for Unity's audio: AudioSource, AudioClip, AudioMixer; a source "plays" for its clip's length, no sound is made.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>
        /// A settable field here; Unity's length is read-only and comes from the clip's audio data.
        /// </summary>
        public float length;
    }

    public sealed class AudioSource : Behaviour
    {
        AudioClip _clip;
        bool _playing, _paused;
        float _end, _oneShotEnd, _left, _oneShotLeft;
        public AudioClip clip { get => _clip; set => _clip = value; }
        public bool loop { get; set; }
        public bool isPlaying => !_paused && (_playing && (loop || Time.time <= _end) || Time.time <= _oneShotEnd);

        public void Play()
        {
            _playing = true;
            _paused = false;
            _end = Time.time + (_clip ? _clip.length : 0f);
        }
        public void PlayOneShot(AudioClip clip)
        {
            if (clip) _oneShotEnd = Math.Max(_oneShotEnd, Time.time + clip.length);
        }
        public void Pause()
        {
            if (_paused) return;
            _paused = true;
            _left = _end - Time.time;
            _oneShotLeft = _oneShotEnd - Time.time;
        }
        public void UnPause()
        {
            if (!_paused) return;
            _paused = false;
            _end = Time.time + _left;
            _oneShotEnd = Time.time + _oneShotLeft;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();
        /// <summary>
        /// Always true here; Unity gives false for a name that is not an exposed parameter.
        /// </summary>
        public bool SetFloat(string name, float value) { _values[name] = value; return true; }
    }
}
