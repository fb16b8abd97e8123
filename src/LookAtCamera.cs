/*
 * Billboard that, after each frame's movement, turns the object so its forward axis points along
 * the line from the main camera to the object.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    private Transform mainCamera;

    private void Start()
    {
        mainCamera = Camera.main.transform;
    }

    private void LateUpdate()
    {
        // Unity's overloaded null check is also true once the camera object has been destroyed.
        if (mainCamera == null)
        {
            return;
        }

        transform.rotation = Quaternion.LookRotation(transform.position - mainCamera.position);
    }
}
