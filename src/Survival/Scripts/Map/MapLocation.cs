/*
 * Five map locations, from Raft to Islands, in declared order.
 */
namespace Survival.Map
{
    public enum MapLocation
    {
        Raft,
        House,
        Temple,
        Boat,
        Islands
    }
}
