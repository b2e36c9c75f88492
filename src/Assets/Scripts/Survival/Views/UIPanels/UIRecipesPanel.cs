/*
 * A scrollable list of recipe slots, pooled and reused across SetRecipes calls, each with an
 * interactable whose uid is the recipe uid. Selections flow through _onSelect, which holds the
 * caller's callback plus SetCurrent, so the panel remembers the last chosen index. Listen
 * re-clicks that index one frame later, and Unlisten forgets it. Select and Deselect keep a single
 * highlighted slot in _previous.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Survival.UIController;
using Acme.Gui.Abstractions;
using Survival.Widgets;
using Things.Models;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Acme.Localization.Controllers;
using InteractableInterface.Signals;
using InteractableInterface.StandartView;

namespace Survival.Views.Panels
{
    public class UIRecipesPanel : AbstractPanel
    {
        [SerializeField]
        private ScrollToObject _scrollToObject;

        [SerializeField]
        private Scrollbar _scroll;

        [SerializeField]
        private UIRecipeSlot _recipePrefab;

        [SerializeField]
        private Transform _recipesContainer;

        [Inject]
        private LocalizationManager _localization;

        [Inject]
        private DiContainer _container;

        [Inject]
        private UpdateInterfaceTree _interactableUpdate;

        private Action<int> _onSelect;

        private Coroutine _focusRoutine;

        /// <summary>
        /// -1 means nothing is chosen; InvokeSelect ignores negative indexes.
        /// </summary>
        private int _indexCurrent = -1;
        
        private readonly List<UIRecipeSlot> _recipes = new List<UIRecipeSlot>();
        private readonly List<InteractableComponent> _interactables = new List<InteractableComponent>();

        private int _previous = -1;

        public void Listen(Action<int> onSelect, Action onReset)
        {
            _onSelect = onSelect;
            // Added after the caller's callback, so SetCurrent runs second on every selection.
            _onSelect += SetCurrent;

            // Has an effect only when an index is remembered. After Unlisten the index is -1, so
            // nothing is clicked.
            InvokeSelect(_indexCurrent);
        }

        public override void Unlisten()
        {
            foreach (var recipe in _recipes) {
                recipe.Unlisten();
            }   

            // Removes only SetCurrent; the caller's callback stays until the next Listen replaces
            // it.
            _onSelect -= SetCurrent;
            _indexCurrent = -1;
        }

        private void SetCurrent(int index)
        {
            _indexCurrent = index;
        }

        public void SetRecipes(IEnumerable<Recipe> recipes)
        {
            // All slots are hidden first and the first N are then reactivated, so a shorter list
            // leaves the tail hidden.
            foreach (var recipe in _recipes) {
                recipe.gameObject.SetActive(false);
            }

            var index = 0;
            foreach (var recipe in recipes)
            {
                var i = index;
                // The pool grows only when there are more recipes than slots. New slots start
                // deselected and are parented without keeping their world position, so the
                // container's layout places them.
                if (_recipes.Count <= i)
                {
                    var element = _container.InstantiatePrefab(_recipePrefab).
                        GetComponent<UIRecipeSlot>();
                    element.transform.SetParent(_recipesContainer, false);

                    var interactable = element.GetComponent<InteractableComponent>();
                    _interactables.Add(interactable);

                    element.Deselect();
                    _recipes.Add(element);

                }
                // _interactables and _recipes are appended together, so their indexes stay
                // aligned.
                _interactables[i].SetComponentUid(recipe.Uid);
                _recipes[i].gameObject.SetActive(true);
                _recipes[i].Set(_localization.Get(recipe.Uid, "Name"), recipe.Icon);
                _recipes[i].Listen(i, _onSelect);
                ++index;
            }

            // Fired once, after every uid has been set.
            _interactableUpdate.Fire();
        }

        public void SetPoints(int points)
        {
           
        }

        public void Reset()
        {
            _scroll.value = 1;
            // Passes the remembered index, even -1, to the callback, so Listen must have run
            // first.
            _onSelect(_indexCurrent);
        }

        public void Select(int index)
        {
            // Clears the old highlight before the new one. The index must lie within the pool.
            if (_previous != -1) {
                _recipes[_previous].Deselect();
            }

            _recipes[index].Select();
            _previous = index;
        }

        public void Deselect()
        {
            if (_previous != -1)
            {
                _recipes[_previous].Deselect();
                // Deselect also clears the interactable's selected flag, which Select never sets.
                _interactables[_previous].IsSelected = false;
                        
            }

            _previous = -1;
            _scroll.value = 1;
        }

        public void FocusElement(int index)
        {
            if (_recipes.Count == 0)
                return;

            _scrollToObject.MoveToObject(index + 1);
            InvokeSelect(index);

            // The callback fires right away, while the click from InvokeSelect follows a frame
            // later.
            _onSelect(index);
        }

        private void InvokeSelect(int index)
        {
            if (index < 0)
                return;

            // Only one focus can be pending; a new request cancels the older one.
            if (_focusRoutine != null) {
                StopCoroutine(_focusRoutine);
            }

            _focusRoutine = StartCoroutine(FocusOnElement(index));
        }

        private IEnumerator FocusOnElement(int index)
        {
            yield return null;

            _recipes[index].
                GetComponent<InteractableComponent>().
                OnPointerClick(null);

            _focusRoutine = null;
        }
    }
}
