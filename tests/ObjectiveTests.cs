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
      PersistentData.instance.SetHint(PersistentData.EHint.EFirstWarp);      // objectives open after the first warp
      DockedScene.instance.BuyObjective(GameFixture.ObjectiveOffered("Escort"));
      LocalObjectives.PurchasedEscort escort = (LocalObjectives.PurchasedEscort)PersistentData.instance.Objectives[0];
      int combatLoss = (int)(escort.template.risk * 30), traderLoss = combatLoss / 2;
      int money = PersistentData.instance.Money;
      launch();
      ModuleObject lifter = ModuleObject.GetObject(escort.escortTarget);
      EscortModule timer = (EscortModule)lifter.Modules.Find(m => m is EscortModule);

      // docking again before the timer ends cancels the escort, with its cred penalty
      LocalObjectives.instance.CheckForFailedObjectives();
      Assert.Empty(PersistentData.instance.Objectives);
      Assert.Equal(40 - combatLoss, PersistentData.instance.CombatCredibility);
      Assert.Equal(40 - traderLoss, PersistentData.instance.TraderCredibility);

      // the Lifter, still in the space scene, warps out when its timer runs out, and nothing is paid
      timer.Process(timer.Timeout - 1.0f);
      timer.Process(2.0f);
      Assert.True(lifter.Remove);
      Assert.Equal(money, PersistentData.instance.Money);
      Assert.Equal(40 - combatLoss, PersistentData.instance.CombatCredibility);
    }
  }
}
