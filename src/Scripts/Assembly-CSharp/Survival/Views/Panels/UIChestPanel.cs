/*
 * Chest window that binds an inventory display to a storage and wires a header plus a row of video
 * buttons. Listen gives each button a callback that reports its array index, resetting its alpha
 * and scale before activating it. Unlisten releases the buttons and the inventory. Deactivate,
 * Blink and Off forward to the buttons.
 */
using Acme.Gui.Abstractions;
using Acme.Helpers;
using Containers;
using Survival.Widgets;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Views.Panels
{
    public class UIChestPanel : AbstractPanel
    {
        [SerializeField]
        private Text _headerLabel;
        
        [SerializeField] 
        private UIDragContainerDisplay _inventory;
        
        [SerializeField]
        private UIBlinkButton[] _videos;

        public void Set(IStorage storage)
        {
            _inventory.Initialize(storage);
        }

        public void Listen(string headerLable, System.Action<int, IStorage> onClick, System.Action<int, IStorage> onDrag, System.Action<int> onVideo, UIDragItem dragItem)
        {
            _headerLabel.text = headerLable;
            _inventory.Listen(onClick, onDrag, dragItem);
            
            int i = 0;
            foreach (var video in _videos)
            {
                // Per-iteration copy; capturing i instead would make every button report the final
                // count.
                int index = i;
                
                video.GetComponent<CanvasGroup>().alpha = 1;
                video.transform.localScale = new Vector3(1,1,1);

                video.Listen(() => { onVideo(index); });
                
                GameObjectHelpers.Activate(video);

                i++;
            }
        }

        public void Deactivate(int index, bool instantly)
        {
            _videos[index].Deactivate(instantly);
        }

        public override void Unlisten()
        {
            foreach (var video in _videos)
            {
                video.Unlisten();
            }
            _inventory.Unlisten();
        }

        public void Blink()
        {
            foreach (var video in _videos)
            {
                video.Blink();
            }
        }

        public void Off()
        {
            foreach (var video in _videos)
            {
                video.Off();
            }
        }
        
        public void Refresh()
        {
            _inventory.Refresh();
        }
    }
}
