/*
 * Picks the Health, Hunger and Thirst statuses out of a list by uid; the constructor throws unless
 * each appears exactly once. The indexer maps 0 and below to Health, 1 to Hunger and anything
 * higher to Thirst.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Things.Models;
using UnityEngine;

namespace Survival.Models {
  [Serializable]
  public class PlayerStatus {
    public readonly Status Health;
    public readonly Status Hunger;
    public readonly Status Thirst;

    public PlayerStatus(List<Status> statuses) {
        Health = statuses.Single(x => x.Uid == "Health");
        Hunger = statuses.Single(x => x.Uid == "Hunger");
        Thirst = statuses.Single(x => x.Uid == "Thirst");
    }

    public Status this[int index] =>
        index < 1 ? Health : index == 1 ? Hunger : Thirst;
  }
}
