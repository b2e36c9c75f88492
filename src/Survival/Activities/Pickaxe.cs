/*
 * Lets a selected pickaxe mine resources. IsActual caches the selected cell and reads the reach
 * and damage for that item from ArmsData, and Act plays the arms animation with Hit as its
 * callback. Hit casts a ray from the screen centre up to that reach on all layers. A
 * Resources-tagged collider's ResourcesId goes to ResourcesManager, and an Enemy tag only logs.
 */
using Containers.Controllers;
using Containers.Models;
using Survival.Models;
using Survival.Ux;
using Survival.Windows;
using Things.Enums;
using UnityEngine;

namespace Survival.Activities
{
    public class Pickaxe : IActivity
    {
        private readonly StackContainer _container;
        private Cell _selected;
        private readonly Arms _arms;
        private readonly ArmsData _armsData;
        private readonly ResourcesManager _resourcesManager;
        private float _distance;
        private int _damage;

        public Pickaxe (
            StackContainer container,
            Arms arms,
            ArmsData armsData,
            ResourcesManager resourcesManager
        )
        {
            _container = container;
            _arms = arms;
            _armsData = armsData;
            _resourcesManager = resourcesManager;
        }

        public string Icon => "function_icon_04";

        public int Priority => 200;

        public bool IsActual (ScreenState state)
        {
            // Outside the game screen the cached selection is dropped and the pickaxe is never
            // actual.
            if (state != ScreenState.Game)
            {
                if (_selected == null)
                    return false;
                
                _selected = null;
                return false;
            }
            
            _selected = _container.Selected();
            bool active = _selected != null && _selected.Thing != null && _selected.Thing.Use == ThingUse.Pickaxe;
            if (active)
            {
                _arms.Draw(_selected.Thing.Uid, _selected.Thing.Use);
                // Distance and damage are looked up by the string form of the item uid each time
                // the pickaxe is confirmed.
                _distance = _armsData.Get(_selected.Thing.Uid.ToString ()).Distance;
                _damage = _armsData.Get(_selected.Thing.Uid.ToString ()).Damage;
            }
            return active;
        }

        public void Act ()
        {
            // Relies on the _selected cached by the last successful IsActual. Hit runs only when
            // the arms animation invokes it.
            _arms.Use(_selected.Thing.Use, Hit);
        }

        public bool Check ()
        {
            return false;
        }

        public void Hit ()
        {
            // Aims from the viewport centre, where the crosshair is, rather than from the arm
            // position.
            Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
            RaycastHit hitInfo;

            if(Physics.Raycast (ray, out hitInfo, _distance)) {
                var obj = hitInfo.collider;

                if(obj != null) {
                    if(obj.CompareTag("Resources"))
                    {
                        _resourcesManager.Take (obj.GetComponent<ResourcesId> (), _selected.Thing.Use);
                    }
                    else if(obj.CompareTag("Enemy"))
                    {
                        Debug.Log ("Damege " + _damage + " " + obj.name);
                    }
                }
            }
        }
    }
}
