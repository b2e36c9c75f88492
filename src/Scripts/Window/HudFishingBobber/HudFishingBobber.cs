/*
 * Shows the fishing bobber HUD and relays the tap result to whatever is assigned to OnClickAction
 * and OnCatchAction. OnFishing starts one bobber session at a time; a click, direct or through
 * Act, ends it in OnClick, and swimming or Unlisten cancel it. Players with fewer than two caught
 * fish get a separate first-fishing animation until their first successful click.
 */
namespace Survival.Windows.Panels
{
    using System;
    using Acme.Gui.Interfaces;
    using Controllers;
    using Signals;
    using Survival.Activities;
    using UnityEngine;

    public class HudFishingBobber : IHud, IPanel
    {
        private readonly UIFishingBobber _view;
        private readonly Survival.Signals.Swimming _onSwimming;
        private readonly Fishing _fishing;
        private bool _isFishing;
        /// <summary>
        /// Defaults to no-op delegates, so Invoke works before any handler is assigned.
        /// </summary>
        public Action<bool> OnClickAction = cond => { };
        public Action<bool> OnCatchAction = cond => { };
        private bool _firstFishing;
        private Save.Models.PlayerJson _playerJson;

        public HudFishingBobber(UIFishingBobber view,
            Survival.Signals.Swimming onSwimming,
            Statistics.StatisticsManager statisticsManager)
        {
            _view = view;
            _onSwimming = onSwimming;
            // Read once at construction; a count of 1 turns on the first-fishing animation, a
            // count of 2 does not.
            if((int)statisticsManager.Get("player.fishCaught")<2)
            {
                _firstFishing = true;
            }
        }

        public string Uid => "FishingBobber";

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
            _view.Listen(OnClick,OnCatch);
            _onSwimming.Listen(OnSwimming);
        }

        private void OnSwimming(bool isSwim)
        {
            if (isSwim)
                Deactivate();
        }

        public void Deactivate()
        {
            _isFishing = false;
            _view.Deactivate();
        }

        public void OnFishing()
        {
            // Ignored while a session is already running.
            if (!_isFishing)
            {
                _isFishing = true;
                if(!_firstFishing)
                {
                    _view.Activate();
                    _view.StartAnimate();
                } else
                {
                    _view.Activate();
                    _view.FirstFishingAnimate();
                }
            }
        }

        public void Act()
        {
            _view.OnClick();
        }

        private void OnClick(bool result)
        {
            _isFishing = false;
            OnClickAction.Invoke(result);
            // Only a successful click ends first-fishing mode; a failed one keeps the
            // first-fishing animation for the next session.
            if(result && _firstFishing)
            {
                _firstFishing = false;
            }
        }

        private void OnCatch(bool cond)
        {
            OnCatchAction.Invoke(cond);
        }


        public void Unlisten()
        {
            // Deactivate runs first, so an open session is closed before input is removed.
            Deactivate();
            _view.Unlisten();
            _onSwimming.Unlisten(OnSwimming);
        }
    }
}
