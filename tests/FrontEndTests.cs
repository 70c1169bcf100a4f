/*
 * Checks the front end through the running game: Start on a pad taking player one, the main menu,
 * rules and credits, naming a new game (bad characters, too long, overwriting a save), listing
 * saves while refusing to load them in trial mode, exiting, and buying. `openFrontEnd` writes the
 * saves and opens the menu, `enterName` types into the on-screen keyboard, and `Choose` and
 * `Press` drive menus and message boxes.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using MyFramework;
using SpaceShooter;
using Xunit;

namespace FinalRift.Tests
{
  [Collection("Game")]
  public class FrontEndTests
  {
    readonly GameFixture game;

    public FrontEndTests(GameFixture fixture)
    {
      game = fixture;
    }

    // the front end with these saved games in storage, its menu built
    FrontEndScene openFrontEnd(params string[] savedGames)
    {
      // Resets the game, then leaves exactly the named saves in the storage container; the files
      // are empty, since only their names are listed.
      game.Reset();
      string container = Path.Combine(game.Storage, "FinalRift");
      Directory.CreateDirectory(container);
      foreach (string file in Directory.GetFiles(container, "*.sav"))
        File.Delete(file);
      foreach (string name in savedGames)
        File.WriteAllText(Path.Combine(container, name + ".sav"), "");
      FrontEndScene frontEnd = new FrontEndScene(Game1.instance);
      Scene.AddScene(frontEnd, Device.instance.GraphicsDevice);
      // Two frames let the scene build its menu before it is returned.
      game.Game.Step(2);
      return frontEnd;
    }

    // New Game opens the keyboard with the last name tried; the name is typed in its place
    void enterName(FrontEndScene frontEnd, string name)
    {
      game.Choose(frontEnd, "New Game");
      Assert.True(Guide.IsVisible);
      // Backspace first clears whatever name the keyboard still shows from an earlier attempt.
      while (Guide.KeyboardText.Length > 0)
        Guide.PressKey(Keys.Back);
      foreach (char c in name)
        Guide.TypeCharacter(c);
      game.Game.RunOneFrame();      // the keyboard drawn with what was typed
      // Enter accepts the name, and two frames let the front end check it and open any message
      // box.
      Guide.PressKey(Keys.Enter);
      game.Game.Step(2);
    }

    [Fact]
    public void PressStartOnAnyPadMakesItThePlayersPadAndOpensTheFrontEnd()
    {
      game.Reset();
      // Starting from `PlayerIndex.Two` proves the index afterwards comes from the pad that
      // pressed, here One.
      MyFramework.Input.instance.PlayerIndex = PlayerIndex.Two;
      Scene.AddScene(new StartScene(), Device.instance.GraphicsDevice);
      game.Press(Keys.Tab);

      Assert.Equal(PlayerIndex.One, MyFramework.Input.instance.PlayerIndex);
      Assert.DoesNotContain(GameFixture.Scenes, scene => scene is StartScene);
      Assert.Contains(GameFixture.Scenes, scene => scene is FrontEndScene);
    }

    [Fact]
    public void FrontEndMenuOffersTheGameAndShowsRulesAndCredits()
    {
      FrontEndScene frontEnd = openFrontEnd();
      // The six menu labels, in order; `Continue Game` is at index 2, as the save list test relies
      // on.
      Assert.Equal(new[] { "Final Rift", "New Game", "Continue Game", "Credits", "Exit", "Buy Game" },
        frontEnd.MainMenu.Items.ConvertAll(item => item.label));

      game.Choose(frontEnd, "Final Rift");
      Assert.IsType<RulesScene>(GameFixture.LastScene);
      Assert.Equal("Final Rift", GameFixture.BoxTitle);
      game.Press(Keys.Escape);
      // Escape closed the rules box.
      Assert.False(MessageBoxScene.MessageBoxSceneActive);

      game.Choose(frontEnd, "Credits");
      Assert.IsType<CreditsScene>(GameFixture.LastScene);
      Assert.Equal("Credits", GameFixture.BoxTitle);
    }

    [Fact]
    public void NewGameNameWithACharacterTheFontLacksShowsInvalidNameThenReopensTheKeyboard()
    {
      FrontEndScene frontEnd = openFrontEnd();
      // The euro sign is a character the font lacks.
      enterName(frontEnd, "Bob€");
      Assert.Equal("Invalid name!", GameFixture.BoxTitle);

      game.Press(Keys.Escape);
      Assert.True(Guide.IsVisible);
      // The keyboard reopens with the rejected name still in it; Escape then closes it, so it is
      // not left open for the next test.
      Assert.Equal("Bob€", Guide.KeyboardText);
      Guide.PressKey(Keys.Escape);
    }

    [Fact]
    public void NewGameNameOfMoreThan25CharactersIsTooLong()
    {
      FrontEndScene frontEnd = openFrontEnd();
      // Twenty-six letters, one more than 25.
      enterName(frontEnd, "Abcdefghijklmnopqrstuvwxyz");
      Assert.Equal("Invalid name!", GameFixture.BoxTitle);
      Assert.Contains("too long", GameFixture.BoxText);
      game.Press(Keys.Escape);
      Assert.True(Guide.IsVisible);
      Guide.PressKey(Keys.Escape);
    }

    [Fact]
    public void NewGameNameOfASavedGameAsksToOverwriteNoReopensTheKeyboardYesStarts()
    {
      FrontEndScene frontEnd = openFrontEnd("Taken");
      enterName(frontEnd, "Taken");
      Assert.Equal("Game exists!", GameFixture.BoxTitle);
      // Escape answers No: the keyboard comes back and no new-game transition starts.
      game.Press(Keys.Escape);
      game.Game.Step(1);
      Assert.True(Guide.IsVisible);
      Assert.DoesNotContain(GameFixture.Scenes, scene => scene is ExitFrontEndToNewGameTransition);

      while (Guide.KeyboardText.Length > 0)
        Guide.PressKey(Keys.Back);
      foreach (char c in "Taken")
        Guide.TypeCharacter(c);
      Guide.PressKey(Keys.Enter);
      game.Game.Step(2);
      Assert.Equal("Game exists!", GameFixture.BoxTitle);
      // Enter answers Yes: the transition starts and the player name is set to the typed one.
      game.Press(Keys.Enter);
      game.Game.Step(1);
      Assert.Contains(GameFixture.Scenes, scene => scene is ExitFrontEndToNewGameTransition);
      Assert.Equal("Taken", PersistentData.instance.PlayerName);
    }

    [Fact]
    public void ContinueGameListsTheSavesAndRefusesToLoadInTrialMode()
    {
      FrontEndScene frontEnd = openFrontEnd("Vega", "Orion");
      // The labels are sorted before comparing because `Directory.GetFiles` does not fix an order.
      Assert.Equal(new[] { "Orion", "Vega" }, frontEnd.MainMenu.Items[2].menu.Items.ConvertAll(item => item.label).OrderBy(label => label));

      game.Choose(frontEnd, "Continue Game", "Vega");
      Assert.Equal("Save/Load", GameFixture.BoxTitle);
      // After 60 frames no load transition has started.
      game.Game.Step(60);
      Assert.DoesNotContain(GameFixture.Scenes, scene => scene is ExitFrontEndToLoadGameTransition);
    }

    [Fact]
    public void ExitAsksAndYesEndsTheGame()
    {
      FrontEndScene frontEnd = openFrontEnd();
      // `_shouldExit` is a private field of `Game`, read through reflection to see whether exit
      // was requested.
      FieldInfo shouldExit = typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance);
      game.Choose(frontEnd, "Exit");
      Assert.Equal("Exit Game", GameFixture.BoxTitle);
      game.Press(Keys.Enter);
      Assert.True((bool)shouldExit.GetValue(game.Game));
      shouldExit.SetValue(game.Game, false);       // the other tests go on with this game
      // `_suppressDraw` is also cleared so the shared game keeps drawing for later tests.
      typeof(Game).GetField("_suppressDraw", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game.Game, false);
    }

    [Fact]
    public void BuyGameShowsWhyTheMarketplaceCannotBeShown()
    {
      FrontEndScene frontEnd = openFrontEnd();
      game.Choose(frontEnd, "Buy Game");
      Assert.Equal("Unable to Show MarketPlace", GameFixture.BoxTitle);
      // The game is still in trial mode.
      Assert.True(Guide.IsTrialMode);
    }
  }
}
