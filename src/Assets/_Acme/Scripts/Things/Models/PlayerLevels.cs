/*
 * An asset exposing a read-only level table and the first-item and extra-items award values set in
 * the inspector.
 */
namespace Things.Models {
    using UnityEngine;

    [CreateAssetMenu(menuName = "Survival/PlayerLevels", fileName = "PlayerLevels")]
    public class PlayerLevels : ScriptableObject {
        [SerializeField] private Level[] _levels;
        [SerializeField] private float _firstItemAward;
        [SerializeField] private float _extraItemsAward;

        public float FirstItemAward => _firstItemAward;
        public float ExtraItemsAward => _extraItemsAward;
        public Level[] Levels => _levels;
    }
}
