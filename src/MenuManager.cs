/*
 * Each press of the Pause key flips the paused state, logs it and sends the new value to
 * onPauseMenu listeners; Scene.Build subscribes to mirror it.
 */
using UnityEngine;

/// <summary>
/// The Pause key toggles the pause and tells the listeners.
/// </summary>
public class MenuManager : MonoBehaviour
{
    public static MenuManager instance;

    public delegate void OnPauseMenu(bool _isPaused);
    public event OnPauseMenu onPauseMenu;

    /// <summary>
    /// Starts false, so the first press pauses.
    /// </summary>
    bool isPaused;

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        if (Input.GetKeyDown(HotkeysManager.instance.Key("Pause")))
        {
            isPaused = !isPaused;
            Debug.Log(isPaused ? "Game paused" : "Game resumed");

            if (onPauseMenu != null)
            {
                onPauseMenu(isPaused);
            }
        }
    }
}
