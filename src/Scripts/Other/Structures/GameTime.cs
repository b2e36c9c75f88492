/*
 * Wraps a clock value and its whole-unit remainder modulo 1440.
 */
using System;

namespace Other.Structures
{
    public struct GameTime
    {
        public float Now { get; private set; }
        public long TotalMinutesInThisDay { get; private set; }

        public GameTime(float now)
        {
            this = new GameTime();
            Now = now;
            // e.g. now 3000.7: (long)3000.7 = 3000, floor(3000.7 / 1440) = 2, so 3000 - 2880 =
            // 120.
            TotalMinutesInThisDay = (long) now - 1440 * (long) Math.Floor(now / 1440d);
        }
    }
}
