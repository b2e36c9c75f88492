// Stands in for Unity's Application, Screen, Camera, Input, Handheld, RenderSettings and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { WindowsPlayer = 2, LinuxPlayer = 13, Android = 11, IPhonePlayer = 8 }

    public static class Application
    {
        public static string version { get; set; } = "1.0.0";
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Survival");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        public static void Quit() => Debug.Log("Application.Quit");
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
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = .3f, farClipPlane = 1000, orthographicSize = 5, depth;
        public bool orthographic;
        public Color backgroundColor;
        public int cullingMask = -1;

        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)Screen.width / Screen.height;
        float Tan => Mathf.Tan(fieldOfView * .5f * Mathf.Deg2Rad);

        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = p.x / pixelWidth * 2 - 1, ny = p.y / pixelHeight * 2 - 1;
            var t = transform;
            if (orthographic)
                return new Ray(t.position + t.right * nx * orthographicSize * aspect + t.up * ny * orthographicSize, t.forward);
            var dir = t.TransformDirection(new Vector3(nx * Tan * aspect, ny * Tan, 1));
            return new Ray(t.position + dir * nearClipPlane, dir);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float nx, ny;
            if (orthographic) { nx = l.x / (orthographicSize * aspect); ny = l.y / orthographicSize; }
            else { nx = l.z == 0 ? 0 : l.x / (l.z * Tan * aspect); ny = l.z == 0 ? 0 : l.y / (l.z * Tan); }
            return new Vector3((nx + 1) / 2 * pixelWidth, (ny + 1) / 2 * pixelHeight, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float nx = p.x / pixelWidth * 2 - 1, ny = p.y / pixelHeight * 2 - 1;
            var l = orthographic
                ? new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, p.z)
                : new Vector3(nx * Tan * aspect * p.z, ny * Tan * p.z, p.z);
            return transform.position + transform.rotation * l;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public bool IsValid() => name != null;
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
            if (!EngineLoop.InFrame) RunPending();
        }

        internal static void RunPending()
        {
            if (_pending == null) return;
            var name = _pending;
            _pending = null;
            EngineLoop.Unload(false);
            _active = name;
            Time._levelStart = Time.time;
            EngineLoop.Deferred(_scenes[name]);
        }

        internal static void ResetAll()
        {
            _scenes.Clear();
            _active = _pending = null;
        }
    }
}
