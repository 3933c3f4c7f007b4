/*
 * Builds orientation frames and circle geometry for offsetting a path. Offset_Point_Arc_new_test
 * takes three poses on an arc and finds the circle center with GetCircleCenter. It builds a frame
 * at each pose with GetRotationMatrix_Arc_new, then moves each pose by a width and height offset
 * written in that frame, taking the orientation from ML_Rotation_Offset_PathY. The
 * GetRotationMatrix variants each turn two poses into a 3x3 frame tied to the direction of travel
 * between them. Get_Crescent_Sample samples two circles on a fixed x grid and joins their outlines
 * at a crossing point from GetIntersectionPoints, and Circle_R gives the radius of the circle
 * through three points.
 */
using System;
using System.Collections.Generic;


namespace WeavePath
{
    public partial class WeavePathAPI
    {
        /// <summary>
        /// In each pose the first three entries are a position and entries 3 to 5 an orientation.
        /// MLOffset holds, in this order, the width, the height, the two values passed on to
        /// ML_Rotation_Offset_PathY and an arc rotation offset. The result is the offset poses of
        /// p1, p2 and p3, or an empty list when the points are collinear.
        /// </summary>
        public List<double[]> Offset_Point_Arc_new_test(double[] p1, double[] p2, double[] p3, double[] MLOffset)
        {
            double Width = MLOffset[0];
            double Height = MLOffset[1];
            double MP_TravRotAngle = MLOffset[2];
            double MP_TravRotPosY = MLOffset[3];
            double ArcROffset = MLOffset[4];

            double[] p0;
            p0 = GetCircleCenter(p1, p2, p3);

            List<double[]> ppt_ = new List<double[]>();

            double a, b, c, lmax;
            a = GetTwoPointDistance(p1, p2);
            b = GetTwoPointDistance(p2, p3);
            c = GetTwoPointDistance(p1, p3);
            lmax = Math.Max(b, Math.Max(a, c));
            // This is the collinear test: the longest side equals the sum of the other two within
            // 0.0001. Example: (0,0,0), (1,0,0) and (2,0,0) give a = 1, b = 1 and c = 2, so 2 * 2
            // - 4 = 0 and the empty list is returned before any Acos is taken.
            if (Math.Abs(lmax * 2 - (a + c + b)) < 0.0001) return ppt_;

            double angP2, angP3, angP1;
            // These are law-of-cosines angles. angP1 is the angle at p1, angP2 the angle at p2 and
            // angP3 the angle at p3. Each one chooses below which of the three points its frame's
            // second reference point comes from.
            angP1 = Math.Acos((Math.Pow(a, 2) + Math.Pow(c, 2) - Math.Pow(b, 2)) / (2 * a * c));
            angP2 = Math.Acos((Math.Pow(a, 2) + Math.Pow(b, 2) - Math.Pow(c, 2)) / (2 * a * b));
            angP3 = Math.Acos((Math.Pow(c, 2) + Math.Pow(b, 2) - Math.Pow(a, 2)) / (2 * c * b));

            

            double[] temp = new double[6];
            temp[3] = p1[3];
            temp[4] = p1[4];
            temp[5] = p1[5];
            MatrixCS tempMat1 = MatrixCS.ConvertTSFtoH(temp);
            MatrixCS rot_driref0 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, rot_driref0, tempMat1);
            MatrixCS rot_c = new MatrixCS(3, 3);
            // Each frame is built from the circle center, the pose itself and one more point. When
            // the angle at p3 is below 90 degrees, p2 is that point. Otherwise p3 is reflected
            // through the center, 2 * p0 - p3, and keeps p3's orientation. Example: center (0,0,0)
            // and p3 (1,2,0) give p4 (-1,-2,0).
            if (angP3 < Math.PI / 2)
            {
                rot_c = GetRotationMatrix_Arc_new(p0, p1, p2);
            }
            else
            {
                double[] p4 = new double[6];
                for (int i = 0; i < 3; i++)
                {
                    p4[i] = p0[i] + (p0[i] - p3[i]);
                    p4[i + 3] = p3[i + 3]; //L/M 연결측 degree 저장
                }

                rot_c = GetRotationMatrix_Arc_new(p0, p1, p4);
            }

            // A pose with only its fifth component set to ArcROffset gives a rotation that
            // multiplies each arc frame on the right, so the same tilt is applied in every frame's
            // own axes. temp_R is shared by all three poses.
            double[] temp_9 = new double[6] { 0, 0, 0, 0, ArcROffset, 0 };
            MatrixCS temp_H = MatrixCS.ConvertTSFtoH(temp_9);
            MatrixCS temp_R = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, temp_R, temp_H);
            MatrixCS rot_cc = rot_c * temp_R;

            double[,] StartUp_3 = new double[3, 1];
            double[,] EndUp_3 = new double[3, 1];

            MatrixCS rot_pos_set_1 = new MatrixCS(3, 1);
            MatrixCS rot_pos_set_x1 = new MatrixCS(3, 1);
            MatrixCS rot_pos_set_z1 = new MatrixCS(3, 1);

            MatrixCS.extractSUBMatrix(0, 0, rot_pos_set_1, rot_c);
            MatrixCS.extractSUBMatrix(0, 2, rot_pos_set_x1, rot_c);
            MatrixCS.extractSUBMatrix(0, 2, rot_pos_set_z1, rot_driref0);

            double ang_r_1 = Math.Acos(rot_pos_set_x1 ^ rot_pos_set_z1);
            double ang_r_2 = Math.Acos(rot_pos_set_1 ^ rot_pos_set_z1);

            // The offset (Width, 0, Height) is written in the tilted frame and rotated into base
            // coordinates. Example: with rot_cc the identity, Width 2 and Height 1 move p1 by (2,
            // 0, 1).
            StartUp_3[0, 0] = Width;
            StartUp_3[1, 0] = 0;
            StartUp_3[2, 0] = Height;
            MatrixCS RotTemp_6 = new MatrixCS(StartUp_3);

            MatrixCS EndUp_4 = rot_cc * RotTemp_6;
            EndUp_3 = EndUp_4.getContent();
            // The output position is p1 plus the rotated offset. Its orientation comes from
            // entries 3 to 5 of ML_Rotation_Offset_PathY, which gets the untilted frame rot_c, not
            // rot_cc.
            double[] ML_Rotation_Offset_Pos_4 = ML_Rotation_Offset_PathY(p1, MP_TravRotAngle, MP_TravRotPosY, rot_c);
            double[] p1_out = new double[6] { p1[0] + EndUp_3[0, 0], p1[1] + EndUp_3[1, 0], p1[2] + EndUp_3[2, 0], ML_Rotation_Offset_Pos_4[3], ML_Rotation_Offset_Pos_4[4], ML_Rotation_Offset_Pos_4[5] };

            
            // p2 repeats the same steps with the roles shifted: its frame uses p3 as the extra
            // point, and the angle at p1 decides whether the reflected p1 is used instead.
            double[] pPt_3 = new double[6];
            pPt_3[3] = p2[3];
            pPt_3[4] = p2[4];
            pPt_3[5] = p2[5];
            MatrixCS RotTemp = MatrixCS.ConvertTSFtoH(pPt_3);
            MatrixCS rot_driref1 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, rot_driref1, RotTemp);
            MatrixCS rot_g = new MatrixCS(3, 3);
            if (angP1 < Math.PI / 2)
            {
                rot_g = GetRotationMatrix_Arc_new(p0, p2, p3);
            }
            else
            {
                double[] p4 = new double[6];
                for (int i = 0; i < 3; i++)
                {
                    p4[i] = p0[i] + (p0[i] - p1[i]); //3일 경우 원점에서 1번을 뺀 뒤 0번에 붙여주기
                    p4[i + 3] = p1[i + 3]; //L/M 연결측 degree 저장
                }
                rot_g = GetRotationMatrix_Arc_new(p0, p2, p4);
            }
            MatrixCS rot_gg = rot_g * temp_R;

            double[,] StartUp_1 = new double[3, 1];
            double[,] EndUp_1 = new double[3, 1];

            MatrixCS rot_pos_set_ = new MatrixCS(3, 1);
            MatrixCS rot_pos_set_x = new MatrixCS(3, 1);
            MatrixCS rot_pos_set_z = new MatrixCS(3, 1);

            MatrixCS.extractSUBMatrix(0, 0, rot_pos_set_, rot_g);
            MatrixCS.extractSUBMatrix(0, 2, rot_pos_set_x, rot_g);
            MatrixCS.extractSUBMatrix(0, 2, rot_pos_set_z, rot_driref1);

            double ang_r_ = Math.Acos(rot_pos_set_x ^ rot_pos_set_z);
            double ang_r__ = Math.Acos(rot_pos_set_ ^ rot_pos_set_z);

            bool Bool_check = false;

            StartUp_1[0, 0] = Width;
            StartUp_1[1, 0] = 0;
            StartUp_1[2, 0] = Height;

            if (ang_r__ < Math.PI / 2) Bool_check = true;
            MatrixCS RotTemp_4 = new MatrixCS(StartUp_1);

            MatrixCS StartUp_1Rot = rot_gg * RotTemp_4;
            StartUp_1 = StartUp_1Rot.getContent();
            double[] ML_Rotation_Offset_Pos_2 = ML_Rotation_Offset_PathY(p2, MP_TravRotAngle, MP_TravRotPosY, rot_g);
            double[] p2_out = new double[6] { p2[0] + StartUp_1[0, 0], p2[1] + StartUp_1[1, 0], p2[2] + StartUp_1[2, 0], ML_Rotation_Offset_Pos_2[3], ML_Rotation_Offset_Pos_2[4], ML_Rotation_Offset_Pos_2[5] };

            
            // p3 closes the cycle: its frame uses p1 as the extra point, and the angle at p2
            // decides whether the reflected p2 is used instead.
            double[] pPt_4 = new double[6];
            pPt_4[3] = p3[3];
            pPt_4[4] = p3[4];
            pPt_4[5] = p3[5];
            MatrixCS RotTemp2 = MatrixCS.ConvertTSFtoH(pPt_4);
            MatrixCS rot_driref2 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, rot_driref2, RotTemp2);
            MatrixCS rot_a = new MatrixCS(3, 3);
            if (angP2 < Math.PI / 2)
            {
                rot_a = GetRotationMatrix_Arc_new(p0, p3, p1);
            }
            else
            {
                double[] p4 = new double[6];
                for (int i = 0; i < 3; i++)
                {
                    p4[i] = p0[i] + (p0[i] - p2[i]);
                    p4[i + 3] = p2[i + 3]; //L/M 연결측 degree 저장
                }
                rot_a = GetRotationMatrix_Arc_new(p0, p3, p4);
            }
            MatrixCS rot_aa = rot_a * temp_R;

            double[,] StartUp_2 = new double[3, 1];
            double[,] EndUp_2 = new double[3, 1];

            StartUp_2[0, 0] = Width; 
            StartUp_2[1, 0] = 0;
            StartUp_2[2, 0] = Height;

            MatrixCS RotTemp_5 = new MatrixCS(StartUp_2);

            MatrixCS EndUp_2Rot = rot_aa * RotTemp_5;
            StartUp_2 = EndUp_2Rot.getContent();
            double[] ML_Rotation_Offset_Pos_3 = ML_Rotation_Offset_PathY(p3, MP_TravRotAngle, MP_TravRotPosY, rot_a);
            double[] p3_out = new double[6] { p3[0] + StartUp_2[0, 0], p3[1] + StartUp_2[1, 0], p3[2] + StartUp_2[2, 0], ML_Rotation_Offset_Pos_3[3], ML_Rotation_Offset_Pos_3[4], ML_Rotation_Offset_Pos_3[5] };
            
            // The list order matches the input order p1, p2, p3.
            ppt_.Add(p1_out);
            ppt_.Add(p2_out);
            ppt_.Add(p3_out);
            return ppt_;
        }

        /// <summary>
        /// Swaps the rows and columns of any rectangular array, setting newMatrix[j, i] = matrix[i,
        /// j]; a 2x3 input gives a 3x2 result.
        /// </summary>
        public double[,] transpose(double[,] matrix)
        {
            int rowCount = matrix.GetLength(0);   // getting row count 
            int colCount = matrix.GetLength(1);
            double[,] newMatrix = new double[colCount, rowCount];

            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < colCount; j++)
                {
                    newMatrix[j, i] = matrix[i, j];
                }
            }
            return newMatrix;
        }
        /// <summary>
        /// Builds a frame that keeps pt1's tool Z axis and points X along the travel from pt1 to
        /// pt2. With d the unit direction, Y is -(Z × d) normalized and X is Z × Y, which expands
        /// to d minus its Z component. Example: Z = (0,0,1) and d = (1,0,0) give Y = (0,-1,0) and X
        /// = (1,0,0). When d is parallel to Z the cross product is zero and no frame follows.
        /// </summary>
        public double[,] GetRotationMatrix5(double[] pt1, double[] pt2)
        {
            MatrixCS init = new MatrixCS(6, 1);
            MatrixCS start = new MatrixCS(6, 1);
            MatrixCS final = new MatrixCS(6, 1);

            init.setContent(pt1);
            start.setContent(pt2);

            MatrixCS initHomo = new MatrixCS(4, 4, true);
            MatrixCS startHomo = new MatrixCS(4, 4, true);
            MatrixCS finalHomo = new MatrixCS(4, 4, true);

            initHomo = MatrixCS.ConvertGeneralCartesianPositiontoH(init);
            startHomo = MatrixCS.ConvertGeneralCartesianPositiontoH(start);

            MatrixCS TranslationVector = new MatrixCS(3, 1);
            TranslationVector = 0.5 * (MatrixCS.getTfH(initHomo) + MatrixCS.getTfH(startHomo));
            MatrixCS.assignSUBMatrix(0, 3, TranslationVector, finalHomo);

            TranslationVector = MatrixCS.getTfH(startHomo) - MatrixCS.getTfH(initHomo); // normal vector 만들기 위해
            TranslationVector = MatrixCS.normlize_vector(TranslationVector);

            MatrixCS RotZ = new MatrixCS(3, 1);
            MatrixCS RotX = new MatrixCS(3, 1);
            MatrixCS RotY = new MatrixCS(3, 1);

            MatrixCS.extractSUBMatrix(0, 2, RotZ, initHomo);

            // Here a product of two 3x1 matrices with * serves as the vector (cross) product, and
            // ^ serves as their dot product.
            RotY = RotZ * TranslationVector;
            RotY = -1 * MatrixCS.normlize_vector(RotY);

            RotX = RotZ * RotY;
            RotX = MatrixCS.normlize_vector(RotX);

            MatrixCS.assignSUBMatrix(0, 0, RotX, finalHomo);
            MatrixCS.assignSUBMatrix(0, 1, RotY, finalHomo);
            MatrixCS.assignSUBMatrix(0, 2, RotZ, finalHomo);

            MatrixCS rotation = new MatrixCS(3, 3);

            MatrixCS.assignSUBMatrix(0, 0, RotX, rotation);
            MatrixCS.assignSUBMatrix(0, 1, RotY, rotation);
            MatrixCS.assignSUBMatrix(0, 2, RotZ, rotation);
            rotation.IsRT = true;

            double[,] result = new double[3, 3];
            rotation.getContent(result);

            return result;
        }
        /// <summary>
        /// Frame whose columns are d, Z × d and d × (Z × d), where d is the unit travel direction
        /// from pt1 to pt2 and Z is pt1's tool Z axis. The third column expands to Z minus its d
        /// component, which is the tool Z made perpendicular to the travel. Example: Z = (0,0,1)
        /// and d = (1,0,0) give columns (1,0,0), (0,1,0) and (0,0,1).
        /// </summary>
        public double[,] GetRotationMatrix6(double[] pt1, double[] pt2)
        {
            MatrixCS init = new MatrixCS(6, 1);
            MatrixCS start = new MatrixCS(6, 1);
            MatrixCS final = new MatrixCS(6, 1);

            init.setContent(pt1);
            start.setContent(pt2);

            MatrixCS initHomo = new MatrixCS(4, 4, true);
            MatrixCS startHomo = new MatrixCS(4, 4, true);
            MatrixCS finalHomo = new MatrixCS(4, 4, true);

            initHomo = MatrixCS.ConvertGeneralCartesianPositiontoH(init);
            startHomo = MatrixCS.ConvertGeneralCartesianPositiontoH(start);

            MatrixCS TranslationVector = new MatrixCS(3, 1);
            TranslationVector = 0.5 * (MatrixCS.getTfH(initHomo) + MatrixCS.getTfH(startHomo));
            MatrixCS.assignSUBMatrix(0, 3, TranslationVector, finalHomo);

            TranslationVector = MatrixCS.getTfH(startHomo) - MatrixCS.getTfH(initHomo); // normal vector 만들기 위해
            TranslationVector = MatrixCS.normlize_vector(TranslationVector);

            MatrixCS RotZ = new MatrixCS(3, 1);
            MatrixCS RotX = new MatrixCS(3, 1);
            MatrixCS RotY = new MatrixCS(3, 1);

            MatrixCS.extractSUBMatrix(0, 2, RotZ, initHomo);

            RotX = RotZ * TranslationVector;
            RotX = MatrixCS.normlize_vector(RotX);

            RotY = TranslationVector * RotX;
            RotY = MatrixCS.normlize_vector(RotY);

            MatrixCS rotation = new MatrixCS(3, 3);

            MatrixCS.assignSUBMatrix(0, 0, TranslationVector, rotation);
            MatrixCS.assignSUBMatrix(0, 1, RotX, rotation);
            MatrixCS.assignSUBMatrix(0, 2, RotY, rotation);
            rotation.IsRT = true;

            double[,] result = new double[3, 3];
            rotation.getContent(result);

            return result;
        }
        /// <summary>
        /// Computes P = d × (Z × d), the tool Z with its travel component removed, then P × d. The
        /// columns are d, P × d and P. P differs from Z only by a multiple of d, so P × d equals Z
        /// × d, and after normalization the result matches GetRotationMatrix6.
        /// </summary>
        public double[,] GetRotationMatrix4(double[] pt1, double[] pt2)
        {
            MatrixCS init = new MatrixCS(6, 1);
            MatrixCS start = new MatrixCS(6, 1);
            MatrixCS final = new MatrixCS(6, 1);

            init.setContent(pt1);
            start.setContent(pt2);

            MatrixCS initHomo = new MatrixCS(4, 4, true);
            MatrixCS startHomo = new MatrixCS(4, 4, true);
            MatrixCS finalHomo = new MatrixCS(4, 4, true);

            initHomo = MatrixCS.ConvertGeneralCartesianPositiontoH(init);
            startHomo = MatrixCS.ConvertGeneralCartesianPositiontoH(start);

            MatrixCS TranslationVector = new MatrixCS(3, 1);
            TranslationVector = 0.5 * (MatrixCS.getTfH(initHomo) + MatrixCS.getTfH(startHomo));
            MatrixCS.assignSUBMatrix(0, 3, TranslationVector, finalHomo);

            TranslationVector = MatrixCS.getTfH(startHomo) - MatrixCS.getTfH(initHomo); // normal vector 만들기 위해
            TranslationVector = MatrixCS.normlize_vector(TranslationVector);

            MatrixCS RotZ = new MatrixCS(3, 1);
            MatrixCS RotX = new MatrixCS(3, 1);
            MatrixCS RotY = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 2, RotZ, initHomo);

            RotX = TranslationVector * (RotZ * TranslationVector);
            RotX = MatrixCS.normlize_vector(RotX);

            RotY = RotX * TranslationVector;
            RotY = MatrixCS.normlize_vector(RotY);

            MatrixCS.assignSUBMatrix(0, 0, TranslationVector, finalHomo);
            MatrixCS.assignSUBMatrix(0, 1, RotY, finalHomo);
            MatrixCS.assignSUBMatrix(0, 2, RotX, finalHomo);

            MatrixCS rotation = new MatrixCS(3, 3);
            MatrixCS.assignSUBMatrix(0, 0, TranslationVector, rotation);
            MatrixCS.assignSUBMatrix(0, 1, RotY, rotation);
            MatrixCS.assignSUBMatrix(0, 2, RotX, rotation);
            rotation.IsRT = true;

            double[,] result = new double[3, 3];
            rotation.getContent(result);

            return result;
        }
        /// <summary>
        /// Builds a frame from the direction p1 to p2 using two angles: the azimuth atan2(z, x) in
        /// the XZ plane and the elevation toward Y. Column 0 of B is the unit direction, column 1,
        /// (sin az, 0, -cos az), lies in the XZ plane, and column 2 completes the set. Example:
        /// direction (1,0,0) gives columns (1,0,0), (0,0,-1) and (0,-1,0).
        /// </summary>
        public double[,] GetRotationMatrix(double[] p1, double[] p2)
        {
            double[] vec = new double[3];

            for (int i = 0; i < 3; i++)
            {
                vec[i] = p2[i] - p1[i];
            }

            double temp = Math.Sqrt(Math.Pow(vec[0], 2) + Math.Pow(vec[1], 2) + Math.Pow(vec[2], 2));

            double tan_ZtoX = Math.Atan2(vec[2], vec[0]);
            double tan_XZtoY = Math.Atan2(vec[1], Math.Sqrt(Math.Pow(vec[0], 2) + Math.Pow(vec[2], 2)));

            double tan_ZtoX_Degree = MatrixCS.ToDegrees(tan_ZtoX);
            double tan_XZtoY_Degree = MatrixCS.ToDegrees(tan_XZtoY);

            double[,] A = new double[3, 3]
            {
                { 1, 0, 0 },
                { 0, 1, 0 },
                { 0, 0, 1 }
            };

            double[,] B = new double[3, 3];
            B[0, 0] = Math.Cos(tan_ZtoX) * Math.Cos(tan_XZtoY);
            B[1, 0] = Math.Sin(tan_XZtoY);
            B[2, 0] = Math.Sin(tan_ZtoX) * Math.Cos(tan_XZtoY);

            B[0, 1] = Math.Sin(tan_ZtoX);
            B[1, 1] = 0;
            B[2, 1] = -Math.Cos(tan_ZtoX);

            B[0, 2] = Math.Cos(tan_ZtoX) * Math.Sin(tan_XZtoY);
            B[1, 2] = -Math.Cos(tan_XZtoY);
            B[2, 2] = Math.Sin(tan_ZtoX) * Math.Sin(tan_XZtoY);

            B = MatzeroLization(B, MatrixCS.ZERO_LIMIT, true);

            double[,] K = GetSingleAxisRot(p1, p2);
            double[,] Kdelta = new double[3, 3]
            {
                { 1, 0, 0 },
                { 0, Math.Cos(90 * (Math.PI / 180)), -Math.Sin(90 * (Math.PI / 180)) },
                { 0, Math.Sin(90 * (Math.PI / 180)), Math.Cos(90 * (Math.PI / 180)) }
            };

            double[,] R = MatAddition(A, MatAddition(MatScalarMultiplication(K, Math.Sin(-90 * (Math.PI / 180))), MatScalarMultiplication(MatMultiplication(K, K), (1 - Math.Cos(-90 * (Math.PI / 180))))));
            double[,] Rot = new double[3, 3];
            Rot = MatMultiplication(R, B);

            // B is multiplied by Kdelta, a 90 degree turn about X, only when the azimuth lies
            // strictly between 0 and 45 degrees. Column 0, the direction, is kept; column 1
            // becomes the old column 2, and column 2 becomes the old column 1 negated. For any
            // other azimuth B is returned unchanged.
            if (tan_ZtoX_Degree < 45 && tan_ZtoX_Degree > 0)
            {
                B = MatMultiplication(B, Kdelta);
            }
            else if (tan_ZtoX_Degree < 45 && tan_ZtoX_Degree < 0)
            {
            }
            // In floating point, cos of 90 degrees is about 6e-17 rather than 0, so Kdelta and the
            // product carry tiny residues before this second MatzeroLization call.
            B = MatzeroLization(B, MatrixCS.ZERO_LIMIT, true);

            return B;
        }

        /// <summary>
        /// Gram-Schmidt frame: column 0 is the unit vector from p0 to p1, column 1 is the part of
        /// p2 - p0 perpendicular to it, normalized, and column 2 is their vector product. Only the
        /// first three entries of each array are read. p1 must differ from p0, and p2 must not lie
        /// on the line through p0 and p1, or a zero length is divided by.
        /// </summary>
        public MatrixCS GetRotationMatrix_Arc(double[] p0, double[] p1, double[] p2)
        {
            MatrixCS q0 = new MatrixCS(3, 1);
            MatrixCS q1 = new MatrixCS(3, 1);
            MatrixCS q2 = new MatrixCS(3, 1);

            q0.setElement(0, 0, p0[0]);
            q0.setElement(1, 0, p0[1]);
            q0.setElement(2, 0, p0[2]);

            q1.setElement(0, 0, p1[0]);
            q1.setElement(1, 0, p1[1]);
            q1.setElement(2, 0, p1[2]);

            q2.setElement(0, 0, p2[0]);
            q2.setElement(1, 0, p2[1]);
            q2.setElement(2, 0, p2[2]);

            MatrixCS a = new MatrixCS(3, 1);
            MatrixCS b = new MatrixCS(3, 1);
            MatrixCS c = new MatrixCS(3, 1);
            a = q1 - q0;
            double len_a = MatrixCS.Norm(a, 2); //len_a length
            a = (1 / len_a) * a;

            b = q2 - q0;
            double dot, len_b;

            // Subtracting the projection onto a leaves b orthogonal to a. Example: a = (1,0,0) and
            // p2 - p0 = (1,1,0) give dot 1 and b = (0,1,0).
            dot = ( b ^ a );
            b -= (dot * a);
            len_b = MatrixCS.Norm(b, 2); //temp_b length
            b = (1 / len_b) * b;

            c = ( a * b );
            double len_c = MatrixCS.Norm(c, 2);
            c = (1 / len_c) * c;

            MatrixCS g = new MatrixCS(3, 3);
            MatrixCS.assignSUBMatrix(0, 0, a, g);
            MatrixCS.assignSUBMatrix(0, 1, b, g);
            MatrixCS.assignSUBMatrix(0, 2, c, g);
            g.IsRT = true;

            return g;
        }
        /// <summary>
        /// Column 1 is the same in-plane axis b as in GetRotationMatrix_Arc, but the other two
        /// columns follow the tool Z axis of pose p1 rather than the radial direction. The radial
        /// vector a serves only to orthogonalize b. c comes from the tilted tool Z, and a_2 = b × c
        /// completes the frame.
        /// </summary>
        public MatrixCS GetRotationMatrix_Arc_new(double[] p0, double[] p1, double[] p2)
        {
            MatrixCS q0 = new MatrixCS(3, 1);
            MatrixCS q1 = new MatrixCS(3, 1);
            MatrixCS q2 = new MatrixCS(3, 1);

            q0.setElement(0, 0, p0[0]);
            q0.setElement(1, 0, p0[1]);
            q0.setElement(2, 0, p0[2]);

            q1.setElement(0, 0, p1[0]);
            q1.setElement(1, 0, p1[1]);
            q1.setElement(2, 0, p1[2]);

            q2.setElement(0, 0, p2[0]);
            q2.setElement(1, 0, p2[1]);
            q2.setElement(2, 0, p2[2]);


            MatrixCS a = new MatrixCS(3, 1);
            MatrixCS b = new MatrixCS(3, 1);
            MatrixCS c = new MatrixCS(3, 1);
            a = q1 - q0;
            a = MatrixCS.normlize_vector(a);

            b = q2 - q0;
            double dot;

            dot = (b ^ a);
            b -= (dot * a);
            b = MatrixCS.normlize_vector(b);

            // p1 is read here as a full six-entry pose, so its orientation entries matter as well
            // as its position.
            MatrixCS temp = new MatrixCS(6,1);
            temp.setContent(p1);
            MatrixCS HOMO  = new MatrixCS(4, 4, true);
            HOMO = MatrixCS.ConvertGeneralCartesianPositiontoH(temp);

            MatrixCS HOMORotz = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 2, HOMORotz, HOMO);

            double projection = HOMORotz ^ b; // Compute the projection of the Z-axis onto the normal vector
            // Removing the b component makes the tool Z perpendicular to b; when the tool Z is
            // parallel to b this vector is zero.
            MatrixCS projectedZAxis = HOMORotz - projection * b;
            projectedZAxis = MatrixCS.normlize_vector(projectedZAxis); // Normalize the projected Z-axis vector after subtraction
            
            double ang_ = -Math.PI / 4;


            double cosTheta = Math.Cos(ang_);
            double sinTheta = Math.Sin(ang_);

            // Rodrigues' rotation of projectedZAxis by -45 degrees about b. Its last term scales b
            // by (b ^ projectedZAxis), which is near zero after the projection above. Example:
            // projectedZAxis (0,0,1) and b (0,1,0) give (-0.707, 0, 0.707). Negated, this is c =
            // (0.707, 0, -0.707), and then a_2 = b × c = (-0.707, 0, -0.707).
            c = cosTheta * projectedZAxis + sinTheta * (b * projectedZAxis) + (1 - cosTheta) * ((b ^ projectedZAxis)*b);
            c = -1*MatrixCS.normlize_vector(c);
            MatrixCS a_2 = b*c;
            a_2 = MatrixCS.normlize_vector(a_2);
            
            MatrixCS g = new MatrixCS(3, 3);
            MatrixCS.assignSUBMatrix(0, 0, a_2, g);
            MatrixCS.assignSUBMatrix(0, 1, b, g);
            MatrixCS.assignSUBMatrix(0, 2, c, g);
            g.IsRT = true;

            return g;
        }

        /// <summary>
        /// Samples circle 1 (center (a1, b1), radius r1) and circle 2 (a2, b2, r2) on x grids of
        /// step 0.05. It joins part of circle 1's outline to part of circle 2's at their second
        /// crossing point and returns x in row 0 and y in row 1. The circles must cross at two
        /// points, because GetIntersectionPoints throws otherwise.
        /// </summary>
        public double[,] Get_Crescent_Sample(double a1, double b1, double r1, double a2, double b2, double r2)
        {
            double A1x = a1 - r1;
            double A1x2 = a1 + r1;
            double gap = 0.05;
            // The sample count is round(2r / gap) + 1. Example: a1 = 3 and r1 = 1 give x from 2 to
            // 4 and 41 samples.
            int size_1 = (int)Math.Round(A1x2 / gap - A1x / gap) + 1;
            double[] A1x_vec = new double[size_1];
            for (int i = 0; i < size_1; i++)
            {
                A1x_vec[i] = A1x + gap * i;
            }

            double A2x = a2 - r2;
            double A2x2 = a2 + r2;
            int size_2 = (int)Math.Round(A2x2 / gap - A2x / gap) + 1;
            double[] A2x_vec = new double[size_2];
            for (int i = 0; i < size_2; i++)
            {
                A2x_vec[i] = A2x + gap * i;
            }


            // Doubles the grid as an out-and-back walk, the x values rising and then the same
            // values falling. Example: the grid 2, 2.05, 2.1 becomes 2, 2.05, 2.1, 2.1, 2.05, 2.
            int a = 0, j = A1x_vec.Length;
            double[] A1x_vec2 = new double[j * 2];
            for (int i = 0; i < j * 2; i++)
            {
                if (i < j)
                {
                    A1x_vec2[i] = A1x_vec[i];
                }
                else if (i >= j)
                {
                    A1x_vec2[i] = A1x_vec[j - a - 1];
                    a++;
                }
            }

            a = 0; j = A2x_vec.Length;
            double[] A2x_vec2 = new double[j * 2];
            for (int i = 0; i < j * 2; i++)
            {
                if (i < j)
                {
                    A2x_vec2[i] = A2x_vec[i];
                }
                else if (i >= j)
                {
                    A2x_vec2[i] = A2x_vec[j - a - 1];
                    a++;
                }
            }

            double[] TempSquareRota_Y = new double[A1x_vec.Length];
            double[] TempSquareRota_Y2 = new double[A1x_vec.Length];

            double[] TempSquareRota_Y3 = new double[A2x_vec.Length];
            double[] TempSquareRota_Y4 = new double[A2x_vec.Length];

            // For each x the circle gives y = b1 ± sqrt(r1^2 - (x - a1)^2), and a negative
            // radicand is clamped to 0. Upper values are stored in reverse grid order. So in both
            // halves of the joined arrays each x takes the y of its mirror sample, which is the
            // same value when the grid is symmetric about a1.
            for (int i = 0; i < A1x_vec.Length; i++)
            {
                double sq_var = Math.Sqrt(Math.Max(0, Math.Pow(r1, 2) - Math.Pow(A1x_vec[i], 2) + 2 * A1x_vec[i] * a1 - Math.Pow(a1, 2)));    //sqrt
                TempSquareRota_Y[i] = b1 - sq_var;
                TempSquareRota_Y2[A1x_vec.Length - i - 1] = b1 + sq_var;
            }
	        for (int i = 0; i < A2x_vec.Length; i++)
             {
                // Circle 2 uses the same radicand, and any negative value is set to 0 before the
                // root. Here both halves are stored in rising grid order.
                double chk = Math.Pow(r2, 2) - Math.Pow(A2x_vec[i], 2) + 2 * A2x_vec[i] * a2 - Math.Pow(a2, 2);
                if ((chk < 0) && (chk < 0.001)) chk = 0;
                double sq_var = Math.Sqrt(chk); //sqrt
                TempSquareRota_Y3[i] = b2 - sq_var;
                TempSquareRota_Y4[i] = b2 + sq_var;
            }

            // Joins the upper values, then the lower ones, into one array aligned index by index
            // with A1x_vec2.
            double[] A1_ = new double[TempSquareRota_Y2.Length + TempSquareRota_Y.Length];
            a = 0;
            for (int i = 0; i < A1_.Length; i++)
            {
                if (i < TempSquareRota_Y2.Length) //1번째 벡터
                {
                    A1_[i] = TempSquareRota_Y2[i];
                }
                else if (!(i < TempSquareRota_Y2.Length))
                {
                    A1_[i] = TempSquareRota_Y[a];
                    a++;
                }
            }
            // Circle 2 is joined lower half first, then upper half, aligned with A2x_vec2.
            double[] A2_ = new double[TempSquareRota_Y3.Length + TempSquareRota_Y4.Length];
            a = 0;
            for (int i = 0; i < A2_.Length; i++)
            {
                if (i < TempSquareRota_Y3.Length) //1번째 벡터
                {
                    A2_[i] = TempSquareRota_Y3[i];
                }
                else if (!(i < TempSquareRota_Y3.Length))
                {
                    A2_[i] = TempSquareRota_Y4[a];
                    a++;
                }
            }
            

            double[,] crossPoints = new double[2, 2];
            // Only the second crossing point, row 1, is used below.
            crossPoints = GetIntersectionPoints(a1, b1, r1, a2, b2, r2);

            // c3 becomes the index of the first circle 1 sample within 0.5 of that point in both x
            // and y, and c1 the same for circle 2. With no such sample, either index stays 0.
            int c1 = 0, c2 = 0, c3 = 0;
            double gap_2 = 0.5;
            for (int i = 0; i < A1x_vec2.Length; i++)
            {
                if (Math.Abs(A1x_vec2[i] - crossPoints[1, 0]) < gap_2 && Math.Abs(A1_[i] - crossPoints[1, 1]) < gap_2)
                {
                    c3 = c2;
                    break;
                }
                c2++;
            }
            int b = 0;
            for (int i = 0; i < A2x_vec2.Length; i++)
            {
                if (Math.Abs(A2x_vec2[i] - crossPoints[1, 0]) < gap_2 && Math.Abs(A2_[i] - crossPoints[1, 1]) < gap_2)
                {
                    c1 = b;
                    break;
                }
                b++;
            }
            // size_3 counts the circle 2 samples from c1 to the end. It then adds the samples from
            // the start up to and including the first whose y is below 0.5, or all of them if none
            // is. Example: 82 samples, c1 = 30 and the first y below 0.5 at index 5 give 52 + 6 =
            // 58.
            int size_3 = A2x_vec2.Length - c1;

            for (int i = 0; i < A2x_vec2.Length; i++)
            {
                size_3++;
                if (A2_[i] < gap_2) break;
            }

            double[] tx = new double[size_3];
            double[] ty = new double[size_3];

            // Copies circle 2 from index c1 onward and wraps back to index 0 once the end is
            // passed, so the walk continues across the join of the doubled arrays.
            int p = 0, idx_2 = 0;
            for (int i = 0; i < size_3; i++)
            {
                idx_2 = c1 + i;
                if (idx_2 < A2x_vec2.Length)
                {
                    tx[i] = A2x_vec2[idx_2];
                    ty[i] = A2_[idx_2];
                }
                else
                {
                    tx[i] = A2x_vec2[p];
                    ty[i] = A2_[p];
                    p++;
                }
            }

            // The output holds circle 1 samples 0 through c3, then circle 2 samples from tx[0] on,
            // for size_3 + c3 columns in all.
            int j2 = 0;
            double[,] out_arr = new double[2, size_3 + c3];
            for (int i = 0; i < size_3 + c3; i++)
            {
                if (i <= c3)
                {
                    out_arr[0, i] = A1x_vec2[i];
                    out_arr[1, i] = A1_[i];
                }
                else if (i > c3)
                {
                    out_arr[0, i] = tx[j2];
                    out_arr[1, i] = ty[j2];
                    j2++;
                }
            }

            // Shifts every point by half its first x value in x and by r1 / 2 in y. Example: a
            // first x of 2 and r1 = 1 move each point by (-1, -0.5).
            double z_a = r1 / 2.0;
            double z_b = out_arr[0, 0] / 2.0;
            double z_c = out_arr[1, out_arr.GetLength(1) - 1];

            for (int i = 0; i < out_arr.GetLength(1); i++)
            {
                out_arr[0, i] = out_arr[0, i] - z_b;
                out_arr[1, i] = out_arr[1, i] - z_a;
            }

            return out_arr;
        }
        /// <summary>
        /// Returns the two crossing points of circle (a1, b1, r1) and circle (a2, b2, r2) as rows
        /// [x, y]. It throws when the centers are farther apart than r1 + r2, when one circle lies
        /// inside the other, or when both points are equal. Example: unit circles at (0,0) and
        /// (1,0) give k0 = sqrt(3)/4 and points (0.5, -0.866) and (0.5, 0.866).
        /// </summary>
        public double[,] GetIntersectionPoints(double a1, double b1, double r1, double a2, double b2, double r2)
        {
            // b1b2_dist is the squared distance between the centers and r1r2_dist the squared sum
            // of the radii, so the comparison below needs no square root.
            double b1b2_dist = Math.Pow(a2 - a1, 2) + Math.Pow(b2 - b1, 2);
            double r1r2_dist = Math.Pow(r1 + r2, 2);
            // k0 is one quarter of the Heron-form product of the center distance and the two
            // radii. It equals the area of the triangle formed by the two centers and one crossing
            // point. A negative product, when the circles do not cross, gives an imaginary k0.
            double k0_sq = (r1r2_dist - b1b2_dist) * (b1b2_dist - (Math.Pow(r1 - r2, 2)));
            Complex k0 = new Complex(Math.Sqrt(Math.Max(k0_sq, 0)) / 4, Math.Sqrt(Math.Max(-k0_sq, 0)) / 4);
            double[,] InterSectionPoint_pt = new double[2, 2];
            // The points are filled in only for a real k0; otherwise the array stays zero and the
            // check below throws. x is the midpoint plus (a2 - a1)(r1^2 - r2^2) / (2 d^2) ± 2 (b2
            // - b1) k0 / d^2, where d^2 is the squared center distance. y is built the same way
            // with the opposite sign, so rows 0 and 1 mirror each other across the line of
            // centers.
            if (k0.Im == 0)
            {
                double s1x1 = (a2 + a1) / 2 + (a2 - a1) * (r1 * r1 - r2 * r2) / b1b2_dist / 2 + 2 * (b2 - b1) * k0.Re / b1b2_dist;
                double s1x2 = (a2 + a1) / 2 + (a2 - a1) * (r1 * r1 - r2 * r2) / b1b2_dist / 2 - 2 * (b2 - b1) * k0.Re / b1b2_dist;
                
                double s2y1 = (b2 + b1) / 2 + (b2 - b1) * (r1 * r1 - r2 * r2) / b1b2_dist / 2 - 2 * (a2 - a1) * k0.Re / b1b2_dist;
                double s2y2 = (b2 + b1) / 2 + (b2 - b1) * (r1 * r1 - r2 * r2) / b1b2_dist / 2 + 2 * (a2 - a1) * k0.Re / b1b2_dist;

                InterSectionPoint_pt[0, 0] = s1x1;
                InterSectionPoint_pt[0, 1] = s2y1;
                InterSectionPoint_pt[1, 0] = s1x2;
                InterSectionPoint_pt[1, 1] = s2y2;

            }

            // The checks come after the computation. Separate circles throw first, and nested
            // circles give an imaginary k0 and throw next. Touching circles give k0 = 0 and equal
            // rows, which raises the third exception.
            if (b1b2_dist > r1r2_dist) throw (new MatrixCsException("Two circles do not have intersection point(s)"));
            if (k0.Im != 0) throw (new MatrixCsException("Two circles do not have intersection point(s)"));
            else if (InterSectionPoint_pt[0, 0] == InterSectionPoint_pt[1, 0] && InterSectionPoint_pt[0, 1] == InterSectionPoint_pt[1, 1])
                throw (new MatrixCsException("Two circles have only 1 intersection point."));
            
            return InterSectionPoint_pt;
        }
       
        /// <summary>
        /// Radius of the circle through three points by the law of sines. Angle A is taken at p3,
        /// opposite side p1p2 of length aa, and R = aa / (2 sin A). Example: p1 (0,0,0), p2 (2,0,0)
        /// and p3 (0,2,0) give cos A = 8 / 11.31 = 0.707 and R = 2 / 1.414 = 1.414.
        /// </summary>
        public double Circle_R(double[] p1, double[] p2, double[] p3)
        {
            // a, b and c are squared side lengths, and aa, bb and cc are their roots.
            double a = Math.Pow(p1[0] - p2[0], 2) + Math.Pow(p1[1] - p2[1], 2) + Math.Pow(p1[2] - p2[2], 2);
            double b = Math.Pow(p3[0] - p1[0], 2) + Math.Pow(p3[1] - p1[1], 2) + Math.Pow(p3[2] - p1[2], 2);
            double c = Math.Pow(p2[0] - p3[0], 2) + Math.Pow(p2[1] - p3[1], 2) + Math.Pow(p2[2] - p3[2], 2);

            double aa = Math.Sqrt(a);
            double bb = Math.Sqrt(b);
            double cc = Math.Sqrt(c);

            double cosA = (b + c - a) / (2 * bb * cc);
            // cosA can leave [-1, 1] by rounding; sinA is then taken as 0 rather than NaN.
            double sinA = Math.Sqrt(Math.Max(0, 1 - Math.Pow(cosA, 2)));
            // When sin A is 0, as for collinear points with distinct p1 and p2, the double
            // division yields infinity rather than an exception.
            return aa / (2 * sinA);
        }
    }
}
