/*
 * Holds a Shark and a velocity and turn Settings object; the constructor only stores them and
 * nothing here reads them.
 */
using UnityEngine;

namespace Survival.Ai
{
    public class SharkController
    {
        public class Settings
        {
            public float Velocity = 3f;
            public float Angular = 6f;
        }

        private readonly Shark _body;
        private readonly Settings _settings;

        public SharkController(Shark body, Settings settings)
        {
            _body = body;
            _settings = settings;
        }
    }
}
