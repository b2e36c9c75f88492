/*
 * Looks up sprites by name and adds small UI helpers. During binding install the installer fills a
 * static name-to-sprite dictionary from its list. The Image extension reads that dictionary to set
 * a sprite, or hides the image when the name is empty. DoAlpha builds a DOTween tween on a
 * CanvasGroup's alpha.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using DG.Tweening;
using Object = UnityEngine.Object;

namespace Other.UISupport
{
    [CreateAssetMenu(menuName = "Other/UISupport",fileName = "Atlases")] 
    public class UIAtlases : ScriptableObjectInstaller<UIAtlases>
    {
        [SerializeField] private List<Sprite> _sprites = new List<Sprite>();
        /// <summary>
        /// Static, so it is shared by every installer and lookup and filled only by
        /// InstallBindings; a GetSprite call made before that throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, Sprite> DictionarySprites = new Dictionary<string, Sprite>();
        
        public override void InstallBindings()
        {
            foreach (var sprite in _sprites)
            {
                try
                {
                    // A name that is already present, from this list or from an earlier call,
                    // makes Add throw, and the catch rethrows it unchanged.
                    DictionarySprites.Add(sprite.name, sprite);
                }
                catch
                {
                    throw;
                }
            }
        }

        public static Sprite GetSprite(string spriteName)
        {
            try
            {
                return DictionarySprites[spriteName];
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
    
    public static class UISupport
    {
        /// <summary>
        /// An empty name disables the Image instead of clearing its sprite; any other name
        /// re-enables the Image and must match a registered sprite.
        /// </summary>
        public static void SetSprite(this Image sprite, string spriteName)
        {
            if (spriteName != string.Empty)
            {
                if (!sprite.enabled)
                {
                    sprite.enabled = true;
                }
                sprite.sprite = UIAtlases.GetSprite(spriteName);
            }
            else
            {
                sprite.enabled = false;
            }
        }

        public static Sprite GetSprite(string spriteName)
        {
            if (spriteName != string.Empty)
            {
                return UIAtlases.GetSprite(spriteName);
            }
            return null;
        }

        /// <summary>
        /// SetTarget links the tween to the CanvasGroup, so DOTween calls that take a target, such
        /// as Kill, can find it.
        /// </summary>
        public static Tweener DoAlpha(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration)
                .SetTarget(target);
        }
    }
}
