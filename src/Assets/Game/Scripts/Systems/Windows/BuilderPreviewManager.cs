/*
 * Places a building preview from the viewer position and an aimed hit point, decides whether the
 * construction may go there, and later builds it. Show snaps the hit to grid coordinates and
 * checks support, a free wall or platform slot, the distance range, empty building space and any
 * door in the way. It then shows the preview as right or wrong and caches the outcome in fields.
 * Accept builds from those cached values, so it only reflects the most recent Show call.
 */
using Construct;
using Construct.Model;
using Survival.Widgets;
using UnityEngine;

namespace Survival.Windows
{
    public class BuilderPreviewManager
    {
        private readonly BuilderPreview _view;

        private readonly Building _building;
        private readonly Builder _builder;
        private readonly Coordinates _coordinates;

        /// <summary>
        /// The fields below hold the result of the last Show call and are read by Accept.
        /// </summary>
        private Air _placement;
        private Vector3 _position;
        private Quaternion _rotation;
        private Construction _construction;
        private bool _acceptable;

        public BuilderPreviewManager(BuilderPreview view, Building building, Builder builder, Coordinates coordinates)
        {
            _view = view;

            _building = building;
            _builder = builder;
            _coordinates = coordinates;
        }

        
    
        /// <summary>
        /// Показ макета посторойки
        /// </summary>
        /// <param name="position"> Область видимости</param>
        /// <param name="hit"> Позиция на плоскости</param>
        /// <param name="construction"> Шаблон строения </param>
        /// <returns> true если прицел попадает в предпологаемое положение </returns>
        public bool Show(Vector3 position, Vector3 hit, Construction construction, out string icon, out bool isCheck)
        {

            // Cleared first so that a Show which returns early leaves Accept refusing to build.
            _acceptable = false;
            _construction = construction;
            _placement = _construction.Placement;
            
            // Ground and Center placements count as platforms and are checked with IsPlatform;
            // every other placement is checked with IsWall.
            var isPlatform = _placement == Air.Ground || _placement == Air.Center;
            _position = _coordinates.ToPosition(hit);
            
            var grid = _coordinates.ToGrid(_position);
            _rotation = _coordinates.Orientation(grid);
            
            var hasSupport = false;
            // At grid level Z of 0 or below, ground pieces and in-water sections count as
            // supported without asking the builder.
            if (grid.Z <= 0 && (_construction.Placement == Air.Ground || _construction.SectionType == SectionType.InWater))
            {
                hasSupport = true;
            }
            else
            {
                // The section is computed from the grid cell and the preview yaw, truncated to
                // whole degrees.
                hasSupport = _builder.HasSupport(_construction.GetSection(grid, (int)_rotation.eulerAngles.y), _construction.SectionType);
            }

            var isFree = isPlatform ? _coordinates.IsPlatform(grid) : _coordinates.IsWall(grid);
            var distance = Vector3.Distance(position, _position);
            // Distances are measured to the snapped position. Below 0.4 or above 4 units the
            // preview is hidden and false is returned; for example, a distance of 5 gives
            // "icon-empty" and isCheck false.
            if (distance < 0.4f || distance > 4)
            {
                _view.Hide();
                icon = $"icon-empty";
                isCheck = false;
                return false;
            }

            var door = false;
            // A ray is cast from the viewer toward the hit, limited to the distance to the snapped
            // position. Placement is blocked when the first object hit has "Door" in its name.
            if (Physics.Raycast(position, hit - position, out var obj, distance))
            {
                var name = obj.transform.gameObject.name;
                door = name != null && name.Contains("Door");
            }
            
            if (hasSupport && isFree && _building.IsEmpty(_position, _placement) && !door)
            {
                _view.Right(_construction, _position, _rotation);
                _acceptable = true;
                icon = $"function_icon_01";
                isCheck = true;
            }
            else
            {
                _view.Wrong(_construction, _position, _rotation);
                icon = $"icon-empty";
                isCheck = false;
            }
            // True means a preview is shown, whether it is placeable or not; isCheck and the icon
            // tell which.
            return true;
        }
        
        
        public void Hide()
        {
            _view.Hide();
        }


        public bool Accept()
        {
            // Create runs only if the last Show accepted the spot. A null result from Create also
            // counts as failure.
            return _acceptable && _builder.Create(_construction, _placement, _position, _rotation) != null;
        }
    }
}
