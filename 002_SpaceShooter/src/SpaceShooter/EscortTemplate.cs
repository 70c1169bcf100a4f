/*
 * Holds an escort job's start and warp-in responses, its risk value and display text, and its
 * reward.
 */
namespace SpaceShooter
{
    public class EscortTemplate
    {
        public EscortTemplate() {}

        public CharacterResponses.EResponse startResponseType;
        public CharacterResponses.EResponse warpInResponseType;
        public float risk;
        public string riskString = string.Empty;
        public int reward;
    }
}
