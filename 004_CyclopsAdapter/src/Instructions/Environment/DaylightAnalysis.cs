using System;
using System.Collections.Generic;
using System.Linq;
using Cyclops.Attributes;
using Cyclops.Native;
using Cyclops.Objects;
using Cyclops.Objects.Environment;
using Cyclops.Objects.Enums;
using Cyclops.Objects.Primitive;

namespace Cyclops.Instructions.Environment
{
    /// <summary>
    /// A collection of analyses that evaluate daylight related metrics.
    /// </summary>
    [TypeInfo("Daylight Analysis", "DA", "A collection of analyses that evaluate daylight related metrics.")]
    [Component("5F849A36-5E42-4971-A74B-F118460F8703", "  Analyse", Exposure.Secondary, "DA, DM, DF, PITI, UDI, Daylight Metrics, Factor, Autonomy, Point In Time Illuminance, Useful Daylight Illuminance")]
    public abstract class DaylightAnalysis
    {
        /// <summary>
        /// Calculate the daylight factor (DF) for a shading mask.
        /// The daylight factor is the ratio of illumination at a point compared to an unobstructed point.
        /// </summary>
        /// <param name="shadingMasks">The shading masks used to compute the daylight factors.</param>
        [Obsolete("Use new version of this function.", true)]
        [MethodInfo("Daylight Factor", "DF", "Calculate the daylight factor (DF) for a shading mask.\n" +
                                             "The daylight factor is the ratio of illumination at a point compared to an unobstructed point.")]
        [MethodOutputInfo("DF", "DF", "The daylight factors for each shading mask. " +
                                      "The value is a ratio ranging from 0 to 1, where 0 represents total obstruction of light and 1 represents no obstruction.")]
        public static double[] DaylightFactor(
            [ParameterInfo("Shading Masks", "SM", "The shading masks used to compute the daylight factors.")] List<ShadingMask> shadingMasks)
        {
            // Null entries are rejected before any work starts. Any on a null list itself throws
            // from LINQ.
            if (shadingMasks.Any(x => x == null))
            {
                throw new ArgumentOutOfRangeException("Shading masks cannot contain null values");
            }

            // This call binds to the two-argument overload, which passes a ground reflectance of
            // 0. That differs from the 0.2 default of the three-argument overload.
            return DaylightFactor(shadingMasks, SkyType.S01_CIEStandardOvercastSky);
        }

        /// <summary>
        /// Calculate the daylight factor (DF) for a shading mask.
        /// The daylight factor is the ratio of illumination at a point compared to an unobstructed point.
        /// </summary>
        /// <param name="shadingMasks">The shading masks used to compute the daylight factors.</param>
        /// <param name="skyType">The type of sky to run the analysis with. The daylight factor analysis supports S01_CIEStandardOvercastSky, S05_CIEStandardUniformSky and S16_CIETraditionalOvercastSky.</param>
        [Obsolete("Use new version of this function.", true)]
        [MethodInfo("Daylight Factor", "DF", "Calculate the daylight factor (DF) for a shading mask.\n" +
                                             "The daylight factor is the ratio of illumination at a point compared to an unobstructed point.", false, "09E36FDB-7AEC-4EAA-8375-E8D4054A9736")]
        [MethodOutputInfo("DF", "DF", "The daylight factors for each shading mask. " +
                                      "The value is a ratio ranging from 0 to 1, where 0 represents total obstruction of light and 1 represents no obstruction.")]
        public static double[] DaylightFactor(
            [ParameterInfo("Shading Masks", "SM", "The shading masks used to compute the daylight factors.")] List<ShadingMask> shadingMasks,
            [ParameterInfo("Sky Type", "ST", "The type of sky to run the analysis with. The daylight factor analysis supports S01_CIEStandardOvercastSky, S05_CIEStandardUniformSky and S16_CIETraditionalOvercastSky.")] SkyType skyType = SkyType.S01_CIEStandardOvercastSky)
        {
            // Ground reflectance is passed as 0 here, not the 0.2 default of the overload it
            // calls.
            return DaylightFactor(shadingMasks, skyType, 0f);
        }

        /// <summary>
        /// Calculate the daylight factor (DF) for a shading mask.
        /// The daylight factor is the ratio of illumination at a point compared to an unobstructed point.
        /// </summary>
        /// <param name="shadingMasks">The shading masks used to compute the daylight factors.</param>
        /// <param name="skyType">The type of sky to run the analysis with. The daylight factor analysis supports S01_CIEStandardOvercastSky, S05_CIEStandardUniformSky and S16_CIETraditionalOvercastSky.</param>
        /// <param name="groundReflectance">A value between 0-1 indicating the fraction of light reflected by an artificial infinite ground plane. For realistic results, modeling the ground and context with accurate geometry and materials is highly recommended.</param>
        [Obsolete("Use new version of this function.", true)]
        [MethodInfo("Daylight Factor", "DF", "Calculate the daylight factor (DF) for a shading mask.\n" +
                                             "The daylight factor is the ratio of illumination at a point compared to an unobstructed point.", false, "D26F947A-D61D-42A3-855A-23DAA68A8A4A")]
        [MethodOutputInfo("DF", "DF", "The daylight factors for each shading mask. " +
                                      "The value is a ratio ranging from 0 to 1, where 0 represents total obstruction of light and 1 represents no obstruction.")]
        public static double[] DaylightFactor(
            [ParameterInfo("Shading Masks", "SM", "The shading masks used to compute the daylight factors.")] List<ShadingMask> shadingMasks,
            [ParameterInfo("Sky Type", "ST", "The type of sky to run the analysis with. The daylight factor analysis supports S01_CIEStandardOvercastSky, S05_CIEStandardUniformSky and S16_CIETraditionalOvercastSky.")] SkyType skyType = SkyType.S01_CIEStandardOvercastSky,
            [ParameterInfo("Ground Reflectance", "G", "A value between 0-1 indicating the fraction of light reflected by an artificial infinite ground plane. For realistic results, modeling the ground and context with accurate geometry and materials is highly recommended.")] float groundReflectance = 0.2f)
        {
            // Only the three sky types listed in the parameter info pass; every other value throws
            // before any analysis runs.
            switch (skyType)
            {
                case SkyType.S01_CIEStandardOvercastSky:
                case SkyType.S05_CIEStandardUniformSky:
                case SkyType.S16_CIETraditionalOvercastSky:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(skyType), string.Format("{0} is not supported by the daylight factor analysis.", skyType));
            }

            // The cast converts by numeric value. It relies on the three accepted SkyType members
            // having the same values in FixedLuminanceSkyType.
            return DaylightFactorFixedLuminance(shadingMasks, (FixedLuminanceSkyType)skyType, groundReflectance);
        }

        /// <summary>
        /// Calculate the average, minimum and maximum illuminance for a shading mask
        /// during the time specified in a sky series.
        /// </summary>
        /// <param name="shadingMasks">The shading masks used to compute the daylight metrics.</param>
        /// <param name="skySeries">The sky series that specify the illuminance at each time step.
        /// The time pattern in the sky series specifies the total amount of time in the analysis.</param>
        /// <param name="min">The minimum illuminance during the sky series.</param>
        /// <param name="max">The maximum illuminance during the sky series.</param>
        [MethodInfo("Daylight Metrics", "DM", "Calculate the average, minimum and maximum illuminance for a shading mask " +
                                              "during the time specified in a sky series.")]
        [MethodOutputInfo("Average", "Avg", "The average illuminance during the sky series.")]
        public static float[] DaylightMetrics(
            [ParameterInfo("Shading Masks", "SM", "The shading masks used to compute the daylight metrics.")] List<ShadingMask> shadingMasks,
            [ParameterInfo("Sky Series", "S", "The sky series that specify the illuminance at each time step. " +
                                              "The time pattern in the sky series specifies the total amount of time in the analysis.")] SkySeries skySeries,
            [ParameterInfo("Min", "Min", "The minimum illuminance during the sky series.")] out float[] min,
            [ParameterInfo("Max", "Max", "The maximum illuminance during the sky series.")] out float[] max)
        {
            if (shadingMasks.Any(x => x == null))
            {
                throw new ArgumentOutOfRangeException("Shading masks cannot contain null values");
            }

            if (skySeries == null)
            {
                throw new ArgumentNullException("Sky series cannot be null.");
            }

            // RunAnalysis fills these arrays in place, so each must be allocated at the mask count
            // before the call.
            float[] metrics = new float[shadingMasks.Count];
            min = new float[shadingMasks.Count];
            max = new float[shadingMasks.Count];

            // The using block disposes the core even when RunAnalysis throws. The return inside it
            // still disposes before the caller gets the array.
            using (CoreEdit core = new CoreEdit())
            {
                core.SetShadingMasks(shadingMasks);
                // Along with the skies, the total length of the time pattern is passed in hours.
                core.SetSkies(skySeries.Skies, skySeries.TimePattern.TimeSpan.TotalHours);

                core.RunAnalysis("DaylightMetricsAnalysis", metrics, min, max);

                return metrics;
            }
        }

        /// <summary>
        /// Calculate the daylight factor (DF) for a shading mask using a fixed luminance sky type.
        /// The daylight factor is the ratio of illumination at a point compared to an unobstructed point.
        /// </summary>
        /// <param name="shadingMasks">The shading masks used to compute the daylight factors.</param>
        /// <param name="skyType">The type of fixed luminance sky to run the analysis with.</param>
        /// <param name="groundReflectance">A value between 0-1 indicating the fraction of light reflected by an artificial infinite ground plane. For realistic results, modeling the ground and context with accurate geometry and materials is highly recommended.</param>
        [MethodInfo("Daylight Factor Fixed Luminance", "DFFL", "Calculate the daylight factor (DF) for a shading mask using a fixed luminance sky type.\n" +
                                                               "The daylight factor is the ratio of illumination at a point compared to an unobstructed point.", false, "246472FC-9558-45B0-8CCC-2877820ED063")]
        [MethodOutputInfo("DF", "DF", "The daylight factors for each shading mask. " +
                                      "The value is a ratio ranging from 0 to 1, where 0 represents total obstruction of light and 1 represents no obstruction.")]
        public static double[] DaylightFactorFixedLuminance(
            [ParameterInfo("Shading Masks", "SM", "The shading masks used to compute the daylight factors.")] List<ShadingMask> shadingMasks,
            [ParameterInfo("Fixed Luminance Sky Type", "FLST", "The type of fixed luminance sky to run the analysis with.")] FixedLuminanceSkyType skyType = FixedLuminanceSkyType.S01_CIEStandardOvercastSky,
            [ParameterInfo("Ground Reflectance", "G", "A value between 0-1 indicating the fraction of light reflected by an artificial infinite ground plane. For realistic results, modeling the ground and context with accurate geometry and materials is highly recommended.")] float groundReflectance = 0.2f)
        {
            if (shadingMasks.Any(x => x == null))
            {
                throw new ArgumentOutOfRangeException("Shading masks cannot contain null values");
            }

            double[] results = new double[shadingMasks.Count];
            // An empty list returns an empty array without creating a core. This step must stay
            // ahead of the next block, which reads shadingMasks[0].
            if (shadingMasks.Count == 0) return results;

            using (CoreEdit core = new CoreEdit())
            {
                // The hemisphere comes from the first mask only and is used for the whole batch.
                core.SetHemisphere(shadingMasks[0].Hemisphere);
                core.SetShadingMasks(shadingMasks);
                // The cast back by numeric value mirrors the one in DaylightFactor, so both enums
                // must keep matching values.
                core.SkyType = (SkyType)skyType;
                core.GroundReflectance = groundReflectance;

                core.RunAnalysis("DaylightFactorFixedLuminanceAnalysis", results);

                return results;
            }
        }

        /// <summary>
        /// Calculate the daylight factor (DF) for a shading mask using a sky instance.
        /// The daylight factor is the ratio of illumination at a point compared to an unobstructed point.
        /// </summary>
        /// <param name="shadingMasks">The shading masks used to compute the daylight factors.</param>
        /// <param name="skyInstance">The sky instance to run the analysis with.</param>
        [MethodInfo("Daylight Factor Sky Instance", "DFSI", "Calculate the daylight factor (DF) for a shading mask using a sky instance.\n" +
                                                            "The daylight factor is the ratio of illumination at a point compared to an unobstructed point.", false, "1823E86B-8065-4633-935F-C9A206FEC813")]
        [MethodOutputInfo("DF", "DF", "The daylight factors for each shading mask. " +
                                      "The value is a ratio ranging from 0 to 1, where 0 represents total obstruction of light and 1 represents no obstruction.")]
        public static double[] DaylightFactorSkyInstance(
            [ParameterInfo("Shading Masks", "SM", "The shading masks used to compute the daylight factors.")] List<ShadingMask> shadingMasks,
            [ParameterInfo("Sky Instance", "SI", "The sky instance to run the analysis with.")] SkyInstance skyInstance)
        {
            if (shadingMasks.Any(x => x == null))
            {
                throw new ArgumentOutOfRangeException("Shading masks cannot contain null values");
            }

            double[] results = new double[shadingMasks.Count];
            // This guard protects the shadingMasks[0] read below, the same way as in
            // DaylightFactorFixedLuminance.
            if (shadingMasks.Count == 0) return results;

            using (CoreEdit core = new CoreEdit())
            {
                core.SetHemisphere(shadingMasks[0].Hemisphere);
                core.SetShadingMasks(shadingMasks);
                // A single sky is wrapped in a list. Unlike the sky-series analyses, no time span
                // is passed.
                core.SetSkies(new List<Sky> {skyInstance});

                core.RunAnalysis("DaylightFactorSkyInstanceAnalysis", results);

                return results;
            }
        }

        /// <summary>
        /// Calculate the daylight autonomy (DA) and continuous daylight autonomy (cDA) for a shading mask.
        /// DA is the percentage of time during an analysis period at which the illuminance at a point is above a set threshold.
        /// cDA is the same as DA with the modification that time steps that score below the threshold are awarded partial credit
        /// for their relative illuminance in relation to the threshold.
        /// </summary>
        /// <param name="shadingMasks">Shading masks used to compute the daylight autonomy and continuous daylight autonomy.</param>
        /// <param name="skySeries">A sky series that specify the illuminance at each time step.
        /// The time pattern in the sky series specifies the total amount of time in the analysis.</param>
        /// <param name="illuminanceThreshold">The minimum amount of illuminance required for a time step to be regarded as autonomous.</param>
        /// <param name="continuousDaylightAutonomy">The continuous daylight autonomy for each shading mask — i.e. the same as daylight autonomy plus a proportionate credit for the time steps that score below the threshold.</param>
        [MethodInfo("Daylight Autonomy", "DA", "Calculate the daylight autonomy (DA) and continuous daylight autonomy (cDA) for a shading mask.\n" +
                                               "DA is the percentage of time during an analysis period at which the illuminance at a point is above a set threshold.\n" +
                                               "cDA is the same as DA with the modification that time steps that score below the threshold are awarded partial credit\n" +
                                               "for their relative illuminance in relation to the threshold.")]
        [MethodOutputInfo("DA", "DA", "The daylight autonomy for each shading mask — i.e. the percentage of the time in the time pattern from the sky series at which the illumination for the shading mask is over the illuminance threshold.")]
        public static double[] DaylightAutonomy(
            [ParameterInfo("cDA", "cDA", "The continuous daylight autonomy for each shading mask — i.e. the same as daylight autonomy plus a proportionate credit for the time steps that score below the threshold.")] out double[] continuousDaylightAutonomy,
            [ParameterInfo("Shading Masks", "M", "Shading masks used to compute the daylight autonomy and continuous daylight autonomy.")] List<ShadingMask> shadingMasks,
            [ParameterInfo("Sky Series", "S", "A sky series that specify the illuminance at each time step. The time pattern in the sky series specifies the total amount of time in the analysis.")] SkySeries skySeries,
            [ParameterInfo("Illuminance Threshold", "T", "The minimum amount of illuminance required for a time step to be regarded as autonomous.")] double illuminanceThreshold = 300)
        {
            if (shadingMasks.Any(x => x == null))
            {
                throw new ArgumentOutOfRangeException("Shading masks cannot contain null values");
            }

            // Both output arrays are allocated before the core runs, since RunAnalysis writes into
            // them.
            double[] results = new double[shadingMasks.Count];
            continuousDaylightAutonomy = new double[shadingMasks.Count];

            using (var core = new CoreEdit())
            {
                // The threshold is narrowed to float for the core. The default of 300 applies when
                // the caller omits it.
                core.IlluminanceLowerThreshold = (float)illuminanceThreshold;
                core.SetShadingMasks(shadingMasks);
                core.SetSkies(skySeries.Skies, skySeries.TimePattern.TimeSpan.TotalHours);

                core.RunAnalysis("DaylightAutonomyAnalysis", results, continuousDaylightAutonomy);

                return results;
            }
        }

        /// <summary>
        /// Calculate the useful daylight illuminance (UDI) for a shading mask.
        /// The useful daylight illuminance is the percentage of time during an analysis period at which the illuminance at a point 
        /// is within an interval. This analysis is typically used with vertically oriented analysis points placed indoors.
        /// </summary>
        /// <param name="shadingMasks">The shading masks used to compute the continuous daylight autonomy.</param>
        /// <param name="skySeries">The sky series that specify the illuminance at each time step. The time pattern in the sky series specifies the total amount of time in the analysis.</param>
        /// <param name="illuminanceInterval">The interval specifying the minimum and maximum amount of illuminance required for a time step to be regarded as autonomous.</param>
        /// <param name="udiLow">The percentage of the time in the time pattern from the sky series at which the illumination for the shading mask is below the illuminance interval.</param>
        /// <param name="udiHigh">The percentage of the time in the time pattern from the sky series at which the illumination for the shading mask is above the illuminance interval.</param>
        [MethodInfo("Useful Daylight Illuminance", "UDI", "Calculate the useful daylight illuminance (UDI) for a shading mask.\n" +
                                                          "The useful daylight illuminance is the percentage of time during an analysis period at which the illuminance at a point \n" +
                                                          "is within an interval. This analysis is typically used with vertically oriented analysis points placed indoors.")]
        [MethodOutputInfo("UDI", "UDI", "The useful daylight illuminance for each shading mask — i.e. the percentage of the time in the time pattern from the sky series at which the illumination for the shading mask is within the illuminance interval.")]
        public static double[] UsefulDaylightIlluminance(
            [ParameterInfo("Shading Masks", "M", "The shading masks used to compute the continuous daylight autonomy.")] List<ShadingMask> shadingMasks,
            [ParameterInfo("Sky Series", "S", "The sky series that specify the illuminance at each time step. The time pattern in the sky series specifies the total amount of time in the analysis.")] SkySeries skySeries,
            [ParameterInfo("Illuminance Interval", "I", "The interval specifying the minimum and maximum amount of illuminance required for a time step to be regarded as autonomous.")] Interval illuminanceInterval,
            [ParameterInfo("UDI Low", "UDIL", "The percentage of the time in the time pattern from the sky series at which the illumination for the shading mask is below the illuminance interval.")] out double[] udiLow,
            [ParameterInfo("UDI High", "UDIH", "The percentage of the time in the time pattern from the sky series at which the illumination for the shading mask is above the illuminance interval.")] out double[] udiHigh)
        {
            double[] results = new double[shadingMasks.Count];
            udiLow = new double[shadingMasks.Count];
            udiHigh = new double[shadingMasks.Count];

            using (var core = new CoreEdit())
            {
                // The interval's Min and Max become the lower and upper thresholds. Values below
                // and above them go to udiLow and udiHigh.
                core.IlluminanceLowerThreshold = (float)illuminanceInterval.Min;
                core.IlluminanceUpperThreshold = (float)illuminanceInterval.Max;
                core.SetShadingMasks(shadingMasks);
                core.SetSkies(skySeries.Skies, skySeries.TimePattern.TimeSpan.TotalHours);

                // One call fills all three arrays: within the interval, below it, and above it.
                core.RunAnalysis("UsefulDaylightIlluminanceAnalysis", results, udiLow, udiHigh);

                return results;
            }
        }

        /// <summary>
        /// Calculate the illuminance for a shading mask at a specific point in time.
        /// </summary>
        /// <param name="shadingMasks">The shading masks used to compute the illuminance.</param>
        /// <param name="skyInstance">A sky instance that specifies the illuminance levels on the hemisphere at a specific point in time.</param>
        [MethodInfo("Point In Time Illuminance", "PITI", "Calculate the illuminance for a shading mask at a specific point in time.")]
        [MethodOutputInfo("Illuminance", "I", "The illuminance in lux received by a shading mask at a specific point in time.")]
        public static double[] PointInTimeIlluminance(
            [ParameterInfo("Shading Masks", "M", "The shading masks used to compute the illuminance.")] List<ShadingMask> shadingMasks,
            [ParameterInfo("Sky Instance", "S", "A sky instance that specifies the illuminance levels on the hemisphere at a specific point in time.")] SkyInstance skyInstance)
        {
            // One result per mask. Unlike DaylightFactorSkyInstance, an empty list still creates
            // the core, and no hemisphere is set before the run.
            double[] results = new double[shadingMasks.Count];

            using (var core = new CoreEdit())
            {
                core.SetShadingMasks(shadingMasks);
                core.SetSkies(new List<Sky> {skyInstance});
                core.RunAnalysis("PointInTimeIlluminanceAnalysis", results);

                return results;
            }
        }
    }
}
