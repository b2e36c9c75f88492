/*
 * Listens to the Pause signal: on true it pauses the water audio and sets the material's
 * _WaterSpeed shader property to zero, and on false it resumes the audio and restores the speed of
 * 0.3.
 */
using Survival.Signals;
using UnityEngine;
using Zenject;

namespace Other
{
    public class WaterMove : MonoBehaviour
    {
        [SerializeField] private Material _water;
        [Inject] private Pause _onPause;

        [SerializeField] private AudioSource _waterAudioSource;

        private float _waterSpeed =.3f;

        private void Start()
        {
            // The listener is added in Start, so the injected Pause must already be set by then.
            _onPause.Listen(b =>
            {
                if (b)
                {
                    _waterAudioSource.Pause();
                    _water.SetFloat("_WaterSpeed", 0.0f);
                }
                else
                {
                    _waterAudioSource.UnPause();
                    _water.SetFloat("_WaterSpeed", _waterSpeed);
                }
            });
        }
    }
}
