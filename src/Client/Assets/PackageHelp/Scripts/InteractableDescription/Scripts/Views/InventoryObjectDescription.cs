/*
 * An inventory-type description marker whose display name is set at runtime through SetItemName;
 * pressing the pointer on it fires the injected DescriptionClick signal with itself as the
 * argument.
 */
using InteractableDescription.Enums;
using InteractableDescription.Signals;
using InteractableDescription.Test;
using UnityEngine.EventSystems;
using Zenject;

namespace InteractableDescription.Views
{
    public class InventoryObjectDescription : BaseObjectDescription, IPointerDownHandler
    {
        string _name;
        [Inject] DescriptionClick _onClick;
        public override ObjectDescriptionType Type => ObjectDescriptionType.Inventory;
        public override string Name => _name;
        public void SetItemName(string name)
        {
            _name = name;
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            _onClick.Fire(this);
        }
    }
}
