/*
 * Equipment item asset that holds a slot, armor and damage modifiers, a mesh and covered
 * blend-shape regions. Use runs base.Use, equips the item through EquipmentManager, then removes
 * it from the inventory.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Equipment Item", menuName = "Inventory/Equipment")]
public class EquipmentData : ItemData
{
    [Header("Equipment")]
    public EquipmentSlot equipSlot;
    public int armorModifier;
    public int damageModifier;

    public SkinnedMeshRenderer mesh;
    public MeshBlendShape[] coveredMeshRegions;

    public override void Use()
    {
        base.Use();

        // Equip the item
        EquipmentManager.instance.Equip(this);

        //Remove it from the inventory
        RemoveFromInventory();
    }
}
