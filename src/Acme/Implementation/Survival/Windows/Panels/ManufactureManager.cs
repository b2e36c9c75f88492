/*
 * Runs the crafting-station panel: it moves items between the player's stack container and the
 * current station's input and output storages, tracks the recipe choice and advances production.
 * Attach must come before Listen, because Attach takes the current station instance that Listen,
 * Step and the handlers use. Listen installs the put and click filters, registers both station
 * storages with the selection manager, and opens either the recipe list for an empty station or
 * the craft window for the active recipe. Unlisten removes those hooks. Step drives production
 * from wall-clock seconds plus boost time, which completed speed-ups raise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Analytics;
using Acme.Cloud.DataService.Interfaces;
using Acme.Gui.Abstractions;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Acme.Localization.Controllers;
using Containers;
using Containers.Controllers;
using Containers.Models;
using Spreadsheets.Stepables;
using Statistics.Signals;
using Survival.Controllers;
using Survival.Models;
using Survival.Signals;
using Survival.Views.Panels;
using Survival.Widgets;
using UnityEngine;
using Zenject;

namespace Survival.Windows.Panels
{
    public class ManufactureManager : IBackpack, IStepable, IPanel
	{
	    public class Transitions
	    {
	        public readonly OpenSignal<AlertPopupManager, string> Alert;

	        public Transitions(WindowsController window)
	        {
	            Alert = window.Window<AlertPopupManager, string>();
	        }
	    }


		private readonly UIManufacturePanel _view;
	    private readonly SelectionManager _selection;
	    private readonly PaidAdvertise _advertise;
	    private readonly StationManager _stations;
        private readonly StackContainer _container;
	    private readonly LocalizationManager _localization;
	    private readonly UIDragItem _dragItem;
	    private readonly AnalyticsManager _analytics;
        private readonly IDataService _dataService;
	    private readonly Transitions _transitions;
	    private readonly StatisticsInc _statisticsInc;
	    private readonly TestAdvSwitch _advSwitch;
	    private StationInstance _instance;
        /// <summary>
        /// Last output state sent to the view; Refresh toggles the Collect button only when the
        /// state differs from this value.
        /// </summary>
        private StationInstance.StoragesStateEnum _outputStorageState;
        /// <summary>
        /// Seconds added to the wall-clock time given to the station. Each completed speed-up adds
        /// 30, and no code here lowers it.
        /// </summary>
        private long _boostTime = 0;
        private long _seconds = 0;
	    private bool _isAdvEnable;
	    /// <summary>
	    /// Realtime of the last station refresh. It starts at 0, so the first Step more than one
	    /// second after startup refreshes at once.
	    /// </summary>
	    private float _lastTime;

	    public ManufactureManager(
	        UIManufacturePanel view, 
	        SelectionManager selection, 
	        PaidAdvertise advertise,
	        StationManager stations,
            StackContainer container, 
	        LocalizationManager localization, 
	        UIDragItem dragItem,
	        AnalyticsManager analytics,
            IDataService dataService, 
	        Transitions transitions,
	        StatisticsInc statisticsInc,
	        TestAdvSwitch advSwitch
	        )
	    {
	        _view = view;
	        _selection = selection;
	        _advertise = advertise;
	        _stations = stations;
            _container = container;
	        _localization = localization;
	        _dragItem = dragItem;
            _analytics = analytics;
            _dataService = dataService;
	        _transitions = transitions;
	        _statisticsInc = statisticsInc;
	        _advSwitch = advSwitch;
	    }

	    public string Uid => "Manufacture";

	    public StationInstance Instance => _instance;

	    private static bool HasInternet()
	    {
	        return Application.internetReachability != NetworkReachability.NotReachable;
	    }

	    public void Attach(Transform parent)
	    {
            _view.Attach(parent);
	        _instance = _stations.Current;
	    }

	    public void Detach()
	    {
            _view.Detach();
	    }

	    public void Listen()
	    {
            _selection.PutFilter(PutFilter);
	        _selection.Filter(FilterClick);
		    _selection.Listen(Refresh);
		    _selection.Register(_instance.StorageInput);
		    _selection.Register(_instance.StorageOutput);

		    var name = _localization.Get("Station."+Uid, _instance.Name);
		    _view.Listen(name, _container.Storage, _instance.Recipes, OnRecipes,OnSpeedUp, OnCollect , OnRecieptSelect, _dragItem);
		    _view.ContainerListen(OnClick, OnDrag, _instance.StorageInput);
		    _view.ContainerListen(null, null, _instance.StorageOutput);
		    _selection.Refresh();
		    _container.Listen(_view.Refresh);
		    _instance.IsEmptyStorages(_instance.StorageInput, _instance.StorageOutput);

		    _instance.OnStoregesState += InstanceOnOnStoregesState;

		    if (_instance.StoragesState == StationInstance.StoragesStateEnum.Empty)
		        _view.OpenRecipiesPanel();
		    else
		        _view.OpenCraftWindow(_instance.Manufacture.Recipe);
            _advSwitch.Listen(AdvSwitch);
            Refresh();
        }
        public void Unlisten()
	    {
	        _selection.PutUnfilter(PutFilter);
	        _selection.Unfilter(FilterClick);
            _selection.Unlisten(Refresh);
	        _selection.Unregister(_instance.StorageInput);
	        _selection.Unregister(_instance.StorageOutput);
	        _view.ContainerUnlisten(_instance.StorageInput);
	        _view.ContainerUnlisten(_instance.StorageOutput);
	        _view.Unlisten();
            _container.Unlisten(_view.Refresh);
	        _instance.OnStoregesState -= InstanceOnOnStoregesState;
	        _advSwitch.Unlisten(AdvSwitch);
        }

	    private void AdvSwitch(bool isAdvEnable)
	    {
	        _isAdvEnable = isAdvEnable;
	    }

	    private void InstanceOnOnStoregesState(StationInstance.StoragesStateEnum storagesStateEnum)
	    {
	        if (storagesStateEnum == StationInstance.StoragesStateEnum.Empty)
	        {
	            _view.ShowRecipiesButton();
	        }
        }

	    /// <summary>
	    /// Before switching recipe, puts every input item back into the stack container and resets
	    /// its cell. It then sets the recipe and opens that recipe's craft window.
	    /// </summary>
	    private void OnRecieptSelect(int index)
	    {
	        foreach (var cell in _instance.StorageInput.Cells)
	        {
	            if (cell.Thing == null) continue;
	            _container.Put(cell.Thing.Uid, cell.Quantity);
                cell.Reset();
	        }

	        _instance.SetRecipe(index);
	        _view.OpenCraftWindow(_instance.Recipes[index]);
	        if (_instance.StoragesState == StationInstance.StoragesStateEnum.Empty)
	        {
	            _view.ShowRecipiesButton();
            }
	    }

		/// <summary>
		/// Decides whether the selected item may be put into a cell, and output cells always
		/// refuse. For an occupied input cell, a recipe must be set, the storage's selected thing
		/// must share the cell's thing Uid, and the merged quantity must fit the stack size: 7 in
		/// the cell plus 5 selected with a stack size of 10 is refused. Everything else passes.
		/// </summary>
		private bool PutFilter(Cell cell, int index, CellContainer storage)
		{
			if ((_instance!=null)&&(_instance.StorageOutput != null))
			{
				if ((storage != null) && (storage.Storage == _instance.StorageOutput))
				{
					return false;
				}

				if (storage.Storage.Uid == _instance.StorageInput.Uid)
				{
					if ((cell != null) && (cell.Thing != null))
					{

				        if (_instance.Manufacture.Recipe == null) return false;
                        var selected = storage.Storage.Selected;
                        if ((selected == null) || (selected.Thing==null) || (selected.Thing.Uid.Uid != cell.Thing.Uid.Uid)) return false;
				        if (cell.Thing == null) return true;
				 
				        if ((cell.Quantity + selected.Quantity) > selected.Thing.StackSize) return false;
						
					}
				}
			}
		    return true;
		}

	    /// <summary>
	    /// Click/drag filter in which output cells refuse. For an occupied input cell, the thing
	    /// must match the recipe ingredient at the same index, and its quantity plus the quantity
	    /// already in the storage cell at that index must fit the stack size. Everything else
	    /// passes.
	    /// </summary>
	    private bool FilterClick(Cell cell, int index, CellContainer storage)
        {
            if ((_instance != null) && (_instance.StorageOutput != null) && (storage != null))
            {
                if (storage.Storage.Uid == _instance.StorageOutput.Uid)
                {
                    return false;
                }

                if (storage.Storage.Uid == _instance.StorageInput.Uid)
                {
                    if ((cell != null) && (cell.Thing != null))
                    {
                        var ingredient = _instance.Manufacture.Recipe.Consume[index];
                        var find = storage.Storage.Cells[index];
                        if (ingredient.Thing.Uid != cell.Thing.Uid.Uid)
                        {
                            return false;
                        }
                        if (find.Thing == null) return true;
                        if ((find.Quantity + cell.Quantity) > cell.Thing.StackSize) return false;

                    }
                }
            }
            return true;
        }

	    /// <summary>
	    /// Moves each output stack that the stack container has room for and resets its cell.
	    /// Stacks without room stay where they are, so a collect can be partial. Afterwards it
	    /// refreshes the selection, fires the output storage's signal and sends a statistics event.
	    /// </summary>
	    public void OnCollect()
	    {
	        foreach (var cell in _instance.StorageOutput.Cells)
	        {
	            if (cell.Thing == null) continue;
	            if (!_container.IsEnoughSpace(cell.Thing.Uid, cell.Quantity)) continue;
                _container.Put(cell.Thing.Uid, cell.Quantity);
                cell.Reset();
            }
            _selection.Refresh();
            _instance.StorageOutput.Fire();
           
            _statisticsInc.Fire("interface.backpack.collectall");
        }

        /// <summary>
        /// Opening the recipe list is refused while any output cell holds a thing, and also when
        /// the input items cannot all be returned. Each refusal opens an alert with its own key.
        /// </summary>
        private void OnRecipes()
	    {

            if (!IsCooking())
            {
                if(DropInputContainer())
                {
                    _view.OpenRecipiesPanel();
                }
                else
                {
                    Debug.Log("Inventory is full");
                    _transitions.Alert.Fire("NotEnoughSpace");
                }
                _selection.Refresh();
            }
            else
            {
                Debug.Log("Now coooking");
                _transitions.Alert.Fire("IsCooking");
            }
        }

        /// <summary>
        /// Returns input items cell by cell and stops at the first one without room, returning
        /// false. Cells returned before that point stay emptied, so a false result can leave the
        /// input partly cleared.
        /// </summary>
        private bool DropInputContainer()
	    {
            foreach (var cell in _instance.StorageInput.Cells)
            {
                if (cell.Thing == null) continue;
                if (!_container.IsEnoughSpace(cell.Thing.Uid, cell.Quantity)) return false;
                _container.Put(cell.Thing.Uid, cell.Quantity);
                cell.Reset();
            }

	        return true;
        }

        private bool IsCooking()
	    {
	        return _instance.StorageOutput.Cells.Any(f => f.Thing != null);
	    }

	    private void RefreshInput()
	    {
	        _view.Refresh(_instance.StorageInput);
        }
	    
	    private void RefreshOutput()
        {
            _view.Refresh(_instance.StorageOutput);
        }


        private void Refresh()
	    {
	        _view.Refresh(_instance.StorageInput);
	        _view.Refresh(_instance.StorageOutput);
            var state = _instance.IsEmptyStorages(_instance.StorageOutput);
		    if (_outputStorageState != state)
		    {
		        _view.SetActiveCollect(state == StationInstance.StoragesStateEnum.FilledOut);
		        _outputStorageState = state;
		    }
		}

	    /// <summary>
	    /// Reports paused whenever the view's game object is inactive in the hierarchy.
	    /// </summary>
	    public bool IsPaused => !_view.gameObject.activeInHierarchy;

        /// <summary>
        /// Does nothing while the recipe window is open, or until more than one real second has
        /// passed since the last refresh. Then the station refreshes with the UTC file time in
        /// whole seconds (100-nanosecond ticks divided by 10,000,000) plus _boostTime. Progress and
        /// the internet indicator update only on these refresh steps; progress is Estimaged over
        /// the recipe duration, so 15 of 60 gives 0.25.
        /// </summary>
        public void Step()
		{
            if (_view.RecipieWindowOpen) return;
		    if (Time.realtimeSinceStartup - _lastTime <= 1) return;
		    int seconds = (int)(Time.realtimeSinceStartup - _lastTime);
		    if (seconds > 0)
		    {
                _seconds = DateTime.UtcNow.ToFileTimeUtc()/ 10000000L;
		        _stations.Current.Refresh(_seconds + _boostTime);
		        _lastTime = Time.realtimeSinceStartup;
            }

            _view.Set(_stations.Current.Manufacture.Estimaged, _stations.Current.Manufacture.Estimaged / (float)_stations.Current.Manufacture.Recipe.Duration);
            Refresh();

            if (!HasInternet())
            {
                _view.NoInternet();
            }
            else
            {
                _view.Internet();
            }
        }

		private void OnClick(int index, IStorage storage)
		{
			_selection.OnClick(index, storage);
		}

		private void OnDrag(int index, IStorage storage)
		{
			_selection.OnDrag(index, storage);
		}

		/// <summary>
		/// Requires internet. The first speed-up stores the Video.Boost key and completes at once,
		/// while later ones show an ad and boost only if it completes.
		/// </summary>
		private void OnSpeedUp()
        {
            D.Log("Click");
            if(!HasInternet())return;
            _view.Internet();
			if (_dataService.Has("Video.Boost"))
			{
			    _advertise.Show(Advertise.OpenGift, OnComplete);
			}
			else
			{
                _dataService.SetInt("Video.Boost",1);
                OnComplete(AdvertiseResult.Complete);
			}
		}

		/// <summary>
		/// Ignores any result other than Complete. A completed result adds 30 seconds of boost and
		/// sends an analytics event with the station name.
		/// </summary>
		private void OnComplete(AdvertiseResult advertiseResult)
		{
			if (advertiseResult != AdvertiseResult.Complete) return;
			_boostTime += 30;
		    _analytics.Event("station.boost", new Dictionary<string, object>
		    {
		        {"name", _instance.Name},
		    });
		}
	}
}
