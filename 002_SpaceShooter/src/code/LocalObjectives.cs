/*
 * Builds and maintains the mission objectives the player is offered at the current star system and
 * the objectives they have taken on, and settles those objectives as the player fights and
 * travels. A singleton holds the offered list (`items`); taken objectives live in
 * `PersistentData.instance.Objectives`, which this code reads and edits throughout. On arrival,
 * `initForLocalSystem` first cancels or ages the taken objectives, then refills the offers. Buying
 * an offer turns it into a purchased counterpart through `convertToPurchasedItem`. Later, kills
 * (`checkBounty`) and dockings (`CheckForCompletedCargo`) pay out and remove finished objectives.
 * Cancelled objectives are gathered into one pending scene that `ShowCancelledObjectives` displays
 * later.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using MyFramework;
namespace SpaceShooter
{
	/// <summary>
	/// Nested types come in pairs: an Available* class is an offer at the dock, and its Purchased*
	/// partner is what that offer becomes when bought. The purchased types carry the per-objective
	/// rules.
	/// </summary>
	public class LocalObjectives
	{
		/// <summary>
		/// Set by `showCancelText` and cleared by `ShowCancelledObjectives` once shown. A newer
		/// cancellation replaces a scene that has not yet been shown.
		/// </summary>
		public CancelObjectivesScene cancelObjectivesScene;


		/// <summary>
		/// Offers for the current system only. `clearPreviousItems` empties this list on every
		/// system init, and `AvailableItem.purchase` or `checkBounty` remove single entries.
		/// </summary>
		private List<Item> items = new List<Item>(12);
		public List<Item> Items
		{
			get { return items; }
		}
		/// <summary>
		/// Shared instance. Nested classes reach `Items` and `cancelObjectivesScene` through it.
		/// </summary>
		public static LocalObjectives instance = new LocalObjectives();
		/// <summary>
		/// Purchased objectives created while `Objectives` is being enumerated, for example the
		/// collect-ship objective queued by a system saviour. Adding to a List during its own
		/// foreach would throw, so they wait here until `checkBounty` or `clearPreviousItems`
		/// appends them after their loops finish.
		/// </summary>
		private static List<PurchasedItem> itemsToAdd = new List<PurchasedItem>(4);

		/// <summary>
		/// Offers at most two bounties at a time. If two `EBounty` offers already exist, the new
		/// one is dropped.
		/// </summary>
		public void addBounty(int id, BountyTemplate template)
		{
			int bounties = 0;
			// The foreach casts each entry to `AvailableItem`. Every entry this class adds is an
			// Available* subtype.
			foreach(AvailableItem item in items)
			{
				if(item.Is(GenericDockItem.EDockItemType.EBounty))
					bounties++;
			}

			// With 0 or 1 existing bounties the new one is added. With 2 it is ignored.
			if(bounties < 2)
			{
				AvailableBounty bounty = new AvailableBounty(id, template);
				bounty.label = "Bounty";
				bounty.icon = "ui/skull";
				bounty.description = "Track down and execute this criminal.";
				items.Add(bounty);
			}
		}

		/// <summary>
		/// Runs when ship `id` is destroyed by `source`. Each taken objective decides through
		/// `collectBounty` whether the kill completes it. Finished ones are collected first and
		/// removed afterwards, so `Objectives` is not changed mid-loop. Any offer that
		/// `matches(id)` is also withdrawn, because its target no longer exists.
		/// </summary>
		public void checkBounty(int id, int source)
		{
			List<PurchasedItem> done = new List<PurchasedItem>(PersistentData.instance.Objectives.Count);
			foreach(PurchasedItem item in PersistentData.instance.Objectives)
			{
				if(item.collectBounty(id, source))
					done.Add(item);
			}

			// `collectBounty` on a system saviour queues a collect-ship objective. The queue is
			// emptied only here, after the loop above has finished enumerating `Objectives`.
			if(itemsToAdd.Count > 0)
			{
				foreach(PurchasedItem item in itemsToAdd)
					PersistentData.instance.Objectives.Add(item);
				itemsToAdd.Clear();
			}

			removeDoneObjectives(done);

			// Only `AvailableBounty` overrides `matches`; the base returns false. Matches are
			// gathered first and removed afterwards for the same enumeration reason as above.
			List<AvailableItem> matching = new List<AvailableItem>(items.Count);
			foreach(AvailableItem item in items)
			{
				if(item.matches(id))
					matching.Add(item);
			}

			foreach(AvailableItem item in matching)
				items.Remove(item);
		}

		/// <summary>
		/// Chooses distinct destination systems for cargo or passenger offers from the candidates
		/// `getObjectiveSystems` returns for distance 2 around `galaxy`.
		/// </summary>
		private List<int> cargoSystems(Universe.Galaxy galaxy)
		{
			List<int> systems = new List<int>(12);
			List<int> candidates = new List<int>(12);
			int distance = 2;
			Universe.instance.getCurrentCluster().getObjectiveSystems(galaxy.index, galaxy.index, distance, ref candidates);

			int count = LocalRand.rand.Int(1f, 2f);
			// The rolled count is capped at one less than the number of candidates. With 3
			// candidates and a roll of 2, min(2, 2) gives 2 picks. With 1 candidate the count
			// becomes 0, and with none it becomes -1; in both cases the loop below adds nothing.
			count = Math.Min(count, candidates.Count - 1);
			for(; count > 0; count--)
			{
				// Each picked candidate is removed, so one call never returns the same system
				// twice. Two separate calls can still share systems.
				int pick = LocalRand.rand.Int(0f, candidates.Count - 1);
				systems.Add(candidates[pick]);
				candidates.RemoveAt(pick);
			}

			return systems;
		}

		/// <summary>
		/// Offers a System Saviour objective for each system linked to the current one that aliens
		/// or pirates occupy. Alien occupation yields an alien-saviour offer and pirate occupation
		/// a pirate one.
		/// </summary>
		private void addSystemSaviorObjective()
		{
			Universe.Galaxy current = Universe.instance.getCurrentSystemInCurrentCluster();
			List<int> links = Universe.instance.getCurrentCluster().getLinksFrom(current.index);

			foreach(int link in links)
			{
				Universe.Galaxy gal = Universe.instance.getCurrentCluster().Systems[link];
				if(gal.status == Types.EStatus.EOccupiedAlien || gal.status == Types.EStatus.EOccupiedPirate)
				{
					// This returns from the whole method, not just this iteration. Once a linked
					// occupied system reports `Originates`, no further linked systems are
					// considered, even ones not yet offered.
					if(PersistentData.instance.Originates(gal.index))
						return;

					AvailableInfiltrate saviour = null;
					if(gal.status == Types.EStatus.EOccupiedAlien)
					{
						saviour = new AvailableAlienSystemSaviour(gal.index);
						saviour.HelpMessage = Help.EType.EAlienSystemSaviourObjectiveHelp;
					}
					else
					{
						saviour = new AvailablePirateSystemSaviour(gal.index);
						saviour.HelpMessage = Help.EType.EPirateSystemSaviourObjectiveHelp;
					}

					saviour.DetailsMessage = Help.EType.ESystemSaviourObjectiveDetails;
					saviour.label = "System Saviour";
					saviour.icon = "ui/skull";
					saviour.description = "Take out the occupying forces at " + gal.name + ".";
					// Overrides the `Local = false` the `AvailableInfiltrate` constructor already
					// set. Non-local objectives are not cancelled automatically on the next system
					// init.
					saviour.Local = false;
					items.Add(saviour);
				}
			}
		}

		/// <summary>
		/// Returns true whenever the current system is at war, whether or not an infiltrate offer
		/// was added. `initForLocalSystem` uses that result to suppress saviour offers in war
		/// systems.
		/// </summary>
		private bool addStatusObjectives()
		{
			Universe.Galaxy current = Universe.instance.getCurrentSystemInCurrentCluster();
			if(current.status == Types.EStatus.EWar)
			{
				// `InfiltrationsCompleted` is set for the origin index by
				// `PurchasedInfiltrate.bountyCollected`, so each war-time origin pays out its
				// Hired Gun only once.
				if(!PersistentData.instance.InfiltrationsCompleted[current.index] && !PersistentData.instance.Originates(current.index))
				{
					AvailableInfiltrate infiltrate = new AvailableInfiltrate(current.statusGalaxy);
					infiltrate.HelpMessage = Help.EType.EInfiltrateObjectiveHelp;
					infiltrate.DetailsMessage = Help.EType.EInfiltrateObjectiveDetails;
					infiltrate.label = "Hired Gun";
					infiltrate.description = "Infiltrate " + Universe.instance.getSystemInCurrentCluster(current.statusGalaxy).name + " and create a casualty of war!";
					items.Add(infiltrate);
				}

				return true;
			}

			return false;
		}

		private bool alreadyHasEscortObjective()
		{
			foreach(PurchasedItem item in PersistentData.instance.Objectives)
			{
				if(item is PurchasedEscort)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Adds at most one escort offer, and only when no escort is already taken. The offer is
		/// skipped whenever `Float()` returns below 0.6.
		/// </summary>
		private void addEscortObjectives()
		{
			if(LocalRand.rand.Float() < 0.6f)
				return;

			if(alreadyHasEscortObjective())
				return;

			EscortTemplate template = new EscortTemplate();
			float roll = LocalRand.rand.Float();
			Types.EStatus status = Universe.instance.getCurrentSystemInCurrentCluster().status;

			// With aliens unlocked, a roll above 0.66 picks a pirate escort. Otherwise war or a
			// roll above 0.33 picks military, and anything else picks alien. For example, roll 0.2
			// in peacetime gives alien, and roll 0.2 at war gives military.
			if(Types.instance.isUnlocked(Types.EUnlock.eAliens))
			{
				if(roll > 0.66f)
				{
					template.startResponseType = CharacterResponses.EResponse.EEscortStartPirate;
					template.warpInResponseType = CharacterResponses.EResponse.EEscortWarpInPirate;
				}
				else if(status == Types.EStatus.EWar || roll > 0.33f)
				{
					template.startResponseType = CharacterResponses.EResponse.EEscortStartMilitary;
					template.warpInResponseType = CharacterResponses.EResponse.EEscortWarpInMilitary;
				}
				else
				{
					template.startResponseType = CharacterResponses.EResponse.EEscortStartAlien;
					template.warpInResponseType = CharacterResponses.EResponse.EEscortWarpInAlien;
				}
			}
			else
			{
				// Without aliens, a pirate-occupied system always gives a pirate escort.
				// Elsewhere, war or a roll above 0.5 gives military, and a lower roll gives
				// pirate.
				if(status != Types.EStatus.EOccupiedPirate && (status == Types.EStatus.EWar || roll > 0.5f))
				{
					template.startResponseType = CharacterResponses.EResponse.EEscortStartMilitary;
					template.warpInResponseType = CharacterResponses.EResponse.EEscortWarpInMilitary;
				}
				else
				{
					template.startResponseType = CharacterResponses.EResponse.EEscortStartPirate;
					template.warpInResponseType = CharacterResponses.EResponse.EEscortWarpInPirate;
				}
			}

			template.risk = PersistentData.instance.GetProgressionDependantLevel();
			template.riskString = Types.instance.getRiskString(template.risk);
			// Reward grows with progression risk: risk 0.5 gives (int)(3 + 10) = 13.
			template.reward = (int)(3f + 20f * template.risk);

			AvailableEscort escort = new AvailableEscort(template);
			escort.label = "Escort";
			escort.HelpMessage = Help.EType.EEscortObjectiveHelp;
			escort.DetailsMessage = Help.EType.EEscortObjectiveDetails;
			escort.description = "Escort ship until they warp";
			escort.icon = "ui/arrows";
			items.Add(escort);
		}

		private void addCargoObjectives()
		{
			Universe.Galaxy current = Universe.instance.getCurrentSystemInCurrentCluster();

			List<int> systems = cargoSystems(current);
			foreach(int system in systems)
			{
				AvailableCargo cargo = new AvailableCargo(system);
				cargo.label = "Cargo";
				cargo.description = "Take this cargo to " + Universe.instance.getSystemInCurrentCluster(system).name;
				items.Add(cargo);
			}

			systems = cargoSystems(current);
			foreach(int system in systems)
			{
				AvailablePassengers passengers = new AvailablePassengers(system);
				passengers.label = "Transport";
				passengers.description = "Transport " + passengers.template.type + " to " + Universe.instance.getSystemInCurrentCluster(system).name;
				items.Add(passengers);
			}
		}

		/// <summary>
		/// The order matters: old offers and expired objectives are cleared first, then the status
		/// or saviour offer, then the cargo and passenger offers, then a possible escort.
		/// </summary>
		public void initForLocalSystem(SpaceScene.EInitType initType)
		{
			clearPreviousItems(initType);

			// Saviour offers appear only when the current system is not at war.
			if(!addStatusObjectives())
				addSystemSaviorObjective();

			addCargoObjectives();
			addEscortObjectives();
		}

		/// <summary>
		/// Asks each taken objective to spawn its in-system objects. It stops at the first one that
		/// succeeds, so at most one objective spawns per call, and later objectives are not asked.
		/// </summary>
		public bool createObjectsForLocalSystem()
		{
			foreach(PurchasedItem item in PersistentData.instance.Objectives)
			{
				if(item.CreateObjects())
					return true;
			}

			return false;
		}

		/// <summary>
		/// Treats every taken escort as failed. Each escort gets its credibility penalty through
		/// `cancelItem`, which also detaches it from its escort module, and is then removed.
		/// Removal happens after the loop so `Objectives` is not modified while it is enumerated.
		/// </summary>
		public void CheckForFailedObjectives()
		{
			List<CancelObjectivesScene.CanceledObjective> citems = new List<CancelObjectivesScene.CanceledObjective>();
			List<PurchasedItem> failed = new List<PurchasedItem>(PersistentData.instance.Objectives.Count);

			foreach(PurchasedItem item in PersistentData.instance.Objectives)
			{
				if(item is PurchasedEscort)
				{
					CancelObjectivesScene.CanceledObjective citem = new CancelObjectivesScene.CanceledObjective();
					item.cancelItem(ref citem);
					citems.Add(citem);
					failed.Add(item);
				}
			}

			// Only stores the cancel scene in `cancelObjectivesScene`; nothing is shown until
			// `ShowCancelledObjectives` runs.
			if(citems.Count > 0)
				PurchasedItem.showCancelText(citems);

			foreach(PurchasedItem item in failed)
				PersistentData.instance.Objectives.Remove(item);

			failed.Clear();
			HUDTextScene.instance.updateObjectivePanels();
		}

		/// <summary>
		/// Shows the pending cancellation scene at most once. The reference is cleared so a second
		/// call does nothing.
		/// </summary>
		public void ShowCancelledObjectives()
		{
			if(cancelObjectivesScene != null)
			{
				MyFramework.Scene.AddScene(cancelObjectivesScene, Device.instance.GraphicsDevice);
				cancelObjectivesScene = null;
			}
		}

		/// <summary>
		/// Run on arrival at a system. Each taken objective whose `collectCargo` returns a non-null
		/// list is counted as finished, and its result lines go into a single delivery scene.
		/// Expired passenger jobs also return a list, an error line, so they are reported and
		/// removed the same way.
		/// </summary>
		public void CheckForCompletedCargo()
		{
			Universe.Galaxy current = Universe.instance.getCurrentSystemInCurrentCluster();
			string text = "Objectives completed!\n";
			bool completed = false;
			ObjectivesDeliveredScene scene = new ObjectivesDeliveredScene(text);
			List<PurchasedItem> done = new List<PurchasedItem>(PersistentData.instance.Objectives.Count);

			foreach(PurchasedItem item in PersistentData.instance.Objectives)
			{
				List<ObjectiveResults> results = item.collectCargo(current.index);
				if(results != null)
				{
					foreach(ObjectiveResults result in results)
						scene.Objectives.Add(result);

					completed = true;
					done.Add(item);
				}
			}

			// With nothing finished, `StoryScene.execute` receives null instead of an empty
			// delivery scene.
			if(!completed)
				scene = null;

			StoryScene.execute(scene);
			removeDoneObjectives(done);
		}

		/// <summary>
		/// Cancels or ages the taken objectives when a system is entered, then empties the offers.
		/// </summary>
		private void clearPreviousItems(SpaceScene.EInitType initType)
		{
			List<CancelObjectivesScene.CanceledObjective> citems = new List<CancelObjectivesScene.CanceledObjective>();
			List<PurchasedItem> removed = new List<PurchasedItem>(PersistentData.instance.Objectives.Count);

			foreach(PurchasedItem item in PersistentData.instance.Objectives)
			{
				// Local objectives are cancelled, with their penalty, on every init, including a
				// saved-game load.
				if(item.Local)
				{
					CancelObjectivesScene.CanceledObjective citem = new CancelObjectivesScene.CanceledObjective();
					item.cancelItem(ref citem);
					citems.Add(citem);
					removed.Add(item);
				}
				else if(initType != SpaceScene.EInitType.ESavedGame)
				{
					// Non-local objectives are checked and aged only on inits other than
					// `ESavedGame`, so a load neither expires them nor uses up a jump.
					CancelObjectivesScene.CanceledObjective citem = new CancelObjectivesScene.CanceledObjective();
					if(item.checkLifetime(ref citem))
					{
						citems.Add(citem);
						removed.Add(item);
					}
					else if(item.Lifetime > 0)
					{
						// Lifetime 0 means untimed, and such objectives are never decremented. A
						// timed objective counts down and skips 0 by jumping to -1, which
						// `collectCargo` treats as expired. Passengers start at 3: over three
						// entries they go 3 → 2 → 1 → -1.
						item.Lifetime -= 1;
						if(item.Lifetime == 0)
							item.Lifetime = -1;
					}
				}
			}

			if(citems.Count > 0)
				PurchasedItem.showCancelText(citems);

			foreach(PurchasedItem item in removed)
				PersistentData.instance.Objectives.Remove(item);

			// The flush comes after the removal loop because
			// `PurchasedAlienSystemSaviour.checkLifetime` queues a collect-ship objective during
			// that loop.
			if(itemsToAdd.Count > 0)
			{
				foreach(PurchasedItem item in itemsToAdd)
					PersistentData.instance.Objectives.Add(item);
				itemsToAdd.Clear();
			}

			removed.Clear();
			// Offers never carry over; `initForLocalSystem` rebuilds them right after this.
			items.Clear();
		}

		/// <summary>
		/// Shared removal step. The HUD objective panels are refreshed only when something was
		/// actually removed.
		/// </summary>
		private void removeDoneObjectives(List<PurchasedItem> toRemove)
		{
			if(toRemove.Count > 0)
			{
				foreach(PurchasedItem item in toRemove)
					PersistentData.instance.Objectives.Remove(item);

				HUDTextScene.instance.updateObjectivePanels();
			}
		}
		
		/// <summary>
		/// Shared base for offers and taken objectives. It adds a jump countdown (`Lifetime`) and
		/// the `Local` flag used by `clearPreviousItems`.
		/// </summary>
		[Serializable]
		[XmlRoot(Namespace = "urn:LocalObjectives")]
		[XmlType(Namespace = "urn:LocalObjectives")]
		public class Item : GenericDockItem
		{
			/// <summary>
			/// 0 means untimed, a positive value is the number of remaining entries, and -1 means
			/// expired. See `clearPreviousItems` for how the value changes.
			/// </summary>
			private int lifetime;
			public int Lifetime
			{
				get { return lifetime; }
				set { lifetime = value; }
			}

			public virtual float Risk
			{
				get { return 0.0f; }
			}
			
			/// <summary>
			/// Defaults to true, so an objective is cancelled on the next system init unless a
			/// subclass or constructor clears the flag.
			/// </summary>
			bool local = true;
			public bool Local
			{
				get { return local; }
				set { local = value; }
			}
			
			/// <summary>
			/// The base item converts to nothing. `AvailableItem` supplies the real conversion.
			/// </summary>
			public virtual PurchasedItem convertToPurchasedItem()
			{
				return null;
			}

			public virtual AvailableItem convertToAvailableItem()
			{
				return null;
			}			
		}

		/// <summary>
		/// The `XmlInclude` list tells `XmlSerializer` which derived types may appear where a
		/// `PurchasedItem` is expected. A new purchased subtype that can be saved needs an entry
		/// here as well.
		/// </summary>
		[Serializable]
		[XmlRoot(Namespace = "urn:LocalObjectives")]
		[XmlType(Namespace = "urn:LocalObjectives")]
		[XmlInclude(typeof (PurchasedInfiltrate))]
		[XmlInclude(typeof (PurchasedBounty))]
		[XmlInclude(typeof (PurchasedCargo))]
		[XmlInclude(typeof (PurchasedEscort))]
		[XmlInclude(typeof (PurchasedPassengers))]
		[XmlInclude(typeof (PurchasedAlienSystemSaviour))]
		[XmlInclude(typeof (PurchasedPirateSystemSaviour))]
		[XmlInclude(typeof (PurchasedCollectShip))]
		[XmlInclude(typeof (PurchasedCollectShipIncomplete))]
		public class PurchasedItem : Item
		{			
			/// <summary>
			/// Purchased objectives may be sold by default but are not `sellable`. Subclasses
			/// narrow `allowedToSell` to a particular system.
			/// </summary>
			public override bool allowedToSell()
			{
				return true;
			}

			public override bool sellable()
			{
				return false;
			}
			
			public virtual bool collectBounty(int id, int source)
			{
				return false;
			}

			public virtual bool isBountyTarget(int id)
			{
				return false;
			}

			public virtual List<ObjectiveResults> collectCargo(int system)
			{
				return null;
			}

			public virtual void cancelItem(ref CancelObjectivesScene.CanceledObjective item)
			{
			}

			public virtual bool checkLifetime(ref CancelObjectivesScene.CanceledObjective citem)
			{
				return false;
			}

			public virtual bool CreateObjects()
			{
				return false;
			}

			public virtual void Activate(ModuleObject owner)
			{
			}			
			
			/// <summary>
			/// Shared penalty step: it writes both loss lines into the cancel record and subtracts
			/// the credibility. The first argument is the combat loss and the second the trader
			/// loss; callers pass their values in their own order.
			/// </summary>
			protected void cancelItem(int combat, int trader, ref CancelObjectivesScene.CanceledObjective item)
			{
				item.data1 = "Combat Cred lost: " + combat.ToString();
				item.data2 = "Trader Cred lost: " + trader.ToString();
				
				PersistentData.instance.CombatCredibility -= combat;
				PersistentData.instance.TraderCredibility -= trader;
			}

			/// <summary>
			/// Builds one cancellation scene for the whole list and parks it on the singleton. The
			/// header text is fixed; the per-objective lines travel in `list`.
			/// </summary>
			public static void showCancelText(List<CancelObjectivesScene.CanceledObjective> list)
			{				
				string text = "Objectives Cancelled!\n";
				 
				text += "You lose the trust of your peers!";
				instance.cancelObjectivesScene = new CancelObjectivesScene(text, list);
				HUDTextScene.instance.updateObjectivePanels();
			}
						
			/// <summary>
			/// Player-initiated cancellation of a single objective. It removes the objective,
			/// applies its penalty, and parks a one-entry cancel scene.
			/// </summary>
			public override void cancel()
			{
				base.cancel();
				PersistentData.instance.Objectives.Remove(this);
				
				List<CancelObjectivesScene.CanceledObjective> citems = new List<CancelObjectivesScene.CanceledObjective>(1);
				CancelObjectivesScene.CanceledObjective citem = new CancelObjectivesScene.CanceledObjective();
				cancelItem(ref citem);
				citems.Add(citem);

				showCancelText(citems);
			}

			public virtual int GetTarget()
			{
				return -1;
			}
			
			public virtual Microsoft.Xna.Framework.Color TabColor
			{
				get { return PersistentData.instance.UIColor; }
			}
			
			public virtual bool originates(int index)
			{
				return false;
			}

		}
		
		/// <summary>
		/// Dock offer with credibility requirements. Buying it spends those requirements and moves
		/// a converted copy into `Objectives`.
		/// </summary>
		public class AvailableItem : Item
		{
			public int traderCredibilityRequired;
			public int combatCredibilityRequired;

			/// <summary>
			/// Blocked until the first-warp hint is done, while any disguise is active (a saviour
			/// objective is in progress), or while trader or combat credibility falls short.
			/// </summary>
			public override bool canPurchase()
			{
				if(!PersistentData.instance.DoneHint(PersistentData.EHint.EFirstWarp))
					return false;
				
				if(PersistentData.instance.Disguise != PersistentData.EDisguise.ENone)
					return false;
				
				if(PersistentData.instance.TraderCredibility < traderCredibilityRequired)
					return false;
				
				if(PersistentData.instance.CombatCredibility < combatCredibilityRequired)
					return false;
				
				return base.canPurchase();
			}
			
			/// <summary>
			/// Checks the same conditions in a different order, so when several fail, the disguise
			/// message wins and the locked message comes last.
			/// </summary>
			public override string FailureText
			{
				get 
				{
					if(PersistentData.instance.Disguise != PersistentData.EDisguise.ENone)
						return "You cannot get more objectives until you complete the System Saviour objective then collect your ship.";
					
					if(PersistentData.instance.TraderCredibility < traderCredibilityRequired)					
						return "Not enough Trader Cred to obtain this Objective.\n\nCalneVo Hint:\nPurchase and sell Goods to improve your trader rating, and convince them you'll get the job done!";					
					
					if(PersistentData.instance.CombatCredibility < combatCredibilityRequired)
						return "Not enough Combat Cred to purchase this equipment.\n\nCalneVo Hint:\nDefeating adversaries in space shoot-outs will improve your combat rating!";
					
					if(!PersistentData.instance.DoneHint(PersistentData.EHint.EFirstWarp))
						return "This feature is locked.";
					
					return base.FailureText;
				}
			}

			public override bool purchasable()
			{
				return true;
			}

			public override void purchase()
			{
				PurchasedItem newItem = convertToPurchasedItem();
				PersistentData.instance.Objectives.Add(newItem);
				// The required credibility amounts are passed on to `Pay` along with a zero first
				// argument.
				PersistentData.instance.Pay(0, traderCredibilityRequired, combatCredibilityRequired);
				
				// Removing the offer from the singleton stops it from being bought twice in the
				// same system.
				instance.Items.Remove(this);
				HUDTextScene.instance.updateObjectivePanels();
				
				base.purchase();
			}

			public virtual Microsoft.Xna.Framework.Color ButtonColor
			{
				get { return Microsoft.Xna.Framework.Color.White; }
			}

			public virtual bool matches(int id)
			{
				return false;
			}

			protected virtual PurchasedItem createPurchasedItem()
			{
				return new PurchasedItem();
			}

			/// <summary>
			/// Template method: the subclass factory builds the right purchased type and fills its
			/// template, `copy` brings over the shared dock fields, and `Lifetime` is copied
			/// explicitly, which is how passengers keep their 3-jump limit.
			/// </summary>
			public override PurchasedItem convertToPurchasedItem()
			{
				PurchasedItem ret = createPurchasedItem();
				ret.copy(this);
				ret.Lifetime = Lifetime;
				return ret;
			}
			
			public override void GetDetails(List<GenericDockItem.Detail> details)
			{
				addTraderCredDetail(details, traderCredibilityRequired);
				addCombatCredDetail(details, combatCredibilityRequired);
			}
			
			public override string AdditionalText
			{
				get { return "item:"; }
			}
		}

		/// <summary>
		/// Cargo delivery offer. Its reward and requirements scale with progression risk, and it
		/// uses one cargo hold slot.
		/// </summary>
		public class AvailableCargo : AvailableItem
		{
			public CargoTemplate template;
			public AvailableCargo(int dest)
			{
				float risk = PersistentData.instance.GetProgressionDependantLevel();
				Local = false;				
				icon = "ui/crate";
				HelpMessage = Help.EType.ECargoObjectiveHelp;
				DetailsMessage = Help.EType.ECargoObjectiveDetails;

				// Risk 0.5 gives a reward of (int)(15 + 10) = 25.
				int rew = (int)(15f + 20f * risk);				

				// With risk 0.5 and zero additions, trader cred is (int)17.5 = 17 and combat cred
				// is (int)16.5 = 16. The additions raise both requirements further.
				traderCredibilityRequired = (int)(10f + 15f * risk + PersistentData.instance.TraderCredAddition);
				combatCredibilityRequired = (int)(10f + 13f * risk + PersistentData.instance.CombatCredAddition);

				template = new CargoTemplate();
				template.risk = Types.instance.getRiskString(risk);
				template.riskValue = risk;
				template.reward = rew.ToString();
				template.rewardValue = rew;
				template.destination = Universe.instance.getSystemInCurrentCluster(dest).name;
				template.destinationIndex = dest;
				template.holdType = Types.EHoldType.ECargo;
			}

			protected override PurchasedItem createPurchasedItem()
			{
				PurchasedCargo ret = new PurchasedCargo();
				ret.Local = Local;
				ret.template = template;
				return ret;
			}

			public override Microsoft.Xna.Framework.Color ButtonColor
			{
				get { return Microsoft.Xna.Framework.Color.Blue; }
			}
			
			/// <summary>
			/// Payment and conversion happen first, and the hold slot is then claimed.
			/// `canPurchase` has already checked that the hold can take it.
			/// </summary>
			public override void purchase()
			{
				base.purchase();
				PersistentData.instance.Hold.Store(template.holdType);
			}

			public override bool canPurchase()
			{
				if(!PersistentData.instance.Hold.CanContain(template.holdType))
					return false;
				
				return base.canPurchase();
			}
			
			public override string FailureText
			{
				get 
				{
					if(!PersistentData.instance.Hold.CanContain(template.holdType))
						return "Cargo hold too small to carry this cargo.\n\nCalneVo Hint:\nEither free up some space by selling existing Goods, take Cargo to its correct destination, cancel Cargo objectives, or increasing the size of your hold by purchasing them from the Equipment section.";
					
					return base.FailureText;
				}
			}
			public override void GetDetails(List<GenericDockItem.Detail> details)
			{
				base.GetDetails(details);
				addHoldSpaceDetail(details, template.holdType);
			}

			public override CargoTemplate GetCargoTemplate()
			{
				return template;
			}
		}

		/// <summary>
		/// Taken cargo job. It is settled in `collectCargo` on arrival at its destination and
		/// releases its hold slot when sold or cancelled.
		/// </summary>
		[Serializable]
		public class PurchasedCargo : PurchasedItem
		{
			public CargoTemplate template;

			public PurchasedCargo()
			{
				DetailsMessage = Help.EType.ECargoObjectiveDetails;
			}			
			
			public override string AdditionalText
			{
				get { return "Cargo:\n  " + template.destination; }
			}

			public override float Risk
			{
				get { return template.riskValue;}
			}
			
			/// <summary>
			/// Combat cred paid on delivery: risk 0.5 gives 25.
			/// </summary>
			private int getExperience()
			{
				return (int)(template.riskValue * 50);
			}
			
			public override void sell()
			{
				base.sell();
				PersistentData.instance.Hold.Release(template.holdType);
			}



			public override List<ObjectiveResults> collectCargo(int system)
			{
				// Only timed jobs reach -1 (see `clearPreviousItems`). The slot is freed and an
				// error line returned, so the caller removes the job without paying.
				if(Lifetime < 0)
				{
					sell();
					List<ObjectiveResults> lcs = new List<ObjectiveResults>(1);
					ObjectiveResults lc = new ObjectiveResults();
					lc.error = template.type + " not transported in time, they're not paying!";
					lcs.Add(lc);
					return lcs;
				}
				
				// A delivery pays `rewardValue` in money plus `getExperience()` in combat cred. A
				// non-null list tells `CheckForCompletedCargo` to remove the job.
				if(system == template.destinationIndex)
				{
					sell();					
					int experience = getExperience();
					
					List<ObjectiveResults> lcs = new List<ObjectiveResults>(1);
					ObjectiveResults lc = new ObjectiveResults();
					lc.obj = getCargoType();
					lc.res = "  Cash: " + template.reward;
					lc.res += ", Combat Cred: " + experience;
					
					PersistentData.instance.Money += template.rewardValue;
					PersistentData.instance.CombatCredibility += experience;					
					
					lcs.Add(lc);
					return lcs;
				}
				
				return null;
			}
			
			public override CargoTemplate GetCargoTemplate()
			{
				return template;
			}

			protected virtual string getCargoType()
			{
				return "Cargo";
			}

			/// <summary>
			/// Penalty scales with risk. With riskValue 0.5, r = 20 and `tcred` = 10.
			/// </summary>
			public override void cancelItem(ref CancelObjectivesScene.CanceledObjective citem)
			{
				int r  = (int)(template.riskValue * 40);
				int tcred = r / 2;
				int ccred = r;
				
				citem.name += getCargoType();
				
				// The arguments go into the helper's combat and trader slots in that order, so
				// here combat cred drops by 10 and trader cred by 20 in the example above.
				cancelItem(tcred, ccred, ref citem);
			}
			
			public override void cancel()
			{
				base.cancel();
				PersistentData.instance.Hold.Release(template.holdType);
			}

			public override Microsoft.Xna.Framework.Color TabColor
			{
				get { return Microsoft.Xna.Framework.Color.Lerp(PersistentData.instance.UIColor, Microsoft.Xna.Framework.Color.Blue, 0.5f); }
			}

		}

		/// <summary>
		/// Passenger transport offer. It reuses the cargo setup from the base constructor and then
		/// overwrites its reward, requirements, passenger type and hold type.
		/// </summary>
		public class AvailablePassengers : AvailableCargo
		{

			public AvailablePassengers(int dest)
				: base(dest)
			{
				icon = "ui/man";
				HelpMessage = Help.EType.ETransportObjectiveHelp;
				DetailsMessage = Help.EType.ETransportObjectiveDetails;
				
				// Timed job: three system entries before it expires (see `clearPreviousItems`).
				Lifetime = 3;

				string type = string.Empty;
				
				float vhigh = Types.instance.getRiskValue(Types.ERisk.EVeryDangerous);
				float high = Types.instance.getRiskValue(Types.ERisk.EDangerous);
				float medium = Types.instance.getRiskValue(Types.ERisk.EMedium);
				// Comparisons are strict, so a risk exactly equal to a threshold falls into the
				// lower band.
				if(template.riskValue > vhigh)
					type = getRandomPassengerType(Types.instance.VeryHighRiskPassengers);
				else if(template.riskValue > high)
					type = getRandomPassengerType(Types.instance.HighRiskPassengers);
				else if(template.riskValue > medium)
					type = getRandomPassengerType(Types.instance.MediumRiskPassengers);
				else
					type = getRandomPassengerType(Types.instance.LowRiskPassengers);
				
				
				
				// Risk 0.5 gives a reward of (int)57.5 = 57. Trader cred becomes (int)11 = 11 and
				// combat cred 15, both before additions.
				int rew = (int)(15f + (85f * template.riskValue));

				traderCredibilityRequired = (int)(5f + 12f * template.riskValue + PersistentData.instance.TraderCredAddition);
				combatCredibilityRequired = (int)(10f + 10f * template.riskValue + PersistentData.instance.CombatCredAddition);

				template.type = type;
				template.rewardValue = rew;
				template.reward = rew.ToString();
				template.destinationIndex = dest;
				template.holdType = Types.EHoldType.EPassengers;
			}
			
			/// <summary>
			/// Picks a random entry between the first and last index of `list`; `list` must be
			/// non-empty.
			/// </summary>
			private string getRandomPassengerType(string[] list)
			{
				int rand = LocalRand.rand.Int(0f, list.Length - 1);
				return list[rand];
			}

			public override Microsoft.Xna.Framework.Color ButtonColor
			{
				get { return Microsoft.Xna.Framework.Color.Green; }
			}			
			
			protected override PurchasedItem createPurchasedItem()
			{
				PurchasedPassengers ret = new PurchasedPassengers();
				ret.Local = Local;
				ret.template = template;
				return ret;
			}
			
			public override string FailureText
			{
				get 
				{
					int slots = PersistentData.instance.Hold.AvailableSlots(Types.EHoldType.EPassengers);

					// Having no passenger slots at all is reported before a merely full hold.
					if(slots == 0)					
						return "Must convert a cargo hold before carrying passengers.\n\nCalneVo Hint:\nTo carry passengers you must remodel a cargo hold so that it allows folk to travel in comfort. This can be done by purchasing the relevant furnishings from the Equipment section.";					
					
					if(!PersistentData.instance.Hold.CanContain(Types.EHoldType.EPassengers))
						return "Cargo hold too small to carry these passengers.\n\nCalneVo Hint:\nYour cargo hold may be increased by purchasing more from the Equipment section!";					
						
						
					return base.FailureText;
				}
			}

			public override void GetDetails(List<GenericDockItem.Detail> details)
			{
				base.GetDetails(details);
				
				int slots = PersistentData.instance.Hold.AvailableSlots(Types.EHoldType.EPassengers);
				
				// Adds a detail for the hold-conversion tech whose icon state shows whether any
				// passenger slot is available.
				GenericDockItem.Detail d = new  GenericDockItem.Detail();
				d.name = PersistentData.instance.TechTree.getName(TechTree.ETech.EConvertHold);
				d.SetIcon(slots > 0);
				details.Add(d);				
			}
		}

		/// <summary>
		/// Taken passenger job. Delivery and expiry are inherited from `PurchasedCargo`; it differs
		/// in wording and colour.
		/// </summary>
		[Serializable]
		public class PurchasedPassengers : PurchasedCargo
		{
			public PurchasedPassengers()
			{
				DetailsMessage = Help.EType.ETransportObjectiveDetails;
			}
			
			public override string AdditionalText
			{
				get 
				{ 
					// Shows jumps left: Lifetime 3 gives "(2) :)", 1 gives "(0) :|", and the
					// expired value -1 gives rem -2 and " :(".
					int rem = Lifetime - 1;
					
					string timing = null;
					if (rem < 0)
						timing = " :(";
					else
					{
						timing = " (" + rem + ") ";
						if (rem >= 1)
							timing += ":)";
						else
							timing += ":|";				
					}
					
					return "Transport:\n  " + template.destination + timing; 
				}
			}
			
			protected override string getCargoType()
			{
				return "Transport";
			}

			public static Microsoft.Xna.Framework.Color TheColor
			{
				get { return Microsoft.Xna.Framework.Color.Lerp(PersistentData.instance.UIColor, Microsoft.Xna.Framework.Color.Green, 0.5f); }
			}

			public override Microsoft.Xna.Framework.Color TabColor
			{
				get { return TheColor; }
			}
		}

		/// <summary>
		/// Hired Gun offer, and the base of both saviour offers. It records the system it was
		/// bought in as `origin` and builds the target's bounty for system `dest`.
		/// </summary>
		public class AvailableInfiltrate : AvailableItem
		{
			protected InfiltrationTemplate template;
			public int origin = -1;

			public AvailableInfiltrate(int dest)
			{
				Local = false;
				icon = "ui/skull";
				
				// `origin` is the system offering the job, and the objective can be sold only back
				// there.
				origin = Universe.instance.getCurrentSystemInCurrentCluster().index;
				Universe.Galaxy gal = Universe.instance.CurrentSystems[dest];
				float risk = PersistentData.instance.GetProgressionDependantLevel();

				// In clusters 3 and 5, a war-time origin can force risk to 1. That happens when
				// the origin is in `SpecialItems.Available`, or when `dest` is not in it and the
				// origin index is lower than `dest`.
				if(PersistentData.instance.CurrentCluster == 3 || PersistentData.instance.CurrentCluster == 5)
					if(Universe.instance.CurrentSystems[origin].status == Types.EStatus.EWar)
						if(PersistentData.instance.SpecialItems.Available.Contains(origin) || (!PersistentData.instance.SpecialItems.Available.Contains(dest) && origin < dest))
							risk = 1;

				BountyTemplate bountyTemplate = new BountyTemplate();
				// Exactly 1.0 selects a capital-ship target, which also triggers the loaned weapon
				// in `purchase` and `Activate`. With risk 1, the bounty is (int)(20 + 30) = 50.
				if(risk == 1.0f)
				{
					bountyTemplate.bounty = (int)(20f + (risk * 30f));
					bountyTemplate.name = "C-" + LocalRand.rand.Int(100f, 200f);
					bountyTemplate.template = ShipTemplate.GetCapitalTemplate();
					bountyTemplate.rating = risk;				
					bountyTemplate.ratingString = Types.instance.getRiskString(risk);
					bountyTemplate.status = Types.instance.getMilitaryRank(risk);
				}
				else
				{
					bountyTemplate.bounty = (int)(20f + (risk * 30f));
					
					bountyTemplate.name = "GF-" + LocalRand.rand.Int(100f, 200f);
					bountyTemplate.template = ShipTemplate.GetMilitaryTemplate(gal.government);
					bountyTemplate.rating = risk;				
					bountyTemplate.ratingString = Types.instance.getRiskString(risk);
					bountyTemplate.status = Types.instance.getMilitaryRank(risk);
				}

				template = new InfiltrationTemplate();
				template.bountyTemplate = bountyTemplate;
				template.destination = gal.name;
				template.destinationValue = dest;
			}

			public override InfiltrationTemplate GetInfiltrationTemplate()
			{
				return template;
			}

			protected override PurchasedItem createPurchasedItem()
			{
				PurchasedInfiltrate ret = new PurchasedInfiltrate();
				ret.Local = Local;
				ret.template = template;
				ret.origin = origin;
				return ret;
			}

			public override void purchase()
			{
				base.purchase();
				
				// The check uses the bounty rating, so a saviour whose progression rating is
				// exactly 1.0 shows this message too.
				if(template.bountyTemplate.rating == 1.0f)
				{
					string text = "Extra Equipment!\n";
					text += "To take out this monstrous target, we will loan you an experimental ion cannon which will tear the pride of their fleet apart!";
					
					MyFramework.Scene.AddScene(new MessageBoxScene(text), Device.instance.GraphicsDevice);
				}
			}
			
			public override Microsoft.Xna.Framework.Color ButtonColor
			{
				get { return Microsoft.Xna.Framework.Color.Red; }
			}
		}

		/// <summary>
		/// Taken Hired Gun. The target ship is spawned at the destination, killing it pays out, and
		/// straying elsewhere cancels the objective.
		/// </summary>
		[Serializable]
		public class PurchasedInfiltrate : PurchasedItem
		{
			public InfiltrationTemplate template;

			public int origin = -1;
			
			/// <summary>
			/// Id of the spawned target. It stays -1 until `CreateObjects` runs in the destination
			/// system, and `checkLifetime` uses it to tell whether the destination has been
			/// visited.
			/// </summary>
			public int target = -1;
			
			public override string AdditionalText
			{
				get { return "Hired Gun:\n  " + template.destination; }
			}

			/// <summary>
			/// Pays the bounty and 5 + 5 × rating combat cred (rating 1 gives 10), and shows the
			/// reward scene. It also marks the origin so `addStatusObjectives` does not offer
			/// another Hired Gun there.
			/// </summary>
			protected virtual void bountyCollected()
			{
				int ccred = (int)(5f + (5f * template.bountyTemplate.rating));
				
				PersistentData.instance.Money += template.bountyTemplate.bounty;
				PersistentData.instance.CombatCredibility += ccred;
				

				string explText = "Hired Gun Complete!\n";
				explText += "Congratulations! You have taken out the Hired Gun target! The good people of " + Universe.instance.CurrentSystems[origin].name + " thank you for the assassination of their enemy!";
				
				MyFramework.Scene.AddScene(new HiredGunRewardScene(explText, template.bountyTemplate.bounty, ccred), Device.instance.GraphicsDevice);
				PersistentData.instance.InfiltrationsCompleted[origin] = true;
			}

			/// <summary>
			/// Completes only when the destroyed ship is the spawned target. Who made the kill does
			/// not matter.
			/// </summary>
			public override bool collectBounty(int owner, int source)
			{
				if(owner == target)
				{
					bountyCollected();
					StoryScene.hiredGun = true;
					return true;
				}
				
				return false;
			}

			public override bool allowedToSell()
			{				
				//sold if origin is where we are:
				Universe.Galaxy current = Universe.instance.getCurrentSystemInCurrentCluster();
				if(current.index != origin)
					return false;
				
				return base.allowedToSell();
			}
			
			public override bool isBountyTarget(int id)
			{				
				return target == id;
			}

			public override InfiltrationTemplate GetInfiltrationTemplate()
			{
				return template;
			}
			
			public override bool originates(int index)
			{
				return (origin == index);
			}

			/// <summary>
			/// Only capital-ship targets, rated exactly 1.0, fit the player ship with a
			/// gather-targets module and a user-fired anti-capital weapon.
			/// </summary>
			public override void Activate(ModuleObject owner)
			{
				base.Activate(owner);
				if(template.bountyTemplate.rating == 1.0f)
				{
					MainShip.instance.addGatherTargetsModule(owner);
					Weapon w = new AntiCapitalWeapon(owner, MainShip.instance.GatherTargetsModule);
					UserInputWeaponModule usr = new UserInputWeaponModule(owner);
					usr.Weapon = w;
					usr.Offset = new Microsoft.Xna.Framework.Vector3(0, -0.2f, 0);
				}
			}
			
			/// <summary>
			/// Runs in every system through `createObjectsForLocalSystem`, but spawns the target
			/// only when the current system is the destination.
			/// </summary>
			public override bool CreateObjects()
			{
				Universe.Galaxy current = Universe.instance.getCurrentSystemInCurrentCluster();
				if(current.index == template.destinationValue)
				{
					ModuleObject infiltration = ObjectFactory.instance.CreateInfiltrationTarget(template.bountyTemplate.rating);
					target = infiltration.Id;
					return true;
				}
				
				return false;
			}
			
			/// <summary>
			/// Outside the destination, the objective survives only at its origin before the target
			/// has spawned. For example, bought at A for B: entering C cancels it, and returning to
			/// A after B has spawned the target also cancels it.
			/// </summary>
			public override bool checkLifetime(ref CancelObjectivesScene.CanceledObjective citem)
			{
				int current = Universe.instance.getCurrentSystemInCurrentCluster().index;
				if(current != template.destinationValue)
				{
					if(current != origin || target >= 0)
					{
						cancelItem(ref citem);
						return true;
					}
				}
				
				return false;
			}

			protected virtual string getType()
			{
				return "Hired Gun";
			}
			
			/// <summary>
			/// Cancelling costs the full bounty in combat cred and half of it in trader cred, so a
			/// bounty of 50 costs 50 and 25.
			/// </summary>
			public override void cancelItem(ref CancelObjectivesScene.CanceledObjective citem)
			{
				int bounty = template.bountyTemplate.bounty;
				int ccred = bounty;
				int tcred = bounty / 2;

				citem.name = getType();
				
				cancelItem(ccred, tcred, ref citem);
			}

			public override Microsoft.Xna.Framework.Color TabColor
			{
				get { return Microsoft.Xna.Framework.Color.Lerp(PersistentData.instance.UIColor, Microsoft.Xna.Framework.Color.Red, 0.5f); }
			}
		}
		
		/// <summary>
		/// Alien System Saviour offer. After the base constructor it swaps in a mother-ship target
		/// whose bounty is rated by progression percentage instead of risk.
		/// </summary>
		public class AvailableAlienSystemSaviour : AvailableInfiltrate
		{

			public AvailableAlienSystemSaviour(int dest)
				: base(dest)
			{
				// Rating 0.4 gives a bounty of (int)(40 + 12) = 52.
				BountyTemplate bountyTemplate = new BountyTemplate();
				bountyTemplate.rating = PersistentData.instance.GetProgressionPercentage();
				bountyTemplate.bounty = (int)(40f + (bountyTemplate.rating * 30f));
				
				bountyTemplate.name = "Unknown";
				bountyTemplate.ratingString = "Unknown";
				
				bountyTemplate.status = "Unknown";

				
				bountyTemplate.template = ShipTemplate.GetAlienMotherShipTemplate();
				template.bountyTemplate = bountyTemplate;
				template.useBasicEffect = false;
			}

			/// <summary>
			/// Buying puts the player in alien disguise, which blocks further offers (see
			/// `canPurchase`) until a collect-ship objective clears it.
			/// </summary>
			public override void purchase()
			{
				base.purchase();
				PersistentData.instance.Disguise = PersistentData.EDisguise.EAlien;
			}

			protected override PurchasedItem createPurchasedItem()
			{
				// The system where it was bought becomes `shipLocation`, where the player must
				// later restore the ship.
				PurchasedAlienSystemSaviour ret = new PurchasedAlienSystemSaviour(Universe.instance.getCurrentSystemInCurrentCluster().index);
				ret.template = template;
				ret.Local = Local;
				ret.origin = origin;
				return ret;
			}
		}

		/// <summary>
		/// Taken alien saviour. Killing the mother ship frees the destination and queues a paid
		/// collect-ship objective. Being cancelled by travel queues an unpaid one instead.
		/// </summary>
		[Serializable]
		public class PurchasedAlienSystemSaviour : PurchasedInfiltrate
		{
			/// <summary>
			/// System where the player's own ship was left. Selling and restoring the ship happen
			/// only there.
			/// </summary>
			public int shipLocation  = -1;
			public PurchasedAlienSystemSaviour()
			{}
			
			public PurchasedAlienSystemSaviour(int location)
			{
				shipLocation = location;
			}
				
			public override string AdditionalText
			{
				get { return getType() + ":\n  " + template.destination; }
			}
			public override bool originates(int index)
			{
				return (index == template.destinationValue);
			}
			
			protected override string getType()
			{
				return "Alien System Saviour";
			}

			/// <summary>
			/// Manual cancel also drops the disguise. Cancellation through `checkLifetime` does
			/// not; there the queued collect-ship objective clears it on pickup.
			/// </summary>
			public override void cancel()
			{
				base.cancel();
				PersistentData.instance.Disguise = PersistentData.EDisguise.ENone;
			}
			
			public override bool allowedToSell()
			{
				//sold if shipLocation is where we are:
				Universe.Galaxy current = Universe.instance.getCurrentSystemInCurrentCluster();
				if(current.index != shipLocation)
					return false;
				
				return base.allowedToSell();
			}
			
			/// <summary>
			/// Queues rather than adds, because both callers run inside a loop over `Objectives`.
			/// The complete variant pays the bounty plus 25 + 25 × rating combat cred (rating 0.4
			/// gives 35); the incomplete variant pays nothing.
			/// </summary>
			private void createCollectShipObjective(bool complete)
			{
				CollectShipTemplate newTemplate = new CollectShipTemplate();
				newTemplate.destinationValue = shipLocation;
				newTemplate.destination = Universe.instance.CurrentSystems[shipLocation].name;
				newTemplate.cashReward = template.bountyTemplate.bounty;
				newTemplate.combatCredReward = (int)(25f + (template.bountyTemplate.rating * 25f));

				PurchasedCollectShip purch = null;
				if(complete)
					purch = new PurchasedCollectShip();
				else 
					purch = new PurchasedCollectShipIncomplete();
				
				purch.description = "Restore ship at " + Universe.instance.CurrentSystems[shipLocation].name;
				purch.template = newTemplate;
				purch.DetailsMessage = Help.EType.ECollectShipObjectiveDetails;
				
				LocalObjectives.itemsToAdd.Add(purch);	
			}
			
			/// <summary>
			/// Pays nothing directly, unlike the base; the reward comes with the collect-ship
			/// objective.
			/// </summary>
			protected override void bountyCollected()
			{
				HUDTextScene.instance.addInfoText("New objective: Restore ship!",  4.0f, PersistentData.instance.UIColor);
				
				Universe.Galaxy current = Universe.instance.getCurrentSystemInCurrentCluster();
				// The kill happens in the destination system, so it is the current system whose
				// status becomes peace. The completion flag is stored under `shipLocation`.
				current.status = Types.EStatus.EPeace;
				PersistentData.instance.SystemSaviorCompleted[shipLocation] = true;
				
				createCollectShipObjective(true);
			}
			
			/// <summary>
			/// Same cancel rules as a Hired Gun, plus an unpaid collect-ship objective so the
			/// disguise can still be dropped.
			/// </summary>
			public override bool checkLifetime(ref CancelObjectivesScene.CanceledObjective citem)
			{
				if(base.checkLifetime(ref citem))
				{
					createCollectShipObjective(false);
					return true;
				}

				return false;
			}
			
			/// <summary>
			/// Spawns the alien mother ship at a fixed position in the destination system and
			/// records its id as the target.
			/// </summary>
			public override bool CreateObjects()
			{
				Universe.Galaxy current = Universe.instance.getCurrentSystemInCurrentCluster();
				if(template.destinationValue == current.index)
				{
					ModuleObject infiltration = ObjectFactory.instance.CreateAlienMotherShip(Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(0, 100, 50)));
					target = infiltration.Id;
					return true;
				}
				
				return false;
			}
		}

		/// <summary>
		/// Pirate System Saviour offer. It is set up like the alien one, with a pirate ship target,
		/// a lower base bounty and pirate disguise.
		/// </summary>
		public class AvailablePirateSystemSaviour : AvailableInfiltrate
		{

			public AvailablePirateSystemSaviour(int dest)
				: base(dest)
			{
				BountyTemplate bountyTemplate = new BountyTemplate();
				bountyTemplate.rating = PersistentData.instance.GetProgressionPercentage();
				// Rating 0.4 gives a bounty of (int)(20 + 12) = 32.
				bountyTemplate.bounty = (int)(20f + (bountyTemplate.rating * 30f));
				
				bountyTemplate.name = "Unknown";
				bountyTemplate.ratingString = "Unknown";
				
				bountyTemplate.status = "Unknown";

				
				bountyTemplate.template = ShipTemplate.GetPirateTemplate();
				template.bountyTemplate = bountyTemplate;
			}

			public override void purchase()
			{
				base.purchase();
				PersistentData.instance.Disguise = PersistentData.EDisguise.EPirate;
			}

			protected override PurchasedItem createPurchasedItem()
			{
				PurchasedPirateSystemSaviour ret = new PurchasedPirateSystemSaviour(Universe.instance.getCurrentSystemInCurrentCluster().index);
				ret.template = template;
				ret.Local = Local;
				ret.origin = origin;
				return ret;
			}
		}

		/// <summary>
		/// Taken pirate saviour. It inherits the reward, collect-ship and cancel flow from the
		/// alien saviour and changes the name and the spawned target.
		/// </summary>
		[Serializable]
		public class PurchasedPirateSystemSaviour : PurchasedAlienSystemSaviour
		{
			public PurchasedPirateSystemSaviour()
			{}
			
			public PurchasedPirateSystemSaviour(int location) : base(location)
			{}
			
			protected override string getType()
			{
				return "Pirate System Saviour";
			}


			public override bool allowedToSell()
			{
				//sold if shipLocation is where we are:
				Universe.Galaxy current = Universe.instance.getCurrentSystemInCurrentCluster();
				if(current.index != shipLocation)
					return false;
				
				return base.allowedToSell();
			}

			public override void cancel()
			{
				base.cancel();
				PersistentData.instance.Disguise = PersistentData.EDisguise.ENone;
			}

			/// <summary>
			/// In the destination system, the target is a spawned ship formation, and its returned
			/// object's id becomes the target to kill.
			/// </summary>
			public override bool CreateObjects()
			{
				Universe.Galaxy current = Universe.instance.getCurrentSystemInCurrentCluster();
				if(template.destinationValue == current.index)
				{
					ModuleObject infiltration = ObjectFactory.instance.CreateShipFormation(new Microsoft.Xna.Framework.Vector3(0, 100, 50), 2, 0, true, true);
					target = infiltration.Id;
					return true;
				}
				
				return false;
			}
		}

		/// <summary>
		/// Follow-up objective that restores the player's ship at `template.destinationValue`. It
		/// pays the saviour reward and clears the disguise.
		/// </summary>
		[Serializable]
		public class PurchasedCollectShip : PurchasedItem
		{
			public CollectShipTemplate template;
			
			public PurchasedCollectShip()
			{
				// Non-local, and the base `checkLifetime` never cancels it, so it stays until
				// collected.
				Local = false;
			}

			public override bool allowedToSell()
			{
				return false;
			}

			public override bool Is(GenericDockItem.EDockItemType type)
			{
				return type == EDockItemType.ECollectShip;
			}

			/// <summary>
			/// Settled on arrival at the ship's system through `CheckForCompletedCargo`: two result
			/// lines, the cash and combat cred from the template, and the disguise cleared.
			/// </summary>
			public override System.Collections.Generic.List<ObjectiveResults> collectCargo(int system)
			{
				if(system == template.destinationValue)
				{
					sell();

					List<ObjectiveResults> lcs = new List<ObjectiveResults>(1);
					ObjectiveResults lc = new ObjectiveResults();
					lc.obj = "System Savior: ";
					lc.res += "Cash:" + template.cashReward;
					lc.res += ", Combat cred:" + template.combatCredReward;
					lcs.Add(lc);
					
					lc = new ObjectiveResults();
					lc.obj = "Ship restored.";
					lcs.Add(lc);
					
					PersistentData.instance.Money += template.cashReward;
					PersistentData.instance.CombatCredibility += template.combatCredReward;
					
					PersistentData.instance.Disguise = PersistentData.EDisguise.ENone;
					
					return lcs;
				}
				
				return null;
			}
			
			public override string AdditionalText
			{
				get { return "Restore ship\n " + template.destination; }
			}
			
			public override CollectShipTemplate GetCollectShipTemplate()
			{
				return template;
			}

		}
		
		/// <summary>
		/// Unpaid variant queued after a cancelled saviour. Collecting it only drops the disguise.
		/// </summary>
		[Serializable]
		public class PurchasedCollectShipIncomplete : PurchasedCollectShip
		{
			public override System.Collections.Generic.List<ObjectiveResults> collectCargo(int system)
			{
				if(system == template.destinationValue)
				{
					sell();
					
					List<ObjectiveResults> lcs = new List<ObjectiveResults>(1);
					ObjectiveResults lc = new ObjectiveResults();
					lc.obj = "Ship collected.";
					
					PersistentData.instance.Disguise = PersistentData.EDisguise.ENone;
					
					lcs.Add(lc);
					return lcs;
				}
				
				return null;
			}
		}

		/// <summary>
		/// Escort offer. It needs only combat cred, and its warp-out time scales with risk.
		/// </summary>
		public class AvailableEscort : AvailableItem
		{
			private EscortTemplate template;
			private float escortTimeout;

			public AvailableEscort(EscortTemplate escortTemplate)
			{
				template = escortTemplate;
				// Risk 0.5 gives a 150 timeout, which is handed to the escort module when the
				// escort is activated.
				escortTimeout = 100f + (100f * template.risk);
				
				combatCredibilityRequired = (int)(10f + 10f * template.risk + PersistentData.instance.CombatCredAddition);
			}

			protected override PurchasedItem createPurchasedItem()
			{
				PurchasedEscort ret = new PurchasedEscort();
				ret.escortTimeout = escortTimeout;
				ret.template = template;
				return ret;
			}

			public override EscortTemplate GetEscortTemplate()
			{
				return template;
			}

			public override Microsoft.Xna.Framework.Color ButtonColor
			{
				get { return Microsoft.Xna.Framework.Color.Yellow; }
			}
		}

		/// <summary>
		/// Taken escort. `Activate` spawns the ship to guard; `sell` pays when it warps out, and
		/// `Lost` cancels when it dies.
		/// </summary>
		[Serializable]
		public class PurchasedEscort : PurchasedItem
		{
			public EscortTemplate template;
			/// <summary>
			/// Set only in `Activate`. `cancelItem` detaches it from this objective, and
			/// `AdditionalText` reads its countdown.
			/// </summary>
			private EscortModule escortModule;
			public float escortTimeout;
			public int escortTarget = -1;
			
			/// <summary>
			/// The cargo ship is placed in front of and relative to `owner`, marked yellow on
			/// radar, and given warp, escort and death modules that point back to this objective.
			/// </summary>
			public override void Activate(MyFramework.ModuleObject owner)
			{
				Microsoft.Xna.Framework.Matrix world = owner.World;
				world.Translation += Microsoft.Xna.Framework.Vector3.Transform(new Microsoft.Xna.Framework.Vector3(0, 2, -2), world);

				ObjectFactory.RandomShipInfo info = new ObjectFactory.RandomShipInfo();
				info.world = world;
				info.radarColor = Microsoft.Xna.Framework.Color.Yellow;
				
				info.escort = true;
				ModuleObject cargo = ObjectFactory.instance.CreateCargoShip(info);
				escortTarget = cargo.Id;
				
				WarpMeshModule warp = new WarpMeshModule(cargo, null);				
				escortModule = new EscortModule(cargo, this, escortTimeout, warp);				
				
				// `lastMadeObject` is assumed to be the cargo ship created just above, so no other
				// object may be created between these lines.
				EscortDeathModule deathMod = new EscortDeathModule(cargo, this);
				ObjectFactory.lastMadeObject.hull.DeathModules.Add(deathMod);
				
				HUDTextScene.instance.addAlertText("Thanks for the escort!", 4.0f, 2, HUDTextScene.EAlertType.EEscortNormal);
				HUDTextScene.instance.addAlertText(template.startResponseType, 4, 2, HUDTextScene.EAlertType.EEscortNormal);
			}
			
			public override int GetTarget()
			{
				return escortTarget;
			}

			public override bool Is(EDockItemType type)
			{
				return type == EDockItemType.EEscortObjective;
			}
			
			/// <summary>
			/// Pays the reward, combat cred of 5 + 10 × risk (risk 0.5 gives 10), and one trader
			/// token, then removes itself from `Objectives`.
			/// </summary>
			public override void sell()
			{
				base.sell();
				
				int ccred = (int)(5f + (10f * template.risk));

				string message = "Escort Objective\nYour Consort has successfully warped to their destination!";
				MyFramework.Scene.AddScene(new EscortCompleteScene(message, template.reward, ccred, 1), Device.instance.GraphicsDevice);
				PersistentData.instance.Money += template.reward;
				PersistentData.instance.CombatCredibility += ccred;
				PersistentData.instance.TraderTokens += 1;

				PersistentData.instance.Objectives.Remove(this);
				HUDTextScene.instance.updateObjectivePanels();
			}

			/// <summary>
			/// Losing the ship goes through `PurchasedItem.cancel`, which removes the objective,
			/// applies the penalty and queues the cancel scene.
			/// </summary>
			public void Lost()
			{
				cancel();
			}

			/// <summary>
			/// Detaching the module first keeps it from reporting back to a cancelled objective.
			/// Risk 0.5 gives r = 15, so combat cred drops by 15 and trader cred by 7.
			/// </summary>
			public override void cancelItem(ref CancelObjectivesScene.CanceledObjective citem)
			{		
				if(escortModule != null)
					escortModule.Item = null;
				
				int r  = (int)(template.risk * 30);
				int tcred = r/2;
				int ccred = r;
				
				citem.name = "Escort";

				cancelItem(ccred, tcred, ref citem);
			}

			public override string AdditionalText
			{
				get 
				{ 
					// Truncates the countdown to one decimal: 12.37 gives 123 and then 12.3.
					int c = (int)(escortModule.Timeout * 10);
					float v = c / 10.0f;
					return "Escort\n" + "  Warps in " + v; 
				}
			}

			public override EscortTemplate GetEscortTemplate()
			{
				return template;
			}

			public override Microsoft.Xna.Framework.Color TabColor
			{
				get { return Microsoft.Xna.Framework.Color.Lerp(PersistentData.instance.UIColor, Microsoft.Xna.Framework.Color.Yellow, 0.5f); }
			}
		}

		/// <summary>
		/// Bounty offer for a specific ship id. Local, so it is cancelled on the next system init;
		/// `checkBounty` withdraws it when that ship dies.
		/// </summary>
		public class AvailableBounty : AvailableItem
		{
			public int id = -1;
			public BountyTemplate bountyTemplate;

			public AvailableBounty(int target, BountyTemplate template)
			{
				id = target;
				Local = true;
				DetailsMessage = Help.EType.EBountyObjectiveDetails;
				HelpMessage = Help.EType.EBountyObjectiveHelp;
				bountyTemplate = template;
			}

			protected override PurchasedItem createPurchasedItem()
			{
				PurchasedBounty ret = new PurchasedBounty();
				ret.id = id;
				ret.Local = Local;
				ret.bountyTemplate = bountyTemplate;
				return ret;
			}

			public override Microsoft.Xna.Framework.Color ButtonColor
			{
				get { return Microsoft.Xna.Framework.Color.Red; }
			}
			
			public override bool matches(int target)
			{
				return target == id;
			}
			
			public override BountyTemplate GetBountyTemplate()
			{
				return bountyTemplate;
			}
			
			public override int GetID()
			{
				return id;
			}
			
			public override bool Is(EDockItemType type)
			{
				return type == EDockItemType.EBounty;
			}



		}

		/// <summary>
		/// Taken bounty on ship `id`. It ends when that ship dies, and pays only if the player made
		/// the kill.
		/// </summary>
		[Serializable]
		public class PurchasedBounty : PurchasedItem
		{
			public int id = -1;
			public BountyTemplate bountyTemplate;

			public override bool collectBounty(int owner, int source)
			{
				if(owner == id)
				{
					// A kill by anyone else still returns true, so the bounty is removed without
					// pay.
					if(source == MainShip.instance.Id)
					{
						PersistentData.instance.Money += bountyTemplate.bounty;
						HUDTextScene.instance.addMessage(bountyTemplate.bounty.ToString() + " Bounty collected!", null, 2.0f);					
					}
					else					
						HUDTextScene.instance.addInfoText("Bounty lost!", 4.0f, PersistentData.instance.UIColor);					

					return true;
				}

				return false;
			}

			public override bool isBountyTarget(int target)
			{
				return target == id;
			}

			public override int GetID()
			{
				return id;
			}

			public override string AdditionalText
			{
				get { return "Bounty:\n  " + bountyTemplate.name; }
			}

			/// <summary>
			/// Same cost as a Hired Gun: the full bounty in combat cred and half of it in trader
			/// cred.
			/// </summary>
			public override void cancelItem(ref CancelObjectivesScene.CanceledObjective citem)
			{
				int bounty = bountyTemplate.bounty;
				int ccred = bounty;
				int tcred = bounty / 2;
				
				citem.name += "Bounty";
				
				cancelItem(ccred, tcred, ref citem);
			}

			public override BountyTemplate GetBountyTemplate()
			{
				return bountyTemplate;
			}

			public override Microsoft.Xna.Framework.Color TabColor
			{
				get { return Microsoft.Xna.Framework.Color.Lerp(PersistentData.instance.UIColor, Microsoft.Xna.Framework.Color.Red, 0.5f); }
			}
		}
	}
}
