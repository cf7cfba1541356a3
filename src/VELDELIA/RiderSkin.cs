/*
 * Builds rider body-part sprite names and a DeathclipsPath from a skin index. Each part name joins
 * a fixed prefix with the index, so index 2 gives "rforearm2" or "rhead2", and the path becomes
 * "Rider2".
 */
using UnityEngine;

namespace VELDELIA
{
    public class RiderSkin : IRiderSkin
    {
        private int skinIdx;
        private string deathclipsPath;

        public RiderSkin(int skinIdx)
        {
            this.skinIdx = skinIdx;
            // The path is formatted once here, while the part names are rebuilt on each get.
            this.deathclipsPath = string.Format("Rider{0}", skinIdx);
        }

        public string Forearm { get { return string.Concat("rforearm", skinIdx.ToString()); } }
        public string Arm { get { return string.Concat("rarm", skinIdx.ToString()); } }
        public string Trunk { get { return string.Concat("rtrunk", skinIdx.ToString()); } }
        public string Head { get { return string.Concat("rhead", skinIdx.ToString()); } }
        public string Thigh { get { return string.Concat("rthigh", skinIdx.ToString()); } }
        public string Leg { get { return string.Concat("rleg", skinIdx.ToString()); } }

        public string DeathclipsPath { get { return deathclipsPath; } }
    }
}
