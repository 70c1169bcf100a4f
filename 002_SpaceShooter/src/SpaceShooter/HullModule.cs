/*
 * Tracks hit points for a module object and routes damage to it. Weapon damage first passes
 * through an attached shield, and an overridable step subtracts what is left. Crossing from
 * positive to non-positive health fires the registered death modules and credits kill experience
 * when the main ship dealt the blow. MotherShipHullModule adds launcher activation, reports health
 * to the objective scene and triggers the mother-ship death explosion.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
	class HullModule : Module
	{
		protected ShieldModule shieldModule;
		public ShieldModule Shield { set { shieldModule = value; } }
		/// <summary>
		/// Starts at zero because the constructor only sets maxHealth, so subclasses or callers set
		/// Health themselves.
		/// </summary>
		protected int health;
		public int Health
		{ 
			get { return health; } 
			set { health = value; } 
		}
		private int maxHealth;
		public int MaxHealth { get { return maxHealth; } }
		private int experience;
		public int Experience { set { experience = value; } }
		protected List< DeathModule > deathModules = new List< DeathModule >(1);
		public List< DeathModule > DeathModules { get { return deathModules; } }
		public HullModule( ModuleObject obj, int max ) : base( obj )
		{
			maxHealth = max;
		}

		public virtual void doDamageFX( int amount, Vector3 pos, Vector3 dir )
		{
		}

		public virtual void doShieldFX( int amount )
		{
		}
		private void doDeathModules( int source )
		{
			if( deathModules.Count > 0 )
			{
				foreach( DeathModule m in deathModules )
				{
					m.Dead( source );
				}
				// Clearing the list means death handlers run once even if damage keeps arriving.
				deathModules.Clear();
			}
		}
		protected virtual int SubtractDamage(int amount, EDamageType type)
		{
			health -= amount;
			return amount;
		}
		public virtual void DoDamage(int amount, EDamageType type, Vector3 pos, Vector3 dir, int source)
		{
			int shieldAmount;
			if( shieldModule != null && type == EDamageType.EWeapon )
			{
				shieldAmount = amount;
				amount = shieldModule.Damage( amount );
				if( shieldAmount != amount )
				{
					doShieldFX( shieldAmount - amount );
				}
			}

			int oldHealth = health;
			amount = SubtractDamage( amount, type );
			// Death is detected only on the crossing from above zero, so hits on an already dead
			// hull don't trigger it again.
			if( oldHealth > 0 && health <= 0 )
			{
				doDeathModules( source );
				if( source == MainShip.instance.Id && experience > 0 )
				{
					CombatResultsScene.AddCombatResult( experience );
				}
			}
			doDamageFX( amount, pos, dir );
		}

		public enum EDamageType
		{
			ECollision,
			EWeapon,
			EAntiCapitalWeapon
		}
	}

	class MotherShipHullModule : HullModule
	{
		private ShipLauncher	shipLauncher;
		public MotherShipHullModule( ModuleObject obj, int max, ShipLauncher launcher ) : base( obj, max )
		{
			shipLauncher = launcher;
			shipLauncher.Active = false;
		}
		public override void DoDamage(int amount, EDamageType type, Vector3 pos, Vector3 dir, int source)
		{
			// Any damage, including collisions, turns on the launcher that the constructor
			// disabled.
			shipLauncher.Active = true;
			int oldHealth = Health;
			base.DoDamage( amount, type, pos, dir, source );
			SystemObjectiveScene.instance.Health = ( float )Health / MaxHealth;
			if (oldHealth > 0 && Health <= 0)
			{
				owner.Remove = true;

				StoryScene.alienSavior = true;
				// activeScene points at this module's scene only for the duration of the explosion
				// call.
				Scene.activeScene = scene;
				Explosions.instance.AlienMotherShipDeath(owner);
				Scene.activeScene = null;
			}
		}
	}
}
