/*
 * Backpack panel for a Christmas tree station that turns ingredients into random gifts. Attach
 * takes the current station and finds its tree view in the built world. Listen installs put and
 * click filters on the shared selection manager and fixes the station's recipe to its first
 * recipe. It then opens either the gift window, if gifts are still waiting in the output, or the
 * craft window. Refresh enables the collect button only when every input slot holds at least the
 * required amount, and shows tree toy i exactly when slot i does. Collecting fills the output with
 * random gifts and a Dublons amount in station Data. Taking them moves items into the player
 * container, pays the Dublons into the save, resets the cell data and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Analytics;
using Acme.Advertising;
using Acme.Gui.Interfaces;
using Acme.Localization.Controllers;
using Containers;
using Containers.Controllers;
using Containers.Models;
using Construct.Model;
using Survival.Controllers;
using Survival.Models;
using Survival.Signals;
using Survival.Views.Panels;
using Survival.Widgets;
using Things.Models;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;
using Acme.Gui.Signals;

namespace Survival.Windows.Panels
{
	public class ChristmasManager : IBackpack
	{
		private readonly UIChristmasPanel _view;
		private readonly SelectionManager _selection;
		private readonly PaidAdvertise _advertise;
		private readonly StationManager _stations;
		private readonly StackContainer _container;
		private readonly LocalizationManager _localization;
		private readonly UIDragItem _dragItem;
		private readonly AnalyticsManager _analytics;
		private readonly Builder _builder;
		private readonly BackpackClose _backpackClose;
		private readonly ScreenStateChange _stateChange;
		private readonly Transitions _transitions;
		private readonly ChristmasGifts _gifts;
		private readonly SaveGameManager _save;
		private int _clicked;
		private StationInstance _instance;
		private ChristmasTreeView _tree;
		/// <summary>
		/// Set only by Refresh, and OnCollect does nothing while it is false.
		/// </summary>
		private bool _isButtonActive;
		private static bool HasInternet => Application.internetReachability != NetworkReachability.NotReachable;

		public ChristmasManager(UIChristmasPanel view, SelectionManager selection, PaidAdvertise advertise,
			StationManager stations, StackContainer container, LocalizationManager localization, UIDragItem dragItem,
			AnalyticsManager analytics, Builder builder, BackpackClose backpackClose,
			ScreenStateChange stateChange, Transitions transitions, ChristmasGifts gifts, SaveGameManager save)
		{
			_view = view;
			_selection = selection;
			_advertise = advertise;
			_stations = stations;
			_container = container;
			_localization = localization;
			_dragItem = dragItem;
			_analytics = analytics;
			_builder = builder;
			_backpackClose = backpackClose;
			_stateChange = stateChange;
			_transitions = transitions;
			_gifts = gifts;
			_save = save;
		}

		public string Uid => "Christmas";

		public void Attach(Transform parent)
		{
			_view.Attach(parent);
			_instance = _stations.Current;
			// FindTree reads the station Uid, so it has to run after _instance is assigned.
			_tree = FindTree();

		}

		public void Detach()
		{
			_view.Detach();
		}

		public void Listen()
		{
			// Unlisten removes these same three delegates, which keeps registration and removal
			// paired.
			_selection.PutFilter(PutFilter);
			_selection.Filter(FilterClick);
			_selection.Listen(Refresh);
			
			_selection.Register(_instance.StorageInput);
			
			var title = _localization.Get($"Station.{Uid}", _instance.Name);

			_view.Listen(title, OnCollect, OnTakeGiftAndClose, OnOpenCell, _dragItem, _instance.StorageOutput);
			_view.ContainerListen(OnClick, OnDrag, _instance.StorageInput);
			_selection.Refresh();

			// The first recipe is always used here, and PutFilter rejects puts into the input
			// while no recipe is set.
			_instance.Manufacture.Recipe = _instance.Recipes[0];

			// A thing in output cell 0 means gifts from GenerateGifts have not been taken yet, so
			// the gift window reopens with the stored Dublons instead of the craft window.
			if (_instance.StorageOutput.Cells[0].Thing != null)
				_view.OpenTakeGiftsWindow(_instance.StorageOutput.Cells, (int) _instance.Data.First(x => x.Key == "Dublons").Value);
			else
				_view.OpenCraftWindow(_instance.Manufacture.Recipe);
			
			// Only Cell0 and Cell1 are checked. FirstOrDefault with ?. turns a missing key into
			// null, which is not equal to 1, so nothing throws here.
			for (var i = 0; i < 2; i++)
				if (_instance.Data.FirstOrDefault(f => f.Key == $"Cell{i}")?.Value == 1)
					_view.Deactivate(i, true);

			Refresh();
		}

		public void Unlisten()
		{
			_selection.PutUnfilter(PutFilter);
			_selection.Unfilter(FilterClick);
			_selection.Unlisten(Refresh);
			_selection.Unregister(_instance.StorageInput);
			_view.ContainerUnlisten(_instance.StorageInput);
			
			_view.Unlisten();
		}
		
		void OnOpenCell(int index)
		{
			_clicked = index;
			_advertise.Show(Acme.Advertising.Enums.Advertise.Video, OnCompleteVideoCell);
			
		}

		void OnCompleteVideoCell(Acme.Advertising.Enums.AdvertiseResult advertiseResult)
		{
			if (advertiseResult != Acme.Advertising.Enums.AdvertiseResult.Complete)
				return;
			
			var id = $"Cell{_clicked}";
			_instance.Data.First(x => x.Key == id).Value = 1;
			_view.Deactivate(_clicked, false);
			
			var parameters = new Dictionary<string, object>
			{
				{"containerindex",  _clicked.ToString() },
			};
			_analytics.Event("station.container.open", parameters);
		}

		public ChristmasTreeView FindTree()
		{
			// The first character of the station Uid is dropped before the lookup, so "s5" would
			// be searched as "5".
			var tree = _builder.Find(_instance.Uid.Remove(0, 1)).GetComponent<ChristmasTreeView>();

			return tree;
		}

		/// <summary>
		/// Only puts into the input storage onto a cell that holds a thing are checked, and every
		/// other put passes. Such a put fails if there is no recipe, if the selected cell is empty
		/// or holds a different thing, or if the combined count overflows the stack. For example,
		/// 15 plus 10 with a stack size of 20 is rejected.
		/// </summary>
		bool PutFilter(Cell cell, int index, CellContainer storage)
		{
			if (storage.Storage.Uid == _instance.StorageInput.Uid && cell != null && cell.Thing != null)
			{
				if (_instance.Manufacture.Recipe == null)
					return false;

				var moveCell = storage.Storage.Selected;
				if (moveCell == null || moveCell.Thing == null || moveCell.Thing.Uid.Uid != cell.Thing.Uid.Uid)
					return false;

				if (cell.Thing == null)
					return true;

				if (cell.Quantity + moveCell.Quantity > moveCell.Thing.StackSize)
					return false;
			}

			return true;
		}
		/// <summary>
		/// Slot index only accepts the recipe's ingredient at the same index. For example, if that
		/// slot already holds 18 and the click adds 5 with a stack size of 20, the total of 23 is
		/// rejected.
		/// </summary>
		bool FilterClick(Cell cell, int index, CellContainer storage)
		{
			if (storage.Storage.Uid == _instance.StorageInput.Uid && cell != null && cell.Thing != null)
			{
				var ingredient = _instance.Manufacture.Recipe.Consume[index];
				var cellConsume = storage.Storage.Cells[index];

				if (ingredient.Thing.Uid != cell.Thing.Uid.Uid)
					return false;

				if (cellConsume.Thing == null)
					return true;

				if (cellConsume.Quantity + cell.Quantity > cell.Thing.StackSize)
					return false;
			}

			return true;
		}
		public void OnCollect()
		{
			if (_isButtonActive)
			{
				GenerateGifts();
				// Slot i gives up exactly the amount of ingredient i after the gifts are
				// generated, so the order of the input cells matches the recipe's Consume order.
				for (int i = 0; i < _instance.Recipes[0].Consume.Length; i++)
				{
					_instance.StorageInput.Cells[i].Remove(_instance.Recipes[0].Consume[i].Amount);
				}

				_selection.Refresh();
				_view.OpenTakeGiftsWindow(_instance.StorageOutput.Cells, (int) _instance.Data.First(x => x.Key == "Dublons").Value);
			}
		}
		
		void OnTakeGiftAndClose()
		{
			// Output cell 0 goes into the player container only if it fits. Otherwise it stays in
			// the output.
			var cell = _instance.StorageOutput.Cells[0];

				if (_container.IsEnoughSpace(cell.Thing.Uid ,cell.Quantity))
				{
					_container.Put(cell.Thing.Uid, cell.Quantity);
					cell.Reset();
				}

			cell = _instance.StorageOutput.Cells[1];

			// The second item and the Dublons pay out only when the view reports the matching
			// video button as not enabled: index 1 guards cell 1 and index 0 guards the Dublons.
			if (!_view.IsVideoButtonEnable(1))
			{
				if (_container.IsEnoughSpace(cell.Thing.Uid ,cell.Quantity))
				{
					_container.Put(cell.Thing.Uid, cell.Quantity);
					cell.Reset();
				}
			}

			if (!_view.IsVideoButtonEnable(0))
			{
				// The Dublons are added to the saved player and zeroed, so they are paid out only
				// once.
				_save.GetPlayer().Dublon +=	(int) _instance.Data.First(x => x.Key == "Dublons").Value;
				_instance.Data.First(x => x.Key == "Dublons").Value = 0;
			}


			// Both cell flags go back to 0, so the videos have to be watched again on the next
			// round. First throws if either key is missing.
			for (int i = 0; i < 2; i++)
			{
				var id = $"Cell{i}";
				_instance.Data.First(x => x.Key == id).Value = 0;

			}

			_selection.Refresh();
			_instance.StorageOutput.Fire();
			// The craft window is restored before the backpack is closed, the screen state is
			// cleared and back is fired.
			_view.OpenCraftWindow(_instance.Recipes[0]);
			
			_backpackClose.Fire();
			_stateChange.Fire(ScreenState.None);
			_transitions.Back.Fire();
		}
		void Refresh()
		{
			// Starts as true and turns false at the first slot below its amount. For example,
			// slots holding 3 and 1 against required amounts of 2 and 2 turn it off at slot 1.
			_isButtonActive = true;
			for (int i = 0; i < _instance.Recipes[0].Consume.Length; i++)
			{
				if (_instance.StorageInput.Cells[i].Quantity < _instance.Recipes[0].Consume[i].Amount)
				{
					_isButtonActive = false;

					break;
				}
			}
			RefreshToys();
			_view.SetActiveCollect(_isButtonActive);
			_view.Refresh(_instance.StorageInput);
			_view.Refresh(_instance.StorageOutput);
		}

		/// <summary>
		/// Toys are shown or hidden per slot on their own, so a partly filled input already shows
		/// some toys on the tree.
		/// </summary>
		void RefreshToys()
		{
			for (int i = 0; i < _instance.Recipes[0].Consume.Length; i++)
			{
				if (_instance.StorageInput.Cells[i].Quantity < _instance.Recipes[0].Consume[i].Amount)
				{
					_tree.Hide(i);
				}
				else
				{
					_tree.Show(i);
				}
			}
		}

		public void GenerateGifts()
		{
			// Unity's integer Random.Range excludes its maximum: the index runs from 0 to Count-1,
			// and the amounts run 1–4, 10–19 and 50–149 Dublons. An empty gift list gives index 0
			// and then throws on List[0].
			var rnd = UnityEngine.Random.Range(0, _gifts.List.Count);

			var  thingType = _gifts.List[rnd];
			var rndAmount = UnityEngine.Random.Range(1, 5);
			var item = _gifts.Get(thingType);
			_instance.StorageOutput.Cells[0].Set(item, rndAmount);
			
			rnd = UnityEngine.Random.Range(0, _gifts.List.Count);

			thingType = _gifts.List[rnd];
			rndAmount = UnityEngine.Random.Range(10, 20);
			item = _gifts.Get(thingType);
			_instance.StorageOutput.Cells[1].Set(item, rndAmount);

			rndAmount = UnityEngine.Random.Range(50, 150);
			_instance.Data.First(x => x.Key == "Dublons").Value = rndAmount;
		}

		void OnClick(int index, IStorage storage)
		{
			_selection.OnClick(index, storage);
		}

		void OnDrag(int index, IStorage storage)
		{
			_selection.OnDrag(index, storage);
		}
		/// <summary>
		/// Back is the injected OnBack signal that OnTakeGiftAndClose fires to leave the window.
		/// </summary>
		public class Transitions
		{
			public readonly OnBack Back;

			[Inject]
			public Transitions(Acme.Gui.Controllers.WindowsController window, OnBack onBack)
			{
				Back = onBack;
			}
		}
	}
}
