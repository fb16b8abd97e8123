/*
 * Each frame checks the required ParticleSystem and destroys the whole GameObject once the system
 * and its children stop being alive.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class AutoDestroyParticleSystem : MonoBehaviour
{
    private ParticleSystem particles;

    public void Start()
    {
        particles = GetComponent<ParticleSystem>();
    }

    public void Update()
    {
        if (!particles.IsAlive())
            Destroy(gameObject);
    }
}
