using System;
using System.Reflection;
using Survival.Ai;
using Xunit;

namespace Survival.Tests
{
    public class Explore : GameTest
    {
        static object F(object o, string n) => o.GetType().GetField(n, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        [Fact]
        public void Shark()
        {
            Start("Game", 30);
            Resolve<Statistics.Signals.StatisticsInc>().Fire("craft.item.WoodenSpear");
            var shark = Resolve<Shark>();
            for (int i = 0; i < 120; i++)
            {
                Seconds(1);
                Console.WriteLine($"t={UnityEngine.Time.time:0} pos={shark.transform.position} speed={F(shark,"_actualSpeed")} event={F(shark,"_event")} action={F(shark,"_action")} elem={F(shark,"_currentElement")} timer={F(shark,"_destroyTimer")} target={F(shark,"_target")}");
            }
        }
    }
}
