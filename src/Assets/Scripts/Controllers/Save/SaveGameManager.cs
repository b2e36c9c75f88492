/*
 * Keeps one player record in step with the running scene. On save it copies vitals, position and
 * the world clock into the record, then has the builder, player, shark and statistics managers
 * persist their parts. On load it builds a fresh game, restores the last state, respawns a dead
 * player or sends them to the game over scene. Saves happen every fifteen seconds from Tick, on
 * quit and on level unload. Load must run before any save, since every save writes into the record
 * that Load or Create fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Cloud.DataService.Interfaces;
using Construct;
using Construct.Model;
using Containers.Controllers;
using Containers.Models;
using static Containers.Models.Storage;
using Installers;
using LoadLevelManager;
using Observer;
using Observer.Interfaces;
using Other;
using Quests;
using Save.Models;
using Statistics;
using Statistics.Signals;
using Survival.Ai;
using Survival.MapEvents;
using Survival.Models;
using Survival.Views;
using Things.Models;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Survival.Controllers
{
    public class SaveGameManager : ITickable
    {
        /// <summary>
        /// Data service keys: SaveKey and IngredientsKey back the two flags below, SaveVersionKey
        /// receives the application version on each full save, and PlayerDataKey is read directly
        /// for the previous player's record when items are carried over.
        /// </summary>
        private const string SaveKey = "SaveGameIs";
        private const string IngredientsKey = "IngredientsIs";
        private const string SaveVersionKey = "Save.Version";
        private const string PlayerDataKey = "Player.Data";
        /// <summary>
        /// Seconds of real time between automatic saves in Tick, and the amount credited to the
        /// game time statistic on each of them.
        /// </summary>
        private const double SaveTime = 15d;

        private readonly ContainersFactory _containers;
        private readonly Builder _builder;
        private readonly IDataService _dataService;
        private readonly Constructions _constructions;
        private readonly List<Status> _stats;
        private readonly StartIngridients _startIngredients;
        private readonly StatisticsAdd _statisticsAdd;
        private readonly StatisticsInc _statisticsInc;
        private readonly StatisticsManager _statisticsManager;
        private readonly QuestManager _questManager;
        private readonly TutorialManager _tutorial;
        private readonly InteractableTutorial.InteractableTutorialManager _interactable;
        private readonly Signals.TutorialStepDone _tutorialStepDone;
        private readonly LevelManager _levelManager;
        private readonly ObserverManager _observerManager;
        private readonly WorldTimeManager _worldTimeManager;
        private readonly PlayerManager _playerManager;
        private readonly LoadLevelManager.Signals.UnloadLevel _unLoadLevel;
        private readonly MapEventsManager _eventsManager;
        private readonly SharkManager _sharkManager;
        private readonly Things.Models.Items _items;

        public SaveGameManager(ContainersFactory containers, Builder builder, IDataService dataService,
            Constructions constructions, List<Status> stats, StartIngridients startIngredients,
            StatisticsAdd statisticsAdd, StatisticsInc statisticsInc, StatisticsManager statisticsManager,
            QuestManager questManager, TutorialManager tutorial,
            InteractableTutorial.InteractableTutorialManager interactable, Signals.TutorialStepDone tutorialStepDone,
            LevelManager levelManager, ObserverManager observerManager, WorldTimeManager worldTimeManager,
            PlayerManager playerManager, LoadLevelManager.Signals.UnloadLevel unLoadLevel, MapEventsManager eventsManager,
            SharkManager sharkManager, Things.Models.Items items)
        {
            _containers = containers;
            _builder = builder;
            _dataService = dataService;
            _constructions = constructions;
            _stats = stats;
            _startIngredients = startIngredients;
            // Starts the autosave clock at construction, so the first automatic save comes about
            // fifteen seconds later.
            _previous = Time.realtimeSinceStartup;
            _statisticsAdd = statisticsAdd;
            _statisticsInc = statisticsInc;
            _statisticsManager = statisticsManager;
            _questManager = questManager;
            _tutorial = tutorial;
            _interactable = interactable;
            _tutorialStepDone = tutorialStepDone;
            _levelManager = levelManager;
            _observerManager = observerManager;
            _worldTimeManager = worldTimeManager;
            _playerManager = playerManager;
            _unLoadLevel = unLoadLevel;
            _eventsManager = eventsManager;
            _sharkManager = sharkManager;
            _items = items;
            this._tutorial.OnDoneTutorial += TutorialOnDone;
            SurvivalInstaller.OnQuit += SurvivalInstallerOnOnQuit;
            // Shared observers for the world clock and total play time; their current values are
            // copied into the record on every save.
            _worldTime = _observerManager.GetObserver<float>("WorldTime");
            _totalPlayerTime = _observerManager.GetObserver<float>("TotalPlayerTime");
            // On level unload Dispose saves and then removes these three subscriptions, including
            // this one.
            _unLoadLevel.Listen(Dispose);
        }

        /// <summary>
        /// Saves before unsubscribing so that leaving the level keeps the latest state.
        /// </summary>
        private void Dispose()
        {
            Save();
            this._tutorial.OnDoneTutorial -= TutorialOnDone;
            SurvivalInstaller.OnQuit -= SurvivalInstallerOnOnQuit;
            _unLoadLevel.Unlisten(Dispose);
        }

        private void SurvivalInstallerOnOnQuit()
        {
            Save();
        }

        /// <summary>
        /// Marks the record's tutorial as done and has the builder persist its tutorial state.
        /// </summary>
        private void TutorialOnDone()
        {
            _playerJson.IsDoneTutorial = true;
            _builder.SaveTutorial();
        }

        /// <summary>
        /// Real time of the last save; Tick measures the autosave interval from it.
        /// </summary>
        private double _previous;
        public bool HasSave => _dataService.GetBool(SaveKey);
        private bool HasIngredients => _dataService.GetBool(IngredientsKey);

        /// <summary>
        /// The current player record, null until Load or Create sets it, so Save, SaveOnSafePlace
        /// and TutorialOnDone need one of those to have run first.
        /// </summary>
        private PlayerJson _playerJson;

        /// <summary>
        /// Kept in a field so the barrier handler in Create can unsubscribe the same delegate it
        /// registered.
        /// </summary>
        private Action<string> _stepDone;
        private Observer.Interfaces.IObserver<float> _worldTime;
        private Observer.Interfaces.IObserver<float> _totalPlayerTime;
        /// <summary>
        /// Backpack container, set only by LoadSavedItems; LoadTutorialItems depends on it.
        /// </summary>
        private CellContainer _inventory;

        public PlayerJson GetPlayer()
        {
            return _playerJson;
        }

        /// <summary>
        /// The builder persists the world first. The live Movement object's position and the three
        /// vitals with their alert steps are then copied into the record before the player and
        /// shark managers and local statistics save, so a Movement must exist in the scene. The
        /// application version is stored for later loads to compare against, and the autosave clock
        /// restarts.
        /// </summary>
        public void Save()
        {
            Debug.Log("Save");
            _builder.Save();
            var movement = Object.FindObjectOfType<Movement>();
            _playerJson.Position = movement.transform.position;
            // First throws if the stats list has no entry with this id, so Health, Hunger and
            // Thirst must all be present.
            _playerJson.Health = _stats.First(x => x.Uid == "Health").Value;
            _playerJson.Hunger = _stats.First(x => x.Uid == "Hunger").Value;
            _playerJson.Thirst = _stats.First(x => x.Uid == "Thirst").Value;
            _playerJson.HealthStep = _stats.First(x => x.Uid == "Health").CurrentAlertStep;
            _playerJson.HungerStep = _stats.First(x => x.Uid == "Hunger").CurrentAlertStep;
            _playerJson.ThirstStep = _stats.First(x => x.Uid == "Thirst").CurrentAlertStep;
            _playerJson.CurrentWorldTime = _worldTime.Value;
            _playerJson.TotalPlayerTime = _totalPlayerTime.Value;

            _playerManager.Save();
            _sharkManager.Save();
            
            _statisticsManager.SaveLocal();

            _dataService.SetString(SaveVersionKey, Application.version);

            _previous = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Same as Save, except the stored position is one unit above a free ground centre section
        /// rather than where the player stands, and the version key is not written.
        /// </summary>
        public void SaveOnSafePlace()
        {
            _builder.Save();
            _playerJson.Position = 
                _builder.GetFreeSectionAir(Air.Ground, Air.Center) + Vector3.up;
            _playerJson.Health = _stats.First(x => x.Uid == "Health").Value;
            _playerJson.Hunger = _stats.First(x => x.Uid == "Hunger").Value;
            _playerJson.Thirst = _stats.First(x => x.Uid == "Thirst").Value;
            _playerJson.HealthStep = _stats.First(x => x.Uid == "Health").CurrentAlertStep;
            _playerJson.HungerStep = _stats.First(x => x.Uid == "Hunger").CurrentAlertStep;
            _playerJson.ThirstStep = _stats.First(x => x.Uid == "Thirst").CurrentAlertStep;
            _playerJson.CurrentWorldTime = _worldTime.Value;
            _playerJson.TotalPlayerTime = _totalPlayerTime.Value;
            
            _playerManager.Save();
            _sharkManager.Save();
            
            _statisticsManager.SaveLocal();

            _previous = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Drops every container from the record by swapping in a new empty list; nothing is
        /// persisted until the next save.
        /// </summary>
        public void RemoveAllContainers()
        {
            _playerJson.Containers = new List<StorageJson>();
        }

        /// <summary>
        /// A new player gets a freshly created game, the tutorial kit if the carried-over record
        /// had finished the tutorial, and an immediate save. A returning player is read from the
        /// player manager: a dead one with no respawn type goes to the game over scene and returns
        /// before the world clock is set, any other dead one respawns, and a living one is
        /// restored.
        /// </summary>
        public void Load()
        {
            if (_playerManager.IsNewPlayer)
            {
                Create();
                // IsDoneTutorial here comes from the previous record, copied in by LoadSavedItems
                // during Create.
                if (_playerJson.IsDoneTutorial)
                {
                    _builder.LoadTutorial();
                    LoadTutorialItems();
                }
                Save();
                return;
            }

            _playerJson = _playerManager.GetPlayerJson();

            if (_playerJson.IsDie)
            {
                switch (_playerJson.RespawnType)
                {
                    case RespawnType.None:
                    {
                        _levelManager.LoadScene("GameOver");
                        return;
                    }
                }

                Respawn();
            }
            else
            {
                Loading();
            }

            _worldTimeManager.SetTime(_playerJson);
        }

        /// <summary>
        /// Puts one spear and one fishing rod into the first empty backpack cells; _inventory must
        /// already be set by LoadSavedItems.
        /// </summary>
        private void LoadTutorialItems()
        {
            _inventory.Put(_inventory.FindFirstEmpty(), _items.Get("WoodenSpear").Uid, 1);
            _inventory.Put(_inventory.FindFirstEmpty(), _items.Get("Fishingrod").Uid, 1);
        }


        /// <summary>
        /// Restores a living player: position and vitals with their alert steps come from the
        /// record, then the world, quests and both tutorials load, and a game launch is counted.
        /// </summary>
        private void Loading()
        {
            var movement = Object.FindObjectOfType<Movement>();
            movement.transform.position = _playerJson.Position;
            _stats.First(x => x.Uid == "Health").SetValue(_playerJson.Health);
            _stats.First(x => x.Uid == "Hunger").SetValue(_playerJson.Hunger);
            _stats.First(x => x.Uid == "Thirst").SetValue(_playerJson.Thirst);
            _stats.First(x => x.Uid == "Health").CurrentAlertStep = _playerJson.HealthStep;
            _stats.First(x => x.Uid == "Hunger").CurrentAlertStep = _playerJson.HungerStep;
            _stats.First(x => x.Uid == "Thirst").CurrentAlertStep = _playerJson.ThirstStep;

            _builder.Load();

            _questManager.Load();
            _tutorial.Load();
            _interactable.Load();

            _statisticsInc.Fire("player.gameLaunch");
        }

        /// <summary>
        /// Refills all three vitals to their maximum, and a video respawn also rebuilds the
        /// backpack and belt and adds the tutorial kit. The record is marked alive with no respawn
        /// type before the world loads. The player is then placed above a free ground section and
        /// the result is saved at once, so a reload does not respawn again.
        /// </summary>
        private void Respawn()
        {
            var health = _stats.First(x => x.Uid == "Health");
            health.SetValue(health.Maximum);
            var hunger = _stats.First(x => x.Uid == "Hunger");
            hunger.SetValue(hunger.Maximum);
            var thirst = _stats.First(x => x.Uid == "Thirst");
            thirst.SetValue(thirst.Maximum);

            if (_playerJson.RespawnType == RespawnType.Video)
            {
                LoadSavedItems();
                LoadTutorialItems();
            }

            _playerJson.IsDie = false;
            _playerJson.RespawnType = RespawnType.None;

            _builder.Load();
            _questManager.Load();
            _tutorial.Load();
            _interactable.Load();

            var movement = Object.FindObjectOfType<Movement>();
            movement.transform.position = 
                _builder.GetFreeSectionAir(Air.Ground, Air.Center) + Vector3.up;

            _statisticsInc.Fire("player.gameLaunch");

            Save();
        }

        /// <summary>
        /// Creates the belt (5 cells) and backpack (20 cells) and fills the backpack from its first
        /// empty cell: start items first, then items saved on the previous record read straight
        /// from the data service. For example, with cells 0 and 1 taken and three start items,
        /// those go to 2, 3 and 4 and saved items follow from 5. If no cell is empty the index
        /// stays 0.
        /// </summary>
        private void LoadSavedItems()
        {
            var belt = _containers.Cell(new Settings
            {
                Uid = "Belt",
                Size = 5,
            });

            _inventory = _containers.Cell(new Settings
            {
                Uid = "Backpack",
                Size = 20,
            });

            var lastEmptyIndex = 0;
            for (var index = 0; index < _inventory.Storage.Cells.Length; index++)
            {
                var cell = _inventory.Storage.Cells[index];
                if (cell.Thing != null) continue;
                lastEmptyIndex = index;
                break;
            }

            foreach (var thing in _startIngredients.Backpack)
            {
                _inventory.Put(lastEmptyIndex++, thing.Thing, thing.Amount);
            }

            var oldPlayer = _dataService.GetObject<PlayerJson>(PlayerDataKey);
            if (oldPlayer != null)
            {
                _playerJson.IsDoneTutorial = oldPlayer.IsDoneTutorial;
                if (oldPlayer.SavedItems != null)
                {
                    // The level is carried over only when the previous record has a saved item
                    // list.
                    _playerJson.Level = oldPlayer.Level;

                    foreach (var thing in oldPlayer.SavedItems)
                    {
                        _inventory.Put(lastEmptyIndex++, new ThingType(thing.Thing.Uid), thing.Amount);
                    }
                }
            }

            // Belt start items fill belt cells from index 0 in order.
            for (var index = 0; index < _startIngredients.Belt.Length; index++)
            {
                var thing = _startIngredients.Belt[index];
                belt.Put(index, thing.Thing, thing.Amount);
            }

            // Saved items are emptied once placed; coins carry over from the previous record, or
            // are 0 without one.
            _playerJson.SavedItems = new List<Ingredient>();
            _playerJson.Dublon = oldPlayer == null ? 0 : oldPlayer.Dublon;
        }

        /// <summary>
        /// Saves once more than fifteen seconds of real time have passed. Each save credits exactly
        /// fifteen seconds to the game time statistic, whatever the real gap, and Save resets the
        /// clock.
        /// </summary>
        public void Tick()
        {
            if (Time.realtimeSinceStartup - _previous <= SaveTime) return;
            _statisticsAdd.Fire("player.gameTime", SaveTime);
            Save();
        }

        /// <summary>
        /// Places one foundation on the ground layer with grid cells two apart starting at 15, so
        /// xPos 1 and zPos 0 give X 17, Y 15 at world position (1, 0, 0).
        /// </summary>
        private void CreateThatchFoundation(Construction f, int xPos, int zPos)
        {
            var section = new Section
            {
                Uid = Guid.NewGuid().ToString(),
                Element = f.Uid,
                X = 15 + 2 * xPos,
                Y = 15 + 2 * zPos,
                Z = 0,
                Position = new Vector3(xPos, 0f, zPos),
                Orientation = Air.Ground,
            };
            _builder.Create(section, f);
        }

        /// <summary>
        /// Loads the builder first, then lays a 2 by 2 square of foundations over grid cells 15 and
        /// 17 on both axes.
        /// </summary>
        private void CreateStartingRaft()
        {
            var f = _constructions.Find("ThatchFoundation");
            _builder.Load();
            for (var i = 0; i < 2; i++)
            for (var k = 0; k < 2; k++)
                CreateThatchFoundation(f, i, k);
        }

        /// <summary>
        /// Starts a fresh game: clears interactions, quests, map events and local statistics, then
        /// makes a new record with full vitals and zero alert steps and a new shark record. It then
        /// fills the inventory, sets the world clock and lays the starting raft.
        /// </summary>
        public void Create()
        {
            _interactable.Clear();
            _questManager.Clear();
            _eventsManager.Clear();
            _statisticsManager.ClearLocal();
            
            _playerJson = _playerManager.Create();
            _playerJson.Health = _stats.First(x => x.Uid == "Health").Maximum;
            _playerJson.Hunger = _stats.First(x => x.Uid == "Hunger").Maximum;
            _playerJson.Thirst = _stats.First(x => x.Uid == "Thirst").Maximum;
            _playerJson.HealthStep = 0;
            _playerJson.HungerStep = 0;
            _playerJson.ThirstStep = 0;

            var sharkJson = _sharkManager.Create();
            sharkJson.BitesCount = 0;

            LoadSavedItems();

            _worldTimeManager.SetTime(_playerJson);

            CreateStartingRaft();

            // Both launch counters being empty marks the very first launch.
            if (_statisticsManager.Get("player.gameLaunch") == 0 && _statisticsManager.GetGlobalEntry("player.gameLaunch") == null)
            {
                // First launch only: 100 coins and a barrier at X 16, Y 16, position (0.5, 0,
                // 0.5), the middle of the 2 by 2 raft.
                _playerJson.Dublon = 100;
                var cB = _constructions.Find("ColliderBarrier");
                var barrier = _builder.Create(new Section
                {
                    Uid = Guid.NewGuid().ToString(),
                    Element = "ColliderBarrier",
                    X = 16,
                    Y = 16,
                    Z = 0,
                    Position = new Vector3(0.5f, 0f, 0.5f),
                    Orientation = Air.Center,
                }, cB);

                // Removes the barrier when the tutorial step named Look is done and then
                // unsubscribes itself; other steps are ignored.
                _stepDone = s =>
                {
                    if (s != "Look") return;
                    _builder.RemoveObject(barrier.Uid);
                    _tutorialStepDone.Unlisten(_stepDone);
                };
                _tutorialStepDone.Listen(_stepDone);
            }
            else
            {
                // Any later new game starts the tutorial at once instead.
                _tutorial.Start();
            }

            // Counted after the first-launch check above, so that check sees the count from before
            // this launch.
            _statisticsInc.Fire("player.gameLaunch");
        }
    }
}
