/*
 * Toggles developer mode with the hotkey bound to "Dev" in HotkeysManager and shows or hides
 * scriptsContainer to match, starting from the inspector value of devMode.
 */
using UnityEngine;

public class Dev : MonoBehaviour
{
    public bool     devMode;
    public GameObject scriptsContainer, devUI;

    void Start()
    {
        scriptsContainer.SetActive(devMode);
    }

    void Update()
    {
        if (Input.GetKeyDown(HotkeysManager.instance.Key("Dev")))
        {
            devMode = !devMode;
            scriptsContainer.SetActive(devMode);
        }

    }
}
