/*
 * Supplies a ContentManager built on this provider, and answers every service request, whatever
 * type is asked for, with the GraphicsDeviceManager passed to the constructor, which is how the
 * ContentManager reaches the graphics device.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace MyFramework
{
  public class LocalServiceProvider : IServiceProvider
  {
    public static LocalServiceProvider instance;

    private GraphicsDeviceManager localGraphics;
    private ContentManager contentManager;

    public LocalServiceProvider(GraphicsDeviceManager g)
    {
      localGraphics = g;
      contentManager = new ContentManager(this);
    }

    public object GetService(Type serviceType)
    {
      return localGraphics;
    }

    public ContentManager ContentManager
    {
      get
      {
        return contentManager;
      }
    }

  }
}
