/*
 * Serialized quest definition holding rewards, experience, icon, a message flag, the conditions
 * QuestManager checks, and groups of interactable tutorial steps.
 */
using System.Collections.Generic;
using System.Linq;
using Things;
using Things.Models;
using InteractableInterface;
using UnityEngine;
using UnityEngine.Serialization;
using InteractableTutorial;
using Zenject;

namespace Quests
{
    [System.Serializable]
    public class Quest
    {
        [FormerlySerializedAs("Name")]
        public string Uid;
        public Sprite Icon;
        public int Exp;
        public bool Message;
        public List<Ingredient> Rewards;
        public List<QuestConditionEntry> Conditions;
        public List<SelectSteps> InteractableSelect = new List<SelectSteps>();

        public int LastStepNumber()
        {
            // Counts main steps across every group and adds 2; groups with 3 and 4 main steps give
            // 9, which QuestManager sends as the final analytics step.
            return InteractableSelect.SelectMany(step => step.MainSteps, (step, main) => main).Count() + 2;
        }

    }

    [System.Serializable]
    public class SelectSteps
    {
        public List<Select> SupportSteps = new List<Select>();
        public List<Select> MainSteps = new List<Select>();
    }
}
