/*
 * Consumable item asset whose Use heals the GameManager's player by healthGain and then removes
 * this item from the inventory.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Consumable Item", menuName = "Inventory/Consumable")]
public class ConsumableData : ItemData
{
    [Header("Consumable")]
    public int healthGain;

    public override void Use()
    {
        Player player = GameManager.instance.player.gameObject.GetComponent<Player>();

        player.HealDamage(healthGain);
        Debug.Log(name + " consumed!");

        RemoveFromInventory();
    }

}
