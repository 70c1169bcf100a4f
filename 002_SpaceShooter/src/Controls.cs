/*
 * Holds one shared set of control schemes that map ship actions (speed, roll, pitch, yaw, reverse
 * look, shooting) to gamepad axes and buttons. The private constructor builds four schemes into an
 * array indexed by ESchemeType and selects eLanrolix. SetScheme later changes which one is
 * current. The action methods read Input.instance through the current scheme's mapping, with pitch
 * scaled by that scheme's YAxisInversion, so callers never name a physical stick or button.
 */
using System;
using MyFramework;

namespace SpaceShooter
{
    public class Controls                
    {
        /// <summary>
        /// Created when the class is first used; the constructor is private, so this is the only
        /// instance and every caller shares its current scheme.
        /// </summary>
        public static Controls instance = new Controls();

        /// <summary>
        /// eMax is not a scheme; its value equals the number of schemes and sizes the schemes
        /// array.
        /// </summary>
        public enum ESchemeType
        {
            eLanrolix,
            eWelnedex,
            eBravelix,
            eRalbeto,
            eMax,
        }

        /// <summary>
        /// The field initialisers are the defaults that the eLanrolix scheme keeps unchanged; roll
        /// has no initialiser, so it starts at the default value of Input.EValue.
        /// </summary>
        public class Scheme
        {
            public string label;
            public ESchemeType type;
            public Input.EValue speed = Input.EValue.LeftStickY;
            public Input.EValue roll;
            public Input.EValue pitch = Input.EValue.RightStickY;
            public Input.EValue yaw = Input.EValue.LeftStickX;
            public Input.EButton reverseLook = Input.EButton.LeftShoulder;
            public Input.EButton shooting = Input.EButton.RightShoulder;

            /// <summary>
            /// Multiplies the stick reading in Pitch(): 1 leaves it as read, -1 flips its sign.
            /// </summary>
            public float YAxisInversion = 1.0f;

            public Scheme(ESchemeType controlType, String name)
            {
                type = controlType;
                label = name;
            }
        }       

        Scheme currentScheme;
        /// <summary>
        /// Each slot's index equals its scheme's type, which GetLabel and GetScheme rely on when
        /// they index directly; eMax is not a valid index there.
        /// </summary>
        Scheme[] schemes = new Scheme[(int)ESchemeType.eMax];

        private Controls() 
        {
            Scheme scheme = new Scheme(ESchemeType.eWelnedex, "Gamer");
            scheme.pitch = Input.EValue.RightStickY;
            scheme.yaw = Input.EValue.RightStickX;
            scheme.roll = Input.EValue.LeftStickX;

            Scheme standard = new Scheme(ESchemeType.eBravelix, "Racing");
            standard.pitch = Input.EValue.LeftStickY;
            standard.yaw = Input.EValue.LeftStickX;
            standard.roll = Input.EValue.RightStickX;
            standard.shooting = Input.EButton.A;
            standard.speed = Input.EValue.RightTrigger;
            standard.reverseLook = Input.EButton.X;

            Scheme arcade = new Scheme(ESchemeType.eRalbeto, "Flight Sim");
            arcade.pitch = Input.EValue.LeftStickY;
            arcade.yaw = Input.EValue.RightStickX;
            arcade.roll = Input.EValue.LeftStickX;
            arcade.shooting = Input.EButton.A;
            arcade.speed = Input.EValue.RightTrigger;

            // All four slots are filled before SetScheme runs, because SetScheme reads s.type on
            // each entry until it finds a match, so a null slot ahead of the match would throw.
            schemes[(int)ESchemeType.eLanrolix] = new Scheme(ESchemeType.eLanrolix, "Standard");
            schemes[(int)ESchemeType.eWelnedex] = scheme;
            schemes[(int)ESchemeType.eBravelix] = standard;
            schemes[(int)ESchemeType.eRalbeto] = arcade;

            SetScheme(ESchemeType.eLanrolix);            
        }

        public string GetLabel(ESchemeType type)
        {
            return schemes[(int)type].label;
        }

        public Scheme GetScheme(ESchemeType type)
        {
            return schemes[(int)type];
        }

        /// <summary>
        /// Returns a display string for the five axes that the schemes use; any other axis yields
        /// null, so callers must handle a null label.
        /// </summary>
        public string GetControlValueLabel(Input.EValue value)
        {
            switch (value)
            {
                case Input.EValue.LeftStickX:
                    return "Left Stick Left/Right";
                case Input.EValue.LeftStickY:
                    return "Left Stick Up/Down";
                case Input.EValue.RightStickX:
                    return "Right Stick Left/Right";
                case Input.EValue.RightStickY:
                    return "Right Stick Up/Down";
                case Input.EValue.RightTrigger:
                    return "Right Trigger";
            }

            return null;
        }

        /// <summary>
        /// Covers only the A button and RightShoulder, shown as "Right Trigger"; any other button,
        /// including the X and LeftShoulder used for reverse look, yields null.
        /// </summary>
        public string GetControlButtonLabel(Input.EButton value)
        {
            switch (value)
            {
                case Input.EButton.A:
                    return "A Button";
                case Input.EButton.RightShoulder:
                    return "Right Trigger";
            }

            return null;
        }

        /// <summary>
        /// Searches by each scheme's stored type rather than indexing; if no scheme matches, the
        /// current scheme stays as it was.
        /// </summary>
        public void SetScheme(ESchemeType type)
        {
            foreach (Scheme s in schemes)
            {
                if (s.type == type)
                {
                    currentScheme = s;
                    break;
                }
            }
        }

        /// <summary>
        /// true stores 1 and false stores -1, so InvertYAxis afterwards reads back the same value
        /// that was passed in.
        /// </summary>
        public void InvertCurrentYAxis(bool value)
        {
            if (value)
                currentScheme.YAxisInversion = 1;
            else
                currentScheme.YAxisInversion = -1;
        }

        public bool InvertYAxis { get { return currentScheme.YAxisInversion > 0.0f; } }

        public ESchemeType CurrentScheme { get { return currentScheme.type; } }

        /// <summary>
        /// Speed, Roll and Yaw return the raw Input value for the mapped axis; only Pitch applies
        /// the inversion factor.
        /// </summary>
        public float Speed()
        {
            return Input.instance.GetValue(currentScheme.speed);
        }

        public float Roll()
        {
            return Input.instance.GetValue(currentScheme.roll);                            
        }

        public float Pitch()
        {
            return Input.instance.GetValue(currentScheme.pitch) * currentScheme.YAxisInversion;                            
        }

        public float Yaw()
        {
            return Input.instance.GetValue(currentScheme.yaw);                            
        }

        /// <summary>
        /// ReverseLooking and Shooting use IsPressed, so they report true on every frame the mapped
        /// button is held.
        /// </summary>
        public bool ReverseLooking()
        {
            return Input.instance.IsPressed(currentScheme.reverseLook);
        }

        public bool Shooting()
        {
            return Input.instance.IsPressed(currentScheme.shooting);
        }

    }
}
