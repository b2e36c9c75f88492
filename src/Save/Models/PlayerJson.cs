/*
 * Serializable save record for the player, which PlayerManager reads and writes as a whole under
 * the key Player.Data. Besides stats and position, it is passed to ContainersFactory on load and
 * save. It also holds IsDoneTutorial, which TutorialManager uses to begin the tutorial at index 8
 * rather than 0.
 */
using System;
using System.Collections.Generic;
using Containers.Models;
using Survival.Controllers;
using Survival.Models;
using Things.Models;
using UnityEngine;

namespace Save.Models
{
    [Serializable]
    public class PlayerJson
    {
        public Vector3 Position;
        public List<string> Recipes = new List<string>();
        public int Points;
        public int Level;
        public float CurrentExpirience = 0;
        public int Dublon;
        public bool IsDoneTutorial;

        public bool IsDie;
        public RespawnType RespawnType;
        public string Death;
        public int Hunger;
        public int Health;
        public int Thirst;
        public int HungerStep;
        public int HealthStep;
        public int ThirstStep;

        public List<StorageJson> Containers;
        public string[] UidEntries;
        public LongEntry[] Entries;

        public List<Ingredient> SavedItems;
        public float TotalPlayerTime;
        public float CurrentWorldTime;
    }
}
