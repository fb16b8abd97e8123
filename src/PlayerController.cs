/*
 * Moves the player's Rigidbody at the velocity last passed to Move, applying it each physics step
 * with MovePosition. LookAt turns the player toward a point at its own height. A MenuManager pause
 * event stops both, and movement also stops on GameManager's game over.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class PlayerController : MonoBehaviour
{
    Vector3 velocity;
    Rigidbody myRigidbody;
    bool isPaused = false;

    private void OnEnable()
    {
        MenuManager.instance.onPauseMenu += OnPauseMenu;
    }

    private void OnDisable()
    {
        MenuManager.instance.onPauseMenu -= OnPauseMenu;
    }

    void Start()
    {
        myRigidbody = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        if (GameManager.instance.gameOver || isPaused)
        {
            return;
        }
        // The velocity is in units per second. For example, 5 units per second with a 0.02 s step
        // moves 0.1 units.
        myRigidbody.MovePosition(myRigidbody.position + velocity * Time.fixedDeltaTime);
    }

    public void Move(Vector3 _velocity)
    {
        velocity = _velocity;
    }

    public void LookAt(Vector3 _lookPoint)
    {
        if (isPaused)
        {
            return;
        }

        // Keeping the player's own y limits the turn to yaw, so the body never tilts.
        Vector3 heightCorrectedPoint = new Vector3(_lookPoint.x, transform.position.y, _lookPoint.z);
        transform.LookAt(heightCorrectedPoint);
    }

    private void OnPauseMenu(bool _isPaused)
    {
        this.isPaused = _isPaused;
    }
}
