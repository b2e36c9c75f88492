/*
 * Shows a quest's description message when the quest is activated and hides it when the quest is
 * done, only for quests whose definition has Message set. Subscriptions are made in Initialize
 * rather than the constructor, and they are removed when the level unloads.
 */
using Acme.Localization;
using Acme.Localization.Controllers;
using JetBrains.Annotations;
using LoadLevelManager.Signals;
using Quests.Signals;
using Survival.Signals;
using UnityEngine;
using Zenject;

namespace Quests
{
    public class QuestTextMessage : IInitializable
    {
        private readonly LocalizationManager _localization;
        private readonly QuestSignals _questSignals;
        private readonly UnloadLevel _unloadLevel;
        private readonly TextMessageSignals _message;
        private readonly QuestsDatabase _db;

        public QuestTextMessage(LocalizationManager localization, QuestSignals questSignals,
            UnloadLevel unloadLevel, TextMessageSignals message, QuestsDatabase db )
        {
            _localization = localization;
            _questSignals = questSignals;
            _unloadLevel = unloadLevel;
            _message = message;
            _db = db;
        }

        public void Initialize()
        {
            // The unload handler removes all three subscriptions, including its own.
            _unloadLevel.Listen(Dispose);
            _questSignals.Awake.Listen(OnQuestStart);
            _questSignals.Done.Listen(OnQuestDone);
        }

        private void Dispose()
        {
            _questSignals.Awake.Unlisten(OnQuestStart);
            _questSignals.Done.Unlisten(OnQuestDone);
            _unloadLevel.Unlisten(Dispose);
        }

        private void OnQuestStart(string uid)
        {
            var quest = _db.Get(uid);
            if (quest == null) return;
            
            if (!quest.Message)
                return;
            
            // The message key is the fixed prefix plus the uid; for uid Q1 it is
            // Quest.WindowInfo.Description.Q1.
            _message.Show.Fire("Quest.WindowInfo.Description."+uid, null);
        }
        
        private void OnQuestDone(string uid)
        {
            var quest = _db.Get(uid);
            // Quests not in the database or without Message leave any shown message in place.
            if (quest == null || !quest.Message)
                return;
            
            _message.Hide.Fire();
        }
    }
}
