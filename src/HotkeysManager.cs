/*
 * Maps action names to keys in one fixed table that other components read through Key. For
 * example, Key("Pause") gives Escape. An unknown name logs a warning and returns KeyCode.None
 * rather than throwing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One table of the keys by name.
/// </summary>
public class HotkeysManager : MonoBehaviour
{
    public static HotkeysManager instance;

    /// <summary>
    /// Shoot is the left mouse button, and Hotkey1–9 are the number-row keys.
    /// </summary>
    Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
    {
        { "Shoot", KeyCode.Mouse0 },
        { "Reload", KeyCode.R },
        { "Hotkey1", KeyCode.Alpha1 },
        { "Hotkey2", KeyCode.Alpha2 },
        { "Hotkey3", KeyCode.Alpha3 },
        { "Hotkey4", KeyCode.Alpha4 },
        { "Hotkey5", KeyCode.Alpha5 },
        { "Hotkey6", KeyCode.Alpha6 },
        { "Hotkey7", KeyCode.Alpha7 },
        { "Hotkey8", KeyCode.Alpha8 },
        { "Hotkey9", KeyCode.Alpha9 },
        { "ToggleFlashlight", KeyCode.F },
        { "ToggleLaserSight", KeyCode.L },
        { "ToggleSilencer", KeyCode.K },
        { "Pause", KeyCode.Escape },
        { "Respawn", KeyCode.Return },
        { "Dev", KeyCode.BackQuote },
        { "DevKillPlayer", KeyCode.F1 },
        { "DevAutoFire", KeyCode.F2 },
    };

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The lookup is case-sensitive because the dictionary uses the default string comparer.
    /// </summary>
    public KeyCode Key(string _name)
    {
        KeyCode key;
        if (!keys.TryGetValue(_name, out key))
        {
            Debug.LogWarning("No hotkey named " + _name);
            return KeyCode.None;
        }
        return key;
    }
}
