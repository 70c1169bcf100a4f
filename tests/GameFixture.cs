using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MyFramework;
using SpaceShooter;
using Xunit;

namespace FinalRift.Tests
{
  // The game as Program.Main starts it, with the stand-in pad, loaded once for every test that needs
  // the graphics device (a window: under xvfb-run on a machine without a display).
  public class GameFixture : IDisposable
  {
    public readonly Game1Stepper Game;
    public readonly VirtualGamePad Pad;
    public readonly string Storage = Path.Combine(Path.GetTempPath(), "finalrift-tests");
    public readonly Scene SceneAfterLoading;
    public readonly Microsoft.Xna.Framework.GamerServices.GamerPresenceMode PresenceAfterLoading;

    public GameFixture()
    {
      // the folder of an earlier run is removed, so no saves are left from it
      if (Directory.Exists(Storage))
        Directory.Delete(Storage, true);
      // set before the game is created, so that its saved games fall under this folder, which
      // openFrontEnd fills and empties
      Environment.SetEnvironmentVariable("FINALRIFT_STORAGE", Storage);
      Game = new Game1Stepper();
      Pad = new VirtualGamePad(Game);
      // as a component, the pad is updated inside each of the game's updates
      Game.Components.Add(Pad);
      // loading is given at most 2000 frames; a game still loading after them leaves loaded false,
      // which LoadingTests asserts
      for (int frame = 0; frame < 2000 && !Game.loaded; frame++)
        Game.RunOneFrame();
      // kept here, as the tests that run later change both
      SceneAfterLoading = LastScene;
      PresenceAfterLoading = Presence.PresenceMode;
    }

    // the rich presence of the signed-in profile
    public static Microsoft.Xna.Framework.GamerServices.GamerPresence Presence
    {
      get { return Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[PlayerIndex.One].Presence; }
    }

    public void Dispose()
    {
      Game.Dispose();
    }

    // a pad button pressed for one frame: the pad sets it after this frame's update, the game reads it in the next
    public void Press(Keys key)
    {
      Pad.Tap(key);
      Game.Step(3);
    }

    // a new game as FrontEndScene.startGame starts it, run until docked at the home base
    public void StartDocked(string name)
    {
      Reset();
      PersistentData.InitForNewGame(name);
      Scene.AddScene(new ExitFrontEndToNewGameTransition(), Device.instance.GraphicsDevice);
      // at most 200 frames for the transition to reach the dock, then one frame more so the docked
      // scene has run a frame before it is used
      for (int frame = 0; frame < 200 && DockedScene.instance == null; frame++)
        Game.RunOneFrame();
      Game.RunOneFrame();
    }

    // menu items chosen with the stick, by label: down to each, right into its submenu, A on the last
    public void Choose(Scene menuScene, params string[] labels)
    {
      for (int i = 0; i < labels.Length; i++)
      {
        // read again each round, as Right makes the submenu the active menu
        MenuScene.Menu menu = Read<MenuScene.Menu>(menuScene, typeof(MenuScene), "activeMenu");
        int target = menu.Items.FindIndex(item => item.label == labels[i]);
        Assert.True(target >= 0, labels[i] + " is not in the menu");
        // at most Count presses, so an item the cursor never reaches ends the loop and the next
        // assertion names it
        for (int n = 0; n < menu.Items.Count && menu.CurrentIndex != target; n++)
          Press(Keys.Down);
        Assert.Equal(labels[i], menu.Items[menu.CurrentIndex].label);
        // Right into the submenu for every label but the last, A on the last
        Press(i < labels.Length - 1 ? Keys.Right : Keys.Enter);
      }
    }

    // docked at the home base with the creds that objectives ask for, after the first warp (which opens them)
    public void StartDockedAfterFirstWarp(string name)
    {
      StartDocked(name);
      CloseBoxes();
      // the hint marked done, as the first warp marks it
      PersistentData.instance.SetHint(PersistentData.EHint.EFirstWarp);
      PersistentData.instance.TraderCredibility = 100;
      PersistentData.instance.CombatCredibility = 100;
    }

    // a new game launched from the home base, the hint boxes closed
    public void Launch(string name)
    {
      StartDocked(name);
      LaunchFromDock();
    }

    public void LaunchFromDock()
    {
      DockedScene.instance.Launch();
      Game.Step(3);
      CloseBoxes();
    }

    public void CloseBoxes()
    {
      for (int n = 0; n < 10 && MessageBoxScene.MessageBoxSceneActive; n++)
      {
        MessageBoxScene.CloseMessageBox();
        Game.Step(1);
      }
    }

    // the dock's own objective with this label: its list drawn again, as on arriving here, until it offers one
    public static LocalObjectives.AvailableItem ObjectiveOffered(string label)
    {
      return ObjectiveOffered(label, item => true);
    }

    public static LocalObjectives.AvailableItem ObjectiveOffered(string label, Predicate<LocalObjectives.AvailableItem> fits)
    {
      return Offered<LocalObjectives.AvailableItem>(LocalObjectives.instance.Items,
        () => LocalObjectives.instance.initForLocalSystem(SpaceScene.EInitType.ENewGame), label, fits);
    }

    // the gates of a portal, in the order they must be flown
    public static List<Vector3> Gates(ModuleObject portal)
    {
      List<Vector3> centres = new List<Vector3>();
      // the order of the modules is the order the gates are flown
      foreach (MyFramework.Module module in portal.Modules)
        if (module is GateModule)
          centres.Add(Read<BoundingSphere>(module, typeof(GateModule), "boundingSphere").Center);
      return centres;
    }

    // a destination chosen as the map does it, and the gates of the portal that the space scene builds
    public List<Vector3> PortalTo(int destination)
    {
      PersistentData.instance.SelectSystem = destination;
      PersistentData.instance.SystemWarpSelected = destination;
      // one frame for the space scene to build the portal for the new destination
      Game.Step(1);
      return Gates(Read<ModuleObject>(SpaceScene.spaceScene, typeof(SpaceScene), "portal"));
    }

    public void FlyThrough(Vector3 gate)
    {
      Matrix world = MainShip.instance.World;
      world.Translation = gate;
      MainShip.instance.World = world;
      Game.Step(2);                               // the gate counts it, then the portal
    }

    // flown from here to a linked planet through the portal; fails at once where the ship did not arrive
    public void WarpTo(int destination)
    {
      List<Vector3> gates = PortalTo(destination);
      // an asteroid or a ship in a gate bounces the ship out of it before the gate counts it, and the warp
      // is incomplete: the player flies on and chooses the destination again, for a new portal
      for (int n = 0; n < 100 && gates.Exists(blocked); n++)
      {
        // at most 100 tries of 30 frames, 50 s of game time; gates still blocked after that are
        // flown anyway and the assertion reports where
        Game.Step(30);
        gates = PortalTo(destination);
      }
      foreach (Vector3 gate in gates)
        FlyThrough(gate);
      // 150 frames, 2.5 s, for the warp to arrive
      Game.Step(150);
      CloseBoxes();
      Assert.True(PersistentData.instance.CurrentSystem == destination && SpaceScene.spaceScene != null,
        "the warp to planet " + destination + " did not arrive: " + where);
    }

    // something that the ship bounces off (BounceCollisionModule) where the ship would be in this gate
    static bool blocked(Vector3 gate)
    {
      float ship = ((GeometryModule)MainShip.instance.Modules.Find(m => m is GeometryModule)).Radius;
      // blocked when the spheres are closer than their radii plus a margin of 1: a rock of radius
      // 3 by a ship of radius 2 blocks a gate closer than 6
      foreach (ModuleObject obj in Objects)
        if (obj != MainShip.instance && obj.Modules.Exists(m => m is BounceCollisionModule))
          foreach (MyFramework.Module module in obj.Modules)
            if (module is GeometryModule geometry && Vector3.Distance(geometry.TranslatedSphere.Center, gate) < geometry.Radius + ship + 1.0f)
              return true;
      return false;
    }

    public void Dock()
    {
      Matrix port = DockModule.instance.GetDockPosition();
      // 0.1 in front of the port, facing back into it
      MainShip.instance.World = Matrix.CreateWorld(port.Translation + port.Forward * 0.1f, port.Backward, Vector3.Up);
      Game.Step(2);
      Assert.True(DockedScene.instance != null, "not docked: " + where);
    }

    // the planet the ship is at, where it is there, and the scenes
    static string where
    {
      get
      {
        string place = MainShip.instance == null ? "no ship" : DockModule.instance == null ? "at " + MainShip.instance.World.Translation
          : Vector3.Distance(MainShip.instance.World.Translation, DockModule.instance.GetDockPosition().Translation) + " from the dock port";
        return "the ship is at planet " + PersistentData.instance.CurrentSystem + ", " + place + "; scenes: " + string.Join(", ", Scenes.ConvertAll(scene => scene.GetType().Name));
      }
    }

    // the dock's own item with this label (that fits): its list drawn again, as on each visit, until it offers one
    public static T Offered<T>(System.Collections.IList items, Action drawAgain, string label, Predicate<T> fits = null) where T : GenericDockItem
    {
      // items is taken once, so drawAgain must refill this same list; a new list made by it is
      // never looked at. After 300 draws the test fails
      for (int n = 0; n < 300; n++)
      {
        foreach (GenericDockItem item in items)
          if (item.label == label && (fits == null || fits((T)item)))
            return (T)item;
        drawAgain();
      }
      throw new Xunit.Sdk.XunitException("the dock offers no " + label);
    }

    public static LocalEquipment.AvailableItem EquipmentOffered(string label)
    {
      Universe.instance.getCurrentSystemInCurrentCluster().tech = 10;      // a planet of the highest tech
      return Offered<LocalEquipment.AvailableItem>(LocalEquipment.instance.Items, LocalEquipment.instance.initForLocalSystem, label);
    }

    // the window's events taken in, as the game's own loop does before each frame (a pad plugged or unplugged)
    public void PumpEvents()
    {
      object platform = Read<object>(Game, typeof(Game), "Platform");
      platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
    }

    // a ship or object made in the space scene, as the game's own code makes them there
    public static ModuleObject InSpace(Func<ModuleObject> create)
    {
      // activeScene is left as the space scene if create throws
      Scene.activeScene = SpaceScene.spaceScene;
      ModuleObject created = create();
      Scene.activeScene = null;
      return created;
    }

    internal static HullModule HullOf(ModuleObject ship)
    {
      return (HullModule)ship.Modules.Find(m => m is HullModule);
    }

    // destroyed by the player
    internal static void Destroy(ModuleObject ship, HullModule.EDamageType type)
    {
      // credited to the main ship's id, so the kill is the player's
      HullOf(ship).DoDamage(100000, type, ship.World.Translation, Vector3.Forward, MainShip.instance.Id);
    }

    // a private field of the game's, read as the tests look into it
    public static T Read<T>(object obj, Type type, string name)
    {
      // GetField gives null for a misspelt name, so this throws a NullReferenceException
      return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
    }

    // the objects in the game, those marked for removal left out
    public static List<ModuleObject> Objects
    {
      get
      {
        FieldInfo list = typeof(ModuleObject).GetField("list", BindingFlags.NonPublic | BindingFlags.Static);
        // copied into a new list, so the game may add or remove objects while it is read
        return new List<ModuleObject>(((Dictionary<int, ModuleObject>)list.GetValue(null)).Values).FindAll(obj => !obj.Remove);
      }
    }

    public static List<Scene> Scenes
    {
      get { return (List<Scene>)typeof(Scene).GetField("scenes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
    }

    public static Scene LastScene
    {
      // throws with no scene open
      get { return Scenes[Scenes.Count - 1]; }
    }

    // the title line of the message box on top
    public static string BoxTitle
    {
      get { return Read<string>(lastBox, typeof(MessageBoxScene), "title"); }
    }

    static Scene lastBox
    {
      // null with no box open, so BoxTitle and BoxText throw then
      get { return Scenes.FindLast(scene => scene is MessageBoxScene); }
    }

    // the text under the title of the message box on top
    public static string BoxText
    {
      get { return Read<string>(lastBox, typeof(MessageBoxScene), "allText"); }
    }

    // a clean start: no scenes, no box, pad 1, nothing paused (scenes are taken off one at a time, as a
    // scene's Deinit may add another)
    public void Reset()
    {
      for (int n = 0; n < 100 && Scenes.Count > 0; n++)
        Scene.RemoveScene(Scenes[0]);
      MessageBoxScene.MessageBoxSceneActive = false;
      MyFramework.Input.instance.PlayerIndex = PlayerIndex.One;
      // one frame with nothing open, before the next test adds its scenes
      Game.Step(1);
    }
  }

  // Game1 with its own update run at a fixed 1/60 s step and no drawing, as a frame of the game does it.
  public class Game1Stepper : Game1
  {
    public void Step(int frames)
    {
      // the elapsed time is fixed at 1/60 s, so frame counts are game time: 60 frames make one
      // second. Draw is never called
      for (int frame = 0; frame < frames; frame++)
        Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60.0)));
    }
  }

  /// <summary>
  /// xUnit makes one GameFixture for the whole collection and disposes of it after its last test
  /// </summary>
  [CollectionDefinition("Game")]
  public class GameCollection : ICollectionFixture<GameFixture>
  {
  }
}
