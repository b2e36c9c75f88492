using UnityEngine;

namespace Acme
{
    // Calls static methods of an Android Java class; off Android the call is only logged.
    public class AndroidBridge
    {
        private readonly AndroidJavaClass _class;

        public AndroidBridge(AndroidJavaClass javaClass)
        {
            _class = javaClass;
        }

        public void InvokeStatic(string method, params object[] args)
        {
            D.Log("[AndroidBridge]", method, string.Join(", ", args));
            _class.CallStatic(method, args);
        }
    }
}
