/*
 * xUnit tests in the "Game" collection that drive the running game through a shared GameFixture.
 * Each test launches or docks a named pilot, sends key presses and pad events through the fixture,
 * and steps frames. It then checks the scene list, static singletons and private fields read by
 * reflection through GameFixture.Read. Because the collection fixture and the singletons outlive
 * each test, tests that change global settings (control scheme, sound, controller) put them back
 * in finally blocks.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using MyFramework;
using SpaceShooter;
using Xunit;

namespace FinalRift.Tests
{
  // autosave, the pause menu, hints, music and the controller
  [Collection("Game")]
  public class PauseAndPlatformTests
  {
    /// <summary>
    /// One fixture is shared by every class in the "Game" collection, so whatever a test leaves
    /// running carries into the next test.
    /// </summary>
    readonly GameFixture game;

    public PauseAndPlatformTests(GameFixture fixture)
    {
      game = fixture;
    }

    static InGameMenu pauseMenu
    {
      // Looked up afresh from the scene list on each read, so it always gives the menu that is
      // live now.
      get { return (InGameMenu)GameFixture.Scenes.Find(scene => scene is InGameMenu); }
    }

    InGameMenu openPauseMenu()
    {
      // Back opens the pause menu in play. The static flag is checked before the scene is handed
      // back, so later Choose calls act on a menu that is really open.
      game.Press(Keys.Back);
      Assert.True(InGameMenu.InGameMenuActive);
      return pauseMenu;
    }

    [Fact]
    public void AutosaveInTrialModeSaysSoAndWritesNothing()
    {
      game.StartDocked("Unsaved");
      // In trial mode, docking only posts the notice in the docked scene's text and adds no
      // AutoSaveScene.
      Assert.Contains(DockedScene.instance.SceneText.List, entry => entry.str == "Autosave disabled in trial mode!");
      Assert.DoesNotContain(GameFixture.Scenes, scene => scene is AutoSaveScene);
      // 180 frames give a save time to happen; no .sav file for the pilot must appear under the
      // storage folder.
      game.Game.Step(180);
      Assert.False(File.Exists(Path.Combine(game.Storage, "FinalRift", "Unsaved.sav")));
    }

    [Fact]
    public void PauseMenuFreezesTheGameAndResumes()
    {
      game.Launch("Pauser");
      openPauseMenu();
      Vector3 position = MainShip.instance.World.Translation;
      game.Game.Step(60);
      // While paused, 60 stepped frames must leave the ship's translation exactly as it was.
      Assert.Equal(position, MainShip.instance.World.Translation);

      game.Choose(pauseMenu, "Resume");
      Assert.False(InGameMenu.InGameMenuActive);
      game.Game.Step(60);
      // The same 60 frames now move the ship, which shows the earlier freeze came from the menu
      // and not from a ship at rest.
      Assert.NotEqual(position, MainShip.instance.World.Translation);

      openPauseMenu();
      game.Press(Keys.Back);                      // Back resumes too
      Assert.False(InGameMenu.InGameMenuActive);
    }

    [Fact]
    public void PauseMenuOptionsSetTheControlSchemeSoundAndYAxis()
    {
      game.Launch("Tinkerer");
      game.Game.Step(60);
      AmbientMusicScene music = (AmbientMusicScene)GameFixture.Scenes.Find(scene => scene is AmbientMusicScene);
      SoundEffectInstance[] loops = GameFixture.Read<SoundEffectInstance[]>(music, typeof(AmbientMusicScene), "loops");
      // The first non-null ambient loop must be playing before the menu touches the sound, or the
      // null checked at the end would prove nothing.
      Assert.Equal(SoundState.Playing, System.Array.Find(loops, loop => loop != null).State);
      try
      {
        InGameMenu menu = openPauseMenu();
        game.Choose(menu, "Options", "Control scheme", "Racing");
        // The menu's "Racing" entry selects the eBravelix scheme.
        Assert.Equal(Controls.ESchemeType.eBravelix, Controls.instance.CurrentScheme);
        // Escape steps back out of a submenu to the menu's top level, so the next Choose starts
        // from there.
        game.Press(Keys.Escape);
        game.Choose(menu, "SFX", "Off");
        Assert.False(Audio.instance.Active);
        Assert.False(PersistentData.instance.Sfx);
        game.Press(Keys.Escape);
        game.Choose(menu, "Invert Y Axis", "No");
        Assert.False(Controls.instance.InvertYAxis);
        game.Press(Keys.Back);
        game.Game.Step(2);
        // Two frames after leaving the menu with SFX off, the ambient scene has dropped its loops
        // array.
        Assert.Null(GameFixture.Read<SoundEffectInstance[]>(music, typeof(AmbientMusicScene), "loops"));
      }
      finally
      {
        // This runs while Racing is still the current scheme, before SetScheme switches back to
        // eLanrolix.
        Controls.instance.InvertCurrentYAxis(true);     // the Racing scheme's own setting
        Controls.instance.SetScheme(Controls.ESchemeType.eLanrolix);
        Audio.instance.Active = true;
        PersistentData.instance.Sfx = true;
      }
    }

    [Fact]
    public void PauseMenuRefusesToLoadInTrialModeAndCyclesHints()
    {
      game.Launch("Curious");
      InGameMenu menu = openPauseMenu();
      game.Choose(menu, "Load Autosave");
      // In trial mode, loading shows a "Save/Load" box instead of starting a load.
      Assert.Equal("Save/Load", GameFixture.BoxTitle);
      game.Press(Keys.Escape);
      Assert.DoesNotContain(GameFixture.Scenes, scene => scene is LoadAutoSaveScene);

      game.Choose(menu, "Hint!");
      HintScene hint = Assert.IsType<HintScene>(GameFixture.LastScene);
      string first = GameFixture.BoxText;
      game.Press(Keys.Enter);                     // Next
      // Next must show a different hint from the first.
      Assert.NotEqual(first, GameFixture.BoxText);
      game.Press(Keys.Escape);                    // Exit
      Assert.Null(HintScene.instance);
    }

    [Fact]
    public void PauseMenuQuitAsksAndYesReturnsToTheFrontEnd()
    {
      game.Launch("Leaver");
      InGameMenu menu = openPauseMenu();
      game.Choose(menu, "Quit");
      // Quit asks first; Escape answers No and leaves the pause menu and the space scene in place.
      Assert.Equal("Quit game", GameFixture.BoxTitle);
      game.Press(Keys.Escape);                    // No
      Assert.True(InGameMenu.InGameMenuActive);
      Assert.NotNull(SpaceScene.spaceScene);

      game.Choose(menu, "Quit");
      game.Press(Keys.Enter);                     // Yes
      // The return to the front end can take several frames. The loop runs at most 60 frames and
      // stops as soon as a FrontEndScene appears.
      for (int frame = 0; frame < 60 && !GameFixture.Scenes.Exists(scene => scene is FrontEndScene); frame++)
        game.Game.RunOneFrame();
      Assert.Contains(GameFixture.Scenes, scene => scene is FrontEndScene);
      Assert.False(InGameMenu.InGameMenuActive);
    }

    static List<string> hintsWaiting()
    {
      // Texts of every queued TimedHint, read from each one's private text field.
      return GameFixture.Scenes.FindAll(scene => scene is TimedHint).ConvertAll(scene => GameFixture.Read<string>(scene, typeof(TimedHint), "text"));
    }

    [Fact]
    public void LaunchHintsAreShownOnceEach()
    {
      game.StartDocked("Learner");
      // Closes the boxes shown on docking before the first launch.
      game.CloseBoxes();
      DockedScene.instance.Launch();
      Assert.Contains(hintsWaiting(), text => text.Contains("Choose a neighbouring planet"));
      game.Game.Step(2);
      // Two frames let the launch take effect before docking again for the next launch.
      game.Dock();
      DockedScene.instance.Launch();
      Assert.Contains(hintsWaiting(), text => text.Contains("Continue your adventure"));
      game.Game.Step(2);
      game.Dock();
      // Count taken just before the third launch; an unchanged count means neither hint is queued
      // again.
      int waiting = hintsWaiting().Count;
      DockedScene.instance.Launch();
      Assert.Equal(waiting, hintsWaiting().Count);
    }

    static SoundEffectInstance track(Scene music)
    {
      // The track field lives on the MusicScene base, so it is read the same way for docked and
      // danger music.
      return GameFixture.Read<SoundEffectInstance>(music, typeof(MusicScene), "track");
    }

    [Fact]
    public void DockedAmbientAndDangerMusicStartAndStop()
    {
      game.StartDocked("Listener");
      game.Game.Step(10);
      DockedMusic docked = (DockedMusic)GameFixture.Scenes.Find(scene => scene is DockedMusic);
      Assert.Equal(SoundState.Playing, track(docked).State);

      DockedScene.instance.Launch();
      game.Game.Step(4 * 60);
      // 4 × 60 frames after launch, the docked music scene has gone and the ambient one is
      // running.
      Assert.DoesNotContain(GameFixture.Scenes, scene => scene is DockedMusic);
      Assert.Contains(GameFixture.Scenes, scene => scene is AmbientMusicScene);

      DangerMusicScene.AddDangerMusicScene();     // as an invasion starts
      game.Game.Step(10);
      DangerMusicScene danger = (DangerMusicScene)GameFixture.Scenes.Find(scene => scene is DangerMusicScene);
      Assert.Equal(SoundState.Playing, track(danger).State);
      DangerMusicScene.RemoveDangerMusicScene();  // as it is cleared
      // After removal, the danger scene must be gone from the scene list within 4 × 60 frames.
      game.Game.Step(4 * 60);
      Assert.DoesNotContain(GameFixture.Scenes, scene => scene is DangerMusicScene);

      game.Dock();
      game.Game.Step(3 * 60);
      Assert.DoesNotContain(GameFixture.Scenes, scene => scene is AmbientMusicScene);
    }

    // the panels that a scene's gui draws
    static List<Gui.Panel> panels(Scene scene)
    {
      // The gui field is looked up on the scene's runtime type, then Gui's private panels list is
      // read from it.
      return GameFixture.Read<List<Gui.Panel>>(GameFixture.Read<Gui>(scene, scene.GetType(), "gui"), typeof(Gui), "panels");
    }

    // a graphics device reset (the window's settings applied again) rebuilds the HUD and the radar: the speed,
    // thrust and fuel bars, the long range radar's blips and the starfield's stars stay
    [Fact]
    public void DeviceResetKeepsTheHudBarsTheRadarBlipsAndTheStars()
    {
      game.Launch("Reset");
      // Places a pirate 300 units from the ship along world -Z, so the radar has more than one
      // blip to count.
      GameFixture.InSpace(() => ObjectFactory.instance.CreatePirateShip(MainShip.instance.World * Matrix.CreateTranslation(0, 0, -300), -1, 0.0f, 0.0f, false, null));
      game.Game.Step(2);
      SpaceShipHUDScene hud = SpaceShipHUDScene.instance;
      Gui.Panel speed = GameFixture.Read<Gui.Panel>(hud, typeof(SpaceShipHUDScene), "speedPanel");
      Scene radar = GameFixture.Scenes.Find(scene => scene is LongRangeRadarScene);
      int blips = panels(radar).Count;
      Assert.True(blips > 1);
      Assert.Contains(speed, panels(hud));

      // The width is set to the value it already has, so the device is reset without the window
      // changing size.
      Device.instance.Graphics.PreferredBackBufferWidth = Device.instance.Width;
      Device.instance.Graphics.ApplyChanges();
      game.Game.Step(2);
      Assert.Contains(speed, panels(hud));
      Assert.Equal(blips, panels(radar).Count);
      StarfieldModule stars = (StarfieldModule)GameFixture.Objects.Find(obj => obj.Modules.Exists(m => m is StarfieldModule)).Modules.Find(m => m is StarfieldModule);
      // Every star vertex must still be white after the reset.
      Assert.All(GameFixture.Read<Microsoft.Xna.Framework.Graphics.VertexPositionColor[]>(stars, typeof(StarfieldModule), "spriteArray"), star => Assert.Equal(Color.White, star.Color));
    }

    [Fact]
    public void ControllerUnpluggedStopsTheGameUntilItIsBack()
    {
      game.Launch("Unplugged");
      try
      {
        game.Pad.Unplug();
        // The unplug only reaches the game once events are pumped; the two frames after it let the
        // box open.
        game.PumpEvents();
        game.Game.Step(2);
        Assert.Equal("Controller Disconnected", GameFixture.BoxTitle);
        Vector3 position = MainShip.instance.World.Translation;
        game.Game.Step(60);
        Assert.Equal(position, MainShip.instance.World.Translation);
      }
      finally
      {
        // Plugged back in even when an assertion fails, so later tests in the collection have a
        // controller.
        game.Pad.Plug();
        game.PumpEvents();
      }
      game.Game.Step(2);
      // Two frames after the pad returns, the disconnect box has closed by itself.
      Assert.False(MessageBoxScene.MessageBoxSceneActive);
    }
  }
}
