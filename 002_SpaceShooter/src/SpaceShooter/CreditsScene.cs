/*
 * Builds a fixed credits list of headed groups once in Init, and on every Process tick queues each
 * heading and its entries on the base scene's text list. A heading is right-aligned against a
 * column and its entries are drawn just to the right of that column. Positions are kept as screen
 * fractions taken relative to the main panel, and they are converted to pixels only when text is
 * added.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SpaceShooter
{
    class CreditsScene : MessageBoxScene
    {
        List<Item> items = new List<Item>(8);

        /// <summary>
        /// A heading plus its entries. The heading's pixel width is measured once at construction
        /// so that Process can right-align it on every frame without measuring it again.
        /// </summary>
        private class Item
        {
            public string title;
            public float len;
            public List<string> items = new List<string>(8);

            public Item(string t)
            {
                title = t;
                // Needs Text.instance to exist before an item is built, which holds here because
                // every item is created in Init.
                len = Text.instance.getDimensions(t).X;
            }
        }

        public CreditsScene(string txt) : base(txt) 
        {
        }
        
        public override void Init(GraphicsDevice device)
        {
            base.Init(device);

            Item item = new Item("Additional Models:");
            item.items.Add("Alex Carter");
            item.items.Add("Jamie Fowler");
            items.Add(item);

            item = new Item("Fonts:");
            item.items.Add("'accid' Blambot Comic Fonts");
            item.items.Add("'Xirod' Larabie Fonts");
            item.items.Add("'Lovecraft's diary' Tepid Monkey Fonts");
            items.Add(item);

            item = new Item("Controller Buttons:");
            item.items.Add("Pixelwright");
            items.Add(item);

            item = new Item("Everything else:");
            item.items.Add("CalneVo");
            items.Add(item);

            item = new Item("Tools:");
            item.items.Add("'sfxr' sound effect generator");
            items.Add(item);
        }

        /// <summary>
        /// Maps 0..1 screen fractions to pixels. For example, (0.5, 0.25) on a 1280x720 device
        /// gives (640, 180).
        /// </summary>
        private Vector2 textPosition(Vector2 pos)
        {
            return new Vector2(pos.X * Device.instance.Width, pos.Y * Device.instance.Height);
        }

        public override void Process(float time)
        {
            base.Process(time);

            // The layout is rebuilt from the panel position on each call, so nothing carries over
            // between ticks.
            Vector2 pos = mainPanel.position;
            pos.X += 0.15f;
            pos.Y += 0.1f;

            foreach (Item i in items)
            {
                // Subtracting the cached width makes the heading end at the column, so headings of
                // any length share a right edge. Each heading sits on the same row as its first
                // entry.
                this.SceneText.AddText(i.title, textPosition(pos) - new Vector2(i.len, 0.0f), Color.Black);

                foreach (string item in i.items)
                {
                    this.SceneText.AddText(item, textPosition(pos + new Vector2(0.01f, 0.0f)), Color.White);

                    // Each entry moves down 0.03 of the screen height. The extra 0.03 after each
                    // group leaves a blank row, so a group of two entries uses 0.09 in total.
                    pos.Y += 0.03f;
                }

                pos.Y += 0.03f;
            }
       }
    }
}
