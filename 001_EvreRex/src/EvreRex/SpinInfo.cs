/*
 * Holds one cylinder's spin settings as public fields, and supplies a comparer by cylinder index
 * whose signature fits Comparison<SpinInfo>, so a list of settings can be sorted by cylinder.
 */
using System;
using System.Security.Permissions;

#region Scrolling effects


namespace EvreRex
{
    /// <summary>
    /// Describes scrolling parameters for one cylinder 
    /// </summary>
    public class SpinInfo
    {
        public int CylinderIndex;
        public int ScrollVelocity;
        public int SpinTime;
        public int LandingPosition;

        /// <summary>
        /// The parameter order puts the landing position before the velocity, unlike the field
        /// order, so positional calls must follow this order.
        /// </summary>
        public SpinInfo(int nCylinderIndex, int nLandingPosition,
            int nScrollVelocity, int nSpinTime)
        {
            this.CylinderIndex = nCylinderIndex;
            this.LandingPosition = nLandingPosition;
            this.ScrollVelocity = nScrollVelocity;
            this.SpinTime = nSpinTime;
        }

        public static int CompareSpinInfoByCylinderIndex
            (SpinInfo x, SpinInfo y)
        {
            // Equal indices return zero, leaving duplicates in no fixed order; a null argument
            // throws.
            return x.CylinderIndex.CompareTo(y.CylinderIndex);
        }

    }

}

#endregion
