/*
 * Button that swaps the Image on its own object between an active and a deactive sprite. The Image
 * is fetched on each call, so one must be present whenever either method runs.
 */
using Survival.Widgets.UI.Button;
using UnityEngine;

namespace Survival.Widgets
{
    public class UISimpleInteractableButton : UISimpleButton
    {
        [SerializeField] private Sprite mDeactiveSprite;
        [SerializeField] private Sprite mActiveSprite;
        private UnityEngine.UI.Image _image;

        public void SetSpriteActive()
        {
            GetComponent<UnityEngine.UI.Image>().sprite = mActiveSprite;
        }

        public void SetSpriteDeactive()
        {
            GetComponent<UnityEngine.UI.Image>().sprite = mDeactiveSprite;
        }
    }
}
