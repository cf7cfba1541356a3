/*
 * Constant IBikeSkin definition whose part sprites start with "steampunk" and whose idle path lies
 * under "Steampunk/". Nothing is stored, so every instance returns the same values.
 */
using UnityEngine;

namespace VELDELIA
{
    public class SteampunkBikeSkin : IBikeSkin
    {
        public SteampunkBikeSkin() {}

        public string Frame { get { return "steampunkframe"; } }
        public string Swingarm { get { return "steampunkswingarm"; } }
        public string Frontfork { get { return "steampunkfrontfork"; } }
        public string Frontwheel { get { return "steampunkwheel"; } }
        /// <summary>
        /// Both wheels share one sprite name.
        /// </summary>
        public string Backwheel { get { return "steampunkwheel"; } }

        public string idle { get { return "Steampunk/idle"; } }

        public int JumpFactor { get { return 220; } }

        public float GroundedThumbstick { get { return 66f; } }
        public float GroundedSpintorque { get { return 2.6f; } }

        public float AirThumbstickLeftRight { get { return 66f; } }
        public float AirSpinTorqueMultiplier { get { return 4f; } }

        /// <summary>
        /// Speed 6500, suspension 150 front and rear and weight 2.3 are each higher than in any of
        /// ATVSkin, FutureBikeSkin, HoverBikeSkin, MopedSkin, StreetBikeSkin and TrialBikeSkin.
        /// </summary>
        public int Speed { get { return 6500; } }
        public int Acceleration { get { return 30; } }

        public int RearSuspension { get { return 150; } }
        public int FrontSuspension { get { return 150; } }
        public float Weight { get { return 2.3f; } }
        public bool HasReverse { get { return false; } }
    }
}
