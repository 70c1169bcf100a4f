/*
 * Maps each kind of in-game radio line to a fixed list of phrases and the font they are drawn in,
 * through one shared instance. The constructor creates one ResponseList per EResponse value, picks
 * its font from the value's position in the enum, and then fills the lists with text. Callers ask
 * GetResponse for the next phrase and GetFont for its style. Each list rotates through its phrases
 * in order, so its position is state kept between calls for the life of the instance.
 */
namespace SpaceShooter
{
    using Microsoft.Xna.Framework;
    using MyFramework;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class CharacterResponses
    {
        /// <summary>
        /// Sized by EMax, so each EResponse value cast to int is a valid index; a new response must
        /// be numbered below EMax to get a slot.
        /// </summary>
        private ResponseList[] list = new ResponseList[(int)EResponse.EMax];

        /// <summary>
        /// Single shared instance; its ResponseList cursors advance for every caller that uses it.
        /// </summary>
        public static CharacterResponses instance = new CharacterResponses();
        /// <summary>
        /// A second instance built elsewhere would get its own cursors, each starting at 0.
        /// </summary>
        public CharacterResponses()
        {
            for (int i = 0; i < this.list.Length; i++)
            {
                Text.EFontType fontType = Text.EFontType.eDefault;
                // Font choice rests on enum order: values 6 (EMilitaryAttackIllegal) through 15
                // (ERogueMilitaryAttack) inclusive use the military font, and 27 through 33 use
                // the alien font; all other values keep the default, including the escort, pirate
                // and random lines. Inserting or moving an enum value inside or next to these
                // ranges changes which lines get which font.
                if ((i >= (int)EResponse.EMilitaryAttackIllegal) && (i <= (int)EResponse.ERogueMilitaryAttack))
                {
                    fontType = Text.EFontType.eMilitary;
                }
                else if ((i >= (int)EResponse.EAlienAttack) && (i <= (int)EResponse.EAlienAttacked))
                {
                    fontType = Text.EFontType.eAlien;
                }
                // Every slot gets a list before any text is added, so the Add calls below never
                // hit a null entry.
                this.list[i] = new ResponseList(fontType);
            }
            // Each EResponse value gets at least one phrase below; an empty list would make
            // ResponseList.GetResponse divide by zero in its modulo step. For any one value, the
            // order of its Add calls is the order in which its phrases are handed out.
            this.list[(int)EResponse.EEscortStartPirate].text.Add("Hopefully those pirates won't show up!");
            this.list[(int)EResponse.EEscortWarpInPirate].text.Add("Oh no! They've found me!");
            this.list[(int)EResponse.EEscortWarpInPirate].text.Add("Here they come! Protect me!");
            this.list[(int)EResponse.EEscortWarpInPirate].text.Add("Someone must have talked! The pirates are here!");
            this.list[(int)EResponse.EEscortStartMilitary].text.Add("Hopefully the military won't show up!");
            this.list[(int)EResponse.EEscortWarpInMilitary].text.Add("Military ships! They've found me!");
            this.list[(int)EResponse.EEscortWarpInMilitary].text.Add("Here come the military! You have to save me!");
            this.list[(int)EResponse.EEscortWarpInMilitary].text.Add("Take them out before they get me!");
            this.list[(int)EResponse.EEscortStartAlien].text.Add("Hopefully the Aliens won't show up!");
            this.list[(int)EResponse.EEscortWarpInAlien].text.Add("Aliens! They've found me!");
            this.list[(int)EResponse.EEscortWarpInAlien].text.Add("Here come the Aliens! You have to save me!");
            this.list[(int)EResponse.EEscortWarpInAlien].text.Add("Take them out before they get me!");
            this.list[(int)EResponse.EMilitaryAttackIllegal].text.Add("Illegal contents detected, prepare for the consequences!");
            this.list[(int)EResponse.EMilitaryAttackAlien].text.Add("Hostile craft! attack.");
            this.list[(int)EResponse.EMilitaryAttackPirate].text.Add("Pirated id detected, execution order obtained!");
            this.list[(int)EResponse.EMilitaryLeave].text.Add("Have a nice day!");
            this.list[(int)EResponse.EMilitaryLeave].text.Add("Keep safe, citizen!");
            this.list[(int)EResponse.EMilitaryLeave].text.Add("Keep an eye out for Pirates!");
            this.list[(int)EResponse.EMilitaryLeaveWarZone].text.Add("Keep clear of combat zones!");
            this.list[(int)EResponse.EMilitaryLeaveWarZone].text.Add("Stay out of this, citizen!");
            this.list[(int)EResponse.EMilitaryLeaveWarZone].text.Add("Leave war to the professionals!");
            this.list[(int)EResponse.EMilitaryOutOfRange].text.Add("Target leaving tracking radius, breaking off persuit!");
            this.list[(int)EResponse.EMilitaryHelp].text.Add("Affirmative, aggressor coordinates locked in!");
            this.list[(int)EResponse.EMilitaryHelp].text.Add("Affirmative, target acquired!");
            this.list[(int)EResponse.EMilitaryNoHelp].text.Add("Negative, bounty serial checks out!");
            this.list[(int)EResponse.EMilitaryAttacked].text.Add("Attacking government assets is an illegal action!");
            this.list[(int)EResponse.ERogueMilitaryAttack].text.Add("You've no right to be in this sector!");
            this.list[(int)EResponse.ERogueMilitaryAttack].text.Add("Stop resisting! Officer under attack!");
            this.list[(int)EResponse.ERogueMilitaryAttack].text.Add("Profile match found, execution order obtained!");
            this.list[(int)EResponse.EPirateAttack].text.Add("Prepare to die!");
            this.list[(int)EResponse.EPirateAttack].text.Add("You were warned!");
            this.list[(int)EResponse.EPirateAttack].text.Add("This is our territory!");
            this.list[(int)EResponse.EPirateGoods].text.Add("I want that cargo!");
            this.list[(int)EResponse.EPirateGoods].text.Add("That cargo is mine!");
            this.list[(int)EResponse.EPiratePassangers].text.Add("Those passengers are dead!");
            this.list[(int)EResponse.EPiratePassangers].text.Add("Give me the lives of those passengers!");
            this.list[(int)EResponse.EPirateAttackAlien].text.Add("Hostile craft! Attack!");
            this.list[(int)EResponse.EPirateAttackPirate].text.Add("I hate to do this, brother!");
            this.list[(int)EResponse.EPirateLeave].text.Add("Get out of here!");
            this.list[(int)EResponse.EPirateLeave].text.Add("Stop following me!");
            this.list[(int)EResponse.EPirateLeave].text.Add("You're a waste of ammo!");
            this.list[(int)EResponse.EPirateLeave].text.Add("You're not worth my effort!");
            this.list[(int)EResponse.EPirateLeavePirate].text.Add("I knew a guy who had a ship just like that!");
            this.list[(int)EResponse.EPirateLeavePirate].text.Add("Nice paint-job! Looks like new!");
            this.list[(int)EResponse.EPirateLeavePirate].text.Add("Don't forget, party at 8:00!");
            this.list[(int)EResponse.EPirateLeavePirate].text.Add("You're flying in docked mode, noob!");
            this.list[(int)EResponse.EPirateOutOfRange].text.Add("Lucky guy, see you later!");
            this.list[(int)EResponse.EPirateOutOfRange].text.Add("I'll see you on the flip-side!");
            this.list[(int)EResponse.EPirateOutOfRange].text.Add("That's right, keep walking!");
            this.list[(int)EResponse.EPirateHelp].text.Add("Hold fast! For the brotherhood!");
            this.list[(int)EResponse.EPirateNoHelp].text.Add("Get lost! This is not my problem!");
            this.list[(int)EResponse.EPirateAttacked].text.Add("What? you're a brave fool!");
            this.list[(int)EResponse.EPirateAttacked].text.Add("Now you're for it!");
            this.list[(int)EResponse.EPirateAttacked].text.Add("More stupid than you look!");
            this.list[(int)EResponse.EPirateAttacked].text.Add("This is a first! The prey comes to me!");
            this.list[(int)EResponse.EAlienAttack].text.Add("For the Emperor!");
            this.list[(int)EResponse.EAlienAttack].text.Add("We come in peace!");
            this.list[(int)EResponse.EAlienAttack].text.Add("Our space is our land!");
            this.list[(int)EResponse.EAlienAttackAlien].text.Add("Hostile craft! attack.");
            this.list[(int)EResponse.EAlienAttackPirate].text.Add("A traitor! No mercy will be shown!");
            this.list[(int)EResponse.EAlienLeave].text.Add("You look too tough!");
            this.list[(int)EResponse.EAlienLeave].text.Add("Too many guns!");
            this.list[(int)EResponse.EAlienLeavePirate].text.Add("Nice paintjob, I'll get one too!");
            this.list[(int)EResponse.EAlienLeavePirate].text.Add("Nice to see a friendly face!");
            this.list[(int)EResponse.EAlienOutOfRange].text.Add("See you later!");
            this.list[(int)EResponse.EAlienOutOfRange].text.Add("Next time is double time!");
            this.list[(int)EResponse.EAlienAttacked].text.Add("The Emperor expects death!");
            this.list[(int)EResponse.EAlienAttacked].text.Add("Who dares to attack us?!");
            this.list[(int)EResponse.EAlienAttacked].text.Add("You will be met with hell!");
            this.list[(int)EResponse.ERandomHelp].text.Add("Roger that! I could use the bounty!");
            this.list[(int)EResponse.ERandomHelp].text.Add("Hold fast! I'm on my way!");
            this.list[(int)EResponse.ERandomNoHelp].text.Add("Sorry! No can do!");
            this.list[(int)EResponse.ERandomNoHelp].text.Add("You criminals make me sick!");
            this.list[(int)EResponse.ERandomCollision].text.Add("You'll pay for that!");
            this.list[(int)EResponse.ERandomCollision].text.Add("Prepare to defend yourself!");
            this.list[(int)EResponse.ERandomCollision].text.Add("Look where you're going!");
        }

        /// <summary>
        /// Returns the next phrase in rotation for the given response and advances that list, so
        /// two calls in a row for the same value give different text when the value has more than
        /// one phrase.
        /// </summary>
        public string GetResponse(EResponse response)
        {
            return this.list[(int)response].GetResponse();
        }

        /// <summary>
        /// Reads the font fixed in the constructor without moving the rotation, so it can be called
        /// before or after GetResponse.
        /// </summary>
        public Text.EFontType GetFont(EResponse response)
        {
            return this.list[(int)response].fontType;
        }

        /// <summary>
        /// One response's phrases and font, plus a private cursor that starts at 0 and is moved
        /// only by GetResponse.
        /// </summary>
        public class ResponseList
        {
            public Text.EFontType fontType;
            private int index;
            public List<string> text = new List<string>();

            public ResponseList(Text.EFontType font)
            {
                this.fontType = font;
            }

            /// <summary>
            /// Round-robin pick: returns the phrase at the cursor, then moves the cursor on and
            /// wraps it by the list length. For EMilitaryLeave, which has three phrases, successive
            /// calls give phrase 0, 1, 2, then 0 again. An empty list throws DivideByZeroException
            /// at the modulo.
            /// </summary>
            public string GetResponse()
            {
                // The local copy keeps the phrase to return before the field moves on.
                int index = this.index;
                this.index++;
                this.index = this.index % this.text.Count;
                return this.text[index];
            }
        }

        /// <summary>
        /// Values are numbered explicitly and serve as array indexes and as the bounds of the font
        /// ranges in the constructor, so their numbers matter beyond naming.
        /// </summary>
        public enum EResponse
        {
            EEscortStartPirate = 0,
            EEscortWarpInPirate = 1,
            EEscortStartMilitary = 2,
            EEscortWarpInMilitary = 3,
            EEscortStartAlien = 4,
            EEscortWarpInAlien = 5,
            /// <summary>
            /// First value of the military-font range.
            /// </summary>
            EMilitaryAttackIllegal = 6,
            EMilitaryAttackAlien = 7,
            EMilitaryAttackPirate = 8,
            EMilitaryLeave = 9,
            EMilitaryLeaveWarZone = 10,
            EMilitaryOutOfRange = 11,
            EMilitaryHelp = 12,
            EMilitaryNoHelp = 13,
            EMilitaryAttacked = 14,
            /// <summary>
            /// Last value of the military-font range.
            /// </summary>
            ERogueMilitaryAttack = 15,
            EPirateAttack = 16,
            EPirateGoods = 17,
            EPiratePassangers = 18,
            EPirateAttackAlien = 19,
            EPirateAttackPirate = 20,
            EPirateLeave = 21,
            EPirateLeavePirate = 22,
            EPirateOutOfRange = 23,
            EPirateHelp = 24,
            EPirateNoHelp = 25,
            EPirateAttacked = 26,
            /// <summary>
            /// First value of the alien-font range.
            /// </summary>
            EAlienAttack = 27,
            EAlienAttackAlien = 28,
            EAlienAttackPirate = 29,
            EAlienLeave = 30,
            EAlienLeavePirate = 31,
            EAlienOutOfRange = 32,
            /// <summary>
            /// Last value of the alien-font range.
            /// </summary>
            EAlienAttacked = 33,
            ERandomHelp = 34,
            ERandomNoHelp = 35,
            ERandomCollision = 36,
            /// <summary>
            /// Not a response: it is the count of real values and sizes the list array.
            /// </summary>
            EMax = 37
        }
    }
}
