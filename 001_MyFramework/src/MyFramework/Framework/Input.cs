/*
 * Polls one gamepad, chosen by PlayerIndex, once per Process call and turns its raw state into
 * edge-detected digital buttons and continuous analog values. Init must run first to fill both
 * arrays with one reader object per enum slot. Process then has each reader sample the same
 * GamePadState, and the query methods only read the cached results, so every query between two
 * Process calls sees the same snapshot. Triggers and stick directions are also exposed as buttons
 * by thresholding their analog values, and a shared instance is kept in a static field.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace MyFramework
{
    public class Input
    {
	    /// <summary>
	    /// Indexed by casting an EButton to int, with Max as the length, so every enum member
	    /// before Max needs a matching object assigned in Init.
	    /// </summary>
	    private ButtonItem[] buttons = new ButtonItem[(int) EButton.Max];
	    private ValueItem[] values = new ValueItem[(int) EValue.Max];

	    /// <summary>
	    /// Max must stay last because its numeric value sizes the buttons array.
	    /// </summary>
	    public enum EButton
	    {
		    A = 0,
		    B,
		    Y,
		    X,
		    DPadDown,
		    DPadRight,
		    DPadUp,
		    DPadLeft,
		    RightTrigger,
		    LeftTrigger,
		    RightShoulder,
		    LeftShoulder,
		    LeftStickUp,
		    LeftStickDown,
		    LeftStickRight,
		    LeftStickLeft,
		    Back,
		    Start,

		    Max
	    }

	    /// <summary>
	    /// Max must stay last here too, since it sizes the values array and Process walks every
	    /// slot.
	    /// </summary>
	    public enum EValue
	    {
		    RightStickX = 0,
		    RightStickY,
		    LeftStickX,
		    LeftStickY,
		    RightTrigger,

		    Max
	    }

	    /// <summary>
	    /// Defaults to PlayerIndex.One, the enum's zero value, until the property is set.
	    /// </summary>
	    private PlayerIndex playerIndex;

	    public static Input instance = new Input();

	    public void Init()
	    {
		    // Slots are assigned by enum index, so the order of these lines does not matter, but a
		    // slot left unassigned stays null.
		    buttons[(int) EButton.A] = new AButton();
		    buttons[(int) EButton.B] = new BButton();
		    buttons[(int) EButton.Y] = new YButton();
		    buttons[(int) EButton.X] = new XButton();
		    buttons[(int) EButton.DPadDown] = new DPadDown();
		    buttons[(int) EButton.DPadRight] = new DPadRight();
		    buttons[(int) EButton.DPadUp] = new DPadUp();
		    buttons[(int) EButton.DPadLeft] = new DPadLeft();
		    buttons[(int) EButton.RightTrigger] = new RightTrigger();
		    buttons[(int) EButton.LeftTrigger] = new LeftTrigger();
		    buttons[(int) EButton.RightShoulder] = new RightShoulder();
		    buttons[(int) EButton.LeftShoulder] = new LeftShoulder();
		    buttons[(int) EButton.LeftStickUp] = new LeftStickUp();
		    buttons[(int) EButton.LeftStickDown] = new LeftStickDown();
		    buttons[(int) EButton.LeftStickRight] = new LeftStickRight();
		    buttons[(int) EButton.LeftStickLeft] = new LeftStickLeft();
		    buttons[(int) EButton.Back] = new BackButton();
		    buttons[(int) EButton.Start] = new StartButton();

		    values[(int) EValue.LeftStickX] = new LeftStickX();
		    values[(int) EValue.LeftStickY] = new LeftStickY();
		    values[(int) EValue.RightStickX] = new RightStickX();
		    values[(int) EValue.RightStickY] = new RightStickY();
		    values[(int) EValue.RightTrigger] = new RightTriggerValue();
	    }

	    public PlayerIndex PlayerIndex
	    {
		    get { return playerIndex; }
		    set { playerIndex = value; }
	    }

	    public bool Process()
	    {
		    GamePadState state = GamePad.GetState(playerIndex);
		    // When the pad is disconnected nothing is sampled, so the cached button and value
		    // states keep whatever the last connected call stored, and the caller learns this only
		    // from the false return.
		    if (state.IsConnected)
		    {
			    foreach (var button in buttons)
				    button.Process(state);

			    foreach (var value in values)
				    value.Process(state);

			    return true;
		    }
		    else
		    {
			    return false;
		    }
	    }

	    public bool IsClicked(EButton type, bool swallow)
	    {
		    // isClicked is true only for the Process call in which the button went from up to
		    // down.
		    bool clicked = buttons[(int) type].isClicked;

		    if (clicked)
		    {
			    // Swallowing clears the flag so later callers in the same frame see no click;
			    // isDown is untouched, so a held button will not click again until it is released.
			    if (swallow)
				    buttons[(int) type].isClicked = false;
		    }

		    return clicked;
	    }
	
	    public bool IsClicked(EButton type)
	    {
		    return buttons[(int) type].isClicked;
	    }

	    public void Reset(EButton type)
	    {
		    // Reset clears isDown as well, so a button that is still held counts as a new click on
		    // the next Process call.
		    buttons[(int) type].Reset();
	    }

	    public bool IsPressed(EButton type)
	    {
		    return buttons[(int) type].isDown;
	    }

	    public float GetValue(EValue value)
	    {
		    return values[(int) value].value;
	    }

	    public bool showBuyButton()
	    {
		    // Returns true only in trial mode, when a gamer is signed in at PlayerIndex and that
		    // gamer may purchase content; every other case, including no signed-in gamer, returns
		    // false.
		    if (Guide.IsTrialMode)
		    {
			    // Check this user has the privilege to purchase full game content.
			    SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex];
			    if (gamer != null)
				    return gamer.Privileges.AllowPurchaseContent;
		    }
		    return false;
	    }

	    /// <summary>
	    /// Base for analog readers; the base GetValue yields 0, so a subclass that does not
	    /// override it always reports zero.
	    /// </summary>
	    class ValueItem
	    {
		    /// <summary>
		    /// Result of the last Process call, read by Input.GetValue.
		    /// </summary>
		    public float value;

		    protected virtual float GetValue(GamePadState gamepad)
		    {
			    return 0;
		    }

		    public void Process(GamePadState gamepad)
		    {
			    value = GetValue(gamepad);
		    }
	    }

	    class RightStickX : ValueItem
	    {
		    protected override float GetValue(GamePadState gamepad)
		    {
			    return gamepad.ThumbSticks.Right.X;
		    }
	    }

	    class RightStickY : ValueItem
	    {
		    protected override float GetValue(GamePadState gamepad)
		    {
			    return gamepad.ThumbSticks.Right.Y;
		    }
	    }

	    class LeftStickX : ValueItem
	    {
		    protected override float GetValue(GamePadState gamepad)
		    {
			    return gamepad.ThumbSticks.Left.X;
		    }
	    }

	    class LeftStickY : ValueItem
	    {
		    protected override float GetValue(GamePadState gamepad)
		    {
			    return gamepad.ThumbSticks.Left.Y;
		    }
	    }

	    class RightTriggerValue : ValueItem
	    {
		    protected override float GetValue(GamePadState gamepad)
		    {
			    return gamepad.Triggers.Right;
		    }
	    }

	    /// <summary>
	    /// Tracks one digital input across frames to tell a fresh press from a held one.
	    /// </summary>
	    class ButtonItem
	    {
		    public bool isDown = false;
		    public bool isClicked = false;

		    protected virtual bool Pressed(GamePadState gamepad)
		    {
			    return false;
		    }

		    public void Reset()
		    {
			    isClicked = false;
			    isDown = false;
		    }

		    /// <summary>
		    /// Trace: the first pressed frame sets isClicked and isDown; the next pressed frame
		    /// leaves isClicked false because isDown is already true; a released frame clears
		    /// isDown, which arms the next click.
		    /// </summary>
		    public void Process(GamePadState gamepad)
		    {
			    // Cleared first so that a click lasts exactly one Process call.
			    isClicked = false;

			    if (Pressed(gamepad))
			    {
				    if (!isDown)
				    {
					    isClicked = true;
					    isDown = true;
				    }
			    }
			    else
			    {
				    isDown = false;
			    }
		    }
	    }

	    class AButton : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    return gamepad.Buttons.A == ButtonState.Pressed;
		    }
	    }

	    class BButton : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    return gamepad.Buttons.B == ButtonState.Pressed;
		    }
	    }

	    class YButton : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    return gamepad.Buttons.Y == ButtonState.Pressed;
		    }
	    }

	    class XButton : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    return gamepad.Buttons.X == ButtonState.Pressed;
		    }
	    }

	    class DPadDown : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    return gamepad.DPad.Down == ButtonState.Pressed;
		    }
	    }

	    class DPadRight : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    return gamepad.DPad.Right == ButtonState.Pressed;
		    }
	    }

	    class DPadUp : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    return gamepad.DPad.Up == ButtonState.Pressed;
		    }
	    }

	    class DPadLeft : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    return gamepad.DPad.Left == ButtonState.Pressed;
		    }
	    }

	    class RightTrigger : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    // Trigger values run from 0 to 1, so the trigger counts as down once it is pulled
			    // past halfway.
			    return gamepad.Triggers.Right > 0.5f;
		    }
	    }

	    class LeftTrigger : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    return gamepad.Triggers.Left > 0.5f;
		    }
	    }

	    class RightShoulder : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    return gamepad.Buttons.RightShoulder == ButtonState.Pressed;
		    }
	    }

	    class LeftShoulder : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    return gamepad.Buttons.LeftShoulder == ButtonState.Pressed;
		    }
	    }

	    class LeftStickUp : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    // Stick axes run from -1 to 1 with positive Y up, so pushing more than halfway up
			    // reads as a press.
			    return gamepad.ThumbSticks.Left.Y > 0.5f;
		    }
	    }

	    class LeftStickDown : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    // Mirror of the up test; a stick resting near the centre presses neither
			    // direction.
			    return gamepad.ThumbSticks.Left.Y < -0.5f;
		    }
	    }

	    class LeftStickRight : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    return gamepad.ThumbSticks.Left.X > 0.5f;
		    }
	    }

	    class LeftStickLeft : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    return gamepad.ThumbSticks.Left.X < -0.5f;
		    }
	    }

	    class BackButton : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    return gamepad.Buttons.Back == ButtonState.Pressed;
		    }
	    }

	    class StartButton : ButtonItem
	    {
		    protected override bool Pressed(GamePadState gamepad)
		    {
			    return gamepad.Buttons.Start == ButtonState.Pressed;
		    }
	    }
    }
}
