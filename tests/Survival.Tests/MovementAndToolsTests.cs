/*
 * Tests for moving, swimming, the belt and the hand tools in the Game scene, driven through the
 * GameTest base. The private helpers at the end find UI buttons by name, sum the backpack, wait
 * for floating debris to drift into reach, count items taken from the water through their
 * OnDestroy events, and move an item from the backpack to a belt slot by replaying a drag in the
 * inventory panel. Tests wait in frames with Run and Seconds and collect message keys from
 * EventMessage to check what the player is told.
 */
using System;
using System.Linq;
using Acme.Joys;
using Containers;
using Statistics;
using Survival.Components;
using Survival.Signals;
using Survival.Views;
using Survival.Views.Panels;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using Survival.Widgets.UI.Controll;
using Survival.Ux;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Survival.Tests
{
    /// Jobs 1-8: walk, look and swim; the action button; the belt; pick up; floating debris; hook; rod; pickaxe.
    public class MovementAndToolsTests : GameTest
    {
        [Fact]
        public void TouchpadTurnsTheViewAndTheStickWalksThePlayerOffTheRaftToSwim()
        {
            Start("Game", 30);
            var player = UnityEngine.Object.FindObjectOfType<Movement>();
            var touchpad = UnityEngine.Object.FindObjectOfType<UITouchpad>();
            // One drag of 100 pixels to the right over three frames turns the player's yaw to
            // between 10 and 90 degrees.
            touchpad.OnDrag(new PointerEventData(null) {delta = new Vector2(100, 0)});
            Run(3);
            touchpad.OnEndDrag(null);
            Run(1);
            Assert.InRange(player.transform.eulerAngles.y, 10f, 90f);

            PassOnboarding(); // the barrier round the new player's raft goes with the "Look" step
            Walk(new Vector3(-10f, 1.7f, 0.5f), 4);
            // Walking west takes the player past x = -3 into the water, where swim distance is
            // counted.
            Assert.True(player.transform.position.x < -3f);
            Assert.True(player.IsSwimming());
            Assert.True(player.transform.position.y < 0); // pushing on out at sea finds nothing to climb
            Assert.True(Resolve<StatisticsManager>().GetLocalEntry("player.swimDistance").Total > 1);

            Walk(new Vector3(0.5f, 1.7f, 0.5f), 4); // back into the raft's west edge: the swimmer climbs aboard
            Assert.False(player.IsSwimming());
            // Back aboard, the height is 1.1 to one decimal place.
            Assert.Equal(1.1f, player.transform.position.y, 1);
        }

        [Fact]
        public void ADoorSwingsOpenAsThePlayerWalksThroughAndALadderLiftsThemOutOfTheWater()
        {
            Start("Game", 30);
            PassOnboarding();
            // AddItem puts each item in the backpack; ToBelt then moves them to slots 2 and 3.
            Resolve<AddItem>().Fire("Ladder", 1);
            Resolve<AddItem>().Fire("Door", 1);
            ToBelt("Ladder", 2);
            ToBelt("Door", 3);
            Walk(new Vector3(0f, 1.7f, -3f), 0.1f); // a step south, off the edge of the ladder's trigger
            BeltSlot(2);
            Build(new Vector3(-0.5f, 0.1f, 1f)); // the raft's west edge
            BeltSlot(3);
            Build(new Vector3(-0.5f, 0.1f, 0f)); // the west edge beside the player
            // Both placed pieces exist as constructions.
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Construct.Model.ConstructionInstance>().Count(c => c.Element == "Door" || c.Element == "Ladder"));
            var player = UnityEngine.Object.FindObjectOfType<Movement>();
            var door = UnityEngine.Object.FindObjectOfType<Survival.Controllers.DoorController>().transform;

            Seconds(0.5f);
            // The door's yaw is read as 360 minus the local angle, which must be between 20 and
            // 90.1 while the player stands next to it.
            Assert.InRange(360f - door.localEulerAngles.y, 20f, 90.1f); // swung open beside the player
            Walk(new Vector3(-3f, 1.7f, -0.2f), 2f);
            Seconds(1);
            Assert.True(player.IsSwimming());
            // Once the player has walked on into the water the door closes back to 0 degrees.
            Assert.Equal(0f, door.localEulerAngles.y, 1);
            var banner = Find<Survival.Views.EventsMessage.EventsMessageView>();
            // The swimming banner shows its text at full opacity, and fades to 0 once the player
            // is back aboard.
            Assert.Equal("You are swimming", Field<Text>(banner, "_text1").text);
            Assert.Equal(1f, Field<CanvasGroup>(banner, "_canvasGroup").alpha);

            var y = player.transform.position.y;
            Walk(new Vector3(-0.5f, 1.7f, 1f), 2.5f); // swim to the ladder and climb
            // The ladder lifts the swimmer more than half a unit above the swimming height.
            Assert.True(player.transform.position.y > y + 0.5f);
            Walk(new Vector3(0.5f, 1.7f, 0.5f), 2.5f); // up and onto the raft
            Assert.False(player.IsSwimming());
            Assert.Equal(0f, Field<CanvasGroup>(banner, "_canvasGroup").alpha);
        }

        [Fact]
        public void ActionButtonShowsTheActivityOfTheHeldToolAndWhatIsLookedAt()
        {
            Start("Game", 30);
            // The action button's image is found by its object name.
            var icon = UnityEngine.Object.FindObjectsOfType<Image>().First(i => i.name == "_actionImage");
            Assert.Equal("function_icon_05", icon.sprite.name); // the hook on the belt

            var item = NextItem();
            LookAt(item.transform.position);
            // Looking at reachable debris switches the icon from the hook's to pick up.
            Assert.Equal("function_icon_06", icon.sprite.name); // pick up beats the hook

            LookAt(new Vector3(0.5f, 1.7f, 10f));
            Assert.Equal("function_icon_05", icon.sprite.name);
        }

        [Fact]
        public void TappingABeltSlotSelectsItsItemAndAnEmptySlotKeepsTheTool()
        {
            Start("Game", 30);
            var belt = Container.ResolveId<IStorage>("belt");
            // The first belt slot is selected at start.
            Assert.True(belt.Cells[0].Selected);

            BeltSlot(1);
            Assert.True(belt.Cells[1].Selected);
            Assert.False(belt.Cells[0].Selected);

            // Slot 4 is empty, so tapping it leaves slot 1 selected.
            BeltSlot(4);
            Assert.True(belt.Cells[1].Selected);
            Assert.False(belt.Cells[4].Selected);

            var icon = UnityEngine.Object.FindObjectsOfType<Image>().First(i => i.name == "_actionImage");
            Resolve<AddItem>().Fire("ThatchFoundation", 1);
            ToBelt("ThatchFoundation", 2);
            LookAt(new Vector3(0f, 1.7f, 10f)); // level, out to sea
            BeltSlot(2); // a buildable item: the view turns to a free spot to build it
            Assert.True(belt.Cells[2].Selected);
            // With the buildable item held the action icon switches to build.
            Assert.Equal("function_icon_01", icon.sprite.name);

            ToBelt("Plank", 3);
            ToBelt("Leaf", 4);
            Craft("Rope", "Rope", "Rope"); // the belt's leaves are used up and the ropes go to the backpack: no slot stays selected
            Assert.DoesNotContain(belt.Cells, c => c.Selected);
            BeltSlot(4); // the emptied slot then takes the first item
            Assert.True(belt.Cells[0].Selected);
        }

        [Fact]
        public void LookingAtANearbyFloatingItemAndPressingPutsItInTheBackpack()
        {
            Start("Game", 30);
            var item = NextItem();
            // Counts any floating item within 1.5 units of the target, since the press may take a
            // nearer one in front of it.
            var taken = Taken(Floating(p => (p - item.transform.position).magnitude < 1.5f)); // one of these may stand in front
            var before = Total();
            LookAt(item.transform.position);
            Press();
            Run(2);
            Assert.True(Total() > before);
            Assert.True(taken() > 0);
            Assert.True(Resolve<StatisticsManager>().GetLocalEntry("resource.collected.all").Total > 0);
        }

        [Fact]
        public void DebrisDriftsPastTheRaftAndADublonChestComesAfterThreeMinutes()
        {
            Start("Game", 30);
            var item = NextItem();
            // In two seconds the debris has moved more than 1.5 units towards negative z, and no
            // special item floats yet.
            var z = item.transform.position.z;
            Seconds(2);
            Assert.True(item.transform.position.z < z - 1.5f);
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<PickableComponent>(), p => p.Special);

            PickableComponent chest = null;
            // Up to 400 one-second frames, stopping at the first special pickable.
            for (var i = 0; i < 400 && chest == null; i++)
            {
                EngineLoop.Frame(1f);
                chest = UnityEngine.Object.FindObjectsOfType<PickableComponent>().FirstOrDefault(p => p.Special);
            }
            Assert.Equal("Dublon", chest.Uid);
            // The chest is a Dublon and comes only after 180 seconds of game time.
            Assert.True(Time.time > 180);
        }

        [Fact]
        public void ThrownHookReelsInTheFloatingItemItTouches()
        {
            Start("Game", 30);
            var messages = new System.Collections.Generic.List<string>();
            Resolve<EventMessage>().Listen((key, type) => messages.Add(key));
            var eye = Camera.main.transform.position;
            // Looking straight down near the player's feet gives a throw too short, answered by
            // the not-enough-distance message.
            LookAt(new Vector3(eye.x, 0, eye.z + 0.2f)); // at the raft underfoot
            Press();
            Seconds(1);
            Assert.Contains("HookNotEnoughDistance", messages);

            // upstream, drifting down a line 1 m beside the throw's: the hook lands far beyond and is reeled back past it
            Func<Vector3, bool> beside = p => p.z > eye.z + 1 && Math.Abs(Math.Abs(p.x - eye.x) - 1f) < 0.4f;
            // Waits for debris more than 10 units upstream on the line beside the throw.
            NextItem(p => p.z > eye.z + 10 && beside(p));
            var taken = Taken(Floating(beside));
            var before = Total();
            LookAt(new Vector3(eye.x, eye.y, eye.z + 10)); // level
            var button = Button("_actionButton");
            // The button is held for 20 frames before release, then six seconds let the hook fly
            // and be reeled in.
            button.OnPointerDown(new PointerEventData(null));
            Run(20);
            button.OnPointerUp(null);
            Seconds(6);
            Assert.True(Total() > before);
            Assert.True(taken() > 0);
            // The hook's dropped distance is recorded as more than 10.
            Assert.True(Resolve<StatisticsManager>().GetLocalEntry("hook.dropDistance").Total > 10);
        }

        [Fact]
        public void RodCastIntoTheWaterCatchesAFishWhenTappedAsTheCircleCloses()
        {
            Start("Game", 30);
            Resolve<AddItem>().Fire("Fishingrod", 1);
            ToBelt("Fishingrod", 2);
            BeltSlot(2);
            var messages = new System.Collections.Generic.List<string>();
            Resolve<EventMessage>().Listen((key, type) => messages.Add(key));
            LookAt(new Vector3(-4f, 1.7f, 10f));
            Press();
            Seconds(5);
            Assert.Contains("FishingSucces", messages); // "A fish!"
            Press();
            Run(2);
            Assert.Equal(1, InBackpack("FishFresh"));
            Assert.Equal(1, Resolve<StatisticsManager>().Get("player.fishCaught"));

            Press(); // the next fish: a tap as soon as the bobber shows comes before the circle closes
            // Waits up to 90 frames for the bobber to appear.
            for (var i = 0; i < 90 && Find<Survival.Controllers.UIFishingBobber>() == null; i++)
                Run(1);
            Press();
            Seconds(4);
            Assert.Equal(1, InBackpack("FishFresh"));

            Press(); // the circle closes and waits before it shrinks again: a tap then ends the fishing for good
            for (var i = 0; i < 90 && Find<Survival.Controllers.UIFishingBobber>() == null; i++)
                Run(1);
            // Frames run until the circle's scale is the same on two frames in a row, that is,
            // until it has closed and stopped.
            var circle = Field<Image>(Find<Survival.Controllers.UIFishingBobber>(), "_uiSprite").transform;
            for (var last = Vector3.zero; circle.localScale != last; Run(1))
                last = circle.localScale;
            Press();
            Seconds(4);
            // After this tap the circle stays at full scale, so no more fishing runs.
            Assert.Equal(Vector3.one, circle.localScale);
        }

        [Fact]
        public void PickaxeMinesTheRockUntilItIsEmptyAndTheRockRegrows()
        {
            Start("Game", 30);
            Resolve<AddItem>().Fire("Pickaxe", 1);
            ToBelt("Pickaxe", 2);
            BeltSlot(2);
            // The first ResourcesId found is taken as the rock; its "_full" child is shown while
            // it still holds stone.
            var rock = UnityEngine.Object.FindObjectOfType<ResourcesId>();
            var full = rock.transform.Find("_full").gameObject;
            LookAt(rock.transform.position);
            // Two hits give nothing; the third yields 1 to 3 stones and hides the full rock.
            Hit(2);
            Assert.Equal(0, InBackpack("Stone"));
            Hit(1);
            var stone = InBackpack("Stone");
            Assert.InRange(stone, 1, 3);
            Assert.False(full.activeSelf);

            // Three more hits on the emptied rock add no stone.
            Hit(3);
            Assert.Equal(stone, InBackpack("Stone"));

            for (var i = 0; i < 135; i++) // the rock's 120 s, then the next of the resources' steps every 10 s
                EngineLoop.Frame(1f);
            Assert.True(full.activeSelf);
            Hit(3);
            Assert.True(InBackpack("Stone") > stone);
        }

        [Fact]
        public void SwimmingPutsTheToolAwayAndKeepsTheBackpackShut()
        {
            Start("Game", 30);
            var icon = UnityEngine.Object.FindObjectsOfType<Image>().First(i => i.name == "_actionImage");
            PassOnboarding();
            Walk(new Vector3(0.5f, 1.7f, 10f), 2);
            // Once swimming, the held tool is put away and the action icon is empty.
            Assert.Equal("icon-empty", icon.sprite.name);

            Button("_backpackButton").OnPointerClick(null);
            Run(2);
            // The backpack button opens no inventory panel while swimming.
            Assert.Null(UnityEngine.Object.FindObjectOfType<UIInventoryPanel>());
        }

        [Fact]
        public void RodCastOntoTheRockMissesAndATapBeforeTheCircleClosesLosesTheFish()
        {
            Start("Game", 30);
            var messages = new System.Collections.Generic.List<string>();
            Resolve<EventMessage>().Listen((key, type) => messages.Add(key));
            Resolve<AddItem>().Fire("Fishingrod", 1);
            ToBelt("Fishingrod", 2);
            BeltSlot(2);
            LookAt(UnityEngine.Object.FindObjectOfType<ResourcesId>().transform.position + Vector3.up * 0.5f); // its top
            Press();
            Seconds(1);
            // Casting onto the rock's top is too short a cast.
            Assert.Contains("RodNotEnoughDistance", messages);

            LookAt(new Vector3(0.5f, 1.7f, 10f));
            Press();
            Seconds(1);
            Press();
            Seconds(4);
            // A tap one second after casting out to sea catches nothing.
            Assert.Equal(0, InBackpack("FishFresh"));
        }

        [Fact]
        public void PickupIntoAFullBackpackSaysThereIsNoSpace()
        {
            Start("Game", 30);
            var messages = new System.Collections.Generic.List<string>();
            Resolve<EventMessage>().Listen((key, type) => messages.Add(key));
            // 999 of each of three items overflows the backpack and raises the no-space message.
            foreach (var uid in new[] {"Plank", "Leaf", "Plastic"})
                Resolve<AddItem>().Fire(uid, 999);
            Assert.Contains("BackpackNotEnoughSpace", messages);
            messages.Clear();

            var item = NextItem();
            LookAt(item.transform.position);
            Press();
            Run(2);
            // A pickup into the full backpack raises the same message again.
            Assert.Contains("BackpackNotEnoughSpace", messages);
        }

        /// <summary>
        /// Searches only active buttons and takes the first whose object name matches; First throws
        /// if none does.
        /// </summary>
        static UISimpleButton Button(string name) => UnityEngine.Object.FindObjectsOfType<UISimpleButton>().First(b => b.name == name);


        /// <summary>
        /// Total quantity over every backpack cell, not counted per item.
        /// </summary>
        static int Total() => Container.ResolveId<IStorage>("backpack").Cells.Sum(c => c.Quantity);

        /// <summary>
        /// Each press is followed by eight frames so the swing can land before the next.
        /// </summary>
        static void Hit(int times)
        {
            for (var i = 0; i < times; i++)
            {
                Press();
                Run(8);
            }
        }

        /// <summary>
        /// Keeps only pickables that also carry a FloatingItemComponent and whose position passes
        /// the filter, as found at the moment of the call.
        /// </summary>
        static PickableComponent[] Floating(Func<Vector3, bool> where) => UnityEngine.Object.FindObjectsOfType<PickableComponent>()
            .Where(p => p.GetComponent<FloatingItemComponent>() && where(p.transform.position)).ToArray();

        /// Counts the items that leave the water (picked up or reeled in) from now on; the pool may float one out again at once.
        static Func<int> Taken(PickableComponent[] items)
        {
            var taken = 0;
            foreach (var item in items)
                item.OnDestroy += () => taken++;
            return () => taken;
        }

        /// The first debris that drifts by itself to where `near` holds (by default within the player's reach).
        static PickableComponent NextItem(Func<Vector3, bool> near = null)
        {
            // The player's position is read once, so the default filter measures from where the
            // player stood when the search began.
            var player = UnityEngine.Object.FindObjectOfType<Movement>().transform.position;
            // The default filter uses the horizontal distance in x and z only, ignoring height.
            near ??= p => new Vector2(p.x - player.x, p.z - player.z).magnitude < 1.5f;
            PickableComponent item = null;
            // At most 600 rounds of ten frames; if nothing drifts close enough, null is returned.
            for (var i = 0; i < 600 && item == null; i++)
            {
                Run(10);
                item = Floating(near).FirstOrDefault();
            }
            return item;
        }

        /// Opens the backpack, drags the item onto the belt slot and closes the backpack.
        static void ToBelt(string uid, int slot)
        {
            Button("_backpackButton").OnPointerClick(null);
            Run(2);
            var displays = UnityEngine.Object.FindObjectOfType<UIInventoryPanel>().GetComponentsInChildren<UIDragContainerDisplay>();
            var inventory = displays.First(d => d.name == "_inventory");
            var belt = displays.First(d => d.name == "_belt");
            // The index of the first backpack cell holding the uid, used as the index of the
            // matching inventory cell, so both lists are taken to share the same order.
            var index = Array.FindIndex(Container.ResolveId<IStorage>("backpack").Cells, c => c.Thing?.Uid.Uid == uid);
            inventory._cells[index].OnPointerDown(new PointerEventData(null));
            // The drag is replayed as a press on the inventory cell, then an end of drag whose
            // pointerEnter is the belt slot, which serves as the drop target.
            inventory._cells[index].OnEndDrag(new PointerEventData(null) {pointerEnter = belt._cells[slot].gameObject});
            Run(1);
            Button("_close").OnPointerClick(null);
            Run(2);
        }
    }
}
