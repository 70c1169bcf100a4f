/*
 * Static registry of live scenes, plus the module containers and camera data each scene owns.
 * ProcessScenes walks every scene and, through it, each scene's process modules. Scenes added or
 * removed during that walk are queued and applied afterwards, additions before removals.
 * activeScene names the scene that newly built modules attach to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MyFramework
{
    public class Scene
    {
	    private ProcessModules processModules = new ProcessModules();
	    private RenderModules renderModules = new RenderModules();

	    protected CameraData cameraData = new CameraData();

	    /// <summary>
	    /// No method of this class assigns it; it must be set before modules are created for a
	    /// scene.
	    /// </summary>
	    public static Scene activeScene = null;

	    private static List<Scene> scenes = new List<Scene>(12);
	    private static List<Scene> toRemove = new List<Scene>(12);
	    private static List<Scene> toAdd = new List<Scene>(12);
	    private static bool inProcess = false;

	    public static void AddScene(Scene scene, GraphicsDevice device)
	    {
		    if (inProcess)
		    {
			    toAdd.Add(scene);
		    }
		    else
		    {
			    scenes.Add(scene);
		    }

		    // Init runs immediately, even when the scene only joins the list after the current
		    // ProcessScenes pass.
		    scene.Init(device);
	    }
    
    	public static bool IsSceneAdded(Scene scene)
	    {
		    // A scene queued for removal still counts as added until the pass ends.
		    if (toAdd.Contains(scene) || scenes.Contains(scene))
			    return true;

		    return false;
	    }

	    public static void RemoveAllScenes()
	    {
		    foreach (Scene scene in scenes)
		    {
			    // Each scene is deinitialised at once; only the list update is deferred during
			    // processing.
			    scene.Deinit();
			    if (inProcess)
				    toRemove.Add(scene);
		    }

		    if (!inProcess)
			    scenes.Clear();
	    }

	    public static void RemoveScene(Scene scene)
	    {
		    scene.Deinit();

		    if (inProcess)
			    toRemove.Add(scene);
		    else
			    scenes.Remove(scene);
	    }

	    public static void ProcessScenes(float time)
	    {
		    inProcess = true;

		    // Because changes are queued while inProcess is set, code running inside a scene's
		    // Process may add or remove scenes without breaking this loop.
		    foreach (Scene scene in scenes)
			    scene.Process(time);

		    inProcess = false;

		    foreach (Scene scene in toAdd)
			    scenes.Add(scene);

		    toAdd.Clear();

		    foreach (Scene scene in toRemove)
			    scenes.Remove(scene);

		    toRemove.Clear();
	    }

	    public static void RenderScenes(GraphicsDevice graphics)
	    {
		    foreach (Scene scene in scenes)
			    scene.Render(graphics);
	    }

	    public static void ResetScenes(GraphicsDevice graphics)
	    {
		    foreach (Scene scene in scenes)
			    scene.Reset(graphics);
	    }

	    public ProcessModules ProcessModules
	    {
		    get { return processModules; }
	    }

	    public RenderModules RenderModules
	    {
		    get { return renderModules; }
	    }

	    public CameraData CameraData
	    {
		    get { return cameraData; }
	    }

	    public virtual void Init(GraphicsDevice device)
	    {
	    }

	    public virtual void Deinit()
	    {
	    }

	    public virtual void Process(float time)
	    {
		    processModules.Process(time);
	    }

	    /// <summary>
	    /// Draws only the opaque pass; RenderScenes calls this method and not RenderTransparent.
	    /// </summary>
	    public virtual void Render(GraphicsDevice device)
	    {
		    renderModules.Render(device);
	    }

	    public virtual void RenderTransparent(GraphicsDevice device)
	    {
		    renderModules.RenderTransparent(device);
	    }

	    public virtual void Reset(GraphicsDevice device)
	    {
		    renderModules.Reset(device);
	    }
    }

    public class RenderModule : Module
    {
	    public RenderModule(ModuleObject obj)
		    : base(obj)
	    {
		    // Registers with the render container of the scene captured by the base constructor.
		    scene.RenderModules.AddModule(this);
	    }

	    public virtual void Init(GraphicsDevice device)
	    {
	    }

	    public virtual void Reset(GraphicsDevice device)
	    {
	    }

	    public virtual void Render(GraphicsDevice device)
	    {
	    }

	    public virtual void RenderTransparent(GraphicsDevice device)
	    {
	    }

	    public override void Deinit()
	    {
		    base.Deinit();
		    scene.RenderModules.RemoveModule(this);
	    }
    }
}
