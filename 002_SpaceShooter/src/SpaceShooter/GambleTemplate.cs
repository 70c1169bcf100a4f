/*
 * Plain data holder for a gamble's single difficulty value; no range is enforced.
 */
namespace SpaceShooter
{
    public class GambleTemplate
    {
        public float difficulty;
    }
}
