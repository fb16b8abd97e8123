/*
 * Holds a weapon's settings as inspector fields: its WeaponData, mount transforms, effect
 * components, attachment references, and hand IK targets with their weights. It declares no
 * methods, so any code that reads or changes these fields, including IsReloading and WeaponState,
 * does so from outside.
 */
using UnityEngine;

/// <summary>
/// A weapon's mounts, effects and attachments; the rules live in its WeaponData and in WeaponManager.
/// </summary>
public class Weapon : MonoBehaviour
{
    public WeaponData data;
    public bool interruptReload;

    public bool IsReloading { get; set; }
    public WeaponState WeaponState { get; set; }

    [Header("Mounts")]
    public Transform firePointTransform;
    public Transform shellEjectionTransform;
    public Transform muzzleFlashTransform;
    public Transform muzzleFlashLightTransform;
    public Transform muzzleFlashAreaLightTransform;
    public Transform flashlightTransform;
    public Transform laserSightTransform;
    public Transform silencerTransform;

    [Header("Effects")]
    public LineRenderer[] fireLines;
    public ParticleSystem muzzleFlash;
    public Light muzzleFlashLight;
    public Light muzzleFlashAreaLight;

    [Header("Attachments")]
    public Flashlight attachmentFlashlight;
    public LaserSight attachmentLaserSight;
    public Silencer attachmentSilencer;

    [Header("IK")]
    public Transform LeftHandIKTarget;
    public Transform RightHandIKTarget;
    public float LeftHandIKWeight = 1f;
    public float RightHandIKWeight = 1f;
}
