/*
 * Converts between world positions and a building grid in which one step is half a cell, so
 * joints, edges and cell centers each get integer indices. It also classifies indices by parity.
 * The constructor fills static fields that ToWorld reads, and so does every SectionChild
 * constructor. A Coordinates must therefore exist before any SectionChild is built.
 */
namespace Construct.Model
{
    using System;
    using UnityEngine;
    using Location = Location;
    using Vector3 = UnityEngine.Vector3;

    public class Coordinates
    {
        private const float Half = 1 / 2.0f;
        private readonly Settings _settings;
        private readonly int _size;

        private static float _cellHeigth;
        private static float _cellWidth;
        private static float _cellLength;
        private static float _length;
        private static float _width;

        public Coordinates(Settings settings)
        {
            _settings = settings;
            _size = _settings.Width * 2 + _settings.Length * 2 + 1;
            _cellWidth = _settings.CellWidth * Half;
            _cellHeigth = _settings.CellHeight * Half;
            _cellLength = _settings.CellLength * Half;
            _width = _settings.Width;
            _length = _settings.Length;
        }

        /// <summary>
        /// Full-cell indices with no Width or Length offset, in (x, z, y) order; z floors while x
        /// and y round.
        /// </summary>
        public Location ToLocal(Vector3 position)
        {
            return new Location(
                (int) Mathf.Round(position.x / _settings.CellWidth),
                (int) Mathf.Floor(position.z / _settings.CellLength),
                (int) Mathf.Round(position.y / _settings.CellHeight));
        }

        public Vector3 ToPosition(Vector3 location)
        {
            // Snaps to the half-cell lattice; with default settings, x 2.3 becomes 2.5 and y 1.7
            // floors to 1.
            var x = Mathf.Round(location.x / (_settings.CellWidth * Half)) * (_settings.CellWidth * Half);
            var y = Mathf.Floor(location.y / (_settings.CellHeight * Half)) * (_settings.CellHeight * Half);
            var z = Mathf.Round(location.z / (_settings.CellLength * Half)) * (_settings.CellLength * Half);

            return new Vector3(x, y, z);
        }

        public static Vector3 ToWorld(SectionChild location)
        {
            // Inverse of ToGrid for lattice points: grid X 20 with Width 15 and CellWidth 1 gives
            // (20 - 15) * 0.5 = 2.5.
            var y = location.Z * _cellHeigth;
            var x = (location.X - _width) * _cellWidth;
            var z = (location.Y - _length) * _cellLength;

            return new Vector3(x, y, z);
        }

        public Location ToGrid(Vector3 position)
        {
            // Order is (world x, world z, world y), offset so the world origin maps to (Width,
            // Length, 0); world x 2.5 gives Round(5) + 15 = 20.
            var v = (int) Mathf.Round(position.y / (_settings.CellHeight * Half));
            var h = (int) Mathf.Round(position.x / (_settings.CellWidth * Half)) + _settings.Width;
            var l = (int) Mathf.Floor(position.z / (_settings.CellLength * Half)) + _settings.Length;
            return new Location(h, l, v);
        }

        public Vector3 Floor(Vector3 position)
        {
            position.x = Mathf.Round(position.x / _settings.CellWidth) * _settings.CellWidth;
            position.y = Mathf.Floor(position.y / _settings.CellHeight) * _settings.CellHeight;
            position.z = Mathf.Round(position.z / _settings.CellLength) * _settings.CellLength;
            return position;
        }

        public Vector3 Ceil(Vector3 position)
        {
            return Floor(position) + new Vector3(0, _settings.CellHeight, 0);
        }

        /// <summary>
        /// Only edges rotate: even X with odd Y keeps identity, and odd X with even Y turns 90
        /// degrees about y.
        /// </summary>
        public Quaternion Orientation(Location position)
        {
            if (IsWall(position))
            {
                return (position.X % 2) == 0 && (position.Y % 2) == 1
                    ? Quaternion.identity
                    : Quaternion.Euler(0, 90, 0);
            }

            return Quaternion.identity;
        }

        public bool IsPlatform(Location position)
        {
            // Abs lets negative odd indices count here, while IsWall uses the signed remainder, so
            // a negative odd index never counts as an edge.
            return (Mathf.Abs(position.X % 2) == 1) && (Mathf.Abs(position.Y % 2) == 1);
        }

        public bool IsWall(Location position)
        {
            return ((position.X % 2) == 0 && (position.Y % 2) == 1) ||
                   ((position.X % 2) == 1 && (position.Y % 2) == 0);
        }

        [Serializable]
        public class Settings
        {
            public int Width = 15;
            public int Length = 15;
            public int Height = 3;

            public float CellWidth = 1f;
            public float CellLength = 1f;
            public float CellHeight = 2f;
        }
    }
}
