/*
 * ILocalPush implementation whose methods schedule and cancel nothing. SendRepeatPush only writes
 * an error to the Unity log, and Initialize, required by Zenject's IInitializable, does nothing.
 */
using Zenject;
using UnityEngine;

namespace LocalPushNotification
{
    public class LocalPushIOSPovider : ILocalPush, IInitializable
    {
        public void SendPush(LocalPushIDs id, string title, string message, long delay)
        {
        }

        public void SendRepeatPush(LocalPushIDs id, string title, string message, long startDelay, long repeatDelay)
        {
            Debug.LogError("This method is not implemented. We are deeply sorry... Sorry...");
        }

        public void SendPushInHour(LocalPushIDs id, string title, string message, int hour)
        {
        }

        public void CancelPush(LocalPushIDs id)
        {
        }

        public void CancelAllPush()
        {
        }

        public void Initialize()
        {
        }
    }
}
