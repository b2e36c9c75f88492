/*
 * Plain data for one HUD marker: a world position, an icon name and colour, a distance threshold
 * whose meaning depends on Less, an always-visible flag and an optional click action; the marker
 * view reads these on every second late update to show, hide and place the icon.
 */
using System;
using UnityEngine;

namespace Markers.Models
{
    public class Marker
    {
        public string Uid;
        public string SupportUid;
        public string Icon;
        public Vector3 Position;
        public float DrawDistance;
        /// <summary>
        /// When false, the marker is hidden while closer than DrawDistance; when true, it is hidden
        /// while farther than DrawDistance.
        /// </summary>
        public readonly bool Less;
        public bool IsAlwaysVisible;
        public readonly Action OnClick;
        public Color IconColor;

        public Marker(string uid, string icon, Vector3 position, float drawDistance, bool less = false,
            bool isAlwaysVisible = false, Action onClick = null)
        {
            this.Uid = uid;
            this.Icon = icon;
            this.Position = position;
            this.DrawDistance = drawDistance;
            this.Less = less;
            this.OnClick = onClick;
            this.IsAlwaysVisible = isAlwaysVisible;
            this.IconColor = Color.white;
        }

        /// <summary>
        /// Same as the first constructor except that IconColor comes from the caller instead of
        /// defaulting to white; neither constructor sets SupportUid.
        /// </summary>
        public Marker(string uid, string icon, Vector3 position, float drawDistance, Color iconColor, bool less = false,
            bool isAlwaysVisible = false, Action onClick = null)
        {
            this.Uid = uid;
            this.Icon = icon;
            this.Position = position;
            this.DrawDistance = drawDistance;
            this.Less = less;
            this.OnClick = onClick;
            this.IsAlwaysVisible = isAlwaysVisible;
            this.IconColor = iconColor;
        }
    }
}
