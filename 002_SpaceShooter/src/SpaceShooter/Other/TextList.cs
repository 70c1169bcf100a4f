/*
 * Holds on-screen text entries that callers add with a position and colour, and expires them in
 * Process after a timeout, a frame count, or both. The base AddText returns the entry so callers
 * can still set its font, scale or border afterwards.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    public class TextList
    {
        public List<Entry> List
        {
            get { return list; }
        }

        /// <summary>
        /// Base overload: the entry has timeout 0 and frames 0, so the next Process call removes
        /// it; the other overloads extend that lifetime.
        /// </summary>
        public Entry AddText(string str, Vector2 pos, Color color)
        {
            Entry e = new Entry();
            e.pos = pos;
            e.str = str;
            e.color = color;
            list.Add(e);

            return e;
        }

        public void AddText(string str, Vector2 pos, Color color, float time)
        {
            Entry e = AddText(str, pos, color);
            e.timeout = time;
        }

        public void AddText(string str, Vector2 pos, Color color, float time, Color borderColor)
        {
            Entry e = AddText(str, pos, color);
            e.timeout = time;
            e.borderColor = borderColor;
        }

        /// <summary>
        /// Whatever oneFrame holds, frames = 1 keeps the entry through one more Process call than a
        /// plain entry.
        /// </summary>
        public void AddText(string str, Vector2 pos, Color color, bool oneFrame)
        {
            Entry e = AddText(str, pos, color);
            e.frames = 1;
        }

        public void Process(float time)
        {
            if (list.Count > 0)
            {
                // Cleared first so entries removed on the previous call are not removed again;
                // removal waits until after the loop because a list can't change during its own
                // foreach.
                toRemove.Clear();

                foreach (Entry e in list)
                {
                    e.timeout -= time;
                    // Once timed out, frames counts down on each call; the entry goes when frames
                    // is 0 at the check, so frames 1 survives one more call and leaves on the
                    // next.
                    if (e.timeout <= 0)
                    {
                        if (e.frames == 0)
                        {
                            toRemove.Add(e);
                        }
                        e.frames--;
                    }
                }

                foreach (Entry e in toRemove)
                {
                    list.Remove(e);
                }
            }
        }

        private List<Entry> list = new List<Entry>(32);
        private List<Entry> toRemove = new List<Entry>(32);

        public class Entry
        {
            public string str;
            public Color color;
            public Vector2 pos;
            public Text.EFontType fontType;
            public Color borderColor = Color.White;
            public int frames = 0;
            public float timeout = 0;
            public float scale = 1;
        }
    }
}
