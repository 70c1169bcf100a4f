using System.IO;
using Microsoft.Xna.Framework;
using SpaceShooter;
using Xunit;

namespace FinalRift.Tests
{
  // Runs the game's own start (a window: under xvfb-run on a machine without a display).
  public class LoadingTests
  {
    // one game per process: loading, then a new game (as FrontEndScene.startGame starts it) docked and launched,
    // which draws with every shader: models, particles, trails, starfield, bloom
    [Fact]
    public void LoadingScreenLoadsEveryAssetThenANewGameDocksAndLaunches()
    {
      System.Environment.SetEnvironmentVariable("FINALRIFT_STORAGE", Path.Combine(Path.GetTempPath(), "finalrift-tests"));
      using (Game1 game = new Game1())
      {
        game.Components.Add(new VirtualGamePad(game));
        for (int frame = 0; frame < 2000 && !game.loaded; frame++)
          game.RunOneFrame();

        Assert.True(game.loaded);
        game.RunOneFrame();
        Assert.IsType<StartScene>(lastScene());

        PersistentData.InitForNewGame("Tester");
        MyFramework.Scene.AddScene(new ExitFrontEndToNewGameTransition(), Device.instance.GraphicsDevice);
        for (int frame = 0; frame < 200 && DockedScene.instance == null; frame++)
          game.RunOneFrame();
        Assert.NotNull(DockedScene.instance);
        Assert.Equal(0, PersistentData.instance.CurrentSystem);

        DockedScene.instance.Launch();
        for (int frame = 0; frame < 10; frame++)
          game.RunOneFrame();
        Assert.Null(DockedScene.instance);
        Assert.NotNull(MainShip.instance);
      }
    }

    static MyFramework.Scene lastScene()
    {
      System.Reflection.FieldInfo field = typeof(MyFramework.Scene).GetField("scenes",
        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
      System.Collections.Generic.List<MyFramework.Scene> scenes = (System.Collections.Generic.List<MyFramework.Scene>)field.GetValue(null);
      return scenes[scenes.Count - 1];
    }
  }
}
