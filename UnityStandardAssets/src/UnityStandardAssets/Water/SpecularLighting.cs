/*
 * Each frame, copies the forward direction of the assigned light into the water's shared material
 * as _WorldLightDir.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
     [RequireComponent(typeof(WaterBase))]   
    [ExecuteInEditMode]
    public class SpecularLighting : MonoBehaviour
    {
        public Transform specularLight;

        private WaterBase m_WaterBase;
        
        public void Start ()
        {
            m_WaterBase = (WaterBase) gameObject.GetComponent(typeof(WaterBase));
        }


        public void Update ()
        {
            // Looks up the WaterBase again whenever the cached reference is missing.
            if (!m_WaterBase)
            {
                m_WaterBase = (WaterBase) gameObject.GetComponent(typeof(WaterBase));
            }

            // Nothing is written when no light is assigned or the water has no shared material.
            if (specularLight && m_WaterBase.sharedMaterial)
            {
                m_WaterBase.sharedMaterial.SetVector("_WorldLightDir", specularLight.transform.forward);
            }
        }
    }
}
