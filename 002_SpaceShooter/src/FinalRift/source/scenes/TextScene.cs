using MyFramework;

namespace SpaceShooter
{
  /// <summary>
  /// A version of a scene for rendering occasional text such as in menus.
  /// </summary>
  public class TextScene : Scene
  {
    private TextList textList = new TextList();
    /// <summary>
    /// Scenes queue text here each frame; Render draws it after the scene.
    /// </summary>
    public TextList SceneText { get { return textList; } }

    /// <summary>
    /// Do any required processing
    /// </summary>
    public override void Process(float time)
    {
      base.Process(time);
      textList.Process(time);
    }

    /// <summary>
    /// Renders the scene without drawing the queued text.
    /// </summary>
    protected void RenderNoText(Microsoft.Xna.Framework.Graphics.GraphicsDevice device)
    {
      base.Render(device);
    }

    /// <summary>
    /// Render the scene to the GraphicsDevice
    /// </summary>
    public override void Render(Microsoft.Xna.Framework.Graphics.GraphicsDevice device)
    {
      // Call parent's render method
      base.Render(device);
        
      // Render any text present
      Text.instance.DrawText(textList);
    }
  }
}
