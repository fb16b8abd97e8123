using UnityEngine;

/// <summary>
/// Moves with the Horizontal and Vertical axes and aims at the mouse on the plane at gun height.
/// </summary>
[RequireComponent(typeof(PlayerController))]
public class Player : Character
{
    public float moveSpeed = 5f;
    public Transform weaponHolder;
    public Stat armor = new Stat();

    PlayerController controller;

    protected override void Start()
    {
        base.Start();
        controller = GetComponent<PlayerController>();
    }

    void Update()
    {
        Vector3 moveVelocity = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")) * moveSpeed;
        controller.Move(moveVelocity);

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Plane gunPlane = new Plane(Vector3.up, Vector3.up * WeaponManager.instance.GunHeight);
        float rayDistance;

        if (gunPlane.Raycast(ray, out rayDistance))
        {
            Vector3 aimPoint = ray.GetPoint(rayDistance);
            controller.LookAt(aimPoint);
            WeaponManager.instance.Aim(aimPoint);
        }
    }

    public void HealDamage(int _amount)
    {
        CurrentHealth = Mathf.Clamp(CurrentHealth + _amount, 0, maxHealth.GetValue());
        Debug.Log(name + " healed " + _amount + ", health: " + CurrentHealth);
    }

    public override void TakeDamage(float _damage)
    {
        // Armor takes its value off every hit, down to no damage.
        base.TakeDamage(Mathf.Clamp(_damage - armor.GetValue(), 0, _damage));
    }
}
