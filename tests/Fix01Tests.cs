using System;
using System.IO;
using System.Windows.Forms;
using GTA;
using Xunit;

// The world, the working folder and the console are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives Fix01 as the host does: a fresh world and game folder per test, RunTick and PressKey,
/// and the result read back from the world and the text shown.
/// </summary>
public class Fix01Tests : IDisposable
{
    readonly string game = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    readonly string keyFile;
    readonly string oldDir = Environment.CurrentDirectory;
    readonly TextWriter oldOut = Console.Out;
    readonly StringWriter shown = new StringWriter();
    readonly Fix01 script;

    public Fix01Tests()
    {
        keyFile = Path.Combine(game, "scripts", "Blade_Fix02_Keys.Xml");
        Directory.CreateDirectory(Path.Combine(game, "scripts"));
        Environment.CurrentDirectory = game;
        Console.SetOut(shown);
        World.Reset();
        script = new Fix01();
    }

    public void Dispose()
    {
        Console.SetOut(oldOut);
        Environment.CurrentDirectory = oldDir;
        Directory.Delete(game, true);
    }

    Ped Me { get { return World.Player.Character; } }
    Group Guards { get { return World.Player.Group; } }

    void Ticks(int n)
    {
        for (int i = 0; i < n; i++) script.RunTick();
    }

    void Press(Keys key, Keys holding = Keys.None) { script.PressKey(key, holding); }

    // Job 1: key bindings
    [Fact]
    public void NoKeyFileWritesTheDefaultsOnTheSixteenthTick()
    {
        Ticks(15);
        Assert.False(File.Exists(keyFile));
        Ticks(1);
        Assert.Contains("<AddGuard>F5</AddGuard>", File.ReadAllText(keyFile));
        Press(Keys.F5);
        Assert.Equal(1, Guards.MemberCount);
    }

    [Fact]
    public void InsideAScriptsFolderTheKeyFileIsWrittenThere()
    {
        Environment.CurrentDirectory = Path.Combine(game, "scripts");
        Ticks(16);
        Assert.True(File.Exists(keyFile));
    }

    [Fact]
    public void KeyFileBindingsAreUsedAndMissingElementsKeepTheirDefaults()
    {
        File.WriteAllText(keyFile, "<CusKey><AddGuard>F9</AddGuard></CusKey>");
        Ticks(16);
        Press(Keys.F5);
        Assert.Equal(0, Guards.MemberCount);
        Press(Keys.F9);
        Assert.Equal(1, Guards.MemberCount);
        Press(Keys.F4);
        Assert.Single(World.Vehicles);
    }

    [Fact]
    public void BrokenKeyFileIsShownAndTheOldBindingsStay()
    {
        File.WriteAllText(keyFile, "<CusKey><AddGuard>F9");
        Ticks(16);
        Assert.Contains("LoadKeysEX: ", shown.ToString());
        Press(Keys.F5);
        Assert.Equal(1, Guards.MemberCount);
    }
}
