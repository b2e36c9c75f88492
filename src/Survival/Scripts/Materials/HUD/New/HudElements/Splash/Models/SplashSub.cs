/*
 * One splash sub line: a sprite name string and its text, passed to SubMessage.Set.
 */
using System;

namespace Survival.Views.PrimitiveView.Models
{
    public struct SplashSub
    {
        public String Icon;
        public string Text;

        public SplashSub(string icon, string text)
        {
            Icon = icon;
            Text = text;
        }
    }
}
