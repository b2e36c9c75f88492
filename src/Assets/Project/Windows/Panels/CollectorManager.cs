/*
 * Runs the collector station panel: it takes the current station in Attach, then wires the
 * selection system, the view and the player's stack container to that station's output storage in
 * Listen, and undoes those subscriptions in Unlisten. The player can move all output into the
 * container, watch an ad to boost the output stacks, or watch an ad to open extra output cells
 * whose open state is kept in the station's Data entries. While the view is active, Step advances
 * the station clock about once a second and refreshes the view. Attach must run before Listen,
 * since every handler reads _instance.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Zenject;
using Acme.Localization.Controllers;
using Acme.Analytics;
using Containers;
using Containers.Models;
using Containers.Controllers;
using Survival.Views.Panels;
using Survival.Models;
using Survival.Controllers;
using Survival.Widgets;
using Survival.Signals;
using Acme.Advertising;
using Acme.Advertising.Enums;

namespace Survival.Windows.Panels
{
    /// <summary>
    /// Acts as a backpack panel with Uid "Collector" and as a steppable object whose Step is called
    /// from outside.
    /// </summary>
    public class CollectorManager: IBackpack, Spreadsheets.Stepables.IStepable
    {
        readonly UICollectorPanel _view;
        readonly SelectionManager _selection;
        readonly PaidAdvertise _advertise;
        readonly StationManager _stations;
        readonly LocalizationManager _localization;
        readonly AnalyticsManager _analytics;
        readonly StackContainer _container;
        readonly UIDragItem _dragItem;
        readonly TestAdvSwitch _advSwitch;
        /// <summary>
        /// Index of the cell whose unlock ad is playing; the ad callback has no index of its own,
        /// so OnCompleteVideoCell reads it from here.
        /// </summary>
        int _clicked;

        /// <summary>
        /// Station captured in Attach; every other member reads it, so it must be set before Listen
        /// or any callback runs.
        /// </summary>
        private StationInstance _instance;

        /// <summary>
        /// Whole seconds from the Windows file-time count, the value passed to the station's
        /// Refresh in Step.
        /// </summary>
        long _seconds;
        /// <summary>
        /// Realtime of the last station refresh; it starts at 0, so the first Step after more than
        /// a second of runtime refreshes at once.
        /// </summary>
        float _lastTime;
        bool _isAdvEnable;

        public CollectorManager(UICollectorPanel view, SelectionManager selection, PaidAdvertise advertise, StationManager stations, LocalizationManager localization, AnalyticsManager analytics, StackContainer container, UIDragItem dragItem, TestAdvSwitch advSwitch)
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

        public string Uid => "Collector";

        public void Attach(Transform parent)
        {
            _view.Attach(parent);
            // Captures the station at attach time, so the panel keeps working on it even if the
            // manager's Current changes later.
            _instance = _stations.Current;
        }

        public void Detach() => _view.Detach();

        public void Listen()
        {
            // The put and click filters only restrict this station's output storage, and Unlisten
            // removes them again.
            _selection.PutFilter(PutFilter);
            _selection.Filter(FilterClick);

            _selection.Listen(Refresh);
            _selection.Register(_instance.StorageOutput);
            // The localization key is built from Uid and evaluates to "Station.Collector".
            var model = _localization.Get($"Station.{Uid}", _instance.Name);
            _view.Listen(model, OnCollect, OnVideo, OnOpenCell, _dragItem);
            // The two OnClick overloads are told apart by delegate type: one takes an explicit
            // storage, the other always uses the station's input storage.
            _view.ContainerListen(OnClick, OnClick, _instance.StorageOutput);
            _view.OpenCraftWindow(_instance.Manufacture.Recipe);
            _selection.Refresh();

            _container.Listen(Refresh);
            _advSwitch.Listen(AdvSwitch);

            // Restores cells 0 and 1 that an earlier ad already opened: a Data entry "Cell0" or
            // "Cell1" with Value 1 makes the view deactivate that cell with true. A missing entry
            // or any other value leaves the cell alone.
            for(int i = 0; i < 2; i++)
            {
                var cell = _instance.Data.FirstOrDefault(f => f.Key == $"Cell{i}");
                if(cell != null && cell.Value == 1)
                {
                    _view.Deactivate(i, true);
                }
            }
        }

        public void Unlisten()
        {
            _selection.Unlisten(Refresh);
            _container.Unlisten(Refresh);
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
            // checked; every other put passes with true.
            if (_instance != null && _instance.StorageOutput != null && storage != null && storage.Storage == _instance.StorageOutput && cell != null && cell.Thing != null)
            {
                var selected = storage.Storage.Selected;
                // The selected stack must hold the same thing Uid as the target cell. For example,
                // wood onto a stone cell is refused.
                if (selected == null || selected.Thing == null || selected.Thing.Uid.Uid != cell.Thing.Uid.Uid)
                    return false;
                if (cell.Thing == null)
                    return true;
                // The merged stack must fit one stack size. For example, a selection of 40 onto a
                // cell of 15 with StackSize 50 gives 55 and is refused.
                if (cell.Quantity + selected.Quantity > selected.Thing.StackSize)
                    return false;
            }
            return true;
        }

        bool FilterClick(Cell cell, int index, CellContainer storage)
        {
            // Returns false only for a click on an occupied cell of this station's output storage;
            // all other clicks get true.
            if (_instance != null && _instance.StorageOutput != null && storage != null && storage.Storage == _instance.StorageOutput && cell != null && cell.Thing != null)
                return false;
            return true;
        }

        private void OnOpenCell(int index)
        {
            _clicked = index;
            _advertise.Show(Advertise.CollectorCollectDouble, OnCompleteVideoCell);
        }

        void OnCompleteVideoCell(AdvertiseResult advertiseResult)
        {
            if (advertiseResult != AdvertiseResult.Success)
                return;
            var id = $"Cell{_clicked}";
            // Stores the unlock as Value 1 under the same "Cell{index}" key that Listen reads
            // back. First needs that entry to exist in Data.
            _instance.Data.First(x => x.Key == id).Value = 1;
            // Passes false here, where Listen passes true, when it deactivates the cell.
            _view.Deactivate(_clicked, false);
            _view.Refresh(_instance.StorageOutput);

            var data = new Dictionary<string, object>()
            {
                {"containerindex", _clicked.ToString()}
            };
            _analytics.Event("station.container.open", data);
        }

        void OnClick(int index, IStorage storage)
        {
            _selection.OnClick(index, storage);
        }

        void OnCollect()
        {
            // Cells 0 and 1 are always collected. From index 2 on, the Data entry at the same
            // position gates the cell, and a Value of 0 skips it.
            for(int i = 0; i < _instance.StorageOutput.Cells.Length; i++)
            {
                if(i > 1)
                {
                    var cell = _instance.Data[i];
                    if(cell.Value == 0)
                        continue;
                }
                var fromCell = _instance.StorageOutput.Cells[i];
                if(fromCell.Thing == null)
                    continue;
                // A cell whose whole quantity does not fit in the container is left untouched; no
                // partial transfer is made.
                if(!_container.IsEnoughSpace(fromCell.Thing.Uid, fromCell.Quantity))
                    continue;
                _container.Put(fromCell.Thing.Uid, fromCell.Quantity);
                fromCell.Reset();
            }
            _selection.Refresh();
            // Fires the output storage after the loop, so its listeners are notified once instead
            // of once per moved cell.
            _instance.StorageOutput.Fire();
        }

        void OnClick(int index)
        {
            _selection.OnClick(index, _instance.StorageInput);
        }
        /// <summary>
        /// Last known output state, so SetActiveCollect runs only when the state changes. It starts
        /// at the enum's default value, so a first state equal to that default makes no call.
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
                    // Doubles each stack, capped at its stack size: with Quantity 10 and StackSize
                    // 50, 10 is added to give 20; with Quantity 30, 60 exceeds 50, so 20 is added
                    // to give exactly 50.
                    var quantity = cell.Quantity * 2;
                    if(quantity > cell.Thing.StackSize)
                    {
                        quantity = cell.Thing.StackSize - cell.Quantity;
                    }
					else 
					{
						quantity = cell.Quantity;
					}
					// A cell already at its stack size gets 0 here and is skipped.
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

        /// <summary>
        /// Does nothing while the view is hidden, so the station is only refreshed from here while
        /// the panel is shown.
        /// </summary>
        public void Step()
        {
            if(!_view.gameObject.activeInHierarchy)
                return;

            // Throttles to once per second or more of real time. For example, 2.7 seconds since
            // _lastTime gives second = 2, and the station is refreshed with the current file-time
            // seconds.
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
