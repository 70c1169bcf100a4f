/*
 * Holds a camera's world, view and projection matrices and keeps derived data in step. Setting
 * World recomputes its inverse, and setting View or Projection rebuilds three culling frustums.
 * The frustum objects are created once and only have their Matrix replaced, so a caller holding a
 * frustum reference sees later updates.
 */
using Microsoft.Xna.Framework;

namespace MyFramework
{
  public class CameraData
  {
    private Matrix world = Matrix.Identity;
    private Matrix invWorld = Matrix.Identity;
    private Matrix projection = Matrix.Identity;
    private Matrix view = Matrix.Identity;
    private Matrix longProjection = Matrix.Identity;

    private BoundingFrustum standardViewFrustum = new BoundingFrustum(Matrix.Identity);
    private BoundingFrustum longViewFrustum = new BoundingFrustum(Matrix.Identity);
    private BoundingFrustum zeroTranslationViewFrustum = new BoundingFrustum(Matrix.Identity);

    public Matrix World
    {
      get
      {
        return world;
      }
      set
      {
        world = value;
        // InvWorld has no setter, so this is the only place it changes; it stays Identity until
        // World is first set.
        invWorld = Matrix.Invert(world);
      }
    }

    public Matrix InvWorld
    {
      get
      {
        return invWorld;
      }
    }

    public Matrix Projection
    {
      get
      {
        return projection;
      }
      set
      {
        projection = value;
        calculateBoundingFrustums();
      }
    }

    public Matrix LongProjection
    {
      get
      {
        return longProjection;
      }
      set
      {
        longProjection = value;
        // Only the long frustum depends on this matrix, so the other two are left alone.
        longViewFrustum.Matrix = view * longProjection;
      }
    }

    public Matrix View
    {
      get
      {
        return view;
      }
      set
      {
        view = value;
        calculateBoundingFrustums();
      }
    }

    public BoundingFrustum StandardViewFrustum
    {
      get
      {
        return standardViewFrustum;
      }
    }

    public BoundingFrustum LongViewFrustum
    {
      get
      {
        return longViewFrustum;
      }
    }

    public BoundingFrustum ZeroTranslationViewFrustum
    {
      get
      {
        return zeroTranslationViewFrustum;
      }
    }

    private void calculateBoundingFrustums()
    {
      standardViewFrustum.Matrix = view * projection;
      // Copying view and clearing its translation keeps the camera's rotation but places the
      // camera at the world origin, so this frustum has the camera's orientation with its apex at
      // the origin.
      Matrix zero = view;
      zero.Translation = Vector3.Zero;
      zeroTranslationViewFrustum.Matrix = zero * projection;
      longViewFrustum.Matrix = view * longProjection;
    }
  }
}
