/*
 * Builds a Spline from four corner points with bspline and checks the sampled output and
 * getPosition.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using MyFramework;
using Xunit;

namespace FinalRift.Tests
{
  public class SplineTests
  {
    [Fact]
    public void BSplineRunsFromFirstToLastControlPointAndReportsItsEnd()
    {
      ArrayList control = new ArrayList { Vector3.Zero, new Vector3(10, 0, 0), new Vector3(10, 10, 0), new Vector3(0, 10, 0) };
      Spline spline = new Spline();
      // Asks for 16 samples, which is the count Output must hold.
      spline.bspline(3, control, 16);

      Assert.Equal(16, spline.Output.Count);
      Assert.Equal(Vector3.Zero, spline.Output[0]);
      Assert.Equal(new Vector3(0, 10, 0), spline.Output[15]);

      Matrix world = Matrix.Identity;
      // getPosition moves 1 unit along the curve and returns false while the end is not reached;
      // 1000 runs past it and returns true.
      Assert.False(spline.getPosition(1f, ref world));
      Assert.True(world.Translation.X > 0f && world.Translation.X <= 1.01f);
      Assert.True(spline.getPosition(1000f, ref world));
    }
  }
}
