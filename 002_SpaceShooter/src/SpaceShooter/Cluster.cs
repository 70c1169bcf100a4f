/*
 * Builds and holds one cluster of galaxies: the links between them, each galaxy's war, occupation
 * and attack status, the dragon galaxy, a forced delivery job and an ambush countdown. The caller
 * fills Systems first, with each galaxy's index equal to its list position, because the code uses
 * the two interchangeably. init then links the map, sets statuses and picks the dragon and
 * forced-goods targets, each step reading what the one before it produced. Afterwards each
 * isAmbush call moves the ambush countdown one step, and the link queries answer neighbour and
 * reachability questions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
    public class Cluster
    {
        /// <summary>
        /// Sets the starting list capacities and the number of link-splitting rounds in addLinks;
        /// it does not cap how many galaxies Systems may hold.
        /// </summary>
        public const int MaxGalaxies = 12;

        private List<Universe.Galaxy> systems = new List<Universe.Galaxy>(MaxGalaxies);
        private List<Universe.Link> links = new List<Universe.Link>(MaxGalaxies * 2);
        /// <summary>
        /// Position of this cluster; even values give pirate statuses and odd values give alien
        /// ones, and only odd clusters can get a dragon goods galaxy.
        /// </summary>
        private int index;
        private int dragonIndex;
        /// <summary>
        /// -1 means no dragon goods galaxy; while it stays -1, MakeForcedGoodsIndex builds a forced
        /// delivery instead.
        /// </summary>
        private int dragonGoodsIndex = -1;
        private int dragonTemplate = -1;
        /// <summary>
        /// Number of isAmbush calls left until the next ambush; -1 turns ambushes off.
        /// </summary>
        private int nextAmbush = -1;
        private ForcedGoods forcedGoods;

        public int Index { get { return index; } set { index = value; } }
		public int DragonIndex { get { return dragonIndex; } }
		public int DragonGoodsIndex { get { return dragonGoodsIndex; } }

        public ForcedGoods ForcedGood { get { return forcedGoods; } }
        public int DragonTemplate { get { return dragonTemplate; } }

		/// <summary>
		/// A delivery from a peaceful special-item galaxy to its first linked neighbour; goodsIndex
		/// counts only the destination's legal goods, not its full goods array.
		/// </summary>
		public class ForcedGoods
		{
			public int origin;
			public int destination;
            public int goodsIndex;
            public Types.Goods goods;
		}

        public void init(System.Random rand)
        {
            dragonTemplate = Rand.Int(rand, 0, ShipTemplate.GetNumRandomTemplates() - 1);

            // Order matters: createWar walks the links, MakeDragonIndexes skips galaxies left at
            // war or under attack, and MakeForcedGoodsIndex runs only when no dragon goods galaxy
            // was chosen and takes its destination from the links.
            addLinks();
            createStatus(rand);
            MakeDragonIndexes(rand);
            MakeForcedGoodsIndex(rand);
            getNextAmbushNumber();
        }

        /// <summary>
        /// While ambushes are locked the countdown stays -1. The first unlocked run records the
        /// hint and uses 5; later runs draw a count with the shared Rand.instance instead of the
        /// map generator passed to init.
        /// </summary>
        private void getNextAmbushNumber()
        {
            nextAmbush = -1;
            if (Types.instance.isUnlocked(Types.EUnlock.eAmbush))
            {
                //first time ambush
                if (!PersistentData.instance.DoneHint(PersistentData.EHint.EFirstAmbush))
                {
                    PersistentData.instance.SetHint(PersistentData.EHint.EFirstAmbush);
                    nextAmbush = 5;
                    return;
                }

                nextAmbush = Rand.instance.Int(6, 9);
            }
        }

        /// <summary>
        /// Each call spends one step, and the call that brings the count to 0 returns true and
        /// rearms it. With 5, calls one to four return false and the fifth returns true; at -1 it
        /// never fires.
        /// </summary>
        public bool isAmbush()
        {
            if (nextAmbush >= 0)
            {
                nextAmbush--;
                if (nextAmbush == 0)
                {
                    getNextAmbushNumber();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Candidates are peaceful galaxies listed in SpecialItems.Original; with none, or when a
        /// dragon goods galaxy exists, forcedGoods stays null.
        /// </summary>
        private void MakeForcedGoodsIndex(System.Random rand)
        {
	        forcedGoods = null;
            if (dragonGoodsIndex == -1)
	        {
                List<int> origins = new List<int>(MaxGalaxies);
                foreach(Universe.Galaxy g in systems)
                {
                    if (g.status == Types.EStatus.EPeace)
                        if(PersistentData.instance.SpecialItems.Original.Contains(g.index))
                            origins.Add(g.index);
                }

                if (origins.Count <= 0)
                    return;

                int originListIndex = Rand.Int(rand, 0, origins.Count - 1);

                forcedGoods = new ForcedGoods();
                forcedGoods.origin = origins[originListIndex];
                // The destination is the first neighbour in link order, not a random one.
                forcedGoods.destination = getLinksFrom(forcedGoods.origin)[0];

                // Goods are looked up through Universe.instance.CurrentSystems at the destination
                // index, not through this cluster's systems list.
                Types.Goods[] goods = Types.instance.getGoods(Universe.instance.CurrentSystems[forcedGoods.destination].type);
                List<Types.Goods> legalGoods = new List<Types.Goods>(goods.Length);
                foreach (Types.Goods g in goods)
                    if (g.legal)
                        legalGoods.Add(g);

                // The index is a position in legalGoods, so it matches ForcedGoods.goodsIndex as
                // described above.
                forcedGoods.goodsIndex = Rand.Int(rand, 0, legalGoods.Count - 1);
                forcedGoods.goods = legalGoods[forcedGoods.goodsIndex];
            }
        }

        private void MakeDragonIndexes(System.Random rand)
        {
            dragonGoodsIndex = -1;
            // Drawn with bounds 1 and 11, so the dragon never sits on galaxy 0.
            dragonIndex = Rand.Int(rand, 1, 11);

            if (index % 2 == 1)
            {
                // Shuffles the special-item galaxies by inserting each one at a random position in
                // the list built so far.
                List<int> rList = new List<int>(PersistentData.instance.SpecialItems.Original.Count);

                foreach (int p in PersistentData.instance.SpecialItems.Original)
                {
                    if (rList.Count >= 1)
                    {
                        int i = Rand.Int(rand, 0, rList.Count - 1);
                        rList.Insert(i, p);
                    }
                    else
                        rList.Add(p);
                }

                // Takes the first shuffled galaxy that is not the dragon galaxy and not at war or
                // under attack; occupied galaxies still qualify. If none fits, dragonGoodsIndex
                // stays -1.
                foreach (int galaxyIndex in rList)
                {
                    Types.EStatus s = systems[galaxyIndex].status;
                    if (galaxyIndex != dragonIndex && s != Types.EStatus.EWar && s != Types.EStatus.EAlienAttack && s != Types.EStatus.EPirateAttack)
                    {
                        dragonGoodsIndex = galaxyIndex;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Every galaxy that shares the highest tech gets a portal, so ties produce several
        /// portals; maxTech starts at 0, so if no tech is above 0, every galaxy with tech 0 gets
        /// one.
        /// </summary>
        public void setPortals()
        {
            int maxTech = 0;
            foreach (Universe.Galaxy g in systems)
                maxTech = Math.Max(maxTech, g.tech);

            foreach (Universe.Galaxy g in systems)
                g.portal = (g.tech == maxTech);
        }

        public List<Universe.Galaxy> Systems { get { return systems; } }
        public List<Universe.Link> Links { get { return links; } }

        /// <summary>
        /// Adds every galaxy within distance hops of current, except source and entries already
        /// present. No visited set is kept, so a galaxy is expanded again on each path that reaches
        /// it; only the depth limits the work. With distance 1 only current's direct neighbours are
        /// added, and with 2 their neighbours are added too. current itself can be added when a
        /// neighbour leads back to it, unless it is source.
        /// </summary>
        public void getObjectiveSystems(int source, int current, int distance, ref List<int> list)
        {
            if (distance <= 0)
                return;

            List<int> neighbours = getLinksFrom(current);
            foreach (int n in neighbours)
            {
                if (n != source && !list.Contains(n))
                    list.Add(n);
            }

            foreach (int n in neighbours)
            {
                getObjectiveSystems(source, n, distance - 1, ref list);
            }
        }

        /// <summary>
        /// Returns the far end of each link that touches from, whichever side it is stored on;
        /// duplicate links give duplicate entries, and an unlinked galaxy gives an empty list.
        /// </summary>
        public List<int> getLinksFrom(int from)
        {
            List<int> links2 = new List<int>(4);
            foreach (Universe.Link l in links)
            {
                if (l.index1 == from)
                    links2.Add(l.index2);
                else if (l.index2 == from)
                    links2.Add(l.index1);
            }
            return links2;
        }

        /// <summary>
        /// Compares squared distances so no square root is needed; a galaxy exactly dist away does
        /// not count.
        /// </summary>
        public bool closeToAnother(Vector3 pos, float dist)
        {
            foreach (Universe.Galaxy g in systems)
            {
                float d = Vector3.DistanceSquared(g.position, pos);
                if (d < dist * dist)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sets at most one war: on the first link in list order whose two galaxies are inhabited,
        /// at peace and under different governments. Each side's statusGalaxy then points at the
        /// other.
        /// </summary>
        private void createWar(Random rand)
        {
            foreach (Universe.Link link in links)
            {
                if (link.index1 != 0 && link.index2 != 0)//war only from tech1 neutral galaxies
                {
                    Universe.Galaxy g1 = systems[link.index1];
                    Universe.Galaxy g2 = systems[link.index2];
                    if (g1.type != Types.EPlanetType.EUninhabited && g2.type != Types.EPlanetType.EUninhabited && g1.status == Types.EStatus.EPeace && g2.status == Types.EStatus.EPeace && g1.government != g2.government)
                    {
                        g1.setStatus(Types.EStatus.EWar, true);
                        g1.statusGalaxy = link.index2;
                        g2.setStatus(Types.EStatus.EWar, true);
                        g2.statusGalaxy = link.index1;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Tries up to 100 random galaxies from 1 to Count-1, so galaxy 0 is never picked, and
        /// occupies the first peaceful one. If no peaceful galaxy comes up in 100 tries, nothing is
        /// occupied.
        /// </summary>
        private void createOccupation(Random rand)
        {
            for (int i = 100; i > 0; i--)
            {
                int randItem = Rand.Int(rand, 1, systems.Count - 1);
                if (systems[randItem].status == Types.EStatus.EPeace)
                {
                    if (index%2 == 0)
                        systems[randItem].setStatus(Types.EStatus.EOccupiedPirate, true);
                    else
                        systems[randItem].setStatus(Types.EStatus.EOccupiedAlien, true);
                    break;
                }
            }
        }

        private void createAttack(Random rand)
        {
            int cnt = 1;
            // Odd clusters above index 3 (5, 7, ...) get two attacks; all others get one.
            if (index%2 != 0 && index > 3)
                cnt = 2;
            
            for (int i = 100; i > 0; i--)
            {
                int randItem = Rand.Int(rand, 1, systems.Count - 1);
                if (systems[randItem].status == Types.EStatus.EPeace)
                {
                    if (index%2 == 0)
                        systems[randItem].setStatus(Types.EStatus.EPirateAttack, true);
                    else
                        systems[randItem].setStatus( Types.EStatus.EAlienAttack, true);

                    // Attack strength grows with progression: at 0.5 it is 3 + (int)1.5 = 4, and
                    // at 1.0 it is 6.
                    PersistentData.instance.SystemValues[randItem] = 3 + (int)(PersistentData.instance.GetProgressionPercentage() * 3.0f);
                    
                    cnt--;
                    if (cnt == 0)
                        break;
                }
            }
        }

        private void createStatus(Random rand)
        {
            createWar(rand);
            createOccupation(rand);
            createAttack(rand);
        }

        private void addLinks()
        {
            // Starts with a ring that joins each galaxy to the next in list order and the last
            // back to the first.
            for (int i = 0; i < systems.Count; i++)
            {
                Universe.Link link = new Universe.Link();
                link.index1 = i;
                link.index2 = (i + 1) % systems.Count;
                links.Add(link);
            }

            // Each round splits every link whose first galaxy has a nearer galaxy in the link's
            // direction, within a cone of about 53 degrees (dot > 0.6). That link is replaced by
            // links to and from the nearer galaxy, and only links that don't exist yet are added.
            // Rounds stop when nothing is split or after MaxGalaxies rounds.
            for (int round = 0; round < MaxGalaxies; round++)
            {
                List<Universe.Link> toRemove = new List<Universe.Link>(MaxGalaxies);
                // The count is taken at the start of the round, so links added during it wait for
                // the next round; removals are delayed until after the loop so the indices stay
                // valid.
                for (int i = links.Count, k = 0; k < i; k++)
                {
                    int index0 = links[k].index1;
                    int index2 = links[k].index2;
                    Universe.Galaxy g0 = systems[index0];
                    Universe.Galaxy g2 = systems[index2];
                    Vector3 v01 = g2.position;
                    v01 -= g0.position;
                    v01.Normalize();

                    Universe.Galaxy g1 = getClosestGalaxyInLine(g0, v01);
                    if (g1 != g2)
                    {
                        int index1 = g1.index;
                        toRemove.Add(links[k]);

                        if (!linkExists(index1, index0))
                        {
                            Universe.Link link = new Universe.Link();
                            link.index1 = index0;
                            link.index2 = index1;
                            links.Add(link);
                        }

                        if (!linkExists(index1, index2))
                        {
                            Universe.Link link = new Universe.Link();
                            link.index1 = index1;
                            link.index2 = index2;
                            links.Add(link);
                        }
                    }
                }

                if (toRemove.Count <= 0)
                    break;

                foreach (Universe.Link l in toRemove)
                    links.Remove(l);
            }

            // A galaxy left with a single link gets a second one, to its nearest other galaxy.
            // This is skipped when that galaxy lies almost in the direction of the existing
            // neighbour (dot > 0.98, about 11 degrees) or when the new link would cross an
            // existing one.
            for (int j = 0; j < systems.Count; j++)
            {
                List<int> indices = getLinksFrom(j);
                if (indices.Count == 1)
                {
                    Universe.Galaxy g = systems[j];
                    Universe.Galaxy g1 = systems[indices[0]];
                    if (g1.index == j)
                        g1 = systems[indices[1]];

                    Universe.Galaxy g2 = getClosestGalaxy(systems[j], g1);

                    Vector3 v0 = g1.position;
                    v0 -= g.position;
                    v0.Normalize();

                    Vector3 v1 = g2.position;
                    v1 -= g.position;
                    v1.Normalize();
     
                    float angle = Vector3.Dot(v0, v1);
                    if (angle > 0.98f)
                       continue;

                    if (crossesExistingLink(g, g2))
                        continue;

                    Universe.Link link = new Universe.Link();
                    link.index1 = j;
                    link.index2 = g2.index;
                    links.Add(link);
                }
            }
        }

        /// <summary>
        /// Tests whether segment g1–g2 crosses, seen from above, any link that shares neither end.
        /// The vertical plane through the link must strictly separate g1 and g2, and the vertical
        /// plane through g1–g2 must strictly separate the link's ends; touching or collinear cases
        /// do not count as crossing.
        /// </summary>
        private bool crossesExistingLink(Universe.Galaxy g1, Universe.Galaxy g2)
        {
            foreach (Universe.Link l in links)
            {
                if (g1.index != l.index1 && g2.index != l.index1 && g1.index != l.index2 && g2.index != l.index2)
                {
                    Universe.Galaxy gg1 = systems[l.index1];
                    Universe.Galaxy gg2 = systems[l.index2];

                    Plane plane = new Plane(gg1.position, gg2.position, gg1.position + Vector3.Up);
                    float s1 = plane.DotCoordinate(g1.position);
                    float s2 = plane.DotCoordinate(g2.position);
                    if (s1 > 0 && s2 < 0 || s1 < 0 && s2 > 0)
                    {
                        plane = new Plane(g1.position, g2.position, g1.position + Vector3.Up);
                        s1 = plane.DotCoordinate(gg1.position);
                        s2 = plane.DotCoordinate(gg2.position);

                        if (s1 > 0 && s2 < 0 || s1 < 0 && s2 > 0)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the nearest galaxy by squared distance, skipping g and ignore, or null when no
        /// other galaxy exists.
        /// </summary>
        private Universe.Galaxy getClosestGalaxy(Universe.Galaxy g, Universe.Galaxy ignore)
        {
            Universe.Galaxy g2 = null;
            float md = float.MaxValue;
            foreach (Universe.Galaxy s in systems)
            {
                if (s != g && s != ignore)
                {
                    float sd = Vector3.DistanceSquared(s.position, g.position);
                    if (sd < md)
                    {
                        md = sd;
                        g2 = s;
                    }
                }
            }
            return g2;
        }

        /// <summary>
        /// r must be a unit vector for the 0.6 dot threshold to define a cone; returns the nearest
        /// galaxy inside that cone, or null.
        /// </summary>
        private Universe.Galaxy getClosestGalaxyInLine(Universe.Galaxy g, Vector3 r)
        {
            Universe.Galaxy g2 = null;
            float md = float.MaxValue;

            foreach (Universe.Galaxy s in systems)
            {
                if (s != g)
                {
                    Vector3 v1 = s.position;
                    v1 -= g.position;
                    float sd1 = v1.LengthSquared();
                    v1.Normalize();

                    float f = Vector3.Dot(v1, r);

                    if (f > 0.6f && sd1 < md)
                    {
                        md = sd1;
                        g2 = s;
                    }
                }
            }
            return g2;
        }

        /// <summary>
        /// Returns the nearest galaxy to pos that is neither start nor already linked to start,
        /// taking list position as the index; returns 0 when none qualifies.
        /// </summary>
        private int getClosestIndex(int start, Vector3 pos)
        {
            float dist = float.MaxValue;
            int index = 0;

            int s = 0;
            foreach (Universe.Galaxy g in systems)
            {
                if (s != start && !linkExists(start, s))
                {
                    float d = Vector3.DistanceSquared(g.position, pos);
                    if (d < dist)
                    {
                        dist = d;
                        index = s;
                    }
                }
                s++;
            }
            return index;
        }

        /// <summary>
        /// A looser test than linkExists: true when a single link touches both from and to, so when
        /// from equals to, any link at from counts.
        /// </summary>
        public bool LinkExists(int from, int to)
        {
            foreach (Universe.Link l in links)
            {
                if (l.index1 == from || l.index2 == from)
                    if (l.index1 == to || l.index2 == to)
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Exact pair match in either orientation; addLinks uses it to avoid adding duplicate
        /// links.
        /// </summary>
        private bool linkExists(int p1, int p2)
        {
            foreach (Universe.Link l in links)
            {
				if (l.index1 == p1 && l.index2 == p2 || l.index1 == p2 && l.index2 == p1)
                    return true;
            }
            return false;
        }
    }
}
