/*
 * Serialized fixed pickup: it exposes its name as Uid, one icon and a special flag, and GetEntries
 * returns its configured entries unchanged rather than drawing them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survival.Models {
  [System.Serializable]
  public class Pickable : IPickable {
    [SerializeField]
    string	        _name;

    [SerializeField]
    string		    _icon;

    [SerializeField]
    bool		    _special;

    [SerializeField]
    ItemEntry[]   _items;
    
    public string Icon {
      get { return _icon; }
    }

    public string Uid {
      get { return _name; }
    }

    public bool Special {
      get { return _special; }
    }

    public IEnumerable<IItemEntry> GetEntries()
    {
      return _items;
    }
  }
}
