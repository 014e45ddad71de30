/*
 * Stand-in for the game's peds, vehicles, tasks, weapons and decision makers (see Script.cs). They
 * hold what the script sets and give it back; EnterVehicle seats a ped at once, and the other
 * orders are recorded in Task.Orders so they can be shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GTA
{
    /// <summary>
    /// In this stub a ped exists only while it is in World.Peds, whereas the game asks whether the
    /// ped's handle is still valid; a ped dropped from that list counts as deleted.
    /// </summary>
    public class Ped
    {
        Vector3 position;

        internal Ped(Model model, Vector3 position, RelationshipGroup group)
        {
            Model = model;
            this.position = position;
            RelationshipGroup = group;
            Task = new Tasks(this);
            Weapons = new WeaponCollection();
            Health = 200;
        }

        public Model Model { get; private set; }
        public Tasks Task { get; private set; }
        public WeaponCollection Weapons { get; private set; }
        public Vehicle CurrentVehicle { get; internal set; }
        public DecisionMaker DecisionMaker { get; internal set; }
        public bool isDead { get; private set; }
        public bool Released { get; private set; }

        /// <summary>In a vehicle the ped is where the vehicle is, and moving it moves the vehicle.</summary>
        public Vector3 Position
        {
            get { return CurrentVehicle != null ? CurrentVehicle.Position : position; }
            set
            {
                if (CurrentVehicle != null) CurrentVehicle.Position = value;
                else position = value;
            }
        }

        public int Health { get; set; }
        public int Armor { get; set; }
        public int MaxHealth { get; set; }
        public int Money { get; set; }
        public float SenseRange { get; set; }
        public bool Invincible { get; set; }
        public bool WantedByPolice { get; set; }
        public bool Enemy { get; set; }
        public bool CanBeKnockedOffBike { get; set; }
        public bool WillDoDrivebys { get; set; }
        public bool PriorityTargetForEnemies { get; set; }
        public bool DuckWhenAimedAtByGroupMember { get; set; }
        public bool AlwaysDiesOnLowHealth { get; set; }
        public bool isGettingIntoAVehicle { get; set; }
        public Room CurrentRoom { get; set; }
        public RelationshipGroup RelationshipGroup { get; set; }

        public bool Exists() { return World.Peds.Contains(this); }
        public bool isInVehicle() { return CurrentVehicle != null; }
        public void NoLongerNeeded() { Released = true; }

        public void Die()
        {
            isDead = true;
            Health = 0;
        }

        public void LeaveVehicle()
        {
            if (CurrentVehicle == null) return;
            position = CurrentVehicle.Position;
            CurrentVehicle.Unseat(this);
            CurrentVehicle = null;
        }

        /// <summary>
        /// The flags are ignored and nothing changes in this stub, whereas in the game the call
        /// sets how the ped finds its path.
        /// </summary>
        public void SetPathfinding(bool a, bool b, bool c) { }
        /// <summary>
        /// This call and the two after it have empty bodies here; in the game they set how the ped
        /// treats the group, whether that group can hurt it, and the area it keeps to.
        /// </summary>
        public void ChangeRelationship(RelationshipGroup group, Relationship relationship) { }
        public void CantBeDamagedByRelationshipGroup(RelationshipGroup group, bool value) { }
        public void SetDefensiveArea(Vector3 position, float radius) { }
    }

    public class Vehicle
    {
        static readonly VehicleSeat[] Seats = { VehicleSeat.Driver, VehicleSeat.RightFront, VehicleSeat.LeftRear, VehicleSeat.RightRear };
        readonly Dictionary<VehicleSeat, Ped> seats = new Dictionary<VehicleSeat, Ped>();

        internal Vehicle(Model model, Vector3 position)
        {
            Model = model;
            Position = position;
            Health = 1000;
            EngineHealth = 1000;
            CanBeDamaged = true;
            CanBeVisiblyDamaged = true;
            isDriveable = true;
        }

        public Model Model { get; private set; }
        public string Name { get { return Model.Name; } }
        public Vector3 Position { get; set; }
        public float Heading { get; set; }
        public float Speed { get; set; }
        public int Health { get; set; }
        public float EngineHealth { get; set; }
        public int DoorLock { get; set; }
        public Color Color1 { get; set; }
        public Color Color2 { get; set; }
        public bool CanBeDamaged { get; set; }
        public bool CanBeVisiblyDamaged { get; set; }
        public bool DoorsClosed { get; private set; }
        public bool isDriveable { get; private set; }
        public bool Released { get; private set; }

        public bool Exists() { return World.Vehicles.Contains(this); }
        public void NoLongerNeeded() { Released = true; }
        public void CloseAllDoors() { DoorsClosed = true; }
        /// <summary>
        /// The five flags are ignored here; in the game they make the vehicle proof against kinds
        /// of damage such as bullets, fire or explosions.
        /// </summary>
        public void MakeProofTo(bool a, bool b, bool c, bool d, bool e) { }

        /// <summary>Leaves the vehicle a wreck that can't be driven.</summary>
        public void Explode()
        {
            // Only these two values change in this stub: no blast or fire reaches nearby peds or
            // vehicles as it does in the game.
            isDriveable = false;
            Health = 0;
        }

        public Ped GetPedOnSeat(VehicleSeat seat)
        {
            Ped ped;
            seats.TryGetValue(seat, out ped);
            return ped;
        }

        public VehicleSeat GetFreeSeat() { return FirstFree(0); }
        public VehicleSeat GetFreePassengerSeat() { return FirstFree(1); }

        VehicleSeat FirstFree(int from)
        {
            for (int i = from; i < Seats.Length; i++)
            {
                if (!seats.ContainsKey(Seats[i])) return Seats[i];
            }
            return VehicleSeat.None;
        }

        public void EveryoneLeaveVehicle()
        {
            foreach (Ped ped in new List<Ped>(seats.Values)) ped.LeaveVehicle();
        }

        /// <summary>Puts ped on seat at once; whoever sat there is put out.</summary>
        internal void Seat(Ped ped, VehicleSeat seat)
        {
            ped.LeaveVehicle();
            Ped old = GetPedOnSeat(seat);
            if (old != null) old.LeaveVehicle();
            seats[seat] = ped;
            ped.CurrentVehicle = this;
        }

        internal void Unseat(Ped ped)
        {
            foreach (KeyValuePair<VehicleSeat, Ped> s in seats)
            {
                if (s.Value == ped)
                {
                    seats.Remove(s.Key);
                    return;
                }
            }
        }
    }

    /// <summary>A ped's orders, oldest first; ClearAll drops them. A ped the world no longer holds takes none.</summary>
    public class Tasks
    {
        readonly Ped ped;
        public readonly List<string> Orders = new List<string>();

        internal Tasks(Ped ped) { this.ped = ped; }

        public bool AlwaysKeepTask { get; set; }

        public void ClearAll() { Live().Orders.Clear(); }

        public void EnterVehicle(Vehicle vehicle, VehicleSeat seat)
        {
            Live().Orders.Add("EnterVehicle " + vehicle.Name + " " + seat);
            if (seat != VehicleSeat.None) vehicle.Seat(ped, seat);
        }

        public void DriveTo(Vehicle vehicle, Vector3 target, float speed, bool a, bool b)
        {
            Live().Orders.Add("DriveTo " + target.ToString(" ") + " at " + speed.ToString(CultureInfo.InvariantCulture));
        }

        Tasks Live()
        {
            if (ped != null && !ped.Exists()) throw new InvalidOperationException("The ped no longer exists.");
            return this;
        }

        public void PerformSequence(TaskSequence sequence) { Orders.AddRange(sequence.AddTask.Orders); }
        public void SwapWeapon(Weapon weapon) { Orders.Add("SwapWeapon " + weapon); }
        public void FightAgainst(Ped target, int duration) { Orders.Add("FightAgainst " + target.Model.Name); }
        public void FleeFromChar(Ped target, bool a, int duration) { Orders.Add("FleeFromChar " + target.Model.Name); }
    }

    public class TaskSequence
    {
        public TaskSequence() { AddTask = new Tasks(null); }
        public Tasks AddTask { get; private set; }
    }

    public class WeaponCollection
    {
        readonly Dictionary<Weapon, HeldWeapon> held = new Dictionary<Weapon, HeldWeapon>();
        Weapon selected = Weapon.Unarmed;

        public HeldWeapon Current { get { return FromType(selected); } }
        public HeldWeapon SMG_MP5 { get { return FromType(Weapon.SMG_MP5); } }

        public void Select(Weapon weapon) { selected = weapon; }

        public HeldWeapon FromType(Weapon weapon)
        {
            HeldWeapon w;
            if (!held.TryGetValue(weapon, out w)) held[weapon] = w = new HeldWeapon(weapon);
            return w;
        }
    }

    public class HeldWeapon
    {
        internal HeldWeapon(Weapon type) { Type = type; }
        public Weapon Type { get; private set; }
        public int Ammo { get; set; }
    }

    public class DecisionMaker
    {
        public enum CopyTemplate { NotScaredOutdoor, NotScaredIndoor, CopCombatAbility, AverageCombatAbility }

        /// <summary>
        /// Both copies ignore the template and give a decision maker with default values, while the
        /// game's copies start from the named template's settings.
        /// </summary>
        public static DecisionMaker CopyBehavior(CopyTemplate template) { return new DecisionMaker(); }
        public static DecisionMaker CopyCombat(CopyTemplate template) { return new DecisionMaker(); }

        public bool CanChangeTarget { get; set; }
        public int Caution { get; set; }
        public int FireRate { get; set; }
        public int SightRange { get; set; }
        public int WeaponAccuracy { get; set; }

        public void ApplyTo(Ped ped) { ped.DecisionMaker = this; }
    }

    public struct Vector3
    {
        static readonly Random random = new Random();
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }

        /// <summary>A point distance away on the ground, in a random direction.</summary>
        public Vector3 Around(float distance)
        {
            double angle = random.NextDouble() * 2 * Math.PI;
            return new Vector3(X + distance * (float)Math.Cos(angle), Y + distance * (float)Math.Sin(angle), Z);
        }

        public string ToString(string separator)
        {
            return string.Join(separator, X.ToString(CultureInfo.InvariantCulture), Y.ToString(CultureInfo.InvariantCulture), Z.ToString(CultureInfo.InvariantCulture));
        }
    }

    public struct Model
    {
        public Model(string name) { Name = name; }
        public string Name { get; }
        public static implicit operator Model(string name) { return new Model(name); }
    }

    public struct Room { }

    public enum VehicleSeat { None, Driver, RightFront, LeftRear, RightRear }
    public enum Color { Black, TaxiYellow, TaxiYellow2 }
    public enum RelationshipGroup { Player, Gang_Italian }
    public enum Relationship { Companion }

    public enum Weapon
    {
        Unarmed, Melee_Knife, Handgun_DesertEagle, Shotgun_Basic, Shotgun_Baretta, SMG_Uzi, SMG_MP5, Rifle_AK47, Rifle_M4,
        SniperRifle_M40A1, Heavy_RocketLauncher, Thrown_Grenade, Thrown_Molotov
    }
}
