/*
 * Simple button that fires Animator triggers named Blink and Off. The Animator is looked up on
 * first use, and RequireComponent ensures the same object has one.
 */
using Survival.Widgets.UI.Button;
using UnityEngine;

namespace Survival.Widgets
{
    [RequireComponent(typeof(Animator))]
    public class UIBlinkButton : UISimpleButton
    {
        private Animator _animator;

        [SerializeField] private Sprite _blink;
        
        private void Initialize()
        {
            _animator = GetComponent<Animator>();
        }

        public void Blink()
        {
            // The lazy lookup lets Blink or Off work before any setup has run.
            if (_animator == null)
            {
                Initialize();
            }
            _animator.SetTrigger("Blink");
        }

        public void Off()
        {
            if (_animator == null)
            {
                Initialize();
            }
            _animator.SetTrigger("Off");
        }
    }
}
