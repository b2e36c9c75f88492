/*
 * Shows one marker icon on screen: it sets the sprite by atlas name and the tint, toggles its
 * GameObject, and moves to a given position; Size is the image rect's height, which the view
 * halves to keep the icon off the screen edges on both axes.
 */
using Other.UISupport;
using UnityEngine;
using UnityEngine.UI;


namespace Markers
{
    public class UIMarkerPanel : MonoBehaviour
    {
        [SerializeField] private Image _sprite;

        public float Size => _sprite.rectTransform.rect.height;
        
        public void SetIcon(string icon)
        {
            _sprite.SetSprite(icon);
        }

        public void SetColor(Color color)
        {
            _sprite.color = color;
        }

        public void Activate()
        {
            gameObject.SetActive(true);
        }

        public void Deactivate()
        {
            gameObject.SetActive(false);
        }

        public void SetPosition(Vector3 position)
        {
            transform.position = position;
        }

        /// <summary>
        /// Destroys the whole GameObject, not only this component.
        /// </summary>
        public void Destroy()
        {
            Destroy(gameObject);
        }
    }
}
