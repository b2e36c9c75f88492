/*
 * Four respawn kinds, with None as the zero default.
 */
namespace Survival.Controllers
{
    public enum RespawnType
    {
        None,
        NewGame,
        Video,
        Dublon
    }
}
