/*
 * Abstract ScriptableObject base that quest condition assets extend to start, stop and report
 * completion.
 */
using UnityEngine;

namespace Quests
{
    public abstract class AbstractCondition : ScriptableObject, ICondition
    {
        public abstract void Initialize();
        public abstract void Destroy();

        public abstract bool IsActual();
        public abstract bool IsComplete();
    }
}
