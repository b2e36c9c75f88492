/*
 * Shows one crafting ingredient as an icon with a total/require count and marks a shortfall. Set
 * also turns the object on, while Deactivate turns it off.
 */
using Acme.Helpers;
using Other.UISupport;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Widgets.Craft
{
    public class UICraftResource : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Text _label;
        public void Deactivate()
        {
            gameObject.Deactivate();
        }

        public void Set(string sprite, int require, int total)
        {
            gameObject.Activate();
            _icon.SetSprite(sprite);
            // For a shortfall, such as require 5 and total 3, the icon is dimmed to 0.7 alpha and
            // 3/5 is shown with the 3 in red rich text.
            if (require > total)
            {
                _icon.color = new Color(1,1,1, 0.7f);
                _label.text = "<color=#ff0000ff>" + total + "</color>/" + require;
            }
            else
            {
                _icon.color = new Color(1,1,1,1);
                _label.text = total + "/" + require;
            }
        }

        public void ShowEmpty()
        {
            _icon.color = new Color(1,1,1, 0);
            _label.text = string.Empty;
        }
    }
}
