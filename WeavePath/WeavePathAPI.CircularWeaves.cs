/*
 * Builds weave tool paths from pose p1 to pose p2. Each pose is a six-element array with position
 * in elements 0-2 and three angles in 3-5. Circle_path samples a circle of radius amp in a local
 * plane. Each path method lays copies of that circle every freq units along local x, keeps the
 * samples whose x does not pass the p1-p2 distance, turns them into the base frame with a matrix
 * from GetRotationMatrix4 plus p1, and gives each copy angles slerped between the end
 * orientations. MultiLayer_Circular_Line and Get_Circular_Line_New also shift the path by
 * MLOffset, and Get_Circular_Line_New links successive copies with nine-point arcs; WriteLog
 * appends time-stamped text to a daily file.
 */
using System.Collections.Generic;
using System;
using WeavePath;
using System.IO;

namespace WeavePath
{

    public partial class WeavePathAPI
    {

        //KUKA MLC: p1 - Pos[0,1,2], Ori[3,4,5]
        //Multi-Layer Circular Line
        public List<double[]> MultiLayer_Circular_Line(double[] p1, double[] p2, float amp, float freq, double[] MLOffset)
        {
            // MLOffset must hold at least four values. The first two shift every position in the
            // frame of p1's angles, and the last two are added to the second and third angle of
            // every generated pose and of the end pose.
            double Offset1 = MLOffset[0];
            double Offset2 = MLOffset[1];
            double Offset3 = MLOffset[2];
            double Offset4 = MLOffset[3];

            // The three mode flags are fixed to false here, so the PlanarMode and TransitionMode
            // branches below do not run. If either PlanarMode flag were set, it would write into
            // the caller's p2 array.
            bool PlanarMode_xy = false;
            bool PlanarMode_z = false;
            bool TransitionMode = false;

            if (PlanarMode_xy)
            {
                p2[2] = p1[2];
            }

            if (PlanarMode_z)
            {
                p2[3] = p1[3];
                p2[4] = p1[4];
                p2[5] = p1[5];

            }

            // Dist bounds local x: every circle sample whose shifted x exceeds it is dropped
            // below.
            double Dist = GetTwoPointDistance(p1, p2);
            double Amp = amp;
            double Freq = freq;

            // Freq is rescaled by parity. With freq 4 the remainder is 0, so Freq is 1/(4/2) =
            // 0.5. With freq 3 the remainder is -1 (3 - 2·2, as 1.5 rounds to even), so Freq is
            // 1/((3+1)/2) = 0.5. The steps below read the original freq.
            if (Math.IEEERemainder(Freq, 2.0) == 0.0)
            {
                Freq = 1.0 / (Freq / 2.0);
            }
            else if (Math.IEEERemainder(Freq, 2.0) != 0.0)
            {
                Freq = 1.0 / ((Freq + 1.0) / 2.0);
            }

            // N1 is the number of circle copies, one every freq units of x starting at 0. Dist 10
            // and freq 2 give N1 = 5, with copies starting at x 0, 2, 4, 6 and 8. Math.Round
            // rounds halves to even, so a ratio of 2.5 gives 2.
            int N1 = (int)Math.Round(Dist / freq);

            MatrixCS m = new MatrixCS(6, 1);
            // TP holds the circle samples, with local x in row 0 and local y in row 1. Npoints
            // below equals its column count, round(2π·amp), so this method walks the whole circle,
            // from x 0 out to 2·amp and back to 0.
            MatrixCS TP = Circle_path(amp);

            int half_period = 0;

            // half_period stays 0 unless freq is above 3. freq 5 gives (int)4 / 2 + 1 = 3, and
            // freq 6 gives 3. Here only freq - 1 is cast before the integer division.
            if (freq > 3)
            {

                if (Math.IEEERemainder(freq, 2) != 0)
                {
                    half_period = (int)(freq - 1) / 2 + 1;
                }
                else if (Math.IEEERemainder(freq, 2) == 0)
                {
                    half_period = (int)(freq / 2);
                }

            }

            double[,] RotMat4 = GetRotationMatrix4(p1, p2);
            int Npoints = (int)Math.Round(Math.PI * amp * 2.0);
            // Each copy has Npoints slots. Entries are written at index (iori+1)·idx, which is at
            // most N1·Npoints - N1 and so stays in range. z is never written, so it stays 0 and
            // the third column of BaseMat adds nothing.
            double[] x = new double[N1 * Npoints]; // local x-axis coordinates
            double[] y = new double[N1 * Npoints];
            double[] z = new double[N1 * Npoints];

            // q1/q2 feed the output angles and Q1/Q2 feed the frame. With TransitionMode false,
            // both pairs come from the same angles of p1 and p2.
            Quaternion q1 = new Quaternion(p1[3], p1[4], p1[5]); // Euclidean angles to quaternions
            Quaternion q2 = new Quaternion(p2[3], p2[4], p2[5]);
            Quaternion Q1 = new Quaternion(p1[3], p1[4], p1[5]); // Euclidean angles to quaternions
            Quaternion Q2 = new Quaternion(p2[3], p2[4], p2[5]);

            if (TransitionMode)
            {
                Q1 = new Quaternion(180, 0, 180);
                Q2 = new Quaternion(180, 0, 180);
            }
            else if (!TransitionMode)
            {
                Q1 = new Quaternion(p1[3], p1[4], p1[5]);
                Q2 = new Quaternion(p2[3], p2[4], p2[5]);
            }

            Quaternion Qslerp = new Quaternion(); // position orientation
            MatrixCS EulerAngles = new MatrixCS(3, 1); // Euclidean angles
            Quaternion QslerpM = new Quaternion(); // transition orientation
            double[,] BaseMat = new double[3, 3]; // transformation matrix
            List<double[]> poses = new List<double[]>();
            // tcp starts as a copy of p1. Each loop keeps p1's position in it and swaps in the
            // interpolated angles, so GetRotationMatrix4 can build that copy's frame toward p2.
            double[] tcp = new double[6];

            for (int itcp = 0; itcp < 6; itcp++)
            {
                tcp[itcp] = p1[itcp];
            }

            // offset stays zero until the first loop fills it, then holds for every later copy and
            // for the end pose.
            double[,] offset = new double[3, 1];

            for (int iori = 0; iori < N1; iori++)
            {
                // The slerp parameter iori/(N1+1) runs from 0 to (N1-1)/(N1+1), so no copy reaches
                // p2's orientation. N1 = 5 gives 0, 1/6, ..., 4/6. Only the appended end pose
                // carries p2's angles.
                Qslerp = SlerpInterp(ref q1, ref q2, (double)iori / (N1 + 1), 1.0 / (N1 + 1), false); // position orientation
                QslerpM = SlerpInterp(ref Q1, ref Q2, (double)iori / (N1 + 1), 1.0 / (N1 + 1), false); // transition orientation
                // Elements 0-2 of VecRQ stay 0, so only the interpolated angles feed
                // ConvertTSFtoH.
                double[] VecRQ = new double[6]; // z-y-x euler angles rotation: RZ(gamma)_RY(beta)_RX(alpha)
                VecRQ[3] = QslerpM.toEulerVec().getElement(0, 0);
                VecRQ[4] = QslerpM.toEulerVec().getElement(1, 0);
                VecRQ[5] = QslerpM.toEulerVec().getElement(2, 0);

                MatrixCS VecRQM = MatrixCS.ConvertTSFtoH(VecRQ);

                tcp[0] = p1[0];
                tcp[1] = p1[1];
                tcp[2] = p1[2];
                tcp[3] = QslerpM.toEulerVec().getElement(0, 0);
                tcp[4] = QslerpM.toEulerVec().getElement(1, 0);
                tcp[5] = QslerpM.toEulerVec().getElement(2, 0);

                // BaseMat is rebuilt per copy because tcp's angles change with the slerp. It maps
                // local (x, y, z) into the base frame.
                double[,] RotMatrix4 = GetRotationMatrix4(tcp, p2);
                BaseMat = RotMatrix4;

                // The layer offset is worked out once, at slerp parameter 0, so it follows p1's
                // angles. The local vector ((Offset1 - Offset2)/√2, 0, (-Offset1 - Offset2)/√2) is
                // multiplied by the 3x3 block taken from VecRQM. Offset1 = √2 and Offset2 = 0 give
                // the local vector (1, 0, -1).
                if (iori == 0)
                {
                    MatrixCS m1 = new MatrixCS(RotMat4);
                    MatrixCS temp_m = new MatrixCS(3, 3);
                    MatrixCS.extractSUBMatrix(0, 0, temp_m, VecRQM);
                    double[,] dis = new double[3, 1];
                    dis[0, 0] = Offset1 / Math.Sqrt(2.0) - Offset2 / Math.Sqrt(2.0);
                    dis[1, 0] = 0;
                    dis[2, 0] = -1.0 * Offset1 / Math.Sqrt(2.0) - Offset2 / Math.Sqrt(2.0);
                    MatrixCS dis_m = new MatrixCS(dis);
                    MatrixCS temp_m2 = temp_m * dis_m;
                    offset = temp_m2.getContent();
                }

                // Each sample's local x is the copy start iori·freq plus the circle's x. A sample
                // exactly at Dist is still kept, and the last copies can lose their far side.
                for (int idx = 0; idx < Npoints; idx++)
                {
                    x[iori * idx + idx] = iori * freq + TP.getElement(0, idx); // x-axis coordinate after deformation
                    y[iori * idx + idx] = TP.getElement(1, idx); // y-axis coordinate after deformation -> amplitude
                                                                 // z remains the same

                    if (x[iori * idx + idx] <= (Dist))  // x=Dist -> TCP going out from p2point
                    {
                        // Position is BaseMat times (x, y, z), plus p1, plus the layer offset.
                        // Each row writes one base-frame coordinate into m.
                        m.setElement(0, 0, x[iori * idx + idx] * BaseMat[0, 0] + y[iori * idx + idx] * BaseMat[0, 1] + z[iori * idx + idx] * BaseMat[0, 2] + p1[0] + offset[0, 0]);
                        m.setElement(1, 0, x[iori * idx + idx] * BaseMat[1, 0] + y[iori * idx + idx] * BaseMat[1, 1] + z[iori * idx + idx] * BaseMat[1, 2] + p1[1] + offset[1, 0]);
                        m.setElement(2, 0, x[iori * idx + idx] * BaseMat[2, 0] + y[iori * idx + idx] * BaseMat[2, 1] + z[iori * idx + idx] * BaseMat[2, 2] + p1[2] + offset[2, 0]);
                        // Orientation
                        if (!PlanarMode_z)
                        {
                            // All kept samples of one copy share that copy's slerped angles, with
                            // Offset3 and Offset4 added to the second and third angle.
                            for (int j = 0; j < 3; j++)
                            {
                                EulerAngles.setElement(j, 0, Qslerp.toEulerVec().getElement(j, 0));
                            }
                            m.setElement(3, 0, EulerAngles.getElement(0, 0));
                            m.setElement(4, 0, EulerAngles.getElement(1, 0) + Offset3);
                            m.setElement(5, 0, EulerAngles.getElement(2, 0) + Offset4);
                        }
                        else if (PlanarMode_z)
                        {
                            m.setElement(3, 0, p1[3]);
                            m.setElement(4, 0, p1[4]);
                            m.setElement(5, 0, p1[5]);
                        }

                        // m is one 6x1 matrix reused for every sample, so each pose is copied into
                        // its own new array before it is added.
                        double[] temp = new double[6];
                        for (int count = 0; count < 6; count++)
                        {
                            temp[count] = m.getElement(count, 0);
                        }

                        poses.Add(temp);
                    }
                }
            }

            // The end pose is p2 moved by the same offset, with Offset3 and Offset4 on its second
            // and third angles. It is added even when N1 is 0.
            double[] offsetP2 = new double[6];
            offsetP2[0] = p2[0] + offset[0, 0];
            offsetP2[1] = p2[1] + offset[1, 0];
            offsetP2[2] = p2[2] + offset[2, 0];
            offsetP2[3] = p2[3];
            offsetP2[4] = p2[4] + Offset3;
            offsetP2[5] = p2[5] + Offset4;
            poses.Add(offsetP2);
            return poses;
        }


        /// <summary>
        /// Samples a circle of radius amp centred at local (amp, 0) that starts and ends at (0, 0).
        /// Row 0 is amp(1 + cos θ), row 1 is amp·sin θ and row 2 is 0, with θ stepping evenly from
        /// 180° to -180°. There are round(2π·amp) columns: amp 2 gives 13 columns 30° apart, where
        /// column 3 (θ 90°) is (2, 2) and column 6 (θ 0°) is (4, 0). Rows 3-5 are not set here.
        /// </summary>
        public MatrixCS Circle_path(float amp)
        {
            List<double[]> poses = new List<double[]>();
            
            int _circlePointsCount = (int)Math.Round(Math.PI * amp * 2);

            double degree  = 0;//beta
            double degreeA = 180;//θ range from 180 to -180
            double degreeB = -180;//θ
            // degreeC is the full sweep of -360°. Dividing it by count - 1 puts the first and last
            // sample at θ 180° and -180°, which is the same point.
            double degreeC = degreeB - degreeA;
            
            MatrixCS m = new MatrixCS(6, _circlePointsCount);
            for ( int i = 0;i < _circlePointsCount; i ++)
            {
                degree = degreeA + degreeC/(_circlePointsCount - 1)*i;//beta
                m.setElement(0,i, amp * (1.0 + Math.Cos(MatrixCS.ToRadians(degree))));
                m.setElement(1, i, amp * Math.Sin(MatrixCS.ToRadians(degree)));
                m.setElement(2, i, 0.0);
            }
            return m;

        }
        /// <summary>
        /// Same stepping, framing and slerp as MultiLayer_Circular_Line, but with no layer offset
        /// and with only the first round(π·amp) samples of each circle.
        /// </summary>
        public List<double[]> Get_Circular_Line(double[] p1, double[] p2, float amp, float freq)
        {
            // These flags are fixed to false, so the planar branches leave p2 untouched.
            bool PlanarMode_xy = false;
            bool PlanarMode_z = false;
            bool TransitionMode = false;

            if (PlanarMode_xy)
            {
                p2[2] = p1[2];
            }

            if (PlanarMode_z)
            {
                p2[3] = p1[3];
                p2[4] = p1[4];
                p2[5] = p1[5];

            }

            double Dist = GetTwoPointDistance(p1, p2);
            double Amp = amp;
            double Freq = freq;

            // Same parity rescale as above; freq 4 or 3 both give Freq 0.5.
            if (Math.IEEERemainder(Freq, 2.0) == 0.0)
            {
                Freq = 1.0 / (Freq / 2.0);
            }
            else if (Math.IEEERemainder(Freq, 2.0) != 0.0)
            {
                Freq = 1.0 / ((Freq + 1.0) / 2.0);
            }


            // One circle copy every freq units of x; Dist 10 and freq 2 give 5 copies.
            int N1 = (int)Math.Round(Dist / freq);


            MatrixCS m = new MatrixCS(6, 1);
            MatrixCS TP = Circle_path(amp);

            int half_period = 0;

            if (freq > 3)
            {

                if (Math.IEEERemainder(freq, 2) != 0)
                {
                    // Here the whole expression is cast, so freq 5.5 gives (int)3.25 = 3.
                    half_period = (int)((freq - 1) / 2 + 1);
                }
                else if (Math.IEEERemainder(freq, 2) == 0)
                {
                    half_period = (int)(freq / 2);
                }

            }

            double[,] RotMat4 = GetRotationMatrix4(p1, p2);
            // Only about half the circle is used: amp 2 gives 6 of Circle_path's 13 samples, θ
            // 180° down to 30°. Local x rises from 0 to about 3.73 and y rises, peaks and falls.
            int Npoints = (int)Math.Round(Math.PI * amp);
            double[] x = new double[N1 * Npoints]; // local x-axis coordinates
            double[] y = new double[N1 * Npoints];
            double[] z = new double[N1 * Npoints];

            Quaternion q1 = new Quaternion(p1[3], p1[4], p1[5]); // Euclidean angles to quaternions
            Quaternion q2 = new Quaternion(p2[3], p2[4], p2[5]);
            Quaternion Q1 = new Quaternion(p1[3], p1[4], p1[5]); // Euclidean angles to quaternions
            Quaternion Q2 = new Quaternion(p2[3], p2[4], p2[5]);

            if (TransitionMode)
            {
                Q1 = new Quaternion(180, 0, 180);
                Q2 = new Quaternion(180, 0, 180);
            }
            else if (!TransitionMode)
            {
                Q1 = new Quaternion(p1[3], p1[4], p1[5]);
                Q2 = new Quaternion(p2[3], p2[4], p2[5]);
            }

            Quaternion Qslerp = new Quaternion(); // position orientation
            MatrixCS EulerAngles = new MatrixCS(3, 1); // Euclidean angles
            Quaternion QslerpM = new Quaternion(); // transition orientation
            double[,] BaseMat = new double[3, 3]; // transformation matrix
            List<double[]> poses = new List<double[]>();
            double[] tcp = new double[6];

            for (int itcp = 0; itcp < 6; itcp++)
            {
                tcp[itcp] = p1[itcp];
            }

            // Each copy starts iori·freq further along local x and uses the orientation slerped at
            // iori/(N1+1).
            for (int iori = 0; iori < N1; iori++)
            {
                Qslerp = SlerpInterp(ref q1, ref q2, (double)iori / (N1 + 1), 1.0 / (N1 + 1), false); // position orientation
                QslerpM = SlerpInterp(ref Q1, ref Q2, (double)iori / (N1 + 1), 1.0 / (N1 + 1), false); // transition orientation

                double[] VecRQ = new double[6]; // z-y-x euler angles rotation: RZ(gamma) R_Y(beta) R_X(alpha)
                VecRQ[3] = QslerpM.toEulerVec().getElement(0, 0);
                VecRQ[4] = QslerpM.toEulerVec().getElement(1, 0);
                VecRQ[5] = QslerpM.toEulerVec().getElement(2, 0);

                MatrixCS VecRQM = MatrixCS.ConvertTSFtoH(VecRQ);

                tcp[0] = p1[0];
                tcp[1] = p1[1];
                tcp[2] = p1[2];
                tcp[3] = QslerpM.toEulerVec().getElement(0, 0);
                tcp[4] = QslerpM.toEulerVec().getElement(1, 0);
                tcp[5] = QslerpM.toEulerVec().getElement(2, 0);

                double[,] RotMatrix4 = GetRotationMatrix4(tcp, p2);

                BaseMat = RotMatrix4;

                for (int idx = 0; idx < Npoints; idx++)
                {
                    x[iori * idx + idx] = iori * freq + TP.getElement(0, idx); // x-axis coordinate after deformation
                    y[iori * idx + idx] = TP.getElement(1, idx); // y-axis coordinate after deformation -> amplitude
                                                                 // z remains the same

                    if (x[iori * idx + idx] <= (Dist))  // x=Dist -> TCP going out from p2point
                    {
                        // Position is BaseMat times (x, y, z) plus p1, with no offset in this
                        // method.
                        m.setElement(0, 0, x[iori * idx + idx] * BaseMat[0, 0] + y[iori * idx + idx] * BaseMat[0, 1] + z[iori * idx + idx] * BaseMat[0, 2] + p1[0]);
                        m.setElement(1, 0, x[iori * idx + idx] * BaseMat[1, 0] + y[iori * idx + idx] * BaseMat[1, 1] + z[iori * idx + idx] * BaseMat[1, 2] + p1[1]);
                        m.setElement(2, 0, x[iori * idx + idx] * BaseMat[2, 0] + y[iori * idx + idx] * BaseMat[2, 1] + z[iori * idx + idx] * BaseMat[2, 2] + p1[2]);
                        // Orientation
                        if (!PlanarMode_z)
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                EulerAngles.setElement(j, 0, Qslerp.toEulerVec().getElement(j, 0)); // Quaternions to Euclidean angles
                            }

                            m.setElement(3, 0, EulerAngles.getElement(0, 0)); // alpha
                            m.setElement(4, 0, EulerAngles.getElement(1, 0)); // beta
                            m.setElement(5, 0, EulerAngles.getElement(2, 0)); // gamma
                        }
                        else if (PlanarMode_z)
                        {
                            m.setElement(3, 0, p1[3]);
                            m.setElement(4, 0, p1[4]);
                            m.setElement(5, 0, p1[5]);
                        }

                        double[] temp = new double[6];
                        for (int count = 0; count < 6; count++)
                        {
                            temp[count] = m.getElement(count, 0);
                        }

                        poses.Add(temp);
                    }
                }
            }

            // The caller's own p2 array is appended as the last pose, not a copy, so later changes
            // to p2 show in the list.
            poses.Add(p2);
            return poses;
        }


        /// <summary>
        /// Appends logMsg to a file named by today's date as yyyyMMdd.txt, in the folder Log2
        /// relative to the working directory, creating both if needed. Each entry is HH:mm:ss,
        /// three spaces, the message and then an empty line.
        /// </summary>
        public void WriteLog(string logMsg)
        {
            string path = "Log2";

            string file_name;
            // Month and day are padded to two digits, so the fifth of a month gives 05.
            file_name = DateTime.Now.Year.ToString()
                + int.Parse(DateTime.Now.Month.ToString()).ToString("00")
                + int.Parse(DateTime.Now.Day.ToString()).ToString("00")
                + ".txt";

            string write_msg;
            // The time stamp uses the same two-digit padding for hour, minute and second.
            write_msg = int.Parse(DateTime.Now.Hour.ToString()).ToString("00")
                + ":"
                + int.Parse(DateTime.Now.Minute.ToString()).ToString("00")
                + ":"
                + int.Parse(DateTime.Now.Second.ToString()).ToString("00");

            //ディレクトリが存在しなければ作成する
            if (Directory.Exists(path) == false)
            {
                Directory.CreateDirectory(path);
            }

            //指定したファイルが存在しているか確認する
            if (File.Exists(path + @"\" + file_name) == false)
            {
                //ファイルが無ければ作る
                File.Create(path + @"\" + file_name).Close();
            }

            //Log フォルダにログファイルを保存する
            using (StreamWriter sw = File.AppendText(path + @"\" + file_name))
            {
                // Write puts the time stamp and message on one line, and the extra WriteLine
                // leaves a blank line between entries.
                sw.Write(write_msg + "   ");
                sw.WriteLine(logMsg);
                sw.WriteLine("");
            }
        }


        /// <summary>
        /// Same path as MultiLayer_Circular_Line, with the same MLOffset rules, but each copy uses
        /// only round(π·amp) circle samples. A nine-point arc also joins the last kept sample of
        /// one copy to the first sample of the next.
        /// </summary>
        public List<double[]> Get_Circular_Line_New(double[] p1, double[] p2, float amp, float freq, double[] MLOffset)
        {
            double Offset1 = MLOffset[0];
            double Offset2 = MLOffset[1];
            double Offset3 = MLOffset[2];
            double Offset4 = MLOffset[3];


            bool PlanarMode_xy = false;
            bool PlanarMode_z = false;
            bool TransitionMode = false;
            if (PlanarMode_xy)
            {
                p2[2] = p1[2];
            }

            if (PlanarMode_z)
            {
                p2[3] = p1[3];
                p2[4] = p1[4];
                p2[5] = p1[5];

            }

            double Dist = GetTwoPointDistance(p1, p2);
            double Amp = amp;
            double Freq = freq;

            if (Math.IEEERemainder(Freq, 2.0) == 0.0)
            {
                Freq = 1.0 / (Freq / 2.0);
            }
            else if (Math.IEEERemainder(Freq, 2.0) != 0.0)
            {
                Freq = 1.0 / ((Freq + 1.0) / 2.0);
            }

            int N1 = (int)Math.Round(Dist / freq);

            MatrixCS m = new MatrixCS(6, 1);
            MatrixCS TP = Circle_path(amp);

            int half_period = 0;

            if (freq > 3)
            {

                if (Math.IEEERemainder(freq, 2) != 0)
                {
                    half_period = (int)((freq - 1) / 2 + 1);
                }
                else if (Math.IEEERemainder(freq, 2) == 0)
                {
                    half_period = (int)(freq / 2);
                }

            }

            double[,] RotMat4 = GetRotationMatrix4(p1, p2);
            int Npoints = (int)Math.Round(Math.PI * amp);
            double[] x = new double[N1 * Npoints]; // local x-axis coordinates
            double[] y = new double[N1 * Npoints];
            double[] z = new double[N1 * Npoints];

            Quaternion q1 = new Quaternion(p1[3], p1[4], p1[5]); // Euclidean angles to quaternions
            Quaternion q2 = new Quaternion(p2[3], p2[4], p2[5]);
            Quaternion Q1 = new Quaternion(p1[3], p1[4], p1[5]); // Euclidean angles to quaternions
            Quaternion Q2 = new Quaternion(p2[3], p2[4], p2[5]);

            if (TransitionMode)
            {
                Q1 = new Quaternion(180, 0, 180);
                Q2 = new Quaternion(180, 0, 180);
            }
            else if (!TransitionMode)
            {
                Q1 = new Quaternion(p1[3], p1[4], p1[5]);
                Q2 = new Quaternion(p2[3], p2[4], p2[5]);
            }

            Quaternion Qslerp = new Quaternion(); // position orientation
            MatrixCS EulerAngles = new MatrixCS(3, 1); // Euclidean angles
            Quaternion QslerpM = new Quaternion(); // transition orientation
            double[,] BaseMat = new double[3, 3]; // transformation matrix
            List<double[]> poses = new List<double[]>();
            double[] tcp = new double[6];

            for (int itcp = 0; itcp < 6; itcp++)
            {
                tcp[itcp] = p1[itcp];
            }

            double[,] offset = new double[3, 1];

            // point_a and point_b take the positions of the last and second-last kept samples of a
            // copy. point_c takes the first sample of the next copy, and the arc is built from
            // these three.
            double[] point_a = new double[3];
            double[] point_b = new double[3];
            double[] point_c = new double[3];

            for (int iori = 0; iori < N1; iori++)
            {
                Qslerp = SlerpInterp(ref q1, ref q2, (double)iori / (N1 + 1), 1.0 / (N1 + 1), false); // position orientation
                QslerpM = SlerpInterp(ref Q1, ref Q2, (double)iori / (N1 + 1), 1.0 / (N1 + 1), false); // transition orientation
                double[] VecRQ = new double[6]; // z-y-x euler angles rotation: RZ(gamma) R_Y(beta) R_X(alpha)
                VecRQ[3] = QslerpM.toEulerVec().getElement(0, 0);
                VecRQ[4] = QslerpM.toEulerVec().getElement(1, 0);
                VecRQ[5] = QslerpM.toEulerVec().getElement(2, 0);

                MatrixCS VecRQM = MatrixCS.ConvertTSFtoH(VecRQ);

                tcp[0] = p1[0];
                tcp[1] = p1[1];
                tcp[2] = p1[2];
                tcp[3] = QslerpM.toEulerVec().getElement(0, 0);
                tcp[4] = QslerpM.toEulerVec().getElement(1, 0);
                tcp[5] = QslerpM.toEulerVec().getElement(2, 0);

                double[,] RotMatrix4 = GetRotationMatrix4(tcp, p2);

                BaseMat = RotMatrix4;

                if (iori == 0)
                {
                    MatrixCS m1 = new MatrixCS(RotMat4);
                    MatrixCS temp_m = new MatrixCS(3, 3);
                    MatrixCS.extractSUBMatrix(0, 0, temp_m, VecRQM);
                    double[,] dis = new double[3, 1];
                    dis[0, 0] = Offset1 / Math.Sqrt(2.0) - Offset2 / Math.Sqrt(2.0);
                    dis[1, 0] = 0;
                    dis[2, 0] = -1.0 * Offset1 / Math.Sqrt(2.0) - Offset2 / Math.Sqrt(2.0);
                    MatrixCS dis_m = new MatrixCS(dis);
                    MatrixCS temp_m2 = temp_m * dis_m;
                    offset = temp_m2.getContent();
                }

                // x grows along the half-circle, so the samples kept by the x <= Dist filter below
                // are the first ones of the loop; lastKept is the index of the last of them.
                int lastKept = Npoints - 1;
                while (lastKept > 0 && iori * freq + TP.getElement(0, lastKept) > Dist) lastKept--;

                for (int idx = 0; idx < Npoints; idx++)
                {
                    x[iori * idx + idx] = iori * freq + TP.getElement(0, idx); // x-axis coordinate after deformation
                    y[iori * idx + idx] = TP.getElement(1, idx); // y-axis coordinate after deformation -> amplitude
                                                                 // z remains the same

                    if (x[iori * idx + idx] <= (Dist))  // x=Dist -> TCP going out from p2point
                    {
                        m.setElement(0, 0, x[iori * idx + idx] * BaseMat[0, 0] + y[iori * idx + idx] * BaseMat[0, 1] + z[iori * idx + idx] * BaseMat[0, 2] + p1[0] + offset[0, 0]);
                        m.setElement(1, 0, x[iori * idx + idx] * BaseMat[1, 0] + y[iori * idx + idx] * BaseMat[1, 1] + z[iori * idx + idx] * BaseMat[1, 2] + p1[1] + offset[1, 0]);
                        m.setElement(2, 0, x[iori * idx + idx] * BaseMat[2, 0] + y[iori * idx + idx] * BaseMat[2, 1] + z[iori * idx + idx] * BaseMat[2, 2] + p1[2] + offset[2, 0]);
                        // Orientation
                        if (!PlanarMode_z)
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                EulerAngles.setElement(j, 0, Qslerp.toEulerVec().getElement(j, 0)); // Quaternions to Euclidean angles
                            }
                            m.setElement(3, 0, EulerAngles.getElement(0, 0)); // alpha
                            m.setElement(4, 0, EulerAngles.getElement(1, 0) + Offset3); // beta
                            m.setElement(5, 0, EulerAngles.getElement(2, 0) + Offset4); // gamma
                        }
                        else if (PlanarMode_z)
                        {
                            m.setElement(3, 0, p1[3]);
                            m.setElement(4, 0, p1[4]);
                            m.setElement(5, 0, p1[5]);
                        }

                        double[] temp = new double[6];
                        for (int count = 0; count < 6; count++)
                        {
                            temp[count] = m.getElement(count, 0);
                        }

                        // This check runs before the arc step, so at idx 0 point_a still holds the
                        // previous copy's last kept sample, unless lastKept is 0 for this copy.
                        if (idx == lastKept)
                        {
                            point_a[0] = temp[0];
                            point_a[1] = temp[1];
                            point_a[2] = temp[2];
                        }

                        // When lastKept is 0 this index is -1, so point_b keeps its older value.
                        if (idx == lastKept - 1)
                        {
                            point_b[0] = temp[0];
                            point_b[1] = temp[1];
                            point_b[2] = temp[2];
                        }

                        // The arc is inserted only from the second copy on, and only when that
                        // copy's first sample passes the Dist filter. Its centre is the midpoint
                        // of point_a and point_c, and its radius is half their distance.
                        if (iori > 0 && idx == 0)
                        {

                            point_c[0] = temp[0];
                            point_c[1] = temp[1];
                            point_c[2] = temp[2];

                            double[] Veccu = VectSubtraction(point_a, point_c);
                            double[] Vecpc = VectAddition(point_a, point_c);
                            double[] centerpoint = new double[3];
                            for (int i = 0; i < 3; i++)
                            {
                                centerpoint[i] = Vecpc[i] / 2;
                            }

                            double Radius = GetTwoPointDistance(centerpoint, point_a);
                            double[] Veccentercru = VectSubtraction(point_a, centerpoint);
                            double[] Veccentercb = VectSubtraction(point_b, centerpoint);

                            // Vecn is normal to the plane through the centre, point_a and point_b.
                            // Vec_n = Vecn × (point_a - centre) lies in that plane, perpendicular
                            // to point_a - centre, and its dot product with point_b - centre is
                            // never positive. So the arc bulges away from point_b's side. This
                            // plane exists only when point_b is off the line through point_a and
                            // point_c.
                            double[] Vecn = vecCross(Veccentercb, Veccentercru);
                            Vecn = unitVec(Vecn);
                            double[] Vec_n = vecCross(Vecn, Veccentercru);
                            Vec_n = unitVec(Vec_n);

                            Veccu = unitVec(Veccu);
                            // θ = i·π/9 for i from 0 to 8. θ 0 gives point_a exactly (centre +
                            // Radius·unit(point_a - point_c)), and the last arc point is at 8π/9.
                            // point_c itself (θ = π) is added right after, as temp. Arc points
                            // take tcp's angles, this copy's slerped frame angles, without Offset3
                            // or Offset4.
                            int maxpoints = 9;
                            for (int i = 0; i < maxpoints; i++)
                            {
                                double theta = Math.PI / maxpoints * i;
                                double[] tcp1 = new double[6];

                                tcp1[0] = centerpoint[0] + Radius * Math.Cos(theta) * Veccu[0] + Radius * Math.Sin(theta) * Vec_n[0];
                                tcp1[1] = centerpoint[1] + Radius * Math.Cos(theta) * Veccu[1] + Radius * Math.Sin(theta) * Vec_n[1];
                                tcp1[2] = centerpoint[2] + Radius * Math.Cos(theta) * Veccu[2] + Radius * Math.Sin(theta) * Vec_n[2];
                                tcp1[3] = tcp[3];
                                tcp1[4] = tcp[4];
                                tcp1[5] = tcp[5];
                                poses.Add(tcp1);
                            }
                        }

                        poses.Add(temp);
                    }
                }
            }

            // The end pose is p2 shifted by the same layer offset, with Offset3 and Offset4 on its
            // second and third angles.
            double[] offsetP2 = new double[6];
            offsetP2[0] = p2[0] + offset[0, 0];
            offsetP2[1] = p2[1] + offset[1, 0];
            offsetP2[2] = p2[2] + offset[2, 0];
            offsetP2[3] = p2[3];
            offsetP2[4] = p2[4] + Offset3;
            offsetP2[5] = p2[5] + Offset4;
            poses.Add(offsetP2);
            return poses;
        }
    }

}
