/*
 * Adds a plane preview size to the display base, captured from the global setting when the display
 * is built. A display counts as valid only while that setting is unchanged.
 */
using System;
using Grasshopper;

namespace Cyclops.GH.Display
{
    public abstract class DisplayScaled : DisplayBase
    {
        /// <summary>
        /// This is evaluated once per instance, before any subclass constructor body uses it for
        /// sizing.
        /// </summary>
        protected readonly double PlanePreviewSize = GetPlanePreviewSize();

        public override bool IsValid()
        {
            // A changed global radius makes the display invalid, even for subclasses that were
            // built with an explicit scale.
            return Math.Abs(PlanePreviewSize - GetPlanePreviewSize()) < 0.0000001; // Compare doubles have rounding errors
        }

        protected static double GetPlanePreviewSize()
        {
            // A zero radius is replaced by 0.0001 so that sizes scaled by it never collapse to
            // nothing.
            if (CentralSettings.PreviewPlaneRadius == 0)
            {
                return 0.0001;
            }
            return CentralSettings.PreviewPlaneRadius;
        }

        protected DisplayScaled():base(){}
    }
}
