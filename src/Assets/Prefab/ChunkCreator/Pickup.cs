/*
 * Holds inspector references to a collectible's model, idle particles, catch particles and
 * collider object, exposed read-only. PickupChunkPrefabLink uses them to reset, spin and hide the
 * model and to toggle the collider.
 */
using UnityEngine;

public class Pickup : LevelComponent
{
    [SerializeField]
    private Transform modelCachedTransform;
    [SerializeField]
    private ParticleSystem particles;
    [SerializeField]
    private ParticleSystem particlsesOnCatch;
    [SerializeField]
    private GameObject colliderObject;

    public Transform ModelCachedTransform
    {
        get
        {
            return modelCachedTransform;
        }
    }

    public ParticleSystem Particles
    {
        get
        {
            return particles;
        }
    }

    public GameObject ColliderderObject
    {
        get
        {
            return colliderObject;
        }
    }

    public ParticleSystem ParticlesOnCatch
    {
        get
        {
            return particlsesOnCatch;
        }
    }
}
