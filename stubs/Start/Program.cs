/*
 * Stand-in for the game's script host: creates Fix01 as the host does, calls its Tick every
 * Interval ms, and turns lines of standard input into key presses and what the player does in the
 * game (see README), until the input ends. Run it from the game's root, which has a scripts folder.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GTA;

/// <summary>
/// A background thread runs a tick every Interval ms, and the input loop handles each line under
/// the same lock, so ticks and commands never interleave. A "wait" line sleeps outside the lock, so
/// ticks go on meanwhile. A key line such as "Shift+F" holds LShiftKey; any other prefix holds
/// LControlKey. A failing line prints "?" plus the error.
/// </summary>
static class Start
{
    static void Main()
    {
        Fix01 script = new Fix01();
        object gate = new object();
        new Thread(() =>
        {
            while (true)
            {
                Thread.Sleep(script.Interval);
                lock (gate) script.RunTick();
            }
        }) { IsBackground = true }.Start();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(' ');
            if (w[0] == "wait")
            {
                Thread.Sleep(int.Parse(w[1]));
                continue;
            }
            lock (gate)
            {
                try { Do(script, w); }
                catch (Exception ex) { Console.WriteLine("? " + line + ": " + ex.Message); }
            }
        }
    }

    static void Do(Script script, string[] w)
    {
        Ped me = World.Player.Character;
        switch (w[0])
        {
            case "enter":
                me.Task.EnterVehicle(World.GetClosestVehicle(me.Position, float.MaxValue), VehicleSeat.Driver);
                break;
            case "exit":
                me.LeaveVehicle();
                break;
            case "goto":
                me.Position = new Vector3(F(w[1]), F(w[2]), F(w[3]));
                break;
            case "wanted":
                World.Player.WantedLevel = int.Parse(w[1]);
                me.WantedByPolice = World.Player.WantedLevel > 0;
                break;
            case "status":
                foreach (Ped p in World.Peds) Console.WriteLine(Status(p));
                foreach (Vehicle v in World.Vehicles) Console.WriteLine(Status(v));
                break;
            default:
                string[] k = w[0].Split('+');
                Keys holding = k.Length < 2 ? Keys.None : k[0] == "Shift" ? Keys.LShiftKey : Keys.LControlKey;
                script.PressKey((Keys)Enum.Parse(typeof(Keys), k[k.Length - 1], true), holding);
                break;
        }
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static string Status(Ped p)
    {
        string s = (p == World.Player.Character ? "player " : "ped ") + p.Model.Name + " at " + p.Position.ToString(" ")
            + " health " + p.Health + " armour " + p.Armor + (p.Invincible ? " invincible" : "") + (p.isDead ? " dead" : "")
            + (p.Released ? " released" : "") + (p.WantedByPolice ? " wanted " + World.Player.WantedLevel : "");
        if (p.isInVehicle())
        {
            VehicleSeat seat = ((VehicleSeat[])Enum.GetValues(typeof(VehicleSeat))).First(x => p.CurrentVehicle.GetPedOnSeat(x) == p);
            s += " in " + p.CurrentVehicle.Name + " " + seat;
        }
        s += " weapon " + p.Weapons.Current.Type + " ammo " + p.Weapons.Current.Ammo;
        return p.Task.Orders.Count > 0 ? s + " order " + p.Task.Orders.Last() : s;
    }

    static string Status(Vehicle v)
    {
        return "vehicle " + v.Name + " at " + v.Position.ToString(" ") + " heading " + v.Heading + " health " + v.Health
            + " engine " + v.EngineHealth + (v.CanBeDamaged ? "" : " undamageable") + (v.DoorsClosed ? " doors closed" : "")
            + (v.DoorLock != 0 ? " lock " + v.DoorLock : "") + (v.isDriveable ? "" : " wrecked") + (v.Released ? " released" : "");
    }
}
