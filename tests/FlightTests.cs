/*
 * Drives the running game through the shared fixture to check flight: each control scheme's key
 * map, fuel-limited boosting that stops the guns, reverse look, far-plane culling when looking
 * back, capital ship target points, mothership missiles, HUD tabs, docking, random events, damage
 * and combat credit. Input goes in through `game.Pad.Hold` or `game.Press`, time passes through
 * `Step`, and private state is read with `GameFixture.Read` or reflection. Tests that hold keys or
 * change the scheme put them back in `finally` blocks, because every later test in the collection
 * runs on the same game.
 */
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MyFramework;
using SpaceShooter;
using Xunit;

namespace FinalRift.Tests
{
  /// <summary>
  /// xUnit runs the classes of the "Game" collection one after another on one shared `GameFixture`,
  /// so whatever a test leaves held, placed or switched is still there for the next test.
  /// </summary>
  [Collection("Game")]
  public class FlightTests
  {
    /// <summary>
    /// The shared fixture, holding the pad (`Pad`), the game loop (`Game`) and the launch and dock
    /// helpers.
    /// </summary>
    readonly GameFixture game;

    /// <summary>
    /// xUnit passes in the collection's single fixture instance.
    /// </summary>
    public FlightTests(GameFixture fixture)
    {
      game = fixture;
    }

    // what a key held on the stand-in pad does to the ship's controls in this scheme
    float[] controlsWhileHeld(Keys key)
    {
      game.Pad.Hold(key, true);
      // Three frames with the key down before the controls are read.
      game.Game.Step(3);
      Controls c = Controls.instance;
      // The order must match the key arrays in the scheme test, where index `control` is compared
      // with index `other`; the two booleans become 1 or 0 so the same `> 0.5f` and `== 0.0f`
      // checks cover them.
      float[] values = { c.Speed(), c.Pitch(), c.Yaw(), c.Roll(), c.Shooting() ? 1 : 0, c.ReverseLooking() ? 1 : 0 };
      // The key is released and three more frames run, so the next reading starts with nothing
      // held.
      game.Pad.Hold(key, false);
      game.Game.Step(3);
      return values;
    }

    [Fact]
    public void EachControlSchemeMapsSpeedPitchYawRollFireAndReverseLookToItsOwnInputs()
    {
      // Starts from a reset game, so earlier tests cannot have left a scheme or a key in place.
      game.Reset();
      // per scheme, the keys for speed, pitch, yaw, roll, fire and reverse look (README's key map)
      var schemes = new (Controls.ESchemeType scheme, Keys[] keys)[]
      {
        (Controls.ESchemeType.eLanrolix, new[] { Keys.Up, Keys.I, Keys.Right, Keys.L, Keys.E, Keys.Q }),      // Standard
        (Controls.ESchemeType.eWelnedex, new[] { Keys.Up, Keys.I, Keys.L, Keys.Right, Keys.E, Keys.Q }),      // Gamer
        (Controls.ESchemeType.eBravelix, new[] { Keys.C, Keys.Up, Keys.Right, Keys.L, Keys.Enter, Keys.X }),  // Racing
        (Controls.ESchemeType.eRalbeto, new[] { Keys.C, Keys.Up, Keys.L, Keys.Right, Keys.Enter, Keys.Q }),   // Flight Sim
      };
      // The `finally` puts back the Standard scheme even when an assertion fails, because later
      // tests press E to fire, Q to look back and Up for speed.
      try
      {
        foreach (var (scheme, keys) in schemes)
        {
          Controls.instance.SetScheme(scheme);
          for (int control = 0; control < keys.Length; control++)
          {
            // For example, with the Racing scheme and `control` 0, C is held and `values[0]`
            // (speed) must exceed 0.5 while pitch, yaw, roll, fire and reverse look all stay
            // exactly 0.
            float[] values = controlsWhileHeld(keys[control]);
            for (int other = 0; other < values.Length; other++)
              Assert.True(other == control ? values[other] > 0.5f : values[other] == 0.0f,
                Controls.instance.GetLabel(scheme) + ": " + keys[control] + " gives control " + other + " = " + values[other]);
          }
        }
      }
      finally
      {
        Controls.instance.SetScheme(Controls.ESchemeType.eLanrolix);
      }
    }
  
    /// <summary>
    /// Counts the player gun's remaining shots, taking the first module that is a
    /// `UserInputWeaponModule` and reading the private `shots` field declared on `WeaponModule`.
    /// </summary>
    static int shotsLeft()
    {
      WeaponModule gun = (WeaponModule)MainShip.instance.Modules.Find(m => m is UserInputWeaponModule);
      return GameFixture.Read<int>(gun, typeof(WeaponModule), "shots");
    }

    [Fact]
    public void ThrustBurnsFuelUntilEmptyAndNoWeaponFiresWhileBoosting()
    {
      game.Launch("Pilot");
      try
      {
        // From here fire stays held to the end, so each later shot count shows whether the guns
        // fire.
        game.Pad.Hold(Keys.E, true);                  // fire (Standard scheme)
        int shots = shotsLeft();
        game.Game.Step(30);
        // Firing for 30 frames has used up shots.
        Assert.True(shotsLeft() < shots);

        float fuel = PersistentData.instance.Fuel;
        game.Pad.Hold(Keys.C, true);                  // thrust, with fire still held
        game.Game.Step(60);
        Assert.True(MainShip.instance.ThrustModule.Thrust > 1.0f);
        // Sixty boosted frames burn between 0.7 and 0.8 fuel.
        Assert.InRange(PersistentData.instance.Fuel, fuel - 0.8f, fuel - 0.7f);
        // With thrust and fire both held, the shot count must not change over another 60 frames.
        shots = shotsLeft();
        game.Game.Step(60);
        Assert.Equal(shots, shotsLeft());

        // At roughly 0.75 fuel per 60 frames, 0.1 fuel lasts about 8 frames, so most of the next
        // 120 frames run with the tank empty.
        PersistentData.instance.Fuel = 0.1f;
        game.Game.Step(120);
        Assert.Equal(0.0f, PersistentData.instance.Fuel);
        // With no fuel the thrust falls back to exactly 1.0 and the guns fire again, although C
        // and E are both still held.
        Assert.Equal(1.0f, MainShip.instance.ThrustModule.Thrust);
        Assert.True(shotsLeft() < shots);
      }
      finally
      {
        // Both keys are released whatever happens, since a held key would carry into the next
        // test.
        game.Pad.Hold(Keys.E, false);
        game.Pad.Hold(Keys.C, false);
      }
    }

    [Fact]
    public void LookingBackHidesTheCrosshair()
    {
      game.Launch("Pilot");
      // Finds the HUD scene and reads its private `xhairPanel` field, the crosshair panel.
      SpaceShipHUDScene hud = (SpaceShipHUDScene)GameFixture.Scenes.Find(scene => scene is SpaceShipHUDScene);
      Gui.Panel crosshair = GameFixture.Read<Gui.Panel>(hud, typeof(SpaceShipHUDScene), "xhairPanel");
      // Two frames settle the newly launched ship before the looking-ahead baseline is checked.
      game.Game.Step(2);
      Assert.False(SpaceShipInputModule.LookingBackwards);
      Assert.True(crosshair.active);

      game.Pad.Hold(Keys.Q, true);                    // reverse look (Standard scheme)
      game.Game.Step(3);
      game.Pad.Hold(Keys.Q, false);
      // The checks come after the release but before any further frame, so they see the state left
      // by the three frames Q was down.
      Assert.True(SpaceShipInputModule.LookingBackwards);
      Assert.False(crosshair.active);
    }

    // a capital ship 200 units behind, past the near far plane (100) and within the long one (500): drawn once
    // the view turns round as the space scene turns it to look back, culled while looking ahead
    [Fact]
    public void FarCapitalShipBehindIsDrawnWithTheLongViewWhenLookingBack()
    {
      game.Launch("Pilot");
      CameraData camera = SpaceScene.spaceScene.CameraData;
      // `InSpace` builds the capital ship in the space scene.
      ModuleObject ship = GameFixture.InSpace(() => ObjectFactory.instance.CreateMilitaryCapitalShip(0.0f, 0.0f, false));
      // Places the ship 200 units along the camera's backward direction from the camera's
      // position.
      ship.World = Matrix.CreateTranslation(camera.World.Translation + camera.World.Backward * 200.0f);
      MeshesModule meshes = (MeshesModule)ship.Modules.Find(m => m is MeshesModule);
      // Takes the ship's first model container from the private `models` list, and from it the
      // effect of the first mesh.
      MeshesModule.ModelContainer model = GameFixture.Read<List<MeshesModule.ModelContainer>>(meshes, typeof(MeshesModule), "models")[0];
      Microsoft.Xna.Framework.Graphics.BasicEffect effect = (Microsoft.Xna.Framework.Graphics.BasicEffect)model.model.Meshes[0].Effects[0];
      Matrix ahead = camera.View;
      // `drawModel` counts as having drawn only if it overwrote the effect's world matrix, which
      // is first reset to Identity; the ship's world holds a 200-unit translation, so a write
      // cannot leave it equal to Identity.
      bool drawn(Matrix view)
      {
        camera.View = view;
        effect.World = Matrix.Identity;
        MeshRenderer.drawModel(Device.instance.GraphicsDevice, model, camera, ship.World, false, true, null);
        return effect.World != Matrix.Identity;
      }
      try
      {
        Assert.False(drawn(ahead));
        // Post-multiplying by a half turn about Y turns the view round to face the ship.
        Assert.True(drawn(ahead * Matrix.CreateRotationY(MathHelper.Pi)));
      }
      finally
      {
        // Puts the view back and marks the ship for removal, so later tests start with neither.
        camera.View = ahead;
        ship.Remove = true;
      }
    }
  
    // the points that the player's guns aim at run the capital ship's whole length (45 units), whichever way it heads
    [Fact]
    public void CapitalShipTargetPointsRunItsWholeLengthWhateverItsHeading()
    {
      game.Launch("Gunner");
      ModuleObject ship = GameFixture.InSpace(() => ObjectFactory.instance.CreateMilitaryCapitalShip(150.0f, MathHelper.PiOver2, false));
      // Reads the private `points` array of the ship's `GatherTargetsMultiTargetModule`.
      Vector3[] points = GameFixture.Read<Vector3[]>(ship.Modules.Find(m => m is GatherTargetsMultiTargetModule), typeof(GatherTargetsMultiTargetModule), "points");
      // The ship is removed before the assertions, so a failure does not leave it in space.
      ship.Remove = true;
      // 22.5 is half the 45-unit length, so points 8 and 9 sit at the two ends; the precision of 3
      // compares to three decimal places.
      Assert.Equal(22.5f, points[8].Z, 3);
      Assert.Equal(-22.5f, points[9].Z, 3);
    }

    // the alien mothership fires its missile launcher at the ship it attacks
    [Fact]
    public void AlienMothershipFiresMissilesAtTheShipItAttacks()
    {
      game.Launch("Raider");
      // The mothership is created 20 units from the player's ship along `Vector3.Backward`.
      ModuleObject mothership = GameFixture.InSpace(() => ObjectFactory.instance.CreateAlienMotherShip(Matrix.CreateTranslation(MainShip.instance.World.Translation + Vector3.Backward * 20.0f)));
      StateMachineModule machine = (StateMachineModule)mothership.Modules.Find(m => m is StateMachineModule);
      // The target and the "attacked" state are set directly, so the attack starts without any
      // earlier fight.
      machine.Data.target = MainShip.instance.Id;
      machine.setState("attacked");
      game.Game.Step(120);                        // the launcher charges for 1.5 s, then fires
      mothership.Remove = true;
      // A missile shows up as any object with a `DamageCollisionModule` whose private
      // `parentObject`, declared on `CollisionModule`, holds the mothership's id.
      Assert.Contains(GameFixture.Objects, obj => obj.Modules.Exists(m => m is DamageCollisionModule && GameFixture.Read<int>(m, typeof(CollisionModule), "parentObject") == mothership.Id));
    }

    [Fact]
    public void HudTabsOpenTheObjectiveDetailsOrTheEmptyHold()
    {
      // Buying the escort objective while docked and then launching gives the HUD an objective tab
      // ahead of the cargo hold tab.
      game.StartDockedAfterFirstWarp("Courier");
      DockedScene.instance.BuyObjective(GameFixture.ObjectiveOffered("Escort"));
      game.LaunchFromDock();

      game.Press(Keys.X);                         // the first tab: the escort objective
      Assert.Equal("Escort details", GameFixture.BoxTitle);
      // Escape closes the details box before the next tab is chosen.
      game.Press(Keys.Escape);
      game.Press(Keys.T);                         // D-pad up: the next tab, an empty cargo hold
      game.Press(Keys.X);
      Assert.Equal("Hold details", GameFixture.BoxTitle);
      Assert.Contains("This hold is currently empty.", GameFixture.BoxText);
    }

    // the ship placed 3 units before the dock's port (at the origin, facing -z), facing it, this far to the side
    static void approachDock(float side)
    {
      // Worked example: with the port at the origin facing -z, `port.Forward` is (0, 0, -1), so
      // `side` 0.5 puts the ship at (0.5, 0, -3), facing +z back at the port.
      Matrix port = DockModule.instance.GetDockPosition();
      Vector3 position = port.Translation + port.Forward * 3.0f + Vector3.Right * side;
      MainShip.instance.World = Matrix.CreateWorld(position, port.Backward, Vector3.Up);
    }

    [Fact]
    public void DockingShowsAlignedOrAdjustAndFlyingInDocks()
    {
      game.Launch("Docker");
      DockingHUD hud = (DockingHUD)GameFixture.Scenes.Find(scene => scene is DockingHUD);
      // Half a unit to the side is enough to show "Adjust".
      approachDock(0.5f);
      game.Game.Step(1);
      Assert.Contains(hud.SceneText.List, entry => entry.str == "Adjust");

      approachDock(0.0f);
      game.Game.Step(1);
      Assert.Contains(hud.SceneText.List, entry => entry.str == "Aligned");
      Assert.DoesNotContain(hud.SceneText.List, entry => entry.str == "Adjust");

      // Reads the visit count at index 0 before docking; docking must add exactly one.
      int visits = PersistentData.instance.SystemsVisited[0];
      // Up is speed in the Standard scheme. The ship flies forward for at most 120 frames,
      // stopping as soon as a `DockedScene` exists.
      game.Pad.Hold(Keys.Up, true);
      for (int frame = 0; frame < 120 && DockedScene.instance == null; frame++)
        game.Game.Step(1);
      game.Pad.Hold(Keys.Up, false);
      Assert.NotNull(DockedScene.instance);
      Assert.Equal(visits + 1, PersistentData.instance.SystemsVisited[0]);
    }

    /// <summary>
    /// Reads the private `list` field of the random event module, the ids of the ships its events
    /// have brought in.
    /// </summary>
    static List<int> eventShips(RandomEventModule events)
    {
      return GameFixture.Read<List<int>>(events, typeof(RandomEventModule), "list");
    }

    // the event timer run out: a warning, then 4 s later the event
    void runEventTimer(RandomEventModule events)
    {
      // Sets the private `eventTimeout` to 0.1 so the timer runs out at once; the 360 frames that
      // follow cover that 0.1 plus the 4 s until the event.
      typeof(RandomEventModule).GetField("eventTimeout", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(events, 0.1f);
      game.Game.Step(6 * 60);
    }

    [Fact]
    public void RandomEventWarpsAShipInButNotWhileDockedOrInCombat()
    {
      game.StartDocked("Wanderer");
      game.CloseBoxes();
      RandomEventModule events = (RandomEventModule)MainShip.instance.Modules.Find(m => m is RandomEventModule);
      runEventTimer(events);
      // While docked the timer runs out with no ship brought in.
      Assert.Empty(eventShips(events));

      game.LaunchFromDock();
      // The module is fetched again from `MainShip.instance` after launching, so the timer is set
      // on the one the current ship holds.
      events = (RandomEventModule)MainShip.instance.Modules.Find(m => m is RandomEventModule);
      runEventTimer(events);
      Assert.Single(eventShips(events));
      ModuleObject ship = ModuleObject.GetObject(eventShips(events)[0]);
      // The event ship arrives within 20 units of the player.
      Assert.InRange(Vector3.Distance(ship.World.Translation, MainShip.instance.World.Translation), 0.0f, 20.0f);

      // a pirate attacking the player: no event while the fight lasts
      GameFixture.InSpace(() => ObjectFactory.instance.CreatePirateShip(MainShip.instance.World * Matrix.CreateTranslation(0, 0, -30), MainShip.instance.Id, 0.0f, 0.0f, false, null));
      // The pirate is placed 30 units along world -z from the player's ship; up to 600 frames pass
      // until it registers as a combat object.
      for (int frame = 0; frame < 600 && MainShip.instance.RegisteredCombatObjects.List.Count == 0; frame++)
        game.Game.Step(1);
      Assert.NotEmpty(MainShip.instance.RegisteredCombatObjects.List);
      runEventTimer(events);
      // Still one ship: the timer ran out during the fight without bringing in a second.
      Assert.Single(eventShips(events));
    }

    [Fact]
    public void ShieldTakesWeaponDamageFirstThenTheHullAndDeathReturnsToTheFrontEnd()
    {
      game.Launch("Target");
      MainShipHullModule hull = MainShip.instance.HullModule;
      Vector3 fromAhead = MainShip.instance.World.Forward;
      float shield = MainShip.instance.ShieldModule.CurrentValue;
      // 100 weapon damage is taken entirely by the shield and leaves health at 300.
      hull.DoDamage(100, HullModule.EDamageType.EWeapon, Vector3.Zero, fromAhead, -1);
      Assert.Equal(shield - 100, MainShip.instance.ShieldModule.CurrentValue);
      Assert.Equal(300, PersistentData.instance.Health);

      // The damage equals the shield's starting value, 100 more than it has left, so with a 500
      // shield the 400 left is emptied and 100 goes to the hull, taking health from 300 to 200.
      hull.DoDamage((int)shield, HullModule.EDamageType.EWeapon, Vector3.Zero, fromAhead, -1);
      Assert.Equal(0.0f, MainShip.instance.ShieldModule.CurrentValue);
      Assert.Equal(200, PersistentData.instance.Health);
      // A hit from ahead lands on the front sections, so the front-left and front-right healths
      // together fall below 75.
      Assert.True(PersistentData.instance.Healths[(int)PersistentData.EShipLocation.EFrontLeft] +
        PersistentData.instance.Healths[(int)PersistentData.EShipLocation.EFrontRight] < 75);

      // 200 collision damage uses up the last 200 of health; frames then run, up to 60, until the
      // front end appears.
      hull.DoDamage(200, HullModule.EDamageType.ECollision, Vector3.Zero, fromAhead, -1);
      for (int frame = 0; frame < 60 && !GameFixture.Scenes.Exists(scene => scene is FrontEndScene); frame++)
        game.Game.RunOneFrame();
      Assert.Contains(GameFixture.Scenes, scene => scene is FrontEndScene);
      Assert.DoesNotContain(GameFixture.Scenes, scene => scene is SpaceScene);
    }

    [Fact]
    public void DamageIsIgnoredWhileDocked()
    {
      game.StartDocked("Safe");
      // 500 damage would be more than the 300 health, yet while docked health is unchanged and no
      // exit transition starts.
      MainShip.instance.HullModule.DoDamage(500, HullModule.EDamageType.ECollision, Vector3.Zero, Vector3.Forward, -1);
      game.Game.Step(10);
      Assert.Equal(300, PersistentData.instance.Health);
      Assert.DoesNotContain(GameFixture.Scenes, scene => scene is ExitGameTransition);
    }

    [Fact]
    public void KillingAShipAddsItsExperienceToCombatCredAndShowsItAfterTheFight()
    {
      game.Launch("Ace");
      // The pirate is placed 30 units along world -z from the player's ship, with -1 where the
      // other test passes the player's id.
      ModuleObject pirate = GameFixture.InSpace(() => ObjectFactory.instance.CreatePirateShip(MainShip.instance.World * Matrix.CreateTranslation(0, 0, -30), -1, 0.0f, 0.0f, false, null));
      HullModule hull = GameFixture.HullOf(pirate);
      int combatCred = PersistentData.instance.CombatCredibility;
      int experience = GameFixture.Read<int>(hull, typeof(HullModule), "experience");
      // A gain of at least 2 makes the new total differ from the old one in the results text.
      Assert.True(experience >= 2);

      GameFixture.Destroy(pirate, HullModule.EDamageType.ECollision);
      // The credit is added at the moment the pirate is destroyed, before any frame runs.
      Assert.Equal(combatCred + experience, PersistentData.instance.CombatCredibility);
      CombatResultsScene results = (CombatResultsScene)GameFixture.Scenes.Find(scene => scene is CombatResultsScene);
      // After 150 frames the results show the label and the old credit; after 90 more, the new
      // total.
      game.Game.Step(150);
      Assert.Contains(results.SceneText.List, entry => entry.str == "Combat Cred: ");
      Assert.Contains(results.SceneText.List, entry => entry.str == combatCred.ToString());
      game.Game.Step(90);
      Assert.Contains(results.SceneText.List, entry => entry.str == (combatCred + experience).ToString());
    }
  }
}
