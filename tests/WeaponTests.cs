/*
 * Drives the example scene through SceneTest, one input line per frame batch, and checks how the
 * weapon manager and its weapons respond: the copies made into the player's weapon holder, the
 * single, burst, auto, spread, rocket and grenade shots, reloads, ammo bookkeeping, weapon
 * switching, attachments, pickups and aiming. Each test starts from a freshly built scene with the
 * pistol held, 6 in the magazine and 18 in total.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WeaponTests : SceneTest
{
    /// <summary>
    /// Lists the holder's children in order, marking each inactive one with " (hidden)", so the
    /// tests can compare both order and visibility in one assertion.
    /// </summary>
    static List<string> Children(Transform _parent)
    {
        List<string> names = new List<string>();
        foreach (Transform child in _parent)
            names.Add(child.name + (child.gameObject.activeSelf ? "" : " (hidden)"));
        return names;
    }

    [Fact]
    public void SetUpCopiesEveryWeaponAndShowsTheStartingOneAtStartAndOnRespawn()
    {
        string[] expected = { "Pistol", "Rifle (hidden)", "Machine gun (hidden)", "Shotgun (hidden)", "Rocket launcher (hidden)", "Grenade launcher (hidden)" };
        Assert.Equal(expected, Children(Player.weaponHolder));
        Assert.Equal(6, Current.data.Magazine);
        Assert.Equal(18, Current.data.Total);
        Assert.NotNull(Current.muzzleFlashLight);
        Assert.Single(Current.fireLines);
        Assert.NotNull(Current.attachmentSilencer);

        // Switching to the rifle first means the later check can only pass if the respawn brings
        // back the pistol rather than keeping the rifle.
        Play("1 Alpha2");
        Weapon changed = null;
        int magazine = 0;
        Manager.onWeaponChanged += _weapon => changed = _weapon;
        Manager.onAmmoChanged += (_burst, _magazine, _total, _max) => magazine = _magazine;
        Play("1 F1");
        Play("1 Return");

        // After F1 and Return the holder shows the same set with only the pistol active, the
        // change event hands over the current weapon, and the ammo event reports the pistol's full
        // magazine of 6.
        Assert.Equal(expected, Children(Player.weaponHolder));
        Assert.Same(Current, changed);
        Assert.Equal("Pistol", changed.data.name);
        Assert.Equal(6, magazine);

        // A second manager added at run time is gone a frame later (a destroyed Unity object
        // compares equal to null), and the holder keeps one copy of each weapon.
        WeaponManager second = new GameObject("WeaponManager").AddComponent<WeaponManager>();
        Play("1");
        Assert.True(second == null);
        Assert.Equal(expected, Children(Player.weaponHolder));
    }

    [Fact]
    public void ARaycastShotHitsTheNearestColliderAndAMissDrawsTheLineToRange()
    {
        // At 650,650 the shot strikes the first barrel: one round is spent, the barrel takes
        // damage, both hit sounds play, an impact effect is spawned and the barrel's body is
        // pushed.
        string log = Play("2 Mouse0 mouse=650,650");

        ExplosiveBarrel barrel = Scene.barrels[0];
        Assert.Equal(5, Current.data.Magazine);
        Assert.Equal(6f, barrel.CurrentHealth);
        Assert.Contains("Sound: barrel-hit", log);
        Assert.Contains("Sound: bullet-hit at", log);
        Assert.NotNull(GameObject.Find("BulletImpact(Clone)"));
        Assert.True(barrel.GetComponent<Rigidbody>().velocity.sqrMagnitude > 0);

        Play("10");
        // Aiming at 500,0 misses everything, so the fire line is drawn out to the weapon's full
        // range of 100.
        Play("1 Mouse0 mouse=500,0");
        LineRenderer line = Current.fireLines[0];
        Assert.Equal(100, Vector3.Distance(line.GetPosition(0), line.GetPosition(1)), 3);

        Current.data.hasShootingEffects = false;
        Manager.AvailableWeapons[3].data.hasShootingEffects = false;
        Manager.AvailableWeapons[3].data.unlocked = true;
        Play("10");
        Play("1 F1");
        Play("1 Return");
        Play("1 mouse=500,800");
        // The pistol deals 4 damage to the enemy at 500,800, while one shotgun pellet deals 2.
        Assert.Contains("Enemy took 4 damage", Play("1 Mouse0"));
        Play("10 Alpha4");
        Assert.Contains("Enemy took 2 damage", Play("1 Mouse0"));
    }

    [Fact]
    public void SingleFiresOnceAPullBurstItsCountAPullAndAutoWhileHeld()
    {
        // Holding the button for 30 frames is one pull, so the single-shot pistol fires once: 6
        // becomes 5.
        Play("30 Mouse0");
        Assert.Equal(5, Current.data.Magazine);

        Play("1 Alpha2");
        Play("30 Mouse0");
        Assert.Equal(12, Current.data.Magazine);
        // The empty frame releases the button so the next hold counts as a new pull; each rifle
        // pull spends three rounds, 12 and then 9.
        Play("1");
        Play("30 Mouse0");
        Assert.Equal(9, Current.data.Magazine);

        Play("1 Alpha3");
        // Only the machine gun keeps firing while the button stays held, so 50 frames drain it
        // below 12.
        Play("50 Mouse0");
        Assert.True(Current.data.Magazine < 12);
    }

    [Fact]
    public void SpreadFiresEveryPelletInAConeAndPlaysTheHitSoundOnce()
    {
        Manager.AvailableWeapons[3].data.unlocked = true;
        // Moving the player to (5,0,5) puts the barrels inside the pellets' cone from that spot.
        Player.transform.position = new Vector3(5, 0, 5);
        Play("1 Alpha4 mouse=650,650");

        string log = Play("1 Mouse0");

        // Six enabled lines with six different end points show that every pellet got its own
        // direction; several pellets hit barrels, yet the hit sound plays only once per shot.
        Assert.Equal(6, Current.fireLines.Count(_line => _line.enabled));
        Assert.Equal(6, Current.fireLines.Select(_line => _line.GetPosition(1)).Distinct().Count());
        Assert.Equal(1, Count(log, "Sound: bullet-hit"));
        Assert.True(Count(log, "Barrel took 2 damage") > 1);
    }

    [Fact]
    public void ARocketFliesAtMuzzleVelocityAndExplodesOnWhatItHits()
    {
        Play("1 Alpha5 mouse=650,650");
        Play("1 Mouse0");
        Projectile rocket = GameObject.Find("Rocket(Clone)").GetComponent<Projectile>();
        Vector3 start = rocket.transform.position;
        Play("1");

        Assert.Equal(20f, rocket.Speed);
        // One frame at a speed of 20 covers 0.4, which points to a step of 0.02 s.
        Assert.Equal(0.4f, Vector3.Distance(start, rocket.transform.position), 3);
        Assert.Contains("Sound: explosion at", Play("30"));
        Assert.True(rocket == null);
        // The rocket's explosion destroys both barrels, the second one through the first barrel's
        // blast.
        Assert.True(Scene.barrels[0] == null && Scene.barrels[1] == null);
    }

    [Fact]
    public void AGrenadeIsThrownAndGoesOffAfterItsDelay()
    {
        Play("1 Alpha6 mouse=650,650");
        Play("1 Mouse0");

        // Nothing explodes within 45 frames of the throw, and the grenade goes off in the next 10.
        Assert.DoesNotContain("explosion", Play("45"));
        Assert.Contains("Sound: explosion at", Play("10"));
        Assert.True(Scene.barrels[0] == null && Scene.barrels[1] == null);
    }

    [Fact]
    public void ReloadRefillsTheMagazineFromTheTotalOrDropsTheMagazine()
    {
        // Two shots eleven frames apart leave 4; 45 frames into the reload nothing has moved yet,
        // and after 10 more the magazine is 6 and the total has paid 2 (18 to 16).
        Play("1 Mouse0");
        Play("11");
        Play("1 Mouse0");
        Play("1 R");
        Assert.True(Current.IsReloading);
        Play("45");
        Assert.Equal(4, Current.data.Magazine);
        Play("10");
        Assert.Equal(6, Current.data.Magazine);
        Assert.Equal(16, Current.data.Total);

        // When the magazine is dropped, the 5 rounds left in it are lost: refilling to 6 takes the
        // whole 6 from the total, 16 to 10.
        Manager.dropMagazineWhenReloading = true;
        Play("1 Mouse0");
        Play("1 R");
        Play("55");
        Assert.Equal(6, Current.data.Magazine);
        Assert.Equal(10, Current.data.Total);
    }

    [Fact]
    public void ReloadOnlyWhenEmptyIgnoresRAndReloadsItselfOnceEmpty()
    {
        // The machine gun ignores R while rounds remain, then starts reloading by itself once 130
        // held frames have emptied it.
        Play("1 Alpha3");
        Play("1 R");
        Assert.False(Current.IsReloading);

        Play("130 Mouse0");
        Assert.Equal(0, Current.data.Magazine);
        Assert.True(Current.IsReloading);
        Play("60");
        Assert.Equal(20, Current.data.Magazine);
        Assert.Equal(40, Current.data.Total);
    }

    [Fact]
    public void SingleRoundReloadLoadsRoundByRoundUntilShootStopsIt()
    {
        Manager.AvailableWeapons[3].data.unlocked = true;
        Play("1 Alpha4");
        // Two shots leave 2; after 27 frames of reloading one round has been loaded (3) and one
        // taken from the total (7).
        Play("1 Mouse0");
        Play("20");
        Play("1 Mouse0");
        Play("1 R");
        Play("27");
        Assert.Equal(3, Current.data.Magazine);
        Assert.Equal(7, Current.data.Total);

        // Firing during a single-round reload stops it at once and spends a round, 3 to 2.
        Play("2 Mouse0");
        Assert.False(Current.IsReloading);
        Assert.Equal(2, Current.data.Magazine);

        Play("1 R");
        Play("60");
        Assert.Equal(4, Current.data.Magazine);
    }

    [Fact]
    public void AnEmptyMagazineClicksOnceAndReloadWithNoAmmoLeftFails()
    {
        // Aiming at 500,0 sends the rocket off into empty space so that nothing in the scene is
        // hit.
        Play("1 Alpha5 mouse=500,0");
        Play("1 Mouse0");
        Play("60");
        Assert.Equal(1, Current.data.Magazine);
        Assert.Contains("Sound: rocket-launcher-shot", Play("1 Mouse0"));

        // Holding fire on an empty magazine clicks once per pull and not every frame; R with no
        // ammo left plays the failure sound.
        Assert.Equal(1, Count(Play("10 Mouse0"), "Sound: empty-click"));
        Assert.Contains("Sound: reload-failed", Play("1 R"));
    }

    [Fact]
    public void SwitchingWeaponsStopsTheReload()
    {
        Play("1 Mouse0");
        Play("1 R");
        // Switching weapons 10 frames into the pistol's reload cancels it, and returning finds the
        // pistol untouched at 5 and 18.
        Play("10 Alpha2");
        Play("60");
        Play("1 Alpha1");

        Assert.Equal(5, Current.data.Magazine);
        Assert.Equal(18, Current.data.Total);
    }

    [Fact]
    public void TheSharedPoolKeepsOneTotalPerAmmoType()
    {
        // Ammo is pooled by type here, and the rocket launcher is set to infinite ammo.
        Manager.shareAmmoOfSameType = true;
        Manager.AvailableWeapons[3].data.unlocked = true;
        Manager.AvailableWeapons[4].data.infiniteAmmo = true;
        Play("1 F1");
        Play("1 Return");
        int total = 0;
        Manager.onAmmoChanged += (_burst, _magazine, _total, _max) => total = _total;

        Play("1 Mouse0");
        Play("1 R");
        Play("55");
        // The pool total does not change when switching to the rifle, while the rifle's own Total
        // reads 45.
        Assert.Equal(59, total);
        Play("1 Alpha2");
        Assert.Equal(59, total);
        Assert.Equal(45, Current.data.Total);

        // Taking 9 from the pool gives 59 to 50; asking for 51 is more than the 50 held, so the
        // call returns false and nothing is taken.
        Assert.True(Manager.SubtractAmmo(Current.data, 9));
        Assert.Equal(50, total);
        Assert.False(Manager.SubtractAmmo(Current.data, 51));
        Assert.Equal(50, total);

        Play("1 Alpha4");
        Play("1 Mouse0");
        Play("11");
        Play("1 Mouse0");
        Play("1 R");
        Play("60");
        // The shotgun's single-round reload draws on the same pool: it loads 2 rounds, 50 to 48.
        Assert.Equal(4, Current.data.Magazine);
        Assert.Equal(48, total);

        Play("1 Alpha5 mouse=500,1000");
        Play("1 Mouse0");
        Play("60");
        // The infinite-ammo rocket launcher still reloads to its magazine of 1.
        Assert.Equal(1, Current.data.Magazine);
    }

    [Fact]
    public void HotkeysAndTheWheelSwitchWeaponsButNotToALockedOne()
    {
        Play("1 Alpha3");
        Assert.Equal("Machine gun", Current.data.name);
        // The shotgun is still locked, so Alpha4 leaves the machine gun in hand.
        Play("1 Alpha4");
        Assert.Equal("Machine gun", Current.data.name);

        // A positive wheel step selects the previous weapon and a negative one the next.
        Play("1 Mouse_ScrollWheel=1");
        Assert.Equal("Rifle", Current.data.name);
        Play("1 Mouse_ScrollWheel=-1");
        Assert.Equal("Machine gun", Current.data.name);
    }

    [Fact]
    public void AttachmentKeysToggleTheCurrentWeaponsUnlockedAttachments()
    {
        Play("1 L mouse=650,650");
        Play("1 F");
        Play("1 K");
        LineRenderer laser = Current.attachmentLaserSight.GetComponent<LineRenderer>();
        Assert.True(laser.enabled);
        // With the laser on and the aim at 650,650, the beam ends on the barrel, closer than 10,
        // instead of at full range.
        Assert.True(Vector3.Distance(laser.GetPosition(0), laser.GetPosition(1)) < 10);
        Assert.True(Current.attachmentFlashlight.GetComponent<Light>().enabled);
        Assert.Contains("Sound: silenced-shot", Play("1 Mouse0"));

        // A locked silencer ignores K; setting devMode on its data lets K toggle it off again.
        Current.attachmentSilencer.data.unlocked = false;
        Play("1 K");
        Assert.True(Current.attachmentSilencer.IsEnabled);
        Current.attachmentSilencer.data.devMode = true;
        Play("1");
        Play("1 K");
        Assert.False(Current.attachmentSilencer.IsEnabled);
    }

    [Fact]
    public void WalkingOverTheLyingShotgunUnlocksItAndAddsItsAmmo()
    {
        WeaponData shotgun = Manager.AvailableWeapons[3].data;
        // Walking left and then up carries the player over the shotgun lying in the scene, which
        // unlocks it, adds its ammo and removes the pickup.
        Play("40 Horizontal=-1");
        string log = Play("20 Vertical=1");

        Assert.True(shotgun.unlocked);
        Assert.Equal(16, shotgun.Total);
        Assert.Contains("Sound: weapon-pickup", log);
        Assert.True(GameObject.Find("Shotgun pickup") == null);
    }

    [Fact]
    public void AmmoCallsAddTakeOrRefuseAndDropWeaponLocksIt()
    {
        WeaponData pistol = Current.data;
        // Picking up 10 gives 18 to 28 and taking 8 leaves 20; asking for 21 is refused with the
        // total unchanged, as is any pickup once Total is at Max.
        Assert.True(Manager.PickupAmmo(pistol, 10));
        Assert.Equal(28, pistol.Total);
        Assert.True(Manager.SubtractAmmo(pistol, 8));
        Assert.Equal(20, pistol.Total);
        Assert.False(Manager.SubtractAmmo(pistol, 21));
        Assert.Equal(20, pistol.Total);
        pistol.Total = pistol.Max;
        Assert.False(Manager.PickupAmmo(pistol, 1));

        Play("1 Mouse0");
        pistol.Total = 0;
        // The dev refill restores both the magazine (6) and the total, to 72 here.
        Manager.DevGiveFullAmmo();
        Assert.Equal(6, pistol.Magazine);
        Assert.Equal(72, pistol.Total);

        // Dropping the rifle locks it, so Alpha2 then leaves the pistol in hand.
        Manager.DropWeapon(Manager.AvailableWeapons[1]);
        Play("1 Alpha2");
        Assert.Equal("Pistol", Current.data.name);

        pistol.infiniteAmmo = true;
        Assert.True(Manager.SubtractAmmo(pistol, 1000));
    }

    [Fact]
    public void AimTurnsThePlayerAndTheWeaponHolderButNotTheHolderWhileReloading()
    {
        // The mouse at 750,500 lies to the player's +x side; both the player and the holder turn
        // to face it.
        Play("1 mouse=750,500");
        Assert.True(Player.transform.forward.x > 0.999f);
        Assert.True(Player.weaponHolder.forward.x > 0.99f);

        Manager.Aim(new Vector3(0, 1.2f, -10));
        Assert.True(Player.weaponHolder.forward.z < -0.99f);
        Play("1 Mouse0");
        // While reloading, the holder no longer follows the aim point behind the player and keeps
        // facing +x.
        Play("1 R");
        Manager.Aim(new Vector3(0, 1.2f, -10));
        Assert.True(Player.weaponHolder.forward.x > 0.99f);
    }

    [Fact]
    public void QuittingLocksTheWeaponsUnlockedDuringPlay()
    {
        WeaponData shotgun = Manager.AvailableWeapons[3].data;
        Manager.PickupWeapon(Manager.AvailableWeapons[3], 0);
        Assert.True(shotgun.unlocked);

        // Quitting locks the shotgun, which was unlocked during play, but the starting pistol
        // stays unlocked.
        Engine.Quit();

        Assert.False(shotgun.unlocked);
        Assert.True(Current.data.unlocked);
    }
}
