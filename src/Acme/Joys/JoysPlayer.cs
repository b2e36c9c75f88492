using System;

namespace Acme.Joys
{
    // The player's input axes, set by the IJoypad widgets and read by the controllers.
    [Serializable]
    public class JoysPlayer
    {
        public float Sensitivity = 1f;

        public Axis Sideways { get; } = new Axis();
        public Axis Straight { get; } = new Axis();
        public Axis Yaw { get; } = new Axis();
        public Axis Pitch { get; } = new Axis();

        public class Axis
        {
            public float Value { get; set; }
        }
    }
}
