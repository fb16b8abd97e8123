/*
 * Builds one fixed scene of managers, a top-down camera, the player, six weapons, a shotgun
 * pickup, an enemy and two barrels, then drives it one input line at a time. Build has to run
 * before Play or Status. It resets the engine, seeds the random numbers and passes Create to
 * Engine.Load, then subscribes to the ammo and pause events whose last values Status prints. Play
 * turns a line into held keys, axes and a kept mouse position, then steps the given number of
 * frames, calling Footsteps after each one. All shared state lives in static fields, so one scene
 * exists at a time.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The engine's part: builds the scene that a scene file would hold, runs the frames of one input line
/// and plays the run animation's Footstep event while the player moves.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Public so Status can read these after Create fills them; an entry that has been destroyed
    /// prints as "gone".
    /// </summary>
    public static Enemy enemy;
    public static ExplosiveBarrel[] barrels;

    /// <summary>
    /// Written only by the onAmmoChanged handler set up in Build, so these hold the last counts
    /// WeaponManager reported.
    /// </summary>
    static int magazine, total;
    static bool paused;
    /// <summary>
    /// mouse stays where the last line put it; lastPlayerPosition is compared each frame to detect
    /// movement.
    /// </summary>
    static Vector3 mouse, lastPlayerPosition;
    static Player lastPlayer;
    /// <summary>
    /// Game time at or after which the next Footstep may be sent.
    /// </summary>
    static float nextFootstep;
    /// <summary>
    /// Created once in Create and copied into every weapon's and ammo's data, so all weapons share
    /// these instances.
    /// </summary>
    static GameObject muzzleFlash, flashLight, fireLine, bulletImpact, explosion, shell;
    static SimpleAudioEvent emptySound, reloadSound, ejectSound, loadRoundSound, reloadFailedSound, pickupSound, silencedSound;

    public static void Build()
    {
        // Invariant culture makes float.Parse in Play and the F2 and "0.#" formats in Status use
        // '.' as the decimal mark on any machine.
        CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        // A fixed seed makes repeated runs draw the same random numbers.
        Random.InitState(1);
        Engine.layers[8] = "Weapon";
        // Per the camera comment in Create, (500, 500) is the screen point over the origin, so
        // aiming starts at the origin.
        mouse = new Vector3(500, 500, 0);
        paused = false;
        // With lastPlayer null, the first Footsteps call only records a position and sends
        // nothing.
        lastPlayer = null;
        nextFootstep = 0;
        Engine.Load(Create, typeof(GameManager), typeof(MenuManager), typeof(HotkeysManager), typeof(InventoryManager),
            typeof(EquipmentManager), typeof(WeaponManager), typeof(PlayerSounds), typeof(IKHandling));
        // Only the magazine and total counts are kept; the burst and max values are dropped.
        WeaponManager.instance.onAmmoChanged += (burst, inMagazine, inTotal, max) => { magazine = inMagazine; total = inTotal; };
        MenuManager.instance.onPauseMenu += isPaused => paused = isPaused;
    }

    /// <summary>
    /// Order matters here: the effects and sounds built before the ammo and weapons are read into
    /// their data at creation time, so building them later would leave those references null.
    /// </summary>
    static void Create()
    {
        GameObject managers = new GameObject("GameManager");
        GameManager gameManager = managers.AddComponent<GameManager>();
        managers.AddComponent<MenuManager>();
        managers.AddComponent<HotkeysManager>();
        InventoryManager inventory = managers.AddComponent<InventoryManager>();
        managers.AddComponent<EquipmentManager>();
        // Medkit heals 10; Helmet goes in the Head slot with armor +2 and damage +1.
        inventory.items.Add(ScriptableObject.CreateInstance<ConsumableData>(c => { c.name = "Medkit"; c.healthGain = 10; }));
        inventory.items.Add(ScriptableObject.CreateInstance<EquipmentData>(e => { e.name = "Helmet"; e.equipSlot = EquipmentSlot.Head; e.armorModifier = 2; e.damageModifier = 1; }));

        // Straight down from 21 m over the origin: 25 pixels a metre on the gun plane, (500, 500) at the origin.
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>().fieldOfView = 90;
        camera.transform.position = new Vector3(0, 21, 0);
        camera.transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);

        // GameManager keeps the prefab so a later respawn can instantiate it again.
        gameManager.playerPrefab = PlayerPrefab();
        gameManager.player = Object.Instantiate(gameManager.playerPrefab, Vector3.zero, Quaternion.identity).GetComponent<Player>();
        gameManager.player.name = "Player";

        muzzleFlash = Effect("MuzzleFlash", 0.05f, false);
        muzzleFlash.GetComponent<ParticleSystem>().playOnAwake = false;
        flashLight = Engine.NewPrefab("MuzzleLight");
        flashLight.AddComponent<Light>().enabled = false;
        fireLine = Engine.NewPrefab("FireLine");
        fireLine.AddComponent<LineRenderer>().enabled = false;
        bulletImpact = Effect("BulletImpact", 0.2f, true);
        explosion = Effect("Explosion", 1f, true);
        shell = Engine.NewPrefab("Shell");
        emptySound = Sound("empty-click");
        reloadSound = Sound("reload");
        ejectSound = Sound("eject-magazine");
        loadRoundSound = Sound("load-round");
        reloadFailedSound = Sound("reload-failed");
        pickupSound = Sound("weapon-pickup");
        silencedSound = Sound("silenced-shot");

        // Ammo sets damage to (value, value + 2): 9mm deals 4–6, Shells 2–4, Rockets and Grenades
        // 12–14. The last two have radius 3, so they explode.
        AmmoData bullets = Ammo("9mm", AmmoType.Bullet, 4, 0);
        AmmoData shells = Ammo("Shells", AmmoType.Bullet, 2, 0);
        AmmoData rockets = Ammo("Rockets", AmmoType.Rocket, 12, 3);
        AmmoData grenades = Ammo("Grenades", AmmoType.Grenade, 12, 3);
        // The rocket's body is kinematic because Projectile.Update moves it through its transform;
        // the grenade's body is dynamic.
        rockets.prefab = ProjectilePrefab("Rocket", rockets, true);
        grenades.prefab = ProjectilePrefab("Grenade", grenades, false);

        WeaponManager weaponManager = new GameObject("WeaponManager").AddComponent<WeaponManager>();
        // Pistol: 6 rounds in the magazine, 18 in reserve, a cap of 4 × 18 = 72, and all three
        // attachments.
        weaponManager.AvailableWeapons.Add(WeaponPrefab("Pistol", bullets, 6, 18, d =>
        {
            d.startingWeapon = true;
            d.hasAttachments = true;
            d.attachments.Add(AttachmentItem("Flashlight", AttachmentType.Flashlight));
            d.attachments.Add(AttachmentItem("Laser sight", AttachmentType.LaserSight));
            d.attachments.Add(AttachmentItem("Silencer", AttachmentType.Silencer));
        }));
        weaponManager.AvailableWeapons.Add(WeaponPrefab("Rifle", bullets, 15, 45, d =>
        {
            d.fireMode = FireMode.Burst;
            d.hasBurstMode = true;
            d.roundsPerMinute = 600;
        }));
        weaponManager.AvailableWeapons.Add(WeaponPrefab("Machine gun", bullets, 20, 60, d =>
        {
            d.fireMode = FireMode.Auto;
            d.roundsPerMinute = 600;
            d.reloadOnlyWhenEmpty = true;
        }));
        // _setup runs after WeaponPrefab's defaults, so ammoTotalMax 16 replaces the default 4 × 8
        // = 32. The shotgun starts locked but can be picked up.
        Weapon shotgun = WeaponPrefab("Shotgun", shells, 4, 8, d =>
        {
            d.unlocked = false;
            d.pickupable = true;
            d.pickupRadius = 1f;
            d.useSpread = true;
            d.spreadPelletCount = 6;
            d.reloadSingleRound = true;
            d.reloadTime = 0.5f;
            d.ammoTotalMax = 16;
        });
        weaponManager.AvailableWeapons.Add(shotgun);
        weaponManager.AvailableWeapons.Add(WeaponPrefab("Rocket launcher", rockets, 1, 1, d =>
        {
            d.weaponType = WeaponType.Projectile;
            d.muzzleVelocity = 20;
            d.ejectsShells = false;
        }));
        weaponManager.AvailableWeapons.Add(WeaponPrefab("Grenade launcher", grenades, 1, 2, d =>
        {
            d.weaponType = WeaponType.Projectile;
            d.muzzleVelocity = 8;
            d.ejectsShells = false;
        }));
        // A scene copy of the shotgun prefab placed at (-4, 0, 2) serves as the pickup.
        Object.Instantiate(shotgun.gameObject, new Vector3(-4, 0, 2), Quaternion.identity).name = "Shotgun pickup";

        // The enemy stands 12 m ahead of the origin along z.
        enemy = EnemyAt(new Vector3(0, 0, 12));
        ExplosiveBarrelData barrelData = ScriptableObject.CreateInstance<ExplosiveBarrelData>(b =>
        {
            b.name = "Explosive barrel";
            b.explosionEffect = explosion;
            b.explosionRadius = 3;
            b.explosionSound = Sound("barrel-explosion");
            b.hitEffectSound = Sound("barrel-hit");
            // ~0 sets every bit, so the mask covers all layers.
            b.collisionMask = ~0;
            b.damageType = DamageType.High;
            b.damage = new Vector2(20, 30);
        });
        // The barrels are 1.5 m apart, which is inside each other's 3 m explosionRadius.
        barrels = new[] { BarrelAt(new Vector3(6, 0, 6), barrelData), BarrelAt(new Vector3(7.5f, 0, 6), barrelData) };

        GameObject dev = new GameObject("Dev");
        dev.AddComponent<Dev>().scriptsContainer = Child(dev, "Scripts", Vector3.zero);
        new GameObject("Label").AddComponent<LookAtCamera>().transform.position = new Vector3(-3, 2, 0);
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps _localPosition relative to the parent.
    /// </summary>
    static GameObject Child(GameObject _parent, string _name, Vector3 _localPosition)
    {
        GameObject child = new GameObject(_name);
        child.transform.SetParent(_parent.transform, false);
        child.transform.localPosition = _localPosition;
        return child;
    }

    /// <summary>
    /// Each call builds a new event holding one 0.3 s clip. Nothing is cached, so two calls with
    /// the same name give separate objects.
    /// </summary>
    static SimpleAudioEvent Sound(string _clip)
    {
        return ScriptableObject.CreateInstance<SimpleAudioEvent>(s => s.clips = new[] { new AudioClip { name = _clip, length = 0.3f } });
    }

    /// <summary>
    /// Only effects built with _autoDestroy get AutoDestroyParticleSystem; MuzzleFlash and
    /// EnemyDeath do not.
    /// </summary>
    static GameObject Effect(string _name, float _lifetime, bool _autoDestroy)
    {
        GameObject effect = Engine.NewPrefab(_name);
        effect.AddComponent<ParticleSystem>().startLifetime = _lifetime;
        if (_autoDestroy)
            effect.AddComponent<AutoDestroyParticleSystem>();
        return effect;
    }

    /// <summary>
    /// The player has 30 max health, its weapon holder at 1.2 m height and 0.2 m forward, and four
    /// AudioSources on one child.
    /// </summary>
    static GameObject PlayerPrefab()
    {
        GameObject player = Engine.NewPrefab("Player");
        player.tag = "Player";
        player.AddComponent<Rigidbody>().isKinematic = true;
        player.AddComponent<CapsuleCollider>().center = new Vector3(0, 0.9f, 0);
        player.AddComponent<Animator>();
        player.AddComponent<PlayerController>();
        Player script = player.AddComponent<Player>();
        script.maxHealth.baseValue = 30;
        script.weaponHolder = Child(player, "WeaponHolder", new Vector3(0, 1.2f, 0.2f)).transform;
        PlayerSounds sounds = player.AddComponent<PlayerSounds>();
        sounds.audioSources = Child(player, "AudioSources", Vector3.zero);
        for (int i = 0; i < 4; i++)
            sounds.audioSources.AddComponent<AudioSource>();
        sounds.footstepsSound = Sound("footstep");
        sounds.deathSound = Sound("player-death");
        player.AddComponent<IKHandling>();
        return player;
    }

    /// <summary>
    /// explosionRadius &gt; 0 picks the explosive variant throughout: hitForce 500 instead of 5,
    /// the explosion effect instead of bulletImpact, and the "explosion" sound. For example,
    /// Rockets (12, 3) give damage (12, 14) and hitForce 500.
    /// </summary>
    static AmmoData Ammo(string _name, AmmoType _type, float _damage, float _explosionRadius)
    {
        return ScriptableObject.CreateInstance<AmmoData>(a =>
        {
            a.name = _name;
            a.ammoType = _type;
            a.damageType = DamageType.Low;
            a.damage = new Vector2(_damage, _damage + 2);
            a.speedType = SpeedType.Low;
            a.speed = new Vector2(15, 20);
            a.hitForce = _explosionRadius > 0 ? 500 : 5;
            a.explosionRadius = _explosionRadius;
            a.collisionMask = ~0;
            a.affectedByGravity = false;
            a.delay = 1f;
            a.hitEffectPrefab = _explosionRadius > 0 ? explosion : bulletImpact;
            a.hitSound = Sound(_explosionRadius > 0 ? "explosion" : "bullet-hit");
            a.shellPrefab = shell;
        });
    }

    static GameObject ProjectilePrefab(string _name, AmmoData _ammo, bool _kinematic)
    {
        GameObject projectile = Engine.NewPrefab(_name);
        projectile.AddComponent<Rigidbody>().isKinematic = _kinematic;
        projectile.AddComponent<Projectile>().data = _ammo;
        return projectile;
    }

    /// <summary>
    /// Flashlight and LaserSight require a Light and a LineRenderer, so these are added first,
    /// disabled, to match IsEnabled starting false. The returned data points back at the model
    /// through prefabModel.
    /// </summary>
    static AttachmentData AttachmentItem(string _name, AttachmentType _type)
    {
        GameObject model = Engine.NewPrefab(_name);
        model.AddComponent<Rigidbody>().isKinematic = true;
        Attachment attachment;
        if (_type == AttachmentType.Flashlight)
        {
            model.AddComponent<Light>().enabled = false;
            attachment = model.AddComponent<Flashlight>();
        }
        else if (_type == AttachmentType.LaserSight)
        {
            model.AddComponent<LineRenderer>().enabled = false;
            attachment = model.AddComponent<LaserSight>();
        }
        else
            attachment = model.AddComponent<Silencer>();
        attachment.data = ScriptableObject.CreateInstance<AttachmentData>(a =>
        {
            a.name = _name;
            a.attachmentType = _type;
            a.unlocked = true;
            a.prefabModel = model;
        });
        return attachment.data;
    }

    /// <summary>
    /// Builds the weapon prefab and its data with shared defaults, then runs _setup last so it can
    /// override any of them.
    /// </summary>
    static Weapon WeaponPrefab(string _name, AmmoData _ammo, int _magazine, int _total, System.Action<WeaponData> _setup)
    {
        GameObject prefab = Engine.NewPrefab(_name);
        prefab.AddComponent<Rigidbody>().isKinematic = true;
        prefab.AddComponent<SphereCollider>().radius = 0.3f;
        Weapon weapon = prefab.AddComponent<Weapon>();
        // Every weapon pickup gives 8 rounds.
        prefab.AddComponent<WeaponPickup>().ammoAmount = 8;
        Transform firePoint = Child(prefab, "FirePoint", new Vector3(0, 0, 0.25f)).transform;
        Transform mount = Child(prefab, "Mount", new Vector3(0, 0.05f, 0.1f)).transform;
        // The fire point, the muzzle flash, both flash lights and the silencer all share one
        // transform 0.25 m ahead; the flashlight and laser share the mount.
        weapon.firePointTransform = weapon.muzzleFlashTransform = weapon.muzzleFlashLightTransform = firePoint;
        weapon.muzzleFlashAreaLightTransform = weapon.silencerTransform = firePoint;
        weapon.flashlightTransform = weapon.laserSightTransform = mount;
        weapon.shellEjectionTransform = Child(prefab, "ShellEjection", new Vector3(0.05f, 0, 0)).transform;
        weapon.LeftHandIKTarget = Child(prefab, "LeftHand", new Vector3(-0.05f, -0.05f, 0.1f)).transform;
        weapon.RightHandIKTarget = Child(prefab, "RightHand", new Vector3(0, -0.05f, -0.1f)).transform;
        // "Machine gun" becomes "machine-gun", giving sounds such as "machine-gun-shot".
        string clip = _name.ToLowerInvariant().Replace(' ', '-');
        weapon.data = ScriptableObject.CreateInstance<WeaponData>(d =>
        {
            d.name = _name;
            d.prefab = prefab;
            d.unlocked = true;
            d.weaponType = WeaponType.Raycast;
            d.fireMode = FireMode.Single;
            d.roundsPerMinute = 300;
            d.ammo = _ammo;
            d.ammoMagazineMax = d.ammoStartingMagazine = _magazine;
            d.ammoStartingTotal = _total;
            // The default reserve cap is four times the starting total, e.g. Rifle 45 → 180.
            d.ammoTotalMax = 4 * _total;
            d.hasAttachments = false;
            d.prefabMuzzleFlash = muzzleFlash;
            d.prefabMuzzleFlashLight = d.prefabMuzzleFlashAreaLight = flashLight;
            d.prefabFireLine = fireLine;
            d.shootSound = Sound(clip + "-shot");
            d.dropSound = Sound(clip + "-drop");
            d.emptySound = emptySound;
            d.reloadSound = reloadSound;
            d.ejectMagazineSound = ejectSound;
            d.loadingRoundSound = loadRoundSound;
            d.reloadFailedSound = reloadFailedSound;
            d.pickupSound = pickupSound;
            d.attachmentSilencerSound = silencedSound;
            _setup(d);
        });
        return weapon;
    }

    /// <summary>
    /// The enemy has two colliders, a body capsule and a 0.6 m reach sphere. Projectile's damaged
    /// list makes one explosion hurt it only once.
    /// </summary>
    static Enemy EnemyAt(Vector3 _position)
    {
        GameObject enemy = new GameObject("Enemy");
        enemy.transform.position = _position;
        enemy.AddComponent<Rigidbody>().isKinematic = true;
        enemy.AddComponent<NavMeshAgent>();
        enemy.AddComponent<CapsuleCollider>().center = new Vector3(0, 0.9f, 0);
        SphereCollider reach = enemy.AddComponent<SphereCollider>();
        reach.center = new Vector3(0, 0.9f, 0);
        reach.radius = 0.6f;
        // Its death clip: 2 s, a quarter played.
        enemy.AddComponent<Animator>().SetCurrentClip(0, new AnimationClip { name = "Death", length = 2f }, 0.25f);
        Enemy script = enemy.AddComponent<Enemy>();
        script.deathEffect = Effect("EnemyDeath", 1f, false).GetComponent<ParticleSystem>();
        Child(enemy, "Body", Vector3.zero).AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material { name = "Skin" };
        Child(enemy, "Head", new Vector3(0, 1.7f, 0)).AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material { name = "Skin" };
        return script;
    }

    static ExplosiveBarrel BarrelAt(Vector3 _position, ExplosiveBarrelData _data)
    {
        GameObject barrel = new GameObject("Barrel");
        barrel.transform.position = _position;
        barrel.AddComponent<AudioSource>();
        Rigidbody body = barrel.AddComponent<Rigidbody>();
        // With gravity off and a 20 kg mass, only forces such as explosions move a barrel.
        body.mass = 20;
        body.useGravity = false;
        barrel.AddComponent<CapsuleCollider>().center = new Vector3(0, 0.9f, 0);
        ExplosiveBarrel script = barrel.AddComponent<ExplosiveBarrel>();
        script.data = _data;
        script.maxHealth.baseValue = 10;
        return script;
    }

    /// <summary>
    /// One input line: "frames [KeyCode …] [Axis=value …] [mouse=x,y]"; an underscore in an axis name
    /// stands for a space. The mouse stays where it was last put.
    /// </summary>
    public static void Play(string _line)
    {
        // words[0] is the frame count; every later word is a mouse setting, an axis or a key.
        string[] words = _line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        List<KeyCode> keys = new List<KeyCode>();
        Dictionary<string, float> axes = new Dictionary<string, float>();
        for (int i = 1; i < words.Length; i++)
        {
            // "mouse=x,y" sets the kept mouse, another "name=value" sets an axis, and a bare word
            // is parsed as a KeyCode name. For example, "30 W Horizontal=1 mouse=600,500" gives
            // keys [W], Horizontal 1 and mouse (600, 500).
            string[] pair = words[i].Split('=');
            if (pair[0] == "mouse")
            {
                string[] xy = pair[1].Split(',');
                mouse = new Vector3(float.Parse(xy[0]), float.Parse(xy[1]), 0);
            }
            else if (pair.Length == 2)
                axes[pair[0].Replace('_', ' ')] = float.Parse(pair[1]);
            else
                keys.Add((KeyCode)System.Enum.Parse(typeof(KeyCode), words[i]));
        }
        // The input is set once, so the same keys and axes hold for every frame of the line.
        Input.Set(keys, axes, mouse);
        // A count of zero or less steps no frames; a count that is not a number throws
        // FormatException before any frame runs.
        for (int frames = int.Parse(words[0]); frames > 0; frames--)
        {
            Engine.Step();
            Footsteps();
        }
    }

    /// <summary>
    /// Sends Footstep at most once per 0.4 s of game time, and only on frames where the same player
    /// has moved. For example, movement starting at t = 1.0 sends at 1.0, then not before 1.4.
    /// </summary>
    static void Footsteps()
    {
        Player player = GameManager.instance.player;
        // The player is null after death until a respawn.
        if (player == null)
            return;
        // Comparing with lastPlayer skips the first frame of a new player, so a jump to the spawn
        // point does not count as movement.
        if (player == lastPlayer && Vector3.Distance(player.transform.position, lastPlayerPosition) > 0 && Time.time >= nextFootstep)
        {
            player.gameObject.SendMessage("Footstep");
            nextFootstep = Time.time + 0.4f;
        }
        lastPlayer = player;
        lastPlayerPosition = player.transform.position;
    }

    /// <summary>
    /// Produces one line such as "t=1.50 player (x, y, z) health 30 | Pistol 6/18 | enemy 30 |
    /// barrels 10 10", with " | game over" and " | paused" added when they apply.
    /// </summary>
    public static string Status()
    {
        Player player = GameManager.instance.player;
        Weapon weapon = WeaponManager.instance.CurrentWeapon;
        List<string> barrelHealth = new List<string>();
        foreach (ExplosiveBarrel barrel in barrels)
            barrelHealth.Add(Health(barrel));
        return string.Format("t={0:F2} player {1} health {2} | {3} | enemy {4} | barrels {5}{6}{7}",
            Time.time, player == null ? "gone" : player.transform.position.ToString(), Health(player),
            weapon == null ? "no weapon" : weapon.data.name + " " + magazine + "/" + total,
            Health(enemy), string.Join(" ", barrelHealth),
            GameManager.instance.gameOver ? " | game over" : string.Empty, paused ? " | paused" : string.Empty);
    }

    /// <summary>
    /// "0.#" prints at most one decimal and no trailing zero: 27.5 → "27.5", 30 → "30".
    /// </summary>
    static string Health(Character _character)
    {
        return _character == null ? "gone" : _character.CurrentHealth.ToString("0.#");
    }
}
