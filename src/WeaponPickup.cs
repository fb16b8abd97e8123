using UnityEngine;

/// <summary>
/// A weapon lying in the world; the player picks it up by coming within its data's pickupRadius.
/// </summary>
[RequireComponent(typeof(Weapon))]
public class WeaponPickup : MonoBehaviour
{
    public int ammoAmount;

    Weapon weapon;

    void Start()
    {
        weapon = GetComponent<Weapon>();
    }

    void Update()
    {
        Transform player = GameManager.instance.player.transform;

        if (weapon.data.pickupable && Vector3.Distance(transform.position, player.position) <= weapon.data.pickupRadius)
        {
            // A refused pickup (ammo already full) leaves the weapon lying.
            if (WeaponManager.instance.PickupWeapon(weapon, ammoAmount))
            {
                weapon.data.pickupSound.PlayOneShot(player.GetComponent<PlayerSounds>().pickupSource);
                Destroy(gameObject);
            }
        }
    }
}
