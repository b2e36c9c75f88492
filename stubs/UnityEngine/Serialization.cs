// Stands in for Unity's serialization: serialized fields, JsonUtility, Resources (JSON data), placeholders for unset references, Instantiate's copy, PlayerPrefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Serialization;

namespace UnityEngine
{
    // Which fields Unity serializes and how to make values of a type.
    internal static class Ser
    {
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        internal static readonly Assembly Engine = typeof(Object).Assembly;
        static readonly Type[] Internal = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject), typeof(ScriptableObject) };

        /// Serialized instance fields: public or [SerializeField] (any field of an engine type), not readonly/[NonSerialized].
        internal static FieldInfo[] Fields(Type type)
        {
            if (_fields.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && !Internal.Contains(t); t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(fi => !fi.IsDefined(typeof(NonSerializedAttribute)) && Serializable(fi.FieldType) && (t.Assembly == Engine
                        || !fi.IsInitOnly && (fi.IsPublic || fi.IsDefined(typeof(SerializeField))))));
            return _fields[type] = list.ToArray();
        }

        internal static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
            var e = Element(t);
            if (e != null) return Element(e) == null && Serializable(e);
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract;
        }

        /// The element type of an array or List, else null.
        internal static Type Element(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        internal static object New(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        /// An array or List of type t holding the values.
        internal static IList List(Type t, IList<object> values)
        {
            var list = t.IsArray ? Array.CreateInstance(t.GetElementType(), values.Count) : (IList)Activator.CreateInstance(t);
            for (var i = 0; i < values.Count; i++)
                if (t.IsArray) list[i] = values[i]; else list.Add(values[i]);
            return list;
        }

        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (_types.TryGetValue(name, out var t)) return t;
            t = Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(x => x != null);
            return _types[name] = t;
        }

    }

    // Blank objects for serialized engine references that no data sets (what a scene or prefab would hold).
    internal static class Placeholders
    {
        static readonly List<object> _filling = new List<object>();

        /// Gives every null serialized field of `o` its placeholder; `asset` keeps the objects made out of the scene.
        internal static void Fill(object o, bool asset, JObject data = null, int depth = 0)
        {
            if (depth > 10) return;
            var type = o.GetType();
            var engine = type.Assembly == Ser.Engine; // engine types take what the data gives, nothing more
            if (engine && data == null) return;
            _filling.Add(o);
            try
            {
                foreach (var f in Ser.Fields(type))
                {
                    var tok = data == null ? null : Token(data, f);
                    if (tok != null) f.SetValue(o, Read(tok, f.FieldType, f.Name, o, asset, depth));
                    else if (engine) continue;
                    else if (f.GetValue(o) == null) f.SetValue(o, Make(f.FieldType, f.Name, o, asset, depth));
                    else if (f.FieldType.IsValueType && !f.FieldType.IsPrimitive && !f.FieldType.IsEnum)
                    {
                        var v = f.GetValue(o); // a struct's strings too are ""
                        Fill(v, asset, null, depth + 1);
                        f.SetValue(o, v);
                    }
                    else if (!f.FieldType.IsValueType && Ser.Element(f.FieldType) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                        Fill(f.GetValue(o), asset, null, depth + 1);
                }
            }
            finally { _filling.Remove(o); }
            if (o is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
        }

        internal static JToken Token(JObject data, FieldInfo f)
        {
            if (data.TryGetValue(f.Name, out var t)) return t;
            foreach (var a in f.GetCustomAttributes<FormerlySerializedAsAttribute>())
                if (data.TryGetValue(a.oldName, out t)) return t;
            return null;
        }

        /// The value for a field the data leaves out.
        static object Make(Type t, string name, object owner, bool asset, int depth)
        {
            // An engine reference that no data sets gets a new blank object here, unlike Unity,
            // where such a field stays null.
            if (typeof(Object).IsAssignableFrom(t)) return Blank(t, name, owner, asset, null, depth);
            if (t == typeof(string) || Ser.Element(t) != null) return Ser.New(t);
            if (t.IsValueType) return Activator.CreateInstance(t);
            var v = Ser.New(t);
            Fill(v, asset, null, depth + 1);
            return v;
        }

        /// A new engine object of type t for a field called `name` of `owner`, with `data` applied.
        internal static Object Blank(Type t, string name, object owner, bool asset, JObject data, int depth)
        {
            var given = data?.Value<string>("$type");
            if (given != null) t = Ser.FindType(given) ?? t;
            var near = _filling.LastOrDefault(t.IsInstanceOfType);
            if (near != null && data == null) return (Object)near;
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                if (t.IsAbstract) return (owner as Component)?.GetComponent(t); // a prefab's reference to a component of its own object
                // the component whose data this is (through plain objects), none for an asset's own data (a loaded one too)
                var parent = owner == null ? null : ((owner as Component) ?? _filling.LastOrDefault(x => x is Component || x is ScriptableObject) as Component)?.transform;
                var go = Resources.ReadGameObject(data, name, parent, asset || parent == null);
                if (t == typeof(GameObject)) return go;
                return typeof(Transform).IsAssignableFrom(t) ? go.AddComponent(t) : go.AddComponent(t, data);
            }
            if (t.IsAbstract) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                var so = (ScriptableObject)Ser.New(t);
                so.name = name;
                Fill(so, true, data, depth + 1);
                Messages.Send(so, "Awake");
                Messages.Send(so, "OnEnable");
                return so;
            }
            var obj = (Object)Ser.New(t);
            obj.name = name;
            if (data != null) Fill(obj, true, data, depth + 1);
            return obj;
        }

        /// A value of type t from its JSON, by the data rules (strings name assets, objects make placeholders).
        internal static object Read(JToken tok, Type t, string name, object owner, bool asset, int depth)
        {
            if (tok.Type == JTokenType.Null) return Make(t, name, owner, asset, depth);
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (tok.Type == JTokenType.String)
                {
                    var s = (string)tok;
                    return (Resources.Exists(s) ? Resources.Load(s, t) : null) ?? Blank(t, Path.GetFileName(s), owner, asset, null, depth);
                }
                return tok is JObject o ? Blank(t, o.Value<string>("$name") ?? name, owner, asset, o, depth) : null;
            }
            var e = Ser.Element(t);
            if (e != null)
                return Ser.List(t, (tok as JArray ?? new JArray()).Select(x => Read(x, e, name, owner, asset, depth)).ToList());
            return Json.Read(tok, t, null, depth, (jo, v) => Fill(v, asset, jo, depth + 1));
        }
    }

    // JSON of plain values (Unity's JsonUtility rules), shared by JsonUtility and Resources.
    internal static class Json
    {
        internal static JToken Write(object v, Type t, int depth = 0)
        {
            if (typeof(Object).IsAssignableFrom(t) && depth > 0) return new JObject { ["instanceID"] = v is Object o && o ? o.GetInstanceID() : 0 };
            if (t == typeof(string)) return (string)v ?? "";
            if (t.IsEnum) return Convert.ToInt64(v);
            if (t.IsPrimitive) return JToken.FromObject(v);
            var e = Ser.Element(t);
            if (e != null) return new JArray(((IEnumerable)v ?? new object[0]).Cast<object>().Select(x => Write(x, e, depth)));
            var obj = new JObject();
            if (depth > 10) return obj;
            v ??= Ser.New(t);
            (v as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in Ser.Fields(v.GetType())) obj[f.Name] = Write(f.GetValue(v), f.FieldType, depth + 1);
            return obj;
        }

        /// Reads a plain value; `into` is overwritten when given; `fill` applies an object's fields (with the caller's rules).
        internal static object Read(JToken tok, Type t, object into, int depth, Action<JObject, object> fill = null)
        {
            if (t == typeof(string)) return tok.Type == JTokenType.Null ? "" : (string)tok;
            if (t.IsEnum)
                return tok.Type == JTokenType.String ? Enum.Parse(t, (string)tok, true) : Enum.ToObject(t, tok.ToObject<long>());
            if (t.IsPrimitive) return tok.Type == JTokenType.Null ? Activator.CreateInstance(t) : tok.ToObject(t);
            if (t == typeof(LayerMask) && tok.Type == JTokenType.Integer) return (LayerMask)(int)tok;
            if (typeof(Object).IsAssignableFrom(t)) return into;
            var e = Ser.Element(t);
            if (e != null)
                return Ser.List(t, (tok as JArray ?? new JArray()).Select(x => Read(x, e, null, depth + 1, fill)).ToList());
            var target = into ?? Ser.New(t);
            if (tok is JObject jo && depth <= 10)
            {
                if (fill != null) fill(jo, target);
                else Overwrite(jo, target, depth);
            }
            return target;
        }

        internal static void Overwrite(JObject jo, object target, int depth)
        {
            foreach (var f in Ser.Fields(target.GetType()))
            {
                var tok = Placeholders.Token(jo, f);
                if (tok != null) f.SetValue(target, Read(tok, f.FieldType, f.GetValue(target), depth + 1));
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => obj == null ? "" : Json.Write(obj, obj.GetType()).ToString(Formatting.None);
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            // An instance of any type is made here, UnityEngine.Object subclasses included, unlike
            // Unity, whose FromJson throws an ArgumentException for MonoBehaviour and
            // ScriptableObject types.
            var o = Ser.New(typeof(T));
            Json.Overwrite(JObject.Parse(json), o, 0);
            return (T)o;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        /// <summary>
        /// Each resource is read from a JSON file in a Resources folder beside the application,
        /// unlike Unity, which loads assets from the Resources folders built into the player.
        /// </summary>
        static string File(string path) => Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
        internal static bool Exists(string path) => _cache.ContainsKey(path) || System.IO.File.Exists(File(path));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// Reads Resources/<path>.json into a new inert object (kept for later loads); null when absent.
        internal static Object Load(string path, Type type)
        {
            if (!_cache.TryGetValue(path, out var o))
            {
                if (!System.IO.File.Exists(File(path))) return null;
                var data = JObject.Parse(System.IO.File.ReadAllText(File(path)));
                var t = Ser.FindType(data.Value<string>("$type") ?? "") ?? (type == typeof(Object) ? typeof(GameObject) : type);
                EngineLoop._buildingAsset++;
                try { o = Placeholders.Blank(t, Path.GetFileName(path), null, true, data, 0); }
                finally { EngineLoop._buildingAsset--; }
                if (o == null) return null;
                o.name = data.Value<string>("$name") ?? Path.GetFileName(path);
                if (o is Component c) c.gameObject.name = o.name;
                _cache[path] = o;
            }
            if (type.IsInstanceOfType(o)) return o;
            var go = o as GameObject ?? (o as Component)?.gameObject;
            if (go == null) return null;
            return type.IsInstanceOfType(go) ? go : typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        /// A GameObject from its JSON: "$name", "$active", "$tag", "$layer", "$localPosition", "$sizeDelta", "$children" (GameObjects), "$components" (each with "$type").
        internal static GameObject ReadGameObject(JObject data, string name, Transform parent, bool asset)
        {
            var go = new GameObject(data?.Value<string>("$name") ?? name, !asset);
            go.transform.SetParent(parent, false);
            if (data == null) return go;
            go.tag = data.Value<string>("$tag") ?? go.tag;
            go.layer = data.Value<int?>("$layer") ?? 0;
            if (data["$localPosition"] is JObject lp) go.transform.localPosition = (Vector3)Json.Read(lp, typeof(Vector3), null, 0);
            if (data["$sizeDelta"] is JObject sd) ((RectTransform)go.transform).sizeDelta = (Vector2)Json.Read(sd, typeof(Vector2), null, 0);
            if (data["$active"]?.Value<bool>() == false) go.SetActive(false);
            foreach (var ch in (data["$children"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var t = Ser.FindType(ch.Value<string>("$type") ?? "");
                if (t != null) Placeholders.Blank(t, "GameObject", go.transform, asset, ch, 0);
                else ReadGameObject(ch, "GameObject", go.transform, asset);
            }
            foreach (var c in (data["$components"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var t = Ser.FindType(c.Value<string>("$type") ?? "");
                if (t == null) Debug.LogError("Unknown component type " + c.Value<string>("$type"));
                else go.AddComponent(t, c);
            }
            return go;
        }

        internal static void ResetAll() => _cache.Clear();
    }

    // The copy that Instantiate makes.
    internal static class Cloner
    {
        static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Transform parent, bool worldStays)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                if (original is ScriptableObject) CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(src, map);
            root.name = src.name + "(Clone)";
            foreach (var p in map.ToArray()) if (p.Key is Component c && !(c is Transform)) CopyFields(c, p.Value, map, 0);
            if (parent != null) root.transform.SetParent(parent, worldStays);
            EngineLoop.Deferred(() =>
            {
                foreach (var go in map.Values.OfType<GameObject>())
                {
                    go._inScene = true;
                    EngineLoop._objects.Add(go);
                }
                foreach (var c in map.Values.OfType<Component>()) EngineLoop.Added(c);
            });
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            go._activeSelf = src._activeSelf;
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            t._localPosition = st._localPosition; t._localRotation = st._localRotation; t._localScale = st._localScale;
            CopyFields(st, t, map, 0);
            map[st] = t;
            foreach (var c in src._components)
                if (Object.Alive(c) && !(c is Transform))
                {
                    var copy = (Component)Ser.New(c.GetType());
                    go.Attach(copy);
                    if (c is Behaviour b) ((Behaviour)copy).SetEnabled(b.enabled);
                    map[c] = copy;
                }
            foreach (var ch in st._children)
                if (Object.Alive(ch)) CopyTree(ch.gameObject, map).transform.SetParentRaw(t);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Ser.Fields(src.GetType()))
            {
                var v = Copy(f.GetValue(src), map, depth);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            var t = v.GetType();
            if (Ser.Element(t) != null)
                return Ser.List(t, ((IList)v).Cast<object>().Select(x => Copy(x, map, depth)).Select(x => x == Skip ? null : x).ToList());
            if (!Ser.Serializable(t) && !t.IsValueType || depth > 10) return Skip;
            if (t.IsValueType && !t.IsDefined(typeof(SerializableAttribute), false)) return v;
            var copy = t.IsValueType ? v : Ser.New(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }

    // Kept in memory, written by Save and when the app quits (EngineLoop.Reset).
    public static class PlayerPrefs
    {
        static JObject _data;
        static bool _dirty;
        /// <summary>
        /// Values are kept in a JSON file under persistentDataPath, unlike Unity, which stores
        /// PlayerPrefs in a platform store such as the Windows registry.
        /// </summary>
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static JObject Data => _data ??= System.IO.File.Exists(File) ? JObject.Parse(System.IO.File.ReadAllText(File)) : new JObject();

        static void Set(string key, JToken value) { Data[key] = value; _dirty = true; }
        static T Get<T>(string key, T def, JTokenType type) => Data.TryGetValue(key, out var v) && v.Type == type ? v.ToObject<T>() : def;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue, JTokenType.Integer);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue, JTokenType.String);
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { Data.Remove(key); _dirty = true; }
        public static void DeleteAll() { Data.RemoveAll(); _dirty = true; }
        public static void Save()
        {
            if (_data != null) System.IO.File.WriteAllText(File, _data.ToString(Formatting.None));
            _dirty = false;
        }

        internal static void ResetAll()
        {
            if (_dirty) Save();
            _data = null;
        }
    }
}
