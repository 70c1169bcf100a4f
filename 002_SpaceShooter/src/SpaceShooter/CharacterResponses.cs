namespace SpaceShooter
{
    using Microsoft.Xna.Framework;
    using MyFramework;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class CharacterResponses
    {
        // Fields
        private ResponseList[] list = new ResponseList[37];

        public static SpaceShooter.CharacterResponses instance = new SpaceShooter.CharacterResponses();
        public CharacterResponses()
        {
            for (int i = 0; i < this.list.Length; i++)
            {
                Text.EFontType eDefault = Text.EFontType.eDefault;
                if ((i >= 6) && (i <= 15))
                {
                    eDefault = Text.EFontType.eMilitary;
                }
                else if ((i >= 27) && (i <= 33))
                {
                    eDefault = Text.EFontType.eAlien;
                }
                this.list[i] = new ResponseList(eDefault);
            }
            this.list[0].text.Add("Hopefully those pirates won't show up!");
            this.list[1].text.Add("Oh no! They've found me!");
            this.list[1].text.Add("Here they come! Protect me!");
            this.list[1].text.Add("Someone must have talked! The pirates are here!");
            this.list[2].text.Add("Hopefully the military won't show up!");
            this.list[3].text.Add("Military ships! They've found me!");
            this.list[3].text.Add("Here come the military! You have to save me!");
            this.list[3].text.Add("Take them out before they get me!");
            this.list[4].text.Add("Hopefully the Aliens won't show up!");
            this.list[5].text.Add("Aliens! They've found me!");
            this.list[5].text.Add("Here come the Aliens! You have to save me!");
            this.list[5].text.Add("Take them out before they get me!");
            this.list[6].text.Add("Illegal contents detected, prepare for the consequences!");
            this.list[7].text.Add("Hostile craft! attack.");
            this.list[8].text.Add("Pirated id detected, execution order obtained!");
            this.list[9].text.Add("Have a nice day!");
            this.list[9].text.Add("Keep safe, citizen!");
            this.list[9].text.Add("Keep an eye out for Pirates!");
            this.list[10].text.Add("Keep clear of combat zones!");
            this.list[10].text.Add("Stay out of this, citizen!");
            this.list[10].text.Add("Leave war to the professionals!");
            this.list[11].text.Add("Target leaving tracking radius, breaking off persuit!");
            this.list[12].text.Add("Affirmative, aggressor coordinates locked in!");
            this.list[12].text.Add("Affirmative, target acquired!");
            this.list[13].text.Add("Negative, bounty serial checks out!");
            this.list[14].text.Add("Attacking government assets is an illegal action!");
            this.list[15].text.Add("You've no right to be in this sector!");
            this.list[15].text.Add("Stop resisting! Officer under attack!");
            this.list[15].text.Add("Profile match found, execution order obtained!");
            this.list[16].text.Add("Prepare to die!");
            this.list[16].text.Add("You were warned!");
            this.list[16].text.Add("This is our territory!");
            this.list[17].text.Add("I want that cargo!");
            this.list[17].text.Add("That cargo is mine!");
            this.list[18].text.Add("Those passengers are dead!");
            this.list[18].text.Add("Give me the lives of those passengers!");
            this.list[19].text.Add("Hostile craft! Attack!");
            this.list[20].text.Add("I hate to do this, brother!");
            this.list[21].text.Add("Get out of here!");
            this.list[21].text.Add("Stop following me!");
            this.list[21].text.Add("You're a waste of ammo!");
            this.list[21].text.Add("You're not worth my effort!");
            this.list[22].text.Add("I knew a guy who had a ship just like that!");
            this.list[22].text.Add("Nice paint-job! Looks like new!");
            this.list[22].text.Add("Don't forget, party at 8:00!");
            this.list[22].text.Add("You're flying in docked mode, noob!");
            this.list[23].text.Add("Lucky guy, see you later!");
            this.list[23].text.Add("I'll see you on the flip-side!");
            this.list[23].text.Add("That's right, keep walking!");
            this.list[24].text.Add("Hold fast! For the brotherhood!");
            this.list[25].text.Add("Get lost! This is not my problem!");
            this.list[26].text.Add("What? you're a brave fool!");
            this.list[26].text.Add("Now you're for it!");
            this.list[26].text.Add("More stupid than you look!");
            this.list[26].text.Add("This is a first! The prey comes to me!");
            this.list[27].text.Add("For the Emperor!");
            this.list[27].text.Add("We come in peace!");
            this.list[27].text.Add("Our space is our land!");
            this.list[28].text.Add("Hostile craft! attack.");
            this.list[29].text.Add("A traitor! No mercy will be shown!");
            this.list[30].text.Add("You look too tough!");
            this.list[30].text.Add("Too many guns!");
            this.list[31].text.Add("Nice paintjob, I'll get one too!");
            this.list[31].text.Add("Nice to see a friendly face!");
            this.list[32].text.Add("See you later!");
            this.list[32].text.Add("Next time is double time!");
            this.list[33].text.Add("The Emperor expects death!");
            this.list[33].text.Add("Who dares to attack us?!");
            this.list[33].text.Add("You will be met with hell!");
            this.list[34].text.Add("Roger that! I could use the bounty!");
            this.list[34].text.Add("Hold fast! I'm on my way!");
            this.list[35].text.Add("Sorry! No can do!");
            this.list[35].text.Add("You criminals make me sick!");
            this.list[36].text.Add("You'll pay for that!");
            this.list[36].text.Add("Prepare to defend yourself!");
            this.list[36].text.Add("Look where you're going!");
        }

        public string GetResponse(EResponse response)
        {
            return this.list[(int)response].GetResponse();
        }

        public Text.EFontType GetFont(EResponse response)
        {
            return this.list[(int)response].fontType;
        }

        // Nested Types
        public class ResponseList
        {
            // Fields
            public Text.EFontType fontType;
            private int index;
            public List<string> text = new List<string>();

            // Methods
            public ResponseList(Text.EFontType font)
            {
                this.fontType = font;
            }

            public string GetResponse()
            {
                int index = this.index;
                this.index++;
                this.index = this.index % this.text.Count;
                return this.text[index];
            }
        }

        public enum EResponse
        {
            EEscortStartPirate = 0,
            EEscortWarpInPirate = 1,
            EEscortStartMilitary = 2,
            EEscortWarpInMilitary = 3,
            EEscortStartAlien = 4,
            EEscortWarpInAlien = 5,
            EMilitaryAttackIllegal = 6,
            EMilitaryAttackAlien = 7,
            EMilitaryAttackPirate = 8,
            EMilitaryLeave = 9,
            EMilitaryLeaveWarZone = 10,
            EMilitaryOutOfRange = 11,
            EMilitaryHelp = 12,
            EMilitaryNoHelp = 13,
            EMilitaryAttacked = 14,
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
            EAlienAttack = 27,
            EAlienAttackAlien = 28,
            EAlienAttackPirate = 29,
            EAlienLeave = 30,
            EAlienLeavePirate = 31,
            EAlienOutOfRange = 32,
            EAlienAttacked = 33,
            ERandomHelp = 34,
            ERandomNoHelp = 35,
            ERandomCollision = 36,
            EMax = 37
        }
    }
}
