// Stands in for Acme.Analytics (the analytics service): an event is written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Acme.Analytics
{
    public class AnalyticsManager
    {
        public void Event(string name, Dictionary<string, object> values = null)
        {
            var text = values == null ? "" : " " + string.Join(", ", values.Select(v => v.Key + "=" + v.Value));
            Debug.Log("[Analytics] " + name + text);
        }
    }
}
