using System;
using UnityEngine;

/// <summary>
/// Base of everything with health: alive at full health from Start, dies once when health reaches 0.
/// </summary>
public class Character : MonoBehaviour, IDamageable
{
    public Stat maxHealth = new Stat();
    public Stat damage = new Stat();
    public bool isAlive;

    public event Action onDeath;

    float damageTaken;

    /// <summary>
    /// Kept as the damage taken, so a maxHealth set after Start still counts in full.
    /// </summary>
    public float CurrentHealth
    {
        get { return maxHealth.GetValue() - damageTaken; }
        protected set { damageTaken = maxHealth.GetValue() - value; }
    }

    protected virtual void Start()
    {
        CurrentHealth = maxHealth.GetValue();
        isAlive = true;
    }

    public virtual void TakeHit(float _damage, Vector3 _hitPoint, Vector3 _hitDirection)
    {
        TakeDamage(_damage);
    }

    public virtual void TakeDamage(float _damage)
    {
        CurrentHealth -= _damage;
        Debug.Log(name + " took " + _damage + " damage, health: " + CurrentHealth);

        if (CurrentHealth <= 0 && isAlive)
        {
            Die();
        }
    }

    public virtual void Die()
    {
        isAlive = false;
        Debug.Log(name + " died");

        if (onDeath != null)
        {
            onDeath();
        }

        Destroy(gameObject);
    }
}
