/*
 * Base for message boxes that show a row of ring-framed icons for a collection. Derived classes
 * override the virtual hooks to give the entry count, which entries to skip, which are owned,
 * which one is newly active and each icon's texture. Init builds a banner panel, optional text
 * panels and the icon row once. Process then waits one second before lighting the active icon and
 * playing a sound. With the default hooks Count is zero, so no icons appear.
 */
using MyFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static MyFramework.Gui;

namespace SpaceShooter
{
    class CollectionMessageBox : GenericDetailsScene
    {
        Panel activePanel;
        float initialDelay;

        public CollectionMessageBox(string txt)
            : base(txt)
        {   
        }

        virtual protected int Count
        {
            get
            {
                return 0;
            }
        }

        virtual protected bool Got(int index)
        {
            return false;
        }

        virtual protected bool Continue(int c1)
        {
            return true;
        }

        virtual protected bool Active(int index)
        {
            return false;
        }

        virtual protected bool HasText
        {
            get
            {
                return false;
            }
        }

        virtual protected string Texture(int c1, int c2)
        {
            return string.Empty;
        }

        virtual protected int NumPanels
        {
            get
            {
                return 1;
            }
        }


        public override void Init(GraphicsDevice device)
        {
            base.Init(device);

            initialDelay = 1.0f;

            Panel panel = new Panel();
            panel.size = new Vector2(mainPanel.size.X - 0.05f, 0.15f);
            panel.position = new Vector2(mainPanel.position.X + 0.025f, 0.5f);
            panel.texture = "mbox";
            panel.color = PersistentData.instance.UIColor;
            gui.AddPanel(panel);

            // The offset is applied before the banner position is copied below, so with several
            // text panels the icon row also starts 0.03 lower.
            if (NumPanels > 1)
                panel.position.Y += 0.03f;

            if(HasText)
                createTextPanels(NumPanels, 0.1f);

            // add text
            Vector2 position = panel.position;
            position.X += 0.018f;
            position.Y += 0.03f;

            // Spacing fits six icons across the banner width less margins. For example, a banner
            // 0.5 wide gives (0.5 - 0.025) / 6, about 0.079, between icon origins.
            float spacing = (panel.size.X - 0.025f) /6;

            int c = 0;
            for (int i = 0; i < Count; i++)
            {
                if (Continue(i))
                {
                    panel = new Panel();
                    panel.size = Device.instance.GetSquareSize(0.10f);
                    // The ring is 0.10 and the icon 0.09, so shifting the ring back by 0.005
                    // centres the icon inside it.
                    panel.position = position - Device.instance.GetSquareSize(0.005f);
                    panel.texture = "ui/ring01";
                    panel.color = PersistentData.instance.UIColor;
                    gui.AddPanel(panel);

                    panel = new Panel();
                    panel.size = Device.instance.GetSquareSize(0.09f);
                    panel.position = position;
                    // Texture receives both the entry index and c, the count of icons already
                    // placed; the two differ once Continue has skipped an entry.
                    panel.texture = Texture(i, c);
                    // Entries not yet owned, and the active one, start black. The active panel is
                    // kept so Process can reveal it later.
                    if (!Got(i) || Active(i))
                    {
                        panel.color = Color.Black;

                        if (Active(i))
                        {
                            activePanel = panel;
                        }
                    }

                    gui.AddPanel(panel);

                    position.X += spacing;
                    c++;
                }
            }
        }
        public override void Process(float time)
        {
            base.Process(time);

            if (initialDelay > 0.0f)
            {
                initialDelay -= time;
                // This block runs only while the delay is still positive, so the reveal and the
                // sound happen on the update where the delay drops below zero.
                if (initialDelay < 0.0f && activePanel != null)
                {
                    activePanel.color = Color.White;
                    Audio.instance.Play("ui04");
                }
            }
        }
    }

}
