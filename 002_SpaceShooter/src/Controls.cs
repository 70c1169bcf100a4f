using System;
using MyFramework;

namespace SpaceShooter
{
    public class Controls                
    {
        public static Controls instance = new Controls();

        public enum ESchemeType
        {
            eLanrolix,
            eWelnedex,
            eBravelix,
            eRalbeto,
            eMax,
        }

        public class Scheme
        {
            public string label;
            public ESchemeType type;
            public Input.EValue speed = Input.EValue.LeftVert;
            public Input.EValue roll;
            public Input.EValue pitch = Input.EValue.RightVert;
            public Input.EValue yaw = Input.EValue.LeftHoriz;
            public Input.EButton reverseLook = Input.EButton.LeftShoulder;
            public Input.EButton shooting = Input.EButton.RightShoulder;

            public float YAxisInversion = 1.0f;

            public Scheme(ESchemeType controlType, String name)
            {
                type = controlType;
                label = name;
            }
        }       

        Scheme currentScheme;
        Scheme[] schemes = new Scheme[(int)ESchemeType.eMax];

        private Controls() 
        {
            Scheme scheme = new Scheme(ESchemeType.eWelnedex, "Gamer");
            scheme.pitch = Input.EValue.RightVert;
            scheme.yaw = Input.EValue.RightHoriz;
            scheme.roll = Input.EValue.LeftHoriz;

            Scheme standard = new Scheme(ESchemeType.eBravelix, "Racing");
            standard.pitch = Input.EValue.LeftVert;
            standard.yaw = Input.EValue.LeftHoriz;
            standard.roll = Input.EValue.RightHoriz;
            standard.shooting = Input.EButton.ButtonA;
            standard.speed = Input.EValue.RightTrigger;
            standard.reverseLook = Input.EButton.ButtonX;

            Scheme arcade = new Scheme(ESchemeType.eRalbeto, "Flight Sim");
            arcade.pitch = Input.EValue.LeftVert;
            arcade.yaw = Input.EValue.RightHoriz;
            arcade.roll = Input.EValue.LeftHoriz;
            arcade.shooting = Input.EButton.ButtonA;
            arcade.speed = Input.EValue.RightTrigger;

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

        public string GetControlValueLabel(Input.EValue value)
        {
            switch (value)
            {
                case Input.EValue.LeftHoriz:
                    return "Left Stick Left/Right";
                case Input.EValue.LeftVert:
                    return "Left Stick Up/Down";
                case Input.EValue.RightHoriz:
                    return "Right Stick Left/Right";
                case Input.EValue.RightVert:
                    return "Right Stick Up/Down";
                case Input.EValue.RightTrigger:
                    return "Right Trigger";
            }

            return null;
        }

        public string GetControlButtonLabel(Input.EButton value)
        {
            switch (value)
            {
                case Input.EButton.ButtonA:
                    return "A Button";
                case Input.EButton.RightShoulder:
                    return "Right Trigger";
            }

            return null;
        }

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

        public void InvertCurrentYAxis(bool value)
        {
            if (value)
                currentScheme.YAxisInversion = 1;
            else
                currentScheme.YAxisInversion = -1;
        }

        public bool InvertYAxis { get { return currentScheme.YAxisInversion > 0.0f; } }

        public ESchemeType CurrentScheme { get { return currentScheme.type; } }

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
