/*
 * Builds zigzag paths that weave back and forth along a circular arc. Each point comes back as six
 * values: a position followed by three Euler angles. Each method fits a circle through three of
 * its input points and samples two offset copies of that arc through ArcOffset or
 * ArcParallelOffset. It then alternates between the two copies every half step, so consecutive
 * output points jump from one side of the arc to the other. Orientation is not taken from the
 * sampled arcs; it is interpolated through quaternions in two segments between the input points'
 * angles and attached by output index. The five-point methods derive the side offsets from where
 * their second and third points sit relative to the arc, while GetZigzag_Arc_Norm takes an
 * amplitude and a step length directly.
 */
using System;
using System.Collections.Generic;

namespace WeavePath
{
    public partial class WeavePathAPI
    {
        // ===========================
        // Zigzag arc paths with five input points
        public List<double[]> GetZigzag_Arc_Five_Points(double[] p1, double[] p2, double[] p3, double[] p4, double[] p5)
        {
            // The four flags below are local constants, so they alone decide which branches run.
            // With these values the height and attitude copies are skipped, the pulse arcs built
            // with nonzero heights are kept, and the vibration-first sampling loop is used.
            // Indices 0 to 2 of each point are x, y and z, and 3 to 5 are the angles the
            // Quaternion constructors read.
            bool isHeightEnable = false; // true: the path should fit the height, 3rd points are the height of the first two points;false: transverse the path.
            bool isATEnable = false; // true: the AT of path is inherited from the first point; false: customized for target in-between first and second point.
            bool isSwingAngle_toYZ_enbale = false; // true: evaluate the swing angle for px with yz plane; false: evaluate the swing angle with squeezed line.
            bool isVibrationFirst = true; // true: vibrationalisation main axes; false: vibrationalisation other axes when move up and down.

            // Set the attitude of the arc with the first point
            if (isHeightEnable)
            {
                // This writes into the caller's p4 and p5 arrays, so when enabled the change is
                // visible outside this method.
                p4[2] = p1[2];
                p5[2] = p1[2];
            }
            if (isATEnable)
            {
                // This copies p1's three angles into p4 and p5 in place, which would make all
                // three quaternions below equal and keep the orientation constant along the path.
                p4[3] = p1[3];
                p4[4] = p1[4];
                p4[5] = p1[5];
                p5[3] = p1[3];
                p5[4] = p1[4];
                p5[5] = p1[5];
            }

            // - Calculate arc length and move model with arc segment
            // Calculate the circle of arc first
            double[] helpCircle_Center = GetCircleCenter(p1, p4, p5);
            //Rational conversion
            MatrixCS cMatrix = new MatrixCS(3, 1);
            // The main arc is the circle through p1, p4 and p5. The steps below build a frame on
            // it from three axes: the unit vector from the center to p1, the center-to-p4 vector
            // with its part along that axis removed and then normalized, and the normalized
            // MatrixCS product of those two. Only the first three entries of each point are used.
            MatrixCS p1Matrix = new MatrixCS(3, 1);
            MatrixCS p4Matrix = new MatrixCS(3, 1);
            cMatrix.setElement(0, 0, helpCircle_Center[0]);
            cMatrix.setElement(1, 0, helpCircle_Center[1]);
            cMatrix.setElement(2, 0, helpCircle_Center[2]);
            p1Matrix.setElement(0, 0, p1[0]);
            p1Matrix.setElement(1, 0, p1[1]);
            p1Matrix.setElement(2, 0, p1[2]);
            p4Matrix.setElement(0, 0, p4[0]);
            p4Matrix.setElement(1, 0, p4[1]);
            p4Matrix.setElement(2, 0, p4[2]);
            MatrixCS cp1_Channel = new MatrixCS(3, 1);
            MatrixCS cp4_Channel = new MatrixCS(3, 1);
            MatrixCS cp14_ZChannel = new MatrixCS(3, 1);
            // p1 minus the center has the radius as its length, so dividing by it gives the unit
            // first axis. If p1 coincides with the center, normV1 is zero and the division yields
            // infinities.
            cp1_Channel = p1Matrix - cMatrix;
            double normV1 = MatrixCS.Norm(cp1_Channel, 2);
            cp1_Channel = 1 / normV1 * cp1_Channel;
            cp4_Channel = p4Matrix - cMatrix;
            // The scalar from ^ scales the first axis, and that multiple is subtracted from the
            // center-to-p4 vector before normalizing. The remainder becomes the second column of
            // the frame.
            double cp4Proj = cp4_Channel ^ cp1_Channel;
            cp4_Channel = cp4_Channel - cp4Proj * cp1_Channel;
            double normV2 = MatrixCS.Norm(cp4_Channel, 2);
            // normV2 is zero when p4 lies on the line through the center and p1, in which case the
            // second axis cannot be normalized.
            cp4_Channel = 1 / normV2 * cp4_Channel;
            cp14_ZChannel = cp1_Channel * cp4_Channel;
            double normV3 = MatrixCS.Norm(cp14_ZChannel, 2);
            cp14_ZChannel = 1 / normV3 * cp14_ZChannel;
            // The three axes fill columns 0, 1 and 2 of ConvertMatrix, whose content is then
            // handed to MatMultiplication as a plain double[3,3].
            MatrixCS ConvertMatrix = new MatrixCS(3, 3);
            MatrixCS.assignSUBMatrix(0, 0, cp1_Channel, ConvertMatrix);
            MatrixCS.assignSUBMatrix(0, 1, cp4_Channel, ConvertMatrix);
            MatrixCS.assignSUBMatrix(0, 2, cp14_ZChannel, ConvertMatrix);
            ConvertMatrix.IsRT = true;
            double[,] p1_ = new double[1, 3];
            double[,] p2_ = new double[1, 3];
            double[,] p3_ = new double[1, 3];
            double[,] rewriteMatrix = new double[3, 3];
            rewriteMatrix = ConvertMatrix.getContent();
            for (int i = 0; i <= 2; i++)
            {
                // p1, p2 and p3 are the points expressed here, not p4. p2 and p3 are the side
                // points whose positions relative to the main arc set the zigzag width.
                p1_[0, i] = p1[i] - helpCircle_Center[i];
                p2_[0, i] = p2[i] - helpCircle_Center[i];
                p3_[0, i] = p3[i] - helpCircle_Center[i];
            }
            // Each 1x3 row of center-relative coordinates is multiplied by the matrix whose
            // columns are the frame axes. This gives components along the first axis, the second
            // axis and the normal, so p1 lands near (radius, 0, 0).
            p1_ = MatMultiplication(p1_, rewriteMatrix);
            p2_ = MatMultiplication(p2_, rewriteMatrix);
            p3_ = MatMultiplication(p3_, rewriteMatrix);


            // Circle center
            double[] circle_Center = new double[6] { 0, 0, 0, 0, 0, 0 };
            // After the change of frame the circle center is the origin, so circle_Center stays
            // all zeros.
            double[] MidP1 = new double[6] { 0, 0, 0, 0, 0, 0 };
            double[] MidP2 = new double[6] { 0, 0, 0, 0, 0, 0 };
            double[] MidP3 = new double[6] { 0, 0, 0, 0, 0, 0 };
            // Only the two in-plane coordinates are copied. Index 2, the distance along the
            // normal, is left out, so the distances below are measured inside the arc's plane.
            for (int i = 0; i <= 1; i++)
            {
                MidP1[i] = p1_[0, i];
                MidP2[i] = p2_[0, i];
                MidP3[i] = p3_[0, i];
            }

            // - Calculate arc length and move model with arc segment
            double distance_P3_Channel = GetTwoPointDistance(MidP2, circle_Center);
            // The channel distances are the in-plane distances of projected p2 and p3 from the
            // center, distance_Radium is the radius measured from p1, and the squeezed distances
            // are chords between the projected points. Example: radius 10 with p2 projecting to
            // (12, 0) gives a channel distance of 12 and, from p1 at (10, 0), a squeezed distance
            // of 2.
            double distance_P4_Channel = GetTwoPointDistance(MidP3, circle_Center);
            double distance_Radium = GetTwoPointDistance(p1, helpCircle_Center);
            double distance_P3_squeezed = GetTwoPointDistance(MidP1, MidP2);
            double distance_P4_squeezed = GetTwoPointDistance(MidP1, MidP3);
            double distance_P3P4_squeezed = GetTwoPointDistance(MidP2, MidP3);
            double distance_P1P5 = GetTwoPointDistance(p1, p5);
            // AngleP3C1 is the angle at the center between p1 and projected p2, from the law of
            // cosines on radius, channel distance and squeezed chord. It stays at pi without
            // calling acos when the chord equals radius plus channel distance, i.e. the two points
            // lie opposite each other through the center. In the example above the argument is
            // (100 + 144 - 4) / 240 = 1, so the angle is 0.
            double AngleP3C1 = Math.PI;
            if (Math.Abs(distance_P3_squeezed - distance_Radium - distance_P3_Channel) > 0.0001)
            {
                AngleP3C1 = Math.Acos((Math.Pow(distance_Radium, 2) + Math.Pow(distance_P3_Channel, 2) - Math.Pow(distance_P3_squeezed, 2)) / (2 * distance_Radium * distance_P3_Channel));
            }

            // The same law-of-cosines angle for projected p3 gives how far round the arc from p1
            // the second side point sits.
            double AngleP4C1 = Math.PI;
            if (Math.Abs(distance_P4_squeezed - distance_Radium - distance_P4_Channel) > 0.0001)
            {
                AngleP4C1 = Math.Acos((Math.Pow(distance_Radium, 2) + Math.Pow(distance_P4_Channel, 2) - Math.Pow(distance_P4_squeezed, 2)) / (2 * distance_Radium * distance_P4_Channel));
            }

            // AngleP14C is the central angle of the whole arc from p1 to p5, taken from its chord
            // with both sides equal to the radius: acos((2R² - d²) / (2R²)). Example: radius 10
            // and chord 10 give acos(0.5) = pi/3. A chord equal to the diameter keeps the default
            // of pi.
            double AngleP14C = Math.PI;
            if (Math.Abs(distance_P1P5 - distance_Radium * 2) > 0.0001)
            {
                AngleP14C = Math.Acos((Math.Pow(distance_Radium, 2) + Math.Pow(distance_Radium, 2) - Math.Pow(distance_P1P5, 2)) / (2 * distance_Radium * distance_Radium));
            }

            // AngleP1P3 and AngleP3P4 apply the same chord formula to the projected p1-p2 and
            // p2-p3 distances, treating both as chords of the main circle. They feed only the
            // major-arc test below.
            double AngleP1P3 = Math.PI;
            if (Math.Abs(distance_P3_squeezed - distance_Radium * 2) > 0.0001)
            {
                AngleP1P3 = Math.Acos((Math.Pow(distance_Radium, 2) + Math.Pow(distance_Radium, 2) - Math.Pow(distance_P3_squeezed, 2)) / (2 * distance_Radium * distance_Radium));
            }

            double AngleP3P4 = Math.PI;
            if (Math.Abs(distance_P3P4_squeezed - distance_Radium * 2) > 0.0001)
            {
                AngleP3P4 = Math.Acos((Math.Pow(distance_Radium, 2) + Math.Pow(distance_Radium, 2) - Math.Pow(distance_P3P4_squeezed, 2)) / (2 * distance_Radium * distance_Radium));
            }

            // acos never returns more than pi. So when the whole arc comes out smaller than one of
            // its pieces, or the two pieces together exceed pi, the arc is taken as the major one
            // and becomes 2pi minus the value. Example: pi/3 becomes 5pi/3.
            if (AngleP14C < AngleP1P3 || AngleP14C < AngleP3P4 || AngleP1P3 + AngleP3P4 > Math.PI)
            {
                AngleP14C = 2 * Math.PI - AngleP14C;
            }

            // halfXdelta is half the distance between p2 and p3, measured by their radial
            // difference and their normal-axis difference. Example: channel distances 12 and 14
            // with equal normal coordinates give sqrt(4) / 2 = 1, so the two pulse arcs are
            // shifted by 1 each way.
            double halfXdelta = Math.Sqrt(Math.Pow((distance_P4_Channel - distance_P3_Channel), 2) + Math.Pow((p3_[0, 2] - p2_[0, 2]), 2)) / 2;
            double Arc_Length = distance_Radium * (AngleP3C1 + AngleP4C1);
            double Arc_Length_Default = distance_Radium * AngleP3C1;     // arc length on side Px has smaller channel than spart

            double L3L4 = distance_Radium * (AngleP4C1 - AngleP3C1) / 2;

            // partition is the fraction of the whole arc angle covered by both side-point angles
            // together; partition1 and partition2 are each side point's own fraction. Example:
            // angles pi/12 and pi/6 on an arc of pi give 0.25, 1/12 and 1/6.
            double partition = (AngleP3C1 + AngleP4C1) / AngleP14C;
            double partition1 = AngleP3C1 / AngleP14C;
            double partition2 = AngleP4C1 / AngleP14C;

            // Puls ZigZag;
            double higherZeroW = p3_[0, 2];
            // higherZeroW takes the normal coordinate of whichever of p2 and p3 lies farther from
            // the center in the plane, p3 on a tie, and lowerZeroW takes the other's.
            double lowerZeroW = p2_[0, 2];
            if (distance_P3_Channel > distance_P4_Channel) // > 0, + Pulse arc is longer; < 0, - Pulse arc is longer
            {
                higherZeroW = p2_[0, 2];
                lowerZeroW = p3_[0, 2];
            }
            // ArcOffset returns a six-row array with one column per sample, so Length / 6 is the
            // sample count. pulse1 is shifted by -halfXdelta with the farther point's normal
            // coordinate, and pulse2 by +halfXdelta with the nearer one's. Both are read with the
            // same column index below, so their sample counts have to match.
            double[,] p14arc_pulse1 = ArcOffset(p1, p4, p5, -1 * halfXdelta, higherZeroW, false);// simple way as P1, P4, P5 are on same plane
            double[,] p14arc_pulse2 = ArcOffset(p1, p4, p5, (halfXdelta), lowerZeroW, false);// simple way as P1, P4, P5 are on same plane

            // equalPart1 is the number of samples per zigzag step: the sample count times
            // partition, rounded. Example: 200 samples and partition 0.25 give 50. Length / 6 is
            // an integer division done before the multiply. equalPart1 must be at least 1, since
            // it is the loop stride and a divisor below.
            int equalPart1 = (int)Math.Round(p14arc_pulse1.Length / 6 * partition);
            // The default parts are the sample offsets used by the non-vibration-first loop. With
            // 200 samples and fractions 1/12 and 1/6 they are 17 and 33.
            int equalPart1default = (int)Math.Round(p14arc_pulse1.Length / 6 * partition1);
            int equalPart2default = (int)Math.Round(p14arc_pulse1.Length / 6 * partition2);

            // For Processing
            if (isSwingAngle_toYZ_enbale)
            {
                // With this flag false the block is skipped. When it runs, Initialize has no
                // effect on double arrays, and both arcs are replaced by ArcOffset results with 0
                // passed instead of higherZeroW and lowerZeroW.
                p14arc_pulse1.Initialize();
                p14arc_pulse2.Initialize();
                p14arc_pulse1 = ArcOffset(p1, p4, p5, -1 * halfXdelta, 0, false);// simple way as P1, P4, P5 are on same plane
                p14arc_pulse2 = ArcOffset(p1, p4, p5, (halfXdelta), 0, false);// simple way as P1, P4, P5 are on same plane
            }
            // End for processing
            // - Calculate Euler Angle and arc segment ratio
            // Quaternion for Euler Angle along the arc
            Quaternion Prev = new Quaternion(p1[3], p1[4], p1[5]);
            // Prev, Next and Last are built from the angle entries of p1, p4 and p5. Orientation
            // is interpolated from Prev to Next and then from Next to Last.
            Quaternion Next = new Quaternion(p4[3], p4[4], p4[5]);
            Quaternion Last = new Quaternion(p5[3], p5[4], p5[5]);
            Quaternion Temp_Euler = new Quaternion();
            // Each column holds the three Euler angles for one output index. The loop fills
            // columns 0 to twoPeaks + threePeaks - 1, and the output loops read them by seqPath.
            MatrixCS helpArc1_Euler = new MatrixCS(3, (p14arc_pulse1.Length / 6));
            // The ratio from GetCircleRatio splits the orientation columns between the two
            // segments: slerpWeight2 for p1 to p4 and slerpWeight3 for p4 to p5.
            double slerpWeight1 = GetCircleRatio(p1, p4, p5);
            double slerpWeight2 = slerpWeight1;
            double slerpWeight3 = 1 - slerpWeight1;
            // Length / 3 is twice the sample count, so dividing by equalPart1 gives about the
            // number of output points, two per step. Each segment gets its weighted share plus
            // one. The division is between integers and truncates before the weight applies.
            // Example: 200 samples, equalPart1 20 and weight 0.4 give round(20 * 0.4) + 1 = 9 and
            // round(20 * 0.6) + 1 = 13, which is 22 columns.
            int twoPeaks = (int)Math.Round(p14arc_pulse1.Length / 3 / equalPart1 * slerpWeight2 ) + 1;
            int threePeaks = (int)Math.Round(p14arc_pulse1.Length / 3 / equalPart1 * slerpWeight3 ) + 1;
            int Sequence = 0;
            for (int t = 0; t < twoPeaks + threePeaks; t++)
            {
                if (t < twoPeaks)
                {
                    // The first segment uses fractions 0, 1/twoPeaks, up to (twoPeaks -
                    // 1)/twoPeaks, stopping one step before Next. The second segment starts at
                    // Sequence 0, the Next end. With twoPeaks 9, column 9 is the first one from
                    // Next toward Last.
                    Temp_Euler = SlerpInterp(ref Prev, ref Next, t / (double)twoPeaks, 1 / (double)twoPeaks, false);
                    
                }
                else if(t >= twoPeaks)
                {
                    // Sequence counts from 0 within the second segment, so its fraction restarts
                    // instead of continuing from t.
                    Temp_Euler = SlerpInterp(ref Next, ref Last, Sequence / (double)threePeaks, 1 / (double)threePeaks, false);
                    Sequence = Sequence + 1;
                }
                for (int i = 0; i < 3; i++)
                {
                    // Element i of the converted Euler vector goes to row i of column t.
                    helpArc1_Euler.setElement(i, t, Temp_Euler.toEulerVec().getElement(i, 0));
                }
            }
                

            //Form output path, t=delta t
            MatrixCS returnArc = new MatrixCS(6, (p14arc_pulse1.Length + p14arc_pulse2.Length) / equalPart1 * 2);

            //Return path in Euler Angle.
            List<double[]> outPath = new List<double[]>();
            // seqPath is the column used both in returnArc and in helpArc1_Euler, so each point's
            // position and angles line up by this index. It rises by two per pass of the loop.
            int seqPath = 0;
            // first point
            outPath.Add(p1);

            // Each pass covers one step of equalPart1 samples and emits two points: one from
            // pulse1 at the middle of the step and one from pulse2 at its end. Example: 200
            // samples and equalPart1 20 read pulse1 at 10, 30, up to 190 and pulse2 at 20, 40, up
            // to 180, with the last pass taking pulse2 at 190.
            if (isVibrationFirst)
            {
                // i is the sample index at the start of each step, advancing by equalPart1 while
                // it is below the sample count.
                for (int i = 0; i < (p14arc_pulse1.Length / 6); i = i + equalPart1)
                {
                    // The half-step sample is used while it stays inside the array; otherwise the
                    // pass falls back to sample i itself.
                    if (i < p14arc_pulse1.Length / 6 - (equalPart1 / 2))
                    {
                        for (int k = 0; k < 6; k++)
                        {
                            // All six rows of the arc column are copied into returnArc, but only
                            // rows 0 to 2 are read back. The position comes from the arc and the
                            // angles from the interpolated column.
                            returnArc.setElement(k, seqPath, p14arc_pulse1[k, i + (equalPart1 / 2)]);
                            if (k == 5)
                            {
                                // A fresh array is created for each point, so entries in outPath
                                // do not share storage with one another.
                                double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                                for (int l = 0; l < 3; l++)
                                {
                                    tempAngle[l] = returnArc.getElement(l, seqPath);
                                    tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                                }
                                // The point is added once the last row, k equal to 5, has been
                                // copied.
                                outPath.Add(tempAngle);
                            }
                        }
                    }
                    else
                    {
                        for (int k = 0; k < 6; k++)
                        {
                            // This fallback is taken when i + equalPart1 / 2 would reach past the
                            // last sample.
                            returnArc.setElement(k, seqPath, p14arc_pulse1[k, i]);
                            if (k == 5)
                            {
                                double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                                for (int l = 0; l < 3; l++)
                                {
                                    tempAngle[l] = returnArc.getElement(l, seqPath);
                                    tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                                }
                                outPath.Add(tempAngle);
                            }
                        }
                    }

                    seqPath = seqPath + 1;
                    // pulse2 normally takes the sample at the end of the step. Near the array end
                    // it falls back first to the half step and then to i, so the last pair can
                    // land on the same index of both arcs.
                    if (i < p14arc_pulse1.Length / 6 - equalPart1)
                    {
                        for (int k = 0; k < 6; k++)
                        {
                            returnArc.setElement(k, seqPath, p14arc_pulse2[k, i + equalPart1]);
                            if (k == 5)
                            {
                                double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                                for (int l = 0; l < 3; l++)
                                {
                                    tempAngle[l] = returnArc.getElement(l, seqPath);
                                    tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                                }
                                outPath.Add(tempAngle);
                            }
                        }
                    }
                    else if (i < p14arc_pulse1.Length / 6 - (equalPart1 / 2))
                    {
                        for (int k = 0; k < 6; k++)
                        {
                            returnArc.setElement(k, seqPath, p14arc_pulse2[k, i + (equalPart1 / 2)]);
                            if (k == 5)
                            {
                                double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                                for (int l = 0; l < 3; l++)
                                {
                                    tempAngle[l] = returnArc.getElement(l, seqPath);
                                    tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                                }
                                outPath.Add(tempAngle);
                            }
                        }
                    }
                    else
                    {
                        // This last resort at sample i is reached only when even the half step
                        // lies past the end.
                        for (int k = 0; k < 6; k++)
                        {
                            returnArc.setElement(k, seqPath, p14arc_pulse2[k, i]);
                            if (k == 5)
                            {
                                double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                                for (int l = 0; l < 3; l++)
                                {
                                    tempAngle[l] = returnArc.getElement(l, seqPath);
                                    tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                                }
                                outPath.Add(tempAngle);
                            }
                        }
                    }
                    seqPath = seqPath + 1;
                }
            }

            else
            {
                // This alternative sampling is skipped with isVibrationFirst true. It reads pulse1
                // at a fixed offset equalPart1default from each step start and pulse2 at
                // equalPart2default, instead of at half and full steps.
                for (int i = 0; i < p14arc_pulse1.Length / 6 - (equalPart1 / 2); i = i + equalPart1)
                {
                    for (int k = 0; k < 6; k++)
                    {
                        // i + equalPart1default has to stay below the sample count, while the loop
                        // bound checks i only against the count minus half a step.
                        returnArc.setElement(k, seqPath, p14arc_pulse1[k, (i + equalPart1default)]);
                        if (k == 5)
                        {
                            double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                            for (int l = 0; l < 3; l++)
                            {
                                tempAngle[l] = returnArc.getElement(l, seqPath);
                                tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                            }
                            outPath.Add(tempAngle);
                        }
                    }
                    seqPath = seqPath + 1;
                    // When pulse2's offset would pass the end, no point is emitted but seqPath
                    // still advances. The next pulse1 point then reads the orientation column two
                    // further on.
                    if (i < p14arc_pulse1.Length / 6 - equalPart2default)
                    {
                        for (int k = 0; k < 6; k++)
                        {
                            returnArc.setElement(k, seqPath, p14arc_pulse2[k, (i + equalPart2default)]);
                            if (k == 5)
                            {
                                double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                                for (int l = 0; l < 3; l++)
                                {
                                    tempAngle[l] = returnArc.getElement(l, seqPath);
                                    tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                                }
                                outPath.Add(tempAngle);
                            }
                        }
                    }
                    seqPath = seqPath + 1;
                }
            }

            // last point
            outPath.Add(p5);

            // The result holds the caller's own p1 and p5 arrays at its ends, with the zigzag
            // points between them.
            return outPath;
        }
        //----------------
        public List<double[]> GetZigzag_Arc_Norm(double[] p1, double[] p2, double[] p3, int amp, int step)
        {
            // Zigzags along the arc through p1, p2 and p3 with peak-to-peak width amp and step
            // length step along the arc. Unlike the five-point methods, it adds neither p1 nor p3
            // to the result. With both flags false, the in-place height and attitude copies are
            // skipped.
            bool isHeightEnable = false; // true: the path should fit the height, 3rd points are the height of the first two points;false: transverse the path.
            bool isATEnable = false; // true: the AT of path is inherited from the first point; false: customized for target in-between first and second point.
            // Half the width goes to each side: amp 5 gives 2.5. Dividing by 2.0 keeps the
            // fraction that an integer division would drop.
            double Amp = amp / 2.0;

            // Set the attitude of the arc with the first point
            if (isHeightEnable)
            {
                p2[2] = p1[2];
                p3[2] = p1[2];
            }
            if (isATEnable)
            {
                p2[3] = p1[3];
                p2[4] = p1[4];
                p2[5] = p1[5];
                p3[3] = p1[3];
                p3[4] = p1[4];
                p3[5] = p1[5];
            }
            // - Calculate arc length and move model with arc segment
            double[] circle_Center = GetCircleCenter(p1, p2, p3);
            // radius is the distance from the fitted center to p1. The three chords feed the same
            // central-angle formula used in the five-point methods.
            double radius = GetTwoPointDistance(circle_Center, p1);
            double distance_P1P2 = GetTwoPointDistance(p1, p2);
            double distance_P1P3 = GetTwoPointDistance(p1, p3);
            double distance_P2P3 = GetTwoPointDistance(p2, p3);
            // AngleP1P3 is the whole arc angle, and AngleP1P2 and AngleP2P3 are its two pieces
            // through the middle point. Each stays at pi when its chord equals the diameter.
            double AngleP1P3 = Math.PI;
            if (Math.Abs(distance_P1P3 - radius * 2) > 0.0001)
            {
                AngleP1P3 = Math.Acos((Math.Pow(radius, 2) + Math.Pow(radius, 2) - Math.Pow(distance_P1P3, 2)) / (2 * radius * radius));
            }

            double AngleP1P2 = Math.PI;
            if (Math.Abs(distance_P1P2 - radius * 2) > 0.0001)
            {
                AngleP1P2 = Math.Acos((Math.Pow(radius, 2) + Math.Pow(radius, 2) - Math.Pow(distance_P1P2, 2)) / (2 * radius * radius));
            }

            double AngleP2P3 = Math.PI;
            if (Math.Abs(distance_P2P3 - radius * 2) > 0.0001)
            {
                AngleP2P3 = Math.Acos((Math.Pow(radius, 2) + Math.Pow(radius, 2) - Math.Pow(distance_P2P3, 2)) / (2 * radius * radius));
            }

            // If the whole arc is smaller than a piece, or the pieces sum beyond pi, the arc
            // through p2 is the major one and its angle becomes 2pi minus the acos value.
            if (AngleP1P3 < AngleP1P2 || AngleP1P3 < AngleP2P3 || AngleP1P2 + AngleP2P3 > Math.PI)
            {
                AngleP1P3 = 2 * Math.PI - AngleP1P3;
            }

            // Arc length over radius gives the angle of one step, and its ratio to the whole arc
            // is the fraction of the arc covered per step. Example: step 5 on radius 50 is 0.1
            // rad, about 0.064 of an arc of pi/2.
            double stepAngle = step / radius;
            double angleRatio = stepAngle / AngleP1P3;

            // Rational part
            MatrixCS cp1_Channel = new MatrixCS(3, 1);
            // cp1_Channel becomes the unit vector from the center to p1.
            for (int i = 0; i < 3; i++)
            {
                cp1_Channel.setElement(i, 0, p1[i] - circle_Center[i]);
            }
            cp1_Channel = MatrixCS.normlize_vector(cp1_Channel);
            // Only p1's angles go into the transform, with zero position, so the matrix from
            // ConvertTSFtoH carries p1's orientation alone.
            double[] p1AngleTB = new double[6] { 0, 0, 0, 0, 0, 0 };
            p1AngleTB[3] = p1[3];
            p1AngleTB[4] = p1[4];
            p1AngleTB[5] = p1[5];
            MatrixCS curP1H = MatrixCS.ConvertTSFtoH(p1AngleTB);
            MatrixCS cp1_TB = new MatrixCS(3, 1);
            // The 3x1 block starting at row 0, column 2 of that matrix is the direction compared
            // with the radial one.
            MatrixCS.extractSUBMatrix(0, 2, cp1_TB, curP1H);
            // Angle1 is the angle in degrees between the radial unit vector and that column, from
            // acos of their ^ product. Above 90 degrees the X offsets below swap sign.
            double Angle1 = MatrixCS.ToDegrees(Math.Acos(cp1_Channel ^ cp1_TB));
            // p1[4] is read as degrees. The two X offsets are Amp times its sine, with opposite
            // signs. Example: Amp 2.5 and p1[4] of 30 give -1.25 and +1.25.
            double XDelta = -1 * Amp * Math.Sin(MatrixCS.ToRadians(p1[4]));
            double XDeltaAntiParallel = Amp * Math.Sin(MatrixCS.ToRadians(p1[4]));

            if(Angle1 > 90)
            {
                XDelta = Amp * Math.Sin(MatrixCS.ToRadians(p1[4]));
                XDeltaAntiParallel = -1 * Amp * Math.Sin(MatrixCS.ToRadians(p1[4]));
            }

            // Each (X, Z) pair gets length Amp, and the two pairs point opposite ways. Continuing
            // the example, sqrt(6.25 - 1.5625) ≈ 2.165 gives offsets (-1.25, -2.165) and (1.25,
            // 2.165), which are amp apart. Since |XDelta| never exceeds |Amp|, the square root
            // stays real.
            double ZDelta = -1 * Math.Sqrt(Math.Pow(Amp, 2) - Math.Pow(XDelta, 2));
            double ZDeltaAntiParallel = Math.Sqrt(Math.Pow(Amp, 2) - Math.Pow(XDeltaAntiParallel, 2));

            // Both arcs come from ArcParallelOffset as six-row arrays sampled along p1, p2 and p3.
            // Length / 6 is their sample count, and both are indexed with the same column below.
            double[,] arcParallel = ArcParallelOffset(p1, p2, p3, ZDelta, XDelta);
            double[,] arcAntiParallel = ArcParallelOffset(p1, p2, p3, ZDeltaAntiParallel, XDeltaAntiParallel);

            Quaternion Prev = new Quaternion(p1[3], p1[4], p1[5]);
            Quaternion Next = new Quaternion(p2[3], p2[4], p2[5]);
            Quaternion Last = new Quaternion(p3[3], p3[4], p3[5]);
            Quaternion Temp_Euler = new Quaternion();
            // This matrix has arcParallel.Length columns, six per sample, which is more than the
            // orientation loop fills.
            MatrixCS helpArc1_Euler = new MatrixCS(3, arcParallel.Length );
            // As in the five-point methods, the circle ratio splits the orientation columns
            // between Prev-to-Next and Next-to-Last.
            double slerpWeight1 = GetCircleRatio(p1, p2, p3);
            double slerpWeight2 = slerpWeight1;
            double slerpWeight3 = 1 - slerpWeight1;
            // equalPart1 is the number of samples per step. For example, 200 samples × 0.032
            // rounds to 6. A step shorter than one sample still takes one sample.
            int equalPart1 = Math.Max(1, (int)Math.Round(arcParallel.Length / 6 * angleRatio));
            // The counts work as before: twice the sample count over equalPart1, truncated,
            // weighted, rounded, plus one. With 200 samples and equalPart1 6 the base is 66, and
            // weights of 0.5 give 34 and 34.
            int twoPeaks = (int)Math.Round(arcParallel.Length / 3 / equalPart1 * slerpWeight2) + 1;
            int threePeaks = (int)Math.Round(arcParallel.Length / 3 / equalPart1 * slerpWeight3) + 1;
            int Sequence = 0;
            for (int t = 0; t < twoPeaks + threePeaks; t++)
            {
                // With <= here, t equal to twoPeaks takes fraction 1 on the first segment, the
                // Next end. The second segment starts at t = twoPeaks + 1 with Sequence 0, again
                // the Next end, and fills threePeaks - 1 columns.
                if (t <= twoPeaks)
                {
                    Temp_Euler = SlerpInterp(ref Prev, ref Next, t / (double)twoPeaks, 1 / (double)twoPeaks, false);

                }
                else if (t > twoPeaks)
                {
                    Temp_Euler = SlerpInterp(ref Next, ref Last, Sequence / (double)threePeaks, 1 / (double)threePeaks, false);
                    Sequence = Sequence + 1;
                }
                for (int i = 0; i < 3; i++)
                {
                    helpArc1_Euler.setElement(i, t, Temp_Euler.toEulerVec().getElement(i, 0));
                }
            }

            //Form output path, t=delta t
            MatrixCS returnArc = new MatrixCS(6, (arcParallel.Length + arcAntiParallel.Length) / equalPart1 *2);

            //Return path in Euler Angle.
            List<double[]> outPath = new List<double[]>();
            // The output starts directly with the first zigzag point. Positions come from rows 0
            // to 2 of the arcs, and angles come from the interpolated column at seqPath.
            int seqPath = 0;
            // Each step emits an arcParallel point at the half step and an arcAntiParallel point
            // at the full step, with the same end fallbacks as in the first method. Example: 200
            // samples and equalPart1 6 read arcParallel at 3, 9, 15 and arcAntiParallel at 6, 12,
            // 18, and so on.
            for (int i = 0; i < arcParallel.Length / 6  ; i = i + equalPart1)
            {
                // The half-step sample is used while it fits inside the array; otherwise sample i
                // is used.
                if (i < arcParallel.Length / 6 - (equalPart1 / 2))
                {

                    for (int k = 0; k < 6; k++)
                    {
                        returnArc.setElement(k, seqPath, arcParallel[k, i + (equalPart1 / 2)]);
                        if (k == 5)
                        {
                            double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                            for (int l = 0; l < 3; l++)
                            {
                                tempAngle[l] = returnArc.getElement(l, seqPath);
                                tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                            }
                            outPath.Add(tempAngle);
                        }
                    }
                }
                else
                {
                    for (int k = 0; k < 6; k++)
                    {
                        returnArc.setElement(k, seqPath, arcParallel[k, i]);
                        if (k == 5)
                        {
                            double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                            for (int l = 0; l < 3; l++)
                            {
                                tempAngle[l] = returnArc.getElement(l, seqPath);
                                tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                            }
                            outPath.Add(tempAngle);
                        }
                    }
                }

                seqPath = seqPath + 1;
                // The full-step sample is used first, then the half step, then i, whichever first
                // fits inside the array.
                if (i < arcParallel.Length / 6 - equalPart1)
                {
                    for (int k = 0; k < 6; k++)
                    {
                        returnArc.setElement(k, seqPath, arcAntiParallel[k, i + equalPart1]);
                        if (k == 5)
                        {
                            double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                            for (int l = 0; l < 3; l++)
                            {
                                tempAngle[l] = returnArc.getElement(l, seqPath);
                                tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                            }
                            outPath.Add(tempAngle);
                        }
                    }
                }
                else if (i < arcParallel.Length / 6 - (equalPart1 / 2))
                {
                    for (int k = 0; k < 6; k++)
                    {
                        returnArc.setElement(k, seqPath, arcAntiParallel[k, i + (equalPart1 / 2)]);
                        if (k == 5)
                        {
                            double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                            for (int l = 0; l < 3; l++)
                            {
                                tempAngle[l] = returnArc.getElement(l, seqPath);
                                tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                            }
                            outPath.Add(tempAngle);
                        }
                    }
                }
                else
                {
                    for (int k = 0; k < 6; k++)
                    {
                        returnArc.setElement(k, seqPath, arcAntiParallel[k, i]);
                        if (k == 5)
                        {
                            double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                            for (int l = 0; l < 3; l++)
                            {
                                tempAngle[l] = returnArc.getElement(l, seqPath);
                                tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                            }
                            outPath.Add(tempAngle);
                        }
                    }
                }
                // Two columns per pass keep seqPath in step with the orientation columns.
                seqPath = seqPath + 1;
            }

            // Only the zigzag points are returned; the endpoints p1 and p3 are not added.
            return outPath;
        }

        /// <summary>
        /// Uses the same frame, angles and output pattern as GetZigzag_Arc_Five_Points. The
        /// differences are that the two side arcs come from ArcParallelOffset with radial offsets
        /// taken from p2 and p3, and the first Euler segment runs up to t equal to twoPeaks. p1 and
        /// p5 open and close the result. With the flags as set, the height, attitude and
        /// swing-angle blocks are skipped and the vibration-first loop runs.
        /// </summary>
        public List<double[]> GetZigzag_Arc_Norm_Five_Points(double[] p1, double[] p2, double[] p3, double[] p4, double[] p5)
    {
        bool isHeightEnable = false; // true: the path should fit the height, 3rd points are the height of the first two points;false: transverse the path.
        bool isATEnable = false; // true: the AT of path is inherited from the first point; false: customized for target in-between first and second point.
        bool isSwingAngle_toYZ_enbale = false; // true: evaluate the swing angle for px with yz plane; false: evaluate the swing angle with squeezed line.
        bool isVibrationFirst = true; // true: vibrationalisation main axes; false: vibrationalisation other axes when move up and down.
        // Set the attitude of the arc with the first point
        if (isHeightEnable)
        {
            // As in the first method, this writes into the caller's arrays when enabled.
            p4[2] = p1[2];
            p5[2] = p1[2];
        }
        if (isATEnable)
        {
            p4[3] = p1[3];
            p4[4] = p1[4];
            p4[5] = p1[5];
            p5[3] = p1[3];
            p5[4] = p1[4];
            p5[5] = p1[5];
        }

            // - Calculate arc length and move model with arc segment
            // Calculate the circle of arc first
            double[] helpCircle_Center = GetCircleCenter(p1, p4, p5);
            //Rational conversion
            MatrixCS cMatrix = new MatrixCS(3, 1);
            // This builds the same frame as GetZigzag_Arc_Five_Points: unit center-to-p1, the
            // perpendicular part of center-to-p4, and their normalized MatrixCS product as the
            // third axis.
            MatrixCS p1Matrix = new MatrixCS(3, 1);
            MatrixCS p4Matrix = new MatrixCS(3, 1);
            cMatrix.setElement(0, 0, helpCircle_Center[0]);
            cMatrix.setElement(1, 0, helpCircle_Center[1]);
            cMatrix.setElement(2, 0, helpCircle_Center[2]);
            p1Matrix.setElement(0, 0, p1[0]);
            p1Matrix.setElement(1, 0, p1[1]);
            p1Matrix.setElement(2, 0, p1[2]);
            p4Matrix.setElement(0, 0, p4[0]);
            p4Matrix.setElement(1, 0, p4[1]);
            p4Matrix.setElement(2, 0, p4[2]);
            MatrixCS cp1_Channel = new MatrixCS(3, 1);
            MatrixCS cp4_Channel = new MatrixCS(3, 1);
            MatrixCS cp14_ZChannel = new MatrixCS(3, 1);
            cp1_Channel = p1Matrix - cMatrix;
            double normV1 = MatrixCS.Norm(cp1_Channel, 2);
            cp1_Channel = 1 / normV1 * cp1_Channel;
            cp4_Channel = p4Matrix - cMatrix;
            double cp4Proj = cp4_Channel ^ cp1_Channel;
            cp4_Channel = cp4_Channel - cp4Proj * cp1_Channel;
            double normV2 = MatrixCS.Norm(cp4_Channel, 2);
            cp4_Channel = 1 / normV2 * cp4_Channel;
            cp14_ZChannel = cp1_Channel * cp4_Channel;
            double normV3 = MatrixCS.Norm(cp14_ZChannel, 2);
            cp14_ZChannel = 1 / normV3 * cp14_ZChannel;
            MatrixCS ConvertMatrix = new MatrixCS(3, 3);
            MatrixCS.assignSUBMatrix(0, 0, cp1_Channel, ConvertMatrix);
            MatrixCS.assignSUBMatrix(0, 1, cp4_Channel, ConvertMatrix);
            MatrixCS.assignSUBMatrix(0, 2, cp14_ZChannel, ConvertMatrix);
            ConvertMatrix.IsRT = true;
            double[,] p1_ = new double[1, 3];
            double[,] p2_ = new double[1, 3];
            double[,] p3_ = new double[1, 3];
            double[,] rewriteMatrix = new double[3, 3];
            rewriteMatrix = ConvertMatrix.getContent();
            for (int i = 0; i <= 2; i++)
            {
                p1_[0, i] = p1[i] - helpCircle_Center[i];
                p2_[0, i] = p2[i] - helpCircle_Center[i];
                p3_[0, i] = p3[i] - helpCircle_Center[i];
            }
            // p1, p2 and p3 are expressed relative to the center in that frame, with index 2 as
            // the distance along the third axis.
            p1_ = MatMultiplication(p1_, rewriteMatrix);
            p2_ = MatMultiplication(p2_, rewriteMatrix);
            p3_ = MatMultiplication(p3_, rewriteMatrix);


            // Circle center
            double[] circle_Center = new double[6] { 0, 0, 0, 0, 0, 0 };
            double[] MidP1 = new double[6] { 0, 0, 0, 0, 0, 0 };
            double[] MidP2 = new double[6] { 0, 0, 0, 0, 0, 0 };
            double[] MidP3 = new double[6] { 0, 0, 0, 0, 0, 0 };
            // Only in-plane coordinates are copied, so the distances below ignore height off the
            // plane.
            for (int i = 0; i <= 1; i++)
            {
                MidP1[i] = p1_[0, i];
                MidP2[i] = p2_[0, i];
                MidP3[i] = p3_[0, i];
            }

            // - Calculate arc length and move model with arc segment
            double distance_P3_Channel = GetTwoPointDistance(MidP2, circle_Center);
            // These are the radial distances of projected p2 and p3, the radius from p1, and
            // chords between the projected points, as in the first method.
            double distance_P4_Channel = GetTwoPointDistance(MidP3, circle_Center);
            double distance_Radium = GetTwoPointDistance(p1, helpCircle_Center);
            double distance_P3_squeezed = GetTwoPointDistance(MidP1, MidP2);
            double distance_P4_squeezed = GetTwoPointDistance(MidP1, MidP3);
            double distance_P3P4_squeezed = GetTwoPointDistance(MidP2, MidP3);
            double distance_P1P5 = GetTwoPointDistance(p1, p5);
            // This is the central angle from p1 to projected p2 by the law of cosines. It stays at
            // pi when the chord equals radius plus channel distance.
            double AngleP3C1 = Math.PI;
            if (Math.Abs(distance_P3_squeezed - distance_Radium - distance_P3_Channel) > 0.0001)
            {
                AngleP3C1 = Math.Acos((Math.Pow(distance_Radium, 2) + Math.Pow(distance_P3_Channel, 2) - Math.Pow(distance_P3_squeezed, 2)) / (2 * distance_Radium * distance_P3_Channel));
            }

            double AngleP4C1 = Math.PI;
            if (Math.Abs(distance_P4_squeezed - distance_Radium - distance_P4_Channel) > 0.0001)
            {
                AngleP4C1 = Math.Acos((Math.Pow(distance_Radium, 2) + Math.Pow(distance_P4_Channel, 2) - Math.Pow(distance_P4_squeezed, 2)) / (2 * distance_Radium * distance_P4_Channel));
            }

            // This is the whole arc angle from the p1-p5 chord, turned into the major arc below
            // when the piece angles show it is longer than pi.
            double AngleP14C = Math.PI;
            if (Math.Abs(distance_P1P5 - distance_Radium * 2) > 0.0001)
            {
                AngleP14C = Math.Acos((Math.Pow(distance_Radium, 2) + Math.Pow(distance_Radium, 2) - Math.Pow(distance_P1P5, 2)) / (2 * distance_Radium * distance_Radium));
            }

            double AngleP1P3 = Math.PI;
            if (Math.Abs(distance_P3_squeezed - distance_Radium * 2) > 0.0001)
            {
                AngleP1P3 = Math.Acos((Math.Pow(distance_Radium, 2) + Math.Pow(distance_Radium, 2) - Math.Pow(distance_P3_squeezed, 2)) / (2 * distance_Radium * distance_Radium));
            }

            double AngleP3P4 = Math.PI;
            if (Math.Abs(distance_P3P4_squeezed - distance_Radium * 2) > 0.0001)
            {
                AngleP3P4 = Math.Acos((Math.Pow(distance_Radium, 2) + Math.Pow(distance_Radium, 2) - Math.Pow(distance_P3P4_squeezed, 2)) / (2 * distance_Radium * distance_Radium));
            }

            if (AngleP14C < AngleP1P3 || AngleP14C < AngleP3P4 || AngleP1P3 + AngleP3P4 > Math.PI)
            {
                AngleP14C = 2 * Math.PI - AngleP14C;
            }

            // This is the same half distance between p2 and p3 as in the first method, with the
            // terms in the other order.
            double halfXdelta = Math.Sqrt(Math.Pow((p3_[0, 2] - p2_[0, 2]), 2) + Math.Pow((distance_P4_Channel - distance_P3_Channel), 2)) / 2;
            double Arc_Length = distance_Radium * (AngleP3C1 + AngleP4C1);
            double Arc_Length_Default = distance_Radium * AngleP3C1;     // arc length on side Px has smaller channel than spart

            double L3L4 = distance_Radium * (AngleP4C1 - AngleP3C1) / 2;

            // These are the piece and whole-arc fractions as in the first method; they set the
            // samples per step below.
            double partition = (AngleP3C1 + AngleP4C1) / AngleP14C;
            double partition1 = AngleP3C1 / AngleP14C;
            double partition2 = AngleP4C1 / AngleP14C;
            // channelP3 and channelP4 are how far projected p2 and p3 lie outside the main circle,
            // negative when inside. Example: radius 10 and channel distances 12 and 9 give 2 and
            // -1.
            double channelP3 = distance_P3_Channel - distance_Radium;
            double channelP4 = distance_P4_Channel - distance_Radium;

            // Puls ZigZag;
            double[,] p14arc_pulse1 = ArcParallelOffset(p1, p4, p5, halfXdelta, channelP3);// simple way as P1, P4, P5 are on same plane
            double[,] p14arc_pulse2 = ArcParallelOffset(p1, p4, p5, (-1 * halfXdelta), channelP4);// simple way as P1, P4, P5 are on same plane

            // These are the samples per zigzag step and the two per-side offsets for the
            // alternative loop. equalPart1 must be at least 1, as it is the stride and a divisor.
            int equalPart1 = (int)Math.Round(p14arc_pulse1.Length / 6 * partition);
            int equalPart1default = (int)Math.Round(p14arc_pulse1.Length / 6 * partition1);
            int equalPart2default = (int)Math.Round(p14arc_pulse1.Length / 6 * partition2);

            // For Processing
            if (isSwingAngle_toYZ_enbale)
            {
                // Skipped with the flag false. When run, it replaces both ArcParallelOffset arcs
                // with ArcOffset arcs whose second offset is 0.
                p14arc_pulse1.Initialize();
                p14arc_pulse2.Initialize();
                p14arc_pulse1 = ArcOffset(p1, p4, p5, -1 * halfXdelta, 0, false);// simple way as P1, P4, P5 are on same plane
                p14arc_pulse2 = ArcOffset(p1, p4, p5, (halfXdelta), 0, false);// simple way as P1, P4, P5 are on same plane
            }
            // End for processing

            // - Calculate Euler Angle and arc segment ratio
            // Quaternion for Euler Angle along the arc
            Quaternion Prev = new Quaternion(p1[3], p1[4], p1[5]);
            // These are the orientation keys at p1, p4 and p5, interpolated in two segments below.
            Quaternion Next = new Quaternion(p4[3], p4[4], p4[5]);
            Quaternion Last = new Quaternion(p5[3], p5[4], p5[5]);
            Quaternion Temp_Euler = new Quaternion();
            // The column count equals the array length, six columns per sample.
            MatrixCS helpArc1_Euler = new MatrixCS(3, (p14arc_pulse1.Length));
            double slerpWeight1 = GetCircleRatio(p1, p4, p5);
            double slerpWeight2 = slerpWeight1;
            double slerpWeight3 = 1 - slerpWeight1;
            // The column counts per orientation segment are computed as in the other methods, with
            // the same integer truncation.
            int twoPeaks = (int)Math.Round(p14arc_pulse1.Length / 3 / equalPart1 * slerpWeight2) + 1;
            int threePeaks = (int)Math.Round(p14arc_pulse1.Length / 3 / equalPart1 * slerpWeight3) + 1;
            int Sequence = 0;
            for (int t = 0; t < twoPeaks + threePeaks; t++)
            {
                // t equal to twoPeaks ends the first segment on the Next end. The second segment
                // starts one column later, also from Next.
                if (t <= twoPeaks)
                {
                    Temp_Euler = SlerpInterp(ref Prev, ref Next, t / (double)twoPeaks, 1 / (double)twoPeaks, false);

                }
                else if (t > twoPeaks)
                {
                    Temp_Euler = SlerpInterp(ref Next, ref Last, Sequence / (double)threePeaks, 1 / (double)threePeaks, false);
                    Sequence = Sequence + 1;
                }
                for (int i = 0; i < 3; i++)
                {
                    helpArc1_Euler.setElement(i, t, Temp_Euler.toEulerVec().getElement(i, 0));
                }
            }

            //Form output path, t=delta t
            MatrixCS returnArc = new MatrixCS(6, (p14arc_pulse1.Length + p14arc_pulse2.Length) / equalPart1 * 2);

            //Return path in Euler Angle.
            List<double[]> outPath = new List<double[]>();
            // This is the output column index shared by returnArc and helpArc1_Euler.
            int seqPath = 0;
            // first point
            outPath.Add(p1);

            if (isVibrationFirst)
            {
                // pulse1 is read at half steps and pulse2 at full steps, with the same
                // end-of-array fallbacks as in GetZigzag_Arc_Five_Points.
                for (int i = 0; i < (p14arc_pulse1.Length / 6); i = i + equalPart1)
                {
                    if (i < p14arc_pulse1.Length / 6 - (equalPart1 / 2))
                    {
                        for (int k = 0; k < 6; k++)
                        {
                            returnArc.setElement(k, seqPath, p14arc_pulse1[k, i + (equalPart1 / 2)]);
                            if (k == 5)
                            {
                                double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                                for (int l = 0; l < 3; l++)
                                {
                                    tempAngle[l] = returnArc.getElement(l, seqPath);
                                    tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                                }
                                outPath.Add(tempAngle);
                            }
                        }
                    }
                    else
                    {
                        for (int k = 0; k < 6; k++)
                        {
                            returnArc.setElement(k, seqPath, p14arc_pulse1[k, i]);
                            if (k == 5)
                            {
                                double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                                for (int l = 0; l < 3; l++)
                                {
                                    tempAngle[l] = returnArc.getElement(l, seqPath);
                                    tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                                }
                                outPath.Add(tempAngle);
                            }
                        }
                    }

                    seqPath = seqPath + 1;
                    // When the full step passes the last sample, this falls back to the half step
                    // and then to i.
                    if (i < p14arc_pulse1.Length / 6 - equalPart1)
                    {
                        for (int k = 0; k < 6; k++)
                        {
                            returnArc.setElement(k, seqPath, p14arc_pulse2[k, i + equalPart1]);
                            if (k == 5)
                            {
                                double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                                for (int l = 0; l < 3; l++)
                                {
                                    tempAngle[l] = returnArc.getElement(l, seqPath);
                                    tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                                }
                                outPath.Add(tempAngle);
                            }
                        }
                    }
                    else if (i < p14arc_pulse1.Length / 6 - (equalPart1 / 2))
                    {
                        for (int k = 0; k < 6; k++)
                        {
                            returnArc.setElement(k, seqPath, p14arc_pulse2[k, i + (equalPart1 / 2)]);
                            if (k == 5)
                            {
                                double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                                for (int l = 0; l < 3; l++)
                                {
                                    tempAngle[l] = returnArc.getElement(l, seqPath);
                                    tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                                }
                                outPath.Add(tempAngle);
                            }
                        }
                    }
                    else
                    {
                        for (int k = 0; k < 6; k++)
                        {
                            returnArc.setElement(k, seqPath, p14arc_pulse2[k, i]);
                            if (k == 5)
                            {
                                double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                                for (int l = 0; l < 3; l++)
                                {
                                    tempAngle[l] = returnArc.getElement(l, seqPath);
                                    tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                                }
                                outPath.Add(tempAngle);
                            }
                        }
                    }
                    seqPath = seqPath + 1;
                }
            }

            else
            {
                // This alternative loop is skipped with isVibrationFirst true. It reads each arc
                // at its own side-point offset from the step start.
                for (int i = 0; i < p14arc_pulse1.Length / 6 - (equalPart1 / 2); i = i + equalPart1)
                {
                    for (int k = 0; k < 6; k++)
                    {
                        returnArc.setElement(k, seqPath, p14arc_pulse1[k, (i + equalPart1default)]);
                        if (k == 5)
                        {
                            double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                            for (int l = 0; l < 3; l++)
                            {
                                tempAngle[l] = returnArc.getElement(l, seqPath);
                                tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                            }
                            outPath.Add(tempAngle);
                        }
                    }
                    seqPath = seqPath + 1;
                    // No pulse2 point is emitted when its offset passes the end, though seqPath
                    // still advances by two.
                    if (i < p14arc_pulse1.Length / 6 - equalPart2default)
                    {
                        for (int k = 0; k < 6; k++)
                        {
                            returnArc.setElement(k, seqPath, p14arc_pulse2[k, (i + equalPart2default)]);
                            if (k == 5)
                            {
                                double[] tempAngle = new double[6] { 0, 0, 0, 0, 0, 0 };
                                for (int l = 0; l < 3; l++)
                                {
                                    tempAngle[l] = returnArc.getElement(l, seqPath);
                                    tempAngle[3 + l] = helpArc1_Euler.getElement(l, seqPath);
                                }
                                outPath.Add(tempAngle);
                            }
                        }
                    }
                    seqPath = seqPath + 1;
                }
            }

            // last point
            outPath.Add(p5);

            // The result is p1, then the zigzag points, then p5, with the ends being the caller's
            // own arrays.
            return outPath;
        }
    }
}
