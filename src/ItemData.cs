using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "New Item", menuName = "Inventory/Item")]
public class ItemData : ScriptableObject
{
    [Header("Debug")]
    public bool      devMode;
    public string    description; //the description of an item
    public Sprite    icon;
    public bool      isDefaultItem = false;
    public bool      stackable     = false;             //whether or not an item is stackable
    public bool      pickupable    = false;

    [Header("Item")]
    public new string name         = "New Item";        //the name of an item
    public bool       showInInventory  = true;

    [HideInInspector]
    public int  stack       = 1;              //how many items are stacked
    [ShowIf("stackable", true)]
    public int  stackMaxSize    = 64;
    public string itemMask = "Item";
    [ShowIf("pickupable", true)]
    [Range(0f, 50f)]
    public float pickupRadius = 0.5f;

    /// <summary>
    /// Base action only logs; subclasses override it for real behaviour.
    /// </summary>
    public virtual void Use()
    {
        Debug.Log("Using " + name);
    }

    public void RemoveFromInventory()
    {
        // Needs the InventoryManager singleton to exist before this is called.
        InventoryManager.instance.Remove(this);
    }
}
