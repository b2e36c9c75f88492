/*
 * From Start, loops picking a random clip, playing it one-shot and then waiting for its length in
 * unscaled real time, so Time.timeScale does not slow the loop; the loop stops when the object is
 * disabled or destroyed.
 */
using System;
using System.Collections;
using Survival.Signals;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Other
{
    public class RandomSound : MonoBehaviour
    {
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private AudioClip[] _sounds;

        private float _nextTime;

        private void Start()
        {
            StartCoroutine(PlaySound());
        }

        IEnumerator PlaySound()
        {
            while (true)
            {
                // The integer overload of Range excludes its upper bound, giving an index from 0
                // to Length - 1, so _sounds must hold at least one clip.
                var index = Random.Range(0, _sounds.Length);
                _audioSource.PlayOneShot(_sounds[index]);
                yield return new WaitForSecondsRealtime((_sounds[index].length));
            }
        }
    }
}
