/*
 * Serialized randomized pickup. Each Icon read picks one of several icons, and GetEntries draws a
 * random number of entries by weighted roll over the items' Chance values. ItemGenerator filters
 * on IsAvailable and uses Chance as this pickup's weight.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survival.Models {
  [System.Serializable]
  public class PickableRandom : IPickable {
    [SerializeField]
    string	        _uid;

    [SerializeField]
    string[]	      _icons;

    [SerializeField]
    bool		      _special;

    [SerializeField]
    ItemEntry[]   _items;

    [SerializeField]
    bool          _isAvailable;

    [SerializeField]
    int           _min = 1;

    [SerializeField]
    int           _max = 1;

    [SerializeField]
    float         _chance = 1f;

    public string Icon
    {
      get {
        return _icons[UnityEngine.Random.Range(0, _icons.Length)];
      }
    }

    public string Uid
    {
      get { return _uid; }
    }

    public bool Special
    {
      get { return _special; }
    }

    public float Chance {
      get { return _chance; }
    }

    public bool IsAvailable {
      get => _isAvailable;
    }

    public IEnumerable<IItemEntry> GetEntries()
    {
      // The count runs from max(1, _min) to max(_min, _max) inclusive; for example, _min 2 with
      // _max 1 always gives 2.
      var count = Random.Range(Mathf.Max(1, _min), Mathf.Max(_min, _max) + 1);

      var entries = new ItemEntry[count];
      
      var sum = 0f;
        
      for (int i = 0, iMax = _items.Length; i < iMax; i++) {
        sum += _items[i].Chance;
      }
      
      var j = 0;

      // The same entry can be drawn more than once. With no items, the array is returned with
      // every slot null.
      if (_items.Length > 0) {
        while (count > 0) {
          var rnd = UnityEngine.Random.Range( 0, sum );
          var s = 0f;
          for( int i = 0 , iMax = _items.Length ; i < iMax ; i++ ){
            // A roll equal to sum matches no entry, so the loop simply rolls again without using
            // up count.
            if( rnd >= s && rnd < s + _items[i].Chance ){
              entries[j] = _items[i];
              count--;
              j++;
              break;
            }
            s += _items[i].Chance;
          }
        }  
      }

      return entries;
    }
  }
}
