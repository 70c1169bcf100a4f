/*
 * Damages the player ship. On top of the base hull logic, it plays hit sounds and shakes the
 * camera. It spreads the health actually lost over persistent per-location health values, chosen
 * by the direction of the hit. Damage taken while docked is ignored. After each hit the hull's
 * health is copied to persistent data, and reaching zero starts the exit-game transition.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
	class MainShipHullModule : HullModule
	{
		/// <summary>
		/// A toggle that alternates overflow from the back between the centre-right and centre-left
		/// sections.
		/// </summary>
		int random = 0;
		public MainShipHullModule( ModuleObject obj) : base(obj, PersistentData.MaxHealth ) {}

		public override void doShieldFX( int amount )
		{
			base.doShieldFX( amount );
			if( amount > 0 )
			{
                Audio.SoundInfo si = new Audio.SoundInfo();
                si.volume = Rand.instance.Float(0.25f, 0.75f);
                si.pitch = Rand.instance.Float(-0.5f, 0.5f);
				Audio.instance.Play("hit02", si);
                if (Rand.instance.Float() < 0.75f)
                {
                    si = new Audio.SoundInfo();
                    si.volume = Rand.instance.Float(0.5f, 1.0f);
                    si.pitch = Rand.instance.Float(-0.5f, 0.5f);
                    Audio.instance.Play("elec", si);
                }
			}
		}
		public override void doDamageFX( int amount, Vector3 pos, Vector3 dir )
		{
			base.doDamageFX( amount, pos, dir );
			CameraShake.instance.AddGlobalShake( 0.5f, 75.0f, 0.005f );
			if( amount > 0 )
			{
                Audio.SoundInfo si = new Audio.SoundInfo();
                si.volume = Rand.instance.Float(0.25f, 0.75f);
                si.pitch = Rand.instance.Float(-0.5f, 0.5f);
				Audio.instance.Play("hit01", si);
			}
		}

		public float Percent()
		{
			return (float)Health / MaxHealth;
		}


		/// <summary>
		/// Takes the amount from one section, and any excess empties that section and spills
		/// inward. Sides and front corners spill to their centre side, the back alternates between
		/// the centre sides, and the centre sides spill to the centre. Anything else goes to the
		/// first section with health left among indices 0 to 7. For example, 30 damage on a left
		/// section holding 10 leaves it at 0 and sends 20 to centre left.
		/// </summary>
		private void applyDamage( int amount, PersistentData.EShipLocation location )
		{
			if( PersistentData.instance.Healths[ ( int )location ] >= amount )
			{
				PersistentData.instance.Healths[ ( int )location ] -= amount;
				return;
			}
			else
			{
				amount -= PersistentData.instance.Healths[ ( int )location ];
				PersistentData.instance.Healths[ ( int )location ] = 0;
				switch( location )
				{
					case PersistentData.EShipLocation.ELeft:
					case PersistentData.EShipLocation.EFrontLeft:
						applyDamage( amount, PersistentData.EShipLocation.ECentreLeft ); return;
					case PersistentData.EShipLocation.ERight:
					case PersistentData.EShipLocation.EFrontRight:
						applyDamage( amount, PersistentData.EShipLocation.ECentreRight ); return;
					case PersistentData.EShipLocation.EBack:
						if( random == 0 )
						{
							applyDamage( amount, PersistentData.EShipLocation.ECentreRight );
							random = 1;
						}
						else if( random == 1 )
						{
							applyDamage( amount, PersistentData.EShipLocation.ECentreLeft );
							random = 0;
						}
						return;
					case PersistentData.EShipLocation.ECentreLeft:
					case PersistentData.EShipLocation.ECentreRight:
						applyDamage( amount, PersistentData.EShipLocation.ECentre ); return;
					default:
						for( int i = 0; i < 8; i++ )
						{
							if( PersistentData.instance.Healths[ i ] > 0 )
							{
								applyDamage( amount, ( PersistentData.EShipLocation )i );
								return;
							}
						}
						// When every section is empty, the remaining amount is dropped.
						break;

				}
			}
		}
		private void UpdateHealths( int amount, EDamageType type, Vector3 dir )
		{
			if( type == EDamageType.EWeapon )
			{
				// Weapon directions are flipped before the dot products, while collision
				// directions are used as given.
				dir *= -1;
			}
			float forwardDot = Vector3.Dot( owner.World.Forward, dir );
			float rightDot = Vector3.Dot( owner.World.Right, dir );

			// 0.7 is roughly cos 45 degrees. Hits within about 45 degrees of forward land on a
			// front corner, hits within 45 degrees of the rear land on the back, and the rest land
			// on a side.
			if( forwardDot > 0.7f  )
			{
				if( rightDot > 0.0f )
				{
					applyDamage( amount, PersistentData.EShipLocation.EFrontRight );
				}
				else
				{
					applyDamage( amount, PersistentData.EShipLocation.EFrontLeft );
				}
			}
			else if( forwardDot < -0.7f )
			{
				applyDamage( amount, PersistentData.EShipLocation.EBack );
			}
			else if( rightDot > 0.0f )
			{
				applyDamage( amount, PersistentData.EShipLocation.ERight );
			}
			else
			{
				applyDamage( amount, PersistentData.EShipLocation.ELeft );
			}
			
			if( SpaceShipHUDScene.instance != null )
			{
				SpaceShipHUDScene.instance.Dirty = true;
			}
		}
		public override void DoDamage( int amount, EDamageType type, Vector3 pos, Vector3 dir, int source)
		{
			if( DockedScene.instance == null )
			{
				int oldHealth = health;
				base.DoDamage( amount, type, pos, dir, source );
				// Passes on only the health actually lost after the shield and subtraction, not
				// the raw amount.
				if( oldHealth != health )
				{
					int a2 = oldHealth - health;
					UpdateHealths( a2, type, dir );
				}
				if( oldHealth > 0 && health <= 0 )
				{
                    MyFramework.Scene.AddScene(new ExitGameTransition(), Device.instance.GraphicsDevice);
				}
				if( SpaceShipHUDScene.instance != null )
				{
					SpaceShipHUDScene.instance.Hit = true;
				}
				PersistentData.instance.Health = health;
			}
		}
	}
}
