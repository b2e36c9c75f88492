/*
 * Asset holding three materials and two shaders; it switches all three materials between an
 * outlined cell look and the default shader.
 */
using UnityEngine;

namespace Setting.ScriptableObject
{
    [CreateAssetMenu(menuName = "Settings", fileName = "Graphics")]
    public class GraphicsSetting : UnityEngine.ScriptableObject
    {
        [SerializeField] private Material _mainMaterial;
        [SerializeField] private Material _armsMaterial;
        [SerializeField] private Material _halloweenMaterial;
        [SerializeField] private Shader _default;
        [SerializeField] private Shader _cell;

        /// <summary>
        /// With cell shading each material gets the cell shader and a black outline, 0.3 wide for
        /// the main and halloween materials and 0.1 for the arms. The default branch only swaps the
        /// shader back and leaves the outline properties as they were.
        /// </summary>
        public void SetGraphics(bool cellShader)
        {
            if (cellShader)
            {
                _mainMaterial.shader = _cell;
                _mainMaterial.SetColor("_OutlineColor", Color.black);
                _mainMaterial.SetFloat("_Outline", 0.3f);
                
                _halloweenMaterial.shader = _cell;
                _halloweenMaterial.SetColor("_OutlineColor", Color.black);
                _halloweenMaterial.SetFloat("_Outline", 0.3f);
                
                _armsMaterial.shader = _cell;
                _armsMaterial.SetColor("_OutlineColor", Color.black);
                _armsMaterial.SetFloat("_Outline", 0.1f);    
            }
            else
            {
                _mainMaterial.shader = _default;
                _halloweenMaterial.shader = _default;
                _armsMaterial.shader = _default;
            }
        }
    }
}
