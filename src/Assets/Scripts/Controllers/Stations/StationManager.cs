/*
 * Turns each station component in the scene into a runtime StationInstance with its own containers
 * and entries, shows a marker for it, and opens the backpack window on that station when the
 * marker is used. InitializeStation registers the instance and its marker. The component's
 * Disposed event unregisters both and removes the station's storages from the factory. Markers are
 * grouped by station name so each gets a numbered support uid, and the numbers are rewritten
 * whenever one is removed. Initialize must run before any open, because OnOpen reads the player
 * record that Initialize loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Analytics;
using Containers;
using Containers.Controllers;
using Containers.Models;
using InteractableInterface;
using InteractableInterface.Signals;
using Markers.Models;
using Markers.Signals;
using Other;
using Save.Models;
using Survival.Components;
using Survival.Models;
using Survival.Signals;
using Survival.Windows;
using Things.Models;
using UnityEngine;
using Zenject;

namespace Survival.Controllers
{
	public class StationManager : IInitializable
	{
		/// <summary>
		/// The station whose window was last opened. OnOpen sets it and OnClose reads its name for
		/// the analytics event. Closing does not clear it.
		/// </summary>
		public StationInstance Current { get; private set; }
		private readonly Stations _stations;
		private readonly ContainersFactory _factory;
		private readonly Transitions _transitions;
		private readonly PaidAdvertise _advertise;
		private readonly AnalyticsManager _analitics;
		private readonly ScreenStateChange _screenState;
		private readonly BackpackClose _backpackClose;
		/// <summary>
		/// All live station instances, looked up by component uid in OnOpen and FindInstance.
		/// </summary>
		private readonly List<StationInstance> _instances = new List<StationInstance>();
		private readonly ListenMarker _listenMarker;
		private readonly UnlistenMarker _unlistenMarker;
		private readonly Items _itemsDb;
		private readonly CollectItems _collectItems;
		private readonly Statistics.Signals.StatisticsAdd _statisticsAdd;
		private readonly UpdateInterfaceTree _updateInterfaceTree;
		private readonly Observer.ObserverManager _observerManager;
		private readonly EventMessage _eventMessage;
		private readonly PlayerManager _playerManager;

		/// <summary>
		/// Markers grouped by station name. A marker's position in its group is the number in its
		/// SupportUid.
		/// </summary>
		private Other.DictionaryList<string, Marker> _stationMarkers = new Other.DictionaryList<string, Marker>();


		/// <summary>
		/// Set when a station opens. OnClose measures the open duration from this time.
		/// </summary>
		private DateTime _openTime;
		/// <summary>
		/// Updated by the Swimming signal. While it is true, stations refuse to open.
		/// </summary>
		private bool _isSwim = false;

		private PlayerJson _player;
		private Observer.Interfaces.IObserver<bool> _isUseActivity;
		public StationManager(
			Stations stations,
			ContainersFactory factory,
			OpenStation open,
			Transitions transitions,
			PaidAdvertise advertise,
			AnalyticsManager analitics,
			ScreenStateChange screenState,
			BackpackClose backpackClose,
			ListenMarker listenMarker,
			UnlistenMarker unlistenMarker,
			Items itemsDb,
			Swimming onSwimming,
			CollectItems collectItems,
			Statistics.Signals.StatisticsAdd statisticsAdd,
			UpdateInterfaceTree updateInterfaceTree,
			Observer.ObserverManager observerManager,
			EventMessage eventMessage,
			PlayerManager playerManager)
		{
			_stations = stations;
			_factory = factory;
			_transitions = transitions;
			_advertise = advertise;
			_analitics = analitics;
			_screenState = screenState;
			_backpackClose = backpackClose;
			_listenMarker = listenMarker;
			_unlistenMarker = unlistenMarker;
			_itemsDb = itemsDb;
			_collectItems = collectItems;
			_statisticsAdd = statisticsAdd;

			_updateInterfaceTree = updateInterfaceTree;
			_observerManager = observerManager;
			_eventMessage = eventMessage;
			_playerManager = playerManager;

			// Both handlers stay subscribed for the manager's lifetime. OnClose reports whatever
			// station is held in Current.
			open.Listen(OnOpen);
			_backpackClose.Listen(OnClose);
			_isUseActivity = _observerManager.GetObserver<bool>("UseActivity");
			onSwimming.Listen((p) => _isSwim = p);
		}

		private void OnClose()
        {
			// Seconds since the last open, rounded by TimeManager, are sent under an event name
			// built from the current station's name.
			var time = (DateTime.Now - _openTime).TotalSeconds;
			var t = TimeManager.RoundTime(time);
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "Time", t }
			};
			_analitics.Event($"window.look.{Current.Name}", parameters);
		}

		public void InitializeStation(UIStationComponent component)
		{
			var station = _stations.Find(component.Station);
			// The component uid is appended to each container and entry uid, so two components of
			// the same station type get separate storage.
			var storages = station.Containers.Select(c => _factory.Container(c.Uid + component.Uid, c.Size)).ToArray();
			var entries = station.Entries.Select(e => _factory.Entry(e.Key + component.Uid, e)).ToArray();
			var instance = new StationInstance(component.Uid, station, storages, entries, _analitics, _collectItems, _statisticsAdd);
			_instances.Add(instance);

			// The marker floats one unit above the component, and using it calls OnOpen for this
			// component.
			var marker = new Marker(
				instance.Name + instance.Uid,
				component.Icon,
				component.transform.position + Vector3.up,
				2.5f,
				true,
				false,
				() => OnOpen(component)
			);

			// The number is taken before the marker joins its group: with two Campfire markers
			// already listed, this one becomes Campfire3.
			marker.SupportUid = GetSupportName(instance.Name);
			
			_listenMarker.Fire(marker);
			_stationMarkers.Add(instance.Name, marker);
			// The marker leaves its group first, so that UpdateMarkerName renumbers the remaining
			// markers from 1. Only then is it unregistered and the instance's storages released.
			component.Disposed += () =>
			{
				_stationMarkers.Remove(instance.Name, marker);
				UpdateMarkerName();
				_unlistenMarker.Fire(marker);
				if (instance != null)
					OnDestroyStation(instance);
			};
		}

		private string GetSupportName(string name)
        {
			if (_stationMarkers.ContainsKey(name))
            {
				return name + (_stationMarkers[name].Count + 1).ToString();
			}
			else { return name + "1"; }
		}

		/// <summary>
		/// Rewrites each marker's SupportUid as its name plus its 1-based position, which closes
		/// gaps. For example, removing Campfire2 of three turns the old Campfire3 into Campfire2.
		/// The interface tree is refreshed afterwards.
		/// </summary>
		private void UpdateMarkerName()
        {
			foreach (var marker in _stationMarkers)
            {				
				var num = 1;
				foreach (var item in marker.Value)
                {					
					item.SupportUid = marker.Key + num.ToString();
					num++;
				}				
			}
			_updateInterfaceTree.Fire();
		}

		private void OnOpen(UIStationComponent component)
		{
			// The tutorial event fires on every campfire open before the tutorial is done, even
			// when the open is refused just below.
			if(!_player.IsDoneTutorial && component.Station == "Campfire")
            {
				_eventMessage.Fire("CookFish", EventMessageType.Finish);
			}

			// Nothing opens while an activity is in use or the player is swimming.
			if (_isUseActivity.Value || _isSwim)
				return;
			
			_openTime = DateTime.Now;

			// Components with no registered instance are ignored.
			var instance = _instances.Find(x => x.Uid == component.Uid);
			if (instance != null)
			{
				_screenState.Fire(ScreenState.Station);
				Current = instance;
				// Opens the backpack window with the station's kind as its argument.
				_transitions.Backpack.Fire(instance.Kind);
				_advertise.Preload(Advertise.Rv);
                Dictionary<string, object> parameters = new Dictionary<string, object>
				{
					{ "name", instance.Name }
				};

				_analitics.Event("player.station.open", parameters);
			}
		}

		private void OnDestroyStation(StationInstance station)
		{
			// Instances are removed by uid, so every instance sharing that uid goes. Only the
			// input and output storages are released from the factory.
			_instances.RemoveAll(f => f.Uid == station.Uid);
			if (station.StorageInput != null)
			{
				_factory.RemoveContainer(station.StorageInput.Uid);
			}
			if (station.StorageOutput != null)
			{
				_factory.RemoveContainer(station.StorageOutput.Uid);
			}
		}

		public StationInstance FindInstance(string uid)
		{
			return _instances.Find(instance => instance.Uid == uid);
		}

		public void Initialize()
		{
			_player = _playerManager.GetPlayerJson();
		}

		/// <summary>
		/// Holds the backpack window opener so that it can be injected as one object.
		/// </summary>
		public class Transitions
		{
			public readonly Acme.Gui.Signals.OpenSignal<BackpackManager, string> Backpack;

			[Inject]
			public Transitions(Acme.Gui.Controllers.WindowsController windows)
			{
				Backpack = windows.Window<BackpackManager, string>();
			}
		}
	}
}
