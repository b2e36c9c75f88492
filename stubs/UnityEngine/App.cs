// Stands in for Unity's Application, Screen, Camera, Input, Handheld, RenderSettings and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string version { get; set; } = "1.0.0";
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                // The path comes from the PERSISTENT_DATA_PATH variable or else a Survival folder
                // under local application data, and the folder is created on every read. Unity
                // gives a fixed per-platform folder for the app.
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Survival");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork; // online, as the ad mocks play
        /// <summary>
        /// This stub only logs the URL, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    public static class RenderSettings
    {
        public static Color ambientSkyColor { get; set; }
        public static Color fogColor { get; set; }
        public static Material skybox { get; set; } = new Material { name = "Default-Skybox" };
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = .3f;

        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public int pixelHeight => Screen.height;
        // perspective: tan of half the vertical field of view, and the screen's aspect
        float Tan => (float)Math.Tan(fieldOfView * .5f * Mathf.Deg2Rad);
        static float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 p)
        {
            var dir = transform.TransformDirection(new Vector3((p.x / Screen.width * 2 - 1) * Tan * Aspect, (p.y / Screen.height * 2 - 1) * Tan, 1));
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float nx = l.z == 0 ? 0 : l.x / (l.z * Tan * Aspect), ny = l.z == 0 ? 0 : l.y / (l.z * Tan);
            return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, l.z);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static string _active, _pending;

        /// The host registers each scene by name with the code that builds it.
        public static void AddScene(string name, Action build) => _scenes[name] = build;
        public static Scene GetActiveScene() => new Scene { name = _active };

        public static void LoadScene(string name)
        {
            if (!_scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered."); return; }
            _pending = name;
            // Outside a frame the scene is swapped at once, whereas Unity completes LoadScene only
            // in the next frame.
            if (!EngineLoop.InFrame) RunPending();
        }

        internal static void RunPending()
        {
            if (_pending == null) return;
            var name = _pending;
            _pending = null;
            EngineLoop.Unload(false);
            _active = name;
            EngineLoop.Deferred(_scenes[name]);
        }

        internal static void ResetAll()
        {
            _scenes.Clear();
            _active = _pending = null;
        }
    }
}
