/*
 * Owns the in-memory PlayerJson. The constructor loads it from the data service key Player.Data
 * and hands it to ContainersFactory. Save lets the containers write into it before storing it
 * under the same key. Create replaces it with a blank record, which is stored only when Save runs.
 */
using Acme.Cloud.DataService.Interfaces;
using Containers.Controllers;
using Save.Models;

namespace Survival.Controllers
{
    public class PlayerManager
    {
        private readonly IDataService _dataService;
        private readonly ContainersFactory _container;

        public PlayerManager(IDataService dataService, ContainersFactory container)
        {
            _dataService = dataService;
            _container = container;
            Initialize();
        }

        /// <summary>
        /// True when there is no saved record, or when the saved player died and chose
        /// RespawnType.NewGame.
        /// </summary>
        public bool IsNewPlayer => _player == null || (_player.IsDie && _player.RespawnType == RespawnType.NewGame);

        private PlayerJson _player;

        private void Initialize()
        {
            _player = _dataService.GetObject<PlayerJson>("Player.Data");
            if (_player != null) _container.Load(_player);
        }

        public void Save()
        {
            _container.Save(_player);
            _dataService.SetObject("Player.Data", _player);
        }

        public void RemoveAllContainers()
        {
            _player.Containers = new System.Collections.Generic.List<Containers.Models.StorageJson>();
            _player.Entries = null;
            _container.RemoveAllContainers();
        }

        public PlayerJson GetPlayerJson()
        {
            return _player;
        }

        public PlayerJson Create()
        {
            _player = new PlayerJson();
            return _player;
        }
    }
}
