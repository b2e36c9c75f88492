/*
 * Runs the fabric station panel: it takes the current station in Attach, then wires the selection
 * system and the view to the station's output storage in Listen, and undoes those subscriptions in
 * Unlisten. The player can move all output stacks into the stack container or watch an ad that
 * doubles each output stack up to its stack size. While the view is active, Step advances the
 * station clock about once a second and refreshes the view. Attach must run before Listen, since
 * every handler reads _instance.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Zenject;
using Acme.Localization.Controllers;
using Acme.Analytics;
using Containers;
using Containers.Models;
using Containers.Controllers;
using Survival.Views.UIPanels;
using Survival.Models;
using Survival.Controllers;
using Survival.Widgets;
using Survival.Signals;
using Acme.Advertising;
using Acme.Advertising.Enums;

namespace Survival.Windows.Panels
{
    public class FabricManager: IBackpack, Spreadsheets.Stepables.IStepable
    {
        readonly UIFabricPanel _view;
        readonly SelectionManager _selection;
        readonly PaidAdvertise _advertise;
        readonly StationManager _stations;
        readonly LocalizationManager _localization;
        readonly AnalyticsManager _analytics;
        readonly StackContainer _container;
        readonly UIDragItem _dragItem;
        readonly TestAdvSwitch _advSwitch;
        int _clicked;

        bool _isAdvEnable;

        /// <summary>
        /// Station captured in Attach; Listen, Unlisten and every callback read it.
        /// </summary>
        private StationInstance _instance;

        long _seconds;
        float _lastTime;

        public FabricManager(UIFabricPanel view, SelectionManager selection, PaidAdvertise advertise, StationManager stations, LocalizationManager localization, AnalyticsManager analytics, StackContainer container, UIDragItem dragItem, TestAdvSwitch advSwitch)
        {
            _view = view;
            _selection = selection;
            _advertise = advertise;
            _stations = stations;
            _localization = localization;
            _analytics = analytics;
            _container = container;
            _dragItem = dragItem;
            _advSwitch = advSwitch;
        }

        public string Uid => "Fabric";

        public void Attach(Transform parent)
        {
            _view.Attach(parent);
            _instance = _stations.Current;
        }

        public void Detach() => _view.Detach();

        public void Listen()
        {
            _selection.PutFilter(PutFilter);
            _selection.Filter(FilterClick);

            _selection.Listen(Refresh);
            _selection.Register(_instance.StorageOutput);
            // Uses the fixed key "Station.Fabric" with the station's name.
            var model = _localization.Get("Station.Fabric", _instance.Name);

            _view.Listen(model, OnCollect, OnVideo, _dragItem);
            // The two OnClick overloads are told apart by delegate type; both resolve to the
            // single overload that takes a storage.
            _view.ContainerListen(OnClick, OnClick, _instance.StorageOutput);
            _view.OpenCraftWindow(_instance.Manufacture.Recipe);
            _selection.Refresh();

            _advSwitch.Listen(AdvSwitch);
        }

        public void Unlisten()
        {
            _selection.Unlisten(Refresh);
            _selection.Unregister(_instance.StorageOutput);
            _selection.PutUnfilter(PutFilter);
            _selection.Unfilter(FilterClick);
            _view.ContainerUnlisten(_instance.StorageOutput);
            _view.Unlisten();

            _advSwitch.Unlisten(AdvSwitch);
        }

        void AdvSwitch(bool isAdvEnable)
        {
            _isAdvEnable = isAdvEnable;
        }

        bool PutFilter(Cell cell, int index, CellContainer storage)
        {
            // Only puts into this station's output storage with a non-empty target cell are
            // checked; other puts pass with true.
            if(_instance != null && _instance.StorageOutput != null && storage != null && storage.Storage == _instance.StorageOutput && cell.Thing != null)
            {
                // The stack being placed is taken from the output storage's first cell, not from a
                // selection.
                var selected = storage.Storage.Cells[0];
                if(selected.Thing == null)
                    return false;
                if(selected.Thing.Uid.Uid != cell.Thing.Uid.Uid)
                    return false;
                // The merged stack must fit one stack size. For example, 40 plus 15 against
                // StackSize 50 gives 55 and is refused.
                if(selected.Quantity + cell.Quantity > cell.Thing.StackSize)
                    return false;
            }
            return true;
        }

        bool FilterClick(Cell cell, int index, CellContainer storage)
        {
            // Returns false only for a click on an occupied cell of this station's output storage;
            // all other clicks get true.
            if(_instance != null && _instance.StorageOutput != null && storage != null && storage.Storage == _instance.StorageOutput && cell != null && cell.Thing != null)
                return false;
            return true;
        }

        void OnClick(int index, IStorage storage)
        {
            _selection.OnClick(index, storage);
        }

        void OnCollect()
        {
            // Every output cell is a candidate; a cell whose whole quantity does not fit in the
            // container stays untouched.
            foreach(var fromCell in _instance.StorageOutput.Cells)
            {
                if(fromCell.Thing == null)
                    continue;
                if(!_container.IsEnoughSpace(fromCell.Thing.Uid, fromCell.Quantity))
                    continue;
                _container.Put(fromCell.Thing.Uid, fromCell.Quantity);
                fromCell.Reset();
            }
            _selection.Refresh();
            // Notifies the output storage's listeners once, after all transfers.
            _instance.StorageOutput.Fire();
        }

        /// <summary>
        /// Last known output state, so SetActiveCollect runs only on a change; a first state equal
        /// to the enum's default value makes no call.
        /// </summary>
        StationInstance.StoragesStateEnum _outputStorageState;

        void Refresh()
        {
            _view.Refresh(_instance.StorageOutput);

            var outputStorageState = _instance.IsEmptyStorages(_instance.StorageOutput);
            if(_outputStorageState != outputStorageState)
            {
                _view.SetActiveCollect(outputStorageState == StationInstance.StoragesStateEnum.FilledOut);
                _outputStorageState = outputStorageState;
            }
        }

        void OnVideo()
        {
            // Uses the Advertise.CollectorCollectDouble ad for this boost.
            _advertise.Show(Advertise.CollectorCollectDouble, OnComplete);
        }

        void OnComplete(AdvertiseResult advertiseResult)
        {
            if(advertiseResult == AdvertiseResult.Success)
            {
                foreach(var cell in _instance.StorageOutput.Cells)
                {
                    if(cell.Thing == null)
                        continue;
                    // Doubles each stack up to its stack size: Quantity 10 with StackSize 50 adds
                    // 10; Quantity 30 adds 20 to reach exactly 50; a full stack adds 0 and is
                    // skipped.
                    var quantity = cell.Quantity * 2;
                    if(quantity > cell.Thing.StackSize)
                    {
                        quantity = cell.Thing.StackSize - cell.Quantity;
                    }
					else 
					{
						quantity = cell.Quantity;
					}
					if(quantity > 0){
					    cell.Add(quantity);
					}   					
                }

                var data = new Dictionary<string, object>()
                {
                    {"name", _instance.Name}
                };
                _analytics.Event("station.boost", data);
            }
        }

        public bool IsPaused { get; private set; }

        public void Step()
        {
            // Nothing is refreshed from here while the panel's view is hidden.
            if(!_view.gameObject.activeInHierarchy)
                return;

            // Runs once more than a second of real time has passed; the station gets the current
            // whole seconds of the Windows file-time count, and _lastTime restarts the interval.
            if(Time.realtimeSinceStartup - _lastTime > 1f)
            {
                int second =  (int)(Time.realtimeSinceStartup - _lastTime);
                if(second > 0)
                {
                    _seconds = System.DateTime.UtcNow.ToFileTimeUtc() / 10000000;
                    _stations.Current.Refresh(_seconds);
                    _lastTime = Time.realtimeSinceStartup;
                }
                Refresh();
            }
        }
    }
}
