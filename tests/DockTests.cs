/*
 * xUnit tests that drive the docked game through a shared GameFixture. Each test starts docked
 * under its own name and sets PersistentData values directly. It then calls DockedScene methods or
 * presses keys through the fixture's virtual pad, and checks the message box titles and texts
 * along with the resulting persistent state. Private fields of scenes are read by reflection
 * through GameFixture.Read. The invalid helper closes each refusal box before asserting, so a
 * failed check does not leave a box open for the next test.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using MyFramework;
using SpaceShooter;
using Xunit;

namespace FinalRift.Tests
{
  /// <summary>
  /// Every test in the "Game" collection shares one fixture. xUnit runs them one after another, so
  /// they never touch the static instances such as PersistentData at the same time.
  /// </summary>
  [Collection("Game")]
  public class DockTests
  {
    readonly GameFixture game;

    public DockTests(GameFixture fixture)
    {
      game = fixture;
    }

    // Hazard played with the left stick, steering the sphere back to the centre, until the results box
    void playHazard(GambleScene hazard)
    {
      Scene.AddScene(hazard, Device.instance.GraphicsDevice);
      // Open goes false when the scene is deinitialised at the end of the game, so the loop
      // advances one frame per pass until then.
      while (GambleScene.Open)
      {
        // The aim point is the sphere's position half a second ahead, found from the private dot
        // and velocity fields.
        Vector2 aim = GameFixture.Read<Vector2>(hazard, typeof(GambleScene), "dot") + GameFixture.Read<Vector2>(hazard, typeof(GambleScene), "velocity") * 0.5f;
        // Each arrow key is held only while the predicted offset is more than 0.05 on the matching
        // side. Inside that band on an axis, neither key is held.
        game.Pad.Hold(Keys.Left, aim.X > 0.05f);
        game.Pad.Hold(Keys.Right, aim.X < -0.05f);
        game.Pad.Hold(Keys.Up, aim.Y > 0.05f);
        game.Pad.Hold(Keys.Down, aim.Y < -0.05f);
        game.Game.Step(1);
      }
      // The keys are released so that later steps and tests start with the pad at rest.
      foreach (Keys key in new[] { Keys.Left, Keys.Right, Keys.Up, Keys.Down })
        game.Pad.Hold(key, false);
    }

    [Fact]
    public void HazardWonHandsOnAPieceOfTheCanteensGossipUnpaid()
    {
      game.StartDocked("Gambler");
      // this Canteen's planet information as the only gossip
      do
        LocalGossip.instance.initForLocalSystem();
      while (!LocalGossip.instance.Items.Exists(item => item.label == "Planet Info"));
      LocalGossip.instance.Items.RemoveAll(item => item.label != "Planet Info");
      LocalGossip.Item gossip = LocalGossip.instance.Items[0];
      int money = PersistentData.instance.Money;
      // The known planets are counted now, so the test can check later that the win adds exactly
      // one.
      int planetsKnown = Array.FindAll(PersistentData.instance.SystemInfo, known => known).Length;

      // Difficulty 0 gives the weakest push. The trader amount of at least 5 then shows the game
      // reached a tier of 0.6 or above, which is the one that wins gossip.
      playHazard(new GambleScene(new GambleTemplate { difficulty = 0.0f }));
      // One more frame runs before the scene added by payOut is read as LastScene.
      game.Game.RunOneFrame();

      GambleDetailsScene results = Assert.IsType<GambleDetailsScene>(GameFixture.LastScene);
      Assert.True(GameFixture.Read<int>(results, typeof(GambleDetailsScene), "traderAmount") >= 5);
      Assert.Equal(gossip.hazardText, GameFixture.Read<string>(results, typeof(GambleDetailsScene), "gossip"));
      // The won gossip is taken off the Canteen's list.
      Assert.Empty(LocalGossip.instance.Items);
      Assert.Equal(planetsKnown + 1, Array.FindAll(PersistentData.instance.SystemInfo, known => known).Length);
      // Money changes only by the results box's cash amount, which shows the gossip itself was
      // free.
      Assert.Equal(money + GameFixture.Read<int>(results, typeof(GambleDetailsScene), "cashAmount"), PersistentData.instance.Money);
      // The money-transaction switch is back on after the win.
      Assert.True(LocalGossip.AllowMoneyTransation);
    }
  
    /// <summary>
    /// Title and text are read first, the box is closed, and only then is the title asserted. This
    /// way a failing assertion still leaves no box open.
    /// </summary>
    static string invalid(string what)
    {
      string title = GameFixture.BoxTitle, text = GameFixture.BoxText;
      MessageBoxScene.CloseMessageBox();
      Assert.Equal(what, title);
      return text;
    }

    [Fact]
    public void GetObjectiveTakesItOnOrSaysWhyNot()
    {
      game.StartDocked("Trader");
      DockedScene dock = DockedScene.instance;
      LocalObjectives.AvailableItem cargo = GameFixture.ObjectiveOffered("Cargo");
      LocalObjectives.AvailableItem transport = GameFixture.ObjectiveOffered("Transport");

      // Both credibilities start high, so the first refusal can only come from the lock, which the
      // EFirstWarp hint then lifts.
      PersistentData.instance.TraderCredibility = 100;
      PersistentData.instance.CombatCredibility = 100;
      dock.BuyObjective(cargo);
      Assert.Equal("This feature is locked.", invalid("Invalid Purchase!"));
      // Each block that follows breaks one condition, checks the refusal, and restores the
      // condition before the next block.
      PersistentData.instance.SetHint(PersistentData.EHint.EFirstWarp);
      PersistentData.instance.TraderCredibility = 0;
      dock.BuyObjective(cargo);
      Assert.StartsWith("Not enough Trader Cred", invalid("Invalid Purchase!"));
      PersistentData.instance.TraderCredibility = 100;
      PersistentData.instance.CombatCredibility = 0;
      dock.BuyObjective(cargo);
      Assert.StartsWith("Not enough Combat Cred", invalid("Invalid Purchase!"));
      PersistentData.instance.CombatCredibility = 100;
      PersistentData.instance.Disguise = PersistentData.EDisguise.EAlien;
      dock.BuyObjective(cargo);
      Assert.StartsWith("You cannot get more objectives", invalid("Invalid Purchase!"));
      PersistentData.instance.Disguise = PersistentData.EDisguise.ENone;
      dock.BuyObjective(transport);
      Assert.StartsWith("Must convert a cargo hold", invalid("Invalid Purchase!"));

      // With two cargo slots stored, the cargo objective no longer fits. Releasing one of them
      // leaves room for it.
      PersistentData.instance.Hold.Store(Types.EHoldType.ECargo);
      PersistentData.instance.Hold.Store(Types.EHoldType.ECargo);
      dock.BuyObjective(cargo);
      Assert.StartsWith("Cargo hold too small", invalid("Invalid Purchase!"));
      PersistentData.instance.Hold.Release(Types.EHoldType.ECargo);

      dock.BuyObjective(cargo);
      Assert.False(MessageBoxScene.MessageBoxSceneActive);
      Assert.IsType<LocalObjectives.PurchasedCargo>(Assert.Single(PersistentData.instance.Objectives));
      Assert.DoesNotContain(cargo, LocalObjectives.instance.Items);
      // Two slots are in use: the one the test still stores plus the one the objective took.
      Assert.Equal(2, PersistentData.instance.Hold.UsedSlots(Types.EHoldType.ECargo));
    }

    [Fact]
    public void CancelObjectiveCostsCredAndFreesItsHold()
    {
      game.StartDockedAfterFirstWarp("Quitter");
      DockedScene.instance.BuyObjective(GameFixture.ObjectiveOffered("Cargo"));
      LocalObjectives.PurchasedCargo cargo = (LocalObjectives.PurchasedCargo)PersistentData.instance.Objectives[0];
      // The penalty is riskValue × 40, truncated. Combat cred loses half of it by integer
      // division, so riskValue 0.5 gives 20 and 10. Both credibilities are expected to start at
      // 100.
      int penalty = (int)(cargo.template.riskValue * 40);

      DockedScene.instance.CancelObjective(cargo);
      Assert.Equal("Objectives Cancelled!", GameFixture.BoxTitle);
      Assert.Empty(PersistentData.instance.Objectives);
      Assert.Equal(0, PersistentData.instance.Hold.UsedSlots(Types.EHoldType.ECargo));
      Assert.Equal(100 - penalty, PersistentData.instance.TraderCredibility);
      Assert.Equal(100 - penalty / 2, PersistentData.instance.CombatCredibility);
    }

    [Fact]
    public void BuyEquipmentChargesCashOrSaysWhyNotAndTrialModeRefusesTwoItems()
    {
      game.StartDocked("Engineer");
      DockedScene dock = DockedScene.instance;
      PersistentData.instance.TraderCredibility = 100;
      PersistentData.instance.CombatCredibility = 100;
      // Guide.IsTrialMode starts true, so these two items are refused whatever the cash and
      // credibility.
      dock.BuyEquipment(GameFixture.EquipmentOffered("Targeting Computer"));
      Assert.Equal("Unable to purchase this equipment in Trial mode!", invalid("Invalid Purchase!"));
      dock.BuyEquipment(GameFixture.EquipmentOffered("Improved Energy Cell"));
      Assert.Equal("Unable to purchase this equipment in Trial mode!", invalid("Invalid Purchase!"));

      LocalEquipment.AvailableItem hold = GameFixture.EquipmentOffered("Extra hold");
      // With no cash, the refusal about money comes before the disguise check tested next.
      PersistentData.instance.Money = 0;
      dock.BuyEquipment(hold);
      Assert.StartsWith("Not enough Cash", invalid("Invalid Purchase!"));
      PersistentData.instance.Money = 1000;
      PersistentData.instance.Disguise = PersistentData.EDisguise.EPirate;
      dock.BuyEquipment(hold);
      Assert.StartsWith("You cannot purchase any equipment in this disguised ship", invalid("Invalid Purchase!"));
      PersistentData.instance.Disguise = PersistentData.EDisguise.ENone;

      // With every check now passing, the purchase goes through silently and charges cash.
      dock.BuyEquipment(hold);
      Assert.False(MessageBoxScene.MessageBoxSceneActive);
      Assert.True(PersistentData.instance.Money < 1000);
      Assert.Contains(PersistentData.instance.Equipment, item => item.label == "Extra hold");
      dock.BuyEquipment(GameFixture.EquipmentOffered("Mine Detector"));
      Assert.StartsWith("An Upgraded Radar is required", invalid("Invalid Purchase!"));
      dock.BuyEquipment(GameFixture.EquipmentOffered("Snare Laser"));
      Assert.StartsWith("This equipment is locked!", invalid("Invalid Purchase!"));
      LocalEquipment.AvailableItem refuel = GameFixture.EquipmentOffered("Replenish Fuel");
      // The first purchase succeeds, and only the second one is refused.
      dock.BuyEquipment(refuel);
      dock.BuyEquipment(refuel);
      Assert.Equal("Your ship already has this equipment.", invalid("Invalid Purchase!"));
    }

    [Fact]
    public void SellingTheOnlyWeaponAsksFirstThenPaysForIt()
    {
      game.StartDocked("Pacifist");
      // The ship's Add Weapon item is its only weapon, which is why the sale asks for confirmation
      // first.
      LocalEquipment.PurchasedItem laser = PersistentData.instance.Equipment.Find(item => item is LocalEquipment.PurchasedAddWeapon);
      int money = PersistentData.instance.Money;
      DockedScene.instance.SellEquipment(laser);
      Assert.Equal("Confirm Sell", GameFixture.BoxTitle);
      // Escape gives the No answer, so the laser stays fitted.
      game.Press(Keys.Escape);                    // No
      Assert.Contains(laser, PersistentData.instance.Equipment);

      DockedScene.instance.SellEquipment(laser);  // asked only once
      Assert.DoesNotContain(laser, PersistentData.instance.Equipment);
      Assert.True(PersistentData.instance.Money > money);
      // The sold laser shows up again among the dock's offers.
      Assert.Contains(LocalEquipment.instance.Items, item => item.label == laser.label);
    }

    [Fact]
    public void BuyGoodsWithCashOrATraderTokenAndASpecialItemCountsTowardsTheRiftPortal()
    {
      game.StartDocked("Merchant");
      game.CloseBoxes();
      DockedScene dock = DockedScene.instance;
      PersistentData.instance.Money = 1000;
      PersistentData.instance.CombatCredibility = 100;
      // The first goods that are not a special item are picked, and they take one cargo slot.
      LocalGoods.AvailableItem first = (LocalGoods.AvailableItem)LocalGoods.instance.Items.Find(item => !((LocalGoods.AvailableItem)item).specialColour);
      dock.BuyGoods(first);
      Assert.Equal(1000 - first.template.cost, PersistentData.instance.Money);
      Assert.Equal(1, PersistentData.instance.Hold.UsedSlots(Types.EHoldType.ECargo));

      // with a Trader Token the dock asks; Yes pays with the token
      PersistentData.instance.TraderTokens = 1;
      LocalGoods.AvailableItem second = (LocalGoods.AvailableItem)LocalGoods.instance.Items.Find(item => !((LocalGoods.AvailableItem)item).specialColour);
      game.Choose(dock, "Goods", "Buy Goods", second.template.name);
      Assert.Equal("Trader Tokens", GameFixture.BoxTitle);
      // Enter answers Yes, and two steps let the purchase finish.
      game.Press(Keys.Enter);
      game.Game.Step(2);
      Assert.Equal(0, PersistentData.instance.TraderTokens);
      // Cash is unchanged from after the first purchase, so the token paid for the second goods.
      Assert.Equal(1000 - first.template.cost, PersistentData.instance.Money);
      Assert.Equal(2, PersistentData.instance.Goods.Count);

      // this planet's special item (one of the galaxy's six placed here), which takes no hold
      if (!PersistentData.instance.SpecialItems.Available.Contains(0))
        PersistentData.instance.SpecialItems.Available[0] = 0;
      // The goods are rebuilt after special item 0 has been made available, so the new list
      // includes it as a special-colour item.
      LocalGoods.instance.initForLocalSystem();
      LocalGoods.AvailableItem special = (LocalGoods.AvailableItem)LocalGoods.instance.Items.Find(item => ((LocalGoods.AvailableItem)item).specialColour);
      // Buying the special item should take it out of Available, leaving one fewer.
      int left = PersistentData.instance.SpecialItems.Available.Count - 1;
      dock.BuyGoods(special);
      Assert.IsType<SpecialItemMessageBoxScene>(GameFixture.LastScene);
      Assert.Contains(0, PersistentData.instance.SpecialItems.Purchased);
      Assert.Equal(left, PersistentData.instance.SpecialItems.Available.Count);
      // Buying a special item sets the signed-in gamer's presence to Score.
      Assert.Equal(GamerPresenceMode.Score, Gamer.SignedInGamers[PlayerIndex.One].Presence.PresenceMode);
    }

    [Fact]
    public void SellGoodsPaysTheLocalPriceTripleForDesiredGoodsAndMilitaryRefusesIllegalGoods()
    {
      game.StartDocked("Smuggler");
      PersistentData.instance.Money = 1000;
      PersistentData.instance.CombatCredibility = 100;
      Universe.Galaxy here = Universe.instance.getCurrentSystemInCurrentCluster();
      LocalGoods.AvailableItem goods = (LocalGoods.AvailableItem)LocalGoods.instance.Items.Find(item => !((LocalGoods.AvailableItem)item).specialColour);
      DockedScene.instance.BuyGoods(goods);
      LocalGoods.PurchasedItem bought = PersistentData.instance.Goods[0];
      PersistentData.instance.TraderCredibility = 50;
      int money = PersistentData.instance.Money, trader = PersistentData.instance.TraderCredibility;

      // Illegal goods at a Military government are refused. Marking them legal again lets the sale
      // go ahead.
      here.government = Types.EGovernment.EMilitary;
      bought.template.legal = false;
      DockedScene.instance.SellGoods(bought);
      Assert.StartsWith("As upstanding citizens of a Military Government", invalid("Invalid Sale!"));
      bought.template.legal = true;

      DockedScene.instance.SellGoods(bought);
      Assert.Equal("Goods Sold", GameFixture.BoxTitle);
      int price = PersistentData.instance.Money - money;
      // Trader cred grows by half the profit over cost, rounded up, so a profit of 15 adds 8.
      Assert.Equal(trader + (int)System.Math.Ceiling((price - bought.template.cost) * 0.5f), PersistentData.instance.TraderCredibility);
      Assert.Empty(PersistentData.instance.Goods);
      MessageBoxScene.CloseMessageBox();

      // the same goods wanted here (Insider Dealing bought): three times the price, and a Trader Token
      if (here.desiredGoods == null)
        here.desiredGoods = new Universe.Galaxy.DesiredGoods();
      // Insider Dealing is marked as bought for this planet. The goods go back into the hold and
      // are renamed to the planet's desired goods, so the sale counts as desired.
      PersistentData.instance.DesiredGoods[here.index] = PersistentData.EDesiredGoodsState.EPurchased;
      PersistentData.instance.Goods.Add(bought);
      PersistentData.instance.Hold.Store(bought.template.holdType);
      bought.template.name = here.desiredGoods.GetDesiredGoods().name;
      money = PersistentData.instance.Money;
      int tokens = PersistentData.instance.TraderTokens;
      DockedScene.instance.SellGoods(bought);
      Assert.Equal("Desired Goods Sold!", GameFixture.BoxTitle);
      // Desired goods sell for three times the price the first sale paid.
      Assert.Equal(money + 3 * price, PersistentData.instance.Money);
      Assert.Equal(tokens + 1, PersistentData.instance.TraderTokens);
    }
  
    static LocalGossip.AvailableItem gossipOffered(string label)
    {
      return GameFixture.Offered<LocalGossip.AvailableItem>(LocalGossip.instance.Items, LocalGossip.instance.initForLocalSystem, label);
    }

    static int count(bool[] flags)
    {
      // Returns the number of true flags.
      return System.Array.FindAll(flags, flag => flag).Length;
    }

    [Fact]
    public void EachKindOfCanteenGossipTakesEffectWhenBought()
    {
      game.StartDocked("Listener");
      DockedScene dock = DockedScene.instance;
      PersistentData.instance.Money = 1000;
      PersistentData.instance.CombatCredibility = 100;
      Universe.instance.getCurrentSystemInCurrentCluster().stability = Types.EStability.EStable;   // signatures are sold here

      int planetsKnown = count(PersistentData.instance.SystemInfo);
      dock.BuyGossip(gossipOffered("Planet Info"));
      Assert.StartsWith("Planet info for ", invalid("Planet Information"));
      Assert.Equal(planetsKnown + 1, count(PersistentData.instance.SystemInfo));

      dock.BuyGossip(gossipOffered("Insider Dealing"));
      Assert.Equal("Insider Dealing Info", GameFixture.BoxTitle);
      MessageBoxScene.CloseMessageBox();
      // Insider Dealing marks at least one planet's desired goods as purchased.
      Assert.Contains(PersistentData.EDesiredGoodsState.EPurchased, PersistentData.instance.DesiredGoods);

      dock.BuyGossip(gossipOffered("Dragon Location"));
      MessageBoxScene.CloseMessageBox();
      // Buying Dragon Location stores the current cluster's dragon index.
      Assert.Equal(Universe.instance.getCurrentCluster().DragonIndex, PersistentData.instance.DragonLocation);

      dock.BuyGossip(gossipOffered("Dragon Signature"));
      MessageBoxScene.CloseMessageBox();
      Assert.Contains(PersistentData.instance.Gossip, item => item is LocalGossip.PurchasedDragonSignature);

      // The special item's gossip is labelled with the item's name followed by " Location".
      dock.BuyGossip(gossipOffered(Universe.instance.getCurrentSpecialItem() + " Location"));
      MessageBoxScene.CloseMessageBox();
      Assert.Contains(PersistentData.instance.Gossip, item => item.specialItemSystem >= 0);
      Assert.True(PersistentData.instance.Money < 1000);

      // With no cash, even a gossip that was bought before is refused.
      PersistentData.instance.Money = 0;
      dock.BuyGossip(gossipOffered("Planet Info"));
      Assert.StartsWith("Not enough Cash", invalid("Invalid Purchase!"));
    }

    // five pieces of gossip, one of them not for sale (the dragon's location, once the dragon is slain): the
    // canteen opens on the other four and draws
    [Fact]
    public void CanteenWithGossipNotForSaleOpensOnTheRestAndDraws()
    {
      game.StartDocked("Listener");
      game.LaunchFromDock();
      List<LocalGossip.Item> gossip = LocalGossip.instance.Items;
      // The gossip is rebuilt up to 300 times until there are at least five items, one of them
      // Dragon Location.
      for (int n = 0; n < 300 && (gossip.Count < 5 || !gossip.Exists(item => item.label == "Dragon Location")); n++)
        LocalGossip.instance.initForLocalSystem();
      LocalGossip.Item dragon = gossip.Find(item => item.label == "Dragon Location");
      // The list becomes four other items followed by the dragon's location: five in all.
      List<LocalGossip.Item> others = gossip.FindAll(item => item != dragon).GetRange(0, 4);
      gossip.Clear();
      gossip.AddRange(others);
      gossip.Add(dragon);
      // The current cluster's dragon is marked killed before docking again, which takes its
      // location off sale.
      PersistentData.instance.DragonsKilled[Universe.instance.getCurrentCluster().Index] = true;
      game.Dock();
      game.CloseBoxes();

      game.Choose(DockedScene.instance, "Canteen");
      game.Game.RunOneFrame();
      // The active menu is read from MenuScene's private activeMenu field.
      MenuScene.Menu menu = GameFixture.Read<MenuScene.Menu>(DockedScene.instance, typeof(MenuScene), "activeMenu");
      Assert.Equal(4, menu.Items.Count);
      Assert.DoesNotContain(menu.Items, item => item.label == "Dragon Location");
    }

    [Fact]
    public void LaunchRebuildsTheShipWithItsEquipmentAndRefuels()
    {
      game.StartDocked("Mechanic");
      PersistentData.instance.Money = 1000;
      PersistentData.instance.TraderCredibility = 100;
      DockedScene.instance.BuyEquipment(GameFixture.EquipmentOffered("Replenish Fuel"));
      DockedScene.instance.BuyEquipment(GameFixture.EquipmentOffered("Fuel Tank Upgrade"));
      // sold and bought back, each is the same equipment again
      foreach (string label in new[] { "Replenish Fuel", "Fuel Tank Upgrade" })
      {
        DockedScene.instance.SellEquipment(PersistentData.instance.Equipment.Find(item => item.label == label));
        // Each item is sold and then bought back from the dock's offers before launch.
        DockedScene.instance.BuyEquipment((LocalEquipment.AvailableItem)LocalEquipment.instance.Items.Find(item => item.label == label));
      }
      MainShip docked = MainShip.instance;
      // The tank is emptied so the check can show that launch refills it to BurnTime.
      PersistentData.instance.Fuel = 0.0f;

      DockedScene.instance.Launch();
      // Two frames let the launch build the new ship.
      game.Game.Step(2);
      Assert.NotSame(docked, MainShip.instance);
      // The burn time includes the Fuel Tank Upgrade that was bought back.
      Assert.Equal(ThrustModule.BasicBurnTime + ThrustModule.BurnTimeUpgrade, MainShip.instance.ThrustModule.BurnTime);
      Assert.Equal(MainShip.instance.ThrustModule.BurnTime, PersistentData.instance.Fuel);
      Assert.Contains(MainShip.instance.Modules, module => module is UserInputWeaponModule);

      // the Replenish Fuel equipment refills the tank in flight
      PersistentData.instance.Fuel = 0.0f;
      // At ReplenishFuelModule's 0.25 per second, a fuel level of 1.0 takes 4 seconds, which 240
      // steps give at 60 steps per second.
      game.Game.Step(240);
      Assert.InRange(PersistentData.instance.Fuel, 0.9f, 1.1f);
    }

    [Fact]
    public void HelpAndTheDetailsOfEachKindOfItemOpenFromTheDock()
    {
      game.StartDocked("Reader");
      game.CloseBoxes();
      game.Press(Keys.Y);                         // help on the focused item, Objectives
      Assert.Equal("Objectives", GameFixture.BoxTitle);
      game.Press(Keys.Escape);

      game.Choose(DockedScene.instance, "Objectives", "Get Objective", "Cargo");
      game.CloseBoxes();
      game.Press(Keys.X);                         // details of the focused objective
      Assert.Equal("Cargo details", GameFixture.BoxTitle);
      game.Press(Keys.Escape);

      PersistentData.instance.CombatCredibility = 100;
      GenericDockItem[] items =
      {
        GameFixture.ObjectiveOffered("Transport"), GameFixture.ObjectiveOffered("Escort"),
        LocalGoods.instance.Items[0], PersistentData.instance.Equipment.Find(item => item is LocalEquipment.PurchasedAddWeapon),
        GameFixture.EquipmentOffered("Extra hold"),
      };
      // Each title lines up by index with the item above it.
      string[] titles = { "Transport details", "Escort details", "Goods details", "Needle Laser", "Extra hold" };
      for (int i = 0; i < items.Length; i++)
      {
        // Each item's details are opened through Help, just as the X key does from the dock.
        Help.instance.DisplayHelp(items[i].DetailsMessage, items[i]);
        game.Game.RunOneFrame();
        Assert.Equal(titles[i], GameFixture.BoxTitle);
        MessageBoxScene.CloseMessageBox();
        // One step after closing lets the box go before the next item opens.
        game.Game.Step(1);
      }
    }
  }
}
