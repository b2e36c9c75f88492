/*
 * Drives the fishing hook as a held tool. While a Hook or MetalHook item is selected on the game
 * screen, a press starts a per-frame coroutine that charges the throw, drops the hook, waits for
 * it to land, then reels it back and collects what it caught. A private State value is shared by
 * the coroutine, Release and the drawer callbacks OnCollide and OnMiss; the callbacks advance or
 * reset that state from outside the loop. Caught pickable uids come from HookDrawer.Take and
 * become items, statistics and experience. Starting to swim or leaving the game screen aborts the
 * cast and stops the coroutine.
 */
using System;
using System.Collections;
using Containers.Controllers;
using Containers.Models;
using Other;
using Setting.Models;
using Statistics.Signals;
using Survival.Controllers;
using Survival.Drawers;
using Survival.Models;
using Survival.Signals;
using Survival.Windows;
using Tutorial;
using Things.Enums;
using UnityEngine;

namespace Survival.Activities
{
    public class Hook : AudioActivity, IActivityLerp
    {
        private State _state;
        private readonly HookDrawer _hook;
        private readonly PickablesManager _pickables;
        private readonly StackContainer _container;
        private readonly AddItem _addItem;
        private Cell _selected;
        private readonly Arms _arms;
        private readonly HideBeltBar _onHideBeltBar;
        private readonly Survival.Signals.Swimming _onSwimming;
        private readonly StatisticsAdd _statisticsAdd;
        private readonly AddExpirience _addExpirience;
        private readonly TutorialStepDone _tutorialStepDone;
        private readonly UnityHelper _unityHelper;
        private readonly AudioPlayer _audioPlayer;
        /// <summary>
        /// _hookDrop and _hookPull each start with one handler that unsubscribes itself. After
        /// their first invocation they are null, and later null checks skip them.
        /// </summary>
        private Action _hookDrop;
        private Action _hookPull;
        private Action _action;
        private float _percent;
        private bool _isSwim;
        private bool _use;
        private bool _isMiss;
        private Coroutine _routine;

        public Hook(HookDrawer hook,
            PickablesManager pickables,
            StackContainer container,
            AddItem addItem,
            Arms arms,
            HideBeltBar onHideBeltBar,
            Survival.Signals.Swimming onSwimming,
            ArmsData armsData,
            AudioPlayer audioPlayer,
            StatisticsAdd statisticsAdd,
            AddExpirience addExpirience,
            TutorialStepDone tutorialStepDone,
            UnityHelper unityHelper) : base(armsData, audioPlayer)
        {
            _hook = hook;
            _pickables = pickables;
            _container = container;
            _addItem = addItem;
            _arms = arms;
            _onHideBeltBar = onHideBeltBar;
            _onSwimming = onSwimming;
            _statisticsAdd = statisticsAdd;
            _addExpirience = addExpirience;
            _tutorialStepDone = tutorialStepDone;
            _unityHelper = unityHelper;

            // The drawer reports a landing through OnCollide and a failure through OnMiss. These
            // callbacks, not the coroutine, move the state out of DropDone or back to None.
            _hook.Listen(OnCollide, OnMissEvent);
            _onSwimming.Listen(OnSwimming);
            _hookDrop += OnDropHook;
            _hookPull += OnPullHook;
        }

        public string Icon { get { return "function_icon_05"; } }

        public int Priority { get { return 200; } }

        public void Listen (Action action)
        {
            _action = action;
        }

        private void OnMissEvent ()
        {
            OnMiss ();
        }

        public bool IsActual(ScreenState state)
        {
            // Leaving the game screen goes through Disable, which retracts a hook still in use and
            // then reports false.
            if (state != ScreenState.Game)
                return Disable();
            
            
            // The selected cell is read again on every call, so _selected reflects the latest
            // check. Arms and audio are refreshed only for the two hook kinds.
            _selected = _container.Selected();
            var result = _selected != null && _selected.Thing != null && (_selected.Thing.Use == ThingUse.Hook || _selected.Thing.Use == ThingUse.MetalHook);
            if (result)
            {
                _arms.Draw(_selected.Thing.Uid, _selected.Thing.Use);
                UpdateAudioData(_selected.Thing.Uid.Uid);
            }
            return result;
        }

        public void Act()
        {
            // While a cast is in progress its coroutine is kept, and repeated presses are ignored
            // until DoAction clears _routine.
            if (_routine != null)
                return;
            _use = true;
            if (_hookDrop != null)
                _hookDrop();
            _routine = _unityHelper.StartRoutine(DoAction());
        }

        public bool Check()
        {
            return false;
        }

        private void OnDropHook()
        {
            _hookDrop -= OnDropHook;
        }

        private void OnPullHook()
        {
            _hookPull -= OnPullHook;
        }
        
        private void Take()
        {
            // Each returned uid is one caught pickable. Experience is 10 per pickable, not per
            // item, so three catches give 30 whatever their stack counts.
            string[] uids = _hook.Take();
            if (uids.Length == 0)
                return;

            foreach (string uid in uids)
            {
                var itemEntries = _pickables.Get(uid).GetEntries();
                // count sums the entry counts for the aggregate resource.collected.all statistic;
                // for example, entries of 2 and 3 give 5.
                int count = 0;
                foreach (var itemEntry in itemEntries)
                {
                    count += itemEntry.Count;
                    _addItem.Fire(itemEntry.Uid, itemEntry.Count);
                    _statisticsAdd.Fire("resource.collected." + itemEntry.Uid, itemEntry.Count);
                }
                _statisticsAdd.Fire("resource.collected.all", count);
            }
            
            int expirience = 10 * uids.Length;
            _addExpirience.Fire (expirience);
        }
        
        /// <summary>
        /// The drawer calls this when the dropped hook lands. Setting Collide is what lets the
        /// second loop of DoAction start pulling.
        /// </summary>
        public void OnCollide (double distance)
        {
            _state = State.Collide;
            PlayRandomActionAudio();
            _statisticsAdd.Fire("hook.dropDistance", distance);

            if (UITutorialView.IsStart)
            {
                _tutorialStepDone.Fire ("HookDrop");
            }
        }
        
        /// <summary>
        /// Resets to idle. It stops the coroutine through DisableHook, redraws the held item,
        /// discards anything on the hook and shows the belt bar again. It dereferences _selected,
        /// so a hook must still be selected.
        /// </summary>
        public void OnMiss ()
        {
            _state = State.None;
            _use = false;
            DisableHook ();
            _arms.Draw(_selected.Thing.Uid, _selected.Thing.Use);
            _hook.Take();
            _onHideBeltBar.Fire (false);
            _isMiss = true;
        }

        private bool Disable ()
        {
            Debug.Log ("[Hook] <color=red>Disable</color>");
            _use = false;

            if (_selected == null)
                return false;
            
            if (_selected.Thing != null && (_selected.Thing.Use == ThingUse.Hook || _selected.Thing.Use == ThingUse.MetalHook))
                OnMiss ();
            _selected = null;

            return false;
        }

        /// <summary>
        /// Entering water cancels the cast outright, discarding caught uids and restoring the
        /// drawer's default pose. Leaving water only records the flag.
        /// </summary>
        private void OnSwimming (bool isSwim)
        {
            _isSwim = isSwim;
            if (_isSwim)
            {
                _state = State.None;
                _hook.Take();
                _hook.HookDefaulState();
                DisableHook ();
            }
        }

        private void DisableHook ()
        {
            if (_routine != null)
            {
                _unityHelper.StopRoutine (_routine);
                _routine = null;
            }
            _arms.Disable ();
            // While the player is swimming, the belt bar is left as it is.
            if (!_isSwim)
            {
                _onHideBeltBar.Fire (false);
            }
        }

        public bool IsUse()
        {
            return _use;
        }

        /// <summary>
        /// Uses the same start sequence as Act; the returned value is always 0.
        /// </summary>
        public float Press()
        {
            if (_routine != null)
                return 0;
            _use = true;
            if (_hookDrop != null)
                _hookDrop();
            _routine = _unityHelper.StartRoutine (DoAction ());
            return 0;
        }

        /// <summary>
        /// Works in three phases: charge until the drawer's press value reaches 0.99, wait for a
        /// landing to turn into a pull, then reel until the value falls to 0.1 or below.
        /// </summary>
        public IEnumerator DoAction ()
        {
            _percent = 0;

            while (_percent < 0.99f) {
                if (_state == State.None) {
                    _state = State.Drop;
                    _hook.PressStart ();
                    _onHideBeltBar.Fire (true);
                }

                // _hook.Press returns this frame's progress, and the loop yields once per frame
                // until the progress passes the threshold.
                _percent = _hook.Press ();
                yield return 0;
            }

            // With state Drop, Release moves to DropDone, plays the throw sound and lets the arms
            // animation call _hook.Drop.
            Release ();

            // Waits frame by frame while the state is DropDone; only OnCollide (to Collide) or
            // OnMiss (to None, which also stops the coroutine) changes it. Collide becomes Pull on
            // one frame and DoPull on the next.
            while (_state != State.DoPull) {
                if (_state == State.Collide) {
                    _state = State.Pull;
                    _hook.PressStart ();
                }

                else if (_state == State.Pull) {
                    if (_hookPull != null)
                        _hookPull ();
                    _state = State.DoPull;
                    _hook.PressStart ();
                }

                yield return 0;
            }

            // percent is still about 0.99 here, so Release takes the DoPull branch, stops the
            // press and falls back to Pull. The next loop then resumes DoPull with a fresh
            // PressStart.
            Release ();
            yield return 0;

            while (_percent > 0.1f) {
                
                if (_state == State.Pull) {
                    if (_hookPull != null)
                        _hookPull ();
                    _state = State.DoPull;
                    _hook.PressStart ();
                }
                
                _percent = _hook.Press();
                // For example, with percent moving 0.3, 0.12, 0.08, the pull completes on the
                // third frame. The following Release finds PullDone with 0.08 and returns the
                // state to None.
                if (_state == State.DoPull && _percent <= 0.1f)
                {
                    Take();
                    PlayRandomOutAudio();
                    DisableHook ();
                    _arms.Draw(_selected.Thing.Uid, _selected.Thing.Use);
                    _state = State.PullDone;
                    Release();
                }

                yield return 0;
            }

            _routine = null;
        }

        /// <summary>
        /// Acts only on three state and percent combinations; any other combination leaves the
        /// state unchanged.
        /// </summary>
        public void Release ()
        {
            if (_state == State.None)
                return;

            if (_state == State.Drop) {
                _state = State.DropDone;
                PlayRandomInAudio();
                _arms.Use(_selected.Thing.Use, () =>  _hook.Drop());
            } else if (_state == State.DoPull && _percent > 0) {
                _hook.StopPress ();
                _state = State.Pull;
            } else if (_state == State.PullDone && _percent <= 0.1f) {
                _state = State.None;
                _use = false;
                _hook.StopPress ();

                if (UITutorialView.IsStart)
                {
                    _tutorialStepDone.Fire ("HookPull");
                }
            }
        }

        /// <summary>
        /// Normal order is None, Drop, DropDone, Collide, Pull, DoPull, then PullDone and back to
        /// None. OnMiss and swimming jump straight to None.
        /// </summary>
        private enum State
        {
            None,
            Drop,
            DropDone,
            Collide,
            Pull,
            DoPull,
            PullDone
        }

        /// <summary>
        /// Only clears the in-use flag; it does not stop a running cast.
        /// </summary>
        public void NotActual ()
        {
            _use = false;
        }
    }
}
