/*
 * Plays survival scenarios in the game scene: food and drink, low-status alerts and hints,
 * starvation damage, death and the GameOver respawn choices, dublon pickups, dismantling with the
 * axe, and the shark. Status values are set directly, and items are placed into the backpack or
 * belt storages before HUD controls act on them. Die and DieAgain bring the player to GameOver
 * through zero thirst and low health. Next then moves from the statistics window to the respawn
 * window, so respawn tests call them in that order. Saved reads the stored player record, so
 * outcomes are checked as persisted, not only as shown.
 */
using System;
using System.Linq;
using System.Reflection;
using Acme.Cloud.DataService.Interfaces;
using Containers;
using Save.Models;
using Survival.Controllers;
using Survival.GameOver;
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
            // Thirst is set to 60, and one fresh-water cup brings it to 90, so a drink is worth 30
            // here.
            var thirst = Resolve<PlayerStatus>().Thirst;
            thirst.SetValue(60);
            var backpack = Container.ResolveId<IStorage>("backpack");
            // The storage cell index is reused to pick the same cell in the inventory display.
            var index = Array.FindIndex(backpack.Cells, c => c.Thing?.Uid.Uid == "CupFreshWater");

            Click(Find<UIHudControlsPanel>(), "_backpackButton");
            Run(2);
            var inventory = Find<UIInventoryPanel>();
            // Pressing the cell selects it, and _use then acts on the selected item.
            Field<UIDragContainerDisplay>(inventory, "_inventory")._cells[index].OnPointerDown(null);
            Click(inventory, "_use");
            Run(2);

            Assert.Equal(90, thirst.Value);
            // One cup is used up: a single CupFreshWater remains and an empty cup appears.
            Assert.Equal(1, backpack.Cells.Where(c => c.Thing?.Uid.Uid == "CupFreshWater").Sum(c => c.Quantity));
            Assert.Contains(backpack.Cells, c => c.Thing?.Uid.Uid == "CupEmpty");
        }

        [Fact]
        public void LowThirstOpensTheAlertWhoseButtonOpensTheBackpack()
        {
            Start("Game", 30);
            var backpack = Container.ResolveId<IStorage>("backpack");
            // A coconut goes into the first empty cell, so the thirst alert has two drinkable
            // items to point at.
            Array.Find(backpack.Cells, c => c.IsEmpty()).Put(Resolve<Things.Models.Items>().Get("Coconut"));
            var thirst = Resolve<PlayerStatus>().Thirst;
            // 40 is below the alert threshold, and while the alert is open the 7 seconds pass with
            // thirst unchanged at 40.
            thirst.SetValue(40);
            Run(2);
            var alert = Find<UIThirstHungerAlertView>();
            Assert.NotNull(alert);
            Assert.Equal("40", Field<UnityEngine.UI.Text>(alert, "_thirstText").text);
            Seconds(7);
            Assert.Equal(40, thirst.Value);

            Click(alert, "_inventory");
            Run(2);
            Assert.False(alert.gameObject.activeSelf);
            var cells = Field<UIDragContainerDisplay>(Find<UIInventoryPanel>(), "_inventory")._cells;
            // A cell counts as blinking when its animator's recorded Blink parameter is true;
            // cells are matched to storage cells by index, so the result follows cell order.
            var blinking = backpack.Cells.Where((c, i) => Field<System.Collections.Generic.Dictionary<int, object>>(
                Field<UnityEngine.Animator>(cells[i], "_anim"), "_params").TryGetValue(UnityEngine.Animator.StringToHash("Blink"), out var b) && (bool)b);
            Assert.Equal(new[] {"CupFreshWater", "Coconut"}, blinking.Select(c => c.Thing.Uid.Uid)); // what quenches thirst, the potato not

            cells[Array.FindIndex(backpack.Cells, c => c.Thing?.Uid.Uid == "CupFreshWater")].OnPointerDown(null);
            // 40 plus the cup's 30 gives 70, above the alert's 50.
            Click(Find<UIInventoryPanel>(), "_use"); // drunk back above the alert's 50
            Click(Find<Survival.Views.UIBackpackView>(), "_close");
            Run(2);
            // Up to 150 one-second frames run until the alert shows again, which happens when
            // thirst has fallen back to exactly 50.
            for (var t = 0; t < 150 && !alert.gameObject.activeSelf; t++)
                UnityEngine.EngineLoop.Frame(1f);
            Assert.True(alert.gameObject.activeSelf); // thirst falls to 50 again
            Assert.Equal(50, thirst.Value);
        }

        [Fact]
        public void EatingFromTheBeltWithTheActionButtonUsesUpTheFood()
        {
            Start("Game", 30);
            var hunger = Resolve<PlayerStatus>().Hunger;
            hunger.SetValue(70);
            Hold("Potato");
            Press();
            // Hunger 70 plus one potato gives 85. One potato is left across backpack and belt, and
            // the item's use statistic is 1.
            Assert.Equal(85, hunger.Value);
            Assert.Equal(1, InBackpack("Potato") + Container.ResolveId<IStorage>("belt").Cells.Count(c => c.Thing?.Uid.Uid == "Potato"));
            Assert.Equal(1, Resolve<Statistics.StatisticsManager>().Get("item.use.Potato"));
        }

        [Fact]
        public void LowHealthOpensItsAlertAndLowStatusesGiveHints()
        {
            Start("Game", 30);
            var hints = new System.Collections.Generic.List<string>();
            // Each event message key is recorded with its type appended, so a check like HungerLow
            // plus Timer matches both at once.
            Resolve<Survival.Signals.EventMessage>().Listen((key, type) => hints.Add(key + type));
            var status = Resolve<PlayerStatus>();
            status.Health.SetValue(20);
            Run(2);
            Assert.Equal("20", Field<UnityEngine.UI.Text>(Find<UIHpAlertView>(), "_hpText").text);
            // The HP alert is closed before the statuses drop, so Live starts with no alert open.
            Click(Find<UIHpAlertView>(), "_close");
            status.Hunger.SetValue(25);
            status.Thirst.SetValue(0);
            // Hunger 25 gives the timed low-hunger hint, and thirst 0 starts the thirst message.
            Live(1);
            Assert.Contains("HungerLow" + Survival.Windows.EventMessageType.Timer, hints);
            Assert.Contains("Thirst0" + Survival.Windows.EventMessageType.Start, hints);

            // Health is refilled so that the zero statuses do not end the game during the next
            // seconds.
            status.Health.SetValue(100);
            status.Hunger.SetValue(0); // hunger runs out while thirst is out too: told as well
            Live(1);
            Assert.Contains("Hunger0" + Survival.Windows.EventMessageType.Start, hints);
            Hold("CupFreshWater");
            hints.Clear();
            Press(); // a drink only: hunger's message goes on, not started again
            Live(1);
            Assert.DoesNotContain("Hunger0" + Survival.Windows.EventMessageType.Start, hints);
        }

        [Fact]
        public void StarvingHurtsAndFlashesTheScreen()
        {
            Start("Game", 30);
            var status = Resolve<PlayerStatus>();
            // Four seconds at zero hunger take health below 100 without killing, flash the damage
            // screen and add to the hunger damage statistic.
            status.Hunger.SetValue(0);
            Live(4);
            Assert.InRange(status.Health.Value, 1, 99);
            Assert.True(Field<UIAlphaDecaying>(Find<UIHudDamagePanel>(), "_damageScreen").gameObject.activeSelf);
            Assert.True(Resolve<Statistics.StatisticsManager>().GetLocalEntry("player.damage.hunger").Total > 0);
        }

        [Fact]
        public void DyingSavesTheDeathAndLoadsGameOver()
        {
            var log = Log(() =>
            {
                Die();
                // Die has already started the game; these 30 let the scene change finish before
                // the log is checked.
                Run(30);
            });
            Assert.Equal("GameOver", Scene);
            Assert.DoesNotContain("[Exception]", log);
            Assert.DoesNotContain("[Error]", log);
            var player = Saved();
            Assert.True(player.IsDie);
            // The saved record marks the player dead with thirst as the cause, which DieAgain
            // brought about.
            Assert.Equal("Thirst", player.Death);

            Restart("Game", 5); // a dead player who has not respawned starts at GameOver
            Assert.Equal("GameOver", Scene);
        }

        [Fact]
        public void GameOverRespawnsForAVideoWithTheItemsOfTheOpenedBoxes()
        {
            Die();
            Assert.Equal("DIED OF THIRST", Field<UnityEngine.UI.Text>(Find<StatisticsWindowView>(), "_heading").text);
            Next();
            Click(Find<RespawnWindowView>(), "_respawnByVideo");
            Seconds(2);
            var boxes = Find<BoxesWindowView>();
            var buttons = Field<UISimpleButton[]>(boxes, "_buttons");
            // Opening two boxes and closing the window stores exactly two won items in the saved
            // record before the game loads.
            buttons[0].OnPointerClick(null);
            buttons[1].OnPointerClick(null);
            Click(boxes, "_close");
            var won = Saved().SavedItems;
            Assert.Equal(2, won.Count);
            Seconds(2);
            Assert.Equal("Game", Scene);
            Run(30);
            Assert.False(Saved().IsDie);
            Assert.Equal(100, Resolve<PlayerStatus>().Health.Value);
            var backpack = Container.ResolveId<IStorage>("backpack").Cells;
            // Each won item, plus a WoodenSpear, is expected somewhere in the backpack after the
            // respawn.
            foreach (var item in won.Select(i => i.Thing.Uid).Append("WoodenSpear"))
                Assert.Contains(backpack, c => c.Thing?.Uid.Uid == item);
        }

        [Fact]
        public void CaughtDublonChestPaysDublonsForAVideo()
        {
            Start("Game", 30);
            var player = Resolve<SaveGameManager>().GetPlayer();
            var before = player.Dublon;
            var hud = Find<UIHudControlsPanel>();
            Survival.Components.PickableComponent chest = null;
            // Waits up to 400 one-second frames for a special pickable to spawn.
            for (var t = 0; t < 400 && chest == null; t++)
            {
                UnityEngine.EngineLoop.Frame(1f);
                chest = UnityEngine.Object.FindObjectsOfType<Survival.Components.PickableComponent>().FirstOrDefault(p => p.Special);
            }
            var eye = UnityEngine.Camera.main.transform.position;
            // Then runs up to 1800 frames until it comes within one unit of the camera's z.
            for (var t = 0; t < 1800 && chest.transform.position.z > eye.z + 1; t++)
                Run(1);                                                          // it drifts up to the raft
            Assert.False(Field<UISimpleButton>(hud, "_buttonDubli").gameObject.activeSelf);
            // Up to three presses, stopping once the chest is gone.
            for (var i = 0; i < 3 && chest.gameObject.activeSelf; i++)
            {
                LookAt(chest.transform.position);
                Press();                                                         // picked up by hand (what floats in front comes first)
            }
            Assert.True(Field<UISimpleButton>(hud, "_buttonDubli").gameObject.activeSelf);

            // The dublon button pays 150, hides itself and records 150 in the collected-dublon
            // statistic.
            Click(hud, "_buttonDubli");
            Run(2);
            Assert.Equal(before + 150, player.Dublon);
            Assert.False(Field<UISimpleButton>(hud, "_buttonDubli").gameObject.activeSelf);
            Assert.Equal(150, Resolve<Statistics.StatisticsManager>().GetLocalEntry("player.collected.dublon").Total);
        }

        [Fact]
        public void StatusBarRestoresHungerForAVideo()
        {
            Start("Game", 30);
            var hunger = Resolve<PlayerStatus>().Hunger;
            hunger.SetValue(60);
            // Hunger 60 ends at 100 and hunger 20 ends at 70, so each restore does not simply fill
            // hunger to full.
            Click(Find<UIHudStatusBar>(), "_restoreHunger");
            Assert.Equal(100, hunger.Value);
            hunger.SetValue(20);
            Click(Find<UIHudStatusBar>(), "_restoreHunger");
            Assert.Equal(70, hunger.Value);
        }

        [Fact]
        public void RespawnForDublonsKeepsRaftAndItemsAndCostsMoreAfterTheNextDeath()
        {
            Die();
            Next();
            var respawn = Find<RespawnWindowView>();
            // The first dublon respawn costs 100, and the saved balance is 0 afterwards; the raft
            // keeps 4 pieces and the backpack 8 planks.
            Assert.Equal("100", Field<UnityEngine.UI.Text>(respawn, "_dublonRespawn").text);
            Click(respawn, "_respawnByDublon");
            Run(30);
            Assert.Equal("Game", Scene);
            Assert.Equal(0, Saved().Dublon);
            Assert.Equal(100, Resolve<PlayerStatus>().Health.Value);
            Assert.Equal(4, Pieces());
            Assert.Equal(8, InBackpack("Plank"));

            DieAgain();
            Next();
            respawn = Find<RespawnWindowView>();
            // After the next death the price shows 125, which a balance of 0 cannot pay, so the
            // scene stays at GameOver.
            Assert.Equal("125", Field<UnityEngine.UI.Text>(respawn, "_dublonRespawn").text);
            Click(respawn, "_respawnByDublon");
            Run(30);
            Assert.Equal("GameOver", Scene);
        }

        [Fact]
        public void NewGameStartsAFreshRaftWithTheNewbieBonusAfterFourSharkDestroyedPieces()
        {
            Start("Game", 30);
            Resolve<Quests.Signals.QuestAwake>().Fire("Tutorial02"); // the finger's steps, kept for the analytics
            // Four shark-destroyed pieces are recorded before the death.
            for (var i = 0; i < 4; i++)
                Resolve<Statistics.Signals.StatisticsInc>().Fire("shark.destroyBuild");
            DieAgain();
            Next();
            Click(Find<RespawnWindowView>(), "_newGame");
            Seconds(2);
            var boxes = Find<BoxesWindowView>();
            Field<UISimpleButton[]>(boxes, "_buttons")[2].OnPointerClick(null); // the boxes open in order: this one stays shut
            Click(boxes, "_close");
            Seconds(2);
            Assert.Equal("Game", Scene);
            Run(30);
            Assert.False(Saved().IsDie);
            // The fresh start holds 14 planks and 2 ropes.
            Assert.Equal(14, InBackpack("Plank"));
            Assert.Equal(2, InBackpack("Rope"));
            DieAgain();
            // The Tutorial02 analytics key created before the new game is expected to be gone.
            Assert.False(Resolve<IDataService>().Has("Interactable.Tutorial.Analytic.Tutorial02")); // the new game dropped them
        }

        [Fact]
        public void AxeDismantlesABuiltPieceForHalfItsIngredients()
        {
            Start("Game", 30);
            Hold("Axe");
            // Looks down for 24 frames with no yaw, aiming at a built piece below.
            Look(0, -24);
            var pieces = Pieces();
            // Two presses leave the piece standing. The third removes it, adding 2 planks to the
            // starting 8 and 1 rope.
            Press();
            Press();
            Assert.Equal(pieces, Pieces());
            Press();
            Assert.Equal(pieces - 1, Pieces());
            Assert.Equal(8 + 2, InBackpack("Plank"));
            Assert.Equal(1, InBackpack("Rope"));
            // Pressing while aimed at the rock, which is not a built piece, must log no exception.
            LookAt(UnityEngine.Object.FindObjectOfType<Survival.Ux.ResourcesId>().transform.position); // the rock: no built piece
            Assert.DoesNotContain("[Exception]", Log(Press));
            // The removal is saved: after a restart the count is still one lower.
            Restart("Game", 30);
            Assert.Equal(pieces - 1, Pieces());
        }

        [Fact]
        public void SharkAttacksTheRaftIsDrivenOffWithTheSpearThenBitesASwimmer()
        {
            Start("Game", 30);
            Craft("Rope", "Rope", "WoodenSpear"); // crafting selects the spear on the belt
            var statistics = Resolve<Statistics.StatisticsManager>();
            // Waits up to 40 seconds for the first shark event.
            for (var t = 0; t < 40 && statistics.Get("shark.event") == 0; t++)
                Seconds(1);
            Assert.Equal(1, statistics.Get("shark.event"));
            Assert.Contains(Field<System.Collections.Generic.List<Markers.Models.Marker>>(Find<Markers.UIHudMarkerView>(), "_markers"), m => m.Uid == "shark");

            PassOnboarding();
            var shark = Resolve<Survival.Ai.Shark>();
            LookAt(shark.GetComponent<UnityEngine.Collider>().bounds.center);
            for (var t = 0; t < 3 && statistics.Get("player.sharkKills") == 0; t++) // drifting debris in view takes a press
                Press();
            Assert.Equal(1, statistics.Get("player.sharkKills"));
            // The raft still has all 4 pieces after the kill.
            Assert.Equal(4, Pieces());

            Walk(new UnityEngine.Vector3(-5, 1.7f, 0), 1.33f); // off the raft's open west side
            Seconds(1); // a swimmer pushing off the raft's edge hops from it: he lands in the water
            var health = Resolve<PlayerStatus>().Health;
            // Waits up to 40 seconds for the first bite; one bite takes 5 health, and no piece has
            // been destroyed.
            for (var t = 0; t < 40 && health.Value == 100; t++) // the shark swims over from where it was driven off
                Seconds(1);
            Assert.True(Find<Survival.Views.Movement>().transform.position.y < 0);
            Assert.Equal(95, health.Value);
            Assert.True(Resolve<Survival.Ai.SharkManager>().GetJson().BitesCount > 0);
            Assert.Equal(0, statistics.Get("shark.destroyBuild"));
        }

        [Fact]
        public void SharkDestroysAnUnguardedPieceOnceItsFirstAttackIsPast()
        {
            Start("Game", 30);
            Craft("Rope", "Rope", "WoodenSpear");
            var statistics = Resolve<Statistics.StatisticsManager>();
            for (var t = 0; t < 40 && statistics.Get("shark.event") == 0; t++)
                Seconds(1);
            // Dying and respawning for dublons comes after the first shark event. The shark then
            // destroys one of the 4 pieces within 80 seconds.
            DieAgain();
            Next();
            Click(Find<RespawnWindowView>(), "_respawnByDublon");
            Run(30);
            Assert.Equal(4, Pieces());
            for (var t = 0; t < 80 && statistics.Get("shark.destroyBuild") == 0; t++)
                Seconds(1);
            Assert.Equal(1, statistics.Get("shark.destroyBuild"));
            Assert.Equal(3, Pieces());
        }


        /// <summary>
        /// Counts only ThatchFoundation instances, so other constructions such as the barrier do
        /// not change the result.
        /// </summary>
        static int Pieces() => UnityEngine.Object.FindObjectsOfType<Construct.Model.ConstructionInstance>().Count(c => c.Element == "ThatchFoundation");

        /// Puts the item on the third belt slot and taps the slot.
        static void Hold(string item)
        {
            var belt = Container.ResolveId<IStorage>("belt");
            // Whatever slot index 2 held is overwritten, and Fire follows the put, so the change
            // is signalled before the slot is tapped.
            belt.Cells[2].Put(Resolve<Things.Models.Items>().Get(item));
            belt.Fire();
            Field<UIContainerDisplay>(Find<UIHudBeltPanel>(), "_belt")._cells[2].OnPointerClick(null);
            Run(2);
        }

        /// Drags the look touchpad for as many frames as given (6 degrees of yaw, 3 of pitch a frame; negative looks down).
        static void Look(int yaw, int pitch)
        {
            var joys = Resolve<Acme.Joys.JoysPlayer>();
            // The loop runs max(|yaw|, |pitch|) frames, and the shorter axis gets 0 once its count
            // is used. For example, Look(2, -5) gives yaw 1 for two frames and pitch -1 for five.
            for (var i = 0; i < Math.Max(Math.Abs(yaw), Math.Abs(pitch)); i++)
            {
                joys.Yaw.Value = Math.Sign(yaw) * (i < Math.Abs(yaw) ? 1 : 0);
                joys.Pitch.Value = Math.Sign(pitch) * (i < Math.Abs(pitch) ? 1 : 0);
                Run(1);
            }
            // Both axes are reset so the view stops turning after the loop.
            joys.Yaw.Value = joys.Pitch.Value = 0;
            Run(2);
        }

        /// Starts a game and lets the player die of thirst: the GameOver scene opens.
        static void Die()
        {
            Start("Game", 30);
            DieAgain();
        }

        static void DieAgain()
        {
            var status = Resolve<PlayerStatus>();
            // With zero thirst and 2 health, the game ends within Live's 2 seconds; the Run(30)
            // that follows covers the move to GameOver.
            status.Thirst.SetValue(0);
            status.Health.SetValue(2);
            Live(2);
            Run(30);
        }

        /// Leaves the game-over statistics for the respawn window.
        static void Next()
        {
            Field<UnityEngine.UI.Button>(Find<StatisticsWindowView>(), "_next").onClick.Invoke();
            Seconds(1.5f);
        }

        /// <summary>
        /// Reads the player record stored under Player.Data, so checks see what was persisted.
        /// </summary>
        static PlayerJson Saved() => Resolve<IDataService>().GetObject<PlayerJson>("Player.Data");

        /// Runs the game for the given seconds, closing the low-status alerts as a player would.
        static void Live(float seconds)
        {
            // Time advances one frame per game step and stops early once the scene is no longer
            // Game. Alerts are closed after each frame, because an open alert holds status values
            // still, as the thirst test shows.
            for (var t = 0f; t < seconds && Scene == "Game"; t += Host.Game.Step)
            {
                Run(1);
                var thirstHunger = Find<UIThirstHungerAlertView>();
                if (thirstHunger != null) Click(thirstHunger, "_close");
                var hp = Find<UIHpAlertView>();
                if (hp != null) Click(hp, "_close");
            }
        }



    }
}
