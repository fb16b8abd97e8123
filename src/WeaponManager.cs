/*
 * Runs the player's weapons through one scene-wide instance. On start and on each player respawn
 * it rebuilds the held weapon objects under the player's weapon holder from the AvailableWeapons
 * prefabs, sets up ammo, effects, fire lines and attachments, and then selects the starting
 * weapon. Each frame, Update reads input for attachment toggles, switching, firing and reloading,
 * and LateUpdate starts an automatic reload when the magazine is empty. Reserve ammo lives on each
 * weapon's data or, with shareAmmoOfSameType, in a pool keyed by ammo type that reloads, pickups
 * and the UI all read. Listeners learn of changes through events, and reload coroutines are
 * tracked so that a switch or an interrupt can stop them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class WeaponManager : SerializedMonoBehaviour
{
    #region Variables

    /// <summary>
    /// Set in Awake to the first manager that wakes; any later copy destroys its own GameObject.
    /// </summary>
    public static WeaponManager instance;

    #region Public

    #region Gamplay Settings

    /// <summary>
    /// When true, scrolling the wheel up moves to a lower slot and scrolling down moves to a higher
    /// one, the reverse of the false case in ScrollToNextWeapon.
    /// </summary>
    [BoxGroup("Gameplay settings")]
    public bool reverseNextWeapon = true;

    /// <summary>
    /// When false, SetupWeapons selects nothing. On the first setup CurrentWeapon then stays null,
    /// and Update and LateUpdate return early every frame.
    /// </summary>
    [BoxGroup("Gameplay settings")]
    public bool startWithStartingWeapon = true;

    /// <summary>
    /// Moves reserve ammo from each weapon's data.Total to the ammoPool entry for its ammo type.
    /// Reloads, pickups, subtraction, the empty check and the UI all branch on this flag, so
    /// weapons with the same ammo type draw from one reserve.
    /// </summary>
    [BoxGroup("Gameplay settings")]
    public bool shareAmmoOfSameType = false;

    /// <summary>
    /// Passed to WeaponData.SetupAmmo for every created weapon, whichever ammo mode is active.
    /// </summary>
    [BoxGroup("Gameplay settings")]
    public bool startWithAmmo = true;

    /// <summary>
    /// Lets LateUpdate start a reload on its own once the current magazine reaches zero and there
    /// is reserve ammo or infinite ammo.
    /// </summary>
    [BoxGroup("Gameplay settings")]
    public bool autoReload = true;

    [BoxGroup("Gameplay settings")]
    public bool autoSwitching = true;

    /// <summary>
    /// Passed to WeaponData.ReloadAmmo in the per-weapon mode. In the shared-pool mode it empties
    /// the magazine first, so each reload costs a full magazine from the pool.
    /// </summary>
    [BoxGroup("Gameplay settings")]
    public bool dropMagazineWhenReloading = false;

    [BoxGroup("Gameplay settings")]
    public bool fastSwitching = false;

    /// <summary>
    /// Raised by SelectWeapon with the weapon instance that was just activated.
    /// </summary>
    public delegate void OnWeaponChanged(Weapon newCurrentWeapon);
    public event OnWeaponChanged onWeaponChanged;

    /// <summary>
    /// Raised only through UpdateAmmoUI. The last two arguments are -1 for infinite-ammo weapons
    /// and are the pool values in the shared mode.
    /// </summary>
    public delegate void OnAmmoChanged(int newAmmoInBurst, int newAmmoInMagazine, int newAmmoCurrentTotal, int newAmmoMax);
    public event OnAmmoChanged onAmmoChanged;

    /// <summary>
    /// Every sound this class sends passes Vector3.zero as the location, so listeners get no
    /// position from here.
    /// </summary>
    public delegate void OnWeaponSound(SoundType _soundType, AudioEvent _sound, Vector3 _location);
    public event OnWeaponSound onWeaponSound;

    /// <summary>
    /// Raised with false when a reload animation starts and with true from StopReloading when a
    /// reload is cut short.
    /// </summary>
    public delegate void OnWeaponReload(float _reloadTime, bool _stopReloading);
    public event OnWeaponReload onWeaponReload;

    public delegate void OnStopWeaponReload();
    public event OnStopWeaponReload onStopWeaponReload;

    /// <summary>
    /// The state stored on CurrentWeapon is written only inside the listener checks. With no
    /// subscriber, Fire, OnTriggerRelease and AnimateReloading leave WeaponState unchanged.
    /// </summary>
    public delegate void OnWeaponState(WeaponState _newWeaponState);
    public event OnWeaponState onWeaponState;
    #endregion

    #region Weapons

    /// <summary>
    /// Prefab entries whose list index is the weapon slot. CreateWeapons instantiates them in this
    /// order, so index i here is also child i of weaponHolder. Their data objects carry the
    /// unlocked flags that pickups, DropWeapon and the quit reset change.
    /// </summary>
    [BoxGroup("Weapons")]
    [InfoBox("The order of weapons is bound to the hotkeys (1-9).")]
    [SerializeField] private List<Weapon> availableWeapons;
    public List<Weapon> AvailableWeapons { get { return availableWeapons; } }

    // List of weapons on the player
    private List<GameObject> weapons = new List<GameObject>();
    /// <summary>
    /// The instantiated weapon objects. SetupWeapons empties and refills this list on every
    /// respawn; the other setup passes loop over it.
    /// </summary>
    public List<GameObject> Weapons
    {
        get { return weapons; }
        set { weapons = value; }
    }

    // Stating weapon
    private Weapon startingWeapon;
    /// <summary>
    /// Holds the instance found by GetStartingWeapon, or null when none qualified. SetupWeapons
    /// selects it only when it is not null.
    /// </summary>
    public Weapon StartingWeapon
    {
        get { return startingWeapon; }
        private set { startingWeapon = value; }
    }

    // Current weapon (holder)
    private Weapon currentWeapon;
    /// <summary>
    /// The active instance under weaponHolder, not the prefab entry from AvailableWeapons. Code
    /// that must map it to a slot matches by data.name.
    /// </summary>
    public Weapon CurrentWeapon
    {
        get { return currentWeapon; }
        private set { currentWeapon = value; }
    }

    /// <summary>
    /// Needs a current weapon; with a null CurrentWeapon this getter throws.
    /// </summary>
    public AmmoType CurrentWeaponAmmoType
    {
        get { return CurrentWeapon.data.ammo.ammoType; }
    }

    /// <summary>
    /// World-space height of the weapon holder, which follows the player transform found at setup.
    /// </summary>
    public float GunHeight
    {
        get { return weaponHolder.position.y; }
    }

    #endregion

    #endregion

    #region Private

    private Player player;
    private Animator playerAnimator;
    private PlayerSounds playerSounds;

    private Transform weaponHolder;

    /// <summary>
    /// Set by the pause menu event. It stops Update after the developer keys and stops LateUpdate
    /// entirely.
    /// </summary>
    private bool isPaused;

    /// <summary>
    /// Slot index shared by scrolling, hotkeys and SelectWeapon. It indexes both AvailableWeapons
    /// and the children of weaponHolder, which line up because of the creation order.
    /// </summary>
    private int selectedWeapon = 0;

    /// <summary>
    /// Single-fire weapons shoot only while this is true. OnTriggerHold clears it after each Fire
    /// call and a trigger release sets it again.
    /// </summary>
    private bool triggerReleasedSinceLastShot = true;
    /// <summary>
    /// Time.time after which the next round may fire. Fire sets it to now plus 60 divided by
    /// roundsPerMinute.
    /// </summary>
    private float nextShotTime;

    /// <summary>
    /// The outer reload coroutine started by Reload. StopReloading stops this one and then forgets
    /// it.
    /// </summary>
    private Coroutine reloadingRoutine;

    /// <summary>
    /// Keeps a spread volley to one hit sound. FireRaycastSpread clears it after the effects delay.
    /// </summary>
    private bool playedHitSound;
    /// <summary>
    /// Stops the empty-click sound from repeating every held frame. Fire clears it again once the
    /// player's weapon audio source has stopped.
    /// </summary>
    private bool playingEmptySound;

    /// <summary>
    /// Filled only in the shared mode and only for ammo types of non-infinite weapons. Looking up a
    /// type with no entry throws, so every pool read here is guarded by shareAmmoOfSameType and,
    /// where needed, by the infinite check. Entries are replaced with new AmmoPool values rather
    /// than edited.
    /// </summary>
    private Dictionary<AmmoType, AmmoPool> ammoPool = new Dictionary<AmmoType, AmmoPool>();

    // Charge mechanics
    private float chargeSpeed;
    private bool canceledAttack;
    private float currentLaunchForce = 0f;
    private float chargeLevel;

    // Developer
    private const float devFireDelay = 1f;
    /// <summary>
    /// While true, DevDebug starts a DevDebugWeapons coroutine each frame.
    /// </summary>
    private bool devDebugWeapons = false;
    private bool devAutoFire = false;
    private Coroutine devFireRoutine;

    #endregion

    #endregion

    /// <summary>
    /// A duplicate manager destroys itself before subscribing to anything. The first manager hooks
    /// the respawn event and then runs the first setup at once against the object named Player.
    /// GameManager.instance must already exist when this runs.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        GameManager.instance.onPlayerRespawned += ResetPlayerWeapons;
        ResetPlayerWeapons(GameObject.Find("Player").transform);
    }

    /// <summary>
    /// Paired with OnDisable so that a disabled manager does not keep receiving pause changes.
    /// MenuManager.instance must exist at both points.
    /// </summary>
    private void OnEnable()
    {
        MenuManager.instance.onPauseMenu += OnPauseMenu;
    }

    private void OnDisable()
    {
        MenuManager.instance.onPauseMenu -= OnPauseMenu;
    }

    /// <summary>
    /// The developer keys are read before the game-over and pause checks, so they still work in
    /// those states. The attachment toggles and weapon switching are handled before the fire and
    /// reload input, so a switch made this frame applies before shooting.
    /// </summary>
    private void Update()
    {
        DevDebug();

        if (GameManager.instance.gameOver || isPaused)
            return;

        if (CurrentWeapon == null)
        {
            Debug.Log("No current weapon, waiting...");
            return;
        }

        ConsoleProDebug.Watch("CurrentWeapon interrupt reload", CurrentWeapon.interruptReload.ToString());

        CheckForAttachmentInputs();
        FindWeapon();

        // While reloading, input goes only to the interrupt check, so shooting and the Reload key
        // are ignored until the reload ends; a trigger released meanwhile still counts.
        if (CurrentWeapon.IsReloading)
        {
            CheckForInteruptReload(CurrentWeapon);
            triggerReleasedSinceLastShot |= Input.GetKeyUp(HotkeysManager.instance.Key("Shoot"));
            return;
        }

        Shoot();
    }

    /// <summary>
    /// Runs after Update has handled input, so a magazine emptied by this frame's shot starts its
    /// reload in the same frame. Reload itself rechecks IsReloading and whether the weapon is the
    /// current one.
    /// </summary>
    private void LateUpdate()
    {
        if (GameManager.instance.gameOver || isPaused)
            return;

        if (CurrentWeapon == null)
        {
            Debug.Log("LateUpdate - No current weapon, waiting...");
            return;
        }

        bool hasAmmo;
        // An infinite-ammo weapon may have no pool entry, and needs none.
        if (shareAmmoOfSameType && !CurrentWeapon.data.infiniteAmmo)
        {
            hasAmmo = ammoPool[CurrentWeaponAmmoType].total > 0;
        }
        else
        {
            hasAmmo = CurrentWeapon.data.Total > 0;
        }

        if (autoReload)
        {
            if (!CurrentWeapon.IsReloading && CurrentWeapon.data.Magazine == 0)
            {
                if (hasAmmo || CurrentWeapon.data.infiniteAmmo)
                {
                    Reload(CurrentWeapon);
                }
            }
        }
    }

    /// <summary>
    /// Handler for the pause menu event; it only stores the flag that Update and LateUpdate read.
    /// </summary>
    private void OnPauseMenu(bool _isPaused)
    {
        isPaused = _isPaused;
    }

    /// <summary>
    /// Caches the player components before SetupWeapons runs, because the setup reads weaponHolder
    /// and playerAnimator. It runs on every respawn with the new player transform.
    /// </summary>
    private void ResetPlayerWeapons(Transform _player)
    {
        player = _player.GetComponent<Player>();
        playerAnimator = player.GetComponent<Animator>();
        playerSounds = player.GetComponent<PlayerSounds>();
        weaponHolder = player.weaponHolder;

        StartCoroutine(SetupWeapons());
    }
    
    /// <summary>
    /// Only weapons with shooting effects get fire lines; raycasts for the others skip every
    /// fire-line access.
    /// </summary>
    private void SetupFireLines()
    {
        Debug.Log("SetupFireLines...");
        foreach (GameObject weaponObject in Weapons)
        {
            if (weaponObject.GetComponent<Weapon>().data.hasShootingEffects)
                SetupFireLine(weaponObject);
        }
        Debug.Log("SetupFireLines complete!");
    }

    private void SetupFireLine(GameObject _weapon)
    {
        Weapon weapon = _weapon.GetComponent<Weapon>();
        // At least one line renderer is made. A spreadPelletCount of 0 or 1 gives 1 line and a
        // count of 8 gives 8, one for each pellet index that FireRaycastSpread uses.
        int spreadPelletCount = weapon.data.spreadPelletCount > 1 ? weapon.data.spreadPelletCount : 1;
        Debug.Log(weapon.data.name + " spreadPelletCount set to: " + spreadPelletCount);
        weapon.fireLines = new LineRenderer[spreadPelletCount];
        for (int i = 0; i < spreadPelletCount; i++)
        {
            // Parented to the fire point so that each line's holder moves with the weapon.
            GameObject fireLineObject = Instantiate(weapon.data.prefabFireLine, weapon.firePointTransform.position, weapon.firePointTransform.rotation, weapon.firePointTransform);
            weapon.fireLines[i] = fireLineObject.GetComponent<LineRenderer>();
        }
        Debug.Log(weapon.data.name + " | SetupFireLine length: " + weapon.fireLines.Length);
    }

    #region Weapon Management

    // Called on player respawn or starting a scene (only weaponry that is unlocked is showned!)
    private IEnumerator SetupWeapons()
    {
        ClearWeapons();
        // Destroy takes effect later in the frame. Waiting for the end of the frame lets the old
        // children leave weaponHolder first, keeping the new child indices aligned with
        // AvailableWeapons slots.
        yield return new WaitForEndOfFrame();
        CreateWeapons();

        // Set the the current weapon to the starting weapon, if not set it to the first weapon
        if (startWithStartingWeapon)
        {
            // GetStartingWeapon returns an instance from Weapons, not a prefab entry, or null.
            Weapon weaponPrefab = GetStartingWeapon();
            SetStartingWeapon(weaponPrefab);
            playerAnimator.SetBool("HasWeapon", true);
        }
        else
        {
            Debug.Log("Player started with no weapon.");
            playerAnimator.SetBool("HasWeapon", false);
        }
        
        // Ammo is set up before any selection because SelectWeapon calls UpdateAmmoUI, which reads
        // the pool in the shared mode.
        SetupAmmo();
        SetupShootingEffects();
        SetupFireLines();
        SetupAttachments();

        // Selection happens after the effect and attachment setup, so the activated weapon already
        // has its lights, lines and attachments.
        if (startWithStartingWeapon && StartingWeapon != null)
        {
            SelectWeapon(StartingWeapon);
            Debug.Log("Player started with starting weapon: " + StartingWeapon.data.name);
            playerAnimator.SetBool("HasWeapon", true);
        }
    }

    /// <summary>
    /// Collects the created instances whose data is flagged startingWeapon. A result is returned
    /// only when exactly one is flagged and it is unlocked. With two flagged, each one logs an
    /// error and null is returned. With none flagged the loop has nothing to visit, and null is
    /// returned without a log.
    /// </summary>
    private Weapon GetStartingWeapon()
    {
        Debug.Log("Checking if starting weapon is available...");

        List<GameObject> unlockedWeapons = new List<GameObject>();

        Debug.Log("weapon count: " + Weapons.Count);
        foreach (GameObject weaponObject in Weapons)
        {
            Debug.Log("weaponObject: " + weaponObject.name);
            if (weaponObject.GetComponent<Weapon>().data.startingWeapon)
            {
                unlockedWeapons.Add(weaponObject);
            }
        }

        foreach (GameObject weapon in unlockedWeapons)
        {
            Weapon unlockedWeapon = weapon.GetComponent<Weapon>();

            if (unlockedWeapons.Count > 1)
            {
                Debug.LogError("You have more than one starting weapon:\n" + unlockedWeapon.data.name);
                continue;
            }
            else if (unlockedWeapons.Count == 0)
            {
                Debug.LogError("No starting weapon set!");
                continue;
            }
            else if (unlockedWeapons.Count == 1)
            {
                if (!unlockedWeapon.data.unlocked)
                {
                    Debug.LogError("Starting weapon is not unlocked, set unlocked to true: " + unlockedWeapon.data.name);
                    continue;
                }
                else
                {
                    Debug.Log("Starting weapon found: " + unlockedWeapon.data.name);
                    return unlockedWeapon;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Stores the value even when it is null, after logging an error, so StartingWeapon always
    /// reflects the latest lookup.
    /// </summary>
    private void SetStartingWeapon(Weapon _weapon)
    {
        Debug.Log("Setting starting weapon...");
        if (_weapon == null)
        {
            Debug.LogError("Starting weapon is null");
        }
        StartingWeapon = _weapon;
        if (StartingWeapon != null)
            Debug.Log("Starting weapon set: " + StartingWeapon.data.name);
    }

    /// <summary>
    /// Destroys every child of weaponHolder, whatever it is, and empties the Weapons list. The
    /// destruction itself happens later in the frame.
    /// </summary>
    private void ClearWeapons()
    {
        Debug.Log("Clearing weapons...");
        foreach (Transform weapon in weaponHolder)
        {
            Debug.Log("Clearing weapon: " + weapon.name);
            Destroy(weapon.gameObject);
        }
        Weapons.Clear();
        Debug.Log("Clearing weapons complete!");
    }

    /// <summary>
    /// Creation follows the AvailableWeapons order, which fixes each weapon's slot and child index.
    /// </summary>
    private void CreateWeapons()
    {
        Debug.Log("Creating weapons from prefabs...");
        foreach (Weapon weapon in AvailableWeapons)
        {
            CreateWeapon(weapon);
        }
        Debug.Log("Weapons created!");
    }

    /// <summary>
    /// Instantiates data.prefab rather than the Weapon entry itself, under the holder. Colliders
    /// are turned off, the body is made kinematic and the pickup script is disabled, so a held
    /// weapon is not simulated or picked up again. The prefab root must carry a Rigidbody and a
    /// WeaponPickup, or the lines below throw.
    /// </summary>
    private void CreateWeapon(Weapon _weaponPrefab)
    {
        GameObject weaponObject = Instantiate(_weaponPrefab.data.prefab, weaponHolder.position, weaponHolder.rotation, weaponHolder);
        Collider[] weaponColliders = weaponObject.GetComponentsInChildren<Collider>();
        Rigidbody weaponRb = weaponObject.GetComponent<Rigidbody>();
        WeaponPickup weaponPickup = weaponObject.GetComponent<WeaponPickup>();

        foreach (Collider collider in weaponColliders)
        {
            collider.enabled = false;
        }
        // The object takes its data name, the same name that the weapon lookups in this class
        // match on.
        weaponObject.name = _weaponPrefab.data.name;
        weaponRb.isKinematic = true;
        weaponPickup.enabled = false;

        // Moves the weapon and all its children to the layer from its data.
        Utilities.SetLayerRecursively(weaponObject, _weaponPrefab.data.weaponMask);

        Weapons.Add(weaponObject);

        Debug.Log("Weapon created: " + weaponObject.name);
    }

    /// <summary>
    /// Both modes call SetupAmmo on every weapon's data. The shared mode then builds the pool from
    /// the values that call produced.
    /// </summary>
    private void SetupAmmo()
    {
        if (shareAmmoOfSameType)
        {
            Debug.Log("Setting up ammo: All weapons are using from the ammo pool");
            foreach (GameObject weaponObject in Weapons)
            {
                weaponObject.GetComponent<Weapon>().data.SetupAmmo(startWithAmmo);
            }
            // Set up the ammo pool
            SetupAmmoPool();
        }
        else
        {
            Debug.Log("Setting up ammo: Each weapon tracks its own ammo");
            foreach (GameObject weaponObject in Weapons)
            {
                weaponObject.GetComponent<Weapon>().data.SetupAmmo(startWithAmmo);
            }
        }
    }

    /// <summary>
    /// The first weapon of an ammo type seeds the entry with its Total and Max. Each later weapon
    /// of that type raises total and max to the larger of the two, then clamps total to max. For
    /// example, Total 30 and Max 90, followed by Total 60 and Max 120, gives a pool of 60 and 120.
    /// The dictionary is not cleared, so on a respawn the existing entries join the same larger-of
    /// merge.
    /// </summary>
    private void SetupAmmoPool()
    {
        foreach (GameObject weaponObject in Weapons)
        {
            Weapon weapon = weaponObject.GetComponent<Weapon>();
            if (!weapon.data.infiniteAmmo)
            {
                if (!ammoPool.ContainsKey(weapon.data.ammo.ammoType))
                {
                    ammoPool.Add(weapon.data.ammo.ammoType, new AmmoPool(weapon.data.Total, weapon.data.Max));
                    Debug.Log("Using existing ammo in ammo pool:\n" + weapon.data.name +
                        " | AmmoType: " + weapon.data.ammo.ammoType + "\nBurst: " + weapon.data.Burst +
                        " | Magazine: " + weapon.data.Magazine + " | Total: " + weapon.data.Total +
                        " | Max: " + weapon.data.Max);
                }
                else
                {
                    int ammoTotal = weapon.data.Total > ammoPool[weapon.data.ammo.ammoType].total ? weapon.data.Total : ammoPool[weapon.data.ammo.ammoType].total;
                    int ammoMax = weapon.data.Max > ammoPool[weapon.data.ammo.ammoType].max ? weapon.data.Max : ammoPool[weapon.data.ammo.ammoType].max;
                    Debug.Log("Using existing ammo in ammo pool:\n" + weapon.data.name +
                        " | AmmoType: " + weapon.data.ammo.ammoType + "\nBurst: " + weapon.data.Burst +
                        " | Magazine: " + weapon.data.Magazine + " | Total: " + ammoTotal +
                        " | Max: " + ammoMax);

                    ammoTotal = Mathf.Clamp(ammoTotal, 0, ammoMax);
                    ammoPool[weapon.data.ammo.ammoType] = new AmmoPool(ammoTotal, ammoMax);
                }
            }
        }
    }

    /// <summary>
    /// Finds the prefab entry by data name, unlocks it if needed and adds the ammo. It returns true
    /// whether or not AddAmmo took any rounds. It returns false only when no entry has that name.
    /// </summary>
    public bool PickupWeapon(Weapon _weapon, int _ammoAmount)
    {
        Debug.Log("PickupWeapon - Weapon: " + _weapon.data.name + " | Amount: " + _ammoAmount);
        Weapon weaponByName = GetWeaponByName(_weapon.data.name);
        if (weaponByName != null)
        {
            foreach (Weapon availableWeapon in AvailableWeapons)
            {
                if (availableWeapon == weaponByName)
                {
                    if (!availableWeapon.data.unlocked)
                    {
                        Debug.Log("Weapon " + availableWeapon + " unlocked");
                        availableWeapon.data.unlocked = true;
                        AddAmmo(availableWeapon.data, _ammoAmount);
                        return true;
                    }
                    else
                    {
                        Debug.Log("Weapon " + availableWeapon + " was already unlocked");
                        AddAmmo(availableWeapon.data, _ammoAmount);
                        return true;
                    }
                }
            }
        }
        else
        {
            Debug.LogError("PickupWeapon - weaponByName is null");
        }

        return false;
    }

    /// <summary>
    /// Returns AddAmmo's answer, which is false when the reserve for that weapon or ammo type is
    /// already full.
    /// </summary>
    public bool PickupAmmo(WeaponData _weaponData, int _ammoAmount)
    {
        Debug.Log("PickupAmmo - WeaponData: " + _weaponData + " | Amount: " + _ammoAmount);
        return AddAmmo(_weaponData, _ammoAmount);
    }

    /// <summary>
    /// Infinite-ammo data always reports success and nothing changes. In the shared mode the pool
    /// refuses at total equal to max and otherwise adds and clamps: total 80, max 90, plus 30 gives
    /// 90. In the per-weapon mode it finds the entry whose data is this same object, refuses at
    /// Total equal to Max, and otherwise adds the amount through the Total property. No matching
    /// entry gives false.
    /// </summary>
    private bool AddAmmo(WeaponData _weaponData, int _amount)
    {
        Debug.Log("Pickup - WeaponData: " + _weaponData + " | Amount: " + _amount);
        if (!_weaponData.infiniteAmmo)
        {
            if (shareAmmoOfSameType)
            {
                if (ammoPool[_weaponData.ammo.ammoType].total == ammoPool[_weaponData.ammo.ammoType].max)
                {
                    return false;
                }

                int ammoTotal = ammoPool[_weaponData.ammo.ammoType].total + _amount;
                ammoTotal = Mathf.Clamp(ammoTotal, 0, ammoPool[_weaponData.ammo.ammoType].max);
                ammoPool[_weaponData.ammo.ammoType] = new AmmoPool(ammoTotal, ammoPool[_weaponData.ammo.ammoType].max);
                UpdateAmmoUI();
                return true;
            }
            else
            {
                foreach (Weapon weapon in AvailableWeapons)
                {
                    if (weapon.data == _weaponData)
                    {
                        if (weapon.data.Total == weapon.data.Max)
                        {
                            return false;
                        }

                        weapon.data.Total += _amount;
                        UpdateAmmoUI();
                        return true;
                    }
                }
            }
        }
        else
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Infinite-ammo data always succeeds without change. Both modes take nothing when short: a
    /// pool of 3 asked for 5 returns false and stays at 3. A successful subtraction refreshes the
    /// ammo UI.
    /// </summary>
    public bool SubtractAmmo(WeaponData _weaponData, int _amount)
    {
        Debug.Log("SubtractAmmo - WeaponData: " + _weaponData + " | Amount: " + _amount);
        if (_weaponData.infiniteAmmo)
        {
            return true;
        }

        // Takes nothing unless the whole amount is there.
        if (shareAmmoOfSameType)
        {
            AmmoPool pool = ammoPool[_weaponData.ammo.ammoType];
            if (pool.total < _amount)
            {
                return false;
            }
            ammoPool[_weaponData.ammo.ammoType] = new AmmoPool(pool.total - _amount, pool.max);
        }
        else
        {
            if (_weaponData.Total < _amount)
            {
                return false;
            }
            _weaponData.Total -= _amount;
        }

        UpdateAmmoUI();
        return true;
    }

    /// <summary>
    /// Finds the slot by matching the data name in AvailableWeapons, then walks the holder's
    /// children in order. Only the child at that slot is activated, and only when the slot is
    /// unlocked or in dev mode; every other child is deactivated. For a locked slot every child
    /// ends up inactive and CurrentWeapon is left unchanged.
    /// </summary>
    private void SelectWeapon(Weapon _weapon)
    {
        Debug.Log("Selecting weapon...");
        int i = 0;
        int selectedWeaponIndex = AvailableWeapons.IndexOf(GetWeaponByName(_weapon.data.name));
        // The slot follows _weapon, so a respawn shows the starting weapon again.
        selectedWeapon = selectedWeaponIndex;

        foreach (Transform weapon in weaponHolder)
        {
            if (i == selectedWeapon)
            {
                // The unlock flags are read from the prefab entry's data, the same objects that
                // pickups and DropWeapon change.
                if (AvailableWeapons[selectedWeaponIndex].data.unlocked || AvailableWeapons[selectedWeaponIndex].data.devMode)
                {
                    weapon.gameObject.SetActive(true);
                    CurrentWeapon = weapon.GetComponent<Weapon>();

                    // Notify UI of the new weapon
                    if (onWeaponChanged != null)
                        onWeaponChanged(CurrentWeapon);
                    if (onWeaponState != null)
                        onWeaponState(CurrentWeapon.WeaponState);

                    UpdateAmmoUI();

                    // Skips the deactivation below, so the chosen child stays active.
                    i++;
                    continue;
                }
            }
            weapon.gameObject.SetActive(false);
            i++;
        }
        Debug.Log("Selected weapon: " + CurrentWeapon.data.name);
    }

    /// <summary>
    /// Scrolling is applied first and the hotkeys after it. Within one frame a later hotkey
    /// overrides an earlier one and any scroll. A switch happens only when the slot differs from
    /// the slot at the start of the call.
    /// </summary>
    private void FindWeapon()
    {
        int _previousSelectedWeapon = selectedWeapon;

        ScrollToNextWeapon(reverseNextWeapon);
        
        // wasn't sure how to do hotkeys dynamically, so someone go ahead and break me...
        if (Input.GetKeyDown(HotkeysManager.instance.Key("Hotkey1"))) selectedWeapon = 0;
        // A hotkey counts only when the holder has that many children, so it cannot point past the
        // created weapons. Hotkey1 needs no check because slot 0 is taken as present.
        if (Input.GetKeyDown(HotkeysManager.instance.Key("Hotkey2")) && weaponHolder.childCount >= 2) selectedWeapon = 1;
        if (Input.GetKeyDown(HotkeysManager.instance.Key("Hotkey3")) && weaponHolder.childCount >= 3) selectedWeapon = 2;
        if (Input.GetKeyDown(HotkeysManager.instance.Key("Hotkey4")) && weaponHolder.childCount >= 4) selectedWeapon = 3;
        if (Input.GetKeyDown(HotkeysManager.instance.Key("Hotkey5")) && weaponHolder.childCount >= 5) selectedWeapon = 4;
        if (Input.GetKeyDown(HotkeysManager.instance.Key("Hotkey6")) && weaponHolder.childCount >= 6) selectedWeapon = 5;
        if (Input.GetKeyDown(HotkeysManager.instance.Key("Hotkey7")) && weaponHolder.childCount >= 7) selectedWeapon = 6;
        if (Input.GetKeyDown(HotkeysManager.instance.Key("Hotkey8")) && weaponHolder.childCount >= 8) selectedWeapon = 7;
        if (Input.GetKeyDown(HotkeysManager.instance.Key("Hotkey9")) && weaponHolder.childCount >= 9) selectedWeapon = 8;

        // actually select the weapon if it had changed
        if (_previousSelectedWeapon != selectedWeapon)
        {
            // Switching to a locked weapon rolls selectedWeapon back to the slot of CurrentWeapon,
            // found by name, since CurrentWeapon is a copy of the prefab entry.
            if (AvailableWeapons[selectedWeapon].data.unlocked || AvailableWeapons[selectedWeapon].data.devMode)
            {
                // Any running reload of the old weapon is stopped before the switch, and reload
                // listeners are told it was cut short.
                StopReloading(CurrentWeapon);
                SelectWeapon(AvailableWeapons[selectedWeapon]);
            }
            else
            {
                selectedWeapon = GetWeaponID(CurrentWeapon);
                Debug.Log("Resetting selectedWeapon to CurrentWeapon (" + selectedWeapon + ")");
            }
            Debug.Log("Found weapon: " + CurrentWeapon.data.name);
        }
    }

    // Cycle weapon on the player
    private void ScrollToNextWeapon(bool reverse)
    {
        // The wheel value is read separately for each direction, but only one sign can hold in a
        // frame. Both directions wrap. With 4 children and reverse set, scrolling up from slot 0
        // goes to slot 3, and scrolling down from slot 3 goes to slot 0.
        if (reverse)
        {
            // scroll forward
            if (Input.GetAxis("Mouse ScrollWheel") > 0f)
            {
                if (selectedWeapon <= 0)
                    selectedWeapon = weaponHolder.childCount - 1;
                else
                    selectedWeapon--;
            }

            // scroll backwards
            if (Input.GetAxis("Mouse ScrollWheel") < 0f)
            {
                if (selectedWeapon >= weaponHolder.childCount - 1)
                    selectedWeapon = 0;
                else
                    selectedWeapon++;
            }
        }
        else
        {
            // scroll forward
            if (Input.GetAxis("Mouse ScrollWheel") > 0f)
            {
                if (selectedWeapon >= weaponHolder.childCount - 1)
                    selectedWeapon = 0;
                else
                    selectedWeapon++;
            }

            // scroll backwards
            if (Input.GetAxis("Mouse ScrollWheel") < 0f)
            {
                if (selectedWeapon <= 0)
                    selectedWeapon = weaponHolder.childCount - 1;
                else
                    selectedWeapon--;
            }
        }
    }

    /// <summary>
    /// Locks the slot whose data name matches, which blocks later selection of it. The held object
    /// and CurrentWeapon are not changed here. A name missing from AvailableWeapons gives -1, and
    /// the indexer then throws.
    /// </summary>
    public void DropWeapon(Weapon _weapon)
    {
        AvailableWeapons[GetWeaponID(_weapon)].data.unlocked = false;
    }

    #endregion

    #region On Trigger...

    /// <summary>
    /// The three keys are checked independently in this order. On the frame the trigger is released
    /// GetKey is already false, so a release never fires a shot as well.
    /// </summary>
    private void Shoot()
    {
        // Fire because triggered held
        if (Input.GetKey(HotkeysManager.instance.Key("Shoot")))
        {
            OnTriggerHold();
        }

        // Fire because triggered released
        if (Input.GetKeyUp(HotkeysManager.instance.Key("Shoot")))
        {
            OnTriggerRelease();
        }

        // Reload because reload key pressed
        if (Input.GetKeyDown(HotkeysManager.instance.Key("Reload")))
        {
            Reload(CurrentWeapon);
        }
    }

    /// <summary>
    /// The flag is cleared after Fire, so a single-fire weapon still shoots on the first held frame
    /// and then waits for a release.
    /// </summary>
    private void OnTriggerHold()
    {
        Fire();
        triggerReleasedSinceLastShot = false;
    }

    /// <summary>
    /// Refills the burst counter to the smaller of the magazine and the burst size. A magazine of 2
    /// with a burst count of 3 gives a Burst of 2.
    /// </summary>
    private void OnTriggerRelease()
    {
        triggerReleasedSinceLastShot = true;
        CurrentWeapon.data.Burst = CurrentWeapon.data.Magazine < CurrentWeapon.data.ammoBurstCount ? CurrentWeapon.data.Magazine : CurrentWeapon.data.ammoBurstCount;

        if (onWeaponState != null)
        {
            // Empty is decided from the shared pool when it is in use; infinite ammo is never empty.
            if (CurrentWeapon.data.Magazine == 0 && !CurrentWeapon.data.infiniteAmmo
                && (shareAmmoOfSameType ? ammoPool[CurrentWeaponAmmoType].total : CurrentWeapon.data.Total) == 0)
            {
                CurrentWeapon.WeaponState = WeaponState.Empty;
                onWeaponState(WeaponState.Empty);
            }
            else
            {
                CurrentWeapon.WeaponState = WeaponState.Idle;
                onWeaponState(WeaponState.Idle);
            }
        }

        UpdateAmmoUI();
    }

    /// <summary>
    /// An empty magazine only plays the empty click, once per press, until the weapon audio source
    /// goes quiet. Otherwise a round fires only when not reloading, when the fire-rate delay has
    /// passed and when the mode allows it. Firing spends one magazine round, starts the muzzle
    /// effects and dispatches on the weapon type.
    /// </summary>
    private void Fire()
    {
        // Play empty sound if magazine is empty
        if (CurrentWeapon.data.Magazine == 0 && !CurrentWeapon.IsReloading)
        {
            if (!playerSounds.weaponSource.isPlaying && playingEmptySound)
            {
                playingEmptySound = false;
            }
            if (!playingEmptySound)
            {
                if (onWeaponSound != null)
                {
                    onWeaponSound(SoundType.PlayOneShot, CurrentWeapon.data.emptySound, Vector3.zero);
                }
                playingEmptySound = true;
            }
            return;
        }

        // If is not reloading and time set to shoot is greater than next shot time and magazine has ammo
        if (!CurrentWeapon.IsReloading && Time.time > nextShotTime && CurrentWeapon.data.Magazine > 0)
        {
            // A burst weapon stops when its Burst count is spent and fires again only after
            // OnTriggerRelease refills it.
            if (CurrentWeapon.data.fireMode == FireMode.Burst && CurrentWeapon.data.Burst == 0)
            {
                return;
            }
            else if (CurrentWeapon.data.fireMode == FireMode.Single && triggerReleasedSinceLastShot == false)
            {
                return;
            }
            else if (CurrentWeapon.data.fireMode == FireMode.Burst && CurrentWeapon.data.Burst != 0)
            {
                CurrentWeapon.data.Burst--;
            }

            // Muzzle Flash
            StartCoroutine(ShotEffect());

            // Reduce ammo in magazine
            CurrentWeapon.data.Magazine--;

            // Update weapon state
            if (onWeaponState != null)
            {
                CurrentWeapon.WeaponState = WeaponState.Shooting;
                onWeaponState(WeaponState.Shooting);
            }

            // Update ammo UI
            UpdateAmmoUI();

            // Calculate when to fire next
            float nextShotDelay = 60f / CurrentWeapon.data.roundsPerMinute;
            // For example, 600 rounds per minute gives 60/600 = 0.1 seconds between shots. A
            // roundsPerMinute of 0 makes the float delay infinite, so no later shot passes the
            // time check.
            nextShotTime = Time.time + nextShotDelay;

            #region WeaponType
            // Only Rocket and Grenade ammo spawn a projectile. Any other ammo type on a Projectile
            // weapon still spends the round and plays the effects.
            if (CurrentWeapon.data.weaponType == WeaponType.Projectile)
            {
                Debug.Log("PROJECTILE");
                if (CurrentWeaponAmmoType == AmmoType.Rocket)
                {
                    FireProjectile();
                }
                else if (CurrentWeaponAmmoType == AmmoType.Grenade)
                {
                    FireProjectile();
                }
            }
            else if (CurrentWeapon.data.weaponType == WeaponType.Raycast)
            {
                if (CurrentWeapon.data.useSpread)
                {
                    Debug.Log("RAYCAST SPREAD");
                    StartCoroutine(FireRaycastSpread());
                }
                else
                {
                    Debug.Log("RAYCAST");
                    StartCoroutine(FireRaycast());
                }
            }
            #endregion
        }
    }

    /// <summary>
    /// The projectile is spawned unparented at the fire point with its rotation. A grenade is
    /// thrown with the muzzle velocity and a rocket is given it as its speed. The ammo prefab must
    /// carry a Projectile component.
    /// </summary>
    private void FireProjectile()
    {
        // Spawn the actual item (bolt, rocket, grenade)
        Projectile newProjectile = Instantiate(CurrentWeapon.data.ammo.prefab,
            CurrentWeapon.firePointTransform.position,
            CurrentWeapon.firePointTransform.rotation).GetComponent<Projectile>();


        if (CurrentWeaponAmmoType == AmmoType.Grenade)
        {
            newProjectile.Throw(CurrentWeapon.data.muzzleVelocity);
        }
        else if (CurrentWeaponAmmoType == AmmoType.Rocket)
        {
            newProjectile.Speed = CurrentWeapon.data.muzzleVelocity;
        }
    }

    /// <summary>
    /// Runs as a coroutine so that the fire line stays visible for effectsDuration. The line is
    /// captured before the wait, so the renderer turned off afterwards is the one turned on, even
    /// if the weapon changes meanwhile.
    /// </summary>
    private IEnumerator FireRaycast()
    {
        // Create a ray, position, looking forward
        Vector3 rayOrigin = CurrentWeapon.firePointTransform.position;
        // Fire lines are a shooting effect, so a weapon without shooting effects draws none.
        LineRenderer fireLine = CurrentWeapon.data.hasShootingEffects ? CurrentWeapon.fireLines[0] : null;
        if (fireLine != null)
        {
            fireLine.SetPosition(0, CurrentWeapon.firePointTransform.position);
            fireLine.enabled = true;
        }

        RaycastHit _fireHit;
        // A single ray along the fire point's forward axis, limited to the weapon's range.
        if (Physics.Raycast(rayOrigin, CurrentWeapon.firePointTransform.forward, out _fireHit, CurrentWeapon.data.range))
        {
            if (fireLine != null)
                fireLine.SetPosition(1, _fireHit.point);

            // Instantiate a hit indicator on where the bullet impact was
            Instantiate(CurrentWeapon.data.ammo.hitEffectPrefab, _fireHit.point, Quaternion.LookRotation(_fireHit.normal));
            CurrentWeapon.data.ammo.hitSound.PlayAtLocation(_fireHit.point);

            IDamageable _damageableHit = _fireHit.collider.GetComponent<IDamageable>();
            if (_damageableHit != null)
            {
                // The hit direction passed on is this manager's forward axis, not the ray
                // direction.
                _damageableHit.TakeHit(CurrentWeapon.data.ammo.GetDamage, _fireHit.point, this.transform.forward);
            }

            // Add force to the rigidbody we hit
            if (_fireHit.rigidbody != null)
            {
                // Pushes the struck body into the surface, opposite the hit normal, by the ammo's
                // hit force.
                _fireHit.rigidbody.AddForce(-_fireHit.normal * CurrentWeapon.data.ammo.hitForce);
            }
            Debug.DrawLine(rayOrigin, _fireHit.point, Color.red, 2f);
        }
        // Otherwise, shoot the max range distance
        else
        {
            // On a miss the line ends at full range along the fire direction.
            if (fireLine != null)
                fireLine.SetPosition(1, rayOrigin + CurrentWeapon.firePointTransform.forward * CurrentWeapon.data.range);
            Debug.DrawLine(rayOrigin, rayOrigin + CurrentWeapon.firePointTransform.forward * CurrentWeapon.data.range, Color.blue, 2f);
        }

        // wait a certain amount of time before proceeding
        yield return new WaitForSeconds(CurrentWeapon.data.effectsDuration);
        if (fireLine != null)
            fireLine.enabled = false;
    }

    /// <summary>
    /// All pellets are cast in the same frame, each in its own random direction. Their lines stay
    /// visible together for effectsDuration and then go off. The single-hit-sound flag is reset
    /// after that wait, so each volley plays at most one hit sound.
    /// </summary>
    private IEnumerator FireRaycastSpread()
    {
        // Create the amount of spreadPelletCount specified and let each travel in a random direction.
        for (int i = 0; i < CurrentWeapon.data.spreadPelletCount; i++)
        {
            Vector3 hitPoint = FireSpreadRay();
            // One line renderer per pellet; SetupFireLine sizes the array from spreadPelletCount
            // only for weapons with shooting effects, and the others draw no lines.
            if (CurrentWeapon.data.hasShootingEffects)
            {
                CurrentWeapon.fireLines[i].SetPosition(0, CurrentWeapon.firePointTransform.position);
                CurrentWeapon.fireLines[i].SetPosition(1, hitPoint);
                CurrentWeapon.fireLines[i].enabled = true;
            }
        }

        yield return new WaitForSeconds(CurrentWeapon.data.effectsDuration);

        // The effects check is part of the loop condition, so weapons without fire lines skip this
        // loop entirely.
        for (int i = 0; i < CurrentWeapon.data.spreadPelletCount && CurrentWeapon.data.hasShootingEffects; i++)
        {
            CurrentWeapon.fireLines[i].enabled = false;
        }

        playedHitSound = false;
    }

    /// <summary>
    /// Picks a random point inside the unit circle, scaled by spreadScaleLimit, as the x and y
    /// offsets, and uses spreadZ as the forward part. The vector is normalised and turned into
    /// world space from the fire point. With a limit of 0.1 and spreadZ of 1, pellets deviate up to
    /// about 5.7 degrees; a larger spreadZ narrows the cone.
    /// </summary>
    private Vector3 FireSpreadRay()
    {
        // Create a ray, position, looking forward
        Vector3 rayDirection = Random.insideUnitCircle * CurrentWeapon.data.spreadScaleLimit;
        rayDirection.z = CurrentWeapon.data.spreadZ;
        rayDirection = CurrentWeapon.firePointTransform.TransformDirection(rayDirection.normalized);

        Vector3 rayOrigin = CurrentWeapon.firePointTransform.position;
        RaycastHit _fireHit;
        if (Physics.Raycast(rayOrigin, rayDirection, out _fireHit, CurrentWeapon.data.range))
        {
            // Instantiate a hit indicator on where the bullet impact was
            Instantiate(CurrentWeapon.data.ammo.hitEffectPrefab, _fireHit.point, Quaternion.LookRotation(_fireHit.normal));

            // Only the first pellet of a volley that hits anything plays the hit sound.
            if (!playedHitSound)
            {
                CurrentWeapon.data.ammo.hitSound.PlayAtLocation(_fireHit.point);
                playedHitSound = true;
            }

            IDamageable _damageableHit = _fireHit.collider.GetComponent<IDamageable>();
            if (_damageableHit != null)
            {
                _damageableHit.TakeHit(CurrentWeapon.data.ammo.GetDamage, _fireHit.point, transform.forward);
            }

            // Add force to the rigidbody we hit
            if (!_fireHit.collider.CompareTag("Player") && _fireHit.rigidbody != null)
            {
                _fireHit.rigidbody.AddForce(-_fireHit.normal * CurrentWeapon.data.ammo.hitForce);
            }

            Debug.DrawLine(rayOrigin, _fireHit.point, Color.red);
            return _fireHit.point;
        }

        Debug.DrawLine(rayOrigin, rayOrigin + rayDirection * CurrentWeapon.data.range, Color.white);
        // A miss returns the point at full range, so the caller can still draw the pellet's line.
        return rayOrigin + rayDirection * CurrentWeapon.data.range;
    }

    /// <summary>
    /// The flash lights turn on for weapons with shooting effects. The particle flash is skipped
    /// whenever a silencer object is attached, even a disabled one, while the silenced sound needs
    /// the silencer to be enabled. After effectsDuration the lights go off and a shell is spawned
    /// if the weapon ejects shells.
    /// </summary>
    private IEnumerator ShotEffect()
    {
        if (CurrentWeapon.data.hasShootingEffects)
        {
            // Enable the muzzle flash lights and play the muzzle flash if no silencer is attached
            CurrentWeapon.muzzleFlashLight.enabled = true;
            CurrentWeapon.muzzleFlashAreaLight.enabled = true;
            if (CurrentWeapon.attachmentSilencer == null)
            {
                CurrentWeapon.muzzleFlash.Play();
            }
        }

        // Play shoot sound
        if (onWeaponSound != null)
        {
            if (CurrentWeapon.attachmentSilencer != null && CurrentWeapon.attachmentSilencer.IsEnabled)
            {
                onWeaponSound(SoundType.PlayOneShot, CurrentWeapon.data.attachmentSilencerSound, Vector3.zero);
            }
            else
            {
                onWeaponSound(SoundType.PlayOneShot, CurrentWeapon.data.shootSound, Vector3.zero);
            }
        }

        yield return new WaitForSeconds(CurrentWeapon.data.effectsDuration);

        if (CurrentWeapon.data.hasShootingEffects)
        {
            // Disable the muzzle flash lights
            CurrentWeapon.muzzleFlashLight.enabled = false;
            CurrentWeapon.muzzleFlashAreaLight.enabled = false;
        }

        // Instantiate shell ejection
        if (CurrentWeapon.data.ejectsShells)
        {
            // The shell appears only after the effects delay, at the weapon's ejection point.
            Instantiate(CurrentWeapon.data.ammo.shellPrefab, CurrentWeapon.shellEjectionTransform.position, CurrentWeapon.shellEjectionTransform.rotation);
        }
    }

    #endregion

    #region Reload...

    /// <summary>
    /// Only the current weapon starts a reload, and reserve ammo is read from CurrentWeapon.
    /// Single-round reloading takes priority. An empty-only weapon reloads only at a magazine of 0,
    /// and any other weapon reloads whenever it is below full. A full magazine, or an empty-only
    /// weapon that is not empty, starts nothing. With no reserve and no infinite ammo the
    /// reload-failed sound plays, even when the magazine is full.
    /// </summary>
    public void Reload(Weapon _weapon)
    {
        bool hasAmmo;
        if (shareAmmoOfSameType && !CurrentWeapon.data.infiniteAmmo)
        {
            hasAmmo = ammoPool[CurrentWeaponAmmoType].total > 0;
        }
        else
        {
            hasAmmo = CurrentWeapon.data.Total > 0;
        }

        if (!_weapon.IsReloading && _weapon.data.Magazine < _weapon.data.ammoMagazineMax)
        {
            if (hasAmmo || _weapon.data.infiniteAmmo)
            {
                if (_weapon == CurrentWeapon)
                {
                    if (_weapon.data.reloadSingleRound)
                    {
                        // The started coroutine is kept so that StopReloading can end it on a
                        // switch or an interrupt.
                        reloadingRoutine = StartCoroutine(AnimateReloadSingleRound(_weapon));
                    }
                    else if (_weapon.data.reloadOnlyWhenEmpty && _weapon.data.Magazine == 0)
                    {
                        reloadingRoutine = StartCoroutine(AnimateReloadOnlyOnEmptyMagazine(_weapon));
                    }
                    else if (!_weapon.data.reloadOnlyWhenEmpty)
                    {
                        reloadingRoutine = StartCoroutine(AnimateReload(_weapon));
                    }
                    return;
                }
            }
        }

        if (!hasAmmo && !_weapon.data.infiniteAmmo)
        {
            if (onWeaponSound != null)
            {
                onWeaponSound(SoundType.PlayOneShot, _weapon.data.reloadFailedSound, Vector3.zero);
            }
        }
    }

    /// <summary>
    /// Acts only during single-round reloads. Holding Shoot flags an interrupt, and with rounds
    /// already loaded the reload stops at once. With an empty magazine the flag stays set: the
    /// round in progress finishes, and the loop then stops at its next check. Releasing Shoot
    /// before that clears the flag, and the reload carries on.
    /// </summary>
    private void CheckForInteruptReload(Weapon _weapon)
    {
        if (_weapon.IsReloading && _weapon.data.reloadSingleRound)
        {
            if (Input.GetKey(HotkeysManager.instance.Key("Shoot")))
            {
                _weapon.interruptReload = true;

                // Test when empty
                if (_weapon.data.Magazine > 0)
                {
                    StopReloading(_weapon);
                    // StopReloading ends the coroutine before AnimateReloading can clear
                    // IsReloading, and before the interrupt is read, so both flags are cleared here.
                    _weapon.IsReloading = false;
                    _weapon.interruptReload = false;
                }
            }

            if (Input.GetKeyUp(HotkeysManager.instance.Key("Shoot")))
            {
                _weapon.interruptReload = false;
            }
        }
    }

    /// <summary>
    /// Plays the eject sound, waits for the full reload animation, then refills the magazine in one
    /// step.
    /// </summary>
    private IEnumerator AnimateReloadOnlyOnEmptyMagazine(Weapon _weapon)
    {
        Debug.Log(_weapon.data.name + " - Reloading only when magazine is empty...");
        if (onWeaponSound != null)
        {
            onWeaponSound(SoundType.PlayOneShot, _weapon.data.ejectMagazineSound, Vector3.zero);
        }
        yield return StartCoroutine(AnimateReloading(_weapon));
        ReloadAmmo(_weapon);
        Debug.Log(_weapon.data.name + " - Reloading only when magazine is empty complete!");
    }

    /// <summary>
    /// Each round costs a full reloadTime wait. The loop ends when the magazine is full, when the
    /// reserve runs out or when an interrupt is seen at the top of an iteration.
    /// </summary>
    private IEnumerator AnimateReloadSingleRound(Weapon _weapon)
    {
        Debug.Log(_weapon.data.name + " - Reloading single round...");

        // Draws one round at a time from the shared pool when shareAmmoOfSameType is on, otherwise
        // from the weapon's own Total.
        while (_weapon.data.Magazine < _weapon.data.ammoMagazineMax && (_weapon.data.infiniteAmmo
            || (shareAmmoOfSameType ? ammoPool[_weapon.data.ammo.ammoType].total : _weapon.data.Total) > 0))
        {
            if (_weapon.interruptReload)
            {
                Debug.Log(_weapon.data.name + " - Reload interrupted");
                _weapon.interruptReload = false;
                // This stops reloadingRoutine, the coroutine running these lines, which yield
                // break also ends. AnimateReloading has already cleared IsReloading at the end of
                // the previous round.
                StopReloading(_weapon);
                yield break;
            }
            else
            {
                yield return StartCoroutine(AnimateReloading(_weapon));
                // A round is loaded only when one could be taken from the reserve.
                if (SubtractAmmo(_weapon.data, 1))
                    _weapon.data.Magazine += 1;

                UpdateAmmoUI();
            }
        }

        Debug.Log(_weapon.data.name + " - Reloading single round complete!");
    }

    // Reload the weapon (corse grain)
    private IEnumerator AnimateReload(Weapon _weapon)
    {
        Debug.Log(_weapon.data.name + " - Reloading...");
        yield return StartCoroutine(AnimateReloading(_weapon));
        ReloadAmmo(_weapon);
        Debug.Log(_weapon.data.name + " - Reloading complete!");
    }

    /// <summary>
    /// IsReloading is set on the weapon passed in for the whole reloadTime, while the state and its
    /// events go to CurrentWeapon. The reload sound plays 0.25 seconds in and the rest of
    /// reloadTime follows, so a reloadTime of 2 plays the sound at 0.25 and finishes at 2.0.
    /// </summary>
    private IEnumerator AnimateReloading(Weapon _weapon)
    {
        _weapon.IsReloading = true;

        if (onWeaponState != null)
        {
            CurrentWeapon.WeaponState = WeaponState.Reloading;
            onWeaponState(CurrentWeapon.WeaponState);
        }
        if (onWeaponReload != null)
        {
            onWeaponReload(_weapon.data.reloadTime, false);
        }

        yield return new WaitForSeconds(0.25f);  // This could be variable based on animation clip length

        if (onWeaponSound != null)
        {
            onWeaponSound(SoundType.PlayOneShot, _weapon.data.reloadSound, Vector3.zero);
        }
        Debug.Log(_weapon.data.name + " - Reloading - Playing reloading sound...");

        yield return new WaitForSeconds(_weapon.data.reloadTime - 0.25f);  // This could be variable based on animation clip length

        _weapon.IsReloading = false;
        if (onWeaponState != null)
        {
            CurrentWeapon.WeaponState = WeaponState.Idle;
            onWeaponState(CurrentWeapon.WeaponState);
        }
    }

    // Reload the ammo of the weapon after reloading (typically after a reload)
    private void ReloadAmmo(Weapon _weapon)
    {
        Debug.Log("Reloading: " + _weapon.data.name + "\nBurst: " + _weapon.data.Burst +
                        " | Magazine: " + _weapon.data.Magazine + " | Total: " + _weapon.data.Total +
                        " | Max: " + _weapon.data.Max);

        if (!_weapon.data.infiniteAmmo)
        {
            if (shareAmmoOfSameType)
            {
                // A dropped magazine takes its leftover rounds with it, so it is refilled from empty.
                if (dropMagazineWhenReloading)
                    _weapon.data.Magazine = 0;
                // For example, with a magazine max of 30, 10 loaded and a pool of 50: without
                // dropping, 20 are needed, so the magazine reaches 30 and the pool 30. With
                // dropping, the magazine is first set to 0 and 30 are needed, so the pool ends at
                // 20.
                int remainingInMagazine = _weapon.data.ammoMagazineMax - _weapon.data.Magazine;
                int total = ammoPool[_weapon.data.ammo.ammoType].total;
                if (total >= remainingInMagazine)
                {
                    _weapon.data.Magazine = _weapon.data.ammoMagazineMax;
                    if (dropMagazineWhenReloading)
                    {
                        // Removes max rounds of magazine and not just the remainder
                        total -= _weapon.data.ammoMagazineMax;
                    }
                    else
                    {
                        // Just removes the remainder to reload
                        total -= remainingInMagazine;
                    }
                }
                else
                {
                    // A short pool fills the magazine partly and is emptied: 10 loaded, 20 needed
                    // and 12 in the pool give a magazine of 22 and a pool of 0.
                    _weapon.data.Magazine += total;
                    total = 0;
                }
                // A reload also restores the full burst count.
                _weapon.data.Burst = _weapon.data.ammoBurstCount;
                total = Mathf.Clamp(total, 0, ammoPool[_weapon.data.ammo.ammoType].max);
                ammoPool[_weapon.data.ammo.ammoType] = new AmmoPool(total, ammoPool[_weapon.data.ammo.ammoType].max);
                Debug.Log(_weapon.data.name + " Reloading - AmmoPool - Total: " + ammoPool[_weapon.data.ammo.ammoType].total + " | Max: " + ammoPool[_weapon.data.ammo.ammoType].max);
            }
            else
            {
                _weapon.data.ReloadAmmo(dropMagazineWhenReloading);
            }
        }
        else
        {
            // infinite ammo setup
            _weapon.data.Magazine = _weapon.data.ammoMagazineMax;
        }
        UpdateAmmoUI();
    }

    // Stop reloading on interupt
    private void StopReloading(Weapon _weapon)
    {
        if (reloadingRoutine != null)
        {
            StopCoroutine(reloadingRoutine);
            reloadingRoutine = null;
            if (onWeaponReload != null)
            {
                onWeaponReload(_weapon.data.reloadTime, true);
            }
            Debug.Log(_weapon.data.name + " - Stopped reloading!");
        }
    }

    #endregion

    #region Shooting Effects

    /// <summary>
    /// Effects are built only for weapons flagged with shooting effects; ShotEffect and the
    /// fire-line code read the same flag before using these objects.
    /// </summary>
    private void SetupShootingEffects()
    {
        Debug.Log("Setting up Shooting Effects on all weapons...");
        foreach (GameObject weaponObject in Weapons)
        {
            Weapon weapon = weaponObject.GetComponent<Weapon>();
            if (weapon.data.hasShootingEffects)
            {
                SetupAllShootingEffect(weapon);
            }
            else
            {
                Debug.Log(weapon.data.name + " has no shooting effects!");
            }
        }
        Debug.Log("Done setting up Shooting Effects!");
    }

    /// <summary>
    /// Instantiates the muzzle flash particle prefab and both light prefabs under their own
    /// transforms on the weapon, and caches the components that ShotEffect switches. The weapon
    /// must have all three transforms and the data must supply all three prefabs.
    /// </summary>
    private void SetupAllShootingEffect(Weapon _weapon)
    {
        Debug.Log(_weapon.data.name + " - Setting up shooting effects...");

        // Parent every shooting effect to its own transform on the weapon
        GameObject muzzleFlashObject = Instantiate(_weapon.data.prefabMuzzleFlash, _weapon.muzzleFlashTransform.position, 
            _weapon.muzzleFlashTransform.rotation, _weapon.muzzleFlashTransform);
        _weapon.muzzleFlash = muzzleFlashObject.GetComponent<ParticleSystem>();

        GameObject muzzleFlashLightObject = Instantiate(_weapon.data.prefabMuzzleFlashLight, _weapon.muzzleFlashLightTransform.position,
            _weapon.muzzleFlashLightTransform.rotation, _weapon.muzzleFlashLightTransform);
        _weapon.muzzleFlashLight = muzzleFlashLightObject.GetComponent<Light>();

        GameObject muzzleFlashAreaLightObject = Instantiate(_weapon.data.prefabMuzzleFlashAreaLight, _weapon.muzzleFlashAreaLightTransform.position,
            _weapon.muzzleFlashAreaLightTransform.rotation, _weapon.muzzleFlashAreaLightTransform);
        _weapon.muzzleFlashAreaLight = muzzleFlashAreaLightObject.GetComponent<Light>();

        Debug.Log(_weapon.data.name + " | Done setting up shooting effects!");
    }

    #endregion

    #region Attachments

    /// <summary>
    /// Runs every unpaused frame before switching, so a toggle applies to the weapon that was
    /// current at the start of the frame.
    /// </summary>
    private void CheckForAttachmentInputs()
    {
        ToggleLaserSight();
        ToggleFlashlight();
        ToggleSilencer();
    }

    /// <summary>
    /// Only weapons flagged with attachments get attachment instances; the toggles below check for
    /// a null attachment before acting.
    /// </summary>
    private void SetupAttachments()
    {
        foreach (GameObject weaponObject in Weapons)
        {
            Weapon weapon = weaponObject.GetComponent<Weapon>();
            if (weapon.data.hasAttachments)
            {
                Debug.Log(weapon.data.name + " has " + weapon.data.attachments.Count + " attachments!");
                SetupAttachment(weapon);
            }
            else
            {
                Debug.Log(weapon.data.name + " has no attachments!");
            }
        }
    }

    /// <summary>
    /// Each flashlight, laser sight or silencer entry is instantiated under its matching transform
    /// and cached on the weapon, then has its physics turned off. Other attachment types are only
    /// logged. A second entry of the same type replaces the cached reference.
    /// </summary>
    private void SetupAttachment(Weapon _weapon)
    {
        Debug.Log(_weapon.data.name + " - Setting up attachments...");
        for (int i = 0; i < _weapon.data.attachments.Count; i++)
        {
            switch (_weapon.data.attachments[i].attachmentType)
            {
                case AttachmentType.Flashlight:
                    GameObject flashlightObject = Instantiate(_weapon.data.attachments[i].prefabModel, 
                        _weapon.flashlightTransform.position, _weapon.flashlightTransform.rotation, _weapon.flashlightTransform);
                    _weapon.attachmentFlashlight = flashlightObject.GetComponent<Flashlight>();
                    DisableGravityAndCollision(_weapon.attachmentFlashlight);
                    Debug.Log(_weapon.data.name + " - Setup Flashlight attachment!");
                    break;
                case AttachmentType.LaserSight:
                    GameObject laserSightObj = Instantiate(_weapon.data.attachments[i].prefabModel, 
                        _weapon.laserSightTransform.position, _weapon.laserSightTransform.rotation, _weapon.laserSightTransform);
                    _weapon.attachmentLaserSight = laserSightObj.GetComponent<LaserSight>();
                    DisableGravityAndCollision(_weapon.attachmentLaserSight);
                    Debug.Log(_weapon.data.name + " - Setup Laser Sight attachment!");
                    break;
                case AttachmentType.Silencer:
                    GameObject silencerObj = Instantiate(_weapon.data.attachments[i].prefabModel, 
                        _weapon.silencerTransform.position, _weapon.silencerTransform.rotation, _weapon.silencerTransform);
                    _weapon.attachmentSilencer = silencerObj.GetComponent<Silencer>();
                    DisableGravityAndCollision(_weapon.attachmentSilencer);
                    Debug.Log(_weapon.data.name + " - Setup Silencer attachment!");
                    break;
                default:
                    Debug.Log(_weapon.data.name + " - Need to setup the rest of the attachments! " + _weapon.data.attachments[i].name);
                    break;
            }
        }
        Debug.Log(_weapon.data.name + " | Done setting up attachments!");
    }

    /// <summary>
    /// Turns off every collider under the attachment and makes it kinematic so it rides with the
    /// weapon. The attachment root must carry a Rigidbody.
    /// </summary>
    private void DisableGravityAndCollision(Attachment _attachment)
    {
        Collider[] attachmentColliders = _attachment.GetComponentsInChildren<Collider>();
        Rigidbody attachmentRb = _attachment.GetComponent<Rigidbody>();

        foreach (Collider collider in attachmentColliders)
        {
            collider.enabled = false;
        }
        attachmentRb.isKinematic = true;
    }

    private void ToggleAttachment(AttachmentData _attachment)
    {
    }

    /// <summary>
    /// The flashlight toggles only when the current weapon has one and its data is unlocked or in
    /// dev mode.
    /// </summary>
    private void ToggleFlashlight()
    {
        if (Input.GetKeyDown(HotkeysManager.instance.Key("ToggleFlashlight")))
        {
            if (CurrentWeapon.attachmentFlashlight != null)
            {
                if (CurrentWeapon.attachmentFlashlight.data.unlocked || CurrentWeapon.attachmentFlashlight.data.devMode)
                {
                    CurrentWeapon.attachmentFlashlight.ToggleAttachment();
                }
            }
        }
    }

    /// <summary>
    /// Same rule as the flashlight: the laser sight must be present and unlocked or in dev mode.
    /// </summary>
    private void ToggleLaserSight()
    {
        if (Input.GetKeyDown(HotkeysManager.instance.Key("ToggleLaserSight")))
        {
            if (CurrentWeapon.attachmentLaserSight != null)
            {
                if (CurrentWeapon.attachmentLaserSight.data.unlocked || CurrentWeapon.attachmentLaserSight.data.devMode)
                {
                    CurrentWeapon.attachmentLaserSight.ToggleAttachment();
                }
            }
        }
    }

    /// <summary>
    /// Same rule again. ShotEffect reads the silencer's enabled state to choose the shot sound.
    /// </summary>
    private void ToggleSilencer()
    {
        if (Input.GetKeyDown(HotkeysManager.instance.Key("ToggleSilencer")))
        {
            if (CurrentWeapon.attachmentSilencer != null)
            {
                if (CurrentWeapon.attachmentSilencer.data.unlocked || CurrentWeapon.attachmentSilencer.data.devMode)
                {
                    CurrentWeapon.attachmentSilencer.ToggleAttachment();
                }
            }
        }
    }

    #endregion

    // Move weapon to aim mouse position on the screen.
    public void Aim(Vector3 aimPoint)
    {
        // Aiming before any weapon exists is ignored.
        if (CurrentWeapon == null)
        {
            return;
        }

        // Move the gun only if is not reloading!
        if (!CurrentWeapon.IsReloading)
        {
            // During a reload the holder keeps its current rotation.
            weaponHolder.LookAt(aimPoint);
        }
    }

    /// <summary>
    /// Sends burst, magazine, reserve and max for the current weapon. Infinite ammo sends -1 for
    /// the last two, and the shared mode sends the pool values for the current ammo type. With a
    /// listener attached, CurrentWeapon must not be null.
    /// </summary>
    private void UpdateAmmoUI()
    {
        // Update UI with new values
        if (onAmmoChanged != null)
        {
            if (CurrentWeapon.data.infiniteAmmo)
            {
                onAmmoChanged(CurrentWeapon.data.Burst, CurrentWeapon.data.Magazine, -1, -1);
            }
            else
            {
                if (shareAmmoOfSameType)
                {
                    onAmmoChanged(CurrentWeapon.data.Burst, CurrentWeapon.data.Magazine, 
                        ammoPool[CurrentWeaponAmmoType].total, ammoPool[CurrentWeaponAmmoType].max);
                }
                else
                {
                    onAmmoChanged(CurrentWeapon.data.Burst, CurrentWeapon.data.Magazine, 
                        CurrentWeapon.data.Total, CurrentWeapon.data.Max);
                }
            }
        }
    }

    /// <summary>
    /// Returns the first prefab entry whose data name matches, or null when none does. The result
    /// is the AvailableWeapons entry, not the instance under the holder.
    /// </summary>
    private Weapon GetWeaponByName(string _name)
    {
        foreach (Weapon weapon in AvailableWeapons)
        {
            if (weapon.data.name == _name)
            {
                return weapon;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the slot of an entry whose data name matches the weapon's, with later matches
    /// overriding earlier ones, or -1 when none match. Matching by name lets an instance under the
    /// holder map back to its prefab slot.
    /// </summary>
    private int GetWeaponID(Weapon _weapon)
    {
        int id = -1;
        foreach (Weapon w in AvailableWeapons)
        {
            if (w.data.name == _weapon.data.name)
            {
                id = AvailableWeapons.IndexOf(w);
            }
        }
        return id;
    }

    private void GetWeaponInWeaponHolder(Weapon _weapon)
    {
        foreach (Weapon w in weaponHolder)
        {
            Debug.Log(string.Empty);
        }
    }

    /// <summary>
    /// Relocks every non-starting weapon that was unlocked during play, through
    /// DevResetWeaponDataUnlocks.
    /// </summary>
    private void OnApplicationQuit()
    {
        Debug.Log("Debugging - Application ending after " + Time.time + " seconds");

        DevResetWeaponDataUnlocks();
    }



    #region Developer Methods

    /// <summary>
    /// Reads the developer hotkeys every frame, before the pause and game-over checks in Update.
    /// </summary>
    private void DevDebug()
    {
        // DevKillPlayer
        if (Input.GetKeyDown(HotkeysManager.instance.Key("DevKillPlayer")))
        {
            // Deals 9999 damage to the cached player.
            player.TakeDamage(9999);
        }

        // DevFireWeapon
        if (Input.GetKeyDown(HotkeysManager.instance.Key("DevAutoFire")))
        {
            // Turning auto-fire off lets the running loop end after its current wait, since the
            // loop rechecks this flag.
            devAutoFire = !devAutoFire;
            if (devAutoFire == true)
            {
                // An older loop still waiting out its delay is stopped, so only one fires.
                if (devFireRoutine != null)
                    StopCoroutine(devFireRoutine);
                devFireRoutine = StartCoroutine(DevFireWeapon(devFireDelay));
            }
        }

        // Dev - is weapon reloading
        if (devDebugWeapons == true)
        {
            StartCoroutine(DevDebugWeapons());
        }
    }

    /// <summary>
    /// Calls Fire directly, skipping the trigger handling. A single-fire weapon therefore fires
    /// only while triggerReleasedSinceLastShot is still true, and burst weapons are not refilled.
    /// </summary>
    private IEnumerator DevFireWeapon(float _delay)
    {
        while (devAutoFire == true)
        {
            Fire();
            yield return new WaitForSeconds(_delay);
        }
    }

    /// <summary>
    /// Logs IsReloading for the prefab entries in AvailableWeapons, not for the instances under the
    /// holder, then holds the flag for one second.
    /// </summary>
    private IEnumerator DevDebugWeapons()
    {
        devDebugWeapons = true;
        Debug.Log("-------------------");
        foreach (Weapon w in AvailableWeapons)
        {
            Debug.Log(w.data.name + " is reloading: " + w.IsReloading);
        }
        Debug.Log("-------------------");
        yield return new WaitForSeconds(1f);
        devDebugWeapons = false;
    }

    /// <summary>
    /// Starting weapons keep their unlocked flag; every other unlocked entry is relocked.
    /// </summary>
    private void DevResetWeaponDataUnlocks()
    {
        foreach (Weapon weapon in AvailableWeapons)
        {
            if (!weapon.data.startingWeapon)
            {
                if (weapon.data.unlocked == true)
                {
                    Debug.Log("Debugging - Resetting unlocked weapon: " + weapon.data.name);
                    weapon.data.unlocked = false;
                }
            }
        }
    }

    /// <summary>
    /// In the shared mode every pool total is set to its max, and magazines and bursts are left as
    /// they are. In the per-weapon mode each created weapon gets a full burst, a full magazine and
    /// a full reserve.
    /// </summary>
    public void DevGiveFullAmmo()
    {
        Debug.Log("Giving Player full ammo...");
        if (shareAmmoOfSameType)
        {
            Debug.Log("ammoPool: " + ammoPool);
            // Iterates over a copy of the keys, so the loop does not enumerate the dictionary
            // while its entries are replaced.
            foreach (AmmoType ammoType in new List<AmmoType>(ammoPool.Keys))
            {
                ammoPool[ammoType] = new AmmoPool(ammoPool[ammoType].max, ammoPool[ammoType].max);
            }
            Debug.Log("ammoPool after edit: " + ammoPool);
        }
        else
        {
            foreach (GameObject weaponObject in Weapons)
            {
                Weapon weapon = weaponObject.GetComponent<Weapon>();
                weapon.data.Burst = weapon.data.ammoBurstCount;
                weapon.data.Magazine = weapon.data.ammoMagazineMax;
                weapon.data.Total = weapon.data.Max;
            }
        }
        UpdateAmmoUI();
    }
    #endregion
}
