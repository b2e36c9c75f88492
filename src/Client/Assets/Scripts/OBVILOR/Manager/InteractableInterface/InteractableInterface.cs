/*
 * Tracks selection across a nested UI window tree: a WindowData tree is built from the view's
 * root, register and unregister signals mark components as wanting selection, and each update
 * finds the deepest open window and its first selectable component, switching the view's
 * selection. Registrations are also kept in a wait list keyed by window path and replayed after
 * every tree rebuild. The current selection and the last clicked component are published through
 * two observables registered with the ObserverManager.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using InteractableInterface.Interfaces;
using InteractableInterface.Models;
using InteractableInterface.View;
using UnityEngine.UI;
using System;
using InteractableInterface.Signals;
using Observer.Models;
using LoadLevelManager.Signals;
using Observer;

namespace InteractableInterface
{
    public class InteractableManager
    {
        readonly ObserverManager _observerManager;
        readonly Observable<Select> _observableComponentSelect = new Observable<Select>("ComponentSelect", true);
        readonly Observable<Select> _observableComponentClicked = new Observable<Select>("ComponentClicked", true);
        InteractableInterface.Models.WindowData _windows;
        InteractableInterface.View.InteractableView _view;

        /// <summary>
        /// Window paths are window uids joined by dots, for example "Main.Shop"; empty segments are
        /// dropped on split.
        /// </summary>
        readonly char[] _separator = new char[] { '.' };
        readonly UpdateInterfaceTree _updateTree;
        readonly UnregisterInteractable _unregisterInteractable;
        readonly RegisterInteractable _registerInteractable;
        readonly UnloadLevel _onUnLoadLevel;

        /// <summary>
        /// Segments of the window found deepest open at the last UpdateState; PathEquals compares
        /// against it.
        /// </summary>
        List<string> _windowsOpened = new List<string>();
        List<Quests.SelectSteps> _selectSteps;
        Quests.SelectSteps _now;
        string _nowPath;
        string _nowComponentUid;

        public InteractableManager(
            ObserverManager observerManager,
            InteractableView view,
            UpdateInterfaceTree updateTree,
            UnregisterInteractable unregisterInteractable,
            RegisterInteractable registerInteractable,
            UnloadLevel onUnLoadLevel
            )
        {
            _observerManager = observerManager;
            _view = view;
            _updateTree = updateTree;
            _unregisterInteractable = unregisterInteractable;
            _registerInteractable = registerInteractable;
            _onUnLoadLevel = onUnLoadLevel;

            _observerManager.RegisterObservable(ref _observableComponentSelect);
            _observerManager.RegisterObservable(ref _observableComponentClicked);

            Init();
        }

        Select _componentSelect { get => _observableComponentSelect.Value; set => _observableComponentSelect.SetValue(value); }
        Select _componentClicked { get => _observableComponentClicked.Value; set => _observableComponentClicked.SetValue(value); }

        void Init()
        {
            // The root node gets an empty parent path and OnPress as every component's press
            // callback; Update is then registered with every window in the tree.
            _windows = new WindowData(_view.transform, string.Empty, OnPress);
            _windows.Listen(Update);

            foreach (var window in _waitRegister)
            {
                foreach(var c in window.Value)
                {
                    AddComponent(window.Key, c);
                }
            }
            Listen();
            Update();
        }

        public void Listen()
        {
            _updateTree.Listen(Refresh);
            _registerInteractable.Listen(AddSelectComponent);
            _unregisterInteractable.Listen(RemoveSelectComponent);
            _onUnLoadLevel.Listen(Dispose);
        }

        /// <summary>
        /// Subscribed to UnloadLevel, so a level unload detaches the manager from the view, the
        /// windows and all three tree signals.
        /// </summary>
        public void Dispose()
        {
            _view.Unlisten();
            _windows.Unlisten();
            _updateTree.Unlisten(Refresh);
            _registerInteractable.Unlisten(AddSelectComponent);
            _unregisterInteractable.Unlisten(RemoveSelectComponent);
            _onUnLoadLevel.Unlisten(Dispose);
        }

        /// <summary>
        /// The wait list is snapshotted first because WindowData.Refresh clears every node,
        /// including its requested uids. The Path objects share the wait list's List instances, but
        /// AddToWaitList finds each uid already present, so those lists are not changed during
        /// enumeration.
        /// </summary>
        void Refresh()
        {
            var paths = _waitRegister.Select(w => new Path { WindowPath = w.Key, ComponentUids = w.Value }).ToList();
            _windows.Unlisten();
            _windows.Refresh();
            _windows.Listen(Update);
            foreach (var p in paths)
            {
                foreach (var c in p.ComponentUids)
                {
                    AddSelectComponent(p.WindowPath, c);
                }
            }
            Update();
        }

        public void Update()
        {
            _view.UpdateState(UpdateState);
        }

        void OnPress(string path, string componentUid)
        {
            _componentClicked = new Select { Path = path, ComponentUid = componentUid };
        }

        /// <summary>
        /// Reads the old selection from the window opened last time, descends to the deepest open
        /// window and takes its first active requested component. The view is reselected only when
        /// path or uid differs from the published selection; with nothing selectable, the view gets
        /// null and the published uid is empty.
        /// </summary>
        void UpdateState()
        {
            ComponentData prevSelect = null;
            if (_windowsOpened.Count > 0)
            {
                var prevWindow = GetWindow(_windowsOpened.ToArray());
                prevSelect = prevWindow.GetSelectedComponent();
                _windowsOpened.Clear();
            }

            // Узнать открыли ли новое окно
            var map = _windows;
            while (GetSelectedWindow(ref map))
            {
                // Reaching "Main.Shop" appends the segments Main and Shop.
                _windowsOpened.AddRange(GetPath(map.WindowPath));
            }

            // Поиск нового выделения
            var newSelect = map.SelectComponent();
            if (newSelect != null)
            {
                if (_componentSelect.Path != newSelect.IComponent.Path ||
                    _componentSelect.ComponentUid != newSelect.IComponent.ComponentUid)
                {
                    if (prevSelect != null) Deselect(prevSelect);
                    Select(newSelect);
                }
                _componentSelect = new Select(newSelect);
            }
            else
            {
                if (prevSelect != null) Deselect(prevSelect);
                Select(null);
                _componentSelect = new Select { Path = map.WindowPath, ComponentUid = string.Empty };
            }
        }

        void Deselect(ComponentData component)
        {
            _view.Deselect(component);
        }

        void Select(ComponentData component)
        {
            _view.Select(component);
        }

        /// <summary>
        /// The path must resolve, since the window is used without a null check; the first
        /// component with that uid gives its RectTransform, or null.
        /// </summary>
        public RectTransform GetComponentTransform(string windowsPath, string componentUid)
        {
            string[] path = windowsPath.Split(_separator, StringSplitOptions.RemoveEmptyEntries);
            WindowData parrent = GetWindow(path);
            return parrent.GetComponent(componentUid);
        }
        /// <summary>
        /// The uid is recorded in the wait list even when the window is not found yet, so the next
        /// Refresh applies it.
        /// </summary>
        public void AddSelectComponent(string windowsPath, string componentUid)
        {
            AddComponent(windowsPath, componentUid);
            AddToWaitList(windowsPath, componentUid);
        }
        /// <summary>
        /// When the target window is the open one, the view selects its first active requested
        /// component unless that is already selected. Returns false on an unresolved path; callers
        /// ignore it.
        /// </summary>
        bool AddComponent(string windowsPath, string componentUid)
        {
            string[] path = windowsPath.Split(_separator, StringSplitOptions.RemoveEmptyEntries);

            WindowData parrent = GetWindow(path);

            if (parrent != null)
            {
                parrent.AddSelectedComponent(componentUid);

                if (PathEquals(path))
                {
                    var prevSelect = parrent.GetSelectedComponent();
                    var newSelect = parrent.SelectComponent();

                    if (newSelect != null)
                        if (prevSelect == null || prevSelect.IComponent.ComponentUid != newSelect.IComponent.ComponentUid)
                            Select(newSelect);
                }

                return true;
            }
            return false;
        }

        public void RemoveSelectComponent(string windowsPath, string componentUid)
        {
            RemoveComponent(windowsPath, componentUid);
            RemoveAtWaitList(windowsPath, componentUid);
        }
        /// <summary>
        /// In the open window, whichever component reports IsSelected is deselected before the uid
        /// is dropped.
        /// </summary>
        bool RemoveComponent(string windowsPath, string componentUid)
        {
            string[] path = windowsPath.Split(_separator, StringSplitOptions.RemoveEmptyEntries);

            WindowData parrent = GetWindow(path);

            if (parrent != null)
            {
                if (PathEquals(path))
                {
                    var select = parrent.GetSelectedComponent();
                    if (select != null) Deselect(select);
                }

                parrent.RemoveSelectedComponent(componentUid);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Window path to requested uids, without duplicates per window; removing the last uid
        /// leaves an empty list under the key.
        /// </summary>
        readonly Dictionary<string, List<string>> _waitRegister = new Dictionary<string, List<string>>();

        void AddToWaitList(string windowPath, string componentUId)
        {
            if (_waitRegister.ContainsKey(windowPath))
            {
                if (!_waitRegister[windowPath].Contains(componentUId))
                    _waitRegister[windowPath].Add(componentUId);
            }
            else
                _waitRegister.Add(windowPath, new List<string> { componentUId });
        }

        void RemoveAtWaitList(string windowPath, string componentUId)
        {
            if (_waitRegister.ContainsKey(windowPath))
                _waitRegister[windowPath].Remove(componentUId);
        }

        /// <summary>
        /// Each segment is looked up in the window found for the one before, or in the root's
        /// children when that lookup gave null; an empty path gives null.
        /// </summary>
        WindowData GetWindow(string[] path)
        {
            WindowData parrent = null;
            for (int i = 0, length = path.Length; i < length; i++)
            {
                if (parrent == null)
                    parrent = _windows.GetWindow(path[i]);
                else
                    parrent = parrent.GetWindow(path[i]);
            }
            return parrent;
        }

        public bool GetSelectedWindow(ref WindowData window)
        {
            var map = window.GetSelectedWindow();

            if (map != null)
            {
                window = map;
                return true;
            }
            return false;
        }

        /// <summary>
        /// ["Main","Shop"] matches opened segments Main, Shop, but not Main alone.
        /// </summary>
        bool PathEquals(string[] path)
        {
            if (path.Length != _windowsOpened.Count)
                return false;

            return !_windowsOpened.Where((string t, int i) => path[i] != t).Any();
        }

        string[] GetPath(string path)
        {
            return path.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    class Path
    {
        public string WindowPath;
        public List<string> ComponentUids;
    }
}
