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
        Idle,
        InputGame,
        Game = None // the HUD's state: no window open
    }
}
