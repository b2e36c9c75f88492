/*
 * Tells the player's movement component, passing this ladder object, when the player enters or
 * leaves this trigger volume.
 */
using UnityEngine;

namespace Survival.Controllers
{
    public class LadderController : MonoBehaviour
    {
        private Views.Movement _player;

        void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                _player = other.GetComponent<Views.Movement>();
                _player.EnterLadder(gameObject);
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                _player = other.GetComponent<Views.Movement>();
                _player.ExitLadder(gameObject);
            }
        }

        void OnDestroy()
        {
            // This is skipped when no player has touched the ladder or the player's component is
            // already destroyed. Otherwise it releases the player from a ladder that is going
            // away.
            if (_player)
            {
                _player.ExitLadder(gameObject);
            }
        }
    }
}
