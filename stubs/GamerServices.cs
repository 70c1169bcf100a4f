// Stand-in for Microsoft.Xna.Framework.GamerServices (the Xbox LIVE Guide and signed-in profiles),
// which MonoGame does not have. Only the members that Final Rift calls. The game is always unpaid:
// IsTrialMode is true and no purchase can happen (ShowMarketplace throws). The on-screen keyboard
// is the text typed in the game window; the storage device selector completes at once with this
// machine's folder (see Storage.cs).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
  public enum GamerPresenceMode
  {
    None,
    StartingGame,
    Level,
    Score,
    GameOver,
  }

  public class GamerPresence
  {
    public GamerPresenceMode PresenceMode { get; set; }
    public int PresenceValue { get; set; }
  }

  public class GamerPrivileges
  {
    public bool AllowPurchaseContent { get { return true; } }
  }

  public abstract class Gamer
  {
    static readonly SignedInGamerCollection signedInGamers =
      new SignedInGamerCollection(new List<SignedInGamer> { new SignedInGamer(PlayerIndex.One) });

    public static SignedInGamerCollection SignedInGamers { get { return signedInGamers; } }
  }

  public class SignedInGamer : Gamer
  {
    readonly GamerPrivileges privileges = new GamerPrivileges();
    readonly GamerPresence presence = new GamerPresence();

    public SignedInGamer(PlayerIndex playerIndex) { PlayerIndex = playerIndex; }

    public PlayerIndex PlayerIndex { get; private set; }
    public GamerPrivileges Privileges { get { return privileges; } }
    public GamerPresence Presence { get { return presence; } }
  }

  public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
  {
    public SignedInGamerCollection(IList<SignedInGamer> gamers) : base(gamers) { }

    public SignedInGamer this[PlayerIndex index]
    {
      get
      {
        foreach (SignedInGamer gamer in this)
          if (gamer.PlayerIndex == index)
            return gamer;
        return null;
      }
    }
  }

  // A finished or pending Guide request; the keyboard's completes when Enter or Escape is pressed.
  class GuideResult : IAsyncResult
  {
    readonly ManualResetEvent handle = new ManualResetEvent(false);

    public object AsyncState { get; set; }
    public WaitHandle AsyncWaitHandle { get { return handle; } }
    public bool CompletedSynchronously { get; set; }
    public bool IsCompleted { get; private set; }
    public object Value { get; private set; }

    public void Complete(object value)
    {
      Value = value;
      IsCompleted = true;
      handle.Set();
    }
  }

  public static class Guide
  {
    static GuideResult keyboard;
    static string keyboardTitle, keyboardDescription;

    // Always unpaid; only a test's own call may set it otherwise.
    public static bool IsTrialMode { get; internal set; } = true;

    public static bool IsVisible { get { return keyboard != null; } }

    // The text typed so far while the keyboard is open.
    internal static string KeyboardText { get; private set; }

    public static void ShowMarketplace(PlayerIndex player)
    {
      throw new InvalidOperationException("The marketplace is not available on this machine.");
    }

    public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
      string defaultText, AsyncCallback callback, object state)
    {
      if (keyboard != null)
        throw new InvalidOperationException("The Guide is already visible.");
      keyboardTitle = title;
      keyboardDescription = description;
      KeyboardText = defaultText ?? string.Empty;
      keyboard = new GuideResult { AsyncState = state };
      return keyboard;
    }

    public static string EndShowKeyboardInput(IAsyncResult result)
    {
      return (string)((GuideResult)result).Value;
    }

    public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
    {
      GuideResult result = new GuideResult { AsyncState = state, CompletedSynchronously = true };
      result.Complete(new StorageDevice());
      if (callback != null)
        callback(result);
      return result;
    }

    public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
    {
      return (StorageDevice)((GuideResult)result).Value;
    }

    // The keyboard's own keys: a typed character, Backspace, Enter (accept) or Escape (cancel).
    internal static void TypeCharacter(char c)
    {
      if (keyboard != null && !char.IsControl(c))
        KeyboardText += c;
    }

    internal static void PressKey(Keys key)
    {
      if (keyboard == null)
        return;
      if (key == Keys.Back && KeyboardText.Length > 0)
        KeyboardText = KeyboardText.Substring(0, KeyboardText.Length - 1);
      else if (key == Keys.Enter)
        CloseKeyboard(KeyboardText);
      else if (key == Keys.Escape)
        CloseKeyboard(null);
    }

    static void CloseKeyboard(string text)
    {
      GuideResult result = keyboard;
      keyboard = null;
      result.Complete(text);
    }

    internal static void DrawKeyboard(SpriteBatch batch, SpriteFont font, Texture2D blank, Rectangle screen)
    {
      Rectangle box = new Rectangle(screen.Width / 2 - 400, screen.Height / 2 - 110, 800, 220);
      batch.Draw(blank, box, new Color(0, 0, 0, 220));
      Vector2 pos = new Vector2(box.X + 20, box.Y + 15);
      batch.DrawString(font, keyboardTitle ?? string.Empty, pos, Color.White);
      pos.Y += font.LineSpacing * 1.5f;
      batch.DrawString(font, keyboardDescription ?? string.Empty, pos, Color.LightGray);
      pos.Y += font.LineSpacing * 1.5f;
      batch.Draw(blank, new Rectangle((int)pos.X - 5, (int)pos.Y - 3, box.Width - 30, font.LineSpacing + 6), new Color(60, 60, 60));
      batch.DrawString(font, KeyboardText + "_", pos, Color.Yellow);
      pos.Y += font.LineSpacing * 1.8f;
      batch.DrawString(font, "Enter: accept   Escape: cancel", pos, Color.LightGray);
    }
  }

  // Runs the Guide in the game: takes the typed text from the window and draws the open keyboard
  // over the game with the game's own default font (Content/fonts/default).
  public class GamerServicesComponent : DrawableGameComponent
  {
    readonly Queue<Keys> keysPressed = new Queue<Keys>();
    SpriteBatch batch;
    SpriteFont font;
    Texture2D blank;

    public GamerServicesComponent(Game game) : base(game)
    {
      DrawOrder = int.MaxValue;
      game.Window.TextInput += (sender, e) => Guide.TypeCharacter(e.Character);
      game.Window.KeyDown += (sender, e) => keysPressed.Enqueue(e.Key);
    }

    public override void Update(GameTime gameTime)
    {
      while (keysPressed.Count > 0)
        Guide.PressKey(keysPressed.Dequeue());
    }

    public override void Draw(GameTime gameTime)
    {
      if (!Guide.IsVisible)
        return;
      if (batch == null)
      {
        batch = new SpriteBatch(GraphicsDevice);
        font = Game.Content.Load<SpriteFont>("fonts/default");
        font.DefaultCharacter = '?';   // a typed character the font lacks is drawn as '?', and handed on as typed
        blank = new Texture2D(GraphicsDevice, 1, 1);
        blank.SetData(new[] { Color.White });
      }
      batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
      Guide.DrawKeyboard(batch, font, blank, GraphicsDevice.Viewport.Bounds);
      batch.End();
    }
  }
}
