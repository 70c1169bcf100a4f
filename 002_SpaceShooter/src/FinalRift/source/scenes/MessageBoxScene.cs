/*
 * Shows a modal box with a title, word-wrapped body text and a close prompt, optionally opening a
 * linked scene when dismissed. Init splits the first line off as the title, builds the gui panels
 * and pre-wraps the rest. Process fades the box in and removes the scene when the OK button is
 * newly pressed, and Render queues the title and body for TextScene to draw. Static fields track
 * the box currently shown so CloseMessageBox can remove it from outside.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;
using static MyFramework.Gui;

namespace SpaceShooter
{
  public class MessageBoxScene : TextScene
  {
    private class TextSegment
    {
      public Vector2 position = Vector2.Zero;
      public Color color = Color.White;
      public string text = string.Empty;
    }

    public static bool MessageBoxSceneActive = false;
    private static MessageBoxScene currentScene = null;
    /// <summary>
    /// Removing the box this way leaves quitNormally false, so Deinit does not open the linked
    /// scene.
    /// </summary>
    public static void CloseMessageBox()
    {
      if (currentScene != null)
      {
        Scene.RemoveScene(currentScene);
      }
    }

    protected Gui gui = null;

    List<TextSegment> textSegments = null;
    protected Panel mainPanel = null;
    protected Panel buttonPanel = new Panel();
    protected string title = string.Empty;
    protected string allText = string.Empty;
    float fadeTime = 0.1f;
    float border = 0.03f;
    Scene linkedScene = null;
    protected Color mainPanelColor;
    protected float fadeInTimeout;
    float currentLength = 0f;
    /// <summary>
    /// True when the button was already held as the box opened; that press is ignored until
    /// released, so it cannot close the box straight away.
    /// </summary>
    bool okButtonInitiallyDown = false;
    bool quitNormally = false;

    public MessageBoxScene(string txt)
    {
      allText = txt;
      // With the in-game menu up there is no fade, and the panel is fully opaque on the first
      // Process.
      fadeInTimeout = InGameMenu.InGameMenuActive ? 0f : fadeTime;
      mainPanelColor = PersistentData.instance.UIColor;
    }

    public MessageBoxScene(string txt, Scene link)
      : this(txt)
    {
      linkedScene = link;
    }

    public MessageBoxScene(string txt, float fadeIn)
      : this(txt)
    {
      fadeInTimeout = fadeIn;
    }
    
    protected virtual string getOkButtonTexture()
    {
      return "gamepad/button_b";
    }

    protected virtual void createButtons()
    {
      buttonPanel.texture = getOkButtonTexture();
      buttonPanel.position = new Vector2(0.5f, 0.72f);
      buttonPanel.size = Device.instance.GetSquareSize(0.05f);
      gui.AddPanel(buttonPanel);
    }

    public override void Init(GraphicsDevice device)
    {
      base.Init(device);
      MessageBoxSceneActive = true;
      currentScene = this;

      okButtonInitiallyDown = isOkButtonPressed();

      gui = new Gui();
      gui.Init(device);
      mainPanel = new Panel();
      mainPanel.texture = "mbox";
      mainPanel.size = new Vector2(0.6f * Device.instance.WidthMultiplier, 0.6f);
      mainPanel.position = new Vector2(0.5f - mainPanel.size.X * 0.5f, 0.2f);
      mainPanel.color = new Color(PersistentData.instance.UIColor, 0f);
      gui.AddPanel(mainPanel);
      createButtons();

      string[] split = allText.Split('\n');
      title = split[0];
      // Math.Min guards single-line text: "Title\nBody" leaves "Body", while "Title" alone gives
      // Substring(5), an empty body.
      allText = allText.Substring(Math.Min(split[0].Length + 1, allText.Length));

      createTextSegments();
    }

    /// <summary>
    /// Greedy word wrap into a single segment: each word gets a trailing space, embedded newlines
    /// reset the line width, and addString inserts a break before any word that would overflow.
    /// </summary>
    protected void createTextSegments()
    {
      textSegments = new List<TextSegment>(12); currentLength = 0f;

      Vector2 initialPosition = Vector2.Zero;
      initialPosition.X = mainPanel.position.X + border;
      initialPosition.Y = 0.30f * Device.instance.Height;
      initialPosition.X = initialPosition.X * Device.instance.Width;

      string[] split = allText.Split(' ');
      TextSegment textSegment = new TextSegment();
      textSegment.position = initialPosition;

      foreach (string str in split)
      {
        string bit = str;
        bit += " ";

        if (bit.Contains("\n"))
        {
          string[] split2 = bit.Split('\n');
          int index = 0;

          foreach (string str2 in split2)
          {
            string bit2 = str2;

            if (index < split2.Length - 1)
              bit2 += "\n";

            addString(textSegment, bit2);

            if (index < split2.Length - 1)
              currentLength = 0f;

            index++;
          }
        }
        else
        {
          addString(textSegment, bit);
        }
      }

      textSegments.Add(textSegment);
    }

    private void addString(TextSegment textSegment, string bit)
    {
      Vector2 bitDimensions = Text.instance.getDimensions(bit);

      float size = currentLength + bitDimensions.X;

      // Width is compared as a fraction of the screen against the panel width less a border on
      // each side.
      size /= Device.instance.Width;

      if (size <= mainPanel.size.X - border * 2f)
      {
        currentLength += bitDimensions.X;
      }
      else
      {
        currentLength = bitDimensions.X;
        textSegment.text += "\n";
      }

      textSegment.text += bit;
    }

    public override void Deinit()
    {
      base.Deinit();
      gui.Deinit();
      gui = null;
      MessageBoxSceneActive = false;
      currentScene = null;

      // The linked scene opens only when the box was closed with the OK button.
      if (linkedScene != null && quitNormally)
        Scene.AddScene(linkedScene, Device.instance.GraphicsDevice);
    }

    /// <summary>
    /// Overrides can return false to keep the box open.
    /// </summary>
    protected virtual bool okButtonPressed()
    {
      Audio.instance.Play("ui12");

      return true;
    }

    protected virtual bool isOkButtonPressed()
    {
      return Input.instance.IsClicked(Input.EButton.B, true);
    }

    public override void Process(float time)
    {
      fadeInTimeout -= time;

      if (fadeInTimeout < 0f)
        fadeInTimeout = 0f;

      // Alpha rises linearly to 1 as fadeInTimeout runs down over fadeTime; e.g. 0.05 s left of
      // 0.1 gives 0.5.
      mainPanel.color = new Color(mainPanelColor, 1f - (fadeInTimeout / fadeTime));

      base.Process(time);

      bool buttonDown = isOkButtonPressed();

      if (buttonDown)
      {
        if (!okButtonInitiallyDown &&
            okButtonPressed())
        {
          quitNormally = true;
          Scene.RemoveScene(this);
        }
      }
      else
        okButtonInitiallyDown = false;
    }

    protected virtual void renderButtonText()
    {
      Vector2 position = Vector2.Zero;

      position.X = Device.instance.Width * 0.455f;
      position.Y = Device.instance.Height * 0.725f;

      SceneText.AddText("Close", position, Color.Black);
    }

    public override void Render(GraphicsDevice device)
    {
      gui.Render(device);

      Vector2 dimensions = Text.instance.getDimensions(title);
      // The title is drawn at 1.5x scale, so its measured width is scaled to match before
      // centring.
      float width = dimensions.X * 1.5f;
      Vector2 pos = new Vector2(0f, (0.24f * device.Viewport.Height));
      
      pos.X = (device.Viewport.Width / 2) - (width / 2f);

      TextList.Entry textEntry = SceneText.AddText(title, pos, Color.Black);

      textEntry.scale = 1.5f;

      foreach (TextSegment textSegment in textSegments)
        SceneText.AddText(textSegment.text, textSegment.position, textSegment.color);

      renderButtonText();
      
      base.Render(device);
    }
  }
}
