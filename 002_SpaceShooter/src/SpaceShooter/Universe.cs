/*
 * Generates and holds the star systems of the current cluster, and answers queries about them. The
 * static singleton's initCurrentCluster rebuilds the cluster only when PersistentData's cluster
 * index differs from the one last built. It reseeds the shared Random with that index, so a given
 * cluster is regenerated from the same seed. Each system's fields come from a fixed sequence of
 * draws on that generator, and PersistentData, Cluster.init and others also draw from it
 * mid-build, so reordering or adding draws changes every value that follows. Later calls read the
 * built systems and links through getCurrentCluster, CurrentSystems and CurrentLinks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MyFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SpaceShooter
{
    public class Universe
    {
        public const int MaxClusters = 6;

        public static Universe instance = new Universe();

        /// <summary>
        /// A connection between two systems, stored as their indices in the cluster's Systems list;
        /// getSystemFrom treats it as usable from either end.
        /// </summary>
        public class Link
        {
            public int index1;
            public int index2;
        }
        public class Planet
        {
            //anytype of planet
            public Vector3 position = Vector3.Zero;
            public Vector3 color;
            public float size = 1.0f;

            public string texture;
            public float ringSize;
            public float rotateSpeed;
            public float cloudRotateSpeed;
        }
        public class Galaxy
        {
            /// <summary>
            /// Names a desired item as a planet type plus an index into the goods array that Types
            /// returns for that type.
            /// </summary>
            public class DesiredGoods
            {
                public Types.EPlanetType type;
                public int index;

                public Types.Goods GetDesiredGoods()
                {
                    return Types.instance.getGoods(type)[index];
                }
            }

            public string name;

            public Planet planet = new Universe.Planet();
            public List<Universe.Planet> subPlanets;
            public Universe.Galaxy.DesiredGoods desiredGoods;

            public Vector3 position = Vector3.Zero;
            public Vector3 starAngle = Vector3.Zero;
            public float starSize = 1.0f;
            public float asteroidSize = 1.0f;
            public Vector3 starColor;
            public Vector3 gasColor;
            public Vector3 galaxyAngle;
            

            /// <summary>
            /// Position of this system in the cluster's Systems list; -1 until generation assigns
            /// it.
            /// </summary>
            public int index = -1;
            /// <summary>
            /// Index of the opposing system in the current cluster; getStatus reads it only when
            /// status is EWar, so it must be a valid index then.
            /// </summary>
            public int statusGalaxy = -1;
            public bool starType = true;  
            public Types.EGovernment government;
            public Types.EPlanetType type;
            public Types.EStability stability;
            public Types.EStatus status;
            public Types.EStatus originalStatus;
            public float asteroidDensityDist = 0.0f;
            public int tech;
            public bool portal;

            /// <summary>
            /// Checks the status values in a fixed order and returns a display string; any status
            /// not matched, including none set, reads as "Peaceful".
            /// </summary>
            public string getStatus()
            {
                if (status == Types.EStatus.EWar)
                    return "At war with " + Universe.instance.getCurrentCluster().Systems[this.statusGalaxy].name;
                if (status == Types.EStatus.EOccupiedAlien)
                    return "Occupied by Aliens";
                if (status == Types.EStatus.EOccupiedPirate)
                    return "Occupied by Pirates";
                if (status == Types.EStatus.EAlienAttack)
                    return "Under attack from Aliens";
                if (status == Types.EStatus.EPirateAttack)
                    return "Under attack from Pirates";
                return "Peaceful";
            }
            /// <summary>
            /// Passing original as true also records the value in originalStatus, so a later
            /// temporary status can be compared with or reset to it.
            /// </summary>
            public void setStatus(Types.EStatus s, bool original)
            {
                this.status = s;
                if (original)
                    this.originalStatus = s;
            }
        }

        private Cluster currentCluster;

        /// <summary>
        /// Replaced with a generator seeded by the cluster index each time a cluster is built.
        /// </summary>
        private Random rand = new Random(100);

        /// <summary>
        /// -1 means no cluster has been built yet, which forces initCurrentCluster to generate one.
        /// </summary>
        private int currentClusterIndex = -1;

        public Universe() { }

        /// <summary>
        /// Sub planets get small sizes and a position on a sphere of radius 2 around the origin;
        /// galaxy is never read in that branch, which is why initSubPlanets can pass null. Main
        /// planets get size, optional ring, colour, texture and cloud spin from the galaxy's planet
        /// type.
        /// </summary>
        void initPlanet(Galaxy galaxy, Planet planet, bool sub)
        {
            if(sub)
            {
                planet.rotateSpeed = Rand.Float(rand, 0.02f, 0.04f);
                planet.size = Rand.Float(rand, 0.15f, 0.25f);
                // Calculate a rotation in radio (-0.6/0.6)
                Vector3 sphereRots = Rand.Vector3(rand, 0.3f, 0.6f);
                // Flipping the sign negates both yaw and pitch together, giving the negative half
                // of the range.
                if (Rand.Float(rand) < 0.5f)
                    sphereRots *= -1.0f;
                Matrix r = Matrix.CreateFromYawPitchRoll(sphereRots.X, sphereRots.Y, 0.0f);
                Vector3 pos = Vector3.Transform(new Vector3(0.0f, 0.0f, -2.0f), r);
                planet.position = pos;
            }
            else
            {
                planet.rotateSpeed = Rand.Float(rand, -0.025f, 0.025f);
                planet.size = Rand.Float(rand, 0.8f, 1.5f);
                // Roughly the top 15% of draws get a ring; otherwise ringSize keeps its default of
                // zero.
                if (Rand.Float(rand) > 0.85f)
                    planet.ringSize = Rand.Float(rand, 1.2f, 1.75f);
                if (galaxy.type == Types.EPlanetType.EUninhabited)
                {
                    planet.color = Color.Lerp(new Color(20, 20, 20), new Color(80, 80, 80), Rand.Float(rand)).ToVector3();
                    planet.texture = "moon06";
                }
                else
                {
                    if (Rand.Float(rand) < 0.5)
                        planet.color = Color.Lerp(Color.Cyan, Color.LightGreen, Rand.Float(rand)).ToVector3();
                    else
                        planet.color = Color.Lerp(Color.LightSalmon, Color.LightCoral, Rand.Float(rand)).ToVector3();

                    // Picks a texture number that is clamped to 2..10, so low draws collapse onto
                    // 2.
                    int r = (int)(Rand.Float(rand) * 11.0f);
                    r = MathHelper.Clamp(r, 2, 10);

                    planet.texture = "planet";
                    // Pads to two digits: r = 7 gives "planet07", r = 10 gives "planet10".
                    if (r < 10)
                        planet.texture += "0";

                    planet.texture += r;
                }
                planet.cloudRotateSpeed = Rand.Float(rand, -0.05f, 0.05f);
            }
        }
        
        /// <summary>
        /// With count zero the list is left untouched, so a new Galaxy keeps subPlanets null;
        /// callers must handle that. ref is needed because a new list is assigned.
        /// </summary>
        void initSubPlanets(ref List<Planet> planets, int count)
        {
            if (count > 0)
            {
                planets = new List<Planet>(count);
                for (int i = 0; i < count; ++i)
                {
                    planets.Add(new Planet());
                    initPlanet(null, planets[i], true);
                }
            }
        }

        /// <summary>
        /// Clearing the index makes the next initCurrentCluster regenerate even if the cluster
        /// number is unchanged.
        /// </summary>
        public void initForNewGame()
        {
            currentClusterIndex = -1;
            currentCluster = null;
        }

        public void initCurrentCluster(SpaceScene.EInitType initType)
        {
            // Only rebuilds on a cluster change; calling again for the same cluster keeps the
            // existing systems and their state.
            if (currentClusterIndex != PersistentData.instance.CurrentCluster)
            {
                Types.instance.initForCluster(PersistentData.instance.CurrentCluster);

                // Assigned before the system loop so that desiredGoodsExists, which reads
                // CurrentSystems, sees the systems added so far.
                currentCluster = new Cluster();
                currentClusterIndex = PersistentData.instance.CurrentCluster;

                rand = new Random(PersistentData.instance.CurrentCluster);
                currentCluster.Index = PersistentData.instance.CurrentCluster;

                // Both lists hold 12 entries and are indexed by system number below, so
                // Cluster.MaxGalaxies must not exceed 12.
                ArrayList planetTypes = makePlanetTypes(rand);
                ArrayList governments = makeGovernments(rand);

                // Make some strange stars
                int starCount = Rand.Int(rand, 1.0f, 2.0f);
                List<int> strangeStars = new List<int>(starCount);
                for (; starCount > 0; --starCount)
                    strangeStars.Add(Rand.Int(rand, 0.0f, 11.0f));

                for (int i = 0; i < Cluster.MaxGalaxies; ++i)
                {
                    Vector3 pos = Vector3.Zero;
                    // Rejection sampling: draws positions in a cube of half-width 15, flattened to
                    // a Y of about ±0.75, until closeToAnother with distance 4 reports no clash.
                    do
                    {
                        pos = Rand.Vector3(rand, -15, 15);
                        pos.Y *= 0.05f;
                    } while (currentCluster.closeToAnother(pos, 4.0f));
                    
                    Galaxy g = new Galaxy();
                    g.index = i;
                    g.position = pos;

                    g.starSize = Rand.Float(rand, 0.5f, 1.5f);
                    g.asteroidDensityDist = Rand.Float(rand, 20.0f, 30.0f);
                    g.asteroidSize = Rand.Float(rand, 0.5f, 1.5f);
                    g.starAngle.Y = Rand.Float(rand, 0.75f, 5.5331855f);
                    g.starAngle.X = Rand.Float(rand, -1.0f, 1.0f);
                    g.galaxyAngle = Rand.Vector3(rand, -3.0f, 3.0f);
                    
                    // Make gas color
                    g.gasColor = makeRandomGasColor(i);

                    g.name = Names.instance.GetName(rand);

                    g.government = (Types.EGovernment)governments[i];
                    g.stability = makeStability(g.government);

                    g.type = (Types.EPlanetType)planetTypes[i];

                    g.tech = makeTech(g.government, g.type);
                    g.desiredGoods = makeDesiredGoods(i, g.government, g.type);

                    makeStarColor(g, strangeStars);

                    initPlanet(g, g.planet, false);
                    // Draws the number of moons; a draw of zero leaves subPlanets null.
                    int planetsCount = Rand.Int(rand, 0, 2);
                    initSubPlanets(ref g.subPlanets, planetsCount);

                    currentCluster.Systems.Add(g);
                }

                // Runs after all systems exist and before links are made; all three steps below
                // share rand, so their order fixes the values each one draws.
                PersistentData.instance.preInitForNewCluster(initType, this, rand);

                // Set initial links
                currentCluster.init(rand);
                PersistentData.instance.initForNewCluster(initType, this, rand);

                Help.instance.InitForNewCluster();

                // Done last, after links and persistent state are set up for the new cluster.
                currentCluster.setPortals();
            }
        }

        /// <summary>
        /// Systems whose index was drawn into strangeStars get a blue star, others yellow to
        /// orange-red; starSize in 0.5..1.5 minus 0.5 gives a 0..1 blend, so starSize 1.0 lands
        /// halfway between the two colours. A duplicate draw simply yields fewer strange stars.
        /// </summary>
        void makeStarColor(Galaxy galaxy, List<int> strangeStars)
        {
            galaxy.starType = strangeStars.Contains(galaxy.index);
            if (galaxy.starType)
            {
                galaxy.starColor = Vector3.Lerp(Color.LightBlue.ToVector3(), Color.SkyBlue.ToVector3(), galaxy.starSize - 0.5f);
            }
            else
            {
                galaxy.starColor = Vector3.Lerp(Color.LightYellow.ToVector3(), Color.OrangeRed.ToVector3(), galaxy.starSize - 0.5f);
            }
        }

        /// <summary>
        /// Redraws until the type differs from notType, so a desired good never comes from the
        /// system's own planet type.
        /// </summary>
        Types.EPlanetType makePlanetType(Types.EPlanetType notType)
        {
            var type = notType;
            do
            {
                type = (Types.EPlanetType)Rand.Int(rand, 0.0f, 3.0f);
            } while(type == notType);
            return type;
        }
        /// <summary>
        /// Scans the singleton's current systems, skipping those with no desired goods, so that two
        /// systems never desire the same item.
        /// </summary>
        bool desiredGoodsExists(Types.EPlanetType type, int index)
        {
            foreach (Galaxy g in Universe.instance.CurrentSystems)
            {
                if (g.desiredGoods != null && g.desiredGoods.type == type && g.desiredGoods.index == index)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only even-indexed systems desire something; odd ones get null. The loop retries until
        /// the item is not illegal for a military government and is not already desired by an
        /// earlier system.
        /// </summary>
        Galaxy.DesiredGoods makeDesiredGoods(int systemIndex, Types.EGovernment gov, Types.EPlanetType type)
        {
            Galaxy.DesiredGoods d = null;
            if (systemIndex % 2 == 0)
            {
                Types.EPlanetType planet = Types.EPlanetType.EAgricultural;

                int goodsIdx;
                bool tryAgain = false;
                do
                {
                    tryAgain = false;
                    planet = makePlanetType(type);

                    // Can't be military and desire something that's illegal
                    goodsIdx = Rand.Int(rand, 0, Types.instance.getGoods(planet).Length - 1);
                    if (gov == Types.EGovernment.EMilitary && !Types.instance.getGoods(planet)[goodsIdx].legal)
                        tryAgain = true;
                    else if (desiredGoodsExists(planet, goodsIdx))
                        tryAgain = true;
                } while (tryAgain);

                d = new Galaxy.DesiredGoods();
                d.type = planet;
                d.index = goodsIdx;
            }

            return d;
        }
        /// <summary>
        /// Even indices get a blue channel of 0.35 and odd ones a red channel of 0.35, over random
        /// channels of 0.1 to 0.3, so neighbouring indices alternate in tint.
        /// </summary>
        Vector3 makeRandomGasColor(int index)
        {
            Vector3 c = Rand.Vector3(rand, 0.1f, 0.3f);
            float stren = 0.35f;
            if (index % 2 == 0)
            {
                c.Z = stren;
            }
            else
            {
                c.X = stren;
            }
            return c;
        }

        /// <summary>
        /// Builds a min/max range: both start at the cluster index, the government adds its pair,
        /// the planet type shifts it, and each bound is clamped to 1..10 before drawing. Cluster 2,
        /// republic, industrial: (2,2)+(2,4) = (4,6), then Y+1 gives (4,7).
        /// </summary>
        int makeTech(Types.EGovernment gov, Types.EPlanetType type)
        {
            Vector2 republicVariance = new Vector2(2, 4);
            Vector2 seperatistVariance = new Vector2(1, 3);
            Vector2 singularVariance = new Vector2(3, 5);
            Vector2 militaryVariance = new Vector2(2, 3);
            Vector2 alienVariance = new Vector2(1, 5);

            Vector2 baseValues = Vector2.One * PersistentData.instance.CurrentCluster;
            switch (gov)
            {
                case Types.EGovernment.ERepublic:
                    {
                        baseValues = baseValues + republicVariance;
                        break;
                    }
                case Types.EGovernment.ESeperatist:
                    {
                        baseValues = baseValues + seperatistVariance;
                        break;
                    }
                case Types.EGovernment.ESingular:
                    {
                        baseValues = baseValues + singularVariance;
                        break;
                    }
                case Types.EGovernment.EMilitary:
                case Types.EGovernment.ERogueMilitary:
                    {
                        baseValues = baseValues + militaryVariance;
                        break;
                    }
                case Types.EGovernment.EAlien:
                    {
                        baseValues = baseValues + alienVariance;
                        break;
                    }
            }

            switch (type)
            {
                case Types.EPlanetType.EUninhabited:
                    {
                        // Zeroing then clamping turns the range into 1..1, so uninhabited systems
                        // draw from a range of only 1.
                        baseValues = Vector2.Zero;
                        break;
                    }
                case Types.EPlanetType.EAgricultural:
                    {
                        baseValues.X = baseValues.X - 1;
                        baseValues.Y = baseValues.Y - 1;
                        break;
                    }
                case Types.EPlanetType.EIndustrial:
                    {
                        baseValues.Y = baseValues.Y + 1;
                        break;
                    }
                case Types.EPlanetType.ETechnological:
                    {
                        baseValues.X = baseValues.X + 1;
                        baseValues.Y = baseValues.Y + 1;
                        break;
                    }
            }

            baseValues.X = MathHelper.Clamp(baseValues.X, 1, 10);
            baseValues.Y = MathHelper.Clamp(baseValues.Y, 1, 10);

            return Rand.Int(rand, baseValues.X, baseValues.Y);
        }

        /// <summary>
        /// The first item is added to an empty list; each later one is inserted at a random index,
        /// so the finished list comes out shuffled.
        /// </summary>
        void addToList(Random rand, ArrayList list, int num, int type)
        {
            for (int i = 0; i < num; ++i)
            {
                if(list.Count < 1)
                    list.Add(type);
                else
                    list.Insert(Rand.Int(rand, 0.0f, (list.Count - 1)), type);
            }
        }
        /// <summary>
        /// Adds 5 + 3 + 2 + 1 = 11 type values, then one more random type, for 12 entries in total.
        /// </summary>
        ArrayList makePlanetTypes(Random rand)
        {
            ArrayList planets = new ArrayList(12);
            int eAgricultural = 5;
            int eIndustrial = 3;
            int eTechnological = 2;
            int eUninhabited = 1;

            addToList(rand, planets, eAgricultural, (int)Types.EPlanetType.EAgricultural);
            addToList(rand, planets, eIndustrial, (int)Types.EPlanetType.EIndustrial);
            addToList(rand, planets, eTechnological, (int)Types.EPlanetType.ETechnological);
            addToList(rand, planets, eUninhabited, (int)Types.EPlanetType.EUninhabited);

            // Stored as a raw int like the others, so initCurrentCluster can cast every entry to
            // EPlanetType.
            int randItem = Rand.Int(rand, 0.0f, 3.0f);
            planets.Insert(Rand.Int(rand, 0.0f, (planets.Count - 1)), randItem);

            return planets;
        }

        /// <summary>
        /// values must be in descending order; r is compared against each threshold in turn. With
        /// the republic thresholds, r = 0.2 fails 0.3, passes 0.1, and gives EStable.
        /// </summary>
        Types.EStability getStabilityFromValues(float[] values, float r)
        {
            if(r > values[0])
                return Types.EStability.EVeryStable;
            if (r > values[1])
                return Types.EStability.EStable;
            if (r > values[2])
                return Types.EStability.EUnstable;
            return Types.EStability.EVeryUnstable;
        }

        Types.EStability makeStability(Types.EGovernment government)
        {
            float r = Rand.Float(rand);
            float [] republicValues = new float[3]{ 0.3f, 0.1f, 0.05f };
            float[] seperatistValues = new float[3] { 0.7f, 0.5f, 0.2f };
            float[] singularValues = new float[3] { 0.8f, 0.1f, 0.05f };
            float[] militaryValues = new float[3] { 0.4f, 0.1f, 0.01f };
            float[] alienValues = new float[3] { 0.6f, 0.4f, 0.2f };

            switch (government)
            {
                case Types.EGovernment.ERepublic:
                    {
                        return getStabilityFromValues(republicValues, r);
                    }
                case Types.EGovernment.ESeperatist:
                    {
                        return getStabilityFromValues(seperatistValues, r);
                    }
                case Types.EGovernment.ESingular:
                    {
                        return getStabilityFromValues(singularValues, r);
                    }
                case Types.EGovernment.EMilitary:
                case Types.EGovernment.ERogueMilitary:
                    {
                        return getStabilityFromValues(militaryValues, r);
                    }
                case Types.EGovernment.EAlien:
                    {
                        return getStabilityFromValues(alienValues, r);
                    }
            }

            // Reached only for a government without a table above.
            return Types.EStability.EStable;
        }

        /// <summary>
        /// Either branch adds 12 entries in total: 5 + 4 + 1 + 1 + 1 when the rogue-military unlock
        /// is set, or 5 + 4 + 2 + 1 without it. EAlien appears only in the unlocked case.
        /// </summary>
        ArrayList makeGovernments(Random rand)
        {
            ArrayList governments = new ArrayList(12);
            
            int eRepublic = 0;
            int eSeperatist = 0; 
            int eSingular = 0; 
            int eMilitary = 0; 
            int eAlien = 0;
            if (Types.instance.isUnlocked(Types.EUnlock.eRogueMilitary))
            {
                eRepublic = 5;
                eSeperatist = 4;
                eSingular = 1;
                eMilitary = 1;
                eAlien = 1;
            }
            else
            {
                eRepublic = 5;
                eSeperatist = 4;
                eSingular = 2;
                eMilitary = 1;
            }
            
            addToList(rand, governments, eRepublic, (int)Types.EGovernment.ERepublic);
            addToList(rand, governments, eSeperatist, (int)Types.EGovernment.ESeperatist);
            addToList(rand, governments, eSingular, (int)Types.EGovernment.ESingular);
            addToList(rand, governments, eMilitary, (int)Types.EGovernment.EMilitary);
            addToList(rand, governments, eAlien, (int)Types.EGovernment.EAlien);

            return governments;
        }

        public string getCurrentSpecialItem()
        {
            return Types.instance.getSpecialItemName(currentCluster.Index);
        }
        public string getCurrentSpecialItemSingular()
        {
            return Types.instance.getSpecialItemSingularName(currentCluster.Index);
        }

        public Cluster getCurrentCluster()
        {
            return currentCluster;
        }
        /// <summary>
        /// Returns the first system linked from source, in the order getLinksFrom gives, that is
        /// occupied by aliens or pirates, or null if none is.
        /// </summary>
        public Galaxy getOccupiedSystem(int source)
        {
            List<int> links = instance.getCurrentCluster().getLinksFrom(source);
            foreach(int i in links)
            {
                Types.EStatus ss = instance.CurrentSystems[i].status;
                if (ss == Types.EStatus.EOccupiedAlien || ss == Types.EStatus.EOccupiedPirate)
                {
                    return CurrentSystems[i];
                }
            }
            return null;
        }
        public Galaxy getSystemInCurrentCluster(int index)
        {
            return currentCluster.Systems[index];
        }
        /// <summary>
        /// Depends on PersistentData's current system index being valid for the current cluster.
        /// </summary>
        public Galaxy getCurrentSystemInCurrentCluster()
        {
            return currentCluster.Systems[PersistentData.instance.CurrentSystem];
        }

        /// <summary>
        /// Dot of the unit direction to the candidate with ray; only candidates in front (positive
        /// dot) that beat the current best replace it. The length of ray scales every dot equally,
        /// so it does not change which candidate wins.
        /// </summary>
        void setBestFromIndexInCurrentCluster(int index, Vector3 pos, Vector3 ray, ref float bestAngle, ref int bestSystem)
        {
            Vector3 posOne = currentCluster.Systems[index].position - pos;
            posOne.Normalize();
            float angle = Vector3.Dot(posOne, ray);
            if (angle > 0.0f && angle > bestAngle)
            {
                bestAngle = angle;
                bestSystem = index;
            }
        }

        /// <summary>
        /// Checks every link touching index, in either direction, and returns the linked system
        /// most closely in the ray's direction, or -1 when none lies in front.
        /// </summary>
        public int getSystemFrom(int index, Vector3 ray)
        {
            Vector3 pos = currentCluster.Systems[index].position;

            float bestAngle = -1.0f;
            int bestSystem = -1;
            foreach(Link l in currentCluster.Links)
            {
                if(l.index1 == index)
                {
                    setBestFromIndexInCurrentCluster(l.index2, pos, ray, ref bestAngle, ref bestSystem);
                }
                else if(l.index2 == index)
                {
                    setBestFromIndexInCurrentCluster(l.index1, pos, ray, ref bestAngle, ref bestSystem);
                }
            }
            return bestSystem;
        }

        public bool LinkExistsInCurrentCluster(int from, int to)
        {
            return currentCluster.LinkExists(from, to);
        }

        /// <summary>
        /// Shortcut to the current cluster's systems; like CurrentLinks it needs a cluster to have
        /// been built first.
        /// </summary>
        public List<Galaxy> CurrentSystems
        {
                get { return getCurrentCluster().Systems; }
        }

        public List<Link> CurrentLinks
        {
                get { return getCurrentCluster().Links; }
        }
    }
}
