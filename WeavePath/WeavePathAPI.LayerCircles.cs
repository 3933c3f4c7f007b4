/*
 * Builds zigzag weave paths along a circular arc through three poses, for a layer shifted by fixed
 * offsets. Both methods reject collinear input and find the center of the circle through the three
 * positions. For each input pose, they build an arc frame from that center and compose it with a
 * fixed rotation made from MLOffset[4]. They then move the point by the rotated (MLOffset[0], 0,
 * MLOffset[1]) offset and take its orientation from ML_Rotation_Offset_PathY. A second circle
 * through the three shifted poses is sampled at a fixed arc step, each sample is pushed half the
 * amplitude to alternating sides, and orientations are slerped from the first shifted pose to the
 * second and then to the third. The two methods differ only in which arc-frame helper they call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace WeavePath
{
    public partial class WeavePathAPI
    {
        /// <summary>
        /// Builds a weave path along the circular arc from p1 through p2 to p3. Poses are [x, y, z,
        /// r1, r2, r3]. MLOffset must hold at least five values: two position offsets, two angle
        /// increments and a rotation about the second axis. It returns an empty list when the
        /// three points are collinear. Otherwise it returns num_step weave points followed by the
        /// shifted p3.
        /// </summary>
        public List<double[]> MultiLayer_Zigzag_Circle(double[] p1, double[] p2, double[] p3, float amp, float step, double[] MLOffset)
        {

            // Steps under one are raised to one. Without this, a zero or negative step would make
            // seta zero or negative, and angle/seta would become infinite or negative.
            float step1 = 0;
            if (step < 1)
                step1 = 1;
            else
                step1 = step;
            // Only indices 0 to 4 of MLOffset are read, so a shorter array throws
            // IndexOutOfRangeException here and any extra values are ignored.
            double LH_input = MLOffset[0];
            double RH_input = MLOffset[1];
            double Angle_R_input = MLOffset[2];
            double Angle_P_input = MLOffset[3];
            double Angle_Y_input = MLOffset[4];

            List<double[]> MLcoord = new List<double[]>();

            double l1 = this.GetTwoPointDistance(p1, p2);
            double l2 = this.GetTwoPointDistance(p2, p3);
            double l3 = this.GetTwoPointDistance(p1, p3);

            double max = Math.Max(l2, Math.Max(l1, l3));
            // The triangle inequality becomes an equality when the longest side equals the sum of
            // the other two, that is when 2*max equals the perimeter. Example: p1 at 0, p2 at 1
            // and p3 at 3 on one line give sides 1, 2 and 3, so 6 - 6 = 0 and the empty list is
            // returned. Coincident points fall in the same case, since a zero side leaves the
            // other two equal.
            if (Math.Abs(max * 2 - (l1 + l3 + l2)) < 0.0001)
                return MLcoord;

            // c is the center of the circle through the three input positions and anchors every
            // arc frame built below.
            double[] c = GetCircleCenter(p1, p2, p3);

            // The law of cosines gives the interior angle at each vertex: angle_p1 at p1 is
            // opposite l2, angle_p2 at p2 is opposite l3, and angle_p3 at p3 is opposite l1. Each
            // of these angles decides below how the frame of another point is built.
            double angle_p1 = Math.Acos((Math.Pow(l1, 2) + Math.Pow(l3, 2) - Math.Pow(l2, 2)) / (2 * l1 * l3));
            double angle_p2 = Math.Acos((Math.Pow(l1, 2) + Math.Pow(l2, 2) - Math.Pow(l3, 2)) / (2 * l1 * l2));
            double angle_p3 = Math.Acos((Math.Pow(l3, 2) + Math.Pow(l2, 2) - Math.Pow(l1, 2)) / (2 * l3 * l2));
        // The translation is zeroed, so the 3x3 block extracted next is p1's rotation alone.
        double[] p1_matrix_array = { 0, 0, 0, p1[3], p1[4], p1[5] };
            MatrixCS origin_matrix = MatrixCS.ConvertTSFtoH(p1_matrix_array);
            MatrixCS origin_matrix_submatrix = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, origin_matrix_submatrix, origin_matrix);
            MatrixCS Ry = new MatrixCS(3, 3);
            // When the angle at p3 is acute, the frame at p1 is built toward p2. Otherwise p2 is
            // replaced by 2c - p3, the point diametrically opposite p3, which carries p3's
            // orientation.
            if (angle_p3 < Math.PI / 2.0)
            {

                Ry = GetRotationMatrix_Arc(c, p1, p2);
            }
            else
            {
                double[] otherpoint = new double[6];
            for (int i = 0; i < 3; i++)
                {
                    // Example: c = (0,0,0) and p3 = (5,0,0) give otherpoint (-5,0,0). It is still
                    // on the circle, because its distance from c equals that of p3.
                    otherpoint[i] = c[i] + (c[i] - p3[i]);
                    otherpoint[i + 3] = p3[i + 3];
                }
                Ry = GetRotationMatrix_Arc(c, p1, otherpoint);
            }

            // Only the fifth slot is set, so Rz is a pure rotation by Angle_Y_input about the second
            // rotation axis. Its 3x3 block is composed with each arc frame.
            double[] Rz_array = { 0, 0, 0, 0, Angle_Y_input, 0 };
            MatrixCS Rz_matrix = MatrixCS.ConvertTSFtoH(Rz_array);
            MatrixCS Rz = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, Rz, Rz_matrix);

            // In R = Ry * Rz, Rz acts first, in the arc frame's own axes. The offset below
            // therefore turns with the arc at p1.
            MatrixCS R = Ry * Rz;

            double[,] p1_vector_array1 = { { 0 }, { 0 }, { 0 } };
            double[,] p1_vector_array2 = { { 0 }, { 0 }, { 0 } };
            MatrixCS current_direction = new MatrixCS(3, 1);
            MatrixCS z_axis = new MatrixCS(3, 1);
            MatrixCS origin_vertical = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 0, current_direction, Ry);
            MatrixCS.extractSUBMatrix(0, 2, z_axis, Ry);
            MatrixCS.extractSUBMatrix(0, 2, origin_vertical, origin_matrix_submatrix);
            double angle_vertical1 = Math.Acos(z_axis ^ origin_vertical);
            double angle_vertical2 = Math.Acos(current_direction ^ origin_vertical);
            MatrixCS vertical_direction = new MatrixCS(3, 1);

            vertical_direction = origin_vertical - (origin_vertical ^ z_axis) * z_axis;
            vertical_direction = MatrixCS.normlize_vector(vertical_direction);

            // The local offset vector is (LH_input, 0, RH_input) in the rotated arc
            // frame. The middle component is zero, so the shift has no part along the frame's
            // second axis.
            p1_vector_array1[0, 0] = LH_input;
            p1_vector_array1[1, 0] = 0;
            p1_vector_array1[2, 0] = RH_input;
            bool sign = false;
            if (angle_vertical2 < Math.PI / 2.0)
            {
            sign = true;
            }
            MatrixCS sqrt_vector_matrix1 = new MatrixCS(p1_vector_array1);
            // The rotated offset is added to p1's position. Example: with R the identity, LH_input
            // = 2 and RH_input = 3, P1_Oscillation lies at p1 + (2, 0, 3).
            MatrixCS M_P1_Oscillation_matrix = R * sqrt_vector_matrix1;
            p1_vector_array1 = M_P1_Oscillation_matrix.getContent();
            // The orientation of the shifted pose comes from ML_Rotation_Offset_PathY, given the
            // two angle increments and Ry without Rz. Only elements 3 to 5 of its result are used.
            double[] M_P1_Offset_PathY = ML_Rotation_Offset_PathY(p1, Angle_R_input, Angle_P_input, Ry);
            double[] P1_Oscillation = { p1[0] + p1_vector_array1[0, 0], p1[1] + p1_vector_array1[1, 0], p1[2] + p1_vector_array1[2, 0], M_P1_Offset_PathY[3], M_P1_Offset_PathY[4], M_P1_Offset_PathY[5] };


            double[] p2_matrix_array = { 0, 0, 0, p2[3], p2[4], p2[5] };
            MatrixCS p2_matrix = MatrixCS.ConvertTSFtoH(p2_matrix_array);
            MatrixCS sqrt_submatrix = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, sqrt_submatrix, p2_matrix);

            MatrixCS R2 = new MatrixCS(3, 3);
            // At p2 the choice rests on the angle at p1. An acute angle builds the frame toward
            // p3; otherwise it is built toward 2c - p1, which carries p1's orientation.
            if (angle_p1 < Math.PI / 2.0)
            {
                R2 = GetRotationMatrix_Arc(c, p2, p3);
            }
            else
            {
                double[] otherpoint = new double[6];
            for (int i = 0; i < 3; i++)
                {
                    otherpoint[i] = c[i] + (c[i] - p1[i]);
                    otherpoint[i + 3] = p1[i + 3];
                }
                R2 = GetRotationMatrix_Arc(c, p2, otherpoint);
            }
            // Rz2 reuses the same Rz as at p1, so every shifted pose gets the same local offset
            // and fixed rotation and differs only in its arc frame.
            MatrixCS Rz2 = R2 * Rz;
            double[,] p2_vector_array1 = { { 0 }, { 0 }, { 0 } };
            double[,] p2_vector_array2 = { { 0 }, { 0 }, { 0 } };
            MatrixCS current_direction2 = new MatrixCS(3, 1);
            MatrixCS z_axis2 = new MatrixCS(3, 1);
            MatrixCS sqrt_vertical = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 0, current_direction2, R2);
            MatrixCS.extractSUBMatrix(0, 2, z_axis2, R2);
            MatrixCS.extractSUBMatrix(0, 2, sqrt_vertical, sqrt_submatrix);
            double angle_vertical21 = Math.Acos(z_axis2 ^ sqrt_vertical);
            double angle_vertical22 = Math.Acos(current_direction2 ^ sqrt_vertical);
            p2_vector_array1[0, 0] = LH_input;
            p2_vector_array1[1, 0] = 0;
            p2_vector_array1[2, 0] = RH_input;
            bool sign2 = false;
            if (angle_vertical22 < Math.PI / 2.0)
            {
                sign2 = true;
            }
            MatrixCS sqrt_vector_matrix2 = new MatrixCS(p2_vector_array1);
            MatrixCS M_p2_Oscillation_matrix = Rz2 * sqrt_vector_matrix2;
            p2_vector_array1 = M_p2_Oscillation_matrix.getContent();
            // As at p1, the orientation call gets the bare arc frame R2 and not Rz2.
            double[] M_p2_Offset_PathY = ML_Rotation_Offset_PathY(p2, Angle_R_input, Angle_P_input, R2);
            double[] p2_Oscillation = { p2[0] + p2_vector_array1[0, 0], p2[1] + p2_vector_array1[1, 0], p2[2] + p2_vector_array1[2, 0], M_p2_Offset_PathY[3], M_p2_Offset_PathY[4], M_p2_Offset_PathY[5] };


            double[] p3_matrix_array = { 0, 0, 0, p3[3], p3[4], p3[5] };
            MatrixCS p3_matrix = MatrixCS.ConvertTSFtoH(p3_matrix_array);
            MatrixCS p3_sqrt_submatrix = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, p3_sqrt_submatrix, p3_matrix);
            MatrixCS R3 = new MatrixCS(3, 3);
            // At p3 the frame points toward p1 when the angle at p2 is acute, and otherwise toward
            // 2c - p2.
            if (angle_p2 < Math.PI / 2.0)
            {
                R3 = GetRotationMatrix_Arc(c, p3, p1);
            }
            else
            {
                double[] otherpoint = new double[6];
            for (int i = 0; i < 3; i++)
                {
                    otherpoint[i] = c[i] + (c[i] - p2[i]);
                    otherpoint[i + 3] = p2[i + 3];
                }
                R3 = GetRotationMatrix_Arc(c, p3, otherpoint);
            }

            MatrixCS Rz3 = R3 * Rz;
            double[,] p3_vector_array1 = { { 0 }, { 0 }, { 0 } };
            double[,] p3_vector_array2 = { { 0 }, { 0 }, { 0 } };
            MatrixCS p3_current_direction = new MatrixCS(3, 1);
            MatrixCS p3_z_axis = new MatrixCS(3, 1);
            MatrixCS p3_vertical = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 0, p3_current_direction, R3);
            MatrixCS.extractSUBMatrix(0, 2, p3_z_axis, R3);
            MatrixCS.extractSUBMatrix(0, 2, p3_vertical, p3_sqrt_submatrix);
            double p3_angle_vertical1 = Math.Acos(p3_z_axis ^ p3_vertical);
            double p3_angle_vertical2 = Math.Acos(p3_current_direction ^ p3_vertical);
            bool sign3 = false;
            p3_vector_array1[0, 0] = LH_input;
            p3_vector_array1[1, 0] = 0;
            p3_vector_array1[2, 0] = RH_input;
            if (p3_angle_vertical2 < Math.PI / 2.0)
            {
                sign3 = true;
            }

            MatrixCS p3_sqrt_vector_matrix = new MatrixCS(p3_vector_array1);
            MatrixCS M_p3_Oscillation_matrix = Rz3 * p3_sqrt_vector_matrix;
            p3_vector_array1 = M_p3_Oscillation_matrix.getContent();
            double[] M_p3_Offset_PathY = ML_Rotation_Offset_PathY(p3, Angle_R_input, Angle_P_input, R3);
            // p3_Oscillation serves both as the third control pose of the second circle and as the
            // last entry of the returned list.
            double[] p3_Oscillation = { p3[0] + p3_vector_array1[0, 0], p3[1] + p3_vector_array1[1, 0], p3[2] + p3_vector_array1[2, 0], M_p3_Offset_PathY[3], M_p3_Offset_PathY[4], M_p3_Offset_PathY[5] };

            // amp is the full zigzag width. Example: amp = 4 gives swings of 2 to either side of
            // the arc.
            double half_width1 = amp / (double)2;

            // Samples follow a new circle through the three shifted positions, not the input
            // circle; c1 and r are its center and radius.
            double[] c1 = this.GetCircleCenter(P1_Oscillation, p2_Oscillation, p3_Oscillation);
            double r = this.GetTwoPointDistance(c1, P1_Oscillation);
            double l12 = this.GetTwoPointDistance(P1_Oscillation, p3_Oscillation);
            double l4 = this.GetTwoPointDistance(P1_Oscillation, p2_Oscillation);
            double l23 = this.GetTwoPointDistance(p2_Oscillation, p3_Oscillation);
            // angle_12, angle_13 and angle_23 are the interior angles at shifted p1, p2 and p3.
            // They come from the sides l4 (p1 to p2), l23 (p2 to p3) and l12 (p1 to p3).
            double angle_12 = Math.Acos((Math.Pow(l4, 2) + Math.Pow(l12, 2) - Math.Pow(l23, 2)) / (2 * l4 * l12));
            double angle_13 = Math.Acos((Math.Pow(l4, 2) + Math.Pow(l23, 2) - Math.Pow(l12, 2)) / (2 * l4 * l23));
            double angle_23 = Math.Acos((Math.Pow(l12, 2) + Math.Pow(l23, 2) - Math.Pow(l4, 2)) / (2 * l12 * l23));
            // The inscribed angle at shifted p2 is half the arc from p1 to p3 that excludes p2, so
            // pi - angle_13 is half the arc that passes through p2. Example: angle_13 = 2pi/3
            // gives angle = pi/3, for an arc of 2pi/3 through p2.
            double angle = Math.PI - angle_13;
            // seta is the central angle whose arc length on radius r equals step1, so consecutive
            // samples are step1 apart along the arc.
            double seta = step1 / r;
            // Convert.ToInt16 rounds half to even and throws OverflowException above 32767.
            // Example: r = 100, step = 2, angle_13 = 2PI/3 gives angle ≈ 1.047 and seta = 0.02.
            // Then 52.36 rounds to 52, so num_step = 103, and 103 * 0.02 = 2.06 rad of the 2.094
            // rad arc. An arc shorter than a step gets no weave points.
            int num_step = Math.Max(Convert.ToInt16(angle / seta) * 2 - 1, 0);

            double t2 = angle_23 * 2;
            double t1 = angle_12 * 2;

            double[] matrix_array_1 = new double[num_step];
            double[] matrix_array_2 = new double[num_step];
            double[] matrix_array_3 = new double[num_step];
            Quaternion Q_interp_new = new Quaternion();

            Quaternion Q_first = new Quaternion(P1_Oscillation[3], P1_Oscillation[4], P1_Oscillation[5]);
            Quaternion Q_second = new Quaternion(p2_Oscillation[3], p2_Oscillation[4], p2_Oscillation[5]);
            Quaternion Q_third = new Quaternion(p3_Oscillation[3], p3_Oscillation[4], p3_Oscillation[5]);
            MatrixCS inter_point = new MatrixCS(3, 1);
            double[,] interpolation_matrix = new double[3, 3];
            // ratio splits the samples between the p1-to-p2 and p2-to-p3 orientation blends. The
            // two counts are rounded separately by Math.Round, which rounds ties to even, so their
            // sum can differ from num_step. Example: num_step = 3 and ratio = 0.5 give counts of 2
            // and 2.
            double ratio1 = GetCircleRatio(P1_Oscillation, p2_Oscillation, p3_Oscillation);
            double ratio2 = ratio1;
            double ratio3 = 1 - ratio2;
            int step1_count = Convert.ToInt16(Math.Round((double)num_step * ratio2));
            int step2_count = Convert.ToInt16(Math.Round((double)num_step * ratio3));
            
            double[] px_dir = new double[3];
            double[] py_dir = new double[3];
            // unit_Px points from c1 to shifted p1, and pos_P_normal is perpendicular to the plane
            // of c1, shifted p1 and shifted p2. unit_Pxy is unit_Px turned a quarter turn within
            // that plane toward the side where shifted p2 lies, so the sweep starts at shifted p1
            // and turns that way.
            for (int i = 0; i < 3; i++)
            {
                px_dir[i] = P1_Oscillation[i] - c1[i];
                py_dir[i] = p2_Oscillation[i] - c1[i];
            }
            double[] pos_P_normal = vecCross(px_dir, py_dir);
            double[] unit_Px = unitVec(px_dir);
            double pos_P_x_proj = vecDot(pos_P_normal, px_dir);
            double[] unit_Pxy = unitVec(vecCross(pos_P_normal, unit_Px));

            double[] current_point = new double[3];
            double[] prior_point = new double[3];
            double[] Plane_Normal = new double[3];
            double[] current_move_direction = new double[3];
            double[] current_tangent_direction = new double[3];
            // Sample i lies at angle seta*i from shifted p1. Because i starts at 1, shifted p1
            // itself is never emitted. Since num_step is at most 2*angle/seta, the last sample
            // never passes shifted p3.
            for (int i = 1; i <= num_step; i++)
            {         
                double[] temp = { 0, 0, 0, 0, 0, 0 };

                // Samples 1 to step1_count blend from shifted p1 toward p2 with fraction
                // i/(step1_count+1), which stays below 1. Example: step1_count = 2 gives fractions
                // 1/3 and 2/3. Later samples blend from p2 toward p3, counting again from
                // step1_count.
                if (i <= step1_count)
                {
                    Q_interp_new = SlerpInterp(ref Q_first, ref Q_second, (double)i / (double)(step1_count + 1), 1 / ((double)step1_count + 1), false);
                }
                else
                {
                    Q_interp_new = SlerpInterp(ref Q_second, ref Q_third, (double)(i - step1_count) / (double)(step2_count + 1), 1 / ((double)step2_count + 1), false);
                }

                // The position is c1 + r(cos θ unit_Px + sin θ unit_Pxy) with θ = seta*i; θ = 0
                // would give shifted p1 again.
                double x = c1[0] + r * (Math.Cos(seta * i) * unit_Px[0] + Math.Sin(seta * i) * unit_Pxy[0]);
                double y = c1[1] + r * (Math.Cos(seta * i) * unit_Px[1] + Math.Sin(seta * i) * unit_Pxy[1]);
                double z = c1[2] + r * (Math.Cos(seta * i) * unit_Px[2] + Math.Sin(seta * i) * unit_Pxy[2]);

                temp[0] = x;
                temp[1] = y;
                temp[2] = z;

                // toEulerVec is called once for each component, and the three results are read at
                // rows 0, 1 and 2.
                temp[3] = Q_interp_new.toEulerVec().getElement(0,0);
                temp[4] = Q_interp_new.toEulerVec().getElement(1,0);
                temp[5] = Q_interp_new.toEulerVec().getElement(2,0);

                current_point[0] = temp[0];
                current_point[1] = temp[1];
                current_point[2] = temp[2];
                // For the first sample, the previous point is shifted p1, and the reference normal
                // is the third column of that pose's rotation.
                if (i == 1)
                {
                    prior_point[0] = P1_Oscillation[0];
                    prior_point[1] = P1_Oscillation[1];
                    prior_point[2] = P1_Oscillation[2];
                    current_move_direction = VectSubtraction(current_point, prior_point);
                    double[] orientation = { 0, 0, 0, P1_Oscillation[3], P1_Oscillation[4], P1_Oscillation[5] };
                    MatrixCS Hmatrx = MatrixCS.ConvertTSFtoH(orientation);
                    MatrixCS z_axis1 = new MatrixCS(3, 1);
                    MatrixCS.extractSUBMatrix(0, 2, z_axis1, Hmatrx);
                    Plane_Normal[0] = z_axis1.getElement(0, 0);
                    Plane_Normal[1] = z_axis1.getElement(1, 0);
                    Plane_Normal[2] = z_axis1.getElement(2, 0);
                }
                else
                {
                    // prior_point is copied from temp before the sideways shift is applied, so
                    // each move direction follows a chord of the arc and not the zigzag.
                    current_move_direction = VectSubtraction(current_point, prior_point);
                }
                current_move_direction = unitVec(current_move_direction);
                prior_point[0] = temp[0];
                prior_point[1] = temp[1];
                prior_point[2] = temp[2];
                // The tangent is perpendicular to both the move and the carried normal. The normal
                // is then rebuilt as tangent × move so the three stay orthogonal, and it is
                // carried to the next sample. If the first move is parallel to the pose's third
                // column, this cross product is zero.
                current_tangent_direction = unitVec(vecCross(current_move_direction, Plane_Normal));
                Plane_Normal = unitVec(vecCross(current_tangent_direction, current_move_direction));

                //1-> , -1<-
                if (i % 2 == 1)
                {
                    // Odd samples move +half_width1 along the tangent and even samples move
                    // -half_width1. Because num_step is odd, the first and last weave points lie
                    // on the same side. Example: amp = 4 gives +2, -2, +2 and so on.
                    current_point = VectAddition(current_point, VectScalarMultiplication(current_tangent_direction, half_width1));
                }
                else
                {
                    current_point = VectAddition(current_point, VectScalarMultiplication(current_tangent_direction, -half_width1));
                }
                temp[0] = current_point[0];
                temp[1] = current_point[1];
                temp[2] = current_point[2];

                // temp is created anew in each pass, so the entries of the list share no arrays
                // with one another.
                MLcoord.Add(temp);

            }
            // The list holds num_step + 1 poses; when num_step is 0, it holds only shifted p3.
            MLcoord.Add(p3_Oscillation);

            return MLcoord;
        }

        /// <summary>
        /// Runs the same steps as MultiLayer_Zigzag_Circle with the same MLOffset layout, collinear
        /// test and output shape, except that every arc frame comes from GetRotationMatrix_Arc_new.
        /// It returns an empty list for collinear points, and otherwise num_step weave poses
        /// followed by shifted p3.
        /// </summary>
        public List<double[]> MultiLayer_Zigzag_Circle_new(double[] p1, double[] p2, double[] p3, float amp, float step, double[] MLOffset)
        {
            // A step below one becomes one. A zero step would make seta zero and angle/seta
            // infinite, which Convert.ToInt16 rejects with OverflowException.
            float step1 = 0;
            if (step < 1)
                step1 = 1;
            else
                step1 = step;
            // Indices 0 to 4 are required: the two position offsets, the two angle increments and
            // the fixed rotation angle.
            double LH_input = MLOffset[0];
            double RH_input = MLOffset[1];
            double Angle_R_input = MLOffset[2];
            double Angle_P_input = MLOffset[3];
            double Angle_Y_input = MLOffset[4];

            List<double[]> MLcoord = new List<double[]>();

            double l1 = this.GetTwoPointDistance(p1, p2);
            double l2 = this.GetTwoPointDistance(p2, p3);
            double l3 = this.GetTwoPointDistance(p1, p3);

            double max = Math.Max(l2, Math.Max(l1, l3));
            // Example: p1 = (0,0,0), p2 = (2,0,0) and p3 = (2,0,0) give sides 2, 0 and 2, so 4 - 4
            // = 0 and the empty list is returned.
            if (Math.Abs(max * 2 - (l1 + l3 + l2)) < 0.0001)
                return MLcoord;

            double[] c = GetCircleCenter(p1, p2, p3);

            double angle_p1 = Math.Acos((Math.Pow(l1, 2) + Math.Pow(l3, 2) - Math.Pow(l2, 2)) / (2 * l1 * l3));
            double angle_p2 = Math.Acos((Math.Pow(l1, 2) + Math.Pow(l2, 2) - Math.Pow(l3, 2)) / (2 * l1 * l2));
            double angle_p3 = Math.Acos((Math.Pow(l3, 2) + Math.Pow(l2, 2) - Math.Pow(l1, 2)) / (2 * l3 * l2));
        double[] p1_matrix_array = { 0, 0, 0, p1[3], p1[4], p1[5] };
            MatrixCS origin_matrix = MatrixCS.ConvertTSFtoH(p1_matrix_array);
            MatrixCS origin_matrix_submatrix = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, origin_matrix_submatrix, origin_matrix);
            MatrixCS Ry = new MatrixCS(3, 3);
            // An acute angle at p3 aims p1's frame at p2; otherwise it aims at 2c - p3, the point
            // opposite p3 on the same circle.
            if (angle_p3 < Math.PI / 2.0)
            {

                Ry = GetRotationMatrix_Arc_new(c, p1, p2);
            }
            else
            {
                double[] otherpoint = new double[6];
            for (int i = 0; i < 3; i++)
                {
                    otherpoint[i] = c[i] + (c[i] - p3[i]);
                    otherpoint[i + 3] = p3[i + 3];
                }
                Ry = GetRotationMatrix_Arc_new(c, p1, otherpoint);
            }

            // Only the fifth slot is set, so this is a pure rotation by Angle_Y_input applied after each
            // arc frame.
            double[] Rz_array = { 0, 0, 0, 0, Angle_Y_input, 0 };
            MatrixCS Rz_matrix = MatrixCS.ConvertTSFtoH(Rz_array);
            MatrixCS Rz = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, Rz, Rz_matrix);

            MatrixCS R = Ry * Rz;

            double[,] p1_vector_array1 = { { 0 }, { 0 }, { 0 } };
            double[,] p1_vector_array2 = { { 0 }, { 0 }, { 0 } };
            p1_vector_array1[0, 0] = LH_input;
            p1_vector_array1[1, 0] = 0;
            p1_vector_array1[2, 0] = RH_input;
            MatrixCS sqrt_vector_matrix1 = new MatrixCS(p1_vector_array1);
            // The offset (LH_input, 0, RH_input) is rotated by Ry*Rz and added to p1.
            MatrixCS M_P1_Oscillation_matrix = R * sqrt_vector_matrix1;
            p1_vector_array1 = M_P1_Oscillation_matrix.getContent();
            // The orientation is computed from Ry alone, while the position offset above used Ry *
            // Rz.
            double[] M_P1_Offset_PathY = ML_Rotation_Offset_PathY(p1, Angle_R_input, Angle_P_input, Ry);
            double[] P1_Oscillation = { p1[0] + p1_vector_array1[0, 0], p1[1] + p1_vector_array1[1, 0], p1[2] + p1_vector_array1[2, 0], M_P1_Offset_PathY[3], M_P1_Offset_PathY[4], M_P1_Offset_PathY[5] };


            double[] p2_matrix_array = { 0, 0, 0, p2[3], p2[4], p2[5] };
            MatrixCS p2_matrix = MatrixCS.ConvertTSFtoH(p2_matrix_array);
            MatrixCS sqrt_submatrix = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, sqrt_submatrix, p2_matrix);

            MatrixCS R2 = new MatrixCS(3, 3);
            // The angle at p1 picks the target of p2's frame: p3 when acute, otherwise 2c - p1.
            if (angle_p1 < Math.PI / 2.0)
            {
                R2 = GetRotationMatrix_Arc_new(c, p2, p3);
            }
            else
            {
                double[] otherpoint = new double[6];
            for (int i = 0; i < 3; i++)
                {
                    otherpoint[i] = c[i] + (c[i] - p1[i]);
                    otherpoint[i + 3] = p1[i + 3];
                }
                R2 = GetRotationMatrix_Arc_new(c, p2, otherpoint);
            }
            // The same Rz is appended to p2's frame, so all three points share one local offset.
            MatrixCS Rz2 = R2 * Rz;
            double[,] p2_vector_array1 = { { 0 }, { 0 }, { 0 } };
            double[,] p2_vector_array2 = { { 0 }, { 0 }, { 0 } };
            MatrixCS current_direction2 = new MatrixCS(3, 1);
            MatrixCS z_axis2 = new MatrixCS(3, 1);
            MatrixCS sqrt_vertical = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 0, current_direction2, R2);
            MatrixCS.extractSUBMatrix(0, 2, z_axis2, R2);
            MatrixCS.extractSUBMatrix(0, 2, sqrt_vertical, sqrt_submatrix);
            double angle_vertical21 = Math.Acos(z_axis2 ^ sqrt_vertical);
            double angle_vertical22 = Math.Acos(current_direction2 ^ sqrt_vertical);
            bool sign2 = false;
            p2_vector_array1[0, 0] = LH_input;
            p2_vector_array1[1, 0] = 0;
            p2_vector_array1[2, 0] = RH_input;
            if (angle_vertical22 < Math.PI / 2.0)
            {
                sign2 = true;
            }
            MatrixCS sqrt_vector_matrix2 = new MatrixCS(p2_vector_array1);
            MatrixCS M_p2_Oscillation_matrix = Rz2 * sqrt_vector_matrix2;
            p2_vector_array1 = M_p2_Oscillation_matrix.getContent();
            // Only elements 3 to 5 of the result feed p2_Oscillation; its position comes from the
            // rotated offset.
            double[] M_p2_Offset_PathY = ML_Rotation_Offset_PathY(p2, Angle_R_input, Angle_P_input, R2);
            double[] p2_Oscillation = { p2[0] + p2_vector_array1[0, 0], p2[1] + p2_vector_array1[1, 0], p2[2] + p2_vector_array1[2, 0], M_p2_Offset_PathY[3], M_p2_Offset_PathY[4], M_p2_Offset_PathY[5] };


            double[] p3_matrix_array = { 0, 0, 0, p3[3], p3[4], p3[5] };
            MatrixCS p3_matrix = MatrixCS.ConvertTSFtoH(p3_matrix_array);
            MatrixCS p3_sqrt_submatrix = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, p3_sqrt_submatrix, p3_matrix);
            MatrixCS R3 = new MatrixCS(3, 3);
            // The angle at p2 picks the target of p3's frame: p1 when acute, otherwise 2c - p2.
            if (angle_p2 < Math.PI / 2.0)
            {
                R3 = GetRotationMatrix_Arc_new(c, p3, p1);
            }
            else
            {
                double[] otherpoint = new double[6];
            for (int i = 0; i < 3; i++)
                {
                    otherpoint[i] = c[i] + (c[i] - p2[i]);
                    otherpoint[i + 3] = p2[i + 3];
                }
                R3 = GetRotationMatrix_Arc_new(c, p3, otherpoint);
            }

            MatrixCS Rz3 = R3 * Rz;
            double[,] p3_vector_array1 = { { 0 }, { 0 }, { 0 } };
            double[,] p3_vector_array2 = { { 0 }, { 0 }, { 0 } };
            MatrixCS p3_current_direction = new MatrixCS(3, 1);
            MatrixCS p3_z_axis = new MatrixCS(3, 1);
            MatrixCS p3_vertical = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 0, p3_current_direction, R3);
            MatrixCS.extractSUBMatrix(0, 2, p3_z_axis, R3);
            MatrixCS.extractSUBMatrix(0, 2, p3_vertical, p3_sqrt_submatrix);
            double p3_angle_vertical1 = Math.Acos(p3_z_axis ^ p3_vertical);
            double p3_angle_vertical2 = Math.Acos(p3_current_direction ^ p3_vertical);
            bool sign3 = false;
            p3_vector_array1[0, 0] = LH_input;
            p3_vector_array1[1, 0] = 0;
            p3_vector_array1[2, 0] = RH_input;
            if (p3_angle_vertical2 < Math.PI / 2.0)
            {
                sign3 = true;
            }

            MatrixCS p3_sqrt_vector_matrix = new MatrixCS(p3_vector_array1);
            MatrixCS M_p3_Oscillation_matrix = Rz3 * p3_sqrt_vector_matrix;
            p3_vector_array1 = M_p3_Oscillation_matrix.getContent();
            double[] M_p3_Offset_PathY = ML_Rotation_Offset_PathY(p3, Angle_R_input, Angle_P_input, R3);
            // The shifted p3 is both the end of the second circle and the final returned pose.
            double[] p3_Oscillation = { p3[0] + p3_vector_array1[0, 0], p3[1] + p3_vector_array1[1, 0], p3[2] + p3_vector_array1[2, 0], M_p3_Offset_PathY[3], M_p3_Offset_PathY[4], M_p3_Offset_PathY[5] };

            // Samples swing amp/2 to each side of the arc, for a total width of amp.
            double half_width1 = amp / (double)2;

            // The second circle passes through the shifted points, so its radius r can differ from
            // that of the input circle.
            double[] c1 = this.GetCircleCenter(P1_Oscillation, p2_Oscillation, p3_Oscillation);
            double r = this.GetTwoPointDistance(c1, P1_Oscillation);
            double l12 = this.GetTwoPointDistance(P1_Oscillation, p3_Oscillation);
            double l4 = this.GetTwoPointDistance(P1_Oscillation, p2_Oscillation);
            double l23 = this.GetTwoPointDistance(p2_Oscillation, p3_Oscillation);
            double angle_12 = Math.Acos((Math.Pow(l4, 2) + Math.Pow(l12, 2) - Math.Pow(l23, 2)) / (2 * l4 * l12));
            double angle_13 = Math.Acos((Math.Pow(l4, 2) + Math.Pow(l23, 2) - Math.Pow(l12, 2)) / (2 * l4 * l23));
            double angle_23 = Math.Acos((Math.Pow(l12, 2) + Math.Pow(l23, 2) - Math.Pow(l4, 2)) / (2 * l12 * l23));
            // angle_13 is the interior angle at shifted p2, and pi - angle_13 is half of the arc
            // from shifted p1 through p2 to p3.
            double angle = Math.PI - angle_13;
            // Example: r = 50 and step = 5 give seta = 0.1 rad per sample.
            double seta = step1 / r;
            // Half the sweep divided by seta is rounded by Convert.ToInt16 and then doubled less
            // one, so num_step is odd, or 0 for an arc shorter than a step. The count throws past
            // 32767.
            int num_step = Math.Max(Convert.ToInt16(angle / seta) * 2 - 1, 0);

            double t2 = angle_23 * 2;
            double t1 = angle_12 * 2;

            double[] matrix_array_1 = new double[num_step];
            double[] matrix_array_2 = new double[num_step];
            double[] matrix_array_3 = new double[num_step];
            Quaternion Q_interp_new = new Quaternion();
            Quaternion Q_first = new Quaternion(P1_Oscillation[3], P1_Oscillation[4], P1_Oscillation[5]);
            Quaternion Q_second = new Quaternion(p2_Oscillation[3], p2_Oscillation[4], p2_Oscillation[5]);
            Quaternion Q_third = new Quaternion(p3_Oscillation[3], p3_Oscillation[4], p3_Oscillation[5]);
            MatrixCS inter_point = new MatrixCS(3, 1);
            double[,] interpolation_matrix = new double[3, 3];
            double ratio = GetCircleRatio(P1_Oscillation, p2_Oscillation, p3_Oscillation);
            // Each share is rounded separately, so step1_count + step2_count may be num_step + 1
            // or num_step - 1. Convert.ToInt16 throws if either count exceeds 32767.
            int step1_count = Convert.ToInt16(Math.Round((double)num_step * ratio));
            int step2_count = Convert.ToInt16(Math.Round((double)num_step * (1 - ratio)));

            // 预计算常量向量
            double[] px_dir = new double[3];
            double[] py_dir = new double[3];
            for (int i = 0; i < 3; i++)
            {
                px_dir[i] = P1_Oscillation[i] - c1[i];
                py_dir[i] = p2_Oscillation[i] - c1[i];
            }
            // The normal of the plane through c1 and shifted p1 and p2 sets the turning direction.
            // unit_Pxy, a quarter turn from unit_Px, points to the side where shifted p2 lies.
            double[] pos_P_normal = vecCross(px_dir, py_dir);
            double[] unit_Px = unitVec(px_dir);
            double pos_P_x_proj = vecDot(pos_P_normal, px_dir);
            double[] unit_Pxy = unitVec(vecCross(pos_P_normal, unit_Px));

            double[] current_point = new double[3];
            double[] prior_point = new double[3];
            double[] Plane_Normal = new double[3];
            double[] current_move_direction = new double[3];
            double[] current_tangent_direction = new double[3];
            // Iteration starts at 1, so sample angles run from seta to num_step*seta and never
            // exceed the arc through shifted p2.
            for (int i = 1; i <= num_step; i++)
            {         
                double[] temp = { 0, 0, 0, 0, 0, 0 };

                // The first blend ends short of Q_second with fraction
                // step1_count/(step1_count+1); the second blend then restarts from Q_second.
                if (i <= step1_count)
                {
                    Q_interp_new = SlerpInterp(ref Q_first, ref Q_second, (double)i / (double)(step1_count + 1), 1 / ((double)step1_count + 1), false);
                }
                else
                {
                    Q_interp_new = SlerpInterp(ref Q_second, ref Q_third, (double)(i - step1_count) / (double)(step2_count + 1), 1 / ((double)step2_count + 1), false);
                }

                // Cosine and sine of seta*i weight the two in-plane unit vectors to place the
                // sample on the second circle.
                double x = c1[0] + r * (Math.Cos(seta * i) * unit_Px[0] + Math.Sin(seta * i) * unit_Pxy[0]);
                double y = c1[1] + r * (Math.Cos(seta * i) * unit_Px[1] + Math.Sin(seta * i) * unit_Pxy[1]);
                double z = c1[2] + r * (Math.Cos(seta * i) * unit_Px[2] + Math.Sin(seta * i) * unit_Pxy[2]);

                temp[0] = x;
                temp[1] = y;
                temp[2] = z;

                temp[3] = Q_interp_new.toEulerVec().getElement(0,0);
                temp[4] = Q_interp_new.toEulerVec().getElement(1,0);
                temp[5] = Q_interp_new.toEulerVec().getElement(2,0);

                current_point[0] = temp[0];
                current_point[1] = temp[1];
                current_point[2] = temp[2];
                // The first move is taken from shifted p1, and the third column of its rotation
                // seeds the normal that later samples carry forward.
                if (i == 1)
                {
                    prior_point[0] = P1_Oscillation[0];
                    prior_point[1] = P1_Oscillation[1];
                    prior_point[2] = P1_Oscillation[2];
                    current_move_direction = VectSubtraction(current_point, prior_point);
                    double[] orientation = { 0, 0, 0, P1_Oscillation[3], P1_Oscillation[4], P1_Oscillation[5] };
                    MatrixCS Hmatrx = MatrixCS.ConvertTSFtoH(orientation);
                    MatrixCS z_axis1 = new MatrixCS(3, 1);
                    MatrixCS.extractSUBMatrix(0, 2, z_axis1, Hmatrx);
                    Plane_Normal[0] = z_axis1.getElement(0, 0);
                    Plane_Normal[1] = z_axis1.getElement(1, 0);
                    Plane_Normal[2] = z_axis1.getElement(2, 0);
                }
                else
                {
                    // prior_point still holds the previous unshifted arc point here, because it is
                    // updated from temp before the zigzag shift.
                    current_move_direction = VectSubtraction(current_point, prior_point);
                }
                current_move_direction = unitVec(current_move_direction);
                prior_point[0] = temp[0];
                prior_point[1] = temp[1];
                prior_point[2] = temp[2];
                // The tangent is perpendicular to the move and to the carried normal; the normal
                // is then rebuilt from the tangent and the move so it stays orthogonal to both.
                current_tangent_direction = unitVec(vecCross(current_move_direction, Plane_Normal));
                Plane_Normal = unitVec(vecCross(current_tangent_direction, current_move_direction));


                //1-> , -1<-
                if (i % 2 == 1)
                {
                    // The side alternates with the parity of i: +half_width1 for odd samples and
                    // -half_width1 for even ones.
                    current_point = VectAddition(current_point, VectScalarMultiplication(current_tangent_direction, half_width1));
                }
                else
                {
                    current_point = VectAddition(current_point, VectScalarMultiplication(current_tangent_direction, -half_width1));
                }
                // Only the position of temp is replaced; the slerped orientation in elements 3 to
                // 5 stays.
                temp[0] = current_point[0];
                temp[1] = current_point[1];
                temp[2] = current_point[2];

                MLcoord.Add(temp);

            }
            // Closing with shifted p3 ends the path at the shifted end pose even when num_step is
            // 0.
            MLcoord.Add(p3_Oscillation);

            return MLcoord;
        }
    }
}
