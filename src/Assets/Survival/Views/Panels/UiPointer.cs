/*
 * Holds the main camera and the screen centre, both captured once at construction, and offers
 * world-to-screen projection plus a per-axis clamp; the HUD marker view uses these to place marker
 * icons and keep them inside the screen.
 */
using UnityEngine;

namespace Survival.Views.Panels
{
    public class UiPointer
    {
        private readonly Camera _uiCamera;

        public UiPointer()
        {
            _uiCamera = Camera.main;
            // Integer division, so a 1921-pixel-wide screen gives x = 960; the value is not
            // refreshed if the screen size later changes.
            UiPosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        }

        public Vector3 UiPosition { get; private set; }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return _uiCamera.WorldToScreenPoint(position);
        }

        public static Vector3 ClampVector(Vector3 value, Vector3 min, Vector3 max)
        {
            // Vector3 is a struct passed by value, so the caller's vector is left unchanged and
            // only the returned copy is clamped.
            value.x = Mathf.Clamp(value.x, min.x, max.x);
            value.y = Mathf.Clamp(value.y, min.y, max.y);
            value.z = Mathf.Clamp(value.z, min.z, max.z);
            return value;
        }
    }
}
