/*
 * An alert window for low hunger or thirst. Open stores which status triggered it, Show fills the
 * view with both stats as percentages and colors and pauses the game, and closing unpauses and
 * goes back. The inventory button closes the alert, sets the observable screen state to Backpack,
 * logs an analytics event, opens the backpack window and fires the low-status signal with the
 * stored status uid.
 */
namespace Survival.Windows {
    using System.Collections.Generic;

    using Acme.Analytics;
    using Acme.Gui.Abstractions;
    using Acme.Gui.Controllers;
    using Acme.Gui.Interfaces;
    using Acme.Gui.Signals;
    using Observer.Models;
    using Survival.Models;
    using Survival.Signals;
    using Survival.Views.UIView;
    using Things.Models;

    public class ThirstHungerAlertManager : AbstractWindowManager, IOpen<Survival.Models.Status> {
        private readonly UIThirstHungerAlertView _view;
        private readonly OnBack _onBack;
        private readonly PlayerStatus _status;
        private readonly Pause _onPause;
        private readonly Transitions _transitions;
        private readonly ScreenStateChange _screenState;
        private readonly AnalyticsManager _analytics;
        private readonly LowStatusSignal _lowStatus;
        /// <summary>
        /// Reads and writes go through _observableScreenState rather than a plain field; writes use
        /// SetValue.
        /// </summary>
        private ScreenState _state {
            get => _observableScreenState.Value;
            set => _observableScreenState.SetValue(value);
        }
        private Observable<ScreenState> _observableScreenState = new Observable<ScreenState>("ScreenState", true);

        private Models.Status _currentStatus;

        public ThirstHungerAlertManager(UIThirstHungerAlertView view, OnBack onBack, PlayerStatus status, Pause onPause, 
            Transitions transitions, ScreenStateChange screenState, AnalyticsManager analytics, LowStatusSignal lowStatus) : base(view) 
        {
            _view = view;
            _onBack = onBack;
            _status = status;
            _onPause = onPause;
            _transitions = transitions;
            _screenState = screenState;
            _analytics = analytics;
            _lowStatus = lowStatus;
        }

        public override void Listen() {
            _view.Listen(OnClose, OnInventory);
        }

        private void OnClose() {
            // Back fires before unpausing.
            _onBack.Fire();
            _onPause.Fire(false);
        }

        private void OnInventory() {
            OnClose();

            // The screen state is set to Backpack only after the alert has closed and the game is
            // unpaused.
            _state = ScreenState.Backpack;
            _screenState.Fire(_state);

            var parameters = new Dictionary<string, object> {
                { "name", "backpack.open" }
            };

            _analytics.Event("ui.open", parameters);
            _transitions.Backpack.Fire("InventoryInfo");
            // _currentStatus must be set through Open before the inventory button is used, because
            // its Uid is read here.
            _lowStatus.Fire(true, _currentStatus.Uid);
        }

        public override void Show() {
            // The normalized value is scaled to a percent and truncated: 0.876 becomes 87.
            var hungerProc = (int) (_status.Hunger.Normalized() * 100);
            var thirstProc = (int) (_status.Thirst.Normalized() * 100);

            _view.SetHunger(hungerProc, _status.Hunger.CurrentColor());
            _view.SetThirst(thirstProc, _status.Thirst.CurrentColor());

            _onPause.Fire(true);

            base.Show();
        }

        public void Open(Models.Status value) {
            _currentStatus = value;
        }

        /// <summary>
        /// Resolves the backpack open signal from the windows controller once, at construction.
        /// </summary>
        public class Transitions {
            public readonly OpenSignal<BackpackManager, string> Backpack;

            public Transitions(WindowsController window) {
                Backpack = window.Window<BackpackManager, string>();
            }
        }
    }
}
