/*
 * Root object saved by QuestManager, holding every active quest entry as a JsonQuestEntry array.
 */
using System.Linq;
using Quests;

namespace Assets.Scripts.Quests
{
    [System.Serializable]
    public class QuestsJson
    {
        public JsonQuestEntry[] Quests;

        public QuestsJson(System.Collections.Generic.List<QuestEntry> entries)
        {
            Quests = entries.Select(entry => new JsonQuestEntry(entry)).ToArray();
        }
    }
}
