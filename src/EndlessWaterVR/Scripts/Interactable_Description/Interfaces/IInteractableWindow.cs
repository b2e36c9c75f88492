/*
 * Contract for a window with a uid and an active flag, taking one update callback through Listen.
 */
using System;
using InteractableDescription.Enums;

namespace InteractableInterface.Interfaces
{
    public interface IInteractableWindow
    {
        string WindowUid { get; }
        bool   IsActive  { get; }
        
        void Listen(Action onUpdate);
        void Unlisten();
    }
}
