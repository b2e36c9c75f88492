/*
 * Serializable snapshot of a QuestEntry for saving: uid, start ticks, state, and each condition as
 * an ItemEntry in list order.
 */
using System;
using Quests;
using Quests.Enums;

namespace Assets.Scripts.Quests
{
    [Serializable]
    public struct JsonQuestEntry
    {
        public string U;
        public long T;
        public ItemEntry[] I;
        public QuestState S;

        public JsonQuestEntry(QuestEntry entry)
        {
            U = entry.Uid;
            T = entry.Timestart;
            S = entry.State;
            // Sized to the condition count, so an empty list yields an empty array.
            I = new ItemEntry[entry.Conditions.Count];

            var i = 0;
            foreach (var condition in entry.Conditions)
            {
                I[i++] = new ItemEntry(condition);
            }
        }
    }
}
