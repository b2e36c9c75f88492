namespace Construct.Model
{
    using UnityEngine;

    // Carried by a built piece: its section uid and its construction uid.
    public class ConstructionInstance : MonoBehaviour
    {
        public string Uid;
        public string Element;
    }
}
