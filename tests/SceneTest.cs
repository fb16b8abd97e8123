using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs the example's scene, set up by its first frames, and sees what it prints; an
/// exception that the engine caught and logged fails the test.
/// </summary>
public abstract class SceneTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();

    protected SceneTest()
    {
        Console.SetOut(output);
        Scene.Build();
        Scene.Play("3");
    }

    protected static WeaponManager Manager { get { return WeaponManager.instance; } }
    protected static Weapon Current { get { return WeaponManager.instance.CurrentWeapon; } }
    protected static Player Player { get { return GameManager.instance.player; } }

    /// <summary>Plays an input line as the example does and gives what it printed.</summary>
    protected string Play(string _line)
    {
        return Printed(() => Scene.Play(_line));
    }

    protected string Printed(Action _action)
    {
        int start = output.GetStringBuilder().Length;
        _action();
        return output.ToString().Substring(start);
    }

    protected static int Count(string _text, string _part)
    {
        return _text.Split(_part).Length - 1;
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Assert.DoesNotContain("Exception", output.ToString());
    }
}
