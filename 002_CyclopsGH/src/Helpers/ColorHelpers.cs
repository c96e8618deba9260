/*
 * Darkens or brightens a colour by scaling its RGB channels and returns it fully opaque.
 */
using System;
using Eto.Drawing;

namespace Cyclops.Helpers
{
    public static class ColorHelpers
    {
        // Scales the RGB channels by a factor, clamped to 0..255, fully opaque
        public static Color MultiplyColorChannels(Color baseColor, float factor = 0.8f)
        {
            // Eto channels are 0..1 floats, so multiplying by 255 gives the byte range; for
            // example, R 0.5 with factor 0.8 becomes 102.
            int r = (int)(baseColor.R * 255 * factor);
            int g = (int)(baseColor.G * 255 * factor);
            int b = (int)(baseColor.B * 255 * factor);

            r = Math.Max(0, Math.Min(255, r));
            g = Math.Max(0, Math.Min(255, g));
            b = Math.Max(0, Math.Min(255, b));

            return Color.FromArgb(r, g, b, 255);
        }
    }
}
