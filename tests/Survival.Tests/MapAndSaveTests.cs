/*
 * Integration tests that drive the Map and Game scenes through the GameTest base (Start, Restart,
 * Run, Seconds, Click, Walk) and check what a scene change or a new start reads back from the data
 * service. The static helpers at the top resolve services, read the saved player record stored
 * under "Player.Data", find single scene objects and press map markers by uid. Most map tests
 * first run PlayedOnce so the map opens for a player who has already been in a game. Some tests
 * change process-wide state, the TZ variable and Application.version, and put it back before they
 * end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Acme.Cloud.DataService.Interfaces;
using Containers.Controllers;
using LocalPushNotification;
using Observer;
using Other;
using Other.Enums;
using Other.ScriptableObject;
using Save.Models;
using Statistics;
using Survival.Controllers;
using Survival.Map;
using Survival.MapEvents;
using Survival.Views;
using Survival.Views.UIPanels;
using Survival.Views.UIView;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using Survival.Widgets.UI.Controll;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Survival.Tests
{
    public class MapAndSaveTests : GameTest
    {
        /// <summary>
        /// Looked up on every access rather than cached, so after a Restart it follows whatever
        /// Resolve then returns.
        /// </summary>
        static IDataService Data => Resolve<IDataService>();

        /// <summary>
        /// Read from the data service on every access, so a value kept in a local is a snapshot;
        /// two reads with frames between them show whether a save happened in between.
        /// </summary>
        static PlayerJson Saved => Data.GetObject<PlayerJson>("Player.Data");

        /// <summary>
        /// Passing true includes inactive objects, and Single throws unless exactly one instance
        /// exists, so a duplicated or missing view fails the test here.
        /// </summary>
        new static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>(true).Single();



        /// <summary>
        /// Without the true flag only active markers are searched; Single throws unless exactly one
        /// of them carries this uid.
        /// </summary>
        static void Marker(string uid) =>
            UnityEngine.Object.FindObjectsOfType<MarkerView>().Single(m => m.Uid == uid).GetComponentInChildren<UIWorldButton>().OnClick();

        /// A player who came through the map, played a game, and is back on the map.
        static void PlayedOnce()
        {
            Start("Map", 5);
            Restart("Game", 30);
            Restart("Map", 30);
        }

        /// <summary>
        /// Goes through two private fields both named "_text": first the localization component,
        /// then the Text it drives.
        /// </summary>
        static string Label(RaftLocationView raft) =>
            Field<Text>(Field<Acme.Localization.Components.TextLocalization>(raft, "_text"), "_text").text;

        /// <summary>
        /// Reads the current value of a float observer; tests compare "WorldTime" with values such
        /// as 7 * 60 = 420.
        /// </summary>
        static float Observed(string uid) => Resolve<ObserverManager>().GetObserver<float>(uid).Value;

        [Fact]
        public void AutosaveAndQuitSaveTheGameAndTheNextStartReadsItBack()
        {
            Start("Game", 30);
            Assert.Contains(Container.ResolveId<Containers.IStorage>("belt").Cells, c => !c.IsEmpty());
            Assert.Contains(Container.ResolveId<Containers.IStorage>("backpack").Cells, c => !c.IsEmpty());
            Assert.True(Find<HudPanelView>().gameObject.activeInHierarchy);
            var first = Saved.Hunger;
            // Ten seconds in, the saved hunger still equals the value read at the start; by
            // sixteen it has dropped, so an autosave ran between the two checks.
            Seconds(10);
            Assert.Equal(first, Saved.Hunger);
            Seconds(6);
            Assert.True(Saved.Hunger < first);
            Assert.Equal(15, Resolve<StatisticsManager>().GetEntry("player.gameTime").Total);
            Assert.Equal(Application.version, Data.GetString("Save.Version"));
            Assert.NotEmpty(Data.GetString("Builder.Data"));
            Assert.NotEmpty(Data.GetString("Shark.Data"));
            // Nine more seconds drain live hunger below the last saved value, so only the save
            // made when the scene is left can carry it over.
            Seconds(9);
            var hunger = Resolve<Survival.Models.PlayerStatus>().Hunger.Value;
            Assert.True(hunger < Saved.Hunger);

            Restart("Game", 5); // quitting saved what the autosave had not
            // The 0.5 tolerance allows for the hunger drained during the five frames of the
            // restart.
            Assert.Equal(hunger, Resolve<Survival.Models.PlayerStatus>().Hunger.Value, 0.5f);
            Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<Construct.Model.ConstructionInstance>().Count(c => c.Element == "ThatchFoundation"));
            // Each start of the Game scene so far counts one launch: the first Start and this
            // Restart.
            Assert.Equal(2, Resolve<StatisticsManager>().Get("player.gameLaunch"));
            Walk(new Vector3(-5f, 1.7f, 0f), 2); // the first launch's barrier went with it, though its Look step was never done
            Assert.True(Find<Movement>().IsSwimming());

            EngineLoop.Reset(); // the app quits; the next process is the host itself
            // The host program is run as a separate dotnet process on its own built assembly, with
            // the scene name and a frame count as arguments.
            var host = Process.Start(new ProcessStartInfo("dotnet", $"\"{typeof(Host.Game).Assembly.Location}\" Game 30")
                {RedirectStandardOutput = true});
            // Standard output is read to the end before WaitForExit, so a full redirected pipe
            // cannot block the child while the test waits on it.
            host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            Assert.Equal(0, host.ExitCode);
            Restart("Game", 1);
            // Four launches: the two in this process, the host's one, and the Restart just before.
            Assert.Equal(4, Resolve<StatisticsManager>().Get("player.gameLaunch")); // the host's launch counted between two of these
            // Play time from this process and from the host together must pass 25 seconds.
            Assert.True(Saved.TotalPlayerTime > 25);
        }

        [Fact]
        public void NightFallsAsTheWorldClockRunsAndTheClockIsSaved()
        {
            Start("Game", 30);
            var sun = Find<Sun>().transform;
            var lamp = Find<NightLight>().gameObject;
            var day = Resolve<ObserverManager>().GetObserver<DayState>("Day");
            // The clock opens at 420 within one unit, in the day state, with the night light
            // switched off.
            Assert.Equal(7 * 60, Observed("WorldTime"), 1f);
            Assert.Equal(DayState.Day, day.Value);
            Assert.False(lamp.activeSelf);
            // The sun's pitch is kept so the midnight check can see it has moved.
            var morning = sun.eulerAngles.x;

            Resolve<WorldTime>().TimeSpeed = 60f; // a minute of the world's day a frame second
            // From 420, five seconds at this speed reach what the variable names call noon; the
            // light, fog and ambient colour there become the baseline.
            Seconds(5);
            var light = sun.GetComponent<Light>();
            var noon = (light.intensity, RenderSettings.fogColor, RenderSettings.ambientSkyColor);
            Seconds(12); // midnight
            // Past 21 * 60 = 1260 the state is night: the lamp is on, the sun has turned, its
            // light is dimmer and both the fog and sky colours differ from noon.
            Assert.True(Observed("WorldTime") > 21 * 60);
            Assert.Equal(DayState.Night, day.Value);
            Assert.True(lamp.activeSelf);
            Assert.NotEqual(morning, sun.eulerAngles.x);
            Assert.True(light.intensity < noon.intensity);
            Assert.NotEqual(noon.fogColor, RenderSettings.fogColor);
            Assert.NotEqual(noon.ambientSkyColor, RenderSettings.ambientSkyColor);

            Restart("Game", 5);
            // A restart of the Game scene keeps the night clock, so the world time was saved.
            Assert.True(Observed("WorldTime") > 21 * 60);
            Assert.Equal(DayState.Night, Resolve<ObserverManager>().GetObserver<DayState>("Day").Value);

            Restart("Map", 30); // nothing steps the map's clock: it shows the morning
            Assert.Equal(7 * 60, Observed("WorldTime"), 1f);
        }

        [Fact]
        public void MapButtonLeavesTheRaftAfterTheTutorialAndTheRaftLocationLeadsBack()
        {
            Start("Map", 40); // a new player: the map looks at the raft
            var raft = Find<RaftLocationView>();
            // A new player sees the new-game label on the raft location.
            Assert.Equal("Start a new game", Label(raft));
            Field<UIWorldButton>(raft, "_button").OnClick();
            Run(2);
            Assert.Equal("Game", Scene);
            var hud = Find<UIHudControlsPanel>();
            // The save manager of the raft being left is kept, so the end of the test can check it
            // was unhooked from the quit handler.
            var left = Resolve<SaveGameManager>();
            // Before the tutorial is done the map button leaves the player in the Game scene.
            Click(hud, "_mapButton");
            Run(2);
            Assert.Equal("Game", Scene);

            // Setting the flag on the live player is enough: the next check shows leaving for the
            // map saved it.
            Resolve<SaveGameManager>().GetPlayer().IsDoneTutorial = true;
            Click(hud, "_mapButton");
            Run(2);
            Assert.Equal("Map", Scene);
            Assert.True(Saved.IsDoneTutorial);

            Marker("Raft");
            // Forty frames let the camera reach the raft before its label is read again.
            Run(40);
            raft = Find<RaftLocationView>();
            Assert.Equal("Resume", Label(raft));
            Field<UIWorldButton>(raft, "_button").OnClick();
            Run(2);
            Assert.Equal("Game", Scene);
            Assert.False(Resolve<PlayerManager>().IsNewPlayer);
            // Reads the installer's private static OnQuit delegate by reflection; null is passed
            // to GetValue because the field is static.
            var quit = (Action)typeof(Installers.SurvivalInstaller).GetField("OnQuit", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.DoesNotContain(left, quit.GetInvocationList().Select(d => d.Target)); // the left raft's save no longer runs when the app quits
        }

        [Fact]
        public void DraggingPansTheMapAndTappingALocationBringsTheCameraToIt()
        {
            PlayedOnce();
            // The dummy's position is what the test reads as where the map view stands.
            var dummy = Resolve<Dummy>().transform;
            var start = dummy.position;
            var pan = Find<CameraPanel>().GetComponent<UITouchpad>();
            // One drag event of 20 pixels to the right, then ten frames, then the drag ends; the
            // view must have moved more than one unit along x.
            pan.OnDrag(new PointerEventData(null) {delta = new Vector2(20, 0)});
            Run(10);
            pan.OnEndDrag(null);
            Run(2);
            Assert.True(dummy.position.x > start.x + 1);

            Marker("House");
            Run(40);
            // After forty frames the position must equal the house location's exactly, so the move
            // ends on the location rather than near it.
            Assert.Equal(Find<HouseLocationView>().GetPosition(), dummy.position);
        }

        [Fact]
        public void ExpeditionCostsDublonsAndPaysItsRewardsDoubledByTheVideo()
        {
            PlayedOnce();
            Marker("Islands");
            Run(40);
            var panel = Find<EventPanel>();
            var player = Resolve<PlayerManager>().GetPlayerJson();
            var events = Resolve<MapEventsManager>();
            var expedition = events.GetEvent("Islands");
            // A player from PlayedOnce holds 100 dublons; starting the expedition takes its price
            // at once.
            Assert.Equal(100, player.Dublon);
            Click(panel, "_action");
            Assert.True(expedition.IsStart);
            Assert.Equal(100 - expedition.DublonPrice, player.Dublon);

            // EndTime counts seconds from default(DateTime), the same base the push test reads it
            // back with; setting it to now makes the expedition due.
            expedition.EndTime = (long)(DateTime.Now - default(DateTime)).TotalSeconds; // the expedition's minutes pass
            Run(40);
            var backpack = Resolve<StackContainer>();
            // Per reward, the quantity already in the backpack, so the gain can be told apart from
            // items the player had.
            var before = expedition.Rewards.Select(r => backpack.Storage.Cells.Where(c => c.Thing != null && c.Thing.Is(r)).Sum(c => c.Quantity)).ToArray();
            Click(panel, "_getReward");
            Run(5);
            var window = Find<UIRewardView>();
            Assert.True(window.gameObject.activeSelf);
            var cells = Field<UIIslandRewardCell[]>(window, "_rewards");
            // The counts shown in the reward window before doubling; after the double button every
            // count must be twice as large and the window closed.
            var shown = cells.Select(c => int.Parse(Field<Text>(c, "_count").text)).ToArray();
            Click(window, "_double");
            Run(5);
            Assert.False(window.gameObject.activeSelf);
            var doubled = cells.Select(c => int.Parse(Field<Text>(c, "_count").text)).ToArray();
            Assert.Equal(shown.Select(a => a * 2), doubled);
            // Three rewards are checked; each backpack total must grow by exactly the doubled
            // count.
            for (var i = 0; i < 3; i++)
                Assert.Equal(before[i] + doubled[i],
                    backpack.Storage.Cells.Where(c => c.Thing != null && c.Thing.Is(expedition.Rewards[i])).Sum(c => c.Quantity));

            // After collecting, a restart finds the expedition no longer running and the dublons
            // still spent.
            Restart("Map", 30);
            Assert.False(Resolve<MapEventsManager>().GetEvent("Islands").IsStart);
            Assert.Equal(100 - expedition.DublonPrice, Resolve<PlayerManager>().GetPlayerJson().Dublon);
        }

        [Fact]
        public void ExpeditionNeedsEnoughDublonsAndOnlyOneRunsAtATime()
        {
            PlayedOnce();
            Marker("Islands");
            Run(40);
            var panel = Find<EventPanel>();
            var player = Resolve<PlayerManager>().GetPlayerJson();
            // With 1 dublon the start is refused and the balance stays at 1.
            player.Dublon = 1;
            Click(panel, "_action");
            Assert.False(Resolve<MapEventsManager>().IsEventStarted());
            Assert.Equal(1, player.Dublon);

            player.Dublon = 100;
            Click(panel, "_action");
            Assert.True(Resolve<MapEventsManager>().GetEvent("Islands").IsStart);
            // Once started, the panel shows its timer.
            Assert.True(Field<GameObject>(panel, "_timer").activeSelf);

            Restart("Map", 30);
            // Required reads {20, 20} again after the restart.
            Assert.Equal(new[] {20, 20}, Resolve<MapEventsManager>().GetEvent("Islands").Required); // the expedition's hunger and thirst came back
            // Removes two entries from index 2 of the Temple's reward settings, leaving fewer
            // items than its three rewards; the Temple's rewards then draw only from Scrap and
            // Stone.
            Resolve<LocationEventsSetting>().Get("Temple").Reward.RemoveRange(2, 2); // two items for the three rewards
            Marker("Temple");
            Run(40);
            panel = Find<EventPanel>();
            // While the Islands expedition runs the Temple panel shows as closed and hides its
            // action button.
            Assert.True(Field<GameObject>(panel, "_closed").activeSelf);
            Assert.False(Field<UISimpleButton>(panel, "_action").gameObject.activeSelf);
            Assert.True(Resolve<MapEventsManager>().GetEvent("Islands").IsStart);
            Assert.Equal(new[] {"Scrap", "Stone"}, Resolve<MapEventsManager>().GetEvent("Temple").Rewards.Distinct().OrderBy(r => r));
        }

        [Fact]
        public void PushesAreCancelledAndScheduledUnderTheirIds()
        {
            PlayedOnce();
            var settings = Resolve<LocalPushManager.Settings>();
            // A time is prime when its hour lies between MinHour and MaxHour, both ends included.
            bool Prime(DateTime t) => t.Hour >= settings.MinHour && t.Hour <= settings.MaxHour;
            var first = DateTime.UtcNow.AddHours(settings.FirstPushTime);
            // Hours to add to UTC so the first push falls at local hour 3 if it is prime in UTC,
            // else at 15; for UTC hour 10 that is (3 - 10 + 36) % 24 - 12 = -7, giving local hour
            // 3; the result always lies in -12 to 11.
            var shift = ((Prime(first) ? 3 : 15) - first.Hour + 36) % 24 - 12; // the player's clock puts the first push on the other side of the prime time than UTC does
            var zone = Environment.GetEnvironmentVariable("TZ");
            // Etc/GMT zone names carry the opposite sign, so a positive shift is written with a
            // minus.
            Environment.SetEnvironmentVariable("TZ", $"Etc/GMT{(shift > 0 ? "-" : "+")}{Math.Abs(shift)}");
            // Clears the cached local zone so DateTime.Now uses the new TZ.
            TimeZoneInfo.ClearCachedData();
            EventData expedition = null;
            // Captured under the shifted zone, so the expected list below judges prime hours by
            // the player's clock.
            var now = DateTime.Now;
            var log = Log(() =>
            {
                Restart("Map", 30);
                Marker("Islands");
                Run(40);
                Click(Find<EventPanel>(), "_action");
                expedition = Resolve<MapEventsManager>().GetEvent("Islands");
            });
            // Each bridge line is "[AndroidBridge] Name id,...": the 16-character prefix is
            // dropped, then the call name and the first comma-separated number are kept.
            var calls = log.Split('\n').Where(l => l.StartsWith("[AndroidBridge] "))
                .Select(l => l.Substring(16).Split(' ', 2)).Select(c => (c[0], int.Parse(c[1].Split(',')[0]))).ToList();
            // Minutes left until the expedition ends, worked out while the shifted zone is still
            // in force.
            var minutes = (int)(new DateTime().AddSeconds(expedition.EndTime) - DateTime.Now).TotalMinutes;
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();

            Assert.All(calls, c => Assert.InRange(c.Item2, 201, 206));
            var expected = Enumerable.Range(201, 6).Select(id => ("StopPush", id)).ToList();
            // Expected order: stops for ids 201 to 206, then the two timed pushes when their local
            // hour is prime, then a stop and, if its end is prime, a start for the expedition's
            // 203.
            if (Prime(now.AddHours(settings.FirstPushTime))) expected.Add(("StartPushInTime", 201));
            if (Prime(now.AddHours(settings.SecondPushTime))) expected.Add(("StartPushInTime", 202));
            expected.Add(("StopPush", 203));
            if (Prime(now.AddMinutes(minutes))) expected.Add(("StartPush", 203));
            Assert.Equal(expected, calls);
            // The expedition lasts between 4 and 15 minutes.
            Assert.InRange(minutes, 4, 15);
        }

        [Fact]
        public void WhatsNewOpensOnTheMapAfterAnUpdate()
        {
            Start("Map", 30);
            // On the first start of the map no update announcement exists.
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<UIUpdatesAnnounceView>());
            Restart("Game", 30);
            // The version is shared by the whole process, so it is put back in the finally block
            // even when an assertion fails.
            var version = Application.version;
            try
            {
                Application.version = "1.1.0";
                Restart("Map", 30);
                var window = Find<UIUpdatesAnnounceView>();
                Assert.True(window.gameObject.activeSelf);
                // The version shown is stored under "Version"; the last restart of the map finds
                // it there and opens no announcement.
                Assert.Equal("1.1.0", Data.GetString("Version"));
                var log = Log(() => Click(window, "_more"));
                Assert.Contains("OpenURL https://www.facebook.com/com.example.game", log);
                // The link button must log neither an exception nor an error.
                Assert.DoesNotContain("[Exception]", log);
                Assert.DoesNotContain("[Error]", log);
                Click(window, "_close");
                Run(2);
                Assert.False(window.gameObject.activeSelf);
                Assert.True(Find<MapView>().gameObject.activeSelf);
                // the map's social button opens the same address
                Assert.Contains("OpenURL https://www.facebook.com/com.example.game",
                    Log(() => Field<Button>(Field<Transform>(Find<SidePanel>(), "_container").GetComponentInChildren<SocialButton>(), "_button").onClick.Invoke()));

                Restart("Map", 30);
                Assert.Empty(UnityEngine.Object.FindObjectsOfType<UIUpdatesAnnounceView>());
            }
            finally
            {
                Application.version = version;
            }
        }
    }
}
