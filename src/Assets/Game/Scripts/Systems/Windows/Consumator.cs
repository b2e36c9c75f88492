/*
 * Applies food and consumable items. Apply fires the consume signal for eligible items. Each
 * Consume overload then removes the item from the stack container and can put a replacement item
 * in its place, but only when the item's OnConsume.Remove flag is set. The cell overload also
 * records statistics and analytics and sends thirst and hunger status messages. The item overload
 * sends only analytics.
 */
using Acme.Analytics;
using Containers.Controllers;
using Containers.Models;
using Statistics.Signals;
using Things.Enums;
using Things.Models;

namespace Survival.Windows
{
    public class Consumator
    {
        private readonly StackContainer _container;
        private readonly AnalyticsManager _analitics;
        private readonly Signals.Consume _consume;
        private readonly StatisticsInc _statisticsInc;
        private readonly Signals.EventMessage _eventMessage;

        public Consumator(StackContainer container, AnalyticsManager analitics, Signals.Consume consume, StatisticsInc statisticsInc, 
            Signals.EventMessage eventMessage)
        {
            _container = container;
            _analitics = analitics;
            _consume = consume;
            _statisticsInc = statisticsInc;
            _eventMessage = eventMessage;
        }


        public bool Consumable(Item item)
        {
            // Null items and any kind other than Food or Consumable are rejected.
            return item != null && (item.Kind == ThingClass.Food || item.Kind == ThingClass.Consumable);
        }


        /// <summary>
        /// Used when consuming from a specific inventory cell, so a replacement can take one unit
        /// from that cell.
        /// </summary>
        public void Consume(Cell cell)
        {
            var item = cell.Thing;
            if (Apply(item))
            {
                if (item.OnConsume.Remove)
                {
                    _statisticsInc.Fire("item.use." + item.Uid.Uid);
                    _analitics.Event("game.item.use", new System.Collections.Generic.Dictionary<string, object>{ { item.Uid.ToString(), "1" } });
                    
                    if (item.OnConsume.Thirst > 0)
                    {
                        // The message carries the amount, such as "ThirstUp. + 5" when Thirst is
                        // 5; zero or negative values send nothing.
                        _eventMessage.Fire("ThirstUp. + " + item.OnConsume.Thirst, EventMessageType.Status);
                    }
            
                    if (item.OnConsume.Hunger > 0)
                    {
                        _eventMessage.Fire("HungerUp. + " + item.OnConsume.Hunger, EventMessageType.Status);
                    }
                    
                    // With a replacement, one unit is taken from this cell and one replacement is
                    // put into the container. Without one, removal goes through the container by
                    // uid.
                    if (!string.IsNullOrEmpty(item.OnConsume.Replacement))
                    {
                        cell.Remove(1);
                        _container.Put(new ThingType(item.OnConsume.Replacement),1);
                    }
                    else
                    {
                        _container.Remove(item.Uid);
                    }
                }
            }
        }
        
        
        /// <summary>
        /// Unlike the cell overload, this sends no statistics or status messages and always removes
        /// through the container by uid before putting any replacement.
        /// </summary>
        public void Consume(Item item)
        {
            if (Apply(item))
            {
                if (item.OnConsume.Remove)
                {
                    _analitics.Event("game.item.use", new System.Collections.Generic.Dictionary<string, object>{ { item.Uid.ToString(), "1" } });
                    _container.Remove(item.Uid);
                    if (!string.IsNullOrEmpty(item.OnConsume.Replacement))
                    {
                        _container.Put(new ThingType(item.OnConsume.Replacement),1);
                    }
                }
            }
        }


        /// <summary>
        /// The consume signal fires before any removal. It fires even when the item's Remove flag
        /// is false, so the effect applies without using up the item.
        /// </summary>
        private bool Apply(Item item)
        {
            if (!Consumable(item))
            {
                return false;
            }
            _consume.Fire(item);
            return true;
        }
    }
}
