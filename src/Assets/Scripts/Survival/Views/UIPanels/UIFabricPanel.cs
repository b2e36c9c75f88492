/*
 * Shows a station's crafting result in a grid of output cells, one cell per result entry, and
 * hides any cell it doesn't need. It registers a single "Output" container built from the input
 * cell prefab and input grid. It adds a video button to the base listening setup and releases that
 * button in Unlisten.
 */
using System;
using Survival.Models;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using UnityEngine;
using Survival.Views.Panels;

namespace Survival.Views.UIPanels
{
    public class UIFabricPanel : UIStationAbstractPanel
    {
        [SerializeField]
        private UISimpleButton _videoButton;

		public override void ContainerRegister()
		{
			_containers.Add("Output", new Container(_cellInputPrefab, _gridInput));
		}

		public void Listen(string headerLable, Action onCollect, Action onVideo, UIDragItem dragItem)
		{
			Listen(headerLable, onCollect, dragItem);

			_videoButton.Listen(onVideo);
		}

		public override void Unlisten()
		{
			base.Unlisten();
			
			_videoButton.Unlisten();
		}

		public override void OpenCraftWindow(StationRecipe reciept)
		{
			var container = GetConteiner("Output");
			for(int i = 0; i < container.Cells.Length; i++) {

				var cell = container.Cells[i];

				// A null recipe, or an index past the result count, hides the cell. For example,
				// two results over four cells shows cells 0 and 1 and hides cells 2 and 3.
				if (reciept != null && i < reciept.Result.Length)
				{
					var ingredient = reciept.Result[i];

					if (!cell.gameObject.activeSelf) {
						cell.gameObject.SetActive(true);
					}

					cell.SetBackground(ingredient.Item.Icon, ingredient.Amount.ToString());
				}
				else
				{
					cell.gameObject.SetActive(false);
				}
			}
		}
    }
}
