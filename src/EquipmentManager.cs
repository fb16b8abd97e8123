/*
 * Keeps one equipped item per slot and moves that item's armor and damage modifiers onto the
 * current player's stats. Equipping into a filled slot first removes the old item's modifiers, so
 * two items in one slot never stack.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One item per slot; the equipped item's modifiers sit on the player's armor and damage.
/// </summary>
public class EquipmentManager : MonoBehaviour
{
    public static EquipmentManager instance;

    Dictionary<EquipmentSlot, EquipmentData> currentEquipment = new Dictionary<EquipmentSlot, EquipmentData>();

    private void Awake()
    {
        instance = this;
    }

    public void Equip(EquipmentData _item)
    {
        Player player = GameManager.instance.player;
        EquipmentData oldItem;

        if (currentEquipment.TryGetValue(_item.equipSlot, out oldItem))
        {
            player.armor.RemoveModifier(oldItem.armorModifier);
            player.damage.RemoveModifier(oldItem.damageModifier);
        }

        // Equipping the same item again removes and re-adds its modifiers, leaving the totals
        // unchanged.
        currentEquipment[_item.equipSlot] = _item;
        player.armor.AddModifier(_item.armorModifier);
        player.damage.AddModifier(_item.damageModifier);
        Debug.Log(_item.name + " equipped in " + _item.equipSlot);
    }
}
