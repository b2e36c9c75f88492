/*
 * Per-quest record of one condition: its key, the statistic baseline QuestManager stores in Value,
 * and the IsAnalized flag, built from a key, from a definition (key only) or from saved data.
 */
using System;
using Assets.Scripts.Quests;

namespace Quests
{
    [Serializable]
    public class ConditionEntry
    {
        public string Key;
        public double Value;
        public bool IsAnalized;

        public ConditionEntry(string key)
        {
            Key = key;
            Value = 0;
        }

        public ConditionEntry(QuestConditionEntry entry)
        {
            Key = entry.Key;
        }

        public ConditionEntry(ItemEntry entry)
        {
            Key = entry.K;
            Value = entry.V;
            IsAnalized = entry.A;
        }
    }
}
