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

    FrontEndScene openFrontEnd()
    {
      game.Reset();
      FrontEndScene frontEnd = new FrontEndScene(Game1.instance);
      Scene.AddScene(frontEnd, Device.instance.GraphicsDevice);
      game.Game.Step(2);
      return frontEnd;
    }

    // New Game (A on the second item) opens the keyboard with the last name tried; the name is typed in its place
    void enterName(string name)
    {
      game.Press(Keys.Down);
      game.Press(Keys.Enter);
      Assert.True(Guide.IsVisible);
      while (Guide.KeyboardText.Length > 0)
        Guide.PressKey(Keys.Back);
      foreach (char c in name)
        Guide.TypeCharacter(c);
      game.Game.RunOneFrame();      // the keyboard drawn with what was typed
      Guide.PressKey(Keys.Enter);
      game.Game.Step(2);
    }

    [Fact]
    public void NewGameNameWithACharacterTheFontLacksShowsInvalidNameThenReopensTheKeyboard()
    {
      openFrontEnd();
      enterName("Bob€");
      Assert.Equal("Invalid name!", GameFixture.BoxTitle);

      game.Press(Keys.Escape);
      Assert.True(Guide.IsVisible);
      Assert.Equal("Bob€", Guide.KeyboardText);
      Guide.PressKey(Keys.Escape);
    }
  }
}
