/*
 * Short-named serializable copy of a ConditionEntry, holding its key, value and IsAnalized flag
 * for saving.
 */
using System;

namespace Assets.Scripts.Quests
{
    [Serializable]
    public struct ItemEntry
    {
        public string K;
        public double V;
        public bool A;

        public ItemEntry(global::Quests.ConditionEntry entry)
        {
            K = entry.Key;
            V = entry.Value;
            A = entry.IsAnalized;
        }
    }
}
