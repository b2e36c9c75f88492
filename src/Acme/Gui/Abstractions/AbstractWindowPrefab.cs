/*
 * Base view that shows or hides a window by toggling its GameObject, then runs the callback at
 * once in the same call. Subclasses supply Unlisten and may override Show or Hide.
 */
using System;
using Acme.Gui.Interfaces;
using UnityEngine;

namespace Acme.Gui.Abstractions
{
    public abstract class AbstractWindowPrefab : MonoBehaviour, IWindowPrefab
    {
        public virtual void Show(Action listen)
        {
            gameObject.SetActive(true);
            listen();
        }

        public virtual void Hide(Action onComplete)
        {
            gameObject.SetActive(false);
            onComplete();
        }

        public abstract void Unlisten();
    }
}
