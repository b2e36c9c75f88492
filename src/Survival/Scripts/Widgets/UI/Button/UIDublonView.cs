/*
 * Drives a count display: Show and Hide fire the Animator triggers of the same names, and
 * SetDublon writes the count as plain text, so 25 becomes "25".
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Widgets.UI.Button
{
    public class UIDublonView : MonoBehaviour
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private UISimpleButton _shop;
        [SerializeField] private Text _dublonCount;

        public void Listen(Action onShop)
        {
        }

        public void Unlisten()
        {
        }

        public void Show()
        {
            _animator.SetTrigger("Show");
        }

        public void Hide()
        {
            _animator.SetTrigger("Hide");
        }

        public void SetDublon(int count)
        {
            _dublonCount.text = count.ToString();
        }
    }
}
