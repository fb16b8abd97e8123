/*
 * Pins the character's hands to the current weapon's IK targets. Start caches the Animator and the
 * WeaponManager's current weapon and subscribes to onWeaponChanged, so every weapon swap copies
 * the new targets and weights through GetIKInfoFromGun. Unity calls OnAnimatorIK during the IK
 * pass of an Animator layer that has IK Pass enabled; it then sets position and rotation for each
 * hand that has a target. OnDestroy unsubscribes from the manager.
 */
using UnityEngine;

public class IKHandling : MonoBehaviour
{
    Transform LeftHandIKTarget;
    Transform RightHandIKTarget;

    /// <summary>
    /// These are IK weights from 0 to 1, where 1 fully replaces the animated hand pose; each weapon
    /// swap overwrites them.
    /// </summary>
    float LeftHandIKWeight = 1f;
    float RightHandIKWeight = 1f;

    Animator animator;
    Weapon weapon;

    private void Start()
    {
        animator = GetComponent<Animator>();
        // WeaponManager.instance must already exist when Start runs.
        weapon = WeaponManager.instance.CurrentWeapon;
        WeaponManager.instance.onWeaponChanged += ChangeCurrentWeapon;

        if (weapon != null)
        {
            GetIKInfoFromGun();
        }
    }

    void ChangeCurrentWeapon(Weapon _currentWeapon)
    {
        weapon = _currentWeapon;
        // This handler reads _currentWeapon.data, so it expects a weapon on every change.
        Debug.Log("Getting IK info from: " + _currentWeapon.data.name);

        GetIKInfoFromGun();
    }

    void GetIKInfoFromGun()
    {
        // A missing target only logs a warning here.
        if (weapon.LeftHandIKTarget == null)
        {
            Debug.LogWarning("IK Target not setup on " + weapon.name);
        }

        if (weapon.RightHandIKTarget == null)
        {
            Debug.LogWarning("IK Target not setup on " + weapon.name);
        }

        // Copied even when null; OnAnimatorIK then leaves that hand to the animation.
        LeftHandIKTarget = weapon.LeftHandIKTarget;
        RightHandIKTarget = weapon.RightHandIKTarget;

        LeftHandIKWeight = weapon.LeftHandIKWeight;
        RightHandIKWeight = weapon.RightHandIKWeight;
    }

    private void OnAnimatorIK()
    {
        // Until a weapon is set, no IK is applied and both hands follow the animation.
        if (weapon == null)
        {
            return;
        }

        // Left Hand
        if (LeftHandIKTarget != null)
        {
            animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, LeftHandIKWeight);
            animator.SetIKPosition(AvatarIKGoal.LeftHand, LeftHandIKTarget.position);

            animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, LeftHandIKWeight);
            animator.SetIKRotation(AvatarIKGoal.LeftHand, LeftHandIKTarget.rotation);
        }

        // Right Hand
        if (RightHandIKTarget != null)
        {
            animator.SetIKPositionWeight(AvatarIKGoal.RightHand, RightHandIKWeight);
            animator.SetIKPosition(AvatarIKGoal.RightHand, RightHandIKTarget.position);

            animator.SetIKRotationWeight(AvatarIKGoal.RightHand, RightHandIKWeight);
            animator.SetIKRotation(AvatarIKGoal.RightHand, RightHandIKTarget.rotation);
        }
    }

    private void OnDestroy()
    {
        WeaponManager.instance.onWeaponChanged -= ChangeCurrentWeapon;
    }
}
