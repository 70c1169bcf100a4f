using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MyFramework;
using SpaceShooter;
using Xunit;

namespace FinalRift.Tests
{
  [Collection("Game")]
  public class DockTests
  {
    readonly GameFixture game;

    public DockTests(GameFixture fixture)
    {
      game = fixture;
    }

    static T field<T>(object obj, string name)
    {
      return (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
    }

    // Hazard played with the left stick, steering the sphere back to the centre, until the results box
    void playHazard(GambleScene hazard)
    {
      Scene.AddScene(hazard, Device.instance.GraphicsDevice);
      while (GambleScene.Open)
      {
        Vector2 aim = field<Vector2>(hazard, "dot") + field<Vector2>(hazard, "velocity") * 0.5f;
        game.Pad.Hold(Keys.Left, aim.X > 0.05f);
        game.Pad.Hold(Keys.Right, aim.X < -0.05f);
        game.Pad.Hold(Keys.Up, aim.Y > 0.05f);
        game.Pad.Hold(Keys.Down, aim.Y < -0.05f);
        game.Game.Step(1);
      }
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
      int planetsKnown = Array.FindAll(PersistentData.instance.SystemInfo, known => known).Length;

      playHazard(new GambleScene(new GambleTemplate { difficulty = 0.0f }));
      game.Game.RunOneFrame();

      GambleDetailsScene results = Assert.IsType<GambleDetailsScene>(GameFixture.LastScene);
      Assert.True(field<int>(results, "traderAmount") >= 5);
      Assert.Equal(gossip.hazardText, field<string>(results, "gossip"));
      Assert.Empty(LocalGossip.instance.Items);
      Assert.Equal(planetsKnown + 1, Array.FindAll(PersistentData.instance.SystemInfo, known => known).Length);
      Assert.Equal(money + field<int>(results, "cashAmount"), PersistentData.instance.Money);
      Assert.True(LocalGossip.AllowMoneyTransation);
    }
  }
}
