using UnityEngine;

namespace UnityStandardAssets.Water
{
    /// <summary>
    /// The water surface that Displace and SpecularLighting sit beside; holds the material they set.
    /// </summary>
    public class WaterBase : MonoBehaviour
    {
        public Material sharedMaterial;
    }
}
