using System;
using System.Collections.Generic;
using Acme.Gui;
using Acme.Installers;
using Installers;
using InteractableDescription.Installer;
using InteractableInterface.Installer;
using InteractableTutorial.Installer;
using Other;
using Other.UISupport;
using Survival.Components.Tags;
using Survival.Drawers;
using Survival.Helpers;
using Survival.Map;
using Survival.Views;
using Survival.Views.EventsMessage;
using Survival.Views.TextMessage;
using Survival.Widgets;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using Zenject;

namespace Host
{
    /// Does the engine's part: registers the scenes as Unity's would hold them, starts the project context,
    /// loads the first scene and runs frames.
    public static class Game
    {
        /// <summary>
        /// Fixed frame time of 1/30 s, so Main's default 300 frames are 10 s of game time.
        /// </summary>
        public const float Step = 1f / 30f;

        /// Starts the game anew in this process at the given scene ("Splash" as the player starts it).
        public static void Start(string scene = "Splash")
        {
            EngineLoop.Reset();
            // Set before LoadScene: Zenject builds the project context when the first scene
            // context starts, and reads its installers then.
            ProjectContext.Configure = project =>
            {
                var go = project.gameObject;
                project.Installers = new List<MonoInstaller>
                {
                    go.AddComponent<AcmeInstaller>(), go.AddComponent<GameInstaller>(),
                    go.AddComponent<StatisticInstaller>(), go.AddComponent<AdvertiseInstaller>()
                };
                project.ScriptableObjectInstallers = new List<ScriptableObjectInstaller>
                {
                    Load<GameDataInstaller>(), Load<AdvertiseSettingsInstaller>(), Load<LocalPushSettingsInstaller>(), Load<UIAtlases>()
                };
            };
            // Start and Main load scenes by these names.
            SceneManager.AddScene("Splash", Splash);
            SceneManager.AddScene("Map", Map);
            SceneManager.AddScene("Game", GameScene);
            SceneManager.AddScene("GameOver", GameOver);
            SceneManager.LoadScene(scene);
        }

        public static void Run(int frames)
        {
            // A count of zero or less runs no frame.
            for (var i = 0; i < frames; i++)
                EngineLoop.Frame(Step);
        }

        /// <summary>
        /// Found under Resources by the class name alone; with no such asset Resources.Load gives
        /// null.
        /// </summary>
        static T Load<T>() where T : ScriptableObject => Resources.Load<T>(typeof(T).Name);

        /// <summary>
        /// Only the scriptable installers go in here; Install appends the mono ones in call order.
        /// </summary>
        static SceneContext Context(params ScriptableObjectInstaller[] assets)
        {
            var context = new GameObject("SceneContext").AddComponent<SceneContext>();
            context.ScriptableObjectInstallers = new List<ScriptableObjectInstaller>(assets);
            return context;
        }

        static void Install<T>(SceneContext context) where T : MonoInstaller =>
            context.Installers.Add(context.gameObject.AddComponent<T>());

        static Transform Camera()
        {
            // Tagged so Camera.main finds it.
            var camera = new GameObject("Main Camera") {tag = "MainCamera"};
            return camera.AddComponent<UnityEngine.Camera>().transform;
        }

        static T Object<T>() where T : Component => new GameObject(typeof(T).Name).AddComponent<T>();

        static void Splash()
        {
            Context();
            Camera();
            Object<SplashScreenView>();
        }

        static void Map()
        {
            var context = Context(Load<SurvivalSettingsInstaller>(), Load<PrefabsInstaller>(), Load<MapSettings>(), Load<TimelinesInstaller>());
            Install<MapInstaller>(context);
            Camera();
            Object<UIHudInterface>();
            Object<PlayableDirector>();
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("MapPanView")); // the pan bounds enclose the locations
            Object<AudioPlayer>();
        }

        static void GameScene()
        {
            var context = Context(Load<SurvivalSettingsInstaller>(), Load<PrefabsInstaller>(), Load<DescriptionPrefabInstaller>());
            Install<SurvivalInstaller>(context);
            Install<InteractableInterfaceInstaller>(context);
            Install<InteractableTutorialInstaller>(context);
            Install<DescriptionInstaller>(context);
            var camera = Camera();
            Object<UIHudController>().gameObject.AddComponent<Canvas>();
            Object<UIHudInterface>();
            Object<AudioPlayer>();
            // the player stands in the middle of a start foundation (where a respawn puts him); its first child is the camera at eye height, the arms in view
            var player = Object<Movement>().transform;
            player.tag = "Player";
            player.position = new Vector3(0f, 1.1f, 0f);
            // Passing false keeps the local values, so the eye ends up at 1.1 + 0.6 = 1.7 in world
            // y.
            camera.SetParent(player, false);
            camera.SetAsFirstSibling();
            camera.localPosition = new Vector3(0, 0.6f, 0);
            var water = new GameObject("Water") {tag = "Water", layer = LayerMask.NameToLayer("Water")};
            // Spans y -2.5 to -1.5 and is 1000 units square.
            water.AddComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);
            water.transform.position = new Vector3(0, -2f, 0); // a swimmer floats below sea level (y < 0: the shark hunts him)
            var surface = new GameObject("WaterSurface") {tag = "Water", layer = LayerMask.NameToLayer("Water")}.AddComponent<BoxCollider>();
            // Spans y -1.5 to 0, meeting the top of the water box; as a trigger it blocks nothing.
            surface.size = new Vector3(1000, 1.5f, 1000);
            surface.isTrigger = true; // the sea from its surface at y 0, where debris floats and the hook and rod land, down to where a swimmer floats
            surface.transform.position = new Vector3(0, -0.75f, 0);
            var arms = Object<ArmsDrawer>().transform;
            arms.SetParent(camera, false);
            // HookDrawer takes the first HandTag it finds, so keep only this one.
            Object<HandTag>().transform.SetParent(arms, false);
            Object<FishingRodTag>().transform.SetParent(arms, false);
            Object<BuilderPreview>();
            // Renamed so the copy goes by the plain name "Rock".
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Rock")).name = "Rock"; // a resource node by the raft
            Object<UITextMessage>();
            var events = new GameObject("EventsMessageView");
            events.AddComponent<UnityEngine.UI.Image>();
            events.AddComponent<Animator>();
            events.AddComponent<EventsMessageView>();
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("TutorialScene"));
            camera.gameObject.AddComponent<Animator>(); // the screen shake of a shark attack
            Object<NightLight>();
        }

        static void GameOver()
        {
            var context = Context(Load<GameOverSettingsInstaller>());
            Install<GameOverInstaller>(context);
            Camera();
            Object<UIHudController>();
            Object<UIHudInterface>();
        }
    }

    public static class Program
    {
        /// dotnet run --project host [-- scene [frames]]
        public static int Main(string[] args)
        {
            Game.Start(args.Length > 0 ? args[0] : "Splash");
            // A frame count that isn't an integer makes int.Parse throw after the scene has
            // loaded.
            Game.Run(args.Length > 1 ? int.Parse(args[1]) : 300);
            Debug.Log($"[Host] {SceneManager.GetActiveScene().name} after {Time.time:0.0} s");
            EngineLoop.Reset(); // the app quits: what it saves on quit is written
            return 0;
        }
    }
}
