/*
 * Checks a new game's starting state, an XML round trip of the save data, and the cargo hold's
 * slot rules by calling the game's classes directly, without the shared game fixture. Parallel
 * test runs are turned off for the whole assembly, so these never overlap the collection whose
 * tests share the same static instances.
 */
using System.IO;
using System.Xml.Serialization;
using SpaceShooter;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FinalRift.Tests
{
  public class NewGameTests
  {
    // what ExitFrontEndToNewGameTransition and SpaceScene.Init do before the first dock
    static void startNewGame(string name)
    {
      // Persistent data first, then the universe, then the current system copied from the
      // selection (0 for a new game), then the cluster set up for it.
      PersistentData.InitForNewGame(name);
      Universe.instance.initForNewGame();
      PersistentData.instance.CurrentSystem = PersistentData.instance.SelectSystem;
      Universe.instance.initCurrentCluster(SpaceScene.EInitType.ENewGame);
    }

    [Fact]
    public void NewGameStartsDockedAtTheHomeBaseOfOdinsRift()
    {
      startNewGame("Nova");

      Assert.Equal("Nova", PersistentData.instance.PlayerName);
      Assert.Equal(0, PersistentData.instance.CurrentCluster);
      Assert.Equal(0, PersistentData.instance.CurrentSystem);
      // 75 credits and two free cargo slots at the start.
      Assert.Equal(75, PersistentData.instance.Money);
      Assert.Equal(2, PersistentData.instance.Hold.AvailableSlots(Types.EHoldType.ECargo));
      Assert.True(PersistentData.instance.SystemInfo[0]);
      // Twelve galaxies, each named by a single capitalised word.
      Assert.Equal(12, Universe.instance.CurrentSystems.Count);
      foreach (Universe.Galaxy galaxy in Universe.instance.CurrentSystems)
        Assert.Matches("^[A-Z][a-z]+$", galaxy.name);
    }

    [Fact]
    public void SavedGameWithGoodsInTheHoldReadsBack()
    {
      startNewGame("Trader");
      LocalGoods.PurchasedItem goods = new LocalGoods.PurchasedItem();
      goods.template = new GoodsTemplate { name = "Ore", cost = 20, legal = false, combatCred = 3, type = Types.EPlanetType.EIndustrial };
      PersistentData.instance.Goods.Add(goods);
      // One cargo slot taken, as buying does.
      PersistentData.instance.Hold.Store(goods.template.holdType);

      XmlSerializer serializer = new XmlSerializer(typeof(PersistentData.DynamicData));
      MemoryStream stream = new MemoryStream();
      serializer.Serialize(stream, PersistentData.instance.SavableData);
      // Rewound so Deserialize reads from the start of what was written.
      stream.Position = 0;
      PersistentData.DynamicData loaded = (PersistentData.DynamicData)serializer.Deserialize(stream);

      GoodsTemplate template = loaded.goods[0].template;
      Assert.Equal("Ore", template.name);
      Assert.Equal(20, template.cost);
      Assert.False(template.legal);
      // holdType and objectiveIndex were never set above, so their defaults survive the round
      // trip.
      Assert.Equal(Types.EHoldType.ECargo, template.holdType);
      Assert.Equal(-1, template.objectiveIndex);
      Assert.Equal(1, loaded.hold.UsedSlots(Types.EHoldType.ECargo));
      Assert.Equal(0, loaded.selectSystem);
    }

    [Fact]
    public void GoodsFillTheCargoHoldButSpecialItemsTakeNoSlot()
    {
      // Two slots: after one goods item there is room, after two none; passengers need a berth the
      // hold lacks; ENone always fits; releasing one leaves one used.
      Hold hold = new Hold(2);
      GoodsTemplate goods = new GoodsTemplate();
      GoodsTemplate specialItem = new GoodsTemplate { holdType = Types.EHoldType.ENone };

      hold.Store(goods.holdType);
      Assert.True(hold.CanContain(goods.holdType));
      hold.Store(goods.holdType);
      Assert.False(hold.CanContain(goods.holdType));
      Assert.False(hold.CanContain(Types.EHoldType.EPassengers));
      Assert.True(hold.CanContain(specialItem.holdType));

      hold.Release(goods.holdType);
      Assert.True(hold.CanContain(goods.holdType));
      Assert.Equal(1, hold.UsedSlots(Types.EHoldType.ECargo));
    }
  }
}
