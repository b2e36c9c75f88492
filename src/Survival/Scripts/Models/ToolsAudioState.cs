/*
 * Five tool audio states, with None as the zero default.
 */
namespace Survival.Models
{
    public enum ToolsAudioState
    {
        None,
        InAction,
        Action,
        DoneOutAction,
        FailOutAction
    }
}
