/*
 * Connects the Shark to save data and the frame loop: the constructor subscribes to the damage
 * signal and loads "Shark.Data", Step forwards each frame to Shark.Step, and every shark bite
 * increments the saved bite count and pushes it back into the shark. Save writes the current
 * object back under the same key.
 */
using Acme.Cloud.DataService.Interfaces;
using Save.Models;
using Spreadsheets.Stepables;
using Survival.Ai;
using Survival.Signals;
using UnityEngine;

namespace Survival.Ai
{
    public class SharkManager : IStepable
    {
        private readonly IDataService _dataService;
        private readonly Shark _shark;
        private readonly Signals.Damage _onDamage;
        private SharkJson _json;

        public SharkManager(IDataService dataService, Shark shark, Signals.Damage onDamage)
        {
            _dataService = dataService;
            _shark = shark;
            _onDamage = onDamage;
            
            _onDamage.Listen(OnDamage);
            
            Initialize();
        }

        private void OnDamage(string obj, int count)
        {
            // Bites are not counted while no save object exists, that is before Create or a
            // successful load.
            if (obj == "Shark" && _json != null)
            {
                _json.BitesCount++;
                _shark.Load(_json);
            }
        }

        public bool IsPaused => _shark.IsPaused;

        public void Step()
        {
            _shark.Step();
        }

        private void Initialize()
        {
            _json = _dataService.GetObject<SharkJson>("Shark.Data");
            if (_json != null)
            {
                _shark.Load(_json);
            }
        }

        public void Save()
        {
            _dataService.SetObject("Shark.Data", _json);
        }

        public SharkJson GetJson()
        {
            return _json;
        }

        public SharkJson Create()
        {
            _json = new SharkJson();
            return _json;
        }
    }
}
