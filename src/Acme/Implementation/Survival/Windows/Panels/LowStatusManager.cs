/*
 * Watches the player's hunger, thirst and health each step and turns low values into event
 * messages and alert windows. Initialize must run before the first Step or consume signal, because
 * it builds the per-threshold Param array and loads the player record that Step reads. Each Step
 * fires zero-level and threshold messages for hunger and thirst, then opens the hunger/thirst or
 * HP alert and pauses the screen. Those alerts are skipped when the tutorial is marked done, the
 * player is swimming or the UseActivity observer is true. The constructor subscribes to the
 * consume, swim and level-unload signals, and the unload handler removes all three.
 */
using System.Collections.Generic;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using DG.Tweening;
using LoadLevelManager.Signals;
using Observer;
using Observer.Interfaces;
using Save.Models;
using Spreadsheets.Stepables;
using Survival.Controllers;
using Survival.Models;
using Survival.Signals;
using Things.Models;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Survival.Windows.Panels
{
    public class LowStatusManager:IStepable,IInitializable
    {
        public class Transitions
        {
            public readonly OpenSignal<ThirstHungerAlertManager, Status> ThristHungerAlert;
            public readonly OpenSignal<HpAlertManager> HpAlertManager;

            public Transitions(WindowsController window)
            {
                ThristHungerAlert = window.Window<ThirstHungerAlertManager, Status>();
                HpAlertManager = window.Window<HpAlertManager>();
            }
        }

        /// <summary>
        /// Per-threshold state: Uid joins the status name and condition, and IsHappen marks that
        /// the threshold's message has fired, so it fires only once until a consume re-arms it.
        /// </summary>
        private class Param
        {
            public readonly string Uid;
            public readonly EventParams.EventMessageParam EventParam;
            public bool IsHappen;

            public Param(EventParams.EventMessageParam eventParam)
            {
                EventParam = eventParam;
                Uid = eventParam.Status + eventParam.Condition;
                IsHappen = false;
            }
        }

        private readonly Transitions _transitions;
        private readonly PlayerStatus _statusPlayer;
        private readonly Swimming _onSwimming;
        private readonly PlayerManager _playerManager;
        private readonly EventParams _eventParams;
        private readonly EventMessage _eventMessage;
        private readonly Consume _onConsume;
        private readonly ObserverManager _observerManager;
        private readonly UnloadLevel _unloadLevel;
        private bool _isSwim;
        /// <summary>
        /// Holds the names of statuses whose zero-level message has started. It keeps
        /// CheckStatusFor0 from firing Start on every step until consuming food or drink removes
        /// the name.
        /// </summary>
        private readonly HashSet<string> _isShow = new HashSet<string>();
        private Param[] _params;
        private PlayerJson _player;
        private IObserver<bool> _isUseActivity;
        private ScreenStateChange _screenState;

        public LowStatusManager(Transitions transitions, 
            PlayerStatus statusPlayer, 
            Swimming onSwimming, 
            PlayerManager playerManager, 
            EventParams eventParams, 
            EventMessage eventMessage,
            Consume onConsume,
            ObserverManager observerManager, 
            UnloadLevel unloadLevel, 
            ScreenStateChange screenState)
        {
            _transitions = transitions;
            _statusPlayer = statusPlayer;
            _onSwimming = onSwimming;
            _playerManager = playerManager;
            _eventParams = eventParams;
            _eventMessage = eventMessage;
            _onConsume = onConsume;
            _observerManager = observerManager;
            _unloadLevel = unloadLevel;
            _screenState = screenState;
            _isUseActivity = _observerManager.GetObserver<bool>("UseActivity");
            _onConsume.Listen(CheckStatusOnConsume);
            _onSwimming.Listen(OnSwim);
            _unloadLevel.Listen(OnUnloadLevel);
        }

        public bool IsPaused { get; private set; }
        public void Step()
        {
            CheckStatusFor0(_statusPlayer.Hunger);
            CheckStatusFor0(_statusPlayer.Thirst);
            CheckStatusForEvents(_statusPlayer.Hunger);
            CheckStatusForEvents(_statusPlayer.Thirst);

            if (_player.IsDoneTutorial || _isSwim || _isUseActivity.Value) return;
            if (CheckStatus(_statusPlayer.Hunger))
            {
                _transitions.ThristHungerAlert.Fire(_statusPlayer.Hunger);
                _screenState.Fire(ScreenState.Pause);
            }
            if (CheckStatus(_statusPlayer.Thirst))
            {
                _transitions.ThristHungerAlert.Fire(_statusPlayer.Thirst);
                _screenState.Fire(ScreenState.Pause);
            }

            if (CheckStatus(_statusPlayer.Health))
            {
                _transitions.HpAlertManager.Fire();
                _screenState.Fire(ScreenState.Pause);
            }
        }


        private void OnUnloadLevel()
        {
            _onConsume.Unlisten(CheckStatusOnConsume);
            _onSwimming.Unlisten(OnSwim);
            _unloadLevel.Unlisten(OnUnloadLevel);
        }

        private void OnSwim(bool isSwim)
        {
            _isSwim = isSwim;
        }

        /// <summary>
        /// Re-arms the thresholds the consumed item lifts the status above. The item's value is
        /// divided by 100 and added to the normalized level: hunger 0.2 plus a Hunger of 30 gives
        /// 0.5, which clears IsHappen for a threshold at 0.3 but not for one at 0.6. Any positive
        /// effect also finishes the zero-level message and clears its _isShow entry.
        /// </summary>
        private void CheckStatusOnConsume(Item item)
        {
            if (item.OnConsume.Hunger > 0)
            {
                foreach (var param in _params)
                {
                    if (param.EventParam.Status == "Hunger" &&
                        _statusPlayer.Hunger.Normalized() + item.OnConsume.Hunger/100f > param.EventParam.Value)
                    {
                        param.IsHappen = false;
                    }
                }

                _eventMessage.Fire("Hunger0", EventMessageType.Finish);
                _isShow.Remove("Hunger");
            }

            if (item.OnConsume.Thirst > 0)
            {
                foreach (var param in _params)
                {
                    if (param.EventParam.Status == "Thirst" &&
                        _statusPlayer.Thirst.Normalized() + item.OnConsume.Thirst/100f > param.EventParam.Value)
                    {
                        param.IsHappen = false;
                    }
                }

                _eventMessage.Fire("Thirst0", EventMessageType.Finish);
                _isShow.Remove("Thirst");
            }
        }

        /// <summary>
        /// Returns false while the normalized value is above the status's current alert level. At
        /// or below that level it increments CurrentAlertStep and returns true.
        /// </summary>
        private bool CheckStatus(Status status)
        {
            if (status.Normalized() > status.CurrentAlertNormilized()) return false;
            status.CurrentAlertStep++;
            return true;
        }

        /// <summary>
        /// Fires a Timer message, named by the status plus the message key, for the first unfired
        /// threshold the value has reached, marks that threshold as fired and stops. At most one
        /// threshold message goes out per status per step, so a value below two thresholds fires
        /// the second one on the next step.
        /// </summary>
        private void CheckStatusForEvents(Status status)
        {
            foreach (var param in _params)
            {
                if (status.Uid == param.EventParam.Status)
                {
                    if (status.Normalized() <= param.EventParam.Value && !param.IsHappen)
                    {
                        _eventMessage.Fire(param.EventParam.Status + param.EventParam.MessageKey,
                            EventMessageType.Timer);
                        param.IsHappen = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// At 0 or below, fires a Start message named by the status plus "0", the name
        /// CheckStatusOnConsume later finishes. It fires only if at least one Param exists for that
        /// status.
        /// </summary>
        private void CheckStatusFor0(Status status)
        {
            if (_isShow.Contains(status.Uid)) return;
            foreach (var param in _params)
            {
                if (status.Uid == param.EventParam.Status)
                {
                    if (status.Normalized() <= 0.0f)
                    {
                        _eventMessage.Fire(param.EventParam.Status + "0", EventMessageType.Start);
                        _isShow.Add(status.Uid);
                        return;
                    }
                }
            }
        }

        public void Initialize()
        {
            IsPaused = false;
            SetParams();
            _player = _playerManager.GetPlayerJson();
        }

        /// <summary>
        /// Wraps each configured event parameter in a new Param with IsHappen false, keeping the
        /// order of EventParams.Params.
        /// </summary>
        private void SetParams()
        {
            _params=new Param[_eventParams.Params.Length];
            for (int i = 0; i < _params.Length; i++)
            {
                _params[i] = new Param(_eventParams.Params[i]);
            }
        }
    }
}
