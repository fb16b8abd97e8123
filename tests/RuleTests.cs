/*
 * Checks the ammo bookkeeping of WeaponData, the damage and speed picks of AmmoData and
 * ExplosiveBarrelData, and the modifier sum of Stat. Each asset comes from
 * ScriptableObject.CreateInstance, whose setup callback fills the fields before OnEnable runs, so
 * the assertions see what OnEnable did to those values. No state is shared between facts: each one
 * builds fresh assets, and each Data() call makes a new one.
 */
using UnityEngine;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// The starting magazine of 12 is above the magazine max of 10, so OnEnable's clamp shows both
    /// in SetupAmmo(true) filling only 10 and in the starting-magazine fact below.
    /// </summary>
    static WeaponData Data(bool _infinite = false)
    {
        return ScriptableObject.CreateInstance<WeaponData>(_data =>
        {
            _data.infiniteAmmo = _infinite;
            _data.ammoMagazineMax = 10;
            _data.ammoStartingMagazine = 12;
            _data.ammoStartingTotal = 20;
            _data.ammoTotalMax = 40;
            _data.ammoBurstCount = 3;
        });
    }

    [Fact]
    public void SetupAmmoStartsFullOrEmptyAndInfiniteAmmoKeepsMinusOne()
    {
        WeaponData data = Data();
        data.SetupAmmo(true);
        // A full setup gives burst 3 from ammoBurstCount, magazine 10 (the clamped 12), total 20
        // and max 40; a setup with false leaves the magazine at 0.
        Assert.Equal(new[] { 3, 10, 20, 40 }, new[] { data.Burst, data.Magazine, data.Total, data.Max });
        data.SetupAmmo(false);
        Assert.Equal(0, data.Magazine);

        WeaponData infinite = Data(true);
        infinite.SetupAmmo(true);
        // With infinite ammo, Total and Max read -1 after setup, and assigning 5 to either leaves
        // them at -1.
        infinite.Total = 5;
        infinite.Max = 5;
        Assert.Equal(new[] { -1, -1 }, new[] { infinite.Total, infinite.Max });
    }

    [Fact]
    public void ReloadAmmoTopsUpDropsTheMagazineOrEmptiesTheTotal()
    {
        WeaponData data = Data();
        data.SetupAmmo(true);
        data.Magazine = 3;
        data.Burst = 0;
        // A plain reload moves 7 rounds: magazine 3 to 10, total 20 to 13, and the burst refills
        // from 0 to 3.
        data.ReloadAmmo(false);
        Assert.Equal(new[] { 10, 13, 3 }, new[] { data.Magazine, data.Total, data.Burst });

        data.Magazine = 3;
        // With true, the 3 rounds left in the magazine are not returned to the total: 10 are taken
        // from 13, leaving 3.
        data.ReloadAmmo(true);
        Assert.Equal(new[] { 10, 3 }, new[] { data.Magazine, data.Total });

        data.Magazine = 3;
        // Only 3 rounds remain, so the magazine goes from 3 to 6 and the total from 3 to 0.
        data.ReloadAmmo(false);
        Assert.Equal(new[] { 6, 0 }, new[] { data.Magazine, data.Total });

        WeaponData infinite = Data(true);
        infinite.SetupAmmo(true);
        infinite.Magazine = 3;
        infinite.ReloadAmmo(false);
        Assert.Equal(new[] { 10, -1 }, new[] { infinite.Magazine, infinite.Total });
    }

    [Fact]
    public void ReloadAmmoSingleMovesOneRoundWhileThereIsRoomAndAmmo()
    {
        WeaponData data = Data();
        data.SetupAmmo(false);
        // One round moves from the total to the magazine: 0/20 becomes 1/19.
        data.ReloadAmmoSingle();
        Assert.Equal(new[] { 1, 19 }, new[] { data.Magazine, data.Total });

        // With no total left the magazine stays at 1; with a full magazine of 10 the total stays
        // at 5.
        data.Total = 0;
        data.ReloadAmmoSingle();
        Assert.Equal(1, data.Magazine);
        data.Total = 5;
        data.Magazine = 10;
        data.ReloadAmmoSingle();
        Assert.Equal(5, data.Total);

        WeaponData infinite = Data(true);
        infinite.SetupAmmo(false);
        infinite.ReloadAmmoSingle();
        Assert.Equal(new[] { 1, -1 }, new[] { infinite.Magazine, infinite.Total });
    }

    [Fact]
    public void AmmoCountsAreClampedAndMaxIsNot()
    {
        WeaponData data = Data();
        data.Burst = 5;
        data.Magazine = 15;
        data.Total = 50;
        data.Max = 500;
        // Burst, Magazine and Total clamp to 3, 10 and 40, the ammoBurstCount, ammoMagazineMax and
        // ammoTotalMax; Max is set after Total and takes 500 unclamped.
        Assert.Equal(new[] { 3, 10, 40, 500 }, new[] { data.Burst, data.Magazine, data.Total, data.Max });
        Assert.True(data.IsAmmoAtMax());
        data.Burst = -1;
        data.Magazine = -1;
        data.Total = -1;
        // Negative values clamp to 0, and with all three at 0 IsAmmoEmpty is true.
        Assert.Equal(new[] { 0, 0, 0 }, new[] { data.Burst, data.Magazine, data.Total });
        Assert.True(data.IsAmmoEmpty());

        WeaponData infinite = Data(true);
        infinite.SetupAmmo(true);
        // With infinite ammo, the -1 counts make the weapon neither at max nor empty.
        Assert.False(infinite.IsAmmoAtMax() || infinite.IsAmmoEmpty());
    }

    [Fact]
    public void OnEnableUnlocksAStartingWeaponAndClampsItsStartingMagazine()
    {
        WeaponData starting = ScriptableObject.CreateInstance<WeaponData>(_data => _data.startingWeapon = true);
        Assert.True(starting.unlocked);
        Assert.False(Data().unlocked);
        // The 12 given in setup is clamped by OnEnable to the magazine max of 10.
        Assert.Equal(10, Data().ammoStartingMagazine);
    }

    [Fact]
    public void DamageAndSpeedFollowTheirTypes()
    {
        AmmoData ammo = ScriptableObject.CreateInstance<AmmoData>(_ammo =>
        {
            _ammo.damage = new Vector2(10, 20);
            _ammo.speed = new Vector2(30, 40);
        });
        ammo.damageType = DamageType.Low;
        Assert.Equal(10f, ammo.GetDamage);
        ammo.damageType = DamageType.High;
        Assert.Equal(20f, ammo.GetDamage);
        ammo.damageType = DamageType.Random;
        Assert.InRange(ammo.GetDamage, 10f, 20f);

        ammo.speedType = SpeedType.Charge;
        // Charge gives 1 whatever the 30 to 40 range holds.
        Assert.Equal(1f, ammo.GetSpeed);
        ammo.speedType = SpeedType.Low;
        Assert.Equal(30f, ammo.GetSpeed);
        ammo.speedType = SpeedType.High;
        Assert.Equal(40f, ammo.GetSpeed);
        ammo.speedType = SpeedType.Random;
        Assert.InRange(ammo.GetSpeed, 30f, 40f);

        ExplosiveBarrelData barrel = ScriptableObject.CreateInstance<ExplosiveBarrelData>(_barrel => _barrel.damage = new Vector2(5, 50));
        barrel.damageType = DamageType.Low;
        Assert.Equal(5f, barrel.GetDamage);
        barrel.damageType = DamageType.High;
        Assert.Equal(50f, barrel.GetDamage);
        barrel.damageType = DamageType.Random;
        Assert.InRange(barrel.GetDamage, 5f, 50f);
    }

    [Fact]
    public void AStatIsItsBaseValuePlusItsModifiers()
    {
        Stat stat = new Stat { baseValue = 10 };
        stat.AddModifier(5);
        stat.AddModifier(5);
        stat.AddModifier(-3);
        stat.AddModifier(0);
        // 10 plus 5, 5, -3 and 0 gives 17.
        Assert.Equal(17f, stat.GetValue());
        // RemoveModifier(5) takes away only one of the two 5s, so 10 + 5 - 3 = 12; removing the 0
        // leaves the sum unchanged.
        stat.RemoveModifier(5);
        stat.RemoveModifier(0);
        Assert.Equal(12f, stat.GetValue());
    }
}
