/*
 * Handles objects whose Name is a dot-separated command, and the first segment picks the action.
 * "Craft" hides the object and opens crafting, "Description" shows a localized item description in
 * the link view, and "Station" opens every matching station found in the scene. Any other first
 * segment does nothing.
 */
using Acme.Localization.Controllers;
using InteractableDescription.Abstracts;
using InteractableDescription.Enums;
using InteractableDescription.Test;
using InteractableDescription.Views;
using Survival.Components;
using Survival.Signals;
using Survival.Windows.Panels;
using UnityEngine;

namespace InteractableDescription.Managers
{
    public class LinkDescriptionManager : BaseDescriptionManager
    {
        private readonly LocalizationManager _localization;
        private readonly HudControlsManager.Transitions _controlsTransition;
        private readonly OpenStation _openStation;
        private readonly DescriptionBase _db;

        public LinkDescriptionManager(DescriptionBase db, LocalizationManager localization, HudControlsManager.Transitions controlsTransition, OpenStation openStation)
        {
            _db = db;
            _localization = localization;
            _controlsTransition = controlsTransition;
            _openStation = openStation;
        }

        public override ObjectDescriptionType Type => ObjectDescriptionType.Link;
        public override DescriptionType TypeDescription => DescriptionType.Link;

        public override void Show(BaseObjectDescription obj, BaseDescription description)
        {
            // RemoveEmptyEntries drops empty segments, so "Description..X" gives ["Description",
            // "X"]. An empty name gives no segments, and id[0] throws. "Description" and "Station"
            // need a second segment, or id[1] throws.
            var id = obj.Name.Split(new[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries);
            switch (id[0])
            {
                case "Craft":
                    // Dispose fires the hide signal for this object before the crafting signal is
                    // sent.
                    obj.Dispose();
                    ShowItemInCraft(id);
                    break;
                case "Description":
                    ShowItemDescription(id[1], obj, description);
                    break;
                case "Station":
                    ShowStationReciept(id[1]);
                    break;
                    
            }
        }

        private void ShowStationReciept(string data)
        {
            // FindObjectsOfType returns only active components. Each station whose Station equals
            // the key fires its own OpenStation signal, so every match fires one.
            var buildings = GameObject.FindObjectsOfType<UIStationComponent>();
            foreach (var stationComponent in buildings)
            {
                if (stationComponent.Station.Equals(data))
                {
                    _openStation.Fire(stationComponent);
                }
            }
        }

        private void ShowItemDescription(string key, BaseObjectDescription obj, BaseDescription description)
        {
            var title = _localization.Get(key, "Name");
            var text = _localization.Get(key, "Description");

            ((LinkDescription)description).Init(title, text, obj.transform);

            obj.Init(description.transform, description.Draw);
        }

        private void ShowItemInCraft(string[] data)
        {
            // "Craft" alone sends an empty string, "Craft.X" sends "X", and any further segments
            // are ignored.
            _controlsTransition.Crafting.Fire(data.Length == 1 ? string.Empty : data[1]);
        }
    }
}
