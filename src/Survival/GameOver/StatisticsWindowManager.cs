/*
 * Shows the game-over statistics: three totals read from local statistic entries, plus a heading
 * built from the player's stored death reason, with a banner at the top. Next hands control to the
 * respawn window. The constructor preloads a full-screen advert and a video advert ahead of later
 * use.
 */
using System;
using System.Collections.Generic;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Cloud.DataService.Interfaces;
using Acme.Gui.Abstractions;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Acme.Localization.Controllers;
using Survival.Windows;
using Zenject;
using Save.Models;
using Statistics;
using Statistics.Models;

namespace Survival.GameOver
{
  public class StatisticsWindowManager : AbstractWindowManager
  {
    private readonly StatisticsWindowView _view;

    private readonly Transitions _transitions;
    private readonly IDataService _dataService;
    private readonly LocalizationManager _localization;

    private readonly StatisticsManager _statisticsManager;
    private readonly BannerController _banner;

    public StatisticsWindowManager(StatisticsWindowView view, Transitions transitions, 
        IDataService dataService, LocalizationManager localization, RegularAdvertise regularAdvertise,
        StatisticsManager statisticsManager, BannerController banner, PaidAdvertise advertise)
        : base(view)
    {
      _view = view;
      _transitions = transitions;
      _dataService = dataService;
      _localization = localization;
      _statisticsManager = statisticsManager;
      _banner = banner;

      regularAdvertise.Preload(Advertise.FullScreen);
      advertise.Preload(Advertise.Video);
    }

    public override void Show()
    {
      var values = new List<long>();
      var player = _dataService.GetObject<PlayerJson>("Player.Data");

      StatisticEntry playTime = _statisticsManager.GetLocalEntry("player.gameTime");
      // The total is divided by 900 and later truncated by the cast to long, so 2700 shows as 3.
      double timeInMinutes = playTime.Total / 900.0;
      StatisticEntry sharkKills = _statisticsManager.GetLocalEntry("player.sharkKills");
      double kills = sharkKills.Total;
      StatisticEntry resources = _statisticsManager.GetLocalEntry("resource.collected.all");
      double resCollected = resources.Total;
      
      values.Add((long)timeInMinutes);
      values.Add((long)kills);
      values.Add((long)resCollected);

      // Looks up the localized text for the player's death reason and uppercases it with the
      // invariant culture, so casing does not depend on the device locale.
      var death = _localization.Get("GameOver.Reason", player.Death);
      _view.SetHeading(death.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
      _view.Show(values.ToArray());
      _banner.Show(BannerPosition.Top);
      base.Show();
    }

    public override void Listen()
    {
      _view.Listen(OnNext);
    }

    /// <summary>
    /// Stops listening to the view before firing the transition to the respawn window.
    /// </summary>
    private void OnNext()
    {
      _view.Unlisten();
      _transitions.Respawn.Fire();
    }

    private static void RateUs()
    {
      UnityEngine.Application.OpenURL("market://details?id=com.example.game");
    }

    private void OnShare()
    {
      RateUs();
    }

    /// <summary>
    /// Signals for opening the other game-over windows, resolved from the window controller when
    /// injected.
    /// </summary>
    public class Transitions
    {
      public readonly OpenSignal<RespawnWindowManager> Respawn;

      [Inject]
      public Transitions(WindowsController window)
      {
        Respawn = window.Window<RespawnWindowManager>();
        Boxes = window.Window<BoxesWindowManager>();
      }

      public OpenSignal<BoxesWindowManager> Boxes { get; set; }
    }
  }
}
