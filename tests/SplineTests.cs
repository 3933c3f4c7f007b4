/*
 * Tests WeavePathAPI.MultiLayer_Zigzag_Spline, which turns taught poses (X, Y, Z, RX, RY, RZ) into
 * a sampled path. The arguments are the poses, a weave width, a step and a layer offset. The tests
 * check the end poses, step lengths, passage near the middle poses and RZ blending. They also
 * check that weave points sit across the curve, that the offset matches Offset_Point_Line, and
 * that a repeated pose is dropped. Each test builds its poses fresh through Taught(), so inserting
 * into one list leaves the others unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeavePath;
using Xunit;

namespace Tests
{
    public class SplineTests
    {
        /// <summary>
        /// xUnit creates a new instance of the test class for every test, so no state carries from
        /// one test to the next through this field.
        /// </summary>
        readonly WeavePathAPI api = new WeavePathAPI();
        // Tool pointing down, turning about the vertical from the second pose on.
        static List<double[]> Taught() => new List<double[]>
        {
            new double[] { 0, 0, 0, 180, 0, 90 },
            new double[] { 50, 20, 0, 180, 0, 90 },
            new double[] { 100, 0, 0, 180, 0, 120 },
            new double[] { 130, 30, 10, 180, 0, 120 },
        };
        /// <summary>
        /// Five zero slots, the same length as the full offset array ml used below.
        /// </summary>
        static readonly double[] NoOffset = new double[5];

        /// <summary>
        /// Only the first three slots are used, so distances are positional and ignore orientation.
        /// </summary>
        static double Dist(double[] a, double[] b) =>
            Math.Sqrt(Math.Pow(a[0] - b[0], 2) + Math.Pow(a[1] - b[1], 2) + Math.Pow(a[2] - b[2], 2));
        static double[] Sub(double[] a, double[] b) => new[] { a[0] - b[0], a[1] - b[1], a[2] - b[2] };
        static double Dot(double[] a, double[] b) => a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
        /// <summary>
        /// Compares all six slots numerically to six decimals, so angles must match exactly rather
        /// than modulo 360.
        /// </summary>
        static void SamePose(double[] expected, double[] actual)
        {
            for (int j = 0; j < 6; j++)
                Assert.Equal(expected[j], actual[j], 6);
        }

        [Fact]
        public void WithoutWeave_RunsFromFirstToLastPoseThroughTheTaughtPoints_OneStepApart()
        {
            List<double[]> taught = Taught();
            // Width 0 means no weave; step 5.
            List<double[]> path = api.MultiLayer_Zigzag_Spline(taught, 0, 5, NoOffset);

            SamePose(taught[0], path[0]);
            SamePose(taught[3], path[^1]);
            // Every gap, including the last one into the end pose, must lie between 4.5 and 5.3
            // around the step of 5.
            for (int i = 1; i < path.Count; i++)
                Assert.InRange(Dist(path[i - 1], path[i]), 4.5, 5.3);
            // The curve passes through the middle poses, and the turn is blended along the way.
            Assert.Contains(path, p => Dist(p, taught[1]) < 2.6);
            // With steps of 5, the nearest sample to a point the curve passes through is about
            // half a step away, hence the 2.6 bound.
            Assert.Contains(path, p => Dist(p, taught[2]) < 2.6);
            double[] rz = path.Select(p => p[5]).ToArray();
            // RZ stays between the first and last taught RZ, 90 and 120.
            Assert.All(rz, r => Assert.InRange(r, 90 - 1e-6, 120 + 1e-6));
            // A value strictly inside 95..115 shows the turn is blended rather than jumped, and
            // the loop shows it never turns back.
            Assert.Contains(rz, r => r > 95 && r < 115);
            for (int i = 1; i < rz.Length; i++)
                Assert.True(rz[i] >= rz[i - 1] - 1e-6);
        }

        [Fact]
        public void WithWidth_PointsAlternateSidesOfTheCurveAtHalfTheWidth()
        {
            // Weaving samples every half pitch, so the centre line is the unwoven path at half the pitch.
            List<double[]> centre = api.MultiLayer_Zigzag_Spline(Taught(), 0, 2, NoOffset);
            // Width 4 with step 4 samples every 2, matching the centre path's step.
            List<double[]> path = api.MultiLayer_Zigzag_Spline(Taught(), 4, 4, NoOffset);

            Assert.Equal(centre.Count, path.Count);
            SamePose(Taught()[3], path[^1]);
            // The last point is the end pose itself (checked above), so it has no side offset to
            // test.
            for (int i = 0; i < path.Count - 1; i++)
            {
                double[] side = Sub(path[i], centre[i]);
                // Half the width: 4 / 2 = 2.
                Assert.Equal(2, Math.Sqrt(Dot(side, side)), 6);
                // Across the curve, and on the other side from the neighbour.
                Assert.Equal(0, Dot(side, Sub(centre[i + 1], centre[i])), 6);
                if (i > 0)
                    Assert.True(Dot(side, Sub(path[i - 1], centre[i - 1])) < 0);
            }
        }

        [Fact]
        public void Offset_IsAppliedAsOnALine_AndShortArraysCountMissingSlotsAsZero()
        {
            // Two poses make a straight spline, which must carry the offset as Offset_Point_Line does.
            List<double[]> two = Taught().Take(2).ToList();
            double[] ml = { 2, 1, 5, 0, 0 };
            var (p1, p2) = api.Offset_Point_Line(two[0], two[1], ml);
            List<double[]> path = api.MultiLayer_Zigzag_Spline(two, 0, 5, ml);
            SamePose(p1, path[0]);
            SamePose(p2, path[^1]);
            // The service hands over a three-value normal.
            List<double[]> shortPath = api.MultiLayer_Zigzag_Spline(two, 0, 5, new double[] { 2, 1, 5 });
            Assert.Equal(path.Count, shortPath.Count);
            Assert.Equal(path[^1], shortPath[^1]);
        }

        [Fact]
        public void RepeatedTaughtPoint_IsDropped_NotTurnedIntoNaN()
        {
            List<double[]> taught = Taught();
            // Clone inserts an equal but separate array directly after the first pose.
            taught.Insert(1, (double[])taught[0].Clone());
            List<double[]> path = api.MultiLayer_Zigzag_Spline(taught, 4, 4, NoOffset);

            Assert.All(path, p => Assert.DoesNotContain(p, double.IsNaN));
            // The same count as the plain poses shows the duplicate adds no samples.
            Assert.Equal(api.MultiLayer_Zigzag_Spline(Taught(), 4, 4, NoOffset).Count, path.Count);
        }
    }
}
