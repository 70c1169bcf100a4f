/*
 * Base classes for behaviours attached to a ModuleObject, plus a random-number helper. Each Module
 * registers itself with its owner and captures the scene that is active at construction.
 * ProcessModule and the render subclass also register with that scene's containers, and Deinit
 * undoes that registration. ViewModule copies its owner's world matrix into the scene camera on
 * every process step.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MyFramework
{
    public class Module
    {
	    protected Scene scene;
	    protected ModuleObject owner;
	    protected bool active = true;

	    public Module(ModuleObject obj)
	    {
		    owner = obj;
		    // Scene.activeScene is read only here, so it must point at the intended scene before
		    // any module is constructed; changing it later does not move the module.
		    scene = Scene.activeScene;
		    owner.Modules.Add(this);
	    }

	    public bool Active
	    {
		    get { return active; }
		    set { active = value; }
	    }

	    public ModuleObject Owner
	    {
		    get { return owner; }
	    }

	    public virtual void Init()
	    {
	    }

	    public virtual void Deinit()
	    {
		    // Owner is cleared but scene is kept, so subclasses can still unregister after calling
		    // the base.
		    owner = null;
	    }
    }

    public class ProcessModule : Module
    {
	    public ProcessModule(ModuleObject obj):base (obj)
	    {
		    // If the scene's modules are being processed, the container defers this add, and the
		    // module first runs in the next Process call.
		    scene.ProcessModules.AddModule(this);
		    active = true;
	    }

	    public virtual void Process(float time)
	    {
	    }
	    
	    public override void Deinit()
	    {
		    base.Deinit();
		    scene.ProcessModules.RemoveModule(this);
		    active = false;
	    }
    }
    
    public class ViewModule : ProcessModule
    {
	    public ViewModule(ModuleObject obj):base (obj)
	    {
		    // 400/300 gives an aspect ratio of about 1.33, used with a 45 degree field of view and
		    // a depth range of 0.1 to 100.
		    float aspectRatio = 400/300.0f;
		    scene.CameraData.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 0.1f, 100.0f);
		    createView(0);    
	    }

	    protected virtual void createView(float time)
	    {
		    // The view matrix is the inverse of the camera's world transform, so the camera
		    // follows the owner object.
		    Matrix view = Matrix.Invert(owner.World);
		    scene.CameraData.World = owner.World;
		    scene.CameraData.View = view;
	    }

	    public override void Process(float time)
	    {
		    createView(time);
	    }
    }

    public class Rand
    {
	    private Random rand = new Random();

	    public static Rand instance = new Rand();

	    public static float Float(Random r)
	    {
		    return (float) r.NextDouble();
	    }

	    public static float Float(Random r, float min, float max)
	    {
		    // Example: min 2, max 6 and NextDouble 0.25 give 2 + 0.25*4 = 3.
		    float diff = max - min;
		    return min + Float(r)*diff;
	    }

	    public static int Int(Random r, float min, float max)
	    {
		    // Math.Round rounds halves to the even integer by default, so 2.5 becomes 2 and 3.5
		    // becomes 4; the two end values each get about half the chance of the inner ones.
		    return (int) Math.Round(Float(r, min, max));
	    }

	    public static Vector3 Vector3(Random r, float min, float max)
	    {
		    return new Vector3 {X = Float(r, min, max), Y = Float(r, min, max), Z = Float(r, min, max)};
	    }

	    public void Reset(int seed)
	    {
		    // Replacing the generator with a seeded one makes the following sequence repeatable.
		    rand = new Random(seed);
	    }
	    
	    public float Float()
	    {
		    return Float(rand);
	    }

	    public float Float(float min, float max)
	    {
		    return Float(rand, min, max);
	    }

	    public int Int(float min, float max)
	    {
		    return (int) Math.Round(Float(min, max));
	    }

	    public Vector3 Vector3()
	    {
		    return new Vector3 {X = Float(), Y = Float(), Z = Float()};
	    }

	    public Vector3 Vector3(float min, float max)
	    {
		    return Rand.Vector3(rand, min, max);
	    }
    }
}
