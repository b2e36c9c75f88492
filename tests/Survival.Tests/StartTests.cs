/*
 * Smoke tests: starting the splash scene is expected to end on the map, and starting the map and
 * then the game inside one log capture must log no exception or error line.
 */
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
    }
}
