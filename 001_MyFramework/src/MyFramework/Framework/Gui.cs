/*
 * Draws a list of textured panels with one SpriteBatch in the order they were added, so later
 * panels cover earlier ones. Init must create the SpriteBatch before Render is called, and Deinit
 * disposes it and drops all panels. Panels are addressed by list index, so removing one shifts the
 * index of every panel after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace MyFramework
{
  public class Gui
  {
    public class Panel
    {
      public Rectangle? source = null;
      public Vector2 position = Vector2.Zero;
      public Vector2 size = Vector2.Zero;
      public string texture = string.Empty;
      public float angle = 0f;
      public bool offsetAngle = false;
      public Color color = Color.White;
      public float widthMult = 1f;
      public bool active = true;
      /// <summary>
      /// When false, position and size are fractions of the viewport; when true, they are pixels.
      /// </summary>
      public bool absolute = false;
    }

    private List<Panel> panels = new List<Panel>(12);
    private SpriteBatch spriteBatch = null;

    public void Init(GraphicsDevice device)
    {
      spriteBatch = new SpriteBatch(device);
    }

    public void Deinit()
    {
      if (spriteBatch != null)
      {
        spriteBatch.Dispose();
        spriteBatch = null;
      }
      panels.Clear();
    }

    public void AddPanel(Panel panel)
    {
      panels.Add(panel);
    }

    //  Removes the first reference to the given panel
    //  it finds in the list of panels.
    public void RemovePanel(Panel panel)
    {
      if (panel != null)
        panels.Remove(panel);
    }

    public void RemovePanel(int index)
    {
      panels.RemoveAt(index);
    }

    public void ClearPanelsFrom(int index)
    {
      if (index < panels.Count)
      {
        panels.RemoveRange(index, panels.Count - index);
      }
    }

    public Panel GetPanel(int index)
    {
      return panels[index];
    }

    public void RemoveAllPanels()
    {
      panels.Clear();
    }

    /// <summary>
    /// Unlike ClearPanelsFrom, this has no bounds check: an index past the count gives a negative
    /// count and RemoveRange throws.
    /// </summary>
    public void RemovePanels(int startingIndex)
    {
      panels.RemoveRange(startingIndex, panels.Count - startingIndex);
    }

    public int GetNumberOfPanels()
    {
      return panels.Count;
    }

    /// <summary>
    /// Lets Render skip Begin and End entirely when no panel is active.
    /// </summary>
    private bool shouldRender()
    {
      if (panels.Count > 0)
      {
        foreach (Panel p in panels)
        {
          if (p.active)
            return true;
        }
      }
      return false;
    }

    public void Render(GraphicsDevice device)
    {
      if (shouldRender())
      {
        float w = device.Viewport.Width;
        float h = device.Viewport.Height;

        Vector2 pos = Vector2.Zero;
        Vector2 size = Vector2.Zero;

        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
        foreach (Panel panel in panels)
        {
          if (panel.active)
          {
            if (panel.absolute)
            {
              pos = panel.position;
              size = panel.size;
            }
            else
            {
              // Relative panels scale by the viewport: position (0.5, 0.25) on an 800x600 viewport
              // becomes (400, 150).
              pos = new Vector2(panel.position.X * w, panel.position.Y * h);
              size = new Vector2(panel.size.X * w, panel.size.Y * h);
            }

            // Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
            Rectangle dest = new Rectangle((int)Math.Round(pos.X), (int)Math.Round(pos.Y), (int)Math.Round(size.X), (int)Math.Round(size.Y));
            if (panel.angle != 0f)
            {
              // A zero origin rotates the panel around its top-left corner; the offset origin is
              // measured in source texture pixels, not screen pixels.
              Vector2 origin = Vector2.Zero;
              if (panel.offsetAngle)
              {
                origin = new Vector2(32f, 32f);
              }

              spriteBatch.Draw(Textures.instance.getTexture(panel.texture),
                dest,
                panel.source,
                panel.color,
                panel.angle,
                origin,
                SpriteEffects.None,
                0f);
            }
            else
            {
              // Unrotated panels use the shorter overload, which draws the same as rotation zero
              // with a zero origin.
              spriteBatch.Draw(Textures.instance.getTexture(panel.texture),
                dest,
                panel.source,
                panel.color);
            }
          }
        }
        spriteBatch.End();
      }
    }
  }
}
