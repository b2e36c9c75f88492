/*
 * Collects the pickable the player is looking at. IsActual sphere-casts up to Settings.Distance on
 * Settings.RayCastLayer and caches the hit component; Check then reports it and Act consumes it.
 * Ordinary pickables become inventory items, per-resource and total statistics, and experience.
 * Special ones are passed on by uid as a special item. In both cases the component is destroyed
 * afterwards.
 */
using System;
using System.Linq;
using Statistics.Signals;
using Survival.Components;
using Survival.Controllers;
using Survival.Helpers;
using Survival.Signals;
using Survival.Windows;
using UnityEngine;

namespace Survival.Activities
{
    public class Pickup : IActivity
    {
        private PickableComponent _current;
        private readonly Settings _settings;
        private readonly Caster _caster;
        private readonly PickablesManager _pickables;
        private readonly AddItem _addItem;
        private readonly StatisticsAdd _statisticsAdd;
        private readonly AddExpirience _addExpirience;
        private readonly AddSpecialItem _addSpecialItem;
        private bool _isCheck;

        public Pickup (
            Settings settings,
            Caster caster,
            PickablesManager pickables,
            AddItem addItem,
            StatisticsAdd statisticsAdd,
            AddExpirience addExpirience,
            AddSpecialItem addSpecialItem)
        {
            _settings = settings;
            _caster = caster;
            _pickables = pickables;
            _addItem = addItem;
            _statisticsAdd = statisticsAdd;
            _addExpirience = addExpirience;
            _addSpecialItem = addSpecialItem;
        }

        public string Icon => "function_icon_06";

        public int Priority => 1000;

        public bool IsActual (ScreenState state)
        {
            if (state != ScreenState.Game)
                return false;
            _current = _caster.SphereCast<PickableComponent> (_settings.Distance, _settings.RayCastLayer);
            _isCheck = _current != null;
            return _isCheck;
        }

        public void Act ()
        {
            if (!_current.Special)
            {
                // ToList lets the entry count be reused for experience after the loop.
                var itemEntries = _pickables.Get (_current.Uid).GetEntries ().ToList ();
                int count = 0;
                foreach (var itemEntry in itemEntries)
                {
                    count += itemEntry.Count;
                    _addItem.Fire (itemEntry.Uid, itemEntry.Count);
                    _statisticsAdd.Fire("resource.collected." + itemEntry.Uid, itemEntry.Count);
                }
                _statisticsAdd.Fire("resource.collected.all", count);
                
                // Experience is 10 per entry, not per unit: entries of 5 of one resource and 2 of
                // another give 20. An empty list gives 0, and no event is fired.
                int expirience = 10 * itemEntries.Count;
                if (expirience > 0)
                    _addExpirience.Fire (expirience);
            }
            else
            {
                _addSpecialItem.Fire (_current.Uid);
            }

            // Runs after either branch. Act assumes IsActual found a component, because _current
            // is not checked again here.
            _current.Destroy ();
        }

        public bool Check ()
        {
            return _isCheck;
        }

        /// <summary>
        /// Serializable, so the reach and layer mask can be set from Unity's inspector or from
        /// serialized data.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public LayerMask RayCastLayer;
            public float Distance = 2;
        }
    }
}
