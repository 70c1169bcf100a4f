/*
 * Loads models from the content folder by name into a dictionary; getModel throws
 * KeyNotFoundException for a name that was never added.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace MyFramework
{
    public class Models
    {
	    private Dictionary<string, Model> models = new Dictionary<string, Model>(12);

	    public static Models instance = new Models();

	    public void addModel(string name)
	    {
		    Model model = LocalServiceProvider.instance.ContentManager.Load<Model>("content/" + name);

		    // Adding the same name again overwrites the earlier entry.
		    models[name] = model;
	    }

	    public Model getModel(string name)
	    {
		    return models[name];
	    }
    }
}
