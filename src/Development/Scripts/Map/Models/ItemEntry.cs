/*
 * Serialized drop-table entry: Uid is the stored name, Chance is a relative weight, and each Count
 * read draws a new integer.
 */
using System;
using UnityEngine;

namespace Survival.Models {
  [Serializable]
  public class ItemEntry : IItemEntry {
    [SerializeField]
    string	_name;

    [SerializeField]
    int _min, _max;

    [SerializeField]
    float _chance = 1f;

    public string Uid
    {
      get
      {
        return _name;
      }
    }

    public int Count
    {
      // Integer Range excludes its upper bound, so the +1 makes _max reachable.
      get { return UnityEngine.Random.Range(_min,_max+1); }
    }

      public float Chance => _chance;
  }
}
