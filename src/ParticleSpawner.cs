using UnityEngine;

/// <summary>
/// Holds the pool the gameplay effects are taken from.
/// </summary>
public class ParticleSpawner : MonoBehaviour
{
    public static ParticlePool ParticlePool = new ParticlePool();
}
