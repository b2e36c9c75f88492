/*
 * Backpack panel for a chest station. Attach takes the current station from StationManager and
 * binds the view to the station's input storage. Listen registers that storage with the shared
 * selection manager, builds a localized title and wires up the click, drag and video callbacks. It
 * also marks the cells that were already unlocked and makes the view blink. Watching a rewarded
 * video for a cell stores 1 under that cell's "Cell{n}" data key, updates the view and sends an
 * analytics event. Attach must run before Listen and Unlisten, because both use the station
 * instance that Attach sets.
 */
using System.Collections.Generic;
using System.Linq;
using Acme.Analytics;
using Acme.Gui.Interfaces;
using Acme.Localization.Controllers;
using Containers;
using Containers.Controllers;
using Other;
using Survival.Controllers;
using Survival.Models;
using Survival.Signals;
using Survival.Views.Panels;
using Survival.Widgets;
using UnityEngine;

namespace Survival.Windows.Panels
{
	public class ChestManager : IBackpack
	{
		private readonly UIChestPanel _view;
		private readonly SelectionManager _selection;
		private readonly Acme.Advertising.PaidAdvertise _advertise;
		private readonly StationManager _stations;
		private readonly LocalizationManager _localization;
		private readonly AnalyticsManager _analytics;
		private readonly UIDragItem _dragItem;
		private readonly TestAdvSwitch _advSwitch;
		/// <summary>
		/// Holds the index of the cell whose video was requested, because the ad completion
		/// callback carries only the result and not the index.
		/// </summary>
		private int _clicked;
		private bool _isAdvEnable;
		private StationInstance _instance;
		
		public ChestManager(UIChestPanel view, SelectionManager selection, Acme.Advertising.PaidAdvertise advertise,
			StationManager stations, LocalizationManager localization, AnalyticsManager analytics, UIDragItem dragItem, TestAdvSwitch advSwitch)
		{
			_view = view;
			_selection = selection;
			_advertise = advertise;
			_stations = stations;
			_localization = localization;
			_analytics = analytics;
			_dragItem = dragItem;
			_advSwitch = advSwitch;
		}

		public string Uid => "Chest";

		public void Attach(Transform parent)
		{
			_view.Attach(parent);
			// The station is read at attach time, so the panel follows whichever station is
			// current when it opens.
			_instance = _stations.Current;
			_view.Set(_instance.StorageInput);
		}

		public void Detach()
		{
			_view.Detach();
		}

		public void Listen()
		{
			_selection.Listen(_view.Refresh);
			_selection.Register(_instance.StorageInput);
			
			var title = _localization.Get("Station.Chest", _instance.Name);
			_view.Listen(title, OnClick, OnDrag, OnVideo, _dragItem);
			// The selection is refreshed only after the storage has been registered and the view's
			// callbacks are set.
			_selection.Refresh();
			
			// Each Data entry whose Value is 1 calls Deactivate(i, true) on cell i. Value 1 is
			// also what OnComplete stores once a video has been watched.
			for (var i = 0; i < _instance.Data.Length; i++)
				if (_instance.Data[i].Value == 1)
					_view.Deactivate(i, true);
			
			_view.Blink();
			
			_advSwitch.Listen(AdvSwitch);
		}
		
		public void Unlisten()
		{
			_selection.Unlisten(_view.Refresh);
			_selection.Unregister(_instance.StorageInput);
			
			_view.Unlisten();
			_view.Off();
			
			_advSwitch.Unlisten(AdvSwitch);
		}
		
		private void AdvSwitch(bool isAdvEnable)
		{
			_isAdvEnable = isAdvEnable;
		}

		void OnClick(int index, IStorage storage)
		{
			_selection.OnClick(index, storage);
		}

		void OnDrag(int index, IStorage storage)
		{
			_selection.OnDrag(index, storage);
		}

		void OnVideo(int index)
		{
			D.Log("Click", index);
			_clicked = index;
			_advertise.Show(Acme.Advertising.Enums.Advertise.Video, OnComplete);
		}

		void OnComplete(Acme.Advertising.Enums.AdvertiseResult advertiseResult)
		{
			D.Log("Vidosik", _clicked, "is complete.", advertiseResult);
			// Any result other than Complete leaves the cell locked and sends no analytics event.
			if (advertiseResult != Acme.Advertising.Enums.AdvertiseResult.Complete)
				return;
			// For example, a click on index 2 looks up the key "Cell2". First throws if no entry
			// has that key.
			var id = $"Cell{_clicked}";
			_instance.Data.First(x => x.Key == id).Value = 1;
			D.Log("VV", JsonUtility.ToJson(_instance.Data.First(x => x.Key == id)));
			_view.Deactivate(_clicked, false);
			_view.Refresh();

			var parameters = new Dictionary<string, object>
			{
				{"containerindex",  _clicked.ToString() },
			};
			_analytics.Event("station.container.open", parameters);
		}
	}
}
