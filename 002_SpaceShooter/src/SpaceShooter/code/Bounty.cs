/*
 * Builds bounty records for wanted ships. A status is drawn at random from one of two fixed groups
 * of outlaw kinds. Create then pairs a ship template with a reward scaled by level, a random
 * two-part ship name with an optional numeral suffix, a risk label and a display status text. The
 * class is marked serializable, so its public fields are its stored state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace SpaceShooter
{
    [Serializable]
    public class BountyTemplate
    {
        public enum EStatus
        {
            ENone,
            EPirate,
            ESmuggler,
            EBootlegger,
            EBandit,
            EBrigand,
            ERacketeer,
            EGangster,
            ECriminal,
            ERobber,
            ECorsair,
        }

        public ShipTemplate template;

        private static string[] shipNameFirstParts = new string[] { 
            "Cosmic", "Solar", "Empyreal", "Heliacal", "Stellar", "Fustian", "Unlimited",
            "Celestial", "Astral", "Heavenly", "Shining", "Galactic", "Enduring", "Eternal",
            "Deific", "Divine", "Deathless", "Immortal", "Pervading", "Alluring", "Angelic",
            "Beatific", "Sublime", "Superhuman", "Supernal", "Supernatural" };
        private static string[] shipNameSecondParts = new string[] { 
            "Arrow", "Dart", "Fulmination", "Missile", "Shaft", "Thunder", "Coil", "Curl",
            "Cylinder", "Spindle", "Spiral", "Twist", "Dash", "Alarm", "Dismay", "Confusion",
            "Wonder", "Fright", "Hysteria", "Impact"};

        public string name = string.Empty;
        public int bounty;
        public string status=string.Empty;

        public string ratingString=string.Empty;
        public float rating;

        /// <summary>
        /// Returns one randomly indexed entry of the given group; the group must not be empty.
        /// </summary>
        private static EStatus makeStatus(EStatus[] statii)
        {
            int index = LocalRand.rand.Int(0, statii.Length-1); 
            return statii[index];
        }

        /// <summary>
        /// Pirate-like group: pirate, racketeer, gangster and corsair.
        /// </summary>
        public static EStatus CreatePirateStatus()
        {
            EStatus[] statii = new EStatus[] { EStatus.EPirate, EStatus.ERacketeer, EStatus.EGangster, EStatus.ECorsair };
            return makeStatus(statii);
        }
        /// <summary>
        /// Group for all other outlaws, including ECriminal.
        /// </summary>
        public static EStatus CreateRandomStatus()
        {
            EStatus[] statii = new EStatus[] { EStatus.ESmuggler, EStatus.EBootlegger, EStatus.EBandit , EStatus.EBrigand, EStatus.ECriminal, EStatus.ERobber };
            return makeStatus(statii);
        }

        public static BountyTemplate Create(float level, EStatus status, ShipTemplate shipTemplate)
        {
            BountyTemplate bounty = new BountyTemplate();
            bounty.template = shipTemplate;
            // Reward grows linearly with level and is truncated to int, e.g. level 1.5 gives 10 +
            // 30 = 40, and level 0.26 gives 15.2, stored as 15.
            bounty.bounty = (int)(10+ 20 * level);

            bounty.name = shipNameFirstParts[LocalRand.rand.Int(0, shipNameFirstParts.Length - 1)];
            bounty.name += " ";
            bounty.name += shipNameSecondParts[LocalRand.rand.Int(0, shipNameSecondParts.Length - 1)];
            // The space is always appended, so a name without a numeral ends in a trailing space.
            bounty.name += " ";
            int val = LocalRand.rand.Int(0, 3);
            // Only values above 1 add a numeral, so 2 gives "II", 3 gives "III", and lower values
            // add nothing.
            if (val > 1)
            {
                for (; val > 0; val--)
                {
                    bounty.name += "I";
                }
            }
            
            bounty.rating = level;
            bounty.ratingString = Types.instance.getRiskString(level);

            string[] statii = new string[]{ 
                "Pirate",
                "Smuggler",
                "Bootlegger",
                "Bandit",
                "Brigand",
                "Racketeer",
                "Gangster",
                "Fugitive",
                "Robber",
                "Corsair"
            };

            // Enum values map by position with ENone (0) excluded, so ECriminal shows as
            // "Fugitive"; passing ENone would index -1.
            bounty.status = statii[(int)status-1];
            return bounty;
        }
    }
}
