/*
 * Shows the tool held in the player's arms and plays its draw and use animations. Start
 * instantiates one hidden mesh for each ArmsData entry. Draw picks a mesh by name and shows it,
 * Use plays the use clip and runs a callback after a delay, and Disable hides the mesh and returns
 * to Idle. _nextTime blocks a new use until the running clip has finished.
 */
using System.Collections;
using System.Collections.Generic;
using Survival.Models;
using Things.Enums;
using UnityEngine;
using Zenject;

namespace Survival.Drawers
{
	public class ArmsDrawer : MonoBehaviour
	{
		public bool IsDrawing { get; private set; }

		public GameObject Current
		{
			get { return _current == null ? null : _current.ObjectMesh; }
		}

		[SerializeField] private Animation _animator;
		[SerializeField] private Transform _parent;

		private float _nextTime;

		[Inject] private readonly ArmsData _db;

		private readonly List<ToolsSettings> _tools = new List<ToolsSettings>();

		private ToolsSettings _current;

		private void Start()
		{
			IsDrawing = false;

			foreach (var one in _db.List)
			{
				var go = Instantiate(one.MeshObject, _parent, false);
				go.SetActive(false);
				
				var settings = new ToolsSettings()
				{
					Name = one.Name,
					ObjectMesh = go,
					Draw = one.Draw,
					Use = one.Use,
				};
				
				_tools.Add(settings);
			}

			_animator.Play("Idle");
		}

		public void Disable()
		{
			IsDrawing = false;
			_animator.Play("Idle");
	
			if (_current != null)
			{
				_current.ObjectMesh.SetActive(false); 
				_current = null;	
			} 
		}

		public void Draw(ThingUse use, string uid)
		{
			if (!IsDrawing)
			{
				foreach (var one in _tools)
				{
					// The loop does not stop at the first match, so if several tools share a name,
					// the last one is chosen.
					if (one.Name == uid)
						_current = one;
				}
				
				if (_current == null)
					return;

				_current.ObjectMesh.SetActive(true);
				IsDrawing = true;
				// The length of the draw clip sets the earliest time at which Use may act.
				_nextTime = Time.time + _animator[_current.Draw].length;
				_animator.Play(_current.Draw);
			}
		}

		public void Use(ThingUse use, System.Action action)
		{
			if (Time.time < _nextTime)
				return;

            if (_current == null)
                return;

			_nextTime = Time.time + _animator[_current.Use].length;
			_animator.Play(_current.Use);

			// Spear and fishing rod run the action halfway through the clip and keep the mesh
			// shown. Hooks wait for the full clip and hide the mesh. Every other tool waits for
			// the full clip and keeps the mesh shown. For example, a 1.2 s spear clip fires after
			// 0.6 s.
			if (use == ThingUse.Spear || use == ThingUse.FishingRod)
			{
				StartCoroutine(CompleteAction(action, _animator[_current.Use].length / 2, true));
			}
			else if (use == ThingUse.Hook || use == ThingUse.MetalHook)
			{
				StartCoroutine(CompleteAction(action, _animator[_current.Use].length, false));
			}
			else
			{
				StartCoroutine(CompleteAction(action, _animator[_current.Use].length, true));
			}
		}

		private IEnumerator CompleteAction(System.Action action, float time, bool enabled)
		{
			yield return new WaitForSeconds(time);

			// If Disable ran during the wait, the action is dropped.
			if (IsDrawing)
			{
				_current.ObjectMesh.SetActive(enabled);
				action.Invoke();
			}
		}
	}
}
