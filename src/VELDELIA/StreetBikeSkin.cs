/*
 * Constant IBikeSkin definition whose part sprites start with "streetbike" and whose idle path
 * lies under "StreetBike/". The constructor keeps no state, so instances are interchangeable.
 */
using UnityEngine;

namespace VELDELIA
{
    public class StreetBikeSkin : IBikeSkin
    {
        public StreetBikeSkin() {}

        public string Frame { get { return "streetbikeframe"; } }
        public string Swingarm { get { return "streetbikeswingarm"; } }
        public string Frontfork { get { return "streetbikefrontfork"; } }
        public string Frontwheel { get { return "streetbikewheel"; } }
        /// <summary>
        /// Front and rear wheels share "streetbikewheel".
        /// </summary>
        public string Backwheel { get { return "streetbikewheel"; } }

        public string idle { get { return "StreetBike/idle"; } }

        public int JumpFactor { get { return 250; } }

        /// <summary>
        /// Thumbstick sensitivity is 66 both on the ground and in the air, while spin torque goes
        /// from 2 grounded to 4 airborne.
        /// </summary>
        public float GroundedThumbstick { get { return 66f; } }
        public float GroundedSpintorque { get { return 2f; } }

        public float AirThumbstickLeftRight { get { return 66f; } }
        public float AirSpinTorqueMultiplier { get { return 4f; } }

        public int Speed { get { return 6000; } }
        public int Acceleration { get { return 31; } }

        public int RearSuspension { get { return 120; } }
        public int FrontSuspension { get { return 120; } }
        public float Weight { get { return 1.2f; } }
        public bool HasReverse { get { return false; } }
    }
}
