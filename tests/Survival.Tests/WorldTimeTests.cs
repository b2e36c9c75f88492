using Other.Structures;
using Xunit;

namespace Survival.Tests
{
    public class WorldTimeTests
    {
        [Fact]
        public void GameTimeCountsMinutesFromTheStartOfTheDay()
        {
            Assert.Equal(60, new GameTime(1440 * 3 + 60).TotalMinutesInThisDay);
        }
    }
}
