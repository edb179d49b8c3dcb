/*
 * Sets the global shader keyword pair for water vertex displacement to match whether this
 * component is enabled.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(WaterBase))]
    public class Displace : MonoBehaviour
    {
        public void Awake ()
        {
            // Applies the current state once, so the keywords are also set when the component
            // starts disabled.
            if (enabled)
                OnEnable();
            else
                OnDisable();
        }

        public void OnEnable ()
        {
            Shader.EnableKeyword("WATER_VERTEX_DISPLACEMENT_ON");
            Shader.DisableKeyword("WATER_VERTEX_DISPLACEMENT_OFF");
        }

        public void OnDisable ()
        {
            Shader.EnableKeyword("WATER_VERTEX_DISPLACEMENT_OFF");
            Shader.DisableKeyword("WATER_VERTEX_DISPLACEMENT_ON");
        }
    }
}
