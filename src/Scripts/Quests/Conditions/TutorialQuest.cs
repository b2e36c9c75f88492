/*
 * Quest condition asset whose completion is a plain flag; Initialize and Destroy do nothing, and
 * it never reports itself as actual.
 */
using UnityEngine;
using Zenject;

namespace Quests.Conditions
{
    [CreateAssetMenu(menuName = "Quests/Tutorial", fileName = "Tutorial")]
    public sealed class Tutorial : AbstractCondition
    {
        /// <summary>
        /// Starts false; only OnComplete sets it.
        /// </summary>
        private bool _complete;

        private void OnComplete()
        {
            this._complete = true;
        }
        
        public override void Initialize()
        {
        }

        public override void Destroy()
        {
        }

        public override bool IsActual() => false;

        public override bool IsComplete()
        {
            return _complete;
        }
    }
}
