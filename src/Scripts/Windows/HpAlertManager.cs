/*
 * Shows a low-health alert popup. Show turns the player's normalized health into a whole
 * percentage for the view, pauses the game and then shows the window. The view gets two callbacks.
 * Close fires back and unpauses. Inventory first does the same, then sets and broadcasts the
 * backpack screen state, logs a "ui.open" analytics event and opens the backpack window on its
 * "InventoryInfo" panel. The nested Transitions class gets that backpack open signal from the
 * windows controller.
 */
using System.Collections.Generic;
using Acme.Analytics;
using Acme.Gui.Abstractions;
using Observer.Models;
using Survival.Models;
using Survival.Signals;
using Survival.Views.UIView;
using Zenject;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;

namespace Survival.Windows
{
	public class HpAlertManager : AbstractWindowManager
	{
		private readonly UIHpAlertView _view;
		private readonly OnBack _onBack;
		private readonly PlayerStatus _status;
		private readonly Pause _onPause;
		private readonly Transitions _transitions;
		private readonly ScreenStateChange _screenState;
		private readonly AnalyticsManager _analytics;
		/// <summary>
		/// The _state property reads and writes the value held by this observable, so every change
		/// goes through SetValue.
		/// </summary>
		Observable<ScreenState> _observableScreenState = new Observable<ScreenState>("ScreenState", true);

		private ScreenState _state
		{
			get => _observableScreenState.Value;
			set => _observableScreenState.SetValue(value);
		}
		
		public HpAlertManager(UIHpAlertView view, OnBack onBack, PlayerStatus status, Pause onPause,
			Transitions transitions, ScreenStateChange screenState, 
			AnalyticsManager analytics) : base(view)
		{
			_view = view;
			_onBack = onBack;
			_status = status;
			_onPause = onPause;
			_transitions = transitions;
			_screenState = screenState;
			_analytics = analytics;
		}

		public override void Listen()
		{
			_view.Listen(OnClose, OnInventory);
		}

		void OnClose()
		{
			_onBack.Fire();
			_onPause.Fire(false);
		}

		void OnInventory()
		{
			// The alert is dismissed and the game unpaused before the backpack state is set and
			// the backpack window is opened.
			OnClose();
			_state = ScreenState.Backpack;
			_screenState.Fire(_state);
			_analytics.Event("ui.open", new Dictionary<string, object> {{"name", "backpack.open"}});
			_transitions.Backpack.Fire("InventoryInfo");
		}

		public override void Show()
		{
			// The int cast truncates toward zero, so a normalized health of 0.375 gives 37.5,
			// which is shown as 37.
			var hp = (int) (_status.Health.Normalized() * 100f);
			_view.SetHp(hp);
			// The pause set here is released by OnClose, whether the player closes the alert or
			// goes to the inventory.
			_onPause.Fire(true);
			base.Show();
		}

		public class Transitions
		{
			public readonly OpenSignal<BackpackManager, string> Backpack;

			public Transitions(WindowsController window)
			{
				Backpack = window.Window<BackpackManager, string>();
			}
		}
	}
}
