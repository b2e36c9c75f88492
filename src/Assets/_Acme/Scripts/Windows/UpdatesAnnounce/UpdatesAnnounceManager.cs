/*
 * An update announcement window. Listen fills the view with a localized version label, a header
 * and content formatted with the application version, wires the close and more buttons and records
 * the open time. Closing reports how long the window was open and fires back; More opens the URL
 * of the first configured social network and logs the click.
 */
namespace Survival.Windows {
    using System;
    using System.Collections.Generic;

    using Acme.Analytics;
    using Acme.Gui.Abstractions;
    using Acme.Gui.Signals;
    using Acme.Localization.Controllers;
    using Map;
    using Other;
    using Survival.Views;

    using UnityEngine;

    public class UpdatesAnnounceManager : AbstractWindowManager {
        private readonly UIUpdatesAnnounceView _view;
        private readonly OnBack _onBack;
        private readonly LocalizationManager _localization;
        private readonly AnalyticsManager _analytics;
        private readonly SidePanelManager.Settings _settings;
        private DateTime _openTime;

        public UpdatesAnnounceManager(UIUpdatesAnnounceView view, OnBack onBack, 
            LocalizationManager localization, AnalyticsManager analytics, SidePanelManager.Settings settings) : base(view) {
            _view = view;
            _onBack = onBack;
            _localization = localization;
            _analytics = analytics;
            _settings = settings;
        }

        public override void Listen() {
            var version = _localization.Get("GameOver", "Version");
            var header = _localization.Get("UpdatesAnnounce", "Header");
            // The {0} placeholder in the Content string receives Application.version.
            var content = string.Format(_localization.Get("UpdatesAnnounce", "Content"), Application.version);
            
            _view.Set(version, header, content);
            _view.Listen(OnClose, OnMore);

            _openTime = DateTime.Now;
        }

        private void OnClose() {
            var time = TimeManager.RoundTime((DateTime.Now - _openTime).TotalSeconds);

            var parameters = new Dictionary<string, object> {
                { "Time", time }
            };

            _analytics.Event("window.look.Announce", parameters);
            
            _onBack.Fire();
        }

        private void OnMore() {
            var networks = _localization.Get("Social.Networks");
            // A comma-separated list with empty entries dropped, so "a,,b" yields a and b; only
            // the first id is used.
            var socials = networks.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
            // The localized list must be non-empty, and its first id must match a configured
            // social button.
            var url = _settings.SocialButtons.Find(f => f.Id == socials[0]).Url;

            var parameters = new Dictionary<string, object> {
                { "url", url }
            };

            // The click is logged before the URL opens.
            _analytics.Event("social.click", parameters);

            Application.OpenURL(url);
        }
    }
}
