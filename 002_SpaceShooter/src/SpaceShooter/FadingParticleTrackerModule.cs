/*
 * Tracks a particle as its base class does and, after an optional delay, pulses the particle's
 * colour between two colours. It sets both the start and end colour to a lerp driven by the
 * absolute value of sin(angle), where angle grows by speed each second.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static SpaceShooter.Particles;
using MyFramework;

namespace SpaceShooter
{
	class FadingParticleTrackerModule : ParticleTrackerModule
	{
		public FadingParticleTrackerModule( ModuleObject obj, Vector3 off, ParticleSystem system) : 
			base( obj, off, system ) {}

		public FadingParticleTrackerModule( ModuleObject obj, Vector3 off, Particle partic ) : base( obj, off, partic ) {}

		private float angle;
		private float speed;
		private float initalDelay;
		private Color fade1 = Color.White;
		private Color fade2 = Color.White;
		public void SetInfo( Color c1, Color c2, float spd, float delay )
		{
			fade1 = c1; fade2 = c2;
			speed = spd;
			initalDelay = delay;
		}
		public override void Process( float time )
		{
			base.Process( time );
			if( particle != null )
			{
				if( initalDelay > 0.0f )
				{
					initalDelay -= time;
					return;
				}
				angle += speed * time; 
				// For example, a speed of pi/2 moves l from 0 to 1 and back to 0 every two
				// seconds.
				float l = ( float )Math.Abs( Math.Sin( angle ) );
				particle.startColor = particle.endColor = Color.Lerp( fade1, fade2, l );
			}
		}
	}
}
