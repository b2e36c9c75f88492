/*
 * Answers a FindConstructionPlace signal by looking up the construction, snapping the player's
 * position to the half-cell grid and listing candidate slots around it. The candidates depend on
 * the parity of the player's grid cell and on the construction's section type. It keeps the free,
 * supported slots and fires PlayerLookAt with the world position of the nearest one. Handlers are
 * attached in the constructor and detached when UnloadLevel fires.
 */
namespace Construct.Model
{
    using System;
    using System.Linq;
    using LoadLevelManager.Signals;
    using Survival.Signals;
    using Survival.Views;
    using UnityEngine;
    using Vector3 = UnityEngine.Vector3;

    public class BuilderHelper
    {
        private static readonly Vector3 _zero = Vector3.zero;
        /// <summary>
        /// Lowers the player's position before snapping, so standing exactly on a level picks the
        /// one below: with CellHeight 2, y 2.0 becomes 1.5, floors to 1.0 and gives grid level 1
        /// instead of 2.
        /// </summary>
        private static readonly Vector3 _down = new Vector3(0, -0.5f, 0);

        /// <summary>
        /// Offsets are in half-cell grid units: half step 1, step 2 (one full cell), step-and-half
        /// 3. The up offsets change the second grid index and the right offsets the first; neither
        /// changes the vertical third index, so candidates stay on the player's level.
        /// </summary>
        private static readonly Location _upHalfStep = new Location(0, 1, 0);
        private static readonly Location _rightHalfStep = new Location(1, 0, 0);

        private static readonly Location _upStep = new Location(0, 2, 0);
        private static readonly Location _rightStep = new Location(2, 0, 0);

        private static readonly Location _upStepHalf = new Location(0, 3, 0);
        private static readonly Location _rightStepHalf = new Location(3, 0, 0);

        /// <summary>
        /// Wall slots use this combined mask; Building compares Orientation with ==, so a wall slot
        /// only matches a section stored with exactly these four flags.
        /// </summary>
        private const Air _wallAir = Air.Top | Air.Left | Air.Right | Air.Bottom;
        private const Air _centerAir = Air.Center;
        private const Air _groundAir = Air.Ground;


        private readonly Coordinates _coordinates;
        private readonly Building _building;

        private readonly Builder _builder;

        private readonly Movement _playerController;
        private readonly Constructions _constructions;

        private readonly PlayerLookAt _playerLookAt;
        private readonly FindConstructionPlace _findConstructionPlace;
        private readonly UnloadLevel _unloadLevel;

        public BuilderHelper(
            Coordinates coordinates,
            Building building,
            Builder builder,
            Movement playerController,
            Constructions constructions,
            PlayerLookAt playerLookAt,
            FindConstructionPlace findConstructionPlace,
            UnloadLevel unloadLevel)
        {
            _coordinates = coordinates;
            _building = building;
            _builder = builder;

            _playerController = playerController;
            _constructions = constructions;

            _playerLookAt = playerLookAt;
            _findConstructionPlace = findConstructionPlace;
            _unloadLevel = unloadLevel;

            // Dispose, triggered by UnloadLevel, removes both handlers, including itself.
            _findConstructionPlace.Listen(TryFindBuildPlace);
            _unloadLevel.Listen(Dispose);
        }

        private void Dispose()
        {
            _findConstructionPlace.Unlisten(TryFindBuildPlace);
            _unloadLevel.Unlisten(Dispose);
        }

        private void TryFindBuildPlace(string uid)
        {
            // Constructions.Find uses Single, so an unknown or duplicated uid throws here and no
            // look event is fired.
            var construction = _constructions.Find(uid);
            if (TryBuild(construction.Placement, construction.SectionType, out var look))
            {
                _playerLookAt.Fire(look);
            }
        }

        private bool TryBuild(Air placement, SectionType type, out Vector3 look)
        {
            look = new Vector3();
            var position = _coordinates.ToPosition(_playerController.Position + _down);
            var location = _coordinates.ToGrid(position);

            var chillds = GetChilds(location, type);

            // A candidate stays when Building reports its slot free for the candidate's own Air,
            // which also rejects negative levels. It must also either sit on level 0 with a Ground
            // placement or pass Builder.HasSupport. That check uses a Section carrying the
            // construction's placement and the rotation Coordinates.Orientation gives that cell.
            // Survivors are sorted by squared distance to the player, so the first is the nearest.
            var listChilds = chillds.Where(child =>
                    _building.IsEmpty(child.Position, child.Orientation) &&
                    ((child.Z == 0 && placement == Air.Ground)
                     || _builder.HasSupport(new Section {X = child.X, Y = child.Y, Z = child.Z, Orientation = placement, Angle = (int)_coordinates.Orientation(new Location(child.X, child.Y, child.Z)).eulerAngles.y}, type)))
                .OrderBy(child => (child.Position - _playerController.Position).sqrMagnitude);

            // When no candidate passes, look stays the zero vector and nothing is fired.
            if (listChilds.Count() <= 0) return false;

            look = listChilds.First().Position;


            return true;
        }

        private SectionChild[] GetChilds(Location location, SectionType section)
        {
            // Cell parity picks the pattern: both even is a joint, both odd is a cell center, and
            // mixed is an edge. C# remainder keeps the sign, so a negative odd index gives -1 and
            // falls into the mixed branch.
            var jointX = location.X % 2;
            var jointY = location.Y % 2;

            if (jointX == 0 && jointY == 0)
            {
                return GetJointChilds(location, section);
            }

            if (jointX == 1 && jointY == 1)
            {
                return GetCenterChilds(location, section);
            }

            // For example, location (20, 17, 0) is mixed; for a Ground section, the even-X branch
            // of GetCenterJointCenter yields (21,19), (19,19), (21,15), (19,15), (23,17) and
            // (17,17).
            return GetJointCenterChilds(location, section);
        }

        //center
        private SectionChild[] GetCenterChilds(Location location, SectionType supportType)
        {
            // Ground and InWater both produce ground-air slots, and Center uses center air with
            // the same geometry; Wall has its own pattern. Any other value throws
            // ArgumentOutOfRangeException.
            switch (supportType)
            {
                case SectionType.Ground:
                {
                    return GetCenterCenter(location, _groundAir);
                }
                case SectionType.Wall:
                {
                    return GetCenterWall(location);
                }

                case SectionType.Center:
                {
                    return GetCenterCenter(location, _centerAir);
                }

                case SectionType.InWater:
                {
                    return GetCenterCenter(location, _groundAir);
                }
                default:
                    throw new ArgumentOutOfRangeException(nameof(supportType), supportType, null);
            }
        }

        /// <summary>
        /// The eight neighbouring cell centers one full cell away, diagonals included, all with the
        /// given placement.
        /// </summary>
        private SectionChild[] GetCenterCenter(Location location, Air placement)
        {
            return new[]
            {
                new SectionChild(location + _upStep, placement),
                new SectionChild(location - _upStep, placement),

                new SectionChild(location - _upStep + _rightStep, placement),
                new SectionChild(location + _upStep + _rightStep, placement),

                new SectionChild(location - _upStep - _rightStep, placement),
                new SectionChild(location + _upStep - _rightStep, placement),

                new SectionChild(location + _rightStep, placement),
                new SectionChild(location - _rightStep, placement),
            };
        }

        /// <summary>
        /// Eight wall slots at offsets (±1, ±2) and (±2, ±1) from the cell center.
        /// </summary>
        private SectionChild[] GetCenterWall(Location location)
        {
            return new[]
            {
                new SectionChild(location + _upStep + _rightHalfStep, _wallAir),
                new SectionChild(location - _upStep + _rightHalfStep, _wallAir),

                new SectionChild(location + _upStep - _rightHalfStep, _wallAir),
                new SectionChild(location - _upStep - _rightHalfStep, _wallAir),

                new SectionChild(location + _upHalfStep + _rightStep, _wallAir),
                new SectionChild(location + _upHalfStep - _rightStep, _wallAir),

                new SectionChild(location - _upHalfStep + _rightStep, _wallAir),
                new SectionChild(location - _upHalfStep - _rightStep, _wallAir),
            };
        }

        //Joint
        private SectionChild[] GetJointChilds(Location location, SectionType supportType)
        {
            // Same section-type mapping as GetCenterChilds, with joint-based patterns.
            switch (supportType)
            {
                case SectionType.Ground:
                {
                    return GetJointCenter(location, _groundAir);
                }
                case SectionType.Wall:
                {
                    return GetJointWall(location);
                }
                case SectionType.Center:
                {
                    return GetJointCenter(location, _centerAir);
                }
                case SectionType.InWater:
                {
                    return GetJointCenter(location, _groundAir);
                }
                default:
                    throw new ArgumentOutOfRangeException(nameof(supportType), supportType, null);
            }
        }

        /// <summary>
        /// The four diagonal neighbours at (±1, ±1), which by parity are cell centers.
        /// </summary>
        private SectionChild[] GetJointCenter(Location location, Air placement)
        {
            return new[]
            {
                new SectionChild(location + _upHalfStep + _rightHalfStep, placement),
                new SectionChild(location + _upHalfStep - _rightHalfStep, placement),

                new SectionChild(location - _upHalfStep + _rightHalfStep, placement),
                new SectionChild(location - _upHalfStep - _rightHalfStep, placement)
            };
        }

        /// <summary>
        /// Wall slots three half-steps away along each axis, at (0, ±3) and (±3, 0).
        /// </summary>
        private SectionChild[] GetJointWall(Location location)
        {
            return new[]
            {
                new SectionChild(location + _upStepHalf, _wallAir),
                new SectionChild(location - _upStepHalf, _wallAir),

                new SectionChild(location + _rightStepHalf, _wallAir),
                new SectionChild(location - _rightStepHalf, _wallAir),
            };
        }

        private SectionChild[] GetJointCenterChilds(Location location, SectionType supportType)
        {
            switch (supportType)
            {
                case SectionType.Ground:
                {
                    return GetCenterJointCenter(location, _groundAir);
                }
                case SectionType.Wall:
                {
                    return GetCenterJointWall(location);
                }
                case SectionType.Center:
                {
                    return GetCenterJointCenter(location, _centerAir);
                }
                case SectionType.InWater:
                {
                    return GetCenterJointCenter(location, _groundAir);
                }
                default:
                    throw new ArgumentOutOfRangeException(nameof(supportType), supportType, null);
            }
        }

        private SectionChild[] GetCenterJointCenter(Location location, Air placement)
        {
            // Every result is a cell center: for even X the offsets are (±1, ±2) and (±3, 0), and
            // for odd X they are (±2, ±1) and (0, ±3).
            if (location.X % 2 == 0)
            {
                return new[]
                {
                    new SectionChild(location + _upStep + _rightHalfStep, placement),
                    new SectionChild(location + _upStep - _rightHalfStep, placement),

                    new SectionChild(location - _upStep + _rightHalfStep, placement),
                    new SectionChild(location - _upStep - _rightHalfStep, placement),

                    new SectionChild(location + _rightStepHalf, placement),
                    new SectionChild(location - _rightStepHalf, placement),
                };
            }

            return new[]
            {
                new SectionChild(location + _upHalfStep + _rightStep, placement),
                new SectionChild(location + _upHalfStep - _rightStep, placement),

                new SectionChild(location - _upHalfStep + _rightStep, placement),
                new SectionChild(location - _upHalfStep - _rightStep, placement),

                new SectionChild(location + _upStepHalf, placement),
                new SectionChild(location - _upStepHalf, placement),
            };
        }

        /// <summary>
        /// Wall slots one full cell away along each axis, at (0, ±2) and (±2, 0), which keep the
        /// edge's parity.
        /// </summary>
        private SectionChild[] GetCenterJointWall(Location location)
        {
            return new[]
            {
                new SectionChild(location + _upStep, _wallAir),
                new SectionChild(location - _upStep, _wallAir),

                new SectionChild(location + _rightStep, _wallAir),
                new SectionChild(location - _rightStep, _wallAir),
            };
        }
    }
}
