/*
 * Animates a single mesh of a MeshesModule on each process step by building a local matrix and
 * passing it to setMeshLocalMatrix. The base class spins the mesh at a constant rate per axis, and
 * the velocity subclass also moves it in a straight line at constant speed.
 */
using Microsoft.Xna.Framework;

namespace MyFramework
{
    public class MeshUpdateModule : ProcessModule
    {
	    protected MeshesModule module;
	    protected int model;
	    protected int mesh;

	    /// <summary>
	    /// Rotation rate per axis, accumulated into currentRotation scaled by each step's time.
	    /// </summary>
	    Vector3 rotation = Vector3.Zero;
	    Vector3 currentRotation = Vector3.Zero;

	    public MeshUpdateModule(ModuleObject obj, MeshesModule mod, int modelIndex, int meshIndex)
		    : base(obj)
	    {
		    module = mod;
		    model = modelIndex;
		    mesh = meshIndex;
	    }

	    public Vector3 Rotation
	    {
		    set { rotation = value; }
	    }

	    public float InitialRotation
	    {
		    // Multiplies the current rate, so Rotation must be set first; with a rate of (0,2,0)
		    // and a value of 0.5, the starting angle is (0,1,0).
		    set { currentRotation = rotation*value; }
	    }

	    protected virtual Matrix getMatrix(float time)
	    {
		    currentRotation += rotation*time;
		    // Yaw is taken from Y, pitch from X and roll from Z.
		    Matrix matrix = Matrix.CreateFromYawPitchRoll(currentRotation.Y, currentRotation.X, currentRotation.Z);
		    return matrix;
	    }

	    public override void Process(float time)
	    {
		    base.Process(time);

		    Matrix matrix = getMatrix(time);
		    module.setMeshLocalMatrix(model, mesh, matrix);
	    }
    }

    public class MeshUpdateVelocityModule : MeshUpdateModule
    {
	    Vector3 position = Vector3.Zero;
	    Vector3 velocity = Vector3.Zero; 

	    public MeshUpdateVelocityModule(ModuleObject obj, MeshesModule mod, int modelIndex, int meshIndex)
		    : base(obj, mod, modelIndex, meshIndex)
	    {
	    }

	    public Vector3 Velocity
	    {
		    set { velocity = value; }
	    }
		
	    protected override Matrix getMatrix(float time)
	    {
		    position += velocity*time;
		    Matrix matrix = base.getMatrix(time);
		    // Overwrites the translation part of the rotation matrix, so the mesh rotates about
		    // its own origin and is then placed at position.
		    matrix.Translation = position;
		    return matrix;
	    }	    
    }
}
