/*
 * Holds the data that ship types are built from: mesh, name, scales, engine colour and trail, and
 * engine and weapon mount offsets. The templates are sorted into static pools by role. Init must
 * run first to fill the pools. init(level) then builds a shuffled subset of the random pool
 * limited by unlock level, plus a random starting cursor that GetNextRandomTemplate walks
 * cyclically. Most other getters draw a random entry through getTemplate; the capital getter
 * returns the first entry and the mother ship getter returns its single template. Offsets are
 * multiplied by scale when a template is created, so they are stored in already scaled units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyFramework;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter {
	[Serializable]
	public class ShipTemplate {
		public string mesh = string.Empty;
		public string name = string.Empty;

        public Color engineColor = Color.Orange;
        public float trailRadius = 0.05f;


        public float detailsScale = 1.0f;
        public float shieldScale = 0.8f;
        /// <summary>
        /// Default collision size; Python raises it to 0.4 and Lifter to 1.0.
        /// </summary>
        public float geometrySize = 0.2f;

		//Engines and Weapons
		public List<Vector3> engineOffsets;
		public List<Vector3> weaponOffsets;
		
		/// <summary>
		/// No default value, so the capital template keeps 0.
		/// </summary>
		public float scale;

		/// <summary>
		/// Minimum level passed to init(level) for this template to enter the shuffled random pool;
		/// 0 means always available.
		/// </summary>
		public int unlock = 0;

		/// <summary>
		/// Picks an index with LocalRand.rand.Int bounded by 0 and Count - 1.
		/// </summary>
		static ShipTemplate getTemplate(List<ShipTemplate> list) {
			int index = LocalRand.rand.Int(0, list.Count - 1);
			return list[index];
		}

        /// <summary>
        /// Cursor into localRandomTemplates, advanced by GetNextRandomTemplate and reset by
        /// init(level).
        /// </summary>
        public static int randomShipIndex = 0;
        static List<ShipTemplate> randomTemplates = new List<ShipTemplate>(16);
        /// <summary>
        /// Stays null until init(level) runs, so GetNextRandomTemplate needs init first.
        /// </summary>
        static List<ShipTemplate> localRandomTemplates = null;
		static List<ShipTemplate> cargoTemplates = new List<ShipTemplate>(16);
        static List<ShipTemplate> pirateTemplates = new List<ShipTemplate>(16);
        static List<ShipTemplate> seperatistMilitaryTemplates = new List<ShipTemplate>(2);
        static List<ShipTemplate> capitalTemplates = new List<ShipTemplate>(2);
        static List<ShipTemplate> otherMilitaryTemplates = new List<ShipTemplate>(2);
        static List<ShipTemplate> alienTemplates = new List<ShipTemplate>(4);
        static ShipTemplate alienMotherShipTemplate = null;

        /// <summary>
        /// Builds a fresh list on each call from templates with unlock at or below level, inserting
        /// each at a random position among those already added to shuffle them. Of the 10 random
        /// templates, level 0 admits 5, level 1 admits 7 and level 3 admits all 10.
        /// </summary>
        public static void init(int level) {
            localRandomTemplates = new List<ShipTemplate>(randomTemplates.Count);

            foreach(ShipTemplate temp in randomTemplates) {
                if(level >= temp.unlock) {
                    if(localRandomTemplates.Count == 0) {
                        localRandomTemplates.Add(temp);
                    } else {
                        localRandomTemplates.Insert(LocalRand.rand.Int(0, localRandomTemplates.Count - 1), temp);
                    }
                }
            }

            randomShipIndex = LocalRand.rand.Int(0, localRandomTemplates.Count - 1);

        }

        /// <summary>
        /// Indexes the full, unfiltered and unshuffled list, so unlock levels are ignored. Valid
        /// indices run from 0 to GetNumRandomTemplates() - 1.
        /// </summary>
        public static ShipTemplate GetRandomTemplate(int index) {
            return randomTemplates[index];
        }

		/// <summary>
		/// Returns the current entry, then advances with wraparound: with 7 entries and the cursor
		/// at 6, entry 6 is returned and the cursor becomes 0.
		/// </summary>
		public static ShipTemplate GetNextRandomTemplate() {
            ShipTemplate t = localRandomTemplates[randomShipIndex];

            randomShipIndex++;
            randomShipIndex %= localRandomTemplates.Count;

            return t;
		}

        /// <summary>
        /// Counts the full list, not the level-filtered one.
        /// </summary>
        public static int GetNumRandomTemplates() {
            return randomTemplates.Count;
        }

		public static ShipTemplate GetCargoTemplate() {
            return getTemplate(cargoTemplates);
		}

        public static ShipTemplate GetPirateTemplate() {
            return getTemplate(pirateTemplates);
        }

        /// <summary>
        /// Separatist government draws from the Harrier pool; any other value draws from the Snake
        /// pool.
        /// </summary>
        public static ShipTemplate GetMilitaryTemplate(Types.EGovernment government) {
            if (government == Types.EGovernment.ESeperatist) {
                return getTemplate(seperatistMilitaryTemplates);
            } 
            return getTemplate(otherMilitaryTemplates);
        }

        public static ShipTemplate GetCapitalTemplate() {
            return capitalTemplates[0];
        }

        public static ShipTemplate GetAlienTemplate() {
            return getTemplate(alienTemplates);
        }

        /// <summary>
        /// Null until Init has run.
        /// </summary>
        public static ShipTemplate GetAlienMotherShipTemplate() {
            return alienMotherShipTemplate;
        }

        /// <summary>
        /// Each call appends another copy of every template to the pools.
        /// </summary>
        public static void Init()
        {
			ShipTemplate t = null;

			t = new ShipTemplate();
			t.mesh = "ship24"; 
			t.name = "Raptor"; 
			t.scale = 0.35f; t.detailsScale = 0.35f;
			t.engineOffsets = new List<Vector3>(2);
			// Mount points are given in model units and scaled once here: (0.2,-0.15,0.3) * 0.35 =
			// (0.07,-0.0525,0.105).
			t.engineOffsets.Add(new Vector3(0.2f, -0.15f, 0.3f) * t.scale);
			t.engineOffsets.Add(new Vector3(-0.2f, -0.15f, 0.3f) * t.scale);
			randomTemplates.Add(t);

			t = new ShipTemplate();
			t.mesh = "ships/ship26"; 
			t.name = "Cobra"; 
			t.scale = 0.3f; t.detailsScale = 0.3f;
			t.engineOffsets = new List<Vector3>(1);
			t.engineOffsets.Add(new Vector3(0f, 0.25f, 0.7f) * t.scale);
			randomTemplates.Add(t);

			t = new ShipTemplate();
			t.mesh = "f458"; 
			t.name = "Falcon"; 
			// This mesh uses very large model units, so offsets in the hundreds scale down:
			// (55,10,341) * 0.001 = (0.055,0.01,0.341).
			t.scale = 0.001f; t.detailsScale = 0.0007f;
			t.engineOffsets = new List<Vector3>(2);
			t.engineOffsets.Add(new Vector3(55f, 10f, 341f) * t.scale);
			t.engineOffsets.Add(new Vector3(-55f, 10f, 341f) * t.scale);
			t.weaponOffsets = new List<Vector3>(1);
			t.weaponOffsets.Add(new Vector3(0f, 12f, -256f) * t.scale);
			randomTemplates.Add(t);

			t = new ShipTemplate();
			t.mesh = "ship30"; 
			t.name = "Kestrel"; 
			t.scale = 0.8f; t.detailsScale = 0.8f;
			t.engineOffsets = new List<Vector3>(2);
			t.engineOffsets.Add(new Vector3(0.25f, 0f, 0.27f) * t.scale);
			t.engineOffsets.Add(new Vector3(-0.25f, 0f, 0.27f) * t.scale);
			t.weaponOffsets = new List<Vector3>(1);
			t.weaponOffsets.Add(new Vector3(0f, 0f, -0.17f) * t.scale);
			randomTemplates.Add(t);

			t = new ShipTemplate();
			t.mesh = "ship31"; 
			t.name = "Kite"; 
			t.scale = 0.8f; t.detailsScale = 0.6f;
			t.engineOffsets = new List<Vector3>(2);
			t.engineOffsets.Add(new Vector3(0.25f, 0f, 0.16f) * t.scale);
			t.engineOffsets.Add(new Vector3(-0.25f, 0f, 0.16f) * t.scale);
			t.weaponOffsets = new List<Vector3>(1);
			t.weaponOffsets.Add(new Vector3(0f, 0f, -0.19f) * t.scale);
			randomTemplates.Add(t);

			t = new ShipTemplate();
            // Available only from level 2 in init(level).
            t.unlock = 2;
			t.mesh = "ships/ship20"; 
			t.name = "Falcon"; 
			t.scale = 0.2f; t.detailsScale = 0.1f;
			t.engineOffsets = new List<Vector3>(2);
			t.engineOffsets.Add(new Vector3(0.66f, -0.15f, 0.95f) * t.scale);
			t.engineOffsets.Add(new Vector3(-0.66f, -0.15f, 0.95f) * t.scale);
			t.weaponOffsets = new List<Vector3>(1);
			t.weaponOffsets.Add(new Vector3(0f, 0.05f, -0.68f) * t.scale);
			randomTemplates.Add(t);

			t = new ShipTemplate();
            t.unlock = 1;
			t.mesh = "ships/ship33"; 
			t.name = "Hawk"; 
			t.scale = 0.35f; t.detailsScale = 0.35f;
			t.engineOffsets = new List<Vector3>(3);
			t.engineOffsets.Add(new Vector3(0.28f, -0.2f, 0.4f) * t.scale);
			t.engineOffsets.Add(new Vector3(-0.28f, -0.2f, 0.4f) * t.scale);
			t.engineOffsets.Add(new Vector3(0f, 0.17f, 0.5f) * t.scale);

			t.weaponOffsets = new List<Vector3>(2);
			t.weaponOffsets.Add(new Vector3(0.3f, 0f, -0.7f) * t.scale);
			t.weaponOffsets.Add(new Vector3(-0.3f, 0f, -0.7f) * t.scale);
			randomTemplates.Add(t);

			t = new ShipTemplate();
            t.unlock = 1;
			t.mesh = "ships/ship25"; 
			t.name = "Kite"; 
			t.scale = 0.45f; t.detailsScale = 0.45f;
			t.engineOffsets = new List<Vector3>(2);
			t.engineOffsets.Add(new Vector3(0.15f, 0f, 0.33f) * t.scale);
			t.engineOffsets.Add(new Vector3(-0.15f, 0f, 0.33f) * t.scale);

			t.weaponOffsets = new List<Vector3>(2);
			t.weaponOffsets.Add(new Vector3(0.225f, -0.01f, -0.4f) * t.scale);
			t.weaponOffsets.Add(new Vector3(-0.225f, -0.01f, -0.4f) * t.scale);
			randomTemplates.Add(t);

			t = new ShipTemplate();
            t.unlock = 2;
			t.mesh = "ships/ship34"; 
			t.name = "Python"; 

            // A larger collision size and shield than the default suit this bigger hull.
            t.geometrySize = 0.4f;
            t.scale = 0.4f; t.detailsScale = 0.2f;
			t.shieldScale = 1.2f;
			t.engineOffsets = new List<Vector3>(2);
			t.engineOffsets.Add(new Vector3(1.0f, -0.2f, 0.91f) * t.scale);
			t.engineOffsets.Add(new Vector3(-1.0f, -0.2f, 0.91f) * t.scale);

			t.weaponOffsets = new List<Vector3>(2);
			t.weaponOffsets.Add(new Vector3(0.5f, -0.1f, -0.4f) * t.scale);
			t.weaponOffsets.Add(new Vector3(-0.5f, -0.1f, -0.4f) * t.scale);
			randomTemplates.Add(t);

			t = new ShipTemplate();
            t.unlock = 3;
			t.mesh = "ships/nt_cruiser"; 
			t.name = "Cruiser"; 
			t.scale = 0.1f; t.detailsScale = 0.075f;
			t.shieldScale = 1.3f;
			t.engineOffsets = new List<Vector3>(4);
			t.engineOffsets.Add(new Vector3(3.0f, 2.0f, 2.8f) * t.scale);
			t.engineOffsets.Add(new Vector3(-3.1f, 2.0f, 2.8f) * t.scale);
			t.engineOffsets.Add(new Vector3(2.9f, -2.4f, 2.6f) * t.scale);
			t.engineOffsets.Add(new Vector3(-3.0f, -2.4f, 2.6f) * t.scale);

			t.weaponOffsets = new List<Vector3>(2);
			t.weaponOffsets.Add(new Vector3(0.9f, 0.7f, -1.4f) * t.scale);
			t.weaponOffsets.Add(new Vector3(-0.9f, 0.7f, -1.4f) * t.scale);
			randomTemplates.Add(t);

			t = new ShipTemplate();
			t.mesh = "ships/ship28"; 
			t.name = "Harrier"; 
			t.scale = 0.2f; t.detailsScale = 0.2f;
			t.engineOffsets = new List<Vector3>(1);
			t.engineOffsets.Add(new Vector3(0f, 0.5f, 1.8f) * t.scale);

			t.weaponOffsets = new List<Vector3>(2);
			t.weaponOffsets.Add(new Vector3(0.79f, -0.2f, -0.54f) * t.scale);
			t.weaponOffsets.Add(new Vector3(-0.79f, -0.2f, -0.54f) * t.scale);
			seperatistMilitaryTemplates.Add(t);

			t = new ShipTemplate();
			t.mesh = "ships/nt_fighter01"; 
			t.name = "Snake";
			t.scale = 0.3f; t.detailsScale = 0.2f;
			t.shieldScale = 1.1f;
			t.engineOffsets = new List<Vector3>(2);
			t.engineOffsets.Add(new Vector3(0.2f, 0f, 1.0f) * t.scale);
			t.engineOffsets.Add(new Vector3(-0.2f, 0f, 1.0f) * t.scale);
			otherMilitaryTemplates.Add(t);

			// Only mesh, name and detailsScale are set: scale stays 0 and both offset lists stay
			// null.
			t = new ShipTemplate();
            t.mesh = "ships/ship22";
            t.name = "Capital";
            t.detailsScale = 0.06f;
			capitalTemplates.Add(t);

			t = new ShipTemplate();
			t.mesh = "ship21"; 
			t.name = "Talon"; 
			t.scale = 0.25f; t.detailsScale = 0.15f;
			t.engineOffsets = new List<Vector3>(5);
			t.engineOffsets.Add(new Vector3(0.42f, 0.64f, 0.7f) * t.scale);
			t.engineOffsets.Add(new Vector3(-0.42f, 0.64f, 0.7f) * t.scale);
			t.engineOffsets.Add(new Vector3(0.66f, -0.1f, 0.7f) * t.scale);
			t.engineOffsets.Add(new Vector3(-0.66f, -0.1f, 0.7f) * t.scale);
			t.engineOffsets.Add(new Vector3(0f, -0.6f, 0.7f) * t.scale);

			t.weaponOffsets = new List<Vector3>(5);
			t.weaponOffsets.Add(new Vector3(0f, 0.94f, -0.98f) * t.scale);
			t.weaponOffsets.Add(new Vector3(0.82f, 0.34f, -0.98f) * t.scale);
			t.weaponOffsets.Add(new Vector3(-0.82f, 0.34f, -0.98f) * t.scale);
			t.weaponOffsets.Add(new Vector3(0.5f, 0.61f, -0.98f) * t.scale);
			t.weaponOffsets.Add(new Vector3(-0.5f, 0.61f, -0.98f) * t.scale);

			pirateTemplates.Add(t);

			t = new ShipTemplate();
			t.mesh = "ship19"; 
			t.name = "Type I"; 

			t.scale = 0.2f; t.detailsScale = 0.2f;
            t.trailRadius = 0.1f;
            t.engineColor = Color.DarkGray;
			t.engineOffsets = new List<Vector3>(1);
			t.engineOffsets.Add(new Vector3(0f, 0f, 1f) * t.scale);
            alienTemplates.Add(t);

			t = new ShipTemplate();
			t.mesh = "ship29"; 
			t.name = "Type II"; 

			// The largest scale of any template, yet no engine or weapon offsets are defined.
			t.scale = 10f; t.detailsScale = 0.4f;
            alienMotherShipTemplate = t;

			t = new ShipTemplate();
			t.mesh = "ships/nt_lifter"; 
			t.name = "Lifter"; 

			t.scale = 0.25f;
            t.trailRadius = 0.09f;
			t.geometrySize = 1.0f;
			t.detailsScale = 0.04f;
			t.engineOffsets = new List<Vector3>(5);
			t.engineOffsets.Add(new Vector3(1.5f, 2f, 7f) * t.scale);
			t.engineOffsets.Add(new Vector3(-1.5f, 2f, 7f) * t.scale);
			t.engineOffsets.Add(new Vector3(0f, 1.3f, 7f) * t.scale);
			t.engineOffsets.Add(new Vector3(1.5f, 0f, 6.5f) * t.scale);
            t.engineOffsets.Add(new Vector3(-1.5f, -0f, 6.5f) * t.scale);
			// The only template given a custom RGB engine colour; the rest use named colours.
			t.engineColor = new Color(61, 222, 232);

			cargoTemplates.Add(t);
		}
	}
}
