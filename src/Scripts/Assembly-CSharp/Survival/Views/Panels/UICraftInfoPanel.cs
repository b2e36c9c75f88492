/*
 * Detail pane for a craft recipe. SetInfo fills the icon, caption, description, created label and
 * resource slots, and the Set methods choose which of the craft button, level panel and inventory
 * button is visible. A craft press runs OnCraft, which asks the supplied function whether crafting
 * happened, triggers the created animation and calls the refresh callback once the animation's
 * length has passed. Listen must come before Unlisten, since Unlisten invokes that refresh
 * callback once before clearing it.
 */
using System.Collections;
using Acme.Helpers;
using Acme.Gui.Abstractions;
using Acme.Localization.Controllers;
using InteractableInterface.StandartView;
using Other.UISupport;
using Survival.Widgets;
using Survival.Widgets.Craft;
using Survival.Widgets.UI.Button;
using Things.Models;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Survival.Views.Panels
{
    public class UICraftInfoPanel : AbstractPanel
    {
        [SerializeField]
        private Image _icon;

        [SerializeField]
        private Text _caption;

        [SerializeField]
        private Text _description;

        [SerializeField]
        private UICraftResource[] _resources;

        [SerializeField]
        private UICraftButton _craftButton;

        [SerializeField]
        private InteractableComponent _interactable;

        [SerializeField]
        private GameObject _levelPanel;

        [SerializeField]
        private Text _level;

        [SerializeField]
        private Animator _createdAnim;
        
        [SerializeField]
        private Text _created;

        [SerializeField] 
        private Text _toolExistLabel;

        [SerializeField] 
        private UISimpleButton _inventoryButton;
        
        [Inject]
        private Items _db;
        
        [Inject] 
        private LocalizationManager _localization;
        
        [Inject] 
        private DiContainer _container;

        private System.Func<bool> _onCraft;
        private System.Action _onRefresh;
        private System.Action _onCraftStart;

        public void Listen(System.Action onCraftStart, System.Func<bool> onCraft, System.Action onInventory, System.Action onRefresh)
        {
            _onCraftStart = onCraftStart;
            _onCraft = onCraft;

            _craftButton.Listen(_onCraftStart, OnCraft);

            _inventoryButton.Listen(onInventory);
            
            _onRefresh = onRefresh;
        }

        public override void Unlisten()
        {
            _craftButton.Unlisten();
            _inventoryButton.Unlisten();
            
            _onCraft = null;

            _onRefresh();
            _onRefresh = null;
        }

        public void SetLabel(bool cond)
        {
            _toolExistLabel.gameObject.SetActive(cond);
        }

        private void OnCraft()
        {
            // Presses while the button is playing are ignored, so one crafting cycle runs at a
            // time.
            if (_craftButton.Playing == true)
            {
                return;
            }

            // A false result means nothing was crafted, so no animation or refresh follows.
            if (_onCraft() == false)
            {
                return;
            }
            
            _createdAnim.SetTrigger("Action");
            
            // Coroutines cannot start on an inactive GameObject, so when hidden the trigger is
            // still set but no delayed refresh is scheduled.
            if (gameObject.activeSelf)
                StartCoroutine(WaitForEndOfAnim());
        }

        private IEnumerator WaitForEndOfAnim()
        {
            // Waits for the length of whatever state layer 0 reports when the coroutine first
            // runs.
            yield return new WaitForSeconds(_createdAnim.GetCurrentAnimatorStateInfo(0).length);

            _onRefresh();
        }
        
        public void SetLevel(int level)
        {
            _craftButton.Deactivate();
            
            _levelPanel.Activate();
            _inventoryButton.Deactivate();

            // The localized Crafting/Level string is a format taking the level as argument 0, so
            // level 5 fills {0} with 5.
            _level.text = string.Format(_localization.Get("Crafting", "Level"), level);
        }

        public void SetPanel(string text)
        {
            _craftButton.Deactivate();
            
            _levelPanel.Activate();
            
            _level.text = text;
        }
        
        public void SetInventoryButton()
        {
            _craftButton.Deactivate();
            
            _levelPanel.Deactivate();
            _inventoryButton.Activate();
        }

        public void SetLocked(int points)
        {
            _craftButton.Deactivate();
            
            _levelPanel.Deactivate();

            // Locking disables the interactable and leaves the inventory button's state unchanged.
            _interactable.enabled = false;
        }
        
        public void SetCraft(bool active)
        {
            _craftButton.Activate();
            
            _levelPanel.Deactivate();
            _inventoryButton.Deactivate();
            
            // The final state of both the craft button and the interactable follows active.
            if (active)
            {
                _craftButton.Activate();
            }
            else
            {
                _craftButton.Deactivate();
            }
            
            _interactable.enabled = active;
        }

        public void SetInfo(string header, string description, string icon, Icon[] resources)
        {
            // The created label reads "+1 " plus the header, for example "+1 Axe".
            SetCreated("+1 " + header);

            _caption.text = header;
            _description.text = description;
            
            _icon.SetSprite(icon);
            
            // resources is indexed by slot and needs at least as many entries as there are slots;
            // a null entry shows its slot empty, so {axe, null, rope} over three slots leaves the
            // middle one blank.
            for(var i = 0; i < _resources.Length; i++)
            {
                if (resources[i] != null)
                {
                    var resource = resources[i];
                    _resources[i].Set(resource.Sprite, resource.Require, resource.Total);
                }
                else
                {
                    _resources[i].ShowEmpty();
                }
            }
        }
        
        public void SetCreated(string text)
        {
            _created.text = text;
        }

        public void Deselect()
        {
            _icon.enabled = false;
            _caption.text = string.Empty;
            _description.text = string.Empty;

            foreach(var cell in _resources)
            {
                cell.ShowEmpty();
            }
        }

        /// <summary>
        /// Per-slot resource data; the slot receives the sprite name, then Require, then Total.
        /// </summary>
        public class Icon
        {
            public string Sprite;
            public int Total;
            public int Require;
        }
    }
}
