/*
 * A ScriptableObject asset holding the crafting station list, with lookup by Uid and a pass that
 * hands an Items database to every station recipe.
 */
using System.Collections.Generic;
using System.Linq;
using Things.Models;
using UnityEngine;
using UnityEngine.Serialization;

namespace Survival.Models
{
    [CreateAssetMenu(menuName = "Stations", fileName = "Stations")]
    public class Stations : ScriptableObject
    {
        /// <summary>
        /// FormerlySerializedAs lets assets saved under the field name _stations still load into
        /// List.
        /// </summary>
        [FormerlySerializedAs("_stations")]
        public List<Station> List;

        public Station Find(string station)
        {
            // Returns null when no Uid matches; SingleOrDefault throws if two stations share one.
            return List.SingleOrDefault(x => x.Uid == station);
        }
        public void Inject(Items db)
        {
            foreach (Station station in List)
            {
                foreach (StationRecipe recipe in station.Recipes)
                {
                    recipe.Inject(db);
                }
            }
        }
    }
}
