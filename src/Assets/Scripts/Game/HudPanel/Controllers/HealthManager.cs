/*
 * Drives the HUD status bar for hunger and thirst and lets the player restore either stat by
 * watching a rewarded video. Step redraws the bar from PlayerStatus and preloads a video once
 * either stat drops below the preload threshold. A restore button press from the view stores the
 * chosen Status in _currentStatus and shows the video. The completion callback later raises that
 * same Status and logs an analytics event. Listen and Unlisten also start and stop StatusManager,
 * so they come in pairs.
 */
namespace Survival.Windows.Panels
{
    using Acme.Advertising;
    using Acme.Advertising.Enums;
    using Acme.Analytics;
    using Acme.Gui.Interfaces;
    using Widgets.UI.Button;
    using Models;
    using Signals;
    using Spreadsheets.Stepables;
    using Views.Panels;
    using Widgets.Enums;
    using Widgets.UI.Controll;

    public class HealthManager : IHud, IStepable, IPanel
    {
        private readonly UIHudStatusBar _view;
        private readonly PlayerStatus _statusPlayer;
        private readonly PaidAdvertise _advertise;
        private readonly AnalyticsManager _analytics;
        private readonly StatusSignals _statusSignals;
        private readonly StatusManager _statusManager;

        private RestoringType _restoringType;
        /// <summary>
        /// Fraction of maximum below which a video is preloaded; 69 of 100 gives 0.69 and triggers
        /// it, 70 of 100 gives exactly 0.7 and does not.
        /// </summary>
        private float _preloadPercent = 0.7f;
        private float _showButtonPercent = 0.5f;
        /// <summary>
        /// Fraction of maximum added by a completed video, capped at full; see OnCompleteVideo.
        /// </summary>
        private float _restoringPercent = 0.5f;

        /// <summary>
        /// Set by the first preload in Step and never cleared in this class, so Step preloads at
        /// most once per instance.
        /// </summary>
        private bool _preloaded;
        private float _currentHungre;
        private float _currentThirst;
        private Status _currentStatus;
        private bool _showVideo;

        public HealthManager(
            UIHudStatusBar view,
            PlayerStatus statusPlayer,
            PaidAdvertise advertise,
            AnalyticsManager analytics,
            StatusSignals statusSignals,
            StatusManager statusManager)
        {
            _view = view;
            _statusPlayer = statusPlayer;
            _advertise = advertise;
            _analytics = analytics;
            _statusSignals = statusSignals;
            _statusManager = statusManager;
        }

        public string Uid => "Health";

        public void Attach(UnityEngine.Transform parent)
        {
            _view.Attach(parent);
        }

        public void Detach()
        {
            _view.Detach();
        }

        public void Listen()
        {
            _view.Listen(OnRestoringButton);
            _statusManager.Listen();
        }

        public void Unlisten()
        {
            _view.Unlisten();
            _statusManager.Unlisten();
        }

        public bool IsPaused => !_view.gameObject.activeInHierarchy;

        public void Step()
        {


            _view.Refresh(_statusPlayer);
            // The float cast keeps the ratio fractional, for example 35 of 100 gives 0.35.
            _currentHungre = (float)_statusPlayer.Hunger.Value / _statusPlayer.Hunger.Maximum;
            if (_currentHungre < _preloadPercent && !_preloaded)
            {
                _advertise.Preload(Advertise.Video); //Video
                _preloaded = true;
            }

            _currentThirst = (float)_statusPlayer.Thirst.Value / _statusPlayer.Thirst.Maximum;
            // Thirst shares the same _preloaded flag, so whichever stat drops first triggers the
            // single preload.
            if (_currentThirst < _preloadPercent && !_preloaded)
            {
                _advertise.Preload(Advertise.Video); //Video
                _preloaded = true;
            }
        }



        /// <summary>
        /// The stat is stored before the video starts because the completion callback reads
        /// _currentStatus, not the kind; a second press before completion retargets the restore.
        /// </summary>
        private void OnRestoringButton(RestoringType kind, UISimpleButton button)
        {
            switch (kind)
            {
                case RestoringType.Hunger:
                    _currentStatus = _statusPlayer.Hunger;
                    OnWatch(kind, button);
                    break;
                case RestoringType.Thirst:
                    _currentStatus = _statusPlayer.Thirst;
                    OnWatch(kind, button);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(kind), kind, null);
            }
        }



        private void OnWatch(RestoringType type, UISimpleButton button)
        {
            // Show returns an immediate result and later reports the final outcome through the
            // callback; only the immediate result drives the switch below.
            var result = _advertise.Show(Advertise.Video, r =>
            {
                OnCompleteVideo(r, button);
            });
            UnityEngine.Debug.Log("[Restore] Result: " + result);

            switch (result)
            {
                case AdvertiseResult.Completed:
                    break;
                case AdvertiseResult.Failed:
                    break;
                case AdvertiseResult.Other:
                    _advertise.Preload(Advertise.Video);
                    if (UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable)
                    {
                    }
                    break;
                default:
                    // Any result not listed locks the pressed stat's restore button in the view.
                    ButtonLocked(type);
                    break;
            }
        }

        private void OnCompleteVideo(AdvertiseResult result, UISimpleButton button)
        {
            if (result == AdvertiseResult.Completed)
            {
                // Adds _restoringPercent of maximum and caps at maximum. With Maximum 100 and
                // Value 30, min(0.3 + 0.5, 1) = 0.8 gives 80. With Value 70, the sum 1.2 caps to 1
                // and gives 100. The int cast truncates.
                _currentStatus.SetValue((int)(_currentStatus.Maximum * UnityEngine.Mathf.Min((float)_currentStatus.Value / _currentStatus.Maximum + _restoringPercent, 1)));
                // Logged only for completed videos, tagged with the restored Status's Uid.
                _analytics.Event("player.status.restore", new System.Collections.Generic.Dictionary<string, object>
                {
                    {"restoretype",_currentStatus.Uid },
                });
            }
        }


        private void ButtonLocked(RestoringType type)
        {
            switch (type)
            {
                case RestoringType.Hunger:
                    _view.HungerRestoringLocked();
                    break;
                case RestoringType.Thirst:
                    _view.ThirstRestoringLocked();
                    break;
            }
        }
    }

}
