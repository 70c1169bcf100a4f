/*
 * Holds a scene's modules and lets them be added or removed while the list is being walked. While
 * inProcess is set, changes are queued in newModules and oldModules and applied after the loop,
 * since changing an ArrayList during foreach makes the enumerator throw. ProcessModules drives the
 * process pass, and RenderModules drives drawing and device resets.
 */
using System.Collections;
using Microsoft.Xna.Framework.Graphics;

namespace MyFramework
{
    public class ModuleContainer
    {
	    protected ArrayList modules = new ArrayList(32);
	    protected ArrayList newModules = new ArrayList(32);
	    protected ArrayList oldModules = new ArrayList(32);
	    protected bool inProcess = false;

	    public void AddModule(object module)
	    {
		    if (inProcess)
			    newModules.Add(module);
		    else
			    modules.Add(module);
	    }

	    public void RemoveModule(object module)
	    {
		    // ArrayList.Remove drops only the first matching entry and does nothing if the module
		    // is absent.
		    if (inProcess)
			    oldModules.Add(module);
		    else
			    modules.Remove(module);
	    }

	    protected void addNewModules()
	    {
		    if (newModules.Count > 0)
		    {
			    modules.AddRange(newModules);
			    newModules.Clear();
		    }
	    }

	    protected void removeOldModules()
	    {
		    if (oldModules.Count > 0)
		    {
			    foreach (var mod in oldModules)
			    {
				    modules.Remove(mod);
			    }
			    oldModules.Clear();
		    }
	    }
    }

    public class ProcessModules : ModuleContainer
    {
	    public void Process(float time)
	    {
		    // Set for the whole loop so that modules adding or removing modules from inside
		    // Process are queued rather than changing the list being enumerated.
		    inProcess = true;

		    foreach (ProcessModule mod in modules)
		    {
			    if (mod.Active)
				    mod.Process(time);
		    }

		    inProcess = false;

		    // Additions are applied before removals, so a module both added and removed during the
		    // same pass ends up absent.
		    addNewModules();
		    removeOldModules();
	    }
    }

    public class RenderModules : ModuleContainer
    {
	    public void Render(GraphicsDevice device)
	    {
		    foreach (RenderModule mod in modules)
		    {
			    if (mod.Active)
				    mod.Render(device);
		    }
	    }

	    public void Reset(GraphicsDevice device)
	    {
		    foreach (RenderModule mod in modules)
		    {
			    mod.Reset(device);
		    }
	    }

	    /// <summary>
	    /// Every factor is One, so the output is source plus destination for both colour and alpha,
	    /// which can only brighten.
	    /// </summary>
	    public static readonly BlendState AddBlend = new BlendState { ColorSourceBlend = Blend.One, AlphaSourceBlend = Blend.One,
		    ColorDestinationBlend = Blend.One, AlphaDestinationBlend = Blend.One };

	    public void RenderTransparent(GraphicsDevice device)
	    {
		    device.BlendState = AddBlend;

		    foreach (RenderModule mod in modules)
		    {
			    if (mod.Active)
				    mod.RenderTransparent(device);
		    }

		    // Restores non-premultiplied alpha blending after the transparent pass.
		    device.BlendState = BlendState.NonPremultiplied;
	    }
    }
}
