/*
 * A settings asset that binds the game-over box view, the boxes-window settings and the three
 * window prefabs. Each prefab is handed only to its UiControllerFactory. Anything else that asks
 * for the window type gets one shared instance built by that factory.
 */
using Acme.Gui;
using Survival.GameOver;
using Things.Models;
using UnityEngine;
using Zenject;

namespace Installers
{
    [CreateAssetMenu(menuName = "Settings/GameOver Settings", fileName = "GameOverSettings")]
    public class GameOverSettingsInstaller : ScriptableObjectInstaller<GameOverSettingsInstaller>
    {
        [SerializeField] private BoxView _box;
        
        [SerializeField] private BoxesWindowView _boxes;
        [SerializeField] private RespawnWindowView _respawn;
        [SerializeField] private StatisticsWindowView _statistics;

        [Header("Inventory")]
        [SerializeField] private Items _items;

        [SerializeField] private BoxesWindowManager.Settings _settings;

        public override void InstallBindings()
        {
            // BindInstance hands out the asset's own serialized objects as they are.
            Container.BindInstance(_box);
            Container.BindInstance(_settings);
            
            BindWindow(_boxes);
            BindWindow(_statistics);
            BindWindow(_respawn);
        }

        /// <summary>
        /// The prefab binding applies only inside UiControllerFactory&lt;T&gt;; every other request
        /// for T goes through that factory once and then reuses the result.
        /// </summary>
        private void BindWindow<T>(T prefab) where T : Object
        {
            Container.Bind<T>().FromMethod(x => prefab).WhenInjectedInto<UiControllerFactory<T>>();
            Container.Bind<T>().FromFactory<UiControllerFactory<T>>().AsSingle();
        }
    }
}
