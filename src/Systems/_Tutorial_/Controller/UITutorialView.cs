/*
 * Runs a first-launch UI tutorial as an ordered array of UITutorialElement steps. Awake sets the
 * static IsStart only when no "player.gameLaunch" statistic exists locally or globally. Listen
 * subscribes Next to TutorialStepDone, and StartTutorial shows the background and the current
 * step. Next advances only on a matching uid, sending analytics and hiding the text message. Past
 * the last step the view clears IsStart, unsubscribes and hides the background.
 */
using System.Collections.Generic;
using Acme.Analytics;
using Acme.Helpers;
using Acme.Localization.Controllers;
using Statistics;
using Survival.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Tutorial
{
    public class UITutorialView : MonoBehaviour
    {
        [SerializeField] private UITutorialElement[] _tutorial;
        [SerializeField] private Image _background;

        [Inject] private StatisticsManager _statistics;
        [Inject] private TutorialStepDone _stepDone;
        [Inject] private AnalyticsManager _analytics;
        [Inject] private TextMessageSignals _textMessage;
        [Inject] private LocalizationManager _localization;

        /// <summary>
        /// Static, so all instances and outside readers share one flag.
        /// </summary>
        public static bool IsStart { get; private set; }

        private UITutorialElement _currentElement;
        private int _currentIndex = 0;
        private bool _listen = false;

        private void Awake()
        {
            if (_statistics.Get("player.gameLaunch") > 0
                || _statistics.GetGlobalEntry("player.gameLaunch") != null)
            {
                IsStart = false;
            }
            else
            {
                IsStart = true;
            }
        }

        private void Start()
        {
            // Last sibling draws above the other UI under the same parent.
            transform.SetAsLastSibling();
        }

        public void Listen()
        {
            // Subscribes once, and only on a first launch before any step has passed.
            if (_listen == false && IsStart && _currentIndex == 0)
            {
                _stepDone.Listen(Next);
                _listen = true;
            }   
        }

        public void StartTutorial()
        {
            _background.Activate();
            // Resumes at _currentIndex; calling again while a step is shown does nothing because
            // of the guard in the overload.
            StartTutorial(_currentIndex);
        }

        private void Next(string uid)
        {
            // Done signals for other uids are ignored, so steps finish strictly in order.
            if (_currentElement.Uid == uid)
            {
                _currentElement.Deactivate();
                var parameters = new Dictionary<string, object>()
                {
                    {"name",_currentElement.Uid}
                };
                _analytics.Event("tutorial.event.done", parameters);

                _currentElement = null;
                _textMessage.Hide.Fire();
                
                // Increments before the call, so finishing step 0 starts step 1.
                StartTutorial(_currentIndex += 1);
            }
        }

        private void StartTutorial(int index)
        {
            if (index < _tutorial.Length)
            {
                if (_currentElement!=null)
                {
                    return;
                }
                
                _currentElement = _tutorial[index];
                _currentElement.Activate();
                // Text key is "Tutorial." plus the uid, e.g. uid Move gives "Tutorial.Move".
                _textMessage.Show.Fire($"Tutorial.{_currentElement.Uid}", null);
                    
                var parameters = new Dictionary<string, object>()
                {
                    {"name",_currentElement.Uid}
                };
                _analytics.Event("tutorial.event.start", parameters);
            }
            else
            {
                // Reached after the last step, or at once when _tutorial is empty.
                IsStart = false;
                
                _stepDone.Unlisten(Next);
                _background.Deactivate();
            }
        }
    }

}
