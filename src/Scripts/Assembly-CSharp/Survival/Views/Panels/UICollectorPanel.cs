/*
 * Collector station window with one output container, a single video button and a row of indexed
 * video buttons. ContainerRegister does not chain to the base, so Output, built from the input
 * prefab and grid, is its only registration. OpenCraftWindow likewise skips the base, ignores the
 * recipe, and just clears and shows every output cell. Unlisten releases the base first, then the
 * buttons.
 */
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Acme.Helpers;
using Survival.Models;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using UnityEngine;

namespace Survival.Views.Panels
{
    public class UICollectorPanel : UIStationAbstractPanel
    {
        [SerializeField]
        private UISimpleButton _videoButton;
        
        [SerializeField] 
        private UISimpleButton[] _videos;

        public override void ContainerRegister()
        {
            _containers.Add("Output", new Container(_cellInputPrefab, _gridInput));
        }

        public void Listen(string headerLable, System.Action onCollect, System.Action onVideo, System.Action<int> onOpenCell, UIDragItem dragItem)
        {
            Listen(headerLable, onCollect, dragItem);
            
            _videoButton.Listen(onVideo);

            var i = 0;
            foreach (var video in _videos)
            {
                // Per-iteration copy so each callback reports its own position in the array.
                var index = i;
                
                video.GetComponent<CanvasGroup>().alpha = 1;
                video.transform.localScale = new Vector3(1,1,1);

                video.Listen(() => { onOpenCell(index); });
                
                GameObjectHelpers.Activate(video);

                i++;
            }
        }

        private void OnEnable()
        {
            Debug.Log("[UICollectorPanel] <color=red>Active</color>");
        }

        public void Deactivate(int index, bool instantly)
        {
            _videos[index].Deactivate(instantly);
        }

        public override void Unlisten()
        {
            Debug.Log("[UICollectorPanel] <color=red>Unlisten</color>");
            
            base.Unlisten();
            
            _videoButton.Unlisten();
            
            foreach (var video in _videos)
            {
                video.Unlisten();
            }
        }
        
        public override void OpenCraftWindow(StationRecipe reciept)
        {
            var container = GetConteiner("Output");
            // Every Output cell is emptied and re-shown, including any that were hidden.
            for (int i = 0; i < container.Cells.Length; i++)
            {
                var cell = container.Cells[i];
                cell.Clear();
                cell.gameObject.SetActive(true);
            }
        }
    }
}
