/*
 * Constant IBikeSkin definition whose part sprites start with "moped" and whose idle path lies
 * under "Moped/". The constructor stores nothing, so every instance returns the same values.
 */
using UnityEngine;

namespace VELDELIA
{
    public class MopedSkin : IBikeSkin
    {
        public MopedSkin() {}

        public string Frame { get { return "mopedframe"; } }
        public string Swingarm { get { return "mopedswingarm"; } }
        public string Frontfork { get { return "mopedfrontfork"; } }
        public string Frontwheel { get { return "mopedwheel"; } }
        /// <summary>
        /// Front and back wheels share "mopedwheel".
        /// </summary>
        public string Backwheel { get { return "mopedwheel"; } }

        public string idle { get { return "Moped/idle"; } }

        public int JumpFactor { get { return 260; } }

        /// <summary>
        /// The thumbstick value is 66 both grounded and in the air; only the spin multiplier
        /// changes, from 2.2 to 4.3.
        /// </summary>
        public float GroundedThumbstick { get { return 66f; } }
        public float GroundedSpintorque { get { return 2.2f; } }

        public float AirThumbstickLeftRight { get { return 66f; } }
        public float AirSpinTorqueMultiplier { get { return 4.3f; } }

        public int Speed { get { return 5500; } }
        public int Acceleration { get { return 27; } }

        public int RearSuspension { get { return 130; } }
        public int FrontSuspension { get { return 130; } }
        public float Weight { get { return 1.3f; } }
        public bool HasReverse { get { return false; } }
    }
}
