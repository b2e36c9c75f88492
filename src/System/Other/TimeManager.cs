/*
 * Measures the seconds between static OpenWindow and CloseWindow calls and reports them as the
 * smallest bucket in Time that is strictly greater: 12.3 seconds gives "15", exactly 5 gives "10",
 * and 1200 or more gives "NaN".
 */
using System;

namespace Other
{
    public class TimeManager
    {
        private static readonly int[] Time = {5, 10, 15, 30, 60, 120, 600, 1200};

        private static DateTime _openTime;

        public static void OpenWindow()
        {
            _openTime = DateTime.Now;
        }

        public static string CloseWindow()
        {
            return RoundTime((DateTime.Now - _openTime).TotalSeconds);
        }

        public static string RoundTime(double second)
        {
            string result = "NaN";
            foreach (var time in Time)
            {
                if (time > second)
                {
                    result = time.ToString();
                    break;
                }
            }
            return result;
        }
    }
}
