/*
 * Five recipe classes, with None last rather than zero.
 */
namespace Things.Enums
{    
    public enum RecipeClass
    {
        Resources,
        Tools,
        Structures,
        Consumables,
        None
    }
}
