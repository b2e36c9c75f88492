/*
 * Recipe list cell. It shows the icon and localized name of the recipe's first result, one icon
 * per consumed ingredient, and a blocked overlay when the recipe cannot be made. Awake collects
 * the Image of each child of the resource grid as a fixed array of ingredient slots. Set fills
 * those slots in order and hides the rest. Clicks go through the UISimpleButton on the same object
 * and are wired with Listen.
 */
using System;
using Acme.Localization.Controllers;
using InteractableInterface.StandartView;
using Other.UISupport;
using Survival.Models;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Survival.Widgets
{
    [RequireComponent(typeof(InteractableComponent))]
    public class UIRecipieCell : MonoBehaviour
    {
        [Inject] private LocalizationManager _localization;

        [SerializeField] private InteractableComponent _interactable;
        [SerializeField] private GameObject _resource;
        [SerializeField] private Image _recipieIcon;
        [SerializeField] private Image _blockedSprite;
        [SerializeField] private GridLayoutGroup _resourceGrid;
        [SerializeField] private Text _recipieLable;


        private Image[] _resources;
        private UISimpleButton _button;
        
        public InteractableComponent InteractableComponent => _interactable;


        private void Awake()
        {
            // The number of ingredient slots is fixed by the grid's child count; each child is
            // expected to carry an Image.
            var consumeCount = _resourceGrid.transform.childCount;
            _resources = new Image[consumeCount];
            for (var i = 0; i < consumeCount; i++)
            {
                var child = _resourceGrid.transform.GetChild(i);
                var image = child.GetComponent<Image>();
                _resources[i] = image;
            }

            // The button is looked up on this object, so Listen and Unlisten need a UISimpleButton
            // beside this component.
            _button = GetComponent<UISimpleButton>();
        }

        
        public void Listen(Action onClick)
        {
            _button.Listen(onClick);
        }

        
        public void Unlisten()
        {
            _button.Unlisten();
        }
        
        
        public void Set(StationRecipe recipie, bool canCreate = true)
        {
            // Only the first result is shown; an empty Result throws here.
            var result = recipie.Result[0];
            
            UISupport.SetSprite(_recipieIcon, result.Item.Icon);
            _recipieLable.text = _localization.Get(result.Thing.Uid, "Name");

            var i = 0;
            // A recipe must not have more ingredients than slots, because a further ingredient
            // would index past the end of _resources.
            foreach (var consume in recipie.Consume)
            {
                var resource = _resources[i];
                resource.gameObject.SetActive(true);
                UISupport.SetSprite(resource, consume.Item.Icon);
                i++;
            }

            // Leftover slots are hidden; with 4 slots and 2 ingredients, slots 2 and 3 are
            // switched off.
            if (_resources.Length > i)
            {
                for (var j = i; j < _resources.Length; j++)
                {
                    var resource = _resources[j];
                    resource.gameObject.SetActive(false);
                }
            }

            CanCreate(canCreate);
        }

        /// <summary>
        /// The blocked overlay is visible exactly when the recipe cannot be created.
        /// </summary>
        public void CanCreate(bool isCan)
        {
            _blockedSprite.gameObject.SetActive(!isCan);
        }
    }
}
