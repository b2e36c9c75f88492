/*
 * Nine tool uses, None first, including metal variants of hammer and hook.
 */
namespace Things.Enums
{    
    public enum ThingUse
    {
        None,
        Hammer,
        MetalHammer,
        Spear,
        Axe,
        Pickaxe,
        FishingRod,
        Hook,
        MetalHook
    }

}
