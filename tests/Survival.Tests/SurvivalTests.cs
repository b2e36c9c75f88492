using System;
using System.Linq;
using System.Reflection;
using Containers;
using Survival.Models;
using Survival.Views.Panels;
using Survival.Views.UIView;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using Xunit;

namespace Survival.Tests
{
    public class SurvivalTests : GameTest
    {
        [Fact]
        public void DrinkingFromTheBackpackQuenchesThirstAndLeavesAnEmptyCup()
        {
            Start("Game", 30);
            var thirst = Resolve<PlayerStatus>().Thirst;
            thirst.SetValue(60);
            var backpack = Container.ResolveId<IStorage>("backpack");
            var index = Array.FindIndex(backpack.Cells, c => c.Thing?.Uid.Uid == "CupFreshWater");

            Click(Find<UIHudControlsPanel>(), "_backpackButton");
            Run(2);
            var inventory = Find<UIInventoryPanel>();
            Field<UIDragContainerDisplay>(inventory, "_inventory")._cells[index].OnPointerDown(null);
            Click(inventory, "_use");
            Run(2);

            Assert.Equal(90, thirst.Value);
            Assert.Equal(1, backpack.Cells.Where(c => c.Thing?.Uid.Uid == "CupFreshWater").Sum(c => c.Quantity));
            Assert.Contains(backpack.Cells, c => c.Thing?.Uid.Uid == "CupEmpty");
        }

        static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

        static void Click(object view, string button) => Field<UISimpleButton>(view, button).OnPointerClick(null);
    }
}
