/*
 * Puts every item reported by the AddItem signal into the stack container: once Initialize
 * subscribes, each report is logged to analytics and, if Put succeeds, announced with
 * AddItemMessage; otherwise a "BackpackNotEnoughSpace" message is shown.
 */
using System.Collections.Generic;
using Acme.Analytics;
using Containers.Controllers;
using Survival.Signals;
using Survival.Windows;
using Things.Models;
using Zenject;

namespace Survival.Controllers
{
    public class InventoryObserver : IInitializable
    {
        private readonly AnalyticsManager _analytics;
        private readonly StackContainer _container;
        
        private readonly AddItemMessage _addMessage;
        private readonly AddItem _addItem;
        private readonly EventMessage _eventMessage;

        public InventoryObserver(AnalyticsManager analytics, StackContainer container, 
            AddItemMessage addMessage, AddItem addItem, EventMessage eventMessage)
        {
            _analytics = analytics;
            _container = container;
            _addMessage = addMessage;
            _addItem = addItem;
            _eventMessage = eventMessage;
        }


        public void Initialize()
        {
            _addItem.Listen(OnAddItem);
        }

        private void OnAddItem(string uid, int count)
        {
            // The analytics payload uses the item uid itself as the key and the count as a string
            // value.
            _analytics.Event("game.item.collect", new Dictionary<string, object>
            {
                [uid] = count.ToString()
            });
            
            if (_container.Put(new ThingType(uid), count))
            {
                _addMessage.Fire(new ThingType(uid), count);
            }
            else
            {
                // Nothing else is done here with items that did not fit.
                _eventMessage.Fire("BackpackNotEnoughSpace", EventMessageType.Timer);
            }
        }
    }
}
