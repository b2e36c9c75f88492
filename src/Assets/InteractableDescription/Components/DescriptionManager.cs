/*
 * Routes click and hide signals from described objects to the matching manager and view. The
 * constructor subscribes to both signals, deactivates every view it receives and indexes each one
 * by its own view type. On a click, the manager whose Type equals the object's type is chosen, its
 * view is fetched (and hidden first if it is showing), and the manager fills and shows that view.
 * On a hide signal, the same lookup runs and the view is hidden.
 */
using InteractableDescription.Abstracts;
using InteractableDescription.Enums;
using InteractableDescription.Signals;
using InteractableDescription.Test;
using InteractableDescription.Views;
using System.Collections.Generic;
using System.Linq;

namespace InteractableDescription
{
    public class DescriptionManager
    {
        private readonly List<BaseDescriptionManager> _managers;
        private readonly Dictionary<DescriptionType, List<BaseDescription>> _descriptions = new Dictionary<DescriptionType, List<BaseDescription>>();

        private readonly DescriptionClick _descriptionClick;
        private readonly DescriptionHide _descriptionHide;

        public DescriptionManager(List<BaseDescription> descriptions, List<BaseDescriptionManager> managers, DescriptionClick descriptionClick, DescriptionHide descriptionHide)
        {
            _managers = managers;
            _descriptionClick = descriptionClick;
            _descriptionHide = descriptionHide;

            _descriptionClick.Listen(OnClick);
            _descriptionHide.Listen(OnHide);

            foreach (var item in descriptions)
            {
                item.gameObject.SetActive(false);
                // Add throws when two views report the same Type, so each view type can be
                // supplied only once, and each list holds exactly one view.
                _descriptions.Add(item.Type, new List<BaseDescription>() { item });
            }
        }

        private void OnHide(BaseObjectDescription obj)
        {
            // Single throws unless exactly one manager reports the object's type.
            var manager = _managers.Single(f => f.Type == obj.Type);
            var desc = GetDescriptionByType(manager.TypeDescription);
            if (desc == null) return;
            desc.Hide();
        }

        private void OnClick(BaseObjectDescription obj)
        {
            var manager = _managers.Single(f => f.Type == obj.Type);
            var desc = GetDescriptionByType(manager.TypeDescription);
            if (desc == null) return;

            manager.Show(obj, desc);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a type with no registered view. The null check uses
        /// Unity's equality, so a destroyed view also gives null. A view that is still active is
        /// hidden before it is returned, so the caller always starts from a hidden view.
        /// </summary>
        public BaseDescription GetDescriptionByType(DescriptionType type)
        {
            var desc = _descriptions[type];

            if (desc[0] == null) return null;

            if (desc[0].gameObject.activeSelf)
            {
                desc[0].Hide();
            }
                
            return desc[0];
        }
    }
}
