/*
 * Item entry holding a uid, an integer count and a float chance.
 */
namespace Survival
{
    public interface IItemEntry
    {
        string Uid    { get; }
        int    Count  { get; }
        float  Chance { get; }
    }
}
