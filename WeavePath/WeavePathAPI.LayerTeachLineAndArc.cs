/*
 * Builds multi-layer weave paths by moving taught points off the original seam and passing them to
 * the zigzag generators. The straight case builds an orthonormal frame from three corners of a
 * taught quadrilateral. It turns the MLOffset side and height values into one world offset for all
 * four corners, then hands the shifted corners to GetZigzag_Line_Four_Points. The arc case fits a
 * circle through three taught points, gets a rotation frame per chord from GetRotationMatrix_Arc
 * and offsets each point in its own frame. It then samples the offset arc on both sides with
 * ArcOffset, taking positions alternately from the two sides and orientations from quaternion
 * slerp between the offset points. Points are six values: position in slots 0–2 and orientation
 * angles in slots 3–5.
 */
using System;

using System.Collections.Generic;

namespace WeavePath
{
    public partial class WeavePathAPI
    {

        /// <summary>
        /// Shifts the four corners of a taught straight weave by one shared vector and returns the
        /// zigzag built from the shifted corners. MLOffset needs at least four entries: 0 and 1 set
        /// the offset, and 2 and 3 are added to orientation slots 4 and 5 of the first and last
        /// corner only. Every p array needs at least six entries.
        /// </summary>
        public List<double[]> MultiLayer_Zigzag_Line_Teach(double[] p1, double[] p2, double[] p3, double[] p4, double[] MLOffset)
        {

            /*   p3------>p4
             *   ^        ^
             *   |        |
             *   |        |
             *   |        |
             *   |        |
             *   |        |
             *   p1------>p2
             * 
             */
            double LH_input = MLOffset[0];
            double RH_input = MLOffset[1];
            double Angle_R_input = MLOffset[2];
            double Angle_P_input = MLOffset[3];
            // The frame's origin is p1 (Point1). Its first axis runs from p1 toward p4 (Point2),
            // and its second axis comes from the direction p1→p2 (Point3).
            MatrixCS Point1 = new MatrixCS(3, 1);
            MatrixCS Point2 = new MatrixCS(3, 1);
            MatrixCS Point3 = new MatrixCS(3, 1);
            Point1.setElement(0, 0, p1[0]);
            Point1.setElement(1, 0, p1[1]);
            Point1.setElement(2, 0, p1[2]);

            Point2.setElement(0, 0, p4[0]);
            Point2.setElement(1, 0, p4[1]);
            Point2.setElement(2, 0, p4[2]);
            Point3.setElement(0, 0, p2[0]);
            Point3.setElement(1, 0, p2[1]);
            Point3.setElement(2, 0, p2[2]);

            MatrixCS vec1 = new MatrixCS(3, 1);
            MatrixCS vec2 = new MatrixCS(3, 1);
            MatrixCS vec3 = new MatrixCS(3, 1);
            //x_axis
            vec1 = Point2 - Point1;
            // If p4 equals p1, len1 is zero and 1.0 / len1 is infinite, so every frame axis built
            // from it becomes non-finite.
            double len1 = MatrixCS.Norm(vec1, 2);
            vec1 = 1.0 / len1 * vec1;

            //z_axis
            vec2 = (Point3 - Point1);
            // Gram–Schmidt step: distance is the length of p2−p1 along the unit vec1, and removing
            // that part leaves vec2 perpendicular to vec1. Example: vec1 = (0,1,0) and p2−p1 =
            // (3,2,0) give distance 2 and vec2 = (3,0,0), which normalises to (1,0,0).
            double distance = vec2 ^ vec1;
            vec2 = vec2 - distance * vec1;
            double len2 = MatrixCS.Norm(vec2, 2);
            vec2 = 1.0 / len2 * vec2;

            //y_axis
            vec3 = vec1 * vec2;
            // The third axis is the product of the first two, renormalised like the others, so the
            // three columns form the frame stored below.
            double len3 = MatrixCS.Norm(vec3, 2);
            vec3 = 1.0 / len3 * vec3;

            MatrixCS coordinate = new MatrixCS(3, 3);
            // Column 0 is the p1→p4 direction, column 1 is the in-plane perpendicular toward p2,
            // and column 2 is the product axis. n2 * v later maps a local column v to world
            // through these columns.
            MatrixCS.assignSUBMatrix(0, 0, vec1, coordinate);
            MatrixCS.assignSUBMatrix(0, 1, vec2, coordinate);
            MatrixCS.assignSUBMatrix(0, 2, vec3, coordinate);
            coordinate.IsRT = true;

            double[,] Vec1 = new double[1, 3];//用于排除Z方向上的坐标 进行矩阵变换
            double[,] Vec2 = new double[1, 3];//用于排除Z方向上的坐标 进行矩阵变换
            double[,] Vec3 = new double[1, 3];//用于排除Z方向上的坐标 进行矩阵变换
            double[,] Vec4 = new double[1, 3];//用于排除Z方向上的坐标 进行矩阵变换
            double[,] arrayRT = new double[3, 3];
            arrayRT = coordinate.getContent();
            for (int i = 0; i < 3; i++)
            {
                Vec1[0, i] = 0.0;
                Vec2[0, i] = p2[i] - p1[i];
                Vec3[0, i] = p3[i] - p1[i];
                Vec4[0, i] = p4[i] - p1[i];
            }

            Vec2 = MatMultiplication(Vec2, arrayRT);
            Vec3 = MatMultiplication(Vec3, arrayRT);
            Vec4 = MatMultiplication(Vec4, arrayRT);

            double[] a = new double[3];
            double[] b = new double[3];
            double[] c = new double[3];
            double[] p = new double[3];
            for (int i = 0; i < 2; i++) //对点进行投影变换（把考虑z值之后的数据变换回原坐标系）
            {
                a[i] = 0;
                b[i] = Vec2[0, i];
                c[i] = Vec3[0, i];
                p[i] = Vec4[0, i];
            }

            // Slots 0–2 stay at the array default of zero, so only p1's orientation feeds
            // ConvertTSFtoH. n3 below takes just its rotation block.
            double[] SlerpQ = new double[6];
            SlerpQ[3] = p1[3];
            SlerpQ[4] = p1[4];
            SlerpQ[5] = p1[5];

            MatrixCS n1 = MatrixCS.ConvertTSFtoH(SlerpQ);
            MatrixCS n2 = new MatrixCS(arrayRT);

            //  Y_axis  
            MatrixCS n3 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, n3, n1);
            // comput Rotation
            MatrixCS n4 = new MatrixCS(3, 1);
            MatrixCS n5 = new MatrixCS(3, 1);
            // n4 is the frame's first column (the p1→p4 direction) and n5 is the tool rotation's
            // second column. Both are unit vectors, so acos of their ^ product is the angle
            // between them.
            MatrixCS.extractSUBMatrix(0, 0, n4, n2);
            MatrixCS.extractSUBMatrix(0, 1, n5, n3);   //Slerp Y_axis
            double angle0 = System.Math.Acos(n4 ^ n5);

            //判断机器人Y轴与世界坐标的Z轴方向是否一致
            double[,] LH_vecRotaion = new double[3, 1];

            // 1.5708 is about π/2. When the tool's second axis points more than 90° away from
            // p1→p4, the component along the frame's second axis changes sign; the component along
            // the third axis does not.
            if (angle0 > 1.5708)
            {
                LH_vecRotaion[0, 0] = 0;
                // The (LH, RH) pair is turned 45° into the frame's second/third axis plane, and
                // its length stays √(LH²+RH²). Example: LH = 3 and RH = 1 give (−1.414, 2.828),
                // and √(2+8) = √10.
                LH_vecRotaion[1, 0] = -(LH_input / System.Math.Sqrt(2) - RH_input / System.Math.Sqrt(2));
                LH_vecRotaion[2, 0] = (LH_input / System.Math.Sqrt(2) + RH_input / System.Math.Sqrt(2));
            }
            else
            {
                LH_vecRotaion[0, 0] = 0;
                LH_vecRotaion[1, 0] = (LH_input / System.Math.Sqrt(2) - RH_input / System.Math.Sqrt(2));
                LH_vecRotaion[2, 0] = (LH_input / System.Math.Sqrt(2) + RH_input / System.Math.Sqrt(2));
            }

            MatrixCS LH_vec_R = new MatrixCS(LH_vecRotaion);

            // The world offset is (LH−RH)/√2 times column 1 plus (LH+RH)/√2 times column 2. Column
            // 0 gets nothing, so the offset never moves along p1→p4.
            MatrixCS LH_vec_matrix = n2 * LH_vec_R;

            double[,] LH_vec = LH_vec_matrix.getContent();

            //第一段
            double[] p1_lay = new double[6];
            double[] p2_lay = new double[6];
            double[] p3_lay = new double[6];
            double[] p4_slay = new double[6];

            // Every corner moves by the same vector, so the quadrilateral keeps its shape.
            // Orientation slots 3–5 are copied unchanged here.
            for (int i = 0; i < 3; i++)
            {
                p1_lay[i] = p1[i] + LH_vec[i, 0];
                p2_lay[i] = p2[i] + LH_vec[i, 0];
                p3_lay[i] = p3[i] + LH_vec[i, 0];
                p4_slay[i] = p4[i] + LH_vec[i, 0];

                p1_lay[i + 3] = p1[i + 3];
                p2_lay[i + 3] = p2[i + 3];
                p3_lay[i + 3] = p3[i + 3];
                p4_slay[i + 3] = p4[i + 3];
            }

            // Only the first and last corners get the R and P angle changes; p2_lay and p3_lay
            // keep their taught orientations.
            p1_lay[4] += Angle_R_input;
            p1_lay[5] += Angle_P_input;

            p4_slay[4] += Angle_R_input;
            p4_slay[5] += Angle_P_input;

            // The shifted corners go to GetZigzag_Line_Four_Points in the order p1, p2, p3, p4,
            // and its list is returned as is.
            return GetZigzag_Line_Four_Points(p1_lay, p2_lay, p3_lay, p4_slay);

        }


        /// <summary>
        /// Builds a zigzag along an arc through p1, p2 and p3, shifted by MLOffset. Collinear input
        /// returns an empty list. Otherwise the result lists alternating swing vertices and ends
        /// with the offset end point. amp is the full swing width and step the advance per zigzag.
        /// </summary>
        public List<double[]> MultiLayer_Zigzag_Arc(double[] p1, double[] p2, double[] p3, float amp, float step, double[] MLOffset)
        {
            float pitch = 0;
            // The pitch never falls below 1. Example: step 0.5 gives pitch 1, and step 3 gives
            // pitch 3.
            if (step< 1)
            {
                pitch = 1;
            }
            else
            {
                pitch = step;
            }

            List<double[]> zigzagList = new List<double[]>();

            // MLOffset needs five entries. Entries 0 and 1 weight the first and third axes of each
            // segment frame, 2 and 3 go to ML_Rotation_Offset_PathY, and 4 sets the extra rotation
            // n2.
            double LH_input = MLOffset[0];
            double RH_input = MLOffset[1];
            double Angle_R_input = MLOffset[2];
            double Angle_P_input = MLOffset[3];
            double Angle_Y_input = MLOffset[4];

            double length_p1_p2 = GetTwoPointDistance(p1, p2);
            double length_p2_p3 = GetTwoPointDistance(p2, p3);
            double length_p1_p3 = GetTwoPointDistance(p1, p3);

            // For collinear points the longest distance equals the sum of the other two, so twice
            // the maximum equals the perimeter. Example: points at 0, 1 and 3 on a line give 1, 2
            // and 3, and 2·3 = 6 = 1+2+3, so an empty list comes back before any circle is fitted.
            double max = Math.Max(length_p2_p3, Math.Max(length_p1_p2, length_p1_p3));

            //防止三点一线情况
            if (Math.Abs(max * 2.0 - (length_p1_p2 + length_p1_p3 + length_p2_p3)) < 0.0001)
            {
                return zigzagList;
            }

            double[] centreC = GetCircleCenter(p1, p2, p3);

            // get cos
            double angle_A = (Math.Pow(length_p1_p2, 2) + Math.Pow(length_p1_p3, 2) - Math.Pow(length_p2_p3, 2)) / (2 * length_p1_p2 * length_p1_p3);

            double angle_B = (Math.Pow(length_p1_p2, 2) + Math.Pow(length_p2_p3, 2) - Math.Pow(length_p1_p3, 2)) / (2 * length_p1_p2 * length_p2_p3);

            double angle_C = (Math.Pow(length_p1_p3, 2) + Math.Pow(length_p2_p3, 2) - Math.Pow(length_p1_p2, 2)) / (2 * length_p1_p3 * length_p2_p3);

            // Law of cosines: angle_A is the cosine at p1, angle_B at p2 and angle_C at p3, and
            // Acos turns each into radians. Example: a right angle at p1 gives cosine 0 and
            // arc_L_angle = π/2.
            double arc_L_angle = Math.Acos(angle_A);

            double arc_M_angle = Math.Acos(angle_B);

            double arc_R_angle = Math.Acos(angle_C);

            double[] Q_now = new double[6];
            Q_now[3] = p1[3];
            Q_now[4] = p1[4];
            Q_now[5] = p1[5];

            // Only p1's orientation fills Q_now. P1_P2 keeps its rotation block, and that block's
            // third column is the tool axis compared at part1.
            MatrixCS P1_Q = MatrixCS.ConvertTSFtoH(Q_now);

            // Y_axis
            MatrixCS P1_P2 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, P1_P2, P1_Q);

            MatrixCS HG_Matrix1 = new MatrixCS(3, 3);//第一段
            // The circle centre lies on p3's side of chord p1p2 only when the angle at p3 is
            // acute. Otherwise the third point passed is p1_3 = 2·centre − p3, the point opposite
            // p3 across the centre, with p3's orientation. Example: centre (0,0,0) and p3 (1,2,0)
            // give (−1,−2,0).
            if (arc_R_angle < Math.PI / 2.0)
            {
                HG_Matrix1 = GetRotationMatrix_Arc(centreC, p1, p2);
            }
            else
            {
                double[] p1_3 = new double[6];
                for (int i = 0; i < 3; i++)
                {
                    p1_3[i] = centreC[i] + (centreC[i] - p3[i]);
                    p1_3[i + 3] = p3[i + 3];
                }
                HG_Matrix1 = GetRotationMatrix_Arc(centreC, p1, p1_3);
            }

            // Only the second angle slot is set, so n2 is a rotation of Angle_Y_input about a single
            // axis, then applied in each segment frame.
            double[] np = new double[6];
            np[0] = 0;
            np[1] = 0;
            np[2] = 0;
            np[3] = 0;
            np[4] = Angle_Y_input;
            np[5] = 0;

            MatrixCS n1 = MatrixCS.ConvertTSFtoH(np);
            MatrixCS n2 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, n2, n1);
            MatrixCS n3 = HG_Matrix1 * n2;


            //判断机器人Y轴与世界坐标的Z轴方向是否一致
            double[,] LH_vecRotaion1 = new double[3, 1];

            MatrixCS part1_vec1 = new MatrixCS(3, 1);
            MatrixCS part1_vec2 = new MatrixCS(3, 1);
            MatrixCS part1_vec3 = new MatrixCS(3, 1);
            // part1_vec1 is the segment frame's first column and part1_vec3 is the tool's third
            // axis at p1. part1_angle1, the angle between those two, is what sets flage_up_down.
            MatrixCS.extractSUBMatrix(0, 0, part1_vec1, HG_Matrix1);
            MatrixCS.extractSUBMatrix(0, 2, part1_vec2, HG_Matrix1);
            MatrixCS.extractSUBMatrix(0, 2, part1_vec3, P1_P2);

            double part1_angle0 = Math.Acos(part1_vec2 ^ part1_vec3);
            double part1_angle1 = Math.Acos(part1_vec1 ^ part1_vec3);

            MatrixCS part1_testX = new MatrixCS(3, 1);

            part1_testX = part1_vec3 - (part1_vec3 ^ part1_vec2) * part1_vec2;

            part1_testX = MatrixCS.normlize_vector(part1_testX);

            LH_vecRotaion1[0, 0] = LH_input;
            LH_vecRotaion1[1, 0] = 0;
            LH_vecRotaion1[2, 0] = RH_input;

            bool flage_up_down = false;

            // The flag is true when that angle is under 90°. Flags of neighbouring segments are
            // compared later to decide whether the orientations are slerped again.
            if (part1_angle1 < Math.PI / 2.0)
            {
                flage_up_down = true;
            }

            MatrixCS LH_vec_R1 = new MatrixCS(LH_vecRotaion1);

            // The offset is LH times the first column of n3 plus RH times its third column, where
            // n3 is the segment frame turned by the Angle_Y rotation n2.
            MatrixCS LH_vec_matrix1 = n3 * LH_vec_R1;

            double[,] LH_vec1 = LH_vec_matrix1.getContent();

            // p1_lay supplies only the orientation. The position of the offset arc's start,
            // p2_lay, is p1 plus this segment's offset.
            double[] p1_lay = ML_Rotation_Offset_PathY(p1, Angle_R_input, Angle_P_input, HG_Matrix1);

            double[] p2_lay = new double[6];

            p2_lay[0] = p1[0] + LH_vec1[0, 0];
            p2_lay[1] = p1[1] + LH_vec1[1, 0];
            p2_lay[2] = p1[2] + LH_vec1[2, 0];
            p2_lay[3] = p1_lay[3];
            p2_lay[4] = p1_lay[4];
            p2_lay[5] = p1_lay[5];


            double[] Q_p2 = new double[6];
            Q_p2[3] = p2[3];
            Q_p2[4] = p2[4];
            Q_p2[5] = p2[5];
            MatrixCS p2_Q = MatrixCS.ConvertTSFtoH(Q_p2);
            MatrixCS p2_X = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, p2_X, p2_Q);
            MatrixCS HG_Matrix2 = new MatrixCS(3, 3);

            // The second segment runs p2→p3. Its acute test uses the angle at p1, the angle
            // opposite chord p2p3, and the fallback point is p1 reflected through the centre.
            if (arc_L_angle < Math.PI / 2.0)
            {
                HG_Matrix2 = GetRotationMatrix_Arc(centreC, p2, p3);
            }
            else
            {
                double[] p2_1 = new double[6];
                for (int i = 0; i < 3; i++)
                {
                    p2_1[i] = centreC[i] + (centreC[i] - p1[i]);
                    p2_1[i + 3] = p1[i + 3];
                }
                HG_Matrix2 = GetRotationMatrix_Arc(centreC, p2, p2_1);
            }
            MatrixCS n4 = HG_Matrix2 * n2;


            double[,] LH_vecRotaion2 = new double[3, 1];

            MatrixCS part2_vec1 = new MatrixCS(3, 1);
            MatrixCS part2_vec2 = new MatrixCS(3, 1);
            MatrixCS part2_vec3 = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 0, part2_vec1, HG_Matrix2);
            MatrixCS.extractSUBMatrix(0, 2, part2_vec2, HG_Matrix2);
            MatrixCS.extractSUBMatrix(0, 2, part2_vec3, p2_X);

            double part2_angle0 = Math.Acos(part2_vec2 ^ part2_vec3);
            double part2_angle1 = Math.Acos(part2_vec1 ^ part2_vec3);

            bool flage_up_down2 = false;
            LH_vecRotaion2[0, 0] = LH_input;
            LH_vecRotaion2[1, 0] = 0;
            LH_vecRotaion2[2, 0] = RH_input;

            if (part2_angle1 < Math.PI / 2.0)
            {
                flage_up_down2 = true;
            }
            MatrixCS LH_vec_R2 = new MatrixCS(LH_vecRotaion2);

            MatrixCS LH_vec_matrix2 = n4 * LH_vec_R2;

            double[,] LH_vec2 = LH_vec_matrix2.getContent();

            double[] p2_slay = ML_Rotation_Offset_PathY(p2, Angle_R_input, Angle_P_input, HG_Matrix2);

            double[] p3_lay = new double[6];

            // p3_lay, the middle of the offset arc, is p2 moved by the second segment's offset.
            // Each segment has its own frame, so the three points can be moved in different
            // directions.
            p3_lay[0] = p2[0] + LH_vec2[0, 0];
            p3_lay[1] = p2[1] + LH_vec2[1, 0];
            p3_lay[2] = p2[2] + LH_vec2[2, 0];
            p3_lay[3] = p2_slay[3];
            p3_lay[4] = p2_slay[4];
            p3_lay[5] = p2_slay[5];

            double[] Q_p3 = new double[6];
            Q_p3[3] = p3[3];
            Q_p3[4] = p3[4];
            Q_p3[5] = p3[5];
            MatrixCS p3_Q = MatrixCS.ConvertTSFtoH(Q_p3);
            MatrixCS p3_X = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, p3_X, p3_Q);
            MatrixCS HG_Matrix3 = new MatrixCS(3, 3);

            //3-1

            if (arc_M_angle < Math.PI / 2.0)
            {
                // The third segment closes from p3 back to p1. It is tested by the angle at p2,
                // and the fallback is p2 reflected through the centre.
                HG_Matrix3 = GetRotationMatrix_Arc(centreC, p3, p1);
            }
            else
            {
                double[] p3_1 = new double[6];
                for (int i = 0; i < 3; i++)
                {
                    p3_1[i] = centreC[i] + (centreC[i] - p2[i]);
                    p3_1[i + 3] = p2[i + 3];
                }
                HG_Matrix3 = GetRotationMatrix_Arc(centreC, p3, p3_1);
            }

            MatrixCS n5 = HG_Matrix3 * n2;

            double[,] LH_vecRotaion3 = new double[3, 1];

            MatrixCS part3_vec1 = new MatrixCS(3, 1);
            MatrixCS part3_vec2 = new MatrixCS(3, 1);
            MatrixCS part3_vec3 = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 0, part3_vec1, HG_Matrix3);
            MatrixCS.extractSUBMatrix(0, 2, part3_vec2, HG_Matrix3);
            MatrixCS.extractSUBMatrix(0, 2, part3_vec3, p3_X);

            double part3_angle0 = Math.Acos(part3_vec2 ^ part3_vec3);
            double part3_angle1 = Math.Acos(part3_vec1 ^ part3_vec3);

            bool flage_up_down3 = false;
            LH_vecRotaion3[0, 0] = LH_input;
            LH_vecRotaion3[1, 0] = 0;
            LH_vecRotaion3[2, 0] = RH_input;

            if (part3_angle1 < Math.PI / 2.0)
            {
                flage_up_down3 = true;
            }

            MatrixCS LH_vec_R3 = new MatrixCS(LH_vecRotaion3);

            MatrixCS LH_vec_matrix3 = n5 * LH_vec_R3;

            double[,] LH_vec3 = LH_vec_matrix3.getContent();

            double[] p3_slay = ML_Rotation_Offset_PathY(p3, Angle_R_input, Angle_P_input, HG_Matrix3);

            double[] p4_lay = new double[6];

            // p4_lay, the end of the offset arc, is p3 moved by the third segment's offset, with
            // the orientation from its own ML_Rotation_Offset_PathY call.
            p4_lay[0] = p3[0] + LH_vec3[0, 0];
            p4_lay[1] = p3[1] + LH_vec3[1, 0];
            p4_lay[2] = p3[2] + LH_vec3[2, 0];
            p4_lay[3] = p3_slay[3];
            p4_lay[4] = p3_slay[4];
            p4_lay[5] = p3_slay[5];

            // Half the amplitude: each side swings amp/2 from the
            // centre line. For example amp=4 gives ±2.
            double halfAmp = amp / 2;

            // A new circle is fitted through the offset points. swingLength_A is its radius, B the
            // chord from start to end, C the chord from start to middle, and D the chord from
            // middle to end.
            double[] swingCircleCenter = GetCircleCenter(p2_lay, p3_lay, p4_lay);

            double swingLength_A = GetTwoPointDistance(swingCircleCenter, p2_lay);
            double swingLength_B = GetTwoPointDistance(p2_lay, p4_lay);
            double swingLength_C = GetTwoPointDistance(p2_lay, p3_lay);
            double swingLength_D = GetTwoPointDistance(p3_lay, p4_lay);

            // Law of cosines again: angle_P is at p2_lay, angle_Q at p3_lay and angle_R at p4_lay.
            double angle_P = Math.Acos((Math.Pow(swingLength_C, 2) + Math.Pow(swingLength_B, 2) - Math.Pow(swingLength_D, 2)) / (2 * swingLength_C * swingLength_B));

            double angle_Q = Math.Acos((Math.Pow(swingLength_C, 2) + Math.Pow(swingLength_D, 2) - Math.Pow(swingLength_B, 2)) / (2 * swingLength_C * swingLength_D));

            double angle_R = Math.Acos((Math.Pow(swingLength_B, 2) + Math.Pow(swingLength_D, 2) - Math.Pow(swingLength_C, 2)) / (2 * swingLength_B * swingLength_D));

            // The inscribed angle Q at the middle point spans 2Q of central angle on the far arc,
            // so the arc through the middle spans 2π − 2Q. Example: a middle point on a semicircle
            // has Q = π/2, which gives alpha = π.
            double swingAngle_alpha = (Math.PI - angle_Q) * 2;
            double swingAngle_beta = angle_R * 2;
            double swingAngle_gamma = angle_P * 2;

            // RotationRatio is the central angle, in radians, for one pitch of arc length.
            // Example: radius 50 and pitch 5 give 0.1 rad.
            double RotationRatio = pitch / swingLength_A;

            MatrixCS temp_vec_LA = new MatrixCS(3, 1);
            double[] lift_pointA = new double[3];

            // temp_vec_LA is the unit radius direction to the start point. lift_pointA keeps the
            // unnormalised radius for vecCross.
            for (int i = 0; i < 3; i++)
            {
                temp_vec_LA.setElement(i, 0, p2_lay[i] - swingCircleCenter[i]);
                lift_pointA[i] = p2_lay[i] - swingCircleCenter[i];
            }

            temp_vec_LA = MatrixCS.normlize_vector(temp_vec_LA);



            MatrixCS temp_vec_LO = new MatrixCS(3, 1);
            double[] lift_point0 = new double[3];

            for (int i = 0; i < 3; i++)
            {
                temp_vec_LO.setElement(i, 0, p4_lay[i] - swingCircleCenter[i]);
                lift_point0[i] = p4_lay[i] - swingCircleCenter[i];
            }
            temp_vec_LO = MatrixCS.normlize_vector(temp_vec_LO);

            // Only element 2 is set to 1, and the vector serves as the vertical reference for
            // test_DHZ.
            MatrixCS temp_vec_HZ = new MatrixCS(3, 1);
            temp_vec_HZ.setElement(2, 0, 1);


            MatrixCS temp_vec_LAO = new MatrixCS(3, 1);
            double[] temp_vec_LAO_buffer = new double[3];

            // vecCross of the radius vectors to the start and end points, normalised, is used as
            // the arc plane's normal in test_DLAO.
            temp_vec_LAO_buffer = vecCross(lift_pointA, lift_point0);
            temp_vec_LAO.setElement(0, 0, temp_vec_LAO_buffer[0]);
            temp_vec_LAO.setElement(1, 0, temp_vec_LAO_buffer[1]);
            temp_vec_LAO.setElement(2, 0, temp_vec_LAO_buffer[2]);

            temp_vec_LAO = MatrixCS.normlize_vector(temp_vec_LAO);

            double[] Q_p1 = new double[6];
            Q_p1[3] = p1[3];
            Q_p1[4] = p1[4];
            Q_p1[5] = p1[5];
            MatrixCS p1_Q_P = MatrixCS.ConvertTSFtoH(Q_p1);

            MatrixCS temp_vec_p1 = new MatrixCS(3, 1);

            // The third column of p1's rotation is the tool axis that the three angle tests
            // compare against.
            MatrixCS.extractSUBMatrix(0, 2, temp_vec_p1, p1_Q_P);

            // Each test is acos of a product of unit vectors, in degrees from 0 to 180. They
            // measure the tool axis against the outward start radius, the vertical and the arc
            // normal.
            double test_DLA = MatrixCS.ToDegrees(Math.Acos(temp_vec_LA ^ temp_vec_p1));
            double test_DHZ = MatrixCS.ToDegrees(Math.Acos(temp_vec_HZ ^ temp_vec_p1));
            double test_DLAO = MatrixCS.ToDegrees(Math.Acos(temp_vec_LAO ^ temp_vec_p1));
            double test_DArc = GetArc_and_Tool_angle(p1, p2, p3);
            // The ratio works out to pitch divided by arc length (radius·alpha). Example: radius
            // 50, alpha π and pitch 5 give 5/157 ≈ 0.0318.
            double direction_proportion = Math.Abs(RotationRatio / swingAngle_alpha);

            // up_down1 becomes 1 when the tool axis is more than 90° from vertical. up_down2
            // becomes 1 when it is more than 90° from the outward radius. Their product sets the
            // sign of Y1.
            int up_down1 = -1, up_down2 = -1;
            if (Math.Abs(test_DHZ) > 90)
            {
                up_down1 = 1;
            }

            if (Math.Abs(test_DLA) > 90)
            {
                up_down2 = 1;
            }

            // The swing vector of length amp/2 is split between the local Y and Z axes by the
            // tool's tilt against the arc-plane normal, so Y² + Z² = halfAmp². The sign follows
            // whether the tool points up and outward.
            double Y1 = -1 * up_down1 * up_down2 * halfAmp * Math.Sin(MatrixCS.ToRadians(test_DLAO));
            // Example: amp 4 gives halfAmp 2, and test_DLAO = 30° gives |Y1| = 1 and Z1 = √3 ≈
            // 1.732. With up_down1 = 1 and up_down2 = −1, Y1 = +1 and Y2 = −1, so (Z1,Y1) and
            // (Z2,Y2) are the two opposite ends of one swing.
            double Y2 = -1 * Y1;
            // Y1 is at most halfAmp in magnitude, so the root argument is never negative apart from
            // rounding.
            double Z1 = Math.Sqrt(Math.Pow(halfAmp, 2) - Math.Pow(Y1, 2));
            double Z2 = -1 * Z1;

            double[] Q_p2_1 = new double[6];
            Q_p2_1[3] = p2[3];
            Q_p2_1[4] = p2[4];
            Q_p2_1[5] = p2[5];
            MatrixCS p2_Q_P = MatrixCS.ConvertTSFtoH(Q_p2_1);

            MatrixCS temp_vec_p2 = new MatrixCS(3, 1);

            MatrixCS.extractSUBMatrix(0, 2, temp_vec_p2, p2_Q_P);

            // The same split is repeated with p2's tool axis for the L3/L4 side pair. The signs
            // up_down1 and up_down2 still come from p1.
            double test_DLAO_1 = MatrixCS.ToDegrees(Math.Acos(temp_vec_LAO ^ temp_vec_p2));
            double Y1_1 = -1 * up_down1 * up_down2 * halfAmp * Math.Sin(MatrixCS.ToRadians(test_DLAO_1));
            double Y2_1 = -1.0 * Y1_1;
            double Z1_1 = Math.Sqrt(Math.Pow(halfAmp, 2) - Math.Pow(Y1_1, 2));
            double Z2_1 = -1.0 * Z1_1;


            // The flag is true when GetArc_and_Tool_angle is within 15° of 90° either way
            // (75–105). It is passed to all four ArcOffset calls.
            bool Arch_and_Tool_Y_Axle = false;

            if (Math.Abs(test_DArc) >= 75 && Math.Abs(test_DArc) <= 105)
            {
                Arch_and_Tool_Y_Axle = true;
            }
            else
            {
                Arch_and_Tool_Y_Axle = false;
            }

            // Each table has six rows and one column per sample along the offset arc, so Length/6
            // is the sample count. L1 and L3 use a non-negative Z and L2 and L4 the negated one,
            // which puts them on opposite sides.
            double[,] L1 = ArcOffset(p2_lay, p3_lay, p4_lay, Z1, Y1, Arch_and_Tool_Y_Axle);//1
            double[,] L2 = ArcOffset(p2_lay, p3_lay, p4_lay, Z2, Y2, Arch_and_Tool_Y_Axle);//-1
            double[,] L3 = ArcOffset(p2_lay, p3_lay, p4_lay, Z1_1, Y1_1, Arch_and_Tool_Y_Axle);//1
            double[,] L4 = ArcOffset(p2_lay, p3_lay, p4_lay, Z2_1, Y2_1, Arch_and_Tool_Y_Axle);//-1


            // Quaternions of the start, middle and end orientations are the endpoints of the two
            // slerp legs: start→middle, then middle→end.
            Quaternion slep1 = new Quaternion(p2_lay[3], p2_lay[4], p2_lay[5]);
            Quaternion slep2 = new Quaternion(p3_lay[3], p3_lay[4], p3_lay[5]);
            Quaternion slep4 = new Quaternion(p4_lay[3], p4_lay[4], p4_lay[5]);

            Quaternion slepR = new Quaternion();

            // Row j holds orientation component j, and each column belongs to one output vertex.
            // The width of L1.Length (six times the sample count) is more than the vertex count.
            MatrixCS slepP = new MatrixCS(3, L1.Length);

            // ratio2 is the share of vertices given to the start→middle leg, and ratio3 is the
            // rest.
            double ratio1 = GetCircleRatio(p2_lay, p3_lay, p4_lay);

            double ratio2 = ratio1;
            double ratio3 = 1 - ratio1;

            // LineCount is the number of samples per pitch. The integer division happens before
            // the cast. Example: 1000 samples and proportion 0.0318 give 31, and a result of 0 is
            // raised to 1.
            int LineCount = (int)Math.Floor((double)(L1.Length / 6) * direction_proportion);

            if (LineCount == 0) LineCount = 1;

            // 2N/LineCount (integer division) is the vertex count, since each stride adds two
            // vertices. Example: N = 1000, LineCount 31 and ratio 0.5 give 2000/31 = 64, so
            // l_int_1 = 33 and l_int_2 = 30.
            int l_int_1 = (int)Math.Ceiling((double)(L1.Length / 3 / LineCount) * ratio2) + 1;
            int l_int_2 = (int)Math.Ceiling((double)(L1.Length / 3 / LineCount) * ratio3) - 2;

            int secondLegStep = 1;

            bool tempPoint_up = false;
            bool tempPoint_down = false;


            // First leg: t = i/l_int_1 for i up to l_int_1, reaching 1 at i = l_int_1. Second leg:
            // t = k/(l_int_2−1) with k counting from 1. Example: l_int_1 = 33 and l_int_2 = 30 run
            // i up to 62 and k up to 29, so t ends at 29/29 = 1.
            for (int i = 0; i < l_int_1 + l_int_2; i++) // L1和 L2
            {

                if (i <= l_int_1) //L1
                {
                    slepR = SlerpInterp(ref slep1, ref slep2, (double)i / (double)l_int_1, (1.0 / (double)l_int_1), false);
                }
                else if (i > l_int_1)
                {
                    slepR = SlerpInterp(ref slep2, ref slep4, (double)secondLegStep / (double)(l_int_2 - 1), (1.0 / (double)(l_int_2 - 1)), false);

                    secondLegStep += 1;
                }

                for (int j = 0; j < 3; j++)
                {
                    slepP.setElement(j, i, slepR.toEulerVec().getElement(j, 0));
                }

            }

            // The column right after the slerped ones holds p3's own orientation, not p4_lay's.
            for (int j = 0; j < 3; j++)
            {
                slepP.setElement(j, l_int_1 + l_int_2, p3[j + 3]);
            }

            // L_RL column L_1 holds the position of the vertex at index L_1 in zigzagList, and
            // slepP column L_1 holds its orientation.
            MatrixCS L_RL = new MatrixCS(6, (L1.Length + L2.Length) / LineCount * 2);

            int L_1 = 0;

            // i moves through the samples by LineCount. Each pass takes one side at i +
            // LineCount/2 and the other side at i + LineCount, so the path crosses the seam twice
            // per pitch. Example: LineCount 31 uses samples i+15 and i+31.
            for (int i = 0; i < L1.Length / 6; i += LineCount)
            {
                // While the vertex index is at most l_int_1, the L1/L2 pair (amplitude from p1's
                // tool axis) is used. After that, the L3/L4 pair is used.
                if (L_1 <= l_int_1)
                {
                    for (int j = 0; j < 6; j++)
                    {
                        L_RL.setElement(j, L_1, L1[j, i + LineCount / 2]);

                        // Only rows 0–2 (position) go into each vertex. Slots 3–5 come from slepP
                        // at the same vertex index.
                        if (j == 5)
                        {
                            double[] zigzagBuffer1 = new double[6];
                            for (int jj = 0; jj < 3; jj++)
                            {
                                zigzagBuffer1[jj] = L_RL.getElement(jj, L_1);
                                zigzagBuffer1[jj + 3] = slepP.getElement(jj, L_1);
                            }
                            zigzagList.Add(zigzagBuffer1);
                        }
                    }

                    L_1++;

                    for (int j = 0; j < 6; j++)
                    {
                        L_RL.setElement(j, L_1, L2[j, i + LineCount]);

                        if (j == 5)
                        {
                            double[] zigzagBuffer1 = new double[6];
                            for (int jj = 0; jj < 3; jj++)
                            {
                                zigzagBuffer1[jj] = L_RL.getElement(jj, L_1);
                                zigzagBuffer1[jj + 3] = slepP.getElement(jj, L_1);
                            }
                            zigzagList.Add(zigzagBuffer1);
                        }
                    }

                    //flage_up
                    if (Check_Pose_Arc2(zigzagList[L_1 - 1], swingCircleCenter, flage_up_down2))
                    {
                        // zigzagList[L_1 − 1] is the L1-side vertex just added. tempPoint_up
                        // becomes true only when Check_Pose_Arc2 accepts that vertex and segments
                        // 1 and 2 have the same flag, and once set it stays true.
                        if (!tempPoint_up && flage_up_down == flage_up_down2)
                        {
                            tempPoint_up = true;
                        }
                    }

                    

                    L_1++;
                }
                else if (L_1 > l_int_1)
                {
                    // Near the end, a mid-stride sample beyond the table is replaced by the last
                    // sample, and the loop breaks after that vertex. The L4 step below likewise
                    // clamps to the last sample but does not stop the loop.
                    if (i < L1.Length / 6 - LineCount / 2)
                    {
                        for (int j = 0; j < 6; j++)
                        {
                            L_RL.setElement(j, L_1, L3[j, i + LineCount / 2]);

                            if (j == 5)
                            {
                                double[] zigzagBuffer1 = new double[6];
                                for (int jj = 0; jj < 3; jj++)
                                {
                                    zigzagBuffer1[jj] = L_RL.getElement(jj, L_1);
                                    zigzagBuffer1[jj + 3] = slepP.getElement(jj, L_1);
                                }
                                zigzagList.Add(zigzagBuffer1);
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < 6; j++)
                        {
                            L_RL.setElement(j, L_1, L3[j, L1.Length / 6 - 1]);

                            if (j == 5)
                            {
                                double[] zigzagBuffer1 = new double[6];
                                for (int jj = 0; jj < 3; jj++)
                                {
                                    zigzagBuffer1[jj] = L_RL.getElement(jj, L_1);
                                    zigzagBuffer1[jj + 3] = slepP.getElement(jj, L_1);
                                }
                                zigzagList.Add(zigzagBuffer1);
                            }
                        }

                        break;
                    }
                    L_1++;
                    if (i < (L1.Length / 6 - LineCount))
                    {
                        for (int j = 0; j < 6; j++)
                        {
                            L_RL.setElement(j, L_1, L4[j, i + LineCount]);

                            if (j == 5)
                            {
                                double[] zigzagBuffer1 = new double[6];
                                for (int jj = 0; jj < 3; jj++)
                                {
                                    zigzagBuffer1[jj] = L_RL.getElement(jj, L_1);
                                    zigzagBuffer1[jj + 3] = slepP.getElement(jj, L_1);
                                }
                                zigzagList.Add(zigzagBuffer1);
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < 6; j++)
                        {
                            L_RL.setElement(j, L_1, L4[j, L1.Length / 6 - 1]);

                            if (j == 5)
                            {
                                double[] zigzagBuffer1 = new double[6];
                                for (int jj = 0; jj < 3; jj++)
                                {
                                    zigzagBuffer1[jj] = L_RL.getElement(jj, L_1);
                                    zigzagBuffer1[jj + 3] = slepP.getElement(jj, L_1);
                                }
                                zigzagList.Add(zigzagBuffer1);
                            }
                        }
                    }


                    //flage_up

                    if (Check_Pose_Arc2(zigzagList[L_1 - 1], swingCircleCenter, flage_up_down2))
                    {

                        // Here the L3-side vertex is checked, and tempPoint_down needs segments 2
                        // and 3 to share a flag.
                        if (!tempPoint_down && flage_up_down2 == flage_up_down3)
                        {
                            tempPoint_down = true;
                        }
                    }


                    L_1++;
                }

            }

            // If either flag is set, the orientations are slerped again with the flags passed to
            // SlerpInterp, tempPoint_up for the first leg and tempPoint_down for the second. The
            // second leg now divides by l_int_2, so its last t is (l_int_2−1)/l_int_2, e.g. 29/30.
            if (tempPoint_up | tempPoint_down)
            {
                double[] zigzagBuffer1 = new double[6];

                secondLegStep = 1;
                for (int i = 0; i < l_int_1 + l_int_2; i++) // L1和 L2
                {

                    if (i <= l_int_1) //L1
                    {
                        slepR = SlerpInterp(ref slep1, ref slep2, (double)i / (double)l_int_1, (1.0 / (double)l_int_1), tempPoint_up);
                    }
                    else if (i > l_int_1)
                    {
                        slepR = SlerpInterp(ref slep2, ref slep4, (double)secondLegStep / (double)(l_int_2), (1.0 / (double)(l_int_2)), tempPoint_down);

                        secondLegStep++;
                    }

                    for (int j = 0; j < 3; j++)
                    {
                        slepP.setElement(j, i, slepR.toEulerVec().getElement(j, 0));
                    }

                }

                for (int j = 0; j < 3; j++)
                {
                    slepP.setElement(j, l_int_1 + l_int_2, p3[j + 3]);
                }

                // Slots 3–5 of every vertex already in the list are overwritten from slepP at the
                // same index, and positions are left as they are.
                for (int num = 0; num < zigzagList.Count; num++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        zigzagList[num].SetValue(slepP.getElement(j, num), j + 3);
                    }
                }

            }

            // The offset arc's end point is appended last, so any non-collinear call ends at
            // p4_lay with its segment-3 orientation.
            zigzagList.Add(p4_lay);

            return zigzagList;

        }





    }
}
