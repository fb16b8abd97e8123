/*
 * Flashlight attachment: each toggle also switches its required Light to match.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class Flashlight : Attachment
{
    public override void ToggleAttachment()
    {
        base.ToggleAttachment();
        GetComponent<Light>().enabled = IsEnabled;
    }
}
