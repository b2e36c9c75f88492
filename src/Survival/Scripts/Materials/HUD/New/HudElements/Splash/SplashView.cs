/*
 * Fills a splash panel from an ItemAdd and plays its Show trigger, assigning each sub line to a
 * SubMessage slot in order and hiding slots left without a line.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using Acme.Helpers;
using Other.UISupport;
using Survival.Views.PrimitiveView.Models;

namespace Survival.Views.PrimitiveView
{
    
    public class SplashView : MonoBehaviour
    {
        [Header("----- Item Grand -----")]
        [SerializeField] private Animator _animItem;
        [SerializeField] private Image _itemImage;
        [SerializeField] private Text _itemTitle;
        [SerializeField] private Text _itemDescription;
        [SerializeField] private SubMessage[] _messages;
        public void ShowItemGet(ItemAdd item)
        {
            _itemImage.sprite = item.Icon;
            _itemTitle.text = item.Name;
            if (item.Subs == null || item.Subs.Length==0)
            {
                DisableAllSubs();
            }
            else
            {
                var i = 0;
                foreach (var msg in _messages)
                {
                    // Example: three slots and two Subs set slots 0 and 1 and hide slot 2; Subs
                    // beyond the slot count are not shown.
                    if (i+1  > item.Subs.Length)
                    {
                        GameObjectHelpers.Deactivate(msg);
                    }
                    else
                    {
                        GameObjectHelpers.Activate(msg);
                        msg.Set(item.Subs[i].Icon, item.Subs[i].Text);
                    }
                    i++;
                }
            }
            // The trigger fires after the content is set, whether or not any sub lines exist.
            _animItem.SetTrigger("Show");
        }

        private void DisableAllSubs()
        {
            foreach (var msg in _messages)
            {
                GameObjectHelpers.Deactivate(msg);
            }
        }
    }

    /// <summary>
    /// One sub line slot: Set hands the sprite name to UISupport.SetSprite for the icon and writes
    /// the text to the label.
    /// </summary>
    public class SubMessage : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Text _lable;

        public void Set(string spriteName, string text)
        {
            UISupport.SetSprite(_icon,spriteName);
            _lable.text = text;
        }
    }
}
