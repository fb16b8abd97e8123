using UnityEngine;

/// <summary>
/// Barrel that, on death, damages IDamageable objects within explosionRadius and pushes rigidbodies
/// that are not the player.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class ExplosiveBarrel : Character
{
    public ExplosiveBarrelData data;
    AudioSource audioSource;

    private void Awake()
    {
        // Writes the fallback radius into the shared ScriptableObject, so every barrel using this
        // data gets it.
        if (data.explosionRadius <= 0)
        {
            Debug.LogError("ExplosiveBarrel " + transform.name + " does not have data.explosionRadius variable setup over 0f.");
            data.explosionRadius = 1f;
        }

        audioSource = GetComponent<AudioSource>();
    }

    public override void TakeHit(float _damage, Vector3 _hitPoint, Vector3 _hitDirection)
    {
        data.hitEffectSound.PlayOneShot(audioSource);

        base.TakeHit(_damage, _hitPoint, _hitDirection);
    }

    public override void Die()
    {
        // Set first, which suits explosions that chain through other barrels.
        isAlive = false;

        // Play explode sound
        data.explosionSound.PlayAtLocation(transform.position);

        // Explode visual
        Instantiate(data.explosionEffect, transform.position, Quaternion.identity);

        if (data.explosionRadius > 0)
        {
            // Get colliders
            Collider[] colliders = Physics.OverlapSphere(transform.position, data.explosionRadius, data.collisionMask);
            foreach (Collider collider in colliders)
            {
                // If not self, otherwise it kills itself
                if (gameObject != collider.gameObject)
                {
                    // Calculate distance to center of explosion for falloff
                    IDamageable damageable = collider.GetComponent<IDamageable>();
                    Vector3 closestPoint = collider.ClosestPointOnBounds(transform.position);
                    float distance = Vector3.Distance(closestPoint, transform.position);

                    // Only a collider that the ray reaches first takes damage, so cover blocks it.
                    if (damageable != null && Physics.Raycast(transform.position, collider.gameObject.transform.position - transform.position, out RaycastHit hit) && hit.collider == collider)
                    {
                        // Damage the closestPoint using a damage curve
                        float damage = 1 - Mathf.Clamp01(distance / data.explosionRadius);
                        damage *= data.GetDamage;
                        damageable.TakeDamage(damage);

                    }

                    // Only affect non player 
                    if (!collider.CompareTag("Player") && collider.GetComponent<Rigidbody>() != null)
                    {
                        // Unity applies its own distance falloff; the upward modifier of 3 lifts
                        // objects as they are pushed.
                        collider.GetComponent<Rigidbody>().AddExplosionForce(data.explosionForce, transform.position, data.explosionRadius, 3f);
                    }
                }
            }
        }

        // Call Parent Die
        base.Die();
    }

    private void OnDrawGizmosSelected()
    {
        // Show the explosion radius
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, data.explosionRadius);
    }
}
