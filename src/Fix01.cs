/*
 * Runs as a ScriptHookDotNet script: Tick fires every 240 ms, and KeyDown sends configurable keys,
 * each with Shift and Ctrl variants, to small actions. These actions spawn guards, vehicles and an
 * enemy, plant or detonate car bombs, toggle invincibility and armoured-vehicle modes, and save or
 * restore a position. Guards live in the player's group; every tick they are re-armed and, while
 * Wudi is set, made invincible, and dead members are dropped a few ticks apart. flowjob is the
 * per-tick driving logic: in mode 1 it spawns up to two cars for guards and steers their drivers
 * toward the player's car, and in mode 2 FlowJob2 has guards take nearby cars instead. Counters
 * such as deadGuardTick, ammoTick, tankTick, startTicks and flowJob2Calls limit work to every few
 * ticks, and two queues hold planted bombs and spawned enemies for later detonation or cleanup.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GTA;

/// <summary>
/// One script instance whose fields keep their state for the whole session and are read and written
/// along the constructor, Tick and KeyDown paths.
/// </summary>
public class Fix01 : Script
{
    /// <summary>
    /// The player's own group. AddToGroup adds guards to it, and Tick, flowjob and FlowJob2 all
    /// iterate it each tick, so membership decides which peds are re-armed and driven.
    /// </summary>
    protected GTA.Group PlayerGroup;
    /// <summary>
    /// Group that AddToGroup2 adds peds to; that method shows its member count.
    /// </summary>
    protected GTA.Group PseGroup;
    /// <summary>
    /// Task sequence built once in the constructor and replayed by every enemy that MakeAnEnemy
    /// spawns.
    /// </summary>
    protected GTA.TaskSequence meTask;
    protected GTA.Model nikomodel;
    /// <summary>
    /// Model for the next guard. ChangePedIndex replaces it with an entry of PedNames, so this
    /// starting value holds only until the first index change.
    /// </summary>
    protected GTA.Model PedModel = "M_M_GRu2_Hi_02";
    /// <summary>
    /// Model for the next spCar; ChangeCarIndex replaces it with an entry of CarNames.
    /// </summary>
    protected GTA.Model CarModel = "comet";
    /// <summary>
    /// Positions in PedNames, CarNames and Weps; the Change*Index methods wrap them so they always
    /// stay inside their arrays.
    /// </summary>
    protected int PedIndex = 0;
    protected int CarIndex = 0;
    protected int WepIndex = 0;
    /// <summary>
    /// Guard invincibility flag, on at start; SetPedState applies it to every group member each
    /// tick.
    /// </summary>
    protected bool Wudi = true;
    /// <summary>
    /// Player invincibility flag; while it is set, Tick reapplies invincibility, health, armour and
    /// ammo.
    /// </summary>
    protected bool NikoWudi = false;

    /// <summary>
    /// Tick counter: once it passes 2, Tick removes at most one dead guard, so this happens every
    /// third tick.
    /// </summary>
    protected int deadGuardTick = 0;

    /// <summary>
    /// Tick counter for the player's ammo refill while NikoWudi is on: ammo is reset every fourth
    /// tick.
    /// </summary>
    protected int ammoTick = 0;

    /// <summary>
    /// Tick counter that limits the armoured-vehicle check to every fourth tick, about once per 960
    /// ms at a 240 ms interval.
    /// </summary>
    protected int tankTick = 0;

    /// <summary>
    /// Alternates the enemy weapon in MakeAnEnemy: false gives a shotgun, true an MP5, and the flag
    /// flips after each spawn.
    /// </summary>
    protected bool enemyGetsMp5 = false;
    /// <summary>
    /// Vehicle the player was last seen in. Tick, flowjob and FlowJob2 set it, and flowjob clears
    /// it on every tick the player is on foot.
    /// </summary>
    protected GTA.Vehicle myVeh = null;

    /// <summary>
    /// Armoured-vehicle mode, toggled by ChangeTankMode and applied in Tick.
    /// </summary>
    protected bool tankveh = false;

    /// <summary>
    /// Decision makers built in the constructor. dd_nm is applied to guards while the player is on
    /// foot, dd_iv when they are sent to cars, and ddd once to every new guard.
    /// </summary>
    protected GTA.DecisionMaker dd_nm;
    protected GTA.DecisionMaker dd_iv;
    protected GTA.DecisionMaker ddc;
    protected GTA.DecisionMaker ddd;

    /// <summary>
    /// Cars spawned by flowjob in mode 1: seVeh takes up to four guards and thVeh the fifth and
    /// sixth. sePed records which guard was sent to which seat, with slots 0 and 4 as the drivers.
    /// </summary>
    protected GTA.Vehicle seVeh = null;
    protected GTA.Vehicle thVeh = null;
    protected GTA.Ped[] sePed = new GTA.Ped[6];

    /// <summary>
    /// Mode-1 state: vehicleTicks counts ticks spent in a vehicle, carsSpawned marks that cars were
    /// spawned, steerPhase marks the steering phase, and waitTicks times the waits inside each
    /// phase. flowjob sets vehicleTicks, steerPhase and carsSpawned back to zero whenever the
    /// player is on foot.
    /// </summary>
    protected int vehicleTicks = 0;
    protected int steerPhase = 0;
    protected int carsSpawned = 0;
    protected int waitTicks = 0;

    /// <summary>
    /// flowjob increments this up to 20 and never past it.
    /// </summary>
    protected int hh = 0;
    protected int jj = 0;
    /// <summary>
    /// Counts the first 16 ticks; on the 16th, Tick loads the key bindings.
    /// </summary>
    protected int startTicks = 0;

    /// <summary>
    /// Guard driving mode, cycled by ChangeGuardsDrive: 0 keeps them on foot, 1 uses flowjob's
    /// spawned cars, and 2 uses FlowJob2.
    /// </summary>
    protected int guardsDrive = 0;

    /// <summary>
    /// Model of the third guard car. ChangeThGuardCar swaps it between two models, and it is read
    /// only when flowjob spawns thVeh.
    /// </summary>
    protected string thirdCarModel = "feltzer";

    /// <summary>
    /// Vehicles with planted bombs, oldest first. PutCarBoom keeps at most eight, and
    /// ExplodeCarBoom empties the queue.
    /// </summary>
    protected Queue<GTA.Vehicle> bom = new Queue<GTA.Vehicle>();

    /// <summary>
    /// Enemies from MakeAnEnemy awaiting cleanup; Tick inspects one of them per tick in round-robin
    /// order.
    /// </summary>
    protected Queue<GTA.Ped> enemies = new Queue<GTA.Ped>();

    /// <summary>
    /// Key bindings: a freshly constructed CusKey until Tick replaces it with CusKey.LoadXML on the
    /// 16th tick.
    /// </summary>
    protected CusKey UseKeys = new CusKey();

    /// <summary>
    /// Weapons handed to new guards; ChangeWepIndex cycles through them one step at a time with
    /// wrap-around.
    /// </summary>
    protected GTA.Weapon[] Weps = new GTA.Weapon[]
                                     {
                                         GTA.Weapon.Rifle_AK47,GTA.Weapon.Rifle_M4,GTA.Weapon.SniperRifle_M40A1,GTA.Weapon.Unarmed,GTA.Weapon.Melee_Knife,GTA.Weapon.Thrown_Grenade,
                                         GTA.Weapon.Thrown_Molotov,GTA.Weapon.Handgun_DesertEagle,GTA.Weapon.SMG_MP5,GTA.Weapon.SMG_Uzi,GTA.Weapon.Shotgun_Baretta,GTA.Weapon.Heavy_RocketLauncher
									};
    /// <summary>
    /// Ped models cycled by ChangePedIndex; a Shift press moves ten entries at once.
    /// </summary>
    protected string[] PedNames = new string[] { 
        "F_M_CHINATOWN", "M_Y_FrenchTom", "M_Y_Jim_Fitz", "F_O_PEastEuro_01", "F_O_PEastEuro_02", 
        "F_O_PHarbron_01", "F_O_PJersey_01", "F_O_POrient_01", "F_O_Rich_01", "F_M_Business_01", 
        "F_M_Business_02", "F_M_CHINATOWN", "F_M_Pbusiness", "F_M_PEastEuro_01", "F_M_PHarBron_01", 
        "F_M_PJersey_01", "F_M_PJersey_02", "F_M_PLatin_01", "F_M_PLatin_02", "F_M_PManhat_01", 
        "F_M_PManhat_02", "F_M_POrient_01", "F_M_PRich_01", "F_Y_Business_01", "F_Y_Cdress_01", 
        "F_Y_PBronx_01", "F_Y_PCool_01", "F_Y_PCool_02", "F_Y_PEastEuro_01", "F_Y_PHarBron_01", 
        "F_Y_PHarlem_01", "F_Y_PJersey_02", "F_Y_PLatin_01", "F_Y_PLatin_02", "F_Y_PLatin_03", 
        "F_Y_PManhat_01", "F_Y_PManhat_02", "F_Y_PManhat_03", "F_Y_POrient_01", "F_Y_PQueens_01", 
        "F_Y_PRich_01", "F_Y_Pvillbo_02", "F_Y_shop_03", "F_Y_shop_04", "F_Y_shopper_05", "F_Y_Socialite", 
        "F_Y_street_02", "F_Y_street_05", "F_Y_street_09", "F_Y_street_12", "F_Y_street_30", "F_Y_street_34", 
        "ig_Anna", "ig_Anthony", "ig_Badman", "ig_Bernie_Crane", "ig_Bledar", "ig_Brian", "ig_Brucie", 
        "ig_Bulgarin", "ig_Charise", "ig_CharlieUC", "ig_Clarence", "ig_Dardan", "ig_Darko", "ig_Derrick_Mc", 
        "ig_Dmitri", "ig_Dwayne", "ig_EddieLow", "ig_Faustin", "ig_Francis_Mc", "ig_French_Tom", "ig_Gordon", 
        "ig_Gracie", "ig_Hossan", "ig_Ilyena", "ig_Isaac", "ig_Ivan", "ig_Jay", "ig_Jason", "ig_Jeff", "ig_Jimmy", 
        "ig_JohnnyBiker", "ig_KateMc", "ig_Kenny", "ig_LilJacob", "ig_LilJacobW", "ig_Luca", "ig_Luis", 
        "ig_Mallorie", "ig_MaMc", "ig_Manny", "ig_Marnie", "ig_Mel", "ig_Michael", "ig_Michelle", "ig_Mickey", 
        "ig_Packie_Mc", "ig_Pathos", "ig_Petrovic", "ig_Phil_Bell", "ig_Playboy_X", "IG_Ray_Boccino", 
        "ig_Ricky", "ig_Roman", "ig_RomanW", "ig_Sarah", "ig_Tuna", "ig_Vinny_Spaz", "ig_Vlad", "M_Y_GAfr_Lo_01", 
        "M_Y_GAfr_Lo_02", "M_Y_GAfr_Hi_01", "M_Y_GAfr_Hi_02", "M_Y_GAlb_Lo_01", "M_Y_GAlb_Lo_02", 
        "M_Y_GAlb_Lo_03", "M_Y_GALB_LO_04", "M_M_GBik_Lo_03", "M_Y_GBik_Hi_01", "M_Y_GBik_Hi_02", 
        "M_Y_GBik02_Lo_02", "M_Y_GBik_Lo_01", "M_Y_GBik_Lo_02", "M_Y_GIRI_Lo_01", "M_Y_GIRI_Lo_02", 
        "M_Y_GIRI_Lo_03", "M_M_GJam_Hi_01", "M_M_GJam_Hi_02", "M_M_GJam_Hi_03", "M_Y_GJam_Lo_01", "M_Y_GJam_Lo_02", 
        "M_Y_GKor_Lo_01", "M_Y_GKor_Lo_02", "M_Y_GLAT_Lo_01", "M_Y_GLAT_Lo_02", "M_Y_GLAT_Hi_01", "M_Y_GLAT_Hi_02", 
        "M_Y_GMaf_Hi_01", "M_Y_GMaf_Hi_02", "M_Y_GMaf_Lo_01", "M_Y_GMaf_Lo_02", "M_O_GRus_Hi_01", "M_Y_GRus_Lo_01", 
        "M_Y_GRus_Lo_02", "M_Y_GRus_Hi_02", "M_M_GRu2_Hi_01", "M_M_GRu2_Hi_02", "M_M_GRu2_Lo_02", "M_Y_GRu2_Lo_01", 
        "M_M_GTri_Hi_01", "M_M_GTri_Hi_02", "M_Y_GTri_Lo_01", "M_Y_GTri_Lo_02", "F_O_Maid_01", "F_O_Binco", 
        "F_Y_Bank_01", "F_Y_Doctor_01", "F_Y_Gymgal_01", "F_Y_FF_Burger_R", "F_Y_FF_Cluck_R", "F_Y_FF_RSCafe", 
        "F_Y_FF_TwCafe", "F_Y_FF_WSPIZZa_R", "F_Y_hooker_01", "F_Y_hooker_03", "F_Y_nurse", "F_Y_STRIPPERC01", 
        "F_Y_STRIPPERC02", "F_Y_waitress_01", "M_M_Alcoholic", "M_M_ARMOURED", "M_M_busdriver", "M_M_Chinatown_01", 
        "M_M_Crackhead", "M_M_doc_scrubs_01", "M_M_doctor_01", "M_M_DODGYDOC", "M_M_EECook", "M_M_Enforcer", "M_M_Factory_01", 
        "M_M_FatCop_01", "M_M_FBI", "M_M_FedCo", "M_M_Firechief", "M_M_GunNut_01", "M_M_Helipilot_01", "M_M_HPorter_01", 
        "M_M_KoreaCook_01", "M_M_Lawyer_01", "M_M_Lawyer_02", "M_M_LoonyBlack", "M_M_pilot", "M_M_PIndus_01", "M_M_Postal_01", 
        "M_M_SaxPlayer_01", "M_M_securityman", "M_M_Seller_01", "M_M_shortorder", "M_M_streetfood_01", "M_M_Sweeper", 
        "M_M_Taxidriver", "M_M_Telephone", "M_M_Tennis", "M_M_Train_01", "M_M_trampblack", "M_M_Trucker_01", "M_O_Janitor", 
        "M_O_Hotel_Foot", "M_O_MPMobBoss", "M_Y_airworker", "M_Y_barman_01", "M_Y_bouncer_01", "M_Y_bouncer_02", "M_Y_Bowl_01", 
        "M_Y_Bowl_02", "M_Y_chinvend_01", "M_Y_clubfit", "M_Y_construct_01", "M_Y_construct_02", "M_Y_construct_03", "M_Y_Cop", 
        "M_Y_Cop_Traffic", "M_Y_courier", "M_Y_Cowboy_01", "M_Y_dealer", "M_Y_Drug_01", "M_Y_FF_Burger_R", "M_Y_FF_Cluck_R", 
        "M_Y_FF_RSCafe", "M_Y_FF_TwCafe", "M_Y_FF_WSPizza_R", "M_Y_Fireman", "M_Y_Garbage", "M_Y_Goon_01", "M_Y_Gymguy_01", 
        "M_Y_Mechanic_02", "M_Y_Modo", "M_Y_NHelipilot", "M_Y_Perseus", "M_Y_PIndus_01", "M_Y_PIndus_02", 
        "M_Y_PIndus_03", "M_Y_pmedic", "M_Y_prison", "M_Y_prisonAOM", "M_Y_RomanCab", "M_Y_runner", "M_Y_shopAsst_01", "M_Y_STROOPER", 
        "M_Y_Swat", "M_Y_SwordSwallow", "M_Y_Thief", "M_Y_Valet", "M_Y_Vendor", "f_Y_Tourist_01", "F_Y_villbo_01", "M_M_business_02", "M_M_Business_03", 
        "M_M_EE_Heavy_01", "M_M_EE_Heavy_02", "M_M_FatMob_01", "M_M_GayMid", "M_M_Genbum_01", "M_M_Loonywhite", "M_M_Midtown_01", 
        "M_M_PBusiness_01", "M_M_PeastEuro_01", "M_M_PHarBron_01", "M_M_PIndus_02", "M_M_PItalian_01", "M_M_PItalian_02", "M_M_PLatin_01", 
        "M_M_PLatin_02", "M_M_PLatin_03", "M_M_PManhat_01", "M_M_PManhat_02", "M_M_POrient_01", "M_M_PRich_01", "M_O_EastEuro_01", 
        "M_O_Hasid_01", "M_O_Mobster", "M_O_PEastEuro_02", "M_O_PHarbron_01", "M_O_PJersey_01", "M_O_street_01", "M_O_suited", 
        "M_Y_BoHo_01", "M_Y_BoHoguy_01", "M_Y_Bronx_01", "M_Y_business_01", "M_Y_business_02", "M_Y_chinatown_03", "M_Y_chopshop_01", 
        "M_Y_chopshop_02", "M_Y_dodgy_01", "M_Y_dork_02", "M_Y_Downtown_01", "M_Y_Downtown_02", "M_Y_Downtown_03", "M_Y_GayYoung", "M_Y_GenStreet_11", 
        "M_Y_GenStreet_16", "M_Y_GenStreet_20", "M_Y_GenStreet_34", "M_Y_Hardman_01", "M_Y_Harlem_01", "M_Y_Harlem_02", "M_Y_Harlem_04", 
        "M_Y_Hasid_01", "M_Y_LEastSide_01", "M_Y_PBronx_01", "M_Y_PCool_01", "M_Y_PCool_02", "M_Y_PEastEuro_01", "M_Y_PHarbron_01", 
        "M_Y_PHarlem_01", "M_Y_PJersey_01", "M_Y_PLatin_01", "M_Y_PLatin_02", "M_Y_PLatin_03", "M_Y_PManhat_01", "M_Y_PManhat_02", 
        "M_Y_POrient_01", "M_Y_PQueens_01", "M_Y_PRich_01", "M_Y_PVillbo_01", "M_Y_PVillbo_02", "M_Y_PVillbo_03", "M_Y_Queensbridge",
        "M_Y_shady_02", "M_Y_skatebike_01", "M_Y_soho_01", "M_Y_street_01", "M_Y_street_03", "M_Y_street_04", "M_Y_Streetblk_02", "M_Y_Streetblk_03",
        "M_Y_Streetpunk_02", "M_Y_Streetpunk_04", "M_Y_Streetpunk_05", "M_Y_Tough_05", "M_Y_Tourist_02",
    };
    /// <summary>
    /// Vehicle models cycled by ChangeCarIndex, one entry per press or ten with Shift.
    /// </summary>
    protected string[] CarNames = new string[] {"nrg900","comet",
        "feltzer","banshee","benson","biff","blista","bobcat","boxville","buccaneer","burrito","burrito2","bus","admiral","airtug","ambulance","cabby","cavalcade",
        "chavos","cognoscenti","coquette","df8","dilettante","dukes","e109","emperor","emperor2","esperanto","faction","fbi","feltzer","feroci","feroci2","firetruk",
        "flatbed","fortune","forklift","futo","fxt","habanero","hakumai","huntley","infernus","ingot","intruder","landstalker","lokus","manana","marbella","merit","minivan",
        "moonbeam","mrtasty","mule","noose","nstockade","oracle","packer","patriot","perennial","perennial2","peyote","phantom","pinnacle","pmp600","police","police2",
        "polpatriot","pony","premier","pres","primo","pstockade","rancher","rebla","ripley","romero","rom","ruiner","sabre","sabre2","sabregt","schafter","sentinel","solair",
        "speedo","stalion","steed","stockade","stratum","stretch","sultan","sultanrs","supergt","taxi","taxi2","trash","turismo","uranus","vigero","vigero2","vincent","virgo",
        "voodoo","washington","willard","yankee","bobber","faggio","hellfury","pcj","sanchez","zombieb","dinghy","jetmax","marquis","predator","reefer","squalo",
        "tuga","tropic","annihilator","maverick","polmav","tourmav" };

    /// <summary>
    /// Position saved by the Ctrl variant of the car-up key. oldvb stays false until something is
    /// saved, so restoring before any save does nothing.
    /// </summary>
    protected bool oldvb = false;
    protected GTA.Vector3 oldv;
    
    /// <summary>
    /// Counts FlowJob2 calls made while the player is in a vehicle. When it passes 3, guard drivers
    /// are re-steered and it resets, so steering happens on every fourth such call.
    /// </summary>
    protected int flowJob2Calls = 0;

    /// <summary>
    /// Sets the tick rate, tunes the player's group, builds the enemy task sequence and clones the
    /// decision makers that are later applied to peds.
    /// </summary>
    public Fix01()
    {
        // Tick runs every 240 ms, so the tick counters elsewhere map to time: 16 ticks are about
        // 3.8 s and 8 ticks about 1.9 s.
        this.Interval = 240;

        // The group reference is taken once here; all later adds, iterations and removals go
        // through this field.
        this.PlayerGroup = this.Player.Group;
        this.PlayerGroup.SeparationRange = 3000f;
        this.PlayerGroup.FormationSpacing = 7.8f;

        // The steps run in order: the enemy switches to a basic shotgun, fights the player, then
        // flees from the player.
        this.meTask = new GTA.TaskSequence();
        this.meTask.AddTask.SwapWeapon(Weapon.Shotgun_Basic);
        this.meTask.AddTask.FightAgainst(this.Player, 20);
        this.meTask.AddTask.FleeFromChar(this.Player, false, 5000);

        // Outdoor-style behaviour, applied in flowjob to guards while the player is on foot.
        dd_nm = GTA.DecisionMaker.CopyBehavior(DecisionMaker.CopyTemplate.NotScaredOutdoor);
        dd_nm.CanChangeTarget = true;
        dd_nm.Caution = 5;
        dd_nm.FireRate = 100;
        dd_nm.SightRange = 90; //视野
        dd_nm.WeaponAccuracy = 500;

        // Indoor-style copy with the same settings, applied when flowjob mode 1 sends guards to
        // cars.
        dd_iv = GTA.DecisionMaker.CopyBehavior(DecisionMaker.CopyTemplate.NotScaredIndoor);
        dd_iv.CanChangeTarget = true;
        dd_iv.Caution = 5;
        dd_iv.FireRate = 100;
        dd_iv.SightRange = 90; //视野
        dd_iv.WeaponAccuracy = 500;

        // Combat settings copied from the cop template, with a shorter sight range and lower
        // accuracy than ddd.
        ddc = GTA.DecisionMaker.CopyCombat(DecisionMaker.CopyTemplate.CopCombatAbility);
        ddc.SightRange = 80;
        ddc.WeaponAccuracy = 200;
        ddc.CanChangeTarget = true;

        // Combat settings applied once to every guard in AddToGroup.
        ddd = GTA.DecisionMaker.CopyCombat(DecisionMaker.CopyTemplate.AverageCombatAbility);
        ddd.CanChangeTarget = true;
        ddd.Caution = 5;
        ddd.FireRate = 900;
        ddd.SightRange = 850; //视野
        ddd.WeaponAccuracy = 500;
        
        
        // No guard is assigned to a seat at start; flowjob fills these slots when it sends guards
        // to cars.
        this.sePed[0] = null;
        this.sePed[1] = null;
        this.sePed[2] = null;
        this.sePed[3] = null;
        this.sePed[4] = null;
        this.sePed[5] = null;

    }

    /// <summary>
    /// Runs once per tick from Tick, after the guard upkeep. It first handles the on-foot case,
    /// then picks the driving mode from guardsDrive. In mode 1 it walks a state machine: wait about
    /// two seconds in a vehicle, spawn cars and send guards to them, wait for boarding, then keep
    /// steering both drivers toward the player's car.
    /// </summary>
    protected void flowjob()
    {
        if (this.hh<20)
        {
            this.hh++;
        }

        // vehicleTicks counts ticks spent in a vehicle; past 2000 it drops back to 2, so it never
        // grows without bound.
        if(this.Player.Character.isInVehicle())
        {
            this.vehicleTicks++;
            if (this.vehicleTicks > 2000)
            {
                this.vehicleTicks = 2;
            }
        }
        else
        {
            // Leaving the vehicle resets mode 1, so the next drive starts again from the spawn
            // step. The spawned cars are emptied and forgotten, not deleted, and the player's car
            // gets damage back before it is forgotten.
            this.vehicleTicks = 0; this.steerPhase = 0; this.carsSpawned = 0;
            if (this.myVeh != null)
            {
                TankVehicle(this.myVeh, false);
                this.myVeh.EveryoneLeaveVehicle();
                this.myVeh = null;
            }
            if (this.seVeh != null)
            {
                this.seVeh.EveryoneLeaveVehicle();
                this.seVeh = null;
            }

            // Clears the seat assignments so the next drive does not steer peds from the last one.
            for (int i = 0; i < this.sePed.Length; i++)
            {
                if (this.sePed[i] != null)
                {
                    this.sePed[i] = null;
                }
            }

            // Every guard gets the on-foot decision maker and is told to leave any vehicle,
            // including cars taken in mode 2.
            foreach (GTA.Ped tp in this.PlayerGroup)
            {
                dd_nm.ApplyTo(tp);

                if(tp.isInVehicle())
                {
                    tp.LeaveVehicle();
                }

            }

            
            
        }

        
        
        //模式	
        if (this.guardsDrive<1)
        {
            // Mode 0 keeps guards on foot, so nothing beyond the on-foot handling above runs.
            return;
        }
        // Mode 2 hands control to FlowJob2 and skips the mode-1 state machine.
        if(this.guardsDrive>1)
        {
            FlowJob2();
            return;
        }

        try
        {

            // First phase: steerPhase and carsSpawned are both zero and nothing has been spawned
            // yet.
            if (this.steerPhase == 0)
            {
                if (this.carsSpawned == 0)
                {
                    // Waits until the player has been in a vehicle for 8 ticks, about 1.9 s, so
                    // brief entries do not spawn cars.
                    if (this.vehicleTicks < 8)
                    {
                        return;
                    }

                    // Collects up to six guards that are neither in nor entering a vehicle; seatp
                    // ends as the number found.
                    int seatp = 0;

                    foreach (GTA.Ped tp in this.PlayerGroup)
                    {
                        dd_iv.ApplyTo(tp);

                        if (!tp.isInVehicle())
                        {
                            if (!tp.isGettingIntoAVehicle)
                            {
                                this.sePed[seatp] = tp;
                                seatp++;
                                if (seatp == this.sePed.Length)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    if (seatp > 0)
                    {
                        // The first car spawns whenever at least one guard was collected. sePed
                        // slots 0 to 3 map to driver, left rear, right front and right rear.
                        this.seVeh = GTA.World.CreateVehicle("df8", this.Player.Character.Position.Around(9.5f));
                        this.seVeh.Color1 = GTA.Color.TaxiYellow2;
                        this.seVeh.Color2 = GTA.Color.Black;
                        this.seVeh.NoLongerNeeded();
                        // If the spawned car does not exist, carsSpawned stays 0 and the whole
                        // collection is retried on the next tick.
                        if (this.seVeh.Exists())
                        {

                            if (this.sePed[0] != null)
                            {
                                this.sePed[0].Task.ClearAll();
                                // Each guard's tasks are cleared first so the enter order is the
                                // one it carries out, and AlwaysKeepTask is set so it keeps that
                                // order.
                                this.sePed[0].Task.AlwaysKeepTask = true;
                                this.sePed[0].Task.EnterVehicle(this.seVeh, VehicleSeat.Driver);
                            }
                            if (this.sePed[1] != null)
                            {
                                this.sePed[1].Task.ClearAll();
                                this.sePed[1].Task.AlwaysKeepTask = true;
                                this.sePed[1].Task.EnterVehicle(this.seVeh, VehicleSeat.LeftRear);
                            }
                            if (this.sePed[2] != null)
                            {
                                this.sePed[2].Task.ClearAll();
                                this.sePed[2].Task.AlwaysKeepTask = true;
                                this.sePed[2].Task.EnterVehicle(this.seVeh, VehicleSeat.RightFront);
                            }
                            if (this.sePed[3] != null)
                            {
                                this.sePed[3].Task.ClearAll();
                                this.sePed[3].Task.AlwaysKeepTask = true;
                                this.sePed[3].Task.EnterVehicle(this.seVeh, VehicleSeat.RightRear);
                            }

                            // Moves on to the boarding wait, which waitTicks times from zero.
                            this.waitTicks = 0;
                            this.carsSpawned++;
                        }
                    }

                    // Five or six guards need the second car. For example, seatp 5 makes sePed[4]
                    // the driver and leaves sePed[5] null, so only one guard boards it.
                    if (seatp > 4)
                    {
                        this.thVeh = GTA.World.CreateVehicle(this.thirdCarModel, this.Player.Character.Position.Around(8.2f));
                        this.thVeh.Color1 = GTA.Color.TaxiYellow;
                        this.thVeh.Color2 = GTA.Color.Black;
                        this.thVeh.NoLongerNeeded();
                        if (this.thVeh.Exists())
                        {
                            if (this.sePed[4] != null)
                            {
                                this.sePed[4].Task.ClearAll();
                                this.sePed[4].Task.AlwaysKeepTask = true;
                                this.sePed[4].Task.EnterVehicle(this.thVeh, VehicleSeat.Driver);
                                this.sePed[4].CanBeKnockedOffBike = false;
                            }
                            if (this.sePed[5] != null)
                            {
                                this.sePed[5].Task.ClearAll();
                                this.sePed[5].Task.AlwaysKeepTask = true;
                                // The passenger takes whichever seat the game reports as free
                                // rather than a fixed seat.
                                this.sePed[5].Task.EnterVehicle(this.thVeh, this.thVeh.GetFreePassengerSeat());
                                this.sePed[5].CanBeKnockedOffBike = false;
                            }
                        }
                    }

                }
                else
                {
                    
                        // Second phase: about eleven ticks (roughly 2.6 s) for guards to board.
                        // waitTicks is then set to 1 and steerPhase moves the machine to the
                        // steering phase.
                        this.waitTicks++;
                        if (this.waitTicks > 10)
                        {
                            this.waitTicks = 1;

                            this.carsSpawned = 1;
                            this.steerPhase++;
                        }
                    
                    
                    
                }
            }
            else
            {
                // Steering phase: drivers are re-steered every fifth tick. waitTicks enters at 1,
                // so the first update comes four ticks after boarding ends and later ones five
                // ticks apart.
                this.steerPhase = 1;
                this.waitTicks++;
                if (this.waitTicks > 4)
                {
                    this.waitTicks = 0;
                    if (Exists(this.sePed[0]))
                    {
                        // Re-reads the player's car on each update, so the guards follow a change
                        // of car.
                        this.myVeh = this.Player.Character.CurrentVehicle;
                        if (this.myVeh != null)
                        {
                            if (this.seVeh != null)
                            {
                                // Speed tiers depend on the gap to the player's car. Above 32
                                // units the target speed is the player's speed plus 22, above 20
                                // plus 12, and above 10 plus 5 toward a point within 8 units. At
                                // 10 or less no new order is given and the driver keeps the last
                                // one. For example, a 25-unit gap at player speed 10 gives a
                                // target of 22.
                                if ((this.seVeh.Position - this.myVeh.Position).Length() > 32)
                                {
                                    this.sePed[0].Task.ClearAll();
                                    this.sePed[0].Task.AlwaysKeepTask = true;
                                    this.sePed[0].Task.DriveTo(this.seVeh, this.myVeh.Position.Around(1f), this.myVeh.Speed + 22, false, true);
                                }
                                else if ((this.seVeh.Position - this.myVeh.Position).Length() > 20)
                                {
                                    this.sePed[0].Task.ClearAll();
                                    this.sePed[0].Task.AlwaysKeepTask = true;
                                    this.sePed[0].Task.DriveTo(this.seVeh, this.myVeh.Position.Around(1f), this.myVeh.Speed + 12, false, true);
                                }
                                else if ((this.seVeh.Position - this.myVeh.Position).Length() > 10)
                                {
                                    this.sePed[0].Task.ClearAll();
                                    this.sePed[0].Task.AlwaysKeepTask = true;
                                    this.sePed[0].Task.DriveTo(this.seVeh, this.myVeh.Position.Around(8f), this.myVeh.Speed + 5, false, true);
                                }
                            }
                        }
                        else
                        {
                            // Text shown when the player has no current vehicle at update time.
                            GTA.Game.DisplayText("TestMessage: Lost Niko Car. ");
                        }
                    }

                    // The third car follows with its own shorter tiers: above 25 units the
                    // player's speed plus 17 near the car, above 12 plus 3 toward a point within 8
                    // units.
                    if (Exists(this.sePed[4]))
                    {
                        this.myVeh = this.Player.Character.CurrentVehicle;
                        if (this.myVeh != null)
                        {
                        
                            if (this.thVeh != null)
                            {
                                if ((this.thVeh.Position - this.myVeh.Position).Length() > 25)
                                {
                                    this.sePed[4].Task.ClearAll();
                                    this.sePed[4].Task.AlwaysKeepTask = true;
                                    this.sePed[4].Task.DriveTo(this.thVeh, this.myVeh.Position.Around(2f), this.myVeh.Speed + 17, false, true);
                                }
                                else if ((this.thVeh.Position - this.myVeh.Position).Length() > 12)
                                {
                                    this.sePed[4].Task.ClearAll();
                                    this.sePed[4].Task.AlwaysKeepTask = true;
                                    this.sePed[4].Task.DriveTo(this.thVeh, this.myVeh.Position.Around(8f), this.myVeh.Speed + 3, false, true);
                                }
                            }
                        }
                        else
                        {
                            GTA.Game.DisplayText("TestMessage: Lost Niko Car. ");
                        }
                    }

                }

                
            }

        }
        catch
        {
            // Any failure in the state machine spawns both guard cars again near the player
            // without touching the state fields, so the current phase continues on the next tick.
            this.seVeh = GTA.World.CreateVehicle("df8", this.Player.Character.Position.Around(9.5f));
            this.seVeh.Color1 = GTA.Color.TaxiYellow2;
            this.seVeh.Color2 = GTA.Color.Black;
            this.seVeh.NoLongerNeeded();

            this.thVeh = GTA.World.CreateVehicle(this.thirdCarModel, this.Player.Character.Position.Around(8.2f));
            this.thVeh.Color1 = GTA.Color.TaxiYellow;
            this.thVeh.Color2 = GTA.Color.Black;
            this.thVeh.NoLongerNeeded();
        }


    }

    /// <summary>
    /// Main loop, every 240 ms. Steps run in order: player invincibility, one enemy cleanup step,
    /// the armoured-vehicle check, guard upkeep, flowjob, then the one-time key load. Most steps
    /// have their own catch, but an error in the enemy cleanup or outside flowjob's own try reaches
    /// the outer handler and ends the tick.
    /// </summary>
    protected override void Tick()
    {
        try
        {
            

            try
            {
                if (this.NikoWudi)
                {
                    // Set every tick, so damage taken since the last tick is restored to 1000
                    // health and 1000 armour.
                    this.Player.Character.Invincible = true;
                    this.Player.Character.Health = 1000;
                    this.Player.Character.Armor = 1000;

                    // Ammo in the current weapon is reset to 8000 on every fourth tick.
                    ammoTick++;
                    if (ammoTick > 3)
                    {
                        ammoTick = 0;
                        Player.Character.Weapons.Current.Ammo = 8000;
                    }
                }
                else
                {
                    // Cleared on every tick while the flag is off, so turning it off takes effect
                    // on the next tick.
                    this.Player.Character.Invincible = false;
                }
            }
            catch { }

            // Checks one queued enemy per tick, so with three queued each is looked at every third
            // tick. Dead enemies are released, living ones more than 200 units away are killed and
            // released, and the rest go to the back of the queue.
            if (this.enemies.Count > 0)
            {
                Ped enemy = this.enemies.Dequeue();
                if (enemy.isDead)
                {
                    enemy.NoLongerNeeded();
                }
                else
                {
                    if ((enemy.Position - this.Player.Character.Position).Length() > 200)
                    {
                        enemy.Die();
                        enemy.NoLongerNeeded();
                    }
                    else
                    {
                        this.enemies.Enqueue(enemy);
                    }

                }
            }


            try
            {
                // The block below runs on every fourth tick only.
                tankTick++;
                if (tankTick > 3)
                {
                    tankTick = 0;

                    if (this.tankveh)
                    {
                        if (this.Player.Character.isInVehicle())
                        {
                            try
                            {
                                // With the mode on, the vehicle the player is in now is armoured,
                                // and myVeh remembers it.
                                this.myVeh = this.Player.Character.CurrentVehicle;
                                TankVehicle(this.myVeh,this.tankveh);
                            }
                            catch { }
                        }
                        else
                        {
                            // After the player leaves, the remembered car gets damage back. Off
                            // this check, flowjob gives it back when it clears myVeh on the first
                            // tick on foot.
                            if (this.myVeh!=null)
                            {
                                try
                                {
                                    TankVehicle(this.myVeh, false);
                                }
                                catch { }
                            }
                        }
                    }
                    else
                    {

                        // With the mode off, the remembered car has damage re-enabled on each
                        // check.
                        if (this.myVeh != null)
                        {
                            try
                            {
                                TankVehicle(this.myVeh, false);
                            }
                            catch { }
                        }
                    }
                }
            }
            catch
            { }

            try
            {

                // Every third tick removes at most one dead guard. The loop stops right after the
                // removal so it never goes on over a group it has just changed, so several dead
                // guards are removed one per three ticks.
                deadGuardTick++;
                if (deadGuardTick > 2)
                {
                    deadGuardTick = 0;

                    foreach (GTA.Ped tp in this.PlayerGroup)
                    {
                        if (tp.isDead)
                        {
                            tp.NoLongerNeeded();
                            this.PlayerGroup.RemoveMember(tp);
                            break;
                        }
                    }

                }

                // Every tick, each guard is re-armed and has Wudi applied through SetPedState.
                foreach (GTA.Ped tp in this.PlayerGroup)
                {
                    this.SetPedState(tp);
                }
            }
            catch { }

            // Runs after the guard upkeep, so it sees the group with this tick's dead member
            // already removed.
            flowjob();


            // Loads the key bindings once, on the 16th tick, about 3.8 s after start. startTicks
            // stays at 16 afterwards, so the load never repeats; on failure the old bindings stay
            // and the error is shown.
            if (this.startTicks < 16)
            {
                this.startTicks++;
                if (this.startTicks == 16)
                {
                    try
                    {
                        this.UseKeys = CusKey.LoadXML();
                    }
                    catch(Exception ex)
                    {
                        GTA.Game.DisplayText("LoadKeysEX: " + ex.ToString());
                    }
                }
            }

        }
        catch(System.Exception ex)
        {
            // Shows the failing method, source and message for any error not caught inside.
            GTA.Game.DisplayText("EX: " + ex.TargetSite.Name + " /" + ex.Source + " /"+ex.Message);
        }
    }

    /// <summary>
    /// Switches the third guard car between two models; the change applies the next time flowjob
    /// spawns thVeh.
    /// </summary>
    protected void ChangeThGuardCar()
    {
        if (this.thirdCarModel == "perennial2")
        {
            thirdCarModel = "feltzer";
        }
        else
        {
            thirdCarModel = "perennial2";
        }
        GTA.Game.DisplayText("BLADE: Third car is " + thirdCarModel);
    }

    /// <summary>
    /// Cycles guardsDrive from 0 to 1 to 2 and back to 0, then shows the new mode. Mode 1 keeps its
    /// own state until the player next leaves the vehicle.
    /// </summary>
    protected void ChangeGuardsDrive()
    {
        this.guardsDrive++;
        if (this.guardsDrive > 2)
        {
            this.guardsDrive = 0;

        }
        if (this.guardsDrive < 1)
        {
            GTA.Game.DisplayText("BLADE: Your Guards always on foot now.");
        }
        else if (this.guardsDrive > 1)
        {
            GTA.Game.DisplayText("BLADE: Your Guards will drive car now, with Func2.");
        }
        else
        {

            GTA.Game.DisplayText("BLADE: Your Guards will drive car now.");
        }
    }

    /// <summary>
    /// Detonates every planted car and empties the queue. t fixes the count first, so each entry is
    /// dequeued exactly once, and vehicles that no longer exist are simply dropped.
    /// </summary>
    protected void ExplodeCarBoom()
    {
        if (this.bom.Count > 0)
        {

            int t = this.bom.Count;
            for (int i = 0; i < t; i++)
            {
                GTA.Vehicle tm = this.bom.Dequeue();
                if (tm != null)
                {
                    if (tm.Exists())
                    {
                        tm.Explode();
                    }
                }
            }



        }
    }

    /// <summary>
    /// Plants a bomb in the nearest vehicle within 5 units. With eight already queued the oldest is
    /// dropped first, so a ninth plant forgets the first car. The same car can be queued more than
    /// once.
    /// </summary>
    protected void PutCarBoom()
    {
        GTA.Vehicle tt = GTA.World.GetClosestVehicle(this.Player.Character.Position, 5f);
        if (tt != null)
        {
            if (tt.Exists())
            {
                if (this.bom.Count > 7)
                {
                    this.bom.Dequeue();
                }
                this.bom.Enqueue(tt);
                GTA.Game.DisplayText("BLADE: Put a Bomm in that car.");
            }

        }

    }

    /// <summary>
    /// Shows the player's position, the model of the nearest ped and the name of the nearest
    /// vehicle, each searched within 5 units.
    /// </summary>
    protected void ShowNikoPosition()
    {
        string tt = "BLADE: Niko position: " + this.Player.Character.Position.ToString(" ");
        GTA.Ped btp = GTA.World.GetClosestPed(this.Player.Character.Position, 5f);
        if (btp != null)
        {
            if (btp.Exists())
            {
                tt += "\r\n Ped is " + btp.Model.Name;
            }
            else
            {
                tt += "  Ped is not Exists.";
            }
        }
        else
        {
            tt += "  Ped is Null";
        }

        GTA.Vehicle btveh = GTA.World.GetClosestVehicle(this.Player.Character.Position, 5f);
        if (btveh != null)
        {
            if (btveh.Exists())
            {
                tt += "\r\n This Car is " + btveh.Name;
            }
        }

        GTA.Game.DisplayText(tt);
    }

    /// <summary>
    /// Releases and kills each guard, then empties the group in one call after the loop, so the
    /// loop never runs over a changing group.
    /// </summary>
    protected void KillAllGuards()
    {
        foreach (GTA.Ped tp in this.PlayerGroup)
        {
            tp.NoLongerNeeded();
            tp.Die();
        }

        this.PlayerGroup.RemoveAllMembers();
    }

    /// <summary>
    /// Spawns a guard of PedModel about 3.5 units from the player unless the group already has 7
    /// members.
    /// </summary>
    protected void AddNewGuard()
    {
        if (this.PlayerGroup.MemberCount < 7)
        {
            this.AddToGroup(GTA.World.CreatePed(this.PedModel, this.Player.Character.Position.Around(3.5f), GTA.RelationshipGroup.Player));
        }
        else
        {
            GTA.Game.DisplayText("BLADE: Max 7 Peds in Gang.");
        }
    }

    /// <summary>
    /// Clears the police flag and the wanted level, then shows the level read back.
    /// </summary>
    protected void ClearWanted()
    {
        this.Player.Character.WantedByPolice = false;
        this.Player.WantedLevel = 0;
        GTA.Game.DisplayText("BLADE: Cur WantedLevel is " + this.Player.WantedLevel.ToString());
    }

    /// <summary>
    /// Only flips the flag; Tick applies it at its next armoured-vehicle check.
    /// </summary>
    protected void ChangeTankMode()
    {
        this.tankveh = !this.tankveh;
        GTA.Game.DisplayText("BLADE: Your Car TankMod is" + this.tankveh.ToString());
    }

    /// <summary>
    /// Flips Wudi; SetPedState applies the change to every guard on the next tick.
    /// </summary>
    protected void ChangeGuardsGodMode()
    {
        if (this.Wudi)
        {
            this.Wudi = false;
        }
        else
        {
            this.Wudi = true;
        }
        GTA.Game.DisplayText("BLADE: Guards Invincible is " + this.Wudi.ToString());
    }

    /// <summary>
    /// Handles one key press. The Shift and Ctrl variants are resolved inside each SK_ method, and
    /// any exception is swallowed, so a failed action shows nothing.
    /// </summary>
    protected override void KeyDown(System.Windows.Forms.Keys key)
    {

        try
        {

            // Press UseKeys.AddGuard 加入一名伙伴		# Shift 全部清除  # Ctrl 改变Wudi 模式
            if (key == this.UseKeys.AddGuard)
            {
                SK_AG();
            }

                // Press UseKeys.BoomAndWanted 在汽车上放置炸弹		# Shift 引爆所有汽车  # Ctrl 清除警察 通缉
            else if (key == this.UseKeys.BoomAndWanted)
            {
                SK_BW();
            }

                //Press UseKeys.CarIndexDown 改变汽车类型，向下	#Shift 改变大数	#ctrl 返回以前的位置
            else if (key == this.UseKeys.CarIndexDown)
            {
                SK_CID();
            }

                //Press UseKeys.CarIndexUp 改变汽车类型，向上	#Shift 改变大数	#ctrl原地拷贝，用来随后回去
            else if (key == this.UseKeys.CarIndexUp)
            {
                SK_CIU();
            }

                //Press UseKeys.CfgGuard 改变一些状态 ；shift使Guards使用汽车 ；ch改变第三个汽车的类型 ;只有改变武器
            else if (key == this.UseKeys.CfgGuard)
            {
                SK_CG();
            }

                //Press UseKeys.GudIndexDown 改变Guards类型 ，向下	shift大的
            else if (key == this.UseKeys.GudIndexDown)
            {
                SK_GID();
            }

                //Press UseKeys.GudIndexUp 改变Guards类型，向上	Shift大的
            else if (key == this.UseKeys.GudIndexUp)
            {
                SK_GIU();
            }

                //Press UseKeys.NikoInvincible 改变尼科模式	；shift 生成敌人	；ctrl 坦克模式
            else if (key == this.UseKeys.NikoInvincible)
            {
                SK_NI();
            }

                //Press UseKeys.SpawnCar 生成汽车	；shift 获取当前位置
            else if (key == this.UseKeys.SpawnCar)
            {
                SK_SPC();
            }

                //Press UseKeys.TurnCar180 旋转至180度	
            else if (key == this.UseKeys.TurnCar180)
            {
                // Adds 180 to the heading without wrapping, so a car at 90 ends at 270 and one at
                // 270 is set to 450.
                if (this.Player.Character.isInVehicle())
                {
                    this.Player.Character.CurrentVehicle.Heading = this.Player.Character.CurrentVehicle.Heading + 180;
                }
            }
        }
        catch
        {
        }




    }

    protected override void KeyUp(System.Windows.Forms.Keys key)
    {
    }

    /// <summary>
    /// Flips NikoWudi; from the next tick Tick applies or removes the player's invincibility.
    /// </summary>
    protected void ChangeNikoGodMode()
    {
        this.NikoWudi = !this.NikoWudi;
        GTA.Game.DisplayText("BLADE: Niko Invincible is " + this.NikoWudi.ToString());
    }

    /// <summary>
    /// Turns armour on or off for one vehicle and returns early when Exists rejects it. Both paths
    /// set the two damage flags; only the on path also closes and locks the doors and raises engine
    /// and body health to 5000.
    /// </summary>
    protected void TankVehicle(GTA.Vehicle invv,bool onoff)
    {
        if (!Exists(invv))return;

        invv.CanBeDamaged = !onoff;
        invv.CanBeVisiblyDamaged = !onoff;
        
        if (onoff)
        {
            invv.MakeProofTo(false, false, false, false, false);
            invv.CloseAllDoors();
            invv.EngineHealth = 5000;
            invv.DoorLock = 1000;

            invv.Health = 5000;
        }
    }

    /// <summary>
    /// Spawns CarModel about 5.2 units from the player and hands it back to the game at once.
    /// </summary>
    protected void spCar()
    {
        GTA.Vehicle tveh = GTA.World.CreateVehicle(this.CarModel, this.Player.Character.Position.Around(5.2f));
        tveh.NoLongerNeeded();
        GTA.Game.DisplayText("BLADE: New Car " + tveh.Name);
    }

    /// <summary>
    /// Spawns a hostile ped near the player and arms it with a weapon that alternates between
    /// calls. It then starts the shared meTask sequence and queues the ped in enemies, so Tick
    /// disposes of it once it dies or is more than 200 units away.
    /// </summary>
    protected void MakeAnEnemy()
    {
        GTA.Ped enemy = GTA.World.CreatePed("M_Y_Tourist_02", this.Player.Character.Position.Around(12), GTA.RelationshipGroup.Gang_Italian);
        // Gives it the player's current room so it appears in the same interior.
        enemy.CurrentRoom = this.Player.Character.CurrentRoom;
        enemy.WillDoDrivebys = true;
        enemy.PriorityTargetForEnemies = true;
        enemy.DuckWhenAimedAtByGroupMember = false;
        enemy.AlwaysDiesOnLowHealth = true;
        enemy.SetPathfinding(true, true, true);

        enemy.Health = 350;
        enemy.Armor = 150;

        // The first call gives a shotgun, the second an MP5, and so on alternately.
        if (this.enemyGetsMp5)
        {
            enemy.Weapons.FromType(Weapon.SMG_MP5).Ammo = 200;
            enemy.Weapons.Select(Weapon.SMG_MP5);
        }
        else
        {
            enemy.Weapons.FromType(Weapon.Shotgun_Basic).Ammo = 200;
            enemy.Weapons.Select(Weapon.Shotgun_Basic);
        }
        this.enemyGetsMp5 = !this.enemyGetsMp5;


        enemy.Money = 20000;
        enemy.Enemy = true;
        enemy.Task.PerformSequence(this.meTask);
        enemies.Enqueue(enemy);

        GTA.Game.DisplayText("BLADE: Now you have a new Enemy.");
    }

    /// <summary>
    /// Sets up a ped like AddToGroup but without the bike, sense-range and ddd settings, and adds
    /// it to PseGroup instead of the player's group.
    /// </summary>
    protected void AddToGroup2(GTA.Ped p)
    {
        p.CurrentRoom = this.Player.Character.CurrentRoom;
        p.WillDoDrivebys = true;
        p.PriorityTargetForEnemies = true;
        p.DuckWhenAimedAtByGroupMember = true;
        p.AlwaysDiesOnLowHealth = true;
        p.SetPathfinding(true, true, true);

        // Uses the currently selected guard weapon; an MP5 is stocked as well.
        GTA.Weapon tWeapon = this.Weps[this.WepIndex];


        p.Weapons.FromType(tWeapon).Ammo = 30000;
        p.Weapons.SMG_MP5.Ammo = 30000;
        p.Weapons.Select(tWeapon);

        p.Money = 10000;
        p.MaxHealth = 1000;
        p.RelationshipGroup = GTA.RelationshipGroup.Player;
        p.ChangeRelationship(GTA.RelationshipGroup.Player, GTA.Relationship.Companion);
        p.CantBeDamagedByRelationshipGroup(GTA.RelationshipGroup.Player, true);
        p.SetDefensiveArea(this.Player.Character.Position.Around(2), 10);
        this.SetPedState(p);

        this.PseGroup.AddMember(p, true);

        
        GTA.Game.DisplayText("BLADE: PSE " + this.PseGroup.MemberCount.ToString() + " members in gang.");
    }

    /// <summary>
    /// Configures a new guard and adds it to the player's group. SetPedState runs after the weapon
    /// is selected, so the selected weapon's ammo ends at 1000 and is refilled to that each tick.
    /// </summary>
    protected void AddToGroup(GTA.Ped p)
    {
        p.CurrentRoom = this.Player.Character.CurrentRoom;
        p.WillDoDrivebys = true;
        p.PriorityTargetForEnemies = true;
        p.DuckWhenAimedAtByGroupMember = true;
        p.AlwaysDiesOnLowHealth = true;
        p.SetPathfinding(true, true, true);
        p.CanBeKnockedOffBike = false;

        GTA.Weapon tWeapon = this.Weps[this.WepIndex];


        // Both the chosen weapon and an MP5 are stocked, so the guard has a gun even when Weps
        // points at unarmed or a knife.
        p.Weapons.FromType(tWeapon).Ammo = 30000;
        p.Weapons.SMG_MP5.Ammo = 30000;
        p.Weapons.Select(tWeapon);

        p.Money = 10000;
        p.MaxHealth = 1000;
        p.RelationshipGroup = GTA.RelationshipGroup.Player;
        // Puts the guard in the player's relationship group as a companion and makes it immune to
        // damage from that group.
        p.ChangeRelationship(GTA.RelationshipGroup.Player, GTA.Relationship.Companion);
        p.CantBeDamagedByRelationshipGroup(GTA.RelationshipGroup.Player, true);
        p.SetDefensiveArea(this.Player.Character.Position.Around(2), 10);
        this.SetPedState(p);

        // ddd is applied here once; flowjob later swaps in dd_iv or dd_nm as the player enters or
        // leaves vehicles.
        p.SenseRange = 900;
        this.ddd.ApplyTo(p);

        
        
        
        this.PlayerGroup.AddMember(p, true);

        GTA.Game.DisplayText("BLADE: " + this.PlayerGroup.MemberCount.ToString() + " members in gang.");
    }

    /// <summary>
    /// Steps WepIndex by invar with wrap-around. One correction each way is enough because steps
    /// never exceed the array length; for example, index 11 plus 1 gives 12, which becomes 0.
    /// </summary>
    protected void ChangeWepIndex(int invar)
    {
        int ts = this.WepIndex + invar;
        if (ts >= this.Weps.Length)
        {
            ts -= this.Weps.Length;
        }
        if (ts < 0)
        {
            ts = this.Weps.Length + ts;
        }
        this.WepIndex = ts;

        GTA.Game.DisplayText("BLADE: CurWeapon is " + this.Weps[this.WepIndex].ToString());

    }

    /// <summary>
    /// Same wrap for PedIndex, then PedModel is set so the next AddNewGuard uses it. For example,
    /// index 3 stepped by -10 gives -7, which becomes Length - 7.
    /// </summary>
    protected void ChangePedIndex(int invar)
    {
        int ts = this.PedIndex + invar;
        if (ts >= this.PedNames.Length)
        {
            ts -= this.PedNames.Length;
        }
        if (ts < 0)
        {
            ts = this.PedNames.Length + ts;
        }
        this.PedIndex = ts;
        this.PedModel = this.PedNames[this.PedIndex];

        GTA.Game.DisplayText("BLADE: CurPed is " + this.PedNames[this.PedIndex]);

    }

    /// <summary>
    /// Same wrap for CarIndex, then CarModel is set for the next spCar.
    /// </summary>
    protected void ChangeCarIndex(int invar)
    {
        int ts = this.CarIndex + invar;
        if (ts >= this.CarNames.Length)
        {
            ts -= this.CarNames.Length;
        }
        if (ts < 0)
        {
            ts = this.CarNames.Length + ts;
        }
        this.CarIndex = ts;
        this.CarModel = this.CarNames[this.CarIndex];

        GTA.Game.DisplayText("BLADE: CurCar is " + this.CarNames[this.CarIndex]);

    }

    /// <summary>
    /// Runs for every guard on every tick and sets the current weapon's ammo to 1000. With Wudi on
    /// the guard is invincible with 500 health and 200 armour; with it off only invincibility is
    /// removed, and health and armour stay as they are.
    /// </summary>
    protected void SetPedState(GTA.Ped p)
    {
        if (!Exists(p))return;
        p.Weapons.Current.Ammo = 1000;
        if (this.Wudi)
        {
            p.Invincible = true;
            p.Health = 500;
            p.Armor = 200;
        }
        else
        {
            p.Invincible = false;
        }


    }


    

    /// <summary>
    /// Spawn key: with Shift it shows position info, otherwise it spawns a car.
    /// </summary>
    protected void SK_SPC()
    {
        if (isKeyPressed(this.UseKeys.Lshift))
        {
            ShowNikoPosition();
        }
        else
        {
            spCar();
        }
    }


    /// <summary>
    /// Add-guard key: Shift kills all guards, Ctrl toggles guard invincibility, and a plain press
    /// adds one guard. Shift is tested first, so Shift with Ctrl acts as Shift; all SK_ methods
    /// follow this order.
    /// </summary>
    protected void SK_AG()
    {
        if (isKeyPressed(this.UseKeys.Lshift))
        {
            KillAllGuards();
        }
        else if (isKeyPressed(this.UseKeys.Lctrl))
        {
            ChangeGuardsGodMode();
        }
        else
        {
            AddNewGuard();
        }
    }

    /// <summary>
    /// Config key: Shift cycles the driving mode, Ctrl swaps the third car model, and a plain press
    /// steps the guard weapon forward.
    /// </summary>
    protected void SK_CG()
    {
        if (isKeyPressed(this.UseKeys.Lshift))
        {
            ChangeGuardsDrive();
        }
        else if (isKeyPressed(this.UseKeys.Lctrl))
        {
            ChangeThGuardCar();
        }
        else
        {

            ChangeWepIndex(1);
        }
    }

    /// <summary>
    /// Guard model up: Shift steps 10 entries, a plain press steps 1.
    /// </summary>
    protected void SK_GIU()
    {
        if (isKeyPressed(this.UseKeys.Lshift))
        {
            ChangePedIndex(10);
        }
        else
        {

            ChangePedIndex(1);
        }
    }

    /// <summary>
    /// Guard model down: Shift steps back 10 entries, a plain press steps back 1.
    /// </summary>
    protected void SK_GID()
    {
        if (isKeyPressed(this.UseKeys.Lshift))
        {
            ChangePedIndex(-10);
        }
        else
        {

            ChangePedIndex(-1);
        }
    }

    /// <summary>
    /// Car up: Shift steps 10 entries, Ctrl saves the player's position for SK_CID, and a plain
    /// press steps 1.
    /// </summary>
    protected void SK_CIU()
    {
        if (isKeyPressed(this.UseKeys.Lshift))
        {
            ChangeCarIndex(10);
        }
        else if (isKeyPressed(this.UseKeys.Lctrl))
        {
            this.oldv = this.Player.Character.Position;
            this.oldvb = true;
            GTA.Game.DisplayText("BLADE: Copyed your Position: " + this.oldv.ToString(" "));

        }
        else
        {

            ChangeCarIndex(1);
        }
    }

    /// <summary>
    /// Car down: Shift steps back 10, Ctrl moves the player to the saved position if one exists,
    /// and a plain press steps back 1.
    /// </summary>
    protected void SK_CID()
    {
        if (isKeyPressed(this.UseKeys.Lshift))
        {
            ChangeCarIndex(-10);
        }
        else if (isKeyPressed(this.UseKeys.Lctrl))
        {
            if (this.oldvb)
            {
                // Both branches set the character's position and show the same text.
                if (this.Player.Character.isInVehicle())
                {
                    this.Player.Character.Position = this.oldv;
                    GTA.Game.DisplayText("BLADE: Go Position: " + this.oldv.ToString(" "));
                }
                else
                {
                    this.Player.Character.Position = this.oldv;
                    GTA.Game.DisplayText("BLADE: Go Position: " + this.oldv.ToString(" "));
                }

            }
            
        }
        else
        {

            ChangeCarIndex(-1);
        }
    }

    /// <summary>
    /// Player key: Shift spawns an enemy, Ctrl toggles armoured-vehicle mode, and a plain press
    /// toggles player invincibility.
    /// </summary>
    protected void SK_NI()
    {
        if (isKeyPressed(this.UseKeys.Lshift))
        {
            MakeAnEnemy();
        }
        else if (isKeyPressed(this.UseKeys.Lctrl))
        {
            ChangeTankMode();
        }
        else
        {

            ChangeNikoGodMode();
        }
    }

    /// <summary>
    /// Bomb key: Shift detonates all planted cars, Ctrl clears the wanted level, and a plain press
    /// plants a bomb.
    /// </summary>
    protected void SK_BW()
    {
        if (isKeyPressed(this.UseKeys.Lshift))
        {

            ExplodeCarBoom();

        }
        else if (isKeyPressed(this.UseKeys.Lctrl))
        {
            ClearWanted();
        }
        else
        {
            PutCarBoom();
        }
    }


    /// <summary>
    /// Mode-2 driving, called by flowjob every tick while guardsDrive is 2 and acting only while
    /// the player is in a vehicle. Guards already in a car have that car's driver steered toward
    /// the player's car every fourth call. Guards on foot are sent into the nearest car within 15
    /// units, or have a vehicle spawned beside them.
    /// </summary>
    protected void FlowJob2()
    {
        try
        {
            bool isok = false;
            bool isin = this.Player.Character.isInVehicle();
            if (!isin)
            {
                // Nothing to do on foot; flowjob has already pulled the guards out of their
                // vehicles.
                return;
            }
            // Incremented before the loop and reset after it, so every member sees the same value
            // and steering happens on the call where it reaches 4.
            this.flowJob2Calls++;

            foreach(GTA.Ped tp in this.PlayerGroup)
            {
                // Each member has its own try, so one failure does not stop the rest; the catch
                // spawns an nrg900 for that member.
                try
                {
                string flowtxt = "";
                isok = false;

                if (tp.isInVehicle())
                {

                    if (this.flowJob2Calls > 3)
                    {
                        this.myVeh = this.Player.Character.CurrentVehicle;
                        GTA.Vehicle bv = tp.CurrentVehicle;
                        // The order goes to whoever drives the guard's car, which may be another
                        // guard or a ped already at the wheel.
                        GTA.Ped driver = bv.GetPedOnSeat(VehicleSeat.Driver);
                        if (Exists(this.myVeh))
                        {
                            if (driver != null)
                            {
                                if (driver.Exists())
                                {
                                    // Tiers: above 32 units the player's speed plus 22 near the
                                    // car, above 22 plus 16, above 12 plus 5 toward a point within
                                    // 7.6 units. At 12 or less no new order is given.
                                    if ((this.myVeh.Position - bv.Position).Length() > 32)
                                    {
                                        driver.Task.ClearAll();
                                        driver.Task.AlwaysKeepTask = true;
                                        driver.Task.DriveTo(bv, this.myVeh.Position.Around(1f), this.myVeh.Speed + 22, false, true);
                                    }
                                    else if ((this.myVeh.Position - bv.Position).Length() > 22)
                                    {
                                        driver.Task.ClearAll();
                                        driver.Task.AlwaysKeepTask = true;
                                        driver.Task.DriveTo(bv, this.myVeh.Position.Around(2f), this.myVeh.Speed + 16, false, true);
                                    }
                                    else if ((this.myVeh.Position - bv.Position).Length() > 12)
                                    {
                                        driver.Task.ClearAll();
                                        driver.Task.AlwaysKeepTask = true;
                                        driver.Task.DriveTo(bv, this.myVeh.Position.Around(7.6f), this.myVeh.Speed + 5, false, true);
                                    }
                                }
                            }
                        }
                    }

                }
                else
                {
                    // Guards already boarding are left alone so their order is not reset every
                    // tick.
                    if (tp.isGettingIntoAVehicle)
                    {
                            continue;
                    }
                    // Looks for the nearest vehicle within 15 units of this guard.
                    GTA.Vehicle tcar = GTA.World.GetClosestVehicle(tp.Position, 15);
                    if (tcar != null)
                    {
                        tcar.NoLongerNeeded();
                        if (tcar.Exists())
                        {
                            // Only driveable vehicles are used; otherwise the guard falls through
                            // to the spawned nrg900 below.
                            if (tcar.isDriveable)
                            {
                                GTA.Ped bp = tcar.GetPedOnSeat(VehicleSeat.Driver);
                                if (bp != null)
                                {
                                    if (bp.Exists())
                                    {
                                        // A driver who is neither a guard nor the group leader is
                                        // replaced: the guard is sent to the driver seat.
                                        if (!this.PlayerGroup.isMember(bp))
                                        {
                                            if (!this.PlayerGroup.isLeader(bp))
                                            {
                                                tp.Task.ClearAll();
                                                tp.Task.AlwaysKeepTask = true;
                                                tp.Task.EnterVehicle(tcar, VehicleSeat.Driver);
                                                flowtxt += "; Cash a car..";
                                                isok = true;
                                            }
                                        }
                                        else
                                        {
                                            flowtxt += ";not my car..";
                                        }

                                        // When a guard or the player already drives the car, this
                                        // guard takes a free seat. If none is free a hellfury is
                                        // spawned nearby and the guard is sent nowhere this call.
                                        if (!isok)
                                        {
                                            VehicleSeat freeSeat = tcar.GetFreeSeat();
                                            if (Exists(freeSeat))
                                            {
                                                tp.Task.ClearAll();
                                                tp.Task.AlwaysKeepTask = true;
                                                tp.Task.EnterVehicle(tcar, freeSeat);
                                                flowtxt += "; in our car..";
                                                isok = true;
                                            }
                                            else
                                            {
                                                GTA.Vehicle tvv = GTA.World.CreateVehicle("hellfury", tp.Position.Around(4));
                                                tvv.NoLongerNeeded();
                                                flowtxt += "; make a hell..";
                                                continue;
                                            }
                                        }
                                    }
                                }

                                // Also reached when the car has no driver, in which case the guard
                                // takes the driver seat.
                                if (!isok)
                                {
                                    tp.Task.ClearAll();
                                    tp.Task.AlwaysKeepTask = true;
                                    tp.Task.EnterVehicle(tcar, VehicleSeat.Driver);
                                    flowtxt += "; Cash a car 22..";
                                    isok = true;
                                }
                                // Any car a guard is sent to has its body and engine health set to
                                // 1000.
                                tcar.Health = 1000;
                                tcar.EngineHealth = 1000;
                            }
                            else
                            {
                                flowtxt += " ;is not driveble..";
                            }
                        }
                        else
                        {
                            flowtxt += " ;bu cun zai..";
                        }
                    }
                    else
                    {
                        flowtxt += " ; null veh..";
                    }

                    // Reached only when the nearby car is missing or not driveable. An nrg900 is
                    // spawned beside the guard, which a later call can pick up as the nearest car.
                    if (!isok)
                    {
                        GTA.Vehicle tvv = GTA.World.CreateVehicle("nrg900", tp.Position.Around(5));
                        tvv.Color2 = GTA.Color.TaxiYellow2;
                        tvv.NoLongerNeeded();
                        flowtxt += "; make a nrg..";
                    }
                }

                }
                catch
                {
                    GTA.Game.DisplayText("Not find cars. make a nrg900 of gang...");
                    GTA.Vehicle tvv = GTA.World.CreateVehicle("nrg900", tp.Position.Around(5));
                    tvv.Color2 = GTA.Color.TaxiYellow2;
                    tvv.NoLongerNeeded();
                }


                
            }
            // Reset after all members have been handled, so the four-call steering cycle starts
            // again.
            if (this.flowJob2Calls > 3)
            {
                this.flowJob2Calls = 0;
            }

        }
        catch
        {
           
        }

        
    }


}
