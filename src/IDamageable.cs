/*
 * Damage contract: a hit with point and direction, or plain damage.
 */
using UnityEngine;

public interface IDamageable
{
    void TakeHit(float _damage, Vector3 _hitPoint, Vector3 _hitDirection);
    void TakeDamage(float _damage);
}
