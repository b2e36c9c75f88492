/*
 * Consumption effects on health, thirst and hunger, plus removal and replacement settings.
 */
namespace Things.Models {
    using System;

    [Serializable]
    public class OnConsume {
        public int Health;
        public int Thirst;
        public int Hunger;
        public bool Remove = true;
        public string Replacement = String.Empty;
    }
}
