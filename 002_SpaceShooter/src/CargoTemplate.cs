
/*
 * Plain data for a cargo job, defaulting to zero, empty strings, index -1 and EHoldType.ENone.
 */
namespace SpaceShooter
{
    public class CargoTemplate
    {
        public int rewardValue = 0;
        public string risk = string.Empty;
        public float riskValue = 0;
        public string reward = string.Empty;
        public string destination = string.Empty;
        public int destinationIndex = -1;
        public Types.EHoldType holdType = Types.EHoldType.ENone;
        public string type = string.Empty;
    }
}
