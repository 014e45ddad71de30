/*
 * Runs Fix01 under xUnit with a fresh setup for each test. The constructor builds a temporary game
 * root with a scripts folder and moves the working directory there. It then sends the console into
 * a buffer, resets the world, and only after that creates the script. Dispose puts the console and
 * directory back and deletes the folder. Press and Ticks drive the script synchronously, and
 * LastOrder and AssertDrive read the order text recorded by the stub's Tasks to check where, and
 * how fast, a guard was sent.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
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
    /// <summary>
    /// A random name under the temp folder gives each test an empty game root, and Dispose deletes
    /// it with everything in it.
    /// </summary>
    readonly string game = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    readonly string keyFile;
    readonly string oldDir = Environment.CurrentDirectory;
    readonly TextWriter oldOut = Console.Out;
    /// <summary>
    /// The stub's Game.DisplayText writes lines to Console, so everything the script shows ends up
    /// here for AssertShown and the empty-text checks.
    /// </summary>
    readonly StringWriter shown = new StringWriter();
    readonly Fix01 script;

    public Fix01Tests()
    {
        // The key file's path is fixed under the game root's scripts folder, and the test run from
        // inside that folder expects this same path, not a nested scripts folder.
        keyFile = Path.Combine(game, "scripts", "Blade_Fix02_Keys.Xml");
        // The folder must exist before it becomes the working directory, because setting a missing
        // directory throws.
        Directory.CreateDirectory(Path.Combine(game, "scripts"));
        Environment.CurrentDirectory = game;
        // The console is redirected before the script is created, so anything shown from then on
        // lands in the buffer.
        Console.SetOut(shown);
        // Reset drops every ped and vehicle left by an earlier test and makes the player Peds[0],
        // which tests that skip or index World.Peds rely on.
        World.Reset();
        // The script is created after Reset, so a script that reads the player when it is built
        // gets this test's player.
        script = new Fix01();
    }

    public void Dispose()
    {
        // The working directory goes back before the delete, because Windows cannot delete a
        // folder that is a process's current directory.
        Console.SetOut(oldOut);
        Environment.CurrentDirectory = oldDir;
        Directory.Delete(game, true);
    }

    /// <summary>
    /// Me is read through World each time, so it follows the player made by this test's Reset.
    /// </summary>
    Ped Me { get { return World.Player.Character; } }
    Group Guards { get { return World.Player.Group; } }

    void Ticks(int n)
    {
        // Ticks run one after another on the test thread, unlike the timer thread in stubs/Start,
        // so every tick count in these tests is exact.
        for (int i = 0; i < n; i++) script.RunTick();
    }

    void Press(Keys key, Keys holding = Keys.None) { script.PressKey(key, holding); }

    /// <summary>
    /// Only the tail of the buffer is compared, and each shown message ends with a newline, so an
    /// expectation spanning two messages joins them with Environment.NewLine.
    /// </summary>
    void AssertShown(string text) { Assert.EndsWith(text + Environment.NewLine, shown.ToString()); }

    /// <summary>Sets the guards' driving mode, adds guards, and seats the player in a car.</summary>
    Vehicle Drive(int mode, int guards)
    {
        // Each Shift+F6 steps the driving mode once: one press gives mode 1, two give mode 2, and
        // a third returns to on foot.
        for (int i = 0; i < mode; i++) Press(Keys.F6, Keys.LShiftKey);
        for (int i = 0; i < guards; i++) Press(Keys.F5);
        // The car is made at the player's spot, so it is the closest vehicle, and in these tests
        // it is also World.Vehicles[0].
        Vehicle car = World.CreateVehicle("comet", Me.Position);
        // The stub seats the player at once, so from here on the car's position is the player's,
        // and moving Me moves the car.
        Me.Task.EnterVehicle(car, VehicleSeat.Driver);
        return car;
    }

    /// <summary>
    /// Only X is offset, so the distance from v is exactly distance while v stays put; guard cars
    /// never move, because the stub only records DriveTo.
    /// </summary>
    static Vector3 Beside(Vehicle v, float distance) { return new Vector3(v.Position.X + distance, v.Position.Y, v.Position.Z); }

    static string LastOrder(Ped p) { return p.Task.Orders.Last(); }

    /// <summary>p's last order drives to a point radius away from car at speed.</summary>
    static void AssertDrive(Ped p, Vehicle car, float radius, float speed)
    {
        // The stub writes "DriveTo x y z at speed", so the words are the order name, three
        // coordinates, "at", and the speed at index 5.
        string[] w = LastOrder(p).Split(' ');
        Assert.Equal("DriveTo", w[0]);
        // The numbers are parsed with the invariant culture, matching the way the stub formats
        // them.
        Func<int, float> f = i => float.Parse(w[i], CultureInfo.InvariantCulture);
        // Only the target's distance from the player's car is checked, within 0.01, not its
        // direction.
        Assert.InRange((new Vector3(f(1), f(2), f(3)) - car.Position).Length(), radius - 0.01f, radius + 0.01f);
        Assert.Equal(speed, f(5));
    }

    // Key bindings
    [Fact]
    public void NoKeyFileWritesTheDefaultsOnTheSixteenthTick()
    {
        // Fifteen ticks leave no file; the sixteenth writes one holding the default bindings, with
        // AddGuard on F5.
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
        // When run from inside scripts, the script is still expected to write the key file at
        // game/scripts, not in a scripts folder below it.
        Environment.CurrentDirectory = Path.Combine(game, "scripts");
        Ticks(16);
        Assert.True(File.Exists(keyFile));
    }

    [Fact]
    public void KeyFileBindingsAreUsedAndMissingElementsKeepTheirDefaults()
    {
        // The key file names only AddGuard, so F9 takes over from F5, while F4 keeps its default
        // and spawns the one vehicle.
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
        // With truncated XML, the test expects a message starting with "LoadKeysEX: " and F5 still
        // adding a guard.
        File.WriteAllText(keyFile, "<CusKey><AddGuard>F9");
        Ticks(16);
        Assert.Contains("LoadKeysEX: ", shown.ToString());
        Press(Keys.F5);
        Assert.Equal(1, Guards.MemberCount);
    }

    // Guards
    [Fact]
    public void AddGuardJoinsTheSelectedModelWithTheSelectedWeaponUpToSeven()
    {
        Press(Keys.F5);
        Ped guard = Guards.Single();
        Assert.Equal("M_M_GRu2_Hi_02", guard.Model.Name);
        Assert.Equal(Weapon.Rifle_AK47, guard.Weapons.Current.Type);
        // The guard is expected about 3.5 units from the player.
        Assert.InRange((guard.Position - Me.Position).Length(), 3.4f, 3.6f);
        AssertShown("BLADE: 1 members in gang.");
        // These make eight presses in all: seven guards plus the player give eight peds, so the
        // eighth press spawns nobody and shows the limit.
        for (int i = 0; i < 7; i++) Press(Keys.F5);
        Assert.Equal(7, Guards.MemberCount);
        Assert.Equal(8, World.Peds.Count);
        AssertShown("BLADE: Max 7 Peds in Gang.");
    }

    [Fact]
    public void ShiftAddGuardKillsEveryGuard()
    {
        Press(Keys.F5);
        Press(Keys.F5);
        Press(Keys.F5, Keys.LShiftKey);
        Assert.Equal(0, Guards.MemberCount);
        // Skip(1) passes over the player, who is Peds[0] after Reset; every other ped here is a
        // guard.
        Assert.All(World.Peds.Skip(1), p => Assert.True(p.isDead));
    }

    [Fact]
    public void CtrlAddGuardFlipsTheGuardsInvincibilityThatTickApplies()
    {
        Press(Keys.F5);
        Ped guard = Guards.Single();
        // With health at 10, one tick is expected to raise it to 500 and armour to 200, along with
        // invincibility.
        guard.Health = 10;
        Ticks(1);
        Assert.True(guard.Invincible);
        Assert.Equal(500, guard.Health);
        Assert.Equal(200, guard.Armor);
        Press(Keys.F5, Keys.LControlKey);
        AssertShown("BLADE: Guards Invincible is False");
        // Ctrl+F5 only flips the setting; the guard loses Invincible on the next tick, not on the
        // key press.
        Ticks(1);
        Assert.False(guard.Invincible);
    }

    [Fact]
    public void TickRefillsGuardAmmoAndDropsOneDeadGuardEveryThirdTick()
    {
        // Worked count: with two guards dead, two ticks refill the living guard's ammo from 5 to
        // 1000 and remove nobody. Tick 3 removes one dead guard, and by tick 6 only the living
        // guard is left.
        for (int i = 0; i < 3; i++) Press(Keys.F5);
        Ped[] g = Guards.ToArray();
        g[0].Die();
        g[1].Die();
        g[2].Weapons.Current.Ammo = 5;
        Ticks(2);
        Assert.Equal(1000, g[2].Weapons.Current.Ammo);
        Assert.Equal(3, Guards.MemberCount);
        Ticks(1);
        Assert.Equal(2, Guards.MemberCount);
        Ticks(3);
        Assert.Equal(new[] { g[2] }, Guards);
    }

    // Choices
    [Fact]
    public void F6StepsTheGuardWeaponAndWraps()
    {
        // Starting from Rifle_AK47, one press gives Rifle_M4 and eleven more come back to
        // Rifle_AK47, a cycle of twelve presses.
        Press(Keys.F6);
        AssertShown("BLADE: CurWeapon is Rifle_M4");
        Press(Keys.F5);
        Assert.Equal(Weapon.Rifle_M4, Guards.Single().Weapons.Current.Type);
        for (int i = 0; i < 11; i++) Press(Keys.F6);
        AssertShown("BLADE: CurWeapon is Rifle_AK47");
    }

    [Fact]
    public void ShiftF6CyclesTheDrivingModeBackToOnFoot()
    {
        Press(Keys.F6, Keys.LShiftKey);
        AssertShown("BLADE: Your Guards will drive car now.");
        Press(Keys.F6, Keys.LShiftKey);
        AssertShown("BLADE: Your Guards will drive car now, with Func2.");
        // Drive(1, 1) makes the third Shift+F6, so the guard is added in on-foot mode, and eight
        // ticks with the player driving spawn no car for it.
        Drive(1, 1);
        AssertShown("BLADE: Your Guards always on foot now." + Environment.NewLine + "BLADE: 1 members in gang.");
        Ticks(8);
        Assert.Single(World.Vehicles);
    }

    [Fact]
    public void CtrlF6SwapsTheThirdCar()
    {
        Press(Keys.F6, Keys.LControlKey);
        AssertShown("BLADE: Third car is perennial2");
        Press(Keys.F6, Keys.LControlKey);
        AssertShown("BLADE: Third car is feltzer");
    }

    [Fact]
    public void GuardModelKeysWrapAroundPedNames()
    {
        // These are the expected names after F7, Shift+F8, Shift+F7 and F8 from the default model;
        // the next guard gets the last name chosen.
        Press(Keys.F7);
        AssertShown("BLADE: CurPed is M_Y_Tourist_02");
        Press(Keys.F8, Keys.LShiftKey);
        AssertShown("BLADE: CurPed is F_M_Business_01");
        Press(Keys.F7, Keys.LShiftKey);
        AssertShown("BLADE: CurPed is M_Y_Tourist_02");
        Press(Keys.F8);
        AssertShown("BLADE: CurPed is F_M_CHINATOWN");
        Press(Keys.F5);
        Assert.Equal("F_M_CHINATOWN", Guards.Single().Model.Name);
    }

    [Fact]
    public void CarModelKeysWrapAroundCarNames()
    {
        // The same pattern holds for cars with Y and U, and F4 then spawns the last name chosen.
        Press(Keys.Y);
        AssertShown("BLADE: CurCar is tourmav");
        Press(Keys.U, Keys.LShiftKey);
        AssertShown("BLADE: CurCar is buccaneer");
        Press(Keys.Y, Keys.LShiftKey);
        AssertShown("BLADE: CurCar is tourmav");
        Press(Keys.U);
        AssertShown("BLADE: CurCar is nrg900");
        Press(Keys.F4);
        Assert.Equal("nrg900", World.Vehicles.Single().Name);
    }

    // Car and position
    [Fact]
    public void F4SpawnsTheSelectedCarNearThePlayer()
    {
        Press(Keys.F4);
        Vehicle car = World.Vehicles.Single();
        Assert.Equal("comet", car.Name);
        // The new car is expected about 5.2 units from the player.
        Assert.InRange((car.Position - Me.Position).Length(), 5.1f, 5.3f);
        AssertShown("BLADE: New Car comet");
    }

    [Fact]
    public void ShiftF4ShowsThePositionAndWhatIsWithinFiveUnits()
    {
        Me.Position = new Vector3(10, 20, 0);
        // This ped is six units away, outside the five-unit reach, so the first report names no
        // ped.
        World.CreatePed("M_Y_Cop", new Vector3(16, 20, 0), RelationshipGroup.Player);
        Press(Keys.F4, Keys.LShiftKey);
        AssertShown("BLADE: Niko position: 10 20 0  Ped is Null");
        // The thief is two units away and the banshee four, so the second report is expected to
        // name both.
        World.CreatePed("M_Y_Thief", new Vector3(12, 20, 0), RelationshipGroup.Player);
        World.CreateVehicle("banshee", new Vector3(10, 24, 0));
        Press(Keys.F4, Keys.LShiftKey);
        AssertShown("BLADE: Niko position: 10 20 0\r\n Ped is M_Y_Thief\r\n This Car is banshee");
    }

    [Fact]
    public void CtrlUSavesThePositionAndCtrlYGoesBack()
    {
        Me.Position = new Vector3(1, 2, 3);
        // With no position saved yet, Ctrl+Y shows nothing.
        Press(Keys.Y, Keys.LControlKey);
        Assert.Equal("", shown.ToString());
        Press(Keys.U, Keys.LControlKey);
        Me.Position = new Vector3(9, 9, 9);
        Press(Keys.Y, Keys.LControlKey);
        // Vector3 defines no Equals of its own, so the struct's default field-by-field equality
        // compares the three coordinates.
        Assert.Equal(new Vector3(1, 2, 3), Me.Position);
        AssertShown("BLADE: Go Position: 1 2 3");
    }

    // The player
    [Fact]
    public void IKeepsThePlayerInvincibleWithAmmoEveryFourthTick()
    {
        Press(Keys.I);
        AssertShown("BLADE: Niko Invincible is True");
        Me.Health = 5;
        // Worked count: three ticks set invincibility, health 1000 and armour 1000 but leave ammo
        // at 0, and the fourth tick gives 8000.
        Ticks(3);
        Assert.True(Me.Invincible);
        Assert.Equal(1000, Me.Health);
        Assert.Equal(1000, Me.Armor);
        Assert.Equal(0, Me.Weapons.Current.Ammo);
        Ticks(1);
        Assert.Equal(8000, Me.Weapons.Current.Ammo);
        Press(Keys.I);
        Ticks(1);
        Assert.False(Me.Invincible);
    }

    [Fact]
    public void ShiftISpawnsAlternatelyArmedEnemiesThatTickReleases()
    {
        Press(Keys.I, Keys.LShiftKey);
        Press(Keys.I, Keys.LShiftKey);
        Ped dead = World.Peds[1], far = World.Peds[2];
        Assert.InRange((dead.Position - Me.Position).Length(), 11.9f, 12.1f);
        Assert.True(dead.Enemy);
        Assert.Equal(Weapon.Shotgun_Basic, dead.Weapons.Current.Type);
        Assert.Equal(Weapon.SMG_MP5, far.Weapons.Current.Type);
        Assert.Equal(new[] { "SwapWeapon Shotgun_Basic", "FightAgainst player", "FleeFromChar player" }, dead.Task.Orders);
        // One enemy dies and the other is moved 300 units off; after two ticks both are expected
        // to be released, and the far one also killed.
        dead.Die();
        far.Position = new Vector3(300, 0, 0);
        Ticks(2);
        Assert.True(dead.Released);
        Assert.True(far.isDead && far.Released);
        // A fresh enemy, alive and about 12 units away, is left alone by the same two ticks.
        Press(Keys.I, Keys.LShiftKey);
        Ticks(2);
        Assert.False(World.Peds[3].isDead || World.Peds[3].Released);
    }

    [Fact]
    public void CtrlIArmoursThePlayersCarEveryFourthTick()
    {
        Vehicle car = Drive(0, 0);
        // Worked count: ticks 1 to 3 change nothing. Tick 4 makes the car undamageable, closes and
        // locks its doors, and puts its health and engine health at 5000.
        Press(Keys.I, Keys.LControlKey);
        Ticks(3);
        Assert.True(car.CanBeDamaged);
        Ticks(1);
        Assert.False(car.CanBeDamaged || car.CanBeVisiblyDamaged);
        Assert.True(car.DoorsClosed);
        Assert.NotEqual(0, car.DoorLock);
        Assert.Equal(5000, car.Health);
        Assert.Equal(5000, car.EngineHealth);
        // Once turned off, the car is expected to take damage again within the next four ticks.
        Press(Keys.I, Keys.LControlKey);
        Ticks(4);
        Assert.True(car.CanBeDamaged && car.CanBeVisiblyDamaged);
        // Left on a tick between two checks, the car still gets damage back.
        Press(Keys.I, Keys.LControlKey);
        Ticks(4);
        Assert.False(car.CanBeDamaged);
        Ticks(1);
        Me.LeaveVehicle();
        Ticks(4);
        Assert.True(car.CanBeDamaged && car.CanBeVisiblyDamaged);
    }

    [Fact]
    public void CarBombsQueueAtMostEightAndDetonateTogether()
    {
        // No car is near, so nothing is shown.
        Press(Keys.O);
        Assert.Equal("", shown.ToString());
        // The player stays at the origin, and ten presses follow as the comet at 4 units, the
        // banshee at 3 and the biff at 1 become the closest car in turn.
        Vehicle dropped = World.CreateVehicle("comet", new Vector3(4, 0, 0));
        Press(Keys.O);
        AssertShown("BLADE: Put a Bomm in that car.");
        Vehicle kept = World.CreateVehicle("banshee", new Vector3(3, 0, 0));
        Press(Keys.O);
        Vehicle near = World.CreateVehicle("biff", new Vector3(1, 0, 0));
        for (int i = 0; i < 7; i++) Press(Keys.O);
        Press(Keys.O, Keys.LShiftKey);
        // Of the ten presses, only the comet, bombed first, is expected to stay driveable after
        // Shift+O.
        Assert.True(dropped.isDriveable);
        Assert.False(kept.isDriveable || near.isDriveable);
    }

    [Fact]
    public void CtrlOClearsTheWantedLevel()
    {
        World.Player.WantedLevel = 3;
        Me.WantedByPolice = true;
        Press(Keys.O, Keys.LControlKey);
        Assert.False(Me.WantedByPolice);
        Assert.Equal(0, World.Player.WantedLevel);
        AssertShown("BLADE: Cur WantedLevel is 0");
    }

    [Fact]
    public void MButtonTurnsThePlayersCarOnly()
    {
        Vehicle car = World.CreateVehicle("comet", Me.Position);
        car.Heading = 90;
        Press(Keys.MButton);
        // On foot, the press leaves the heading alone; when driving, it turns the car by 180, from
        // 90 to 270.
        Assert.Equal(90, car.Heading);
        Me.Task.EnterVehicle(car, VehicleSeat.Driver);
        Press(Keys.MButton);
        Assert.Equal(270, car.Heading);
    }

    // Guards drive, mode 1
    [Fact]
    public void ModeOneSeatsFourGuardsInADf8AfterEightTicks()
    {
        Drive(1, 4);
        // Worked count: seven ticks spawn nothing, and the eighth adds a df8 after the comet.
        Ticks(7);
        Assert.Single(World.Vehicles);
        Ticks(1);
        Vehicle df8 = World.Vehicles.Last();
        Assert.Equal(new[] { "comet", "df8" }, World.Vehicles.Select(v => v.Name));
        // This is the seating expected by join order, which differs from the stub's own free-seat
        // order of Driver, RightFront, LeftRear, RightRear.
        VehicleSeat[] seats = { VehicleSeat.Driver, VehicleSeat.LeftRear, VehicleSeat.RightFront, VehicleSeat.RightRear };
        Assert.Equal(Guards, seats.Select(s => df8.GetPedOnSeat(s)));
    }

    [Fact]
    public void ModeOneSteersTheDriverByDistanceTierAfterTheBoardingWait()
    {
        Vehicle car = Drive(1, 4);
        car.Speed = 10;
        Ticks(8);
        Vehicle df8 = World.Vehicles.Last();
        Ped driver = Guards.First();
        // The player is in the comet, so this moves the comet 40 units from the df8, which never
        // moves because DriveTo is only recorded.
        Me.Position = Beside(df8, 40);
        // Worked count: 14 ticks after the df8 appears, the driver's last order is still boarding,
        // and tick 15 gives the first DriveTo.
        Ticks(14);
        Assert.Equal("EnterVehicle df8 Driver", LastOrder(driver));
        Ticks(1);
        // Expected tiers by distance: 40 gives a point 1 unit from the car at speed 32, 25 gives 1
        // unit at 22, 15 gives 8 units at 15, and at 5 no new order comes.
        AssertDrive(driver, car, 1, 32);
        Me.Position = Beside(df8, 25);
        Ticks(5);
        AssertDrive(driver, car, 1, 22);
        Me.Position = Beside(df8, 15);
        Ticks(5);
        AssertDrive(driver, car, 8, 15);
        string last = LastOrder(driver);
        Me.Position = Beside(df8, 5);
        Ticks(5);
        Assert.Equal(last, LastOrder(driver));
    }

    [Fact]
    public void ModeOneSendsTheFifthGuardToTheThirdCar()
    {
        Press(Keys.F6, Keys.LControlKey);
        Vehicle car = Drive(1, 5);
        car.Speed = 10;
        Ticks(8);
        // Ctrl+F6 made perennial2 the third car, and the fifth guard is expected to drive it.
        Vehicle third = World.Vehicles.Single(v => v.Name == "perennial2");
        Ped driver = Guards.Last();
        Assert.Same(driver, third.GetPedOnSeat(VehicleSeat.Driver));
        Me.Position = Beside(third, 30);
        Ticks(15);
        // For the third car's driver, 30 units gives a point 2 units from the car at speed 27, and
        // 20 gives 8 units at 13.
        AssertDrive(driver, car, 2, 27);
        Me.Position = Beside(third, 20);
        Ticks(5);
        AssertDrive(driver, car, 8, 13);
        // The game deletes both drivers once they die; steering goes on without spawning cars.
        foreach (Ped p in new[] { Guards.First(), driver })
        {
            p.Die();
            // Once out of World.Peds, the two drivers no longer exist, and the stub's Tasks throws
            // on any order to them; ten ticks later there must still be only three cars.
            World.Peds.Remove(p);
        }
        Me.Position = new Vector3(100, 0, 0);
        Ticks(10);
        Assert.Equal(3, World.Vehicles.Count);
    }

    [Fact]
    public void OnFootModeOneStartsOverAndGuardsLeaveTheirCars()
    {
        Vehicle car = Drive(1, 1);
        Ticks(8);
        Ped guard = Guards.Single();
        Assert.True(guard.isInVehicle());
        Me.LeaveVehicle();
        // One tick after the player leaves, the guard is expected to be out of its car.
        Ticks(1);
        Assert.False(guard.isInVehicle());
        Me.Task.EnterVehicle(car, VehicleSeat.Driver);
        // Worked count: after the player re-enters, seven ticks still show two vehicles and the
        // eighth adds a third, so the wait starts again from zero.
        Ticks(7);
        Assert.Equal(2, World.Vehicles.Count);
        Ticks(1);
        Assert.Equal(3, World.Vehicles.Count);
    }

    // Guards drive, mode 2
    [Fact]
    public void ModeTwoGuardsTakeANearCarWhoseDriverIsSteeredEveryFourthTick()
    {
        Vehicle car = Drive(2, 2);
        car.Speed = 10;
        Ped first = Guards.First(), second = Guards.Last();
        Vehicle near = World.CreateVehicle("banshee", new Vector3(50, 0, 0));
        Ped stranger = World.CreatePed("M_Y_Thief", near.Position, RelationshipGroup.Player);
        stranger.Task.EnterVehicle(near, VehicleSeat.Driver);
        // The guards stand 1 and 2 units from the banshee, which a stranger drives 50 units from
        // the player at the origin.
        first.Position = new Vector3(50, 1, 0);
        second.Position = new Vector3(50, 2, 0);
        Ticks(3);
        // The stub's Seat puts out whoever held the seat, which is how the stranger ends up on
        // foot.
        Assert.Same(first, near.GetPedOnSeat(VehicleSeat.Driver));
        Assert.Same(second, near.GetPedOnSeat(VehicleSeat.RightFront));
        Assert.False(stranger.isInVehicle());
        Assert.Equal("EnterVehicle banshee Driver", LastOrder(first));
        Ticks(1);
        // The fourth tick brings the first DriveTo: a point 1 unit from the car at speed 32.
        AssertDrive(first, car, 1, 32);
    }

    [Fact]
    public void ModeTwoGuardFindingThePlayersCarFullLeavesHimDriving()
    {
        Vehicle car = Drive(2, 4);
        Ticks(1);
        // The stub's comet has four seats and the player holds the driver's, so at most three
        // guards fit; the fourth is expected to stay on foot, with one hellfury appearing.
        Assert.Same(Me, car.GetPedOnSeat(VehicleSeat.Driver));
        Assert.False(Guards.Last().isInVehicle());
        Assert.Single(World.Vehicles, v => v.Name == "hellfury");
    }

    [Fact]
    public void ModeTwoSpawnsAnNrg900BesideAGuardWithNoDriveableCarNear()
    {
        Drive(2, 2);
        Ped first = Guards.First(), second = Guards.Last();
        // The only other car is a wreck, so neither guard has a driveable car near, and the two
        // stand 100 units apart.
        World.CreateVehicle("banshee", new Vector3(50, 0, 0)).Explode();
        first.Position = new Vector3(50, 0, 0);
        second.Position = new Vector3(-50, 0, 0);
        Ticks(1);
        foreach (Ped g in Guards)
        {
            // Each guard is expected to get its own nrg900 within 5 units.
            Assert.Single(World.Vehicles, v => v.Name == "nrg900" && (v.Position - g.Position).Length() < 5.01f);
        }
        Ticks(1);
        Assert.Equal("nrg900", second.CurrentVehicle.Name);
    }
}
