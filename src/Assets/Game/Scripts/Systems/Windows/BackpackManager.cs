/*
 * Runs the backpack window. The "DragInventory" panel always sits in the main slot, and Open swaps
 * the secondary slot to another panel chosen by uid from the injected list. Listen and Unlisten
 * subscribe and release the view's close button, the active panel, the inventory panel and the
 * low-status signal together, so they must be paired. A low-status signal hooks the drag manager's
 * blink reset onto the back signal once. OnClose reports analytics or the backpack-close signal,
 * fires the screen-state, statistics and back signals, and then removes that hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Analytics;
using Acme.Gui.Abstractions;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Other;
using Statistics.Signals;
using Survival.Signals;
using Survival.Views;
using Survival.Widgets;
using Zenject;

namespace Survival.Windows
{
    public class BackpackManager : AbstractWindowManager, IOpen<string>
    {
        /// <summary>
        /// Built by Zenject; it keeps the back signal that OnClose fires when the window is left.
        /// </summary>
        public class Transitions
        {
            public readonly OnBack Back;

            [Inject]
            public Transitions(WindowsController window, OnBack onBack)
            {
                Back = onBack;
            }
        }

        /// <summary>
        /// Starts with an empty delegate so it can be raised without a null check; nothing in this
        /// class raises it.
        /// </summary>
        public event Action Close = delegate { };

        private readonly UIBackpackView _view;
        private readonly Transitions _transitions;
        /// <summary>
        /// The list of all injected panels with the drag inventory taken out; Find and Open search
        /// only this list.
        /// </summary>
        private readonly List<IBackpack> _panels;

        private readonly ScreenStateChange _stateChange;
        private readonly AnalyticsManager _analitics;
        private readonly BackpackClose _backpackClose;
        private readonly StatisticsInc _statisticsInc;
        private readonly UIDragItem _dragItem;
        
        private readonly IBackpack _inventory;

        private readonly LowStatusSignal _lowStatus;
        
        /// <summary>
        /// True while ResetBlink is subscribed to the back signal, so OnLowStatus subscribes it at
        /// most once and OnClose knows to remove it.
        /// </summary>
        private bool _resetBlinkOnBack;
        
        
        private readonly DragInventoryManager _inventoryManager;
        

        public BackpackManager(UIBackpackView view, Transitions transitions, List<IBackpack> panels,
            ScreenStateChange stateChange, AnalyticsManager analitics,  BackpackClose backpackClose, UIDragItem dragItem, 
            StatisticsInc statisticsInc, DragInventoryManager inventoryManager, LowStatusSignal lowStatus) : base(view)
        {
            _view = view;
            _transitions = transitions;
            _panels = panels;

            _stateChange = stateChange;
            _analitics = analitics;
            _backpackClose = backpackClose;
            _statisticsInc = statisticsInc;
            _inventoryManager = inventoryManager;
            _lowStatus = lowStatus;
            
            // The shared drag item widget is switched on when the manager is built.
            dragItem.gameObject.SetActive(true);

            // Find must run before the Remove below. After the removal the "DragInventory" panel
            // can no longer be found, so Open cannot put it in the secondary slot.
            _inventory = Find("DragInventory");
            _panels.Remove(_inventory);


            foreach (var panel in _panels)
            {
                D.Log("PANEL", panel.Uid);
            }
        }

        private IBackpack _active;

        /// <summary>
        /// Detaches the previous secondary panel before the new one is attached. The uid is kept in
        /// _panel for the analytics in OnClose. The inventory is attached to the main slot again on
        /// every call.
        /// </summary>
        public void Open(string panel)
        {
            if (_active != null)
            {
                _active.Detach();
            }

            _panel = panel;
            _view.AttachMain(_inventory);

            _active = Find(panel);
            _view.AttachSecondary(_active);
        }

        private IBackpack Find(string search)
        {
            // Single throws when no panel, or more than one panel, has the uid, so Open needs a
            // uid that exactly one panel uses.
            return _panels.Single(x => x.Uid == search);
        }

        
        
        private DateTime _openTime;
        private string _panel;

        public override void Listen()
        {
            // Stored so OnClose can report how long the window stayed open.
            _openTime = DateTime.Now;
            _view.Listen(OnClose);
            if (_active != null)
            {
                _active.Listen();
            }
            
            _lowStatus.Listen(OnLowStatus);
            
            _inventory.Listen();
        }

        public override void Unlisten()
        {
            _view.Unlisten();
            if (_active != null)
            {
                _active.Unlisten();
            }
            
            _lowStatus.Unlisten(OnLowStatus);
            _inventory.Unlisten();
        }
        
        /// <summary>
        /// The flag and status uid are not read; any low-status signal arms the blink reset, and it
        /// is armed only once per open window.
        /// </summary>
        private void OnLowStatus(bool cond, string statusUid)
        {
            if (_resetBlinkOnBack)
            {
                return;
            }
            _transitions.Back.Listen(_inventoryManager.ResetBlink);
            _resetBlinkOnBack = true;
        }

        public void OnClose()
        {
            // Only the "InventoryInfo" panel sends a look-time event, such as
            // "window.look.InventoryInfo" with its rounded open seconds, and in that case
            // BackpackClose is not fired.
            if (_panel == "InventoryInfo")
            {
                var time = TimeManager.RoundTime((DateTime.Now - _openTime).TotalSeconds);
                var parameters = new Dictionary<string, object>() { { "Time", time } };
                _analitics.Event("window.look." + _panel, parameters);
            }
            else
            {
                _backpackClose.Fire();
            }
            
            _stateChange.Fire(ScreenState.None);
            _statisticsInc.Fire("interface.backpack.exit");
            // Back fires before ResetBlink is unsubscribed, so an armed blink reset still runs on
            // this close.
            _transitions.Back.Fire();
            
            if (_resetBlinkOnBack)
            {
                _transitions.Back.Unlisten(_inventoryManager.ResetBlink);
                _resetBlinkOnBack = false;
            }
        }
    }
}
