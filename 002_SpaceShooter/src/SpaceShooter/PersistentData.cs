/*
 * Holds the player's whole game state behind a static singleton. The nested DynamicData class is
 * the serialisable record: every field that survives a save lives there. The outer class exposes
 * that record through properties, several of which clamp values or set statsChanged. Fields
 * declared after the properties are runtime-only and reset only when a new instance is made.
 * Per-cluster setup runs preInitForNewCluster before initForNewCluster. PreSave copies live
 * settings and planet statuses into the record, and PostSerialize and
 * PostSerializeRestoreGalaxyStatii copy them back out after a load.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MyFramework;

namespace SpaceShooter
{
    public class PersistentData
    {
        /// <summary>
        /// Bit flags for one-off hints, stored together in DynamicData.hints. Each value is a
        /// distinct single bit, so DoneHint and SetHint test and set them independently.
        /// </summary>
        public enum EHint
        {
            ESellingLastWeapon  = 1 << 0,
            EFirstLaunch        = 1 << 1,
            ECreatePortal       = 1 << 2,
            EFirstWarp          = 1 << 3,
            EOptions            = 1 << 4,
            EThrust             = 1 << 5,
            EDock               = 1 << 6,
            EStart              = 1 << 7,
            ESecondDock         = 1 << 8,
            EFirstAmbush        = 1 << 9,
            ESecondLaunch       = 1 << 10,
            ESecondWarp         = 1 << 11,
        }

        /// <summary>
        /// Everything here is written to the save. Array sizes assume 12 systems per cluster, 8
        /// ship modules and 6 dragons.
        /// </summary>
        [Serializable]
        public class DynamicData
        {
            public int              spaceSeed               = 0;
            public bool             doneForcedGoods         = false;

            public int              currentCluster          = 0;
            public int              currentSystem           = -1;
            public int              hoverSystem             = -1;
            public int              selectSystem            = -1;
            public float            mapView                 = 0.0f;
            public int              traderCredibility       = 0;
            public int              combatCredibility       = 0;
            public int              traderTokens            = 0;
            /// <summary>
            /// hints and story are bit sets, accessed through DoneHint/SetHint and
            /// DoneStory/SetStory.
            /// </summary>
            public int              hints                   = 0;
            public int              story                   = 0;
            public int              clusterPortalLocation   = -1;
            public int              dragonLocation          = -1;
            public int              systemWarpSelected      = -1;
            public int              clusterWarpSelected     = -1;
            /// <summary>
            /// Track numbers cycle through 1 and 2; see the MusicTrack and DangerTrack setters.
            /// </summary>
            public int              musicTrack              = 1;
            public int              dangerTrack             = 1;
            public int              dangerPlanet            = -1;
            public int              money                   = 75;
            /// <summary>
            /// Health of each of the eight modules; the Health setter refills them when total
            /// health rises.
            /// </summary>
            public int[]            healths;
            public int              health                  = PersistentData.MaxHealth;
            public float            maxThrust;
            public float            fuel;
            public PersistentData.EDisguise disguise        = PersistentData.EDisguise.ENone;

            public int[]            weaponSlots;
            public Hold             hold;

            public Controls.ESchemeType     controlType     = Controls.ESchemeType.eLanrolix;
            public bool                     invertY         = true;
            public bool                     sfx             = true;

            public List<LocalGoods.PurchasedItem>           goods;
            public List<LocalEquipment.PurchasedItem>       equipment;
            public List<LocalObjectives.PurchasedItem>      objectives;
            public List<LocalGossip.PurchasedItem>          gossip;
            public SpecialItems                             specialItems;

            public bool[]           systemInfo;
            public int[]            systemsVisited;
            public bool[]           dragonsKilled;
            public bool[]           infiltrationsCompleted;
            public bool[]           systemSaviorCompleted;
            public EDesiredGoodsState[] desiredGoods;

            public Types.EStatus[]  planetStatus;
            public int[]            systemValues;

            public DynamicData()
            {
                weaponSlots = new int[2];
                weaponSlots[0] = 1;
                weaponSlots[1] = 1;
                hold = new Hold(2);

                healths = new int[8];
                // Each module starts at 37, and eight of them make 296, just under MaxHealth of
                // 300.
                int val = 37;
                for (int q = 0; q < 8; ++q)
                    healths[q] = val;

                goods = new List<LocalGoods.PurchasedItem>(12);
                equipment = new List<LocalEquipment.PurchasedItem>(12);
                objectives = new List<LocalObjectives.PurchasedItem>(12);
                gossip = new List<LocalGossip.PurchasedItem>(12);

                specialItems = new SpecialItems();

                int numDragons = 6;
                systemInfo = new bool[12];
                systemsVisited = new int[12];
                dragonsKilled = new bool[numDragons];
                infiltrationsCompleted = new bool[12];
                systemSaviorCompleted = new bool[12];
                desiredGoods = new EDesiredGoodsState[12];
                planetStatus = new Types.EStatus[12];
                systemValues = new int[12];

                for (int q = 0; q < numDragons; ++q)
                    dragonsKilled[q] = false;
                for (int q = 0; q < 12; ++q)
                {
                    systemInfo[q] = false;
                    systemsVisited[q] = 0;
                    infiltrationsCompleted[q] = false;
                    systemSaviorCompleted[q] = false;
                    desiredGoods[q] = EDesiredGoodsState.ENone;
                    planetStatus[q] =  Types.EStatus.EPeace;
                    systemValues[q] = 0;
                }
            }

            /// <summary>
            /// Runs after deserialising and drops objectives flagged Local. They are gathered into
            /// a separate list first, because removing from objectives while a foreach enumerates
            /// it throws InvalidOperationException.
            /// </summary>
            public void postLoad()
            {
                // remove old local data
                List<LocalObjectives.PurchasedItem> ones = new List<LocalObjectives.PurchasedItem>(objectives.Count);
                foreach (LocalObjectives.PurchasedItem local in objectives)
                {
                    if (local.Local)
                        ones.Add(local);
                }
                foreach (LocalObjectives.PurchasedItem local in ones)
                    objectives.Remove(local);
            }
        }
        private DynamicData saveData = new DynamicData();

        public enum EDisguise
        {
            ENone   = 0,
            EAlien  = 1,
            EPirate = 2,
        }

        public enum EDesiredGoodsState
        {
            ENone       = 0,
            EWaiting    = 1,
            EPurchased  = 2,
            ECompleted  = 3,
        }

        public enum EShipLocation
        {
            ELeft = 0,
            ERight,
            EBack,
            EFrontLeft,
            EFrontRight,
            ECentreLeft,
            ECentreRight,
            ECentre,
            eMax
        }

        public enum EConsts
        {
            EMaxCombatCred  = 2000,
            EMaxTraderCred  = 800,
        }

        /// <summary>
        /// InitForNewGame replaces this with a fresh object, so any reference taken earlier keeps
        /// pointing at the old one.
        /// </summary>
        public static PersistentData instance = new PersistentData();

        public PersistentData()
        {
        }

        /// <summary>
        /// Restores the default saved values and clears the ambush state. playerName, techTree and
        /// the colours are kept.
        /// </summary>
        public void Deinit()
        {
            saveData = null;
            saveData = new DynamicData();
            originalAmbushIndex = -1;
            ambush = false;
        }
        public void RandomiseSpaceSeed()
        {
            saveData.spaceSeed = Rand.instance.Int(0, Int32.MaxValue);
        }

        public static void InitForNewGame(string name)
        {
            // A new instance also resets the runtime-only fields, which Deinit leaves alone.
            instance = new PersistentData();
            instance.initForNewGame();
            instance.playerName = name;
        }
        private void initForNewGame()
        {
            // New games start with two equipment items: the basic energy source and the initial
            // weapon built from this instance's tech tree.
            LocalEquipment.BaseTechTree engine = new LocalEquipment.BaseTechTree();
            engine.label = "Basic Energy Source";
            engine.description = "Basic Energy Source";
            engine.tech = TechTree.ETech.EBasicEnergySource;
            saveData.equipment.Add(engine);

            LocalEquipment.PurchasedItem weapon = LocalEquipment.CreateInitialWeapon(techTree);
            saveData.equipment.Add(weapon);

            // start at the home base, system 0 (SpaceScene.Init makes the selected system current)
            saveData.hoverSystem = 0;
            saveData.selectSystem = 0;
        }

        /// <summary>
        /// System 0 is the home base: it is marked known and visited, and every system linked to it
        /// is revealed. The loop starts at 1 because system 0 was just set.
        /// </summary>
        private void initForFirstCluster(Cluster cluster)
        {
            // now set the starting position (home base)
            saveData.systemInfo[0] = true;// starting position known
            saveData.systemsVisited[0] = 1;// visited
            
            // work out what is within radar reach
            for (int q = 1; q < 12; ++q)
            {
                if (cluster.LinkExists(0, q))
                    saveData.systemInfo[q] = true;
            }
        }

        /// <summary>
        /// For a saved game the loaded per-cluster data stays as it is; rnd is only handed to
        /// SpecialItems.useRands before returning. Otherwise this resets per-cluster knowledge,
        /// gossip, the portal and dragon locations, the forced-goods flag and the special items.
        /// Goods, equipment, dragonsKilled, planetStatus and systemValues carry over.
        /// </summary>
        public void preInitForNewCluster(SpaceScene.EInitType initType, Universe universe, Random rnd)
        {
            if (initType == SpaceScene.EInitType.ESavedGame)
        {
                SpecialItems.useRands(rnd);
                return;
            }

            saveData.systemInfo = new bool[12];
            saveData.systemsVisited = new int[12];
            saveData.infiltrationsCompleted = new bool[12];
            saveData.systemSaviorCompleted = new bool[12];
            saveData.desiredGoods = new EDesiredGoodsState[12];
            saveData.gossip = new List<LocalGossip.PurchasedItem>(12);
            saveData.clusterPortalLocation = -1;
            saveData.dragonLocation = -1;
            saveData.doneForcedGoods = false;
            saveData.specialItems = new SpecialItems(universe, rnd);
        }

        public void initForNewCluster(SpaceScene.EInitType initType, Universe universe, Random rnd)
        {
            // calculate the centre position
            Vector3 cp = Vector3.Zero;
            // The centre is the mean of all system positions. Each system with desired goods is
            // also marked as waiting for them.
            foreach (Universe.Galaxy sys in universe.CurrentSystems)
            {
                cp += sys.position;
                if (sys.desiredGoods != null)
                    saveData.desiredGoods[sys.index] = EDesiredGoodsState.EWaiting;
            }
            cp /= universe.CurrentSystems.Count;
            
            // work out the map view
            Universe.Galaxy current = universe.getSystemInCurrentCluster(this.CurrentSystem);
            Vector3 view = current.position;
            view -= cp;
            // Angle of the current system around the centre in the XZ plane, measured from +Z
            // toward +X: a system at centre + (1,0,0) gives atan2(1, 0) = π/2.
            saveData.mapView = (float)Math.Atan2(view.X, view.Z);

            // This runs whenever the player is at cluster 0, system 0, whatever initType is.
            // Repeating it only sets the same flags again.
            if (this.CurrentCluster == 0 && this.CurrentSystem == 0)
                initForFirstCluster(universe.getCurrentCluster());
        }

        /// <summary>
        /// Copies state held by other objects into the record before it is written: the control
        /// scheme, Y inversion, the sound switch and the statuses of systems 0–11. CurrentSystems
        /// must therefore hold at least 12 entries.
        /// </summary>
        public void PreSave()
        {
            for (int q = 0; q < 12; ++q)
                saveData.planetStatus[q] = Universe.instance.CurrentSystems[q].status;
            saveData.controlType = Controls.instance.CurrentScheme;
            saveData.invertY = Controls.instance.InvertYAxis;
            saveData.sfx = Audio.instance.Active;
        }

        /// <summary>
        /// Reverse of PreSave for the settings, applied once a save has been read into saveData.
        /// </summary>
        public void PostSerialize()
        {
            Controls.instance.SetScheme(saveData.controlType);
            Controls.instance.InvertCurrentYAxis(saveData.invertY);
            Audio.instance.Active = saveData.sfx;
        }
        /// <summary>
        /// Reverse of PreSave for the planet statuses. Like PreSave, it needs at least 12 entries
        /// in CurrentSystems.
        /// </summary>
        public void PostSerializeRestoreGalaxyStatii()
        {
            for (int q = 0; q < 12; ++q)
                Universe.instance.CurrentSystems[q].setStatus(saveData.planetStatus[q], false);
        }

        /// <summary>
        /// Replacing the record here changes what every property below reads and writes.
        /// </summary>
        public DynamicData SavableData
        {
            set { saveData = value; }
            get { return saveData; }
        }
        public int SpaceSeed
        {
            get { return saveData.spaceSeed; }
        }


        public int ClusterPortalLocation
        {
            get { return saveData.clusterPortalLocation; }
            set { saveData.clusterPortalLocation = value; }
        }
        public int DragonLocation
        {
            get { return saveData.dragonLocation; }
            set { saveData.dragonLocation = value; }
        }
        public bool DoneForcedGoods
        {
            get { return saveData.doneForcedGoods; }
            set { saveData.doneForcedGoods = value; }
        }
        public bool Sfx
        {
            get { return saveData.sfx; }
            set { saveData.sfx = value; }
        }
        /// <summary>
        /// Array and list properties return the stored objects themselves, so callers edit the
        /// saved state in place.
        /// </summary>
        public List<LocalGoods.PurchasedItem> Goods
        {
            get { return saveData.goods; }
        }
        public List<LocalGossip.PurchasedItem> Gossip
        {
            get { return saveData.gossip; }
        }
        public int[] Healths
        {
            get { return saveData.healths; }
            set { saveData.healths = value; }
        }
        public SpecialItems SpecialItems
        {
            get { return saveData.specialItems; }
        }
        public List<LocalEquipment.PurchasedItem> Equipment
        {
            get { return saveData.equipment; }
        }
        public List<LocalObjectives.PurchasedItem> Objectives
        {
            get { return saveData.objectives; }
        }
        public bool[] SystemInfo
        {
            get { return saveData.systemInfo; }
        }
        public int[] SystemsVisited
        {
            get { return saveData.systemsVisited; }
        }
        
        /// <summary>
        /// True as soon as one entry of dragonsKilled is set; GetNumDragonsKilled counts the set
        /// entries instead.
        /// </summary>
        public bool killedAnyDragon()
        {
            foreach (bool done in saveData.dragonsKilled)
            {
                if (done)
                    return true;
            }
            return false;
        }
        public bool[] DragonsKilled
        {
            get { return saveData.dragonsKilled; }
        }
        public bool[] InfiltrationsCompleted
        {
            get { return saveData.infiltrationsCompleted; }
        }
        public bool[] SystemSaviorCompleted
        {
            get { return saveData.systemSaviorCompleted; }
        }
        public int GetNumDragonsKilled()
        {
            int val = 0;
            foreach (bool done in saveData.dragonsKilled)
            {
                    if (done)
                    val++;
                }
            return val;
        }
        public EDesiredGoodsState[] DesiredGoods
        {
            get { return saveData.desiredGoods; }
        }

        public int[] SystemValues
        {
            get { return saveData.systemValues; }
        }

        /// <summary>
        /// Puts both weapon slots back to their starting value of 1.
        /// </summary>
        public void ResetWeaponSlots()
        {
            saveData.weaponSlots[0] = 1;
            saveData.weaponSlots[1] = 1;
        }
        public int[] WeaponSlots
        {
            get { return saveData.weaponSlots; }
        }

        public Hold Hold
        {
            get { return saveData.hold; }
        }
        public TechTree TechTree
        {
            get { return techTree; }
        }

        public string PlayerName
        {
            get { return playerName; }
            set { playerName = value; }
        }

        // values that are not saved
        private bool                    ambush                  = false;
        /// <summary>
        /// Set by the Money, credibility, token and Health setters, and cleared by Launch.
        /// </summary>
        private bool                    statsChanged            = false;
        private Color                   uiColor                 = new Color(150, 150, 255);
        private Color                   lightUiColor            = new Color(210, 210, 255);
        private Color                   errorColor              = new Color(180, 0, 0);
        private TechTree                techTree                = new TechTree();
        private string                  playerName              = string.Empty;
        /// <summary>
        /// Set from the selected system when an ambush starts; Deinit puts it back to -1.
        /// </summary>
        private int                     originalAmbushIndex     = -1;

        // start index into the offset lists for a given weapon slot count (so 2 slots use [weaponOffsetIndexes[2]+0] and [weaponOffsetIndexes[2]+1])
        private int[]                   weaponOffsetIndexes     = { 0, 0, 1, 3, 6, 10 };
        // weapon offsets for group 1
        private Vector3[]               weapon1Offsets          = { new Vector3(0.0f, -0.075f, 0.0f), new Vector3(-0.07f, -0.075f, 0.0f), new Vector3(0.07f, -0.075f, 0.0f) };
        // weapon offsets for group 2
        private Vector3[]               weapon2Offsets          = { new Vector3(0.0f, -0.05f, 0.0f), new Vector3(-0.075f, -0.05f, 0.0f), new Vector3(0.075f, -0.05f, 0.0f) };
        // weapon angles for group 2
        private Vector2[]               weapon2Angles           = { new Vector2(-0.2f, 0.2f), new Vector2(0.2f, 0.3f), new Vector2(-0.2f, -0.3f) };

        public int OriginalAmbushIndex
        {
            get { return originalAmbushIndex; }
            set { originalAmbushIndex = value; }
        }
        public bool Ambush
        {
            get { return ambush; }
            set { ambush = value; }
        }
        public bool StatsChanged
        {
            get { return statsChanged; }
            set { statsChanged = value; }
        }
        /// <summary>
        /// Eases in with progression p as 2000 × (1 − cos(p·π/2)). So p = 0 gives 0, p = 0.5 gives
        /// about 586 and p = 1 gives 2000.
        /// </summary>
        public float CombatCredAddition
        {
            get { return ((float)EConsts.EMaxCombatCred*((1.0f-(float)Math.Cos(this.GetProgressionPercentage()*MathHelper.Pi*0.5f)))); }
        }
        /// <summary>
        /// Same curve scaled to 800, so p = 0.5 gives about 234.
        /// </summary>
        public float TraderCredAddition
        {
            get { return ((float)EConsts.EMaxTraderCred*((1.0f-(float)Math.Cos(this.GetProgressionPercentage()*MathHelper.Pi*0.5f)))); }
        }

        /// <summary>
        /// Goes through the Money setter, so the balance stops at 0 and statsChanged is set. A zero
        /// amount changes nothing.
        /// </summary>
        public void Pay(int cash, int trader, int combat)
        {
            if (cash != 0)
                this.Money -= cash;
        }
        /// <summary>
        /// Money, TraderTokens and both credibilities clamp negative values to 0 and set
        /// statsChanged on every assignment.
        /// </summary>
        public int Money
        {
            get { return saveData.money; }
            set
            {
                saveData.money = Math.Max(0, value);
                statsChanged = true;
            }
        }

        public int TraderTokens
        {
            get { return saveData.traderTokens; }
            set
            {
                saveData.traderTokens = Math.Max(0, value);
                statsChanged = true;
            }
        }
        /// <summary>
        /// Story flags are bits of one int. The shift count is masked to five bits, so indices 0–31
        /// are distinct and index 32 maps back to bit 0.
        /// </summary>
        public bool DoneStory(int index)
        {
            if ((saveData.story & (1 << index)) == 0)
                return false;
            return true;
        }
        public void SetStory(int index)
        {
            saveData.story |= (1 << index);
        }

        public bool DoneHint(EHint hint)
        {
            if ((saveData.hints & (int)hint) == 0)
                return false;
            return true;
        }
        public void SetHint(EHint hint)
        {
            saveData.hints |= (int)hint;
        }
        public int TraderCredibility
        {
            get { return saveData.traderCredibility; }
            set
            {
                saveData.traderCredibility = Math.Max(0, value);
                statsChanged = true;
            }
        }
        public int CombatCredibility
        {
            get { return saveData.combatCredibility; }
            set
            {
                saveData.combatCredibility = Math.Max(0, value);
                statsChanged = true;
            }
        }
        /// <summary>
        /// Only an increase touches the module healths. Reaching exactly MaxHealth sets all eight
        /// to 37. A smaller gain is handed out from module 7 down to 0, topping each up to 37 until
        /// the gain runs out. Example: module 7 at 30, module 3 at 20, the rest full, gain 10:
        /// module 7 takes 7 and module 3 takes the remaining 3, ending at 23.
        /// </summary>
        public int Health
        {
            get { return saveData.health; }
            set
            {
                int giving = value - saveData.health;
                if (giving > 0)
                {
                    // distribute the health
                    int targetValue = 37;
                    if (value == MaxHealth)
                    {
                        // when we get full health all modules are immediately restored to their target health
                        for (int q = 0; q < 8; ++q)
                            saveData.healths[q] = targetValue;
                    }
                    else
                    {
                        for (int q = 7; q >= 0; --q)
                        {
                            if (saveData.healths[q] < targetValue)
                            {
                                int moduleMissingHealth = MathHelper.Min(giving, targetValue - saveData.healths[q]);
                                saveData.healths[q] += moduleMissingHealth;
                                giving -= moduleMissingHealth;
                            }
                        }
                    }
                    // The HUD is flagged only when health went up, and only if the HUD exists.
                    if (SpaceShipHUDScene.instance != null)
                        SpaceShipHUDScene.instance.Dirty = true;
                }
                saveData.health = value;
                statsChanged = true;
            }
        }
        public float MaxThrust
        {
            get { return saveData.maxThrust; }
            set { saveData.maxThrust = value; }
        }
        public float Fuel
        {
            get { return saveData.fuel; }
            // Capped at the thrust module's burn time, with no lower bound.
            set { saveData.fuel = Math.Min(MainShip.instance.ThrustModule.BurnTime, value); }
        }

        public const int MaxHealth = 300;

        /// <summary>
        /// Burn time relative to 46, so a burn time of 23 gives 0.5.
        /// </summary>
        public float TotalMaxFuelPercentage
        {
            get
            {
                float max = MainShip.instance.ThrustModule.BurnTime;
                float scale = 46.0f;
                return max / scale;
            }
        }
        /// <summary>
        /// Current fuel as a share of burn time, scaled by TotalMaxFuelPercentage: burn time 23
        /// with fuel 11.5 gives 0.5 × 0.5 = 0.25.
        /// </summary>
        public float FuelPercentage
        {
            get
            {
                float max = MainShip.instance.ThrustModule.BurnTime;
                return this.TotalMaxFuelPercentage * (saveData.fuel / max);
            }
        }
        public EDisguise Disguise
        { 
            get { return saveData.disguise; }
            // Changing the disguise refreshes the objective panels immediately.
            set
            {
                saveData.disguise = value;
                HUDTextScene.instance.updateObjectivePanels();
            }
        }
        public Color UIColor
        {
            get { return uiColor; }
        }
        public Color LightUiColor
        {
            get { return lightUiColor; }
        }
        public Color ErrorColor
        {
            get { return errorColor; }
        }
        public int CurrentCluster
        {
            get { return saveData.currentCluster; }
            set  { saveData.currentCluster = value; }
        }
        public int CurrentSystem
        {
            get { return saveData.currentSystem; }
            set  { saveData.currentSystem = value; }
        }
        public int HoverSystem
        {
            get { return saveData.hoverSystem; }
            set  { saveData.hoverSystem = value; }
        }
        public int SelectSystem
        {
            get { return saveData.selectSystem; }
            set  { saveData.selectSystem = value; }
        }
        public float MapView
        {
            get { return saveData.mapView; }
            set  { saveData.mapView = value; }
        }
        public int SystemWarpSelected
        {
            get { return saveData.systemWarpSelected; }
            set { saveData.systemWarpSelected = value; }
        }
        public int ClusterWarpSelected
        {
            get { return saveData.clusterWarpSelected; }
            set { saveData.clusterWarpSelected = value; }
        }
        public int MusicTrack
        {
            get { return saveData.musicTrack; }
            // Any value of 3 or more wraps to 1, so incrementing cycles 1, 2, 1, 2. Zero and
            // negative values are stored as given.
            set
            {
                saveData.musicTrack = value;
                if (saveData.musicTrack >= 3)
                    saveData.musicTrack = 1;
            }
        }
        public int DangerPlanet
        {
            get { return saveData.dangerPlanet; }
            set { saveData.dangerPlanet = value; }
        }
        public int DangerTrack
        {
            get { return saveData.dangerTrack; }
            set
            {
                saveData.dangerTrack = value;
                if (saveData.dangerTrack >= 3)
                    saveData.dangerTrack = 1;
            }
        }
        /// <summary>
        /// Refills fuel to the full burn time and clears statsChanged.
        /// </summary>
        public void Launch()
        {
            saveData.fuel = MainShip.instance.ThrustModule.BurnTime;
            statsChanged = false;
        }

        /// <summary>
        /// Reads objectives through the static instance rather than this object. The two are the
        /// same whenever this object is the current singleton; NumberOfWeapons does the same.
        /// </summary>
        public bool Originates(int index)
        {
            foreach (LocalObjectives.PurchasedItem item in instance.Objectives)
            {
                if (item.originates(index))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Counts the equipment entries that are PurchasedAddWeapon.
        /// </summary>
        public int NumberOfWeapons()
        {
            int num = 0;
            foreach (LocalEquipment.PurchasedItem equipment in instance.Equipment)
            {
                if (equipment is LocalEquipment.PurchasedAddWeapon)
                    num++;
            }
            return num;
        }

        public bool IsCarryingAnythingIllegal()
        {
            // check the goods
            foreach (LocalGoods.PurchasedItem item in saveData.goods)
            {
                if (!item.Legal)
                    return true;
            }

            // check the equipment
            foreach (LocalEquipment.PurchasedItem item in saveData.equipment)
            {
                if (!item.Legal)
                    return true;
            }
            
            return false;
        }

        /// <summary>
        /// True if any objective's Risk is strictly greater than compare.
        /// </summary>
        public bool IsCarryingAnythingRisky(float compare)
        { 
            // check the objectives
            foreach (LocalObjectives.PurchasedItem item in saveData.objectives)
            {
                if (compare < item.Risk)
                    return true;
            }

            return false;
        }

        public bool IsObjective(int id)
        {
            foreach (LocalObjectives.PurchasedItem item in saveData.objectives)
            {
                if (item.isBountyTarget(id))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Each cluster is worth 6 points and each purchased special item 1, out of 36: cluster 2
        /// with 3 items gives 15/36 ≈ 0.417.
        /// </summary>
        public float GetProgressionPercentage()
        {
            float max      = 36.0f;
            float progress = CurrentCluster * 6.0f;
            progress += this.SpecialItems.Purchased.Count;
            return (progress / max);
        }

        /// <summary>
        /// Picks a random level from a window up to 0.3 wide that ends 0.2 above progression,
        /// clamped to [0, 1]. Progression 0.417 gives the range 0.317–0.617, and progression 0
        /// gives 0–0.2.
        /// </summary>
        public float GetProgressionDependantLevel()
        {
            float max = Math.Min(GetProgressionPercentage()+0.2f, 1.0f);
            float min = Math.Max(max-0.3f, 0.0f);
            return LocalRand.rand.Float(min, max);
        }

        /// <summary>
        /// Goods and equipment are counted together, with each matching entry adding one.
        /// </summary>
        public int GetNumberOf(GenericDockItem.EDockItemType type)
        {
            int num = 0;
            foreach (LocalGoods.PurchasedItem item in saveData.goods)
            {
                if (item.Is(type))
                    num++;
            }
            foreach (LocalEquipment.PurchasedItem item in saveData.equipment)
            {
                if (item.Is(type))
                    num++;
            }
            return num;
        }

        /// <summary>
        /// index2 picks this slot's entry for a ship with max weapons: max 2 and index 1 give
        /// weaponOffsetIndexes[2] + 1 = 2, the entry at +0.07 X. Types other than the two weapon
        /// groups get no offset.
        /// </summary>
        public Vector3 GetWeaponOffset(int index, int max, GenericDockItem.EDockItemType type)
        {
            int index2 = weaponOffsetIndexes[max]+index;
            if (type == GenericDockItem.EDockItemType.EWeaponOne)
                            return weapon1Offsets[index2];
            if (type == GenericDockItem.EDockItemType.EWeaponTwo)
                            return weapon2Offsets[index2];
            return Vector3.Zero;
        }
        /// <summary>
        /// Only group-two weapons are angled; every other type gets Vector2.Zero.
        /// </summary>
        public Vector2 GetWeaponAngle(int index, int max, GenericDockItem.EDockItemType type)
        {
            int index2 = weaponOffsetIndexes[max]+index;
            if (type == GenericDockItem.EDockItemType.EWeaponTwo)
                return weapon2Angles[index2];
            return Vector2.Zero;
        }

        /// <summary>
        /// The foreach casts each gossip entry to LocalGossip.Item. The result is true if any entry
        /// refers to the given special-item system.
        /// </summary>
        public bool HasSpecialItemGossip(int index)
        {
            // are they aware of this item
            foreach (LocalGossip.Item cg in Gossip)
            {
                if (cg.specialItemSystem == index)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True if any objective matches the dock item type.
        /// </summary>
        public bool Is(GenericDockItem.EDockItemType type)
        {
            foreach (LocalObjectives.Item item in Objectives)
            {
                if (item.Is(type))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Passes the current cluster and the list on to the tech tree.
        /// </summary>
        public void UnlockText(int level, List<string> list)
        {
            techTree.UnlockText(CurrentCluster, list);
        }
    }
}
