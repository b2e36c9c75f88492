/*
 * Picks localized notification texts and schedules them only when the delivery time falls within a
 * configured hour window. Each Create method checks the window, builds a key of the form
 * LocalPush.<index> and sends it through LocalPushController with an empty title. Pushes outside
 * the window are silently dropped.
 */
using Acme.Localization.Interfaces;
using System;
using UnityEngine;
using Zenject;

namespace LocalPushNotification
{
	public class LocalPushManager
    {
        /// <summary>
        /// Inspector-edited values: MinHour and MaxHour bound the inclusive window, and PushCount
        /// bounds the random text index.
        /// </summary>
        [Serializable]
        public class Settings
        {
            [Header("Прайм-тайм")]
            [SerializeField]
            public int MaxHour;
            [SerializeField]
            public int MinHour;

            [Header("Количество случайных пушей")]
            [SerializeField]
            public int PushCount;

            [Header("Индекс пуша для путешествия на остров")]
            [SerializeField]
            public int JourneyPushIndex;

            [Header("Время отправки 1 и 2 пуша")]
            [SerializeField]
            public int FirstPushTime;
            [SerializeField]
            public int SecondPushTime;
        }

        [SerializeField]
		private readonly ILocalization _localizatioin;

		[SerializeField]
		private readonly LocalPushController _controller;

		[SerializeField]
		private readonly Settings _settings;

		[Inject]
		public LocalPushManager(ILocalization localizatioin, LocalPushController controller, Settings settings)
		{
			_localizatioin = localizatioin;
			_controller = controller;
			_settings = settings;
		}

        public void CreatePushByIndex(LocalPushIDs id, int pushIndex, long delay)
        {
            if (CheckPrimeTime(delay))
            {
                _controller.SendPush(id, string.Empty, _localizatioin.Get("LocalPush." + pushIndex), delay);
            }
        }

        /// <summary>
        /// A fresh Random on each call picks an index in [0, PushCount); with PushCount 3 the key
        /// is LocalPush.0, LocalPush.1 or LocalPush.2.
        /// </summary>
        public void CreateRandomPush(LocalPushIDs id, long delay)
		{
			if (CheckPrimeTime(delay))
			{
				System.Random random = new System.Random();
				int index = random.Next(_settings.PushCount);
				_controller.SendPush(id, string.Empty, _localizatioin.Get("LocalPush." + index), delay);
			}
		}

        public void CreateRandomPushInHour(LocalPushIDs id, int hour)
        {
            if (CheckPrimeTimeInHour(hour))
            {
                System.Random random = new System.Random();
                int index = random.Next(_settings.PushCount);
                _controller.SendPushInHour(id, string.Empty, _localizatioin.Get("LocalPush." + index), hour);
            }
        }

		public void CancelPush(LocalPushIDs id)
		{
			_controller.CancelPush(id);
		}

        public void CancelAllPush()
        {
            _controller.CancelAllPush();
        }

        /// <summary>
        /// Delay is read as minutes from the local current time. With MinHour 10 and MaxHour 21 at
        /// 20:30, a delay of 90 lands at 22:00 and fails. A window with MinHour above MaxHour
        /// accepts no hour.
        /// </summary>
        private bool CheckPrimeTime(long delay)
        {
            DateTime now = DateTime.Now;
			now = now.AddMinutes(delay);
			return now.Hour <= _settings.MaxHour & now.Hour >= _settings.MinHour;
        }

        /// <summary>
        /// Same window test, shifting the current time by whole hours instead of minutes.
        /// </summary>
        private bool CheckPrimeTimeInHour(int hour)
        {
            DateTime now = DateTime.Now;
            now = now.AddHours(hour);
            return now.Hour <= _settings.MaxHour & now.Hour >= _settings.MinHour;
        }
    }
}
