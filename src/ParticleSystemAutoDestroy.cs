/*
 * Destroys its GameObject once the attached ParticleSystem has no live particles; without that
 * component it never destroys itself.
 */
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour
{
    public ParticleManager.Type type;
    ParticleSystem ps;

    public void Start()
    {
        ps = GetComponent<ParticleSystem>();
    }

    public void Update()
    {
        if (ps && !ps.IsAlive())
        {
            Destroy(gameObject);
        }
    }
}
