using System;

namespace Acme.Interfaces
{
    // A stick or touchpad widget: reports its two axes each frame while listened.
    public interface IJoypad
    {
        void Listen(Action<float> x, Action<float> y);
        void Unlisten();
    }
}
