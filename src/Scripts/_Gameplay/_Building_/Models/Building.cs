/*
 * Stores placed sections grouped by vertical level Z and answers occupancy queries by grid index
 * and Air orientation, converting world positions through Coordinates. Listeners are called only
 * when a section is added through the overload with notify set to true; removal notifies no one.
 */
namespace Construct.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class Building
    {
        private readonly Coordinates _coordinates;
        private int _lastUid = 10000;

        private readonly Dictionary<int, List<Section>> _sections =
            new Dictionary<int, List<Section>>();

        private readonly List<Action<Section>> _listeners = new List<Action<Section>>();


        public Building(Coordinates coordinates)
        {
            _coordinates = coordinates;
        }


        /// <summary>
        /// A one-argument call Add(section) binds to this overload, not the optional-parameter one
        /// below, so it never notifies listeners.
        /// </summary>
        public void Add(Section section)
        {
            _lastUid++;

            if (_sections.ContainsKey(section.Z))
            {
                _sections[section.Z].Add(section);
            }
            else
            {
                _sections.Add(section.Z, new List<Section> {section});
            }
        }

        public Section Add(Section section, bool notify = false)
        {
            Add(section);

            if (notify)
            {
                Fire(section);
            }

            return section;
        }


        public void Listen(Action<Section> onAdd)
        {
            // Each delegate is registered at most once, and Unlisten removes it by delegate
            // equality.
            if (!_listeners.Contains(onAdd))
            {
                _listeners.Add(onAdd);
            }
        }

        public void Unlisten(Action<Section> onAdd)
        {
            if (_listeners.Contains(onAdd))
            {
                _listeners.Remove(onAdd);
            }
        }

        private void Fire(Section section)
        {
            // A listener must not call Listen or Unlisten during this loop, because changing the
            // List inside foreach throws InvalidOperationException.
            foreach (var action in _listeners)
            {
                action(section);
            }
        }


        public bool IsEmpty(Vector3 position, Air orientation)
        {
            // The position is turned back into grid indices, so it should lie on the half-cell
            // lattice; a slot on a negative level is never reported empty.
            var local = _coordinates.ToGrid(position);
            var has = false;
            if (_sections.ContainsKey(local.Z))
            {
                has = _sections[local.Z].Any(s =>
                    s.X == local.X &&
                    s.Y == local.Y &&
                    s.Z == local.Z &&
                    s.Orientation == orientation);
            }
            
            return local.Z >= 0 && !has;
        }

        public bool IsEmpty(SectionChild child, out Section section)
        {
            var result = false;
            section = null;
            if (_sections.ContainsKey(child.Z))
            {
                // Returns true with section null when nothing occupies the same X, Y, Z and
                // Orientation; otherwise it returns false with the occupant.
                section = _sections[child.Z].Find(s =>
                    s.X == child.X &&
                    s.Y == child.Y &&
                    s.Z == child.Z &&
                    s.Orientation == child.Orientation);
            }

            if (section == null)
            {
                result = true;
            }

            return result;
        }

        public bool IsEmpty(SectionChild child, SectionChild section)
        {
            var result = true;
            if (_sections.ContainsKey(child.Z))
            {
                // Same slot match as the overload above, returning only whether the slot is free.
                return _sections[child.Z].Find(s =>
                    s.X == child.X &&
                    s.Y == child.Y &&
                    s.Z == child.Z &&
                    s.Orientation == child.Orientation) == null;
            }


            return result;
        }

        public void DebugConstructions()
        {
            foreach (var kvp in _sections)
            {
                var constructions = kvp.Value;
                foreach (var construction in constructions)
                {
                    Debug.Log($"x: {construction.X} y: {construction.Y} z: {construction.Z} element: {construction.Element}");
                }
            }
        }


        /// <summary>
        /// Scans every level into a new array; matching is exact, so the combined wall mask does
        /// not match a single flag.
        /// </summary>
        public Section[] GetSectionsByAir(Air air)
        {
            var list = new List<Section>();
            foreach (var sections in _sections)
            {
                foreach (var s in sections.Value)
                {
                    if (s.Orientation == air)
                    {
                        list.Add(s);
                    }
                }
            }

            return list.ToArray();
        }

        public void Remove(Section section)
        {
            // Removal uses reference equality, because Section does not override Equals, and an
            // absent section is ignored.
            if (_sections.ContainsKey(section.Z))
            {
                _sections[section.Z].Remove(section);
            }
        }
    }
}
