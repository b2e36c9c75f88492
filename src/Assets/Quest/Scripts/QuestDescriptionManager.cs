/*
 * Fills the quest view. The title and text are localized from the quest's Name, and each step row
 * is set from the quest's progress. The view then receives obj.OnHide as its callback, and the
 * object places the view and calls Draw.
 */
using System;
using Acme.Helpers;
using Acme.Localization.Controllers;
using InteractableDescription.Abstracts;
using InteractableDescription.Enums;
using InteractableDescription.Test;
using InteractableDescription.Views;
using InteractableDescription.Views.Helpers;
using Quests;
using UnityEngine;

namespace InteractableDescription.Managers
{
    public class QuestDescriptionManager : BaseDescriptionManager
    {
        private readonly DescriptionBase _db;
        private readonly LocalizationManager _localization;
        private readonly QuestManager _questManager;

        public QuestDescriptionManager(DescriptionBase db, LocalizationManager localization, QuestManager questManager)
        {
            _db = db;
            _localization = localization;
            _questManager = questManager;
        }

        public override ObjectDescriptionType Type => ObjectDescriptionType.Quest;
        public override DescriptionType TypeDescription => DescriptionType.Quest;

        public override void Show(BaseObjectDescription obj, BaseDescription description)
        {
            var desc = (QuestDescription)description;

            var title = _localization.Get("Quest.Name", obj.Name);
            var text = _localization.Get("Quest.Description", obj.Name);

            var quest = _questManager.GetQuestProgress(obj.Name);
            int index = 0;
            foreach (QuestStep step in desc.Steps)
            {
                // Rows past the quest's step count are deactivated. Example: with three rows and a
                // two-step quest, rows one and two are filled and row three is hidden.
                if(index + 1 > quest.Steps.Length)
                {
                    step.Deactivate();
                }
                else
                {
                    var stepProgress = quest.Steps[index];

                    step.Activate();
                    // Step records are keyed by quest name and 1-based step number, such as
                    // "Q.Step1". A missing record returns null, and the next line throws.
                    var stepDescription =_db.GetDescription($"{obj.Name}.Step{index + 1}");
                    var stepText = _localization.Get(stepDescription.TitleKey);
                    // A trailing '#' marks text shown without a counter, and TrimEnd removes every
                    // trailing '#'. Otherwise the counter is appended, so "Text" with Now 3 and
                    // Need 5 becomes "Text 3/5".
                    if (stepText.EndsWith("#"))
                    {
                        stepText = stepText.TrimEnd('#');
                        step.Set(stepText, stepProgress.IsFinish);
                    }
                    else
                    {
                        step.Set($"{stepText} {stepProgress.Now}/{stepProgress.Need}", stepProgress.IsFinish);
                    }
                }
                index++;
            }

            desc.Init(title, text, (RectTransform)obj.transform, obj.OnHide);

            obj.Init(description.transform, description.Draw);
        }
    }
}
