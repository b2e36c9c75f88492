using System.Diagnostics;
using System.Linq;
using Acme.Cloud.DataService.Interfaces;
using Save.Models;
using Construct.Model;
using Containers;
using Survival.Models;
using Survival.Views;
using Xunit;

namespace Survival.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void SplashLeadsToTheMap()
        {
            Start("Splash", 30);
            Assert.Equal("Map", Scene);
        }

        [Fact]
        public void MapAndGameStartFromTheirDataWithoutAnErrorInTheLog()
        {
            var log = Log(() =>
            {
                Start("Map", 60);
                Start("Game", 60);
            });
            Assert.DoesNotContain("[Exception]", log);
            Assert.DoesNotContain("[Error]", log);
        }

        [Fact]
        public void NewPlayerStartsOnTheRaftAndTheNextProcessFindsIt()
        {
            Start("Game", 30);
            Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<ConstructionInstance>().Count(c => c.Element == "ThatchFoundation"));
            Assert.Contains(Container.ResolveId<IStorage>("belt").Cells, c => !c.IsEmpty());
            Assert.Contains(Container.ResolveId<IStorage>("backpack").Cells, c => !c.IsEmpty());
            Assert.True(UnityEngine.Object.FindObjectOfType<HudPanelView>().gameObject.activeInHierarchy);
            var hunger = Resolve<PlayerStatus>().Hunger;
            var before = hunger.Value;
            Seconds(120);
            Assert.True(hunger.Value < before);

            UnityEngine.EngineLoop.Reset(); // the app quits

            var host = Process.Start(new ProcessStartInfo("dotnet", $"\"{typeof(Host.Game).Assembly.Location}\" Game 30")
                {RedirectStandardOutput = true});
            host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            Assert.Equal(0, host.ExitCode);
            Restart("Game", 1);
            var player = Resolve<IDataService>().GetObject<PlayerJson>("Player.Data");
            Assert.True(player.TotalPlayerTime > 120);
            Assert.True(player.Hunger < before);
        }
    }
}
