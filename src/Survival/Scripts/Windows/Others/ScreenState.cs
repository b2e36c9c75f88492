namespace Survival.Windows
{
    public enum ScreenState
    {
        None,
        Backpack,
        Crafting,
        Pause,
        Swimming,
        Station,
        Game,
        Idle,
        InputGame
    }
}
