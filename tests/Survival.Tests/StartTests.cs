using System.Linq;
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
        public void NewPlayerStartsOnTheRaftAndIsFoundOnTheNextStart()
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

            Restart("Game", 30);
            Assert.Equal("Game", Scene);
            Assert.False(Resolve<Survival.Controllers.PlayerManager>().IsNewPlayer);
            Assert.True(Resolve<PlayerStatus>().Hunger.Value < before);
        }
    }
}
