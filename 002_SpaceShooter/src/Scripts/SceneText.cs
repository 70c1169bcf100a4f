/*
 * Declares an empty SceneText class with no fields, methods or behavior.
 */
namespace SpaceShooter
{
    class SceneText
    {
    }
}
