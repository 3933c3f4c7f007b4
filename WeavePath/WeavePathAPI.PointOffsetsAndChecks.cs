using System;
using System.Collections.Generic;
using System.Linq;

namespace WeavePath
{
    public partial class WeavePathAPI
    {
        public (double[], double[]) Spline_Offset(double[] p1, double[] p2, float amp, double[] MLOffset)
        {
            // MLOffset needs at least five entries: dx, dy, r, r2, dy_spline.
            double dx = MLOffset[0], dy = MLOffset[1], r = MLOffset[2], r2 = MLOffset[3], dy_spline = MLOffset[4];
            double[,] PR = GetRotationMatrix6(p1, p2);
            double[] Pm = new double[6];
            double[] P1_offset = new double[6], P2_offset = new double[6];

            //1.Calculate back point for rotation
            double[] temp_p = new double[6] { 0, 0, 0, dy_spline, 0, 0 };
            MatrixCS T_N = MatrixCS.ConvertTSFtoH(temp_p);//input 0
            MatrixCS T_R = new MatrixCS(3, 3);//output R_n_R//
            MatrixCS.extractSUBMatrix(0, 0, T_R, T_N);
            MatrixCS PR_obj = new MatrixCS(PR);
            MatrixCS fix_frame = PR_obj * T_R;

            double[,] RCenter = new double[3, 1];

            RCenter[0, 0] = 0;//y direction ｜｜
            // The tool-centre offset is (0, (dx-dy)/√2, -(dx+dy)/√2) before rotation. Example:
            // dx=2, dy=0 gives (0, 1.414, -1.414).
            RCenter[1, 0] = dx / Math.Sqrt(2) - dy / Math.Sqrt(2);//x direction //
            RCenter[2, 0] = -dx / Math.Sqrt(2) - dy / Math.Sqrt(2);//z direction -

            MatrixCS RCenter_obj = new MatrixCS(RCenter);    // Tool center (36).  it corresponds AngleB finger Outside RCenter
            MatrixCS RCenter_temp = fix_frame * RCenter_obj;//input R_n_R tool center=======================output PCenter
            RCenter = RCenter_temp.getContent();//vector output need from matrix class to array

            // The rotation is taken at the unshifted p1, and only its orientation is used below.
            double[] pose1 = ML_Rotation_Offset_PathX(p1, r, r2, PR_obj);//arc2 - end/start point =================================input
            //now Start/End point with rotation direction
            Pm[0] = p1[0] + RCenter[0, 0];//P1+Rcenter output X
            Pm[1] = p1[1] + RCenter[1, 0];
            Pm[2] = p1[2] + RCenter[2, 0];
            Pm[3] = pose1[3];	//orentation paramertes(qx,qz,qy)
            Pm[4] = pose1[4];
            Pm[5] = pose1[5];

            // The two weave points sit ±amp/2 along column 1 of PR around Pm. Example: amp=4
            // shifts each one by 2 on either side.
            P1_offset[0] = Pm[0] + amp / 2 * PR[0, 1];
            P1_offset[1] = Pm[1] + amp / 2 * PR[1, 1];   // because radius increase toward 1 axis
            P1_offset[2] = Pm[2] + amp / 2 * PR[2, 1];
            P1_offset[3] = Pm[3];
            P1_offset[4] = Pm[4];
            P1_offset[5] = Pm[5];

            P2_offset[0] = Pm[0] - amp / 2 * PR[0, 1];
            P2_offset[1] = Pm[1] - amp / 2 * PR[1, 1];  
            P2_offset[2] = Pm[2] - amp / 2 * PR[2, 1];
            P2_offset[3] = Pm[3];
            P2_offset[4] = Pm[4];
            P2_offset[5] = Pm[5];


            return (P1_offset, P2_offset);
        }

        public bool Check_Spline_Angle(double[] p1, double[] p2)
        {

            Quaternion PR1 = new Quaternion(p1[3], p1[4], p1[5]);//open point orientation
            Quaternion PR2 = new Quaternion(p2[3], p2[4], p2[5]);//open point orientation

            //calculate angle error between two orientations
            var dot = PR1.qw * PR2.qw + PR1.qx * PR2.qx + PR1.qy * PR2.qy + PR1.qz * PR2.qz;
            // q and -q give the same rotation, so the dot product is squared. 2*dot²-1 =
            // cos(theta) for the relative rotation angle. Example: a 90° turn gives dot = 0.7071,
            // so 2*0.5-1 = 0, theta = π/2, which is above π/4.
            var theta = Math.Acos(2 * (Math.Pow(dot, 2)) - 1); //in radians
            // Orientations more than 45° apart count as a sharp spline turn.
            if (theta > Math.PI / 4)
            {

                return true;
            }
            else
            {

                return false;
            }
        }

        //check point alignment in weld line
        public bool Check_Pose_Arc(double[] p1, double[] p2, double angle, double[] p0, MatrixCS PR1, MatrixCS PR2)
        {
            bool Deleted = true;

            double[] whp = new double[6];//Original Weave Tool Axis y for start point test
            whp[3] = p1[3];
            whp[4] = p1[4];
            whp[5] = p1[5];

            MatrixCS MTWH1 = MatrixCS.ConvertTSFtoH(whp);
            MatrixCS MRWH = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, MRWH, MTWH1);//rotation matrix of the start point

            double[] whp2 = new double[6];//Original Weave Tool Axis y for end point test
            whp2[3] = p2[3];
            whp2[4] = p2[4];
            whp2[5] = p2[5];

            MatrixCS MTWH2 = MatrixCS.ConvertTSFtoH(whp2);
            MatrixCS MRWH2 = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, MRWH2, MTWH2);//rotation matrix of the end point

            MatrixCS p1_p0 = new MatrixCS(3, 1);
            MatrixCS p2_p0 = new MatrixCS(3, 1);
            //Get Point vector between p1 and p0 and point vector between p2 and p0
            for (int i = 0; i < 3; ++i)
            {
                p1_p0.setElement(i, 0, p0[i] - p1[i]);
                p2_p0.setElement(i, 0, p0[i] - p2[i]);
            }

            p1_p0 = MatrixCS.normlize_vector(p1_p0);
            p2_p0 = MatrixCS.normlize_vector(p2_p0);

            MatrixCS IA1 = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 0, IA1, PR1);

            MatrixCS OA1 = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 1, OA1, PR1);

            MatrixCS OA2 = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 1, OA2, PR2);

            MatrixCS WA1 = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 2, WA1, PR1);
            MatrixCS WH1 = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 2, WH1, MRWH);

            MatrixCS WA2 = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 2, WA2, MRWH2);


            MatrixCS WAP1 = new MatrixCS(3, 1);
            MatrixCS WAP2 = new MatrixCS(3, 1);
            // Both tool axes are projected onto the plane perpendicular to WA1 by removing their
            // component along WA1. Then they are normalized, so the acos inputs are unit dot
            // products.
            WAP1 = WH1 - (WH1 ^ WA1) * WA1;
            WAP2 = WA2 - (WA2 ^ WA1) * WA1;

            WAP1 = MatrixCS.normlize_vector(WAP1);
            WAP2 = MatrixCS.normlize_vector(WAP2);

            //Check IA1_O1
            double WAP1_IA1 = Math.Acos(WAP1 ^ IA1);//approaching angle1 and IA1 angle
            double WAP1_OA1 = Math.Acos(WAP1 ^ OA1);//approaching angle1 and OA1 angle
            double WAP2_OA2 = Math.Acos(WAP2 ^ OA2);//approaching angle2 and OA2 angle
            double angle_p1_p2 = Math.Acos(p2_p0 ^ p1_p0);//angle between the two point vectors

            // The deviations from 90° are signed. Which sign applies flips when WAP1 is within 90°
            // of IA1.
            double Dev_WAP1_OA1 = Math.PI / 2 - WAP1_OA1;
            double Dev_WAP2_OA2 = WAP2_OA2 - Math.PI / 2;

            if (WAP1_IA1 < Math.PI / 2)
            {
                Dev_WAP1_OA1 = WAP1_OA1 - Math.PI / 2;
                Dev_WAP2_OA2 = Math.PI / 2 - WAP2_OA2;
            }


            // The pose counts as aligned (false) only when the two deviations plus the angle
            // between the points, seen from p0, stay below 180°. A NaN from acos makes the
            // comparison false, so the result stays true.
            if (Dev_WAP1_OA1 + Dev_WAP2_OA2 + angle_p1_p2 < Math.PI)
            {
                Deleted = false;
            }

            return Deleted;

        }

        public bool Check_Pose_Arc2(double[] p1, double[] p0, bool b_in)
        {
            bool IsChange = false;

            double[] whp = new double[6];//Original Weave Tool Axis y for start point test
            whp[3] = p1[3];
            whp[4] = p1[4];
            whp[5] = p1[5];

            MatrixCS MTWH0 = MatrixCS.ConvertTSFtoH(whp);
            MatrixCS MRWH = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, MRWH, MTWH0);//rotation matrix of the point

            MatrixCS WH = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 2, WH, MRWH);

            MatrixCS p1_p0 = new MatrixCS(3, 1);

            //Get Point vector between p1 and p0
            for (int i = 0; i < 3; ++i)
            {
                p1_p0.setElement(i, 0, p0[i] - p1[i]);
            }

            p1_p0 = MatrixCS.normlize_vector(p1_p0);

            double angle1 = Math.Acos(WH ^ p1_p0);

            // This is not an absolute difference: any angle up to about 90° takes this branch. A
            // NaN angle takes the else branch.
            if (angle1 - Math.PI / 2 < 0.0001)
            {
                // The result is true when the side found, at most 90° or more than 90° between the
                // tool axis and the direction to p0, matches b_in.
                if (b_in)
                    IsChange = true;
            }
            else
            {
                if (!b_in)
                    IsChange = true;
            }

            return IsChange;
        }

        public List<double[]> Check_Points(List<double[]> PList)
        {
            List<double[]> ResultList = new List<double[]>();
            ResultList.Add(PList[0]);
            // Needs at least two points, because the first and last are read directly. The first
            // point is always kept. A middle point is checked against its original neighbours, not
            // against the last point kept.
            for (int i = 1; i < PList.Count - 1; ++i)
            {
                double[] p0 = new double[6];
                double[] p1 = new double[6];
                double[] Ap = new double[6];

                p0 = PList[i - 1];
                p1 = PList[i];
                Ap = PList[i + 1];

                MatrixCS BP = new MatrixCS(3, 1);
                MatrixCS AP = new MatrixCS(3, 1);
                //Get Point vector between p0 and p1 and point vector between p1 and the next point
                for (int j = 0; j < 3; ++j)
                {
                    BP.setElement(j, 0, p1[j] - p0[j]);
                    AP.setElement(j, 0, Ap[j] - p1[j]);
                }

                BP = MatrixCS.normlize_vector(BP);
                AP = MatrixCS.normlize_vector(AP);

                // This is the angle between the incoming and outgoing directions. 0° means
                // straight on and 180° means doubling back. Example: (0,0,0)->(1,0,0)->(0,0,0)
                // gives 180°.
                double angle1 = (MatrixCS.ToDegrees(Math.Acos(BP ^ AP)));//weld angle from first point
                double dist = GetTwoPointDistance(p0, p1);

                // A middle point is dropped if either test fails: a turn of 178° or more, or a
                // distance of 0.01 or less from the previous point.
                if (angle1 < 178 && dist > 0.01)//하나라도 걸리면 지워야 함
                {
                    ResultList.Add(p1);
                }

            }

            // The last point is kept only if it is more than 0.01 from the point before it in the
            // input.
            double ldist = GetTwoPointDistance(PList[PList.Count - 2], PList[PList.Count - 1]);

            if (ldist > 0.01)
            {
                ResultList.Add(PList[PList.Count - 1]);
            }

            return ResultList;
        }

        public bool Check_Corner(double[] p1, double[] p2)
        {
            bool ret = false;
            double dist = GetTwoPointDistance(p1, p2);

            Quaternion PR1 = new Quaternion(p1[3], p1[4], p1[5]);//open point orientation
            Quaternion PR2 = new Quaternion(p2[3], p2[4], p2[5]);//open point orientation
            var dot = PR1.qw * PR2.qw + PR1.qx * PR2.qx + PR1.qy * PR2.qy + PR1.qz * PR2.qz;
            // Same sign-independent rotation angle as in Check_Spline_Angle.
            var theta = Math.Acos(2 * (Math.Pow(dot, 2)) - 1); //in radians
            
            // A corner needs both conditions: points closer than 25 and an orientation change
            // above 45°. A large turn over a longer distance is not a corner.
            if (dist < 25 && theta > Math.PI / 4)
            {
                ret = true;
            }
            else
            {
                ret = false;
            }


            return ret;
        }

        //check when line <->line
        public (double[] p1, double[] p2) Offset_Point_Line(double[] p1, double[] p2, double[] MLOffset)
        {
            double dx = MLOffset[0], dy = MLOffset[1], r = MLOffset[2], r2 = MLOffset[3], dy_spline = MLOffset[4];

            //0. if dist == 0, return the points unchanged
            if (GetTwoPointDistance(p1, p2) < 0.01)
                return (p1, p2);

            double[,] PR = GetRotationMatrix4(p1, p2);//rotation matrix for start point

            double[] temp_p = new double[6] { 0, 0, 0, dy_spline, 0, 0 };
            MatrixCS T_N = MatrixCS.ConvertTSFtoH(temp_p);//input 0
            MatrixCS T_R = new MatrixCS(3, 3);//output R_n_R//
            MatrixCS.extractSUBMatrix(0, 0, T_R, T_N);
            MatrixCS PR_obj = new MatrixCS(PR);
            MatrixCS fix_frame = PR_obj * T_R;

            double[,] RCenter = new double[3, 1];

            RCenter[0, 0] = 0;//y direction ｜｜
            RCenter[1, 0] = dx / Math.Sqrt(2) - dy / Math.Sqrt(2);//x direction //
            RCenter[2, 0] = -dx / Math.Sqrt(2) - dy / Math.Sqrt(2);//z direction -

            MatrixCS RCenter_obj = new MatrixCS(RCenter);    // Tool center (36).  it corresponds AngleB finger Outside RCenter
            MatrixCS RCenter_temp = fix_frame * RCenter_obj;//input R_n_R tool center=======================output PCenter
            RCenter = RCenter_temp.getContent();//vector output need from matrix class to array

            // 3. In case of line
            double[] pose1 = new double[6];
            double[] pose2 = new double[6];

            // The position is shifted first and the rotation offset is applied afterwards.
            // ML_Rotation_Offset_PathX receives the shifted pose.
            pose1[0] = p1[0] + RCenter[0, 0];//P1+Rcenter output X
            pose1[1] = p1[1] + RCenter[1, 0];
            pose1[2] = p1[2] + RCenter[2, 0];
            pose1[3] = p1[3];
            pose1[4] = p1[4];
            pose1[5] = p1[5];
            pose1 = ML_Rotation_Offset_PathX(pose1, r, r2, PR_obj);//arc2 - end/start point =================================input

            pose2[0] = p2[0] + RCenter[0, 0];//P2+Rcenter output X
            pose2[1] = p2[1] + RCenter[1, 0];
            pose2[2] = p2[2] + RCenter[2, 0];
            pose2[3] = p2[3];
            pose2[4] = p2[4];
            pose2[5] = p2[5];
            pose2 = ML_Rotation_Offset_PathX(pose2, r, r2, PR_obj);//arc2 - end/start point =================================input

            //4. save
            return (pose1, pose2);

        }
        /// <summary>
        /// Offsets the three points of an arc by the ML offset in the arc frame of each point
        /// and re-orients them; collinear points are returned unchanged.
        /// </summary>
        public (double[] p1, double[] p2, double[] p3) Offset_Point_Arc(double[] p1, double[] p2, double[] p3, double[] MLOffset)
        {
            double dx = MLOffset[0], dy = MLOffset[1], r = MLOffset[2], r2 = MLOffset[3], dy_spline = MLOffset[4];
            double[] p0 = GetCircleCenter(p1, p2, p3);//Get Center point
            double l1 = GetTwoPointDistance(p1, p2), l2 = GetTwoPointDistance(p2, p3), l3 = GetTwoPointDistance(p1, p3);
            double lmax = Math.Max(l2, Math.Max(l1, l3));// add
            //0. if the points are on one line, return them unchanged
            if (Math.Abs(lmax * 2 - (l1 + l3 + l2)) < 0.0001)
                return (p1, p2, p3);
            
            // Law of cosines gives each vertex angle of the triangle p1-p2-p3: this one is at p1
            // (sides l1, l3), the next at p2 and the third at p3. With l1=3, l3=4, l2=5 the angle
            // at p1 is acos(0) = 90°.
            double AE_y_A1_WAP3 = Math.Acos((Math.Pow(l1,2) + Math.Pow(l3, 2) - Math.Pow(l2, 2)) / (2 * l1 * l3));
            double AE_y_A2_WAP1 = Math.Acos((Math.Pow(l1, 2) + Math.Pow(l2, 2) - Math.Pow(l3, 2))/ (2 * l1 * l2));
            double AE_y_A3_WAP2 = Math.Acos((Math.Pow(l3, 2) + Math.Pow(l2, 2) - Math.Pow(l1, 2)) / (2 * l3 * l2));

            //Calculate Vector between E and P1 
            MatrixCS PR_1 = new MatrixCS(3, 3);

            // The frame at p1 is built from the neighbour p2 only when the angle opposite p1 (at
            // p3) is acute. Otherwise p3 is mirrored through the centre and used as the reference,
            // so the order of the arguments to GetRotationMatrix_Arc must stay as written.
            if (AE_y_A3_WAP2 < Math.PI / 2)
            {
                PR_1 = GetRotationMatrix_Arc(p0, p1, p2);
            }
            else
            {
                double[] p4 = new double[6];
                //Reverse Direction of P3 around the center
                for (int j = 0; j < 3; ++j)
                {
                    // Mirror through the centre: p4 = 2*p0 - p3, so p4 lies diametrically opposite
                    // p3. Its orientation is copied from p3 unchanged.
                    p4[j] = p0[j] + (p0[j] - p3[j]);
                    p4[j + 3] = p3[j + 3];
                }
                PR_1 = GetRotationMatrix_Arc(p0, p1, p4);
            }

            // Here dy_spline sits in the fifth pose component, while the line and spline offsets
            // put it in the fourth. T_R is shared by all three arc points.
            double[] temp_p = new double[6] { 0, 0, 0, 0, dy_spline, 0 };
            MatrixCS T_N = MatrixCS.ConvertTSFtoH(temp_p);//input 0
            MatrixCS T_R = new MatrixCS(3, 3);//output R_n_R
            MatrixCS.extractSUBMatrix(0, 0, T_R, T_N);

            MatrixCS fix_frame = PR_1 * T_R;
            double[,] RCenter = new double[3, 1];
            double[,] PCenter = new double[3, 1];

            // The offset is (dx, 0, dy) in the rotated arc frame. The middle component is zero, so
            // the point is not shifted along that frame axis.
            RCenter[0, 0] = MLOffset[0];
            RCenter[1, 0] = 0;// z direction //
            RCenter[2, 0] = MLOffset[1];

            MatrixCS RCenter_obj = new MatrixCS(RCenter);    // Tool center.  it corresponds AngleB finger Outside RCenter
            MatrixCS PCenter_temp = fix_frame * RCenter_obj;//input R_n_R0A tool center=======================output PCenter
            PCenter = PCenter_temp.getContent();//vector output need from matrix class to array

            // Only the orientation of this result is used. The position comes from p1 plus
            // PCenter, not from the rotated pose.
            double[] arc1_mid_ML = ML_Rotation_Offset_PathY(p1, r, r2, PR_1);//arc2 - end/start point =================================input
            double[] p1_out = new double[6];

            p1_out[0] = p1[0] + PCenter[0, 0];//P1+Rcenter output X
            p1_out[1] = p1[1] + PCenter[1, 0];
            p1_out[2] = p1[2] + PCenter[2, 0];
            p1_out[3] = arc1_mid_ML[3];
            p1_out[4] = arc1_mid_ML[4];
            p1_out[5] = arc1_mid_ML[5];

            //3. calculate P2
            //Calculate Vector between E and P2
            MatrixCS PR_2 = new MatrixCS(3, 3);
            // Same rule for p2: the frame is built toward p3 when the angle at p1 is acute,
            // otherwise toward p1 mirrored through the centre.
            if (AE_y_A1_WAP3 < Math.PI / 2)
            {
                PR_2 = GetRotationMatrix_Arc(p0, p2, p3);
            }
            else
            {
                double[] p4 = new double[6];
                //Reverse Direction of P1 around the center
                for (int j = 0; j < 3; ++j)
                {
                    p4[j] = p0[j] + (p0[j] - p1[j]);
                    p4[j + 3] = p1[j + 3];
                }
                PR_2 = GetRotationMatrix_Arc(p0, p2, p4);
            }

            MatrixCS PR_p2 = PR_2 * T_R;

            double[,] RCenter_p2 = new double[3, 1];
            double[,] PCenter_p2 = new double[3, 1];

            RCenter_p2[0, 0] = MLOffset[0];
            RCenter_p2[1, 0] = 0;
            RCenter_p2[2, 0] = MLOffset[1];

            MatrixCS RCenter_obj_p2 = new MatrixCS(RCenter_p2);
            MatrixCS PCenter_obj_p2 = PR_p2 * RCenter_obj_p2;
            PCenter_p2 = PCenter_obj_p2.getContent();

            double[] arc2_end_ML = ML_Rotation_Offset_PathY(p2, r, r2, PR_2);//arc2 - end/start point =================================input
            double[] p2_out = new double[6];    //to calculate lower Y axis positions because of dy is same as PCenter_p2[2][0]

            p2_out[0] = p2[0] + PCenter_p2[0, 0];//P1+Rcenter output X
            p2_out[1] = p2[1] + PCenter_p2[1, 0];
            p2_out[2] = p2[2] + PCenter_p2[2, 0];
            p2_out[3] = arc2_end_ML[3];
            p2_out[4] = arc2_end_ML[4];
            p2_out[5] = arc2_end_ML[5];

            //Calculate Vector between E and P3 
            MatrixCS PR_3 = new MatrixCS(3, 3);
            // Same rule for p3: the frame is built toward p1 when the angle at p2 is acute,
            // otherwise toward p2 mirrored through the centre.
            if (AE_y_A2_WAP1 < Math.PI / 2)
            {
                PR_3 = GetRotationMatrix_Arc(p0, p3, p1);
            }
            else
            {
                double[] p4 = new double[6];
                //Reverse Direction of P2 around the center
                for (int j = 0; j < 3; ++j)
                {
                    p4[j] = p0[j] + (p0[j] - p2[j]);
                    p4[j + 3] = p2[j + 3];
                }
                PR_3 = GetRotationMatrix_Arc(p0, p3, p4);
            }
            MatrixCS PR_p3 = PR_3 * T_R;

            double[,] RCenter_p3 = new double[3, 1];
            double[,] PCenter_p3 = new double[3, 1];
            RCenter_p3[0, 0] = MLOffset[0];
            RCenter_p3[1, 0] = 0;// z direction //
            RCenter_p3[2, 0] = MLOffset[1];

            MatrixCS RCenter_obj_p3 = new MatrixCS(RCenter_p3);
            MatrixCS PCenter_obj_p3 = PR_p3 * RCenter_obj_p3;
            PCenter_p3 = PCenter_obj_p3.getContent();

            double[] arc3_end_ML = ML_Rotation_Offset_PathY(p3, r, r2, PR_3);//arc2 - end/start point =================================input
            double[] p3_out = new double[6];    //to calculate lower Y axis positions because of dy is same as PCenter_p2[2][0]
            p3_out[0] = p3[0] + PCenter_p3[0, 0];//P1+Rcenter output X
            p3_out[1] = p3[1] + PCenter_p3[1, 0];
            p3_out[2] = p3[2] + PCenter_p3[2, 0];
            p3_out[3] = arc3_end_ML[3];
            p3_out[4] = arc3_end_ML[4];
            p3_out[5] = arc3_end_ML[5];

            return (p1_out, p2_out, p3_out);
        }

        /// <summary>
        /// Same as Offset_Point_Arc, but builds the arc frames with GetRotationMatrix_Arc_new.
        /// </summary>
        public (double[] p1, double[] p2, double[] p3) Offset_Point_Arc_new(double[] p1, double[] p2, double[] p3, double[] MLOffset)
        {
            double dx = MLOffset[0], dy = MLOffset[1], r = MLOffset[2], r2 = MLOffset[3], dy_spline = MLOffset[4];
            double[] p0 = GetCircleCenter(p1, p2, p3);//Get Center point
            double l1 = GetTwoPointDistance(p1, p2), l2 = GetTwoPointDistance(p2, p3), l3 = GetTwoPointDistance(p1, p3);
            double lmax = Math.Max(l2, Math.Max(l1, l3));// add
            //0. if the points are on one line, return them unchanged
            if (Math.Abs(lmax * 2 - (l1 + l3 + l2)) < 0.0001)
                return (p1, p2, p3);

            double AE_y_A1_WAP3 = Math.Acos((Math.Pow(l1, 2) + Math.Pow(l3, 2) - Math.Pow(l2, 2)) / (2 * l1 * l3));
            double AE_y_A2_WAP1 = Math.Acos((Math.Pow(l1, 2) + Math.Pow(l2, 2) - Math.Pow(l3, 2)) / (2 * l1 * l2));
            double AE_y_A3_WAP2 = Math.Acos((Math.Pow(l3, 2) + Math.Pow(l2, 2) - Math.Pow(l1, 2)) / (2 * l3 * l2));

            //Calculate Vector between E and P1 
            MatrixCS PR_1 = new MatrixCS(3, 3);

            // Mirror rule as in Offset_Point_Arc: the neighbour is used when the opposite angle is
            // acute, otherwise the mirrored third point.
            if (AE_y_A3_WAP2 < Math.PI / 2)
            {
                PR_1 = GetRotationMatrix_Arc_new(p0, p1, p2);
            }
            else
            {
                double[] p4 = new double[6];
                //Reverse Direction of P3 around the center
                for (int j = 0; j < 3; ++j)
                {
                    p4[j] = p0[j] + (p0[j] - p3[j]);
                    p4[j + 3] = p3[j + 3];
                }
                PR_1 = GetRotationMatrix_Arc_new(p0, p1, p4);
            }

            double[] temp_p = new double[6] { 0, 0, 0, 0, dy_spline, 0 };
            MatrixCS T_N = MatrixCS.ConvertTSFtoH(temp_p);//input 0
            MatrixCS T_R = new MatrixCS(3, 3);//output R_n_R
            MatrixCS.extractSUBMatrix(0, 0, T_R, T_N);

            MatrixCS fix_frame = PR_1 * T_R;

            double[,] RCenter = new double[3, 1];//vector 2
            double[,] PCenter = new double[3, 1];//vector 3

            RCenter[0, 0] = MLOffset[0];
            RCenter[1, 0] = 0;// z direction //
            RCenter[2, 0] = MLOffset[1];

            MatrixCS RCenter_obj = new MatrixCS(RCenter);    // Tool center.  it corresponds AngleB finger Outside RCenter
            MatrixCS PCenter_temp = fix_frame * RCenter_obj;//input R_n_R0A tool center=======================output PCenter
            PCenter = PCenter_temp.getContent();//vector output need from matrix class to array

            double[] arc1_mid_ML = ML_Rotation_Offset_PathY(p1, r, r2, PR_1);//arc2 - end/start point =================================input
            double[] p1_out = new double[6];

            p1_out[0] = p1[0] + PCenter[0, 0];//P1+Rcenter output X
            p1_out[1] = p1[1] + PCenter[1, 0];
            p1_out[2] = p1[2] + PCenter[2, 0];
            p1_out[3] = arc1_mid_ML[3];
            p1_out[4] = arc1_mid_ML[4];
            p1_out[5] = arc1_mid_ML[5];

            //3. calculate P2
            //Calculate Vector between E and P2
            MatrixCS PR_2 = new MatrixCS(3, 3);
            if (AE_y_A1_WAP3 < Math.PI / 2)
            {
                PR_2 = GetRotationMatrix_Arc_new(p0, p2, p3);
            }
            else
            {
                double[] p4 = new double[6];
                //Reverse Direction of P1 around the center
                for (int j = 0; j < 3; ++j)
                {
                    p4[j] = p0[j] + (p0[j] - p1[j]);
                    p4[j + 3] = p1[j + 3];
                }
                PR_2 = GetRotationMatrix_Arc_new(p0, p2, p4);
            }

            MatrixCS PR_p2 = PR_2 * T_R;

            double[,] RCenter_p2 = new double[3, 1];
            double[,] PCenter_p2 = new double[3, 1];

            RCenter_p2[0, 0] = MLOffset[0];
            RCenter_p2[1, 0] = 0;
            RCenter_p2[2, 0] = MLOffset[1];

            MatrixCS RCenter_obj_p2 = new MatrixCS(RCenter_p2);
            MatrixCS PCenter_obj_p2 = PR_p2 * RCenter_obj_p2;
            PCenter_p2 = PCenter_obj_p2.getContent();

            double[] arc2_end_ML = ML_Rotation_Offset_PathY(p2, r, r2, PR_2);//arc2 - end/start point =================================input
            double[] p2_out = new double[6];    //to calculate lower Y axis positions because of dy is same as PCenter_p2[2][0]

            p2_out[0] = p2[0] + PCenter_p2[0, 0];//P1+Rcenter output X
            p2_out[1] = p2[1] + PCenter_p2[1, 0];
            p2_out[2] = p2[2] + PCenter_p2[2, 0];
            p2_out[3] = arc2_end_ML[3];
            p2_out[4] = arc2_end_ML[4];
            p2_out[5] = arc2_end_ML[5];

            //Calculate Vector between E and P3 
            MatrixCS PR_3 = new MatrixCS(3, 3);
            if (AE_y_A2_WAP1 < Math.PI / 2)
            {
                PR_3 = GetRotationMatrix_Arc_new(p0, p3, p1);
            }
            else
            {
                double[] p4 = new double[6];
                //Reverse Direction of P2 around the center
                for (int j = 0; j < 3; ++j)
                {
                    p4[j] = p0[j] + (p0[j] - p2[j]);
                    p4[j + 3] = p2[j + 3];
                }
                PR_3 = GetRotationMatrix_Arc_new(p0, p3, p4);
            }
            MatrixCS PR_p3 = PR_3 * T_R;

            double[,] RCenter_p3 = new double[3, 1];
            double[,] PCenter_p3 = new double[3, 1];
            RCenter_p3[0, 0] = MLOffset[0];
            RCenter_p3[1, 0] = 0;// z direction //
            RCenter_p3[2, 0] = MLOffset[1];

            MatrixCS RCenter_obj_p3 = new MatrixCS(RCenter_p3);
            MatrixCS PCenter_obj_p3 = PR_p3 * RCenter_obj_p3;
            PCenter_p3 = PCenter_obj_p3.getContent();

            double[] arc3_end_ML = ML_Rotation_Offset_PathY(p3, r, r2, PR_3);//arc2 - end/start point =================================input
            double[] p3_out = new double[6];    //to calculate lower Y axis positions because of dy is same as PCenter_p2[2][0]
            p3_out[0] = p3[0] + PCenter_p3[0, 0];//P1+Rcenter output X
            p3_out[1] = p3[1] + PCenter_p3[1, 0];
            p3_out[2] = p3[2] + PCenter_p3[2, 0];
            p3_out[3] = arc3_end_ML[3];
            p3_out[4] = arc3_end_ML[4];
            p3_out[5] = arc3_end_ML[5];

            return (p1_out, p2_out, p3_out);
        }


    }
}
