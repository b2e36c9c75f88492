/*
 * IDestroyable station marker whose icon name is taken from the assigned sprite, so Icon needs a
 * sprite set in the inspector. OnDestroyed raises Disposed; Uid is runtime-only.
 */
using System;
using Construct.Intereface;
using DG.Tweening;
using UnityEngine;

namespace Survival.Components
{
    public class UIStationComponent : MonoBehaviour, IDestroyable
    {
        [SerializeField]
        private Sprite _sprite;

        [SerializeField] 
        private string _station;

        private string _uid;
        
        public string Icon => _sprite.name;

        public string Station => _station;

        public event Action Disposed = () => { };

        public string Uid
        {
            set => _uid = value;
            get => _uid;
        }
        
        public void OnDestroyed()
        {
            Disposed?.Invoke();
        }
    }
}
