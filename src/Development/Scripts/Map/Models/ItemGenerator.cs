/*
 * Asset holding PickableRandom generators. Initialize must run before either Get, because it
 * builds the available subset that both read. Get(uid) throws unless exactly one available
 * generator matches, and Get() does a weighted roll over Chance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Survival.Models {
  [CreateAssetMenu( menuName = "Survival/Item Generator" , fileName = "ItemGenerator" , order = 0 )]
  public class ItemGenerator : ScriptableObject {

    [SerializeField]
    PickableRandom[]	    _generators;
    List<PickableRandom>	_generatorsAvailable;

    public void Initialize() {
        _generatorsAvailable = new List<PickableRandom>();
        foreach (var pickableRandom in _generators) {
            if(pickableRandom.IsAvailable)
                _generatorsAvailable.Add(pickableRandom);
        }
    }

    public IPickable Get(string uid){
      return _generatorsAvailable.Single( x => x.Uid == uid );
    }

    public IPickable Get(){
      float	sum = 0;
      foreach(var generator in _generatorsAvailable)
        sum += generator.Chance;

      // Example: chances 1 and 3 give sum 4, and a roll of 2.5 lands in [1,4) and picks the
      // second. A roll equal to sum, or an empty list, returns null.
      var r = UnityEngine.Random.Range(0, sum);
      var s = 0f;
      foreach(var generator in _generatorsAvailable) {
        if( r >= s && r < s + generator.Chance )
          return generator;
        s += generator.Chance;
      }
      return null;
    }
  }
}
