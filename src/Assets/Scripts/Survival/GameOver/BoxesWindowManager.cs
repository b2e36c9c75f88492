/*
 * Game-over reward window that builds one box view per configured box, each holding a pre-rolled
 * ingredient. The player may open boxes only in order. Free boxes open directly, Dublon boxes
 * deduct their cost, and Video boxes open after an advert completes. Opened rewards accumulate in
 * the player's SavedItems, and restarting writes the player record through the data service before
 * loading the Game scene. The boxes appear one at a time with staggered delays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Containers.Models;
using DG.Tweening;
using Save.Models;
using Things.Models;
using UnityEngine;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Analytics;
using Acme.Cloud.DataService.Interfaces;
using Acme.Gui.Abstractions;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Random = UnityEngine.Random;
using Survival.Controllers;
using UnityEngine.EventSystems;

namespace Survival.GameOver
{
  public class BoxesWindowManager : AbstractWindowManager
  {
    private readonly PaidAdvertise _advertise;
    

    private readonly BannerController _banner;

    private readonly Acme.Advertising.Signals.OnComplete _onComplete;

    private readonly LoadLevelManager.LevelManager _levelManager;

    private readonly Items _db;

    private readonly BoxesWindowView _view;

    private readonly Settings _settings;

    private readonly BoxView _prefab;

    private readonly IDataService _service;

    private readonly AnalyticsManager _analitics;

    private readonly List<BoxView> _boxes = new List<BoxView>();

    private Ingredient[] _ingredientsList;

    private readonly List<int> _analyticsEvent = new List<int>();

    private readonly Statistics.StatisticsManager _statisticsManager;
    private PlayerJson _player;
    /// <summary>
    /// Index of the last opened box; -1 means none, and only box _selected + 1 may be opened next.
    /// </summary>
    private int _selected;

    public BoxesWindowManager(LoadLevelManager.LevelManager levelManager, Items db, BoxesWindowView view, Settings settings, BoxView prefab, PaidAdvertise advertise, BannerController banner, 
        IDataService service, AnalyticsManager analitics, Statistics.StatisticsManager statisticsManager)
      : base(view)
    {
      _levelManager = levelManager;
      _db = db;
      _view = view;
      _settings = settings;
      _prefab = prefab;
      _advertise = advertise;
      _banner = banner;
      _service = service;
      _analitics = analitics;
      _statisticsManager = statisticsManager;
      Initialize();
    }

    private static bool HasInternet
    {
      get
      {
        {
          return Application.internetReachability != NetworkReachability.NotReachable;
        }
      }
    }

    /// <summary>
    /// Reads the saved player, flattens all container cells and drops the empty ones. It then
    /// resets SavedItems, adding one Hook and one WoodenHammer if any cell held them.
    /// </summary>
    private void Initialize()
    {
      var index = 0;
      _selected = -1;
      _player = _service.GetObject<PlayerJson>("Player.Data");

      var cells = new CellsData();
      foreach (var container in _player.Containers)
      {
        cells.AddRange(container.C);
      }
      // The same cells list serves every Free box, and GetRandomItemInInventory removes each
      // chosen cell, so two Free boxes never draw the same inventory cell.
      var newCells = cells.Cells.Where(cell => cell.U != string.Empty);
      cells.Cells = newCells.ToList();
      
      _player.SavedItems = new List<Ingredient>();
      if (cells.Cells.Any(f=>f.U == "Hook")){
        _player.SavedItems.Add(new Ingredient { Thing = new ThingType("Hook"), Amount = 1 });
      }

      if (cells.Cells.Any(f=>f.U == "WoodenHammer")){
        _player.SavedItems.Add(new Ingredient { Thing = new ThingType("WoodenHammer"), Amount = 1 });
      }
      
      _ingredientsList = new Ingredient[_settings.Boxes.Length];
      foreach (var box in _settings.Boxes)
      {
        var boxView = _view.Create(_prefab);
        Ingredient rndIngredient;
        
        switch (box.Kind)
        {
          case BoxKind.Free: 
          {
            // A Free box draws from the inventory when it has more than one non-empty cell and at
            // least one that is not a Hook; otherwise it draws from the configured Ingredients.
            if (cells != null && cells.Cells.Count > 1 && cells.Cells.Any(f => f.U != "Hook")) {
              rndIngredient = GetRandomItemInInventory(cells);
            }
            else {
              rndIngredient = GetRandomItem(new CellsData(_settings.Ingredients));
            }
          }
            break;
          case BoxKind.Video:
          {
            // Video and Dublon boxes roll fresh amounts from their Reward ranges and pick one at
            // random; nothing is removed from any list.
            var containers = new CellsData(box.CreateIngredients());
            rndIngredient = GetRandomItem(containers);
          }
            break;
          case BoxKind.Dublon:
          {
            var containers = new CellsData(box.CreateIngredients());
            rndIngredient = GetRandomItem(containers);
          }
            break;
          default:
            throw new Exception(string.Format("Does not exist box kind {0}", box.Kind.ToString()));
        }

        // Looks up the item data by thing type so the box view can show its icon.
        rndIngredient.Item = _db.Get(rndIngredient.Thing);
        _ingredientsList[index] = rndIngredient;
        boxView.Set(index, box.Kind, rndIngredient.Item.Icon, rndIngredient.Amount.ToString());
        _boxes.Add(boxView);
        index++;
        boxView.gameObject.SetActive(false);
      }
      
      // The first box appears after 1 s and each later one 0.2 s after the previous, so three
      // boxes appear at 1.0, 1.2 and 1.4 s.
      var delay = 1.0f;
      foreach (var box in _boxes)
      {
        DOVirtual.DelayedCall(delay, () =>
        {
          box.gameObject.SetActive(true);
        });
        delay += 0.2f;
      } 
      
      if (!HasInternet)
      {
        _view.NoInternet();
      }
    }
    
    /// <summary>
    /// Draws random cells until one is not a Hook, removes it from the list and returns its type
    /// and quantity. The loop ends only because the caller has checked that a non-Hook cell exists.
    /// </summary>
    private Ingredient GetRandomItemInInventory(CellsData cells)
    {
      CellData data = null;
      int index = 0;
      do
      {
        int i = UnityEngine.Random.Range(0, cells.Cells.Count);
        data = cells.Cells[i];
        index = i;
      } while(data.U == "Hook");

      cells.Cells.RemoveAt(index);

      return new Ingredient
      {
        Thing = new ThingType(data.U),
        Amount = data.Q
      };
    }

    /// <summary>
    /// Same random draw without removal; the loop ends only when the list contains a non-Hook
    /// entry.
    /// </summary>
    private Ingredient GetRandomItem(CellsData cells)
    {
      CellData data = null;
      do
      {
        int i = UnityEngine.Random.Range(0, cells.Cells.Count);
        data = cells.Cells[i];
      } while(data.U == "Hook");

      return new Ingredient
      {
        Thing = new ThingType(data.U),
        Amount = data.Q
      };
    }
    
    /// <summary>
    /// Both the window view and each box route clicks to OnClick with the box index.
    /// </summary>
    public override void Listen()
    {
      _view.Listen(OnClick, OnRestart);
      _view.SetPlayerDublon(_player.Dublon);
      _view.SetDublonsVisible();
      
      foreach (var box in _boxes)
        box.Listen(OnClick, null);
    }

    public override void Unlisten()
    {
      foreach (var box in _boxes)
        box.Unlisten();
      base.Unlisten();
    }

    /// <summary>
    /// Only the box right after the last opened one responds; any other plays its locked animation.
    /// The analytics event fires once per box index, on the first in-order click, even if opening
    /// then fails.
    /// </summary>
    private void OnClick(int index)
    {
      if (HasInternet)
      {
        _view.HasInternet();
      }
      
      if (index == _selected + 1)
      {
        switch (_boxes[index].Kind)
        {
          case BoxKind.Free:
            OpenFreeBox(index);
            break;
          case BoxKind.Video:
            OpenVideoBox(index);
            break;
          case BoxKind.Dublon:
            OpenDublonBox(index);
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
        
        if(!_analyticsEvent.Contains(index)) 
        {
          var eventParams = new Dictionary<string, object> {
            { "BoxType", _boxes[index].Kind.ToString() },
            { "BoxPlace", index.ToString() }
          };
        
          _analitics.Event("GameOver.Boxes", eventParams);
          _analyticsEvent.Add(index);
        }
      }
      
      else
      {
        _boxes[index].Locked();
      }
    }

    private void OpenFreeBox(int index)
    {
      _selected = index;
      _boxes[index].Open();
      // The button is updated with the cost of the box that follows.
      _view.RefreshButton(index, _settings.Boxes[index + 1].Cost);
      _player.SavedItems.Add(_ingredientsList[index]);
    }

    private void OpenDublonBox(int index)
    {
      // Opens only if the player has enough Dublon. The cost is deducted from the in-memory player
      // record, which is written out only in SaveIngredients.
      if (_boxes[index] && _player.Dublon >= _settings.Boxes[index].Cost)
      {
        _selected = index;
        _player.SavedItems.Add(_ingredientsList[_selected]);
        _player.Dublon-= _settings.Boxes[index].Cost;
        _view.SetPlayerDublon(_player.Dublon);

        _boxes[index].Open();
        // For the last box, the arrow is hidden and the button shows a cost of 0, since no box
        // follows.
        if (index == _settings.Boxes.Length - 1)
        {
          _view.HideArrow();
          _view.RefreshButton(index, 0);
        }
        else
        {
          _view.RefreshButton(index, _settings.Boxes[index + 1].Cost);
        }
      }
      else
      {
        _boxes[index].Locked();
        _view.ShakeButton(index);
      }
    }

    /// <summary>
    /// _selected advances before the advert is shown so that the callback can find the box. If the
    /// advert is not ready or the call errors, _selected steps back and the box locks. When the
    /// limit is reached, the box opens without a video.
    /// </summary>
    private void OpenVideoBox(int index)
    {
      _selected = index;
      var box = _boxes[index];

      var result = _advertise.Show(Advertise.Video, kind => OnCompleteVideo(kind, box));

      switch (result)
      {
        case AdvertiseResult.Complete:
          break;
        case AdvertiseResult.NotRead:
          _selected--;
          box.Locked();
          _view.NoInternet();
          break;
        case AdvertiseResult.LimitsAreReached:
          _boxes[_selected].Open();
          _view.RefreshButton(_selected, _settings.Boxes[_selected + 1].Cost);
          _player.SavedItems.Add(_ingredientsList[_selected]);
          break;
        case AdvertiseResult.CallError:
          _selected--;
          box.Locked();
          break;
      }
    }
    private void OnComplete()
    {
      _view.AddButton();
    }

    /// <summary>
    /// Completion callback from the advertiser. A completed video opens the box and stores its
    /// reward; any other result locks the box and steps _selected back. Another video is preloaded
    /// in either case.
    /// </summary>
    private void OnCompleteVideo(AdvertiseResult kind, BoxView box)
    {
      box.IsLoading(false);
      if(kind == AdvertiseResult.Complete)
      {
        _boxes[_selected].Open();
        _view.RefreshButton(_selected, _settings.Boxes[_selected + 1].Cost);
        _player.SavedItems.Add(_ingredientsList[_selected]);
      }
      else
      {
        _boxes[_selected].Locked();
        _selected--;
      }
      _advertise.Preload(Advertise.Video);
    }

    /// <summary>
    /// Saves before unlistening and hiding; the Game scene loads only after the hide completes.
    /// </summary>
    private void OnRestart()
    {
      SaveIngredients();
      
      Unlisten();
      _banner.Hide();

      Hide(GoTo);
    }

    private void GoTo()
    {
      _levelManager.LoadScene("Game");
    }

    /// <summary>
    /// Reads the conversions value before a new game deletes the player and builder records, then
    /// writes it back, so it survives the reset. Newbie bonus ingredients are added only when the
    /// shark.destroyBuild statistic equals exactly 4. The player object is then saved under
    /// Player.Data for any respawn type.
    /// </summary>
    private void SaveIngredients()
    {
      var convertions = _service.GetInt("conversions");
      
      if (_player.RespawnType == RespawnType.NewGame)
      {
        _service.Delete("Player.Data");
        _service.Delete("Builder.Data");
      }
      
      _service.SetInt("conversions", convertions);

      if(_statisticsManager.Get("shark.destroyBuild") == 4)
      {
        foreach (var i in _settings.NewbieBonusIngredients)
        {
          _player.SavedItems.Add(i);
        }
      }
      
      _service.SetObject("Player.Data", _player);
      _service.Save();
    }

    [Serializable]
    public class Settings
    {
      public Box[] Boxes;
      public Ingredient[] Ingredients;
      public Ingredient[] NewbieBonusIngredients;
    }

    [Serializable]
    public class Box
    {

      public BoxKind Kind;
      public Reward[] Rewards;
      public int Cost;
      
      /// <summary>
      /// Creates one ingredient per reward. Its amount comes from UnityEngine.Random.Range with
      /// ints, whose maximum is exclusive, so min 1 and max 4 yields 1, 2 or 3.
      /// </summary>
      public Ingredient[] CreateIngredients()
      {
        var ing = new Ingredient[Rewards.Length];
        for (int i = 0; i < ing.Length; i++)
        {
          ing[i] = new Ingredient
          {
            Thing = Rewards[i].Ingredient,
            Amount = Random.Range(Rewards[i].minValue, Rewards[i].maxValue)
          };
        }
        return ing;
      }

      [Serializable]
      public class Reward
      {
        public ThingType Ingredient;
        public int minValue;
        public int maxValue;
      }
    }

    public enum BoxKind
    {
      Free,
      Video,
      Dublon
    }
  }
}
