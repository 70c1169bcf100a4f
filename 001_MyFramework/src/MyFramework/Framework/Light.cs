/*
 * Holds one shared set of light values: a primary light position and color and a secondary light
 * direction and color, each a Vector3 behind a plain property. Colors start white (Vector3.One);
 * position and direction start at zero.
 */
using Microsoft.Xna.Framework;

namespace MyFramework
{
    public class Light
    {
        /// <summary>
        /// Shared instance; MeshRenderer reads PrimaryColor from here, so values set on any other
        /// Light instance never reach it.
        /// </summary>
        public static Light instance = new Light();

        Vector3 primaryPosition = Vector3.Zero;
        public Vector3 PrimaryPosition
        {
            get{ return primaryPosition; }
            set { primaryPosition = value; }
        }                
        Vector3 primaryColor = Vector3.One;
        public Vector3 PrimaryColor
        {
            get { return primaryColor; }
            set { primaryColor = value; }
        }        
        Vector3 secondaryDirection = Vector3.Zero;
        public Vector3 SecondaryDirection
        {
            get { return secondaryDirection; }
            set { secondaryDirection = value; }
        }        
        Vector3 secondaryColor = Vector3.One;
        public Vector3 SecondaryColor
        {
            get { return secondaryColor; }
            set { secondaryColor = value; }
        }
    }
}
