/*
 * Loads textures from the content folder by name and caches them; an unknown name returns null,
 * because a Hashtable lookup of a missing key yields null.
 */
using System.Collections;
using Microsoft.Xna.Framework.Graphics;

namespace MyFramework
{
    public class Textures
    {
	    private Hashtable textures = new Hashtable(12);

	    public static Textures instance = new Textures();

	    public void addTexture(string name)
	    {
		    Texture2D texture = LocalServiceProvider.instance.ContentManager.Load<Texture2D>("content/" + name);

		    // Loading the same name again replaces the cached entry.
		    textures[name] = texture;
	    }

	    public Texture2D getTexture(string name)
	    {
		    return (Texture2D) textures[name];
	    }
    }
}
