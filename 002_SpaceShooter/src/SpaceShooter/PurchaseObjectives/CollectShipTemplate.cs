/*
 * Plain data for a collect-ship objective: combat credit and cash rewards plus a destination name
 * and value, defaulting to zero rewards, an empty destination and a value of -1.
 */
namespace SpaceShooter
{
    public class CollectShipTemplate
    {
        public int combatCredReward = 0;
        public int cashReward = 0;

        public string destination = string.Empty;
        public int destinationValue = -1;

        public CollectShipTemplate()
        {
        }
    }
}
