
/*
 * Holds the settings of one kind of goods; by default it has an empty name and objective text,
 * zero cost and combat credit, is legal cargo, and has -1 for both indexes.
 */
namespace SpaceShooter
{
    public class GoodsTemplate
    {
        public string name = string.Empty;
        public Types.EPlanetType type;
        public int cost = 0;
        public bool legal = true;
        public Types.EHoldType holdType = Types.EHoldType.ECargo;
        public int combatCred = 0;
        public int objectiveIndex = -1;
        public string objectiveText = string.Empty;
        public int dragonIndex = -1;
    }
}
