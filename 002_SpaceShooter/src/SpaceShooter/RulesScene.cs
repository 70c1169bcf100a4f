/*
 * A message box whose text is the caller's text followed by a fixed multi-line game description.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SpaceShooter
{
    class RulesScene : MessageBoxScene
    {
        /// <summary>
        /// The text is joined from newline-separated lines, and the closing line is padded with
        /// leading spaces.
        /// </summary>
        static String rules = "Final Rift is a game of space adventure and exploration; find your way through the six Rift Portals and complete your destiny!\n" +
            "Collect bounties! Encounter pirates, aliens and galactic wars! Upgrade your ship to be the most fearsome fighting vessel in the Universe!\n" +
            "Proceed deeper into rift space and help civilisations in perilous danger! Trade goods amongst the stars to warp unimaginable distances, and meet your fate at the...\n" +
            "\n                         Final Rift";

        public RulesScene(string txt)
            : base(txt + rules)
        {

        }
    }
}
