/*
 * Owns the placed raft pieces. It instantiates construction prefabs under one "Building" root and
 * records each section in three places: the shared Building grid, the saved BuilderJson and a
 * uid-to-object map. RemoveObject clears all three together. Support checks ask Building about
 * neighbouring cells. Save and SaveTutorial store the section list under two keys, and Load or
 * LoadTutorial clear every placed piece and rebuild from them.
 */
namespace Construct.Model
{
    using System.Collections.Generic;
    using System.Linq;
    using Acme.Cloud.DataService.Interfaces;
    using Construct.Intereface;
    using Survival.Components;
    using Survival.Controllers;
    using UnityEngine;
    using Zenject;

    // The built raft: makes the pieces, keeps their sections in Building and saves them.
    public class Builder
    {
        /// <summary>
        /// IDataService keys for the regular save and the tutorial snapshot.
        /// </summary>
        private const string DataKey = "Builder.Data";
        private const string TutorialKey = "Builder.Tutorial";
        private const string Barrier = "ColliderBarrier"; // the first launch's alone: a later launch builds without it

        private readonly DiContainer _container;
        private readonly IDataService _dataService;
        private readonly Building _building;
        private readonly Coordinates _coordinates;
        private readonly Constructions _constructions;
        private readonly StationManager _stations;

        /// <summary>
        /// Maps a section uid to its spawned GameObject. Create and RemoveObject keep it in step
        /// with _data.Sections and Building.
        /// </summary>
        private readonly Dictionary<string, GameObject> _objects = new Dictionary<string, GameObject>();
        /// <summary>
        /// The sections that Save writes. Build replaces it with a fresh object before re-creating
        /// pieces.
        /// </summary>
        private BuilderJson _data = new BuilderJson();
        /// <summary>
        /// Created lazily by the first Create. Once destroyed, Unity's overloaded null check makes
        /// the next Create build a new root.
        /// </summary>
        private Transform _root;

        public Builder(DiContainer container, IDataService dataService, Building building, Coordinates coordinates,
            Constructions constructions, StationManager stations)
        {
            _container = container;
            _dataService = dataService;
            _building = building;
            _coordinates = coordinates;
            _constructions = constructions;
            _stations = stations;
        }

        public ConstructionInstance Create(Construction construction, Air air, Vector3 position, Quaternion rotation)
        {
            // Builds a Section from the grid cell of the position, the air value, the construction
            // uid and the exact pose, then places it through the other overload.
            var section = new Section(_coordinates.ToGrid(position), air, construction.Uid, position, rotation);
            return Create(section, construction);
        }

        public ConstructionInstance Create(Section section, Construction construction)
        {
            if (_root == null)
            {
                _root = new GameObject("Building") {tag = "BuildFoundation"}.transform;
            }

            var obj = _container.InstantiatePrefab(construction.Prefab, _root);
            obj.tag = "Build";
            obj.transform.position = section.Position;
            // The rotation is rebuilt from the section's Angle around Y only, not copied from the
            // placement rotation.
            obj.transform.rotation = Quaternion.Euler(0, section.Angle, 0);
            // Multiplies the prefab's own scale, so a Scale of 1 keeps the prefab size.
            obj.transform.localScale *= construction.Scale;

            var instance = obj.AddComponent<ConstructionInstance>();
            instance.Uid = section.Uid;
            // The construction uid is also written into the section, so saved sections carry the
            // element that Build looks up on load.
            instance.Element = section.Element = construction.Uid;

            // The same section object goes into Building and the save list, and its uid keys the
            // object map; RemoveObject undoes all three.
            _building.Add(section);
            _data.Sections.Add(section);
            _objects[section.Uid] = obj;

            var station = obj.GetComponentInChildren<UIStationComponent>();
            if (station != null)
            {
                station.Uid = "." + section.Uid; // storages "Input.<uid>": the station panels key their cells by the part before the dot
                foreach (var collector in obj.GetComponentsInChildren<CollectorController>())
                {
                    collector.Uid = station.Uid;
                }

                // Registered only after the station and all its collectors share the dotted uid.
                _stations.InitializeStation(station);
            }

            return instance;
        }

        /// <summary>
        /// Ground, wall and center pieces need at least one occupied cell from the section's
        /// matching support list. In-water pieces need the section at Z 0 or below. Any other type
        /// gets false.
        /// </summary>
        public bool HasSupport(Section section, SectionType type)
        {
            switch (type)
            {
                case SectionType.Ground:
                    return Any(section.SupportGround());
                case SectionType.Wall:
                    return Any(section.SupportWall());
                case SectionType.Center:
                    return Any(section.SupportBarrle());
                case SectionType.InWater:
                    return section.Z <= 0;
                default:
                    return false;
            }
        }

        private bool Any(SectionChild[] children)
        {
            // True when at least one listed cell is occupied in Building; an empty array gives
            // false.
            return children.Any(child => !_building.IsEmpty(child, out _));
        }

        public GameObject Find(string uid)
        {
            // Null for an unknown uid, including a piece already removed.
            return _objects.TryGetValue(uid, out var obj) ? obj : null;
        }

        public void RemoveObject(string uid)
        {
            // Unknown uids return at once, so removing the same piece twice does nothing the
            // second time.
            if (!_objects.TryGetValue(uid, out var obj)) return;

            var section = _data.Sections.Find(s => s.Uid == uid);
            _building.Remove(section);
            _data.Sections.Remove(section);
            _objects.Remove(uid);

            // Destroyable children are notified before Object.Destroy, which Unity carries out at
            // the end of the frame.
            foreach (var destroyable in obj.GetComponentsInChildren<IDestroyable>())
            {
                destroyable.OnDestroyed();
            }

            Object.Destroy(obj);
        }

        // The position of the first air section that has no free piece on it (else of the first air section).
        public Vector3 GetFreeSectionAir(Air air, Air free)
        {
            var sections = _building.GetSectionsByAir(air);
            var section = sections.FirstOrDefault(s => _building.IsEmpty(new SectionChild(s.X, s.Y, s.Z, free), out _))
                          ?? sections.FirstOrDefault();
            // With no sections of that air at all, the origin is returned.
            return section == null ? Vector3.zero : section.Position;
        }

        public void Save()
        {
            // Stores the live section list as JSON. IDataService.Save is not called, so flushing
            // to disk happens elsewhere.
            _dataService.SetObject(DataKey, _data);
        }

        public void Load()
        {
            // When nothing is saved, GetObject gives null and an empty BuilderJson is built. The
            // current pieces are still cleared.
            Build(_dataService.GetObject<BuilderJson>(DataKey) ?? new BuilderJson());
        }

        public void SaveTutorial()
        {
            // Snapshots the current raft under the separate tutorial key and leaves the regular
            // save untouched.
            _dataService.SetObject(TutorialKey, _data);
        }

        // A new game after the tutorial starts from the raft saved when the tutorial was done.
        public void LoadTutorial()
        {
            var data = _dataService.GetObject<BuilderJson>(TutorialKey);
            // With no snapshot the current raft stays exactly as it is.
            if (data == null) return;

            // Every loaded section runs GenerateGuid before any piece is created from it.
            data.Sections.ForEach(s => s.GenerateGuid());
            Build(data);
        }

        private void Build(BuilderJson data)
        {
            // Keys are copied with ToList because RemoveObject edits the dictionary during the
            // loop.
            foreach (var uid in _objects.Keys.ToList())
            {
                RemoveObject(uid);
            }

            // A fresh list, because Create re-adds each section it rebuilds. Sections that are
            // skipped are therefore dropped from the next save.
            _data = new BuilderJson();
            foreach (var section in data.Sections.Where(s => s.Element != Barrier))
            {
                // When FindSafe gives false the section is skipped, so it disappears from the
                // world and from future saves.
                if (_constructions.FindSafe(section.Element, out var construction))
                {
                    Create(section, construction);
                }
            }
        }
    }
}
