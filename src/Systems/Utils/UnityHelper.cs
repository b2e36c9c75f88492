/*
 * Starts coroutines on this component and keeps their handles, so StopAllRoutine can stop every
 * tracked one; StopRoutine stops and forgets a single one. Handles of coroutines that finished on
 * their own stay in the list until StopAllRoutine clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Other
{
    public class UnityHelper : MonoBehaviour
    {
        private List<Coroutine> _list = new List<Coroutine>();

        public Coroutine StartRoutine(IEnumerator routine)
        {
            var res = StartCoroutine(routine);
            _list.Add(res);
            return res;
        }

        public void StopRoutine(Coroutine routine)
        {
            StopCoroutine(routine);
            _list.Remove(routine);
        }

        public void StopAllRoutine()
        {
            foreach (var routine in _list)
            {
                if (routine != null)
                {
                    StopCoroutine(routine);
                }
            }
            _list.Clear();
        }
        
        /// <summary>
        /// Yields a single wait for the next fixed update.
        /// </summary>
        public IEnumerator Do()
        {
            yield return new WaitForFixedUpdate();
        }

    }
}
