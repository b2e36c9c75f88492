/*
 * Fills the simple view for standard objects. Unlike the inventory manager, it first looks up the
 * object's Name in DescriptionBase and localizes that record's TitleKey and TextKey. It then lets
 * the object place the view and call Draw.
 */
using Acme.Localization.Controllers;
using InteractableDescription.Abstracts;
using InteractableDescription.Enums;
using InteractableDescription.Test;
using InteractableDescription.Views;
using UnityEngine;

namespace InteractableDescription.Managers
{
    public class ObjectDescriptionManager : BaseDescriptionManager
    {
        private readonly DescriptionBase _db;
        private readonly LocalizationManager _localization;

        public ObjectDescriptionManager(DescriptionBase db, LocalizationManager localization)
        {
            _db = db;
            _localization = localization;
        }

        public override ObjectDescriptionType Type => ObjectDescriptionType.Standart;

        public override DescriptionType TypeDescription => DescriptionType.Simple;

        public override void Show(BaseObjectDescription obj, BaseDescription description)
        {
            // GetDescription returns null when no record has this ID, and the next line then
            // throws, so every standard object's Name needs a record.
            var des = _db.GetDescription(obj.Name);

            var title = _localization.Get(des.TitleKey);
            var text = _localization.Get(des.TextKey);

            ((SimpleDescription)description).Init(title, text, (RectTransform)obj.transform);

            obj.Init(description.transform, description.Draw);
        }
    }
}
