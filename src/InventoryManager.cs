/*
 * Holds the shared item list. Remove takes out the first matching item and logs its name whether
 * or not the item was present.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryManager : MonoBehaviour
{
    public static InventoryManager instance;

    public List<ItemData> items = new List<ItemData>();

    private void Awake()
    {
        instance = this;
    }

    public void Remove(ItemData _item)
    {
        items.Remove(_item);
        Debug.Log(_item.name + " removed from the inventory");
    }
}
