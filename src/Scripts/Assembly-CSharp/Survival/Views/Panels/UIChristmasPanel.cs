/*
 * Christmas station window that switches between a make-gifts view, opened through
 * OpenCraftWindow, and a take-gifts view showing two reward cells and a coin amount. Listen chains
 * to the base station listen and binds the take-and-close button. It gives each video button a
 * callback carrying its index, and binds the free and video gift cells as slots 0 and 1 of the
 * given storage. Unlisten releases these before the base.
 */
using Acme.Helpers;
using Survival.Models;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using Things.Models;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Survival.Views.Panels
{
    public class UIChristmasPanel : UIStationAbstractPanel
    {
        [Header("----- Station Component -----")]
        [SerializeField] 
        private GameObject _makeGiftsPanel;
        [SerializeField] 
        private GameObject _takeGiftsPanel;

        [Header("----- Cells Setting -----")]
        [SerializeField] 
        private UIDragItemCell _freeGift;
        [SerializeField]
        private UIDragItemCell _videoGift;
        
        [Header("----- Other Setting ------")]
        [SerializeField] 
        private UISimpleButton _takeGiftsAndClose;
        [SerializeField] 
        private UISimpleButton[] _videoButtons;
        
        [SerializeField]
        private Text _dublonsCount;

        [Inject]
        private DiContainer _container;
        
        public void Listen(string headerLable, System.Action onCollect, System.Action onTakeGiftsAndClose, System.Action<int> onOpenCell, UIDragItem dragItem, Containers.IStorage storage)
        {
            Listen(headerLable, onCollect, dragItem);
            _takeGiftsAndClose.Listen(onTakeGiftsAndClose);
            SetButtonsEnable(onOpenCell);
            
            // Slots 0 and 1 match cells[0] and cells[1] shown by OpenTakeGiftsWindow; the click
            // and drag handlers are passed as null.
            _freeGift.Listen(0, null, null, dragItem, storage);
            _videoGift.Listen(1, null, null, dragItem, storage);
        }

        public void Deactivate(int index, bool instantly)
        {
            _videoButtons[index].Deactivate(instantly);
        }

        private void SetButtonsEnable(System.Action<int> onOpenCell) 
        {
            var i = 0;
            foreach (var video in _videoButtons)
            {
                // The captured copy keeps each button's own index.
                var index = i;

                video.GetComponent<CanvasGroup>().alpha = 1;
                video.transform.localScale = new Vector3(1, 1, 1);

                video.Listen(() => { onOpenCell(index); });

                GameObjectHelpers.Activate(video);
                     
                i++;
            }
        }

        public override void ContainerRegister()
        {
            base.ContainerRegister();
            // Adds an Output container with null prefab and grid after the base registrations.
            _containers.Add("Output", new Container(null, null));
        }

        public override void Unlisten()
        {
            _takeGiftsAndClose.Unlisten();
            
            foreach (var video in _videoButtons)
            {
                video.Unlisten();
            }
            
            _freeGift.Unlisten();
            _videoGift.Unlisten();
            
            base.Unlisten();
        }

        public override void OpenCraftWindow(StationRecipe reciept)
        {
            _makeGiftsPanel.SetActive(true);
            _takeGiftsPanel.SetActive(false);
            
            base.OpenCraftWindow(reciept);
        }

        public void OpenTakeGiftsWindow(Containers.Models.Cell[] cells, int amount)
        {
            _makeGiftsPanel.SetActive(false);
            _takeGiftsPanel.SetActive(true);
            
            // Expects at least two cells, each holding a Thing, in free-then-video order.
            _freeGift.Set(cells[0].Thing.Icon, cells[0].Quantity.ToString());
            _videoGift.Set(cells[1].Thing.Icon, cells[1].Quantity.ToString());
            _dublonsCount.text = amount.ToString();
        }

        public bool IsVideoButtonEnable(int index)
        {
            // Reads only the button's own active flag, so a button under an inactive parent still
            // reports true.
            return _videoButtons[index].gameObject.activeSelf;
        }
    }
}
