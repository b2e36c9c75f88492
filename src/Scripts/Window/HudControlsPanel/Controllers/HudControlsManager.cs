/*
 * Runs the main HUD control panel. It routes the pause, map, backpack and crafting buttons to
 * their windows and picks each tick which context activity the action button performs. It also
 * runs a timed offer in which watching a video grants dublons. Activities are sorted once by
 * descending priority; Step chooses the first actual one and, if it is an IActivityLerp, keeps it
 * in _currentLerp so holding the button drives its power. Screen state and the in-use flag are
 * published through observables registered with ObserverManager, and the window buttons are
 * ignored while a lerp is in use.
 */
namespace Survival.Windows.Panels
{
    using Acme.Advertising;
    using Acme.Advertising.Enums;
    using Acme.Analytics;
    using Acme.Joys;
    using Acme.Localization.Controllers;
    using Acme.Gui.Controllers;
    using Acme.Gui.Interfaces;
    using Acme.Gui.Signals;
    using Controllers;
    using Observer;
    using Observer.Models;
    using Signals;
    using Spreadsheets.Stepables;
    using Statistics;
    using Statistics.Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Views.PrimitiveView.Models;
    using Views.UIView;
    using Other.UISupport;
    using LoadLevelManager;
    using Statistics.Signals;

    public class HudControlsManager : IHud, IStepable, IPanel
    {
        private readonly JoysPlayer _player;
        private readonly UIHudControlsPanel _view;
        private readonly IActivity[] _activities;
        private readonly AnalyticsManager _analytics;
        private readonly Transitions _transitions;
        private readonly HideBeltBar _onHideBeltBar;
        private readonly ScreenStateChange _screenState;
        private readonly Swimming _onSwimming;
        /// <summary>
        /// Backs the _state property, so every assignment to _state publishes the new screen state
        /// to observers.
        /// </summary>
        private readonly Observable<ScreenState> _observableScreenState = new Observable<ScreenState>(nameof(ScreenState), disposeInNewScene: true);
        /// <summary>
        /// Backs _isUseActivity, which Step rewrites each tick.
        /// </summary>
        private readonly Observable<bool> _observableIsUseActivity = new Observable<bool>("UseActivity", disposeInNewScene: true);

        private ScreenState _opened;
        /// <summary>
        /// The winning activity when it is not a lerp, acted on when the button is released;
        /// cleared at the start of each search in Step.
        /// </summary>
        private IActivity _activity;
        /// <summary>
        /// Lerp activity kept across ticks while in use. It is released with NotActual when it
        /// stops being actual, when another activity wins, or when swimming changes.
        /// </summary>
        private IActivityLerp _currentLerp;
        private bool _pressed;
        /// <summary>
        /// Press state from the previous tick, so Release runs once on the press-to-release edge.
        /// </summary>
        private bool _lastPressed;
        private SaveGameManager _saveGame;
        private readonly AddSpecialItem _addSpecial;
        private readonly RemoveSpecialItem _removeSpecial;
        private readonly PaidAdvertise _advertise;
        private readonly BannerController _banner;
        private readonly LocalizationManager _localization;
        private readonly StatisticsAdd _statisticsAdd;
        private readonly StatisticsManager _statisticsManager;
        private readonly ObserverManager _observerManager;
        private readonly ScreenMessage _addItemToScreen;
        private readonly LoadLevelManager.LevelManager _levelManager;

        private bool _listen;
        private bool _dublonActive;
        private DateTime _dublonTimeOut;
        /// <summary>
        /// True when statistics show no dublons collected yet; decides the fixed first reward.
        /// </summary>
        private bool _firstChest;
        private DateTime _openTime;
        private bool _isSwim;

        public HudControlsManager(
            UIHudControlsPanel view,
            JoysPlayer player,
            AnalyticsManager analytics,
            List<IActivity> activities,
            Swimming onSwimming,
            Transitions transitions,
            HideBeltBar onHideBeltBar,
            ScreenStateChange screenState,
            SaveGameManager saveGame,
            AddSpecialItem getSpecial,
            RemoveSpecialItem useSpecial,
            PaidAdvertise advertise,
            BannerController banner,
            LocalizationManager localization,
            StatisticsAdd statisticsAdd,
            StatisticsManager statisticsManager,
            ObserverManager observerManager,
            ScreenMessage addItemToScreen,
            LevelManager levelManager)
        {
            _view = view;
            _player = player;
            _analytics = analytics;
            _onSwimming = onSwimming;
            _transitions = transitions;
            _onHideBeltBar = onHideBeltBar;
            _screenState = screenState;
            _saveGame = saveGame;
            _addSpecial = getSpecial;
            _removeSpecial = useSpecial;
            _advertise = advertise;
            _banner = banner;
            _localization = localization;
            _statisticsAdd = statisticsAdd;
            _statisticsManager = statisticsManager;
            _observerManager = observerManager;
            _addItemToScreen = addItemToScreen;
            _levelManager = levelManager;

            // The negated comparison sorts in descending order, so priorities 1, 5, 3 become 5, 3,
            // 1 and Step's first match is the highest priority. This sorts the injected list in
            // place before copying it.
            activities.Sort((a, b) => -a.Priority.CompareTo(b.Priority));
            _activities = activities.ToArray();
            _observerManager.RegisterObservable(ref this._observableIsUseActivity);
            _observerManager.RegisterObservable(ref this._observableScreenState);
            // Subscribed here rather than in Listen, so item popups reach the view even while the
            // panel is not listening.
            _addItemToScreen.Listen(_view.ShowItemGet);
        }

        public string Uid => "Controls";

        private ScreenState _state { get => this._observableScreenState.Value; set => this._observableScreenState.SetValue(value); }
        private bool _isUseActivity { get => this._observableIsUseActivity.Value; set => this._observableIsUseActivity.SetValue(value); }

        public void Attach(Transform parent)
        {
            _view.Attach(parent);
        }

        public void Detach()
        {
            _view.Detach();
        }

        public void Listen()
        {
            if (_listen)
                return;

            _listen = true;
            _screenState.Listen(_view.OnScreenStateChange);


            // Fired after the view handler is attached, so the view receives the reset to None.
            _state = ScreenState.None;
            _screenState.Fire(this._state);

                _view.Listen(
                _player,
                OnPause,
                OnMap,
                OnBackpack,
                OnCrafting,
                OnAction,
                OnPress,
                OnDubli);

            _onSwimming.Listen(OnSwimming);
            _onHideBeltBar.Listen(_view.OnHideBelt);
            _addSpecial.Listen(OnAddSpecial);

            // Start of the open time that Unlisten reports.
            _openTime = DateTime.Now;
        }

        public void Unlisten()
        {
            if (!_listen)
                return;
            _listen = false;

            _view.Unlisten();

            _screenState.Unlisten(_view.OnScreenStateChange);
            _onSwimming.Unlisten(OnSwimming);
            _onHideBeltBar.Unlisten(_view.OnHideBelt);
            _addSpecial.Unlisten(OnAddSpecial);

            // Seconds since Listen, rounded by TimeManager and sent as window.look.Main.
            string time = Other.TimeManager.RoundTime((DateTime.Now - _openTime).TotalSeconds);
            _analytics.Event("window.look.Main", new Dictionary<string, object>()
            {
                {"Time", time }
            });
        }


        private void OnMap()
        {
            // The map stays closed until the tutorial is done.
            if (!_saveGame.GetPlayer().IsDoneTutorial)
            {
                return;
            }
            _statisticsAdd.Fire("button.click.map", 1);
            _levelManager.LoadScene("Map");
        }


        

        private void OnAddSpecial(string obj)
        {
            // Only the Dublon special starts the offer; other specials are ignored.
            if (obj != "Dublon")
                return;

            var entry = _statisticsManager.GetEntry("player.collected.dublon");
            _firstChest = entry == null || entry.Total == 0;

            _dublonActive = true;
            // Opens a two-minute window that DublonTick counts down.
            _dublonTimeOut = DateTime.Now.AddMinutes(2f);
            _view.SetDublonButton(true);
            if(_firstChest)
            {
                _view.ShowDublonDescription();
            }
        }

        private void OnDubli()
        {
            // The outcome arrives through OnCompleteVideo; the immediate return value is not used.
            _advertise.Show(Advertise.Video, OnCompleteVideo);
        }

        private void OnCompleteVideo(AdvertiseResult obj)
        {
            // A video that did not complete closes the dublon view, but the offer and its timer
            // stay active.
            if (obj != AdvertiseResult.Completed)
            {
                _view.DublonClose();
                return;
            }

            int coins = 0;
            if(_firstChest)
            {
                coins = 150;
            } else
            {
                // Unity's integer Random.Range excludes the upper bound, so repeat rewards run
                // from 10 to 54.
                coins = UnityEngine.Random.Range(10, 55);
            }

            _saveGame.GetPlayer().Dublon += coins;


            _statisticsAdd.Fire("player.collected.dublon", coins);
            // The special is removed and the offer switched off, so DublonTick does not also
            // report a fail.
            _removeSpecial.Fire("Dublon");

            _analytics.Event("special.item.dublon", new Dictionary<string, object>
            {
                {"button","click" }
            });

            _dublonActive = false;

            _view.SetDublonButton(false);
            _view.ShowItemGet(new ItemAdd(UISupport.GetSprite("coins_chest_01"), $"+{coins} {_localization.Get("Dublon", "Name")}"));
        }

        private void OnPause()
        {
            // Ignored while a lerp activity is in use, the same rule that applies to backpack and
            // crafting.
            if (_isUseActivity)
                return;

            _state = ScreenState.Pause;
            _screenState.Fire(_state);

            _analytics.Event("ui.open", new Dictionary<string, object>
            {
                {"name","pause.open" }
            });

            _transitions.Pause.Fire();
        }

        private void OnBackpack()
        {
            if (_isUseActivity)
                return;

            // Backpack and crafting are also blocked while swimming; pause is not.
            if (_isSwim)
            {
                return;
            }

            _state = ScreenState.Backpack;
            _screenState.Fire(_state);

            _analytics.Event("ui.open", new Dictionary<string, object>
            {
                {"name","backpack.open" }
            });

            _transitions.Backpack.Fire("InventoryInfo");
        }

        private void OnCrafting()
        {
            if (_isUseActivity)
                return;

            if (_isSwim)
            {
                return;
            }

            _state = ScreenState.Crafting;
            _screenState.Fire(_state);

            _analytics.Event("ui.open", new Dictionary<string, object>
            {
                {"name","crafting.open" }
            });

            _transitions.Crafting.Fire("");
        }

        public void Step()
        {
            DublonTick();

            // Recomputed first each tick; the property write publishes it to observers.
            _isUseActivity = _currentLerp != null && _currentLerp.IsUse();

            if (_isUseActivity)
            {
                _view.SetBlink(_currentLerp.Check());
                // While the button is held, Press returns the power shown in the view. On the
                // first tick after release, Release runs once and the power resets to 0.
                if (_pressed)
                {
                    var result = _currentLerp.Press();
                    _view.SetPower(result);
                    _lastPressed = true;
                }
                else
                {
                    if (_lastPressed)
                    {
                        _currentLerp.Release();
                        _lastPressed = false;
                        _view.SetPower(0f);
                    }
                }

                // Checked after the input handling, so this tick's press or release still reaches
                // the lerp.
                if (!_currentLerp.IsActual(_opened))
                {
                    _currentLerp.NotActual();
                    _currentLerp = null;
                }
            }
            else
            {
                _activity = null;
                // Priority order from the constructor means the first actual activity wins.
                foreach (var activity in _activities)
                    if (activity.IsActual(_opened))
                    {
                        _activity = activity;
                        // A held lerp that lost to another activity is released before switching.
                        if (_currentLerp != null && _activity != _currentLerp)
                        {
                            _currentLerp.NotActual();
                            _currentLerp = null;
                        }

                        _view.SetAction(activity.Icon);
                        _view.SetBlink(activity.Check());
                        break;
                    }

                // A lerp winner moves to _currentLerp and _activity is cleared, so OnPress acts on
                // it on press rather than on release.
                if (_activity is IActivityLerp)
                {
                    _currentLerp = (IActivityLerp)_activity;
                    _activity = null;
                }
            }
        }

        private void DublonTick()
        {
            if (!_dublonActive)
                return;

            var time = _dublonTimeOut - DateTime.Now;
            // Uses truncated seconds, so the offer ends once less than one second remains. With 95
            // seconds left, the label reads 01:35.
            if ((int)time.TotalSeconds > 0)
            {
                _view.SetDublonTime($"{(int)time.TotalMinutes:00}:{time.Seconds:00}");
            }
            else
            {

                // Timeout path: the special is removed and a fail is logged, with no reward.
                _removeSpecial.Fire("Dublon");

                _analytics.Event("special.item.dublon", new Dictionary<string, object>
                {
                    {"button","fail" }
                });

                _dublonActive = false;
                _view.SetDublonButton(false);
            }
        }

        private void OnSwimming(bool obj)
        {
            // Any swim change drops the lerp and clears power, so a held press does not carry
            // over.
            if (_currentLerp != null)
            {
                _currentLerp.NotActual();
                _currentLerp = null;
            }
            _isSwim = obj;
            _lastPressed = false;
            _view.SetPower(0f);

        }

        private void OnAction()
        {
        }

        /// <summary>
        /// Lerp activities act on press and plain activities act on release; Step reads _pressed.
        /// </summary>
        private void OnPress(bool press, PointerEventData eventData)
        {
            _pressed = press;
            _view.LookTouchpad.OnActivityPresed(eventData, 0.4f);

            if (press)
            {
                if (_currentLerp != null)
                    _currentLerp.Act();
            }
            else
            {
                if (_activity != null)
                    _activity.Act();
            }
        }

        /// <summary>
        /// Never reports paused.
        /// </summary>
        public bool IsPaused => false;

        /// <summary>
        /// Open signals for the windows this panel launches, resolved once from WindowsController
        /// when Zenject constructs it.
        /// </summary>
        public class Transitions
        {
            public readonly OpenSignal<PauseManager> Pause;
            public readonly OpenSignal<CraftingManager, string> Crafting;
            public readonly OpenSignal<BackpackManager, string> Backpack;

            [Zenject.Inject]
            public Transitions(WindowsController window)
            {
                Pause = window.Window<PauseManager>();
                Crafting = window.Window<CraftingManager, string>();
                Backpack = window.Window<BackpackManager, string>();
            }
        }


    }

}
