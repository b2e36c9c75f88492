using System.Collections.Generic;
using Survival.Signals;
using UnityEngine;
using Zenject;


namespace Quests.Conditions
{
    [CreateAssetMenu(menuName = "Quests/Build", fileName = "Build")] 
    public sealed class Building : AbstractCondition
    {
        [Inject] private BuildComplete _building;
        [SerializeField] private string[] _requires;
        private List<string> _received = new List<string>();

        private void OnBuilding(string uid)
        {
            for (int i=0;i<_received.Count;i++)
            {
                if (_received[i] == uid)
                {
                    _received.RemoveAt(i);
                    break;
                }
            }
        }
        public override void Initialize()
        {
            Copy();
            _building.Listen(OnBuilding);
        }

        public override bool IsActual()
        {
            return false;
        }

        public override bool IsComplete()
        {
            if (_received.Count == 0)
            {
                Destroy();
                return true;
            }
            return false;
        }

        public override void Destroy()
        {
            _building.Unlisten(OnBuilding);
            _received.Clear();
        }

        private void Copy()
        {
            _received.Clear();
            for (int i = 0; i < _requires.Length; i++)
            {
                _received.Add(_requires[i]);
            }
        }
    }
}
