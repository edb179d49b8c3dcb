/*
 * Stores a particle scale factor and copies it into the previous-scale field on Start.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EffectsParticleSystemScaler : MonoBehaviour
{
    public float particlesScale = 1;
    private float oldScale;

    void Start()
    {
        oldScale = particlesScale;
    }

    void Update()
    {

    }
}
