/*
 * Central table of game data and lookups: enums for planets, governments and risk, the goods each
 * planet type trades with their base costs, price multipliers between planet types, and display
 * strings for names and ranks. A single shared instance is built with fixed tables in the
 * constructor. initForCluster must then run for the current level before getGoods or
 * getRandomGoods, because it builds the per-type goods arrays that these return. Unlock checks and
 * special item images use PersistentData's current cluster as an index into per-cluster tables.
 */
namespace SpaceShooter
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using MyFramework;
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// All Data Types used
    /// </summary>
    public class Types
    {
        /// <summary>
        /// Display names come from governments by position, so EMilitary and ERogueMilitary both
        /// show as Military.
        /// </summary>
        public enum EGovernment { ERepublic = 0, ESeperatist, ESingular, EMilitary, ERogueMilitary, EAlien };

        public enum EPlanetType { EAgricultural = 0, EIndustrial, ETechnological, EUninhabited };

        public enum EStatus { EPeace = 0, EWar, EOccupiedAlien, EOccupiedPirate, EAlienAttack, EPirateAttack };

        public enum EStability { EVeryStable = 0, EStable, EUnstable, EVeryUnstable };

        public enum ERadarLevel { EBasic = 0, EAdvanced };

        public enum EHoldType { ECargo = 0, EPassengers, ENone };

        public enum EUnlock { eNothing = 0, eAliens, eRogueMilitary, eAmbush, eMax };

        /// <summary>
        /// EMax is not a risk level; the seven real levels line up with riskStrings.
        /// </summary>
        public enum ERisk { EUltraEasy = 0, EVeryEasy, EEasy, EMedium, EDangerous, EVeryDangerous, EUltraDangerous, EMax };

        public class Goods
        {
            public string name;
            public int baseCost;
            /// <summary>
            /// Cluster level from which the good is available; 0 means it is available from the
            /// start.
            /// </summary>
            public int unlock;
            public bool legal;

            public Goods(string n, int c, bool l, int unlck)
            {
                name = n;
                baseCost = c;
                legal = l;
                unlock = unlck;
            }
        }

        /// <summary>
        /// One planet type's trade data. buyPrices holds one multiplier per EPlanetType position.
        /// goods is the subset of baseGoods available at the level last passed to setGoods, and
        /// stays null until setGoods runs.
        /// </summary>
        private class SystemInfo
        {
            public string type;
            public float equipmentCostMult;
            public float[] buyPrices;
            private Goods[] baseGoods;
            public Goods[] goods;

            public SystemInfo(string t, float e, float[] b, Goods[] g)
            {
                type = t;
                equipmentCostMult = e;
                baseGoods = g;
                buyPrices = b;
            }

            /// <summary>
            /// Works in two passes: the first counts the goods whose unlock is at most level, and
            /// the second allocates goods at that size and fills it. For Agricultural at level 0
            /// this gives seven goods, leaving out Spice (unlock 4); at level 4 and above it gives
            /// all eight.
            /// </summary>
            public void setGoods(int level)
            {
                int num = 0;

                foreach (Goods good in baseGoods)
                {
                    if (level >= good.unlock)
                    {
                        num++;
                    }
                }

                goods = new Goods[num];

                int i = 0;
                foreach (Goods good in baseGoods)
                {
                    if (level >= good.unlock)
                    {
                        goods[i] = good;
                    }
                    i++;
                }
            }

            /// <summary>
            /// Adds this type's name once for each good that unlocks exactly at level; level 0 adds
            /// nothing, because goods available from the start are skipped.
            /// </summary>
            public void getUnlockText(int level, List<string> list)
            {
                foreach (Goods good in baseGoods)
                {
                    if ((good.unlock > 0 && (good.unlock == level)))
                    {
                        list.Add(type);
                    }
                }
            }
        }

        /// <summary>
        /// Shared instance. Its tables are set once and no method changes them, except the goods
        /// arrays that initForCluster rebuilds.
        /// </summary>
        public static Types instance = new Types();

        private string[] veryHighRiskPassengers = new string[] { "Royalty", "Entertainers" };
        private string[] highRiskPassengers = new string[] { "Mercenaries", "Troopers", "Conscripts", "Guardsmen", "Entertainers", "Prisoners" };
        private string[] mediumRiskPassengers = new string[] { "Adventurers", "Pilots", "Engineers", "Mechanics", "Ambassadors", "Dignitaries", "Ministers", "Delegates", "Emissaries" };
        private string[] lowRiskPassengers = new string[] { "Labourers", "Slaves", "Workers", "Miners", "Employees", "Philosophers" };

        private string[] governments = new string[] { "Republic", "Seperatist", "Singular", "Military", "Military", "Alien" };
        private string[] stability = new string[] { "Very Stable", "Stable", "Unstable", "Very Unstable" };
        private string[] specialItems = new string[] { "Alien Artifact", "Map Fragment", "Solar Gem", "Core Blueprint", "Ion Shard", "Rift Orb" };
        private string[] specialItemsSingulars = new string[] { "an", "a", "a", "a", "an", "a" };
        private string[] dragons = new string[] { "Red Dragon", "Green Dragon", "Blue Dragon", "Black Dragon", "White Dragon", "Golden Dragon" };
        private string[] riskStrings = new string[] { "Ultra Easy", "Very Easy", "Easy", "Medium", "Dangerous", "Very Dangerous", "Ultra Dangerous" };
        private string[] militaryRanks = new string[] { "Midshipman", "Lieutenant", "Commodore", "Commander", "Vice-Admiral", "Admiral" };
        private string[] riftNames = new string[] { "Odin's Rift", "Curse of Radha", "Split Rift", "Hand Of God", "Assassin's Rift", "Heaven's Rift" };



        /// <summary>
        /// Indexed by cluster: the feature that becomes available in that cluster, or eNothing
        /// where none does.
        /// </summary>
        private EUnlock[] unlocked;
        /// <summary>
        /// Holds only four names for six clusters; for clusters whose entry is eNothing,
        /// getUnlocked returns before indexing this array.
        /// </summary>
        private string[] unlockedNames;

        /// <summary>
        /// Rows are clusters and columns are special items, six of each.
        /// </summary>
        private string[,] specialItemImages;

        private SystemInfo[] systemInfo;

        public string[] VeryHighRiskPassengers
        {
            get
            {
                return veryHighRiskPassengers;
            }
        }
        public string[] HighRiskPassengers
        {
            get
            {
                return highRiskPassengers;
            }
        }
        public string[] MediumRiskPassengers
        {
            get
            {
                return mediumRiskPassengers;
            }
        }
        public string[] LowRiskPassengers
        {
            get
            {
                return lowRiskPassengers;
            }
        }
        public string[] Governments
        {
            get
            {
                return governments;
            }
        }

        public Types()
        {
            unlocked = new EUnlock[] {  EUnlock.eNothing,
                                        EUnlock.eAliens,
                                        EUnlock.eRogueMilitary,
                                        EUnlock.eAmbush,
                                        EUnlock.eNothing,
                                        EUnlock.eNothing };

            unlockedNames = new string[] { string.Empty,
                                           "Aliens",
                                           "Rogue Military",
                                           "Rift Ambushes" };

            specialItemImages = new string[,] {    { "si11", "si12", "si13", "si14", "si15", "si16" },
                                                    { "si21", "si22", "si23", "si24", "si25", "si26" },
                                                    { "si31", "si32", "si33", "si34", "si35", "si36" },
                                                    { "si41", "si42", "si43", "si44", "si45", "si46" },
                                                    { "si51", "si52", "si53", "si54", "si55", "si56" },
                                                    { "si61", "si62", "si63", "si64", "si65", "si66" } 
                                              }; 

            // Order must match EPlanetType, because entries are looked up by casting the enum to
            // an index; each buyPrices array also follows EPlanetType order.
            systemInfo = new SystemInfo[]
            {   new SystemInfo("Agricultural", 1.25f, new float[] { 0.8f, 1.7f, 1.5f, 1.9f },  new Goods[]{  new Goods("Livestock", 10, true, 0),
                                                                                                                            new Goods("Clothes", 20, true, 0),
                                                                                                                            new Goods("Toys", 30, true, 0),
                                                                                                                            new Goods("Tools", 40, true, 0),
                                                                                                                            new Goods("Genomes", 50, false, 0),
                                                                                                                            new Goods("Pharmaceuticals", 60, true, 0),
                                                                                                                            new Goods("Narcotics", 70, false, 0),
                                                                                                                            new Goods("Spice", 80, false, 4)}),
                                                                                                                            
            new SystemInfo("Industrial", 1.0f, new float[] { 1.5f, 0.8f, 1.7f, 1.9f },  new Goods[]{   new Goods("Manufacturing Equipment", 10, true, 0),
                                                                                                                         new Goods("Machinery Components", 20, true, 0),
                                                                                                                         new Goods("Factory Components", 30, true, 0),
                                                                                                                         new Goods("Turbines", 40, true, 0),
                                                                                                                         new Goods("Weapons", 50, false, 0),
                                                                                                                         new Goods("Power Equipment", 60, true, 0),
                                                                                                                         new Goods("Refinery Equipment", 70, true, 0),
                                                                                                                         new Goods("Warp Machinary", 80, false, 3)}),
                                                                                                                         
            new SystemInfo("Technological", 0.8f, new float[] { 1.7f, 1.5f, 0.8f, 1.9f },  new Goods[]{new Goods("Electrical Components", 10, true, 0),
                                                                                                                            new Goods("Communication Equipment", 20, true, 0),
                                                                                                                            new Goods("Hacking software", 30, false, 0),
                                                                                                                            new Goods("Computers", 40, true, 0),
                                                                                                                            new Goods("Robots", 50, true, 0),
                                                                                                                            new Goods("Nanotech Components", 60, true, 0),
                                                                                                                            new Goods("Military Robots", 70, false, 0),
                                                                                                                            new Goods("Plasma Circuits", 80, false, 2)}),
                                                                                                                            
            new SystemInfo("Uninhabited", 1.5f, new float[] { 0.5f, 0.6f, 0.5f, 0.1f },  new Goods[]{   new Goods("Minerals", 10, true, 0),
                                                                                                                         new Goods("Ore", 20, true, 0),
                                                                                                                         new Goods("Silicon", 30, true, 0),
                                                                                                                         new Goods("Water", 40, true, 0),
                                                                                                                         new Goods("Isotopes", 50, true, 0),
                                                                                                                         new Goods("Precious Stones", 60, false, 0),
                                                                                                                         new Goods("Cerium Crystals", 70, false, 5)})};
        }

        /// <summary>
        /// Rebuilds every type's available goods for the given cluster level; getGoods returns null
        /// for a type until this has run.
        /// </summary>
        public void initForCluster(int level)
        {
            foreach (SystemInfo info in systemInfo)
            {
                info.setGoods(level);
            }
        }

        /// <summary>
        /// Collects, across all planet types, the type names that gain a good exactly at level; for
        /// example, level 3 adds Industrial for Warp Machinary.
        /// </summary>
        public void getUnlockText(int level, List<string> list)
        {
            foreach (SystemInfo info in systemInfo)
            {
                info.getUnlockText(level, list);
            }
        }

        /// <summary>
        /// Scans the original type's own buyPrices row by position, skips the Uninhabited position
        /// and keeps the first highest value. For Agricultural the row is 0.8, 1.7, 1.5, 1.9; the
        /// 1.9 sits at the Uninhabited position and is skipped, so Industrial wins at 1.7.
        /// </summary>
        public EPlanetType getBestBuyType(EPlanetType original)
        {
            EPlanetType current = EPlanetType.EAgricultural;
            EPlanetType best = EPlanetType.EAgricultural;

            float bestFloat = 0.0f;

            foreach (float f in systemInfo[(int)original].buyPrices)
            {
                float buyFloat = (float)f;
                // Strict greater-than keeps the earlier type on ties; if no value is above 0,
                // Agricultural is returned.
                if (current != Types.EPlanetType.EUninhabited && buyFloat > bestFloat)
                {
                    best = current;
                    bestFloat = buyFloat;
                }
                current = (EPlanetType)(((int)current) + 1);
            }

            return best;
        }

        /// <summary>
        /// Scans a column instead: every type's buyPrices entry at the original type's position,
        /// keeping the first highest. For Agricultural this reads 0.8, 1.5, 1.7 and 0.5, so
        /// Technological is returned.
        /// </summary>
        public EPlanetType getBestSellType(EPlanetType original)
        {
            EPlanetType current = EPlanetType.EAgricultural;
            EPlanetType best = EPlanetType.EAgricultural;

            float bestFloat = 0.0f;

            foreach (SystemInfo info in systemInfo)
            {
                float buyFloat = info.buyPrices[(int)original];
                if (buyFloat > bestFloat)
                {
                    best = current;
                    bestFloat = buyFloat;
                }
                current = (EPlanetType)(((int)current) + 1);
            }

            return best;
        }

        /// <summary>
        /// Looks up the multiplier in the current type's row at the original type's position. Only
        /// multipliers above 1 are reduced, by 0.2 times the progression value, so with progression
        /// 0.5 a 1.7 becomes 1.6 while a 0.8 stays 0.8.
        /// </summary>
        public float getBuyPrice(EPlanetType original, EPlanetType current)
        {
            float retVal = systemInfo[(int)current].buyPrices[(int)original];
            if (retVal > 1.0f)
            {
                float progression = PersistentData.instance.GetProgressionPercentage();
                retVal = retVal - (progression * 0.2f);
            }
            return retVal;
        }

        public float getEqupmentCostMult(EPlanetType type)
        {
            return systemInfo[(int)type].equipmentCostMult;
        }

        public string getStabilityName(EStability s)
        {
            return stability[(int)s];
        }

        public string getSpecialItemName(int item)
        {
            return specialItems[item];
        }

        /// <summary>
        /// Prefixes the matching article; for example, item 0 gives "an Alien Artifact".
        /// </summary>
        public string getSpecialItemSingularName(int item)
        {
            return specialItemsSingulars[item] + " " + specialItems[item];
        }

        public string getDragonName(int index)
        {
            return dragons[index];
        }


        /// <summary>
        /// Checks the thresholds from highest down, so the first one met wins: 0.7 is Very Common,
        /// 0.2 is Very Rare, and anything under 0.16, including negatives, is Ultra Rare.
        /// </summary>
        public string getRarity(float percent)
        {
            if (percent >= 0.81f)
            {
                return "Ultra Common";
            }
            else if (percent >= 0.65f)
            {
                return "Very Common";
            }
            else if (percent >= 0.5f)
            {
                return "Common";
            }
            else if (percent >= 0.3f)
            {
                return "Rare";
            }
            else if (percent >= 0.16f)
            {
                return "Very Rare";
            }
            else
            {
                return "Ultra Rare";
            }
        }

        public Color getStabilityColor(EStability s)
        {
            Color a = Color.White;
            Color b = Color.Red;

            // The stability index divided by 4 sets the blend toward red: EVeryStable is white,
            // EUnstable is 0.5 of the way and EVeryUnstable is 0.75, so full red is not reached.
            float c = (int)s;

            c = c / 4.0f;

            return Color.Lerp(a, b, c);
        }

        public string getGovernment(EGovernment g)
        {
            return governments[(int)g];
        }

        /// <summary>
        /// Picks up to num distinct indexes into the type's goods array. Every index starts in a
        /// pool and each pick removes it, so no index repeats. num is capped at the number of
        /// goods.
        /// </summary>
        public List<int> getRandomGoods(EPlanetType type, int num)
        {
            // Relies on initForCluster having run; otherwise goods is null here.
            Goods[] goods = getGoods(type);
            int length = goods.Length;

            List<int> selectable = new List<int>(length);

            int e = 0;
            for (e = 0; e < length; e++)
            {
                selectable.Add(e);
            }

            num = MathHelper.Min(num, length);
            List<int> selected = new List<int>(num);

            for (int i = 0; i < num; i++)
            {
                int index = LocalRand.rand.Int(0.0f, selectable.Count - 1);
                selected.Add(selectable[index]);
                selectable.RemoveAt(index);
            }

            return selected;
        }

        public Goods[] getGoods(EPlanetType type)
        {
            return systemInfo[(int)type].goods;
        }

        public string getPlanetType(EPlanetType type)
        {
            return systemInfo[(int)type].type;
        }

        public string getLegality(bool legal)
        {
            if (legal)
            {
                return "Legal";
            }
            else
            {
                return "Illegal";
            }
        }

        /// <summary>
        /// Maps a risk between 0 and 1 onto the seven names by rounding risk × 6. Math.Round rounds
        /// halves to even, so 0.25 gives 1.5, which rounds to 2 (Easy), while 0.75 gives 4.5, which
        /// rounds to 4 (Dangerous). Risk must stay within 0 to 1 so the index stays within 0 to 6.
        /// </summary>
        public string getRiskString(float risk)
        {
            int index = (int)Math.Round(risk * 6);

            return riskStrings[index];
        }

        /// <summary>
        /// Uses the same scheme with five steps for six ranks: 0.5 gives 2.5, which rounds to even
        /// 2, Commodore.
        /// </summary>
        public string getMilitaryRank(float rank)
        {
            int index = (int)Math.Round(rank * (militaryRanks.Length - 1));
            return militaryRanks[index];
        }

        public string getRiftName(int index)
        {
            return riftNames[index];
        }

        /// <summary>
        /// True only if the given feature is the one introduced in the current cluster itself.
        /// </summary>
        public bool isUnlockedThisGalaxy(EUnlock unlock)
        {
            return  unlocked[(PersistentData.instance.CurrentCluster)] == unlock;
        }

        /// <summary>
        /// Checks only clusters before the current one, so a feature introduced in the current
        /// cluster is not counted yet; at cluster 0 this is always false.
        /// </summary>
        public bool isUnlocked(EUnlock unlock)
        {
            for (int i = 0; i < PersistentData.instance.CurrentCluster; i++)
            {
                if (unlocked[i] == unlock)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the display name of the feature introduced at the given cluster level, or an
        /// empty string where there is none.
        /// </summary>
        public string getUnlocked(int level)
        {
            if (unlocked[level] == EUnlock.eNothing)
                return string.Empty;
            return unlockedNames[level];
        }

        public string getSpecialItemImage(int index)
        {
            // Image names depend on both the current cluster and the item index.
            return specialItemImages[PersistentData.instance.CurrentCluster, index];
        }

        /// <summary>
        /// Inverse of getRiskString: the level's number divided by 6, so EMedium (3) gives 0.5,
        /// which getRiskString rounds back to Medium.
        /// </summary>
        public float getRiskValue(Types.ERisk risk)
        {
            return (int)risk / (float)(riskStrings.Length - 1);
        }


    }
}
