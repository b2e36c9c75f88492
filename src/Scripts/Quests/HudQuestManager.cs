/*
 * Drives the HUD panel of quest icons, adding them only from the first three quests in
 * QuestManager's list. The constructor subscribes to quest-change and level-unload signals, and
 * Initialize draws the first state. Each change calls Refresh; while the view is inactive in the
 * hierarchy it only sets _hasChange, and the refresh runs when the view calls OnActive. Refresh
 * keeps the same QuestEntry objects QuestManager holds, so its state changes appear on the next
 * refresh.
 */
using System.Collections.Generic;
using Observer;
using Observer.Interfaces;
using Quests.Enums;
using Quests.Signals;
using Survival;
using Survival.Views;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using IPanel = Acme.Gui.Interfaces.IPanel;

namespace Quests
{
    public class HudQuestManager : IHud, IInitializable, IPanel
    {
        public string Uid => "HudQuestManager";

        private readonly UIHudQuestPanel _view;
        private readonly QuestManager _questManager;
        private readonly QuestsDatabase _db;
        private readonly QuestChange _onChange;
        private readonly ObserverManager _observerManager;
        private readonly QuestDone _questDone;
        private readonly LoadLevelManager.Signals.UnloadLevel _unLoadLevel;

        /// <summary>
        /// Shown quests keyed by uid; a quest QuestManager removes in the Done state is still seen
        /// here as Done, and its icon is removed.
        /// </summary>
        private readonly Dictionary<string, QuestEntry> _quests = new Dictionary<string, QuestEntry>();

        /// <summary>
        /// Tracks whether the view callbacks are attached, so Unlisten detaches them only once.
        /// </summary>
        private bool _listen;

        private readonly IObserver<bool> _useActivity;
        private bool _hasChange;

        public HudQuestManager(UIHudQuestPanel view, QuestManager questManager, QuestsDatabase db, QuestChange onChange,
            ObserverManager observerManager, QuestDone questDone, LoadLevelManager.Signals.UnloadLevel unLoadLevel)
        {
            _view = view;
            _questManager = questManager;
            _db = db;
            _onChange = onChange;
            _observerManager = observerManager;
            _questDone = questDone;
            _unLoadLevel = unLoadLevel;

            _unLoadLevel.Listen(Dispose);
            _onChange.Listen(OnChange);

            // Read by OnQuest; while its value is true, quest callbacks from the view are ignored.
            _useActivity = _observerManager.GetObserver<bool>("UseActivity");
        }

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
            _listen = true;
            _view.Listen(OnQuest, OnActive);
        }

        private void OnActive()
        {
            if(!_hasChange) return;
            Refresh();
            _hasChange = false;
        }

        public void Initialize()
        {
            Refresh();
        }
        
        /// <summary>
        /// Removes only the signal subscriptions made in the constructor; the view callbacks are
        /// detached by Unlisten.
        /// </summary>
        public void Dispose()
        {
            _onChange.Unlisten(OnChange);
            _unLoadLevel.Unlisten(Dispose);
        }

        public void Unlisten()
        {
            if (_listen)
            {
                _view.Unlisten();
                _listen = false;
            }
        }

        private void Refresh()
        {
            var started = _questManager.Started;

            // Later quests get an icon once earlier ones leave the list; a uid missing from the
            // database is skipped and tried again on the next refresh.
            for (int i = 0, l = Mathf.Min(started.Count, 3); i < l; i++)
            {
                var entry = started[i];
                if (!_quests.ContainsKey(entry.Uid))
                {
                    var quest = _db.Get(entry.Uid);

                    if (quest == null)
                        continue;
                    _view.Add(entry.Uid, quest.Icon);
                    _quests[entry.Uid] = entry;
                }
            }

            var removing = new List<string>();
            var finishing = new List<string>();
            foreach (var entryPair in _quests)
            {
                var entry = entryPair.Value;

                switch (entry.State)
                {
                    case QuestState.Awake:
                        _view.Highlight(entry.Uid);
                        break;

                    case QuestState.Start:
                        _view.Shade(entry.Uid);
                        break;

                    // A Finished quest stays in the dictionary, so QuestDone fires for it on every
                    // refresh until its state changes.
                    case QuestState.Finished:
                        _view.Highlight(entry.Uid);
                        finishing.Add(entry.Uid);
                        break;

                    case QuestState.Done:
                        _view.Remove(entry.Uid);
                        removing.Add(entry.Uid);
                        break;
                }
            }

            // Firing and removal wait until the loop ends, because removing from a Dictionary
            // during foreach throws, and signal handlers then run outside the enumeration.
            foreach (var key in finishing)
            {
                _questDone.Fire(key);
            }

            foreach (var key in removing)
            {
                _quests.Remove(key);
            }
        }
        
        private void OnChange(string quest)
        {
            if (!_view.gameObject.activeInHierarchy)
            {
                _hasChange = true;
                return;
            }
            
            Refresh();
        }
        
        private void OnQuest(string uid)
        {
            // Otherwise the view shades the quest whose uid it passed.
            if(_useActivity.Value)
                return;

            _view.Shade(uid); 
        }


    }
}
