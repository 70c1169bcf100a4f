/*
 * Serializable settings for an infiltration: destination name and value, bounty template, and a
 * basic-effect flag.
 */
using System;

namespace SpaceShooter
{
    [Serializable]
    public class InfiltrationTemplate
    {
        public string destination = String.Empty;

        public BountyTemplate bountyTemplate;

        public int destinationValue;

        public bool useBasicEffect = true;
    }
}
