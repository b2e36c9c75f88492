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
            var inv = Resolve<StackContainer>();
            _out.WriteLine("Leaf " + inv.Count(Thing("Leaf")) + " Rope " + inv.Count(Thing("Rope")));
            Click(Field<UISimpleButton>(View<UIHudControlsPanel>(), "_craftingButton"));
            Run(5);
            var recipes = View<UIRecipesPanel>();
            _out.WriteLine("recipes " + (recipes != null) + " " + recipes?.gameObject.activeInHierarchy);
            var slots = Field<System.Collections.Generic.List<UIRecipeSlot>>(recipes, "_recipes");
            _out.WriteLine("slots " + slots.Count);
            slots[0].OnPointerClick(null);
            Run(2);
            var craft = Field<UICraftButton>(View<UICraftInfoPanel>(), "_craftButton");
            Click(craft);
            Run(60);
            _out.WriteLine("Leaf " + inv.Count(Thing("Leaf")) + " Rope " + inv.Count(Thing("Rope")));
            foreach (var id in new[]{"belt","backpack"}) _out.WriteLine(id + ": " + string.Join(",", Container.ResolveId<IStorage>(id).Cells.Select(c => c.Thing == null ? "-" : c.Thing.Uid + "x" + c.Quantity)));
        }

        static ThingType Thing(string uid) => new ThingType {Uid = uid};

        static T View<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>(true).FirstOrDefault();

        static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

        static void Click(UISimpleButton button) => button.OnPointerClick(null);
    }
}
