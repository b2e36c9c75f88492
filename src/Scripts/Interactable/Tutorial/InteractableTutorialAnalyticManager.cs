/*
 * Tracks which clicks of each tutorial the player has done and sends one analytics event per step.
 * Tutorial names are kept in an index list under a fixed data key and each tutorial's step list
 * under a key derived from its name; both are loaded in the constructor and written back after
 * every change and on Dispose. StartTutorialSteps makes a tutorial current, and each
 * "ComponentClicked" notification then marks the first matching unfinished step of that tutorial
 * done.
 */
namespace InteractableTutorial
{
    using System.Collections.Generic;
    using System.Linq;
    using Acme.Analytics;
    using Acme.Cloud.DataService.Interfaces;
    using InteractableInterface;
    using Observer;
    using Observer.Interfaces;
    using Quests;
    using UnityEngine;

    public class InteractableTutorialAnalyticManager
    {
        /// <summary>
        /// Wraps a list so the data service stores it as one object.
        /// </summary>
        [System.Serializable]
        private class Loaded<T>
        {
            public List<T> List = new List<T>();
        }

        private class CurrentSteps
        {
            public string Name;
            public List<Step> List;
        }

        [System.Serializable]
        private class Step
        {
            public string P;
            public string C;

            /// <summary>
            /// Set true once a click matched this step, so the step is counted only once.
            /// </summary>
            public bool D;

            public Step(Select select)
            {
                P = select.Path;
                C = select.ComponentUid;
                D = false;
            }

            /// <summary>
            /// Compares against a Select, not another Step: equal when P and C match its Path and
            /// ComponentUid.
            /// </summary>
            public override bool Equals(object obj)
            {
                return P == ((Select) obj).Path &&
                       C == ((Select) obj).ComponentUid;
            }
        }

        private const string _dataKey = "Interactable.Tutorial.Analytic";

        private readonly AnalyticsManager _analyticsManager;
        private readonly IDataService _dataService;
        private readonly ObserverManager _observerManager;

        private Dictionary<string, List<Step>> _data = new Dictionary<string, List<Step>>();
        private List<string> _stepsSaved;
        private string _current;

        private IObserver<Select> _componentClicked;

        public InteractableTutorialAnalyticManager(AnalyticsManager analyticsManager, IDataService dataService,
            ObserverManager observerManager)
        {
            _analyticsManager = analyticsManager;
            _dataService = dataService;
            _observerManager = observerManager;

            _componentClicked = _observerManager.GetObserver<Select>("ComponentClicked");
            _componentClicked.Update += OnComponentClicked;

            Load();
        }

        public void Dispose()
        {
            Save();
        }

        /// <summary>
        /// Does nothing before Load has set the index; otherwise rewrites the index and every
        /// tutorial's list.
        /// </summary>
        private void Save()
        {
            if (_stepsSaved == null)
            {
                return;
            }

            _dataService.SetObject(_dataKey, new Loaded<string> {List = _stepsSaved});
            foreach (var kv in _data)
            {
                _dataService.SetObject(ToKey(kv.Key), new Loaded<Step> {List = kv.Value});
            }
        }

        private void SaveStep(string name)
        {
            _dataService.SetObject(_dataKey, new Loaded<string> {List = _stepsSaved});
            _dataService.SetObject(ToKey(name), new Loaded<Step> {List = _data[name]});
        }

        private void Load()
        {
            // With no saved index an empty list is used; names whose step list is missing are
            // logged and left out of _data.
            var saved = _dataService.GetObject<Loaded<string>>(_dataKey);
            _stepsSaved = saved == null ? new List<string>() : saved.List;

            foreach (var key in _stepsSaved)
            {
                var load = _dataService.GetObject<Loaded<Step>>(ToKey(key));
                if (load != null)
                {
                    _data.Add(key, load.List);
                }
                else
                {
                    Debug.Log(key);
                }
            }

            if (_data.Count == 0)
            {
                return;
            }

            // _data is not empty here, so at least one saved name has data; the last such name
            // becomes current.
            _current = _stepsSaved.Last(_data.ContainsKey);
        }

        public void Clear()
        {
            foreach (var key in _stepsSaved)
            {
                _dataService.Delete(ToKey(key));
            }

            _dataService.Delete(_dataKey);
            _stepsSaved.Clear();
            _data.Clear();
            _current = null;
        }

        /// <summary>
        /// A name already in the index is ignored, so each tutorial is tracked once until Clear,
        /// even across sessions.
        /// </summary>
        public void StartTutorialSteps(string name, List<SelectSteps> list)
        {
            if (_stepsSaved.Contains(name))
            {
                return;
            }

            _current = name;

            _data.Add(name, GetSteps(list));
            _stepsSaved.Add(name);
            SaveStep(name);
        }

        private void OnComponentClicked(Select select)
        {
            if (string.IsNullOrEmpty(_current))
            {
                return;
            }

            var list = _data[_current];
            // The match need not be the next step in order; a step listed twice needs one click
            // per copy.
            var index = list.FindIndex(f => f.Equals(select) && !f.D);

            if (index == -1)
            {
                return;
            }

            list[index].D = true;

            var quest = NameToAnalytic(_current);
            var step = StepToAnalytic(index);

            _analyticsManager.Event("quest.tutorial.step",
                new Dictionary<string, object>
                {
                    {"tutorial", quest},
                    {"step", step},
                    {"tutorial.step", quest + "." + step},
                });

            SaveStep(_current);
        }

        /// <summary>
        /// Flattens every MainSteps list in order, so step indexes run across all SelectSteps
        /// entries.
        /// </summary>
        private List<Step> GetSteps(List<SelectSteps> list)
        {
            return list.SelectMany(
                step => step.MainSteps,
                (step, mainStep) => new Step(mainStep))
                .ToList();
        }

        private string ToKey(string name)
        {
            // E.g. the name "Farm" gives "Interactable.Tutorial.Analytic.Farm".
            return _dataKey + "." + name;
        }

        private string NameToAnalytic(string name)
        {
            // Removes every "Tutorial", e.g. "FarmTutorial" becomes "Farm".
            return name.Replace("Tutorial", string.Empty);
        }

        private string StepToAnalytic(int index)
        {
            // Shifts the zero-based index by 2 and pads to two digits: index 0 gives "02", index 8
            // gives "10".
            index += 2;
            return index < 10 ? "0" + index : index.ToString();
        }
    }
}
