/*
 * Tracks player experience and level on the saved player data and shows them on the HUD status
 * bar. An AddExpirience signal, subscribed in the constructor, shows a "+ amount" popup and adds
 * the experience. When the total reaches the current level's threshold, the overflow carries into
 * the next level, which may chain across several levels. The panel interface methods are empty,
 * and Initialize clamps the saved level and draws the starting level and progress.
 */
using Survival.Views.Panels;
using Survival.Signals;
using Things;
using Things.Models;
using UnityEngine;
using Zenject;
using Survival.Models;
using Survival.Controllers;
using System.Collections.Generic;
using Acme.Analytics;

namespace Survival.Windows.Panels
{
    public class ExpirienceManager : Acme.Gui.Interfaces.IPanel, IHud, IInitializable
    {
        readonly UIHudStatusBar _view;
        readonly AddExpirience _addExpirience;
        readonly PlayerLevels _levels;
        readonly PlayerManager _playerManager;
        readonly AnalyticsManager _analytics;
        Save.Models.PlayerJson Player => _playerManager.GetPlayerJson();
        /// <summary>
        /// Threshold of the level at the player's current index; progress is CurrentExpirience
        /// divided by it.
        /// </summary>
        float ExpirienceForLevel => _levels.Levels[Player.Level].Expirience;
        int CraftPointsForLevel => _levels.Levels[Player.Level].CraftPoints;
        float CurrentExpirience 
        {
            get{ return Player.CurrentExpirience; }
            // Setting the value can level up: while the player is below the last index, reaching
            // the threshold levels up and re-adds the overflow. For example, threshold 100,
            // current 90, add 30 gives 120, which levels up and adds 20 toward the next threshold.
            set
            {
                Player.CurrentExpirience = value;
                if(_levelMax > _level)
                {
                    if(CurrentExpirience >= ExpirienceForLevel)
                    {
                        var exp = CurrentExpirience - ExpirienceForLevel;
                        UpLevel();
                        // The overflow is cast to int, so any fraction is dropped; this call may
                        // level up again if the overflow also meets the next threshold.
                        AddExp((int)exp);
                    }
                }
            }
        }
        int _levelMax => _levels.Levels.Length;
        /// <summary>
        /// Level shown to the player: the index plus one, capped at the number of levels.
        /// </summary>
        int _level => Mathf.Min(Player.Level + 1, _levelMax);

        public ExpirienceManager(UIHudStatusBar view, AddExpirience addExpirience, PlayerLevels levels, PlayerManager playerManager, AnalyticsManager analytics)
        {
            _view = view;
            _addExpirience = addExpirience;
            _levels = levels;
            _playerManager = playerManager;
            _analytics = analytics;
            _addExpirience.Listen(AddExpirience);
        }

        public string Uid => "Expirience";

        public void Attach(Transform parent)
        {
        }

        public void Detach()
        {
        }

        public void Listen()
        {
        }

        public void Unlisten()
        {
        }

        void Show(int amount)
        {
            _view.ShowExpirience($"+ {amount}");
        }

        void AddExpirience(int amount)
        {            
            Show(amount);
            AddExp(amount);
        }

        void AddExp(int amount)
        {
            CurrentExpirience += amount;
            _view.SetProgress(CurrentExpirience / ExpirienceForLevel);
        }

        void UpLevel()
        {
            // The last index is the highest level, so no level up happens there.
            if(Player.Level >= _levels.Levels.Length - 1)
                return;
            Player.Level++;
            // Each level up adds the craft points set for the new level's index.
            Player.Points += CraftPointsForLevel;
            CurrentExpirience = 0;
            var level = _level;
            _view.SetLevel(level);

            var data = new Dictionary<string, object>() 
            {
                { "Level", level.ToString() }
            };
            _analytics.Event("player.level.up", data);
        }

        public void Initialize()
        {
            // Clamps a saved level above the last index back to it before it is used to index
            // Levels.
            if(Player.Level >= _levels.Levels.Length - 1)
                Player.Level = _levels.Levels.Length - 1;
            _view.SetLevel(_level);
            _view.SetProgress(CurrentExpirience / ExpirienceForLevel);
        }
    }
}
