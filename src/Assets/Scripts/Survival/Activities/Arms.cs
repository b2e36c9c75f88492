/*
 * Two pieces of the held-tool machinery. Arms is an activity that never reports itself actual; its
 * IsActual instead keeps the arms drawer consistent with the current selection, while tool
 * activities call Draw, Use and Disable on it to show the held item and run its use. AudioActivity
 * is a base class that caches, per tool name, the first clip group for each of three audio states
 * from ArmsData. It plays a random clip from a group without restarting one that is already
 * playing.
 */
using Construct.Model;
using Containers.Controllers;
using Survival.Drawers;
using Survival.Models;
using Survival.Signals;
using Survival.Ux;
using Survival.Windows;
using System;
using System.Linq;
using Things.Models;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Survival.Activities
{
    public class Arms : IActivity
    {
        private readonly ArmsDrawer  _armsDrawer;
        private readonly StackContainer _container;
        
        /// <summary>
        /// Last cell read from the container; null means nothing was selected at the last check,
        /// which makes a pause a no-op.
        /// </summary>
        private Containers.Models.Cell _selected;
        /// <summary>
        /// Thing passed to the last Draw call, compared against the selection to detect a switch.
        /// </summary>
        private ThingType _currentSelect;
        
        public Arms(ArmsDrawer armsDrawer, StackContainer container)
        {
            _armsDrawer = armsDrawer;
            _container = container;
        }
        
        public bool IsActual(ScreenState state)
        {
            // Every branch returns false, so the method is used only for its side effects on the
            // drawer.
            if (state == ScreenState.Pause)
            {
                if (_selected == null)
                {
                    return false;
                }

                _selected = null;
                _armsDrawer.Disable();
                return false;
            }
            
            if (_armsDrawer.IsDrawing)
            {
                _selected = _container.Selected();

                // Disables the drawer when the selected cell is empty or holds a different thing
                // than the one last drawn; a null selection leaves the drawing in place.
                if (_selected != null &&
                    (_selected.Thing == null || _selected.Thing.Uid.Equals(_currentSelect) == false))
                {
                    _armsDrawer.Disable();
                }
                return false;
            }
            
            _armsDrawer.Disable();
            return false;
        }

        public void Act()
        {
        }

        public string Icon => "function_icon_01";
        /// <summary>
        /// Highest priority value among these activities: Axe has 501, Build 502, Fishing 200 and
        /// Consume 0.
        /// </summary>
        public int Priority => 9999;
        
        public void Draw(ThingType name,Things.Enums.ThingUse use)
        {
            _currentSelect = name;
            // Hammer and MetalHammer pass the use's name (e.g. "Hammer") as the drawer key
            // whatever thing holds them; every other use passes the thing's name.
            switch (use)
            {
                case Things.Enums.ThingUse.Hammer:
                    _armsDrawer.Draw(use,use.ToString());
                    break;
                case Things.Enums.ThingUse.MetalHammer:
                    _armsDrawer.Draw(use,use.ToString());
                    break;
                default:
                    _armsDrawer.Draw(use,name.ToString());
                    break;
            }
        }

        public void Disable()
        {
            _armsDrawer.Disable();
        }

        /// <summary>
        /// The action is handed to the drawer; Axe passes Hit here and Fishing passes the fishing
        /// drawer's Drop.
        /// </summary>
        public void Use(Things.Enums.ThingUse use,Action action)
        {
            _armsDrawer.Use(use, action);
        }

        public bool Check()
        {
            return false;
        }
    }
}

namespace Survival.Activities
{
    public class AudioActivity
    {
        private readonly ArmsData _armsData;
        private readonly Other.AudioPlayer _audioPlayer;

        /// <summary>
        /// First clip group for each audio state of the current tool, or null when the tool has
        /// none for that state.
        /// </summary>
        private ToolsAudio _toolsInAudio;
        private ToolsAudio _toolsActionAudio;
        private ToolsAudio _toolsOutAudio;

        /// <summary>
        /// Tool name that the three groups were resolved for; UpdateAudioData skips the lookup when
        /// it is called again with the same name.
        /// </summary>
        private string _thingName;
        /// <summary>
        /// Clip last picked for each state, kept so a later play request can tell whether that clip
        /// is still playing.
        /// </summary>
        private AudioClip _clipInAudioClip;
        private AudioClip _clipActionAudioClip;
        private AudioClip _clipOutAudioClip;

        public AudioActivity(ArmsData armsData, Other.AudioPlayer audioPlayer)
        {
            _armsData = armsData;
            _audioPlayer = audioPlayer;
        }

        protected void UpdateAudioData(string thingName)
        {
            if (_thingName != thingName)
            {
                _thingName = thingName;
                // Matches ArmsData entries by Name and uses only the first match; a name with no
                // entry clears all three groups.
                var result = _armsData.List.Where(arm => arm.Name == _thingName);

                if (result.Count() > 0)
                {
                    var arm = result.First();
                    var resultIn = arm.Clips.Where(clips => clips.AudioState == ToolsAudioState.InAction);

                    if (resultIn.Count() > 0)
                    {
                        _toolsInAudio = resultIn.FirstOrDefault();
                    }
                    else
                    {
                        _toolsInAudio = null;
                    }

                    var resultAction = arm.Clips.Where(clips => clips.AudioState == ToolsAudioState.Action);

                    if (resultAction.Count() > 0)
                    {
                        _toolsActionAudio = resultAction.FirstOrDefault();
                    }
                    else
                    {
                        _toolsActionAudio = null;
                    }

                    var resultOut = arm.Clips.Where(clips => clips.AudioState == ToolsAudioState.DoneOutAction);

                    if (resultOut.Count() > 0)
                    {
                        _toolsOutAudio = resultOut.FirstOrDefault();
                    }
                    else
                    {
                        _toolsOutAudio = null;
                    }
                }
                else
                {
                    CleanAudio();
                }
            }
        }

        private void CleanAudio()
        {
            _toolsInAudio = null;
            _toolsActionAudio = null;
            _toolsOutAudio = null;
        }

        /// <summary>
        /// Returns early if the player is still playing the clip last chosen here; otherwise it
        /// draws a random clip from the in-action group. Random.Range with ints excludes the upper
        /// bound, so three clips give an index of 0, 1 or 2.
        /// </summary>
        protected void PlayRandomInAudio()
        {
            if(_clipInAudioClip != null)
            {
                if (_audioPlayer.ClipName == _clipInAudioClip.name &&
                    _audioPlayer.IsPlay)
                {
                    return;
                }
            }
            
            if (_toolsInAudio != null)
            {
                _clipInAudioClip = _toolsInAudio.Clips[UnityEngine.Random.Range(
                    0, _toolsInAudio.Clips.Length)];
                _audioPlayer.Play(_clipInAudioClip);
            }
        }

        /// <summary>
        /// Applies the same rule as the in-action variant, using the Action group and its own last
        /// clip.
        /// </summary>
        protected void PlayRandomActionAudio()
        {
            if (_clipActionAudioClip!= null)
            {
                if (_audioPlayer.ClipName == _clipActionAudioClip.name &&
                    _audioPlayer.IsPlay)
                {
                    return;
                }
            }
            
            if (_toolsActionAudio != null)
            {
                _clipActionAudioClip = _toolsActionAudio.Clips[UnityEngine.Random.Range(
                    0, _toolsActionAudio.Clips.Length)];
                _audioPlayer.Play(_clipActionAudioClip);
            }
        }

        /// <summary>
        /// Applies the same rule again, using the DoneOutAction group.
        /// </summary>
        protected void PlayRandomOutAudio()
        {
            if (_clipOutAudioClip!= null)
            {
                if (_audioPlayer.ClipName == _clipOutAudioClip.name &&
                    _audioPlayer.IsPlay)
                {
                    return;
                }
            }
            
            if (_toolsOutAudio != null)
            {
                _clipOutAudioClip = _toolsOutAudio.Clips[UnityEngine.Random.Range(
                    0, _toolsOutAudio.Clips.Length)];
                _audioPlayer.Play(_clipOutAudioClip);
            }
        }
    }
}
