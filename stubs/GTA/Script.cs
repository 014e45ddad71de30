/*
 * Stand-in for the game's .NET script host and its GTA namespace, which can't be had here. It is
 * written from what src/ calls: a small in-memory world keeps the player, the peds and the
 * vehicles, so the script's actions give real results that can be read back. Script's public
 * methods and World.Reset are the host's part, used by stubs/Start and the tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GTA
{
    public abstract class Script
    {
        readonly HashSet<Keys> held = new HashSet<Keys>();

        public int Interval { get; set; }
        public Player Player { get { return World.Player; } }

        protected virtual void Tick() { }
        protected virtual void KeyDown(Keys key) { }
        protected virtual void KeyUp(Keys key) { }

        protected bool isKeyPressed(Keys key) { return held.Contains(key); }
        protected bool Exists(Ped ped) { return ped != null && ped.Exists(); }
        protected bool Exists(Vehicle vehicle) { return vehicle != null && vehicle.Exists(); }
        protected bool Exists(VehicleSeat seat) { return seat != VehicleSeat.None; }

        /// <summary>Host: one tick of the script.</summary>
        public void RunTick() { Tick(); }

        /// <summary>Host: one key press, with holding (LShiftKey, LControlKey or None) held down.</summary>
        public void PressKey(Keys key, Keys holding = Keys.None)
        {
            held.Add(holding);
            try
            {
                KeyDown(key);
                KeyUp(key);
            }
            finally { held.Clear(); }
        }
    }

    public static class Game
    {
        public static void DisplayText(string text) { Console.WriteLine(text); }
    }

    public static class World
    {
        public static readonly List<Ped> Peds = new List<Ped>();
        public static readonly List<Vehicle> Vehicles = new List<Vehicle>();
        public static Player Player { get; private set; }

        static World() { Reset(); }

        /// <summary>Host: a new world with the player alone at the origin.</summary>
        public static void Reset()
        {
            Peds.Clear();
            Vehicles.Clear();
            Player = new Player(CreatePed("player", new Vector3(), RelationshipGroup.Player));
        }

        public static Ped CreatePed(Model model, Vector3 position, RelationshipGroup group)
        {
            Ped ped = new Ped(model, position, group);
            Peds.Add(ped);
            return ped;
        }

        public static Vehicle CreateVehicle(Model model, Vector3 position)
        {
            Vehicle vehicle = new Vehicle(model, position);
            Vehicles.Add(vehicle);
            return vehicle;
        }

        public static Vehicle GetClosestVehicle(Vector3 position, float radius)
        {
            return Closest(Vehicles, v => v.Position, position, radius);
        }

        /// <summary>The player's own character is never the closest ped.</summary>
        public static Ped GetClosestPed(Vector3 position, float radius)
        {
            return Closest(Peds.Where(p => p != Player.Character), p => p.Position, position, radius);
        }

        static T Closest<T>(IEnumerable<T> all, Func<T, Vector3> at, Vector3 position, float radius) where T : class
        {
            T best = null;
            foreach (T e in all)
            {
                float d = (at(e) - position).Length();
                if (d <= radius)
                {
                    best = e;
                    radius = d;
                }
            }
            return best;
        }
    }

    public class Player
    {
        internal Player(Ped character)
        {
            Character = character;
            Group = new Group(character);
        }

        public Ped Character { get; private set; }
        public Group Group { get; private set; }
        public int WantedLevel { get; set; }

        public static implicit operator Ped(Player player) { return player.Character; }
    }

    /// <summary>Members in the order they joined; the leader is not a member.</summary>
    public class Group : IEnumerable<Ped>
    {
        readonly Ped leader;
        readonly List<Ped> members = new List<Ped>();

        internal Group(Ped leader) { this.leader = leader; }

        public float SeparationRange { get; set; }
        public float FormationSpacing { get; set; }
        public int MemberCount { get { return members.Count; } }

        public void AddMember(Ped ped, bool neverLeave) { members.Add(ped); }
        public void RemoveMember(Ped ped) { members.Remove(ped); }
        public void RemoveAllMembers() { members.Clear(); }
        public bool isMember(Ped ped) { return members.Contains(ped); }
        public bool isLeader(Ped ped) { return ped == leader; }

        public IEnumerator<Ped> GetEnumerator() { return members.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
