/*
 * Hammer build activity that previews a construction on a horizontal plane and places it when the
 * press is released. IsActual requires a selected Build-kind thing used as Hammer or MetalHammer,
 * finds its construction, and shows the preview only when the plane hit lies 0.4 to 4 units
 * horizontally from the camera; the preview also supplies the icon and the Check flag. Press
 * records the held thing and plays the arms use. Release either commits through the preview,
 * firing BuildComplete, removing one item and counting a build statistic, or resets the selection.
 */
using Construct.Model;
using Containers.Controllers;
using Statistics.Signals;
using Survival.Signals;
using Survival.Windows;
using Things.Models;
using UnityEngine;

namespace Survival.Activities
{
    public class Build : IActivityLerp
    {
        private readonly Constructions _constructions;
        private readonly BuilderPreviewManager _preview;
        private readonly StackContainer _container;
        private readonly Arms _arms;
        private readonly Signals.Swimming _onSwimming;
        private readonly BuildComplete _buildComplete;
        private readonly HorizontalPlane _plane;
        private readonly StatisticsInc _statisticsInc;
        private readonly Transform _transform;
        private readonly ResetBuilding _onResetBuilding;
        private readonly Coordinates _coordinates;

        private Construct.Model.Construction _construction;
        private bool _use;
        private string _icon;
        private ThingType _currentUsed;
        /// <summary>
        /// The icon value comes from the out parameter of _preview.Show in IsActual.
        /// </summary>
        public string Icon
        {
            get => _icon;
            private set => value = _icon;
        }

        public int Priority => 502;

        private bool _isCheck;
        
        public Build(StackContainer container, Constructions constructions,
            BuilderPreviewManager preview, BuildComplete buildComplete,
            Arms arms, Signals.Swimming onSwimming, HorizontalPlane plane, StatisticsInc statisticsInc,ResetBuilding onResetBuilding)
        {
            _container = container;
            _constructions = constructions;
            _preview = preview;
            _buildComplete = buildComplete;
            _arms = arms;
            _onSwimming = onSwimming;
            _plane = plane;
            _statisticsInc = statisticsInc;
            // Camera.main is read once here, so the preview follows the camera that is main when
            // this object is built.
            _transform = Camera.main.transform;
            // Entering water hides the preview; leaving it does nothing here.
            _onSwimming.Listen(b =>
            {
                if (b) _preview.Hide();
            });
            _onResetBuilding = onResetBuilding;
        }

        public bool IsActual(ScreenState state)
        {
            if (state == ScreenState.Pause)
            {
                _preview.Hide();
                return false;
            }
            
            var selected = _container.Selected();

            var result = selected is { Thing: { } } &&
                         (selected.Thing.Use == Things.Enums.ThingUse.Hammer ||
                          selected.Thing.Use == Things.Enums.ThingUse.MetalHammer) && 
                         selected.Thing.Kind == Things.Enums.ThingClass.Build;

            
            if (result)
            {
                // A build item without a target element is never actual.
                if (selected.Thing.OnBuild.Element == string.Empty)
                {
                    return false;
                }
                
                _construction = _constructions.Find(selected.Thing.OnBuild.Element);
                _arms.Draw(selected.Thing.Uid,selected.Thing.Use);
                var transformPoint = _transform.position;
                // castPoint takes the camera's x and z with the hit's height, so the measured
                // distance is horizontal: a camera at (0,1.7,0) and a hit at (3,0,0) give 3 and
                // show the preview, while a hit at (0.2,0,0) gives 0.2 and hides it.
                var castPoint = transformPoint;
                if (_plane.Cast(_transform.position, _transform.rotation, out var position))
                {
                    castPoint.y = position.y;
                    var distance = Vector3.Distance(castPoint, position);
                    if (distance < 0.4f ||distance > 4f)
                    {
                        _preview.Hide();
                        return false;
                    }

                    _preview.Show(_transform.position, position, _construction,out _icon, out _isCheck);
                    return true;
                }
                else
                {
                    _preview.Hide();
                    return false;
                }
            }

            _preview.Hide();
            return false;
        }

        public void Act()
        {
            Press();
        }

        public bool Check()
        {
            return _isCheck;
        }

        public bool IsUse()
        {
            return _use;
        }

        /// <summary>
        /// Act routes through here; the arms use callback is empty because the placement itself
        /// happens in Release.
        /// </summary>
        public float Press()
        {
            _use = true;
            var selected = _container.Selected();
            if (selected.Thing != null)
            {
                _currentUsed = selected.Thing.Uid;
                _arms.Use(selected.Thing.Use, () =>
                {
                    
                });
            }

            return 0;
        }

        public void Release()
        {
            _use = false;
            // A rejected placement drops the selection, fires ResetBuilding and hides the arms
            // instead of consuming the item.
            if (_preview.Accept() == false)
            {
                _container.Deselect();
                _onResetBuilding.Fire();
                _arms.Disable();
                return;
            }
            
            _buildComplete.Fire(_currentUsed.Uid);
            _container.Remove(_currentUsed);
            // The key is "build.item." plus the uid, and StatisticsManager's increment handler
            // counts it.
            _statisticsInc.Fire($"build.item.{_currentUsed.Uid}");
            D.Log("item build "+_currentUsed.Uid);
            
           
            
        }

        public void NotActual()
        {
            
        }
    }
}
