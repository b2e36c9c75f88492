/*
 * Owns the world clock. It registers "WorldTime" and "TotalPlayerTime" float observables and
 * starts the clock at StartHour. SetTime can load both values from a saved player, and each Step
 * adds frame time scaled by TimeSpeed to both. It also keeps the latest pause flag from Pause in
 * IsPaused.
 */
using Observer;
using Observer.Models;
using Other.ScriptableObject;
using Save.Models;
using Spreadsheets.Stepables;
using Survival.Signals;
using UnityEngine;

namespace Other
{
    public class WorldTimeManager : IStepable
    {
        private readonly ObserverManager _observerManager;
        private readonly WorldTime       _worldTime;
        
        private readonly Observable<float> _observableCurrentTime    = new Observable<float>("WorldTime");
        private readonly Observable<float> _observableTotalPlayerTime = new Observable<float>("TotalPlayerTime");
        
        private float _curentTime
        {
            get =>   _observableCurrentTime.Value;
            set  => _observableCurrentTime.SetValue(value);
        }
        
        private float _liveTime
        {
            get =>          _observableTotalPlayerTime.Value;
            set => _observableTotalPlayerTime.SetValue(value);
        }

        public WorldTimeManager(Pause pause, ObserverManager observerManager, WorldTime worldTime)
        {
            _observerManager = observerManager;
            _worldTime       = worldTime;

            // Resets the shared asset's TimeSpeed to 1, overwriting whatever value it held.
            _worldTime.TimeSpeed = 1.0f;
            pause.Listen(p => IsPaused = p);
            
            _observerManager.RegisterObservable(ref _observableCurrentTime);
            _observerManager.RegisterObservable(ref _observableTotalPlayerTime);
            
            // Start time is StartHour's share of a day; e.g. MinutesInDay 7 and StartHour 7 give 7
            // / 24 * 7 = 2.04.
            _curentTime = (_worldTime.MinutesInDay / 24f * _worldTime.StartHour);
        }

        public void SetTime(PlayerJson player)
        {
            // A saved time of 0 or less leaves both clock values untouched.
            if (player.CurrentWorldTime>0)
            {
                _curentTime = player.CurrentWorldTime;
                _liveTime = player.TotalPlayerTime;
            }
         
        }

        public bool IsPaused { get; private set; }

        public void Step()
        {
            _curentTime += Time.deltaTime * _worldTime.TimeSpeed;
            _liveTime   += Time.deltaTime * _worldTime.TimeSpeed;
        }
    }
}
