/*
 * A hull with one hit point. Damage that brings its health to zero or below plays the mine
 * explosion and flags the owner for removal.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
	class MineHullModule : HullModule
	{
		public MineHullModule( ModuleObject obj ) : base( obj, 1 ) { Health = 1; }
		public override void DoDamage( int amount, EDamageType type, Vector3 pos, Vector3 dir, int source )
		{
			base.DoDamage( amount, type, pos, dir, source );
			if( Health <= 0 )
			{
				Explosions.instance.MineDeath( owner );
				owner.Remove = true;
			}
		}
	}
}
