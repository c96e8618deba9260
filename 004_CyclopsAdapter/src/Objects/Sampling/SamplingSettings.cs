using System;
using System.Text.Json.Serialization;
using Cyclops.Attributes;
using Cyclops.Interface;
using Cyclops.Objects.Enums;
using Cyclops.Objects.Generic;

namespace Cyclops.Objects.Sampling
{
    /// <summary>
    /// The sample settings define params for a Monte Carlo sampling. These control the speed and quality of the
    /// output, with higher values giving slower results and better quality.
    /// </summary>
    [TypeInfo("Sampling Settings", "SS",
        "Sampling settings that control the Monte Carlo sampling. The settings specify the amount of rays that will" +
        " be traced throughout the scene and thereby the speed and quality of the output.")]
    [Param("F986DE2E-6E94-464B-AFA8-EACCFD1E46BD")]
    [Component("C44C2666-73A8-4DFF-8504-65784E3F7A19", "   Objects", Exposure.Quarternary, "")]
    public struct SamplingSettings: ICyclopsData, IEquatable<SamplingSettings>, IIsValid
    {
        /// <summary>
        /// The settings specify the amount of rays that will be traced throughout the scene and thereby the speed
        /// and quality of the output.
        /// </summary>
        /// <param name="samples">The square root of the total samples per pixel. This means that the value is squared
        /// before it is used to sample each pixel.</param>
        /// <param name="maxDepth">The absolute max amount of bounces that a ray path can do before terminating.
        /// </param>
        /// <param name="rouletteDepth">The path depth at which to begin Russian Roulette termination.</param>
        /// <param name="rouletteThreshold">The path throughput threshold under which to perform RR.</param>
        /// <remarks>Russian Roulette refers to the process of randomly terminating ray paths with a certain
        /// probability after they reach a certain depth and contribute little to the output. This can save performance
        /// with little impact on image quality. The roulette depth and threshold control how quickly rays are
        /// terminated, with lower values being more aggressive.</remarks>
        [JsonConstructor]
        [MethodInfo("Custom Settings", "MS",
            "Construct sampling settings from manual parameters.", false, "78815235-8F25-4398-953E-2EFE3C997689")]
        public SamplingSettings(int samples = 1,
            int maxDepth = 0,
            int rouletteDepth = 0,
            float rouletteThreshold = 0f)
        {
            Samples = samples;
            MaxDepth = maxDepth;
            RouletteDepth = rouletteDepth;
            RouletteThreshold = rouletteThreshold;

            // All four properties must be assigned before this instance call, because a struct
            // constructor cannot use this until every field is set. The first rule that fails
            // decides which exception is thrown.
            if (!IsValid(out var e))
            {
                throw e;
            }
        }

        /// <summary>
        /// Initialise sampling setings from a preset object.
        /// </summary>
        /// <param name="preset">The preset to use for the object.</param>
        [MethodInfo("Preset Analysis Settings", "APS",
            "Create preset sampling settings for analysis pipelines.", false, "EB37B838-A6FF-4B26-A659-34EC5083ADA6")]
        public SamplingSettings([ParameterInfo("Analysis Quality", "AQ",
            "The preset quality to use for the sampling settings.")]
            AnalysisQuality preset)
        {
            // The preset constructors skip IsValid. Every preset keeps RouletteDepth 0, which is
            // never above its MaxDepth, so each one satisfies the same rules.
            switch (preset)
            {
                case AnalysisQuality.Low:
                    Samples = 50;
                    MaxDepth = 4; 
                    break;
                case AnalysisQuality.Medium:
                    Samples = 100;
                    MaxDepth = 6;
                    break;
                case AnalysisQuality.High:
                    Samples = 200;
                    MaxDepth = 8;
                    break;
                case AnalysisQuality.Ultra:
                    Samples = 600;
                    MaxDepth = 12;
                    break;
                default:
                    // Enum values outside the named presets, such as cast integers, end up here.
                    throw new ArgumentOutOfRangeException(nameof(preset), preset, null);
            }

            RouletteDepth = 0;
            // The threshold shrinks as the sample count grows. For Low it is 0.01 / (50 * 50) =
            // 0.000004, and for Ultra it is 0.01 / 360000, about 2.8e-8. The int product stays in
            // range for every preset here.
            RouletteThreshold = 0.01f / (Samples * Samples);
        }
        
        /// <summary>
        /// Initialise sampling setings from a preset object.
        /// </summary>
        /// <param name="preset">The preset to use for the object.</param>
        [MethodInfo("Preset Render Settings", "RPS",
            "Create preset sampling settings for render pipelines.", false, "6A41C349-A7CC-47E7-B258-953244C0553B")]
        public SamplingSettings([ParameterInfo("Render Quality", "RQ",
            "The preset quality to use for the sampling settings.")]
            RenderQuality preset)
        {
            // Unlike the analysis presets, these thresholds are fixed and are not scaled by the
            // sample count.
            switch (preset)
            {
                case RenderQuality.Low:
                    Samples = 4;
                    MaxDepth = 2; 
                    RouletteDepth = 0;
                    RouletteThreshold = 0.2f;
                    break;
                case RenderQuality.Medium:
                    Samples = 8;
                    MaxDepth = 4;
                    RouletteDepth = 0;
                    RouletteThreshold = 0.01f;
                    break;
                case RenderQuality.High:
                    Samples = 16;
                    MaxDepth = 8;
                    RouletteDepth = 0;
                    RouletteThreshold = 0.004f;
                    break;
                case RenderQuality.Ultra:
                    Samples = 32;
                    MaxDepth = 12;
                    RouletteDepth = 0;
                    RouletteThreshold = 0.001f;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(preset), preset, null);
            }
        }
        
        /// <summary>
        /// The square root of the total samples per pixel. This means that the value is squared on use.
        /// </summary>
        [PropertyInfo("Samples", "S", "The square root of the total samples per point/pixel. " +
                                      "The total sample count is determined by squaring this value.")]
        public int Samples { get; set; }
        
        /// <summary>
        /// The max amount of bounces a ray path can travel before it is terminated.
        /// </summary>
        [PropertyInfo("Max Depth", "Max", "The absolute max amount of bounces that a ray path can do before it is " +
                                          "terminated. For example, a value of 0 for this parameter will allow direct " +
                                          "illumination only, while a value of 4 will permit up to 4 bounces of " +
                                          "global illumination.")]
        public int MaxDepth { get; set; }
        
        /// <summary>
        /// The path depth at which to begin Russian Roulette termination.
        /// </summary>
        [PropertyInfo("Roulette Depth", "RD",
            "The path depth at which to begin Russian Roulette termination. Russian Roulette may terminate " +
            "ray paths after this depth especially if they contribute little to the result. ")]
        public int RouletteDepth { get; set; }
        
        /// <summary>
        /// The path throughput threshold under which to perform RR.
        /// </summary>
        [PropertyInfo("Roulette Threshold", "TT",
            "The path throughput threshold below which to perform Russian Roulette. Russian Roulette may terminate " +
            "ray paths if their throughput is below this value.")]
        public float RouletteThreshold { get; set; }

        /// <summary>
        /// Sampling settings where only direct contribution is considered. 
        /// </summary>
        /// <param name="samples">The amount of samples per pixel (in total, not squared).</param>
        /// <returns>Sampling settings for direct illumination only.</returns>
        [MethodInfo("Direct Only", "DO",
            "Construct sampling settings that only consider direct contribution.", false,
            "0A20F5E5-4B82-43F9-BAE4-AE5BA5EA971B")]
        public static SamplingSettings DirectOnly(int samples)
        {
            // The value is stored as Samples, so TotalSamples squares it, and 4 gives 16 samples.
            // It goes through the validating constructor, so a value below 1 throws.
            return new SamplingSettings(samples, 0, 0, 0);
        }

        public int TotalSamples()
        {
            // Samples above 46340 overflow int.
            return Samples * Samples;
        }

        public bool Equals(SamplingSettings other)
        {
            // The static object.Equals boxes each value and defers to float.Equals, which compares
            // exact bits and treats NaN as equal to NaN.
            return Equals(Samples, other.Samples) && Equals(MaxDepth, other.MaxDepth) &&
                   Equals(RouletteDepth, other.RouletteDepth) && Equals(RouletteThreshold, other.RouletteThreshold);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            return obj.GetType() == GetType() && Equals((SamplingSettings)obj);
        }

        public override int GetHashCode()
        {
            // Multiplying by 397 may overflow. Unchecked keeps it wrapping instead of throwing in
            // a checked build. It hashes the same four fields Equals compares.
            unchecked
            {
                var hashCode = Samples.GetHashCode();
                hashCode = (hashCode * 397) ^ MaxDepth.GetHashCode();
                hashCode = (hashCode * 397) ^ RouletteDepth.GetHashCode();
                hashCode = (hashCode * 397) ^ RouletteThreshold.GetHashCode();
                return hashCode;
            }
        }

        public override string ToString()
        {
            string quality = "Custom";
            // Checked first, so any settings with zero depth read as Direct Only whatever the
            // sample count. No preset has MaxDepth 0, so this never hides a preset.
            if (MaxDepth == 0)
            {
                quality = "Direct Only";
            }
            else if (Equals(new SamplingSettings(AnalysisQuality.Low)))
            {
                quality = "Analysis Low";
            }
            else if (Equals(new SamplingSettings(AnalysisQuality.Medium)))
            {
                quality = "Analysis Medium";
            }
            else if (Equals(new SamplingSettings(AnalysisQuality.High)))
            {
                quality = "Analysis High";
            }
            else if (Equals(new SamplingSettings(AnalysisQuality.Ultra)))
            {
                quality = "Analysis Ultra";
            }
            else if (Equals(new SamplingSettings(RenderQuality.Low)))
            {
                quality = "Render Low";
            }
            else if (Equals(new SamplingSettings(RenderQuality.Medium)))
            {
                quality = "Render Medium";
            }
            else if (Equals(new SamplingSettings(RenderQuality.High)))
            {
                quality = "Render High";
            }
            else if (Equals(new SamplingSettings(RenderQuality.Ultra)))
            {
                quality = "Render Ultra";
            }

            // Depth is printed as a range from RouletteDepth to MaxDepth, for example "Depth:0-4".
            return "SamplingSettings (Quality:" + quality + "  " +
                   $"Samples:{Samples}^2 = {TotalSamples()}  " +
                   $"Depth:{RouletteDepth}-{MaxDepth}  " +
                   $"Threshold:{RouletteThreshold})";
        }

        public bool IsValid(out Exception exception)
        {
            if (Samples < 1)
            {
                // The order matters: RouletteDepth is only compared with MaxDepth once both are
                // known to be non-negative.
                exception = new ArgumentOutOfRangeException(nameof(Samples), "Samples cannot be smaller than 1.");
            }
            else if (MaxDepth < 0)
            {
                exception = new ArgumentOutOfRangeException(nameof(MaxDepth), "MaxDepth cannot be smaller than 0.");
            }
            else if (RouletteDepth < 0)
            {
                exception = new ArgumentOutOfRangeException(nameof(RouletteDepth), "RouletteDepth cannot be smaller than 0.");
            }
            else if (RouletteDepth > MaxDepth)
            {
                exception = new ArgumentOutOfRangeException(nameof(RouletteDepth), "RouletteDepth cannot be larger than MaxDepth.");
            }
            else if (RouletteThreshold < 0)
            {
                exception = new ArgumentOutOfRangeException(nameof(RouletteThreshold), "RouletteThreshold cannot be smaller than 0.");
            }
            else
            {
                exception = null;
            }
            
            return exception is null;
        }

        public static SamplingSettings Random(System.Random random)
        {
            // Next excludes its upper bound, giving samples 1-9, max depth 6-9, roulette depth 0-4
            // and a threshold in [0, 1). Roulette depth is therefore always below max depth, and
            // the constructor never throws here.
            return new SamplingSettings(random.Next(1, 10), random.Next(6, 10), 
                random.Next(0, 5), (float)random.NextDouble());
        }

        public static SamplingSettings Random(int seed)
        {
            // The same seed gives the same settings, as long as System.Random yields the same
            // sequence for that seed.
            return Random(new System.Random(seed));
        }
    }
}
