/*
 * Splash screen that, on Start, reports a session start or continuation, may preload an
 * interstitial ad, fills the localized version label and shows a bottom banner. Then, after _pause
 * seconds of real time, it loads the Map scene once.
 */
using Acme.Advertising;
using Acme.Analytics;
using Acme.Localization.Controllers;
using LoadLevelManager;
using Survival.Controllers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Survival.Views
{
    public class SplashScreenView : MonoBehaviour
    {
        [SerializeField]
        private Text _labelVersion;
        
        [Inject] 
        private AnalyticsManager _analitics;
        
        [Inject]
        private RegularAdvertise _regularAdvertise;

        [Inject]
        private BannerController _banner;
        
        [Inject]
        private Statistics.StatisticsManager _statisticsManager;

        [Inject]
        private LevelManager _levelManager;

        [Inject]
        private LocalizationManager _localization;

        [Inject]
        private PlayerManager _playerManager;


        [SerializeField] 
        private float _pause = 0.1F;

        private float _time; 

        private void Start()
        {
            if (_playerManager.IsNewPlayer)
            {
                _analitics.Event("game.session.start");   
            }
            else
            {
                _analitics.Event("game.session.continue");
            }
            
            _time = Time.realtimeSinceStartup;

            // The stored launch count is incremented only locally; a stored 3 gives 4, which is
            // even, so an interstitial is preloaded.
            var count = (int)_statisticsManager.Get("player.gameLaunch");
            count++;

            if (count % 2 == 0)
            {
                _regularAdvertise.Preload(Acme.Advertising.Enums.Advertise.Interstitial);
            }
            
            _labelVersion.text = string.Format(_localization.Get("GameOver", "Version"), Application.version);
            
            _banner.Show(BannerPosition.BotCentral);
        }

        private void Update()
        {
            // Uses real time since startup, so the delay ignores timeScale.
            if (Time.realtimeSinceStartup - _time > _pause)
            {
                _levelManager.LoadScene("Map");
                enabled = false;
                // Besides disabling Update, pushing _time far ahead keeps the condition false if
                // the component is re-enabled.
                _time = Time.realtimeSinceStartup + 10000;
            }
        }
    }
}
