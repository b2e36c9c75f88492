/*
 * Offers three ways out after death: pay Dublon to return straight to the Game scene, watch a
 * video, or start a new game. The price and the tutorial layout depend on the global death count.
 * Video and new game clear the player's containers, save and move on to the boxes window, while
 * paying saves and loads the Game scene directly.
 */
using System;
using System.Collections.Generic;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Analytics;
using Acme.Gui.Abstractions;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Acme.Localization.Controllers;
using LoadLevelManager;
using Save.Models;
using Statistics;
using UnityEngine;
using Zenject;
using Survival.Controllers;
using Survival.GameOver;
using Statistics.Models;

namespace Survival.Windows
{
  public class RespawnWindowManager : AbstractWindowManager
  {
    private readonly RespawnWindowView _view;
    private readonly Transitions _transitions;

    private readonly PlayerManager _playerManager;
    private readonly LocalizationManager _localization;
    private readonly PaidAdvertise _advertise;
    private readonly LevelManager _levelManager;
    private readonly AnalyticsManager _analytics;
    private readonly StatisticsManager _statisticsManager;
    private readonly BannerController _banner;

    private PlayerJson _player;
    private int _respawnPrice;
    private int _deathCount;

    public RespawnWindowManager(RespawnWindowView view, Transitions transitions, PlayerManager playerManager, LocalizationManager localization, 
        StatisticsManager statisticsManager, BannerController banner, PaidAdvertise advertise, LevelManager levelManager, AnalyticsManager analytics)
        : base(view)
    {
      _view = view;
      _transitions = transitions;
      _playerManager = playerManager;
      _localization = localization;
      _advertise = advertise;
      _levelManager = levelManager;
      _analytics = analytics;
      _statisticsManager = statisticsManager;
      _banner = banner;
      _advertise.Preload(Advertise.Video);
    }

    /// <summary>
    /// The price grows by 25 for each death after the first, so 3 deaths give 100 + 25 * 2 = 150. A
    /// missing death entry counts as the first death. On the first death, a balance below 100 is
    /// raised to 100, so the first paid respawn can always be afforded.
    /// </summary>
    public override void Show()
    {
      _player = _playerManager.GetPlayerJson();
      StatisticEntry respawn = _statisticsManager.GetGlobalEntry("player.death");
      _deathCount = respawn == null ? 1 : respawn.Count;
      
      _respawnPrice = 100 + 25 * (_deathCount-1);

      if (_deathCount == 1 && _player.Dublon < 100)
      {
        _player.Dublon = 100;
        _analytics.Event("player.dublon.bonus");
      }
      SetCurrency();
      base.Show();
    }

    public override void Listen()
    {
      
      _view.Listen(OnVideo, OnDublon, OnNewGame);
      
      // The first death gets the tutorial layout and later deaths the main layout.
      if (_deathCount == 1)
      {
        _view.SetTutorial();
      }
      else
      {
        _view.SetMain();
      }
    }

    /// <summary>
    /// BoxesWindowManager.SaveIngredients checks this NewGame value when deciding whether to delete
    /// the saved player and builder data.
    /// </summary>
    private void OnNewGame()
    {
      _player.RespawnType = RespawnType.NewGame;
      
      _playerManager.RemoveAllContainers();
      SavePlayer();
      
      var eventParams = new Dictionary<string, object> {
        { "type", "NewGame" }
      };
      _analytics.Event("player.respawn", eventParams);
      
      Next();
    }

    public void Next()
    {
      _view.Unlisten();
      _banner.Hide();
      _transitions.Boxes.Fire();
    }

    private void SetCurrency()
    {
      _view.SetPlayerDublon(_player.Dublon);
      
      _view.SetRespawnPrice(_respawnPrice);
      _view.SetDublonsVisible();
    }

    /// <summary>
    /// Deducts the price only when the player can afford it; otherwise the view shows the Dublon
    /// option as blocked.
    /// </summary>
    private void OnDublon()
    {
      if (_player.Dublon >= _respawnPrice)
      {
        _banner.Hide();
        _player.Dublon -= _respawnPrice;
        _player.RespawnType = RespawnType.Dublon;
        
        var eventParams = new Dictionary<string, object> {
          { "type", "Dublon" }
        };
          _analytics.Event("player.respawn", eventParams);
        
        GoToGame();
      }
      else
      {
        _view.BlockedDublon();
      }
    }
    
    private void OnVideo()
    {
      _advertise.Show(Advertise.Video, OnVideoComplete);
    }

    /// <summary>
    /// Only a completed video leads to respawn; every other result just blocks the video option,
    /// and an unknown value throws.
    /// </summary>
    private void OnVideoComplete(AdvertiseResult obj)
    {
      switch (obj)
      {
        case AdvertiseResult.Complete:
          _player.RespawnType = RespawnType.Video;
          _playerManager.RemoveAllContainers();
          SavePlayer();
          var eventParams = new Dictionary<string, object> {
            { "type", "Video" }
          };
          _analytics.Event("player.respawn", eventParams);
          Next();
          break;
        
        case AdvertiseResult.NotRead:
          _view.BlockedVideo();
          break;
          
        case AdvertiseResult.LimitsAreReached:
          _view.BlockedVideo();
          break;
        
        case AdvertiseResult.CallError:
          _view.BlockedVideo();
          break;
        
        case AdvertiseResult.Skipped:
          _view.BlockedVideo();
          break;
        
        default:
          throw new ArgumentOutOfRangeException(nameof(obj), obj, null);
      }
    }

    /// <summary>
    /// Marks the player as dead and replaces SavedItems with an empty list before saving through
    /// the player manager.
    /// </summary>
    private void SavePlayer()
    {
      _player.IsDie = true;
      _player.SavedItems = new List<Things.Models.Ingredient>();
      _playerManager.Save();
    }

    private void GoToGame()
    {
      SavePlayer();
      _levelManager.LoadScene("Game");
    }

    private static void RateUs()
    {
      Application.OpenURL("market://details?id=com.example.game");
    }

    private void OnShare()
    {
      RateUs();
    }

    /// <summary>
    /// Signal for opening the boxes window, resolved from the window controller when injected.
    /// </summary>
    public class Transitions
    {
      public readonly OpenSignal<BoxesWindowManager> Boxes;

      [Inject]
      public Transitions(WindowsController window)
      {
        Boxes = window.Window<BoxesWindowManager>();
      }
    }
  }
}
