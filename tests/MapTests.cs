/*
 * Drives the galaxy map and the warp and rift portals through the shared game of the "Game"
 * collection, so each test begins with Launch or StartDocked, whose Reset clears the scenes an
 * earlier test left. The map cursor is moved by holding stick directions on the virtual pad and
 * stepping frames, and its position is read from the map scene's private hover index. Portals are
 * flown by PortalTo, which selects a destination and returns the gate centres, and FlyThrough,
 * which places the ship in each gate in turn. Results are read from the HUD text, PersistentData,
 * the rich presence and the top message box.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MyFramework;
using SpaceShooter;
using Xunit;

namespace FinalRift.Tests
{
  [Collection("Game")]
  public class MapTests
  {
    readonly GameFixture game;

    public MapTests(GameFixture fixture)
    {
      game = fixture;
    }

    /// <summary>
    /// The planet under the map cursor, read by reflection from the open map scene; it only has a
    /// value while a map is open, which is why a test copies it before pressing A.
    /// </summary>
    static int hover
    {
      get { return GameFixture.Read<int>(MapScene.activeMapScene, typeof(MapScene), "hoverIndex"); }
    }

    /// <summary>
    /// Four straight pushes, then four diagonals; moveCursorTo walks them in turn by move modulo 8,
    /// so move 9 pushes Right and move 12 pushes Up and Right.
    /// </summary>
    static readonly Keys[][] directions =
    {
      new[] { Keys.Up }, new[] { Keys.Right }, new[] { Keys.Down }, new[] { Keys.Left },
      new[] { Keys.Up, Keys.Right }, new[] { Keys.Down, Keys.Right }, new[] { Keys.Down, Keys.Left }, new[] { Keys.Up, Keys.Left },
    };

    // the map cursor pushed along the links with the left stick until it rests on a planet that fits
    void moveCursorTo(Predicate<int> fits)
    {
      // At most 60 moves, each 3 frames held and 120 frames of glide, about 7,380 frames in all;
      // the predicate is tested again before every move.
      for (int move = 0; move < 60 && !fits(hover); move++)
      {
        Keys[] keys = directions[move % directions.Length];
        foreach (Keys key in keys)
          game.Pad.Hold(key, true);
        // Held for three frames, as Press waits after a tap, so the game's update sees the push
        // before it is released.
        game.Game.Step(3);
        foreach (Keys key in keys)
          game.Pad.Hold(key, false);
        game.Game.Step(120);                      // the cursor glides to the planet
        game.CloseBoxes();                        // the map's first-time hint
      }
      // Fails the test when sixty moves found no planet that fits.
      Assert.True(fits(hover));
    }

    /// <summary>
    /// Whether the planet has a direct link from the planet the ship is at, in the current galaxy.
    /// </summary>
    static bool linked(int system)
    {
      return Universe.instance.LinkExistsInCurrentCluster(PersistentData.instance.CurrentSystem, system);
    }

    [Fact]
    public void MapOpensWithStartOnlyAfterTheFirstLaunch()
    {
      // Docked before any launch, where Start must not open the map.
      game.StartDocked("Navigator");
      game.CloseBoxes();
      game.Press(Keys.Tab);
      Assert.Null(MapScene.activeMapScene);

      // Once launched, Start opens the map; CloseBoxes takes away its first-time hint so the next
      // Start reaches the map and shuts it.
      game.LaunchFromDock();
      game.Press(Keys.Tab);
      Assert.NotNull(MapScene.activeMapScene);
      game.CloseBoxes();
      game.Press(Keys.Tab);
      Assert.Null(MapScene.activeMapScene);
    }

    [Fact]
    public void MapRefusesTheCurrentAndUnlinkedPlanetsAndANeighbourGetsAPortal()
    {
      game.Launch("Navigator");
      game.Press(Keys.Tab);
      game.CloseBoxes();
      game.Press(Keys.Enter);                     // A on the current planet
      Assert.NotNull(MapScene.activeMapScene);

      // An unlinked planet other than this one: A there must leave the map open and the selection
      // at 0, the home base where Launch starts.
      moveCursorTo(system => system != PersistentData.instance.CurrentSystem && !linked(system));
      game.Press(Keys.Enter);
      Assert.NotNull(MapScene.activeMapScene);
      Assert.Equal(0, PersistentData.instance.SelectSystem);

      moveCursorTo(linked);
      // Copied before A, since choosing a linked planet closes the map and hover could no longer
      // be read.
      int destination = hover;
      game.Press(Keys.Enter);
      Assert.Null(MapScene.activeMapScene);
      Assert.Equal(destination, PersistentData.instance.SelectSystem);
      // The space scene now holds a portal toward the chosen planet.
      Assert.NotNull(GameFixture.Read<ModuleObject>(SpaceScene.spaceScene, typeof(SpaceScene), "portal"));
    }

    static bool hudShows(string text)
    {
      // Exact match against the HUD's text entries, so other percentages do not count.
      return HUDTextScene.instance.SceneText.List.Exists(entry => entry.str == text);
    }

    [Fact]
    public void GatesFlownInOrderWarpToTheDestination()
    {
      game.Launch("Navigator");
      // Launch leaves the ship at planet 0, so its first link is a destination one warp away.
      int destination = Universe.instance.getCurrentCluster().getLinksFrom(0)[0];
      List<Vector3> path = game.PortalTo(destination);
      // Inclusive range: a portal with 10 to 26 gates passes.
      Assert.InRange(path.Count, 10, 26);
      foreach (Vector3 gate in path)
        game.FlyThrough(gate);
      Assert.True(hudShows("Warp sequence 100% complete"));

      // 150 frames, 2.5 s at the 1/60 s step, for the warp to land.
      game.Game.Step(150);
      Assert.Equal(destination, PersistentData.instance.CurrentSystem);
      // The first completed warp records its hint as done.
      Assert.True(PersistentData.instance.DoneHint(PersistentData.EHint.EFirstWarp));
    }

    [Fact]
    public void GatesOutOfOrderOrTooSlowLeaveTheWarpIncomplete()
    {
      game.Launch("Navigator");
      int destination = Universe.instance.getCurrentCluster().getLinksFrom(0)[0];
      List<Vector3> path = game.PortalTo(destination);
      // Gate 1 before gate 0 breaks the sequence at once.
      game.FlyThrough(path[1]);
      Assert.True(hudShows("Warp sequence incomplete"));

      // Choosing the destination again builds a new portal, whose first two gates flown in order
      // show a partial percentage.
      path = game.PortalTo(destination);
      game.FlyThrough(path[0]);
      game.FlyThrough(path[1]);
      Assert.Contains(HUDTextScene.instance.SceneText.List, entry => entry.str.StartsWith("Warp sequence ") && entry.str.EndsWith("% complete"));
      MainShip.instance.World *= Matrix.CreateTranslation(50.0f, 0.0f, 0.0f);   // off the portal's line
      game.Game.Step(320);                        // no gate for longer than the 5 s of a first warp
      Assert.True(hudShows("Warp sequence incomplete"));
      // Two more seconds, and the ship is still at the home planet.
      game.Game.Step(120);
      Assert.Equal(0, PersistentData.instance.CurrentSystem);
    }
  
    // the rift portal that SpaceScene builds at the planet where it was bought, flown through
    void flyTheRiftPortal()
    {
      // The rift portal is placed where it was bought, here the current planet.
      PersistentData.instance.ClusterPortalLocation = PersistentData.instance.CurrentSystem;
      // Made with the space scene active, as InSpace arranges, then flown gate by gate; 150 frames
      // let the jump finish.
      ModuleObject portal = GameFixture.InSpace(() => ObjectFactory.instance.CreatePortal(true));
      foreach (Vector3 gate in GameFixture.Gates(portal))
        game.FlyThrough(gate);
      game.Game.Step(150);
    }

    [Fact]
    public void RiftPortalLeadsToTheNextGalaxyWithItsLevelText()
    {
      game.Launch("Voyager");
      flyTheRiftPortal();
      // Rift from cluster 0 to 1; the presence reports level 2 for cluster index 1, and the box
      // title is the level text Story picks for that cluster.
      Assert.Equal(1, PersistentData.instance.CurrentCluster);
      Assert.Equal(2, GameFixture.Presence.PresenceValue);
      Assert.Equal(Microsoft.Xna.Framework.GamerServices.GamerPresenceMode.Level, GameFixture.Presence.PresenceMode);
      Assert.Equal(Story.Titles(Story.LevelTextIndex(1)), GameFixture.BoxTitle);
      // Five seconds of frames pass before B, and the next box is then the level 2 chapter.
      game.Game.Step(300);
      game.Press(Keys.Escape);
      Assert.StartsWith("Level 2: ", GameFixture.BoxTitle);
      Assert.Contains("Congratulations! You made it to level 2", GameFixture.BoxText);
    }

    [Fact]
    public void SixthRiftPortalEndsTheGame()
    {
      game.Launch("Voyager");
      // Cluster index 5 is the sixth galaxy, so this rift is the last.
      PersistentData.instance.CurrentCluster = 5;
      flyTheRiftPortal();
      Assert.Equal(Story.Titles(19), GameFixture.BoxTitle);
      game.Game.Step(300);
      // At most three B presses, stopping as soon as the final scene is on top.
      for (int box = 0; box < 3 && !(GameFixture.LastScene is FinalScene); box++)
        game.Press(Keys.Escape);                  // B closes the hint boxes, then the chapter
      Assert.IsType<FinalScene>(GameFixture.LastScene);
      Assert.Contains("You have navigated all six Rifts", GameFixture.BoxText);
      Assert.Equal(Microsoft.Xna.Framework.GamerServices.GamerPresenceMode.GameOver, GameFixture.Presence.PresenceMode);
      // After the final box, full frames (RunOneFrame, not Step) run for up to 60 frames until the
      // front end is back among the scenes.
      game.Game.Step(300);
      game.Press(Keys.Escape);
      for (int frame = 0; frame < 60 && !GameFixture.Scenes.Exists(scene => scene is FrontEndScene); frame++)
        game.Game.RunOneFrame();
      Assert.Contains(GameFixture.Scenes, scene => scene is FrontEndScene);
    }

    [Fact]
    public void AmbushSpawnsAliensThatBlockTheWarpAndEndsWhenAllAreDestroyed()
    {
      game.Launch("Ambushed");
      int destination = Universe.instance.getCurrentCluster().getLinksFrom(0)[0];
      List<Vector3> path = game.PortalTo(destination);
      // Set after the portal is built but before its gates are flown, so the arrival becomes an
      // ambush scene.
      PersistentData.instance.Ambush = true;      // the warp lands in an ambush
      foreach (Vector3 gate in path)
        game.FlyThrough(gate);
      game.Game.Step(150);
      AmbushScene ambush = Assert.IsType<AmbushScene>(SpaceScene.spaceScene);

      // With the ambush on, A on the map gives a warp error box; once it is closed, Start shuts
      // the map.
      game.Press(Keys.Tab);
      game.CloseBoxes();
      game.Press(Keys.Enter);
      Assert.Equal("Warp error!", GameFixture.BoxTitle);
      game.CloseBoxes();
      game.Press(Keys.Tab);
      Assert.Null(MapScene.activeMapScene);

      // the aliens destroyed by the player, the last one once all have warped in
      List<int> aliens = GameFixture.Read<List<int>>(ambush, typeof(AmbushScene), "targets");
      // Each id is damaged once; the set also counts the aliens destroyed.
      HashSet<int> destroyed = new HashSet<int>();
      // One pass per second of 60 frames, for at most 90 s, until the ambush flag clears.
      for (int second = 0; second < 90 && PersistentData.instance.Ambush; second++)
      {
        // numAttackers at 0 lets the last alien in the list be destroyed too; until then it is
        // spared.
        bool allIn = GameFixture.Read<int>(ambush, typeof(AmbushScene), "numAttackers") == 0;
        // The list is the scene's own, read by reference, so ids it gains in later seconds are
        // visited in later passes.
        foreach (int id in aliens)
        {
          ModuleObject alien = ModuleObject.GetObject(id);
          if (alien != null && (allIn || id != aliens[aliens.Count - 1]) && destroyed.Add(id))
            GameFixture.Destroy(alien, HullModule.EDamageType.ECollision);
        }
        game.Game.Step(60);
      }
      // Between 4 and 8 aliens, inclusive, are destroyed before the ambush ends.
      Assert.InRange(destroyed.Count, 4, 8);
      Assert.False(PersistentData.instance.Ambush);
      Assert.Equal("Ambush defeated!", GameFixture.BoxTitle);
    }
  }
}
