/*
 * Lets a selected spear hit sharks. IsActual caches the selected cell, refreshes arms and audio
 * for it, and reads reach and damage from ArmsData. Check raycasts from the screen centre against
 * the Enemy layer and remembers whether an Enemy-tagged collider was within reach. Act starts the
 * arms animation and the throw sound. The animation's Hit callback then uses the remembered result
 * to damage the shark, count a kill statistic, play the hit sound and vibrate.
 */
using Containers.Controllers;
using Containers.Models;
using Setting.Models;
using Statistics.Signals;
using Survival.Ai;
using Survival.Models;
using Survival.Ux;
using Survival.Windows;
using Things.Enums;
using UnityEngine;
using Other;

namespace Survival.Activities
{
    public class Spear : AudioActivity, IActivity
    {   
        private readonly StackContainer _container;
        private Cell _selected;
        private readonly Arms _arms;
        private readonly ArmsData _armsData;
        private readonly ResourcesManager _resourcesManager;
        private readonly Shark _shark;
        private readonly GameSettings _settings;
        private readonly StatisticsInc _statisticsInc;
        private float _distance;
        private int _damage;
        private int _layerMask;
        private Collider _coll;
        private bool _isCheck;

        public Spear (
            StackContainer container,
            Arms arms,
            ArmsData armsData,
            ResourcesManager resourcesManager,
            AudioPlayer audioPlayer,
            Shark shark,
            GameSettings settings,
            StatisticsInc statisticsInc
        ) : base (armsData, audioPlayer)
        {
            _container = container;
            _arms = arms;
            _armsData = armsData;
            _resourcesManager = resourcesManager;
            _shark = shark;
            _settings = settings;
            _statisticsInc = statisticsInc;
            // The mask is built once, so Check only considers colliders on the Enemy layer.
            _layerMask = LayerMask.GetMask ("Enemy");
        }

        public string Icon => "function_icon_04";

        public int Priority => 200;

        public bool IsActual (ScreenState state)
        {
            // Outside the game screen the cached selection is cleared and the spear is never
            // actual.
            if (state != ScreenState.Game)
            {
                if (_selected == null)
                    return false;
                
                _selected = null;
                return false;
            }
            
            _selected = _container.Selected();
            bool active = _selected != null && _selected.Thing != null && _selected.Thing.Use == ThingUse.Spear;
            if (active)
            {
                _arms.Draw(_selected.Thing.Uid, _selected.Thing.Use);
                UpdateAudioData(_selected.Thing.Uid.Uid);
                _distance = _armsData.Get(_selected.Thing.Uid.ToString ()).Distance;
                _damage = _armsData.Get(_selected.Thing.Uid.ToString ()).Damage;
            }
            return active;
        }

        public void Act ()
        {
            _arms.Use(_selected.Thing.Use, Hit);
            PlayRandomInAudio();
        }

        public bool Check ()
        {
            Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
            RaycastHit hitInfo;
            // Both the layer and the Enemy tag must match. The result is stored in _isCheck for
            // Hit as well as returned.
            if(Physics.Raycast (ray, out hitInfo, _distance, _layerMask))
            {
                _coll = hitInfo.collider;

                if(_coll != null)
                {
                    if(_coll.CompareTag ("Enemy"))
                    {
                        _isCheck = true;
                        return true;
                    }
                }
            }
            _isCheck = false;
            return false;
        }

        public void Hit ()
        {
            // Hit uses the result of the most recent Check, not a fresh raycast. It applies only
            // if Check ran and succeeded before the animation called back.
            if (_isCheck)
            {
                // The kill statistic is incremented on every successful hit, alongside the damage
                // call.
                _statisticsInc.Fire ("player.sharkKills");
                _shark.ApplyDamage ();
                PlayRandomActionAudio ();
                _settings.HandleVibration();
            }
        }
    }
}
