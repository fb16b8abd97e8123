/*
 * Plays the player's death, footstep and weapon sounds. Awake caches the Player and the
 * WeaponManager before OnEnable subscribes to their death and weapon-sound events. OnDisable
 * removes both handlers. Start takes the AudioSources on the audioSources object by index.
 */
using UnityEngine;

public class PlayerSounds : MonoBehaviour
{
    [HideInInspector] public AudioSource footstepsSource;
    [HideInInspector] public AudioSource deathSource;

    [HideInInspector] public AudioSource weaponSource;
    [HideInInspector] public AudioSource pickupSource;

    public GameObject audioSources;
    public AudioEvent footstepsSound;
    public AudioEvent deathSound;

    Player player;
    WeaponManager weaponManager;

    private void Awake()
    {
        player = GetComponent<Player>();
        weaponManager = WeaponManager.instance;
    }

    private void OnEnable()
    {
        player.onDeath += Death;
        weaponManager.onWeaponSound += OnWeaponSound;
    }

    private void OnDisable()
    {
        player.onDeath -= Death;
        weaponManager.onWeaponSound -= OnWeaponSound;
    }

    void Start()
    {
        // The object needs at least four AudioSources, ordered death, footsteps, weapon and
        // pickup.
        AudioSource[] audioSources = this.audioSources.GetComponents<AudioSource>();
        deathSource = audioSources[0];
        footstepsSource = audioSources[1];
        weaponSource = audioSources[2];
        pickupSource = audioSources[3];
    }

    void Footstep()
    {
        footstepsSound.Play(footstepsSource);
    }

    void Death()
    {
        deathSound.PlayOneShot(deathSource);
    }

    /// <summary>
    /// PlayAtLocation ignores weaponSource and plays at _location. Any value without its own case
    /// falls to PlayOneShot.
    /// </summary>
    void OnWeaponSound(SoundType _soundType, AudioEvent _sound, Vector3 _location)
    {
        switch (_soundType)
        {
            case SoundType.Play:
                _sound.Play(weaponSource);
                break;
            case SoundType.PlayAtLocation:
                _sound.PlayAtLocation(_location);
                break;
            case SoundType.PlayOneShot:
            default:
                _sound.PlayOneShot(weaponSource);
                break;
        }
    }
}
