namespace Survival.Windows
{
    /// <summary>
    /// Aliases share values, so a switch can't have cases for both Good and Finish.
    /// </summary>
    public enum EventMessageType
    {
        None,
        Start,
        Finish,
        Timer,
        Status,
        Good = Finish, // the message hides, as Finish
        Bad = Start // the message shows, as Start
    }

}
