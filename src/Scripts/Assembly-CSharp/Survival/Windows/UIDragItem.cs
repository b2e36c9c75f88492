/*
 * Floating icon and amount for a dragged item. SetItem shows the sprite or, for an empty name,
 * hides it, and always sets the amount text. Show and Hide toggle only the Image and Text
 * components and leave the GameObject active. Start places it above its siblings and hides it, and
 * it hides again whenever the ScreenState observer reports InputGame.
 */
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Observer;
using Observer.Interfaces;
using Other.UISupport;
using Survival.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Survival.Widgets
{
    public class UIDragItem : AbstractPanel, IPanel
    {
        [Inject]
        private ObserverManager _observerManager;
        
        [SerializeField]
        private Image _icon;
        
        [SerializeField]
        private Text _amount;
        
        private float _size;

        private IObserver<Windows.ScreenState> _screenObserver;
        
        private void Start()
        {
            transform.SetAsLastSibling();
            Hide();
            
            _screenObserver = _observerManager.GetObserver<Windows.ScreenState>("ScreenState");
            _screenObserver.Update += ScreenObserverOnUpdate;
        }

        private void ScreenObserverOnUpdate(Windows.ScreenState screenState)
        {
            if (screenState == Windows.ScreenState.InputGame)
            {
                Hide();
            }
        }

        public void SetItem(string sprite, string amount = "")
        {
            // Only an exact empty string hides; null takes the show branch.
            if (sprite == string.Empty)
            {
                Hide();
            }
            else
            {
                Show();
                _icon.SetSprite(sprite);
            }

            _amount.text = amount;
        }

        public void Show()
        {
            _icon.enabled = true;
            _amount.enabled = true;
        }

        public void Hide()
        {
            _icon.enabled = false;
            _amount.enabled = false;
        }
        
        public string Uid => "DragItem";
        public void Listen()
        {
        }
    }
}
