/*
 * Always reports itself actual with priority -999999; acting only writes a log line, and Check is
 * always false.
 */
using Survival.Windows;
using UnityEngine;

namespace Survival.Activities
{
    public class Nothing : IActivity
    {
        public Nothing()
        {
            
        }
        
        public string Icon => "icon-empty";
        public int Priority => -999999;

        public bool IsActual(ScreenState state)
        {
            return true;
        }
        
        public void Act()
        {
            D.Log("Does nothing");
        }

        public bool Check()
        {
            return false;
        }
    }
}
