/*
 * Progress snapshot for display: a quest uid with one StepProgress per visible condition, each
 * holding current and needed amounts as integers and whether the condition is met.
 */
namespace Quests
{
    public struct QuestProgress
    {
        public string Uid;
        public StepProgress[] Steps;

        public QuestProgress(string uid, StepProgress[] steps)
        {
            Uid = uid;
            Steps = steps;
        }
    }

    public struct StepProgress
    {
        public string Key;
        public int Now;
        public int Need;
        public bool IsFinish;

        public StepProgress(string key, int now, int need, bool isFinish)
        {
            Key = key;
            Now = now;
            Need = need;
            IsFinish = isFinish;
        }
    }
}
