/*
 * Adds a column of text rows to the message box base so details scenes can lay out labelled
 * values. createTextPanels must run after the base Init, since it centres the rows on mainPanel
 * and adds them to its gui. drawText then writes a string into one row by index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;
using static MyFramework.Gui;

namespace SpaceShooter
{
  internal class GenericDetailsScene : MessageBoxScene
  {
    protected Panel[] textPanels;
    protected float textCentrePosition = 0.5f;

    public GenericDetailsScene(string txt)
      : base(txt)
    {
    }

    public GenericDetailsScene(string txt, MessageBoxScene link)
      : base(txt, link)
    {
    }

    protected void createTextPanels(int count, float yadd)
    {
      textPanels = new Panel[count];

      float textPanelWidth = 0.4f;
      float textPanelHeight = 0.06f;
      // Rows are 0.4 wide and centred on the main panel, starting at y 0.30 plus yadd, each 0.06
      // below the last.
      float x = mainPanel.position.X + mainPanel.size.X * 0.5f - textPanelWidth * 0.5f;
      float y = yadd + 0.30f;

      for (int i = 0; i < count; i++)
      {
        Panel p = new Panel();

        p.active = true;
        p.position = new Vector2(x, y);
        p.size = new Vector2(textPanelWidth, textPanelHeight);
        p.texture = "textbackground";

        gui.AddPanel(p);
        textPanels[i] = p;

        y += textPanelHeight;
      }
    }

    protected void createTextPanels(int count)
    {
      createTextPanels(count, 0f);
    }

    /// <summary>
    /// The short overloads default to right-aligned, centred and white; right alignment then forces
    /// black.
    /// </summary>
    protected void drawText(GraphicsDevice device, int index, string str)
    {
      drawText(device, index, str, true, true);
    }

    protected void drawText(GraphicsDevice device, int index, string str, bool left)
    {
      drawText(device, index, str, left, true);
    }

    protected void drawText(GraphicsDevice device, int index, string str, bool left, bool centre)
    {
      drawText(device, index, str, left, centre, Color.White);
    }

    protected void drawText(GraphicsDevice device, int index, string str, bool left, bool centre, Color col)
    {
      Vector2 vec = textPanels[index].position;

      // The anchor is at textCentrePosition of the row width (the middle by default), or at a
      // fixed 0.12 scaled by the width multiplier; with left set, the text ends at the anchor
      // instead of starting there.
      if (centre)
        vec.X += textPanels[index].size.X * textCentrePosition;
      else
        vec.X += 0.12f * Device.instance.WidthMultiplier;

      vec.Y += 0.0125f;

      vec = Device.instance.ConvertToScreenCoords(vec);

      if (left)
      {
        vec.X -= Text.instance.getDimensions(str).X;
        col = Color.Black;
      }

      SceneText.AddText(str, vec, col);
    }
  }
}
