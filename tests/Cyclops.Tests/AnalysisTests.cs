/*
 * Integration tests that run the shading-mask, sunlight-hour, radiation and daylight analyses
 * around a 2 m box and compare their outputs with closed-form sky and sun numbers. A point above
 * the box sees the whole sky and a point inside sees none, so each expected value reduces to
 * simple irradiance arithmetic. The shared fixtures are built once: the 145-cell hemisphere and a
 * Weather read from a generated EPW file are lazy, so the file is written under the host's config
 * folder only when a test first needs it. Masks produces the same shading masks that the radiation
 * and daylight tests then feed with skies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyclops.Instructions.Environment;
using Cyclops.Native;
using Cyclops.Objects;
using Cyclops.Objects.Enums;
using Cyclops.Objects.Environment;
using Cyclops.Objects.Geometry;
using Cyclops.Objects.Primitive;
using Cyclops.Objects.Sampling;
using Xunit;

namespace Cyclops.Tests
{
    public class AnalysisTests
    {
        /// <summary>
        /// Longitude 0 gives timezone 0, matching the GMT data that WriteGeneratedEpw writes by
        /// default.
        /// </summary>
        private static readonly Location London = new Location(51.48, 0);
        /// <summary>
        /// One day from midnight to midnight; the tests treat it as 24 hourly times, with entry 12
        /// being 12:30.
        /// </summary>
        internal static readonly TimePattern Midsummer = new TimePattern(new DateTime(2001, 6, 21, 0, 0, 0), new DateTime(2001, 6, 22, 0, 0, 0));
        internal static readonly DateTime Noon = new DateTime(2001, 6, 21, 12, 30, 0);
        /// <summary>
        /// Lazy, so the hemisphere every test shares is built once and only on first use.
        /// </summary>
        internal static readonly Lazy<Hemisphere> Dome = new Lazy<Hemisphere>(() => new Hemisphere(145));
        /// <summary>
        /// Lazy, so the EPW file is written and parsed at most once per run; the Y axis is passed
        /// as north, which the later sun-direction checks rely on.
        /// </summary>
        internal static readonly Lazy<Weather> GeneratedWeather = new Lazy<Weather>(() => new Weather(WriteGeneratedEpw(), Vector3d.YAxis, LuminousEfficacyModel.AllWeatherEfficacyModel));

        // An up-facing point 4 m above a closed 2 m box, and one inside the box.
        private static readonly List<AnalysisPoint> OpenAndEnclosed = new List<AnalysisPoint> { Point(0, 0, 5), Point(0, 0, 0) };

        /// <summary>
        /// The normal defaults to +Z, so the points face up unless told otherwise.
        /// </summary>
        private static AnalysisPoint Point(double x, double y, double z, double dx = 0, double dy = 0, double dz = 1)
        {
            return new AnalysisPoint(new Point3d(x, y, z), new Vector3d(dx, dy, dz));
        }

        internal static GeometryGroup Box(string name, IntersectionType type = IntersectionType.Target, double x = 0)
        {
            // The box spans x±1 and −1..1 in Y and Z, giving 2 m sides; x moves it along X.
            var mesh = Mesh.CreateFromBox(new Box(Plane.XY, new Interval(x - 1, x + 1), new Interval(-1, 1), new Interval(-1, 1)));
            // A single identity transform places the mesh once, exactly where it was built.
            return new GeometryGroup(name, new List<Geometry> { new Geometry(mesh, "Concrete", 0) }, new VisibilityMask(),
                new List<Transform> { new Transform() }, type);
        }

        internal static SunRig MidsummerSunRig() => new SunRig(Vector3d.YAxis, London, Midsummer);

        /// <summary>
        /// Index 0 of this rig is the 12:30 sun, the same instant as Midsummer's entry 12.
        /// </summary>
        internal static SunRig NoonSunRig() => new SunRig(Vector3d.YAxis, London, new TimePattern(new List<DateTime> { Noon }));

        /// <summary>
        /// 0.2 is the ground reflectance that the ground-luminance checks below divide by π.
        /// </summary>
        private static SkySeries Series(Weather weather) => new SkySeries(weather, Dome.Value, Midsummer, 0.2f, LuminanceComponents.DirectAndDiffuse);

        private static List<ShadingMask> Masks()
        {
            // The box is the only scene object, so masks[0] is the open point and masks[1] the
            // enclosed one.
            ShadingMaskAnalysis.RunShadingMaskAnalysis(null, new List<SceneObject> { Box("box") }, OpenAndEnclosed, Dome.Value,
                new SamplingSettings(60), new VisibilityMask(), out var masks);
            return masks;
        }

        private static double Dot(Vector3f a, Vector3f b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        private static void Near(double expected, double actual, double relative = 0.01)
        {
            // The tolerance is relative, 1 % by default; when expected is 0 the range collapses to
            // exactly 0.
            Assert.InRange(actual, expected - relative * Math.Abs(expected), expected + relative * Math.Abs(expected));
        }

        // London, GMT, unless told otherwise; 100 W/m2 diffuse and 500 W/m2 direct normal from 06:30 to 17:30 every day, night otherwise.
        internal static string WriteGeneratedEpw(string location = "Generated,-,-,-,000000,51.48,0,0,10")
        {
            // In the EPW LOCATION layout the default string gives latitude 51.48, longitude 0,
            // timezone 0 and elevation 10.
            var lines = new List<string> { "LOCATION," + location, "DATA PERIODS,1,1,Data,Monday,1/1,12/31" };
            // Hourly steps through 2001, a non-leap year, give 8760 rows.
            for (var time = new DateTime(2001, 1, 1); time.Year == 2001; time = time.AddHours(1))
            {
                // Hours 6 to 17 are lit; EPW hours are 1-based, so these become rows 7 to 18.
                var light = time.Hour >= 6 && time.Hour < 18 ? 1 : 0;
                // Only the direct normal (500) and diffuse horizontal (100) radiation columns
                // change with the hour; every other column is the same in each row.
                lines.Add($"2001,{time.Month},{time.Day},{time.Hour + 1},60,-,15,10,70,101325,0,0,300,0,{500 * light},{100 * light}," +
                          "0,0,0,0,180,2,5,5,20,77777,9,999999999,10,0.1,0,88");
            }
            // The file is named after the first location field, so each location string gets its
            // own file, and the folder is created if missing.
            var path = Path.Combine(Directory.CreateDirectory(GhHost.ConfigFolder).FullName, location.Split(',')[0] + ".epw");
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void SunRigFollowsTheSunAndTheHemisphereCoversTheSky()
        {
            var sunRig = MidsummerSunRig();
            // The rig keeps one unit vector per time, below-horizon suns included, so index 12 is
            // 12:30.
            var noon = sunRig.SunDirections[12];
            Assert.All(sunRig.SunDirections, d => Assert.Equal(1, d.Length(), 4));
            Assert.InRange(Math.Asin(noon.Z) * 180 / Math.PI, 60.5, 62); // 90 - 51.48 + 23.44 at solar noon
            Assert.True(noon.Y < 0 && noon.X < 0); // south, just past solar noon
            Assert.Equal(16, sunRig.SunDirectionsAboveHorizon.Count); // 04:30 to 19:30

            var cells = Dome.Value.HemisphereCells;
            var mesh = Hemisphere.GetHemisphereMesh(Dome.Value, new Point3d(), 1);
            // The cells must tile the sky: their solid angles sum to 2π, and face i of the drawn
            // mesh must point like cell i, which checks that the mesh keeps cell order.
            Assert.Equal(2 * Math.PI, cells.Sum(c => c.AngularArea), 3);
            Assert.Equal(cells.Length, mesh.Faces.Count);
            for (var i = 0; i < cells.Length; i++)
            {
                var face = mesh.Faces[i];
                // Triangular faces repeat a corner in D, so only their first three corners are
                // averaged.
                var corners = new[] { face.A, face.B, face.C, face.D }.Take(face.IsQuad() ? 4 : 3).Select(k => mesh.Vertices[k]).ToList();
                var centre = new Vector3f(corners.Average(p => p.X), corners.Average(p => p.Y), corners.Average(p => p.Z));
                // A cosine above 0.97, about 14°, allows for a flat face's centroid lying off its
                // cell's direction.
                Assert.True(Dot(centre, cells[i].Direction) / centre.Length() > 0.97, $"cell {i} is not drawn as face {i}");
            }
        }

        [Fact]
        public void WeatherFromAnEpwFileGivesSkyInstancesAndSeries()
        {
            var weather = GeneratedWeather.Value;
            // Day 172 of 2001 is 21 June, so (172 − 1) · 24 + 12 picks its 12:30 sun from the
            // year-long rig.
            var sun = weather.SunRig.SunDirections[(172 - 1) * 24 + 12];
            Assert.Equal(8760, weather.WeatherData.Count);
            // A dark hour falls back to the CIE standard overcast coefficients.
            Assert.Equal(new SkyCoefficients(SkyType.S01_CIEStandardOvercastSky), weather.WeatherData[new DateTime(2001, 6, 21, 1, 30, 0)].Item2);
            Assert.True(weather.WeatherData[Noon].Item2.C > 0); // a sunny hour has a bright circumsolar region

            var sky = new SkyInstance(weather, Dome.Value, Noon, 0.2f, LuminanceComponents.DirectAndDiffuse);
            // Ground luminance is reflectance times global horizontal irradiance over π: 0.2 ·
            // (100 + 500 · sun.Z) / π, where sun.Z is the sine of the sun's elevation.
            Near(0.2 * (100 + 500 * sun.Z) / Math.PI, sky.GroundLuminance.TotalRadiance);
            // Direct radiance lands in exactly one cell, the sun's.
            Assert.Single(sky.LuminanceCells, c => c.DirectRadiance > 0);
            var leapDay = new SkyInstance(weather, Dome.Value, new DateTime(2004, 2, 29, 12, 0, 0), 0.2f, LuminanceComponents.DirectAndDiffuse);
            // The year is ignored, and 29 February, which a 2001 file lacks, must give the 28
            // February sky at the same hour.
            Assert.True(leapDay.EpsilonEquals(new SkyInstance(weather, Dome.Value, new DateTime(2001, 2, 28, 12, 0, 0), 0.2f, LuminanceComponents.DirectAndDiffuse), 1e-6));

            var series = Series(weather);
            Assert.Equal(24, series.Skies.Count);
            // Skies[12] is 12:30, the same instant as sky.
            Assert.True(series.Skies[12].EpsilonEquals(sky, 1e-3));
            Assert.All(series.Skies[2].LuminanceCells, c => Assert.Equal(0f, c.TotalRadiance)); // 02:30
            // Each cell of the cumulative sky must equal the mean of that cell over the 24 skies,
            // within 0.01 %.
            for (var c = 0; c < Dome.Value.HemisphereCells.Length; c++)
                Near(series.Skies.Average(s => s.LuminanceCells[c].TotalLuminance), series.CumulativeSky.LuminanceCells[c].TotalLuminance, 1e-4);
        }

        [Fact]
        public void SkyInstancesComeFromIrradianceOrACieSkyType()
        {
            var sun = NoonSunRig().SunDirections[0];
            // Direct normal 600 and diffuse horizontal 100 W/m2, as the ground checks below show:
            // 0.2 · 100 / π and 0.2 · 600 · sun.Z / π.
            var measured = new SkyInstance(600, 100, NoonSunRig(), Dome.Value);
            var sunCell = Array.FindIndex(measured.LuminanceCells, c => c.DirectRadiance > 0);
            // The one lit cell must lie within about 14° of the noon sun.
            Assert.True(Dot(Dome.Value.HemisphereCells[sunCell].Direction, sun) > 0.97);
            Assert.Single(measured.LuminanceCells, c => c.DirectRadiance > 0);
            Near(0.2 * 100 / Math.PI, measured.GroundLuminance.DiffuseRadiance);
            Near(0.2 * 600 * sun.Z / Math.PI, measured.GroundLuminance.DirectRadiance);

            var overcast = new SkyInstance(SkyType.S01_CIEStandardOvercastSky, NoonSunRig(), Dome.Value);
            var clear = new SkyInstance(SkyType.S12_CIEStandardClearSky_LowTurbidity, NoonSunRig(), Dome.Value);
            Assert.All(overcast.LuminanceCells, c => Assert.Equal(0f, c.DirectLuminance));
            // The overcast sky has no sun term, and its last cell must be far brighter than its
            // first.
            Assert.True(overcast.LuminanceCells.Last().DiffuseLuminance > 2.5 * overcast.LuminanceCells.First().DiffuseLuminance); // zenith vs horizon
            // The clear CIE sky must put its sun in the same cell as the measured sky.
            Assert.Equal(sunCell, Array.FindIndex(clear.LuminanceCells, c => c.DirectLuminance > 0));
        }

        [Fact]
        public void ShadingMasksSeeTheOpenSkyAndNothingInsideABox()
        {
            // The third point is 0.5 m beyond the box's +X face.
            var points = new List<AnalysisPoint>(OpenAndEnclosed) { Point(1.5, 0, 0, 1, 0, 0) }; // facing away from the box
            ShadingMaskAnalysis.RunShadingMaskAnalysis(null, new List<SceneObject> { Box("box") }, points, Dome.Value,
                new SamplingSettings(60), new VisibilityMask(), out var masks);

            // An unobstructed up-facing point sums to π, the cosine-weighted hemisphere, and sees
            // no ground.
            Assert.Equal(Math.PI, masks[0].ShadingFactors.Sum(), 2);
            Assert.Equal(0, masks[0].GroundShadingFactor);
            Assert.Equal(0, masks[1].ShadingFactors.Sum() + masks[1].GroundShadingFactor);
            // The sideways point splits its view: half the cosine-weighted total goes to sky and
            // half to ground, with the box behind it out of view.
            Assert.Equal(Math.PI / 2, masks[2].ShadingFactors.Sum(), 2);
            Assert.Equal(Math.PI / 2, masks[2].GroundShadingFactor, 2);
        }

        [Fact]
        public void SunlightHoursCountTheSunsInFrontOfUnshadedPoints()
        {
            var sunRig = MidsummerSunRig();
            var points = new List<AnalysisPoint>(OpenAndEnclosed) { Point(0, 0, 5, 0, 1, 0) }; // facing north
            SunlightHourAnalysis.SunlightHourAnalysisMethod(null, new List<SceneObject> { Box("box") }, sunRig, points, new VisibilityMask(), out var hours);

            // Only suns with a northward component reach the north-facing point; in a London
            // midsummer the early and late suns rise and set north of east–west.
            var north = sunRig.SunDirectionsAboveCutOff.Count(d => d.Y > 0);
            Assert.InRange(north, 1, 8);
            // One count per point, in point order: the open point gets every sun above the
            // cut-off, the enclosed point none.
            Assert.Equal(new double[] { sunRig.SunDirectionsAboveCutOff.Count, 0, north }, hours);
        }

        [Fact]
        public void RadiationReachesTheOpenPointOnly()
        {
            var masks = Masks();
            var sun = NoonSunRig().SunDirections[0];
            var irradiance = RadiationAnalysis.PointInTimeIrradiance(masks, new SkyInstance(600, 100, NoonSunRig(), Dome.Value));
            // Irradiance on the open up-facing point is diffuse plus direct times sun height: 100
            // + 600 · sun.Z.
            Near(100 + 600 * sun.Z, irradiance[0]);
            Assert.Equal(0, irradiance[1]);

            var weather = GeneratedWeather.Value;
            // Re-timing the year rig to Midsummer lines suns[i] up with Midsummer.DateTimes[i].
            var suns = weather.SunRig.FromNewTimePattern(Midsummer).SunDirections;
            // The expected mean global horizontal irradiance over the 24 hours, with suns below
            // the horizon clamped to zero.
            var global = Midsummer.DateTimes.Select(t => weather.WeatherData[t].Item1)
                .Select((w, i) => w.DiffuseHorizontalRadiation + w.DirectNormalRadiation * Math.Max(0, suns[i].Z)).Average();
            var radiation = RadiationAnalysis.CumulativeRadiation(masks, Series(weather), out var average);
            Near(global, average[0]);
            Assert.Equal(average[0] * 24 / 1000, radiation[0], 6); // kWh/m2 over the 24 hours
            Assert.Equal(0, radiation[1]);
        }

        [Fact]
        public void DaylightFactorIsOneInTheOpenAndZeroInsideTheBox()
        {
            var masks = Masks();
            var clear = new SkyInstance(SkyType.S12_CIEStandardClearSky_LowTurbidity, NoonSunRig(), Dome.Value);
            // Both daylight factors are fractions, so an unobstructed point gives 1.
            var fixedLuminance = DaylightAnalysis.DaylightFactorFixedLuminance(masks);
            var skyInstance = DaylightAnalysis.DaylightFactorSkyInstance(masks, clear);
            var illuminance = DaylightAnalysis.PointInTimeIlluminance(masks, clear);

            Near(1, fixedLuminance[0]);
            Near(1, skyInstance[0]);
            // Inverting ground luminance = 0.2 · E / π gives E = π / 0.2 · ground luminance.
            Near(Math.PI / 0.2 * clear.GroundLuminance.TotalLuminance, illuminance[0]); // the ground reflects 20 % of it
            Assert.Equal(new double[] { 0, 0, 0 }, new[] { fixedLuminance[1], skyInstance[1], illuminance[1] });
        }

        [Fact]
        public void DaylightMetricsFollowTheHoursOfDaylight()
        {
            var masks = Masks();
            var series = Series(GeneratedWeather.Value);
            var mean = DaylightAnalysis.DaylightMetrics(masks, series, out var min, out var max);
            var autonomy = DaylightAnalysis.DaylightAutonomy(out var continuous, masks, series, 1);
            var useful = DaylightAnalysis.UsefulDaylightIlluminance(masks, series, new Interval(1, 1e9), out var low, out var high);

            // 12 of the 24 hours have daylight, all of it far above 1 lux.
            Assert.Equal(0, min[0]);
            // With half the hours dark, the mean cannot exceed half the maximum; the 0.1 lower
            // bound allows for uneven daytime values.
            Assert.InRange(mean[0], 0.1 * max[0], 0.5 * max[0]);
            Assert.Equal(new double[] { 50, 50 }, new[] { autonomy[0], continuous[0] });
            // With a range from 1 lux upwards, lit hours count as useful and dark hours as low,
            // and none as high.
            Assert.Equal(new double[] { 50, 50, 0 }, new[] { useful[0], low[0], high[0] });
            // The enclosed point never gets light, so every hour is below range and low is 100 %.
            Assert.Equal(new double[] { 0, 0, 0, 100 }, new[] { max[1], autonomy[1], useful[1], low[1] });
        }

        [Fact]
        public void AnalysesRejectMissingInputsAndUnknownPipelines()
        {
            var box = new List<SceneObject> { Box("box") };
            // An empty point list is rejected as out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => SunlightHourAnalysis.SunlightHourAnalysisMethod(null, box, MidsummerSunRig(),
                new List<AnalysisPoint>(), new VisibilityMask(), out _));
            // An empty scene raises a warning exception.
            Assert.Throws<CyclopsWarningException>(() => ShadingMaskAnalysis.RunShadingMaskAnalysis(null, new List<SceneObject>(), OpenAndEnclosed,
                Dome.Value, new SamplingSettings(10), new VisibilityMask(), out _));
            using (var core = new CoreEdit())
            {
                // An unknown pipeline name must raise a core exception whose message quotes the
                // name.
                var exception = Assert.Throws<CyclopsCoreException>(() => core.RunAnalysis("NoSuchAnalysis"));
                Assert.Contains("NoSuchAnalysis", exception.Message);
            }
        }
    }
}
