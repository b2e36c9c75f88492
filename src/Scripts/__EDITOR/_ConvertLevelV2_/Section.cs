/*
 * Records a placed piece's grid indices, world position, y rotation in degrees and Air
 * orientation. It generates lists of related grid slots at or above its level (Ground, Wall,
 * Center) and at or below it (the Support methods). SectionChild is a lightweight slot whose world
 * position comes from Coordinates' static settings at creation.
 */
namespace Construct.Model
{
    using System;
    using UnityEngine;

    [Serializable]
    public class Section
    {
        public string Uid;
        public string Element;
        public int X;
        public int Y;
        public int Z;
        public Vector3 Position;
        public int Angle;
        public Air Orientation;

        private const Air _wallAir = Air.Top | Air.Left | Air.Right | Air.Bottom;
        private const Air _centerAir = Air.Center;
        private const Air _groundAir = Air.Ground;

        public Section()
        {
            // Every new Section gets a fresh Guid string, and GenerateGuid replaces it on demand.
            Uid = Guid.NewGuid().ToString();
        }

        public Section(Location location, Air orientation, string element, Vector3 position, Quaternion rotation)
        {
            Uid = Guid.NewGuid().ToString();
            X = location.X;
            Y = location.Y;
            Z = location.Z;
            Orientation = orientation;
            Element = element;
            // Only the y rotation is kept, truncated to whole degrees.
            Angle = (int) rotation.eulerAngles.y;
            Position = position;
        }

        public void GenerateGuid()
        {
            Uid = Guid.NewGuid().ToString();
        }

        public SectionChild[] Ground()
        {
            // A center slot on the same index plus wall slots one step away on each side, all on
            // the same level.
            return new[]
            {
                CenterChild(X, Y, Z),
                WallChild(X + 1, Y, Z),
                WallChild(X - 1, Y, Z),
                WallChild(X, Y + 1, Z),
                WallChild(X, Y - 1, Z)
            };
        }

        public SectionChild[] Wall()
        {
            SectionChild[] result = null;
            // Two grid levels up equals one CellHeight in world space.
            var z = Z + 2;
            // Exactly 0 picks the X axis; any other angle, such as 90 or 270, uses the Y axis.
            if (Angle == 0)
            {
                result = new[]
                {
                    GroundChild(X + 1, Y, z),
                    GroundChild(X - 1, Y, z)
                };
            }
            else
            {
                result = new[]
                {
                    GroundChild(X, Y + 1, z),
                    GroundChild(X, Y - 1, z)
                };
            }

            return result;
        }

        public SectionChild[] Center()
        {
            // A 5 by 5 block of ground slots two levels up, spaced two apart from X-4 to X+4 and
            // Y-4 to Y+4; x advances four times per row, then x -= 8 returns it to X-4.
            var result = new SectionChild[25];
            var x = X - 4;
            var y = Y - 4;
            var z = Z + 2;

            var count = 0;
            for (var i = 0; i < 5; i++)
            {
                for (var l = 0; l < 5; l++)
                {
                    result[count++] = GroundChild(x, y, z);
                    if (l < 4)
                    {
                        x += 2;
                    }
                }

                y += 2;
                x -= 8;
            }


            return result;
        }


        public SectionChild[] SupportGround()
        {
            // Length 29 holds the 25 center slots of the 5 by 5 block plus four wall slots, all
            // two levels below.
            var result = new SectionChild[29];
            var z = Z - 2;
            var x = X - 4;
            var y = Y - 4;

            var count = 0;
            for (var i = 0; i < 5; i++)
            {
                for (var l = 0; l < 5; l++)
                {
                    result[count++] = CenterChild(x, y, z);
                    if (l < 4)
                    {
                        x += 2;
                    }
                }

                y += 2;
                x -= 8;
            }

            result[count++] = WallChild(X + 1, Y, z);
            result[count++] = WallChild(X - 1, Y, z);
            result[count++] = WallChild(X, Y + 1, z);
            result[count++] = WallChild(X, Y - 1, z);


            return result;
        }

        public SectionChild[] SupportWall()
        {
            SectionChild[] result = null;
            // Same axis choice as Wall, but on the section's own level.
            if (Angle == 0)
            {
                result = new[]
                {
                    GroundChild(X + 1, Y, Z),
                    GroundChild(X - 1, Y, Z)
                };
            }
            else
            {
                result = new[]
                {
                    GroundChild(X, Y + 1, Z),
                    GroundChild(X, Y - 1, Z)
                };
            }

            return result;
        }

        public SectionChild[] SupportBarrle()
        {
            // A single ground slot at the section's own index.
            return new[]
            {
                GroundChild(X, Y, Z)
            };
        }


        private SectionChild CenterChild(int x, int y, int z)
        {
            return new SectionChild(x, y, z, _centerAir);
        }

        private SectionChild WallChild(int x, int y, int z)
        {
            return new SectionChild(x, y, z, _wallAir);
        }

        private SectionChild GroundChild(int x, int y, int z)
        {
            return new SectionChild(x, y, z, _groundAir);
        }
    }

    public struct SectionChild
    {
        public int X;
        public int Y;
        public int Z;
        public Air Orientation;
        public Vector3 Position;

        public SectionChild(int x, int y, int z, Air orientation)
        {
            X = x;
            Y = y;
            Z = z;
            Orientation = orientation;
            // A struct constructor must assign every field before this can be passed to ToWorld,
            // so Position is set first.
            Position = new Vector3();
            // Reads Coordinates' static settings; slots created before any Coordinates exists get
            // a zero vector.
            Position = Coordinates.ToWorld(this);
        }

        public SectionChild(Location location, Air orientation)
        {
            X = location.X;
            Y = location.Y;
            Z = location.Z;
            Orientation = orientation;
            Position = new Vector3();
            Position = Coordinates.ToWorld(this);
        }

        /// <summary>
        /// Equality check on indices and Air, not an ordering, and the masks must match exactly.
        /// </summary>
        public bool CompareTo(Section section)
        {
            return section.X == X && section.Y == Y && section.Z == Z && section.Orientation == Orientation;
        }
    }
}
