/*
 * Zenject signal that LevelManager fires just before loading a scene.
 */
namespace LoadLevelManager.Signals
{
    public class UnloadLevel : Zenject.Signal<UnloadLevel> { }
}
