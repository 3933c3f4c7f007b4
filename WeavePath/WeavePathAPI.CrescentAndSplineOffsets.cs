/*
 * Generates weld-path geometry for the WeavePathAPI class: a sampled crescent weave between two
 * poses, rotation offsets applied to a tool pose, and a pair of upper and lower offset points for
 * a wall layer. A pose is an array of X, Y, Z followed by three orientation angles. Each method
 * turns poses into matrices through MatrixCS, works on them in matrix or quaternion form, and
 * writes the results into new six-value arrays. GetCrescent_Line repeats a crescent sample pattern
 * along the segment, maps each sample into the segment frame with a sign-corrected rotation, and
 * slerps the orientation from start to end. Spline_Offset1 and Spline_Offset2 shift the start pose
 * by a correction vector and then split it half the wall width to either side, and Spline_Offset2
 * takes its orientation from ML_Rotation_Offset_PathX. None of the code shown keeps state between
 * calls.
 */
namespace WeavePath
{
    using System;
    using System.Collections.Generic;

    public partial class WeavePathAPI
    {
        /// <summary>
        ///  Support function: Gets the crescent line between 2 points in space via the quaternion slerp
        /// </summary>
        /// <param name="P1">X, Y, Z and orientation angles of the start point</param>
        /// <param name="P2">X, Y, Z and orientation angles of the end point</param>
        /// <param name="radius">The amplitude of the crescent</param>
        /// <param name="step">stepsize, from start to end, control the density of the crescent</param>
        /// <returns>list, each array is X, Y, Z and orientation angles of a point on the crescent line</returns>
        public List<double[]> GetCrescent_Line(double[] P1, double[] P2, float radius, float step)
        {
            // curpoint and point refer to the caller's P1 and P2 arrays, not to copies. Any write
            // through them changes the caller's data, and the same two references are returned as
            // the first and last entries of the result list.
            double[] curpoint = P1;
            double[] point = P2;
            bool use_point_ori = false;
            bool fixed_ori = false;
            bool inverse_ori = false;
            if (fixed_ori)
            {
                point[2] = curpoint[2];
            }
            if (use_point_ori)
            {
                point[3] = curpoint[3];
                point[4] = curpoint[4];
                point[5] = curpoint[5];
            }

            // This straight-line distance decides how many times the crescent pattern is repeated,
            // through step_num below.
            double dis = GetTwoPointDistance(curpoint, point);

            double step_distance = step;
            double amp = radius;
            // A step below half the radius is rejected. With radius 4, a step of 1.5 is under 2
            // and throws, while a step of 2 passes.
            if (step_distance < amp / 2)
            {
                throw new Exception("The crescent is not created successfully, step > amp / 2");
            }
            // These are the control values handed to Get_Crescent_Sample: the origin (0,0), X_1
            // and X_3 at the radius, and X_2 and Y_2 both equal to step times cos 45 degrees. For
            // example, a step of 2 gives about 1.414 for each.
            double X_0 = 0;
            double Y_0 = 0;
            double X_1 = amp;
            double X_2 = X_0 + step_distance * Math.Cos(MatrixCS.ToRadians(45));
            double Y_2 = step_distance * Math.Cos(MatrixCS.ToRadians(45));
            double X_3 = amp;
            // Math.Round uses banker's rounding by default. A distance of 10 with a step of 4
            // gives 2.5, which rounds to 2, while 10 over 3 rounds to 3. A distance under half a
            // step gives 0, so both loops below do nothing and only the two endpoints are
            // returned.
            int step_num = (int)Math.Round(dis / step_distance); //采样数量
            // Column 2 of matrixR is used below as the path's Z axis, and the whole matrix is the
            // base frame that the pattern is mapped into.
            double[,] matrixR = GetRotationMatrix4(curpoint, point); //旋转矩阵
            // Each column of the returned array is one pattern sample, and rows 0 and 1 are read
            // as its local X and Y.
            double[,] result_crscentine = Get_Crescent_Sample(X_0, Y_0, X_1, X_2, Y_2, X_3);//第一个圆弧采样
            // This matrix lays step_num copies of the pattern side by side, one column per sample,
            // so its ColumnDim equals step_num times the pattern's column count.
            MatrixCS crescenMatrixHT = new MatrixCS(6, step_num * result_crscentine.GetLength(1));
            for (int i = 0; i < step_num; i++)
            {
                for (int j = 0; j < result_crscentine.GetLength(1); j++)
                {
                    // Copy i is shifted by i times the step along X. With a step of 2, the third
                    // copy (i = 2) adds 4 to every X, and Y is copied unchanged.
                    crescenMatrixHT.setElement(0, j + (i * result_crscentine.GetLength(1)), result_crscentine[0, j] + (step_distance * i));
                    crescenMatrixHT.setElement(1, j + (i * result_crscentine.GetLength(1)), result_crscentine[1, j]);
                }
            }

            // Quatetnion1 and Quatetnion2 are interpolated to give the stored orientation of each
            // sample. Quatetnion3 and Quatetnion4 are interpolated only to get the sample Z axis
            // that is compared with the path Z axis.
            Quaternion Quatetnion1 = new Quaternion(curpoint[3], curpoint[4], curpoint[5]);
            Quaternion Quatetnion2 = new Quaternion(point[3], point[4], point[5]);            
            Quaternion Quatetnion3 = new Quaternion(curpoint[3], curpoint[4], curpoint[5]);
            Quaternion Quatetnion4 = new Quaternion(point[3], point[4], point[5]);
            if (inverse_ori)
            {
                Quatetnion3 = new Quaternion(180.0f, 0, 180.0f);
                Quatetnion4 = new Quaternion(180.0f, 0, 180.0f);
            }
            else {
                Quatetnion3 = new Quaternion(curpoint[3], curpoint[4], curpoint[5]);
                Quatetnion4 = new Quaternion(point[3], point[4], point[5]);
            }
            Quaternion QuatetnionResult = new Quaternion();
            MatrixCS matrixResultR = new MatrixCS(3, 1);

            Quaternion QuatetnionResult3 = new Quaternion();
            MatrixCS matrixResultR3 = new MatrixCS(3, 1);
            MatrixCS matrixResultCrescent = new MatrixCS(6, 1);
            // These are working buffers. angle, vecPR1, VecPR2 and RotAxis are rewritten on every
            // sample, so no value carries over into the next iteration.
            double[,] matrixRotResult_PR1 = new double[3, 3];
            double[,] matrixRotResult_PR2 = new double[3, 3];
            double angle = 0;
            MatrixCS vector = new MatrixCS(3, 1);
            double[] RotAxis = new double[3];
            double[] VecPR2 = new double[3];
            double[] vecPR1 = new double[3];
            double[,] matrixI = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
            // rotmatrix_1 depends only on the two endpoints, so it is built once here. The
            // per-sample rotation below changes only through angle.
            double[,] rotmatrix_1 = GetSingleAxisRot(curpoint, point);
            List<double[]> resultpoints = new List<double[]>();
            // The start pose goes first, then one pose per pattern column, then the end pose. The
            // list therefore holds ColumnDim + 2 entries; for example, 3 copies of a 20-column
            // pattern give 62.
            resultpoints.Add(curpoint);
            for (int i = 0; i < step_num * result_crscentine.GetLength(1); i++)
            {
                //采样点调整姿态
                QuatetnionResult = SlerpInterp(ref Quatetnion1, ref Quatetnion2, (double)i / (double)crescenMatrixHT.ColumnDim, 1 / (double)crescenMatrixHT.ColumnDim, false);

                // t = i/ColumnDim runs from 0 up to (ColumnDim-1)/ColumnDim and never reaches 1.
                // The end orientation only arrives through the end pose appended after the loop.
                QuatetnionResult3 = SlerpInterp(ref Quatetnion3, ref Quatetnion4, (double)i / (double)crescenMatrixHT.ColumnDim, 1 / (double)crescenMatrixHT.ColumnDim, false);
                // Only the angle slots are filled. The position slots stay 0 from array creation,
                // so the homogeneous matrix built from this array carries orientation alone.
                double[] QuatetnionResult3T = new double[6];
                QuatetnionResult3T[3] = QuatetnionResult3.toEulerVec().getElement(0, 0);
                QuatetnionResult3T[4] = QuatetnionResult3.toEulerVec().getElement(1, 0);
                QuatetnionResult3T[5] = QuatetnionResult3.toEulerVec().getElement(2, 0);
                MatrixCS QuatetnionMatrix3 = MatrixCS.ConvertTSFtoH(QuatetnionResult3T);
                MatrixCS sampleZAxis = new MatrixCS(3, 1);
                // This takes column 2 of the interpolated pose, its tool Z axis.
                MatrixCS.extractSUBMatrix(0, 2, sampleZAxis, QuatetnionMatrix3);
                vecPR1[0] = sampleZAxis.getElement(0, 0); //采样点姿态第3列
                vecPR1[1] = sampleZAxis.getElement(1, 0);
                vecPR1[2] = sampleZAxis.getElement(2, 0);
                MatrixCS pathZAxis = new MatrixCS(3, 1);                
                pathZAxis.setElement(0, 0, matrixR[0, 2]);
                pathZAxis.setElement(1, 0, matrixR[1, 2]);
                pathZAxis.setElement(2, 0, matrixR[2, 2]);
                VecPR2[0] = pathZAxis.getElement(0, 0); //旋转矩阵姿态第3列
                VecPR2[1] = pathZAxis.getElement(1, 0);
                VecPR2[2] = pathZAxis.getElement(2, 0);
                // The ^ result is passed to Acos, so it acts as the cosine between the two Z axes.
                // Acos returns 0 to 180 degrees, so angle starts out in that range.
                angle = MatrixCS.ToDegrees(Math.Acos(pathZAxis ^ sampleZAxis));
                // The normalized product of the two axes becomes RotAxis. Only the signs of its
                // components are used later, in the sign table below.
                vector = MatrixCS.normlize_vector(sampleZAxis * pathZAxis);
                
                // When the axes are 90 degrees or more apart, the sample axis is reversed and both
                // angle and axis are recomputed. For example, 120 degrees becomes 180 - 120 = 60,
                // so after this step angle is at most 90.
                if (angle >= 90 || angle < -90)
                {
                    sampleZAxis = -1 * sampleZAxis;
                    angle = MatrixCS.ToDegrees(Math.Acos(pathZAxis ^ sampleZAxis));
                    vector = MatrixCS.normlize_vector(sampleZAxis * pathZAxis);

                }
                RotAxis[0] = vector.getElement(0, 0);
                RotAxis[1] = vector.getElement(1, 0);
                RotAxis[2] = vector.getElement(2, 0);
                // Components whose magnitude is below 1E-4 are snapped to exactly 0, so the == 0
                // tests in the table can match nearly axis-aligned vectors. A value of 3E-5
                // becomes 0, while 2E-4 keeps its sign.
                if (Math.Abs(VecPR2[0]) < 1E-4)
                {
                    VecPR2[0] = 0;
                }
                if (Math.Abs(VecPR2[1]) < 1E-4)
                {
                    VecPR2[1] = 0;
                }
                if (Math.Abs(VecPR2[2]) < 1E-4)
                {
                    VecPR2[2] = 0;
                }
                if (Math.Abs(RotAxis[0]) < 1E-4)
                {
                    RotAxis[0] = 0;
                }
                if (Math.Abs(RotAxis[1]) < 1E-4)
                {
                    RotAxis[1] = 0;
                }
                if (Math.Abs(RotAxis[2]) < 1E-4)
                {
                    RotAxis[2] = 0;
                }


                //10,6,2
                if ((RotAxis[0] < 0) && (RotAxis[1] < 0) && (RotAxis[2] > 0))
                {
                    // This outer block and each one after it match a different sign pattern of
                    // RotAxis, so at most one of them runs for a sample; this one is RotAxis
                    // (-,-,+). Inside it, the sign pattern of the path Z axis and how the start
                    // coordinates compare with the end decide whether angle is negated. A path Z
                    // axis that is all negative leaves angle unchanged here.
                    if ((VecPR2[0] < 0) && (VecPR2[1] < 0) && (VecPR2[2] < 0))
                    {

                    }
                    else if ((VecPR2[0] > 0) && (VecPR2[1] < 0) && (VecPR2[2] < 0))
                    {
                        // With path Z (+,-,-), angle is negated unless the start is greater than
                        // the end in X and Y and smaller in Z. For example, start (5,5,0) to end
                        // (0,0,3) keeps the sign.
                        if ((curpoint[0] > point[0]) && (curpoint[1] > point[1]) && (curpoint[2] < point[2]))
                        {

                        }
                        else
                        {
                            angle = angle* (-1);
                        }
                    }
                    else if ((VecPR2[0] > 0) && (VecPR2[1] < 0) && (VecPR2[2] > 0))
                    {
                        // With path Z (+,-,+), the sign is kept only when the start exceeds the
                        // end in all three coordinates; any other relation negates.
                        if ((curpoint[0] > point[0]) && (curpoint[1] > point[1]) && (curpoint[2] > point[2]))
                        {

                        }
                        else
                        {
                            angle = angle* (-1);
                        }
                    }
                    else if ((VecPR2[0] > 0) && (VecPR2[1] < 0) && (VecPR2[2] == 0))
                    {
                        // With path Z (+,-,0), the sign is kept only for a start greater in X and
                        // Y at the same height.
                        if ((curpoint[0] > point[0]) && (curpoint[1] > point[1]) && (curpoint[2] == point[2]))
                        {

                        }
                        else
                        {
                            angle = angle*  (-1);
                        }
                    }
                    else if ((VecPR2[0] == 0) && (VecPR2[1] < 0) && (VecPR2[2] < 0))
                    {

                        // When the path Z axis has an X component of exactly 0, the rule is
                        // reversed: angle is negated only for the listed relation and kept
                        // otherwise.
                        if ((curpoint[0] == point[0]) && (curpoint[1] < point[1]) && (curpoint[2] > point[2]))
                        {
                            angle = angle * (-1);
                        }
                        else
                        {

                        }
                    }
                }
                //11,7,3
                if ((RotAxis[0] < 0) && (RotAxis[1] < 0) && (RotAxis[2] < 0))
                {

                    // For RotAxis (-,-,-) with path Z (+,-,+), angle is negated unless the start
                    // exceeds the end in all three coordinates.
                    if ((VecPR2[0] > 0) && (VecPR2[1] < 0) && (VecPR2[2] > 0))
                    {
                        if ((curpoint[0] > point[0]) && (curpoint[1] > point[1]) && (curpoint[2] > point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] > 0) && (VecPR2[1] < 0) && (VecPR2[2] < 0))
                    {
                        // There are two tests in sequence. A start smaller in X and Y but higher
                        // in Z negates at once. Otherwise, angle is still negated unless the start
                        // is greater in X and Y and lower in Z.
                        if ((curpoint[0] < point[0]) && (curpoint[1] < point[1]) && (curpoint[2] > point[2]))
                        {
                            angle = angle  * (-1);
                        }
                        else
                        {
                            if ((curpoint[0] > point[0]) && (curpoint[1] > point[1]) && (curpoint[2] < point[2]))
                            {

                            }
                            else
                            {
                                angle = angle  * (-1);
                            }
                        }
                    }
                    else if ((VecPR2[0] > 0) && (VecPR2[1] < 0) && (VecPR2[2] == 0))
                    {
                        // With path Z (+,-,0), the sign is kept only when the start is greater in
                        // X and Y at equal Z.
                        if ((curpoint[0] > point[0]) && (curpoint[1] > point[1]) && (curpoint[2] == point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] == 0) && (VecPR2[1] < 0) && (VecPR2[2] > 0))
                    {
                        if ((curpoint[0] == point[0]) && (curpoint[1] < point[1]) && (curpoint[2] < point[2]))
                        {

                        }
                        else
                        {

                        }
                    }
                    else if ((VecPR2[0] == 0) && (VecPR2[1] > 0) && (VecPR2[2] < 0))
                    {
                        // With path Z (0,+,-), angle is negated unless X is equal and the start is
                        // smaller in both Y and Z.
                        if ((curpoint[0] == point[0]) && (curpoint[1] < point[1]) && (curpoint[2] < point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                }
                //18,14,22
                if ((RotAxis[0] < 0) && (RotAxis[1] == 0) && (RotAxis[2] > 0))
                {

                    // For RotAxis (-,0,+) with path Z pointing along -Y, angle is negated when the
                    // start X is smaller and Y is equal, for each of the listed Z relations. All
                    // other cases keep the sign.
                    if ((VecPR2[0] == 0) && (VecPR2[1] < 0) && (VecPR2[2] == 0))
                    {
                        if ((curpoint[0] < point[0]) && (curpoint[1] == point[1]) && (curpoint[2] == point[2]))
                        {
                            angle = angle  * (-1);
                        }
                        else
                        if ((curpoint[0] < point[0]) && (curpoint[1] == point[1]) && (curpoint[2] > point[2]))
                        {
                            angle = angle  * (-1);
                        }
                        else
                        if ((curpoint[0] < point[0]) && (curpoint[1] == point[1]) && (curpoint[2] == point[2]))
                        {
                            angle = angle  * (-1);
                        }
                    }
                }
                //19,15,23
                if ((RotAxis[0] < 0) && (RotAxis[1] == 0) && (RotAxis[2] < 0))
                {

                    // For RotAxis (-,0,-), this follows the same pattern as the block above: path
                    // Z along -Y, start X smaller and Y equal, and any of the listed Z relations
                    // negates angle.
                    if ((VecPR2[0] == 0) && (VecPR2[1] < 0) && (VecPR2[2] == 0))
                    {
                        if ((curpoint[0] < point[0]) && (curpoint[1] == point[1]) && (curpoint[2] < point[2]))
                        {
                            angle = angle  * (-1);
                        }
                        else
                        if ((curpoint[0] < point[0]) && (curpoint[1] == point[1]) && (curpoint[2] > point[2]))
                        {
                            angle = angle  * (-1);
                        }
                        else
                        if ((curpoint[0] < point[0]) && (curpoint[1] == point[1]) && (curpoint[2] == point[2]))
                        {
                            angle = angle  * (-1);
                        }
                    }
                }
                //20,24
                if ((RotAxis[0] < 0) && (RotAxis[1] == 0) && (RotAxis[2] == 0))
                {
                    // For RotAxis along -X only, angle is negated whenever path Z has X equal to 0
                    // and negative Y and Z, whatever the endpoints are.
                    if ((VecPR2[0] == 0) && (VecPR2[1] < 0) && (VecPR2[2] < 0))
                    {
                        angle = angle  * (-1);
                    }
                }
                //24,25,26
                if ((RotAxis[0] < 0) && (RotAxis[1] > 0) && (RotAxis[2] < 0))
                {
                    // For RotAxis (-,+,-), all three branches have a negative path Z in X and Y.
                    // The sign is kept only when the start is greater in X, smaller in Y, and
                    // relates in Z as listed; otherwise it is negated.
                    if ((VecPR2[0] < 0) && (VecPR2[1] < 0) && (VecPR2[2] < 0))
                    {
                        if ((curpoint[0] > point[0]) && (curpoint[1] < point[1]) && (curpoint[2] > point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] < 0) && (VecPR2[1] < 0) && (VecPR2[2] > 0))
                    {
                        if ((curpoint[0] > point[0]) && (curpoint[1] < point[1]) && (curpoint[2] < point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] < 0) && (VecPR2[1] < 0) && (VecPR2[2] == 0))
                    {
                        if ((curpoint[0] > point[0]) && (curpoint[1] < point[1]) && (curpoint[2] == point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                }
                //25,27
                if ((RotAxis[0] < 0) && (RotAxis[1] > 0) && (RotAxis[2] > 0))
                {
                    // For RotAxis (-,+,+), this first test stands apart from the chain below. Its
                    // path Z pattern differs from each of theirs, so angle is still negated at
                    // most once.
                    if ((VecPR2[0] > 0) && (VecPR2[1] < 0) && (VecPR2[2] < 0))
                    {
                        angle = angle  * (-1);
                    }
                    if ((VecPR2[0] < 0) && (VecPR2[1] < 0) && (VecPR2[2] < 0))
                    {
                        // With path Z all negative, only the second listed relation negates. The
                        // first relation and every other case keep the sign.
                        if ((curpoint[0] > point[0]) && (curpoint[1] < point[1]) && (curpoint[2] > point[2]))
                        {

                        }
                        else
                        if ((curpoint[0] < point[0]) && (curpoint[1] > point[1]) && (curpoint[2] < point[2]))
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] < 0) && (VecPR2[1] < 0) && (VecPR2[2] > 0))
                    {
                        // With path Z (-,-,+), angle is negated only for a start smaller in X and
                        // greater in Y and Z.
                        if ((curpoint[0] < point[0]) && (curpoint[1] > point[1]) && (curpoint[2] > point[2]))
                        {
                            angle = angle  * (-1);
                        }
                        else
                        {

                        }
                    }
                    else if ((VecPR2[0] < 0) && (VecPR2[1] < 0) && (VecPR2[2] == 0))
                    {
                        // With path Z (-,-,0), the sign is kept only for a start greater in X,
                        // smaller in Y, at the same height.
                        if ((curpoint[0] > point[0]) && (curpoint[1] < point[1]) && (curpoint[2] == point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                }
                //27
                if ((RotAxis[0] > 0) && (RotAxis[1] < 0) && (RotAxis[2] < 0))
                {

                    // For RotAxis (+,-,-), a path Z that is negative in X and Y with a nonzero Z
                    // negates angle whatever the endpoints are. The cases with positive X and Y
                    // depend on the start being greater in X and smaller in Y.
                    if ((VecPR2[0] < 0) && (VecPR2[1] < 0) && (VecPR2[2] < 0))
                    {
                        angle = angle  * (-1);
                    }
                    else if ((VecPR2[0] < 0) && (VecPR2[1] < 0) && (VecPR2[2] > 0))
                    {
                        angle = angle  * (-1);
                    }
                    else if ((VecPR2[0] > 0) && (VecPR2[1] > 0) && (VecPR2[2] > 0))
                    {
                        // With path Z all positive, the sign is kept only when the start is
                        // greater in X, smaller in Y and greater in Z.
                        if ((curpoint[0] > point[0]) && (curpoint[1] < point[1]) && (curpoint[2] > point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] > 0) && (VecPR2[1] > 0) && (VecPR2[2] < 0))
                    {
                        if ((curpoint[0] > point[0]) && (curpoint[1] < point[1]) && (curpoint[2] > point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] > 0) && (VecPR2[1] > 0) && (VecPR2[2] == 0))
                    {
                        if ((curpoint[0] > point[0]) && (curpoint[1] < point[1]) && (curpoint[2] == point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                }
                //28
                if ((RotAxis[0] > 0) && (RotAxis[1] < 0) && (RotAxis[2] > 0))
                {

                    // For RotAxis (+,-,+) with path Z (-,-,+), only a start greater in X, smaller
                    // in Y and lower in Z negates. The first listed relation and all others keep
                    // the sign.
                    if ((VecPR2[0] < 0) && (VecPR2[1] < 0) && (VecPR2[2] > 0))
                    {
                        if ((curpoint[0] < point[0]) && (curpoint[1] > point[1]) && (curpoint[2] > point[2]))
                        {

                        }
                        else
                        if ((curpoint[0] > point[0]) && (curpoint[1] < point[1]) && (curpoint[2] < point[2]))
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] < 0) && (VecPR2[1] < 0) && (VecPR2[2] == 0))
                    {
                        // With path Z (-,-,0), angle is always negated in this block.
                        angle = angle  * (-1);
                    }
                    else if ((VecPR2[0] > 0) && (VecPR2[1] > 0) && (VecPR2[2] < 0))
                    {
                        // With path Z (+,+,-) or (+,+,0), the sign is kept only for a start
                        // greater in X, smaller in Y, and lower or level in Z to match.
                        if ((curpoint[0] > point[0]) && (curpoint[1] < point[1]) && (curpoint[2] < point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] > 0) && (VecPR2[1] > 0) && (VecPR2[2] == 0))
                    {
                        if ((curpoint[0] > point[0]) && (curpoint[1] < point[1]) && (curpoint[2] == point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                }
                if ((RotAxis[0] > 0) && (RotAxis[1] > 0) && (RotAxis[2] < 0))
                {
                    // For RotAxis (+,+,-), the first two branches negate only when the listed
                    // relation holds, not by default as most other branches do.
                    if ((VecPR2[0] > 0) && (VecPR2[1] < 0) && (VecPR2[2] < 0))
                    {
                        if ((curpoint[0] > point[0]) && (curpoint[1] > point[1]) && (curpoint[2] < point[2]))
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] > 0) && (VecPR2[1] < 0) && (VecPR2[2] > 0))
                    {
                        if ((curpoint[0] > point[0]) && (curpoint[1] > point[1]) && (curpoint[2] > point[2]))
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] > 0) && (VecPR2[1] < 0) && (VecPR2[2] == 0))
                    {
                        // With path Z (+,-,0), angle is always negated for this axis pattern.
                        angle = angle  * (-1);
                    }
                    else if ((VecPR2[0] < 0) && (VecPR2[1] > 0) && (VecPR2[2] < 0))
                    {
                        // With path Z negative in X and positive in Y, the sign is kept only when
                        // the start is greater in X and Y and greater or level in Z, as each
                        // branch lists.
                        if ((curpoint[0] > point[0]) && (curpoint[1] > point[1]) && (curpoint[2] > point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] < 0) && (VecPR2[1] > 0) && (VecPR2[2] > 0))
                    {
                        if ((curpoint[0] > point[0]) && (curpoint[1] > point[1]) && (curpoint[2] > point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] < 0) && (VecPR2[1] > 0) && (VecPR2[2] == 0))
                    {
                        if ((curpoint[0] > point[0]) && (curpoint[1] > point[1]) && (curpoint[2] == point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] == 0) && (VecPR2[1] < 0) && (VecPR2[2] < 0))
                    {
                        // With path Z (0,-,-), angle is negated only for equal X with the start
                        // greater in Y and Z.
                        if ((curpoint[0] == point[0]) && (curpoint[1] > point[1]) && (curpoint[2] > point[2]))
                        {
                            angle = angle  * (-1);
                        }
                    }
                }
                if ((RotAxis[0] > 0) && (RotAxis[1] > 0) && (RotAxis[2] > 0))
                {
                    // For RotAxis all positive with path Z (-,+,+), angle is always negated. The
                    // other path Z patterns below each depend on the endpoint relation.
                    if ((VecPR2[0] < 0) && (VecPR2[1] > 0) && (VecPR2[2] > 0))
                    {
                        angle = angle  * (-1);
                    }
                    else if ((VecPR2[0] < 0) && (VecPR2[1] > 0) && (VecPR2[2] < 0))
                    {
                        // With path Z (-,+,-), the sign is kept only for a start smaller in all
                        // three coordinates; every other relation negates.
                        if ((curpoint[0] < point[0]) && (curpoint[1] < point[1]) && (curpoint[2] < point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] < 0) && (VecPR2[1] > 0) && (VecPR2[2] == 0))
                    {
                        // With path Z (-,+,0), angle is negated only for a start smaller in X and
                        // Y at equal height.
                        if ((curpoint[0] < point[0]) && (curpoint[1] < point[1]) && (curpoint[2] == point[2]))
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] > 0) && (VecPR2[1] < 0) && (VecPR2[2] > 0))
                    {
                        // With path Z (+,-,+) or (+,-,-), angle is negated only when the start is
                        // greater in X and Y and relates in Z as listed.
                        if ((curpoint[0] > point[0]) && (curpoint[1] > point[1]) && (curpoint[2] > point[2]))
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] > 0) && (VecPR2[1] < 0) && (VecPR2[2] < 0))
                    {
                        if ((curpoint[0] > point[0]) && (curpoint[1] > point[1]) && (curpoint[2] < point[2]))
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] == 0) && (VecPR2[1] < 0) && (VecPR2[2] > 0))
                    {
                        if ((curpoint[0] == point[0]) && (curpoint[1] > point[1]) && (curpoint[2] > point[2]))
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] == 0) && (VecPR2[1] > 0) && (VecPR2[2] < 0))
                    {
                        // With path Z (0,+,-), angle is negated unless X is equal and the start is
                        // greater in Y and Z.
                        if ((curpoint[0] == point[0]) && (curpoint[1] > point[1]) && (curpoint[2] > point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                }
                //15,14
                if ((RotAxis[0] == 0) && (RotAxis[1] > 0) && (RotAxis[2] > 0))
                {

                    // For RotAxis (0,+,+), a path Z pointing along +X negates angle.
                    if ((VecPR2[0] > 0) && (VecPR2[1] == 0) && (VecPR2[2] == 0))
                    {
                        angle = angle  * (-1);
                    }
                    else if ((VecPR2[0] < 0) && (VecPR2[1] == 0) && (VecPR2[2] == 0))
                    {
                        if ((curpoint[0] == point[0]) && (curpoint[1] < point[1]) && (curpoint[2] == point[2]))
                        {

                        }
                        else
                        {

                        }
                    }
                    else if ((VecPR2[0] > 0) && (VecPR2[1] == 0) && (VecPR2[2] == 0))
                    {
                        angle = angle  * (-1);
                    }
                }
                //22,
                if ((RotAxis[0] > 0) && (RotAxis[1] == 0) && (RotAxis[2] < 0))
                {
                    // For RotAxis (+,0,-) with path Z along -Y, a start greater in X with equal Y
                    // negates for the Z relations listed.
                    if ((VecPR2[0] == 0) && (VecPR2[1] < 0) && (VecPR2[2] == 0))
                    {
                        if ((curpoint[0] > point[0]) && (curpoint[1] == point[1]) && (curpoint[2] < point[2]))
                        {
                            angle = angle  * (-1);
                        }
                        else
                        if ((curpoint[0] > point[0]) && (curpoint[1] == point[1]) && (curpoint[2] > point[2]))
                        {
                            angle = angle  * (-1);
                        }
                        else
                        if ((curpoint[0] > point[0]) && (curpoint[1] == point[1]) && (curpoint[2] == point[2]))
                        {
                            angle = angle  * (-1);
                        }
                    }
                    else if ((VecPR2[0] == 0) && (VecPR2[1] > 0) && (VecPR2[2] == 0))
                    {
                        // With path Z along +Y, angle is negated for every relation except the
                        // four listed.
                        if ((curpoint[0] < point[0]) && (curpoint[1] == point[1]) && (curpoint[2] == point[2]))
                        {

                        }
                        else
                        if ((curpoint[0] > point[0]) && (curpoint[1] == point[1]) && (curpoint[2] > point[2]))
                        {

                        }
                        else
                          if ((curpoint[0] > point[0]) && (curpoint[1] == point[1]) && (curpoint[2] < point[2]))
                        {

                        }
                        else
                            if ((curpoint[0] > point[0]) && (curpoint[1] == point[1]) && (curpoint[2] == point[2]))
                        {

                        }
                        else
                        {
                            angle = angle  * (-1);
                        }
                    }
                }
                //19,
                if ((RotAxis[0] == 0) && (RotAxis[1] < 0) && (RotAxis[2] > 0))
                {

                    // For RotAxis (0,-,+), a path Z pointing along +X negates angle.
                    if ((VecPR2[0] > 0) && (VecPR2[1] == 0) && (VecPR2[2] == 0))
                    {
                        angle = angle  * (-1);
                    }
                }
                //18,
                if ((RotAxis[0] == 0) && (RotAxis[1] < 0) && (RotAxis[2] < 0))
                {
                    // For RotAxis (0,-,-), a path Z pointing along -X negates angle.
                    if ((VecPR2[0] < 0) && (VecPR2[1] == 0) && (VecPR2[2] == 0))
                    {
                        angle = angle  * (-1);
                    }
                }

                // Any RotAxis sign pattern without a block, including an all-zero axis, leaves
                // angle positive. The sum I + sin(angle)*K + (1 - cos(angle))*K*K has the form of
                // Rodrigues' rotation formula, with rotmatrix_1 playing the part of K.
                double[,] rotmatrix_2 = MatAddition(matrixI, MatAddition(MatScalarMultiplication(rotmatrix_1, Math.Sin(MatrixCS.ToRadians(angle))), MatScalarMultiplication(MatMultiplication(rotmatrix_1, rotmatrix_1), 1 - Math.Cos(MatrixCS.ToRadians(angle)))));
                // This is the same formula at 180 degrees. sin(180) comes out near 1.2E-16 rather
                // than exactly 0, and 1 - cos(180) is 2, so the result is I + 2*K*K up to
                // rounding.
                double[,] rotmatrix_2_180 = MatAddition(matrixI, MatAddition(MatScalarMultiplication(rotmatrix_1, Math.Sin(MatrixCS.ToRadians(180))), MatScalarMultiplication(MatMultiplication(rotmatrix_1, rotmatrix_1), 1 - Math.Cos(MatrixCS.ToRadians(180)))));

                // The factors apply from right to left: first the path frame matrixR, then the
                // transpose of the signed-angle rotation, then the half turn. When K is a unit
                // skew matrix, that transpose undoes the signed-angle rotation.
                matrixRotResult_PR1 = MatMultiplication(rotmatrix_2_180, MatMultiplication(transpose(rotmatrix_2), matrixR));
                // The sample's local coordinates, rows 0 to 2 of column i, are rotated by the
                // combined matrix and then shifted by the start position.
                matrixResultCrescent.setElement(0, 0, matrixRotResult_PR1[0, 0] * crescenMatrixHT.getElement(0, i) + matrixRotResult_PR1[0, 1] * crescenMatrixHT.getElement(1, i) + matrixRotResult_PR1[0, 2] * crescenMatrixHT.getElement(2, i) + curpoint[0]);
                matrixResultCrescent.setElement(1, 0, matrixRotResult_PR1[1, 0] * crescenMatrixHT.getElement(0, i) + matrixRotResult_PR1[1, 1] * crescenMatrixHT.getElement(1, i) + matrixRotResult_PR1[1, 2] * crescenMatrixHT.getElement(2, i) + curpoint[1]);
                matrixResultCrescent.setElement(2, 0, matrixRotResult_PR1[2, 0] * crescenMatrixHT.getElement(0, i) + matrixRotResult_PR1[2, 1] * crescenMatrixHT.getElement(1, i) + matrixRotResult_PR1[2, 2] * crescenMatrixHT.getElement(2, i) + curpoint[2]);
                // The stored orientation is the slerp of the two endpoint orientations, converted
                // to Euler angles. Each toEulerVec call converts again.
                if (!use_point_ori)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        matrixResultR.setElement(j, 0, QuatetnionResult.toEulerVec().getElement(j, 0));
                    }

                    matrixResultCrescent.setElement(3, 0, matrixResultR.getElement(0, 0));
                    matrixResultCrescent.setElement(4, 0, matrixResultR.getElement(1, 0));
                    matrixResultCrescent.setElement(5, 0, matrixResultR.getElement(2, 0));
                }
                else
                {
                    matrixResultCrescent.setElement(3, 0, curpoint[3]);
                    matrixResultCrescent.setElement(4, 0, curpoint[4]);
                    matrixResultCrescent.setElement(5, 0, curpoint[5]);
                }
                
                // A new array is made for each sample, so no two list entries share storage.
                double[] updatepoint = new double[6];
                for (int j = 0; j < 6; j++)
                {
                    updatepoint[j]= matrixResultCrescent.getElement(j, 0);
                }
                resultpoints.Add(updatepoint);
                
            }
            // The end pose is appended after all samples, as the caller's own array.
            resultpoints.Add(point);
            return resultpoints;
        }

        /// <summary>
        ///  Support function: Offset Tcp A/B in ML
        /// </summary>
        /// <param name="p1">TCP in ML</param>
        /// <param name="OffsetRy">TCP Ry rotation to be offset in ML</param>
        /// <param name="OffsetRz">TCP Rz rotation to be offset in ML</param>
        /// <returns>The offset TCP in ML</returns>
        private static double[] ML_Rotation_Offset(double[] p1,double OffsetRy, double OffsetRz)
        {
            // Multiplying p1 on the right by the Y rotation and then the Z rotation applies them
            // in the tool's own frame. The tool first turns by OffsetRy about its Y axis, then by
            // OffsetRz about the resulting Z axis.
            MatrixCS ori_matrix_p1 = MatrixCS.ConvertTSFtoH(p1);
            // p2 and p3 have zero positions, so they act as pure rotations, and the product keeps
            // p1's translation.
            double[] p2 = new double[6] { 0,0,0,0,OffsetRy,0};
            double[] p3 = new double[6] { 0, 0, 0, 0, 0, OffsetRz };
            MatrixCS ori_matrix_p2 = MatrixCS.ConvertTSFtoH(p2);
            MatrixCS ori_matrix_p3 = MatrixCS.ConvertTSFtoH(p3);
            MatrixCS matrix_hp1 = new MatrixCS(4, 4);
            matrix_hp1 = ori_matrix_p1 * ori_matrix_p2 * ori_matrix_p3;
            matrix_hp1.IsHT = true;
            double[] tsf_p1 = new double[6];
            MatrixCS.ConvertHtoTSF(matrix_hp1, tsf_p1, true);
            // Only the angle slots of the converted result are used. The position is copied
            // straight from p1.
            double[] p1_ = new double[6] { p1[0], p1[1], p1[2], tsf_p1[3], tsf_p1[4], tsf_p1[5] };
            return p1_;
        }

        /// <summary>
        ///  Support function: Offset Tcp A/B in Path
        /// </summary>
        /// <param name="p1">TCP in ML</param>
        /// <param name="OffsetRx">TCP Rx rotation to be offset in Path</param>
        /// <param name="OffsetRz">TCP Rz rotation to be offset in Path</param>
        /// <returns>The offset TCP in ML</returns>
        private static double[] ML_Rotation_Offset_PathX(double[] p1, double OffsetRx, double OffsetRz,MatrixCS Path_R)
        {
            // Unlike ML_Rotation_Offset, the first offset is wrapped by the path frame as
            // Path_R*Rx*~Path_R and placed before the tool orientation. With ~ as the inverse,
            // this turns the tool about the path frame's X axis in world terms, while the Z offset
            // is still applied last in the tool's own frame.
            MatrixCS ori_matrix_p1 = MatrixCS.ConvertTSFtoH(p1);
            // This X variant uses OffsetRx as an X-axis angle; only that slot differs from the Y
            // variant.
            double[] p2 = new double[6] { 0, 0, 0, OffsetRx, 0, 0 };
            double[] p3 = new double[6] { 0, 0, 0, 0, 0, OffsetRz };
            MatrixCS ori_matrix_p2 = MatrixCS.ConvertTSFtoH(p2);
            MatrixCS ori_matrix_p3 = MatrixCS.ConvertTSFtoH(p3);
            // getRfH takes the rotation part of each homogeneous matrix, so the product below is
            // formed in 3x3.
            MatrixCS ori_matrix_p2_R = MatrixCS.getRfH(ori_matrix_p2);
            MatrixCS ori_matrix_p3_R = MatrixCS.getRfH(ori_matrix_p3);
            MatrixCS ori_matrix_p1_R = MatrixCS.getRfH(ori_matrix_p1);

            MatrixCS matrix_p11 = new MatrixCS(3, 3);
            matrix_p11 = Path_R * (ori_matrix_p2_R) * ~Path_R * ori_matrix_p1_R * ori_matrix_p3_R;

            MatrixCS matrix_hp1 = new MatrixCS(4, 4);
            // The 3x3 result is written into a new 4x4 with element [3,3] set to 1, so that
            // ConvertHtoTSF can read it as a homogeneous transform. Its translation is not used,
            // because the position is copied from p1.
            MatrixCS.assignSUBMatrix(0, 0, matrix_p11, matrix_hp1);
            matrix_hp1.setElement(3, 3, 1);
            matrix_hp1.IsHT = true;
            double[] tsf_p1 = new double[6];
            MatrixCS.ConvertHtoTSF(matrix_hp1, tsf_p1, true);
            double[] p1_ = new double[6] { p1[0], p1[1], p1[2], tsf_p1[3], tsf_p1[4], tsf_p1[5] };
            return p1_;
        }

        /// <summary>
        ///  Support function: Offset Tcp A/B in Path
        /// </summary>
        /// <param name="p1">TCP in ML</param>
        /// <param name="OffsetRy">TCP Ry rotation to be offset in Path</param>
        /// <param name="OffsetRz">TCP Rz rotation to be offset in Path</param>
        /// <returns>The offset TCP in ML</returns>
        private static double[] ML_Rotation_Offset_PathY(double[] p1, double OffsetRy, double OffsetRz, MatrixCS Path_R)
        {
            // This is the same sequence as ML_Rotation_Offset_PathX, except the first offset sits
            // in the Y-angle slot, so the tool turns about the path frame's Y axis.
            MatrixCS ori_matrix_p1 = MatrixCS.ConvertTSFtoH(p1);
            double[] p2 = new double[6] { 0, 0, 0, 0, OffsetRy, 0 };
            double[] p3 = new double[6] { 0, 0, 0, 0, 0, OffsetRz };
            MatrixCS ori_matrix_p2 = MatrixCS.ConvertTSFtoH(p2);
            MatrixCS ori_matrix_p3 = MatrixCS.ConvertTSFtoH(p3);
            MatrixCS ori_matrix_p2_R = MatrixCS.getRfH(ori_matrix_p2);
            MatrixCS ori_matrix_p3_R = MatrixCS.getRfH(ori_matrix_p3);
            MatrixCS ori_matrix_p1_R = MatrixCS.getRfH(ori_matrix_p1);

            MatrixCS matrix_p11 = new MatrixCS(3, 3);
            matrix_p11 = Path_R * (ori_matrix_p2_R) * ~Path_R * ori_matrix_p1_R * ori_matrix_p3_R;

            MatrixCS matrix_hp1 = new MatrixCS(4, 4);
            MatrixCS.assignSUBMatrix(0, 0, matrix_p11, matrix_hp1);
            matrix_hp1.setElement(3, 3, 1);
            matrix_hp1.IsHT = true;
            double[] tsf_p1 = new double[6];
            MatrixCS.ConvertHtoTSF(matrix_hp1, tsf_p1, true);
            double[] p1_ = new double[6] { p1[0], p1[1], p1[2], tsf_p1[3], tsf_p1[4], tsf_p1[5] };
            return p1_;
        }


        /// <summary>
        ///  Path for WAAM Wall 
        /// </summary>
        /// <param name="p1">Start Point</param>
        /// <param name="p2">End Point</param>
        /// <param name="amp">Wall width</param>
        /// <param name="MLOffset">ML Tool offset ML (Amp/2,0,0,OffsetRy,0)</param>
        /// <returns>The upper and lower offset TCP in ML</returns>
        public (double[] p1, double[] p2) Spline_Offset1(double[] p1, double[] p2, float amp, double[] MLOffset)
        {
            // MLOffset slots read here are 0 (amplitude), 1 (q_) and 4 (the tilt, dy_spline).
            // Slots 2 and 3 are not used in this method.
            double Amp = MLOffset[0];
            double q_ = MLOffset[1];
            double dy_spline = MLOffset[4];
            // R depends only on the direction from p1 to p2. p2 contributes nothing else to the
            // result.
            double[,] R = GetRotationMatrix4(p1, p2);
            double[] p_up = new double[6];
            double[] p_bottom = new double[6];
            double[,] line_move = new double[3, 1];
            double[] p_left2 = new double[6];
            double[] chouxiang_p = new double[6];
            // dy_spline goes into the fourth slot, the first orientation angle, so the tilt is a
            // rotation about X. It is applied after R in last_R.
            double[] tilt_tcp = new double[6] { 0, 0, 0, dy_spline, 0, 0 };
            MatrixCS tilt_H = MatrixCS.ConvertTSFtoH(tilt_tcp);
            MatrixCS tilt_R = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, tilt_R, tilt_H);
            MatrixCS temp_R = new MatrixCS(R);
            MatrixCS last_R = temp_R * tilt_R;
            MatrixCS first_pz_1 = new MatrixCS(3, 1);
            MatrixCS third_pz_1 = new MatrixCS(3, 1);
            // These are columns 1 and 2 of R. Only the signs of their Z components are tested
            // below, and 0 counts as not positive.
            MatrixCS.extractSUBMatrix(0, 1, first_pz_1, temp_R);
            MatrixCS.extractSUBMatrix(0, 2, third_pz_1, temp_R);
            double[,] pos_cor = new double[3, 1];
            // pos_cor's X is 0 and its Z is always -(Amp + q_)/sqrt(2). Its Y is (Amp -
            // q_)/sqrt(2) when the two tested Z components are both positive or both not positive,
            // and the negative of that otherwise. For example, Amp 2 and q_ 0.5 give Y of ±1.061
            // and Z of -1.768.
            pos_cor[0, 0] = 0 ;
            if (first_pz_1.getElement(2, 0) > 0)
            {
                if (third_pz_1.getElement(2, 0) > 0)
                {
                    pos_cor[1, 0] = Amp / (Math.Sqrt(2)) - q_/(Math.Sqrt(2));
                    pos_cor[2, 0] = -Amp / (Math.Sqrt(2)) - q_/ (Math.Sqrt(2));
                }
                else
                {
                    pos_cor[1, 0] = -Amp / (Math.Sqrt(2)) + q_ / (Math.Sqrt(2));
                    pos_cor[2, 0] = -Amp / (Math.Sqrt(2)) - q_/ (Math.Sqrt(2));
                }
            }
            else
            {
                if (third_pz_1.getElement(2, 0) > 0)
                {
                    pos_cor[1, 0] = -Amp / (Math.Sqrt(2)) + q_ / (Math.Sqrt(2));
                    pos_cor[2, 0] = -Amp / (Math.Sqrt(2)) - q_ / (Math.Sqrt(2));
                }
                else
                {
                    pos_cor[1, 0] = Amp / (Math.Sqrt(2)) - q_ / (Math.Sqrt(2));
                    pos_cor[2, 0] = -Amp / (Math.Sqrt(2)) - q_ / (Math.Sqrt(2)); 
                }
            }
            MatrixCS line_Matrix = new MatrixCS(pos_cor);
            // The correction is expressed in the tilted path frame, so multiplying by last_R turns
            // it into a world-coordinate shift that is added to p1.
            MatrixCS new_pos = last_R * line_Matrix;
            line_move = new_pos.getContent();
            p_left2[0] = p1[0] + line_move[0, 0];
            p_left2[1] = p1[1] + line_move[1, 0];
            p_left2[2] = p1[2] + line_move[2, 0];
            // The shifted point keeps the start orientation unchanged.
            p_left2[3] = p1[3];
            p_left2[4] = p1[4];
            p_left2[5] = p1[5];
            // The two output points sit half of amp to either side along column 1 of the untilted
            // R. For example, amp 6 puts them 3 each way, 6 apart. amp here is the parameter,
            // separate from Amp read from MLOffset.
            p_up[0] = p_left2[0] + amp / 2 * R[0, 1];
            p_up[1] = p_left2[1] + amp / 2 * R[1, 1];
            p_up[2] = p_left2[2] + amp / 2 * R[2, 1];
            p_up[3] = p_left2[3];
            p_up[4] = p_left2[4];
            p_up[5] = p_left2[5];
            p_bottom[0] = p_left2[0] - amp / 2 * R[0, 1];
            p_bottom[1] = p_left2[1] - amp / 2 * R[1, 1];
            p_bottom[2] = p_left2[2] - amp / 2 * R[2, 1];
            p_bottom[3] = p_left2[3];
            p_bottom[4] = p_left2[4];
            p_bottom[5] = p_left2[5];
            return (p_up, p_bottom);
        }

        /// <summary>
        ///  Path for WAAM Wall 
        /// </summary>
        /// <param name="p1">Start Point</param>
        /// <param name="p2">End Point</param>
        /// <param name="amp">Wall width</param>
        /// <param name="MLOffset">ML Tool offset ML (Amp/2,0,0,A0ffsetRy, 0)</param>
        /// <returns>The upper and lower offset TCP in ML</returns>
        public (double[] p1, double[] p2) Spline_Offset2(double[] p1, double[] p2, float amp, double[] MLOffset)
        {
            // MLOffset slots 0 to 4 are all read. Slot 2 is passed as the X-angle argument of
            // ML_Rotation_Offset_PathX and slot 3 as its Z angle, while slot 4 tilts the
            // correction frame about Y.
            double Amp = MLOffset[0];
            double q_ = MLOffset[1];
            double OffsetRy1 = MLOffset[2];
            double OffsetRz1 = MLOffset[3];
            double A0ffsetRy = MLOffset[4];
            // GetRotationMatrix6 supplies the path frame. Its column 1 sets the direction of the
            // wall width, and the whole matrix is passed as Path_R for the orientation offset.
            double[,] R = GetRotationMatrix6(p1, p2);
            double[] p_up = new double[6];
            double[] p_bottom = new double[6];
            double[,] line_move = new double[3, 1];
            double[] p_left2 = new double[6];
            // With a zero position, the matrix holds only p1's orientation, and its rotation part
            // is extracted next.
            double[] ori_p_1 ={ 0, 0, 0, p1[3], p1[4], p1[5] };
            MatrixCS ori_matrix_p1 = MatrixCS.ConvertTSFtoH(ori_p_1);
            MatrixCS ori_matrix_R_p1 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, ori_matrix_R_p1, ori_matrix_p1);
            double[,] line_move_1 = new double[3, 1];
            double[,] line_move_2 = new double[3, 1];
            double[] tilt_tcp = new double[6] { 0, 0, 0, 0, A0ffsetRy, 0 };
            MatrixCS tilt_H = MatrixCS.ConvertTSFtoH(tilt_tcp);
            MatrixCS tilt_R = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, tilt_R, tilt_H);
            MatrixCS matrix_P_R = new MatrixCS(R);
            // Unlike Spline_Offset1, the correction is rotated by the tool's own orientation
            // tilted about Y, not by the path frame.
            MatrixCS matrixNormal = ori_matrix_R_p1 * tilt_R;
            MatrixCS first_vet = new MatrixCS(3, 1);
            MatrixCS last_vet = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 0, first_vet, matrix_P_R);
            MatrixCS.extractSUBMatrix(0, 2, last_vet, matrix_P_R);
            ////塌陷修正
            double[,] pos_cor = new double[3, 1];
            // pos_cor[1,0] stays 0 from array creation. X is (q_ - Amp)/sqrt(2) and Z is -(Amp +
            // q_)/sqrt(2); for example, Amp 2 and q_ 0.5 give -1.061 and -1.768.
            pos_cor[0, 0] = -Amp / (Math.Sqrt(2)) + q_ / (Math.Sqrt(2));
            pos_cor[2, 0] = -Amp / (Math.Sqrt(2)) - q_ / (Math.Sqrt(2));
            //修正向量
            MatrixCS line_Matrix = new MatrixCS(pos_cor);


            ////修正量旋转
            MatrixCS new_pos = matrixNormal * line_Matrix;
            line_move_2 = new_pos.getContent();
            //圆心在normal位置的偏移
            double[] pose1 = ML_Rotation_Offset_PathX(p1, OffsetRy1, OffsetRz1, matrix_P_R);
            p_left2[0] = p1[0] + line_move_2[0, 0];
            p_left2[1] = p1[1] + line_move_2[1, 0];
            p_left2[2] = p1[2] + line_move_2[2, 0];
            p_left2[3] = pose1[3];
            p_left2[4] = pose1[4];
            p_left2[5] = pose1[5];

            // As in Spline_Offset1, the two points sit amp/2 to either side of the corrected point
            // along column 1 of R, and both carry the offset orientation.
            p_up[0] = p_left2[0] + amp / 2 * R[0, 1];
            p_up[1] = p_left2[1] + amp / 2 * R[1, 1];
            p_up[2] = p_left2[2] + amp / 2 * R[2, 1];
            p_up[3] = p_left2[3];
            p_up[4] = p_left2[4];
            p_up[5] = p_left2[5];
            p_bottom[0] = p_left2[0] - amp / 2 * R[0, 1];
            p_bottom[1] = p_left2[1] - amp / 2 * R[1, 1];
            p_bottom[2] = p_left2[2] - amp / 2 * R[2, 1];
            p_bottom[3] = p_left2[3];
            p_bottom[4] = p_left2[4];
            p_bottom[5] = p_left2[5];

            return (p_up, p_bottom);
        }


    }
}
