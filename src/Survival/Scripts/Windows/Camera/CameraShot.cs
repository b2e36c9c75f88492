/*
 * Two camera shot kinds, Far being the zero default.
 */
namespace Survival.Windows
{
    public enum CameraShot
    {
        Far,
        Close
    }
}
