/*
 * Builds and runs the space scene for the current star system. Init settles which system and
 * cluster are current, initializes the cluster and graphics, and places the player at the dock or
 * at a random spot in open space. It then spawns scenery and local ships, chosen from the system's
 * status, stability and government, and adds one child objective scene. Each frame, Process
 * handles the back button, pending portal requests, trails, particles and camera shake. Render
 * applies shake and the look-back turn to the view and draws the scene through full-screen
 * effects. While thrusting, it also overlays the previous frame, shrunk and faded, to give a speed
 * trail.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using MyFramework;


namespace SpaceShooter
{
    public class SpaceScene : Scene
    {
        /// <summary>
        /// How the scene was entered. ENewGame and ESavedGame start docked; EPortal and EAmbush
        /// start in open space.
        /// </summary>
        public enum EInitType
        {
            ENewGame,
            ESavedGame,
            EPortal,
            EAmbush,
        }

        /// <summary>
        /// Set at the start of Init and cleared in Deinit, so it is null whenever no space scene is
        /// initialized.
        /// </summary>
        public static SpaceScene spaceScene;

        private ModuleObject portal;
        /// <summary>
        /// Filled only by createRandomShips, with pirate ships and single military ships. The list
        /// is handed to the invasion objective scenes, then cleared and dropped at the end of Init.
        /// </summary>
        private List<ModuleObject> potentialTargets;
        /// <summary>
        /// Texture, pixel array and sprite batch that hold a copy of the back buffer for the
        /// speed-trail overlay in Render.
        /// </summary>
        private Texture2D resolveTarget;
        private Color[] resolveData;
        private SpriteBatch resolveSprite;
        private WarData warData;

        private Trails trails = new Trails();
        private Particles particles = new Particles();
        private EInitType initType;

        private float angle = 0.0f;
        private bool docked;
        /// <summary>
        /// True once a back-buffer copy has been taken on an earlier thrusting frame. Render draws
        /// the copy only when this is set, so the first thrusting frame draws nothing stale.
        /// </summary>
        private bool doneResolve = false;

        Vector3 lp = new Vector3(0.0f, 10.0f, 0.0f);

        public SpaceScene(EInitType init)
        {
            initType = init;
            docked = initType == EInitType.ENewGame || initType == EInitType.ESavedGame;
        }

        /// <summary>
        /// Must run after the cluster is initialized, because the full-screen effects take the star
        /// size of the current system.
        /// </summary>
        protected void initGraphics()
        {
            trails.Init();
            particles.Init();
            createResolveTargets();

            FullScreenEffects.instance.init(Universe.instance.getCurrentSystemInCurrentCluster().starSize);
        }

        public WarData WarData
        {
            get { return warData; }
        }

        /// <summary>
        /// The texture and array are sized to the back buffer at creation, one Color per pixel. For
        /// example, 1280x720 gives 921,600 entries.
        /// </summary>
        protected void createResolveTargets()
        {
            PresentationParameters pp = Device.instance.GraphicsDevice.PresentationParameters;
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;

            resolveSprite = new SpriteBatch(Device.instance.GraphicsDevice);
            resolveTarget = new Texture2D(Device.instance.GraphicsDevice, width, height, false, format);
            resolveData = new Color[width * height];
        }

        /// <summary>
        /// The order matters. The current system and cluster are set first, then the cluster is
        /// initialized, then graphics. Objects are created next, and createLocalObjects must run
        /// before createSystemObjective, which reads potentialTargets.
        /// </summary>
        public override void Init(GraphicsDevice device)
        {
            spaceScene = this;

            base.Init(device);

            if (initType == EInitType.EPortal)
            {
                HintScene.Hint = HintScene.EHint.EWarped;
            }

            // must be done before we initialize the cluster
            PersistentData.instance.CurrentSystem = PersistentData.instance.SelectSystem;

            // A value of -1 means no cluster warp is pending. The selection is consumed here so it
            // applies only once.
            if (PersistentData.instance.ClusterWarpSelected >= 0)
            {
                PersistentData.instance.CurrentCluster = PersistentData.instance.ClusterWarpSelected;
                PersistentData.instance.ClusterWarpSelected = -1;
            }

            Universe.instance.initCurrentCluster(initType);

            // after we initialize the cluster, any changes to the statii have to propogate to the 
            // galaxy itself
            if (initType == EInitType.ESavedGame)
            {
                // Saved statuses are restored only after initCurrentCluster, so they are applied
                // on top of the freshly built cluster.
                PersistentData.instance.PostSerializeRestoreGalaxyStatii();
            }

            initGraphics();

            // activeScene points at this scene only while objects are being created, and is reset
            // to null at the end of Init. processPortals brackets CreatePortal the same way.
            Scene.activeScene = this;

            SpaceShipInputModule.Warp(1.0f, 2.0f);

            Matrix pos = Matrix.Identity;

            // The matrices are multiplied rotation first, then translation, so the ship sits at
            // (0, 0, 300) facing up to 0.5 radians off the default direction on each of two axes.
            if (!docked)
            {
                pos *= Matrix.CreateRotationX(Rand.instance.Float(-0.5f, 0.5f));
                pos *= Matrix.CreateRotationY(Rand.instance.Float(-0.5f, 0.5f));
                pos *= Matrix.CreateTranslation(0.0f, 0.0f, 300.0f);
            }

            ShipTemplate.init(PersistentData.instance.CurrentCluster);
            LocalObjectives.instance.initForLocalSystem(initType);

            // objects in the current scene
            ObjectFactory.instance.CreateCurrentSpaceBox();
            ObjectFactory.instance.CreateCurrentPlanet();
            ObjectFactory.instance.CreateSubPlanets();
            ObjectFactory.instance.CreateDock(Vector3.Zero);

            // The dock position is read only after CreateDock has run above. The starfield and the
            // ship then share that matrix.
            if (docked)
            {
                pos = DockModule.instance.GetDockPosition();
            }

            ObjectFactory.instance.CreateStarfield(pos);
            ObjectFactory.instance.CreateMainShip(pos);

            createLocalObjects();
            createSystemObjective(initType);

            LocalGoods.instance.initForLocalSystem();
            LocalGossip.instance.initForLocalSystem();
            LocalEquipment.instance.initForLocalSystem();

            // The objective scenes have already received the list, so this scene's own reference
            // is released.
            if (potentialTargets != null)
            {
                potentialTargets.Clear();
                potentialTargets = null;
            }

            Scene.activeScene = null;
        }

        /// <summary>
        /// Adds exactly one objective scene, chosen by the current system's status. Only the
        /// alien-attack and pirate-attack scenes get the potential target list, and any other
        /// status falls through to the normal objective.
        /// </summary>
        private void createSystemObjective(EInitType initType)
        {
            Universe.Galaxy localGalaxy = Universe.instance.getSystemInCurrentCluster(PersistentData.instance.CurrentSystem);

            if (localGalaxy.status == Types.EStatus.EAlienAttack)
            {
                AddScene(new AlienInvasionObjectiveScene(initType, potentialTargets), Device.instance.GraphicsDevice);
            }
            else if (localGalaxy.status == Types.EStatus.EPirateAttack)
            {
                AddScene(new PirateInvasionObjectiveScene(initType, potentialTargets), Device.instance.GraphicsDevice);
            }
            else if (localGalaxy.status == Types.EStatus.EOccupiedAlien)
            {
                AddScene(new AlienOccupiedObjectiveScene(initType), Device.instance.GraphicsDevice);
            }
            else if (localGalaxy.status == Types.EStatus.EOccupiedPirate)
            {
                AddScene(new PirateOccupiedObjectiveScene(initType), Device.instance.GraphicsDevice);
            }
            else if (localGalaxy.status == Types.EStatus.EWar)
            {
                AddScene(new AtWarObjectiveScene(initType), Device.instance.GraphicsDevice);
            }
            else
            {
                AddScene(new NormalObjectiveScene(initType), Device.instance.GraphicsDevice);
            }
        }

        /// <summary>
        /// The non-exit portal is created only in the system whose index equals
        /// ClusterPortalLocation.
        /// </summary>
        private void createClusterPortal(Universe.Galaxy localGalaxy)
        {
            if (localGalaxy.index == PersistentData.instance.ClusterPortalLocation)
            {
                ObjectFactory.instance.CreatePortal(true);
            }
        }

        /// <summary>
        /// The dragon appears only when the current cluster's dragon is still alive and this is the
        /// cluster's dragon system. It is placed at a random point in a 400-unit cube around the
        /// origin.
        /// </summary>
        private void createDragon(Universe.Galaxy localGalaxy)
        {
            if (!PersistentData.instance.DragonsKilled[PersistentData.instance.CurrentCluster])
            {
                int dragonIndex = Universe.instance.getCurrentCluster().DragonIndex;

                if (localGalaxy.index == dragonIndex)
                {
                    Vector3 pos = Rand.instance.Vector3(-200.0f, 200.0f);
                    Matrix mat = Matrix.CreateTranslation(pos);
                    ObjectFactory.instance.CreateDragon(mat);
                }
            }
        }

        private void createLocalObjects()
        {
            Universe.Galaxy localGalaxy = Universe.instance.getSystemInCurrentCluster(PersistentData.instance.CurrentSystem);

            createClusterPortal(localGalaxy);
            createDragon(localGalaxy);

            // Occupied systems get occupation ships and warring systems get war ships. All other
            // statuses, including the attack statuses, go through createRandomShips, which is the
            // only path that fills potentialTargets.
            if (localGalaxy.status == Types.EStatus.EOccupiedAlien || localGalaxy.status == Types.EStatus.EOccupiedPirate)
            {
                createOccupationShips(localGalaxy.status);
            }
            else if (localGalaxy.status == Types.EStatus.EWar)
            {
                createWarShips();
            }
            else
            {
                createRandomShips();
            }

            LocalObjectives.instance.createObjectsForLocalSystem();
        }

        /// <summary>
        /// Spawns 10 ships of the occupier, each at a random point within 200 units per axis of the
        /// origin.
        /// </summary>
        private void createOccupationShips(Types.EStatus status)
        {
            for (int i = 0; i < 10; i++)
            {
                if (status == Types.EStatus.EOccupiedAlien)
                {
                    Vector3 pos = Rand.instance.Vector3(-200.0f, 200.0f);
                    Matrix mat = Matrix.CreateTranslation(pos);
                    ObjectFactory.instance.CreateAlienSmallShip(mat, -1, false, 0.0f);
                }
                else if (status == Types.EStatus.EOccupiedPirate)
                {
                    Vector3 pos = Rand.instance.Vector3(-200.0f, 200.0f);
                    Matrix mat = Matrix.CreateTranslation(pos);
                    ObjectFactory.instance.CreatePirateShip(mat, -1, 0.0f, 0.0f, false, null);
                }
            }
        }

        /// <summary>
        /// Sets up a war between the current system (cs) and the system at cs.statusGalaxy (os). A
        /// capital ship is registered with war side 0, and one to three escorts of os's government
        /// are led by it. Each enemy group pairs a leader of cs's government with one wingman of
        /// os's government, who follows that leader.
        /// </summary>
        private void createWarShips()
        {
            warData = new WarData();
            float pd = PersistentData.instance.GetProgressionDependantLevel();

            int count = LocalRand.rand.Int(1.0f, 5.0f);    // factional military

            {
                Universe.Galaxy cs = Universe.instance.getCurrentSystemInCurrentCluster();
                Universe.Galaxy os = Universe.instance.CurrentSystems[cs.statusGalaxy];

                // our capital ship
                ModuleObject cap = ObjectFactory.instance.CreateMilitaryCapitalShip(90.0f, LocalRand.rand.Float(0.0f, MathHelper.Pi), false);
                warData.AddToWar(0, cap.Id);

                // our ships
                count = LocalRand.rand.Int(1.0f, 3.0f);
                for (int i = 0; i < count; i++)
                {
                    // Escorts are scattered within 10 units per axis of the capital ship.
                    Vector3 offset = cap.World.Translation + Rand.instance.Vector3(-10.0f, 10.0f);
                    Matrix mat = Matrix.CreateTranslation(offset);
                    ModuleObject ship = ObjectFactory.instance.CreateMilitaryShip(mat, cap.Id, 0.0f, false, pd, os.government, null);
                }

                // enemy ships
                count = LocalRand.rand.Int(1.0f, 3.0f);
                for (int i = 0; i < count; i++)
                {
                    // Each enemy pair shares a random centre within 150 units per axis, and each
                    // ship is jittered by up to 10 units around it.
                    Vector3 offset = LocalRand.rand.Vector3(-150.0f, 150.0f);
                    Matrix mat = Matrix.CreateTranslation(offset + Rand.instance.Vector3(-10.0f, 10.0f));
                    ModuleObject leader = ObjectFactory.instance.CreateMilitaryShip(mat, -1, 0.0f, false, PersistentData.instance.GetProgressionDependantLevel(), cs.government, null);

                    mat = Matrix.CreateTranslation(offset + Rand.instance.Vector3(-10.0f, 10.0f));
                    ModuleObject ship = ObjectFactory.instance.CreateMilitaryShip(mat, leader.Id, 0.0f, false, PersistentData.instance.GetProgressionDependantLevel(), os.government, null);
                }
            }
        }

        /// <summary>
        /// Picks ship counts from the system's stability, then adjusts them for government and
        /// status. For example, a stable system under military rule gets 1 + 2 = 3 single military
        /// ships and 1 + 1 = 2 civilian formations. All spawns fall within 400 units per axis of
        /// the origin.
        /// </summary>
        private void createRandomShips()
        {
            potentialTargets = new List<ModuleObject>(12);
            Universe.Galaxy localGalaxy = Universe.instance.getSystemInCurrentCluster(PersistentData.instance.CurrentSystem);

            bool hasMilitaryGoverment = false;

            int pirateCount = 0;
            int militaryFormationCount = 0;
            int civilianMilitaryCount = 0;
            int militaryCount = 0;
            int civilianCount = 0;

            switch (localGalaxy.stability)
            {
                case Types.EStability.EVeryStable:
                    {
                        militaryCount = 2;
                        civilianMilitaryCount = 2;
                        civilianCount = LocalRand.rand.Int(3, 5);
                        LocalRand.rand.Int(3, 5);
                    }
                    break;

                case Types.EStability.EStable:
                    {
                        militaryCount = 1;
                        civilianMilitaryCount = 1;
                        pirateCount = LocalRand.rand.Int(0, 2);
                        civilianCount = LocalRand.rand.Int(2, 3);
                        LocalRand.rand.Int(2, 3);
                        LocalRand.rand.Float(0.0f, 0.2f);
                    }
                    break;

                case Types.EStability.EUnstable:
                    {
                        militaryCount = LocalRand.rand.Int(0, 2);
                        civilianMilitaryCount = LocalRand.rand.Int(0, 1);
                        pirateCount = LocalRand.rand.Int(1, 2);
                        militaryFormationCount = LocalRand.rand.Int(0, 2);
                        civilianCount = LocalRand.rand.Int(1, 2);
                        LocalRand.rand.Int(1, 2);
                        LocalRand.rand.Int(0.5f, 1.0f);
                    }
                    break;

                case Types.EStability.EVeryUnstable:
                    {
                        pirateCount = LocalRand.rand.Int(3, 4);
                        militaryFormationCount = LocalRand.rand.Int(1, 3);
                        civilianCount = LocalRand.rand.Int(1, 2);
                        LocalRand.rand.Int(0, 1);
                    }
                    break;
            }

            // Military and rogue military governments add two single military ships and one
            // civilian formation, and later a capital ship.
            if (localGalaxy.government == Types.EGovernment.EMilitary || localGalaxy.government == Types.EGovernment.ERogueMilitary)
            {
                militaryCount += 2;
                civilianMilitaryCount += 1;
                hasMilitaryGoverment = true;
            }

            // During an alien or pirate attack, every count except militaryCount is zeroed, so
            // only single military ships appear and all of them become potential targets.
            if (localGalaxy.status == Types.EStatus.EAlienAttack || localGalaxy.status == Types.EStatus.EPirateAttack)
            {
                civilianCount = 0;
                pirateCount = 0;
                militaryFormationCount = 0;
                civilianMilitaryCount = 0;
            }

            float queadrentRange = 400.0f;

            float progress = PersistentData.instance.GetProgressionPercentage();

            for (int i = 0; i < pirateCount; i++)
            {
                Vector3 offset = Rand.instance.Vector3(-queadrentRange, queadrentRange);
                Matrix mat = Matrix.CreateTranslation(offset);
                ModuleObject ship = ObjectFactory.instance.CreatePirateShip(mat, -1, 1.0f, 0.0f, false, null);
                potentialTargets.Add(ship);
            }

            for (int i = 0; i < militaryFormationCount; i++)
            {
                // Formations grow with progression. For example, a progression of 0.6 gives 2 +
                // (int)2.4 = 4 ships, and zero progression gives 2.
                int size = 2 + (int)(progress * 4.0f);
                Vector3 offset = Rand.instance.Vector3(-queadrentRange, queadrentRange);
                ObjectFactory.instance.CreateShipFormation(offset, size, 0.0f, true, false);
            }

            for (int i = 0; i < militaryCount; i++)
            {
                Vector3 offset = Rand.instance.Vector3(-queadrentRange, queadrentRange);
                Matrix mat = Matrix.CreateTranslation(offset);
                ModuleObject ship = ObjectFactory.instance.CreateMilitaryShip(mat, -1, 0.0f, false, 0.0f, localGalaxy.government, null);

                potentialTargets.Add(ship);
            }

            for (int i = 0; i < civilianMilitaryCount; i++)
            {
                int size = 2 + (int)(progress * 4.0f);
                Vector3 offset = Rand.instance.Vector3(-queadrentRange, queadrentRange);
                ObjectFactory.instance.CreateShipFormation(offset, size, 0.0f, false, false);
            }

            for (int i = 0; i < civilianCount; i++)
            {
                ObjectFactory.RandomShipInfo info = new ObjectFactory.RandomShipInfo();
                info.world = Matrix.CreateTranslation(LocalRand.rand.Vector3(-queadrentRange, queadrentRange));

                ModuleObject ship = ObjectFactory.instance.CreateRandomShip(info);
            }

            if (hasMilitaryGoverment)
            {
                ModuleObject cap = ObjectFactory.instance.CreateMilitaryCapitalShip(90.0f, LocalRand.rand.Float(0.0f, MathHelper.Pi), false);
            }
        }

        /// <summary>
        /// All module objects are removed before the trail and particle systems and the resolve
        /// resources are freed. The static reference and war data are then cleared so nothing
        /// points at the dead scene.
        /// </summary>
        public override void Deinit()
        {
            base.Deinit();

            ModuleObject.RemoveAllObjects();

            trails.Deinit();
            particles.Deinit();

            resolveTarget.Dispose();
            resolveTarget = null;

            resolveSprite.Dispose();
            resolveSprite = null;

            spaceScene = null;
            warData = null;
        }

        /// <summary>
        /// The camera view is saved, shaken, and turned 180 degrees about Y when looking backwards.
        /// It is restored after drawing, so the changes last only for this frame.
        /// </summary>
        public override void Render(GraphicsDevice device)
        {
            Matrix orig = cameraData.View;
            base.CameraData.View *= CameraShake.instance.CalculateShake();

            if (SpaceShipInputModule.LookingBackwards)
            {
                Matrix rot = Matrix.CreateRotationY(MathHelper.Pi);
                base.CameraData.View *= rot;
            }

            FullScreenEffects.instance.BeginRender();

            base.Render(device);

            trails.Render(cameraData);
            particles.Render(cameraData);

            base.RenderTransparent(device);

            FullScreenEffects.instance.Render();

            base.CameraData.View = orig;

            // The overlay strength is the product of two percentages. For example, 0.5 speed times
            // 1.0 thrust is 0.5; on a 1280-pixel-wide screen that gives an indent of 25.6, so the
            // copy is drawn from x = 12 with width 1254 at alpha 110.
            float rawToThrust = SpaceShipInputModule.instance.RawSpeedPercent * SpaceShipInputModule.instance.ThrustPercent;
            if (rawToThrust > 0.0f)
            {
                if (doneResolve)
                {
                    float x = Device.instance.Width;
                    float y = Device.instance.Height;
                    float indentX = x * 0.04f * rawToThrust;
                    float indentY = y * 0.04f * rawToThrust;
                    
                    byte a = (byte)(220.0f * rawToThrust);

                    resolveSprite.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                    resolveSprite.Draw(resolveTarget, new Rectangle((int)(indentX * 0.5f), (int)(indentY * 0.5f), (int)(x - indentX), (int)(y - indentY)), new Color(Color.White, a));
                    resolveSprite.End();
                }

                // The back buffer is copied after the overlay has been drawn, so each copy already
                // holds the earlier ones and the trail builds up across frames.
                Device.instance.GraphicsDevice.GetBackBufferData(resolveData);
                resolveTarget.SetData(resolveData);
                doneResolve = true;
            }
            else
            {
                // Resetting here makes the first thrusting frame after a stop capture a fresh copy
                // without drawing the old one.
                doneResolve = false;
            }
        }

        private void debugButton()
        {
        }

        /// <summary>
        /// A SystemWarpSelected value of -1 means no request. Any existing portal is removed first.
        /// A new one is created only when the target differs from the current system and no ambush
        /// is flagged, and the request is then cleared so it is handled once.
        /// </summary>
        private void processPortals()
        {
            if (PersistentData.instance.SystemWarpSelected != -1)
            {
                if (portal != null)
                {
                    portal.Remove = true;
                    portal = null;
                }

                if (PersistentData.instance.SystemWarpSelected != PersistentData.instance.CurrentSystem && !PersistentData.instance.Ambush)
                {
                    Scene.activeScene = this;
                    portal = ObjectFactory.instance.CreatePortal(false);
                    Scene.activeScene = null;
                }
            
                PersistentData.instance.SystemWarpSelected = -1;
            }
        }

        public override void Process(float time)
        {
            // The collision lists are refreshed both before and after base.Process, so objects
            // added or removed during the frame are picked up at once.
            BounceCollisionModule.UpdateActiveLists();

            debugButton();

            angle += time;

            // The menu is added only when it is not already active, so holding Back does not stack
            // menus.
            if (!InGameMenu.InGameMenuActive && Input.instance.IsClicked(Input.EButton.Back))
            {
                AddScene(new InGameMenu(Game1.instance), Device.instance.GraphicsDevice);
            }

            processPortals();

            trails.Process(time);
            particles.Process(time);
            CameraShake.instance.Process(time);

            base.Process(time);

            BounceCollisionModule.UpdateActiveLists();
        }
    }

    /// <summary>
    /// A process-wide singleton holding a player name and a restart flag.
    /// </summary>
    class RestartInfo
    {
        public string playerName = null;
        public bool restarting = false;

        public static RestartInfo instance = new RestartInfo();
    }

    /// <summary>
    /// Main restarts the game only when this exception's message is exactly "RESTART".
    /// </summary>
    class RestartException : Exception
    {
        public RestartException(String message)
         : base(message)
        {
        }
    }

    static class Program
    {
        /// <summary>
        /// When a RestartException with the message "RESTART" escapes Run, the game is disposed and
        /// Main calls itself to build a fresh Game1. Any other message ends the program quietly.
        /// Each restart adds one more nested Main call.
        /// </summary>
        static void Main(string[] args)
        {
            Game1 game = null;

            using(Game1 g = game = new Game1())
            {
                // The virtual game pad is added before Run, so it is part of the game's components
                // from the first frame.
                game.Components.Add(new VirtualGamePad(game));
                try
                {
                    game.Run();
                }
                catch (RestartException e)
                {
                    if (e.Message == "RESTART")
                    {
                        game.Dispose();
                        game = null;
                        Main(args);
                    }
                }
            }
        }
    }
}
