/*
 * An asset holding message parameters, each pairing a status name, a condition string and a
 * threshold value with a message key.
 */
namespace Things.Models {
    using UnityEngine;

    [CreateAssetMenu(menuName = "Survival/EventsMessageParams", fileName = "EventMessageParams")]
    public class EventParams : ScriptableObject {
        public EventMessageParam[] Params;

        [System.Serializable]
        public class EventMessageParam {
            public string Status;
            public string Condition;
            public float Value;
            public string MessageKey;
        }
    }
}
