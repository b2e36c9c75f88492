/*
 * Fills the simple view for inventory objects. The title and text come from the localization
 * manager, called with the object's Name plus "Name" or "Description". The object then places the
 * view beside itself and calls the view's Draw.
 */
using Acme.Localization.Controllers;
using InteractableDescription.Abstracts;
using InteractableDescription.Enums;
using InteractableDescription.Test;
using InteractableDescription.Views;
using UnityEngine;

namespace InteractableDescription.Managers
{
    public class InventoryDescriptionManager : BaseDescriptionManager
    {
        private readonly DescriptionBase _db;
        private readonly LocalizationManager _localization;

        public InventoryDescriptionManager(DescriptionBase db, LocalizationManager localization)
        {
            _db = db;
            _localization = localization;
        }

        public override ObjectDescriptionType Type => ObjectDescriptionType.Inventory;
        public override DescriptionType TypeDescription => DescriptionType.Simple;

        public override void Show(BaseObjectDescription obj, BaseDescription description)
        {
            // The cast throws if the view registered for DescriptionType.Simple is not a
            // SimpleDescription, and the RectTransform cast below requires a UI object.
            var desc = (SimpleDescription)description;

            var title = _localization.Get(obj.Name, "Name");
            var text = _localization.Get(obj.Name, "Description");

            desc.Init(title, text, (RectTransform)obj.transform);

            obj.Init(description.transform, description.Draw);
        }
    }
}
