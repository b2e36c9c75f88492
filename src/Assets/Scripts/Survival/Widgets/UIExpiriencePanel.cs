/*
 * Queues experience strings and shows them one at a time in the first inactive Text of a fixed
 * pool, spacing them 0.35 s apart. Show enqueues an amount and starts the coroutine only if none
 * is running. Listen resumes a queue left behind by Unlisten, which stops the coroutine and hides
 * every text but keeps queued amounts.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Views.UIPanels
{
    public class UIExpiriencePanel : MonoBehaviour
    {
        [SerializeField]
        private Text[] _objects;
        private Coroutine _routine;
        private System.Collections.Generic.List<string> _list = new System.Collections.Generic.List<string>();

        public void Show(string amount)
        {
            _list.Add(amount);

            if (_routine != null) {
                return;
            }

            _routine = StartCoroutine(ShowElement());
        }

        private IEnumerator ShowElement()
        {
            while(_list.Count > 0)
            {
                var ready = _objects.FirstOrDefault(f => !f.gameObject.activeSelf);

                // When every text is active, the head stays queued and is retried after each 0.35
                // s wait until one becomes inactive.
                if (ready != null)
                {
                    ready.text = _list[0];
                    ready.gameObject.SetActive(true);

                    _list.RemoveAt(0);
                }

                yield return new WaitForSeconds(0.35f);
            }

            _routine = null;
        }

        public void Listen()
        {
            if (_list.Count == 0) {
                return;
            }

            _routine = StartCoroutine(ShowElement());
        }

        public void Unlisten()
        {
            if (_routine != null) {
                StopCoroutine(_routine);
                _routine = null;
            }

            foreach (var obj in _objects) {
                obj.gameObject.SetActive(false);
            }
        }
    }
}
