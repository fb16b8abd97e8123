/*
 * Switches an attachment on or off and logs its state; subclasses add what becomes visible.
 */
using UnityEngine;

public class Attachment : MonoBehaviour
{
    public AttachmentData data;

    public bool IsEnabled { get; private set; }

    public virtual void ToggleAttachment()
    {
        IsEnabled = !IsEnabled;
        Debug.Log(data.name + (IsEnabled ? " on" : " off"));
    }
}
