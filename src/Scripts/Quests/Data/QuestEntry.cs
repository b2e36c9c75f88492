/*
 * Runtime record of a started quest, built from a definition, from a saved JSON struct or from
 * parts, and turned back into JSON for saving.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Quests;
using Quests.Enums;

namespace Quests
{
    [Serializable]
    public class QuestEntry
    {
        public string Uid;
        public long Timestart;
        public QuestState State;
        public List<ConditionEntry> Conditions;

        public QuestEntry(Quest q)
        {
            Uid = q.Uid;
            // Local wall-clock time in 100-nanosecond ticks.
            Timestart = DateTime.Now.Ticks;
            Conditions = new List<ConditionEntry>();
            State = QuestState.Awake;

            // One entry per definition condition in the same order; QuestManager.Awake relies on
            // index i matching in both lists.
            foreach (var condition in q.Conditions)
            {
                Conditions.Add(new ConditionEntry(condition));
            }
        }

        public QuestEntry(JsonQuestEntry q)
        {
            Uid = q.U;
            Timestart = q.T;
            State = q.S;
            Conditions = new List<ConditionEntry>();

            foreach (var condition in q.I)
            {
                Conditions.Add(new ConditionEntry(condition));
            }
        }

        public QuestEntry(string uid, long timestart, QuestState state, List<ConditionEntry> conditions)
        {
            Uid = uid;
            Timestart = timestart;
            State = state;
            // The caller's list object is stored itself, not copied.
            Conditions = conditions;
        }

        public JsonQuestEntry ToJsonStruct()
        {
            return new JsonQuestEntry(this);
        }
    }
}
