/*
 * Mirrors a UI transform hierarchy as a tree: each node wraps the IInteractableWindow on its
 * transform, keeps child windows by uid and the interactable components found beneath it down to
 * the next nested window. It also holds an ordered list of uids requested for selection, from
 * which SelectComponent picks the first active one, while GetSelectedWindow chooses which open
 * descendant should own selection. Paths join window uids with dots from the top node down.
 */
using InteractableInterface.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InteractableInterface.Models
{
    public class WindowData
    {
        public IInteractableWindow Window;
        public string WindowPath;

        Dictionary<string, WindowData> _windows = new Dictionary<string, WindowData>();
        List<ComponentData> _components = new List<ComponentData>();
        List<string> _componentsSelectedUid = new List<string>();

        readonly Transform _transform;
        readonly Action<string, string> _onPress;

        /// <summary>
        /// Transform and callback are stored so the parameterless Refresh can rebuild the same
        /// node.
        /// </summary>
        public WindowData(Transform thisTransform, string parentPath, Action<string, string> onPress)
        {
            // parentPath == string.Empty для первого окна
            _transform = thisTransform;
            _onPress = onPress;
            Refresh(thisTransform, parentPath, onPress);
        }

        /// <summary>
        /// Rebuilds with an empty parent path, so this node's path becomes its own uid.
        /// </summary>
        internal void Refresh()
        {
            Refresh(_transform, string.Empty, _onPress);
        }

        void Refresh(Transform thisTransform, string parentPath, Action<string, string> onPress)
        {
            // Clearing drops the requested uids too; InteractableManager re-adds them from its
            // wait list after a rebuild.
            Clear();

            // The transform must carry an IInteractableWindow, because WindowUid is read from it
            // right away.
            Window = thisTransform.GetComponent<IInteractableWindow>();
            if (string.IsNullOrEmpty(parentPath))
                WindowPath = Window.WindowUid;
            else
                WindowPath = parentPath + "." + Window.WindowUid;

            FindAllChild(thisTransform, onPress);
        }

        /// <summary>
        /// Depth-first scan: a child carrying a window becomes a nested node that scans its own
        /// subtree, so the search stops there. Under Root &gt; Panel &gt; Button &gt; Popup(window)
        /// &gt; Ok, Button belongs to Root and Ok to Popup.
        /// </summary>
        void FindAllChild(Transform transform, Action<string, string> onPress)
        {
            for (int i = transform.childCount, y = 0; y < i; y++)
            {
                Transform child = transform.GetChild(y);

                IInteractableWindow window = child.GetComponent<IInteractableWindow>();

                if (window != null)
                {
                    // Two sibling windows with the same uid throw an exception naming this window
                    // and the repeated uid.
                    try { _windows.Add(window.WindowUid, new WindowData(child, WindowPath, onPress)); }
                    catch (Exception) { throw new Exception($"[WindowData : {Window.WindowUid}] Can't dublicate window with uid: '{window.WindowUid}'"); }
                }
                else
                {
                    IInteractableComponent[] components = child.GetComponents<IInteractableComponent>();

                    if (components != null)
                        foreach (var component in components)
                            _components.Add(new ComponentData(component, (RectTransform)child, WindowPath, onPress));

                    FindAllChild(child, onPress);
                }
            }
        }

        /// <summary>
        /// Only windows get onUpdate; components received their press callback when wrapped in
        /// ComponentData.
        /// </summary>
        public void Listen(Action onUpdate)
        {
            Window.Listen(onUpdate);

            foreach (var window in _windows)
                window.Value.Listen(onUpdate);
        }

        /// <summary>
        /// Also clears every component's press callback; a later Refresh re-attaches them by
        /// creating new ComponentData.
        /// </summary>
        public void Unlisten()
        {
            if(Window != null)
                Window.Unlisten();

            foreach (var window in _windows)
                window.Value.Unlisten();

            foreach (var com in _components)
                com.IComponent.Unlisten();
        }

        /// <summary>
        /// Searches direct children only; null when absent.
        /// </summary>
        public WindowData GetWindow(string uid)
        {
            return _windows.ContainsKey(uid) ? _windows[uid] : null;
        }

        public void AddSelectedComponent(string componentUid)
        {
            if (_componentsSelectedUid.Contains(componentUid)) return;
            _componentsSelectedUid.Add(componentUid);
        }

        public void RemoveSelectedComponent(string componentUid)
        {
            if (!_componentsSelectedUid.Contains(componentUid)) return;
            _componentsSelectedUid.Remove(componentUid);
        }
        /// <summary>
        /// Requested uids are tried in insertion order, later ones acting as fallbacks: with "a"
        /// inactive and "b" active, "b" is returned. A null or empty uid stops the search with
        /// null.
        /// </summary>
        public ComponentData SelectComponent()
        {
            for (int i = _componentsSelectedUid.Count, y = 0; y < i; y++)
            {
                string uid = _componentsSelectedUid[y];

                if (string.IsNullOrEmpty(uid))
                    return null;

                for (int c = _components.Count, y1 = 0; y1 < c; y1++)
                {
                    if (_components[y1].IComponent.ComponentUid == uid && _components[y1].Transform.gameObject.activeInHierarchy)
                        return _components[y1];
                }
            }
            return null;
        }

        /// <summary>
        /// The lists returned are the live requested-uid lists, not copies.
        /// </summary>
        internal List<Path> GetAllNeedSelect()
        {
            var list = new List<Path>
                {
                    new Path { WindowPath = WindowPath, ComponentUids = _componentsSelectedUid }
                };

            foreach (var w in _windows.Values)
            {
                list.AddRange(w.GetAllNeedSelect());
            }

            return list;
        }

        /// <summary>
        /// The last component flagged IsSelected, or null.
        /// </summary>
        public ComponentData GetSelectedComponent()
        {
            return _components.LastOrDefault(f => f.IComponent.IsSelected);
        }

        /// <summary>
        /// Inactive child windows are skipped; each active child contributes its own chosen
        /// descendant or itself. The last candidate with a selectable component wins, else the last
        /// candidate; null when no child is active.
        /// </summary>
        public WindowData GetSelectedWindow()
        {
            var windowData = new List<WindowData>();

            foreach (var item in _windows.Values)
            {
                if (!item.Window.IsActive) continue;
                var map = item.GetSelectedWindow();
                windowData.Add(map != null ? map : item);
            }

            if (windowData.Count <= 0) return null;

            var withSelection = windowData.LastOrDefault(f => f.SelectComponent() != null);
            return withSelection != null ? withSelection : windowData[windowData.Count - 1];
        }

        void Clear()
        {
            _windows.Clear();
            _components.Clear();
            _componentsSelectedUid.Clear();
        }

        /// <summary>
        /// Searches only this window's own components and returns the first uid match, or null.
        /// </summary>
        public RectTransform GetComponent(string componentUid)
        {
            for (int i = _components.Count, y = 0; y < i; y++)
            {
                ComponentData component = _components[y];
                if (component.IComponent.ComponentUid == componentUid)
                    return component.Transform;
            }
            return null;
        }
    }
}
