/*
 * Quest condition asset that counts down required ingredient amounts as items are added.
 * Initialize copies the serialized requirements into a working list and subscribes to the add-item
 * signal. Each added uid reduces the matching entries. IsComplete reports true once the list is
 * empty, and unsubscribes at that point.
 */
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

        /// <summary>
        /// Working copy owned by this asset; its entries are new objects, so subtracting from
        /// Amount leaves _requires unchanged.
        /// </summary>
        private readonly List<Ingredient> _remaining = new List<Ingredient>();

        private void OnAddItem(string uid, int amount)
        {
            for (var i = 0; i < _remaining.Count; i++)
            {
                if (_remaining[i].Thing.Uid == string.Empty)
                {
                    _remaining.RemoveAt(i);
                    // Step back so the element that shifted into slot i is not skipped.
                    i--;
                    continue;
                }

                if (_remaining[i].Thing.Uid == uid)
                {
                    // Example: need 5, an add of 3 leaves 2; a later add of 4 gives -2, which
                    // clamps to 0 and removes the entry, and the surplus is not carried to other
                    // entries.
                    _remaining[i].Amount -= amount;
                    if (_remaining[i].Amount <= 0)
                    {
                        _remaining[i].Amount = 0;
                        _remaining.RemoveAt(i);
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
            _remaining.Clear();
        }

        public override bool IsActual() => false;

        public override bool IsComplete()
        {
            if (_remaining.Count == 0)
            {
                Destroy();
                return true;
            }

            return false;
        }

        private void Copy()
        {
            _remaining.Clear();
            foreach (var ingredient in _requires)
            {
                _remaining.Add(new Ingredient
                {
                    Thing = ingredient.Thing,
                    Item = ingredient.Item,
                    Amount = ingredient.Amount
                });
            }
        }

    }
}
