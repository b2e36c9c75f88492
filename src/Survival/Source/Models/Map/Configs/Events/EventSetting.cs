/*
 * Serializable setting for one map event: a uid, MinTime and MaxTime, Hunger and Thirst values,
 * and a list of reward thing types.
 */
using System.Collections.Generic;
using Things.Models;
using UnityEngine;

namespace Survival.Map.Model
{
    [System.Serializable]
    public class EventSetting
    {
        public string Uid;
        public int MinTime;
        public int MaxTime;
        public int Hunger;
        public int Thirst;
        public List<ThingType> Reward = new List<ThingType>();
    }
}
