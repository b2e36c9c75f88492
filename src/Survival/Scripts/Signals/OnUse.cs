/*
 * Parameterless Zenject signal nested in the shared partial Signals class.
 */
using Zenject;


namespace Things
{
    public static partial class Signals
    {
        public class OnUse : Signal<OnUse>
        {
        }
    }

}
