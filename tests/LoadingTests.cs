using Microsoft.Xna.Framework;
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

    // loading (in the fixture), then a new game (as FrontEndScene.startGame starts it) docked and launched,
    // which draws with every shader: models, particles, trails, starfield, bloom
    [Fact]
    public void LoadingScreenLoadsEveryAssetThenANewGameDocksAndLaunches()
    {
      Assert.True(game.Game.loaded);
      Assert.IsType<StartScene>(game.SceneAfterLoading);
      game.Reset();

      PersistentData.InitForNewGame("Tester");
      MyFramework.Scene.AddScene(new ExitFrontEndToNewGameTransition(), Device.instance.GraphicsDevice);
      for (int frame = 0; frame < 200 && DockedScene.instance == null; frame++)
        game.Game.RunOneFrame();
      Assert.NotNull(DockedScene.instance);
      Assert.Equal(0, PersistentData.instance.CurrentSystem);

      // a cargo objective for this system is delivered on docking: paid, and listed in "Objectives completed!"
      LocalObjectives.PurchasedCargo cargo = new LocalObjectives.PurchasedCargo();
      cargo.template = new CargoTemplate { destinationIndex = 0, rewardValue = 40, reward = "40", type = "Medicine",
        holdType = Types.EHoldType.ECargo, riskValue = 0.2f };
      PersistentData.instance.Objectives.Add(cargo);
      int money = PersistentData.instance.Money;
      LocalObjectives.instance.CheckForCompletedCargo();
      game.Game.RunOneFrame();
      Assert.Equal(money + 40, PersistentData.instance.Money);
      Assert.Empty(PersistentData.instance.Objectives);
      ObjectivesDeliveredScene delivered = Assert.IsType<ObjectivesDeliveredScene>(GameFixture.LastScene);
      Assert.Contains("Cash: 40", delivered.Objectives[0].res);
      MessageBoxScene.CloseMessageBox();
      game.Game.RunOneFrame();

      // the player kills this galaxy's dragon: "Dragon Killed!" with the dragons, combat cred and a trader token
      int combatCred = PersistentData.instance.CombatCredibility;
      new DragonDeathModule(new MyFramework.ModuleObject()).Dead(MainShip.instance.Id);
      game.Game.RunOneFrame();
      Assert.IsType<DragonMessageBoxScene>(GameFixture.LastScene);
      Assert.True(PersistentData.instance.DragonsKilled[0]);
      Assert.Equal(combatCred + 20, PersistentData.instance.CombatCredibility);
      Assert.Equal(1, PersistentData.instance.TraderTokens);
      MessageBoxScene.CloseMessageBox();
      game.Game.RunOneFrame();

      DockedScene.instance.Launch();
      for (int frame = 0; frame < 10; frame++)
        game.Game.RunOneFrame();
      Assert.Null(DockedScene.instance);
      Assert.NotNull(MainShip.instance);

      // a military capital ship, once attacked, launches its fighters
      MyFramework.Scene.activeScene = SpaceScene.spaceScene;
      MyFramework.ModuleObject capital = ObjectFactory.instance.CreateMilitaryCapitalShip(90.0f, 0.0f, false);
      MyFramework.Scene.activeScene = null;
      int fighters = countObjectsWith<SmallShipHullModule>();
      HullModule hull = (HullModule)capital.Modules.Find(m => m is CapitalShipHullModule);
      hull.DoDamage(1, HullModule.EDamageType.EAntiCapitalWeapon, capital.World.Translation, Vector3.Forward, MainShip.instance.Id);
      for (int frame = 0; frame < 100 && countObjectsWith<SmallShipHullModule>() == fighters; frame++)
        game.Game.RunOneFrame();
      Assert.True(countObjectsWith<SmallShipHullModule>() > fighters);
    }

    static int countObjectsWith<T>()
    {
      System.Reflection.FieldInfo field = typeof(MyFramework.ModuleObject).GetField("list",
        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
      int count = 0;
      foreach (MyFramework.ModuleObject obj in ((System.Collections.Generic.Dictionary<int, MyFramework.ModuleObject>)field.GetValue(null)).Values)
        if (!obj.Remove && obj.Modules.Exists(m => m is T))
          count++;
      return count;
    }
  }
}
