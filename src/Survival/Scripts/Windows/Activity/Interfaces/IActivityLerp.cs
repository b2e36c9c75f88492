/*
 * Activity extended with press, release and use-state calls; Press returns a float.
 */
namespace Survival
{
    public interface IActivityLerp  : IActivity
    {
        bool IsUse();

        float Press();

        void  Release();
        void  NotActual();
    }
}
