/*
 * Extends the message box with a B button for No beside the A button for Yes, and reports the
 * choice through the static YesNoResult. Each constructor resets that result to eNone. Yes goes
 * through the base's ok handling. Process handles B itself by setting eNo, playing a sound and
 * removing the scene, and it ignores a B click that is already registering when the box is
 * initialised.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
    class YesNoMessageBoxScene : MessageBoxScene
    {
        public enum EYesNoResult
        {
          eNone,
          eYes,
          eNo,
        }
        /// <summary>
        /// Static, so it holds the answer of the most recent box and is reset whenever a new one is
        /// constructed.
        /// </summary>
        public static EYesNoResult YesNoResult;

        Gui.Panel yesButton;
        Gui.Panel noButton;
        bool noButtonInitiallyDown;

        public YesNoMessageBoxScene(string txt) : base(txt)
        {
            YesNoResult = EYesNoResult.eNone;
        }

        public YesNoMessageBoxScene(string txt, float fadeIn) : base(txt, fadeIn)
        {
            YesNoResult = EYesNoResult.eNone;
        }

        public override void Init(GraphicsDevice device)
        {
            // Read before base.Init so that a B click already registering at initialisation is not
            // taken as the answer.
            noButtonInitiallyDown = isNoButtonPressed();
            base.Init(device);
        }

        protected override void createButtons()
        {
            // Both buttons are centred horizontally, B on 0.55 and A on 0.45, by moving each left
            // by half its width.
            noButton = new Gui.Panel();
            noButton.texture = "gamepad/button_b";
            noButton.size = Device.instance.GetSquareSize(0.05f);
            noButton.position = new Vector2(0.55f, 0.72f);
            noButton.position.X -= noButton.size.X * 0.5f;
            gui.AddPanel(noButton);

            yesButton = new Gui.Panel();
            yesButton.texture = "gamepad/button_a";
            yesButton.size = Device.instance.GetSquareSize(0.05f);
            yesButton.position = new Vector2(0.45f, 0.72f);
            yesButton.position.X -= yesButton.size.X * 0.5f;
            gui.AddPanel(yesButton);
        }

        protected virtual string yesText { get { return "Yes"; } }
        protected virtual string noText { get { return "No"; } }

        protected override void renderButtonText()
        {
            // The Yes label is right-aligned to end half a button width left of the A button's
            // left edge; the No label starts half a button width right of the B button's right
            // edge. Both move down by 20% of the button height and are converted to pixels before
            // placing.
            Vector2 pos = yesButton.position;
            pos.X -= yesButton.size.X * 0.5f;
            pos.Y += yesButton.size.Y * 0.2f;
            pos.X *= Device.instance.Width;
            pos.Y *= Device.instance.Height;
            pos.X -= Text.instance.getDimensions(yesText).X;
            this.SceneText.AddText(yesText, pos, Color.Black);

            pos = noButton.position;
            pos.X += noButton.size.X * 0.5f;
            pos.X += noButton.size.X;
            pos.Y += noButton.size.Y * 0.2f;
            pos.X *= Device.instance.Width;
            pos.Y *= Device.instance.Height;
            this.SceneText.AddText(noText, pos, Color.Black);
        }

        void noButtonPressed()
        {
            YesNoResult = EYesNoResult.eNo;
            Audio.instance.Play("ui12");
        }

        /// <summary>
        /// Sets eYes and plays ui04; the true return value goes back to the base scene.
        /// </summary>
        protected override bool okButtonPressed()
        {
            YesNoResult = EYesNoResult.eYes;
            Audio.instance.Play("ui04");
            return true;
        }

        bool isNoButtonPressed()
        {
            return Input.instance.IsClicked(Input.EButton.B);
        }

        protected override bool isOkButtonPressed()
        {
            return Input.instance.IsClicked(Input.EButton.A);
        }

        public override void Process(float time)
        {
            // The initial-press flag is cleared on the first step in which B is not clicked, so
            // only a later click answers No; base.Process runs on every call, including the one
            // that removes the scene.
            if (isNoButtonPressed())
            {
                if (!noButtonInitiallyDown)
                {
                    noButtonPressed();
                    Scene.RemoveScene(this);
                }
            }
            else
                noButtonInitiallyDown = false;

            base.Process(time);
        }
    }
}
