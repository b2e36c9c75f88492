/*
 * Manages the HUD panels through the generic PanelWindowManager over IHud panels. As a Zenject
 * IInitializable, Initialize loads the saved game once the container is built. Listen hooks the
 * view's initialized callback before the base class subscribes the panels. Unlisten removes the
 * view's hooks first, then the base class ones. When the view reports it is initialized, the
 * OnInterfaceInitialized signal is fired.
 */
using System.Collections.Generic;
using Acme.Advertising;
using Survival.Controllers;
using Survival.Signals;
using Survival.Views;
using Zenject;

namespace Survival.Windows
{
	public class HudPanelManager : PanelWindowManager<IHud>, IInitializable
	{
		private readonly HudPanelView _view;
		private readonly SaveGameManager _save;
		private readonly RegularAdvertise _advertise;
		private readonly Statistics.StatisticsManager _statisticsManager;
		private readonly PlayerManager _playerManager;
		private readonly OnInterfaceInitialized _onInterfaceInitialized;

		public HudPanelManager(HudPanelView view, List<IHud> panels, SaveGameManager save, RegularAdvertise advertise,
			Statistics.StatisticsManager statisticsManager, PlayerManager playerManager,
			OnInterfaceInitialized onInterfaceInitialized) : base(view, panels)
		{
			_view = view;
			_save = save;
			_advertise = advertise;
			_statisticsManager = statisticsManager;
			_playerManager = playerManager;
			_onInterfaceInitialized = onInterfaceInitialized;
		}
		
		void OnFullscreen()
		{
			// Asks the regular advertising service for an interstitial ad.
			_advertise.Show(Acme.Advertising.Enums.Advertise.Interstitial);
		}

		public override void Listen()
		{
			// The view's callback is registered before base.Listen, so it is in place by the time
			// the panels are subscribed.
			_view.Listen(OnInitialized);
			base.Listen();
		}

		void OnInitialized()
		{
			_onInterfaceInitialized.Fire();
		}

		public override void Unlisten()
		{
			_view.Unlisten();
			base.Unlisten();
		}

		public void Initialize()
		{
			// Zenject calls this once, after the bindings are resolved, and the save is loaded
			// there.
			_save.Load();
		}
	}
}
