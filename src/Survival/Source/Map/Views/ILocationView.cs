namespace Survival
{
    // A location's view on the map.
    public interface ILocationView
    {
    }
}
