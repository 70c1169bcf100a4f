// Stand-in for the Xbox 360 controller: attaches an SDL virtual game controller (in the SDL library that
// MonoGame loaded, so MonoGame reports it connected at PlayerIndex.One) and sets its buttons, triggers and
// sticks from the keyboard every frame. F12 unplugs it and plugs it back in. While the Guide's keyboard is
// open it reads no keys (nor, after it closes, the keys still held from it) and the pad rests.
// The key map is in the README.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
  public unsafe class VirtualGamePad : GameComponent
  {
    [StructLayout(LayoutKind.Sequential)]
    struct VirtualJoystickDesc
    {
      public ushort version, type, naxes, nbuttons, nhats, vendor_id, product_id, padding;
      public uint button_mask, axis_mask;
      public IntPtr name, userdata, update, setPlayerIndex, rumble, rumbleTriggers, setLED, sendEffect;
    }

    const ushort DescVersion = 1;
    const ushort GameControllerType = 1;
    const int Axes = 6;                     // left x, left y, right x, right y, left trigger, right trigger
    const int Buttons = 15;                 // A B X Y Back Guide Start LeftStick RightStick LB RB Up Down Left Right
    const short AxisMax = 32767;

    static readonly (Keys key, int button)[] buttonKeys =
    {
      (Keys.Enter, 0), (Keys.Space, 0), (Keys.Escape, 1), (Keys.X, 2), (Keys.Y, 3), (Keys.Back, 4), (Keys.Tab, 6),
      (Keys.Q, 9), (Keys.E, 10), (Keys.T, 11), (Keys.G, 12), (Keys.F, 13), (Keys.H, 14),
    };

    readonly delegate* unmanaged[Cdecl]<VirtualJoystickDesc*, int> attachVirtualEx;
    readonly delegate* unmanaged[Cdecl]<int, int> detachVirtual;
    readonly delegate* unmanaged[Cdecl]<int, IntPtr> open;
    readonly delegate* unmanaged[Cdecl]<IntPtr, void> close;
    readonly delegate* unmanaged[Cdecl]<IntPtr, int, short, int> setAxis;
    readonly delegate* unmanaged[Cdecl]<IntPtr, int, byte, int> setButton;
    readonly delegate* unmanaged[Cdecl]<void> joystickUpdate;

    readonly IntPtr name = Marshal.StringToHGlobalAnsi("Final Rift keyboard pad");
    IntPtr joystick;
    int deviceIndex = -1;
    bool unplugKeyDown;
    readonly HashSet<Keys> heldFromGuide = new HashSet<Keys>();
    readonly HashSet<Keys> tapped = new HashSet<Keys>();
    readonly HashSet<Keys> held = new HashSet<Keys>();

    public VirtualGamePad(Game game) : base(game)
    {
      UpdateOrder = -1;                     // before the Guide, so that the key that closes it is seen as held
      // a key pressed and released between two frames still presses its button for one frame
      game.Window.KeyDown += (sender, e) => tapped.Add(e.Key);
      // the SDL library that MonoGame itself loaded
      IntPtr sdl = (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null);
      attachVirtualEx = (delegate* unmanaged[Cdecl]<VirtualJoystickDesc*, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtualEx");
      detachVirtual = (delegate* unmanaged[Cdecl]<int, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickDetachVirtual");
      open = (delegate* unmanaged[Cdecl]<int, IntPtr>)NativeLibrary.GetExport(sdl, "SDL_JoystickOpen");
      close = (delegate* unmanaged[Cdecl]<IntPtr, void>)NativeLibrary.GetExport(sdl, "SDL_JoystickClose");
      setAxis = (delegate* unmanaged[Cdecl]<IntPtr, int, short, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualAxis");
      setButton = (delegate* unmanaged[Cdecl]<IntPtr, int, byte, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualButton");
      joystickUpdate = (delegate* unmanaged[Cdecl]<void>)NativeLibrary.GetExport(sdl, "SDL_JoystickUpdate");
      Plug();
    }

    public bool Connected { get { return joystick != IntPtr.Zero; } }

    // For tests: a key pressed for one frame, or held until released, as if typed in the window.
    public void Tap(Keys key) { tapped.Add(key); }
    public void Hold(Keys key, bool down) { if (down) held.Add(key); else held.Remove(key); }

    public void Plug()
    {
      VirtualJoystickDesc desc = new VirtualJoystickDesc
      {
        version = DescVersion, type = GameControllerType, naxes = Axes, nbuttons = Buttons, name = name,
      };
      deviceIndex = attachVirtualEx(&desc);
      if (deviceIndex < 0)
        throw new InvalidOperationException("SDL could not attach the virtual game controller.");
      joystick = open(deviceIndex);
    }

    public void Unplug()
    {
      close(joystick);
      joystick = IntPtr.Zero;
      detachVirtual(deviceIndex);
      deviceIndex = -1;
    }

    static short axis(KeyboardState keys, Keys negative, Keys positive)
    {
      return (short)((keys.IsKeyDown(negative) ? -AxisMax : 0) + (keys.IsKeyDown(positive) ? AxisMax : 0));
    }

    public override void Update(GameTime gameTime)
    {
      // keys held while the Guide's keyboard was open (Enter, Escape) count only once released
      KeyboardState state = Keyboard.GetState();
      if (Guide.IsVisible)
        heldFromGuide.UnionWith(state.GetPressedKeys());
      heldFromGuide.RemoveWhere(k => state.IsKeyUp(k));
      List<Keys> pressed = new List<Keys>(state.GetPressedKeys());
      if (!Guide.IsVisible)
      {
        pressed.AddRange(tapped);
        pressed.AddRange(held);
      }
      tapped.Clear();
      pressed.RemoveAll(heldFromGuide.Contains);
      KeyboardState keys = new KeyboardState(pressed.ToArray());

      bool unplug = keys.IsKeyDown(Keys.F12);
      if (unplug && !unplugKeyDown)
      {
        if (Connected)
          Unplug();
        else
          Plug();
      }
      unplugKeyDown = unplug;
      if (!Connected)
        return;

      for (int button = 0; button < Buttons; button++)
      {
        bool down = false;
        foreach (var map in buttonKeys)
          down |= map.button == button && keys.IsKeyDown(map.key);
        setButton(joystick, button, (byte)(down ? 1 : 0));
      }
      // SDL's sticks point down for positive y
      setAxis(joystick, 0, axis(keys, Keys.Left, Keys.Right));
      setAxis(joystick, 1, axis(keys, Keys.Up, Keys.Down));
      setAxis(joystick, 2, axis(keys, Keys.J, Keys.L));
      setAxis(joystick, 3, axis(keys, Keys.I, Keys.K));
      // SDL reads a trigger over the whole axis: released at its minimum
      setAxis(joystick, 4, keys.IsKeyDown(Keys.Z) ? AxisMax : short.MinValue);
      setAxis(joystick, 5, keys.IsKeyDown(Keys.C) ? AxisMax : short.MinValue);
      // the next Update reads the new state, also when several Updates run between two event pumps
      joystickUpdate();
    }
  }
}
