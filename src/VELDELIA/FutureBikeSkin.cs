/*
 * Constant IBikeSkin definition whose part sprites all start with "futurebike" and whose idle path
 * lies under "FutureBike/". The constructor stores nothing, so instances are interchangeable.
 */
using UnityEngine;

namespace VELDELIA
{
    public class FutureBikeSkin : IBikeSkin
    {
        public FutureBikeSkin() {}

        public string Frame { get { return "futurebikeframe"; } }
        public string Swingarm { get { return "futurebikeswingarm"; } }
        public string Frontfork { get { return "futurebikefrontfork"; } }
        public string Frontwheel { get { return "futurebikewheel"; } }
        /// <summary>
        /// Both wheels use the same sprite name.
        /// </summary>
        public string Backwheel { get { return "futurebikewheel"; } }

        public string idle { get { return "FutureBike/idle"; } }

        public int JumpFactor { get { return 230; } }

        public float GroundedThumbstick { get { return 59f; } }
        public float GroundedSpintorque { get { return 3.2f; } }

        public float AirThumbstickLeftRight { get { return 68f; } }
        public float AirSpinTorqueMultiplier { get { return 5.5f; } }

        public int Speed { get { return 4500; } }
        public int Acceleration { get { return 29; } }

        public int RearSuspension { get { return 130; } }
        public int FrontSuspension { get { return 130; } }
        public float Weight { get { return 1.2f; } }
        /// <summary>
        /// Weight 1.2 and Speed 4500 are plain constants; HasReverse is false, unlike ATVSkin.
        /// </summary>
        public bool HasReverse { get { return false; } }
    }
}
