/*
 * Attachment item asset, made from the Inventory/Attachment menu, that holds its type, an unlocked
 * flag and the model prefab.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "New Attachment Item", menuName = "Inventory/Attachment")]
public class AttachmentData : ItemData
{
    [Header("Attachment")]
    [InfoBox("Uses the AttachmentType to parent the attachment to the weapon.")]
    public AttachmentType attachmentType;
    public bool unlocked;

    public GameObject prefabModel;
}
