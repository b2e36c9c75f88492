/*
 * Implements the panel lifecycle with methods that take no action. It holds a lookup of ILocation
 * entries by uid. Its constructor takes no arguments and assigns none of the fields.
 */
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Survival.Windows;
using System;
using System.Linq;
using System.Collections.Generic;
using Acme.Helpers;
using Acme.Joys;
using DG.Tweening;
using Survival.Controllers;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Zenject;

namespace Survival.Map
{
    public class IslandsManager : IPanel
    {
        private readonly TimelineAsset[] _timelineAssets;
        private readonly PlayableDirector _playableDirector;
        private readonly MapSignals.ZoomIn _zoomIn;
        private readonly Dummy _dummy;
        private readonly PlayerManager _playerManager;
        private readonly JoysPlayer _joys;
        private readonly MarkerManager _locations;
        /// <summary>
        /// Locations searched by Find; the list starts empty.
        /// </summary>
        private readonly List<ILocation>_panels = new List<ILocation>();
        public string Uid { get; private set; }
        private CameraShot _currentShot;

        public IslandsManager()
        {
        }

        #region API

        public void Attach(Transform parent)
        {
        }

        public void Detach()
        {
        }

        public void Listen()
        {
        }

        public void Unlisten()
        {
        }

        #endregion

        /// <summary>
        /// Single requires exactly one location with this uid. It throws when there are none or
        /// when two share the same uid.
        /// </summary>
        private ILocation Find(string search)
        {
            return _panels.Single(x => x.Uid == search);
        }
    }
}
