/*
 * Definition of one quest condition: a statistic or inventory key, the required Value, and flags
 * for base step and visibility.
 */
using System;
using Assets.Scripts.Quests;
using Quests.Enums;
using UnityEngine;

namespace Quests
{
    [Serializable]
    public class QuestConditionEntry
    {
        public string Key;
        public bool IsBaseStep;
        public bool InInventory;
        public bool Visible;
        public ValueKeyEnum ValueKey;
        public double Value;
    }
}
