/*
 * Weapon asset that extends the inventory item data with settings for firing, effects, reloading,
 * ammo, shells, charging, audio, recoil and spread. Odin's BoxGroup groups these fields, and
 * ShowIf and HideIf hide fields whose switch is off. Besides the settings, it keeps live ammo
 * counts in private fields behind clamping properties. SetupAmmo seeds those counts from the
 * starting values, and ReloadAmmo and ReloadAmmoSingle then move rounds from Total into Magazine.
 * The counts live on the asset instance, so every holder of the same asset reads and changes a
 * single shared set.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "New Weapon Item", menuName = "Inventory/Weapon")]
public class WeaponData : ItemData
{
    [Header("Weapon")]
    public bool          startingWeapon;
    public bool          unlocked;
    public WeaponType    weaponType;
    public FireMode      fireMode;
    public float         roundsPerMinute;
    public string        weaponMask = "Weapon";
    public float         range          = 100f;
    public int           muzzleVelocity = 100;

    [BoxGroup("Prefabs")]
    public GameObject    prefab;

    [BoxGroup("Shooting effects")]
    public bool          hasShootingEffects = true;
    [BoxGroup("Shooting effects")]
    [ShowIf("hasShootingEffects", true)]
    public float         effectsDuration         = 0.024f;
    [BoxGroup("Shooting effects")]
    [ShowIf("hasShootingEffects", true)]
    public GameObject    prefabMuzzleFlash;

    [BoxGroup("Shooting effects")] 
    [ShowIf("hasShootingEffects", true)]
    public GameObject    prefabMuzzleFlashLight;

    [BoxGroup("Shooting effects")] 
    [ShowIf("hasShootingEffects", true)]
    public GameObject    prefabMuzzleFlashAreaLight;

    [BoxGroup("Shooting effects")]
    [ShowIf("hasShootingEffects", true)]
    public GameObject    prefabFireLine;

    [BoxGroup("Attachments")]
    public bool          hasAttachments = true;
    [BoxGroup("Attachments")]
    [ShowIf("hasAttachments", true)]
    public List<AttachmentData> attachments;

    [BoxGroup("Reloading")]
    public float         reloadTime        = 1f;
    /// <summary>
    /// reloadSingleRound and reloadOnlyWhenEmpty hide each other, so once one is ticked the
    /// inspector stops offering the other.
    /// </summary>
    [BoxGroup("Reloading")]
    [HideIf("reloadOnlyWhenEmpty", true)]
    public bool          reloadSingleRound = false;
    [BoxGroup("Reloading")]
    [HideIf("reloadSingleRound", true)]
    public bool          reloadOnlyWhenEmpty = false;

    [BoxGroup("Ammo")]
    public AmmoData      ammo;
    [BoxGroup("Ammo")]
    public bool          infiniteAmmo;
    [BoxGroup("Ammo")]
    public int           ammoMagazineMax = 10;
    [BoxGroup("Ammo")]
    public int           ammoStartingMagazine;
    [BoxGroup("Ammo")]
    [HideIf("infiniteAmmo", true)]
    public int           ammoStartingTotal = 100;
    [BoxGroup("Ammo")]
    [HideIf("infiniteAmmo", true)]
    public int           ammoTotalMax      = 200;
    [BoxGroup("Ammo")]
    public bool          hasBurstMode;
    [BoxGroup("Ammo")]
    [ShowIf("hasBurstMode", true)]
    public int           ammoBurstCount = 3;

    [BoxGroup("Shell")]
    [InfoBox("(Ammo has the shell prefab.)", InfoMessageType.Info)]
    public bool ejectsShells = true;
    [BoxGroup("Shell")]
    [ShowIf("ejectsShells", true)]
    public Directions    shellDirection = Directions.Right;
    [BoxGroup("Shell")]
    [ShowIf("ejectsShells", true)]
    public Directions    shellRotation;
    [BoxGroup("Shell")]
    [ShowIf("ejectsShells", true)]
    public float         shellSpeed = 1f;

    [BoxGroup("Chargeable")]
    public bool          chargeable;
    [BoxGroup("Chargeable")]
    [ShowIf("chargeable", true)]
    public float         chargeRate;
    [BoxGroup("Chargeable")]
    [ShowIf("chargeable", true)]
    public float         chargeMax;

    [BoxGroup("Audio")]
    public SimpleAudioEvent dropSound;
    [BoxGroup("Audio")]
    public SimpleAudioEvent ejectMagazineSound;
    [BoxGroup("Audio")]
    public SimpleAudioEvent emptySound;
    [BoxGroup("Audio")]
    public SimpleAudioEvent loadingRoundSound;
    [BoxGroup("Audio")]
    public SimpleAudioEvent pickupSound;
    [BoxGroup("Audio")]
    public SimpleAudioEvent reloadSound;
    [BoxGroup("Audio")]
    public SimpleAudioEvent reloadFailedSound;
    [BoxGroup("Audio")]
    public SimpleAudioEvent shootSound;
    [BoxGroup("Audio")]
    public SimpleAudioEvent attachmentSilencerSound;

    [BoxGroup("Recoil")]
    public bool          useRecoil;
    [BoxGroup("Recoil")]
    [ShowIf("useRecoil", true)]
    public Vector2       kickMinMax = new Vector2(0.05f, 0.2f);
    [BoxGroup("Recoil")]
    [ShowIf("useRecoil", true)]
    public Vector2       recoilAngleMinMax = new Vector2(3f, 5f);
    [BoxGroup("Recoil")]
    [ShowIf("useRecoil", true)]
    public float         recoilMoveSettleTime = 0.1f;
    [BoxGroup("Recoil")]
    [ShowIf("useRecoil", true)]
    public float         recoilRotationSettleTime = 0.1f;

    [BoxGroup("Spread")]
    public bool          useSpread;
    [BoxGroup("Spread")]
    [ShowIf("useSpread", true)]
    public float         spreadScaleLimit = 2f;
    [BoxGroup("Spread")]
    [ShowIf("useSpread", true)]
    public float         spreadZ = 10f;
    [BoxGroup("Spread")]
    [ShowIf("useSpread", true)]
    public int           spreadPelletCount = 1;
    /// <summary>
    /// These are the runtime ammo counts. Being private, Unity does not serialize them, so they
    /// stay at zero until SetupAmmo runs.
    /// </summary>
    private int          burst;
    private int          magazine;
    private int          total;
    private int          max;

    public AmmoType GetCurrentWeaponAmmoType
    {
        get => ammo.ammoType;
    }

    //getters, setters with clamp just in case
    public int Burst
    {
        get => burst;
        // Clamped to 0..ammoBurstCount; for example, with ammoBurstCount 3, assigning 5 stores 3
        // and assigning -1 stores 0.
        set => burst = Mathf.Clamp(value, 0, ammoBurstCount);
    }

    public int Magazine
    {
        get => magazine;
        // Clamped to 0..ammoMagazineMax, which also caps the Magazine += Total step in ReloadAmmo.
        set => magazine = Mathf.Clamp(value, 0, ammoMagazineMax);
    }

    public int Total
    {
        get => total;
        set
        {
            // Infinite ammo pins Total at -1 whatever is assigned, so the subtractions in the
            // reload methods leave it at -1.
            if (infiniteAmmo)
                total = -1;
            else
                total = Mathf.Clamp(value, 0, ammoTotalMax);
        }
    }

    public int Max
    {   
        get => max;
        set
        {
            // Unlike the other counters, Max has no clamp; with infinite ammo it is pinned to -1.
            if (infiniteAmmo)
                max = -1;
            else
                max = value;
        }
    }

    public bool IsAmmoAtMax()
    {
        // With infinite ammo Total stays at -1, so this returns false whenever ammoTotalMax is not
        // negative.
        return Total == ammoTotalMax;
    }

    public bool IsAmmoEmpty()
    {
        // An infinite weapon holds -1 rather than 0, so it never reports empty.
        return Total == 0;
    }

    //used to set default variables
    void OnEnable()
    {
        // A ScriptableObject's OnEnable runs when the asset loads, and a starting weapon is forced
        // to unlocked here even if the asset says otherwise.
        if (startingWeapon)
            unlocked = true;
        // The starting magazine is cut down to the magazine size; for example, 15 with
        // ammoMagazineMax 10 becomes 10.
        ammoStartingMagazine = Mathf.Clamp(ammoStartingMagazine, 0, ammoMagazineMax);
    }

    public void SetupAmmo(bool _weaponShouldStartWithAmmo)
    {
        //set default variables
        Burst = ammoBurstCount;
        // Without starting ammo the magazine begins empty while the reserve still gets
        // ammoStartingTotal, so the first reload fills the magazine.
        Magazine = (_weaponShouldStartWithAmmo) ? ammoStartingMagazine : 0;
        Total = (infiniteAmmo) ? -1 : ammoStartingTotal;
        // Max is assigned only here, either to the reserve cap or to -1.
        Max = (infiniteAmmo) ? -1 : ammoTotalMax;
        Debug.Log
        (
            "Ammo setup for weapon: " + name + "!\n" +
            ((infiniteAmmo) ? "Using infinite ammo\n" : string.Empty) +
            ((hasBurstMode) ? "Burst: " + Burst + " | " : string.Empty) +
            "Magazine: " + Magazine + " | Total: " + Total + " | Max: " + Max + "\n" +
            "Starting ammo - BurstCount: " + ammoBurstCount + " | MagazineMax: " + ammoMagazineMax + " | StartingTotal: " + ammoStartingTotal + " | TotalMax: " + ammoTotalMax
        );
    }

    public void ReloadAmmo(bool _dropMagazineWhenReloading)
    {
        // A dropped magazine takes its leftover rounds with it, so it is refilled from empty.
        if (_dropMagazineWhenReloading)
            Magazine = 0;
        //logic to reload based on how much ammo we can reload and how much we need
        int magReloadDifference = ammoMagazineMax - Magazine;
        // Enough reserve to top up fully, or infinite ammo; e.g. max 10, magazine 3, Total 20 gives
        // magazine 10, Total 13.
        if (Total >= magReloadDifference || infiniteAmmo)
        {
            Magazine = ammoMagazineMax;
            // The magazine was emptied above, so magReloadDifference already equals
            // ammoMagazineMax, and both branches take a full magazine's worth from Total.
            if (_dropMagazineWhenReloading)
                Total -= ammoMagazineMax;
            else
                Total -= magReloadDifference;
        }
        else
        {
            // When the reserve is too small, all that is left goes in; for example, max 10,
            // magazine 3 and Total 4 give magazine 7 and Total 0. Infinite ammo never reaches this
            // branch.
            Magazine += Total;
            Total = 0;
        }
        // Every reload, full or partial, also refills the burst counter.
        Burst = ammoBurstCount;
        Debug.Log(
            name + " Reloading - Ammo - Total: " + Total + " | Max: " + Max
        );
    }

    /// <summary>
    /// Moves one round from Total into the magazine.
    /// </summary>
    public void ReloadAmmoSingle()
    {
        // A round moves only if the magazine has room and the reserve holds at least one round, or
        // ammo is infinite. Otherwise nothing changes, but the log line still prints.
        if (Magazine < ammoMagazineMax && (Total > 0 || infiniteAmmo))
        {
            Magazine += 1;
            Total -= 1;
        }
        Debug.Log(name + " Reloading single round - Ammo - Magazine: " + Magazine + " | Total: " + Total);
    }
}
