/*
 * Shows a message box with four result rows, filling one row per ObjectiveResults entry.
 * Objectives must be filled before Init, because Init decides which rows get a check or a cross
 * icon. Render then writes each entry's texts into its row every frame before calling the base
 * Render. Entries beyond the fourth get neither an icon nor text.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
    // the result of one delivered (or failed) objective
    public class ObjectiveResults
    {
        public string obj = string.Empty;
        public string res = string.Empty;
        public string error = string.Empty;
    }

    // "Objectives completed!": lists each delivered objective and its reward
    public class ObjectivesDeliveredScene : MessageBoxScene
    {
        public List<ObjectiveResults> Objectives = new List<ObjectiveResults>(4);

        /// <summary>
        /// Init creates all four row panels even when there are fewer objectives.
        /// </summary>
        MyFramework.Gui.Panel[] panels = new MyFramework.Gui.Panel[4];

        public ObjectivesDeliveredScene(string txt) : base(txt)
        {
        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);

            Vector2 pos = mainPanel.position;
            // Rows start 0.05 right of and 0.15 below the main panel's position and step down by
            // 0.081, leaving a 0.001 gap under each 0.08-high row; the fourth row, for example,
            // sits at +0.15 + 3 * 0.081 = +0.393.
            pos.X += 0.05f;
            pos.Y += 0.15f;

            for (int i = 0; i < panels.Length; i++)
            {
                MyFramework.Gui.Panel panel = new MyFramework.Gui.Panel();

                panel.size = mainPanel.size;
                panel.size.X -= 0.1f;
                panel.size.Y = 0.08f;
                panel.position = pos;
                panel.texture = "mbox";
                panel.color = PersistentData.instance.UIColor;
                gui.AddPanel(panel);

                panels[i] = panel;

                if (i < Objectives.Count)
                {
                    MyFramework.Gui.Panel icon = new MyFramework.Gui.Panel();

                    // The icon is a square 0.04 smaller than the row height, inset 0.02 from the
                    // row's corner, with both sizes converted through GetSquareSize.
                    icon.size = Device.instance.GetSquareSize(panel.size.Y) - Device.instance.GetSquareSize(0.04f);
                    icon.position = panel.position + Device.instance.GetSquareSize(0.02f);
                    icon.texture = Objectives[i].error.Length > 0 ? "ui/cross" : "ui/check";
                    gui.AddPanel(icon);
                }

                pos.Y += 0.081f;
            }
        }

        public override void Render(GraphicsDevice device)
        {
            for (int i = 0; i < Objectives.Count && i < panels.Length; i++)
            {
                ObjectiveResults result = Objectives[i];
                // A non-empty error replaces the objective's name here, and in Init it also
                // selects the cross icon instead of the check.
                string name = result.error.Length > 0 ? result.error : result.obj;

                Vector2 pos = panels[i].position;
                pos.X += 0.04f;
                pos.Y += panels[i].size.Y * 0.5f;
                pos = Device.instance.ConvertToScreenCoords(pos);
                // The text is centred vertically by lifting it half its measured height after the
                // conversion to screen coordinates; the name starts 0.04 in from the row's left
                // edge, and the result starts at the row's horizontal middle.
                pos.Y -= Text.instance.getDimensions(name).Y * 0.5f;
                SceneText.AddText(name, pos, Color.Black);

                pos = panels[i].position;
                pos.X += panels[i].size.X * 0.5f;
                pos.Y += panels[i].size.Y * 0.5f;
                pos = Device.instance.ConvertToScreenCoords(pos);
                pos.Y -= Text.instance.getDimensions(result.res).Y * 0.5f;
                SceneText.AddText(result.res, pos, Color.White);
            }

            base.Render(device);
        }
    }
}
