/*
 * Drives the same scene through the world around the weapons: player movement and pause, health,
 * death and respawn, the enemy's chase, lunge and death, barrel explosions, player sounds, hand
 * IK, inventory items, dev keys, labels and spent effects. Positions are compared within a
 * millimetre and health values exactly, each traced from the player's 30 starting health.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class WorldTests : SceneTest
{
    static void Near(Vector3 _expected, Vector3 _actual)
    {
        Assert.True(Vector3.Distance(_expected, _actual) < 0.001f, "expected " + _expected + ", was " + _actual);
    }

    [Fact]
    public void TheAxesMoveThePlayerButNotAfterGameOver()
    {
        // The velocity set in a frame's Update moves the body from the next FixedUpdate on.
        Play("10 Horizontal=1 Vertical=-1");
        // Ten frames give nine fixed steps of 0.1 along each axis, ending at 0.9 and -0.9.
        Near(new Vector3(0.9f, 0, -0.9f), Player.transform.position);

        // With the game over the axes are ignored and the player stays where it was.
        GameManager.instance.gameOver = true;
        Play("10 Horizontal=1");
        Near(new Vector3(0.9f, 0, -0.9f), Player.transform.position);
    }

    [Fact]
    public void PauseStopsThePlayerControllerAndTheWeaponManagerUntilPressedAgain()
    {
        List<bool> told = new List<bool>();
        // The pause event must report true on the first Escape and false on the second, in that
        // order.
        MenuManager.instance.onPauseMenu += _isPaused => told.Add(_isPaused);

        Play("1 Escape");
        Play("10 Horizontal=1 Mouse0");
        Near(Vector3.zero, Player.transform.position);
        Assert.Equal(6, Current.data.Magazine);

        Play("1 Escape");
        Play("10 Horizontal=1 Mouse0");
        Near(new Vector3(0.9f, 0, 0), Player.transform.position);
        Assert.Equal(5, Current.data.Magazine);
        Assert.Equal(new[] { true, false }, told);
    }

    [Fact]
    public void ThePlayerHealsUpToMaxDiesIntoGameOverAndRespawnsAliveWhereItStarted()
    {
        Play("10 Horizontal=1");
        // 30 - 12 = 18, plus 5 gives 23, and a heal of 50 stops at the maximum of 30.
        Player.TakeDamage(12);
        Assert.Equal(18f, Player.CurrentHealth);
        Player.HealDamage(5);
        Assert.Equal(23f, Player.CurrentHealth);
        Player.HealDamage(50);
        Assert.Equal(30f, Player.CurrentHealth);

        Player dead = Player;
        // A hit of 30 at full health kills; the next frame destroys the old player object, and
        // Return spawns a new one at the origin with full health.
        Assert.Contains("Sound: player-death", Printed(() => Player.TakeDamage(30)));
        Assert.True(GameManager.instance.gameOver);
        Play("1");
        Assert.True(dead == null);

        Play("1 Return");
        Play("1");
        Assert.False(GameManager.instance.gameOver);
        Assert.True(Player.isAlive);
        Assert.Equal(30f, Player.CurrentHealth);
        Near(Vector3.zero, Player.transform.position);
    }

    [Fact]
    public void TheEnemyChasesAndLungesForItsDamageOnceASecond()
    {
        // 50 frames bring the enemy within 8 of the player; each lunge costs the player 5, 30 to
        // 25 and then to 20.
        Play("50");
        Assert.True(Vector3.Distance(Scene.enemy.transform.position, Player.transform.position) < 8);
        Play("100");
        Assert.Equal(25f, Player.CurrentHealth);
        Play("20");
        Assert.Equal(20f, Player.CurrentHealth);
    }

    [Fact]
    public void TheEnemyDiesOnTheKillingHitFadesAndIsRemoved()
    {
        int deaths = 0;
        Action count = () => deaths++;
        Enemy.OnDeathStatic += count;
        try
        {
            // The first two shots leave the enemy alive and only the third kills it; the death
            // event fires exactly once, the collider is disabled and a death effect appears.
            Play("2 Mouse0 mouse=500,800");
            Play("10");
            Play("2 Mouse0");
            Play("10");
            Assert.Equal(0, deaths);
            Play("2 Mouse0");

            Assert.Equal(1, deaths);
            Assert.False(Scene.enemy.isAlive);
            Assert.False(Scene.enemy.GetComponent<CapsuleCollider>().enabled);
            Assert.NotNull(GameObject.Find("EnemyDeath(Clone)"));
            // The body stays for 100 frames as it fades and is gone within 40 more.
            Play("100");
            Assert.False(Scene.enemy == null);
            Play("40");
            Assert.True(Scene.enemy == null);
        }
        finally
        {
            // The event is static and outlives the scene, so the handler is removed even when an
            // assertion fails.
            Enemy.OnDeathStatic -= count;
        }
    }

    [Fact]
    public void AnEnemyKilledMidLungeStopsThereAndFadesWithinOneClipLength()
    {
        // A looping chase clip in its fourth cycle.
        Scene.enemy.GetComponent<Animator>().SetCurrentClip(0, new AnimationClip { name = "Chase", length = 2f }, 3.25f);
        NavMeshAgent agent = Scene.enemy.GetComponent<NavMeshAgent>();
        // Frames run until the enemy turns off its agent, which it does when a lunge starts, with
        // 200 as a cap.
        for (int frame = 0; frame < 200 && agent.enabled; frame++)
            Play("1");
        Assert.False(agent.enabled);
        Scene.enemy.TakeDamage(100);

        // Killed mid-lunge, the enemy neither moves on nor deals damage, and it is removed within
        // 175 frames.
        Play("30");
        Assert.False(agent.enabled);
        Assert.Equal(30f, Player.CurrentHealth);
        Play("175");
        Assert.True(Scene.enemy == null);
    }

    [Fact]
    public void TheEnemyStopsAttackingWhenThePlayerDies()
    {
        Player dead = Player;
        dead.TakeDamage(100);
        Play("200");

        // The dead player's health stays at 30 - 100 = -70 over 200 frames, so no further lunges
        // land.
        Assert.Equal(-70f, dead.CurrentHealth);
    }

    [Fact]
    public void ABarrelExplosionDamagesWithFalloffPushesBodiesButThePlayerAndChains()
    {
        Player.transform.position = new Vector3(6, 0, 4);
        Rigidbody playerBody = Player.GetComponent<Rigidbody>();
        // Making the player's body dynamic without gravity means any push from the blast would
        // show up as velocity.
        playerBody.isKinematic = false;
        playerBody.useGravity = false;
        GameObject crate = new GameObject("Crate");
        crate.transform.position = new Vector3(4.5f, 0, 6);
        crate.AddComponent<SphereCollider>();
        Rigidbody crateBody = crate.AddComponent<Rigidbody>();
        crateBody.useGravity = false;

        string log = Printed(() => Scene.barrels[0].TakeDamage(10));

        // The first barrel's blast sets off the second, giving two explosion sounds.
        Assert.Equal(2, Count(log, "Sound: barrel-explosion"));
        Assert.False(Scene.barrels[1].isAlive);
        // 30 damage at each centre: about 15 from 1.5 m and 12 from 1.8 m, out of a radius of 3 m.
        Assert.Equal(3f, Player.CurrentHealth, 1);
        Assert.True(crateBody.velocity.sqrMagnitude > 0);
        Assert.Equal(0f, playerBody.velocity.sqrMagnitude);
    }

    [Fact]
    public void PlayerSoundsPlayTheWeaponsSoundsTheDeathAndFootsteps()
    {
        PlayerSounds sounds = Player.GetComponent<PlayerSounds>();
        Assert.Contains("Sound: pistol-shot", Play("1 Mouse0"));
        Assert.True(sounds.weaponSource.isPlaying);
        // 25 frames of walking produce at least one footstep.
        Assert.Contains("Sound: footstep", Play("25 Horizontal=1"));
        Assert.Contains("Sound: player-death", Printed(() => Player.TakeDamage(30)));
    }

    [Fact]
    public void TheHandsFollowTheCurrentWeaponsIKTargets()
    {
        Animator animator = Player.GetComponent<Animator>();
        Assert.Equal(Current.LeftHandIKTarget.position, animator.GetIKPosition(AvatarIKGoal.LeftHand));

        Manager.Weapons[1].GetComponent<Weapon>().LeftHandIKTarget.localPosition = new Vector3(0, 0, 0.4f);
        Play("1 Alpha2");
        Assert.Equal(Current.LeftHandIKTarget.position, animator.GetIKPosition(AvatarIKGoal.LeftHand));
        Assert.Equal(Current.RightHandIKTarget.position, animator.GetIKPosition(AvatarIKGoal.RightHand));

        // With no left-hand target on the machine gun, only the right hand is checked.
        Manager.Weapons[2].GetComponent<Weapon>().LeftHandIKTarget = null;
        Play("1 Alpha3");
        Assert.Equal(Current.RightHandIKTarget.position, animator.GetIKPosition(AvatarIKGoal.RightHand));
    }

    [Fact]
    public void ItemsLogHealOrEquipAndLeaveTheInventory()
    {
        List<ItemData> items = InventoryManager.instance.items;
        ConsumableData medkit = (ConsumableData)items[0];
        EquipmentData helmet = (EquipmentData)items[1];
        // A plain item only logs its use.
        ItemData key = ScriptableObject.CreateInstance<ItemData>(_item => _item.name = "Key");
        Assert.Contains("Using Key", Printed(key.Use));

        Player.TakeDamage(15);
        // 15 damage leaves 15; the medkit heals 10 to 25 and is removed from the inventory.
        medkit.Use();
        Assert.Equal(25f, Player.CurrentHealth);
        Assert.DoesNotContain(medkit, items);

        helmet.Use();
        Assert.Equal(2f, Player.armor.GetValue());
        Assert.Equal(1f, Player.damage.GetValue());
        Assert.Empty(items);
        // A second head item replaces the helmet, so armor drops from 2 to 1 and the helmet's
        // damage bonus of 1 goes away.
        ScriptableObject.CreateInstance<EquipmentData>(_item => { _item.equipSlot = EquipmentSlot.Head; _item.armorModifier = 1; }).Use();
        Assert.Equal(1f, Player.armor.GetValue());
        Assert.Equal(0f, Player.damage.GetValue());

        // With 1 armor a hit of 5 costs 4, 25 to 21.
        Player.TakeDamage(5);
        Assert.Equal(21f, Player.CurrentHealth);
    }

    [Fact]
    public void DevKeysToggleDevModeKillThePlayerAndAutoFire()
    {
        Dev dev = GameObject.Find("Dev").GetComponent<Dev>();
        Assert.False(dev.scriptsContainer.activeSelf);
        Play("1 BackQuote");
        Assert.True(dev.devMode);
        Assert.True(dev.scriptsContainer.activeSelf);

        // F2 toggles auto-fire: two shots in 60 frames leave 4, and after the second F2 the
        // magazine stays at 4.
        Play("1 F2");
        Play("60");
        Assert.Equal(4, Current.data.Magazine);
        Play("1 F2");
        Play("100");
        Assert.Equal(4, Current.data.Magazine);

        Play("1 F1");
        Assert.True(GameManager.instance.gameOver);
    }

    [Fact]
    public void LabelsFaceAwayFromTheCameraAndSpentEffectsAreRemoved()
    {
        Transform label = GameObject.Find("Label").transform;
        // A label's forward must match the direction from the camera to the label.
        Near((label.position - Camera.main.transform.position).normalized, label.forward);

        Play("1 Mouse0 mouse=650,650");
        Assert.NotNull(GameObject.Find("BulletImpact(Clone)"));
        // The impact effect from a shot is removed within 12 frames.
        Play("12");
        Assert.Null(GameObject.Find("BulletImpact(Clone)"));
    }
}
