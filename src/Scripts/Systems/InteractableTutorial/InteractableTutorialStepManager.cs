/*
 * Walks the player through highlighted UI components, one SelectSteps group at a time. Each group
 * highlights all its support components plus one main component. Clicking the highlighted
 * component advances to the next main component, then to the next group, then ends the tutorial.
 * Select and click notifications arrive through two observers subscribed in the constructor, and
 * highlights go through InteractableManager. The group index and list are persisted under one
 * data-service key. Call Load before Initialize so the saved group is re-registered; Save writes
 * nothing until Load or Clear has run.
 */
using System;
using InteractableInterface;
using Observer;
using Quests;
using UnityEngine;
using Observer.Interfaces;
using Acme.Cloud.DataService.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace InteractableTutorial
{
    public class InteractableTutorialStepManager
    {
        [Serializable]
        private class Saved
        {
            public int I;
            public List<SelectSteps> L;
        }

        private const string _saveKey =  "Interactable.Tutorial";

        private readonly InteractableManager _interactableManager;
        private readonly ObserverManager _observerManager;
        private readonly IDataService _dataService;

        /// <summary>
        /// Groups in order; null means no tutorial is active, and both handlers then ignore input.
        /// </summary>
        private List<SelectSteps> _selectSteps;
        /// <summary>
        /// _now is the registered group; _nowPath and _nowComponentUid name the single component
        /// currently highlighted as the step to act on.
        /// </summary>
        private SelectSteps _now;
        private string _nowComponentUid;
        private string _nowPath;

        /// <summary>
        /// Index of the registered group, or -1 when there is none; saved together with the list.
        /// </summary>
        private int _currentStepIndex = -1;

        private Observer.Interfaces.IObserver<InteractableInterface.Select> _componentSelect;
        private Observer.Interfaces.IObserver<InteractableInterface.Select> _componentClicked;

        private bool _loaded;

        public InteractableTutorialStepManager(
            InteractableManager interactableManager, 
            ObserverManager observerManager, 
            IDataService dataService)
        {
            _interactableManager = interactableManager;
            _observerManager = observerManager;
            _dataService = dataService;

            _componentSelect = _observerManager.GetObserver<InteractableInterface.Select>("ComponentSelect");
            _componentClicked = _observerManager.GetObserver<InteractableInterface.Select>("ComponentClicked");
            _componentSelect.Update += OnSelectElement;
            _componentClicked.Update += OnClickElement;
        }

        /// <summary>
        /// Skipped until loaded, so an early step change cannot overwrite stored progress with
        /// default values.
        /// </summary>
        public void Save()
        {
            if (!_loaded)
            {
                return;
            }

            _dataService.SetObject(_saveKey, new Saved { I = _currentStepIndex, L = _selectSteps });
        }

        /// <summary>
        /// Only restores data; nothing is highlighted until Initialize runs.
        /// </summary>
        public void Load()
        {
            var saved = _dataService.GetObject<Saved>(_saveKey);
            if (saved != null)
            {
                _selectSteps = saved.L;
                _currentStepIndex = saved.I;
            }

            _loaded = true;
        }

        public void Initialize()
        {
            if (_currentStepIndex == -1)
            {
                return;
            }

            SelectStepByIndex(_currentStepIndex);
        }

        /// <summary>
        /// Removes the stored entry but leaves the in-memory steps as they are. Marking the manager
        /// loaded lets later saves proceed.
        /// </summary>
        public void Clear()
        {
            _dataService.Delete(_saveKey);
            _loaded = true;
        }

        /// <summary>
        /// A click on the current component advances to the next main step. If that component is a
        /// support step, FindIndex gives -1, the next index is 0 and the first main step is
        /// highlighted. Past the last main step the next group is selected, and after the last
        /// group the tutorial is dropped. A click on any other component is passed to
        /// GoToStepByPath.
        /// </summary>
        private void OnClickElement(Select @select)
        {
            if (_selectSteps == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(_nowPath) || string.IsNullOrEmpty(_nowComponentUid))
            {
                return;
            }

            if (_nowPath == select.Path && _nowComponentUid == select.ComponentUid)
            {
                var index = _now.MainSteps.FindIndex(f => f.Path == select.Path && f.ComponentUid == select.ComponentUid);
                index++;
                if (index < _now.MainSteps.Count)
                {
                    _interactableManager.RemoveSelectComponent(_nowPath, _nowComponentUid);

                    var step = _now.MainSteps[index];
                    _interactableManager.AddSelectComponent(step.Path, step.ComponentUid);
                    SetNow(step.Path, step.ComponentUid);

                    _interactableManager.Update();
                }
                else
                {
                    var stepIndex = _selectSteps.IndexOf(_now);
                    stepIndex++;
                    if (stepIndex < _selectSteps.Count)
                    {
                        SelectStepByIndex(stepIndex);
                    }
                    else
                    {
                        DropSelectSteps();
                    }
                }
            }
            else
            {
                GoToStepByPath(@select.Path, select.ComponentUid);
            }
        }

        /// <summary>
        /// Old highlights are removed before the new group adds its own, and the index is saved
        /// after every group change.
        /// </summary>
        private void SelectStepByIndex(int index)
        {
            _currentStepIndex = index;
            UnregisterStep();
            RegisterStep(_selectSteps[_currentStepIndex]);
            _interactableManager.Update();
            Save();
        }

        /// <summary>
        /// Selecting a component other than the current one is passed to GoToStepByPath, which may
        /// move the highlight to a step sharing its path.
        /// </summary>
        private void OnSelectElement(Select @select)
        {
            if (_selectSteps == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(_nowPath) || string.IsNullOrEmpty(_nowComponentUid))
            {
                return;
            }

            if (_nowPath != select.Path || _nowComponentUid != select.ComponentUid)
            {
                GoToStepByPath(@select.Path, select.ComponentUid);
            }
        }

        /// <summary>
        /// A null or empty list ends the tutorial; otherwise the first group starts at once.
        /// </summary>
        public void SetSelectSteps(string name, List<SelectSteps> obj)
        {
            if (obj != null && obj.Count > 0)
            {
                _selectSteps = obj;
                SelectStepByIndex(0);
            }
            else
            {
                DropSelectSteps();
            }
        }

        /// <summary>
        /// When MainSteps is empty, only the support components are highlighted and the current
        /// component is left unchanged.
        /// </summary>
        private void RegisterStep(SelectSteps steps)
        {
            if (steps.SupportSteps != null)
            {
                foreach (var support in steps.SupportSteps)
                {
                    _interactableManager.AddSelectComponent(support.Path, support.ComponentUid);
                }
            }

            if (steps.MainSteps != null && steps.MainSteps.Count > 0)
            {
                _interactableManager.AddSelectComponent(steps.MainSteps[0].Path, steps.MainSteps[0].ComponentUid);
                SetNow(steps.MainSteps[0].Path, steps.MainSteps[0].ComponentUid);
            }

            _now = steps;
        }

        /// <summary>
        /// Save then persists index -1 and a null list, so Initialize after the next Load restores
        /// nothing.
        /// </summary>
        public void DropSelectSteps()
        {
            UnregisterStep();
            _selectSteps = null;
            _currentStepIndex = -1;
            Save();
        }

        /// <summary>
        /// Removes highlights for every component of the group, not only the first main step that
        /// was added.
        /// </summary>
        private void UnregisterStep()
        {
            if (_now == null)
            {
                return;
            }

            if (_now.SupportSteps != null)
            {
                foreach (var support in _now.SupportSteps)
                {
                    _interactableManager.RemoveSelectComponent(support.Path, support.ComponentUid);
                }
            }

            if (_now.MainSteps != null)
            {
                foreach (var step in _now.MainSteps)
                {
                    _interactableManager.RemoveSelectComponent(step.Path, step.ComponentUid);
                }
            }

            _now = null;
        }

        /// <summary>
        /// Main steps are matched by path alone. A request matching that step's path and component
        /// returns at once. A request with the same path but a different component highlights the
        /// main step at that path, or only refreshes if it is already current. Otherwise support
        /// steps are searched by path.
        /// </summary>
        private void GoToStepByPath(string path, string componentUid)
        {
            if (_now == null)
            {
                return;
            }

            var index = _now.MainSteps.FindIndex(f => f.Path == path);
            if (index != -1)
            {
                var step = _now.MainSteps[index];
                if (step.Path == path && step.ComponentUid == componentUid)
                {
                    return;
                }

                if (!SetMainStepByIndex(index))
                {
                    _interactableManager.Update();
                }
                return;
            }

            if (_now.SupportSteps == null)
            {
                return;
            }

            index = _now.SupportSteps.FindIndex(f => f.Path == path);
            if (index == -1)
            {
                return;
            }

            SetSupportStepByIndex(index);
        }

        /// <summary>
        /// Returns false when the step is already current, so the caller can decide whether to
        /// refresh.
        /// </summary>
        private bool SetMainStepByIndex(int index)
        {
            var step = _now.MainSteps[index];
            if (step.Path == _nowPath && step.ComponentUid == _nowComponentUid)
            {
                return false;
            }

            _interactableManager.RemoveSelectComponent(_nowPath, _nowComponentUid);
            _interactableManager.AddSelectComponent(step.Path, step.ComponentUid);
            SetNow(step.Path, step.ComponentUid);

            _interactableManager.Update();
            return true;
        }

        private void SetSupportStepByIndex(int index)
        {
            var step = _now.SupportSteps[index];
            if (step.Path == _nowPath && step.ComponentUid == _nowComponentUid)
            {
                return;
            }

            _interactableManager.RemoveSelectComponent(_nowPath, _nowComponentUid);
            _interactableManager.AddSelectComponent(step.Path, step.ComponentUid);
            SetNow(step.Path, step.ComponentUid);

            _interactableManager.Update();
        }

        private void SetNow(string path, string componentUid)
        {
            _nowPath = path;
            _nowComponentUid = componentUid;
        }
    }
}
