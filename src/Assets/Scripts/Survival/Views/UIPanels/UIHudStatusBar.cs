/*
 * Drives the HUD status bar: health bar width, thirst and hunger indicators, level text,
 * experience fill and popups, and two restore buttons. Refresh scales the health bar against the
 * width captured in Awake and pushes thirst and hunger percentages to the UIStatus entry with the
 * matching uid. A drop in health raises a six-second animator flag, which restarts if another drop
 * arrives. Listen routes both restore buttons into one callback that receives the restoring type
 * and the button. Unlisten detaches the buttons, resets the animation and clears experience
 * popups.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Acme.Gui.Abstractions;
using DG.Tweening;
using Survival.Models;
using Survival.Views.UIPanels;
using Survival.Widgets;
using Survival.Widgets.Enums;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Views.Panels
{
    public class UIHudStatusBar : AbstractPanel
    {
        [SerializeField]
        private Image _expirience;
        [SerializeField]
        private RectTransform _health;
        [SerializeField]
        private Animator _healthAnim;

        [SerializeField]
        private Text _level;

        [SerializeField]
        private UIExpiriencePanel _expiriencePanel;

        [SerializeField]
        private UIStatus[] _uiStatus;

        [SerializeField]
        private UISimpleButton _restoreHunger;

        [SerializeField]
        private UISimpleButton _restoreThirst;

        private float _healthSize;

        private Coroutine _routine;

        private Dictionary<RestoringType, UISimpleButton> _buttons;

        private void Awake()
        {
            // This is the full-health width. Health is read on a 0–100 scale, so 100 gives this
            // width and 50 gives half of it.
            _healthSize = _health.sizeDelta.x;

            _buttons = new Dictionary<RestoringType, UISimpleButton>()
            {
                { RestoringType.Hunger, _restoreHunger},
                { RestoringType.Thirst, _restoreThirst}
            };

            // Both indicators are shown on wake. An uid with no matching entry is ignored.
            ShowStatus("Thirst");
            ShowStatus("Hunger");
        }

        public void Refresh(PlayerStatus status)
        {
            // Health 40 becomes 0.4, which gives 40% of the full width.
            SetHealth(status.Health.Value / 100f);
            SetStatus(status.Thirst);
            SetStatus(status.Hunger);
        }

        private void SetHealth(float value)
        {
            var size = _healthSize * value;

            // Only a shrink starts the animation; a rise or an equal value just resizes the bar.
            // The check runs before the assignment so the old width is the reference.
            if (size < _health.sizeDelta.x) {
                if (_routine != null) {
                    StopCoroutine(_routine);
                }
                _routine = StartCoroutine(HealthDown());
            }

            _health.sizeDelta = new Vector2(size, _health.sizeDelta.y);
        }

        private void SetStatus(Status status)
        {
            // SingleOrDefault throws if two entries share the uid. When none match, the update is
            // skipped.
            var statusHandler = _uiStatus.SingleOrDefault(f => f.Uid == status.Uid);
            if (statusHandler != null) {
                // The normalized value is turned into a truncated percentage, so 0.657 sends 65.
                statusHandler.SetValue((int)(status.Normalized() * 100), status.CurrentColor());
            }
        }

        /// <summary>
        /// Raises "Move", waits six seconds, then lowers it and clears _routine so the next drop
        /// starts fresh.
        /// </summary>
        private IEnumerator HealthDown()
        {
            _healthAnim.SetBool("Move", true);

            yield return new WaitForSeconds(6);

            _healthAnim.SetBool("Move", false);
            _routine = null;
        }

        public void Listen(System.Action<RestoringType, UISimpleButton> onButton)
        {
            // Each lambda passes its own button and type, so a single handler can tell which one
            // was pressed.
            _restoreHunger.Listen(() => onButton.Invoke(RestoringType.Hunger, _restoreHunger));
            _restoreThirst.Listen(() => onButton.Invoke(RestoringType.Thirst, _restoreThirst));

            _expiriencePanel.Listen();
        }

        public override void Unlisten()
        {
            _restoreHunger.Unlisten();
            _restoreThirst.Unlisten();

            if (_routine != null) {
                StopCoroutine(_routine);
            }

            // Stopping the coroutine skips its reset step, so "Move" is lowered here.
            _healthAnim.SetBool("Move", false);

            _expiriencePanel.Unlisten();

            Debug.Log("[HealthBar] <color=red> Unlisten</color>");
        }

        public void HungerRestoringActive(bool active)
        {
            // Calls SetActive only when the state actually changes.
            if (_restoreHunger.gameObject.activeSelf != active)
            {
                _restoreHunger.gameObject.SetActive(active);
            }
        }

        public void ThirstRestoringActive(bool active)
        {
            if (_restoreThirst.gameObject.activeSelf != active)
            {
                _restoreThirst.gameObject.SetActive(active);
            }
        }

        public void ThirstRestoringLocked()
        {
            // DOKill(true) completes a running shake and snaps it to its end before the new 2 s
            // shake of strength 10 starts, so shake offsets don't stack.
            _restoreThirst.transform.DOKill(true);
            _restoreThirst.transform.DOShakePosition(2f, 10);
        }

        public void HungerRestoringLocked()
        {
            _restoreHunger.transform.DOKill(true);
            _restoreHunger.transform.DOShakePosition(2f, 10);
        }

        public void ShowExpirience(string amount)
        {
            _expiriencePanel.Show(amount);
        }

        public void SetLevel(int level)
        {
            _level.text = level.ToString();
        }

        public void SetProgress(float value)
        {
            _expirience.fillAmount = value;
        }

        /// <summary>
        /// ShowStatus and HideStatus do nothing for an unknown uid.
        /// </summary>
        public void ShowStatus(string uid)
        {
            var statusBar = _uiStatus.SingleOrDefault(f => f.Uid == uid);

            if (statusBar == null)
                return;

            statusBar.Show();
        }

        public void HideStatus(string uid)
        {
            var statusBar = _uiStatus.SingleOrDefault(f => f.Uid == uid);

            if (statusBar == null)
                return;

            statusBar.Hide();
        }
    }
}
