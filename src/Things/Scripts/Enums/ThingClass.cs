/*
 * Eleven thing classes, the last four tagged with the body part each covers.
 */
namespace Things.Enums
{
    public enum ThingClass
    {
        Trash,
        Food,
        Consumable,
        Tools,
        Weapon,
        Build,
        Resources,
        Hat, //Head
        Cape, //Neck
        Pants, //Legs
        Boots, //Feet
    }

}
