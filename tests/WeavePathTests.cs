using System;
using System.Collections.Generic;
using WeavePath;
using Xunit;

namespace Tests
{
    public class WeavePathTests
    {
        private readonly WeavePathAPI api = new WeavePathAPI();

        private static void SameAngle(double expected, double actual)
        {
            Assert.Equal(0, Math.IEEERemainder(actual - expected, 360), 6);
        }

        private static void SameMatrix(MatrixCS expected, MatrixCS actual)
        {
            double[,] e = expected.getContent(), a = actual.getContent();
            Assert.Equal(e.GetLength(0), a.GetLength(0));
            Assert.Equal(e.GetLength(1), a.GetLength(1));
            for (int i = 0; i < e.GetLength(0); i++)
                for (int j = 0; j < e.GetLength(1); j++)
                    Assert.Equal(e[i, j], a[i, j], 6);
        }

        private static MatrixCS Vec(double x, double y, double z)
        {
            return new MatrixCS(new double[,] { { x }, { y }, { z } });
        }

        [Fact]
        public void PoseConversions_RoundTripInTheRzRyRxConvention()
        {
            foreach (double[] pose in new[]
            {
                new double[] { 10, -20, 30, 170, -35, 80 },
                new double[] { 1, 2, 3, -90, 45, -120 },
                new double[] { 0, 0, 0, 180, 0, 0 },
            })
            {
                MatrixCS H = MatrixCS.ConvertTSFtoH(pose);
                double[] back = new double[6];
                MatrixCS.ConvertHtoTSF(H, back, true);
                for (int i = 0; i < 3; i++) Assert.Equal(pose[i], back[i], 9);
                for (int i = 3; i < 6; i++) SameAngle(pose[i], back[i]);

                // R = Rz(rz)*Ry(ry)*Rx(rx), the translation in the last column.
                MatrixCS R = MatrixCS.ConvertTSFtoH(new double[] { 0, 0, 0, 0, 0, pose[5] })
                    * MatrixCS.ConvertTSFtoH(new double[] { 0, 0, 0, 0, pose[4], 0 })
                    * MatrixCS.ConvertTSFtoH(new double[] { 0, 0, 0, pose[3], 0, 0 });
                SameMatrix(MatrixCS.getRfH(R), MatrixCS.getRfH(H));
                SameMatrix(Vec(pose[0], pose[1], pose[2]), MatrixCS.getTfH(H));

                // The quaternion's Euler angles go straight back into ConvertTSFtoH.
                MatrixCS e = new Quaternion(pose[3], pose[4], pose[5]).toEulerVec();
                for (int i = 0; i < 3; i++) SameAngle(pose[i + 3], e.getElement(i, 0));
            }

            // rz = 90 turns the x axis onto y.
            Assert.Equal(1, MatrixCS.ConvertTSFtoH(new double[] { 0, 0, 0, 0, 0, 90 }).getElement(1, 0), 9);

            // At ry = 90 the angles are not unique, but they give the same transform back.
            MatrixCS G = MatrixCS.ConvertTSFtoH(new double[] { 5, 6, 7, 30, 90, 40 });
            double[] g = new double[6];
            MatrixCS.ConvertHtoTSF(G, g, true);
            SameMatrix(G, MatrixCS.ConvertTSFtoH(g));
        }

        [Fact]
        public void Inverse_IsGeneral()
        {
            MatrixCS H = MatrixCS.ConvertTSFtoH(new double[] { 100, -50, 20, 12, -34, 56 });
            SameMatrix(new MatrixCS(4, 4, true), ~H * H);

            // GetCircleCenter inverts a non-orthogonal 3x3.
            double[] c = api.GetCircleCenter(new double[] { 1, 0, 0, 180, 0, 0 }, new double[] { 0, 1, 0, 0, 0, 0 }, new double[] { -1, 0, 0, 0, 0, 0 });
            Assert.Equal(new double[] { 0, 0, 0, 180, 0, 0 }, c, (x, y) => Math.Abs(x - y) < 1e-9);
            double[] p1 = { 12, 3, -4, 0, 0, 0 }, p2 = { 5, 17, 9, 0, 0, 0 }, p3 = { -8, 1, 6, 0, 0, 0 };
            c = api.GetCircleCenter(p1, p2, p3);
            double r = api.GetTwoPointDistance(c, p1);
            Assert.Equal(r, api.GetTwoPointDistance(c, p2), 6);
            Assert.Equal(r, api.GetTwoPointDistance(c, p3), 6);
            // In the plane of the three points.
            MatrixCS n = (Vec(p2[0] - p1[0], p2[1] - p1[1], p2[2] - p1[2])) * (Vec(p3[0] - p1[0], p3[1] - p1[1], p3[2] - p1[2]));
            Assert.Equal(0, n ^ Vec(c[0] - p1[0], c[1] - p1[1], c[2] - p1[2]), 6);

            // Collinear points make the matrix singular.
            Assert.Throws<MatrixCsException>(() => api.GetCircleCenter(new double[] { 0, 0, 0 }, new double[] { 1, 1, 1 }, new double[] { 2, 2, 2 }));
        }

        [Fact]
        public void Operators_CrossOnlyForTwoVectors()
        {
            SameMatrix(Vec(0, 0, 1), Vec(1, 0, 0) * Vec(0, 1, 0));
            Assert.Equal(32, Vec(1, 2, 3) ^ Vec(4, 5, 6), 9);
            MatrixCS Rz90 = MatrixCS.getRfH(MatrixCS.ConvertTSFtoH(new double[] { 0, 0, 0, 0, 0, 90 }));
            SameMatrix(Vec(-2, 1, 3), Rz90 * Vec(1, 2, 3));
            SameMatrix(Vec(3, -1, 0), Vec(4, 1, 2) - 0.5 * Vec(2, 4, 4));
        }

        [Fact]
        public void SlerpInterp_TakesTheShortWayUnlessFlipped()
        {
            Quaternion a = new Quaternion(0, 0, 170), b = new Quaternion(0, 0, -170);
            SameAngle(170, api.SlerpInterp(ref a, ref b, 0, 0.5, false).toEulerVec().getElement(2, 0));
            SameAngle(-170, api.SlerpInterp(ref a, ref b, 1, 0.5, false).toEulerVec().getElement(2, 0));
            // 20 degrees apart through 180, or 340 degrees the other way through 0.
            SameAngle(180, api.SlerpInterp(ref a, ref b, 0.5, 0.5, false).toEulerVec().getElement(2, 0));
            SameAngle(0, api.SlerpInterp(ref a, ref b, 0.5, 0.5, true).toEulerVec().getElement(2, 0));
            SameAngle(-170, api.SlerpInterp(ref a, ref b, 1, 0.5, true).toEulerVec().getElement(2, 0));
        }

        [Fact]
        public void GetZigzag_Line_SwingsAmpAcrossTheLineAtHalfPitch()
        {
            List<double[]> path = api.GetZigzag_Line(new double[] { 0, 0, 0, 180, 0, 0 }, new double[] { 50, 0, 0, 180, 0, 0 }, 2, 8, 0);
            // round(50*2/8) = 12 points, point i at i*freq/2 along the line and ±amp/2 across it.
            Assert.Equal(12, path.Count);
            for (int i = 0; i < path.Count; i++)
            {
                Assert.Equal(i * 4.0, path[i][0], 6);
                Assert.Equal(1, Math.Abs(path[i][1]), 6);
                Assert.Equal(0, path[i][2], 6);
                SameAngle(180, path[i][3]);
                if (i > 0) Assert.True(path[i][1] * path[i - 1][1] < 0);
            }

            // A tilt beta shifts odd points forward by delta_L; point 0 is clamped at p1.
            path = api.GetZigzag_Line(new double[] { 0, 0, 0, 180, 0, 0 }, new double[] { 50, 0, 0, 180, 0, 0 }, 2, 8, 0.1);
            double deltaL = 2 * (1 / Math.Tan(Math.PI / 4 - 0.1) - 1);
            Assert.Equal(0, path[0][0], 6);
            Assert.Equal(4 + deltaL, path[1][0], 6);
            Assert.Equal(8 - deltaL, path[2][0], 6);
        }

        [Fact]
        public void GetZigzag_Arc_SwingsAmplitudeAroundTheArc()
        {
            // Half circle of radius 10 about the origin; amp 4 swings 2 in and out.
            List<double[]> path = api.GetZigzag_Arc(new double[] { 10, 0, 0, 180, 0, 0 }, new double[] { 0, 10, 0, 180, 0, 0 }, new double[] { -10, 0, 0, 180, 0, 0 }, 4, 2);
            Assert.True(path.Count > 10);
            double lastAngle = -1;
            for (int i = 0; i < path.Count; i++)
            {
                double r = Math.Sqrt(path[i][0] * path[i][0] + path[i][1] * path[i][1]);
                Assert.Equal(2, Math.Abs(r - 10), 6);
                Assert.Equal(0, path[i][2], 6);
                if (i > 0) Assert.NotEqual(r > 10, Math.Sqrt(path[i - 1][0] * path[i - 1][0] + path[i - 1][1] * path[i - 1][1]) > 10);
                double angle = Math.Atan2(path[i][1], path[i][0]);
                Assert.True(angle > lastAngle);
                lastAngle = angle;
            }
            Assert.True(lastAngle > Math.PI - 0.1);

            // An odd amp keeps its half: amp 5 swings 2.5 in and out.
            path = api.GetZigzag_Arc(new double[] { 10, 0, 0, 180, 0, 0 }, new double[] { 0, 10, 0, 180, 0, 0 }, new double[] { -10, 0, 0, 180, 0, 0 }, 5, 2);
            Assert.All(path, p => Assert.Equal(2.5, Math.Abs(Math.Sqrt(p[0] * p[0] + p[1] * p[1]) - 10), 6));
        }

        [Fact]
        public void MultiLayer_Zigzag_Arc_WeavesAroundTheLayersArc()
        {
            // Quarter circle of radius 10 about the origin, torch pointing down; amp 2 swings 1
            // in and out. The layer offset [2, 1, ...] moves the arc 2 outwards and 1 up.
            double[] p1 = { 10, 0, 0, 180, 0, 0 }, p2 = { 10 * Math.Sqrt(0.5), 10 * Math.Sqrt(0.5), 0, 180, 0, 0 }, p3 = { 0, 10, 0, 180, 0, 0 };
            foreach ((double lift, double up) in new[] { (0.0, 0.0), (2.0, 1.0) })
            {
                List<double[]> path = api.MultiLayer_Zigzag_Arc(p1, p2, p3, 2, 2, new double[] { lift, up, 0, 0, 0 });
                Assert.True(path.Count > 10);
                foreach (double[] p in path)
                {
                    Assert.InRange(Math.Sqrt(p[0] * p[0] + p[1] * p[1]), 10 + lift - 1 - 1e-6, 10 + lift + 1 + 1e-6);
                    Assert.Equal(up, p[2], 6);
                }
                double[] end = path[path.Count - 1];
                Assert.Equal(0, end[0], 6);
                Assert.Equal(10 + lift, end[1], 6);
            }
        }

        [Fact]
        public void MultiLayer_Zigzag_Line_ShiftsTheLayerAndWeavesAroundIt()
        {
            double[] p1 = { 100, 100, 0, 180, 0, 0 }, p2 = { 160, 180, 0, 180, 0, 0 };
            // CC = 2: the layer moves 2 off the seam, split 45 degrees between the side and back
            // up the tool z axis (0, 0, -1).
            List<double[]> path = api.MultiLayer_Zigzag_Line(p1, p2, 2, 10, new double[] { 2, 0, 0, 0, 0 });
            Assert.Equal(21, path.Count);
            double[] last = path[path.Count - 1];
            MatrixCS seam = Vec(0.6, 0.8, 0);
            MatrixCS shift = Vec(last[0] - p2[0], last[1] - p2[1], last[2] - p2[2]);
            Assert.Equal(2, MatrixCS.Norm(shift, 2), 6);
            Assert.Equal(0, shift ^ seam, 6);
            Assert.Equal(-Math.Sqrt(2), shift ^ Vec(0, 0, -1), 6);
            for (int i = 0; i < path.Count - 1; i++)
            {
                // Half a pitch apart along the seam, amp/2 off the shifted line.
                MatrixCS d = Vec(path[i][0] - p1[0], path[i][1] - p1[1], path[i][2] - p1[2]) - shift;
                Assert.Equal(i * 5.0, d ^ seam, 6);
                Assert.Equal(1, MatrixCS.Norm(d - (d ^ seam) * seam, 2), 6);
            }

            // Seams of under one and of two and a half steps, and a short corner, with the torch
            // turning about z: every point is finite and turns no further than the end.
            foreach (double[] end in new[] { new double[] { 4, 0, 0, 180, 0, 20 }, new double[] { 15, 0, 0, 180, 0, 20 }, new double[] { 20, 0, 0, 180, 0, 90 } })
                foreach (double[] p in api.MultiLayer_Zigzag_Line(new double[] { 0, 0, 0, 180, 0, 0 }, end, 2, 6, new double[5]))
                {
                    Assert.InRange(p[0], -1e-6, end[0]);
                    Assert.InRange(p[5], -1e-6, end[5] + 1e-6);
                }
        }

        [Fact]
        public void MultiLayer_Zigzag_Line_Teach_KeepsEveryCornersOrientation()
        {
            double[] o = { 180, 0, 30 };
            List<double[]> path = api.MultiLayer_Zigzag_Line_Teach(
                new double[] { 0, 0, 0, 180, 0, 30 }, new double[] { 2, 3, 0, 180, 0, 30 },
                new double[] { 6, -3, 0, 180, 0, 30 }, new double[] { 50, 0, 0, 180, 0, 30 }, new double[] { 1, 0, 0, 0 });
            Assert.True(path.Count > 2);
            foreach (double[] p in path)
                for (int i = 0; i < 3; i++) SameAngle(o[i], p[i + 3]);
        }

        [Fact]
        public void Blend_Line_Percentage_CutsTheCornerAtBpPercent()
        {
            double[] p1 = { 0, 0, 0, 180, 0, 0 }, p2 = { 100, 0, 0, 180, 0, 0 }, p3 = { 100, 0, 100, 180, 0, 0 };
            List<double[]> path = api.Blend_Line_Percentage(p1, p2, p3, 2, 8, 20);
            // Bp = 20 starts the blend 20 before p2 (p11 = (80, 0, 0)) and ends it 20 after.
            Assert.Contains(path, p => api.GetTwoPointDistance(p, new double[] { 80, 0, 0 }) < 1e-6);
            Assert.Equal(0, api.GetTwoPointDistance(path[path.Count - 1], p3), 6);
            Assert.All(path, p => Assert.True(api.GetTwoPointDistance(p, p2) > 5));
            Assert.Contains(path, p => p[0] > 90 && p[2] > 5 && p[2] < 20);
        }

        [Fact]
        public void Get_Crescent_Sample_KeepsEveryPointOnOneOfTheTwoCircles()
        {
            // (a1, b1, r1, a2, b2, r2): circle 2 up-right of, below, and smaller than circle 1.
            foreach (double[] c in new[]
            {
                new double[] { 0, 0, 1, Math.Sqrt(0.5), Math.Sqrt(0.5), 1 },
                new double[] { 0, 0, 1, 0, -1, 1 },
                new double[] { 0, 0, 3, 1, 2.8, 2 },
            })
            {
                double[,] s = api.Get_Crescent_Sample(c[0], c[1], c[2], c[3], c[4], c[5]);
                for (int i = 0; i < s.GetLength(1); i++)
                {
                    // Undo the shift by half the first x and by r1/2.
                    double x = s[0, i] + s[0, 0], y = s[1, i] + c[2] / 2;
                    double e1 = Math.Abs(Math.Sqrt(Math.Pow(x - c[0], 2) + Math.Pow(y - c[1], 2)) - c[2]);
                    double e2 = Math.Abs(Math.Sqrt(Math.Pow(x - c[3], 2) + Math.Pow(y - c[4], 2)) - c[5]);
                    Assert.True(Math.Min(e1, e2) < 1e-9);
                }
            }

            // A radius off the 0.05 grid samples x just past circle 1.
            double[,] t = api.Get_Crescent_Sample(0, 0, 1.02, Math.Sqrt(0.5), Math.Sqrt(0.5), 1.02);
            foreach (double v in t) Assert.False(double.IsNaN(v));
        }

        [Fact]
        public void GetIntersectionPoints_ThrowsWhenOneCircleLiesInsideTheOther()
        {
            Assert.Throws<MatrixCsException>(() => api.GetIntersectionPoints(0, 0, 5, 1, 0, 1));
        }

        [Fact]
        public void Circle_R_IsInfiniteForCollinearPoints()
        {
            Assert.Equal(1, api.Circle_R(new double[] { 1, 0, 0 }, new double[] { -1, 0, 0 }, new double[] { 0, 1, 0 }), 9);
            // Here cosA rounds to just past -1.
            Assert.Equal(double.PositiveInfinity, api.Circle_R(new double[] { 0, 0, 0 }, new double[] { 3, 3, 3 }, new double[] { 1, 1, 1 }));
        }

        [Fact]
        public void GetCrescent_Line_PutsTheSecondCircleAStepAwayAt45Degrees()
        {
            // amp 1, step 1.5 along x: 4 crescents of 99 samples, crescent k shifted 1.5 k. Each
            // sample lies on circle 1 about (0.5, -0.5) or circle 2 about (0.5, -0.5) + 1.5 (cos
            // 45, sin 45), both of radius 1.
            List<double[]> path = api.GetCrescent_Line(new double[] { 0, 0, 0, 180, 0, 0 }, new double[] { 6, 0, 0, 180, 0, 0 }, 1, 1.5f);
            Assert.Equal(4 * 99 + 2, path.Count);
            double c = 1.5 * Math.Sqrt(0.5);
            for (int i = 1; i < path.Count - 1; i++)
            {
                double x = path[i][0] - 0.5 - 1.5 * ((i - 1) / 99), y = path[i][1] + 0.5;
                double e1 = Math.Abs(Math.Sqrt(x * x + y * y) - 1), e2 = Math.Abs(Math.Sqrt(Math.Pow(x - c, 2) + Math.Pow(y - c, 2)) - 1);
                Assert.True(Math.Min(e1, e2) < 1e-6);
            }
        }

        [Fact]
        public void ArcOffset_EndsAtP3AndCarriesTheOrientation()
        {
            // Two radians of a radius 10 circle, p2 halfway; the radial mode widens it by 1.
            double[] p1 = { 10, 0, 0, 180, 0, 0 }, p2 = { 10 * Math.Cos(1.0), 10 * Math.Sin(1.0), 0, 170, 10, 20 }, p3 = { 10 * Math.Cos(2.0), 10 * Math.Sin(2.0), 0, 160, 0, 40 };
            foreach ((double[,] arc, double r) in new[] { (api.ArcOffset(p1, p2, p3, 0, 0, true), 10.0), (api.ArcOffset(p1, p2, p3, 1, 0, false), 11.0) })
            {
                int n = arc.GetLength(1);
                Assert.Equal(r * Math.Cos(2.0), arc[0, n - 1], 6);
                Assert.Equal(r * Math.Sin(2.0), arc[1, n - 1], 6);
                for (int i = 0; i < 3; i++)
                {
                    SameAngle(p1[i + 3], arc[i + 3, 0]);
                    SameAngle(p2[i + 3], arc[i + 3, n / 2]);
                }
            }
        }

        [Fact]
        public void ArcNorm_SwingsHalfTheAmplitudeAboveAndBelowTheArc()
        {
            // Quarter circle of radius 10 about the origin, torch pointing down; amp 5 swings 2.5
            // either side. Step 6 ends on the half-step fallback.
            double s = Math.Sqrt(0.5);
            double[] p1 = { 10, 0, 0, 180, 0, 0 }, p2 = { 10 * s, 10 * s, 0, 180, 0, 0 }, p3 = { 0, 10, 0, 180, 0, 0 };
            foreach (int step in new[] { 2, 6 })
                foreach (List<double[]> path in new[] { api.GetZigzag_Arc_Norm(p1, p2, p3, 5, step), api.MultiLayer_Zigzag_Arc_Norm(p1, p2, p3, 5, step, new double[4]) })
                {
                    Assert.True(path.Count > 2);
                    foreach (double[] p in path)
                    {
                        Assert.Equal(10, Math.Sqrt(p[0] * p[0] + p[1] * p[1]), 3);
                        Assert.Equal(2.5, Math.Abs(p[2]), 6);
                        SameAngle(180, p[3]);
                    }
                }

            // A step shorter than one sample of a long arc.
            double[] q1 = { 2000, 0, 0, 180, 0, 0 }, q2 = { 2000 * s, 2000 * s, 0, 180, 0, 0 }, q3 = { 0, 2000, 0, 180, 0, 0 };
            Assert.True(api.GetZigzag_Arc_Norm(q1, q2, q3, 4, 1).Count > 1000);
            Assert.True(api.MultiLayer_Zigzag_Arc_Norm(q1, q2, q3, 4, 1, new double[4]).Count > 1000);
        }

        [Fact]
        public void MultiLayer_Zigzag_Line_2_GivesEverySampleAFinitePair()
        {
            // A seam of 100 and one of half a step, the torch turning 20 degrees about z.
            foreach (double[] end in new[] { new double[] { 60, 80, 0, 180, 0, 20 }, new double[] { 4, 3, 0, 180, 0, 20 } })
                foreach (double[] p in api.MultiLayer_Zigzag_Line_2(new double[] { 0, 0, 0, 180, 0, 0 }, end, 2, 10, new double[5]))
                {
                    for (int i = 0; i < 3; i++) Assert.False(double.IsNaN(p[i]));
                    Assert.InRange(p[5], -1e-6, 20 + 1e-6);
                }
        }

        [Fact]
        public void Corner_Zigzags_StartWithTheStartOrientation()
        {
            // A seam of half a step gives one sample, at p1 with p1's orientation.
            double[] p1 = { 0, 0, 0, 180, 0, 0 }, p2 = { 3, 0, 0, 180, 0, 20 };
            foreach (List<double[]> path in new[] { api.MultiLayer_Zigzag_Corner_TMCraft(p1, p2, null, null, 2, 6, null), api.MultiLayer_Zigzag_Line_Corner(p1, p2, 2, 6, null) })
            {
                Assert.Equal(2, path.Count);
                Assert.Equal(0, path[0][0], 6);
                for (int i = 3; i < 6; i++) SameAngle(p1[i], path[0][i]);
            }
        }

        [Fact]
        public void GetCircleRatio_SeesAnArcOfMoreThanHalfACircle()
        {
            // 200 degrees of a radius 10 circle, p2 halfway.
            double a = 100 * Math.PI / 180;
            double[] p1 = { 10, 0, 0 }, p2 = { 10 * Math.Cos(a), 10 * Math.Sin(a), 0 }, p3 = { 10 * Math.Cos(2 * a), 10 * Math.Sin(2 * a), 0 };
            Assert.Equal(2 * a, api.GetTotalAngle(p1, p2, p3), 6);
            Assert.Equal(0.5, api.GetCircleRatio(p1, p2, p3), 6);
        }

        [Fact]
        public void Get_Circular_Line_New_LinksEachLoopFromItsLastKeptSample()
        {
            // amp 3 over pitch 2: the loop before last is cut at Dist = 20 while the last one
            // still starts inside it. Samples and link arcs are about one unit apart.
            List<double[]> path = api.Get_Circular_Line_New(new double[] { 0, 0, 0, 180, 0, 0 }, new double[] { 20, 0, 0, 180, 0, 0 }, 3, 2, new double[] { 0, 0, 0, 0 });
            for (int i = 1; i < path.Count - 1; i++)
                Assert.True(api.GetTwoPointDistance(path[i - 1], path[i]) < 1.1);
        }

        [Fact]
        public void MultiLayer_Trapezoid_Line_EndsOnTheLayersEndPoint()
        {
            // CC = 2 with the torch pointing down moves the layer up; the path ends on p2 moved
            // as the first point is moved from p1.
            List<double[]> path = api.MultiLayer_Trapezoid_Line(new double[] { 0, 0, 0, 180, 0, 0 }, new double[] { 100, 0, 0, 180, 0, 0 }, 4, 10, 2, new double[] { 2, 0, 0, 0 });
            double[] first = path[0], last = path[path.Count - 1];
            Assert.True(first[2] > 1);
            Assert.All(path, p => Assert.Equal(first[2], p[2], 6));
            Assert.Equal(100 + first[0], last[0], 6);
            Assert.Equal(0, last[1], 6);
        }

        [Fact]
        public void MultiLayer_Zigzag_Circle_ArcShorterThanAStepGivesItsEnd()
        {
            // A quarter circle of radius 1 is 1.57 long; a step of 5 leaves only the end pose.
            double s = Math.Sqrt(0.5);
            double[] p1 = { 1, 0, 0, 180, 0, 0 }, p2 = { s, s, 0, 180, 0, 0 }, p3 = { 0, 1, 0, 180, 0, 0 };
            foreach (List<double[]> path in new[] { api.MultiLayer_Zigzag_Circle(p1, p2, p3, 2, 5, new double[5]), api.MultiLayer_Zigzag_Circle_new(p1, p2, p3, 2, 5, new double[5]) })
            {
                Assert.Single(path);
                Assert.Equal(0, api.GetTwoPointDistance(p3, path[0]), 6);
            }
        }

        [Fact]
        public void Blend_Line_Radius_ArcMeetsBothLegsAtTheTangentPoints()
        {
            // A right-angle corner at (100, 0) with legs of 100 and 50: R = 10 puts the arc centre
            // at (90, 10), and the weave near the corner stays within amp/2 = 1 of that radius.
            List<double[]> path = api.Blend_Line_Radius(new double[] { 0, 0, 0, 180, 0, 0 }, new double[] { 100, 0, 0, 180, 0, 0 }, new double[] { 100, 50, 0, 180, 0, 0 }, 2, 8, 10);
            List<double[]> corner = path.FindAll(p => p[0] > 90.5 && p[1] < 9.5);
            Assert.NotEmpty(corner);
            Assert.All(corner, p => Assert.InRange(api.GetTwoPointDistance(p, new double[] { 90, 10, 0 }), 9 - 1e-6, 11 + 1e-6));
        }

        [Fact]
        public void Line_Line_Line_EndsWithTheRetreatAboveP4()
        {
            List<double[]> path = api.Line_Line_Line(new double[] { 0, 0, 0, 180, 0, 0 }, new double[] { 50, 0, 0, 180, 0, 0 },
                new double[] { 50, 50, 0, 180, 0, 0 }, new double[] { 100, 50, 0, 180, 0, 0 }, 2, 10, new double[5]);
            Assert.Equal(new double[] { 100, 250, 200, 180, 0, 0 }, path[path.Count - 1]);
        }
    }
}
