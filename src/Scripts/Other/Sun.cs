/*
 * Drives scene lighting from the world clock. Each frame it reads the "WorldTime" observer and
 * turns the time into _state, the fraction of a day past sunrise. It then evaluates curves and
 * gradients for light intensity, sun colour, fog, ambient sky and skybox atmosphere. It eases the
 * transform's pitch toward 360 * _state and publishes a "Day" DayState observable, Night once
 * _state passes 0.6, which NightLight reads. Start registers that observable and caches constants,
 * then snaps everything with HardSetTime before Update takes over.
 */
using Observer;
using Observer.Interfaces;
using Observer.Models;
using Other.Enums;
using Other.ScriptableObject;
using Other.Structures;
using UnityEngine;
using Zenject;

namespace Other
{
    [RequireComponent(typeof(Light))]
    public class Sun : MonoBehaviour
    {
        [Inject] private ObserverManager _observerManager;
        [Inject] private WorldTime _worldTime;

        [Header("------Light Color------")] [SerializeField]
        private Light _light;
        [SerializeField] private Light _light2;
        [SerializeField] private AnimationCurve _sunLight;
        [SerializeField] private AnimationCurve _atmosphereThickness;
        [SerializeField] private Gradient _gradientSun;
        [SerializeField] private Gradient _gradientFog;
        [SerializeField] private Gradient _gradientAmbient;
        [SerializeField] private int _sunriseHour;
        [SerializeField] private int _sunriseMinutes;

        private float _x;
        private Vector3 _eulerAngles;
        private float _state;
        private float _oldState;
        private float _sunrise;

        private IObserver<float> _currentTime;
        private GameTime _gameTime;
        private Observable<DayState> _observableDay = new Observable<DayState>("Day");

        private DayState _day
        {
            get => _observableDay.Value;
            set => _observableDay.SetValue(value);
        }

        private float _sunLerp;

        private void Awake()
        {
            // Replaces any serialized _light with this object's Light, which RequireComponent
            // ensures exists; _light2 only ever gets intensity.
            _light = GetComponent<Light>();
        }

        private void Start()
        {
            _observerManager.RegisterObservable(ref _observableDay);
            
            _currentTime = _observerManager.GetObserver<float>("WorldTime");
            _gameTime = new GameTime(_currentTime.Value);
            // Sunrise as a fraction of 24 hours, e.g. 06:30 gives (6 + 30/60) / 24 = 0.2708.
            _sunrise = (_sunriseHour + _sunriseMinutes / 60f) / 24f;
            // Degrees per clock unit; e.g. MinutesInDay 7 gives 51.43. Update scales it by
            // TimeSpeed and deltaTime, the same factors WorldTimeManager adds to the clock.
            _sunLerp = 360f / _worldTime.MinutesInDay;
            _eulerAngles = transform.eulerAngles;
            HardSetTime();
        }

        private void Update()
        {
            CalculateState();

            _light.intensity = _sunLight.Evaluate(_state);
            _light2.intensity = _sunLight.Evaluate(_state);
            _light.color = _gradientSun.Evaluate(_state);
            RenderSettings.fogColor = _gradientFog.Evaluate(_state);
            RenderSettings.ambientSkyColor = _gradientAmbient.Evaluate(_state);
            RenderSettings.skybox.SetFloat("_AtmosphereThickness", _atmosphereThickness.Evaluate(_state));

            _x = 360 * _state;

            // MoveTowardsAngle takes the shortest way round, so wrapping from near 360 back to 0
            // does not swing the sun backwards.
            _eulerAngles.x = Mathf.MoveTowardsAngle(_eulerAngles.x, _x, _sunLerp * _worldTime.TimeSpeed * Time.deltaTime);
            transform.eulerAngles = _eulerAngles;
            // Past 0.6 of the day counts as night; the inequality checks make SetValue run only
            // when the state flips, not every frame.
            if (_state > 0.6)
            {
                if (_day != DayState.Night)
                {
                    _day = DayState.Night;
                }
            }
            else
            {
                if (_day != DayState.Day)
                {
                    _day = DayState.Day;
                }
            }
        }

        private void HardSetTime()
        {
            CalculateState();

            _light.intensity = _sunLight.Evaluate(_state);
            _light2.intensity = _sunLight.Evaluate(_state);
            
            _light.color = _gradientSun.Evaluate(_state);
            RenderSettings.fogColor = _gradientFog.Evaluate(_state);
            RenderSettings.ambientSkyColor = _gradientAmbient.Evaluate(_state);
            RenderSettings.skybox.SetFloat("_AtmosphereThickness", _atmosphereThickness.Evaluate(_state));
            
            _eulerAngles.x = 360 * _state;
            transform.eulerAngles = _eulerAngles;
            if (_state > 0.6)
            {
                _day = DayState.Night;
            }
            else
            {
                _day = DayState.Day;
            }
        }

        private void CalculateState()
        {
            _gameTime = new GameTime(_currentTime.Value);

            var l = (float) _gameTime.TotalMinutesInThisDay / (float) _worldTime.MinutesInDay;

            // Shifts so sunrise maps to 0 and earlier times wrap upward; e.g. MinutesInDay 1440,
            // time 300, sunrise 0.25: l = 0.2083, _state = 1 + 0.2083 - 0.25 = 0.9583, so night.
            // Exactly at sunrise _state is 1.
            _state = l > _sunrise ? l - _sunrise : 1f + l - _sunrise;
        }
    }
}
