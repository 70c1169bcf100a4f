using MyFramework;
using SpaceShooter;
using Xunit;

namespace FinalRift.Tests
{
  [Collection("Game")]
  public class ObjectiveTests
  {
    readonly GameFixture game;

    public ObjectiveTests(GameFixture fixture)
    {
      game = fixture;
    }

    void launch()
    {
      DockedScene.instance.Launch();
      for (int frame = 0; frame < 5; frame++)
        game.Game.RunOneFrame();
    }

    [Fact]
    public void EscortCancelledByDockingWarpsOutAtTheEndOfItsTimerWithThePenaltyOnce()
    {
      game.StartDocked("Escort");
      PersistentData.instance.CombatCredibility = 40;
      PersistentData.instance.TraderCredibility = 40;
      new LocalObjectives.AvailableEscort(new EscortTemplate { risk = 0.5f, reward = 60 }).purchase();
      LocalObjectives.PurchasedEscort escort = (LocalObjectives.PurchasedEscort)PersistentData.instance.Objectives[0];
      int money = PersistentData.instance.Money;
      launch();
      ModuleObject lifter = ModuleObject.GetObject(escort.escortTarget);
      EscortModule timer = (EscortModule)lifter.Modules.Find(m => m is EscortModule);

      // docking again before the timer ends cancels the escort: 15 combat and 7 trader cred lost
      LocalObjectives.instance.CheckForFailedObjectives();
      Assert.Empty(PersistentData.instance.Objectives);
      Assert.Equal(25, PersistentData.instance.CombatCredibility);
      Assert.Equal(33, PersistentData.instance.TraderCredibility);

      // the Lifter, still in the space scene, warps out when its timer runs out, and nothing is paid
      timer.Process(timer.Timeout - 1.0f);
      timer.Process(2.0f);
      Assert.True(lifter.Remove);
      Assert.Equal(money, PersistentData.instance.Money);
      Assert.Equal(25, PersistentData.instance.CombatCredibility);
    }
  }
}
