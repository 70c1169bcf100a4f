/*
 * Tests of the story chapters, the chapter picked at the halfway dock, and the hazard game's
 * scoring. The halfway test runs against the shared game fixture after a reset; the other two call
 * static members only.
 */
using SpaceShooter;
using Xunit;

namespace FinalRift.Tests
{
  [Collection("Game")]
  public class StoryAndHazardTests
  {
    readonly GameFixture game;

    public StoryAndHazardTests(GameFixture fixture)
    {
      game = fixture;
    }

    [Fact]
    public void EveryStoryChapterTheGameOpensHasATitleAndText()
    {
      // Chapters 0, 11, 12 and 19 are added by hand, alongside those from LevelTextIndex for
      // levels 1 to 5 and from Docks.
      System.Collections.Generic.List<int> used = new System.Collections.Generic.List<int> { 0, 11, 12, 19 };
      for (int level = 1; level <= 5; level++)
        used.Add(Story.LevelTextIndex(level));
      foreach (int dock in Story.Docks())
        if (dock >= 0)
          used.Add(dock);

      foreach (int index in used)
      {
        Assert.InRange(index, 0, 31);        // PersistentData keeps the chapters seen as bits of an int
        Assert.NotEmpty(Story.Titles(index));
        Assert.NotEmpty(Story.Text(index));
      }
      // Equal counts with the set mean no chapter index is used twice.
      Assert.Equal(used.Count, new System.Collections.Generic.HashSet<int>(used).Count);
      Assert.Contains("Final Rift", Story.Endings(0));
    }

    [Fact]
    public void DockChapterAtIndex15ComesHalfwayAndOpensTheHiredGunChapter()
    {
      // Reset and a new game clear the chapters already seen.
      game.Reset();
      PersistentData.InitForNewGame("Storyteller");
      StoryScene.hiredGun = true;
      PersistentData.instance.CurrentCluster = 3;     // halfway through the six galaxies
      // The first call shows chapter 15 and records it as seen, but leaves the hiredGun flag set.
      StoryScene.execute(null);
      Assert.Equal("Chapter Three: Old Wars", GameFixture.BoxTitle);
      Assert.True(PersistentData.instance.DoneStory(15));
      Assert.True(StoryScene.hiredGun);
      MessageBoxScene.CloseMessageBox();

      // The second call shows the hired gun chapter and clears the flag.
      StoryScene.execute(null);
      Assert.Equal("The Hired Gun", GameFixture.BoxTitle);
      Assert.False(StoryScene.hiredGun);
      MessageBoxScene.CloseMessageBox();
    }

    [Fact]
    public void HazardScoresMoreTheNearerTheSphereStaysToTheCentre()
    {
      // Scores fall in steps as the distance from the centre grows: 0 gives 10, 0.3 gives 5, 0.6
      // gives 2 and 0.9 gives 0.
      Assert.Equal(10.0f, GambleScene.ZoneScore(0.0f));
      Assert.Equal(5.0f, GambleScene.ZoneScore(0.3f));
      Assert.Equal(2.0f, GambleScene.ZoneScore(0.6f));
      Assert.Equal(0.0f, GambleScene.ZoneScore(0.9f));
      // MaxScore is the centre score kept for the whole GameTime.
      Assert.Equal(GambleScene.MaxScore, GambleScene.ZoneScore(0.0f) * GambleScene.GameTime);
    }
  }
}
