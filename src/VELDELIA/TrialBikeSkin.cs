/*
 * Constant IBikeSkin definition whose part sprites start with "trialbike" and whose idle path lies
 * under "TrialBike/". The constructor keeps no state, so instances are interchangeable.
 */
using UnityEngine;

namespace VELDELIA
{
    public class TrialBikeSkin : IBikeSkin
    {
        public TrialBikeSkin() {}

        public string Frame { get { return "trialbikeframe"; } }
        public string Swingarm { get { return "trialbikeswingarm"; } }
        public string Frontfork { get { return "trialbikefrontfork"; } }
        /// <summary>
        /// Front and back wheels use separate sprite names, whereas ATVSkin, FutureBikeSkin,
        /// MopedSkin, SteampunkBikeSkin and StreetBikeSkin reuse one name for both.
        /// </summary>
        public string Frontwheel { get { return "trialbikefrontwheel"; } }
        public string Backwheel { get { return "trialbikebackwheel"; } }

        public string idle { get { return "TrialBike/idle"; } }

        /// <summary>
        /// JumpFactor 300 is higher than in any other bike skin class in this namespace; suspension
        /// 65 and weight 0.7 are the lowest.
        /// </summary>
        public int JumpFactor { get { return 300; } }

        public float GroundedThumbstick { get { return 70f; } }
        public float GroundedSpintorque { get { return 2f; } }

        public float AirThumbstickLeftRight { get { return 70f; } }
        public float AirSpinTorqueMultiplier { get { return 4.5f; } }

        public int Speed { get { return 4800; } }
        public int Acceleration { get { return 31; } }

        public int RearSuspension { get { return 65; } }
        public int FrontSuspension { get { return 65; } }
        public float Weight { get { return 0.7f; } }
        public bool HasReverse { get { return false; } }
    }
}
