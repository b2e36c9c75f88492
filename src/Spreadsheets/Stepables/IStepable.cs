/*
 * Contracts for objects stepped each frame or late in the frame, each exposing a pause flag.
 */
namespace Spreadsheets.Stepables
{
    public interface IStepable
    {
        bool IsPaused { get; }
        void Step();
    }

    public interface ILateStepable
    {
        bool IsPaused { get; }
        void LateStep();
    }
}
