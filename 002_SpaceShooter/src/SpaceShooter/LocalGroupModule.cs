/*
 * Lets ships in a local group call for help when the main ship attacks them. Init registers the
 * owner with the group and Deinit removes it. In Process, a fresh attack aimed at the main ship
 * starts a random 4 to 10 second timer and an alert. If the ship still has a target when the timer
 * expires, broadCast asks up to three other members within range to respond. Subclasses decide
 * through willHelp and supply the help and no-help replies.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
	class LocalGroupModule : ProcessModule
	{
		/// <summary>
		/// Set by subclass constructors before Init and Deinit use it.
		/// </summary>
		protected LocalGroup					group;
		protected StateMachineModule			stateMachine;
		public LocalGroupModule( ModuleObject obj, StateMachineModule module ) : base( obj )
		{
			stateMachine = module;
		}
		public override void Init()
		{
			base.Init();
			group.addObject( owner.Id, stateMachine, this );
		}
		public override void Deinit()
		{
			group.removeObject( owner.Id );
			base.Deinit();
		}
		protected virtual bool willHelp( bool activeBounty, int otherId )
		{
			return false;
		}
		protected virtual CharacterResponses.EResponse	HelpAnswer	{ get { return CharacterResponses.EResponse.EMax; } }
		protected virtual CharacterResponses.EResponse	NoHelpAnswer	{ get { return CharacterResponses.EResponse.EMax; } }
		/// <summary>
		/// A helper that already has a target only gets the attacker as its secondary target. An
		/// idle helper takes the attacker as its target and enters the "attacked" state.
		/// </summary>
		private void targetAttacker( LocalGroup.GroupItem item )
		{
			done = true;
			if( item.stateMachine.Data.target >= 0 )
			{
				item.stateMachine.Data.secondaryTarget = stateMachine.Data.target;
			}
			else
			{
				item.stateMachine.Data.flag = true;
				item.stateMachine.Data.target = stateMachine.Data.target;
				item.stateMachine.setState( "attacked" );
			}
		}
		private bool receiveBroadCast( LocalGroup.GroupItem item, ModuleObject obj, int index )
		{
			bool activeBounty = false;
			// A bounty counts only when some purchased objective targets the owner and has no
			// infiltration template.
			foreach( LocalObjectives.PurchasedItem objective in PersistentData.instance.Objectives )
			{
				if( objective.isBountyTarget( owner.Id ) && objective.GetInfiltrationTemplate() == null )
				{
					activeBounty = true;
					break;
				}
			}
			// Busy members are skipped and don't count toward the three responders.
			if( item.stateMachine.Data.target >= 0 )
			{
				return false;
			}
			if( willHelp( activeBounty, obj.Id ) )
			{
				HUDTextScene.instance.addAlertText( item.groupModule.HelpAnswer, 4.0f, index, HUDTextScene.EAlertType.EAlarm );
				targetAttacker( item );
			}
			else
			{
				HUDTextScene.instance.addAlertText( item.groupModule.NoHelpAnswer, 4.0f, index, HUDTextScene.EAlertType.ENormal );
			}
			return true;
		}
		private void broadCast()
		{
			done = true;
			int n = 0;
			// The value is compared against DistanceSquared, so this is a range of 200 units.
			float dist = 10000 * 4;
			foreach( LocalGroup.GroupItem item in group.Group )
			{
				int id = item.id;
				if( id != owner.Id )
				{
					ModuleObject obj = ModuleObject.GetObject( id );
					if( obj != null )
					{
						float d = Vector3.DistanceSquared( obj.World.Translation, owner.World.Translation );
						if( d <= dist )
						{
							// n is the responder index passed to the alert, and it caps the
							// replies at three.
							if( receiveBroadCast( item, obj, n ) )
							{
								n++;
								if( n >= 3 )
								{
									break;
								}
							}
						}
					}
				}
			}
		}
		private float timer;
		private bool done;
		public override void Process( float time )
		{
			base.Process( time );
			// done is set once a broadcast runs, so each module calls for help at most once.
			if( done )
				return;
			if( timer > 0 )
			{
				// If the ship stops targeting anything before the timer runs out, the call is
				// dropped and a later source can start it again.
				if( stateMachine.Data.target < 0 )
				{
					timer = 0;
					return;
				}
				timer -= time;
				if( timer <= 0 )
				{
					broadCast();
					timer = 0;
				}
			}
			else if( stateMachine.Data.source >= 0 )
			{
				int source = stateMachine.Data.source;
				// Consuming the source stops the same hit from being handled twice.
				stateMachine.Data.source = -1;
				if( SystemObjectiveScene.IsObjective( source ) )
				{
					return;
				}
				if( stateMachine.Data.target == MainShip.instance.Id )
				{
					timer = Rand.instance.Float( 4.0f, 10.0f );
					HUDTextScene.instance.addInfoText( "Emergency broadcast detected", 4.0f, 0.75f, "ui32", PersistentData.instance.UIColor );
				}
			}
		}
	}
	class MilitaryLocalGroupModule : LocalGroupModule
	{
		public MilitaryLocalGroupModule( ModuleObject	obj, StateMachineModule module ) : base( obj, module )
		{
			group = MilitaryLocalGroup.instance;
		}
		protected override bool willHelp( bool activeBounty, int otherId )
		{
			// Members who are at war with the calling ship never help; otherwise they help only
			// when there is no active bounty on the caller.
			if( SpaceScene.spaceScene.WarData != null && SpaceScene.spaceScene.WarData.IsEnemy( owner.Id, otherId ) )
			{
				return false;
			}
			return activeBounty == false;
		}
		protected override CharacterResponses.EResponse	HelpAnswer	{ get { return CharacterResponses.EResponse.EMilitaryHelp; } }
		protected override CharacterResponses.EResponse	NoHelpAnswer	{ get { return CharacterResponses.EResponse.EMilitaryNoHelp; } }
	}
	class PrivateLocalGroupModule : MilitaryLocalGroupModule
	{
		public PrivateLocalGroupModule( ModuleObject obj, StateMachineModule module ) : base( obj, module )
		{
		}
		protected override CharacterResponses.EResponse	HelpAnswer	{ get { return CharacterResponses.EResponse.ERandomHelp; } }
		protected override CharacterResponses.EResponse	NoHelpAnswer	{ get { return CharacterResponses.EResponse.ERandomNoHelp; } }
	}
	class PirateLocalGroupModule : MilitaryLocalGroupModule
	{
		public PirateLocalGroupModule( ModuleObject obj, StateMachineModule module ) : base( obj, module )
		{
		}
		protected override bool willHelp ( bool activeBounty, int otherId )
		{
			// Pirates help only when the caller has an active bounty.
			return activeBounty == true;
		}
		protected override CharacterResponses.EResponse	NoHelpAnswer	{ get { return CharacterResponses.EResponse.EPirateNoHelp; } }
		protected override CharacterResponses.EResponse	HelpAnswer	{ get { return CharacterResponses.EResponse.EPirateHelp; } }
	}
}
