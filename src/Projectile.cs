/*
 * Moves and sets off one projectile using its AmmoData. While not thrown, each Update casts a ray
 * ahead for this frame's travel plus skinWidth and either hits or moves forward. Throw instead
 * hands the body to physics and sets it off after data.delay. Hit spawns the effect and plays the
 * sound. It then damages the struck collider, or every IDamageable within explosionRadius when
 * that is above 0, and destroys the projectile. Start also schedules destruction after
 * data.lifetime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A rocket flies straight at Speed and hits what its ray meets; a thrown grenade goes off after its
/// delay. Either way the hit is dealt by its AmmoData, to everything in explosionRadius when above 0.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Projectile : MonoBehaviour
{
    public AmmoData data;

    public float Speed { get; set; }

    bool thrown;
    Rigidbody rb;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        // data must be assigned before Awake, as it is on the prefab; Speed is read once here and
        // can be changed later.
        Speed = data.GetSpeed;
    }

    void Start()
    {
        Destroy(gameObject, data.lifetime);
    }

    public void Throw(float _force)
    {
        thrown = true;
        rb.isKinematic = false;
        rb.useGravity = data.affectedByGravity;
        rb.AddForce(transform.forward * _force, ForceMode.Impulse);
        // A thrown projectile skips Update's ray, so it sets off only through this delay, at
        // wherever physics has carried it.
        StartCoroutine(GoOffAfterDelay());
    }

    IEnumerator GoOffAfterDelay()
    {
        yield return new WaitForSeconds(data.delay);
        Hit(transform.position, null);
    }

    void Update()
    {
        if (thrown)
        {
            return;
        }

        // For example, Speed 20 and a 0.02 s frame give 0.4 m; the ray reaches 0.4 + skinWidth, so
        // a target just beyond still counts as hit.
        float moveDistance = Speed * Time.deltaTime;
        RaycastHit hit;

        if (Physics.Raycast(transform.position, transform.forward, out hit, moveDistance + data.skinWidth, data.collisionMask))
        {
            Hit(hit.point, hit.collider);
            return;
        }

        transform.position += transform.forward * moveDistance;
    }

    void Hit(Vector3 _point, Collider _collider)
    {
        Instantiate(data.hitEffectPrefab, _point, Quaternion.identity);
        data.hitSound.PlayAtLocation(_point);

        if (data.explosionRadius > 0)
        {
            // A character with several colliders is damaged once.
            List<IDamageable> damaged = new List<IDamageable>();

            // Every collider in range with a Rigidbody gets pushed, even when it takes no damage.
            foreach (Collider collider in Physics.OverlapSphere(_point, data.explosionRadius, data.collisionMask))
            {
                IDamageable damageable = collider.GetComponent<IDamageable>();
                if (damageable != null && !damaged.Contains(damageable))
                {
                    damaged.Add(damageable);
                    // The hit direction runs from the blast centre to the collider.
                    damageable.TakeHit(data.GetDamage, collider.transform.position, collider.transform.position - _point);
                }

                Rigidbody body = collider.GetComponent<Rigidbody>();
                if (body != null)
                {
                    body.AddExplosionForce(data.hitForce, _point, data.explosionRadius);
                }
            }
        }
        else if (_collider != null)
        {
            // A direct hit uses the flight direction and the exact ray point.
            IDamageable damageable = _collider.GetComponent<IDamageable>();
            if (damageable != null)
            {
                damageable.TakeHit(data.GetDamage, _point, transform.forward);
            }

            if (_collider.attachedRigidbody != null)
            {
                _collider.attachedRigidbody.AddForce(transform.forward * data.hitForce);
            }
        }

        Destroy(gameObject);
    }
}
