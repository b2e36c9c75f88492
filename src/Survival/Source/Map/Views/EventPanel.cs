/*
 * Event panel for the zoomed location. SetEvent always sets the title and description. Given an
 * event, it also fills the requirement and reward icons and picks a button state from whether the
 * event has started and whether travel is allowed. A started event that cannot travel runs a
 * once-per-second countdown coroutine until the event's end time, then swaps the timer for the
 * reward button. SetDublon updates the dublon view and styles the action button by whether the
 * amount covers the event's price.
 */
using System;
using System.Collections;
using Acme.Gui.Abstractions;
using Other.UISupport;
using Survival.MapEvents;
using Things.Models;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Survival.Map
{
    public class EventPanel : AbstractPanel
    {
        [Inject] private Items _itemsDB;
        
        [SerializeField] private UIDublonView _dublonView;

        [SerializeField] private Animator _animTitle;
        [SerializeField] private Animator _animEvent;
        [SerializeField] private Animator _animDublon;

        [SerializeField] private Image[] _required;
        [SerializeField] private Image[] _rewards;
        [SerializeField] private Gradient _gradient;
        [SerializeField] private UIDublonButton _action;
        [SerializeField] private UISimpleButton _getReward;
        [SerializeField] private GameObject _timer;
        [SerializeField] private GameObject _closed;
        [SerializeField] private Text _text;
        [SerializeField] private Text _titleText;
        [SerializeField] private Text _descriptionText;
        
        private EventData _currentEvent;
        private Coroutine _tickRoutine;
        
        public void Listen(Action onStartEvent, Action onGetReward)
        {
            _action.Listen(onStartEvent);
            _getReward.Listen(onGetReward);
        }
        
        public void Unlisten()
        {
            _action.Unlisten();
            _getReward.Unlisten();
        }

        public void SetEvent(string title, string description, EventData e, bool canTravel)
        {
            _titleText.text = title;
            _descriptionText.text = description;
            _animTitle.SetBool("IsEnabled", true);

            // With no event, only the title shows, and the previous _currentEvent is kept.
            if (e == null)
                return;
            _currentEvent = e;

            // The loop runs over the image slots, so e.Required needs at least _required.Length
            // entries.
            for (var i = 0; i < _required.Length; i++)
            {
                
                // A zero requirement hides its slot, which also keeps the division below from
                // dividing by zero.
                if (e.Required[i] == 0)
                {
                    _required[i].enabled = false;
                }
                else
                {
                    _required[i].enabled = true;
                    // The gradient position is 100 divided by the requirement; for example, 200
                    // gives 0.5 and 100 gives 1.
                    _required[i].color = _gradient.Evaluate(100f / e.Required[i]);
                }
            }

            // The same rule holds here: e.Rewards needs at least _rewards.Length entries, each
            // resolved through the injected items database.
            for (var i = 0; i < _rewards.Length; i++)
            {
                var item = _itemsDB.Get(e.Rewards[i]);
                UISupport.SetSprite(_rewards[i], item.Icon);
            }

            // Started without travel shows the timer, not started with travel enables the action,
            // and not started without travel shows the closed marker. Started with travel matches
            // no branch and leaves the widgets as they were.
            if (e.IsStart && !canTravel)
            {
                _action.Deactive();
                _timer.SetActive(true);
                _closed.SetActive(false);
                _getReward.gameObject.SetActive(false);
                StartTimer();
            }
            else if (!e.IsStart && canTravel)
            {
                _action.Active();
                _timer.SetActive(false);
                _closed.SetActive(false);
                _getReward.gameObject.SetActive(false);
                StopTimer();
            }
            else if (!e.IsStart && !canTravel)
            {
                _action.Deactive();
                _timer.SetActive(false);
                _closed.SetActive(true);
                _getReward.gameObject.SetActive(false);
                StopTimer();
            }

            _animEvent.SetBool("IsEnabled", true);
            _animDublon.SetBool("IsEnabled", true);
        }

        public void Hide()
        {
            _animTitle.SetBool("IsEnabled", false);
            _animEvent.SetBool("IsEnabled", false);
            _animDublon.SetBool("IsEnabled", false);
        }

        private void StartTimer()
        {
            // Stopping first keeps only one countdown running.
            StopTimer();
            
            _tickRoutine = StartCoroutine(Tick());
        }

        private IEnumerator Tick()
        {
            // The end time is EndTime seconds counted from DateTime's zero value and is compared
            // with local DateTime.Now.
            var end = new DateTime().AddSeconds(_currentEvent.EndTime);
            _getReward.gameObject.SetActive(false);
            while (DateTime.Now.CompareTo(end) < 0)
            {
                var time = end - DateTime.Now;
                // Above zero hours it shows hh:mm:ss, so 1h 2m 3s gives 01:02:03. Otherwise it
                // shows mm:ss, so 45 s gives 00:45.
                if (time.Hours > 0)
                {
                    _text.text = $"{time.Hours:D2}:{time.Minutes:D2}:{time.Seconds:D2}";
                }
                else
                {
                    _text.text = $"{time.Minutes:D2}:{time.Seconds:D2}";
                }
                
                yield return new WaitForSeconds(1);
                // Recomputed on each tick, so a changed EndTime on the current event takes effect.
                end = new DateTime().AddSeconds(_currentEvent.EndTime);
            }

            // Reached once the end time passes: the timer hides and the reward button appears.
            _timer.SetActive(false);
            _getReward.gameObject.SetActive(true);
            _tickRoutine = null;
        }

        private void StopTimer()
        {
            if (_tickRoutine != null)
                StopCoroutine(_tickRoutine);
        }

        public void SetDublon(int dublon)
        {
            // The dublon view is updated even when there is no current event.
            _dublonView.SetDublon(dublon);
            if (_currentEvent == null)
                return;

            // An amount below the price closes the button, for example 5 against 10, and an equal
            // or higher amount opens it.
            if (dublon < _currentEvent.DublonPrice)
            {
                _action.Close(_currentEvent.DublonPrice);
            }
            else
            {
                _action.Open(_currentEvent.DublonPrice);
            }
        }
    }
}
