/*
 * Serializable pair of starting ingredient arrays for the belt and the backpack.
 */
using System;
using Things.Models;

namespace Survival.Models {
  [Serializable]
  public class StartIngridients {
    public Ingredient[]	Belt;
    public Ingredient[]	Backpack;
  }
}
