/*
 * Runs the crafting window. The constructor picks the "Recipes" and "CraftInfo" panels out of the
 * injected panel list. Listen attaches both panels to the view, subscribes them, pauses the game
 * and stamps the open time. Unlisten undoes each of those steps and unpauses the game. Close is
 * handed to the view as its close callback: it reports how long the window was open to analytics
 * and statistics, then fires the back signal. Open forwards a recipe id to the recipes panel so
 * that recipe gets focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Analytics;
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Other;
using Statistics.Signals;
using Survival.Interfaces;
using Survival.Signals;
using Survival.Views;
using Survival.Windows.Panels;

namespace Survival.Windows
{
	public class CraftingManager : AbstractWindowManager, IOpen<string>
	{
		private readonly UICraftingView _view;
		private readonly OnBack _onBack;
		private readonly List<ICrafting> _panels;
		private readonly Pause _onPause;
		private readonly AnalyticsManager _analitics;
		private readonly ICrafting _recipes;
		private readonly ICrafting _info;
		private readonly StatisticsInc _statisticsInc;
		DateTime _openTime;

		public CraftingManager(UICraftingView view, OnBack onBack, List<ICrafting> panels, Pause onPause,
			AnalyticsManager analitics, StatisticsInc statisticsInc) : base(view)
		{
			// _panels has to be assigned before the two Find calls below, because Find reads it.
			_panels = panels;
			_onPause = onPause;
			_analitics = analitics;
			// Single throws unless exactly one injected panel has this Uid, so construction fails
			// if "Recipes" or "CraftInfo" is missing or appears twice.
			_recipes = Find("Recipes");
			_info = Find("CraftInfo");
			_view = view;
			_onBack = onBack;
			_statisticsInc = statisticsInc;
		}

		public override void Listen()
		{
			_view.AttachRecipes(_recipes);
			_view.AttachInfo(_info);
			_view.Listen(Close);
			_info.Listen();
			_recipes.Listen();
			_onPause.Fire(true);
			// Close reads this timestamp to measure the time spent in the window since the last
			// Listen.
			_openTime = DateTime.Now;
		}

		public override void Unlisten()
		{
			_view.DetachPanel(_info);
			_view.DetachPanel(_recipes);
			_view.Unlisten();
			_recipes.Unlisten();
			_info.Unlisten();
			_onPause.Fire(false);
		}

		void Close()
		{
			// The elapsed seconds since Listen are rounded by TimeManager.RoundTime and sent as
			// the "Time" parameter of the analytics event.
			var elapsedTime = Other.TimeManager.RoundTime((DateTime.Now - _openTime).TotalSeconds);
			
			var parameters = new Dictionary<string, object>
			{
				{"Time",  elapsedTime },
			};
			_analitics.Event("window.look.craft", parameters);
			_statisticsInc.Fire("interface.craft.exit");
			_onBack.Fire();
		}

		ICrafting Find(string search)
		{
			return _panels.Single(x => x.Uid == search);
		}

		/// <summary>
		/// The cast throws InvalidCastException if the panel found as "Recipes" is not a
		/// RecipesManager.
		/// </summary>
		public void Open(string value)
		{
			((RecipesManager) _recipes).FocusOnRecipie(value);
		}
	}
}
