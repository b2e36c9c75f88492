/*
 * Shows short pickup notices that slide from a start point into a column of slots. Show merges
 * notices by icon into a pending list and restarts one coroutine, which every 0.2 seconds moves
 * the oldest entry into the first empty slot using a free pooled widget. When a widget hides,
 * OnHide shifts the widgets below it up one slot so the column stays packed from the top.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Acme.Gui.Abstractions;
using Survival.Components;
using UnityEngine;

namespace Survival.Views
{
    public class UIConsoleView : AbstractPanel
    {
        /// <summary>
        /// Order matters: the array position becomes Point.Index, which OnHide uses to find the
        /// slot directly below.
        /// </summary>
        [SerializeField] private Transform[] _points;
        /// <summary>
        /// Pooled widgets; a queued notice waits until one of them reports IsFree.
        /// </summary>
        [SerializeField] private List<UIConsoleElementComponent> _elements;
        [SerializeField] private Transform _startPoint;

        private readonly List<Element> _list = new List<Element>();
        private readonly List<Point> _pointsList = new List<Point>();

        private Coroutine _routine;
        /// <summary>
        /// Used as a format string where {0} is the count and {1} the message.
        /// </summary>
        private string _lable;

        private void Awake()
        {
            int index = 0;

            foreach (var point in _points)
            {
                _pointsList.Add(new Point { Index = index, transform = point });
                index++;
            }
        }

        public void SetLable(string lable)
        {
            _lable = lable;
        }

        public void Show(string icon, string message, int count)
        {
            // Show never adds a second entry for an icon already pending, so SingleOrDefault finds
            // at most one. For example, Show("wood", m, 2) and then Show("wood", m, 3) before
            // release leaves one entry with Count 5.
            var itemAdd = _list.SingleOrDefault(f => f.Icon == icon);

            if (itemAdd != null)
            {
                itemAdd.Count += count;
            }
            else
            {
                _list.Add(new Element { Icon = icon, Message = message, Count = count });
            }

            // Stopping first keeps a single coroutine draining the list.
            if (_routine != null)
                StopCoroutine(_routine);
            _routine = StartCoroutine(ShowElements());
        }

        private IEnumerator ShowElements()
        {
            // With no free slot or widget, nothing is removed and the loop keeps polling every 0.2
            // seconds until the list empties.
            while (_list.Count > 0)
            {
                yield return new WaitForSeconds(0.2f);
                var point = GetFreePoint();
                if (point != null)
                {
                    var element = _elements.Find(f => f.IsFree);

                    if (element != null)
                    {
                        var elem = _list[0];
                        element.Show(_startPoint.position, elem.Icon, String.Format(_lable, elem.Count, elem.Message),
                            OnHide);
                        element.Move(point.transform.position);
                        // The entry is removed only after a widget accepts it, so a notice is
                        // never dropped while it waits.
                        _list.RemoveAt(0);
                        point.Element = element;
                    }
                }
            }

            _routine = null;
        }

        /// <summary>
        /// Walks the slots from the top, and each empty or freed slot pulls the element up from the
        /// slot below. For example, if slots 0, 1 and 2 hold A, B and C and A hides, then slot 0
        /// takes B, slot 1 takes C and slot 2 ends empty. The walk stops at the last slot, which
        /// has nothing below it.
        /// </summary>
        private void OnHide()
        {
            int index = 0;

            foreach (var point in _pointsList)
            {
                if (point.Element == null || point.Element.IsFree)
                {
                    point.Element = null;
                    index = point.Index + 1;
                    if (index == _pointsList.Count) return;

                    var nextPoint = _pointsList[index];

                    if (nextPoint.Element == null) continue;

                    point.Element = nextPoint.Element;
                    point.Element.Move(point.transform.position);
                    nextPoint.Element = null;
                }
            }
        }

        /// <summary>
        /// Returns the lowest-index empty slot, or null when every slot is taken.
        /// </summary>
        private Point GetFreePoint()
        {
            return _pointsList.Find(f => f.Element == null);
        }

        class Point
        {
            public int Index;
            public Transform transform;
            public UIConsoleElementComponent Element;
        }

        private class Element
        {
            public string Icon;
            public string Message;
            public int Count;
        }
    }
}
