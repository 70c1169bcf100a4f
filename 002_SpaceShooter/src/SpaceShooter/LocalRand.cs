/*
 * Provides one shared static LocalRand instance built by the base Rand constructor.
 */
namespace SpaceShooter
{
	class LocalRand : MyFramework.Rand
	{
		public static LocalRand		rand = new LocalRand();
		public LocalRand() : base() {}
	}
}
