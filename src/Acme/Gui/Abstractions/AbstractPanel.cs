using Acme.Gui.Interfaces;
using UnityEngine;

namespace Acme.Gui.Abstractions
{
    // A panel's view: lives under the window it is attached to.
    public abstract class AbstractPanel : MonoBehaviour
    {
        public void Attach(Transform parent)
        {
            transform.SetParent(parent, false);
            gameObject.SetActive(true);
        }

        public void Detach()
        {
            gameObject.SetActive(false);
        }

        public virtual void Unlisten()
        {
        }
    }
}
