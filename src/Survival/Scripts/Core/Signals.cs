/*
 * Declares the Zenject signal types the game fires and listens to; in each Zenject.Signal base the
 * leading type arguments are the payload passed to listeners and the last is the signal class
 * itself. Two small holder classes bundle a show signal with its matching hide signal so both can
 * be injected together.
 */
using LoadLevelManager.Signals;
using Things.Models;
using UnityEngine;
using Acme.Localization.Signals;
using Survival.Components;
using Survival.Views.PrimitiveView.Models;
using Survival.Windows;

namespace Survival.Signals
{
    public class OnInterfaceInitialized : Zenject.Signal<OnInterfaceInitialized> {}
    public class AddMessage : Zenject.Signal<string, string, AddMessage>{}
    public class AddItemMessage : Zenject.Signal<ThingType, int, AddItemMessage>{}

    public class Die : Zenject.Signal<string, Die>{}

    /// <summary>
    /// The payload order, string then int, matches the damage callback that Status invokes with its
    /// Uid and Damage.
    /// </summary>
    public class Damage : Zenject.Signal<string, int, Damage>{}

    public class DamageWithPosition : Zenject.Signal<string,int, Vector3, DamageWithPosition>{}

    public class AddItem : Zenject.Signal<string, int, AddItem>{}

    public class BuildComplete : Zenject.Signal<string, BuildComplete>{}

    public class Consume : Zenject.Signal<Item, Consume>{}
    public class HideBeltBar : Zenject.Signal<bool, HideBeltBar>{}
    public class ItemCrafted : Zenject.Signal<ItemCrafted>{}
    public class ResourceCollected : Zenject.Signal<int, ResourceCollected>{}
    public class Swimming : Zenject.Signal<bool, Swimming>{}

    public class Pause : Zenject.Signal<bool, Pause>{}

    public class ResetBuilding : Zenject.Signal<ResetBuilding>{}
    public class OpenStation : Zenject.Signal<UIStationComponent, OpenStation>{}
    public class RecipeSelect : Zenject.Signal<Things.Models.Recipe, RecipeSelect>{}
    public class AddExpirience : Zenject.Signal<int, AddExpirience>{}
    public class ScreenStateChange : Zenject.Signal<ScreenState, ScreenStateChange>{}
    public class BackpackClose : Zenject.Signal<BackpackClose>{}

    public class CollectItems : Zenject.Signal<string, Item, int, CollectItems>{}

    public class TutorialStepDone : Zenject.Signal<string, TutorialStepDone>{}

    public class AddSpecialItem : Zenject.Signal<string, AddSpecialItem>{}
    public class RemoveSpecialItem : Zenject.Signal<string, RemoveSpecialItem>{}
    /// <summary>
    /// Carries an ItemAdd, the same model SplashView.ShowItemGet displays.
    /// </summary>
    public class ScreenMessage : Zenject.Signal<ItemAdd, ScreenMessage>{}

    public class TestSpawnPickable : Zenject.Signal<string, TestSpawnPickable>{}
    public class TestAdvSwitch : Zenject.Signal<bool, TestAdvSwitch>{}

    public class ShowStatus : Zenject.Signal<string, ShowStatus> { }

    public class HideStatus : Zenject.Signal<string, HideStatus> { }

    /// <summary>
    /// Receives both status signals through its constructor, so a DI container can supply them as
    /// one dependency; the fields are readonly, so the pair cannot be swapped later.
    /// </summary>
    public class StatusSignals
    {
        public readonly ShowStatus Show;
        public readonly HideStatus Hide;
        public StatusSignals(ShowStatus show, HideStatus hide)
        {
            Show = show;
            Hide = hide;
        }
    }

    public class TextMessageSignals
    {
        public readonly ShowMessage Show;
        public readonly HideMessage Hide;
        public TextMessageSignals(ShowMessage show, HideMessage hide)
        {
            Show = show;
            Hide = hide;
        }
    }

    public class ShowMessage : Zenject.Signal<string, object[], ShowMessage>
    {
    }

    public class HideMessage : Zenject.Signal<HideMessage>
    {
    }

    public class LowStatusSignal : Zenject.Signal<bool, string, LowStatusSignal>
    {
    }

    /// <summary>
    /// EventsMessageView listens to this: the string names the message and EventMessageType decides
    /// whether it stays, times out or is cleared; names sent with Status type need a '.' separating
    /// key and suffix.
    /// </summary>
    public class EventMessage : Zenject.Signal<string, EventMessageType, EventMessage> { }
    public class PlayerLookAt : Zenject.Signal<Vector3, PlayerLookAt> { }
}
