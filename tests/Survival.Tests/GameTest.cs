using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Containers;
using Host;
using Other.UISupport;
using Survival.Signals;
using Survival.Views;
using Survival.Views.Panels;
using Survival.Views.UIView;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using Tutorial;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Survival.Tests
{
    /// Starts the game as the host does, on saved data of its own, and acts as a player would.
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// A fresh folder per test instance, so no test reads another's saved game.
        /// </summary>
        readonly string _data = Path.Combine(Path.GetTempPath(), "survival-tests", Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            // Set before any Start, so the game writes its saves under this test's folder.
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", _data);
        }

        protected static string Scene => SceneManager.GetActiveScene().name;

        protected static void Start(string scene, int frames = 5)
        {
            // a new process: the sprite table that the project context fills holds nothing yet
            ((System.Collections.IDictionary)typeof(UIAtlases).GetField("DictionarySprites", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            Game.Start(scene);
            Game.Run(frames);
        }

        /// A new process: the engine and the saved-data cache are dropped, the file stays.
        protected static void Restart(string scene, int frames = 5) => Start(scene, frames);

        protected static void Run(int frames) => Game.Run(frames);

        /// <summary>
        /// Rounds up to whole frames, for example 2.1 seconds at a 0.5 step runs 5 frames, so at
        /// least the time asked for passes.
        /// </summary>
        protected static void Seconds(float seconds) => Game.Run((int)Math.Ceiling(seconds / Game.Step));

        /// <summary>
        /// The first scene context found supplies the container, so every Resolve reads the scene
        /// that is loaded now.
        /// </summary>
        protected static DiContainer Container =>
            UnityEngine.Object.FindObjectsOfType<SceneContext>().First().Container;

        protected static T Resolve<T>() => Container.Resolve<T>();

        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        /// How many of the item the backpack holds.
        protected static int InBackpack(string uid) =>
            Container.ResolveId<IStorage>("backpack").Cells.Where(c => c.Thing?.Uid.Uid == uid).Sum(c => c.Quantity);

        /// <summary>
        /// Private instance and public fields alike; a name that does not exist fails with a null
        /// reference here, not a clear message.
        /// </summary>
        protected static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

        /// Follows the first launch's Move and Look hints: touches the stick, then turns the view until "Look" is done.
        protected static void PassOnboarding()
        {
            var hud = Find<UIHudControlsPanel>();
            hud.MoveTouchpad.OnPointerDown(new PointerEventData(null));
            // The stick is held past two seconds, which the Move hint needs before it counts as
            // done.
            Seconds(2.1f);
            hud.MoveTouchpad.OnPointerUp(new PointerEventData(null));
            hud.LookTouchpad.OnDrag(new PointerEventData(null) {delta = new Vector2(20, 0)});
            // Capped at 300 frames so a Look hint that never clears ends the loop, leaving a later
            // check to fail.
            for (var i = 0; i < 300 && Hint("Look"); i++)
                Run(1);
            hud.LookTouchpad.OnEndDrag(new PointerEventData(null));
        }

        /// Whether the first launch's hint `uid` shows.
        protected static bool Hint(string uid)
        {
            var elements = Field<UITutorialElement[]>(Field<UITutorialView>(Find<UIHudControlsPanel>(), "_tutorialView"), "_tutorial");
            return Field<GameObject>(elements.Single(e => e.Uid == uid), "_element").activeSelf;
        }

        /// Taps the button a view holds in the field named `button`.
        protected static void Click(object view, string button) => Tap(Field<UISimpleButton>(view, button).gameObject);

        /// A tap (at the object, or `at`) as Unity's event system sends it: down, up, then click, each to every enabled handler on the object in component order.
        protected static void Tap(GameObject target, Vector3? at = null)
        {
            // Components that are not behaviours are always kept, and disabled behaviours are
            // skipped, as the event system skips them.
            var handlers = target.GetComponents<Component>().Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).ToArray();
            // The tap position is set on Input as well, for handlers that read the mouse position
            // instead of the event.
            Input.mousePosition = at ?? target.transform.position;
            var tap = new PointerEventData(EventSystem.current) {position = Input.mousePosition, pressPosition = Input.mousePosition};
            foreach (var h in handlers.OfType<IPointerDownHandler>()) h.OnPointerDown(tap);
            foreach (var h in handlers.OfType<IPointerUpHandler>()) h.OnPointerUp(tap);
            foreach (var h in handlers.OfType<IPointerClickHandler>()) h.OnPointerClick(tap);
        }

        /// Turns the view toward the point (the game's own signal for it).
        protected static void LookAt(Vector3 point)
        {
            Resolve<PlayerLookAt>().Fire(point);
            Run(3);
        }

        /// Turns toward the point and pushes the stick forward for the seconds.
        protected static void Walk(Vector3 toward, float seconds)
        {
            Resolve<PlayerLookAt>().Fire(toward);
            var stick = Find<Acme.Joys.UIStick>();
            stick.OnPointerDown(new PointerEventData(null));
            stick.OnDrag(new PointerEventData(null) {position = new Vector2(0, 80)});
            Seconds(seconds);
            stick.OnPointerUp(null);
            Run(1);
        }

        /// Presses and lets go of the action button.
        protected static void Press() => HoldAction(1, 5);

        /// Looks at the spot, holds the action button and lets go.
        protected static void Build(Vector3 at)
        {
            LookAt(at);
            // Three frames held, unlike Press, so the hold counts as a build rather than a tap.
            HoldAction(3, 3);
        }

        /// Holds the action button for `held` frames, lets go and runs `after` frames.
        static void HoldAction(int held, int after)
        {
            var button = Field<UISimpleButton>(Find<UIHudControlsPanel>(), "_actionButton");
            button.OnPointerDown(new PointerEventData(null));
            Run(held);
            button.OnPointerUp(null);
            Run(after);
        }

        /// Taps the belt slot on the HUD.
        protected static void BeltSlot(int slot)
        {
            Field<UIContainerDisplay>(Find<UIHudBeltPanel>(), "_belt")._cells[slot].OnPointerClick(null);
            Run(2);
        }

        /// Opens Crafting from the HUD, crafts each recipe in turn and closes the window.
        protected static void Craft(params string[] recipes)
        {
            Click(Find<UIHudControlsPanel>(), "_craftingButton");
            Run(2);
            // Slot index is the recipe's place among visible recipes sorted by Order; asking for a
            // hidden or unknown recipe gives -1 and throws.
            var order = Resolve<Things.Models.Items>().Recipes.Where(r => r.IsVisible).OrderBy(r => r.Order).Select(r => r.Uid).ToList();
            var slots = Field<List<UIRecipeSlot>>(Find<UIRecipesPanel>(), "_recipes");
            foreach (var recipe in recipes)
            {
                slots[order.IndexOf(recipe)].OnPointerClick(null);
                Run(2);
                Click(Find<UICraftInfoPanel>(), "_craftButton");
                // A whole second after each craft so it finishes before the next recipe is chosen.
                Seconds(1);
            }
            Click(Find<UICraftingView>(), "_close");
            Run(2);
        }

        /// What the game writes to its log while `play` runs.
        protected static string Log(Action play)
        {
            var log = new StringWriter();
            var console = Console.Out;
            // Console output is captured because the game's log lines and platform calls come
            // through Console.
            Console.SetOut(log);
            try
            {
                play();
            }
            finally
            {
                // Restored in finally, so a failing action does not leave later tests writing into
                // this writer.
                Console.SetOut(console);
            }
            return log.ToString();
        }

        public void Dispose()
        {
            // The engine is reset before the folder is deleted, so nothing writes into it while it
            // is removed.
            EngineLoop.Reset();
            if (Directory.Exists(_data))
                Directory.Delete(_data, true);
        }
    }
}
