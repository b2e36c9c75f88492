/*
 * Shows an item-gained message. The constructor subscribes to AddItemMessage. For each item type
 * and count, the item is looked up in the item database and its icon, localized name and count are
 * shown. The label format is loaded at construction and reloaded on every language-change signal.
 * Listen and Unlisten are empty, so both subscriptions last as long as the object.
 */
using Acme.Localization;
using Survival.Signals;
using Survival.Views;
using Things.Models;
using UnityEngine;
using Acme.Gui.Interfaces;
using Acme.Localization.Controllers;
using Acme.Localization.Signals;

namespace Survival.Windows
{
    public class ConsoleManager : IHud, IPanel
    {
        private readonly UIConsoleView _view;
        private readonly Items _db;
        private readonly LocalizationManager _localization;

        private readonly AddMessage _addMessage;
        private readonly AddItemMessage _addItemMessage;
        private readonly LocalizationSignal.OnLanguageChanged _languageChanged;
        private bool _listen;


        public ConsoleManager(UIConsoleView view, Items db, LocalizationManager localization, AddItemMessage addItemMessage, 
            LocalizationSignal.OnLanguageChanged languageChanged)
        {
            _view = view;
            _db = db;
            _localization = localization;
            _addItemMessage = addItemMessage;
            _languageChanged = languageChanged;
            
            _addItemMessage.Listen(Show);
            _languageChanged.Listen(SetLable);
            
            SetLable();
        }
        
        
        /// <summary>
        /// The panel uid under which this console is identified.
        /// </summary>
        public string Uid => "Console";

        private void SetLable()
        {
            // The label comes from the "GainedItemFormat" key in the "Console" section and is
            // refreshed when the language changes.
            _view.SetLable(_localization.Get("Console","GainedItemFormat"));
        }
        
        private void Show(ThingType item, int count)
        {
            D.Log("ShowConsole");
            var element = _db.Get(item);
            // The name is localized with the item's uid as the section and "Name" as the key.
            _view.Show(element.Icon, _localization.Get(element.Uid.Uid, "Name"), count);
        }
        
        

        /// <summary>
        /// Attaching and detaching only move the view; they do not affect the message
        /// subscriptions.
        /// </summary>
        public void Attach(Transform parent)
        {
            _view.Attach(parent);
        }

        public void Detach()
        {
            _view.Detach();
        }
        
        
        public void Listen()
        {
            
        }

        public void Unlisten()
        {
            
        }
    }
}
