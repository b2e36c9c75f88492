/*
 * Shows one localized event message at a time by fading a canvas group, driven by the EventMessage
 * signal. Start messages stay until a Finish with the same name; Timer and Status messages hide
 * after _duration seconds and are ignored while a Start message is current. Leaving the game
 * screen hides the panel, returning re-shows a pending Start message, and language changes
 * re-localize the current text.
 */
using System;
using System.Collections;
using Acme.Localization.Controllers;
using Acme.Localization.Signals;
using LoadLevelManager.Signals;
using Survival.Signals;
using Survival.Windows;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Other.UISupport;
using DG.Tweening;

namespace Survival.Views.EventsMessage
{
	public class EventsMessageView : MonoBehaviour
	{
		[SerializeField] private Text _text1;
		[SerializeField] private Text _text2;
		[SerializeField] private CanvasGroup _canvasGroup;
		private bool _visible;

		private float _duration = 5;

		private Tweener _hide;
		private Tweener _show;
		private Coroutine _delay;

		[Inject] private LocalizationManager _localizationManager;
		[Inject] private EventMessage _eventMessage;
		[Inject] private LocalizationSignal.OnLanguageChanged _languageChanged;
		[Inject] private Consume _onConsume;
		[Inject] private UnloadLevel _unloadLevel;
		[Inject] private ScreenStateChange _screenStateChange;

		private Message _currentMessage;
		private ScreenState _currentScreenState;

		private Animator _animator;
		private Image _image;

		private void Awake()
		{
			_animator = GetComponent<Animator>();
			_image = GetComponent<Image>();
			_languageChanged.Listen(OnLanguage);
			_unloadLevel.Listen(Dispose);
			_currentMessage = new Message();
			_screenStateChange.Listen(OnScreenStateChange);
			_eventMessage.Listen(OnEvent);
			
			// Moving to the last sibling makes this panel draw after its siblings in the UI.
			gameObject.transform.SetAsLastSibling();
		}

		/// <summary>
		/// Runs on UnloadLevel and removes every subscription made in Awake, including its own.
		/// </summary>
		private void Dispose()
		{
			_languageChanged.Unlisten(OnLanguage);
			_unloadLevel.Unlisten(Dispose);
			_eventMessage.Unlisten(OnEvent);
			_screenStateChange.Unlisten(OnScreenStateChange);
		}

		private void OnLanguage()
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			if (_currentMessage.Name == string.Empty)
			{
				return;
			}
			// Example: name "a.7" with Status type gives the key "EventMessage.a" plus the suffix
			// "7"; other types use only the part before the first dot.
			var m = "EventMessage." + _currentMessage.Name.Split('.')[0];
			var txt = _localizationManager.Get(m) + (_currentMessage.Type == EventMessageType.Status ? _currentMessage.Name.Split('.')[1] : string.Empty);
			_text1.text = txt;
			_text2.text = txt;
		}

		private void OnScreenStateChange(ScreenState screenState)
		{
			_currentScreenState = screenState;

			if (_currentScreenState == ScreenState.Game)
			{
				if (_currentMessage.Type == EventMessageType.Start)
				{
					Show();
				}

				if (_currentMessage.Type == EventMessageType.Timer || _currentMessage.Type == EventMessageType.Status)
				{
					Hide();
				}
			}
			else
			{
				Hide();
			}
		}

		private void ClearMessage()
		{
			_currentMessage.Name = string.Empty;
			_currentMessage.Type = EventMessageType.None;
		}

		private void SetMessage(string name, EventMessageType type)
		{
			// Stopping the previous ShowThenHide keeps an older timer from hiding the new message
			// or blanking its name.
			if (_delay != null)
			{
				StopCoroutine(_delay);
			}
			_currentMessage.Name = name;
			_currentMessage.Type = type;
		}

		private void OnEvent(string message, EventMessageType type)
		{
			var txt = string.Empty;
			switch (type)
			{
				case EventMessageType.Start:
					SetMessage(message, type);
					txt = "EventMessage." + _currentMessage.Name;
					SetText1(_localizationManager.Get(txt));
					if (_currentScreenState == ScreenState.Game)
					{
						Show();
					}
					break;
				case EventMessageType.Finish:
					// A Finish for any other name is ignored, so it cannot close a newer message.
					if (_currentMessage.Name == message)
					{
						Hide();
						ClearMessage();
					}
					break;
				case EventMessageType.Timer:
					// While a Start message is current, timed messages are dropped, not queued.
					if (_currentMessage.Type != EventMessageType.Start)
					{
						SetMessage(message, type);
						txt = "EventMessage." + _currentMessage.Name;
						SetText1(_localizationManager.Get(txt));
						if (_currentScreenState == ScreenState.Game)
						{
							// The message and text are set even off the game screen, but only
							// shown and timed in Game state.
							Show(_duration, () => { _currentMessage.Name = string.Empty; });
						}
					}
					break;
				case EventMessageType.Status:
					if (_currentMessage.Type != EventMessageType.Start)
					{
						SetMessage(message, type);
						txt = ("EventMessage." + _currentMessage.Name.Split('.')[0]);
						// Status names need a '.', since element [1] is read; the suffix is
						// appended without localization.
						txt = _localizationManager.Get(txt) + _currentMessage.Name.Split('.')[1];
						_animator.SetTrigger("Appear");

						if (_currentScreenState == ScreenState.Game)
						{
							// On the game screen the text appears with the background image;
							// elsewhere the second text is used and the image hidden, and the
							// timed show runs in both cases.
							SetText1(txt);
						}
						else
						{
							SetText2(txt);
						}
						Show(_duration, () => { _currentMessage.Name = string.Empty; });
					}
					break;
			}
		}

		private void SetText1(string text)
		{
			_text2.enabled = false;
			_text1.enabled = true;
			_text1.text = text;
			_image.enabled = true;
		}
		
		private void SetText2(string text)
		{
			_text1.enabled = false;
			_text2.enabled = true;
			_text2.text = text;
			_image.enabled = false;
		}
		
		private bool Show()
		{
			if (_show != null)
			{
				// Kill(true) jumps the previous fade-in to its end before a new 0.5 s fade to full
				// alpha starts.
				_show.Kill(true);
			}
			_show = UISupport.DoAlpha(_canvasGroup, 1f, 0.5f).OnComplete(() => { _visible = true; });
			return true;
		}

		private void Show(float duration, Action onHide)
		{
			_delay = StartCoroutine(ShowThenHide(duration, onHide));
		}
		
		private IEnumerator ShowThenHide(float duration, Action onHide)
		{
			Show();
			// WaitForSeconds uses scaled time, so setting timeScale to 0 also pauses the
			// countdown.
			yield return new WaitForSeconds(duration);
			Hide();
			onHide();
		}

		private bool Hide()
		{
			Debug.Log("[UITextMessage] Hide");
			if (_hide != null)
			{
				_hide.Kill(true);
			}
			_hide = UISupport.DoAlpha(_canvasGroup, 0f, 0.5f).OnComplete(() => { _visible = false; });
			return true;
		}
		private class Message
		{
			/// <summary>
			/// Empty Name with type None means no current message; timeout callbacks clear only
			/// Name, so Type keeps its last value.
			/// </summary>
			public string Name;
			public EventMessageType Type;
			public Message()
			{
				Name = string.Empty;
				Type = EventMessageType.None;
			}
		}
	}
}
