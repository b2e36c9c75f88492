/*
 * Asset holding Description records keyed by ID. GetDescription returns the first record with that
 * ID, or null if there is none. AddData replaces a record with the same ID or appends a new one,
 * so repeated IDs in the input keep the last.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LinksBase", menuName = "Description/LinksBase")]
public class DescriptionBase : ScriptableObject
{
    [SerializeField]
    private List<Description> _descriptions;

    public Description GetDescription(string id)
    {
        return _descriptions.Find(f => f.ID == id);
    }

    public void AddData(IEnumerable<Description> array)
    {
        foreach (var item in array)
        {
            var index = _descriptions.FindIndex(f => f.ID == item.ID);

            if (index != -1)
            {
                _descriptions[index] = item;
            }
            else
            {
                _descriptions.Add(item);
            }
        }
    }
}
