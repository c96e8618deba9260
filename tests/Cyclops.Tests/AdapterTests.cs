/*
 * Tests for the library's value types, each checked against hand-worked numbers: timezone derived
 * from longitude, gradient sampling, hemisphere ring layout, serialization round trips, equality
 * and hashing of objects from the Random factories, sampling-settings validation and the build
 * expiry window. Each test builds its own inputs inline and shares no state with the others, so
 * the tests can run in any order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Cyclops.Helpers;
using Cyclops.Objects.Enums;
using Cyclops.Objects.Environment;
using Cyclops.Objects.Geometry;
using Cyclops.Objects.Material;
using Cyclops.Objects.Result;
using Cyclops.Objects.Sampling;
using Cyclops.Serialization;
using Xunit;

namespace Cyclops.Tests
{
    public class AdapterTests
    {
        [Fact]
        public void LocationTakesItsTimezoneFromItsLongitude()
        {
            // Longitude 12.6 is expected to give UTC+1, since 12.6 / 15 = 0.84 is nearest to one
            // whole hour.
            Assert.Equal(1, new Location(55.7, 12.6).Timezone);
            // An explicit timezone of 15 must be rejected rather than stored.
            Assert.Throws<ArgumentOutOfRangeException>(() => new Location(0, 0, 15, "-", "-", "-"));
        }

        [Fact]
        public void GradientSamplesByItsInterpolation()
        {
            var colors = new List<Color> { Color.FromArgb(0, 0, 0), Color.FromArgb(200, 100, 0) };
            var parameters = new List<double> { 0, 1 };
            // Default interpolation is linear per channel: halfway between (0,0,0) and (200,100,0)
            // is (100,50,0).
            Assert.Equal(Color.FromArgb(100, 50, 0).ToArgb(), new Gradient(colors, parameters).Sample(0.5).ToArgb());
            // Constant holds the lower stop's colour until the next stop, so 0.9 still returns the
            // first colour.
            Assert.Equal(colors[0].ToArgb(), new Gradient(colors, parameters, Interpolation.Constant).Sample(0.9).ToArgb());
            // Nearest snaps to the closer stop: 0.6 is nearer parameter 1 than parameter 0.
            Assert.Equal(colors[1].ToArgb(), new Gradient(colors, parameters, Interpolation.Nearest).Sample(0.6).ToArgb());
            // A parameter past the last stop clamps to the last colour.
            Assert.Equal(colors[1].ToArgb(), new Gradient(colors, parameters).Sample(2).ToArgb());
            // The implicit conversion from one Color gives a gradient that returns that colour for
            // any parameter.
            Gradient single = Color.Red;
            Assert.Equal(Color.Red.ToArgb(), single.Sample(0.3).ToArgb());
        }

        [Theory]
        [InlineData(Subdivision.EqualAngleSubdivision)]
        [InlineData(Subdivision.EqualAreaAspectSubdivision)]
        [InlineData(Subdivision.EqualAreaCongruentSubdivision)]
        [InlineData(Subdivision.ReinhartTregenzaSubdivision)]
        public void HemisphereRingsCoverTheHemisphere(Subdivision subdivision)
        {
            // Whatever the scheme, the rings for 145 cells must start at the horizon, end at the
            // zenith and leave no elevation gaps between neighbours.
            var rings = Hemisphere.GetHemisphereRings(subdivision, 145);
            Assert.Equal(0, rings.First().Elevation.Min, 4);
            Assert.Equal(Math.PI / 2, rings.Last().Elevation.Max, 4);
            for (var i = 1; i < rings.Length; i++)
            {
                Assert.Equal(rings[i - 1].Elevation.Max, rings[i].Elevation.Min, 4);
                // CumulativeCellCount is a running prefix sum, so each ring starts where the
                // previous ring's cells end.
                Assert.Equal(rings[i - 1].CumulativeCellCount + rings[i - 1].CellCount, rings[i].CumulativeCellCount);
            }
        }

        [Fact]
        public void SerializationRoundTripsACyclopsObject()
        {
            // A non-default interpolation and colour space make the round trip carry every field,
            // not just the defaults.
            var gradient = new Gradient(new List<Color> { Color.Red, Color.Blue }, new List<double> { 0, 1 }, Interpolation.Cosine, ColourSpace.HSVLeft);
            var location = new Location(10, 20, 1, "Country", "District", "Address");
            Assert.Equal(gradient, gradient.Serialize().Deserialize<Gradient>());
            Assert.Equal(location, location.Serialize().Deserialize<Location>());
            var metal = Material.Metal("Steel", Color.Gray, 0.7, 0.2);
            var readMetal = metal.Serialize().Deserialize<Material>();
            Assert.Equal(metal, readMetal);
            // Checking the read copy's Specularity shows the 0.7 given to Metal survives
            // serialization as that field.
            Assert.Equal(0.7, readMetal.Specularity);
            // The material kind takes part in equality, and EpsilonEquals must catch a 0.7 versus
            // 0.9 gap far above 1e-6.
            Assert.NotEqual(metal, Material.Plastic("Steel", Color.Gray, 0.7, 0.2));
            Assert.False(metal.EpsilonEquals(Material.Metal("Steel", Color.Gray, 0.9, 0.2), 1e-6));
        }

        [Fact]
        public void ObjectsBuiltAlikeAreEqualAndHashAlike()
        {
            // Each factory is called twice with 5; equal results with equal hashes show the
            // factories are deterministic for a given argument and that Equals and GetHashCode
            // agree.
            foreach (var build in new Func<int, object>[] { Gradient.Random, Mesh.Random, Polyline.Random, GeometryGroup.Random, ShadingMask.Random, Sky.Random, SkySeries.Random, TimePattern.Random, SunlightObstructionResult.Random, Weather.Random })
            {
                object a = build(5), b = build(5);
                Assert.Equal(a, b);
                Assert.Equal(a.GetHashCode(), b.GetHashCode());
            }
        }

        [Fact]
        public void SamplingSettingsRejectInvalidValues()
        {
            Assert.True(new SamplingSettings(AnalysisQuality.High).IsValid(out _));
            // An invalid roulette depth must throw and name RouletteDepth as the parameter.
            var exception = Assert.Throws<ArgumentOutOfRangeException>(() => new SamplingSettings(2, 1, 2, 0.5f));
            Assert.Equal("RouletteDepth", exception.ParamName);
            // Zero is rejected by the single-argument constructor.
            Assert.Throws<ArgumentOutOfRangeException>(() => new SamplingSettings(0));
        }

        [Fact]
        public void BuildIsNotExpiredRightAfterTheBuild()
        {
            Assert.True(BuildInfo.IsValid);
            Assert.False(BuildInfo.IsExpired());
            // A freshly built assembly must have between 89 and 90 days left before it expires.
            Assert.InRange(BuildInfo.GetTimeUntilExpiration().TotalDays, 89, 90);
        }
    }
}
