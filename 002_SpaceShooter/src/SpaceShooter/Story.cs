/*
 * Holds the story's titles and texts as two arrays indexed by chapter number, with empty strings
 * at the unused numbers. It also holds the list of dock chapters and the ending text. The
 * accessors return entries by index with only the arrays' own bounds checks, so an index out of
 * range throws.
 */
namespace SpaceShooter
{
    // The story chapters: 0 at the first dock, 1-6 on reaching each rift level, 11 after a Hired Gun objective
    // (once the dock chapter at 15 was seen), 12 after the Alien Mothership falls, 13-17 at later docks
    // (by progression), 19 before the end.
    static class Story
    {
        /// <summary>
        /// This array lines up with texts: both have 20 entries, and titles[i] and texts[i] belong
        /// to the same chapter. Indices 7 to 10 and 18 are empty strings.
        /// </summary>
        static readonly string[] titles =
        {
            "The Final Rift",
            "Odin's Rift",
            "Curse of Radha",
            "Split Rift",
            "Hand Of God",
            "Assassin's Rift",
            "Heaven's Rift",
            "", "", "", "",
            "The Hired Gun",
            "The Alien Mothership",
            "Chapter One: Rift Space",
            "Chapter Two: The Collectors",
            "Chapter Three: Old Wars",
            "Chapter Four: The Dragons",
            "Chapter Five: The Last Galaxy",
            "",
            "The Final Rift",
        };

        static readonly string[] texts =
        {
            "Six Rift Portals stand between you and the Final Rift. Beyond them lies your destiny.\n" +
            "Trade, fight and explore, and collect the Special Items that each galaxy hides: without them no Rift Portal will open.",
            "Odin's Rift opens before you. Your journey towards the Final Rift begins here.",
            "You have passed through Odin's Rift. The Curse of Radha lies over this galaxy, where aliens now roam freely.",
            "The Split Rift divides the galaxy in two. Rogue military ships answer to no government here.",
            "The Hand Of God reaches across these stars. Beware: the aliens here lay ambushes for unwary travellers.",
            "Assassin's Rift. Only the bravest pilots have ever come this far, and fewer still have returned.",
            "Heaven's Rift, the last galaxy before the Final Rift. Collect the last Special Items and complete your destiny!",
            "", "", "", "",
            "The war is over for now, and your name is known to both sides. Every government will want you on their side " +
            "when the fighting starts again.",
            "The Alien Mothership is destroyed and its fleet is scattered. The people of this system are free again, and " +
            "they will not forget who freed them.",
            "The planets of rift space have been cut off from one another for generations. Their people trade what they can, " +
            "and trust those who bring them what they need.",
            "You are not the only one collecting the Special Items. Pirates and aliens want them too, and the locals remember " +
            "who helped them when the raiders came.",
            "The governments of rift space are old enemies. Where they are at war, a pilot who can fight is worth more than " +
            "any cargo.",
            "Six Dragons guard the way to the Final Rift, one in each galaxy. Those who defeat them are spoken of at every Dock.",
            "Few pilots have come this far. The Final Rift is close now: only the last Special Items stand in your way.",
            "",
            "The last Rift Portal opens. Everything you have traded, fought and explored for has led you here.",
        };

        /// <summary>
        /// There are six entries. The first holds -1 rather than a chapter index, and the rest name
        /// chapters 13 to 17 in order.
        /// </summary>
        static readonly int[] docks = { -1, 13, 14, 15, 16, 17 };

        static readonly string[] endings =
        {
            "You have navigated all six Rifts and reached the Final Rift!\n" +
            "Your destiny is complete, and your name will be remembered at every Dock in rift space.",
        };

        /// <summary>
        /// Any index outside 0 to 19 throws IndexOutOfRangeException, and an unused index returns
        /// an empty string. Text behaves the same way.
        /// </summary>
        public static string Titles(int index)
        {
            return titles[index];
        }

        public static string Text(int index)
        {
            return texts[index];
        }

        /// <summary>
        /// This returns the array itself, not a copy, so a caller that writes into it changes it
        /// for every later caller.
        /// </summary>
        public static int[] Docks()
        {
            return docks;
        }

        /// <summary>
        /// Level 0 maps to index 1 (Odin's Rift) and level 5 maps to index 6 (Heaven's Rift).
        /// Negative levels or levels above 18 fall outside the arrays.
        /// </summary>
        public static int LevelTextIndex(int level)
        {
            return 1 + level;
        }

        /// <summary>
        /// endings has a single entry, so index 0 is the only valid argument.
        /// </summary>
        public static string Endings(int index)
        {
            return endings[index];
        }
    }
}
