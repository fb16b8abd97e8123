/*
 * A melee enemy that chases a Player-tagged object on the NavMesh and lunges at it when it is
 * close enough. Awake caches the components and the target. Start sets the stats and starts
 * UpdatePath, which resets the agent's destination at a fixed interval while the enemy is Chasing.
 * Update starts the Attack coroutine when the target is in reach; Attack takes the agent off,
 * lunges out and back, and applies damage once. A lethal hit raises OnDeathStatic and spawns the
 * death effect. Die stops movement and collisions, and Fade then clears a material before base.Die
 * runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(CapsuleCollider))]
[RequireComponent(typeof(SphereCollider))]
public class Enemy : Character
{
    /// <summary>
    /// This event is static, so one subscriber hears every enemy's death; TakeHit raises it before
    /// base.TakeHit applies the lethal damage.
    /// </summary>
    public static event Action OnDeathStatic;

    public ParticleSystem deathEffect;

    public float lifetime = 4f;
    public float fadetime = 2f;

    /// <summary>
    /// This is the gap allowed between the two collision radii; the enemy attacks when the centres
    /// are closer than both radii plus this value.
    /// </summary>
    float attackDistanceThreshold = .5f;
    float timeBetweenAttacks = 1;
    public float pathRefreshRate = 0.25f;

    enum EnemyState { Idle, Chasing, Attacking };
    EnemyState currentState;

    NavMeshAgent pathfinder;
    Transform target;
    Character targetEntity;
    /// <summary>
    /// Renderer.material returns a per-renderer instance, so tinting these colours changes only
    /// this enemy.
    /// </summary>
    Material[] skinMaterial;
    Color[] originalColor;

    float nextAttackTime;
    float myCollisionRadius;
    float targetCollisionRadius;

    bool hasTarget = false;

    private Animator animator;
    private Rigidbody rb;
    private CapsuleCollider bodyCollider;
    private SphereCollider meleeCollider;

    private void Awake()
    {
        pathfinder = GetComponent<NavMeshAgent>();
        animator = GetComponent<Animator>();
        rb = GetComponent<Rigidbody>();
        bodyCollider = GetComponent<CapsuleCollider>();
        meleeCollider = GetComponent<SphereCollider>();

        // With no Player-tagged object, hasTarget stays false and targetEntity stays null, so the
        // enemy never chases or attacks.
        if (GameObject.FindGameObjectWithTag("Player") != null)
        {
            hasTarget = true;

            target = GameObject.FindGameObjectWithTag("Player").transform;
            targetEntity = target.GetComponent<Character>();

            // The target must carry a CapsuleCollider, because its radius is read here.
            myCollisionRadius = GetComponent<CapsuleCollider>().radius;
            targetCollisionRadius = target.GetComponent<CapsuleCollider>().radius;
        }
    }

    protected override void Start()
    {
        base.Start();

        SetCharacteristics(5, 5, 10, Color.green);

        if (hasTarget)
        {
            currentState = EnemyState.Chasing;
            // When the target dies, OnTargetDeath stops the chase; OnDestroy removes this handler.
            targetEntity.onDeath += OnTargetDeath;
            StartCoroutine(UpdatePath());
        }
    }

    private void Update()
    {
        if (hasTarget && isAlive)
        {
            // nextAttackTime limits attacks to one per timeBetweenAttacks (1 s).
            if (Time.time > nextAttackTime)
            {
                float sqDistanceToTarget = (target.position - transform.position).sqrMagnitude;

                // Squared lengths are compared to avoid a square root. For example, radii of 0.5
                // and 0.5 with a threshold of 0.5 give a reach of 1.5, so the enemy attacks when
                // the squared distance is below 2.25.
                if (sqDistanceToTarget < Mathf.Pow(attackDistanceThreshold + myCollisionRadius + targetCollisionRadius, 2))
                {
                    nextAttackTime = Time.time + timeBetweenAttacks;
                    StartCoroutine(Attack());
                }
            }
        }
    }

    /// <summary>
    /// This reads pathfinder and deathEffect, so it must run after Awake and needs deathEffect
    /// assigned. originalColor records _skinColor, so Attack restores this colour afterwards.
    /// </summary>
    public void SetCharacteristics(float _moveSpeed, float _damage, float _enemyHealth, Color _skinColor)
    {
        pathfinder.speed = _moveSpeed;

        if (hasTarget)
        {
            damage.baseValue = _damage;
        }

        maxHealth.baseValue = _enemyHealth;

        var deathEffectSystem = deathEffect.main;
        deathEffectSystem.startColor = new Color(_skinColor.r, _skinColor.g, _skinColor.b, 1);

        SkinnedMeshRenderer[] renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        skinMaterial = new Material[renderers.Length];
        originalColor = new Color[renderers.Length];

        for (int i = 0; i < renderers.Length; i++)
        {
            skinMaterial[i] = renderers[i].material;
            skinMaterial[i].color = _skinColor;
            originalColor[i] = skinMaterial[i].color;
        }

        Debug.Log("skinMaterial: " + skinMaterial);
    }

    /// <summary>
    /// The lethal check runs before base.TakeHit, so CurrentHealth still holds the health before
    /// the hit, and isAlive keeps a second death effect from spawning. The effect faces along the
    /// hit direction and is destroyed after its start lifetime.
    /// </summary>
    public override void TakeHit(float _damage, Vector3 _hitPoint, Vector3 _hitDirection)
    {
        if (_damage >= CurrentHealth && isAlive)
        {
            if (OnDeathStatic != null)
            {
                OnDeathStatic();
            }

            Destroy(Instantiate(deathEffect.gameObject, _hitPoint, Quaternion.FromToRotation(Vector3.forward, _hitDirection)), deathEffect.main.startLifetimeMultiplier);
        }

        base.TakeHit(_damage, _hitPoint, _hitDirection);
    }

    void OnTargetDeath()
    {
        hasTarget = false;
        currentState = EnemyState.Idle;
    }

    /// <summary>
    /// The agent is disabled so that moving the transform directly does not fight the NavMeshAgent.
    /// </summary>
    IEnumerator Attack()
    {
        currentState = EnemyState.Attacking;
        pathfinder.enabled = false;

        Vector3 originalPosition = transform.position;
        Vector3 dirToTarget = (target.position - transform.position).normalized;
        // The lunge ends one of the enemy's own radii short of the target's centre.
        Vector3 attackPosition = target.position - dirToTarget * (myCollisionRadius);

        float attackSpeed = 3;
        float percent = 0;

        for (int i = 0; i < skinMaterial.Length; i++)
        {
            skinMaterial[i].color = Color.red;
        }

        bool hasAppliedDamage = false;

        while (percent <= 1)
        {
            // A lunge stops where it is when the enemy dies, so it neither hurts nor wakes the agent.
            if (!isAlive)
            {
                yield break;
            }

            // Damage is applied exactly once, at the first frame where percent reaches 0.5, the
            // peak of the lunge.
            if (percent >= .5f && !hasAppliedDamage)
            {
                hasAppliedDamage = true;
                targetEntity.TakeDamage(damage.GetValue());
            }

            percent += Time.deltaTime * attackSpeed;
            // 4(p − p²) is 0 at p=0, 1 at p=0.5 and 0 again at p=1, so the enemy moves out and
            // back; for example, p=0.25 gives 0.75. With attackSpeed 3 a lunge lasts about 1/3 s.
            // Vector3.Lerp clamps t, so a final step past 1 lands at originalPosition.
            float interpolation = (-Mathf.Pow(percent, 2) + percent) * 4;
            transform.position = Vector3.Lerp(originalPosition, attackPosition, interpolation);

            yield return null;
        }

        for (int i = 0; i < skinMaterial.Length; i++)
        {
            skinMaterial[i].color = originalColor[i];
        }

        // Going back to Chasing lets UpdatePath resume setting destinations.
        currentState = EnemyState.Chasing;
        pathfinder.enabled = true;
    }

    /// <summary>
    /// The coroutine ends once hasTarget turns false. While the enemy is Attacking or Idle, it only
    /// waits.
    /// </summary>
    IEnumerator UpdatePath()
    {
        while (hasTarget)
        {
            if (currentState == EnemyState.Chasing)
            {
                Vector3 dirToTarget = (target.position - transform.position).normalized;
                // The destination sits short of the target by both radii plus half the threshold,
                // so the agent stops inside attack range. For example, 0.5 + 0.5 + 0.25 gives a
                // 1.25 unit stop, under the 1.5 reach.
                Vector3 targetPosition = target.position - dirToTarget * (myCollisionRadius + targetCollisionRadius + attackDistanceThreshold / 2);
                if (isAlive)
                {
                    pathfinder.SetDestination(targetPosition);
                }
            }

            yield return new WaitForSeconds(pathRefreshRate);
        }
    }

    /// <summary>
    /// base.Die is not called here; Fade calls it after the fade finishes. Setting isAlive to false
    /// stops Update, any running Attack and further path updates.
    /// </summary>
    public override void Die()
    {
        isAlive = false;
        pathfinder.enabled = false;
        rb.isKinematic = true;
        bodyCollider.enabled = false;
        meleeCollider.enabled = false;
        animator.SetTrigger("Dead");

        AnimatorStateInfo animatorState = animator.GetCurrentAnimatorStateInfo(0);
        AnimatorClipInfo[] animatorClipInfo = animator.GetCurrentAnimatorClipInfo(0);
        // Fade waits for this time; for example, a 2 s clip at normalizedTime 0.25 gives 0.5 s. A
        // looping clip counts its cycles in normalizedTime, so the wait is at most one clip length.
        lifetime = animatorClipInfo[0].clip.length * Mathf.Clamp01(animatorState.normalizedTime);

        StartCoroutine(Fade());
    }

    private void OnDestroy()
    {
        if (targetEntity != null)
        {
            targetEntity.onDeath -= OnTargetDeath;
        }
    }

    /// <summary>
    /// After waiting lifetime seconds, this lerps the material to Color.clear over fadetime
    /// seconds. For example, fadetime 2 gives a fadeSpeed of 0.5 per second.
    /// </summary>
    IEnumerator Fade()
    {
        yield return new WaitForSeconds(lifetime);

        float percent = 0;
        float fadeSpeed = 1 / fadetime;
        Material mat = GetComponentsInChildren<Renderer>()[1].material;
        Color initialColour = mat.color;
        Debug.Log("color: " + initialColour);

        while (percent < 1)
        {
            percent += Time.deltaTime * fadeSpeed;
            mat.color = Color.Lerp(initialColour, Color.clear, percent);
            Debug.Log("percent: " + percent);
            yield return null;
        }

        base.Die();
    }
}
