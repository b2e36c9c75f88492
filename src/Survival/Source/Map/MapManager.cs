/*
 * Runs the map window: each time it is shown, it attaches the side, camera and event panels to the
 * map view and shows a bottom banner, and Listen wires the zoom signals. A ZoomIn signal moves the
 * camera to a location, hides the markers and opens the event panel for that location's uid, and
 * ZoomOut reverses these steps. The zoomed location stays in _active between calls, so a later
 * Listen zooms straight back into it. Construction also cancels local pushes and queues two new
 * ones.
 */
using System;
using System.Linq;
using Acme.Advertising;
using Acme.Analytics;
using Acme.Cloud.DataService.Interfaces;
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Acme.Joys;
using LocalPushNotification;
using Survival.Controllers;
using Survival.Models;
using Statistics;
using UnityEngine;
using Zenject;

namespace Survival.Map
{
    public class MapManager : AbstractWindowManager,  IDisposable, IOpen<string>
    {
        private readonly MapView _view;
        private readonly AnalyticsManager _analytics;
        private readonly MapSignals.LookAt _lookAt;
        private readonly BannerController _banner;
        private readonly EventPanelManager _eventPanel;
        private readonly SidePanelManager _sidePanel;
        private readonly MapCameraManager _cameraManager;
        private readonly AnnounceManager _announce;
        private readonly MarkerManager _locations;
        private readonly MapSignals.ZoomIn _zoomIn;
        private readonly MapSignals.ZoomOut _zoomOut;
        private readonly PlayerManager _playerManager;
        private readonly JoysPlayer _joys;
        /// <summary>
        /// Location currently zoomed into, or null while the map is zoomed out.
        /// </summary>
        private ILocation _active;
        private readonly IDataService _service;

        private readonly StatisticsManager _statistics;
        
        private readonly LocalPushManager _localPushManager;
        private readonly LocalPushManager.Settings _localPushSettings;

        public MapManager(
            StatisticsManager statistics,
            MapView view, 
            BannerController banner, 
            AnalyticsManager analytics, 
            MapSignals.LookAt lookAt,
            MapSignals.ZoomIn zoomIn,
            MapSignals.ZoomOut zoomOut,
            MarkerManager locations,
            PlayerManager playerManager,
            IDataService service,
            EventPanelManager eventPanel,
            SidePanelManager sidePanel, 
            MapCameraManager cameraManager, 
            AnnounceManager announce,
            LocalPushManager localPushManager,
            LocalPushManager.Settings localPushSettings)
            : base(view)
        {
            _statistics = statistics;
            _view = view;
            _banner = banner;
            _analytics = analytics;
            _lookAt = lookAt;
            _zoomIn = zoomIn;
            _zoomOut = zoomOut;
            _locations = locations;
            _playerManager = playerManager;
            _eventPanel = eventPanel;
            _sidePanel = sidePanel;
            _cameraManager = cameraManager;
            _announce = announce;
            _service = service;
            _eventPanel = eventPanel;
            _sidePanel = sidePanel;
            _localPushManager = localPushManager;
            _localPushSettings = localPushSettings;
            // Each MapManager instance resets the pushes when it is built.
            CreateLocalPush();
            Other.TimeManager.OpenWindow();
        }

        private void CreateLocalPush()
        {
            _localPushManager.CancelAllPush();
            // Each push is queued by its id together with a time taken from the injected settings.
            _localPushManager.CreateRandomPushInHour(LocalPushIDs.First, _localPushSettings.FirstPushTime);
            _localPushManager.CreateRandomPushInHour(LocalPushIDs.Second, _localPushSettings.SecondPushTime);
        }

        public override void Show()
        {
            // Panels are re-parented under the map view every time it is shown, before the base
            // window shows.
            _sidePanel.Attach(_view.transform);
            _cameraManager.Attach(_view.transform);
            _eventPanel.Attach(_view.transform);
            
            _banner.Show(BannerPosition.Bottom);
            
            base.Show();
        }

        public override void Listen()
        {
            // Counts as a first session only when the local launch counter is zero and there is no
            // global entry at all.
            if (_statistics.Get("player.gameLaunch") == 0 && _statistics.GetGlobalEntry("player.gameLaunch") == null )
            {
                _analytics.Event("game.session.start.first");
            }
            _zoomIn.Listen(ZoomIn);
            _zoomOut.Listen(ZoomOut);
            _sidePanel.Listen();
            _cameraManager.Listen();
            _locations.Listen();

            Debug.Log("<color=green>[MapManager] player game launch: </color>" + _statistics.Get("player.gameLaunch"));

            // Total 0 or 1 shows the side-panel message, and 2 or more does not.
            if (_statistics.GetEntry("player.gameLaunch").Total < 2)
            {
                _sidePanel.ShowMessage();
            }
            
            // New players are sent to the "Raft" location through the marker manager. Returning
            // players re-enter the location they were last zoomed into, if there is one.
            if (_playerManager.IsNewPlayer)
            {
                _locations.Focus("Raft");
            }
            else
            {
                if (_active != null)
                {
                    ZoomIn(_active);
                }
            }
        }

        public override void Unlisten()
        {
            _zoomIn.Unlisten(ZoomIn);
            _zoomOut.Unlisten(ZoomOut);
            _sidePanel.Unlisten();
            _cameraManager.Unlisten();
            _locations.Unlisten();
        }

        private void ZoomIn(ILocation location)
        {
            // Ignored while a camera move is playing, so a second zoom cannot start in the middle
            // of one.
            if (_cameraManager.IsPlaying) return;

            _cameraManager.ZoomIn(location);
            // The zoom-out button is shown only to players who are not new.
            _cameraManager.ActiveZoomButton(!_playerManager.IsNewPlayer);
            
            _active = location;
            
            // Hiding the markers also makes MarkerManager ignore marker clicks until ZoomOut shows
            // them again.
            _locations.ShowMarkers(false);
            _active.Listen();
            _active.SetState(true);
            
            // The event panel is subscribed before it opens, and ZoomOut hides it before
            // unsubscribing.
            _eventPanel.Listen();
            _eventPanel.Open(location.Uid);
        }

        private void ZoomOut()
        {
            if (_cameraManager.IsPlaying) return;
            
            // With no active location there is nothing to undo.
            if (_active == null) return;
            
            _cameraManager.ZoomOut();
            
            _locations.ShowMarkers(true);
            _active.Unlisten();
            _active.SetState(false);
            _active = null;
            
            _eventPanel.Hide();
            _eventPanel.Unlisten();
        }

        /// <summary>
        /// Only the banner is released here, and the signal subscriptions are dropped in Unlisten.
        /// </summary>
        public void Dispose()
        {
            _banner.Hide();
        }
        
        /// <summary>
        /// Does nothing with the panel name.
        /// </summary>
        public void Open(string panel){}
    }
}
