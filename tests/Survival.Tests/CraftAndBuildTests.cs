using System;
using System.Linq;
using System.Reflection;
using Containers;
using Containers.Controllers;
using Survival.Views;
using Survival.Views.Panels;
using Survival.Views.UIView;
using Survival.Widgets;
using Survival.Widgets.Craft;
using Survival.Widgets.UI.Button;
using Things.Models;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Survival.Tests
{
    public class CraftAndBuildTests : GameTest
    {
        readonly ITestOutputHelper _out;
        public CraftAndBuildTests(ITestOutputHelper o) { _out = o; }

        [Fact]
        public void Probe()
        {
            Start("Game", 30);
            Craft("Rope", "Rope", "ThatchFoundation");
            Dump();
            Look(new Vector3(0, 1.6f, 0), new Vector3(2, 0, 0));
            Run(3);
            var action = Field<UISimpleButton>(View<UIHudControlsPanel>(), "_actionButton");
            action.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null));
            Run(3);
            action.OnPointerUp(null);
            Run(3);
            Dump();
            _out.WriteLine("found " + UnityEngine.Object.FindObjectsOfType<Construct.Model.ConstructionInstance>().Count(c => c.Element == "ThatchFoundation"));
        }

        void Dump()
        {
            foreach (var id in new[]{"belt","backpack"}) _out.WriteLine(id + ": " + string.Join(",", Container.ResolveId<IStorage>(id).Cells.Select(c => c.Thing == null ? "-" : c.Thing.Uid + "x" + c.Quantity + (c.Selected ? "*" : ""))));
        }

        // Opens Crafting from the HUD, crafts each recipe in turn and closes the window.
        static void Craft(params string[] uids)
        {
            Click(Field<UISimpleButton>(View<UIHudControlsPanel>(), "_craftingButton"));
            Run(2);
            var recipes = Resolve<Things.Models.Items>().Recipes.Where(r => r.IsVisible).OrderBy(r => r.Order).Select(r => r.Uid).ToList();
            var slots = Field<System.Collections.Generic.List<UIRecipeSlot>>(View<UIRecipesPanel>(), "_recipes");
            foreach (var uid in uids)
            {
                slots[recipes.IndexOf(uid)].OnPointerClick(null);
                Run(2);
                Click(Field<UICraftButton>(View<UICraftInfoPanel>(), "_craftButton"));
                Seconds(1);
            }
            Click(Field<UISimpleButton>(View<UICraftingView>(), "_close"));
            Run(2);
        }

        // The player turns the view from `from` toward `at`.
        static void Look(Vector3 from, Vector3 at)
        {
            var camera = Camera.main.transform;
            camera.position = from;
            camera.rotation = Quaternion.LookRotation(at - from);
        }

        static ThingType Thing(string uid) => new ThingType {Uid = uid};

        static T View<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>(true).FirstOrDefault();

        static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

        static void Click(UISimpleButton button) => button.OnPointerClick(null);
    }
}
