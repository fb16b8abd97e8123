/*
 * Holds the current player and watches for its death. onDeath sets gameOver; while gameOver is
 * set, the Respawn key instantiates a fresh player from the prefab, hooks its death, clears
 * gameOver and raises onPlayerRespawned with the new transform.
 */
using UnityEngine;

/// <summary>
/// Ends the game when the player dies; the Respawn key brings a new player where the prefab stands.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public Player player;
    public GameObject playerPrefab;
    public bool gameOver;

    public delegate void OnPlayerRespawned(Transform _player);
    public event OnPlayerRespawned onPlayerRespawned;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // player must already be assigned when Start runs; later players are hooked in Update.
        player.onDeath += OnPlayerDeath;
    }

    private void Update()
    {
        if (gameOver && Input.GetKeyDown(HotkeysManager.instance.Key("Respawn")))
        {
            // The new player spawns where the prefab stands, not where the old one died.
            player = Instantiate(playerPrefab, playerPrefab.transform.position, playerPrefab.transform.rotation).GetComponent<Player>();
            player.name = "Player";
            player.onDeath += OnPlayerDeath;
            gameOver = false;
            Debug.Log("Player respawned");

            if (onPlayerRespawned != null)
            {
                onPlayerRespawned(player.transform);
            }
        }
    }

    private void OnPlayerDeath()
    {
        gameOver = true;
        Debug.Log("Game over");
    }
}
