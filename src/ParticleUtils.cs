/*
 * Caches the object's ParticleSystem each time the object is enabled.
 */
using UnityEngine;

public class ParticleUtils : MonoBehaviour
{
    ParticleSystem _particleSystem;

    void OnEnable()
    {
        _particleSystem = GetComponent<ParticleSystem>();
    }
}
