/*
 * Zenject signal carrying a name and step groups, matching the parameters of SetSelectSteps.
 */
using System.Collections.Generic;
using Quests;
using Zenject;

namespace InteractableTutorial.Signals
{
    public class RegisterTutorialStep : Signal<string, List<SelectSteps>, RegisterTutorialStep>
    {
    }
}
