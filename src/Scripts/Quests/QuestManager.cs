/*
 * Owns the list of active quests and moves each one through Awake, Start, Finished and Done in
 * response to QuestSignals. Awake records statistic baselines and subscribes to statistic keys.
 * Statistic events and stack container changes both trigger a scan that finishes quests whose
 * conditions are met. The scan compares statistic gains or inventory counts with the definitions
 * in QuestsDatabase. Done removes the quest, grants rewards and experience, and shows a message.
 * The list is saved after Awake, after Done and on level unload; Load rebuilds it from saved JSON,
 * reconciled with the current definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Analytics;
using Acme.Cloud.DataService;
using Acme.Cloud.DataService.Interfaces;
using Acme.Localization;
using Acme.Localization.Controllers;
using Acme.Localization.Signals;
using Assets.Scripts.Quests;
using Containers.Controllers;
using JetBrains.Annotations;
using Observer;
using Observer.Models;
using Quests.Enums;
using Quests.Signals;
using TMPro;
using UnityEngine;
using Statistics;
using Statistics.Models;
using Statistics.Signals;
using Things.Models;
using UnityEngine.Serialization;
using Survival.Signals;
using Zenject;

using Object = UnityEngine.Object;
using QuestEntry = Quests.QuestEntry;
using SignalDone = Quests.Signals.QuestDone;
using Survival.Views.PrimitiveView.Models;
using InteractableInterface;
using InteractableTutorial.Signals;

namespace Quests
{
    public class QuestManager
    {
        /// <summary>
        /// Data service key under which all active quests are saved and read as one QuestsJson
        /// object.
        /// </summary>
        private const string QuestProgressEntry = "Quests.Progress";
        
        /// <summary>
        /// Active quests in activation order; Started exposes this same list, and HudQuestManager
        /// reads it and its entries.
        /// </summary>
        private readonly List<QuestEntry> _quests = new List<QuestEntry>();
        private readonly QuestsDatabase _db;
        private readonly StatisticsManager _statistic;
        private readonly StatisticEvent _onProgress;
        private readonly QuestSignals _signals;
        private readonly AddItem _addItem;
        private readonly IDataService _service;
        private readonly AnalyticsManager _analitics;
        private readonly AddExpirience _addExpirience;
        private readonly ScreenMessage _screenMessage;
        private readonly LocalizationManager _localization;
        private readonly LocalizationSignal.OnLanguageChanged _onLanguageChanged;
        private readonly ObserverManager _observerManager;
        private readonly RegisterTutorialStep _registerInteractable;
        private readonly UnregisterTutorialStep _unregisterInteractable;
        private readonly Items _itemsDb;
        private readonly StackContainer _stackContainer;
        private readonly LoadLevelManager.Signals.UnloadLevel _unLoadLevel;

        /// <summary>
        /// Registered with ObserverManager in the constructor; the property below writes through
        /// SetValue, so each assignment publishes the new uid.
        /// </summary>
        private readonly Observable<string> _observableQuestStartUid = new Observable<string>("QuestStartUid", true);

        private string _questStartUid
        {
            get { return _observableQuestStartUid.Value; }
            set { _observableQuestStartUid.SetValue(value); }
        }

        /// <summary>
        /// Localized title for the quest-done screen message, reloaded on each language change.
        /// </summary>
        private string _questDoneTxt;
        
        public QuestManager(QuestsDatabase db, StatisticsManager statistic, StatisticEvent onProgress, QuestSignals signals, AddItem addItem, IDataService service, AnalyticsManager analitics, AddExpirience addExpirience, ScreenMessage screenMessage, LocalizationManager localization, LocalizationSignal.OnLanguageChanged onLanguageChanged, ObserverManager observerManager, RegisterTutorialStep registerInteractable, UnregisterTutorialStep unregisterInteractable, Items itemsDB, StackContainer stackContainer, LoadLevelManager.Signals.UnloadLevel unLoadLevel)
        {
            _db = db;
            _onProgress = onProgress;
            _signals = signals;
            _addItem = addItem;
            _service = service;
            _analitics = analitics;
            _addExpirience = addExpirience;
            _screenMessage = screenMessage;
            _localization = localization;
            _onLanguageChanged = onLanguageChanged;
            _observerManager = observerManager;
            _registerInteractable = registerInteractable;
            _unregisterInteractable = unregisterInteractable;
            _itemsDb = itemsDB;
            _stackContainer = stackContainer;
            _unLoadLevel = unLoadLevel;

            _statistic = statistic;

            // Inventory changes re-run the completion scan, so inventory conditions are rechecked
            // without a statistic event.
            _stackContainer.Listen(Refresh);
            _onProgress.Listen(OnProgress);
            _signals.Awake.Listen(Awake);
            _signals.Start.Listen(Start);
            _signals.Finish.Listen(Finish);
            _signals.Done.Listen(Done);

            _observerManager.RegisterObservable(ref _observableQuestStartUid);

            _onLanguageChanged.Listen(SetQuestTxt);
            _unLoadLevel.Listen(Dispose);

            // Loads the text now, so it is set before the first Done and not only after a language
            // change.
            SetQuestTxt();
        }

        public List<QuestEntry> Started => _quests;

        /// <summary>
        /// OnProgress ignores its arguments, so an empty key and a null entry still recheck every
        /// quest.
        /// </summary>
        private void Refresh()
        {
            OnProgress(string.Empty, null);
        }

        private void SetQuestTxt()
        {
            _questDoneTxt = _localization.Get("QuestDone", "Name");
        }
    
        /// <summary>
        /// Finished quests are skipped, so this scan finishes each quest once; completed quests
        /// stop listening to their statistic keys. Finish runs after the loop, so the Change signal
        /// it fires is not raised while _quests is being enumerated.
        /// </summary>
        private void OnProgress(string key, StatisticEntry entry)
        {
            var finish = new List<string>();
            foreach (var entryQuest in _quests)
            {
                if (entryQuest.State == QuestState.Finished || !IsComplete(entryQuest))
                    continue;
                foreach (var condition in entryQuest.Conditions)
                {
                    _statistic.Unlisten(condition.Key);
                }

                finish.Add(entryQuest.Uid);
            }

            foreach (var uid in finish)
            {
                Finish(uid);
            }
        }

        /// <summary>
        /// True when every condition with a stored entry is met, or when any base-step condition is
        /// met regardless of the rest. A quest missing from the database counts as complete, so it
        /// is finished on the next scan.
        /// </summary>
        private bool IsComplete([NotNull] QuestEntry instance)
        {
            var quest = _db.Get(instance.Uid);
            if (quest == null)
            {
                return true;
            }

            var result = true;
            var isBaseComplete = false;
            var analyzeIndex = 0;

            foreach (var condition in quest.Conditions)
            {
                var isConditionFinish = false;

                // A definition condition without a stored entry of the same key is skipped and
                // cannot make the quest incomplete; SingleOrDefault throws if the key is stored
                // twice.
                var entry = instance
                    .Conditions
                    .SingleOrDefault(f => f.Key == condition.Key);
                if (entry == null)
                {
                    continue;
                }

                if (!condition.InInventory)
                {
                    // Statistic conditions measure the gain since the baseline in entry.Value:
                    // baseline 10, current 14 and required 5 give 4, so the condition is not yet
                    // met.
                    var local = _statistic.GetLocalEntry(condition.Key);
                    var got = local[condition.ValueKey] - entry.Value;

                    if (got < condition.Value)
                        result = false;
                    else
                    {
                        isConditionFinish = true;
                        if (condition.IsBaseStep)
                            isBaseComplete = true;
                    }
                }
                else
                {
                    // Inventory conditions use the current stack count with no baseline, so items
                    // held before activation count.
                    var got = _stackContainer.Count(new ThingType(condition.Key));
                    if (condition.Value > got)
                        result = false;
                    else
                    {
                        isConditionFinish = true;
                        if (condition.IsBaseStep)
                            isBaseComplete = true;
                    }
                }

                if (!isConditionFinish)
                    continue;

                if (entry.IsAnalized)
                    continue;
                
                analyzeIndex++;
            }

            return result || isBaseComplete;
        }

        /// <summary>
        /// Activates a quest: builds its entry, records baselines, registers its tutorial steps,
        /// saves, and sends the first analytics step; a uid that is already active is ignored.
        /// </summary>
        private void Awake(string uid)
        {
            if (Has(uid))
                return;

            var quest = _db.Get(uid);
            var entry = new QuestEntry(quest);

            for (var i = 0; i < quest.Conditions.Count; i++)
            {
                var condition = quest.Conditions[i];

                if (condition.InInventory)
                    continue;
                
                var local = _statistic.GetLocalEntry(condition.Key);

                // With ValueKey.Last the baseline stays 0, so progress is the absolute statistic
                // value. Otherwise the baseline is the current value, or 0 when no local entry
                // exists. Index i lines up with entry.Conditions because QuestEntry copies the
                // definition order.
                if (condition.ValueKey != ValueKeyEnum.Last)
                {
                    entry.Conditions[i].Value = local != null ? local[condition.ValueKey] : 0;
                }

                // Inventory conditions are not listened to here; they rely on the stack container
                // subscription.
                _statistic.Listen(condition.Key);
            }

            _registerInteractable.Fire(quest.Uid, quest.InteractableSelect);

            // The entry must be in _quests before Finish fires below, because Finish looks it up
            // with Single, which throws when it is missing.
            _quests.Add(entry);
            _questStartUid = uid;
            _signals.Change.Fire(uid);

            if (quest.Conditions.Count == 0)
            {
                _signals.Finish.Fire(uid);
            }

            Save();

            // Analytics names the quest by its uid with every Tutorial substring removed; for
            // TutorialCraft it sends Craft and Craft.01.
            var activationName = uid.Replace("Tutorial", string.Empty);
            var analitic = new Dictionary<string, object>()
            {
                {"tutorial", activationName},
                {"step", "01"},
                {"tutorial.step", activationName + ".01"}
                
            };
            _analitics.Event("quest.tutorial.step",analitic);
        }

        /// <summary>
        /// Get throws when the uid is not active.
        /// </summary>
        private void Start(string quest)
        {
            var entry = Get(quest);
            entry.State = QuestState.Start;

            _signals.Change.Fire(quest);
        }

        /// <summary>
        /// Unregisters tutorial steps and signals the change; statistic keys are unlistened in
        /// OnProgress, not here.
        /// </summary>
        private void Finish(string quest)
        {
            var entry = Get(quest);
            entry.State = QuestState.Finished;
            
            Debug.Log("[QuestManager] Finish");
            _unregisterInteractable.Fire();
            
            _signals.Change.Fire(quest);
        }

        /// <summary>
        /// State is set to Done before removal and before Change fires, so holders of this entry,
        /// such as HudQuestManager, see Done. Save runs after removal, so the quest is no longer
        /// written.
        /// </summary>
        private void Done(string uid)
        {
            var entry = Get(uid);
            entry.State = QuestState.Done;
            
            _quests.Remove(entry);

            var quest = _db.Get(uid);
            // Each reward goes out as an add-item signal by thing uid and amount; the screen
            // message lists the same rewards with their item icon and a line such as +3 followed
            // by the localized item name.
            foreach (var ingredient in quest.Rewards)
            {
                _addItem.Fire(ingredient.Thing.Uid, ingredient.Amount);
            }

            _signals.Change.Fire(uid);
            _addExpirience.Fire(quest.Exp);

            var contents = new List<SplashSub>();
            foreach (var cont in quest.Rewards)
            {
                var item = _itemsDb.Get(cont.Thing.Uid);
                contents.Add(new SplashSub(item.Icon, $"+{cont.Amount} {_localization.Get(cont.Thing.Uid, "Name")}"));
            }

            _screenMessage.Fire(new ItemAdd(quest.Icon, _questDoneTxt, contents.ToArray()));

            Save();

            var activationName = uid.Replace("Tutorial", string.Empty);
            // The last analytics step comes from LastStepNumber, zero-padded to two digits: 7
            // becomes 07, and 12 stays 12.
            var step = quest.LastStepNumber();

            var stepOut = step < 10 ? "0" + step : step.ToString();

            var analitic = new Dictionary<string, object>()
            {
                {"tutorial", activationName},
                {"step", stepOut},
                {"tutorial.step", activationName + "." + stepOut}
                
            };
            _analitics.Event("quest.tutorial.step",analitic);
        }

        private bool Has(string uid)
        {
            return _quests.Any(f => f.Uid == uid);
        }

        /// <summary>
        /// Appends every saved quest to _quests and listens to its statistic keys. A saved quest
        /// whose definition still exists gets its conditions reconciled with that definition. One
        /// without a definition is kept with no conditions, and IsComplete then treats it as
        /// complete on the next scan.
        /// </summary>
        public void Load()
        {
            if (_service.Has(QuestProgressEntry))
            {
                var data = _service.GetObject<QuestsJson>(QuestProgressEntry);

                foreach (var questEntry in data.Quests)
                {
                    var questDB = _db.Get(questEntry.U);
                    if (questDB != null)
                    {
                        var conditions = GetActualCondition(questDB, questEntry);

                        var quest = new QuestEntry(questEntry.U, questEntry.T, questEntry.S,
                            conditions);

                        _quests.Add(quest);

                        foreach (var condition in quest.Conditions)
                        {
                            _statistic.Listen(condition.Key);
                        }
                    }
                    else
                    {
                        var quest = new QuestEntry(questEntry.U, questEntry.T, questEntry.S,
                            new List<ConditionEntry>());

                        _quests.Add(quest);

                        foreach (var condition in quest.Conditions)
                        {
                            _statistic.Listen(condition.Key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one condition per current definition condition in definition order, so index
        /// stays in step with questDB.Conditions. Saved values and flags are matched by key, and
        /// conditions added since the save get a fresh baseline as in Awake. Saved keys that are no
        /// longer defined are dropped.
        /// </summary>
        private List<ConditionEntry> GetActualCondition(Quest questDB, JsonQuestEntry questLoaded)
        {
            var conditions = new List<ConditionEntry>();
            foreach (var condition in questDB.Conditions)
            {
                conditions.Add(new ConditionEntry(condition.Key));
            }

            var loadedConditions = questLoaded.I.ToList();
            var index = 0;
            foreach (var conditionEntry in conditions)
            {
                var conditionDB = questDB.Conditions[index];
                var i = loadedConditions.FindIndex(f => f.K == conditionEntry.Key);
                if (i != -1)
                {
                    conditionEntry.Value = loadedConditions[i].V;
                    conditionEntry.IsAnalized = loadedConditions[i].A;
                }
                else
                {
                    var entry = _statistic.GetLocalEntry(conditionEntry.Key);
                    if (conditionDB.ValueKey != ValueKeyEnum.Last)
                    {
                        conditionEntry.Value = entry != null ? entry[conditionDB.ValueKey] : 0;
                    }
                }

                index++;
            }

            return conditions;
        }

        /// <summary>
        /// An inactive uid yields a default struct whose Uid and Steps are null.
        /// </summary>
        public QuestProgress GetQuestProgress(string uid)
        {
            var entry = _quests.SingleOrDefault(f => f.Uid == uid);
            return entry == null ? new QuestProgress() : GetProgress(entry);
        }

        /// <summary>
        /// Builds one step per visible condition, measured as in IsComplete. Values are cast to int
        /// by truncation, while IsFinish uses the unrounded numbers: got 4.7 with need 5 shows Now
        /// 4 and not finished, and need 2.5 shows Need 2.
        /// </summary>
        private QuestProgress GetProgress(QuestEntry entry)
        {
            var quest = _db.Get(entry.Uid);
            if (quest == null)
            {
                return new QuestProgress();
            }

            var visibleConditions = quest.Conditions.Where(q => q.Visible);
            var steps = new StepProgress[visibleConditions.Count()];
            var analyze = 0;
            foreach (var condition in visibleConditions)
            {
                var now = entry.Conditions.SingleOrDefault(f => f.Key == condition.Key);
                if (now == null)
                {
                    // A visible condition with no stored entry shows zero progress and is not
                    // finished.
                    steps[analyze] = new StepProgress(condition.Key, 0, (int) condition.Value, false);
                    analyze++;
                    continue;
                }

                if (!condition.InInventory)
                {
                    var local = _statistic.GetLocalEntry(condition.Key);
                    var got = local[condition.ValueKey] - now.Value;

                    steps[analyze] = new StepProgress(condition.Key, (int) got, (int) condition.Value,
                        !(got < condition.Value));
                }
                else
                {
                    var got = _stackContainer.Count(new ThingType(condition.Key));

                    steps[analyze] = new StepProgress(condition.Key, got, (int) condition.Value,
                        !(got < condition.Value));
                }

                analyze++;
            }

            return new QuestProgress(entry.Uid, steps);
        }

        public void Save()
        {
            // An empty list deletes the saved key instead of writing an empty array.
            if (_quests.Count > 0)
            {
                _service.SetObject(QuestProgressEntry, new QuestsJson(_quests));
            }
            else
            {
                _service.Delete(QuestProgressEntry);
            }
        }
        
        /// <summary>
        /// Deletes only the saved data; the in-memory list is left as it is.
        /// </summary>
        public void Clear()
        {
            _service.Delete(QuestProgressEntry);
        }

        /// <summary>
        /// Single throws when the uid is not active or appears twice.
        /// </summary>
        public QuestEntry Get(string uid)
        {
            return _quests.Single(x => x.Uid == uid);
        }

        /// <summary>
        /// Saves on level unload; only the language and unload subscriptions are removed here.
        /// </summary>
        private void Dispose()
        {
            Save();
            _onLanguageChanged.Unlisten(SetQuestTxt);
            _unLoadLevel.Unlisten(Dispose);
        }


    }
}
