/*
 * A ScriptableObject asset, made from the Inventory/Ammo menu, that holds one ammo type's
 * settings: prefabs, damage and speed ranges, hit force, explosion radius, trail colour, sounds
 * and projectile lifetime values. The GetDamage and GetSpeed properties each pick one number out
 * of their range according to the chosen mode. In Random mode every read draws a new value, so a
 * caller that needs the same number twice should store it.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "New Ammo Item", menuName = "Inventory/Ammo")]
public class AmmoData : ItemData
{
    [Header("Ammo")]
    public AmmoType ammoType;
    public bool unlocked;
    public float range;
    public LayerMask collisionMask;

    [Header("Editor")]
    public Color GizmoExplosionRadiusColor;

    [BoxGroup("Prefabs")]
    public GameObject prefab;
    [BoxGroup("Prefabs")]
    public GameObject prefabAmmoContainer;
    [BoxGroup("Prefabs")]
    [InfoBox("NOTE: Hit effect should destroy itself")]
    public GameObject hitEffectPrefab;

    [BoxGroup("Damage")]
    public DamageType damageType;
    [BoxGroup("Damage")]
    [InfoBox("Damage is based on damageType:\n" +
        "- Random: Random between High and Low.\n" +
        "- High: Using only the High value.\n" +
        "- Low: Using only the Low value.")]
    [MinMaxSlider(0, 200, true)]
    public Vector2 damage;

    [BoxGroup("Speed")]
    public SpeedType speedType;
    [BoxGroup("Speed")]
    [InfoBox("Can be overwritten by the weapon muzzle velocity.\n" +
        "- Usable when shooting charged projectiles that increases its speed depending how long the player presses the button (Min and Max).")]
    [MinMaxSlider(0, 500, true)]
    public Vector2 speed;

    [BoxGroup("Rigidbody effects")]
    public float hitForce;
    [BoxGroup("Rigidbody effects")]
    [InfoBox("A value above 0 makes this an explosive projectile, otherwise it's single target only.")]
    public float explosionRadius;

    [BoxGroup("Shell")]
    public GameObject shellPrefab;

    [BoxGroup("Trails")]
    public bool useTrailEffect = true;
    [BoxGroup("Trails")]
    [ShowIf("useTrailEffect", true)]
    public Color trailColor;

    [BoxGroup("Audio")]
    public AudioEvent hitSound;
    [BoxGroup("Audio")]
    [InfoBox("Sound if shooting the ammo box")]
    public AudioEvent hitContainerSound;
    [BoxGroup("Audio")]
    public AudioEvent shellDropSound;
    [BoxGroup("Audio")]
    public AudioEvent pickupSound;
    [BoxGroup("Audio")]
    public AudioEvent pickupFailedSound;

    public bool affectedByGravity = true;
    public float lifetime = 5f;
    public float skinWidth = .1f;
    public float delay = 3f;

    /// <summary>
    /// For example, with damage (10, 30): Low returns 10, High returns 30, and Random returns a new
    /// float from 10 to 30 on each read.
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
                // Any enum value without a case logs an error and returns -1, so a negative damage
                // comes from a misconfigured asset.
                default:
                    Debug.LogError("[Ammo]: " + damageType + " not used correctly.");
                    return -1;
            }
        }
    }

    /// <summary>
    /// For example, with speed (50, 200): Low returns 50, High returns 200, and Random returns a
    /// new float between them on each read.
    /// </summary>
    public float GetSpeed
    {
        get
        {
            switch (speedType)
            {
                // Charge ignores the speed range and always returns 1.
                case SpeedType.Charge:
                    return 1;
                case SpeedType.Random:
                    return Random.Range(speed.x, speed.y);
                case SpeedType.Low:
                    return speed.x;
                case SpeedType.High:
                    return speed.y;
                default:
                    Debug.LogError("[Ammo]: " + speedType + " not used correctly.");
                    return -1;
            }
        }
    }
}
