/*
 * Declares five quest states and four value-key kinds, each starting at zero.
 */
namespace Quests.Enums
{
    public enum QuestState
    {
        None,
        Awake,
        Start,
        Finished,
        Done
    }
    
    public enum ValueKeyEnum
    {
        Total,
        Average,
        Count,
        Last
    }
}
