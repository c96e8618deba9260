using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Cyclops.Attributes;
using Cyclops.Objects.Enums;
using Cyclops.Objects.Generic;

namespace Cyclops.Objects.Environment {

    /// <summary>
    ///     An element representing the five needed coefficients to describe the sky.
    /// </summary>
    public readonly struct SkyCoefficients : ICyclopsData, IEquatable<SkyCoefficients>, IEpsilonEquatable<SkyCoefficients>, IEpsilonEquatable {

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="SkyCoefficients" /> struct.
        /// </summary>
        /// <param name="a">The horizon - zenith gradient.</param>
        /// <param name="b">The gradient intensity.</param>
        /// <param name="c">The circumsolar intensity.</param>
        /// <param name="d">The circumsolar radius.</param>
        /// <param name="e">The backscattering effect.</param>
        [JsonConstructor]
        public SkyCoefficients(float a = 4, float b = -0.7f, float c = 0, float d = -1, float e = 0) {
            // System.Text.Json matches these parameter names to the properties A to E without
            // regard to case, so renaming a parameter breaks deserialization.
            A = a;
            B = b;
            C = c;
            D = d;
            E = e;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="SkyCoefficients" /> struct.
        /// </summary>
        /// <param name="skyType">The standard sky type to take the coefficients from.</param>
        public SkyCoefficients(SkyType skyType = SkyType.S01_CIEStandardOvercastSky) {
            // Writing new SkyCoefficients() with no arguments calls neither constructor, because a
            // struct's parameterless new always zero-fills, so all five coefficients come out 0
            // rather than the overcast values.
            switch (skyType) {
                // These are the same values as the defaults of the float constructor.
                case SkyType.S01_CIEStandardOvercastSky:
                    A = 4;
                    B = -0.7f;
                    C = 0;
                    D = -1f;
                    E = 0;
                    break;
                case SkyType.S02_Overcast_SteepGrade_SomeSun:
                    A = 4;
                    B = -0.7f;
                    C = 2;
                    D = -1.5f;
                    E = 0.15f;
                    break;
                case SkyType.S03_Overcast_ModerateGrade_NoSun:
                    A = 1.1f;
                    B = -0.80f;
                    C = 0;
                    D = -1;
                    E = 0;
                    break;
                case SkyType.S04_Overcast_ModerateGrade_SomeSun:
                    A = 1.1f;
                    B = -0.80f;
                    C = 2;
                    D = -1.5f;
                    E = 0.15f;
                    break;
                case SkyType.S05_CIEStandardUniformSky:
                    A = 0;
                    B = -1;
                    C = 0;
                    D = -1;
                    E = 0;
                    break;
                case SkyType.S06_PartlyCloudy_NoGrade_SomeSun:
                    A = 0;
                    B = -1;
                    C = 2;
                    D = -1.5f;
                    E = 0.15f;
                    break;
                case SkyType.S07_PartlyCloudy_NoGrade_MoreSun:
                    A = 0;
                    B = -1;
                    C = 5;
                    D = -2.5f;
                    E = 0.3f;
                    break;
                case SkyType.S08_PartlyCloudy_NoGrade_DistinctCorona:
                    A = 0;
                    B = -1;
                    C = 10;
                    D = -3;
                    E = 0.45f;
                    break;
                case SkyType.S09_PartlyCloudy_ObscuredSun:
                    A = -1;
                    B = -0.55f;
                    C = 2;
                    D = -1.5f;
                    E = 0.15f;
                    break;
                case SkyType.S10_PartlyCloudy_CircumsolarRegion:
                    A = -1;
                    B = -0.55f;
                    C = 5;
                    D = -2.5f;
                    E = 0.3f;
                    break;
                case SkyType.S11_WhiteBlueSky_DistinctCorona:
                    A = -1f;
                    B = -0.55f;
                    C = 10;
                    D = -3;
                    E = 0.45f;
                    break;
                case SkyType.S12_CIEStandardClearSky_LowTurbidity:
                    A = -1;
                    B = -0.32f;
                    C = 10;
                    D = -3;
                    E = 0.45f;
                    break;
                case SkyType.S13_CIEStandardClearSky_SomePollution:
                    A = -1;
                    B = -0.32f;
                    C = 16;
                    D = -3;
                    E = 0.3f;
                    break;
                case SkyType.S14_CloudlessTurbidSky_BroadCorona:
                    A = -1;
                    B = -0.15f;
                    C = 16;
                    D = -3;
                    E = 0.3f;
                    break;
                case SkyType.S15_WhiteBlueSky_BroadCorona:
                    A = -1;
                    B = -0.15f;
                    C = 24;
                    D = -2.8f;
                    E = 0.15f;
                    break;
                default:
                    // Any SkyType value without a case here, including undefined casts, is
                    // rejected.
                    throw new ArgumentOutOfRangeException(nameof(skyType), skyType, null);
            }
        }

        #endregion

        #region Properties

        /// <see cref="https://www.ecotect.net/Content/Tips/Climate/SunSkyRadiationModels.htm" />
        /// <summary>
        ///     <value> Property A describes the luminance gradient from the zenith to the horizon. </value>
        /// </summary>
        [PropertyInfo("Horizon-Zenith Gradient", "A", "Horizon-Zenith Gradient")]
        public float A { get; }

        /// <summary>
        ///     <value> Property B describes the gradient function’s exponent. </value>
        /// </summary>
        [PropertyInfo("Gradient Intensity", "B", "Gradient Intensity")]
        public float B { get; }

        /// <summary>
        ///     <value> Property C describes the relative intensity of the circumsolar region compared to the remainder. </value>
        /// </summary>
        [PropertyInfo("Circumsolar Intensity", "C", "Circumsolar Intensity")]
        public float C { get; }

        /// <summary>
        ///     <value>
        ///         Property D describes the size of the circumsolar region as well as the relative luminance at the solar
        ///         horizon.
        ///     </value>
        /// </summary>
        [PropertyInfo("Circumsolar Radius", "D", "Circumsolar Radius")]
        public float D { get; }

        /// <summary>
        ///     <value> Property E describes the backscattering effect, which produces a secondary region of bright light.</value>
        /// </summary>
        [PropertyInfo("Backscattering Effect", "E", "Backscattering Effect")]
        public float E { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Prints the SkyCoefficients name as well as the A,B,C,D,E coefficients.
        /// </summary>
        public override string ToString() {
            // string.Format uses the current culture, so the decimal separator in the output can
            // vary by machine.
            return $"{nameof(SkyCoefficients)} ({string.Format("A:{0}  ", A)}" +
                                               $"{string.Format("B:{0}  ", B)}" +
                                               $"{string.Format("C:{0}  ", C)}" +
                                               $"{string.Format("D:{0}  ", D)}" +
                                               $"{string.Format("E:{0}", E)})";
        }

        /// <inheritdoc />
        public bool EpsilonEquals(object other, double epsilon) {
            // Unboxing to the struct throws InvalidCastException for any other type and
            // NullReferenceException for null, unlike Equals(object), which returns false.
            return EpsilonEquals((SkyCoefficients) other, epsilon);

        }

        /// <inheritdoc />
        public bool EpsilonEquals(SkyCoefficients other, double epsilon) {

            // The tolerance applies to each coefficient separately, and comparison stops at the
            // first pair outside it.
            return
                EpsilonCompare.EpsilonEquals(A, other.A, epsilon) &&
                EpsilonCompare.EpsilonEquals(B, other.B, epsilon) &&
                EpsilonCompare.EpsilonEquals(C, other.C, epsilon) &&
                EpsilonCompare.EpsilonEquals(D, other.D, epsilon) &&
                EpsilonCompare.EpsilonEquals(E, other.E, epsilon);
        }
        #endregion

        #region Equals

        /// <inheritdoc />
        public bool Equals(SkyCoefficients other) {
            // float.Equals is exact and treats NaN as equal to NaN, unlike ==, so the behaviour
            // matches hashing by each coefficient's GetHashCode.
            if (A.Equals(other.A)) {
                if (B.Equals(other.B)) {
                    if (C.Equals(other.C)) {
                        if (D.Equals(other.D)) {
                            return E.Equals(other.E);
                        }
                    }
                }
            }
            return false;
        }

        /// <inheritdoc />
        public override bool Equals(object obj) {

            if (obj is null) return false;
            // Any boxed value of another type yields false rather than an exception.
            if (obj.GetType() != GetType()) return false;
            return Equals((SkyCoefficients) obj);
        }

        /// <inheritdoc />
        public override int GetHashCode() {
            // Wrapping overflow is intended here. Multiplying by 397 before each XOR makes order
            // matter, so swapping two coefficients usually changes the hash.
            unchecked {
                var hashCode = A.GetHashCode();
                hashCode = (hashCode * 397) ^ B.GetHashCode();
                hashCode = (hashCode * 397) ^ C.GetHashCode();
                hashCode = (hashCode * 397) ^ D.GetHashCode();
                hashCode = (hashCode * 397) ^ E.GetHashCode();
                return hashCode;
            }
        }
        #endregion

        #region Static Methods
        /// <summary>
        ///     Perform linear interpolation between two SkyCoefficients.
        /// </summary>
        public static SkyCoefficients Lerp(SkyCoefficients a, SkyCoefficients b, float factor) {
            // linearly interpolate between all parameters
            var aInt = Lerp(a.A, b.A, factor);
            var bInt = Lerp(a.B, b.B, factor);
            var cInt = Lerp(a.C, b.C, factor);
            var dInt = Lerp(a.D, b.D, factor);
            var eInt = Lerp(a.E, b.E, factor);

            // The factor is not clamped, so values outside [0, 1] extrapolate past either end.
            return new SkyCoefficients(aInt, bInt, cInt, dInt, eInt);
        }

        /// <summary>
        ///     Perform linear interpolation between two floats.
        /// </summary>
        public static float Lerp(float value1, float value2, float amount) {
            // For example, Lerp(4, -1, 0.5) = 4 + (-5) * 0.5 = 1.5. An amount of 0 returns value1
            // exactly, while 1 may differ from value2 by float rounding.
            return value1 + (value2 - value1) * amount;
        }

        /// <summary>
        ///     Creates a SkyCoefficients instance with all fields drawn from uniform random distributions over plausible
        ///     coefficient ranges.
        /// </summary>
        public static SkyCoefficients Random(Random random) {
            // The arguments map in order to A to E, giving A in [-5, 5), B in [-10, 0), C in [0,
            // 25), D in [-10, 0) and E in [-1, 5). Each call consumes exactly five draws in this
            // order, so reordering them changes every seeded result.
            return new SkyCoefficients((float) random.NextDouble() * 10f - 5f, (float) random.NextDouble() * 10f - 10f, (float) random.NextDouble() * 25f, (float) random.NextDouble() * 10f - 10f, (float) random.NextDouble() * 6f - 1f);
        }


        /// <inheritdoc cref="Random(Random)" />
        public static SkyCoefficients Random(int seed) {
            return Random(new Random(seed));
        }

        /// <inheritdoc cref="Random(Random)" />
        public static List<SkyCoefficients> RandomList(Random random, int size) {
            // A size of zero or less yields an empty list. The one shared generator keeps the
            // elements distinct instead of repeating a single value.
            var list = new List<SkyCoefficients>();
            for (var i = 0; i < size; i++) {
                list.Add(Random(random));
            }

            return list;
        }

        /// <inheritdoc cref="Random(Random)" />
        public static List<SkyCoefficients> RandomList(int seed, int size) {
            // The first element equals Random(seed), because both start from a fresh generator
            // with the same seed.
            return RandomList(new Random(seed), size);
        }
        #endregion

    }
}
