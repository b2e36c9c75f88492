/*
 * View of the respawn window offered after game over. It shows the player's dublons and the
 * respawn price, and wires the video, dublon, new game and tutorial buttons. It switches between
 * tutorial and main layouts through animator flags. Tutorial steps advance only after
 * OnAnimationDone reports that the current step has finished.
 */
using System;
using Acme.Gui.Abstractions;
using DG.Tweening;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.GameOver
{
    public class RespawnWindowView : AbstractWindowPrefab
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private Text _dublonPlayer;
        [SerializeField] private Text _dublonRespawn;
        [SerializeField] private UISimpleButton _tutorialButton;
        [SerializeField] private UISimpleButton _respawnByVideo;
        [SerializeField] private UISimpleButton _respawnByDublon;
        [SerializeField] private UISimpleButton _newGame;
        /// <summary>
        /// Set by OnAnimationDone and cleared when the next tutorial step fires, so a step cannot
        /// be skipped mid-animation.
        /// </summary>
        private bool _animationDone = false;

        public void SetPlayerDublon(int count)
        {
            _dublonPlayer.text = count.ToString();
        }

        public void SetRespawnPrice(int dublon)
        {
            _dublonRespawn.text = dublon.ToString();
        }

        /// <summary>
        /// Clears "Main" and sets "Tutorial", so the two layout flags are never set together;
        /// SetMain does the reverse.
        /// </summary>
        public void SetTutorial()
        {
            _animator.SetBool("Main", false);
            _animator.SetBool("Tutorial", true );
        }

        public void SetMain()
        {
            _animator.SetBool("Tutorial", false);
            _animator.SetBool("Main", true );
        }

        /// <summary>
        /// Taps before the current step finishes are ignored instead of being queued.
        /// </summary>
        public void SetNextTutorial()
        {
            if (_animationDone)
            {
                _animator.SetTrigger("Next");
                _animationDone = false;
            }
        }

        /// <summary>
        /// Input is wired 0.5 seconds after the window is shown, so early taps are not handled.
        /// </summary>
        public override void Show(Action listen)
        {
            DOVirtual.DelayedCall(0.5f, () => { listen(); });
        }

        /// <summary>
        /// The 0.9 second delay lets the "End" animation play before the window is deactivated and
        /// the callback runs.
        /// </summary>
        public override void Hide(Action onComplete)
        {
            _animator.SetTrigger("End");
            DOVirtual.DelayedCall(0.9f, () => { gameObject.SetActive(false); onComplete(); });
        }

        public void Listen(Action onVideo, Action onDublon, Action onNewGame)
        {
            _respawnByDublon.Listen(onDublon);
            _respawnByVideo.Listen(onVideo);
            _newGame.Listen(onNewGame);
            // The tutorial button only tries to advance the tutorial; the guard in SetNextTutorial
            // decides whether it moves on.
            _tutorialButton.Listen(() => { SetNextTutorial(); });
        }

        public override void Unlisten()
        {
            _respawnByDublon.Unlisten();
            _respawnByVideo.Unlisten();
            _newGame.Unlisten();
            _tutorialButton.Unlisten();
        }

        public void BlockedDublon()
        {
           // Completing any running tween before the new shake keeps repeated taps from stacking
           // offsets on the button.
           _respawnByDublon.transform.DOKill(true);
           _respawnByDublon.transform.DOShakePosition(0.5f, 5, 10);
        }

        public void BlockedVideo()
        {
            _respawnByVideo.transform.DOKill(true);
            _respawnByVideo.transform.DOShakePosition(0.5f, 5, 10);
        }

        /// <summary>
        /// Marks the current tutorial step as finished, which lets the next tap advance it.
        /// </summary>
        public void OnAnimationDone()
        {
            _animationDone = true;
        }

        /// <summary>
        /// Sets "IsEnabled" on the animator above the dublon label.
        /// </summary>
        public void SetDublonsVisible()
        {
            _dublonPlayer.GetComponentInParent<Animator>().SetBool("IsEnabled", true);
        }
    }
}
