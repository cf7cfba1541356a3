/*
 * Constant IBikeSkin definition with a single frame sprite, "hoverbike", and every other part name
 * empty. The idle path lies under "HoverBike/", and the constructor stores nothing.
 */
using UnityEngine;

namespace VELDELIA
{
    public class HoverBikeSkin : IBikeSkin
    {
        public HoverBikeSkin() {}

        public string Frame { get { return "hoverbike"; } }
        /// <summary>
        /// Swingarm, fork and both wheels return empty strings rather than null.
        /// </summary>
        public string Swingarm { get { return string.Empty; } }
        public string Frontfork { get { return string.Empty; } }
        public string Frontwheel { get { return string.Empty; } }
        public string Backwheel { get { return string.Empty; } }

        public string idle { get { return "HoverBike/idle"; } }

        public int JumpFactor { get { return 260; } }

        /// <summary>
        /// Grounded and in-air thumbstick values are both 55, while the spin multipliers differ: 3
        /// on the ground and 3.5 in the air.
        /// </summary>
        public float GroundedThumbstick { get { return 55f; } }
        public float GroundedSpintorque { get { return 3f; } }

        public float AirThumbstickLeftRight { get { return 55f; } }
        public float AirSpinTorqueMultiplier { get { return 3.5f; } }

        public int Speed { get { return 4500; } }
        public int Acceleration { get { return 27; } }

        public int RearSuspension { get { return 120; } }
        public int FrontSuspension { get { return 120; } }
        public float Weight { get { return 1.0f; } }
        public bool HasReverse { get { return false; } }
    }
}
