/*
 * Pickable thing with an icon, a uid and a Special flag, yielding its item entries.
 */
using System.Collections.Generic;

namespace Survival
{
    public interface IPickable
    {
        string Icon      { get; }
        string Uid       { get; }
        bool   Special   { get; }

        IEnumerable<IItemEntry> GetEntries();
    }
}
