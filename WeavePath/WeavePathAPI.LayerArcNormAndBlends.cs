/*
 * Builds zigzag weave paths as lists of six-value poses (three position values, then three
 * orientation values). The paths cover arcs, taught five-point arcs and corners joining straight
 * lines. Wherever a layer offset is applied, a pose's orientation is turned into a rotation matrix
 * that maps the (A, B) offset into a position shift, and C and D are added to orientation indices
 * 4 and 5. MultiLayer_Zigzag_Arc_Norm samples two side arcs and slerps orientations across its
 * three poses; the Teach methods only offset five poses and pass them on. The blend and chaining
 * methods compute corner or segment points, then join the lists returned by the line and arc
 * generators in travel order.
 */
using System;
using System.Collections.Generic;

namespace WeavePath
{
    public partial class WeavePathAPI
    {
        /// <summary>
        /// Turns three poses on an arc into a zigzag whose points alternate between two arcs, one
        /// on each side of the offset arc. The position of each pose is shifted by A and B in its
        /// own tool frame. The output orientation is slerped between the three poses, and C and D
        /// are added to indices 4 and 5 of every output pose. p1, p2 and p3 need six elements and
        /// MLoffset at least four.
        /// </summary>
        public List<double[]> MultiLayer_Zigzag_Arc_Norm(double[] p1, double[] p2, double[] p3, int amp, int step, double[] MLoffset)
        {
            double A = MLoffset[0];
            double B = MLoffset[1];
            double C = MLoffset[2];
            double D = MLoffset[3];
            // The three flags are local constants set to false, so the blocks they guard do not
            // run as written. If overlap_compensate_flag or FlatZ_flag were set, those blocks
            // would write into the caller's p2 and p3 arrays, because arrays are passed by
            // reference.
            bool FlatZ_flag = false;
            bool overlap_compensate_flag = false;
            bool reset_arcwidth_flag = false;
            if (overlap_compensate_flag)
            {
                p2[2] = p1[2];
                p3[2] = p1[2];
            }
            else
            { }
            if (FlatZ_flag)
            {
                p2[3] = p1[3];
                p2[4] = p1[4];
                p2[5] = p1[5];
                p3[3] = p1[3];
                p3[4] = p1[4];
                p3[5] = p1[5];
            }
            else
            { }
            // The orientation goes quaternion, then Euler vector, then homogeneous matrix.
            // Elements 0–2 of cur_p1_TSF1 stay 0, so the matrix has no translation, and only its
            // 3×3 rotation block is kept to turn the layer offset into base coordinates.
            Quaternion cur_quat_1 = new Quaternion(p1[3], p1[4], p1[5]);
            double[] cur_p1_TSF1 = new double[6];
            cur_p1_TSF1[3] = cur_quat_1.toEulerVec().getElement(0, 0);
            cur_p1_TSF1[4] = cur_quat_1.toEulerVec().getElement(1, 0);
            cur_p1_TSF1[5] = cur_quat_1.toEulerVec().getElement(2, 0);
            MatrixCS TSF_H1_first = MatrixCS.ConvertTSFtoH(cur_p1_TSF1);
            MatrixCS H1_R1 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, H1_R1, TSF_H1_first);
            double[,] T1 = new double[3, 1];
            double[,] T1_offset = new double[3, 1];
            // The tool-frame offset is A and B turned 45 degrees in the tool's X–Z plane, and its
            // Y component is always zero. For A = 1, B = 0 it is (0.7071, 0, −0.7071); for A = 0,
            // B = 1 it is (−0.7071, 0, −0.7071).
            T1[0, 0] = A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T1[1, 0] = 0;
            T1[2, 0] = -A / Math.Sqrt(2) - B / Math.Sqrt(2);
            MatrixCS T1_C = new MatrixCS(T1);
            MatrixCS TOffset1_C = H1_R1 * T1_C;
            T1_offset = TOffset1_C.getContent();
            double[] cur_P1_offset = new double[6];
            // Only the position is shifted. The orientation is copied from p1 unchanged, so the
            // slerp further down interpolates the taught orientations.
            cur_P1_offset[0] = p1[0] + T1_offset[0, 0];
            cur_P1_offset[1] = p1[1] + T1_offset[1, 0];
            cur_P1_offset[2] = p1[2] + T1_offset[2, 0];
            cur_P1_offset[3] = p1[3];
            cur_P1_offset[4] = p1[4];
            cur_P1_offset[5] = p1[5];
            // p2 gets the same offset vector, but rotated by p2's own orientation, so each point
            // moves along its own tool axes.
            Quaternion cur_quat_2 = new Quaternion(p2[3], p2[4], p2[5]);
            double[] cur_p2_TSF1 = new double[6];
            cur_p2_TSF1[3] = cur_quat_2.toEulerVec().getElement(0, 0);
            cur_p2_TSF1[4] = cur_quat_2.toEulerVec().getElement(1, 0);
            cur_p2_TSF1[5] = cur_quat_2.toEulerVec().getElement(2, 0);
            MatrixCS TSF_H2_first = MatrixCS.ConvertTSFtoH(cur_p2_TSF1);
            MatrixCS H2_R1 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, H2_R1, TSF_H2_first);
            double[,] T2 = new double[3, 1];
            double[,] T2_offset = new double[3, 1];
            T2[0, 0] = A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T2[1, 0] = 0;
            T2[2, 0] = -A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T1_C = new MatrixCS(T2);
            TOffset1_C = H2_R1 * T1_C;
            T2_offset = TOffset1_C.getContent();
            double[] cur_P2_offset = new double[6];
            cur_P2_offset[0] = p2[0] + T2_offset[0, 0];
            cur_P2_offset[1] = p2[1] + T2_offset[1, 0];
            cur_P2_offset[2] = p2[2] + T2_offset[2, 0];
            cur_P2_offset[3] = p2[3];
            cur_P2_offset[4] = p2[4];
            cur_P2_offset[5] = p2[5];

            // p3 is shifted the same way. From here on only the three offset poses are used, not
            // p1, p2 or p3 directly.
            Quaternion cur_quat_3 = new Quaternion(p3[3], p3[4], p3[5]);
            double[] cur_p3_TSF1 = new double[6];
            cur_p3_TSF1[3] = cur_quat_3.toEulerVec().getElement(0, 0);
            cur_p3_TSF1[4] = cur_quat_3.toEulerVec().getElement(1, 0);
            cur_p3_TSF1[5] = cur_quat_3.toEulerVec().getElement(2, 0);
            MatrixCS TSF_H3_first = MatrixCS.ConvertTSFtoH(cur_p3_TSF1);
            MatrixCS H3_R1 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, H3_R1, TSF_H3_first);
            double[,] T3 = new double[3, 1];
            double[,] T3_offset = new double[3, 1];
            T3[0, 0] = A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T3[1, 0] = 0;
            T3[2, 0] = -A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T1_C = new MatrixCS(T3);
            TOffset1_C = H3_R1 * T1_C;
            T3_offset = TOffset1_C.getContent();
            double[] cur_P3_offset = new double[6];
            cur_P3_offset[0] = p3[0] + T3_offset[0, 0];
            cur_P3_offset[1] = p3[1] + T3_offset[1, 0];
            cur_P3_offset[2] = p3[2] + T3_offset[2, 0];
            cur_P3_offset[3] = p3[3];
            cur_P3_offset[4] = p3[4];
            cur_P3_offset[5] = p3[5];
            // amp is an int, and dividing by 2.0 keeps the half: amp = 5 gives 2.5, not 2.
            double Radius = (amp / 2.0);
            // O is the centre of the circle through the three offset points, and OP1 is its
            // radius. The three chord lengths feed the central angles computed next.
            double[] O = GetCircleCenter(cur_P1_offset, cur_P2_offset, cur_P3_offset);
            double OP1 = GetTwoPointDistance(O, cur_P1_offset);
            double P1P3 = GetTwoPointDistance(cur_P1_offset, cur_P3_offset);
            double P1P2 = GetTwoPointDistance(cur_P1_offset, cur_P2_offset);
            double P2P3 = GetTwoPointDistance(cur_P2_offset, cur_P3_offset);
            double Pi1 = Math.PI;
            // A chord c on a circle of radius r spans the central angle acos((2r² − c²)/(2r²));
            // for example, r = 10 and c = 10 gives acos(0.5) = π/3. When the chord is within
            // 0.0001 of the diameter the angle is set to π directly, so rounding cannot push the
            // acos argument below −1.
            if (Math.Abs(P1P3 - 2 * OP1) > 0.0001)
            {
                Pi1 = Math.Acos((Math.Pow(OP1, 2) + Math.Pow(OP1, 2) - Math.Pow(P1P3, 2)) / (2 * OP1 * OP1));
            }
            else { }
            double Pi2 = Math.PI;
            if (Math.Abs(P1P2 - 2 * OP1) > 0.0001)
            {
                Pi2 = Math.Acos((Math.Pow(OP1, 2) + Math.Pow(OP1, 2) - Math.Pow(P1P2, 2)) / (2 * OP1 * OP1));
            }
            else { }
            double Pi3 = Math.PI;
            if (Math.Abs(P2P3 - 2 * OP1) > 0.0001)
            {
                Pi3 = Math.Acos((Math.Pow(OP1, 2) + Math.Pow(OP1, 2) - Math.Pow(P2P3, 2)) / (2 * OP1 * OP1));
            }
            else { }

            // Each acos result is at most π, so alone it cannot tell whether the arc from p1 to p3
            // through p2 is the short or the long one. If either part angle exceeds the p1–p3
            // angle, or the two parts add up past π, p2 is taken to lie on the long side. The
            // swept angle then becomes 2π minus the chord angle, so 1.2 rad becomes 5.083 rad.
            if ((Pi1 < Pi2 || Pi1 < Pi3) || (Pi2 + Pi3 > Math.PI))
            {
                Pi1 = 2 * Math.PI - Pi1;
            }
            else { }
            // step / OP1 is the angle subtended by one step of arc length; dividing by the swept
            // angle gives the fraction of the arc that one zigzag period covers. Example: r = 50
            // and step = 5 give 0.1 rad, which over a swept angle of π/2 is 0.0637.
            double Pi1_AB = step / OP1;
            double Zigzag_Couts1 = Math.Abs(Pi1_AB / Pi1);
            MatrixCS Vect_OP1 = new MatrixCS(3, 1);
            for (int i = 0; i < 3; i++)
            {
                Vect_OP1.setElement(i, 0, cur_P1_offset[i] - O[i]);
            }
            Vect_OP1 = MatrixCS.normlize_vector(Vect_OP1);
            MatrixCS Vect_tool = new MatrixCS(3, 1);
            // Column 2 of p1's rotation block is used as the tool direction. The ^ operator serves
            // as the dot product of two unit vectors, so angle1 is the angle in degrees between
            // the tool direction and the outward radius at the first point.
            MatrixCS.extractSUBMatrix(0, 2, Vect_tool, TSF_H1_first);
            double angle1 = MatrixCS.ToDegrees(Math.Acos(Vect_OP1 ^ Vect_tool));
            // The lateral term passed to ArcParallelOffset is ±Radius·sin(p1[4]), with p1[4] read
            // as degrees. The sign pair swaps when angle1 exceeds 90. Example: amp = 10 and p1[4]
            // = 30 give x1 = −2.5 and x2 = 2.5, or the reverse when angle1 > 90.
            double x1 = -1 * Radius * Math.Sin(MatrixCS.ToRadians(p1[4]));
            double x2 = Radius * Math.Sin(MatrixCS.ToRadians(p1[4]));
            if (angle1 > 90)
            {
                x1 = Radius * Math.Sin(MatrixCS.ToRadians(p1[4]));
                x2 = -1 * Radius * Math.Sin(MatrixCS.ToRadians(p1[4]));
            }
            else { }
            double y =Math.Sqrt(Math.Pow(Radius, 2) - Math.Pow(x1, 2)); // left line size
            double z = Math.Sqrt(Math.Pow(Radius, 2) - Math.Pow(x2, 2)); // right line size
            // x1 and x2 differ only in sign, so y and z are equal to Radius·|cos(p1[4])|, which is
            // 4.330 in the example above. path1 is offset by −y and path2 by +z, placing the two
            // arcs on opposite sides. Each result has six rows and one column per arc sample.
            double[,] path1 = ArcParallelOffset(cur_P1_offset, cur_P2_offset, cur_P3_offset, -1*y, x1);    
            double[,] path2 = ArcParallelOffset(cur_P1_offset, cur_P2_offset, cur_P3_offset, z, x2);
           
            // reset_arcwidth_flag is false, so the rebuild of both arcs with a zero lateral term
            // does not run.
            if(reset_arcwidth_flag)
            {
                path1.Initialize();
                path2.Initialize();
                path1 =  ArcParallelOffset(cur_P1_offset, cur_P2_offset, cur_P3_offset, -1 * y,0);
                path2 = ArcParallelOffset(cur_P1_offset, cur_P2_offset, cur_P3_offset, z, 0);
            }
            else { }

            //插入方位
            Quaternion qwp_1 = new Quaternion(cur_P1_offset[3], cur_P1_offset[4], cur_P1_offset[5]);
            // These quaternions and the one above for p1 are the slerp endpoints. The output turns
            // from p1 to p2 over the first share of the points and from p2 to p3 over the rest.
            Quaternion qwp_2 = new Quaternion(cur_P2_offset[3], cur_P2_offset[4], cur_P2_offset[5]);
            Quaternion qwp_3 = new Quaternion(cur_P3_offset[3], cur_P3_offset[4], cur_P3_offset[5]);
            Quaternion qwp_11 = new Quaternion();
            // Inserted_Euljer holds one Euler column per output point. It is indexed by the same
            // count_path that indexes positions in the output loop, and only columns 0 to D1 + D2
            // are written.
            MatrixCS Inserted_Euljer = new MatrixCS(3, path1.Length);
            // The value from GetCircleRatio splits the orientation samples between the p1–p2 and
            // p2–p3 parts. CD_Ritio is the remainder, so the two shares add up to one.
            double AB_CirRitio = GetCircleRatio(cur_P1_offset, cur_P2_offset, cur_P3_offset);
            double OC_Ritio = AB_CirRitio;

            double CD_Ritio = 1 - AB_CirRitio;

            // This is the number of arc samples per zigzag period. path1.Length / 6 is the column
            // count, since there are 6 rows. The integer division happens before the multiply, so
            // the column count is truncated first. A period shorter than one sample takes one.
            int periodSamples = Math.Max(1, (int)Math.Round(path1.Length / 6 * Zigzag_Couts1));//一个弧的份数

            // path1.Length / 3 / periodSamples uses integer division and gives about twice the
            // number of periods, which is roughly the number of output points. D1 and D2 split
            // that count by the ratio, with one extra point on D1. Math.Round rounds halves to
            // even. Example: 100 columns and Zigzag_Couts1 = 0.0637 give periodSamples =
            // round(6.37) = 6; 600 / 3 / 6 = 33; with ratio 0.5, 16.5 rounds to 16, so D1 = 17 and
            // D2 = 16.
            int D1 = (int)Math.Round(path1.Length / 3 / periodSamples * OC_Ritio) + 1;
            int D2 = (int)Math.Round(path1.Length / 3 / periodSamples * CD_Ritio);
            int count1 = 0;

            // The first D1 + 1 samples slerp p1 to p2 with t = i / D1, reaching t = 1 at i = D1.
            // The remaining D2 samples slerp p2 to p3 with t running from 0 to (D2 − 1) / D2. With
            // D1 = 17 and D2 = 16 this fills 34 columns. When D2 is 0 the loop stops at i = D1 and
            // never enters the second branch.
            for (int i = 0; i < D1 + D2 + 1; i++)
            {
                if (i <= D1)
                {
                    qwp_11 = SlerpInterp(ref qwp_1, ref qwp_2, i / (double)D1, 1.0 / D1, false);
                }
                else
                {
                    if (i > D1)
                    {
                        qwp_11 = SlerpInterp(ref qwp_2, ref qwp_3, count1 / (double)D2, 1.0 / D2, false);
                        count1++;
                    }
                }

                for (int j = 0; j < 3; j++)
                {
                    Inserted_Euljer.setElement(j, i, qwp_11.toEulerVec().getElement(j, 0));
                }
            }
            
            // arcPath is scratch space: each output point is written here first, and only its rows
            // 0–2 are read back. The arc's own rows 3–5 never reach the output orientation. For
            // two 600-element arcs with periodSamples 6 it has 400 columns, leaving room for
            // count_path, which grows by two per pass.
            MatrixCS arcPath = new MatrixCS(6, (path1.Length + path2.Length) / periodSamples*2);

            List<double[]> RealPath = new List<double[]>();
            int count_path = 0;
            // Each pass steps one period along path1's columns and emits two points. The first
            // comes from path1, half a period ahead; the second comes from path2, a full period
            // ahead. This alternation produces the zigzag between the side arcs. With 100 columns
            // and periodSamples 6, i runs 0, 6, …, 96: 17 passes and 34 points, matching the 34
            // orientation columns.
            for (int i = 0; i < path1.Length / 6; i = i + periodSamples)
            {
                // Near the end, where i + periodSamples / 2 would pass the last column, the path1
                // point falls back to column i.
                if (i < path1.Length / 6 - periodSamples / 2)
                {
                    for (int j = 0; j < 6; j++)
                    {
                        // All six rows are copied, but the output pose is built only once row 5 is
                        // in place. It takes its position from arcPath and its orientation from
                        // the interpolated Euler column, then C and D are added to indices 4 and
                        // 5. Index 3 gets no layer offset.
                        arcPath.setElement(j, count_path, path1[j, i + periodSamples / 2]);
                        if (j == 5)
                        {
                            double[] path_temp = new double[6];
                            for (int n = 0; n < 3; n++)
                            {
                                path_temp[n] = arcPath.getElement(n, count_path);
                                path_temp[n + 3] = Inserted_Euljer.getElement(n, count_path);
                            }
                            path_temp[4] += C;
                            path_temp[5] += D;
                            RealPath.Add(path_temp);

                        }
                    }
                }
                else
                {
                    for (int j = 0; j < 6; j++)
                    {
                        arcPath.setElement(j, count_path, path1[j, i]);
                        if (j == 5)
                        {
                            double[] path_temp = new double[6];
                            for (int n = 0; n < 3; n++)
                            {
                                path_temp[n] = arcPath.getElement(n, count_path);
                                path_temp[n + 3] = Inserted_Euljer.getElement(n, count_path);
                            }
                            path_temp[4] += C;
                            path_temp[5] += D;
                            RealPath.Add(path_temp);

                        }
                    }
                }
                // count_path advances once per emitted point, which keeps positions and
                // orientations paired by column.
                count_path++;
                // The path2 point uses column i + periodSamples, else i + periodSamples / 2, else
                // i: whichever comes first and still lies inside the arc. In the 100-column
                // example the last pass (i = 96) uses column 99 for both points.
                if (i < (path1.Length / 6 - periodSamples))
                {
                    for (int j = 0; j < 6; j++)
                    {
                        arcPath.setElement(j, count_path, path2[j, i + periodSamples]);
                        if (j == 5)
                        {
                            double[] path_temp = new double[6];
                            for (int n = 0; n < 3; n++)
                            {
                                path_temp[n] = arcPath.getElement(n, count_path);
                                path_temp[n + 3] = Inserted_Euljer.getElement(n, count_path);
                            }
                            path_temp[4] += C;
                            path_temp[5] += D;
                            RealPath.Add(path_temp);

                        }
                    }
                }
                else if (i < (path1.Length / 6 - periodSamples / 2))
                {
                    for (int j = 0; j < 6; j++)
                    {
                        arcPath.setElement(j, count_path, path2[j, i + periodSamples / 2]);
                        if (j == 5)
                        {
                            double[] path_temp = new double[6];
                            for (int n = 0; n < 3; n++)
                            {
                                path_temp[n] = arcPath.getElement(n, count_path);
                                path_temp[n + 3] = Inserted_Euljer.getElement(n, count_path);
                            }
                            path_temp[4] += C;
                            path_temp[5] += D;
                            RealPath.Add(path_temp);

                        }
                    }
                }
                else
                {
                    for (int j = 0; j < 6; j++)
                    {
                        arcPath.setElement(j, count_path, path2[j, i]);
                        if (j == 5)
                        {
                            double[] path_temp = new double[6];
                            for (int n = 0; n < 3; n++)
                            {
                                path_temp[n] = arcPath.getElement(n, count_path);
                                path_temp[n + 3] = Inserted_Euljer.getElement(n, count_path);
                            }
                            path_temp[4] += C;
                            path_temp[5] += D;
                            RealPath.Add(path_temp);

                        }
                    }
                }


                count_path++;

            }
            // Each pass adds exactly two poses, so the list length is twice the number of passes.
            return RealPath;
        }

        /// <summary>
        /// Shifts five taught poses by the same A/B layer offset, adds C and D to orientation
        /// indices 4 and 5, and hands the results to GetZigzag_Arc_Five_Points. The rotation for
        /// the position shift comes from p1[3..5] as given, before C and D are added.
        /// </summary>
        public List<double[]> MultiLayer_Zigzag_Arc_Teach(double[] p1, double[] p2, double[] p3, double[] p4,
            double[] p5, double[] MLOffset)
        {
            double A = MLOffset[0];
            double B = MLOffset[1];
            double C = MLOffset[2];
            double D = MLOffset[3];
            Quaternion cur_quat_1 = new Quaternion(p1[3], p1[4], p1[5]);
            double[] cur_p1_TSF1 = new double[6];
            cur_p1_TSF1[3] = cur_quat_1.toEulerVec().getElement(0, 0);
            cur_p1_TSF1[4] = cur_quat_1.toEulerVec().getElement(1, 0);
            cur_p1_TSF1[5] = cur_quat_1.toEulerVec().getElement(2, 0);
            MatrixCS TSF_H1_first = MatrixCS.ConvertTSFtoH(cur_p1_TSF1);
            MatrixCS H1_R1 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, H1_R1, TSF_H1_first);
         
            double[,] T1 = new double[3, 1];
            double[,] T1_offset = new double[3, 1];
            T1[0, 0] = A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T1[1, 0] = 0;
            T1[2, 0] = -A / Math.Sqrt(2) - B / Math.Sqrt(2);
            MatrixCS T1_C = new MatrixCS(T1);
            MatrixCS TOffset1_C = H1_R1 * T1_C;
            T1_offset = TOffset1_C.getContent();
            double[] cur_P1_offset = new double[6];
            cur_P1_offset[0] = p1[0] + T1_offset[0, 0];
            cur_P1_offset[1] = p1[1] + T1_offset[1, 0];
            cur_P1_offset[2] = p1[2] + T1_offset[2, 0];
            cur_P1_offset[3] = p1[3];
            // C and D change only the new cur_P1_offset array; the caller's p1 is left as it was.
            cur_P1_offset[4] = p1[4] + C;
            cur_P1_offset[5] = p1[5] + D;

            Quaternion cur_quat_2 = new Quaternion(p2[3], p2[4], p2[5]);
            double[] cur_p2_TSF1 = new double[6];
            cur_p2_TSF1[3] = cur_quat_2.toEulerVec().getElement(0, 0);
            cur_p2_TSF1[4] = cur_quat_2.toEulerVec().getElement(1, 0);
            cur_p2_TSF1[5] = cur_quat_2.toEulerVec().getElement(2, 0);
            MatrixCS TSF_H2_first = MatrixCS.ConvertTSFtoH(cur_p2_TSF1);
            MatrixCS H2_R1 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, H2_R1, TSF_H2_first);
            double[,] T2 = new double[3, 1];
            double[,] T2_offset = new double[3, 1];
            T2[0, 0] = A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T2[1, 0] = 0;
            T2[2, 0] = -A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T1_C = new MatrixCS(T2);
            TOffset1_C = H2_R1 * T1_C;
            T2_offset = TOffset1_C.getContent();
            double[] cur_P2_offset = new double[6];
            cur_P2_offset[0] = p2[0] + T2_offset[0, 0];
            cur_P2_offset[1] = p2[1] + T2_offset[1, 0];
            cur_P2_offset[2] = p2[2] + T2_offset[2, 0];
            cur_P2_offset[3] = p2[3];
            cur_P2_offset[4] = p2[4] + C;
            cur_P2_offset[5] = p2[5] + D;

            Quaternion cur_quat_3 = new Quaternion(p3[3], p3[4], p3[5]);
            double[] cur_p3_TSF1 = new double[6];
            cur_p3_TSF1[3] = cur_quat_3.toEulerVec().getElement(0, 0);
            cur_p3_TSF1[4] = cur_quat_3.toEulerVec().getElement(1, 0);
            cur_p3_TSF1[5] = cur_quat_3.toEulerVec().getElement(2, 0);
            MatrixCS TSF_H3_first = MatrixCS.ConvertTSFtoH(cur_p3_TSF1);
            MatrixCS H3_R1 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, H3_R1, TSF_H3_first);
            double[,] T3 = new double[3, 1];
            double[,] T3_offset = new double[3, 1];
            T3[0, 0] = A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T3[1, 0] = 0;
            T3[2, 0] = -A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T1_C = new MatrixCS(T3);
            TOffset1_C = H3_R1 * T1_C;
            T3_offset = TOffset1_C.getContent();
            double[] cur_P3_offset = new double[6];
            cur_P3_offset[0] = p3[0] + T3_offset[0, 0];
            cur_P3_offset[1] = p3[1] + T3_offset[1, 0];
            cur_P3_offset[2] = p3[2] + T3_offset[2, 0];
            cur_P3_offset[3] = p3[3];
            cur_P3_offset[4] = p3[4] + C;
            cur_P3_offset[5] = p3[5] + D;

            // p4 and p5 get the same offset as p1–p3, each rotated by its own orientation.
            Quaternion cur_quat_4 = new Quaternion(p4[3], p4[4], p4[5]);
            double[] cur_p4_TSF1 = new double[6];
            cur_p4_TSF1[3] = cur_quat_4.toEulerVec().getElement(0, 0);
            cur_p4_TSF1[4] = cur_quat_4.toEulerVec().getElement(1, 0);
            cur_p4_TSF1[5] = cur_quat_4.toEulerVec().getElement(2, 0);
            MatrixCS TSF_H4_first = MatrixCS.ConvertTSFtoH(cur_p4_TSF1);
            MatrixCS H4_R1 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, H4_R1, TSF_H4_first);
            double[,] T4 = new double[3, 1];
            double[,] T4_offset = new double[3, 1];
            T4[0, 0] = A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T4[1, 0] = 0;
            T4[2, 0] = -A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T1_C = new MatrixCS(T4);
            TOffset1_C = H4_R1 * T1_C;
            T4_offset = TOffset1_C.getContent();
            double[] cur_P4_offset = new double[6];
            cur_P4_offset[0] = p4[0] + T4_offset[0, 0];
            cur_P4_offset[1] = p4[1] + T4_offset[1, 0];
            cur_P4_offset[2] = p4[2] + T4_offset[2, 0];
            cur_P4_offset[3] = p4[3];
            cur_P4_offset[4] = p4[4] + C;
            cur_P4_offset[5] = p4[5] + D;

            Quaternion cur_quat_5 = new Quaternion(p5[3], p5[4], p5[5]);
            double[] cur_p5_TSF1 = new double[6];
            cur_p5_TSF1[3] = cur_quat_5.toEulerVec().getElement(0, 0);
            cur_p5_TSF1[4] = cur_quat_5.toEulerVec().getElement(1, 0);
            cur_p5_TSF1[5] = cur_quat_5.toEulerVec().getElement(2, 0);
            MatrixCS TSF_H5_first = MatrixCS.ConvertTSFtoH(cur_p5_TSF1);
            MatrixCS H5_R1 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, H5_R1, TSF_H5_first);
            double[,] T5 = new double[3, 1];
            double[,] T5_offset = new double[3, 1];
            T5[0, 0] = A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T5[1, 0] = 0;
            T5[2, 0] = -A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T1_C = new MatrixCS(T5);
            TOffset1_C = H5_R1 * T1_C;
            T5_offset = TOffset1_C.getContent();
            double[] cur_P5_offset = new double[6];
            cur_P5_offset[0] = p5[0] + T5_offset[0, 0];
            cur_P5_offset[1] = p5[1] + T5_offset[1, 0];
            cur_P5_offset[2] = p5[2] + T5_offset[2, 0];
            cur_P5_offset[3] = p5[3];
            cur_P5_offset[4] = p5[4] + C;
            cur_P5_offset[5] = p5[5] + D;
            // The five-point routine's result is returned unchanged.
            return GetZigzag_Arc_Five_Points(cur_P1_offset,cur_P2_offset,cur_P3_offset,cur_P4_offset,cur_P5_offset);
        }

        /// <summary>
        /// Applies the same per-point offsets as MultiLayer_Zigzag_Arc_Teach. The five shifted
        /// poses go to GetZigzag_Arc_Norm_Five_Points instead.
        /// </summary>
        public List<double[]> MultiLayer_Zigzag_Arc_Norm_Teach(double[] p1, double[] p2, double[] p3, double[] p4, double[] p5, double[] MLoffset)
        {
            double A = MLoffset[0];
            double B = MLoffset[1];
            double C = MLoffset[2];
            double D = MLoffset[3];
            Quaternion cur_quat_1 = new Quaternion(p1[3], p1[4], p1[5]);
            double[] cur_p1_TSF1 = new double[6];
            cur_p1_TSF1[3] = cur_quat_1.toEulerVec().getElement(0, 0);
            cur_p1_TSF1[4] = cur_quat_1.toEulerVec().getElement(1, 0);
            cur_p1_TSF1[5] = cur_quat_1.toEulerVec().getElement(2, 0);
            MatrixCS TSF_H1_first = MatrixCS.ConvertTSFtoH(cur_p1_TSF1);
            MatrixCS H1_R1 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, H1_R1, TSF_H1_first);
           
            double[,] T1 = new double[3, 1];
            double[,] T1_offset = new double[3, 1];
            T1[0, 0] = A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T1[1, 0] = 0;
            T1[2, 0] = -A / Math.Sqrt(2) - B / Math.Sqrt(2);
            MatrixCS T1_C = new MatrixCS(T1);
            MatrixCS TOffset1_C = H1_R1 * T1_C;
            T1_offset = TOffset1_C.getContent();
            double[] cur_P1_offset = new double[6];
            cur_P1_offset[0] = p1[0] + T1_offset[0, 0];
            cur_P1_offset[1] = p1[1] + T1_offset[1, 0];
            cur_P1_offset[2] = p1[2] + T1_offset[2, 0];
            cur_P1_offset[3] = p1[3];
            cur_P1_offset[4] = p1[4] + C;
            cur_P1_offset[5] = p1[5] + D;

            Quaternion cur_quat_2 = new Quaternion(p2[3], p2[4], p2[5]);
            double[] cur_p2_TSF1 = new double[6];
            cur_p2_TSF1[3] = cur_quat_2.toEulerVec().getElement(0, 0);
            cur_p2_TSF1[4] = cur_quat_2.toEulerVec().getElement(1, 0);
            cur_p2_TSF1[5] = cur_quat_2.toEulerVec().getElement(2, 0);
            MatrixCS TSF_H2_first = MatrixCS.ConvertTSFtoH(cur_p2_TSF1);
            MatrixCS H2_R1 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, H2_R1, TSF_H2_first);
            double[,] T2 = new double[3, 1];
            double[,] T2_offset = new double[3, 1];
            T2[0, 0] = A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T2[1, 0] = 0;
            T2[2, 0] = -A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T1_C = new MatrixCS(T2);
            TOffset1_C = H2_R1 * T1_C;
            T2_offset = TOffset1_C.getContent();
            double[] cur_P2_offset = new double[6];
            cur_P2_offset[0] = p2[0] + T2_offset[0, 0];
            cur_P2_offset[1] = p2[1] + T2_offset[1, 0];
            cur_P2_offset[2] = p2[2] + T2_offset[2, 0];
            cur_P2_offset[3] = p2[3];
            cur_P2_offset[4] = p2[4] + C;
            cur_P2_offset[5] = p2[5] + D;

            Quaternion cur_quat_3 = new Quaternion(p3[3], p3[4], p3[5]);
            double[] cur_p3_TSF1 = new double[6];
            cur_p3_TSF1[3] = cur_quat_3.toEulerVec().getElement(0, 0);
            cur_p3_TSF1[4] = cur_quat_3.toEulerVec().getElement(1, 0);
            cur_p3_TSF1[5] = cur_quat_3.toEulerVec().getElement(2, 0);
            MatrixCS TSF_H3_first = MatrixCS.ConvertTSFtoH(cur_p3_TSF1);
            MatrixCS H3_R1 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, H3_R1, TSF_H3_first);
            double[,] T3 = new double[3, 1];
            double[,] T3_offset = new double[3, 1];
            T3[0, 0] = A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T3[1, 0] = 0;
            T3[2, 0] = -A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T1_C = new MatrixCS(T3);
            TOffset1_C = H3_R1 * T1_C;
            T3_offset = TOffset1_C.getContent();
            double[] cur_P3_offset = new double[6];
            cur_P3_offset[0] = p3[0] + T3_offset[0, 0];
            cur_P3_offset[1] = p3[1] + T3_offset[1, 0];
            cur_P3_offset[2] = p3[2] + T3_offset[2, 0];
            cur_P3_offset[3] = p3[3];
            cur_P3_offset[4] = p3[4] + C;
            cur_P3_offset[5] = p3[5] + D;

            Quaternion cur_quat_4 = new Quaternion(p4[3], p4[4], p4[5]);
            double[] cur_p4_TSF1 = new double[6];
            cur_p4_TSF1[3] = cur_quat_4.toEulerVec().getElement(0, 0);
            cur_p4_TSF1[4] = cur_quat_4.toEulerVec().getElement(1, 0);
            cur_p4_TSF1[5] = cur_quat_4.toEulerVec().getElement(2, 0);
            MatrixCS TSF_H4_first = MatrixCS.ConvertTSFtoH(cur_p4_TSF1);
            MatrixCS H4_R1 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, H4_R1, TSF_H4_first);
            double[,] T4 = new double[3, 1];
            double[,] T4_offset = new double[3, 1];
            T4[0, 0] = A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T4[1, 0] = 0;
            T4[2, 0] = -A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T1_C = new MatrixCS(T4);
            TOffset1_C = H4_R1 * T1_C;
            T4_offset = TOffset1_C.getContent();
            double[] cur_P4_offset = new double[6];
            cur_P4_offset[0] = p4[0] + T4_offset[0, 0];
            cur_P4_offset[1] = p4[1] + T4_offset[1, 0];
            cur_P4_offset[2] = p4[2] + T4_offset[2, 0];
            cur_P4_offset[3] = p4[3];
            cur_P4_offset[4] = p4[4] + C;
            cur_P4_offset[5] = p4[5] + D;

            Quaternion cur_quat_5 = new Quaternion(p5[3], p5[4], p5[5]);
            double[] cur_p5_TSF1 = new double[6];
            cur_p5_TSF1[3] = cur_quat_5.toEulerVec().getElement(0, 0);
            cur_p5_TSF1[4] = cur_quat_5.toEulerVec().getElement(1, 0);
            cur_p5_TSF1[5] = cur_quat_5.toEulerVec().getElement(2, 0);
            MatrixCS TSF_H5_first = MatrixCS.ConvertTSFtoH(cur_p5_TSF1);
            MatrixCS H5_R1 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, H5_R1, TSF_H5_first);
            double[,] T5 = new double[3, 1];
            double[,] T5_offset = new double[3, 1];
            T5[0, 0] = A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T5[1, 0] = 0;
            T5[2, 0] = -A / Math.Sqrt(2) - B / Math.Sqrt(2);
            T1_C = new MatrixCS(T5);
            TOffset1_C = H5_R1 * T1_C;
            T5_offset = TOffset1_C.getContent();
            double[] cur_P5_offset = new double[6];
            cur_P5_offset[0] = p5[0] + T5_offset[0, 0];
            cur_P5_offset[1] = p5[1] + T5_offset[1, 0];
            cur_P5_offset[2] = p5[2] + T5_offset[2, 0];
            cur_P5_offset[3] = p5[3];
            cur_P5_offset[4] = p5[4] + C;
            cur_P5_offset[5] = p5[5] + D;
            // This call is the only difference from MultiLayer_Zigzag_Arc_Teach.
            return GetZigzag_Arc_Norm_Five_Points(cur_P1_offset, cur_P2_offset, cur_P3_offset, cur_P4_offset, cur_P5_offset);
        }

        /// <summary>
        /// Rounds the corner at p2 with an arc whose tangent length is Bp percent of |p1p2|. p11
        /// lies on the leg toward p1 and p22 on the leg toward p3, both at BlendLength from p2.
        /// Example: Bp = 20 and |p1p2| = 50 put both points 10 away from p2.
        /// </summary>
        public List<double[]> Blend_Line_Percentage(double[] p1, double[] p2, double[] p3, int amp, int step, int Bp)
        {
            double BlendingRitio = Bp / 100.0;
            double[] p11 = VectAddition(p2, VectScalarMultiplication(VectSubtraction(p1, p2), BlendingRitio));
            double BlendLength = GetTwoPointDistance(p1, p2) * BlendingRitio;
            double[] p22 = VectAddition(p2, VectScalarMultiplication(VectSubtraction(p3, p2),
                BlendLength / GetTwoPointDistance(p2, p3)));
            // Five zeros reach the callees as the layer offset, so A, B, C and D are all zero and
            // the points are used without any offset.
            double[] MLO = new double[5] { 0,0,0,0,0 };
            double L12 = GetTwoPointDistance(p1, p2);
            double L13 = GetTwoPointDistance(p1, p3);
            double L23 = GetTwoPointDistance(p2, p3);
            double Pi2 = Math.PI;
            // Law of cosines for the corner angle at p2. When p1, p2 and p3 are within 0.0001 of
            // collinear, the angle is set to π directly.
            if (Math.Abs(L13 - L12 - L23) > 0.0001)
            {
                Pi2 = Math.Acos((Math.Pow(L12, 2) + Math.Pow(L23, 2) - Math.Pow(L13, 2)) / (2 * L12 * L23));
            }
            else { }
            // For tangent length d and corner angle θ, the fillet radius is S = d·tan(θ/2). The
            // centre lies on the bisector through the chord midpoint pe1, at d / cos(θ/2) from p2.
            // |p2pe1| equals d·cos(θ/2), so CHM_CM scales that distance up to the centre p33.
            // Example: θ = π/2 and d = 10 give S = 10, |p2pe1| = 7.071, CHM_CM = 2 and |p2p33| =
            // 14.142.
            double S = BlendLength * Math.Tan(Pi2 / 2);
            double[] pe1 = VectScalarMultiplication(VectAddition(p11, p22), 0.5);
            double CHM_CM = BlendLength / GetTwoPointDistance(p2, pe1) / Math.Cos(Pi2 / 2);
            double[] p33 = VectAddition(p2, VectScalarMultiplication(VectSubtraction(pe1, p2), CHM_CM));
            double BMRatio = S / GetTwoPointDistance(p2, p33);
            // p44 is the point on the fillet S away from the centre toward p2, which is the arc's
            // midpoint and the middle point given to the arc routine. In the example it lies 4.142
            // from p2.
            double[] p44 = VectAddition(p33, VectScalarMultiplication(VectSubtraction(p2, p33), BMRatio));

            List<double[]> Path = new List<double[]>();
            // The list is built in travel order: the zigzag line up to p11, the arc p11–p44–p22,
            // then the line from p22 to p3.
            Path.AddRange(MultiLayer_Zigzag_Line(p1, p11, amp, step,  MLO));

            double Rho1 = GetArc_and_Tool_angle(p11, p44, p22);
            // Only the arc-to-tool angle picks the arc routine: 80 to 115 inclusive, in either
            // sign, goes to MultiLayer_Zigzag_Arc_Norm.
            if (Math.Abs(Rho1) >= 80 && Math.Abs(Rho1) <= 115) // 判断出弧度的方向与刀具的方向相同，采用 XZFS采用方式
            {
                Path.AddRange(MultiLayer_Zigzag_Arc_Norm(p11, p44, p22, amp, step, MLO));
            }
            else  // 判断出弧度的方向与刀具的方向不相同，做出弧度采用ZXF倒立方式
            {
                Path.AddRange(MultiLayer_Zigzag_Arc(p11, p44, p22, amp, step, MLO));
            }
            Path.AddRange(MultiLayer_Zigzag_Line(p22, p3, amp, step, MLO));
            return Path;
        }

        /// <summary>
        /// Rounds the corner at p2 with a given fillet radius R, using the single-layer generators
        /// with no layer offset. Tangent length is S = R / tan(θ/2). Example: a right angle with R
        /// = 10 gives S = 10; a 120 degree corner gives S = 10 / tan 60° = 5.774.
        /// </summary>
        public List<double[]> Blend_Line_Radius(double[] p1, double[] p2, double[] p3, int amp, int step, double R)
        {
            double L12 = GetTwoPointDistance(p1, p2);
            double L13 = GetTwoPointDistance(p1, p3);
            double L23 = GetTwoPointDistance(p2, p3);
            double Pi2 = Math.PI;
            if (Math.Abs(L13 - L12 - L23) > 0.0001)
            {
                Pi2 = Math.Acos((Math.Pow(L12, 2) + Math.Pow(L23, 2) - Math.Pow(L13, 2)) / (2 * L12 * L23));
            }
            else { }
            double S = R / Math.Tan(Pi2 / 2);
            double SRatio = S / GetTwoPointDistance(p1, p2);
            double[] p11 = VectAddition(p2, VectScalarMultiplication(VectSubtraction(p1, p2), SRatio));
            double[] p22 = VectAddition(p2, VectScalarMultiplication(VectSubtraction(p3, p2), S / GetTwoPointDistance(p2, p3)));
            double[] pe1 = VectScalarMultiplication(VectAddition(p11,p22), 0.5);
            // p33 is the fillet centre, found as in Blend_Line_Percentage. p44 sits R away from it
            // toward pe1, which is the arc midpoint. Right-angle example: |p2pe1| = 7.071, p33 is
            // 14.142 from p2, |pe1p33| = 7.071, ORatio = 1.414, so p44 is 10 from p33.
            double CHM_CM = S / GetTwoPointDistance(p2, pe1) / Math.Cos(Pi2 / 2);
            double[] p33 = VectAddition(p2,VectScalarMultiplication(VectSubtraction(pe1,p2), CHM_CM));
            double ORatio = R / GetTwoPointDistance(pe1, p33);
            double[] p44 = VectAddition(p33,VectScalarMultiplication( VectSubtraction(pe1, p33), ORatio));

            List<double[]> Path = new List<double[]>();
            // GetZigzag_Line gets 0.0 as its last argument on both straight segments.
            Path.AddRange(GetZigzag_Line(p1, p11, amp, step, 0.0));
            // step / 2 is integer division: step 7 gives 3, so the arc is woven at 3, while step 1
            // gives 0, so the arc falls back to the full step.
            if (step / 2 > 0)
            {
                Path.AddRange(GetZigzag_Arc(p11, p44, p22, amp, step / 2));
            }
            else
            {
                Path.AddRange(GetZigzag_Arc(p11, p44, p22, amp, step));
            }
            Path.AddRange(GetZigzag_Line(p22, p3, amp, step, 0.0));
            return Path;
        }

        /// <summary>
        /// Chains a zigzag line p1 to p2, an arc through p2, p3 and p4, and a line p4 to p5, all
        /// with the same MLoffset. The arc routine is chosen by the angle band 80 to 100, narrower
        /// than Blend_Line_Percentage's 80 to 115.
        /// </summary>
        public List<double[]> Line_Arc_Line(double[] p1, double[] p2, double[] p3, double[] p4, double[] p5, int amp, int step, double[] MLoffset)
        {

            List<double[]> Path = new List<double[]>();
            Path.AddRange(MultiLayer_Zigzag_Line(p1, p2, amp, step, MLoffset));
            double Rho1 = GetArc_and_Tool_angle(p2, p3, p4);
            if (Math.Abs(Rho1) >= 80 && Math.Abs(Rho1) <= 100) // 判断出弧度的方向与刀具的方向相同，采用 XZFS采用方式
            {
                Path.AddRange(MultiLayer_Zigzag_Arc_Norm(p2, p3, p4, amp, step, MLoffset));
            }
            else  // 判断出弧度的方向与刀具的方向不相同，做出弧度采用ZXF倒立方式
            {
                Path.AddRange(MultiLayer_Zigzag_Arc(p2, p3, p4, amp, step, MLoffset));
            }
            Path.AddRange(MultiLayer_Zigzag_Line(p4, p5, amp, step, MLoffset));
            //标定高度
            double[] arcSafePos = new double[6];
            // The appended final pose is a copy of p5 with 200 added to indices 1 and 2 and the
            // orientation unchanged. It is added before Check_Points, so it goes through the same
            // check as the woven points.
            for (int i = 0; i < 6; i++)
            {
                arcSafePos[i] = p5[i];
            }
            arcSafePos[1] += 200; arcSafePos[2] += 200;
            Path.Add(arcSafePos);




            // Check_Points takes the whole list, and the list it returns replaces Path.
            Path = Check_Points(Path);
            return Path;
        }

        //线段到线段的处理
        public List<double[]> Line_Line_Line(double[] p1, double[] p2, double[] p3, double[] p4, int amp, int step, double[] MLoffset)
        {

            // Three zigzag lines joined end to end, p1→p2→p3→p4, each with MLoffset. p2 and p3 end
            // one segment and start the next.
            List<double[]> Path = new List<double[]>();
            Path.AddRange(MultiLayer_Zigzag_Line(p1, p2, amp, step, MLoffset));
            Path.AddRange(MultiLayer_Zigzag_Line(p2, p3, amp, step, MLoffset));
            Path.AddRange(MultiLayer_Zigzag_Line(p3, p4, amp, step, MLoffset));

            //标定高度
            double[] arcSafePos = new double[6];
            // As in Line_Arc_Line, the last pose is p4 with 200 added to indices 1 and 2, and it
            // goes through Check_Points with the rest.
            for (int i = 0; i < 6; i++)
            {
                arcSafePos[i] = p4[i];
            }
            arcSafePos[1] += 200; arcSafePos[2] += 200;
            Path.Add(arcSafePos);

            Path = Check_Points(Path);
            return Path;
        }


    }
}
