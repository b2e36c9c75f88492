/*
 * Shows the updates announcement once per new app version, but only to players who have launched
 * the game before. On start-up it compares the stored "Version" string with the running version.
 * On a mismatch it saves the new version first, so the check passes on every later start. It then
 * opens the announcement window through its Transitions signal, if the launch statistic is above
 * zero.
 */
using Acme.Cloud.DataService.Interfaces;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Survival.Windows;
using UnityEngine;
using Zenject;

namespace Survival.Map
{
    public class AnnounceManager : IInitializable
    {
        private readonly IDataService _dataService;
        private readonly Transitions _transitions;
        private readonly Statistics.StatisticsManager _statistics;
        private readonly MapSignals.ZoomIn _zoomIn;
        private bool _anounceOpened;

        public AnnounceManager(IDataService dataService, Transitions transitions, Statistics.StatisticsManager statistics)
        {
            _dataService = dataService;
            _transitions = transitions;
            _statistics = statistics;
        }

        public void Initialize()
        {
            // An unchanged version ends here without touching storage, so the announcement can
            // fire at most once per version.
            if (_dataService.GetString("Version").Equals(Application.version))
                return;
            
            _dataService.SetString("Version", Application.version);
            // A fresh install has no launch entry or a total of 0. Its version is still recorded,
            // so it never sees the announcement for the version it installed.
            var value = _statistics.GetEntry("player.gameLaunch");
            if (value != null && value.Total > 0)
                Anounce();
        }

        private void Anounce()
        {
            _transitions.Announce.Fire();
        }

        public class Transitions
        {
            /// <summary>
            /// Signal that opens the UpdatesAnnounceManager window, taken from the
            /// WindowsController when this class is injected.
            /// </summary>
            public readonly OpenSignal<UpdatesAnnounceManager> Announce;

            [Inject]
            public Transitions(WindowsController window)
            {
                Announce = window.Window<UpdatesAnnounceManager>();
            }
        }
    }
}
