/*
 * Inventory side panel that shows the player's name, level and vital stats, and delegates the
 * equipment grid to a drag container display. SetEquipment binds a storage to the grid, Listen
 * forwards cell click and drag handlers along with the shared drag item, and Refresh redraws the
 * grid.
 */
using System;
using Acme.Gui.Abstractions;
using Containers;
using Survival.Widgets;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Views.Panels
{
    public class UIInventoryInfoPanel : AbstractPanel
    {
        [SerializeField] private Text _playerName;
        [SerializeField] private Text _level;
        [SerializeField] private Image _health;
        [SerializeField] private Text _healthAmount;
        [SerializeField] private Text _bleed;
        [SerializeField] private Text _hunger;
        [SerializeField] private Text _thirst;
        [SerializeField] private Animator _hungerAnimator;
        [SerializeField] private Animator _thirstAnimator;
        [SerializeField] private UIDragContainerDisplay _items;

        public void SetEquipment(IStorage storage)
        {
            _items.Initialize(storage);          
        }

        public void Listen(Action<int, IStorage> onCell, Action<int, IStorage> onDrag, UIDragItem dragItem)
        {
            _items.Listen(onCell, onDrag,dragItem);
        }

        /// <summary>
        /// Health is a 0..1 fraction that drives the bar fill directly. The number shown is
        /// truncated to a percentage, so 0.756 displays as 75.
        /// </summary>
        public void Set(string playerName, int level, float health, int bleed, int hunger, int thirst)
        {
            _playerName.text = playerName;
            _level.text = level.ToString();
            _health.fillAmount = health;
            _healthAmount.text = ((int) (health * 100)).ToString();
            _bleed.text = bleed.ToString();
            _hunger.text = hunger.ToString();
            _thirst.text = thirst.ToString();
        }

        public void Refresh()
        {
            _items.Refresh();
        }

        public void StartHungerAnimation()
        {
            // Both animations fire the same "OnConsume" trigger, each on its own animator.
            _hungerAnimator.SetTrigger("OnConsume");
        }

        public void StartThirstAnimation()
        {
            _thirstAnimator.SetTrigger("OnConsume");
        }
    }
}
