/*
 * Gives game objects bounding-sphere collision shapes. Each module keeps a local sphere and, on
 * every Process, rebuilds a world-space copy from the owner's world translation. It sits in a
 * shared static list from construction until Deinit. Sphere-sphere and segment-sphere tests run
 * against the world-space copy. Ship subclasses pass contacts on to their hull, and the mesh
 * variant sizes its sphere from a model's meshes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
  class GeometryModule : ProcessModule
  {
    /// <summary>
    /// Registry of live modules: the constructor adds each instance and Deinit removes it again.
    /// </summary>
    public static List<GeometryModule> list = new List<GeometryModule>(32);

    /// <summary>
    /// Local-space sphere whose center is an offset from the owner's position; translatedSphere is
    /// its world-space copy.
    /// </summary>
    protected BoundingSphere sphere;
    protected BoundingSphere translatedSphere;
    private bool staticObject;

    public bool Static { get {return staticObject;} set {staticObject = value;} }

    public GeometryModule(MyFramework.ModuleObject obj, float radius)
      : base(obj)
    {
      list.Add(this);
      sphere = new BoundingSphere(Vector3.Zero, radius);
      translatedSphere = new BoundingSphere(Vector3.Zero, radius);
      // Runs once so the world-space center is taken from the owner's current position right after
      // creation.
      Process(0);
    }

    public BoundingSphere TranslatedSphere { get { return translatedSphere; } }

    public virtual Vector3 StartPoint()
    {
      return sphere.Center;
    }

    public virtual Vector3 EndPoint()
    {
      return sphere.Center;
    }

    public override void Deinit()
    {
      base.Deinit();
      list.Remove(this);
    }

    public float Radius
    {
      get
      {
        return sphere.Radius;
      }
    }

    public override void Process(float time)
    {
      base.Process(time);
      Vector3 center = owner.World.Translation;

      translatedSphere.Center = center + sphere.Center;
    }

    public virtual bool Intersects(Vector3 pos, GeometryModule other)
    {
      // A zero-radius box module is given the test with the roles swapped, so its own override
      // decides the result.
      if (other.translatedSphere.Radius == 0 && other is BoxGeometryModule)
      {
        return other.Intersects(pos, this);
      }
      
      if (translatedSphere.Intersects(other.translatedSphere))
      {
        return true;
      }

      return false;
    }

    public virtual bool Intersects(Vector3 pos1, Vector3 pos2, ref Vector3 hitPos)
    {
      // Treats pos1 to pos2 as a segment, and a hit counts only if the ray's entry distance is
      // within the segment length. Example: pos1 at the origin, pos2 at (0,0,-10) and a sphere at
      // (0,0,-5) with radius 1 give distance 4, so hitPos becomes (0,0,-4).
      Vector3 direction = pos2;
      direction -= pos1;
      float totalDistance = direction.Length();
      direction.Normalize();
      Ray ray = new Ray(pos1, direction);

      float? intersectionDistance = translatedSphere.Intersects(ray);
      if (intersectionDistance != null && intersectionDistance <= totalDistance && intersectionDistance.HasValue)
      {
        Vector3 p = pos1 + direction * (float)intersectionDistance.Value;
        hitPos = p;
        return true;
      }

      return false;
    }

    public virtual void Contact(CollisionModule other, int parent)
    {

    }
  }

  class ShipGeometryModule : GeometryModule
  {
    private HullModule hull;
    
    public ShipGeometryModule(MyFramework.ModuleObject obj, float radius, HullModule module)
      : base(obj, radius)
    {
      hull = module;
    }

    public override void Contact(CollisionModule other, int parent)
    {
      base.Contact(other, parent);

      // Contacts whose parent id equals this owner's id are ignored; any other contact receives
      // this ship's hull.
      if (owner.Id == parent)
      {
        return;
      }

      other.Collision(hull);
    }
  }

  class MeshGeometryModule : ShipGeometryModule
  {
    private MeshesModule meshModule;

    public MeshGeometryModule(MyFramework.ModuleObject obj, HullModule module, MeshesModule meshes, float scale)
      : base(obj, 0, module)
    {
      meshModule = meshes;

      Microsoft.Xna.Framework.Graphics.Model model = meshModule.getModel(0);
      foreach (Microsoft.Xna.Framework.Graphics.ModelMesh mesh in model.Meshes)
      {
        BoundingSphere sphere = mesh.BoundingSphere;
        sphere.Center *= scale;
        sphere.Radius *= scale;
        // Each mesh sphere is scaled and then merged. For example, scale 2 turns center (1,0,0)
        // with radius 3 into (2,0,0) with radius 6. Merging starts from the zero-radius sphere at
        // the origin, so the result also encloses the origin.
        this.sphere = BoundingSphere.CreateMerged(this.sphere, sphere);
      }
      // The world-space copy was created with radius 0, so only its radius is synced here; Process
      // keeps setting its center.
      translatedSphere.Radius = this.sphere.Radius;
    }

  }

}
