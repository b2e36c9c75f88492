/*
 * Sequences the tutorial as an ordered list of quest uids. Each time a listed quest is reported
 * done it advances one index, then fires the next quest's Awake signal after a four-second delay.
 * While a delay runs, the pending index is written to the data service; it is reset to -1 once the
 * signal fires, so Load can resume an interrupted wait. Start begins a new run, Load restores
 * position from started quests or that saved index, and unloading the level cancels any pending
 * delay.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using JetBrains.Annotations;
using LoadLevelManager.Signals;
using Quests.Signals;
using Statistics;
using Survival.Controllers;
using Survival.Signals;

namespace Quests
{
    // ReSharper disable once ClassNeverInstantiated.Global
    [UsedImplicitly]
    public class TutorialManager
    {
        public event Action OnDoneTutorial = () => { };

        private readonly QuestManager _questManager;
        private readonly QuestSignals _questSignals;
        private readonly StatisticsManager _statisticsManager;
        private readonly Acme.Cloud.DataService.Interfaces.IDataService _service;
        private readonly TutorialStepDone _stepDone;
        private readonly UnloadLevel _unLoadLevel;
        private readonly PlayerManager _playerManager;
        private Tween _delayCall;

        /// <summary>
        /// Order matters: positions are the indexes held in _currentQuest and in the saved await
        /// index. Index 7 is Tutorial09 and index 8 is Tutorial10.
        /// </summary>
        private List<string> _tutorialQuests = new List<string>
        {
            "Tutorial01",
            "Tutorial02",
            "Tutorial03",
            "Tutorial04",
            "Tutorial05",
            "Tutorial06",
            "Tutorial07",
            "Tutorial09",
            "Tutorial10",
            "Tutorial11",
            "Tutorial12",
            "Tutorial13",
            "Tutorial14",
            "Tutorial15",
            "Tutorial16",
            "Tutorial17",
            "Tutorial18",
            "Tutorial19",
            "Tutorial20",
            "Tutorial21",
            "Tutorial22",
            "Tutorial23",
            "Tutorial24",
            "Tutorial25",
            "Tutorial26",
            "Tutorial27",
            "Tutorial28",
            "Tutorial29",
            "Tutorial30",
        };

        private int _currentQuest;

        public TutorialManager(QuestManager questManager, QuestSignals questSignals,
            StatisticsManager statisticsManager,
            Acme.Cloud.DataService.Interfaces.IDataService service,
            TutorialStepDone stepDone,
            UnloadLevel unLoadLevel, PlayerManager playerManager)
        {
            _questManager = questManager;
            _questSignals = questSignals;
            _statisticsManager = statisticsManager;
            _service = service;
            _stepDone = stepDone;
            _unLoadLevel = unLoadLevel;
            _playerManager = playerManager;
            _questSignals.Done.Listen(OnDone);
            _stepDone.Listen(OnStepDone);

            _unLoadLevel.Listen(Dispose);
        }

        private void OnStepDone(string obj)
        {
            // A Look step re-arms the delay for the current quest, replacing any pending one.
            if (obj == "Look")
                Start(_currentQuest);
        }

        public void Start()
        {
            // Players whose save marks the tutorial as done begin at index 8 (Tutorial10) instead
            // of 0.
            _currentQuest = _playerManager.GetPlayerJson().IsDoneTutorial ? 8 : 0;
            Start(_currentQuest);
        }

        private void Start(int index)
        {
            _service.SetInt("Tutorial.Await.Index", index);
            // Only one delayed awake may be pending; killing the old tween keeps a superseded
            // index from firing later.
            if (_delayCall != null)
                _delayCall.Kill();
            _delayCall = DOVirtual.DelayedCall(4f, () =>
            {
                _questSignals.Awake.Fire(_tutorialQuests[index]);
                _service.SetInt("Tutorial.Await.Index", -1);
                _delayCall = null;
            });
        }

        private void OnDone(string quest)
        {
            if (_tutorialQuests.Contains(quest))
            {
                _currentQuest++;
                // Past the last entry nothing more is started. Example: finishing Tutorial07
                // (index 6) moves to index 7, starts Tutorial09 and raises OnDoneTutorial.
                if (_currentQuest < _tutorialQuests.Count)
                {
                    Start(_currentQuest);
                    if ("Tutorial09" == _tutorialQuests[_currentQuest]) OnDoneTutorial.Invoke();
                }
            }
        }

        public void Load()
        {
            var quests = _questManager.Started;
            // Only the first started quest is examined, since every branch of the loop body
            // returns.
            foreach (var entry in quests)
            {
                var indexOf = _tutorialQuests.FindIndex(x => x == entry.Uid);
                if (indexOf != -1)
                {
                    _currentQuest = indexOf;
                    return;
                }

                // The first started quest is not in the list. A player who finished the tutorial
                // and has a quest without Tutorial in its uid keeps the current index; otherwise
                // the run restarts at index 8 or 0.
                if (_playerManager.GetPlayerJson().IsDoneTutorial)
                {
                    if (!entry.Uid.Contains(
                        "Tutorial")) {
                        return;
                    }

                    _currentQuest = 8;
                    Start(8);
                    return;
                }

                _currentQuest = 0;
                Start(0);
                return;
            }

            // With no started quests, resume the delay saved by Start, unless that delay already
            // fired and left -1.
            if (!_service.Has("Tutorial.Await.Index")) return;
            var indexSave = _service.GetInt("Tutorial.Await.Index");
            if (indexSave == -1) return;
            _currentQuest = indexSave;
            Start(indexSave);
        }

        private void Dispose()
        {
            if (_delayCall != null)
                _delayCall.Kill();

            _unLoadLevel.Unlisten(Dispose);
        }
    }
}
