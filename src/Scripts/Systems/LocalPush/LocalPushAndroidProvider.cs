/*
 * Schedules and cancels local notifications on Android by invoking static methods of a Java class
 * through AndroidBridge. Each push's id is passed as an int.
 */
using Zenject;
using UnityEngine;
using Acme;

namespace LocalPushNotification
{
    public class LocalPushAndroidProvider : ILocalPush
    {
        /// <summary>
        /// Number of consecutive ids that CancelAllPush stops.
        /// </summary>
        private const int ID_COUNT = 6;

        private readonly AndroidBridge _bridge;

        [Inject]
        public LocalPushAndroidProvider()
        {
            _bridge = new AndroidBridge(new AndroidJavaClass("com.acme.push.local.PushManager"));
        }

        public void SendPush(LocalPushIDs id, string title, string message, long delay)
        {
            _bridge.InvokeStatic("StartPush", (int)id, delay, title, message);
        }

        public void SendRepeatPush(LocalPushIDs id, string title, string message, long startDelay,
            long repeatDelay)
        {
            _bridge.InvokeStatic("StartRepeatPush", (int)id, startDelay, repeatDelay, title, message);
        }

        public void SendPushInHour(LocalPushIDs id, string title, string message, int hour)
        {
            _bridge.InvokeStatic("StartPushInTime", (int)id, hour, title, message);
        }

        public void CancelPush(LocalPushIDs id)
        {
            _bridge.InvokeStatic("StopPush", (int)id);
        }

        /// <summary>
        /// Stops ids First through First + 5: i = 1 gives First, and i = 6 gives First + 5.
        /// </summary>
        public void CancelAllPush()
        {
            for (int i = 1; i <= ID_COUNT; i++)
            {
                _bridge.InvokeStatic("StopPush", (int)LocalPushIDs.First + i - 1);
            }
        }
    }
}
