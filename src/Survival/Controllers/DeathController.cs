/*
 * Handles the player's death when the Die signal fires: it logs an analytics event with the
 * reason, marks the saved player as dead with no respawn type and that reason, saves, increments
 * the death statistic and saves global statistics, and finally loads the GameOver scene.
 */
using System.Collections.Generic;
using Acme.Analytics;
using LoadLevelManager;
using Quests;
using Save.Models;
using Statistics;
using Statistics.Signals;
using Survival.Models;
using Survival.Signals;
using Zenject;

namespace Survival.Controllers
{
    public class DeathController
    {
        private readonly LevelManager _levelManager;
        private readonly Die _die;
        private readonly AnalyticsManager _analytics;
        private readonly SaveGameManager _save;
        private readonly StatisticsManager _statisticsManager;
        private readonly QuestManager _questManager;
        private readonly StatisticsInc _statisticsInc;

        public DeathController(LevelManager levelManager, Die die, AnalyticsManager analytics, SaveGameManager save,
            StatisticsManager statisticsManager, QuestManager questManager, StatisticsInc statisticsInc)
        {
            _levelManager = levelManager;
            _die = die;
            _analytics = analytics;
            _save = save;
            _statisticsManager = statisticsManager;
            _questManager = questManager;
            _statisticsInc = statisticsInc;

            // Subscribed in the constructor, so the handler is live as soon as the container
            // creates this object.
            _die.Listen(OnDie);
        }

        private void OnDie(string kind)
        {
            _analytics.Event("game.session.die", new Dictionary<string, object>
            {
                ["reason"] = kind
            });

            var json = _save.GetPlayer();
            
            json.IsDie = true;
            json.RespawnType = RespawnType.None;
            json.Death = kind;
            _save.Save();
            
            _statisticsInc.Fire("player.death");
            // Global statistics are saved separately from the player save.
            _statisticsManager.SaveGlobal();
            
            _levelManager.LoadScene("GameOver");
        }
    }
}
