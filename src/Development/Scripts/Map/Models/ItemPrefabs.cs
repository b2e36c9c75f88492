/*
 * Asset mapping item uids to prefab GameObjects through the serialized Prefab pairs; Get throws
 * unless exactly one pair has the uid.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Survival.Models {
  [CreateAssetMenu( menuName = "Item Prefabs" , fileName = "ItemPregabs", order = 0  )]
  public class ItemPrefabs : ScriptableObject, IPrefabProvider {
    [SerializeField]
    Prefab[]	_icons;

    public GameObject Get(string uid)
    {
      return _icons.Single( x => x.Uid == uid ).Object;
    }

    [Serializable]
    public class Prefab {
        public string		Uid;
        public GameObject	Object;
    }
  }
}
