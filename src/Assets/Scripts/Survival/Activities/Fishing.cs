/*
 * Fishing-rod activity built on AudioActivity and run as a small state machine: None, then Action
 * after a cast, then Collide when the fishing drawer calls OnCollide, then back to None. IsActual
 * selects it for a held FishingRod, drawing the arms and loading the rod's audio groups. Each Act
 * advances the state, and the bobber HUD's click and catch events feed Take and the Check flag. A
 * successful Take counts a statistic and adds one FishFresh to the container; swimming resets
 * everything and blocks casting.
 */
using System;
using Containers.Controllers;
using Survival.Drawers;
using Survival.Models;
using Survival.Signals;
using Survival.Windows;
using Survival.Windows.Panels;
using Things.Models;
using Things;
using UnityEngine;
using Statistics.Signals;
using Object = UnityEngine.Object;

namespace Survival.Activities
{
    public class Fishing : AudioActivity,IActivityLerp
    {
        private Fishing.State _state;

        private readonly FishingDrawer _fishing;
        private readonly Pickables _pickables;
        private readonly StackContainer _container;

        private Containers.Models.Cell _selected;
        
        private readonly AddItemMessage _addMessage;
        private readonly Arms _arms;
        private readonly Signals.Swimming _onSwimming;
        private readonly HideBeltBar _onHideBeltBar;
        private readonly HudFishingBobber _bobber;
        private readonly StatisticsInc _statisticsInc;
        private readonly EventMessage _eventMessage;
        private float timer;
        private bool _isSwim;
        public Fishing(FishingDrawer fishing, Pickables pickables, StackContainer container,
            AddItemMessage addMessage, Arms arms, Signals.Swimming onSwimming,
            HideBeltBar onHideBeltBar, ArmsData armsData, Other.AudioPlayer audioPlayer,
            HudFishingBobber bobber, StatisticsInc statisticsInc,EventMessage eventMessage):base(armsData, audioPlayer)
        {
            _fishing = fishing;
            _pickables = pickables;
            _container = container;
            _addMessage = addMessage;
            _arms = arms;
            _onSwimming = onSwimming;
            _onHideBeltBar = onHideBeltBar;
            _bobber = bobber;
            _statisticsInc = statisticsInc;
            _eventMessage = eventMessage;
            
            // Bobber clicks end the round through Take with the bobber's result, and catch updates
            // set the Check flag.
            _bobber.OnClickAction += Take;
            _bobber.OnCatchAction += Catch;
            _onSwimming.Listen(OnSwimming);
        }

        /// <summary>
        /// Any change in swimming state cancels an ongoing cast; while _isSwim is true, Act does
        /// nothing.
        /// </summary>
        private void OnSwimming(bool isSwim)
        {
            _isSwim = isSwim;
            _state = State.None;
            _fishing.Disable();
        }

        public bool IsActual(ScreenState state)
        {
            if (state == ScreenState.Pause)
            {
                // Pausing with nothing selected does nothing; otherwise the cast and arms are
                // reset and the selection is cleared.
                if (_selected == null)
                {
                    return false;
                }

                Disable();
                return false;
            }

            _selected = _container.Selected();
            
            var result = _selected is { Thing: { } } && _selected.Thing.Use == Things.Enums.ThingUse.FishingRod;

            if (result)
            {
                _arms.Draw(_selected.Thing.Uid, _selected.Thing.Use);
                UpdateAudioData(_selected.Thing.Uid.Uid);
            }

            return result;
        }

        private void Disable()
        {
            _state = State.None;
            _fishing.Disable();
            _arms.Disable();
            _selected = null;
        }

        public string Icon => "function_icon_05";
        public int Priority => 200;
        
        
        public void Act()
        {
            if (_isSwim)
            {
                return;
            }
            
            // OnCollide and OnMiss are registered with the drawer on every Act, before the state
            // switch.
            _fishing.Listen(OnCollide, OnMiss);

            switch (_state)
            {
                case State.None:
                    _state = State.Action;
                    _onHideBeltBar.Fire(true);
                    PlayRandomInAudio();
                    // Arms.Use plays the cast and receives _fishing.Drop as its callback.
                    _arms.Use(_selected.Thing.Use, _fishing.Drop);
                    break;
                case State.Action:
                    break;
                case State.Collide:
                    // Acting during Collide triggers the bobber and ends the round with no fish.
                    _bobber.Act();
                    Take(false);
                    break;
            }
        }
        
        private bool _isCheck;

        private void Catch(bool cond)
        {
            _isCheck = cond;
        }

        public bool Check()
        {
            return _isCheck;
        }
        
        public void Take(bool result)
        {
            _state = Fishing.State.None;
            
            PlayRandomOutAudio();
            _onHideBeltBar.Fire(false);
            _arms.Disable();
            // Calling Disable and then Draw redraws the rod after the cast.
            _arms.Draw(_selected.Thing.Uid, _selected.Thing.Use);
            
            _fishing.Disable();

            // Only a true result counts player.fishCaught and gives one FishFresh, along with an
            // item message.
            if (result)
            {
                _statisticsInc.Fire("player.fishCaught");
                _container.Put(new ThingType("FishFresh"),1);
                _addMessage.Fire(new ThingType("FishFresh"),1);
            }
        }
        
        public void OnCollide()
        {
            _state = State.Collide;
            PlayRandomActionAudio();
            
            _bobber.OnFishing();
        }

        public void OnMiss()
        {
            _state = State.None;
            _arms.Disable();
            _arms.Draw(_selected.Thing.Uid, _selected.Thing.Use);
            _fishing.Disable();
            _onHideBeltBar.Fire(false);
            
            // Shows the RodNotEnoughDistance message with the timer type.
            _eventMessage.Fire("RodNotEnoughDistance",EventMessageType.Timer);
        }

        private enum State
        {
            None,
            Action,
            Collide
        }

        /// <summary>
        /// Reports use for the whole cast, from Action until Take or OnMiss returns the state to
        /// None.
        /// </summary>
        public bool IsUse()
        {
            return _state != State.None;
        }

        public float Press()
        {
            return 0;
        }

        public void Release()
        {
        }

        public void NotActual()
        {
        }
    }
}
