/*
 * A pause window controller. Show fires the pause signal, fills the view from the current
 * settings, then shows the pause ad and a top banner; Hide removes the banner and preloads the
 * next pause ad. Listen records the open time and wires view callbacks that change settings
 * immediately. Closing reports the time spent to analytics, saves the settings, unpauses and fires
 * back.
 */
namespace Survival.Windows {
    using Acme.Advertising;
    using Acme.Advertising.Enums;
    using Acme.Analytics;
    using Acme.Gui.Abstractions;
    using Acme.Gui.Signals;
    using Acme.Localization.Controllers;
    using Other;
    using Setting.Models;
    using Survival.Signals;
    using Survival.Views;

    using System;
    using System.Collections.Generic;

    using DG.Tweening;

    public class PauseManager : AbstractWindowManager {
        private readonly UIPauseView _view;
        private readonly OnBack _onBack;
        private readonly GameSettings _settings;
        private readonly LocalizationManager _localization;
        private readonly Pause _onPause;
        private readonly AnalyticsManager _analytics;
        private readonly BannerController _banner;
        private readonly RegularAdvertise _advertise;
        private int _openCount;
        private DateTime _openTime;
        private Tween _bannerWait;

        public PauseManager(UIPauseView view, OnBack onBack, GameSettings settings, LocalizationManager localization,
            Pause onPause, AnalyticsManager analytics, BannerController banner, RegularAdvertise advertise) : base(view) {
            _view = view;
            _onBack = onBack;
            _settings = settings;
            _localization = localization;
            _onPause = onPause;
            _analytics = analytics;
            _banner = banner;
            _advertise = advertise;
        }

        public override void Show() {
            _openCount++;
            _onPause.Fire(true);
            _view.SetVibration(_settings.Vibration);
            _view.SetGraphics(_settings.Graphics);
            // The view's slider is shifted by 0.5 from the stored value, so a stored sensitivity
            // of 1.0 shows as 0.5; OnSensitivity reverses the shift.
            _view.SetSensivity(_settings.Sensitivity - 0.5f);
            _view.SetVolume(_settings.Volume);
            
            base.Show();

            _advertise.Show(Advertise.Pause);
            _banner.Show(BannerPosition.Top);
        }

        public override void Hide(Action onComplete) {
            _banner.Hide();
            _advertise.Preload(Advertise.Pause);
            base.Hide(onComplete);
        }

        public override void Listen() {
            // The open time is taken when callbacks are wired, and OnClose measures from it.
            _openTime = DateTime.Now;
            _view.Listen(OnClose, OnVolume, OnSensitivity, OnLanguage, OnVibrate, OnGraphics);
        }

        private void OnGraphics() {
            // SetGraphics returns the new value, which is echoed back to the view; vibration
            // follows the same pattern.
            _view.SetGraphics(_settings.SetGraphics());
        }

        private void OnVibrate() {
            _view.SetVibration(_settings.SetVibration());
        }

        private void OnClose() {
            // The elapsed seconds are rounded by TimeManager before being reported.
            var time = TimeManager.RoundTime((DateTime.Now - _openTime).TotalSeconds);

            var parameters = new Dictionary<string, object> {
                { "Time", time }
            };

            _analytics.Event("window.look.pause", parameters);

            // Settings are saved before the unpause and back signals fire.
            _settings.Save();
            _onPause.Fire(false);
            _onBack.Fire();
        }

        private void OnLanguage() {
            _settings.NextLanguage();
        }

        private void OnSensitivity(float value) {
            // Inverse of the shift in Show: a slider value of 0 stores 0.5.
            _settings.Sensitivity = value + 0.5f;
        }

        private void OnVolume(float value) {
            _settings.Volume = value;
        }
    }
}
