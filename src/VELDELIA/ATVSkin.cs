/*
 * Constant IBikeSkin definition: every getter returns a fixed sprite name, idle path or tuning
 * number. The constructor stores no state, so any two instances behave alike.
 */
using UnityEngine;

namespace VELDELIA
{
    public class ATVSkin : IBikeSkin
    {
        public ATVSkin() {}

        public string Frame { get { return "atvframe"; } }
        public string Swingarm { get { return "atvswingarm"; } }
        /// <summary>
        /// The front fork name is an empty string, not null, and both wheels share "atvwheel".
        /// </summary>
        public string Frontfork { get { return string.Empty; } }
        public string Frontwheel { get { return "atvwheel"; } }
        public string Backwheel { get { return "atvwheel"; } }

        public string idle { get { return "ATV/idle"; } }

        public int JumpFactor { get { return 240; } }

        public float GroundedThumbstick { get { return 75f; } }
        public float GroundedSpintorque { get { return 2.2f; } }

        public float AirThumbstickLeftRight { get { return 60f; } }
        public float AirSpinTorqueMultiplier { get { return 4.5f; } }

        public int Speed { get { return 3500; } }
        public int Acceleration { get { return 30; } }

        public int RearSuspension { get { return 100; } }
        public int FrontSuspension { get { return 100; } }
        public float Weight { get { return 2.0f; } }
        /// <summary>
        /// HasReverse is true here, whereas FutureBikeSkin, HoverBikeSkin, MopedSkin,
        /// SteampunkBikeSkin, StreetBikeSkin and TrialBikeSkin return false.
        /// </summary>
        public bool HasReverse { get { return true; } }
    }
}
