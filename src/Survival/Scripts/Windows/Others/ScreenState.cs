namespace Survival.Windows
{
    /// <summary>
    /// Idle, InputGame and Game all equal None, so ToString may print any of these names.
    /// </summary>
    public enum ScreenState
    {
        None,
        Backpack,
        Crafting,
        Pause,
        Swimming,
        Station,
        Idle = None,
        InputGame = None,
        Game = None // the HUD's state: no window open
    }
}
