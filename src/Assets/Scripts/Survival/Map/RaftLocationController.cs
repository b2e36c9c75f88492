/*
 * Map location with the uid "Raft" that starts the game scene from its button. When it starts
 * listening, it labels the button as a new game or a resume, based on launch statistics. A click
 * records how long the map window was open, sends two analytics events and loads the "Game" scene.
 */
using System.Collections.Generic;
using Acme.Analytics;
using Acme.Gui.Interfaces;
using LoadLevelManager;
using Other;
using Statistics;
using UnityEngine;
using Zenject;

namespace Survival.Map
{
    public class RaftLocationController : ILocation, IPanel
    {
        private readonly LocationView _view;
        private readonly LevelManager _levelManager;
        private readonly AnalyticsManager _analitics;
        private readonly StatisticsManager _statistics;
        /// <summary>
        /// The view bound under "Raft" must be a RaftLocationView, because Listen casts it to that
        /// type.
        /// </summary>
        public RaftLocationController
        ([Inject(Id = "Raft")] LocationView view,
            LevelManager levelManager,
            AnalyticsManager analitics,
            StatisticsManager statistics)
        {
            _view = view;
            _levelManager = levelManager;
            _analitics = analitics;
            _statistics = statistics;
        }

        public string Uid => "Raft";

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
            _view.Listen(OnButton);
            // The label is chosen on every Listen, so it follows the statistics at the moment the
            // panel opens.
            var uid  = GetButtonUid();
            ((RaftLocationView)_view).SetButtonName(uid);
        }

        public void Unlisten()
        {
            _view.Unlisten();
        }

        public Vector3 GetPosition()
        {
            return _view.GetPosition();
        }

        /// <summary>
        /// "StartNewGame" only when the local launch count is 0 and there is no global launch entry
        /// either. Any launch in either place gives "Resume".
        /// </summary>
        private string GetButtonUid()
        {
            if (_statistics.Get("player.gameLaunch") == 0d && _statistics.GetGlobalEntry("player.gameLaunch") == null)
            {
                return "StartNewGame";
            }
            return "Resume";
        }
        
        /// <summary>
        /// TimeManager.CloseWindow returns the time string sent with the map window event. The
        /// scene load comes last, after both events are sent.
        /// </summary>
        public void OnButton()
        {
            string time = TimeManager.CloseWindow();
            var paramEvent = new Dictionary<string, object>() { { "Time", time } };
            _analitics.Event("window.look.Map", paramEvent);
            _analitics.Event("game.session.start.playbutton");
            _levelManager.LoadScene("Game");
        }

        public void SetState(bool state)
        {
            _view.SetState(state);
        }
    }
}
