/*
 * Buys each kind of objective at a dock and plays it out in the shared game: bounty, cargo,
 * passengers, escort, hired gun, system saviour, system under attack, dragon and the rift portal.
 * Most tests start with StartDockedAfterFirstWarp, pick an offer through ObjectiveOffered (which
 * redraws the dock's list until one fits), buy it with DockedScene.BuyObjective, then launch, warp
 * and dock. Damage goes straight to a ship's HullModule.DoDamage, where the player's id as
 * attacker makes it the player's kill and -1 makes it no one's. Money, credibility, tokens, hold
 * slots and results scenes are checked against the purchased objective's template.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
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

    /// <summary>
    /// Links in the current galaxy; planet 0 is the home base where a new game docks.
    /// </summary>
    static List<int> linksFrom(int system)
    {
      return Universe.instance.getCurrentCluster().getLinksFrom(system);
    }

    [Fact]
    public void BountyPaysWhenThePlayerDestroysTheTargetAndIsLostToAnyoneElse()
    {
      // Docked at home with both credibilities at 100 and the first warp hint done.
      game.StartDockedAfterFirstWarp("Hunter");
      // two bounty ships in the system (more made as the space scene makes them, where fewer are about)
      for (int i = 0; i < 2 && LocalObjectives.instance.Items.FindAll(item => item.label == "Bounty").Count < 2; i++)
        GameFixture.InSpace(() => ObjectFactory.instance.CreateRandomShip(new ObjectFactory.RandomShipInfo
          { world = Matrix.CreateTranslation(40 + 10 * i, 0, 0), bountyPercentage = 1.0f }));
      List<ModuleObject> targets = new List<ModuleObject>();
      // Each bounty offer is bought and its target kept in the same order, and the test takes the
      // first purchase as Objectives[0].
      foreach (LocalObjectives.AvailableBounty offer in LocalObjectives.instance.Items.FindAll(item => item.label == "Bounty"))
      {
        targets.Add(ModuleObject.GetObject(offer.id));
        DockedScene.instance.BuyObjective(offer);
      }
      Assert.Equal(2, PersistentData.instance.Objectives.Count);
      LocalObjectives.PurchasedBounty first = (LocalObjectives.PurchasedBounty)PersistentData.instance.Objectives[0];
      game.LaunchFromDock();

      int money = PersistentData.instance.Money;
      // The player's id as attacker: the first bounty pays its template's amount.
      GameFixture.Destroy(targets[0], HullModule.EDamageType.ECollision);
      Assert.Equal(money + first.bountyTemplate.bounty, PersistentData.instance.Money);
      // Attacker -1: the second target falls to no one, pays nothing, and its objective is still
      // dropped.
      GameFixture.HullOf(targets[1]).DoDamage(100000, HullModule.EDamageType.ECollision, Vector3.Zero, Vector3.Forward, -1);
      Assert.Equal(money + first.bountyTemplate.bounty, PersistentData.instance.Money);
      Assert.Empty(PersistentData.instance.Objectives);
    }

    [Fact]
    public void CargoDeliveredOnDockingAtItsDestinationPays()
    {
      game.StartDockedAfterFirstWarp("Hauler");
      // Only a cargo whose destination links straight to planet 0, so a single WarpTo reaches it.
      DockedScene.instance.BuyObjective(GameFixture.ObjectiveOffered("Cargo",
        offer => linksFrom(0).Contains(((LocalObjectives.AvailableCargo)offer).template.destinationIndex)));
      LocalObjectives.PurchasedCargo cargo = (LocalObjectives.PurchasedCargo)PersistentData.instance.Objectives[0];
      game.LaunchFromDock();
      game.WarpTo(cargo.template.destinationIndex);
      // Read after the warp and before docking, so only the delivery changes them.
      int money = PersistentData.instance.Money, combatCred = PersistentData.instance.CombatCredibility;
      game.Dock();

      ObjectivesDeliveredScene delivered = Assert.IsType<ObjectivesDeliveredScene>(GameFixture.Scenes.Find(scene => scene is ObjectivesDeliveredScene));
      // The results show the reward text, while the money grows by the numeric reward value.
      Assert.Contains("Cash: " + cargo.template.reward, delivered.Objectives[0].res);
      Assert.Equal(money + cargo.template.rewardValue, PersistentData.instance.Money);
      // Combat credibility grows by riskValue times 50, truncated: a risk value of 0.5 adds 25.
      Assert.Equal(combatCred + (int)(cargo.template.riskValue * 50), PersistentData.instance.CombatCredibility);
      Assert.Empty(PersistentData.instance.Objectives);
      // The cargo slot is freed on delivery.
      Assert.Equal(0, PersistentData.instance.Hold.UsedSlots(Types.EHoldType.ECargo));
    }

    [Fact]
    public void PassengersThreeWarpsLateDoNotPay()
    {
      game.StartDockedAfterFirstWarp("Ferry");
      // Enough money for the hold conversion, which EquipmentOffered finds after setting the
      // planet to tech 10.
      PersistentData.instance.Money = 1000;
      DockedScene.instance.BuyEquipment(GameFixture.EquipmentOffered("Convert hold"));
      game.LaunchFromDock();                      // the berth is fitted at launch
      // The passengers are taken on at a neighbour, so the ride starts away from home.
      int away = linksFrom(0)[0];
      game.WarpTo(away);
      game.Dock();
      game.CloseBoxes();
      // A Transport offer bound anywhere but planet 0.
      DockedScene.instance.BuyObjective(GameFixture.ObjectiveOffered("Transport",
        offer => ((LocalObjectives.AvailableCargo)offer).template.destinationIndex != 0));
      LocalObjectives.PurchasedPassengers passengers = (LocalObjectives.PurchasedPassengers)PersistentData.instance.Objectives[0];
      // the risk levels that sort passengers by danger read back as their own names
      Assert.Equal("Dangerous", Types.instance.getRiskString(Types.instance.getRiskValue(Types.ERisk.EDangerous)));
      int money = PersistentData.instance.Money;
      game.LaunchFromDock();
      // Warps go to 0, then the neighbour, then 0, so the ship docks at home after three warps
      // without calling at the destination.
      for (int warp = 0; warp < 3; warp++)
        game.WarpTo(warp % 2 == 0 ? 0 : away);
      game.Dock();

      ObjectivesDeliveredScene delivered = (ObjectivesDeliveredScene)GameFixture.Scenes.Find(scene => scene is ObjectivesDeliveredScene);
      // The error names the passengers' type; nothing is paid and the objective is gone.
      Assert.Equal(passengers.template.type + " not transported in time, they're not paying!", delivered.Objectives[0].error);
      Assert.Equal(money, PersistentData.instance.Money);
      Assert.Empty(PersistentData.instance.Objectives);
    }
  
    static List<ModuleObject> shipsInSpace()
    {
      // Every object with a small ship hull other than the player's.
      return GameFixture.Objects.FindAll(obj => obj != MainShip.instance && obj.Modules.Exists(m => m is SmallShipHullModule));
    }

    // the escort kept safe: every other ship about is destroyed (not by the player) as the time goes by
    void defendUntil(ModuleObject escort, System.Func<bool> done, int seconds)
    {
      // Stops at the deadline or once done returns true; each pass destroys the other ships with
      // attacker -1, then runs one second of 60 frames.
      for (int second = 0; second < seconds && !done(); second++)
      {
        foreach (ModuleObject ship in shipsInSpace())
          if (ship != escort)
            GameFixture.HullOf(ship).DoDamage(100000, HullModule.EDamageType.ECollision, ship.World.Translation, Vector3.Forward, -1);
        game.Game.Step(60);
      }
    }

    [Fact]
    public void EscortPaysWhenItWarpsOutAndIsLostWhenDestroyed()
    {
      game.StartDockedAfterFirstWarp("Guardian");
      DockedScene.instance.BuyObjective(GameFixture.ObjectiveOffered("Escort"));
      LocalObjectives.PurchasedEscort escort = (LocalObjectives.PurchasedEscort)PersistentData.instance.Objectives[0];
      int money = PersistentData.instance.Money, combatCred = PersistentData.instance.CombatCredibility, tokens = PersistentData.instance.TraderTokens;
      game.LaunchFromDock();
      // The escorted ship, found by the id held in the objective.
      ModuleObject lifter = ModuleObject.GetObject(escort.escortTarget);
      // Up to 250 s until the objective list empties as the escort warps out.
      defendUntil(lifter, () => PersistentData.instance.Objectives.Count == 0, 250);
      Assert.Contains(GameFixture.Scenes, scene => scene is EscortCompleteScene);
      Assert.Equal(money + escort.template.reward, PersistentData.instance.Money);
      // Combat credibility grows by 5 plus 10 times the risk, truncated: risk 0.5 adds 10; one
      // trader token is added.
      Assert.Equal(combatCred + (int)(5f + 10f * escort.template.risk), PersistentData.instance.CombatCredibility);
      Assert.Equal(tokens + 1, PersistentData.instance.TraderTokens);
      game.CloseBoxes();

      // Docked again for a second escort, lost this time to weapon damage from no one.
      game.Dock();
      DockedScene.instance.BuyObjective(GameFixture.ObjectiveOffered("Escort"));
      escort = (LocalObjectives.PurchasedEscort)PersistentData.instance.Objectives[0];
      combatCred = PersistentData.instance.CombatCredibility;
      game.LaunchFromDock();
      lifter = ModuleObject.GetObject(escort.escortTarget);
      GameFixture.HullOf(lifter).DoDamage(100000, HullModule.EDamageType.EWeapon, lifter.World.Translation, Vector3.Forward, -1);
      Assert.Empty(PersistentData.instance.Objectives);
      // Losing the escort costs risk times 30 combat credibility, truncated: risk 0.5 costs 15.
      Assert.Equal(combatCred - (int)(escort.template.risk * 30), PersistentData.instance.CombatCredibility);
    }

    [Fact]
    public void EscortCancelledByDockingWarpsOutAtTheEndOfItsTimerWithThePenaltyOnce()
    {
      game.StartDockedAfterFirstWarp("Escort");
      // Known starting credibilities, so the penalties can be checked exactly.
      PersistentData.instance.CombatCredibility = 40;
      PersistentData.instance.TraderCredibility = 40;
      DockedScene.instance.BuyObjective(GameFixture.ObjectiveOffered("Escort"));
      LocalObjectives.PurchasedEscort escort = (LocalObjectives.PurchasedEscort)PersistentData.instance.Objectives[0];
      // Trader loss is half the combat loss in integer division: a combat loss of 15 gives 7.
      int combatLoss = (int)(escort.template.risk * 30), traderLoss = combatLoss / 2;
      int money = PersistentData.instance.Money;
      game.LaunchFromDock();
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
      // Combat credibility is still 40 less the single loss, so the warp-out adds no second
      // penalty.
      Assert.Equal(40 - combatLoss, PersistentData.instance.CombatCredibility);
    }

    [Fact]
    public void HiredGunCapitalShipFallsOnlyToTheLoanedIonCannonAndPays()
    {
      game.StartDockedAfterFirstWarp("Mercenary");
      // a planet at war with a neighbour, in a galaxy (the fourth) where its target is a capital ship
      PersistentData.instance.CurrentCluster = 3;
      Universe.Galaxy here = Universe.instance.getCurrentSystemInCurrentCluster();
      int enemy = linksFrom(0)[0];
      // Planet 0 set at war with its first link, the system the later warp goes to.
      here.status = Types.EStatus.EWar;
      here.statusGalaxy = enemy;
      // Makes sure special item 0 is listed as available, writing it over the first entry when it
      // is missing.
      if (!PersistentData.instance.SpecialItems.Available.Contains(0))
        PersistentData.instance.SpecialItems.Available[0] = 0;
      DockedScene.instance.BuyObjective(GameFixture.ObjectiveOffered("Hired Gun"));
      // The purchase shows an "Extra Equipment!" box, and at launch the ship carries a plain
      // UserInputWeaponModule (exact type, not a subclass).
      Assert.Equal("Extra Equipment!", GameFixture.BoxTitle);
      LocalObjectives.PurchasedInfiltrate hiredGun = (LocalObjectives.PurchasedInfiltrate)PersistentData.instance.Objectives[0];
      game.LaunchFromDock();
      Assert.Contains(MainShip.instance.Modules, m => m is UserInputWeaponModule && ((WeaponModule)m).GetType() == typeof(UserInputWeaponModule));
      // Each WeaponModule's private weapon is read and the AntiCapitalWeapon picked out.
      Weapon ionCannon = MainShip.instance.Modules.ConvertAll(m => m is WeaponModule ? GameFixture.Read<Weapon>(m, typeof(WeaponModule), "weapon") : null).Find(w => w is AntiCapitalWeapon);
      // its missile leaves from below the ship (0, -0.2, 0), with the ship rolled onto its side
      MainShip.instance.World = Matrix.CreateRotationZ(MathHelper.PiOver2) * Matrix.CreateTranslation(MainShip.instance.World.Translation);
      // Objects listed before firing, so the one object that appears afterwards is the missile.
      List<ModuleObject> before = GameFixture.Objects;
      ionCannon.Fire(MainShip.instance, new Vector3(0.0f, -0.2f, 0.0f), Vector3.Zero, -1);
      ModuleObject missile = GameFixture.Objects.Find(obj => !before.Contains(obj));
      // With the ship rolled 90 degrees about Z, the offset (0, -0.2, 0) becomes (0.2, 0, 0) plus
      // the ship's position, and the missile must start within 0.001 of it.
      Assert.True(Vector3.Distance(Vector3.Transform(new Vector3(0.0f, -0.2f, 0.0f), MainShip.instance.World), missile.World.Translation) < 0.001f);
      // The missile is marked for removal before the warp.
      missile.Remove = true;
      game.WarpTo(enemy);

      // The hired gun's target, a capital ship, in the enemy system.
      ModuleObject capital = ModuleObject.GetObject(hiredGun.target);
      Assert.Contains(capital.Modules, m => m is CapitalShipHullModule);
      HullModule hull = GameFixture.HullOf(capital);
      int health = hull.Health;
      // Ordinary weapon damage of 50 leaves its health unchanged.
      hull.DoDamage(50, HullModule.EDamageType.EWeapon, capital.World.Translation, Vector3.Forward, MainShip.instance.Id);
      Assert.Equal(health, hull.Health);

      // once hit by the ion cannon it launches its fighters, and falls
      int fighters = shipsInSpace().Count;
      hull.DoDamage(1, HullModule.EDamageType.EAntiCapitalWeapon, capital.World.Translation, Vector3.Forward, MainShip.instance.Id);
      for (int frame = 0; frame < 600 && shipsInSpace().Count == fighters; frame++)
        game.Game.Step(1);
      Assert.True(shipsInSpace().Count > fighters);
      int money = PersistentData.instance.Money;
      // Destroyed by the player with the ion cannon; five seconds later the reward scene is up,
      // the bounty paid and the infiltration marked done.
      GameFixture.Destroy(capital, HullModule.EDamageType.EAntiCapitalWeapon);
      game.Game.Step(5 * 60);
      Assert.Contains(GameFixture.Scenes, scene => scene is HiredGunRewardScene);
      Assert.Equal(money + hiredGun.template.bountyTemplate.bounty, PersistentData.instance.Money);
      Assert.True(PersistentData.instance.InfiltrationsCompleted[0]);
      Assert.True(StoryScene.hiredGun);
      // The static story flag is cleared so later tests in the shared game start without it.
      StoryScene.hiredGun = false;
    }
  
    // a neighbour occupied by aliens or pirates, and the System Saviour objective the dock offers against it
    LocalObjectives.PurchasedAlienSystemSaviour takeSystemSaviour(Types.EStatus occupation)
    {
      // The first link is occupied, the other links and planet 0 are at peace, so that planet is
      // the one occupied neighbour.
      int occupied = linksFrom(0)[0];
      foreach (int link in linksFrom(0))
        Universe.instance.CurrentSystems[link].status = link == occupied ? occupation : Types.EStatus.EPeace;
      Universe.instance.getCurrentSystemInCurrentCluster().status = Types.EStatus.EPeace;
      DockedScene.instance.BuyObjective(GameFixture.ObjectiveOffered("System Saviour"));
      return (LocalObjectives.PurchasedAlienSystemSaviour)PersistentData.instance.Objectives[0];
    }

    [Fact]
    public void AlienSystemSaviourDisguisesTheShipAndTheMothershipDownedRestoresItAtHome()
    {
      game.StartDockedAfterFirstWarp("Saviour");
      LocalObjectives.PurchasedAlienSystemSaviour saviour = takeSystemSaviour(Types.EStatus.EOccupiedAlien);
      // The destination is the occupied planet; buying applies the alien disguise.
      int occupied = saviour.template.destinationValue;
      Assert.Equal(PersistentData.EDisguise.EAlien, PersistentData.instance.Disguise);
      game.LaunchFromDock();
      game.WarpTo(occupied);

      ModuleObject mothership = ModuleObject.GetObject(saviour.target);
      Assert.Contains(mothership.Modules, m => m is MotherShipHullModule);
      GameFixture.Destroy(mothership, HullModule.EDamageType.EWeapon);
      // One second after the mothership falls, the planet is at peace and a single collect-ship
      // objective remains.
      game.Game.Step(60);
      Assert.Equal(Types.EStatus.EPeace, Universe.instance.CurrentSystems[occupied].status);
      LocalObjectives.PurchasedCollectShip restore = Assert.IsType<LocalObjectives.PurchasedCollectShip>(Assert.Single(PersistentData.instance.Objectives));

      game.WarpTo(0);
      int money = PersistentData.instance.Money;
      game.Dock();
      Assert.Equal("The Alien Mothership", GameFixture.BoxTitle);     // the story chapter, then the results
      // Up to three B presses, five seconds apart, until the results scene appears; the restore is
      // its second entry.
      for (int box = 0; box < 3 && !GameFixture.Scenes.Exists(scene => scene is ObjectivesDeliveredScene); box++)
      {
        game.Game.Step(300);
        game.Press(Microsoft.Xna.Framework.Input.Keys.Escape);
      }
      ObjectivesDeliveredScene delivered = (ObjectivesDeliveredScene)GameFixture.Scenes.Find(scene => scene is ObjectivesDeliveredScene);
      Assert.Equal("Ship restored.", delivered.Objectives[1].obj);
      Assert.Equal(money + restore.template.cashReward, PersistentData.instance.Money);
      Assert.Equal(PersistentData.EDisguise.ENone, PersistentData.instance.Disguise);
    }

    [Fact]
    public void PirateSystemSaviourAbandonedIsCancelledAndTheShipIsCollectedAtHome()
    {
      game.StartDockedAfterFirstWarp("Deserter");
      LocalObjectives.PurchasedAlienSystemSaviour saviour = takeSystemSaviour(Types.EStatus.EOccupiedPirate);
      // The pirate variant is a subtype of the alien one and applies the pirate disguise.
      Assert.IsType<LocalObjectives.PurchasedPirateSystemSaviour>(saviour);
      Assert.Equal(PersistentData.EDisguise.EPirate, PersistentData.instance.Disguise);
      game.LaunchFromDock();
      game.WarpTo(saviour.template.destinationValue);
      // the new HUD's ship target marker is drawn in the pirate disguise's colour
      MyFramework.Gui.Panel target = GameFixture.Read<MyFramework.Gui.Panel>(SpaceShipHUDScene.instance, typeof(SpaceShipHUDScene), "shipTargetPanel");
      Assert.Equal("target", target.texture);
      Assert.True(target.size.X > 0.0f && target.size.Y > 0.0f);
      // Orange at alpha 150.
      Assert.Equal(new Color(Color.Orange, 150), target.color);
      Assert.NotNull(ModuleObject.GetObject(saviour.target));    // the pirates' leader

      game.WarpTo(0);                             // left without defeating them
      // Leaving makes the objective an incomplete ship collection, still closed at home as "Ship
      // collected." with the disguise removed.
      Assert.IsType<LocalObjectives.PurchasedCollectShipIncomplete>(Assert.Single(PersistentData.instance.Objectives));
      game.Dock();
      ObjectivesDeliveredScene delivered = (ObjectivesDeliveredScene)GameFixture.Scenes.Find(scene => scene is ObjectivesDeliveredScene);
      Assert.Equal("Ship collected.", delivered.Objectives[0].obj);
      Assert.Equal(PersistentData.EDisguise.ENone, PersistentData.instance.Disguise);
    }

    [Fact]
    public void SystemUnderAttackPaysForEachRaiderOnceAllAreDestroyed()
    {
      game.StartDockedAfterFirstWarp("Defender");
      game.LaunchFromDock();
      int attacked = linksFrom(0)[0];
      // Attack status and a system value of 3 are set before the warp; after 7 s the invasion
      // scene holds three raiders.
      Universe.instance.CurrentSystems[attacked].status = Types.EStatus.EPirateAttack;
      PersistentData.instance.SystemValues[attacked] = 3;
      game.WarpTo(attacked);
      game.Game.Step(7 * 60);

      int money = PersistentData.instance.Money;
      // Copied, so destroying raiders while iterating does not change the list being walked.
      List<int> raiders = new List<int>(GameFixture.Read<List<int>>(SystemObjectiveScene.instance, typeof(GenericInvasionObjectiveScene), "targets"));
      Assert.Equal(3, raiders.Count);

      // a local military ship hit by a raider fights it; when it turns on the player later, no one attacked it,
      // and it sends no emergency broadcast
      ModuleObject military = GameFixture.InSpace(() => ObjectFactory.instance.CreateMilitaryShip(MainShip.instance.World * Matrix.CreateTranslation(0, 0, -20), -1, 0.0f, false, 0.5f, Universe.instance.getCurrentSystemInCurrentCluster().government, null));
      // One point of damage from the first raider, then its target switched to the player.
      GameFixture.HullOf(military).DoDamage(1, HullModule.EDamageType.EWeapon, military.World.Translation, Vector3.Forward, raiders[0]);
      game.Game.Step(2);
      ((StateMachineModule)military.Modules.Find(m => m is StateMachineModule)).Data.target = MainShip.instance.Id;
      game.Game.Step(2);
      // The local group's broadcast timer stays at 0.
      Assert.Equal(0.0f, GameFixture.Read<float>(military.Modules.Find(m => m is LocalGroupModule), typeof(LocalGroupModule), "timer"));
      military.Remove = true;

      foreach (int raider in raiders)
        GameFixture.Destroy(ModuleObject.GetObject(raider), HullModule.EDamageType.ECollision);
      game.Game.Step(60);
      Assert.Contains(GameFixture.Scenes, scene => scene is SystemObjectiveCompleteScene);
      // At least 8 credits for each of the 3 raiders: 24 or more.
      Assert.True(PersistentData.instance.Money >= money + 3 * 8);
      Assert.Equal(Types.EStatus.EPeace, Universe.instance.CurrentSystems[attacked].status);
    }

    [Fact]
    public void DragonDestroyedShowsTheDragonsAndPaysCombatCredAndAToken()
    {
      game.StartDockedAfterFirstWarp("Slayer");
      game.LaunchFromDock();
      // A dragon 60 units along -Z, destroyed with the player's id as attacker.
      ModuleObject dragon = GameFixture.InSpace(() => ObjectFactory.instance.CreateDragon(Matrix.CreateTranslation(0, 0, -60)));
      int combatCred = PersistentData.instance.CombatCredibility, tokens = PersistentData.instance.TraderTokens;
      GameFixture.Destroy(dragon, HullModule.EDamageType.EWeapon);
      game.Game.Step(2);
      Assert.Contains(GameFixture.Scenes, scene => scene is DragonMessageBoxScene);
      Assert.True(PersistentData.instance.DragonsKilled[0]);
      // At least 20 combat credibility and exactly one token.
      Assert.True(PersistentData.instance.CombatCredibility >= combatCred + 20);
      Assert.Equal(tokens + 1, PersistentData.instance.TraderTokens);
    }

    [Fact]
    public void RiftPortalIsSoldOnlyForTheWholeSetOfSpecialItemsAndOpensHere()
    {
      game.StartDockedAfterFirstWarp("Collector");
      // The current planet is given the portal flag so EquipmentOffered finds the Rift Portal.
      Universe.instance.getCurrentSystemInCurrentCluster().portal = true;       // the galaxy's highest-tech planet
      LocalEquipment.AvailableItem riftPortal = GameFixture.EquipmentOffered("Rift Portal");
      // The count of special items still to find, quoted at the end of the refusal text.
      int left = PersistentData.instance.SpecialItems.Available.Count;
      DockedScene.instance.BuyEquipment(riftPortal);
      Assert.EndsWith("there are still " + left + " to find.", GameFixture.BoxText);
      MessageBoxScene.CloseMessageBox();

      // Every available special item is moved to purchased; the second purchase then shows no box,
      // sets the portal location to planet 0 and adds a Portal object.
      PersistentData.instance.SpecialItems.Purchased.AddRange(PersistentData.instance.SpecialItems.Available);
      PersistentData.instance.SpecialItems.Available.Clear();
      DockedScene.instance.BuyEquipment(riftPortal);
      Assert.False(MessageBoxScene.MessageBoxSceneActive);
      Assert.Equal(0, PersistentData.instance.ClusterPortalLocation);
      Assert.Contains(GameFixture.Objects, obj => obj is Portal);
    }
  }
}
