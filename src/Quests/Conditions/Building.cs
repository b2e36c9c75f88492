/*
 * Quest condition that is met once a BuildComplete signal has arrived for every uid in _requires.
 * Initialize copies the required uids into a working list and subscribes. Each signal removes one
 * matching entry. IsComplete reports true when the list is empty, and at that point unsubscribes
 * and clears the list.
 */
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
        private List<string> _remaining = new List<string>();

        /// <summary>
        /// Removes only the first match, so a uid listed twice needs two build events; uids that
        /// are not in the list are ignored.
        /// </summary>
        private void OnBuilding(string uid)
        {
            for (int i=0;i<_remaining.Count;i++)
            {
                if (_remaining[i] == uid)
                {
                    _remaining.RemoveAt(i);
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
            // Once the list is empty, Destroy unsubscribes; later calls still return true because
            // the list stays empty.
            if (_remaining.Count == 0)
            {
                Destroy();
                return true;
            }
            return false;
        }

        public override void Destroy()
        {
            _building.Unlisten(OnBuilding);
            _remaining.Clear();
        }

        private void Copy()
        {
            _remaining.Clear();
            for (int i = 0; i < _requires.Length; i++)
            {
                _remaining.Add(_requires[i]);
            }
        }
    }
}
