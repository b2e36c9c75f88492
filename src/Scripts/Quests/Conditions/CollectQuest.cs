using System.Collections.Generic;
using Things.Models;
using UnityEngine;
using Zenject;

namespace Quests.Conditions
{
    [CreateAssetMenu(menuName = "Quests/Collect", fileName = "Collect")]
    public sealed class Collect : AbstractCondition
    {
        [Inject] private Survival.Signals.AddItem _addItem;
        [SerializeField] private Ingredient[] _requires;

        private readonly List<Ingredient> _received = new List<Ingredient>();

        private void OnAddItem(string uid, int amount)
        {
            for (var i = 0; i < _received.Count; i++)
            {
                if (_received[i].Thing.Uid == string.Empty)
                {
                    _received.RemoveAt(i);
                    i--;
                    continue;
                }

                if (_received[i].Thing.Uid == uid)
                {
                    _received[i].Amount -= amount;
                    if (_received[i].Amount <= 0)
                    {
                        _received[i].Amount = 0;
                        _received.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        public override void Initialize()
        {
            Copy();
            _addItem.Listen(OnAddItem);
        }

        public override void Destroy()
        {
            _addItem.Unlisten(OnAddItem);
            _received.Clear();
        }

        public override bool IsActual() => false;

        public override bool IsComplete()
        {
            if (_received.Count == 0)
            {
                Destroy();
                return true;
            }

            return false;
        }

        private void Copy()
        {
            _received.Clear();
            foreach (var ingredient in _requires)
            {
                _received.Add(new Ingredient
                {
                    Thing = ingredient.Thing,
                    Item = ingredient.Item,
                    Amount = ingredient.Amount
                });
            }
        }

    }
}
