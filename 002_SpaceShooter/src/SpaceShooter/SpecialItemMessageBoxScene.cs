/*
 * Shows a message box over the 12 special items, marking the ones bought, the ones on offer, and
 * the one at index as active. Creating it also reports a score of progression × 100, truncated, so
 * 0.417 gives 41.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SpaceShooter
{
    class SpecialItemMessageBoxScene : CollectionMessageBox
    {
        int     index;

        public SpecialItemMessageBoxScene(string txt, int indx) : base(txt)
        {
            index = indx;
            Presence.Score((int)(PersistentData.instance.GetProgressionPercentage()*100.0f));
        }

        protected override int Count
        {
            get { return 12; }
        }
        protected override bool Got(int c1)
        {
            return PersistentData.instance.SpecialItems.Purchased.Contains(c1);
        }
        protected override bool Continue(int c1)
        {
            return (PersistentData.instance.SpecialItems.Available.Contains(c1) || PersistentData.instance.SpecialItems.Purchased.Contains(c1));
        }
        /// <summary>
        /// Only c2 chooses the image, under the specialitems folder.
        /// </summary>
        protected override string Texture(int c1, int c2)
        {
            return ("specialitems/"+Types.instance.getSpecialItemImage(c2));
        }
        protected override bool Active(int c1)
        {
            return (index == c1);
        }
    }
}
