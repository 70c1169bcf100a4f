/*
 * Builds the game's objects: the player ship, the backdrop, planets, asteroids, docks, portals, AI
 * ships, missiles, mines and debris. Each one is a ModuleObject with behaviour modules attached,
 * finished by a call to Init. The public AI-ship methods only fill a SmallShipInfo with health,
 * speeds, weapon mounts, targeting kind and radar settings. They then pass it to createSmallShip
 * or createBigShip, which turn those settings into modules and a state machine. createSmallShip
 * stores the new hull and state machine in the static lastMadeObject. CreateShipFormation and
 * CreateDragon read that field straight after their creating call, so no other small ship may be
 * made in between. CreateSpaceScene and CreateAmbushScene rebuild the scene list and add the HUD
 * scenes around a parent scene.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MyFramework;

using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    /// <summary>
    /// The class has no instance fields, and callers reach it through the static instance. The only
    /// state it carries between calls is the static lastMadeObject, which holds references to
    /// modules of the most recently built small ship.
    /// </summary>
    class ObjectFactory
    {
        public static ObjectFactory instance = new ObjectFactory();

        /// <summary>
        /// Groups the data that describes a large ship: mesh name, collision size, mesh scale,
        /// engine mount points, missile launcher positions and directions, and starting health.
        /// </summary>
        class BigShipInfo
        {
            public string mesh = string.Empty;
            public Vector3 geometrySize = Vector3.Zero;
            public float scale = 1.0f;
            public Vector3[] engineOffsets;
            public Vector3[] missileLauncherOffsets;
            public Vector3[] missileLauncherDirections;
            public int health;
        }

        /// <summary>
        /// Settings a caller passes to CreateRandomShip or CreateCargoShip. Each method copies only
        /// the fields it reads. For example, CreateCargoShip ignores warpInTime, pirateTarget and
        /// bountyPercentage, so setting them has no effect there.
        /// </summary>
        public class RandomShipInfo
        {
            public Matrix world;
            public float warpInTime = 0.0f;
            public bool escort = false;
            /// <summary>
            /// When true, CreateRandomShip skips the reduced early-game health of 30. The pirate's
            /// victim in CreatePirateEncounter therefore keeps the base of 100 even at low
            /// progression.
            /// </summary>
            public bool pirateTarget = false;
            public Color radarColor = Color.Gray;
            /// <summary>
            /// The chance that a non-escort random ship carries a bounty. createSmallShip compares
            /// it against a LocalRand.rand.Float() draw, so 0.3 gives a bounty whenever the draw is
            /// below 0.3. Escorts never copy it, which leaves their value at 0 and skips the bounty
            /// roll entirely.
            /// </summary>
            public float bountyPercentage = 0.3f;
        }

        /// <summary>
        /// The full description of an AI ship, consumed by createSmallShip and, for a few fields,
        /// by createBigShip. Several fields use sentinel values: target -1 means no initial target,
        /// rating 0 means "derive from progression", radarPriority 0 keeps the radar module's own
        /// priority, and warpInTime 0 means no warp-in.
        /// </summary>
        public class SmallShipInfo
        {
            /// <summary>
            /// Zero skips the bounty roll in createSmallShip, so ships whose creator never sets
            /// this field cannot carry a random bounty.
            /// </summary>
            public float bountyPercentage = 0.0f;
            public int health = 0;
            /// <summary>
            /// The Id of an object to attack from the start. createSmallShip enters the "attacked"
            /// state with this Id only when the value is 0 or greater, so the default of -1 means
            /// no initial target.
            /// </summary>
            public int target = -1;
            /// <summary>
            /// A value of zero leaves whatever priority the radar module already has. Any non-zero
            /// value overrides it, including the priority of 5 that escorts receive.
            /// </summary>
            public int radarPriority = 0;
            /// <summary>
            /// A non-zero value adds an "idle" TimedFlyForwards state lasting warpInTime + 0.1 (2.0
            /// gives 2.1) and a WarpMeshModule that plays the warp-in. This applies unless the ship
            /// is an escort or has a target, which take precedence for the starting state.
            /// </summary>
            public float warpInTime = 0.0f;
            public bool escort = false;
            public bool allowShield = true;
            public bool allowMineLayer = true;
            public bool allowAntiMissileLaser = true;
            public bool isInfiltrationTarget = false;
            /// <summary>
            /// At 0, createSmallShip substitutes PersistentData's progression-dependent level. Any
            /// other value is used as given, which means a rating of exactly zero cannot be forced
            /// through this field.
            /// </summary>
            public float rating = 0f;
            /// <summary>
            /// The weapon template used for the standard laser mounts only. Turret, alien and
            /// anti-missile weapons in createSmallShip pick their own templates.
            /// </summary>
            public WeaponTemplate weaponTemplate = WeaponTemplate.NeedleLaserTemplate;
            public Matrix world = Matrix.Identity;
            public BountyTemplate.EStatus bountyStatus;
            public EGroupType groupType = EGroupType.ENone;
            public GroupInfo groupInfo = null;
            /// <summary>
            /// Cruise speed and turn rate used by the follow, fly, escort-move and warp-in states.
            /// The fighting values below are instead scaled by rating when the DogFight state is
            /// built.
            /// </summary>
            public FlightInfo normalFlightInfo = new FlightInfo();
            public FlightInfo fightingFlightInfo = new FlightInfo();
            public ShipTemplate template;
            public Color radarColor = Color.White;
            /// <summary>
            /// Mount points for the four weapon kinds createSmallShip can add. A null list counts
            /// as zero in allocateWeapons and adds no weapon of that kind.
            /// </summary>
            public List<Vector3> standardLaserOffsets;
            public List<Vector3> turretLaserOffsets;
            public List<Vector3> alienMissileOffsets;
            public List<Vector3> alienLaserOffsets;
            public EPickTargetType pickTargetType = EPickTargetType.ENone;
            public EDynamicTargetType dynamicTargetType = EDynamicTargetType.EStandard;
            /// <summary>
            /// Copied onto the hull's CollisionResponse. EMax is the default, and only
            /// CreateRandomShip sets ERandomCollision.
            /// </summary>
            public CharacterResponses.EResponse collisionResponse = CharacterResponses.EResponse.EMax;

            /// <summary>
            /// A speed and turn-rate pair. One instance is used for cruising and one for fighting.
            /// </summary>
            public class FlightInfo
            {
                public float speed = 0.0f;
                public float turnSpeed = 0.0f;
            }

            /// <summary>
            /// Chooses which PickTargetModule subclass addPickTargetModule attaches. ENone has no
            /// case of its own and falls to the default branch, which attaches a
            /// CivilianPickTargetModule.
            /// </summary>
            public enum EPickTargetType
            {
                ENone,
                EMilitary,
                ERogueMilitary,
                EPirate,
                EAlien,
                EDragon
            }
            /// <summary>
            /// Chooses which dynamic-target module addDynamicTargetModule attaches. ENone matches
            /// no case, so no module is attached; infiltration targets, pirates and dragons use
            /// this to stay out of dynamic targeting. The default is EStandard.
            /// </summary>
            public enum EDynamicTargetType
            {
                ENone,
                EStandard,
                EAlien,
                EMilitary,
                ERogueMilitary,
                EEscort
            }
            /// <summary>
            /// EMilitary attaches a MilitaryLocalGroupModule, plus an AutoTurretTargetModule when
            /// the current system is at war. EPrivate attaches a PrivateLocalGroupModule, and ENone
            /// attaches neither.
            /// </summary>
            public enum EGroupType
            {
                ENone,
                EMilitary,
                EPrivate
            }

            /// <summary>
            /// Links a formation follower to its leader. leader is the leader's object Id, offset
            /// is the follower's slot in the formation pattern, and leaderStateMachine is assigned
            /// by CreateShipFormation after the follower has been built. A non-null GroupInfo also
            /// makes createSmallShip deactivate the follower's own pick-target module and start it
            /// in "follow".
            /// </summary>
            public class GroupInfo
            {
                public StateMachineModule leaderStateMachine = null;
                public Vector3 offset;
                public int leader;
            }
        }

        /// <summary>
        /// Gives access to the hull and state machine of the last ship built by createSmallShip,
        /// which the create methods do not return. createBigShip and the capital-ship methods do
        /// not write to it, so after those calls the fields still point at an earlier small ship.
        /// </summary>
        public class LastMadeObject
        {
            public HullModule hull = null;
            public StateMachineModule stateMachine = null;
        }
        public static LastMadeObject lastMadeObject = new LastMadeObject();

        /// <summary>
        /// Replaces MainShip.instance with a freshly built ship at the given world. The thrust and
        /// shield modules are created first because the input and hull modules receive them.
        /// Equipment Activate runs before the hull and collision modules exist, while PostActivate
        /// runs after every module is attached. Init comes last.
        /// </summary>
        public void CreateMainShip(Matrix world)
        {
            MainShip.instance = new MainShip();
            MainShip.instance.World = world;

            // Thrust Module
            MainShip.instance.ThrustModule = new ThrustModule(MainShip.instance, 1.5f);

            // Shield Module
            MainShip.instance.ShieldModule = new ShieldModule(MainShip.instance, 250.0f, 10.0f);

            // View Module
            new ViewModule(MainShip.instance);

            // Weapon slots are reset before any purchased equipment is activated below.
            PersistentData.instance.ResetWeaponSlots();

            if (HUDRadarScene.instance != null)
            {
                Scene.RemoveScene(HUDRadarScene.instance);
            }

            // Purchased equipment and objectives are applied only when the player has no disguise.
            // Each disguise instead installs a fixed weapon set that does not depend on what was
            // bought.
            if (PersistentData.instance.Disguise == PersistentData.EDisguise.ENone)
            {
                foreach (LocalEquipment.PurchasedItem item in PersistentData.instance.Equipment)
                {
                    item.Activate(MainShip.instance);
                }

                foreach (LocalObjectives.PurchasedItem item in PersistentData.instance.Objectives)
                {
                    item.Activate(MainShip.instance);
                }
            }
            else if (PersistentData.instance.Disguise == PersistentData.EDisguise.EAlien)
            {
                // Alien disguise: one homing alien missile launcher mounted 0.2 below centre, fed
                // by a GatherTargetsModule created first so the launcher can be handed it.
                MainShip.instance.GatherTargetsModule = new GatherTargetsModule(MainShip.instance);

                UserInputWeaponModule userInputWeaponModule = new UserInputWeaponModule(MainShip.instance);
                userInputWeaponModule.Weapon = new HomingAlienMissileLauncher(MainShip.instance, MainShip.instance.GatherTargetsModule, Vector2.Zero);
                userInputWeaponModule.Offset = new Vector3(0.0f, -0.2f, 0.0f);
            }
            else if (PersistentData.instance.Disguise == PersistentData.EDisguise.EPirate)
            {
                // Pirate disguise: five needle lasers spaced 72° apart around Z on a circle of
                // radius 0.3. For example, i = 1 rotates (0, 0.3, 0) to about (-0.285, 0.093, 0).
                // Each laser gets a random firing delay range of 0 to 0.25.
                Vector3 offset = new Vector3(0.0f, 0.3f, 0.0f);
                for (int i = 0; i < 5; i++)
                {
                    Matrix rot = Matrix.CreateRotationZ(MathHelper.ToRadians(i * 72.0f));
                    UserInputWeaponModule userInputWeaponModule = new UserInputWeaponModule(MainShip.instance);
                    userInputWeaponModule.Weapon = new Laser(WeaponTemplate.NeedleLaserTemplate,
                        MainShip.instance, Color.White, 0.075f, true, false);
                    userInputWeaponModule.Offset = Vector3.Transform(offset, rot);
                    userInputWeaponModule.RandomDelay = new Vector2(0.0f, 0.25f);

                }
            }

            // The input module drives the thrust module built at the top, so it must come after
            // that module exists.
            new SpaceShipInputModule(MainShip.instance, MainShip.instance.ThrustModule);

            MainShip.instance.HullModule = new MainShipHullModule(MainShip.instance);
            // Health is taken from persistent data, so the hull starts with the value stored there
            // rather than a fixed figure. The shield module built above is handed to the hull
            // here.
            MainShip.instance.HullModule.Health = PersistentData.instance.Health;
            MainShip.instance.HullModule.Shield = MainShip.instance.ShieldModule;

            {
                // A single geometry module of size 0.3 is shared by the weapon-target,
                // bounce-collision and collision-target modules, so all three see the same shape.
                ShipGeometryModule shipGeometryModule = new ShipGeometryModule(MainShip.instance, 0.3f, MainShip.instance.HullModule);

                new WeaponTargetModule(MainShip.instance, shipGeometryModule, MainShip.instance.HullModule);
                new MainShipBounceCollisionModule(MainShip.instance, BounceCollisionModule.ECollisionType.eMainShip, shipGeometryModule, MainShip.instance.HullModule);
                new CollisionModuleTarget(MainShip.instance, shipGeometryModule);
            }

            // Random events are attached only when the player is not in an ambush.
            if (!PersistentData.instance.Ambush)
            {
                new RandomEventModule(MainShip.instance);
            }

            // A disguised ship gets a DisguiseDynamicTargetModule with the PickTargetModule type
            // matching the disguise. An undisguised ship gets MainShipDynamicTargetModule.
            if (PersistentData.instance.Disguise == PersistentData.EDisguise.EAlien)
            {
                new DisguiseDynamicTargetModule(MainShip.instance, PickTargetModule.EType.eAlien);
            }
            else if (PersistentData.instance.Disguise == PersistentData.EDisguise.EPirate)
            {
                new DisguiseDynamicTargetModule(MainShip.instance, PickTargetModule.EType.ePirate);
            }
            else
            {
                new MainShipDynamicTargetModule(MainShip.instance);
            }

            new AutoTurretTargetModule(MainShip.instance, AutoTurretTargetModule.EType.eShip);

            // A second pass over purchased equipment, again only without a disguise. It runs after
            // every module has been attached.
            if (PersistentData.instance.Disguise == PersistentData.EDisguise.ENone)
            {
                foreach (LocalEquipment.PurchasedItem item in PersistentData.instance.Equipment)
                {
                    item.PostActivate(MainShip.instance);
                }
            }

            MainShip.instance.Init();
        }

        /// <summary>
        /// Builds one ModuleObject that carries the star field, gas and asteroid field for the
        /// current system. The starfield module receives the graphics device through its own Init
        /// before the object's Init is called.
        /// </summary>
        public void CreateStarfield(Matrix world)
        {
            // Star Field
            ModuleObject starfield = new ModuleObject();
            starfield.World = world;
            StarfieldModule starfieldModule = new StarfieldModule(starfield);
            starfieldModule.Init(Device.instance.GraphicsDevice);
            new GasModule(starfield);
            new AsteroidFieldModule(starfield, Universe.instance.getCurrentSystemInCurrentCluster());

            starfield.Init();
        }

        /// <summary>
        /// Clears every scene, then builds an AmbushScene and the same HUD stack that
        /// CreateSpaceScene uses.
        /// </summary>
        public void CreateAmbushScene()
        {
            Scene.RemoveAllScenes();

            AmbushScene ambushScene = new AmbushScene();
            createStandardSpaceScenes(ambushScene);
        }

        /// <summary>
        /// Adds the parent scene first, then the HUD scenes in a fixed order. The ship HUD and
        /// short-range radar share the parent's CameraData. The text scene is constructed first but
        /// added last. Cancelled objectives are shown once everything is in place.
        /// </summary>
        private void createStandardSpaceScenes(Scene parentScene)
        {
            HUDTextScene hudText = new HUDTextScene();
            Scene.AddScene(parentScene, Device.instance.GraphicsDevice);

            Scene.AddScene(new HUDRadar(), Device.instance.GraphicsDevice);
            Scene.AddScene(new DockingHUD(), Device.instance.GraphicsDevice);
            Scene.AddScene(new SpaceShipHUDScene(parentScene.CameraData), Device.instance.GraphicsDevice);
            Scene.AddScene(new ShortRangeRadarScene(parentScene.CameraData), Device.instance.GraphicsDevice);
            Scene.AddScene(new LongRangeRadarScene(), Device.instance.GraphicsDevice);
            Scene.AddScene(hudText, Device.instance.GraphicsDevice);

            LocalObjectives.instance.ShowCancelledObjectives();
        }

        /// <summary>
        /// Any init type other than ESavedGame picks a new space seed and clears all scenes.
        /// ESavedGame keeps both the seed PersistentData already holds and the existing scenes. In
        /// both cases LocalRand.rand is reset with the stored seed before SpaceScene is
        /// constructed.
        /// </summary>
        public void CreateSpaceScene(SpaceScene.EInitType initType)
        {
            if (initType != SpaceScene.EInitType.ESavedGame)
            {
                PersistentData.instance.RandomiseSpaceSeed();
                Scene.RemoveAllScenes();
            }

            LocalRand.rand.Reset(PersistentData.instance.SpaceSeed);

            SpaceScene spaceScene = new SpaceScene(initType);
            createStandardSpaceScenes(spaceScene);
        }

        /// <summary>
        /// The mesh name is "asteroid0" followed by type, so type 3 loads "asteroid03". The scale
        /// is a random 0.5–1.3 multiplied by sizeScale, and the collision radius is half that
        /// scale: sizeScale 2 with a draw of 1.0 gives scale 2.0 and radius 1.0.
        /// </summary>
        public ModuleObject CreateAsteroid(Vector3 position, int type, float sizeScale)
        {
            ModuleObject asteroid = new ModuleObject();
            
            asteroid.World = Matrix.CreateTranslation(position);

            string mesh = "asteroid0" + type;
            float scale = (Rand.instance.Float(0.5f, 1.3f)) * sizeScale;
            Vector3 diffuse = 0.2f * Vector3.One;
            
            // Part1
            MeshesModule meshesModule = new MeshesModule(asteroid);
            meshesModule.addMesh(mesh);
            meshesModule.setUseBasicEffect(0, false);
            // The base grey of 0.2 gets a random extra of 0 to 0.1 per channel, so asteroid tints
            // vary slightly.
            meshesModule.setDiffuseColor(0, diffuse + Rand.instance.Vector3(0.0f, 0.1f));
            meshesModule.setScale(0, Vector3.One * scale);

            MeshUpdateModule meshUpdateModule = new MeshUpdateModule(asteroid, meshesModule, 0, 0);
            // A random spin rate between -0.5 and 0.5 on each axis.
            meshUpdateModule.Rotation = Rand.instance.Vector3(-0.5f, 0.5f);

            // Static geometry, and a bounce collision with no hull module that deals 70 damage on
            // impact.
            GeometryModule geometryModule = new GeometryModule(asteroid, 0.5f * scale);
            geometryModule.Static = true;

            BounceCollisionModule bounceCollisionModule = new BounceCollisionModule(asteroid, BounceCollisionModule.ECollisionType.eAsteroid, geometryModule, null);
            bounceCollisionModule.Damage = 70;

            asteroid.Init();

            return asteroid;
        }

        /// <summary>
        /// Builds the sky box and the star for the current system, and points the primary light at
        /// the star. Both objects use RemoveTranslation and disable Z-buffer writes, so they follow
        /// the camera and never hide nearer geometry.
        /// </summary>
        public void CreateCurrentSpaceBox()
        {
            Universe.Galaxy galaxy = Universe.instance.getCurrentSystemInCurrentCluster();
            
            ModuleObject box = new ModuleObject();
            
            // XNA multiplies row vectors, so the Y rotation of galaxyAngle is applied before the X
            // rotation.
            Matrix rot = Matrix.Identity;
            rot *= Matrix.CreateRotationY(galaxy.galaxyAngle.Y);
            rot *= Matrix.CreateRotationX(galaxy.galaxyAngle.X);
            box.World = rot;
            
            MeshesModule meshesModule = new MeshesModule(box);
            meshesModule.RemoveTranslation = true;
            meshesModule.EnableZBufferWrite = false;
            meshesModule.addMesh("universe/sbox02");
            meshesModule.setLit(0, false);
            meshesModule.setClip(0, false);
            // The background is chosen by the parity of the galaxy index: even uses background01
            // and odd uses background02, so index 7 gets background02.
            if ((galaxy.index % 2) == 0)
            {
                meshesModule.setTexture(0, 0, "universe/background01");
            }
            else
            {
                meshesModule.setTexture(0, 0, "universe/background02");
            }
            meshesModule.setForceTexture(0, true);
            box.Init();
            
            // The star transform first turns the sun mesh 90° about X, pushes it 6 units along -Z,
            // then rotates it by starAngle Y and X. As a result its translation points in the
            // star's direction.
            rot = Matrix.Identity;
            rot *= Matrix.CreateRotationX(MathHelper.ToRadians(90.0f));
            rot *= Matrix.CreateTranslation(new Vector3(0.0f, 0.0f, -6.0f));
            rot *= Matrix.CreateRotationY(galaxy.starAngle.Y);
            rot *= Matrix.CreateRotationX(galaxy.starAngle.X);

            // Only the direction of the translation is kept, scaled to 10000, to place the light
            // far away. With a zero starAngle the translation is (0, 0, -6), which gives a light
            // position of (0, 0, -10000).
            Vector3 pos = rot.Translation;
            pos.Normalize();
            pos *= 10000.0f;

            Light.instance.PrimaryPosition = pos;
            Light.instance.PrimaryColor = galaxy.starColor;

            // An ambush shrinks the star to a quarter of its size, so a starSize of 4 becomes 1.
            float size = galaxy.starSize;
            if (PersistentData.instance.Ambush)
            {
                size *= 0.25f;
            }

            ModuleObject star = new ModuleObject();
            star.World = rot;
            meshesModule = new MeshesModule(star);
            meshesModule.RemoveTranslation = true;
            meshesModule.EnableZBufferWrite = false;
            meshesModule.addMesh("universe/sun");
            meshesModule.setLit(0, false);
            meshesModule.setDiffuseColor(0, Light.instance.PrimaryColor);
            meshesModule.setScale(0, Vector3.One * size);
            // When starType is true the sun02 texture replaces the mesh's own texture; otherwise
            // the mesh keeps its default.
            if (galaxy.starType)
            {
                meshesModule.setTexture(0, 0, "universe/sun02");
            }
            star.Init();
        }

        /// <summary>
        /// A null subPlanets list creates nothing. Each moon is placed at its planet position and
        /// scaled by planet.size, drawn with translation removed and no Z writes, dimmed to a
        /// diffuse of 0.25, and spun about Y at rotateSpeed from a random start between 20 and 60.
        /// </summary>
        public void CreateSubPlanets()
        {
            List<Universe.Planet> subPlanets = Universe.instance.getCurrentSystemInCurrentCluster().subPlanets;
            if (subPlanets != null)
            {
                for (int i = 0; i < subPlanets.Count; i++)
                {
                    Universe.Planet planet = subPlanets[i];
                    Matrix world = Matrix.CreateTranslation(planet.position);
                    ModuleObject subPlanet = new ModuleObject();
                    subPlanet.World = world;
                    MeshesModule meshesModule = new MeshesModule(subPlanet);
                    int index = meshesModule.addMesh("moon01");
                    meshesModule.setScale(index, Vector3.One * planet.size);
                    meshesModule.setUseBasicEffect(0, false);
                    meshesModule.RemoveTranslation = true;
                    meshesModule.EnableZBufferWrite = false;
                    meshesModule.setDiffuseColor(index, Vector3.One * 0.25f);
                    MeshUpdateModule meshUpdateModule = new MeshUpdateModule(subPlanet, meshesModule, 0, 0);
                    meshUpdateModule.Rotation = new Vector3(0.0f, planet.rotateSpeed, 0.0f);
                    meshUpdateModule.InitialRotation = Rand.instance.Float(20.0f, 60.0f);
                    subPlanet.Init();
                }
            }
        }

        /// <summary>
        /// Builds one object placed 2 units along -Z that carries up to three MeshesModules: the
        /// atmosphere, the planet, and an optional ring. All three drop translation, and the
        /// secondary light is pointed backward and tinted with the planet colour.
        /// </summary>
        public void CreateCurrentPlanet()
        {
            Matrix world = Matrix.Identity;
            world *= Matrix.CreateTranslation(0.0f, 0.0f, -2.0f);
            Universe.Planet planet = Universe.instance.getCurrentSystemInCurrentCluster().planet;

            // Atmosphere
            ModuleObject atmosphere = new ModuleObject();
            atmosphere.World = world;

            Light.instance.SecondaryDirection = Vector3.Backward;
            Light.instance.SecondaryColor = planet.color;


            MeshesModule mm = null;
            int index = 0;
            mm = new MeshesModule(atmosphere);
            index = mm.addMesh("atmosphere01");
            // The atmosphere mesh is scaled to 0.72 of the planet size, so a size of 10 gives 7.2.
            // It is unlit, writes no depth and takes the planet colour.
            mm.setScale(index, Vector3.One * planet.size * 0.72f);
            mm.setEnableZBufferWrite(index, 0, false);
            mm.setLit(index, 0, false);
            mm.setDiffuseColor(index, planet.color);
            mm.RemoveTranslation = true;

            // Planet
            mm = new MeshesModule(atmosphere);
            index = mm.addMesh("planet_hi");
            mm.setTexture(index, 0, planet.texture);
            // The normal map name is the texture name with "_Normal" appended, so "planet03" uses
            // "planet03_Normal".
            mm.setNormalMap(index, 0, planet.texture + "_Normal");
            mm.setScale(index, Vector3.One * planet.size);
            mm.setUseBasicEffect(0, false);
            mm.setForceTexture(0, true);
            // The planet is drawn at half its colour. The MeshUpdateModule below spins this planet
            // module about Y, starting from Float() × 60.
            mm.setDiffuseColor(index, planet.color * 0.5f);
            mm.RemoveTranslation = true;

            MeshUpdateModule meshUpdateModule = new MeshUpdateModule(atmosphere, mm, 0, 0);
            meshUpdateModule.Rotation = new Vector3(0.0f, planet.rotateSpeed, 0.0f);
            meshUpdateModule.InitialRotation = Rand.instance.Float() * 60.0f;

            // A ring is added only when ringSize is above zero. It is scaled to planet.size ×
            // ringSize (10 × 1.5 = 15), turned 90° about Y and tilted 0.2 radians about X through
            // its local matrix.
            if (planet.ringSize > 0.0f)
            {
                Matrix ringScale = Matrix.CreateScale(planet.size * planet.ringSize);
                ringScale *= Matrix.CreateRotationY(MathHelper.ToRadians(90.0f));
                ringScale *= Matrix.CreateRotationX(0.2f);
                mm = new MeshesModule(atmosphere);
                index = mm.addMesh("ring");
                mm.setLit(index, 0, false);
                mm.setDiffuseColor(index, planet.color);
                mm.setMeshLocalMatrix(index, 0, ringScale);
                mm.RemoveTranslation = true;
                mm.setClip(index, false);
            }

            // This sets the flag on whichever module mm points to last: the ring's when a ring was
            // added, otherwise the planet's.
            mm.ClearDepthBuffer = true;

            atmosphere.Init();
        }

        /// <summary>
        /// Places ships in a six-slot pattern. Slot 0 is the leader at the given position, and the
        /// others sit behind it at fixed offsets, so size must be between 1 and 6. Only the leader
        /// is returned.
        /// </summary>
        public ModuleObject CreateShipFormation(Vector3 position, int size, float rating, bool pirate, bool infiltrationTarget)
        {
            Vector3[] formation = new Vector3[6];
            formation[0] = Vector3.Zero;
            formation[1] = new Vector3(1.0f, -0.5f, 1.0f);
            formation[2] = new Vector3(-1.0f, -0.5f, 1.0f);
            formation[3] = new Vector3(0.0f, 1.0f, 1.0f);
            formation[4] = new Vector3(0.0f, -1.0f, 1.0f);
            formation[5] = new Vector3(0.0f, 0.0f, 2.0f);

            // In a pirate formation that is not an infiltration target, only the leader gets a
            // bounty percentage of 1.0, which passes any bounty draw below 1. Every other ship
            // gets 0 and skips the roll.
            float[] bountyPercentages = new float[size];
            if (pirate && !infiltrationTarget)
            {
                bountyPercentages[0] = 1.0f;
            }
            else
            {
                bountyPercentages[0] = 0.0f;
            }
            for (int i = 1; i < size; i++)
            {
                bountyPercentages[i] = 0.0f;
            }

            ModuleObject[] ships = new ModuleObject[size];
            StateMachineModule leaderStateMachine = null;
            Matrix mainWorld = Matrix.CreateTranslation(position);
            Universe.Galaxy currentSystem = Universe.instance.getCurrentSystemInCurrentCluster();
            for (int i = 0; i < size; i++)
            {
                // mainWorld is a pure translation, so slots are shifted but never rotated.
                // Position (10, 0, 0) with slot 1 gives (11, -0.5, 1).
                Vector3 pos = Vector3.Transform(formation[i], mainWorld);
                Matrix world = Matrix.CreateTranslation(pos);

                SmallShipInfo.GroupInfo groupInfo = null;
                // Followers get a GroupInfo holding the leader's Id and their slot offset. The
                // leader gets null, so its pick-target module stays active and it starts in its
                // normal state.
                if (i > 0)
                {
                    groupInfo = new SmallShipInfo.GroupInfo();
                    groupInfo.leader = ships[0].Id;
                    groupInfo.offset = formation[i];
                }

                if (pirate)
                {
                    // Only the leader can be marked as the infiltration target; followers always
                    // get false.
                    bool setInfiltration = infiltrationTarget;
                    if (i != 0)
                    {
                        setInfiltration = false;
                    }
                    ships[i] = CreatePirateShip(world, -1, bountyPercentages[i], 0.0f, setInfiltration, groupInfo);
                }
                else
                {
                    bool setInfiltration = infiltrationTarget;
                    if (i != 0)
                    {
                        setInfiltration = false;
                    }
                    ships[i] = CreateMilitaryShip(world, -1, 0.0f, setInfiltration, rating, currentSystem.government, groupInfo);
                }

                // The leader's state machine is read from lastMadeObject right after the leader is
                // created. Each follower's GroupInfo, already passed into its ship, has it
                // assigned after that follower's own creating call returns.
                if (i == 0)
                {
                    leaderStateMachine = lastMadeObject.stateMachine;
                }
                else
                {
                    groupInfo.leaderStateMachine = leaderStateMachine;
                }

            }

            return ships[0];
        }

        /// <summary>
        /// A rating of exactly 1.0 spawns a military capital ship 70 units away at a random angle
        /// between 0 and π, and the random position is not used. Above 0.5 progression, the result
        /// is a formation of 2 + (int)(progression × 4) ships, so 0.6 gives 4 and 0.75 gives 5.
        /// Otherwise a single military ship is created.
        /// </summary>
        public ModuleObject CreateInfiltrationTarget(float rating)
        {
            float progression = PersistentData.instance.GetProgressionPercentage();

            Vector3 position = Rand.instance.Vector3(-200.0f, 200.0f);
            Matrix world = Matrix.CreateTranslation(position);

            if (rating == 1.0f)
            {
                ModuleObject capitalShip = CreateMilitaryCapitalShip(70f, LocalRand.rand.Float(0.0f, MathHelper.Pi), true);
                return capitalShip;
            }
            else if (progression > 0.5f)
            {
                int size = 2 + (int)(progression * 4.0f);
                return CreateShipFormation(world.Translation, size, rating, false, true);
            }
            else
            {
                Universe.Galaxy currentSystem = Universe.instance.getCurrentSystemInCurrentCluster();
                int warTarget = -1;

                // During a war, a second military ship of the government of the system named by
                // statusGalaxy is placed 150 units above. Its Id becomes the infiltration target's
                // initial target.
                if (SpaceScene.spaceScene.WarData != null)
                {
                    Matrix warWorld = world;
                    warWorld.Translation += new Vector3(0f, 150f, 0f);
                    ModuleObject warShip = CreateMilitaryShip(warWorld, -1, 0.0f, false, rating, Universe.instance.CurrentSystems[currentSystem.statusGalaxy].government, null);
                    warTarget = warShip.Id;
                }

                ModuleObject ship = CreateMilitaryShip(world, warTarget, 0.0f, true, rating, currentSystem.government, null);
                return ship;
            }

            
        }

        /// <summary>
        /// Builds a 100-health military fighter with one forward laser. A rogue-military government
        /// switches both targeting kinds to their rogue variants. Marking the ship as an
        /// infiltration target removes its dynamic-target module.
        /// </summary>
        public ModuleObject CreateMilitaryShip(Matrix world, int target, float warpInTime,
            bool infiltrationTarget, float rating, Types.EGovernment government, SmallShipInfo.GroupInfo groupInfo)
        {
            Universe.Galaxy currentSystem = Universe.instance.getCurrentSystemInCurrentCluster();

            SmallShipInfo shipInfo = new SmallShipInfo();
            shipInfo.health = 100;
            shipInfo.standardLaserOffsets = new List<Vector3>(1);
            shipInfo.standardLaserOffsets.Add(new Vector3(0.0f, 0.0f, -0.5f));
            shipInfo.weaponTemplate = WeaponTemplate.MilitaryLaserTemplate;
            shipInfo.normalFlightInfo.speed = 4.0f;
            shipInfo.normalFlightInfo.turnSpeed = 0.4f;
            shipInfo.fightingFlightInfo.speed = 5.0f;
            shipInfo.fightingFlightInfo.turnSpeed = 2.0f;
            shipInfo.groupType = SmallShipInfo.EGroupType.EMilitary;
            if (government == Types.EGovernment.ERogueMilitary)
            {
                shipInfo.pickTargetType = SmallShipInfo.EPickTargetType.ERogueMilitary;
                shipInfo.dynamicTargetType = SmallShipInfo.EDynamicTargetType.ERogueMilitary;
            }
            else
            {
                shipInfo.pickTargetType = SmallShipInfo.EPickTargetType.EMilitary;
                shipInfo.dynamicTargetType = SmallShipInfo.EDynamicTargetType.EMilitary;
            }
            shipInfo.radarColor = Color.Blue;
            shipInfo.warpInTime = warpInTime;
            shipInfo.world = world;
            shipInfo.template = ShipTemplate.GetMilitaryTemplate(government);
            shipInfo.isInfiltrationTarget = infiltrationTarget;
            shipInfo.target = target;
            shipInfo.rating = rating;
            shipInfo.groupInfo = groupInfo;

            if (infiltrationTarget)
            {
                shipInfo.dynamicTargetType = SmallShipInfo.EDynamicTargetType.ENone;
            }

            ModuleObject shipObj = createSmallShip(shipInfo);

            // During a war, the new ship is registered with WarData: type 0 when it belongs to the
            // current system's government, type 1 otherwise.
            if (SpaceScene.spaceScene.WarData != null)
            {
                int type = 0;
                if (government != currentSystem.government)
                {
                    type = 1;
                }
                SpaceScene.spaceScene.WarData.AddToWar(type, shipObj.Id);
            }
            
            return shipObj;
        }

        /// <summary>
        /// Multiplies together a factor for each matching purchased item, so duplicates compound.
        /// An aiming computer, a laser splitter and a laser weapon slot give 1.2 × 1.1 × 1.1 =
        /// 1.452. createSmallShip scales enemy health by this value.
        /// </summary>
        private float getEquipmentMultiplier()
        {
            float multiplier = 1.0f;
            foreach (LocalEquipment.PurchasedItem item in PersistentData.instance.Equipment)
            {
                if (item.tech == TechTree.ETech.EAimingComputer)
                {
                    multiplier *= 1.2f;
                }
                else if (item.tech == TechTree.ETech.ELaserSplitter)
                {
                    multiplier *= 1.1f;
                }
                else if (item.tech == TechTree.ETech.ELaserWeaponSlot)
                {
                    multiplier *= 1.1f;
                }
            }
            return multiplier;
        }

        /// <summary>
        /// Pirates have 30 base health below 10% progression and 100 otherwise. They get no shield,
        /// no mine layer and no dynamic-target module, and their laser mounts come from the pirate
        /// template. A target of 0 or more makes the radar blip red with priority 4; otherwise it
        /// is grey.
        /// </summary>
        public ModuleObject CreatePirateShip(Matrix world, int target, float bountyPercentage,
            float warpInTime, bool infiltrationTarget, SmallShipInfo.GroupInfo groupInfo)
        {
            SmallShipInfo shipInfo = new SmallShipInfo();
            shipInfo.bountyPercentage = bountyPercentage;
            shipInfo.groupInfo = groupInfo;
            shipInfo.bountyStatus = BountyTemplate.CreatePirateStatus();
            if (PersistentData.instance.GetProgressionPercentage() < 0.1)
            {
                shipInfo.health = 30;
            }
            else
            {
                shipInfo.health = 100;
            }
            shipInfo.normalFlightInfo.speed = 3.0f;
            shipInfo.normalFlightInfo.turnSpeed = 0.2f;
            shipInfo.pickTargetType = SmallShipInfo.EPickTargetType.EPirate;
            shipInfo.fightingFlightInfo.speed = 5.0f;
            shipInfo.fightingFlightInfo.turnSpeed = 2.0f;
            shipInfo.target = target;
            shipInfo.warpInTime = warpInTime;
            shipInfo.world = world;
            shipInfo.dynamicTargetType = SmallShipInfo.EDynamicTargetType.ENone;
            shipInfo.template = ShipTemplate.GetPirateTemplate();
            shipInfo.allowMineLayer = false;
            shipInfo.allowShield = false;
            shipInfo.isInfiltrationTarget = infiltrationTarget;
            shipInfo.standardLaserOffsets = shipInfo.template.weaponOffsets;
            shipInfo.weaponTemplate = WeaponTemplate.PirateLaserTemplate;

            if (target >= 0)
            {
                shipInfo.radarColor = Color.Red;
                shipInfo.radarPriority = 4;
            }
            else
            {
                shipInfo.radarColor = Color.Gray;
            }
            return createSmallShip(shipInfo);
        }

        /// <summary>
        /// Creates a mesh-only copy of a capital ship at obj's world, with a TimedBountyModule
        /// given obj's Id and a time of 3.5. It adds no hull, collision or state machine.
        /// </summary>
        public ModuleObject CreateDyingMilitaryCapitalShip(ModuleObject obj)
        {
            ModuleObject module = new ModuleObject();
            module.World = obj.World;

            float scale = 5.0f;
            MeshesModule meshesModule = new MeshesModule(module);
            int meshIndex = meshesModule.addMesh("ships/ship22");
            meshesModule.setScale(meshIndex, Vector3.One * scale);

            new TimedBountyModule(module, obj.Id, 3.5f);

            module.Init();

            return module;
        }

        /// <summary>
        /// Builds a capital ship at scale 5 that circles at the given distance and angle. A
        /// hired-gun target gets a red radar blip with priority 5 and a bounty module on death.
        /// Otherwise it gets a (60, 60, 255) blip with priority 0 and no bounty.
        /// </summary>
        public ModuleObject CreateMilitaryCapitalShip(float distance, float angle, bool hiredGunTarget)
        {
            ModuleObject module = new ModuleObject();

            float scale = 5.0f;
            MeshesModule meshesModule = new MeshesModule(module);
            int meshIndex = meshesModule.addMesh("ships/ship22");
            meshesModule.setScale(meshIndex, Vector3.One * scale);
            meshesModule.setDirectionClipOnly(meshIndex, true);
            meshesModule.useLongProjection(meshIndex, true);

            StateMachineModule stateMachineModule = new StateMachineModule(module);
            
            ShipLauncher shipLauncher = new ShipLauncher(module);
            CapitalShipHullModule hullModule = new CapitalShipHullModule(module, stateMachineModule, shipLauncher, hiredGunTarget);

            BountyModule bountyModule = null;
            int priority = 0;
            Color color = new Color(60, 60, 255);
            if (hiredGunTarget)
            {
                color = Color.Red;
                priority = 5;
                bountyModule = new BountyModule(module);
                hullModule.DeathModules.Add(bountyModule);
            }
            RadarModule radarModule = new RadarModule(module, color);
            radarModule.Priority = priority;

            // The box geometry is 9 × 1.2 × 1.6 scaled by 5, giving 45 × 6 × 8.
            ShipBoxGeometryModule geometryModule = new ShipBoxGeometryModule(module, hullModule, 9.0f * scale, 1.2f * scale, 1.6f * scale);
            BounceCollisionModule bounceCollisionModule = new DistanceRelativeBounceCollisionModule(module,
                BounceCollisionModule.ECollisionType.eBigShip, geometryModule, hullModule, 10.0f);
            bounceCollisionModule.Damage = 50;

            new WeaponTargetModule(module, geometryModule, hullModule);
            new GatherTargetsMultiTargetModule(module, geometryModule);
            new MilitaryPickTargetModule(module, 40.0f, 0.5f, PickTargetModule.EType.eMilitary, stateMachineModule);
            new CollisionModuleTarget(module, geometryModule);

#region turret
            // The engine mounts are scaled by 5, so the first sits at (1.25, 2.25, 22.5). Each
            // engine gets two glowing particles, an exhaust particle system and a trail.
            Vector3[] engineOffsets = new Vector3[4];
            engineOffsets[0] = new Vector3(0.25f, 0.45f, 4.5f) * scale;
            engineOffsets[1] = new Vector3(-0.25f, 0.45f, 4.5f) * scale;
            engineOffsets[2] = new Vector3(0.25f, -0.15f, 4.5f) * scale;
            engineOffsets[3] = new Vector3(-0.25f, -0.15f, 4.5f) * scale;

            foreach (Vector3 offset in engineOffsets)
            {
                Particles.Particle particle = new Particles.Particle();
                particle.lifetime = 1000.0f;
                particle.timeout = -1.0f;
                particle.startColor = Color.Blue;
                particle.endColor = Color.Blue;
                particle.size = 3.5f;
                Particles.instance.AddParticle(particle, "missileexhaust");
                new ParticleTrackerModule(module, offset, particle);

                particle = new Particles.Particle();
                particle.lifetime = 1000.0f;
                particle.timeout = -1.0f;
                particle.startColor = Color.LightBlue;
                particle.endColor = Color.LightBlue;
                particle.size = 2.5f;
                Particles.instance.AddParticle(particle, "missileexhaust");
                new ParticleTrackerModule(module, offset, particle);

                Particles.ParticleSystem ps = new Particles.ParticleSystem();
                ps.lifetime = -1.0f;
                ps.frequency = 0.15f;
                ps.particleLifetime = 0.5f;
                ps.startColor = Color.LightBlue;
                ps.endColor = Color.Black;
                ps.offset = 0.25f;
                ps.size = new Vector2(1.0f, 1.5f);
                ps.texture = "missileexhaust";
                new ParticleTrackerModule(module, offset, ps);

                // trail
                TrailModule trailModule = new TrailModule(module);
                trailModule.Offset = offset;
                trailModule.Texture = "trail";
                trailModule.Info.frequency = 0.1f;
                trailModule.Info.startColor = Color.White;
                trailModule.Info.endColor = Color.Blue;
                trailModule.Info.radius = 0.5f;
                trailModule.Info.length = 50;
            }

            AutoFireWeaponModule autoFireWeaponModule = new AutoFireWeaponModule(module);
            autoFireWeaponModule.Weapon = new MilitaryCapitalShipMissileLauncher(module);
            // The top missile turret sits at (0, 4, 0) facing up. It fires from 2 to 40 units with
            // a 0.01 firing angle.
            autoFireWeaponModule.Offset = new Vector3(0.0f, 0.8f, 0.0f) * scale;
            autoFireWeaponModule.Ranges = new Vector2(2.0f, 40.0f);
            autoFireWeaponModule.FiringAngle = 0.01f;
            autoFireWeaponModule.Facing = Vector3.Up;
            new AntiShipAutoTurretModule(module, autoFireWeaponModule, stateMachineModule);

            autoFireWeaponModule = new AutoFireWeaponModule(module);
            autoFireWeaponModule.Weapon = new MilitaryCapitalShipMissileLauncher(module);
            // The bottom turret sits at (0, -2.5, -16.25) facing down, with the same range and
            // angle.
            autoFireWeaponModule.Offset = new Vector3(0.0f, -0.5f, -3.25f) * scale;
            autoFireWeaponModule.Ranges = new Vector2(2.0f, 40.0f);
            autoFireWeaponModule.FiringAngle = 0.01f;
            autoFireWeaponModule.Facing = Vector3.Down;
            new AntiShipAutoTurretModule(module, autoFireWeaponModule, stateMachineModule);
#endregion

            stateMachineModule.AddState(new CircleLocation("idle", "", "", angle, distance));
            stateMachineModule.setState("idle");

            module.Init();

            // IdToPass is set only when a bounty module exists, and only after module.Init() has
            // run.
            if (bountyModule != null)
            {
                bountyModule.IdToPass = 0;
            }

            return module;
        }

        /// <summary>
        /// Random traders get the next template in the random sequence. Escorts skip the bounty
        /// fields entirely. Health is 30 below 10% progression unless the ship is a pirate's
        /// target, and 100 otherwise.
        /// </summary>
        public ModuleObject CreateRandomShip(RandomShipInfo randomShipInfo)
        {
            SmallShipInfo shipInfo = new SmallShipInfo();
            if (!randomShipInfo.escort)
            {
                shipInfo.bountyPercentage = randomShipInfo.bountyPercentage;
                shipInfo.bountyStatus = BountyTemplate.CreateRandomStatus();
            }
            if (!randomShipInfo.pirateTarget && PersistentData.instance.GetProgressionPercentage() < 0.1)
            {
                shipInfo.health = 30;
            }
            else
            {
                shipInfo.health = 100;
            }
            shipInfo.normalFlightInfo.speed = 3.0f;
            shipInfo.normalFlightInfo.turnSpeed = 0.2f;
            shipInfo.fightingFlightInfo.speed = 5.0f;
            shipInfo.fightingFlightInfo.turnSpeed = 2.0f;
            shipInfo.radarColor = randomShipInfo.radarColor;
            shipInfo.warpInTime = randomShipInfo.warpInTime;
            shipInfo.world = randomShipInfo.world;
            shipInfo.template = ShipTemplate.GetNextRandomTemplate();
            shipInfo.escort = randomShipInfo.escort;
            shipInfo.collisionResponse = CharacterResponses.EResponse.ERandomCollision;

            // When a template has no weapon mounts, a single laser at the ship's centre is used.
            if (shipInfo.template.weaponOffsets != null)
            {
                shipInfo.standardLaserOffsets = shipInfo.template.weaponOffsets;
            }
            else
            {
                shipInfo.standardLaserOffsets = new List<Vector3>(1);
                shipInfo.standardLaserOffsets.Add(Vector3.Zero);
            }

            // A non-escort ship has a 50% chance to join a private local group.
            if (!randomShipInfo.escort && (LocalRand.rand.Float() < 0.5f))
            {
                shipInfo.groupType = SmallShipInfo.EGroupType.EPrivate;
            }
            
            return createSmallShip(shipInfo);
        }

        /// <summary>
        /// Cargo ships have 500 base health, scaled later by the equipment multiplier, and no mine
        /// layer. bountyPercentage stays 0, so they never roll a bounty. An escort cargo ship uses
        /// the escort dynamic-target module; otherwise it keeps EStandard.
        /// </summary>
        public ModuleObject CreateCargoShip(RandomShipInfo randomShipInfo)
        {
            SmallShipInfo shipInfo = new SmallShipInfo();
            shipInfo.health = 500;
            shipInfo.normalFlightInfo.speed = 3.0f;
            shipInfo.normalFlightInfo.turnSpeed = 0.2f;
            shipInfo.fightingFlightInfo.speed = 5.0f;
            shipInfo.fightingFlightInfo.turnSpeed = 2.0f;
            shipInfo.radarColor = randomShipInfo.radarColor;
            shipInfo.world = randomShipInfo.world;
            shipInfo.template = ShipTemplate.GetCargoTemplate();
            shipInfo.escort = randomShipInfo.escort;
            shipInfo.allowMineLayer = false;

            if (shipInfo.escort)
            {
                shipInfo.dynamicTargetType = SmallShipInfo.EDynamicTargetType.EEscort;
            }

            if (!randomShipInfo.escort && (LocalRand.rand.Float() < 0.5f))
            {
                shipInfo.groupType = SmallShipInfo.EGroupType.EPrivate;
            }

            return createSmallShip(shipInfo);
        }

        public ModuleObject CreateDragon(Matrix world)
        {
            SmallShipInfo shipInfo = new SmallShipInfo();
            // Dragon health grows with progression: 200 + (int)(50 × progression), so 0.5 gives
            // 225 before the equipment multiplier is applied.
            shipInfo.health = 200 + (int)(50f* PersistentData.instance.GetProgressionPercentage());
            shipInfo.standardLaserOffsets = new List<Vector3>(2);
            shipInfo.standardLaserOffsets.Add(new Vector3(-0.1f, 0.0f, 0.0f));
            shipInfo.standardLaserOffsets.Add(new Vector3(0.1f, 0.0f, 0.0f));
            shipInfo.normalFlightInfo.speed = 3.0f;
            shipInfo.normalFlightInfo.turnSpeed = 0.2f;
            shipInfo.fightingFlightInfo.speed = 5.0f;
            shipInfo.fightingFlightInfo.turnSpeed = 2.0f;
            shipInfo.radarColor = Color.Gray;
            shipInfo.world = world;
            shipInfo.template = ShipTemplate.GetRandomTemplate(Universe.instance.getCurrentCluster().DragonTemplate);
            shipInfo.dynamicTargetType = SmallShipInfo.EDynamicTargetType.ENone;
            shipInfo.pickTargetType = SmallShipInfo.EPickTargetType.EDragon;
            // The rating is the progression level × 1.25, capped at 1, so 0.6 gives 0.75 and 0.9
            // gives 1.125, which is clamped to 1.0.
            shipInfo.rating = PersistentData.instance.GetProgressionDependantLevel();
            shipInfo.rating *= 1.25f;
            if (shipInfo.rating > 1.0f)
            {
                shipInfo.rating = 1.0f;
            }

            ModuleObject dragon = createSmallShip(shipInfo);
            // The death module is added through lastMadeObject.hull, which createSmallShip has
            // just set to this dragon's hull.
            DragonDeathModule dragonDeathModule = new DragonDeathModule(dragon);
            ObjectFactory.lastMadeObject.hull.DeathModules.Add(dragonDeathModule);
            
            return dragon;
        }

        /// <summary>
        /// Adds a velocity module and a debris module that runs when the hull dies. createSmallShip
        /// adds the same pair inline.
        /// </summary>
        private void addSmallShipDeathModules(ModuleObject ship, HullModule hull)
        {
            VelocityModule velocityModule = new VelocityModule(ship);
            DebrisModule debrisModule = new DebrisModule(ship, velocityModule);
            hull.DeathModules.Add(debrisModule);

        }

        /// <summary>
        /// The cloud removes itself after 5. Each mesh part spins at up to ±5 per axis and drifts
        /// along velocity turned by a random yaw, pitch and roll within ±0.3 radians. A pure
        /// rotation keeps the length, so every part moves at the same speed as velocity.
        /// </summary>
        public void CreateDebrisCloud(Vector3 position, Vector3 velocity)
        {
            ModuleObject module = new ModuleObject();
            module.World = Matrix.CreateTranslation(position);

            new TimedRemovalModule(module, 5.0f);

            MeshesModule meshesModule = new MeshesModule(module);
            int meshIndex = meshesModule.addMesh("debriscloud");
            meshesModule.setScale(meshIndex, new Vector3(0.05f, 0.05f, 0.05f));
            for (int i = 0; i < meshesModule.GetMeshCount(0); i++)
            {
                MeshUpdateVelocityModule meshUpdateVelocityModule = new MeshUpdateVelocityModule(module, meshesModule, 0, i);
                meshUpdateVelocityModule.Rotation = Rand.instance.Vector3(-1.0f, 1.0f) * 5.0f;
                Vector3 offset = Rand.instance.Vector3(-0.3f, 0.3f);
                Matrix rot = Matrix.CreateFromYawPitchRoll(offset.X, offset.Y, offset.Z);
                offset = Vector3.Transform(velocity, rot);
                meshUpdateVelocityModule.Velocity = offset;
            }
        }

        /// <summary>
        /// Capital debris uses the ship22 wreck at scale 5 with a dark tint. It drifts in tighter
        /// ranges (rotation ±0.05, direction ±0.01 radians) and is removed after 1.5. Small-ship
        /// debris uses ±5 and ±0.3 and lasts 5.
        /// </summary>
        public void CreateShipDebrisCloud(Matrix world, Vector3 velocity, bool capital)
        {
            ModuleObject module = new ModuleObject();
            module.World = world;
            MeshesModule meshesModule = new MeshesModule(module);
            float rotRange = 5.0f;
            float velRange = 0.3f;
            float timeout = 5.0f;
            if (capital)
            {
                int index = meshesModule.addMesh("ships/ship22debris");
                meshesModule.setScale(index, Vector3.One * 5.0f);
                rotRange = 0.05f;
                velRange = 0.01f;
                timeout = 1.5f;
                meshesModule.setDiffuseColor(index, Vector3.One * 0.25f);
            }
            else
            {
                int index = meshesModule.addMesh("debriscloud02");
                meshesModule.setScale(index, Vector3.One * 0.1f);
            }

            new TimedRemovalModule(module, timeout);

            for (int i = 0; i < meshesModule.GetMeshCount(0); i++)
            {
                MeshUpdateVelocityModule meshUpdateVelocityModule = new MeshUpdateVelocityModule(module, meshesModule, 0, i);
                meshUpdateVelocityModule.Rotation = Rand.instance.Vector3(-rotRange, rotRange);
                Vector3 offset = Rand.instance.Vector3(-velRange, velRange);
                Matrix rot = Matrix.CreateFromYawPitchRoll(offset.X, offset.Y, offset.Z);
                offset = Vector3.Transform(velocity, rot);
                meshUpdateVelocityModule.Velocity = offset;
            }
        }

        /// <summary>
        /// Attaches the dynamic-target module matching info.dynamicTargetType. ENone has no case,
        /// so nothing is attached.
        /// </summary>
        private void addDynamicTargetModule(SmallShipInfo info, ModuleObject ship)
        {
            switch (info.dynamicTargetType)
            {
                case SmallShipInfo.EDynamicTargetType.EStandard:
                {
                    new DynamicTargetModule(ship);
                }
                break;

                case SmallShipInfo.EDynamicTargetType.EAlien:
                {
                    new AlienShipDynamicTargetModule(ship);
                }
                break;

                case SmallShipInfo.EDynamicTargetType.EMilitary:
                {
                    new MilitaryShipDynamicTargetModule(ship);
                }
                break;

                case SmallShipInfo.EDynamicTargetType.ERogueMilitary:
                {
                    new RogueMilitaryShipDynamicTargetModule(ship);
                }
                break;

                case SmallShipInfo.EDynamicTargetType.EEscort:
                {
                    new EscortDynamicTargetModule(ship);
                }
                break;
            }
        }

        /// <summary>
        /// Every branch except the default gives the pick-target module a range of 40 and the
        /// ship's rating. The default, reached by ENone, attaches a civilian module with neither,
        /// so a non-null module is returned in every case.
        /// </summary>
        private PickTargetModule addPickTargetModule(SmallShipInfo info, float rating, ModuleObject ship, StateMachineModule stateMachine)
        {
            PickTargetModule pickTargetModule = null;
            switch (info.pickTargetType)
            {
                case SmallShipInfo.EPickTargetType.EAlien:
                {
                    pickTargetModule = new AlienPickTargetModule(ship, 40.0f, rating, PickTargetModule.EType.eAlien, stateMachine);
                }
                break;

                case SmallShipInfo.EPickTargetType.EMilitary:
                {
                    pickTargetModule = new MilitaryPickTargetModule(ship, 40.0f, rating, PickTargetModule.EType.eMilitary, stateMachine);
                }
                break;

                case SmallShipInfo.EPickTargetType.ERogueMilitary:
                {
                    pickTargetModule = new MilitaryPickTargetModule(ship, 40.0f, rating, PickTargetModule.EType.eRogueMilitary, stateMachine);
                }
                break;

                case SmallShipInfo.EPickTargetType.EDragon:
                {
                    pickTargetModule = new DragonPickTargetModule(ship, 40.0f, rating, PickTargetModule.EType.eDragon, stateMachine);
                }
                break;

                case SmallShipInfo.EPickTargetType.EPirate:
                {
                    PickTargetModule.EType type = PickTargetModule.EType.ePirate;
                    pickTargetModule = new PiratePickTargetModule(ship, 40.0f, rating, type, stateMachine);
                  
                }
                break;

                default:
                {
                    pickTargetModule = new CivilianPickTargetModule(ship);
                }
                break;
            }

            return pickTargetModule;
        }

        /// <summary>
        /// A null mount list counts as zero weapons.
        /// </summary>
        private int getWeaponListCount(List<Vector3> list)
        {
            if (list != null)
            {
                return list.Count;
            }
            return 0;
        }

        /// <summary>
        /// Sizes the weapon list to the number of possible weapons. For example, two standard
        /// lasers, one anti-missile laser and an allowed mine layer give a capacity of 4. When the
        /// total is zero it returns null instead of an empty list.
        /// </summary>
        private List<AutoFireWeaponModule> allocateWeapons(SmallShipInfo info, int antiMissileLasers)
        {
            int mineLayersCount = 0;
            if (info.allowMineLayer)
            {
                mineLayersCount = 1;
            }

            int listSize = getWeaponListCount(info.standardLaserOffsets) +
                getWeaponListCount(info.turretLaserOffsets) + antiMissileLasers + getWeaponListCount(info.alienMissileOffsets) +
                getWeaponListCount(info.alienLaserOffsets) + mineLayersCount;
            if (listSize > 0)
            {
                return new List<AutoFireWeaponModule>(listSize);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Each alien missile mount gets its own auto-fire module with a 0.9 firing angle and a
        /// range of 0 to 60, and is appended to weapons for the state machine to drive.
        /// </summary>
        private void addAlienMissileLaunchers(ModuleObject module, SmallShipInfo info, List<AutoFireWeaponModule> weapons)
        {
            if (info.alienMissileOffsets != null)
            {
                foreach (Vector3 offset in info.alienMissileOffsets)
                {
                    AutoFireWeaponModule autoFireWeaponModule;
                    autoFireWeaponModule = new AutoFireWeaponModule(module);
                    autoFireWeaponModule.Weapon = new AlienMissileLauncher(module, 0.0f);
                    autoFireWeaponModule.FiringAngle = 0.9f;
                    autoFireWeaponModule.Offset = offset;
                    autoFireWeaponModule.Ranges = new Vector2(0.0f, 60.0f);
                    weapons.Add(autoFireWeaponModule);
                }
            }
        }

        /// <summary>
        /// Builds a slowly spinning large alien ship. Its health is used unscaled, because the
        /// equipment multiplier applies only in createSmallShip. It always carries a bounty module,
        /// and its missile launchers fire only in the "attacked" state, which returns to "idle".
        /// </summary>
        private ModuleObject createBigShip(SmallShipInfo info)
        {
            ModuleObject module = new ModuleObject();
            module.World = info.world;

            MeshesModule meshesModule = new MeshesModule(module);
            int index = meshesModule.addMesh(info.template.mesh);
            meshesModule.setScale(index, Vector3.One * info.template.scale);
            meshesModule.setUseBasicEffect(0, false);
            meshesModule.setDiffuseColor(0, Vector3.One * 0.1f);

            MeshUpdateModule meshUpdateModule = new MeshUpdateModule(module, meshesModule, 0, 0);
            meshUpdateModule.Rotation = new Vector3(0.0f, 0.2f, 0.0f);

            StateMachineModule stateMachineModule = new StateMachineModule(module);

            RadarModule radarModule = new RadarModule(module, info.radarColor);

            ShipLauncher shipLauncher = new AlienShipLauncher(module);
            HullModule hullModule = new MotherShipHullModule(module, info.health, shipLauncher);
            hullModule.Health = info.health;

            BountyModule bountyModule = null;
            bountyModule = new BountyModule(module);
            hullModule.DeathModules.Add(bountyModule);

            ShipGeometryModule geometryModule = new ShipGeometryModule(module, info.template.scale * 0.5f, hullModule);
            geometryModule.Static = true;

            new WeaponTargetModule(module, geometryModule, hullModule);
            new GatherTargetsTargetModule(module);
            new AlienPickTargetModule(module, 40.0f, 0.5f, PickTargetModule.EType.eAlien, stateMachineModule);

            BounceCollisionModule bounceCollisionModule = new DistanceRelativeBounceCollisionModule(module,
                BounceCollisionModule.ECollisionType.eBigShip, geometryModule, hullModule, 10.0f);
            bounceCollisionModule.Damage = 50;

            new CollisionModuleTarget(module, geometryModule);

            List<AutoFireWeaponModule> weapons = new List<AutoFireWeaponModule>(2);
            addAlienMissileLaunchers(module, info, weapons);

            stateMachineModule.AddState(new Idle("idle", "", ""));
            stateMachineModule.AddState(new FireWeapons("attacked", "idle", "idle", weapons));
            stateMachineModule.setState("idle");

            module.Init();

            return module;
        }

        /// <summary>
        /// Turns a SmallShipInfo into a finished ship. The hull, geometry, targeting, radar, death
        /// effects, engines and weapons are attached in that order, then the state graph is built
        /// and Init is called. The weapon modules are collected into a list that the DogFight state
        /// receives.
        /// </summary>
        private ModuleObject createSmallShip(SmallShipInfo info)
        {
            float equipmentMultiplier = getEquipmentMultiplier();

            // Enemy health scales with the player's equipment: a base of 100 with a multiplier of
            // 1.32 becomes 132.
            info.health = (int)(info.health * equipmentMultiplier);

            // A zero rating falls back to the progression-dependent level. Every later roll and
            // scaling in this method uses the local value, not info.rating.
            float rating = info.rating;
            if (rating == 0.0f)
            {
                rating = PersistentData.instance.GetProgressionDependantLevel();
            }

            ModuleObject module = new ModuleObject();
            module.World = info.world;

            MeshesModule meshesModule = new MeshesModule(module);
            int index = meshesModule.addMesh(info.template.mesh);
            meshesModule.setScale(index, Vector3.One * info.template.scale);
            StateMachineModule stateMachineModule = new StateMachineModule(module);
            // lastMadeObject.stateMachine is written here and lastMadeObject.hull a few lines
            // below, so both point at this ship when the method returns.
            lastMadeObject.stateMachine = stateMachineModule;

            if (info.groupType == SmallShipInfo.EGroupType.EMilitary)
            {
                new MilitaryLocalGroupModule(module, stateMachineModule);
                if (Universe.instance.getCurrentSystemInCurrentCluster().status == Types.EStatus.EWar)
                {
                    new AutoTurretTargetModule(module, AutoTurretTargetModule.EType.eShip);
                }
            }
            else if (info.groupType == SmallShipInfo.EGroupType.EPrivate)
            {
                new PrivateLocalGroupModule(module, stateMachineModule);
            }

            SmallShipHullModule hullModule = null;
            // Escorts get an EscortHullModule. Every other ship gets a standard hull that drives a
            // mesh wobble.
            if (info.escort)
            {
                hullModule = new EscortHullModule(module, info.health, stateMachineModule);
            }
            else
            {
                MeshWobbleModule meshWobbleModule = new MeshWobbleModule(module,
                    meshesModule, 0, 0);
                hullModule = new SmallShipHullModule(module, info.health, stateMachineModule, meshWobbleModule);
            }
            hullModule.CollisionResponse = info.collisionResponse;
            hullModule.Health = info.health;
            // Experience rises with rating: 2 + (int)(rating × 10), so 0.55 gives 7.
            hullModule.Experience = 2 + (int)(rating * 10.0f);
            lastMadeObject.hull = hullModule;

            // A shield needs progression above 0.2, a ship type that allows shields, and a Rand
            // draw below rating. Higher ratings get stronger shields with lower regen values: a
            // rating of 0.5 gives a maximum of 350 and a regen of 9.
            if (PersistentData.instance.GetProgressionPercentage() > 0.2f &&
                info.allowShield &&
                (Rand.instance.Float() < rating))
            {
                MeshesModule shieldMesh = new MeshesModule(module);
                shieldMesh.addMesh("shield");
                shieldMesh.setScale(index, Vector3.One * info.template.shieldScale);
                shieldMesh.setOneBlend(0, true);
                shieldMesh.setLit(0, false);
                
                float regen = (10.0f - (2.0f * rating));
                float maxStrength = 100.0f + 500.0f * rating;
                hullModule.Shield = new ShieldMeshModule(module, maxStrength, regen, shieldMesh);
            }

            // The geometry module is shared by the weapon-target, bounce-collision and
            // collision-target modules, and its size comes from the template.
            ShipGeometryModule geometryModule = new ShipGeometryModule(module, info.template.geometrySize, hullModule);
            new WeaponTargetModule(module, geometryModule, hullModule);
            new GatherTargetsTargetModule(module);
            new DistanceRelativeBounceCollisionModule(module, BounceCollisionModule.ECollisionType.eSmallShip,
                geometryModule, hullModule, 10.0f);
            new CollisionModuleTarget(module, geometryModule);
            addDynamicTargetModule(info, module);
            PickTargetModule pickTarget = addPickTargetModule(info, rating, module, stateMachineModule);
            // A formation follower's own target picking is switched off; FollowGroupLeader
            // receives the module instead.
            if (info.groupInfo != null)
            {
                pickTarget.Active = false;
            }

            // Radar is chosen in priority order. An infiltration target gets a red blip with
            // priority 5 and a bounty on death. A dragon gets a DragonRadarModule with priority 5.
            // Only otherwise does the bounty roll or the plain radar below apply.
            bool createRadar = true;
            if (info.isInfiltrationTarget)
            {
                BountyModule bountyModule = null;
                bountyModule = new BountyModule(module);
                hullModule.DeathModules.Add(bountyModule);
                RadarModule rm = new RadarModule(module, Color.Red);
                rm.Priority = 5;
                createRadar = false;
            }
            else if (info.pickTargetType == SmallShipInfo.EPickTargetType.EDragon)
            {
                DragonRadarModule rm = new DragonRadarModule(module, info.radarColor);
                rm.Priority = 5;
                rm.StateMachine = stateMachineModule;
                createRadar = false;
            }

            if (createRadar == true)
            {
                if (info.bountyPercentage != 0.0f)
                {
                    // A draw below bountyPercentage creates a bounty from rating, status and
                    // template. It also replaces the plain radar with a BountyRadarModule of
                    // priority 3.
                    float bountyChance = LocalRand.rand.Float();
                    if (bountyChance < info.bountyPercentage)
                    {
                        BountyTemplate bountyTemplate = BountyTemplate.Create(rating, info.bountyStatus, info.template);
                        createRadar = false;
                        BountyModule bountyModule = null;
                        bountyModule = new BountyModule(module);
                        bountyModule.Template = bountyTemplate;
                        hullModule.DeathModules.Add(bountyModule);
                        BountyRadarModule rm = new BountyRadarModule(module, info.radarColor);
                        rm.Priority = 3;
                    }
                }

                if (createRadar)
                {
                    RadarModule rm = new RadarModule(module, info.radarColor);
                    rm.StateMachine = stateMachineModule;
                    // Escorts get a tinted blip with priority 5. A non-zero radarPriority set by
                    // the creator then overrides any priority.
                    if (info.escort)
                    {
                        rm.TintColor = info.radarColor;
                        rm.Priority = 5;
                    }
                    if (info.radarPriority != 0)
                    {
                        rm.Priority = info.radarPriority;
                    }
                }
            }

            // On hull death, the debris module runs using the ship's velocity module.
            VelocityModule velocityModule = new VelocityModule(module);
            DebrisModule debrisModule = new DebrisModule(module, velocityModule);
            hullModule.DeathModules.Add(debrisModule);

            // Each engine mount gets a glowing particle in the template's engine colour and a
            // trail. The trail fades from half of that colour to half-intensity white.
            if (info.template.engineOffsets != null)
            {
                foreach (Vector3 offset in info.template.engineOffsets)
                {
                    Particles.Particle particle = new Particles.Particle();
                    particle.lifetime = 1000.0f;
                    particle.timeout = -1.0f;
                    particle.startColor = info.template.engineColor;
                    particle.endColor = info.template.engineColor;
                    particle.size = 0.25f;
                    Particles.instance.AddParticle(particle, "missileexhaust");
                    new ParticleTrackerModule(module, offset, particle);

                    Vector3 col0 = info.template.engineColor.ToVector3() * 0.5f;
                    Vector3 col1 = Color.White.ToVector3() * 0.5f;
                    // trail
                    TrailModule trailModule = new TrailModule(module);
                    trailModule.Offset = offset;
                    trailModule.Texture = "trail";
                    trailModule.Info.startColor = new Color(col0);
                    trailModule.Info.endColor = new Color(col1);
                    trailModule.Info.radius = info.template.trailRadius;
                    trailModule.Info.length = 40;
                }
            }

            // The anti-missile chance rises with rating. With rating 0.6 the ship needs Float() ×
            // 0.8 < 0.4, that is a draw below 0.5. At a rating of 0.2 or less the ship never gets
            // one.
            int antiMissileLasers = 0;
            if (info.allowAntiMissileLaser && rating > 0.2f && (LocalRand.rand.Float() * 0.8f) < (rating - 0.2f))
            {
                antiMissileLasers = 1;
            }

            List<AutoFireWeaponModule> weapons = allocateWeapons(info, antiMissileLasers);

            new GatherTargetsModule(module);
            float i;

            if (info.standardLaserOffsets != null)
            {
                bool doDoubleShot = false;
                // Double shots apply only to ships with at most two standard lasers, with a chance
                // of rating × 0.5, so a rating of 0.8 gives about 40%. Every laser of the ship
                // shares the result.
                if (info.standardLaserOffsets.Count <= 2)
                {
                    doDoubleShot = (LocalRand.rand.Float() < (rating * 0.5f));
                }

                i = 1.0f;
                foreach (Vector3 offset in info.standardLaserOffsets)
                {
                    // The firing delay shrinks with rating and grows slightly for each later
                    // mount. At rating 0.5 the first laser gets (1, 1) and the second (1.1, 1.1);
                    // at a rating of 1 every delay is 0.
                    Vector2 delay = Vector2.One * i * (2.0f * (1.0f - rating));

                    AutoFireWeaponModule autoFireWeaponModule;
                    autoFireWeaponModule = new AutoFireWeaponModule(module);
                    autoFireWeaponModule.Weapon = new Laser(info.weaponTemplate,
                        module, Color.White, 0.2f, false, doDoubleShot);
                    autoFireWeaponModule.Ranges = new Vector2(0.0f, 40.0f);
                    autoFireWeaponModule.Offset = offset;
                    autoFireWeaponModule.RandomDelay = delay;
                    autoFireWeaponModule.FiringAngle = 0.93f;
                    weapons.Add(autoFireWeaponModule);
                    i += 0.1f;
                }
            }

            // The anti-missile laser is driven by its own AntiMissileAutoTurretModule rather than
            // the weapons list. It fires from 1.5 to 40 with a -1 firing angle and no random miss.
            if (antiMissileLasers > 0)
            {
                Vector3 offset = Vector3.Zero;
                AutoFireWeaponModule autoFireWeaponModule = new AutoFireWeaponModule(module);
                autoFireWeaponModule.Weapon = new AntiMissileLaser(WeaponTemplate.AntiMissileLaserTemplate, module, Color.LightBlue);
                autoFireWeaponModule.Offset = offset;
                autoFireWeaponModule.Ranges = new Vector2(1.5f, 40.0f);
                autoFireWeaponModule.FiringAngle = -1.0f;
                autoFireWeaponModule.RandomMiss = 0.0f;
                new AntiMissileAutoTurretModule(module, autoFireWeaponModule);
            }

            // Each turret laser gets its own AntiShipAutoTurretModule tied to the ship's state
            // machine, so turret lasers are not added to the DogFight weapons list.
            if (info.turretLaserOffsets != null)
            {
                foreach (Vector3 offset in info.turretLaserOffsets)
                {
                    AutoFireWeaponModule autoFireWeaponModule = new AutoFireWeaponModule(module);
                    autoFireWeaponModule.Weapon = new Laser(WeaponTemplate.NeedleLaserTemplate,
                        module, Color.Yellow, 0.01f, false, false);
                    autoFireWeaponModule.Offset = offset;
                    autoFireWeaponModule.Ranges = new Vector2(2.0f, 40.0f);
                    autoFireWeaponModule.FiringAngle = -1.0f;
                    new AntiShipAutoTurretModule(module, autoFireWeaponModule, stateMachineModule);
                }
            }

            // Where mine layers are allowed, 25% of ships get one facing backward. Its delay is (1
            // + 4 × (1 − rating), twice that), so a rating of 0.5 gives (3, 6).
            if (info.allowMineLayer)
            {
                float chance = 0.25f;
                if (chance > LocalRand.rand.Float())
                {
                    Vector2 delay = new Vector2(1.0f + (4.0f * (1.0f - rating)), 0.0f);
                    delay.Y = delay.X * 2;
                    AutoFireWeaponModule autoFireWeaponModule;
                    autoFireWeaponModule = new AutoFireWeaponModule(module);
                    autoFireWeaponModule.Facing = Vector3.Backward;
                    autoFireWeaponModule.Weapon = new MineLayer(WeaponTemplate.MineLayerTemplate);
                    autoFireWeaponModule.Ranges = new Vector2(2.0f, 10.0f);
                    autoFireWeaponModule.FiringAngle = 0.7f;
                    autoFireWeaponModule.RandomDelay = delay;
                    weapons.Add(autoFireWeaponModule);
                }
            }

            addAlienMissileLaunchers(module, info, weapons);

            if (info.alienLaserOffsets != null)
            {
                // All alien lasers share one delay of 2 × (1 − rating), so a rating of 0.75 gives
                // 0.5 on both axes. They never double-shot.
                Vector2 delay = Vector2.One * (2.0f * (1.0f - rating));
                bool doDoubleShot = false;
                foreach (Vector3 offset in info.alienLaserOffsets)
                {
                    AutoFireWeaponModule autoFireWeaponModule;
                    autoFireWeaponModule = new AutoFireWeaponModule(module);
                    autoFireWeaponModule.Weapon = new Laser(WeaponTemplate.AlienLaserTemplate,
                        module, Color.White, 0.2f, false, doDoubleShot);
                    autoFireWeaponModule.FiringAngle = 0.97f;
                    autoFireWeaponModule.Offset = offset;
                    autoFireWeaponModule.Ranges = new Vector2(0.0f, 60.0f);
                    autoFireWeaponModule.RandomDelay = delay;
                    weapons.Add(autoFireWeaponModule);
                }
            }

            // Escorts get only an EscortMove state. Every other ship gets a graph of follow, fly,
            // outOfBounds, attacked and randDest states whose extra string arguments name other
            // states in the graph. outOfBounds uses a limit of 700 from the origin.
            if (info.escort)
            {
                stateMachineModule.AddState(new EscortMove("fly", "", "", info.normalFlightInfo.speed));
                stateMachineModule.setState("fly");
            }
            else
            {
                if (info.groupInfo != null)
                {
                    stateMachineModule.AddState(new FollowGroupLeader("follow", "attacked", "", info.normalFlightInfo.speed, info.groupInfo, pickTarget));
                }
                stateMachineModule.AddState(new FollowRandomCurve("fly", "outOfBounds", "",
                    info.normalFlightInfo.speed, info.normalFlightInfo.turnSpeed, new Vector2(5.0f, 20.0f)));
                stateMachineModule.AddState(new DistanceFromZeroBlind("outOfBounds", "randDest", "fly", 700.0f));
                // Fighting speed and turn rate are half their base plus base × rating. For a
                // military ship at rating 0.5 that is 2.5 + 2.5 = 5 and 1 + 1 = 2.
                float speed = (info.fightingFlightInfo.speed * 0.5f);
                speed += info.fightingFlightInfo.speed * rating;
                float turn = info.fightingFlightInfo.turnSpeed * 0.5f;
                turn += info.fightingFlightInfo.turnSpeed * rating;
                DogFight dogFight = new DogFight("attacked", "outOfBounds", "outOfBounds",
                    weapons, speed, turn);
                dogFight.PickTargetModule = pickTarget;
                stateMachineModule.AddState(dogFight);
                stateMachineModule.AddState(new OrientToZero("randDest", "fly", ""));
                // The starting state is chosen in order: "attacked" with the given target, then
                // the "idle" warp-in when warpInTime is non-zero, then "follow" for a formation
                // follower, and otherwise "fly".
                if (info.target >= 0)
                {
                    stateMachineModule.Data.target = info.target;
                    stateMachineModule.setState("attacked");
                }
                else if (info.warpInTime != 0.0f)
                {
                    stateMachineModule.AddState(new TimedFlyForwards("idle", "fly", "",
                    info.warpInTime + 0.1f, info.normalFlightInfo.speed));
                    stateMachineModule.setState("idle");
                }
                else if (info.groupInfo != null)
                {
                    stateMachineModule.setState("follow");
                }
                else
                {
                    stateMachineModule.setState("fly");
                }
            }

            // A non-zero warpInTime also plays the warp-in on the mesh, tied to the hull.
            if (info.warpInTime != 0.0f)
            {
                WarpMeshModule warpMeshModule = new WarpMeshModule(module, hullModule);
                warpMeshModule.WarpIn(info.warpInTime);
            }

            module.Init();

            return module;
        }

        /// <summary>
        /// Spawns the small-ship explosion on a fresh object that keeps moving at the given
        /// velocity and removes itself after 4.
        /// </summary>
        public void CreateSmallShipDebris(Matrix world, Vector3 velocity)
        {
            ModuleObject debris = new ModuleObject();
            debris.World = world;
            Explosions.instance.SmallShipDeath(debris, velocity);

            StraightVelocity straightVelocity = new StraightVelocity(debris);
            straightVelocity.Velocity = velocity;

            new TimedRemovalModule(debris, 4.0f);

            debris.Init();
        }

        /// <summary>
        /// Mother ships go through createBigShip, so their 300 health is not scaled by equipment.
        /// They launch from a single alien missile mount.
        /// </summary>
        public ModuleObject CreateAlienMotherShip(Matrix world)
        {
            SmallShipInfo shipInfo = new SmallShipInfo();
            shipInfo.health = 300;
            shipInfo.alienMissileOffsets = new List<Vector3>(1);
            shipInfo.alienMissileOffsets.Add(new Vector3(0.0f, 0.0f, -0.5f));
            shipInfo.radarColor = Color.Red;
            shipInfo.world = world;
            shipInfo.template = ShipTemplate.GetAlienMotherShipTemplate();

            return createBigShip(shipInfo);
        }

        /// <summary>
        /// Alien fighters gain a laser once progression passes 0.5, and they never get shields or
        /// anti-missile lasers. radarVisible chooses a red blip with priority 4 or a grey one.
        /// </summary>
        public ModuleObject CreateAlienSmallShip(Matrix world, int target, bool radarVisible, float warpInTime)
        {
            float progression = PersistentData.instance.GetProgressionPercentage();
            SmallShipInfo shipInfo = new SmallShipInfo();
            shipInfo.health = 100;
            shipInfo.alienMissileOffsets = new List<Vector3>(1);
            shipInfo.alienMissileOffsets.Add(new Vector3(0.0f, 0.0f, -0.5f));
            if (progression > 0.5f)
            {
                shipInfo.alienLaserOffsets = new List<Vector3>(1);
                shipInfo.alienLaserOffsets.Add(new Vector3(0.0f, 0.0f, -0.25f));
            }
            shipInfo.normalFlightInfo.speed = 3.0f;
            shipInfo.normalFlightInfo.turnSpeed = 0.2f;
            shipInfo.fightingFlightInfo.speed = 4.0f;
            shipInfo.fightingFlightInfo.turnSpeed = 2.5f;
            shipInfo.pickTargetType = SmallShipInfo.EPickTargetType.EAlien;
            shipInfo.dynamicTargetType = SmallShipInfo.EDynamicTargetType.EAlien;
            shipInfo.template = ShipTemplate.GetAlienTemplate();
            shipInfo.allowShield = false;
            shipInfo.allowAntiMissileLaser = false;

            if (radarVisible)
            {
                shipInfo.radarColor = Color.Red;
                shipInfo.radarPriority = 4;
            }
            else
            {
                shipInfo.radarColor = Color.Gray;
            }

            shipInfo.target = target;
            shipInfo.warpInTime = warpInTime;
            shipInfo.world = world;

            return createSmallShip(shipInfo);
        }

        /// <summary>
        /// Takes a random entry out of targets, so the same object is not returned twice from one
        /// list. An empty list returns null.
        /// </summary>
        private ModuleObject getTarget(List<ModuleObject> targets)
        {
            if (targets.Count > 0)
            {
                int index = Rand.instance.Int(0, targets.Count - 1);
                ModuleObject module = targets[index];
                targets.RemoveAt(index);
                return module;
            }

            return null;
        }

        /// <summary>
        /// Creates a random ship at a random spot within ±200 on each axis. An alien fighter is
        /// placed 40 units along +Z from it, with the random ship as its target and a visible red
        /// blip.
        /// </summary>
        public ModuleObject CreateAlienEncounter(List<ModuleObject> targets)
        {
            RandomShipInfo randomShipInfo = new RandomShipInfo();
            randomShipInfo.world = Matrix.CreateTranslation(Rand.instance.Vector3(-200.0f, 200.0f));
            ModuleObject randomTarget = CreateRandomShip(randomShipInfo);

            Matrix alienWorld = Matrix.CreateTranslation(randomTarget.World.Translation + new Vector3(0, 0, 40));
            ModuleObject encounter = CreateAlienSmallShip(alienWorld, randomTarget.Id, true, 0.0f);
            return encounter;
        }

        /// <summary>
        /// The pirate is placed 40 units from its victim in a random direction. The offset (0, 0,
        /// 40) is turned by a random yaw, pitch and roll in ±1 radians, which keeps its length, and
        /// is then added to the victim's position. Marking pirateTarget keeps the victim at full
        /// base health.
        /// </summary>
        public ModuleObject CreatePirateEncounter(List<ModuleObject> targets)
        {
            RandomShipInfo randomShipInfo = new RandomShipInfo();
            randomShipInfo.world = Matrix.CreateTranslation(Rand.instance.Vector3(-200.0f, 200.0f));
            randomShipInfo.pirateTarget = true;
            ModuleObject randomTarget = CreateRandomShip(randomShipInfo);
            
            Matrix pirateWorld = Matrix.CreateTranslation(new Vector3(0.0f, 0.0f, 40f));
            Vector3 angle = Rand.instance.Vector3(-1.0f, 1.0f);
            pirateWorld *= Matrix.CreateFromYawPitchRoll(angle.X, angle.Y, angle.Z);
            pirateWorld.Translation = pirateWorld.Translation + randomTarget.World.Translation;
            ModuleObject pirate = CreatePirateShip(pirateWorld, randomTarget.Id, 0.0f, 0.0f, false, null);
            return pirate;
        }

        /// <summary>
        /// Builds a static dock with a rotating mesh part, a docking point in front of it, and a
        /// white triangle radar blip with priority 10. It has a collision sphere of 0.9, treated as
        /// an asteroid, and four fading exhaust glows.
        /// </summary>
        public void CreateDock(Vector3 position)
        {
            Vector3 scale = Vector3.One;
            
            ModuleObject dock = new ModuleObject();
            dock.World = Matrix.CreateTranslation(position);
            MeshesModule meshesModule = new MeshesModule(dock);
            int index = meshesModule.addMesh("dock02");
            meshesModule.setScale(index, scale);
            meshesModule.setDiffuseColor(index, Vector3.One * 0.5f);
            MeshUpdateModule meshUpdateModule; 

            meshUpdateModule = new MeshUpdateModule(dock, meshesModule, 0, 2);
            meshUpdateModule.Rotation = new Vector3(0.0f, 0.4f, 0.0f);

            // At scale 1 the docking point sits at (0, 0, -1.1) and the second argument is 0.4;
            // both scale with scale.X.
            DockModule dockModule = new DockModule(dock, new Vector3(0.0f, 0.0f, -1.1f * scale.X), 0.4f * scale.X);
            RadarModule radarModule = new RadarModule(dock, Color.White);
            radarModule.Texture = "triblip";
            radarModule.Priority = 10;
            GeometryModule geometryModule = new GeometryModule(dock, 0.9f * scale.X);
            geometryModule.Static = true;
            BounceCollisionModule bounceCollisionModule = new BounceCollisionModule(dock, BounceCollisionModule.ECollisionType.eAsteroid, geometryModule, null);

            // Exhaust particles

            Vector3[] offsets = new Vector3[4];
            offsets[0] = new Vector3(0.0f, 2.3f, 0.0f);
            offsets[1] = new Vector3(0.0f, -2.4f, 0.0f);
            offsets[2] = new Vector3(0.0f, -2.2f, -0.1f);
            offsets[3] = new Vector3(0.1f, -2.0f, 0.0f);

            Color[] cols = new Color[4];
            cols[0] = Color.Orange;
            cols[1] = Color.Red;
            cols[2] = Color.DarkOrange;
            cols[3] = Color.Orange;

            // Each exhaust glow gets its own colour and time from these parallel arrays through
            // SetInfo, indexed by i in the order of the offsets.
            float[] times = new float[4] { 2.1f, 2.6f, 3.2f, 4.0f };

            int i = 0;
            foreach (Vector3 offset in offsets)
            {
                Particles.Particle particle = new Particles.Particle();
                particle.lifetime = 1000.0f;
                particle.timeout = -1.0f;
                particle.startColor = Color.Orange;
                particle.endColor = Color.Orange;
                particle.size = 0.25f;
                Particles.instance.AddParticle(particle, "missileexhaust");
                FadingParticleTrackerModule particleTrackerModule = new FadingParticleTrackerModule(dock, offset * scale, particle);
                particleTrackerModule.SetInfo(Color.Black, cols[i], times[i], 0.0f);
                i++;
            }

            dock.Init();
        }
        /// <summary>
        /// Places a warp portal near the main ship. With no drive upgrades it appears within ±40 of
        /// the ship at a random orientation. With one or more upgrades it faces the ship; with
        /// exactly two it sits 20 units ahead along the ship's -Z.
        /// </summary>
        public ModuleObject CreatePortal(bool cluster)
        {
            int numberOfUs = PersistentData.instance.GetNumberOf(GenericDockItem.EDockItemType.EPortalDriveUpgrade);

            Vector3 rotSpeed = Rand.instance.Vector3(-0.15f, 0.15f);

            // Before the first and second warp hints have been shown, the count is forced to 2 so
            // the portal appears in front of the ship. Before the first hint it also barely
            // rotates, with a spin range of ±0.01.
            if (!PersistentData.instance.DoneHint(PersistentData.EHint.EFirstWarp))
            {
                numberOfUs = 2;
                rotSpeed = Rand.instance.Vector3(-0.01f, 0.01f);
            }
            else if (!PersistentData.instance.DoneHint(PersistentData.EHint.ESecondWarp))
            {
                numberOfUs = 2;
            }

            Matrix start = Matrix.Identity;
            Vector3 pos = Vector3.Zero;

            pos = MainShip.instance.World.Translation;
            pos += Rand.instance.Vector3(-40, 40);
            if (numberOfUs == 0)
            {
                start = Matrix.CreateTranslation(pos);
                Vector3 angle = Rand.instance.Vector3(-2.0f, 2.0f);
                start = Matrix.CreateFromYawPitchRoll(angle.X, angle.Y, angle.Z) * start;
            }
            else
            {
                if (numberOfUs == 2)
                {
                    pos = Vector3.Transform(new Vector3(0.0f, 0.0f, -20.0f), MainShip.instance.World);
                }
                // CreateLookAt builds a view matrix, and inverting it gives a world transform at
                // pos whose forward points at the ship.
                start = Matrix.CreateLookAt(pos, MainShip.instance.World.Translation, MainShip.instance.World.Up);
                start = Matrix.Invert(start);
                start.Translation = pos;
            }

            Color colorToUse = Color.Green;
            // Cluster portals are orange, and both the portal and its radar blip use the same
            // colour.
            if (cluster)
            {
                colorToUse = Color.Orange;
            }

            Portal portal = new Portal(colorToUse, cluster);
            portal.World = start;
            portal.Init(rotSpeed.X, rotSpeed.Z);

            new RadarModule(portal, colorToUse);

            portal.Init();

            return portal;
        }

        /// <summary>
        /// Launches a homing missile that removes itself after 5. It carries an orange-red glow and
        /// a yellow trail, and its single state homes on targetId at the given speed and turn rate.
        /// </summary>
        public void CreateHomingMissile(Vector3 localOffset, Vector2 angle, float speed, float turnRate,
            ModuleObject owner, int targetId, Vector3 targetOffset)
        {
            float timeout = 5.0f;

            ModuleObject missile = new ModuleObject();
            // A random heading between angle.X and angle.Y about Y and a small -0.1 pitch are
            // applied before the owner's world. The translation comes after the owner's world, so
            // localOffset is added in world axes, not the owner's local axes.
            missile.World = Matrix.CreateRotationY(Rand.instance.Float(angle.X, angle.Y));
            missile.World *= Matrix.CreateRotationX(-0.1f);
            missile.World *= owner.World;
            missile.World *= Matrix.CreateTranslation(localOffset);

            new DamageCollisionModule(missile, HullModule.EDamageType.EWeapon, owner.Id);
            new TimedRemovalModule(missile, timeout);
            new AutoTurretTargetModule(missile, AutoTurretTargetModule.EType.eMissile);

            // Add particle
            Particles.Particle particle = new Particles.Particle();
            particle.position = missile.World.Translation;
            particle.lifetime = timeout;
            particle.timeout = timeout;
            particle.startColor = Color.OrangeRed;
            particle.endColor = Color.Black;
            particle.size = 0.25f;
            Particles.instance.AddParticle(particle, "missileexhaust");
            new ParticleTrackerModule(missile, Vector3.Zero, particle);

            // trail
            TrailModule trailModule = new TrailModule(missile);
            trailModule.Texture = "missiletrail";
            Vector3 col0 = Color.Yellow.ToVector3() * 0.5f;
            Vector3 col1 = Color.LightYellow.ToVector3() * 0.5f;
            trailModule.Info.startColor = new Color(col0);
            trailModule.Info.endColor = new Color(col1);
            trailModule.Info.radius = 0.025f;
            trailModule.Info.length = 20;

            StateMachineModule stateMachineModule = new StateMachineModule(missile);
            stateMachineModule.AddState(new HomeTowardsTarget("active", "", "", speed, turnRate, targetId, targetOffset, true));
            stateMachineModule.setState("active");

            missile.Init();
        }

        /// <summary>
        /// Drops a mine at the given world that spins only about Y and Z and removes itself after
        /// 10. It has a hull and targetable geometry, so weapons can shoot it down.
        /// </summary>
        public void CreateMine(Matrix world, ModuleObject owner)
        {
            ModuleObject mine = new ModuleObject();
            mine.World = world;

            float scale = 0.08f;
            MeshesModule meshesModule = new MeshesModule(mine);
            meshesModule.addMesh("mine");
            meshesModule.setScale(0, Vector3.One * scale);

            Vector3 rotationSpeed = Rand.instance.Vector3(-0.5f, 0.5f);
            rotationSpeed.X = 0;

            MeshUpdateModule meshUpdateModule = new MeshUpdateModule(mine, meshesModule, 0, 0);
            meshUpdateModule.Rotation = rotationSpeed;

            new MineDamageCollisionModule(mine, owner.Id);
            new TimedRemovalModule(mine, 10.0f);

            HullModule hullModule = new MineHullModule(mine);
            ShipGeometryModule geometryModule = new ShipGeometryModule(mine, scale, hullModule);
            geometryModule.Static = true;
            new WeaponTargetModule(mine, geometryModule, hullModule);
            new GatherMineTargetsTargetModule(mine);

            new AutoTurretTargetModule(mine, AutoTurretTargetModule.EType.eMine);

            mine.Init();
        }

        /// <summary>
        /// An alien missile lives for 3 and moves at speed 15. Its turn rate rises with rating as 5
        /// + rating × 10, so a rating of 0.5 gives 10.
        /// </summary>
        public void CreateAlienMissile(Matrix world, ModuleObject owner, int targetId, float rating)
        {
            float timeout = 3.0f;

            // Add particle
            Particles.Particle particle = new Particles.Particle();
            particle.position = world.Translation;
            particle.lifetime = timeout;
            particle.timeout = timeout;
            particle.rotateSpeed = 1.0f;
            particle.startColor = Color.LightGreen;
            particle.endColor = Color.Yellow;
            particle.size = 0.5f;
            Particles.instance.AddParticle(particle, "alienmissile");

            // Missile
            ModuleObject missile = new ModuleObject();
            missile.World = world;

            new DamageCollisionModule(missile, HullModule.EDamageType.EWeapon, owner.Id);
            new TimedRemovalModule(missile, timeout);
            new ParticleTrackerModule(missile, Vector3.Zero, particle);

            // Add particle system
            Particles.ParticleSystem ps = new Particles.ParticleSystem();
            ps.frequency = 0.05f;
            ps.particleLifetime = 0.75f;
            ps.startColor = Color.LightGreen;
            ps.endColor = Color.DarkGreen;
            ps.texture = "alienmissile";
            ps.lifetime = timeout;
            ps.size = new Vector2(0.25f, 0.25f);
            ps.velocity = 0.5f;
            ps.amount = 2;
            new ParticleTrackerModule(missile, Vector3.Zero, ps);

            StateMachineModule stateMachineModule = new StateMachineModule(missile);
            stateMachineModule.AddState(new HomeTowardsTarget("active", "", "", 15.0f, 5.0f + (rating * 10.0f), targetId));
            stateMachineModule.setState("active");

            missile.Init();
        }


        /// <summary>
        /// An anti-capital missile deals EAntiCapitalWeapon damage, lasts 10 and homes at speed 15
        /// with a turn rate of 8 toward the given offset on its target.
        /// </summary>
        public void CreateAntiCapitalMissile(Matrix world, ModuleObject owner, int targetId, Vector3 targetOffset)
        {
            float timeout = 10.0f;

            // Add particle
            Particles.Particle particle = new Particles.Particle();
            particle.position = world.Translation;
            particle.lifetime = timeout;
            particle.timeout = timeout;
            particle.rotateSpeed = 1.0f;
            particle.startColor = Color.Orange;
            particle.endColor = Color.Yellow;
            particle.size = 0.5f;
            Particles.instance.AddParticle(particle, "alienmissile");

            // Missile
            ModuleObject missile = new ModuleObject();
            missile.World = world;

            new DamageCollisionModule(missile, HullModule.EDamageType.EAntiCapitalWeapon, owner.Id);
            new TimedRemovalModule(missile, timeout);
            new ParticleTrackerModule(missile, Vector3.Zero, particle);

            // Add particle system
            Particles.ParticleSystem ps = new Particles.ParticleSystem();
            ps.frequency = 0.05f;
            ps.particleLifetime = 0.75f;
            ps.startColor = Color.Yellow;
            ps.endColor = Color.Orange;
            ps.texture = "alienmissile";
            ps.lifetime = timeout;
            ps.size = new Vector2(0.25f, 0.25f);
            ps.velocity = 0.5f;
            ps.amount = 2;
            new ParticleTrackerModule(missile, Vector3.Zero, ps);

            StateMachineModule stateMachineModule = new StateMachineModule(missile);
            stateMachineModule.AddState(new HomeTowardsTarget("active", "", "", 15.0f, 8.0f, targetId, targetOffset, false));
            stateMachineModule.setState("active");

            missile.Init();
        }

        /// <summary>
        /// Launches a projectile that flies straight along its facing at speed 15 for 3, with a
        /// yellow-to-red glow.
        /// </summary>
        public void CreateMilitaryCapitalShipMissileLauncher(Matrix world, ModuleObject owner, int targetId)
        {
            float timeout = 3.0f;

            // Add particle
            Particles.Particle particle = new Particles.Particle();
            particle.position = world.Translation;
            particle.lifetime = timeout;
            particle.timeout = timeout;
            particle.rotateSpeed = 1.0f;
            particle.startColor = Color.Yellow;
            particle.endColor = Color.Red;
            particle.size = 0.25f;
            Particles.instance.AddParticle(particle, "alienmissile");

            // Missile
            ModuleObject missile = new ModuleObject();
            missile.World = world;

            new DamageCollisionModule(missile, HullModule.EDamageType.EWeapon, owner.Id);
            new TimedRemovalModule(missile, timeout);
            new ParticleTrackerModule(missile, Vector3.Zero, particle);

            StateMachineModule stateMachineModule = new StateMachineModule(missile);
            stateMachineModule.AddState(new MoveStraightAlongFacing("active", "", "", 15.0f));
            stateMachineModule.setState("active");

            missile.Init();
        }
    }
}
