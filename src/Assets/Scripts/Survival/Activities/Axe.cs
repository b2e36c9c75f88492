/*
 * Axe activity that dismantles built structures and refunds part of their materials. IsActual
 * selects it whenever the held thing's use is Axe, drawing the arms and reading reach from
 * ArmsData; Act hands Hit to Arms.Use as the callback. Hit raycasts from the screen centre, finds
 * the construction struck and counts hits per building. Once enough hits land, it removes the
 * building through Builder and fires AddItem for half of each recipe ingredient.
 */
using System.Linq;
using Construct.Model;
using Containers.Controllers;
using Survival.Models;
using Survival.Signals;
using Survival.Ux;
using Survival.Windows;
using UnityEngine;
using Zenject;

namespace Survival.Activities
{
    public class Axe : IActivity
    {
        private readonly StackContainer _container;
        private Containers.Models.Cell _selected;
        private readonly Arms _arms;
        private readonly ArmsData _armsData;
        private readonly ResourcesManager _resourcesManager;
        private readonly Builder _builder;
        private readonly Things.Models.Items _itemsDB;
        private readonly AddItem _addItem;

        private float _distance;
        private int _damage;
        private string _buildUid;
        private int _hitCount;
        private int _layerMask;

        public Axe(StackContainer container, Arms arms,
            ArmsData armsData, ResourcesManager resourcesManager, Builder builder, Things.Models.Items itemsDB,
            AddItem addItem)
        {
            _container = container;
            _arms = arms;
            _armsData = armsData;
            _resourcesManager = resourcesManager;
            _builder = builder;
            _itemsDB = itemsDB;
            _addItem = addItem;
            _layerMask = LayerMask.GetMask("Default", "Foundation", "Station");
        }
        
        public bool IsActual(ScreenState state)
        {
            if (state == ScreenState.Pause)
            {
                _selected = null;
                return false;
            }

            _selected = _container.Selected();
            
            var result = _selected is { Thing: { } } && _selected.Thing.Use == Things.Enums.ThingUse.Axe;

            if (result)
            {
                _arms.Draw(_selected.Thing.Uid,_selected.Thing.Use);
                // Distance limits the raycast in Hit; both values are looked up by the thing's Uid
                // converted to a string.
                _distance = _armsData.Get(_selected.Thing.Uid.ToString()).Distance;
                _damage = _armsData.Get(_selected.Thing.Uid.ToString()).Damage;
            }

            return result;
        }
        
        public string Icon => "function_icon_04";
        public int Priority => 501;

        public void Act()
        {
            _arms.Use(_selected.Thing.Use,Hit);
        }

        public bool Check()
        {
            return false;
        }

        public void Hit()
        {
            var ray = Camera.main.ScreenPointToRay(
                new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f));
                
            // Triggers are ignored, so only solid colliders on the Default, Foundation and Station
            // layers within reach count.
            if (Physics.Raycast(ray, out var hit, _distance,_layerMask, QueryTriggerInteraction.Ignore))
            {
                if (hit.collider != null)
                {
                    // Climbs to the structure root before looking for ConstructionInstance, so
                    // hitting any child part counts for the whole building.
                    var building = GetParentObject(hit.transform).GetComponent<ConstructionInstance>();
                    if (building == null)
                        return;

                    // Trace: the first hit on building A resets the count to 0 for A, the second
                    // makes it 1, and the third makes it 2, so the next check dismantles A.
                    // Hitting building B in between restarts the count at 0 for B.
                    if (_buildUid == building.Uid && _hitCount < 2)
                    {
                        _hitCount++;
                    }
                    if (_buildUid == building.Uid && _hitCount >= 2)
                    {
                        var recipe = _itemsDB.GetRecipe(building.Element);
                        
                        var resources = recipe.Ingredients.Where(i => !string.IsNullOrEmpty(i.Thing.Uid));
                        
                        foreach (var ingredients in  resources)
                        {
                            
                            // The refund is half the amount rounded up: 5 gives 3 and 1 gives 1.
                            // Ingredients with an empty Uid are skipped.
                            var count = Mathf.CeilToInt(ingredients.Amount / 2f);
                            
                            _addItem.Fire(ingredients.Thing.Uid, count);
                        }
                        _builder.RemoveObject(building.Uid);
                        // Clears the tracked building so the next hit starts a new count.
                        DropCount(string.Empty);
                    }
                    else if (_buildUid != building.Uid)
                    {
                        DropCount(building.Uid);
                    }
                }
            }
        }

        private void DropCount(string uid)
        {
            _buildUid = uid;
            _hitCount = 0;
        }

        /// <summary>
        /// Returns the highest ancestor reached before a parent tagged BuildFoundation or the
        /// hierarchy root. For wall under panel under root it returns root, but if root is tagged
        /// BuildFoundation it returns panel.
        /// </summary>
        private Transform GetParentObject(Transform child)
        {
            if (child.parent == null || child.parent.CompareTag("BuildFoundation"))
            {
                return child;
            }

            var current = child;
            while (current.parent != null && !current.parent.CompareTag("BuildFoundation"))
            {
                current = current.parent;
            }
            return current;
        }
    }
}
