/*
 * Plays whole sessions of the game the way a player would, then checks what the game's own objects
 * hold. Each test starts the Game scene through GameTest and gives items with the AddItem signal.
 * From there it acts only through view pointer handlers and HUD buttons, which it reaches by
 * private field name, and it reads results from storages, stations, statistics and player data
 * resolved from the scene container. The helpers at the end turn a storage into strings such as
 * "Plankx11" or "-" so cells compare as text, and they drive drags, selections and taps on cells.
 * Tests that call Restart check that their changes outlive a fresh start on the same saved data.
 * Station tests move time on by lowering a station's Timestamp entry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Construct.Model;
using Containers;
using Containers.Controllers;
using Survival.Signals;
using Survival.Views;
using Survival.Views.Panels;
using Survival.Views.UIPanels;
using Survival.Views.UIView;
using Survival.Widgets;
using Survival.Widgets.Craft;
using Survival.Widgets.UI.Button;
using Things.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Survival.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so GameTest's constructor gives every test its own
    /// saved-data directory and each test begins a new game.
    /// </summary>
    public class CraftAndBuildTests : GameTest
    {
        [Fact]
        public void BackpackMovesStacksSplitsRemovesAndEquipsItems()
        {
            Start("Game", 30);
            Resolve<AddItem>().Fire("StrawHat", 1);
            Resolve<AddItem>().Fire("Plank", 3);
            Click(Field<UISimpleButton>(View<UIHudControlsPanel>(), "_backpackButton"));
            Run(2);
            var panel = View<UIInventoryPanel>();
            var backpack = Field<UIDragContainerDisplay>(panel, "_inventory");
            var belt = Field<UIDragContainerDisplay>(panel, "_belt");
            var equipment = Field<UIDragContainerDisplay>(View<UIInventoryInfoPanel>(), "_items");
            // Cell 0 shows 11, not 3: the added planks join planks the new game already holds.
            Assert.Equal("Plankx11", Cell("backpack", 0));
            Assert.Equal("StrawHatx1", Cell("backpack", 5));

            Drag(backpack, 0, belt, 2);                       // move
            Assert.Equal("Plankx11", Cell("belt", 2));
            Assert.Equal("-", Cell("backpack", 0));
            // Selecting the belt cell first tells the panel's split button which stack to split.
            Click(belt, 2);                                   // split
            Click(Field<UISimpleButton>(panel, "_split"));
            // Traced: the 11 split into 6 left on belt cell 2 and 5 put into a free backpack cell,
            // whose index is then found by value.
            Assert.Equal("Plankx6", Cell("belt", 2));
            var half = System.Array.IndexOf(Cells("backpack"), "Plankx5");
            Drag(backpack, half, belt, 2);                    // stack
            Assert.Equal("Plankx11", Cell("belt", 2));
            Assert.Equal("-", Cell("backpack", half));
            // The equipment cell refuses this drop, so the hat stays in backpack cell 5 for the
            // next drag.
            Drag(backpack, 5, equipment, 1);                  // a hat is no cape
            Assert.Equal("-", Cell("equipment", 1));
            Drag(backpack, 5, equipment, 0);                  // equip the hat
            Assert.Equal("StrawHatx1", Cell("equipment", 0));
            Assert.Equal("-", Cell("backpack", 5));
            // Backpack cell 1 holds the new game's leaves, and removing the selected stack leaves
            // no Leaf for Count to find.
            Click(backpack, 1);                               // remove the leaves
            Click(Field<UISimpleButton>(panel, "_remove"));
            Assert.Equal(0, Count("Leaf"));

            // Restart drops the engine but keeps the save file, so the checks below see only what
            // the game wrote.
            Close();
            Restart("Game", 30);
            Assert.Equal("StrawHatx1", Cell("equipment", 0));
            // All 11 planks lie on belt cell 2 by now, so this count takes in the belt as well as
            // the backpack.
            Assert.Equal(11, Count("Plank"));
        }

        [Fact]
        public void CraftingTurnsIngredientsIntoTheRecipesResult()
        {
            Start("Game", 30);
            Craft("Rope");
            Assert.Equal(4, Count("Leaf"));
            Assert.Equal(1, Count("Rope"));
            // The craft is also counted under the statistic key made of "craft.item." and the
            // recipe uid.
            Assert.Equal(1, Resolve<Statistics.StatisticsManager>().Get("craft.item.Rope"));
        }

        [Fact]
        public void AFoundationBuiltBesideTheRaftIsThereAfterARestart()
        {
            Start("Game", 30);
            Craft("Rope", "Rope", "ThatchFoundation");        // crafting selects it on the belt
            Build(new Vector3(2, 0, 0));
            Assert.Equal(0, Count("ThatchFoundation"));
            Assert.Equal(1, Resolve<Statistics.StatisticsManager>().Get("build.item.ThatchFoundation"));
            Assert.Contains(Foundations(), p => p == new Vector3(2, 0, 0));

            Restart("Game", 30);
            // 5 = the 4 foundations a new game starts with, as
            // PiecesAreBuiltOnlyWhereSomethingHoldsThem asserts, plus the one built here.
            Assert.Equal(5, Foundations().Length);
            Assert.Contains(Foundations(), p => p == new Vector3(2, 0, 0));
        }

        [Fact]
        public void AChestBuiltOnTheRaftOpensAndKeepsItemsInCellsAVideoUnlocks()
        {
            Start("Game", 30);
            // Hold leaves the chest selected on belt slot 4, so the Build below places it.
            Hold("Chest");
            Build(Vector3.right);                             // the start foundation beside the player
            // Log redirects Console output while Open runs, so it catches the analytics line
            // written when the station opens.
            Assert.Contains("[Analytics] player.station.open name=Chest", Log(() => Open(Vector3.right)));
            var chest = View<UIChestPanel>();
            Assert.True(chest.gameObject.activeInHierarchy);
            // Backpack cell 0 holds the new game's planks; the drop lands in the chest's first
            // cell, which is the station's StorageInput.
            Drag(Field<UIDragContainerDisplay>(View<UIInventoryPanel>(), "_inventory"), 0, Field<UIDragContainerDisplay>(chest, "_inventory"), 0);
            // StationManager.Current is the station the last Open reached; after Restart it has to
            // be resolved again, as below.
            var instance = Resolve<Survival.Controllers.StationManager>().Current;
            Assert.Equal("Plank", instance.StorageInput.Cells[0].Thing.Uid.Uid);
            // The second video button unlocks chest cell 1, which is recorded as the Data entry
            // "Cell1" = 1; the checks after the restart expect that entry to have been saved.
            Field<UIBlinkButton[]>(chest, "_videos")[1].OnPointerClick(null);
            Assert.Equal(1, instance.Data.First(d => d.Key == "Cell1").Value);
            Close();

            Restart("Game", 30);
            Open(Vector3.right);
            instance = Resolve<Survival.Controllers.StationManager>().Current;
            Assert.Equal("Plank", instance.StorageInput.Cells[0].Thing.Uid.Uid);
            Assert.Equal(1, instance.Data.First(d => d.Key == "Cell1").Value);
        }

        [Fact]
        public void ACampfireCooksAFishFasterWithASpeedUpAndTheMealIsCollected()
        {
            Start("Game", 30);
            Hold("Bonfire");
            Build(Vector3.right);
            Resolve<AddItem>().Fire("FishFresh", 1);
            Open(Vector3.right);
            var panel = View<UIManufacturePanel>();
            Assert.True(panel.gameObject.activeInHierarchy);
            Click(Field<UnityEngine.UI.GridLayoutGroup>(panel, "_gridReciepts").GetComponentInChildren<UISimpleButton>());   // fish
            // The fish's backpack cell is found by value. The drop target is the cell array of the
            // display stored under "Input" in the panel's _containers dictionary.
            Drag(Field<UIDragContainerDisplay>(View<UIInventoryPanel>(), "_inventory"), System.Array.IndexOf(Cells("backpack"), "FishFreshx1"),
                Field<UIDragItemCell[]>(Field<System.Collections.IDictionary>(panel, "_containers")["Input"], "Cells"), 0);
            var station = Resolve<Survival.Controllers.StationManager>().Current;
            Assert.Equal("FishFresh", station.StorageInput.Cells[0].Thing.Uid.Uid);
            // Two seconds are too few to cook, so the output stays empty until the speed-up.
            Seconds(2);
            Assert.Null(station.StorageOutput.Cells[0].Thing);
            Click(Field<UISimpleButton>(panel, "_speedUp"));   // +30 s, the first one free
            Seconds(2);
            Assert.Equal("FishCooked", station.StorageOutput.Cells[0].Thing.Uid.Uid);
            // With the meal still in the output, picking another recipe raises the "Still cooking"
            // alert; OK dismisses it before the collect.
            Click(Field<UISimpleButton>(panel, "_reciepts"));  // another recipe while the meal waits
            var alert = View<UIAlertPopup>();
            Assert.True(alert.gameObject.activeInHierarchy);
            Assert.Equal("Still cooking", Field<UnityEngine.UI.Text>(alert, "_header").text);
            Click(Field<UISimpleButton>(alert, "_okButton"));
            Run(2);
            // Collecting moves the meal into the backpack and adds one to the statistic
            // interface.backpack.collectall. Cooking has already used up the fish.
            Click(Field<UISimpleButton>(panel, "_advertise")); // collect
            Assert.Equal(1, Count("FishCooked"));
            Assert.Equal(0, Count("FishFresh"));
            Assert.Equal(1, Resolve<Statistics.StatisticsManager>().Get("interface.backpack.collectall"));
        }

        [Fact]
        public void ANetInTheWaterCatchesDriftingDebrisThatIsCollected()
        {
            Start("Game", 30);
            Hold("Net");
            Build(new Vector3(0, 0, -1));
            var collected = 0;
            // This listener stays subscribed for the rest of the test, so collected also grows
            // with catches made later.
            Resolve<CollectItems>().Listen((net, item, count) => collected += count);
            // The loop runs at most 300 one-second steps and stops at the first catch; if none
            // comes, caught is 0 and the assertion below fails.
            for (var t = 0; t < 300 && collected == 0; t++)
                Seconds(1);                                                      // debris drifts into the net by itself
            Open(new Vector3(0, 0, -1));
            var net = Resolve<Survival.Controllers.StationManager>().Current;
            var caught = net.StorageOutput.Cells[0].Quantity;
            Assert.True(caught > 0);
            var panel = View<UICollectorPanel>();
            Field<UISimpleButton[]>(panel, "_videos")[0].OnPointerClick(null);   // a video unlocks the third cell
            Assert.Equal(1, net.Data.First(d => d.Key == "Cell0").Value);
            Click(Field<UISimpleButton>(panel, "_videoButton"));                  // a video doubles the catch
            Assert.Equal(2 * caught, net.StorageOutput.Cells[0].Quantity);
            // Collect must move every output item into the backpack storage that Total sums, so
            // the total grows by exactly the output's quantity.
            var expected = Total() + net.StorageOutput.Cells.Sum(c => c.Quantity);
            Click(Field<UISimpleButton>(panel, "_advertise"));                    // collect
            Assert.Equal(expected, Total());
            Assert.All(net.StorageOutput.Cells, c => Assert.Null(c.Thing));

            var drifted = collected;
            // Traced: lowering Timestamp by 270 s gives three 90-second catches, so two seconds
            // later the output holds 3 plus whatever drifted in after drifted was taken (collected
            // - drifted).
            net.Data.First(d => d.Key == "Timestamp").Value -= 3 * 90;          // three catches' time passes on the device's clock
            Seconds(2);
            Assert.Equal(3 + collected - drifted, net.StorageOutput.Cells.Sum(c => c.Quantity));
        }

        [Fact]
        public void ARainCatcherFillsWithTimeAndAVideoDoublesWhatIsCollected()
        {
            Start("Game", 30);
            Hold("RainCatcher");
            Build(Vector3.right);
            Open(Vector3.right);
            Seconds(2);
            var station = Resolve<Survival.Controllers.StationManager>().Current;
            Assert.Null(station.StorageOutput.Cells[0].Thing);
            station.Data.First(d => d.Key == "Timestamp").Value -= 60;   // a minute passes on the device's clock
            Seconds(2);
            Assert.Equal("CupFreshWaterx1", Cells(station.StorageOutput)[0]);
            var panel = View<UIFabricPanel>();
            Click(Field<UISimpleButton>(panel, "_videoButton"));          // double
            Assert.Equal("CupFreshWaterx2", Cells(station.StorageOutput)[0]);
            var collect = Field<UISimpleInteractableButton>(panel, "_advertise");
            Click(collect);                                               // collect
            // 4 = the 2 doubled cups just collected plus 2 the game already counted before the
            // collect.
            Assert.Equal(4, Count("CupFreshWater"));
            // With the output empty, the collect button shows the sprite held in its private
            // mDeactiveSprite field.
            Assert.Same(Field<Sprite>(collect, "mDeactiveSprite"), collect.GetComponent<UnityEngine.UI.Image>().sprite);

            // Traced: 180 s at one cup per 60 s gives 3 cups; the earlier doubling does not carry
            // over to this catch.
            station.Data.First(d => d.Key == "Timestamp").Value -= 3 * 60;   // three minutes pass
            Seconds(2);
            Assert.Equal("CupFreshWaterx3", Cells(station.StorageOutput)[0]);
        }

        [Fact]
        public void AChristmasTreeHungWithToysGivesGiftsAndDublons()
        {
            Start("Game", 30);
            Hold("ChristmasTree");
            Build(Vector3.right);
            Resolve<AddItem>().Fire("ChristmasToy", 3);
            Open(Vector3.right);
            var panel = View<UIChristmasPanel>();
            var backpack = Field<UIDragContainerDisplay>(View<UIInventoryPanel>(), "_inventory");
            var toys = Field<UIDragItemCell[]>(Field<System.Collections.IDictionary>(panel, "_containers")["Input"], "Cells");
            // Traced, with the split seen earlier (11 into 6 and 5): the 3 toys split into 2 and
            // 1, and the single goes to input cell 0. The 2 split into 1 and 1, and a single goes
            // to cell 1. The last single goes to cell 2 without a split.
            for (var i = 0; i < 3; i++)
            {
                var stack = System.Array.FindIndex(Cells("backpack"), c => c.StartsWith("ChristmasToy"));
                if (i < 2)
                {
                    Click(backpack, stack);
                    Click(Field<UISimpleButton>(View<UIInventoryPanel>(), "_split"));
                    // After a split more than one "ChristmasToyx1" stack may exist; IndexOf takes
                    // the first, and any single serves.
                    stack = System.Array.IndexOf(Cells("backpack"), "ChristmasToyx1");
                }
                Drag(backpack, stack, toys, i);
            }
            var tree = Resolve<Survival.Controllers.StationManager>().Current;
            Assert.All(tree.StorageInput.Cells, c => Assert.Equal(1, c.Quantity));
            var dublons = Resolve<Survival.Controllers.PlayerManager>().GetPlayerJson().Dublon;

            Click(Field<UISimpleButton>(panel, "_advertise"));                      // collect the gifts
            // The amount won is read from the tree's Data entry "Dublons"; the test asserts only
            // that it falls between 50 and 150.
            var won = (int)tree.Data.First(d => d.Key == "Dublons").Value;
            var gift = tree.StorageOutput.Cells[0].Thing.Uid.Uid;
            var quantity = tree.StorageOutput.Cells[0].Quantity;
            Assert.InRange(won, 50, 150);
            Assert.All(tree.StorageInput.Cells, c => Assert.Null(c.Thing));
            // Belt slots 2 to 4 take 20 planks each. The loops below then fill the backpack with
            // every possible gift, first in stacks of 20 and then singly, until IsEnoughSpace
            // reports that nothing more fits.
            for (var slot = 2; slot < 5; slot++)                                     // no room left for any gift
            {
                Resolve<AddItem>().Fire("Plank", 20);
                Drag(backpack, System.Array.IndexOf(Cells("backpack"), "Plankx20"), Field<UIDragContainerDisplay>(View<UIInventoryPanel>(), "_belt"), slot);
            }
            foreach (var amount in new[] {20, 1})
                foreach (var uid in Resolve<ChristmasGifts>().List.Select(t => t.Uid))
                    while (Resolve<StackContainer>().IsEnoughSpace(new ThingType {Uid = uid}, amount))
                        Resolve<AddItem>().Fire(uid, amount);
            Field<UISimpleButton[]>(panel, "_videoButtons")[0].OnPointerClick(null); // a video unlocks the Dublons
            Seconds(1);
            // Taking the gifts with no room pays the unlocked Dublons, leaves the gift in the tree
            // and closes the backpack view.
            Click(Field<UISimpleButton>(panel, "_takeGiftsAndClose"));
            Run(2);
            Assert.Equal(dublons + won, Resolve<Survival.Controllers.PlayerManager>().GetPlayerJson().Dublon);
            Assert.Equal(quantity, tree.StorageOutput.Cells[0].Quantity);           // the gift waits in the tree
            Assert.False(View<UIBackpackView>().gameObject.activeInHierarchy);

            Open(Vector3.right);
            Click(backpack, 0);
            Click(Field<UISimpleButton>(View<UIInventoryPanel>(), "_remove"));       // room for the gift
            // The expected count is taken before the take, so it adds the quantity of the gift
            // left waiting in the tree.
            var expected = Count(gift) + quantity;
            Field<UISimpleButton[]>(panel, "_videoButtons")[0].OnPointerClick(null); // the Dublons are not paid twice
            Seconds(1);
            Click(Field<UISimpleButton>(panel, "_takeGiftsAndClose"));
            Run(2);
            Assert.Equal(dublons + won, Resolve<Survival.Controllers.PlayerManager>().GetPlayerJson().Dublon);
            Assert.Equal(expected, Count(gift));
        }

        [Fact]
        public void ExperienceRaisesTheLevelWhichUnlocksRecipes()
        {
            Start("Game", 30);
            var player = Resolve<Survival.Controllers.PlayerManager>().GetPlayerJson();
            Resolve<AddItem>().Fire("Rope", 1);
            Craft("Chest");                                   // a level 1 recipe
            Assert.Equal(0, Count("Chest"));
            // Traced: two grants of 60 make 120 experience. The first leaves level 0, and the
            // second reaches level 1 with 20 left over, so level 1 costs 100.
            Resolve<AddExpirience>().Fire(60);
            Assert.Equal(0, player.Level);
            Resolve<AddExpirience>().Fire(60);
            Assert.Equal(1, player.Level);
            Assert.Equal(20, player.CurrentExpirience);
            Craft("Chest");
            Assert.Equal(1, Count("Chest"));
        }

        // Picks up a build item and drags it from the backpack onto the belt, which selects it.
        static void Hold(string uid)
        {
            Resolve<AddItem>().Fire(uid, 1);
            Click(Field<UISimpleButton>(View<UIHudControlsPanel>(), "_backpackButton"));
            Run(2);
            var panel = View<UIInventoryPanel>();
            // The item must sit alone in a stack of one. Otherwise IndexOf gives -1 and the cell
            // lookup throws.
            Drag(Field<UIDragContainerDisplay>(panel, "_inventory"), System.Array.IndexOf(Cells("backpack"), uid + "x1"),
                Field<UIDragContainerDisplay>(panel, "_belt"), 4);
            Close();
        }

        // Looks at a station from close by and taps the action button.
        static void Open(Vector3 at)
        {
            LookAt(at);
            var action = Field<UISimpleButton>(View<UIHudControlsPanel>(), "_actionButton");
            // Only down and up are sent, with no click; the up event is null.
            action.OnPointerDown(new PointerEventData(null));
            action.OnPointerUp(null);
            Run(2);
        }

        static void Close()
        {
            Click(Field<UISimpleButton>(View<UIBackpackView>(), "_close"));
            Run(2);
        }

        [Fact]
        public void CraftingNeedsTheIngredientsTheToolAndNoSecondOfATool()
        {
            Start("Game", 30);
            Craft("Fishingrod");                              // no rope
            Assert.Equal(0, Count("Fishingrod"));
            Resolve<AddItem>().Fire("Rope", 1);
            // Traced: with a hook already on the belt, crafting shows the tool-exists label and
            // makes none. Hook stays at 1 and the rope is not used.
            Craft("Hook");                                    // one is on the belt already
            Assert.Equal(1, Count("Hook"));
            Assert.True(Field<UnityEngine.UI.Text>(View<UICraftInfoPanel>(), "_toolExistLabel").gameObject.activeSelf);
            Assert.Equal(1, Count("Rope"));

            Click(Field<UISimpleButton>(View<UIHudControlsPanel>(), "_backpackButton"));
            Run(2);
            Click(Field<UIDragContainerDisplay>(View<UIInventoryPanel>(), "_belt"), 1);
            // Belt cell 1 holds the hammer; once it is removed the wall cannot be made and the 8
            // planks stay.
            Click(Field<UISimpleButton>(View<UIInventoryPanel>(), "_remove"));   // the hammer
            Close();
            Craft("ThatchWall");                              // built with a hammer
            Assert.Equal(0, Count("ThatchWall"));
            Assert.Equal(8, Count("Plank"));
        }

        [Fact]
        public void PiecesAreBuiltOnlyWhereSomethingHoldsThem()
        {
            Start("Game", 30);
            Hold("ThatchWall");
            Build(new Vector3(2.5f, 0, 0));                   // in open water
            Assert.Equal(1, Count("ThatchWall"));
            // A failed build also clears the belt selection, which is why BeltSlot(4) selects the
            // piece again before each retry.
            Assert.DoesNotContain(Container.ResolveId<IStorage>("belt").Cells, c => c.Selected);
            Walk(new Vector3(5f, 1.7f, 0f), 0.33f);           // to the seam of two start foundations
            BeltSlot(4);                                      // the view turns to a free wall spot
            Press();
            Assert.Equal(0, Count("ThatchWall"));
            Assert.Contains(Object.FindObjectsOfType<ConstructionInstance>(), c => c.Element == "ThatchWall");

            Hold("Bonfire");
            Build(new Vector3(2, 0, 1));                      // nothing under it
            Assert.Equal(1, Count("Bonfire"));
            BeltSlot(4);
            Build(new Vector3(1, 0, 1));                      // on a raft piece
            Assert.Equal(0, Count("Bonfire"));

            Hold("ThatchFoundation");
            Build(Vector3.right);                             // taken
            Assert.Equal(1, Count("ThatchFoundation"));
            Assert.Equal(4, Foundations().Length);
            LookAt(new Vector3(-1, 1.7f, 1));                 // toward a spot a floor up, held by the bonfire two steps along
            var pad = View<UIHudControlsPanel>().LookTouchpad;
            // A 30-unit upward drag on the look pad, ended after one frame, tilts the view until
            // it meets the raised spot.
            pad.OnDrag(new PointerEventData(null) {delta = new Vector2(0, 30)});
            Run(1);
            pad.OnEndDrag(null);
            Run(3);                                           // the view turns up at it
            Press();
            Assert.Equal(0, Count("ThatchFoundation"));
        }

        /// <summary>
        /// Positions of every built ThatchFoundation in the scene, the start ones included.
        /// </summary>
        static Vector3[] Foundations() => Object.FindObjectsOfType<ConstructionInstance>()
            .Where(c => c.Element == "ThatchFoundation").Select(c => c.transform.position).ToArray();

        /// <summary>
        /// Drags onto another display by turning its cells into an array for the overload below.
        /// </summary>
        static void Drag(UIDragContainerDisplay from, int i, UIDragContainerDisplay to, int j) => Drag(from, i, to._cells.ToArray(), j);

        static void Drag(UIDragContainerDisplay from, int i, UIDragItemCell[] to, int j)
        {
            // A drag as the cells see it: pointer down on the source, then begin and end with
            // pointerEnter set to the target cell's object, which decides where the item lands.
            var cell = from._cells[i];
            cell.OnPointerDown(null);
            var e = new PointerEventData(null) {pointerEnter = to[j].gameObject};
            cell.OnBeginDrag(e);
            cell.OnEndDrag(e);
        }

        /// <summary>
        /// Only pointer down is sent; this selects the cell, and the split and remove buttons then
        /// act on that cell.
        /// </summary>
        static void Click(UIDragContainerDisplay display, int i) => display._cells[i].OnPointerDown(null);

        /// <summary>
        /// Counts through StackContainer, using a ThingType that holds just the uid.
        /// </summary>
        static int Count(string uid) => Resolve<StackContainer>().Count(new ThingType {Uid = uid});

        static int Total() => Resolve<StackContainer>().Storage.Cells.Sum(c => c.Quantity);

        /// <summary>
        /// Resolves a storage by its container id, such as "backpack", "belt" or "equipment".
        /// </summary>
        static string[] Cells(string storage) => Cells(Container.ResolveId<IStorage>(storage));

        /// <summary>
        /// An empty cell reads "-"; a full one reads its Uid and quantity joined by x, such as
        /// "Plankx11".
        /// </summary>
        static string[] Cells(IStorage storage) => storage.Cells
            .Select(c => c.Thing == null ? "-" : c.Thing.Uid + "x" + c.Quantity).ToArray();

        static string Cell(string storage, int i) => Cells(storage)[i];

        /// <summary>
        /// Includes inactive objects, so a closed panel is still found; gives null if none exists.
        /// </summary>
        static T View<T>() where T : Object => Object.FindObjectsOfType<T>(true).FirstOrDefault();


        /// <summary>
        /// Sends only a click, unlike GameTest.Tap, which also sends down and up to every enabled
        /// handler.
        /// </summary>
        static void Click(UISimpleButton button) => button.OnPointerClick(null);
    }
}
