/*
 * Holds the player ship's modules, speed and radar level, together with a combat-object registry
 * that each ship creates for itself. Apart from `addGatherTargetsModule`, every member is a plain
 * accessor with no checks or side effects.
 */
using MyFramework;

namespace SpaceShooter
{
    class MainShip : ModuleObject
    {
        /// <summary>
        /// Shared reference to the player ship; nothing in this class assigns it, so it stays null
        /// until set elsewhere.
        /// </summary>
        public static MainShip instance;


        private GatherTargetsModule gatherTargetsModule;
        private GatherMineTargetsModule gatherMineTargetsModule;
        private ShieldModule shieldModule;
        private MainShipHullModule hullModule;
        private ThrustModule thrustModule;
        private Types.ERadarLevel radarLevel;
        /// <summary>
        /// The registry is created with the ship, and its property has no setter, so the reference
        /// never changes for the life of the ship.
        /// </summary>
        RegisteredCombatObjects registeredCombatObjects = new RegisteredCombatObjects();
        /// <summary>
        /// Stored as given, with no clamping or units applied.
        /// </summary>
        private float currentSpeed;

        public void addGatherTargetsModule(ModuleObject obj)
        {
            // Only the first call creates the module; later calls are ignored, along with their
            // `obj`.
            if (gatherTargetsModule == null)
            {
                gatherTargetsModule = new GatherTargetsModule(obj);
            }
        }
        public float CurrentSpeed
        {
            get { return currentSpeed; }
            set { currentSpeed = value; }
        }
        public GatherTargetsModule GatherTargetsModule
        {
            get { return gatherTargetsModule; }
            set { gatherTargetsModule = value; }
        }

        public GatherMineTargetsModule GatherMineTargetsModule
        {
            get { return gatherMineTargetsModule; }
            set { gatherMineTargetsModule = value; }
        }

        public ShieldModule ShieldModule
        {
            get { return shieldModule; }
            set { shieldModule = value; }
        }

        public MainShipHullModule HullModule
        {
            get { return hullModule; }
            set { hullModule = value; }
        }

        public ThrustModule ThrustModule
        {
            get { return thrustModule; }
            set { thrustModule = value; }
        }

        public Types.ERadarLevel RadarLevel
        {
            get { return radarLevel; }
            set { radarLevel = value; }
        }

        /// <summary>
        /// Read-only, but callers can still change the registry's contents.
        /// </summary>
        public RegisteredCombatObjects RegisteredCombatObjects
        {
            get { return registeredCombatObjects; }
        }
    }
}
