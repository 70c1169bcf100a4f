/*
 * Spawns ships near the owner at random intervals while no story is running. Process counts
 * eventTimeout down. When it expires and spawning is allowed, a 4-second warning starts. After the
 * warning, createEvent first tries an escort ambush, then an event driven by cargo and disguise,
 * then a weighted ambient spawn based on the system's status, government and stability. Ambient
 * ships have their ids kept in list, which updateList prunes every 20 seconds. Each factory call
 * is wrapped by setting Scene.activeScene to this module's scene and clearing it afterwards.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
	class RandomEventModule : ProcessModule
	{
		/// <summary>
		/// Seconds until the next spawn attempt. setNextEventTimeout rolls 10 to 30 s when the
		/// player carries illegal or risky cargo or is disguised, and 40 to 50 s otherwise.
		/// </summary>
		private float eventTimeout;
        /// <summary>
        /// While positive, a warned spawn is pending, and Process returns early until it runs out.
        /// </summary>
        private float warningTimeout;

        /// <summary>
        /// Ids of ambient ships from createEvent only; targeted and cargo-driven ships are not
        /// added. validForCreatingEvent caps this list at six.
        /// </summary>
        private List<int> list = new List<int>(6);
        /// <summary>
        /// Countdown to the next updateList pass; each pass restarts it at 20 s.
        /// </summary>
        private float listTimeout = 20.0f;

		public RandomEventModule(ModuleObject obj) : base(obj)
		{
			setNextEventTimeout();
		}

        private void updateList()
        {
            listTimeout = 20.0f;

            // Drops ids whose object no longer exists. Stepping i back means the element that
            // shifts into slot i is still checked.
            for (int i = 0; i < list.Count; ++i)
            {
                ModuleObject obj = ModuleObject.GetObject(list[i]);
                if (obj == null)
                {
                    list.RemoveAt(i);
                    --i;
                }
            }

            // With three or more ships left, culls the first one found more than 200 units from
            // the owner; the squared distances are compared against 40000. It marks the ship for
            // removal, drops its id and returns at once, so at most one ship goes per pass.
            if ( list.Count >= 3 )
            { 
                for (int i = 0; i < list.Count; ++i)
                {
                    ModuleObject obj = ModuleObject.GetObject(list[i]);
                    if (obj != null)
                    {
                        Matrix world = obj.World;

                        float dist = Vector3.DistanceSquared(world.Translation, owner.World.Translation);
                        if (dist > 200.0f * 200.0f)
                        {
                            obj.Remove = true;
                            list.RemoveAt(i);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when it spawned a ship, which stops createEvent from rolling an
        /// ambient spawn. Systems not at war or peace never get one.
        /// </summary>
        private bool createUnfairEvent()
        {
            Universe.Galaxy system = Universe.instance.getCurrentSystemInCurrentCluster();

            if (system.status != Types.EStatus.EWar && system.status != Types.EStatus.EPeace)
            {
                return false;
            }

            // For illegal cargo, the chance starts at the progression percentage and grows with
            // stability and military rule. For example, progression 0.3 in a very stable military
            // system gives 0.3 + 0.4 + 0.2 = 0.9.
            if ( PersistentData.instance.IsCarryingAnythingIllegal() == true )
            {
                float chance = PersistentData.instance.GetProgressionPercentage();
                switch (system.stability)
                {
                    case Types.EStability.EVeryUnstable:
                        chance -= 0.4f;
                        break;
                    case Types.EStability.EUnstable:
                        chance -= 0.2f;
                        break;
                    case Types.EStability.EStable:
                        chance += 0.2f;
                        break;
                    case Types.EStability.EVeryStable:
                        chance += 0.4f;
                        break;
                }

                if ( system.government == Types.EGovernment.EMilitary)
                {
                    chance += 0.2f;
                }
                else if ( system.government == Types.EGovernment.ERogueMilitary )
                {
                    chance += 0.4f;
                }

                if (Rand.instance.Float() < chance)
                {
                    float warpInTime = 1.5f;
                    Matrix world = getRandomMatrix();

                    Scene.activeScene = scene;
                    ObjectFactory.instance.CreateMilitaryShip(world, -1, warpInTime, false, 0.0f, system.government, null);
                    Scene.activeScene = null;
                    return true;
                }
            }

            // Reached when there is no illegal cargo or its roll failed. Risky cargo or any
            // disguise uses reversed stability weights: a military government lowers the chance,
            // while rogue military raises it. For example, progression 0.5 in a very unstable
            // rogue-military system gives 0.5 + 0.4 + 0.2 = 1.1.
            if ( PersistentData.instance.IsCarryingAnythingRisky(0) == true || PersistentData.instance.Disguise != PersistentData.EDisguise.ENone )
            {
                float chance = PersistentData.instance.GetProgressionPercentage();
                switch (system.stability)
                {
                    case Types.EStability.EVeryUnstable:
                        chance += 0.4f;
                        break;
                    case Types.EStability.EUnstable:
                        chance += 0.2f;
                        break;
                    case Types.EStability.EStable:
                        chance -= 0.2f;
                        break;
                    case Types.EStability.EVeryStable:
                        chance -= 0.4f;
                        break;
                }

                if ( system.government == Types.EGovernment.EMilitary)
                {
                    chance -= 0.2f;
                }
                else if ( system.government == Types.EGovernment.ERogueMilitary )
                {
                    chance += 0.2f;
                }

                if (Rand.instance.Float() < chance)
                {
                    float warpInTime = 1.5f;
                    Matrix world = getRandomMatrix();

                    Scene.activeScene = scene;
                    // Rogue military systems send a military ship; every other government sends a
                    // pirate.
                    if (system.government == Types.EGovernment.ERogueMilitary)
                    {
                        ObjectFactory.instance.CreateMilitaryShip(world, -1, warpInTime, false, 0.0f, system.government, null);
                    }
                    else
                    {
                        ObjectFactory.instance.CreatePirateShip(world, -1, 0.0f, warpInTime, false, null);
                    }
                    Scene.activeScene = null;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Acts on the first objective whose GetTarget gives an id of 0 or more. It spawns that
        /// escort's ships, raises an escort alert and returns true; later objectives are not looked
        /// at.
        /// </summary>
        private bool createTargetedEvent(Universe.Galaxy localGalaxy)
        {
            foreach (LocalObjectives.PurchasedItem item in PersistentData.instance.Objectives)
            {
                int escortId = item.GetTarget();
                if (escortId >= 0)
                {
                    EscortTemplate template = item.GetEscortTemplate();

                    float angle = Rand.instance.Float(-0.7f, 0.7f);

                    // A risk of 0.5 gives 1 + (int)1.5 = 2 ships, and a risk of 1.0 gives 4.
                    int numEvents = 1 + (int)(template.risk * 3.0f);

                    Scene.activeScene = scene;
                    for (int i = 0; i < numEvents; ++i)
                    {
                        ModuleObject escortObj = ModuleObject.GetObject(escortId);
                        
                        // Each ship is placed 90 units from the escort, in a direction rotated
                        // about world Y from -Z. The angle starts at a random value in [-0.7, 0.7]
                        // radians and grows by 0.15 per ship, which fans the group out. Each ship
                        // keeps the escort's orientation.
                        Matrix yrot = Matrix.CreateRotationY(angle);
                        Vector3 dir = Vector3.Transform(new Vector3(0.0f, 0.0f, -90.0f), yrot);

                        Matrix mtx = escortObj.World;
                        mtx.Translation += dir;

                        // Any response type other than the pirate or military warp-in spawns a
                        // small alien ship.
                        if (template.warpInResponseType == CharacterResponses.EResponse.EEscortWarpInPirate)
                        {
                            ObjectFactory.instance.CreatePirateShip(mtx, escortId, 0.0f, 0.0f, false, null);
                        }
                        else if (template.warpInResponseType == CharacterResponses.EResponse.EEscortWarpInMilitary)
                        {
                            ObjectFactory.instance.CreateMilitaryShip(mtx, escortId, 0.0f, false, 0.0f, localGalaxy.government, null);
                        }
                        else
                        {
                            ObjectFactory.instance.CreateAlienSmallShip(mtx, escortId, true, 0.0f);
                        }

                        angle += 0.15f;
                    }
                    Scene.activeScene = null;

                    HUDTextScene.instance.addAlertText(template.warpInResponseType, 4.0f, 1.5f, HUDTextScene.EAlertType.EEscortAlarm);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a random yaw, pitch and roll, each in [-1, 1] radians. The position is 10 units
        /// along the owner's local -Z, with up to 2 units of jitter on each axis.
        /// </summary>
        private Matrix getRandomMatrix()
        {
            // random orientation
            Vector3 rot = Rand.instance.Vector3(-1.0f, 1.0f);
            Matrix world = Matrix.CreateFromYawPitchRoll(rot.X, rot.Y, rot.Z);

            Vector3 pos = Vector3.Transform(new Vector3(0.0f, 0.0f, -10.0f), owner.World);
            pos += Rand.instance.Vector3(-2.0f, 2.0f);
            world.Translation = pos;

            return world;
        }

		/// <summary>
		/// Only when neither the targeted event nor the cargo-driven event fires does it roll an
		/// ambient spawn.
		/// </summary>
		private void createEvent()
		{
			// create event!
            Universe.Galaxy localGalaxy = Universe.instance.getSystemInCurrentCluster(PersistentData.instance.CurrentSystem);
            if ( createTargetedEvent(localGalaxy) == true )
            {
                return;
            }

            if ( createUnfairEvent() == true )
            {
                return;
            }

			// Weights are indexed by eLocal, ePirate, eMilitary and eAlien. The loop below adds
			// them in that order, and the first index whose running sum exceeds rnd wins.
			float[] chances = {
				0.0f, // enemy ship
				0.0f, // pirate ship
                0.0f, // military ship,
                0.0f  // alien ship
			};

            int eLocal = 0;
            int ePirate = 1;
            int eMilitary = 2;
            int eAlien = 3;

            // Status and government take precedence over stability. Alien or pirate occupation
            // gives that faction all the weight. Military governments split 0.4 local, 0.1 pirate
            // and 0.5 military. War gives 0.2 local and 0.8 military. Otherwise stability decides.
            if (localGalaxy.status == Types.EStatus.EOccupiedAlien)
			{
				// these are mostly alien.
                chances[eAlien] = 1.0f;
			}
            else if (localGalaxy.status == Types.EStatus.EOccupiedPirate )
			{
				// these are mostly pirates.
                chances[ePirate] = 1.0f;
			}
            else if (localGalaxy.government == Types.EGovernment.EMilitary || localGalaxy.government == Types.EGovernment.ERogueMilitary)
			{
				// military ship.
				chances[eLocal] = 0.4f;
				chances[ePirate] = 0.1f;
				chances[eMilitary] = 0.5f;
			}
			else if (localGalaxy.status == Types.EStatus.EWar)
			{
				chances[eLocal] = 0.2f;
				chances[eMilitary] = 0.8f;
			}
			else
			{
				switch (localGalaxy.stability)
				{
					case Types.EStability.EVeryStable:
                        chances[eLocal] = 0.9f;
                        chances[ePirate] = 0.0f;
                        chances[eMilitary] = 0.1f;
						break;
					case Types.EStability.EStable:
                        chances[eLocal] = 0.8f;
                        chances[ePirate] = 0.1f;
                        chances[eMilitary] = 0.1f;
						break;
					case Types.EStability.EUnstable:
                        chances[eLocal] = 0.7f;
                        chances[ePirate] = 0.2f;
                        chances[eMilitary] = 0.1f;
						break;
					case Types.EStability.EVeryUnstable:
                        chances[eLocal] = 0.5f;
                        chances[ePirate] = 0.4f;
                        chances[eMilitary] = 0.1f;
						break;
				}
			}

            // An ongoing pirate or alien attack zeroes that faction's weight, and the part of rnd
            // it covered then spawns nothing. For example, a very unstable civilian system under
            // pirate attack sums to 0.5 + 0.1 = 0.6, so any rnd of 0.6 or more creates no ship.
            if (localGalaxy.status == Types.EStatus.EPirateAttack)
            {
                chances[ePirate] = 0.0f;
            }
            else if (localGalaxy.status == Types.EStatus.EAlienAttack)
            {
                chances[eAlien] = 0.0f;
            }

            Matrix world = getRandomMatrix();

			Scene.activeScene = scene;
			float rnd = Rand.instance.Float();
            float currentChance = 0.0f;
            float warpInTime = 1.5f;
            // Example: weights 0.7, 0.2 and 0.1 with rnd 0.85. The running sums are 0.7 and then
            // 0.9, so the pirate index is chosen.
            for (int i=0; i<chances.Length; ++i)
			{
				currentChance += chances[i];
				if (rnd < currentChance)
				{
					ModuleObject ship = null;

                    if ( i == eLocal )
					{
                        ObjectFactory.RandomShipInfo shipInfo = new ObjectFactory.RandomShipInfo();
                        shipInfo.world = world;
                        shipInfo.warpInTime = warpInTime;
                        shipInfo.bountyPercentage = 0.0f;
                        ship = ObjectFactory.instance.CreateRandomShip(shipInfo);

					}
                    else if ( i == ePirate )
					{
                        float bounty = 0.0f;
                        ship = ObjectFactory.instance.CreatePirateShip(world, -1, bounty, warpInTime, false, null);
					}
                    else if ( i == eMilitary )
					{
                        Types.EGovernment government = localGalaxy.government;
                        // When war data exists and Rand.instance.Int(0, 1) returns 1, the ship
                        // takes the government of the galaxy at statusGalaxy instead of the local
                        // one.
                        if (SpaceScene.spaceScene.WarData != null)
                        {
                            int chance = Rand.instance.Int(0, 1);
                            if (chance == 1)
                            {
                                government = Universe.instance.CurrentSystems[localGalaxy.statusGalaxy].government;
                            }
                        }
                        ship = ObjectFactory.instance.CreateMilitaryShip(world, -1, warpInTime, false, 0.0f, government, null);
					}
                    else if (i == eAlien)
                    {
                        ship = ObjectFactory.instance.CreateAlienSmallShip(world, -1, false, 1.5f);
                    }

					if (ship == null)
					{
						// no more unlocked ships :)
						break;
					}

                    // Only a ship that was actually created is tracked, both for updateList and
                    // for the six-ship cap.
                    list.Add(ship.Id);
          
					break;
				}
			}
			Scene.activeScene = null;
		}

		private void setNextEventTimeout()
		{
            if (PersistentData.instance.IsCarryingAnythingIllegal() == true ||
                PersistentData.instance.IsCarryingAnythingRisky(0) == true ||
                PersistentData.instance.Disguise != PersistentData.EDisguise.ENone)
            {
                eventTimeout = Rand.instance.Float(10.0f, 30.0f);
            }
            else
            {
                eventTimeout = Rand.instance.Float(40.0f, 50.0f);
            }
		}

        /// <summary>
        /// Blocks spawning when six ambient ships are tracked, when the main ship has any
        /// registered combat objects, or while docked.
        /// </summary>
        private bool validForCreatingEvent()
        {
            if (list.Count >= 6)
            {
                return false;
            }

            if (MainShip.instance.RegisteredCombatObjects.List.Count > 0)
            {
                return false;
            }

            if (DockedScene.instance != null)
            {
                return false;
            }

            return true;
        }

        public override void Process(float time)
		{
			base.Process(time);

            // Returning here freezes every timer, list pruning included, for as long as a story
            // runs.
            if (StoryScene.storyActive)
                return;

            // updateList always restarts listTimeout, so this branch fires once every 20 s.
            if ( listTimeout > 0.0f )
            {
                listTimeout -= time;
                if ( listTimeout <= 0.0f )
                {
                    updateList();
                }
            }

            // During the warning, this returns before eventTimeout is touched. When the 4 s run
            // out, it spawns, rolls a new eventTimeout and clears the warning.
            if (warningTimeout > 0.0f)
            {
                warningTimeout -= time;
                if (warningTimeout > 0.0f)
                {
                    return;
                }

                createEvent();

                setNextEventTimeout();

                warningTimeout = 0.0f;
            }

			eventTimeout -= time;
			if (eventTimeout <= 0.0f)
			{
                // If spawning is blocked, only the timer is re-rolled. If it is allowed,
                // eventTimeout stays at or below zero, but the warning branch above keeps this
                // from firing again.
                if (validForCreatingEvent() == false)
                {
                    setNextEventTimeout();
                }
                else
                {
                    warningTimeout = 4.0f;

                    HUDTextScene.instance.addInfoText("Inward warp field detected.", 4.0f, PersistentData.instance.UIColor);

                    Audio.instance.Play("ui13");
                }
			}
		}
	}
}
