/*
 * Pairs an infiltration template with a reward amount as plain data.
 */
using System.Xml.Serialization;

namespace SpaceShooter
{
	class SystemSaviorTemplate
	{
        public InfiltrationTemplate infiltrationTemplate;
        public int reward;
	}
}
