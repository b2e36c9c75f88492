/*
 * Drives whole game scenes through HUD widgets and game signals to check the tutorial hints, the
 * quest chain, statistics, description popups, the crafting finger and the pause settings. Each
 * test starts a scene, then fires signals or presses UI controls. It advances game time and
 * asserts on quest state, saved data keys, log lines or the text shown by HUD widgets. Restart is
 * used to check that what one launch saved is read back by the next. The Describe, TapLink and
 * Highlight helpers find the popups, link positions and tutorial targets that several tests share.
 */
using System.Linq;
using System.Reflection;
using Acme.Cloud.DataService.Interfaces;
using Acme.Joys;
using Construct.Model;
using InteractableDescription.Component;
using InteractableDescription.Views;
using InteractableInterface.StandartView;
using InteractableInterface.View;
using Other;
using Quests;
using Quests.Enums;
using Quests.Signals;
using Setting.Models;
using Statistics;
using Statistics.Signals;
using Survival.Components;
using Survival.Controllers;
using Survival.Signals;
using Survival.Views;
using Survival.Views.PrimitiveView;
using Survival.Views.EventsMessage;
using Survival.Views.Panels;
using Survival.Views.TextMessage;
using Survival.Views.UIPanels;
using Survival.Views.UIView;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using Tutorial;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Survival.Tests
{
    public class QuestsAndHudTests : GameTest
    {
        [Fact]
        public void FirstLaunchHintsFollowTheMoveAndLookSteps()
        {
            // Until the Move step is done, a barrier construction stands on the raft, so exactly
            // one ColliderBarrier instance is expected here.
            Start("Game", 30);
            Assert.True(Hint("Move"));
            Assert.Equal("Drag the left stick to move", Field<Text>(Find<UITextMessage>(), "_text").text);
            Assert.Single(Object.FindObjectsOfType<ConstructionInstance>(), c => c.Element == "ColliderBarrier");

            var hud = Find<UIHudControlsPanel>();
            var player = Find<Movement>();
            // The drag and the wait run inside the log capture, so the analytics line written when
            // the Move step completes can be matched.
            var log = Log(() =>
            {
                hud.MoveTouchpad.OnPointerDown(new PointerEventData(null));
                // A y offset of 80 from a press at the origin drives the player forward; after 2.5
                // seconds the player is expected beyond z 0.5.
                hud.MoveTouchpad.OnDrag(new PointerEventData(null) {position = new Vector2(0, 80)}); // full stick ahead
                Seconds(2.5f);
            });
            Assert.Contains("[Analytics] tutorial.event.done name=Move", log);
            Assert.False(Hint("Move"));
            Assert.True(Hint("Look"));
            Assert.True(player.transform.position.z > 0.5f);
            Assert.False(player.IsSwimming()); // the barrier keeps the new player aboard

            // Only a drag delta is sent for looking, and it is held through 7 seconds of game time
            // before the drag ends, which completes the Look step.
            hud.LookTouchpad.OnDrag(new PointerEventData(null) {delta = new Vector2(10, 0)});
            Seconds(7);
            hud.LookTouchpad.OnEndDrag(new PointerEventData(null));
            Assert.False(Hint("Look"));
            Assert.True(Hint("HookDrop"));
            // The barrier is gone once Look is done, which is what lets the later backwards walk
            // end in the water.
            Assert.DoesNotContain(Object.FindObjectsOfType<ConstructionInstance>(), c => c.Element == "ColliderBarrier");

            var action = Field<UISimpleButton>(hud, "_actionButton");
            action.OnPointerDown(new PointerEventData(null)); // throws the hook
            // The button is held for 20 frames before release. The drop hint ends 1.5 seconds
            // after release and the pull hint 4.5 seconds later, after which the tutorial is no
            // longer running.
            Run(20);
            action.OnPointerUp(null);
            Seconds(1.5f);
            Assert.False(Hint("HookDrop"));
            Assert.True(Hint("HookPull"));
            Seconds(4.5f);
            Assert.False(Hint("HookPull"));
            Assert.False(UITutorialView.IsStart);

            hud.MoveTouchpad.OnPointerDown(new PointerEventData(null));
            hud.MoveTouchpad.OnDrag(new PointerEventData(null) {position = new Vector2(0, -80)}); // back off the raft
            Seconds(1.5f);
            Assert.True(player.IsSwimming()); // walked off the raft

            // After a restart neither the tutorial nor its first hint comes back, so finishing it
            // must have been saved.
            Restart("Game", 30);
            Assert.False(UITutorialView.IsStart);
            Assert.False(Hint("Move"));
        }

        [Fact]
        public void QuestCountsOnlyWhatCameAfterItsStartAndResumesAfterARestart()
        {
            Start("Game", 30);
            PassOnboarding();
            // The statistic is raised before the first quest starts, which happens about 4.2
            // seconds after onboarding. Those 5 are not counted, so the quest stays Awake.
            Resolve<StatisticsAdd>().Fire("resource.collected.all", 5);
            Seconds(4.2f);
            Assert.Equal(QuestState.Awake, Resolve<QuestManager>().Started.Single().State);

            // The started quest and its zero progress survive the restart; a single new collection
            // then completes it within two frames.
            Restart("Game", 30);
            Assert.Equal("Tutorial01", Resolve<QuestManager>().Started.Single().Uid);
            Resolve<StatisticsAdd>().Fire("resource.collected.all", 1);
            Run(2);
            Assert.Empty(Resolve<QuestManager>().Started);

            // After the next restart the follow-up quest appears on the same 4.2-second delay as
            // the first one.
            Restart("Game", 30);
            Seconds(4.2f);
            Assert.Equal("Tutorial02", Resolve<QuestManager>().Started.Single().Uid);
        }

        [Fact]
        public void InventoryConditionIsMetByTheBackpackCountAndRewarded()
        {
            Start("Game", 30);
            var stack = Resolve<Containers.Controllers.StackContainer>();
            Resolve<QuestAwake>().Fire("Tutorial14");
            // Tops planks up to exactly 9 whatever the starting backpack holds; for example, 8
            // held means 1 is added. At 9 the condition is one short, so the quest stays started.
            Resolve<AddItem>().Fire("Plank", 9 - stack.Count(new Things.Models.ThingType("Plank")));
            Run(2);
            Assert.Equal("Tutorial14", Resolve<QuestManager>().Started.Single().Uid);
            var rope = stack.Count(new Things.Models.ThingType("Rope"));

            // The tenth plank meets the condition: the quest leaves Started, one Rope is paid out
            // and experience reaches 30.
            Resolve<AddItem>().Fire("Plank", 1);
            Run(2);
            Assert.Empty(Resolve<QuestManager>().Started);
            Assert.Equal(rope + 1, stack.Count(new Things.Models.ThingType("Rope")));
            Assert.Equal(30, Resolve<PlayerManager>().GetPlayerJson().CurrentExpirience);

            Resolve<QuestAwake>().Fire("Tutorial14"); // met while the open backpack hides the quest: it finishes once and is done when the backpack closes
            Run(2);
            Click(Find<UIHudControlsPanel>(), "_backpackButton");
            Run(2);
            // Two more planks are added while the backpack is open. The log must hold a single
            // Finish line, so a condition met twice is still finished once.
            var log = Log(() =>
            {
                Resolve<AddItem>().Fire("Plank", 1);
                Run(2);
                Resolve<AddItem>().Fire("Plank", 1);
                Run(2);
            });
            Assert.Single(log.Split('\n'), l => l.Contains("[QuestManager] Finish"));
            // Closing the backpack lets the held-back completion finish, and a second Rope is
            // paid.
            Click(Find<UIBackpackView>(), "_close");
            Run(2);
            Assert.Empty(Resolve<QuestManager>().Started);
            Assert.Equal(rope + 2, stack.Count(new Things.Models.ThingType("Rope")));
            Resolve<QuestAwake>().Fire("Tutorial20");
            // 999 stones cannot all fit, yet the quest completes within two frames from the count
            // that was stored.
            Resolve<AddItem>().Fire("Stone", 999);            // more than the backpack holds: what fits is counted
            Run(2);
            Assert.Empty(Resolve<QuestManager>().Started);
        }

        [Fact]
        public void FullBackpackShowsTheBannerInsteadOfTheFeed()
        {
            Start("Game", 30);
            PassOnboarding();
            // 10000 planks cannot fit, so no feed element is active and the full-backpack banner
            // text is shown instead.
            Resolve<AddItem>().Fire("Plank", 10000);
            Seconds(0.5f);
            Assert.DoesNotContain(Field<System.Collections.Generic.List<UIConsoleElementComponent>>(Find<UIConsoleView>(), "_elements"), e => e.gameObject.activeSelf);
            Assert.Equal("The backpack is full", Field<Text>(Find<EventsMessageView>(), "_text1").text);

            // Entering the water within the banner's display time replaces it with the swimming
            // message. That message still has full alpha 4 seconds later, while the player swims.
            Walk(new Vector3(0.5f, 1.7f, 10f), 2); // into the sea before that banner's time is up
            Seconds(4);
            Assert.Equal("You are swimming", Field<Text>(Find<EventsMessageView>(), "_text1").text);
            Assert.Equal(1f, Field<CanvasGroup>(Find<EventsMessageView>(), "_canvasGroup").alpha); // shown till the swim ends
        }

        [Fact]
        public void DeathMergesTheGamesStatisticsIntoTheGlobalOnes()
        {
            Start("Game", 30);
            // Three local collections and a death by hunger are expected in the global entries
            // once GameOver is reached, with the global set saved under its own key.
            Resolve<StatisticsAdd>().Fire("resource.collected.all", 3);
            Resolve<Die>().Fire("Hunger");
            Run(3);
            Assert.Equal("GameOver", Scene);
            var statistics = Resolve<StatisticsManager>();
            Assert.Equal(3, statistics.GetGlobalEntry("resource.collected.all").Total);
            Assert.Equal(1, statistics.GetGlobalEntry("player.death").Total);
            Assert.True(Resolve<IDataService>().Has("Player.GlobalStatistic"));
        }

        [Fact]
        public void TutorialQuestIsShownDoneAndFollowedByTheNext()
        {
            Start("Game", 30);
            PassOnboarding();
            Seconds(4);
            var quests = Resolve<QuestManager>();
            Assert.Equal("Tutorial01", quests.Started.Single().Uid);
            // The quest panel shows an active button for the started quest, and the quest's pickup
            // target is present in the scene.
            Assert.Contains(Field<UIQuestButton[]>(Find<UIHudQuestPanel>(), "_buttons"), b => b.gameObject.activeSelf && b.Uid == "Tutorial01");
            Assert.Contains(Object.FindObjectsOfType<PickableComponent>(), p => p.Uid == "TutorialBox");

            // Eight collections made after the start finish the quest and give 20 experience; the
            // next quest follows 4.5 seconds later and is written to the saved progress.
            Resolve<StatisticsAdd>().Fire("resource.collected.all", 8);
            Run(2);
            Assert.Empty(quests.Started);
            Assert.Equal(20, Resolve<PlayerManager>().GetPlayerJson().CurrentExpirience);
            Seconds(4.5f);
            Assert.Equal("Tutorial02", quests.Started.Single().Uid);
            Assert.Contains("Tutorial02", Resolve<IDataService>().GetString("Quests.Progress"));
        }

        [Fact]
        public void GainedItemsFeedAndQuestSplashShowOnTheHud()
        {
            Start("Game", 30);
            // Before onboarding, gaining items already shows a feed line with the count and the
            // item name, as in "+3 Plank".
            Resolve<AddItem>().Fire("Plank", 3);
            Seconds(0.5f);
            var feed = Field<System.Collections.Generic.List<UIConsoleElementComponent>>(Find<UIConsoleView>(), "_elements");
            Assert.Contains(feed, e => e.gameObject.activeSelf && Field<Text>(e, "_label").text == "+3 Plank");

            PassOnboarding();
            Seconds(4);
            // One collection finishes the first quest. The splash reads "Quest complete", and 1.5
            // seconds later the hint text gives the next quest's instruction.
            Resolve<StatisticsAdd>().Fire("resource.collected.all", 1);
            Run(2);
            var splash = Field<SplashView>(Find<UIHudControlsPanel>(), "_itemAdd");
            Assert.Equal("Quest complete", Field<Text>(splash, "_itemTitle").text);
            Seconds(1.5f);
            Assert.Equal("Something floats by the raft. Look at it and pick it up.", Field<Text>(Find<UITextMessage>(), "_text").text);
        }

        [Fact]
        public void StatisticsAreCountedAndKeptAcrossLaunches()
        {
            Start("Game", 30);
            var statistics = Resolve<StatisticsManager>();
            // The launch counter is 1 on the first start and 2 after a restart. The local total, 3
            // plus 2, is read back as 5 from the saved statistics.
            Assert.Equal(1, statistics.Get("player.gameLaunch"));
            Resolve<StatisticsAdd>().Fire("resource.collected.all", 3);
            Resolve<StatisticsAdd>().Fire("resource.collected.all", 2);
            Assert.Equal(5, statistics.GetLocalEntry("resource.collected.all").Total);

            Restart("Game", 30);
            statistics = Resolve<StatisticsManager>();
            Assert.Equal(2, statistics.Get("player.gameLaunch"));
            Assert.Equal(5, statistics.GetLocalEntry("resource.collected.all").Total);
            Assert.True(Resolve<IDataService>().Has("Player.Statistic"));
        }

        [Fact]
        public void TappingAQuestOrAStatusShowsItsDescription()
        {
            Start("Game", 30);
            PassOnboarding();
            Seconds(4.2f);
            // A newly started quest opens its description by itself; its first step reads 0 of 1
            // and its second step stays hidden.
            var description = Object.FindObjectsOfType<QuestDescription>(true).Single();
            Assert.True(description.gameObject.activeSelf);
            Assert.Equal("The first find", Field<Text>(description, "_title").text);
            Assert.Equal("Pick up the box 0/1", Field<TMPro.TMP_Text>(description.Steps[0], "_text").text);
            Assert.False(description.Steps[1].gameObject.activeSelf);
            var button = Field<UIQuestButton[]>(Find<UIHudQuestPanel>(), "_buttons")[0];
            // Tapping the quest button's description object closes the open popup.
            Tap(Field<QuestObjectDescription>(button, "_description").gameObject);
            Run(2);
            Assert.False(description.gameObject.activeSelf);

            // Status icons and backpack items share one SimpleDescription popup, which the later
            // Describe call retitles in place.
            var hunger = Field<UIStatus[]>(Find<UIHudStatusBar>(), "_uiStatus").Single(s => s.Uid == "Hunger");
            Tap(hunger.gameObject);
            Run(2);
            var simple = Object.FindObjectsOfType<SimpleDescription>(true).Single();
            Assert.True(simple.gameObject.activeSelf);
            Assert.Equal("Hunger", Field<Text>(simple, "_title").text);

            Describe("Plank");
            Assert.True(simple.gameObject.activeSelf);
            Assert.Equal("Plank", Field<Text>(simple, "_title").text);
            Assert.Equal("A piece of wood.", Field<Other.UISupport.AutosizeTextRect>(simple, "_text").Text);
        }

        [Fact]
        public void DescriptionLinksShowAnItemOrOpenItsRecipe()
        {
            Start("Game", 30);
            PassOnboarding();
            Seconds(4.2f);
            Resolve<StatisticsAdd>().Fire("resource.collected.all", 1);
            Seconds(4.5f);
            // One collection completes the first quest and starts the second, whose tooltip opens
            // without a tap.
            var quest = Object.FindObjectsOfType<QuestDescription>(true).Single(); // the new quest's tooltip shows by itself
            Assert.Equal("Fishing rod", Field<Text>(quest, "_title").text);
            // A tap on plain words leaves the popup open and opens no crafting window; only the
            // linked item name opens its recipe.
            TapLink(quest, "make a");
            Run(2);
            Assert.True(quest.gameObject.activeSelf);
            Assert.Null(Find<UICraftingView>());
            TapLink(quest, "fishing rod");
            Run(2);
            Assert.True(Find<UICraftingView>().gameObject.activeSelf);
            Assert.Equal("Fishing rod", Field<Text>(Find<UICraftInfoPanel>(), "_caption").text);
            Click(Find<UICraftingView>(), "_close");
            Run(2);

            // A link in an item's description closes that popup and opens the crafting window on
            // the linked recipe.
            var leaf = Describe("Leaf");
            TapLink(leaf, "ropes");
            Run(2);
            Assert.False(leaf.gameObject.activeSelf);
            Assert.True(Find<UICraftingView>().gameObject.activeSelf);
            Assert.Equal("Rope", Field<Text>(Find<UICraftInfoPanel>(), "_caption").text);
        }

        /// Opens the backpack and taps the item's cell; the description popup it shows.
        static SimpleDescription Describe(string uid)
        {
            Click(Find<UIHudControlsPanel>(), "_backpackButton");
            Run(2);
            // FindIndex returns the first backpack cell holding the item, or -1 when there is
            // none, in which case the cell lookup fails. Display cells are indexed the same way as
            // the storage cells.
            var cell = System.Array.FindIndex(Container.ResolveId<Containers.IStorage>("backpack").Cells, c => c.Thing?.Uid.Uid == uid);
            Tap(Field<UIDragContainerDisplay>(Find<UIInventoryPanel>(), "_inventory")._cells[cell].gameObject);
            Run(2);
            // Single requires exactly one description popup in the scene, counting inactive ones.
            return Object.FindObjectsOfType<SimpleDescription>(true).Single();
        }

        /// A tap on the middle of `words` in a popup's text, where the text stand-in lays its characters in one row.
        static void TapLink(BaseDescription popup, string words)
        {
            var text = Field<TMPro.TMP_Text>(popup.GetComponentInChildren<LinkComponent>(), "_tmpText");
            // Tags are removed so that character positions count only the characters that are
            // shown.
            var visible = System.Text.RegularExpressions.Regex.Replace(text.text, "<[^>]*>", "");
            var corners = new Vector3[4];
            text.rectTransform.GetWorldCorners(corners);
            // x moves from the left corner toward the right one by the share of visible characters
            // up to the middle of the words. For example, 8-letter words at index 10 in 40 visible
            // characters give (10 + 4) / 40 = 0.35 of the width. IndexOf uses the first
            // occurrence.
            var x = corners[0].x + (visible.IndexOf(words) + words.Length / 2f) / visible.Length * (corners[2].x - corners[0].x);
            // y is the vertical middle of the text rectangle.
            Tap(text.gameObject, new Vector3(x, (corners[0].y + corners[2].y) / 2));
        }

        [Fact]
        public void TutorialFingerLeadsThroughTheCraftingSteps()
        {
            Start("Game", 30);
            PassOnboarding();
            Seconds(4.2f);
            Resolve<StatisticsAdd>().Fire("resource.collected.all", 1);
            Seconds(4.5f);
            Assert.Equal("Tutorial02", Resolve<QuestManager>().Started.Single().Uid);
            // The selecter is the pointing finger, and it is expected to stay active as the
            // highlighted target moves from step to step.
            var finger = Field<InteractableSelecter>(Find<InteractableView>(), "_selecter");
            Assert.True(finger.gameObject.activeSelf);
            var crafting = Highlight("Crafting");
            Assert.True(crafting.IsSelected);

            Click(Find<UIHudControlsPanel>(), "_craftingButton");
            Run(3);
            Assert.True(Find<UICraftingView>().gameObject.activeSelf);
            Assert.True(Highlight("Fishingrod").IsSelected);
            Assert.True(finger.gameObject.activeSelf);

            Tap(Highlight("Fishingrod").gameObject);
            Run(3);
            Assert.True(Highlight("Craft").IsSelected);
            // Once the rod is chosen, the saved tutorial state holds step index 0 and an analytics
            // key for Tutorial02.
            Assert.Contains("\"I\":0", Resolve<IDataService>().GetString("Interactable.Tutorial"));
            Assert.True(Resolve<IDataService>().Has("Interactable.Tutorial.Analytic.Tutorial02"));

            // After a restart the sequence starts again at the crafting button, because its last
            // step was not done.
            Restart("Game", 30);
            Assert.True(Highlight("Crafting").IsSelected);
            Click(Find<UIHudControlsPanel>(), "_craftingButton");
            Run(3);
            Assert.True(Highlight("Fishingrod").IsSelected);
            Assert.True(Field<InteractableSelecter>(Find<InteractableView>(), "_selecter").gameObject.activeSelf);

            // After the Craft tap the sequence is finished, so no target is highlighted after the
            // next restart.
            Resolve<AddItem>().Fire("Rope", 2); // what the rod lacks: its Craft can be tapped
            Tap(Highlight("Fishingrod").gameObject);
            Run(3);
            Tap(Highlight("Craft").gameObject); // the last step: the finger's steps are done
            Run(3);
            Restart("Game", 30);
            Assert.False(Highlight("Crafting").IsSelected);
        }

        [Fact]
        public void PauseStopsTheGameAndKeepsTheSettingsChosen()
        {
            Start("Game", 30);
            var log = Log(() =>
            {
                // Opening pause is expected to log an interstitial watched for the Pause placement
                // and to stop world time.
                Click(Find<UIHudControlsPanel>(), "_pauseButton");
                Run(2);
            });
            Assert.Contains("[Ads] Interstitial watched Pause", log);
            var pause = Find<UIPauseView>();
            Assert.True(pause.gameObject.activeInHierarchy);
            Assert.True(Resolve<WorldTimeManager>().IsPaused);

            Field<Slider>(pause, "_volume").value = 0.3f;
            Field<Slider>(pause, "_sensivity").value = 0.8f;
            Click(pause, "_vibrationOn");
            Click(pause, "_graphicsOn");
            Assert.True(Field<UISimpleButton>(pause, "_vibrationOff").gameObject.activeSelf);
            // A sensitivity slider value of 0.8 is expected to give a player sensitivity of 1.3,
            // and the same value after the restart.
            Assert.Equal(1.3f, Resolve<JoysPlayer>().Sensitivity, 3);
            var hint = Field<Text>(Find<UITextMessage>(), "_text");
            Assert.Equal("Drag the left stick to move", hint.text);
            // Each _language click switches the hint text. Three clicks leave the second language
            // chosen, and the feed label still shows it after the restart.
            Click(pause, "_language");
            Assert.Equal("Тяни левый джойстик, чтобы идти", hint.text);
            Click(pause, "_language");
            Assert.Equal("Drag the left stick to move", hint.text);
            Click(pause, "_language");
            Click(pause, "_close");
            Run(2);
            Assert.False(pause.gameObject.activeSelf);
            Assert.False(Resolve<WorldTimeManager>().IsPaused);

            // Volume, sensitivity, vibration off and graphics off are all read back from the saved
            // settings.
            Restart("Game", 30);
            var settings = Resolve<GameSettings>();
            Assert.Equal(0.3f, settings.Volume, 3);
            Assert.Equal(1.3f, Resolve<JoysPlayer>().Sensitivity, 3);
            Assert.False(settings.Vibration);
            Assert.False(settings.Graphics);
            Resolve<AddItem>().Fire("Plank", 3);
            Seconds(0.5f);
            var feed = Field<System.Collections.Generic.List<UIConsoleElementComponent>>(Find<UIConsoleView>(), "_elements");
            Assert.Contains(feed, e => e.gameObject.activeSelf && Field<Text>(e, "_label").text == "+3 Доска");
        }

        [Fact]
        public void MapSidePanelOpensTheSettings()
        {
            Start("Map", 30);
            // On the map scene the settings open in the same pause view, and after it closes the
            // Settings.All entry holds the new volume.
            Field<Button>(Find<Survival.Map.SidePanel>(), "_settings").onClick.Invoke();
            Run(2);
            var settings = Find<UIPauseView>();
            Assert.True(settings.gameObject.activeInHierarchy);
            Field<Slider>(settings, "_volume").value = 0.5f;
            Click(settings, "_close");
            Run(2);
            Assert.False(settings.gameObject.activeSelf);
            Assert.Contains("\"Volume\":0.5", Resolve<IDataService>().GetString("Settings.All"));
        }

        /// <summary>
        /// Single fails unless exactly one InteractableComponent has that uid, so each tutorial
        /// target id must be unique among the active components.
        /// </summary>
        static InteractableComponent Highlight(string uid) =>
            Object.FindObjectsOfType<InteractableComponent>().Single(c => c.ComponentUid == uid);



    }
}
