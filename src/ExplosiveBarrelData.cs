/*
 * Item asset that configures an explosive barrel: the effect prefab, blast radius, hit and
 * explosion sounds, the layer mask for the overlap check, the push force and a damage range.
 * ExplosiveBarrel multiplies GetDamage by a falloff that drops from 1 at the centre to 0 at the
 * radius.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "New ExplosiveBarrel", menuName = "Barrels/Explosive")]
public class ExplosiveBarrelData : ItemData
{
    [Header("Explosion")]
    public GameObject explosionEffect;
    public float explosionRadius;
    public AudioEvent explosionSound;
    public AudioEvent hitEffectSound;
    public LayerMask collisionMask;

    [BoxGroup("Damage")]
    public DamageType damageType;
    [BoxGroup("Damage")]
    [InfoBox("Damage is based on damageType:\n" +
        "- Random: Random between High and Low.\n" +
        "- High: Using only the High value.\n" +
        "- Low: Using only the Low value.")]
    [MinMaxSlider(0, 200, true)]
    public Vector2 damage;
    public float explosionForce = 1000;
    /// <summary>
    /// Low returns damage.x and High returns damage.y. Random draws a new value between them on
    /// each read. Any other value logs an error and returns -1.
    /// </summary>
    public float GetDamage
    {
        get
        {
            switch (damageType)
            {
                case DamageType.Random:
                    return Random.Range(damage.x, damage.y);
                case DamageType.Low:
                    return damage.x;
                case DamageType.High:
                    return damage.y;
                default:
                    Debug.LogError("[Ammo]: " + damageType + " not used correctly.");
                    return -1;
            }
        }
    }
}
