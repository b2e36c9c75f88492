/*
 * Serializable save shapes. StorageJson pairs a storage uid with one CellData per cell, and
 * CellData holds an item uid and a quantity in short-named fields. CellsData wraps a list of
 * CellData built from arrays or ingredients.
 */
using System.Collections.Generic;
using Things.Models;

namespace Containers.Models
{
    [System.Serializable]
    public class StorageJson
    {
        public string U;
        
        public CellData[] C;

        public StorageJson(string uid, int length)
        {
            U = uid;
            C = new CellData[length];
        }
    }

    [System.Serializable]
    public class CellData
    {
        public string U;
        public int Q;

        /// <summary>
        /// A cell with zero quantity leaves U and Q at their defaults. Returning this lets Create
        /// build and fill the object in one expression.
        /// </summary>
        public CellData CopyFrom(Cell cell)
        {
            if(cell.Quantity > 0)
            {
                U = cell.Thing.Uid.Uid;
                Q = cell.Quantity;
            }
            return this;
        }
        public static CellData Create(Cell cell) => new CellData().CopyFrom(cell); 
        public static CellData Create(Ingredient ingredient)
        {
            return new CellData
            {
                U = ingredient.Thing.Uid,
                Q = ingredient.Amount
            };
        }
    }

    [System.Serializable]
    public class CellsData
    {
        public List<CellData> Cells = new List<CellData>();
        public CellsData() {}
        public CellsData(CellData[] data)
        {
            Cells.AddRange(data);
        }
        /// <summary>
        /// Each ingredient becomes one entry holding its thing's uid and its amount, in array
        /// order.
        /// </summary>
        public CellsData(Ingredient[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                Cells.Add(new CellData()
                {
                    U = data[i].Thing.Uid,
                    Q = data[i].Amount
                });
            }
        }
        public void AddRange(CellData[] cells)
        {
            Cells.AddRange(cells);
        }
    }
}
