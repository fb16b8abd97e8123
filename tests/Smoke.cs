using Xunit;

public class Smoke
{
    [Fact]
    public void Builds()
    {
        Scene.Build();
        Scene.Play("3");
        Assert.Equal("Pistol", WeaponManager.instance.CurrentWeapon.data.name);
    }
}
