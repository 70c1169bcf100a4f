using SpaceShooter;
using Xunit;

namespace FinalRift.Tests
{
  [Collection("Game")]
  public class LoadingTests
  {
    readonly GameFixture game;

    public LoadingTests(GameFixture fixture)
    {
      game = fixture;
    }

    // loading (in the fixture) ends at the title; a new game, as FrontEndScene.startGame starts it, docks at the
    // home base and launches, drawn with every shader: models, particles, trails, starfield, bloom; then left
    [Fact]
    public void LoadingScreenLoadsEveryAssetThenANewGameDocksAndLaunches()
    {
      Assert.True(game.Game.loaded);
      Assert.IsType<StartScene>(game.SceneAfterLoading);
      // read from the fixture, as the presence has moved on since loading
      Assert.Equal(Microsoft.Xna.Framework.GamerServices.GamerPresenceMode.StartingGame, game.PresenceAfterLoading);

      game.StartDocked("Tester");
      Assert.NotNull(DockedScene.instance);
      Assert.Equal(0, PersistentData.instance.CurrentSystem);

      DockedScene.instance.Launch();
      // RunOneFrame rather than Step, so each frame is drawn too
      for (int frame = 0; frame < 10; frame++)
        game.Game.RunOneFrame();
      Assert.Null(DockedScene.instance);
      Assert.NotNull(MainShip.instance);

      // leaving space releases the particles' and trails' own vertex declarations, not the shared one
      game.Reset();
      Assert.False(Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture.VertexDeclaration.IsDisposed);
    }
  }
}
