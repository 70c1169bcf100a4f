using MyFramework;

namespace SpaceShooter
{
    // Replenish Fuel equipment: gathers deep space particulates and radiation to slowly refill the thruster fuel
    class ReplenishFuelModule : ProcessModule
    {
        // fuel gained per second (burning uses 0.75 per second)
        public const float ReplenishRate = 0.25f;

        public ReplenishFuelModule(MainShip ship) : base(ship)
        {
        }

        public override void Process(float time)
        {
            base.Process(time);

            PersistentData.instance.Fuel += time * ReplenishRate;
        }
    }
}
