/*
 * Builds lists of six-value poses (X, Y, Z, then angles A, B, C) that weave from a start pose to
 * an end pose for multi-layer paths. The two line methods first shift both end poses by a layer
 * offset. CC and CD from MLOffset form a vector across the travel direction, which is turned by an
 * extra A rotation and the start-to-end frame, and CL and AL are then applied through the
 * ML_Rotation_Offset helpers. Next the line methods either hand the shifted poses to
 * MultiLayer_Zigzag_Line_Corner_2, when Check_Corner accepts the original points, or sample the
 * line themselves. Every method slerps orientation between the two end orientations with
 * SlerpInterp. Each also takes a local frame from GetRotationMatrix4 or GetRotationMatrix5,
 * stepping along column 0 and swinging sideways along column 1. Each returned list ends with the
 * end pose, shifted or as given.
 */
using System;
using System.Collections.Generic;

namespace WeavePath
{
    public partial class WeavePathAPI
    {

        /// <summary>
        /// TMCraft Multi-layers Weaving. Zigzag line with rotation
        /// </summary>
        /// <param name="p1">start point</param>
        /// <param name="p2">end point</param>
        /// <param name="amp">amplitude</param>
        /// <param name="freq">frequency</param>
        /// <param name="MLOffset">offsets CC, CD, CL, AL and A rotation</param>
        /// <returns></returns>
        ///

        public List<double[]> MultiLayer_Zigzag_Line(double[] p1, double[] p2, float amp, float freq, double[] MLOffset)
        {
            // The step length is never below 1: any freq of 1 or less is replaced by 1, so freq
            // 0.5 gives frequency 1 while freq 3 keeps 3.
            float frequency = 1f;
            if (freq > 1f)
            {
                frequency = freq;
            }
            // MLOffset must hold at least five values; indices 0 to 4 are read as CC, CD, CL, AL
            // and the extra A rotation, and a shorter array throws IndexOutOfRangeException here.
            double CC = MLOffset[0];
            double CD = MLOffset[1];
            double CL = MLOffset[2];
            double AL = MLOffset[3];
            double atA = MLOffset[4];
            double d = GetTwoPointDistance(p1, p2);
            // Start and end closer than 0.01 return a one-element list holding the caller's p2
            // array itself, with no layer offset or CL/AL applied.
            if (d < 0.01)
            {
                List<double[]> samepoint = new List<double[]>();
                samepoint.Add(p2);
                return samepoint;
            }
            // A segment shorter than the requested freq but at least 1 long shrinks the step to
            // the segment length, so it still gets samples; freq 5 over d 3 gives frequency 3. The
            // test compares against the raw freq, so a freq at or below 1 never triggers it.
            if (d < freq && d >= 1)
            {
                frequency = (float)d;
            }
            bool anglefix = false;//if true, the orientation will be fixed to the orientation of p1
            bool zfix = false;    //if true, the height will be fixed to the height of p1
            // Both flags are constant false here, so p2 keeps its own height and orientation;
            // turning either on would write into the caller's p2 array.
            if (zfix == true)
            {
                p2[2] = p1[2];
            }
            else { }
            if (anglefix == true)
            {
                p2[3] = p1[3];
                p2[4] = p1[4];
                p2[5] = p1[5];
            }
            else { }
            double[,] moffsetvec = new double[3, 1]; //matrix for location offset
            double[,] morientationvec = new double[3, 1]; //matrix for orientation
            double[] p1offset = new double[6];  //points coordinates after consideration of L
            double[] p2offset = new double[6];
            double[] p1offsetMov = new double[6];   //points coordinates after consideration of L and using for rotation
            double[] p2offsetMov = new double[6];

            // Frame of the segment from the original p1 to p2; it carries the cross offset below
            // into world coordinates.
            double[,] morienvec = GetRotationMatrix4(p1, p2);
            // Pose with only the A angle set, turned into a 4x4 homogeneous matrix so that its 3x3
            // rotation block can be applied before the segment frame.
            double[] atAvec = new double[6];  //XYZ Euler
            atAvec[0] = 0;
            atAvec[1] = 0;
            atAvec[2] = 0;
            atAvec[3] = atA;
            atAvec[4] = 0;
            atAvec[5] = 0;
            MatrixCS atAFrame = MatrixCS.ConvertTSFtoH(atAvec);   //4x4 H
            MatrixCS atAMatrix = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, atAMatrix, atAFrame); //3x3 Rotation Matrix for A rotation
            MatrixCS orienMatrix = new MatrixCS(morienvec);
            // Segment frame times the A rotation: the offset vector is first turned by atA in the
            // local frame, then carried into the segment frame.
            MatrixCS orienAMatrix = orienMatrix * atAMatrix;
            double[,] moffsetvecA = new double[3, 1];
            // The offset lies across the travel direction: component 0 (along the path) is 0,
            // component 1 is (CC - CD)/√2 and component 2 is -(CC + CD)/√2, so CC and CD are each
            // split at 45 degrees between the two cross axes. Example: CC 2, CD 0 gives (0, 1.414,
            // -1.414); CC 1, CD 1 gives (0, 0, -1.414).
            moffsetvecA[0, 0] = 0;
            moffsetvecA[1, 0] = CC / Math.Sqrt(2) - CD / Math.Sqrt(2);
            moffsetvecA[2, 0] = -CC / Math.Sqrt(2) - CD / Math.Sqrt(2);
            MatrixCS moffsetvecAM = new MatrixCS(moffsetvecA);
            MatrixCS moffsetvecAMover = orienAMatrix * moffsetvecAM;
            moffsetvec = moffsetvecAMover.getContent();
            // The same rotated offset is added to both end positions, so the shifted segment stays
            // parallel to the original; the angles are copied unchanged.
            p1offset[0] = p1[0] + moffsetvec[0, 0];
            p1offset[1] = p1[1] + moffsetvec[1, 0];
            p1offset[2] = p1[2] + moffsetvec[2, 0];
            p1offset[3] = p1[3];
            p1offset[4] = p1[4];
            p1offset[5] = p1[5];
            p2offset[0] = p2[0] + moffsetvec[0, 0];
            p2offset[1] = p2[1] + moffsetvec[1, 0];
            p2offset[2] = p2[2] + moffsetvec[2, 0];
            p2offset[3] = p2[3];
            p2offset[4] = p2[4];
            p2offset[5] = p2[5];
            // CL and AL are applied here through ML_Rotation_Offset_PathX, which also gets the
            // segment frame without the A rotation; its results are the poses the rest of the
            // method works from.
            p1offsetMov = ML_Rotation_Offset_PathX(p1offset, CL, AL, orienMatrix);
            p2offsetMov = ML_Rotation_Offset_PathX(p2offset, CL, AL, orienMatrix);

            //Check p1 and p2 whether they are in x, y and z axis. If it is, use another waypoints generator method to generate waypoints that only has 1 point, which moves along x axis.
            if (Check_Corner(p1, p2) && amp > 0)
            {
                // The corner test runs on the original p1 and p2, but the corner generator
                // receives the shifted poses and the adjusted frequency. With amp 0 this branch is
                // skipped, so the method reaches the zero-amplitude return below.
                return MultiLayer_Zigzag_Line_Corner_2(p1offsetMov, p2offsetMov, amp, frequency, MLOffset);
            }
            else
            {   //not corner
                double twopointdistance = GetTwoPointDistance(p1offsetMov, p2offsetMov); //calculate the distance between p1 and p2
                double amplitude = amp;
                double frequency1 = frequency;
                // Samples are half a step apart along the path: round(2·distance/frequency).
                // Example: distance 10 and frequency 2 give 10 samples at 0, 1, ..., 9. Math.Round
                // sends halves to the even neighbour, and a count of 0 leaves only the end pose in
                // the list.
                int numberofsample = (int)Math.Round(twopointdistance * 2 / frequency1);   //number of waypoints according to distance and frequency
                //Creates a matrix that stores 6 elements in the middle will be rotated
                MatrixCS elements_mv = new MatrixCS(6, 1);  // a six-element vector x y z make sure always be x along the direction from p1 to p2. Y along up/down. Z left/right
                                                            //gets the rotation angles and distance from start point to end point
                double[,] moriend = GetRotationMatrix4(p1offsetMov, p2offsetMov);

                // index_prepare holds the along-path offset, cosW the side offset on frame column
                // 1 and sinW the offset on column 2; sinW keeps its default 0, so samples swing in
                // a single plane.
                double[] index_prepare = new double[numberofsample];  //the x along the path
                double[] sinW = new double[numberofsample];             //store z
                double[] cosW = new double[numberofsample];             //store y
                                                                        //define quaternion for auto rotation
                Quaternion q1 = new Quaternion(p1offsetMov[3], p1offsetMov[4], p1offsetMov[5]);
                Quaternion qend = new Quaternion(p2offsetMov[3], p2offsetMov[4], p2offsetMov[5]);
                Quaternion q1b = new Quaternion(p1offsetMov[3], p1offsetMov[4], p1offsetMov[5]);
                Quaternion q1bend = new Quaternion(p2offsetMov[3], p2offsetMov[4], p2offsetMov[5]);
                Quaternion tempq0 = new Quaternion();
                MatrixCS temp_euler_vec = new MatrixCS(3, 1);
                Quaternion tempq0b = new Quaternion();
                double[,] rotationmatrix = new double[3, 3];
                List<double[]> backlist = new List<double[]>();
                // A zero amplitude on a real segment collapses the weave to one move: the list
                // holds only the shifted end pose.
                if (amp == 0 && d > 0.01) //20230328
                {
                    backlist.Add(p2offsetMov);
                    return backlist;
                }
                // backl is a scratch pose whose position stays at the shifted start while its
                // angles are replaced on every sample, so the frame below is built from the start
                // point with the current interpolated orientation.
                double[] backl = new double[6];
                for (int i = 0; i < 6; i++)
                {
                    backl[i] = p1offsetMov[i];
                }

                //generate waypoints
                for (int i = 0; i < numberofsample; i++)
                {
                    // Along-path offset is i·frequency/2 and the side offset is +amp/2 on even
                    // samples and -amp/2 on odd ones. Example with amp 4 and frequency 2: sample 0
                    // at (0, +2), sample 1 at (1, -2), sample 2 at (2, +2).
                    index_prepare[i] = i * frequency1 / 2;
                    double remain = i % 2;
                    double amplitudeoffset = -amplitude * remain;
                    cosW[i] = amplitudeoffset + amplitude / 2.0;    //given amplitude and frequency, calculate the side offset
                    // The orientation fraction runs from 0 at the first sample to 1 at the last.
                    tempq0 = SlerpInterp(ref q1, ref qend, Convert.ToDouble(i) / Convert.ToDouble(Math.Max(numberofsample - 1, 1)), 1 / Convert.ToDouble(Math.Max(numberofsample - 1, 1)), false);
                    // tempq0b slerps between the same end orientations with the same fraction as
                    // tempq0; it feeds the frame, while tempq0 supplies the pose angles.
                    tempq0b = SlerpInterp(ref q1b, ref q1bend, Convert.ToDouble(i) / Convert.ToDouble(Math.Max(numberofsample - 1, 1)), 1 / Convert.ToDouble(Math.Max(numberofsample - 1, 1)), false);
                    backl[0] = p1offsetMov[0];
                    backl[1] = p1offsetMov[1];
                    backl[2] = p1offsetMov[2];
                    backl[3] = tempq0b.toEulerVec().getElement(0, 0);
                    backl[4] = tempq0b.toEulerVec().getElement(1, 0);
                    backl[5] = tempq0b.toEulerVec().getElement(2, 0);
                    // The local frame is rebuilt for every sample, running from the shifted start
                    // with the current orientation toward the shifted end. Column 0 scales the
                    // along-path offset and column 1 the side offset, and both are added to the
                    // shifted start position.
                    rotationmatrix = GetRotationMatrix4(backl, p2offsetMov);
                    elements_mv.setElement(0, 0, index_prepare[i] * rotationmatrix[0, 0] + cosW[i] * rotationmatrix[0, 1] + sinW[i] * rotationmatrix[0, 2] + p1offsetMov[0]);     //X
                    elements_mv.setElement(1, 0, index_prepare[i] * rotationmatrix[1, 0] + cosW[i] * rotationmatrix[1, 1] + sinW[i] * rotationmatrix[1, 2] + p1offsetMov[1]);   //Y
                    elements_mv.setElement(2, 0, index_prepare[i] * rotationmatrix[2, 0] + cosW[i] * rotationmatrix[2, 1] + sinW[i] * rotationmatrix[2, 2] + p1offsetMov[2]);   //Z
                    // With anglefix false each sample takes the slerped orientation; the else
                    // branch would pin every sample to the caller's p1 angles.
                    if (anglefix == false)
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            temp_euler_vec.setElement(j, 0, tempq0.toEulerVec().getElement(j, 0));
                        }
                        elements_mv.setElement(3, 0, temp_euler_vec.getElement(0, 0)); //A
                        elements_mv.setElement(4, 0, temp_euler_vec.getElement(1, 0)); //B
                        elements_mv.setElement(5, 0, temp_euler_vec.getElement(2, 0)); //C
                    }
                    else
                    {
                        elements_mv.setElement(3, 0, p1[3]);
                        elements_mv.setElement(4, 0, p1[4]);
                        elements_mv.setElement(5, 0, p1[5]);
                    }

                    // A fresh array per sample is needed because elements_mv is reused across
                    // iterations; copying its values keeps earlier list entries from changing.
                    double[] temppoint = new double[6];
                    double[] templist = new double[6];
                    for (int j = 0; j < 6; j++)
                    {
                        temppoint[j] = elements_mv.getElement(j, 0);
                    }

                    backlist.Add(temppoint);

                }
                // The shifted end pose follows the last swing, so the list holds numberofsample +
                // 1 entries.
                backlist.Add(p2offsetMov);
                return backlist;
            }
        }

        /// <summary>
        /// Multi-layer trajectory. 
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="amp"></param>
        /// <param name="MLoffset"></param>
        public List<double[]> MultiLayer_Zigzag_Line_2(double[] p1, double[] p2, float amp, float freq, double[] MLOffset)
        {
            // Same step clamp and short-segment shrink as MultiLayer_Zigzag_Line, but this method
            // has no early return for coincident start and end points.
            float frequency = 1f;
            if (freq > 1f)
            {
                frequency = freq;
            }
            double CC = MLOffset[0];
            double CD = MLOffset[1];
            double CL = MLOffset[2];
            double AL = MLOffset[3];
            double atA = MLOffset[4];
            double d = GetTwoPointDistance(p1, p2);
            if (d < freq && d >= 1)
            {
                frequency = (float)d;
            }
            bool anglefix = false;//if true, the orientation will be fixed to the orientation of p1
            bool zfix = false;    //if true, the height will be fixed to the height of p1
            if (zfix == true)
            {
                p2[2] = p1[2];
            }
            else { }
            if (anglefix == true)
            {
                p2[3] = p1[3];
                p2[4] = p1[4];
                p2[5] = p1[5];
            }
            else { }
            double[,] moffsetvec = new double[3, 1]; //matrix for location offset
            double[,] morientationvec = new double[3, 1]; //matrix for orientation
            double[] p1offset = new double[6];  //points coordinates after consideration of L
            double[] p2offset = new double[6];
            double[] p1offsetMov = new double[6];   //points coordinates after consideration of L and using for rotation
            double[] p2offsetMov = new double[6];

            double[,] morienvec = GetRotationMatrix4(p1, p2);
            double[] atAvec = new double[6];  //XYZ Euler
            atAvec[0] = 0;
            atAvec[1] = 0;
            atAvec[2] = 0;
            atAvec[3] = atA;
            atAvec[4] = 0;
            atAvec[5] = 0;
            MatrixCS atAFrame = MatrixCS.ConvertTSFtoH(atAvec);   //4x4 H
            MatrixCS atAMatrix = new MatrixCS(3, 3);
            MatrixCS.extractSUBMatrix(0, 0, atAMatrix, atAFrame); //3x3 Rotation Matrix for A rotation
            MatrixCS orienMatrix = new MatrixCS(morienvec);       //Matrix of p1 Euler angles that need to need to multiply with original point vector
            MatrixCS orienAMatrix = orienMatrix * atAMatrix;
            // The 3x1 blocks extracted at row 0, column 1 and row 0, column 2 of the segment
            // frame; only their Z components are read, to pick the sign of the cross offset.
            MatrixCS XvecOfOrien = new MatrixCS(3, 1);         //x vector of base frame in camera frame
            MatrixCS YvecOfOrien = new MatrixCS(3, 1);         //z vector of base frame in camera frame
            MatrixCS.extractSUBMatrix(0, 1, XvecOfOrien, orienMatrix);
            MatrixCS.extractSUBMatrix(0, 2, YvecOfOrien, orienMatrix);
            // Component 2 is always -(CC + CD)/√2. Component 1 is (CC - CD)/√2 when both Z
            // components have the same sign (both above 0, or both 0 or below) and -(CC - CD)/√2
            // otherwise. Example: CC 2, CD 0 with column-1 Z 0.3 and column-2 Z -0.5 gives (0,
            // -1.414, -1.414).
            double[,] moffsetvecA = new double[3, 1];
            moffsetvecA[0, 0] = 0;

            //Offset in Camera
            if (XvecOfOrien.getElement(2, 0) > 0) //Direction to z
            {
                if (YvecOfOrien.getElement(2, 0) > 0) //+y
                {
                    moffsetvecA[1, 0] = CC / Math.Sqrt(2) - CD / Math.Sqrt(2);
                    moffsetvecA[2, 0] = -CC / Math.Sqrt(2) - CD / Math.Sqrt(2);
                }
                else //-y
                {
                    moffsetvecA[1, 0] = -CC / Math.Sqrt(2) + CD / Math.Sqrt(2);
                    moffsetvecA[2, 0] = -CC / Math.Sqrt(2) - CD / Math.Sqrt(2);
                }
            }
            else //-z
            {
                if (YvecOfOrien.getElement(2, 0) > 0) //+y
                {
                    moffsetvecA[1, 0] = -CC / Math.Sqrt(2) + CD / Math.Sqrt(2);
                    moffsetvecA[2, 0] = -CC / Math.Sqrt(2) - CD / Math.Sqrt(2);
                }
                else //-y
                {
                    moffsetvecA[1, 0] = CC / Math.Sqrt(2) - CD / Math.Sqrt(2);
                    moffsetvecA[2, 0] = -CC / Math.Sqrt(2) - CD / Math.Sqrt(2);
                }
            }

            MatrixCS moffsetvecAM = new MatrixCS(moffsetvecA);
            // The chosen offset is turned by the segment frame and A rotation and then added to
            // both end positions, as in MultiLayer_Zigzag_Line.
            MatrixCS moffsetvecAMover = orienAMatrix * moffsetvecAM;
            moffsetvec = moffsetvecAMover.getContent();
            p1offset[0] = p1[0] + moffsetvec[0, 0];
            p1offset[1] = p1[1] + moffsetvec[1, 0];
            p1offset[2] = p1[2] + moffsetvec[2, 0];
            p1offset[3] = p1[3];
            p1offset[4] = p1[4];
            p1offset[5] = p1[5];
            p2offset[0] = p2[0] + moffsetvec[0, 0];
            p2offset[1] = p2[1] + moffsetvec[1, 0];
            p2offset[2] = p2[2] + moffsetvec[2, 0];
            p2offset[3] = p2[3];
            p2offset[4] = p2[4];
            p2offset[5] = p2[5];
            // ML_Rotation_Offset takes no frame argument, unlike the PathX variant used by
            // MultiLayer_Zigzag_Line.
            p1offsetMov = ML_Rotation_Offset(p1offset, CL, AL);
            p2offsetMov = ML_Rotation_Offset(p2offset, CL, AL);

            //Check p1 and p2 whether they are in x, y and z axis. If it is, use another waypoints generator method to generate waypoints that only has 1 point, which moves along x axis.
            if (Check_Corner(p1, p2))
            {
                // This test has no amp condition, so a corner segment with amp 0 still goes to the
                // corner generator instead of reaching the zero-amplitude return.
                return MultiLayer_Zigzag_Line_Corner_2(p1offsetMov, p2offsetMov, amp, frequency, MLOffset);
            }
            else
            {   //not corner
                double twopointdistance = GetTwoPointDistance(p1offsetMov, p2offsetMov); //calculate the distance between p1 and p2
                double amplitude = amp;
                double frequency1 = frequency;
                // One sample per full step (no factor 2), because each sample later yields two
                // waypoints; distance 10 and frequency 2 give 5 samples.
                int numberofsample = (int)Math.Round(twopointdistance / frequency1);   //number of waypoints according to distance and frequency
                //Creates a matrix that stores 6 elements in the middle will be rotated
                MatrixCS elements_mv = new MatrixCS(6, 1);  // a six-element vector x y z make sure always be x along the direction from p1 to p2. Y along up/down. Z left/right
                                                            //gets the rotation angles and distance from start point to end point
                double[,] moriend = GetRotationMatrix5(p1offsetMov, p2offsetMov);


                //define quaternion for auto rotation
                Quaternion q1 = new Quaternion(p1offsetMov[3], p1offsetMov[4], p1offsetMov[5]);
                Quaternion qend = new Quaternion(p2offsetMov[3], p2offsetMov[4], p2offsetMov[5]);
                Quaternion q2 = new Quaternion(p1offsetMov[3], p1offsetMov[4], p1offsetMov[5]);
                Quaternion q2end = new Quaternion(p2offsetMov[3], p2offsetMov[4], p2offsetMov[5]);
                Quaternion tempq0 = new Quaternion();
                MatrixCS temp_euler_vec = new MatrixCS(3, 1);
                Quaternion tempq1 = new Quaternion();
                double[,] rotationmatrix = new double[3, 3];
                List<double[]> tempBackwp = new List<double[]>();
                List<double[]> backlist = new List<double[]>();
                // Zero amplitude over a segment longer than 0.01 returns only the shifted end
                // pose; at 0.01 or less the weave is still built.
                if (amp == 0 && d > 0.01) //20230328
                {
                    backlist.Add(p2offsetMov);
                    return backlist;
                }

                for (int i = 0; i < numberofsample; i++)
                {
                    double[] wp = new double[6];
                    // The orientation fraction i/(n-1) reaches 1 on the last sample while the
                    // position fraction below is i/n, so that sample sits one step before the end
                    // yet already has the end orientation. With n 4: positions at 0, 1/4, 1/2, 3/4
                    // of the segment, orientations at 0, 1/3, 2/3, 1.
                    tempq0 = SlerpInterp(ref q1, ref qend, Convert.ToDouble(i) / Convert.ToDouble(Math.Max(numberofsample - 1, 1)), 1 / Convert.ToDouble(Math.Max(numberofsample - 1, 1)), false);

                    for (int j = 0; j < 3; j++)
                    {
                        wp[j] = p1offsetMov[j] + ((p2offsetMov[j] - p1offsetMov[j]) * i / numberofsample);
                        wp[j + 3] = tempq0.toEulerVec().getElement(j, 0);
                    }
                    tempBackwp.Add(wp);
                }
                // The shifted end pose is added as the last base point, so it also gets a waypoint
                // pair around it.
                tempBackwp.Add(p2offsetMov);

                // Each base point becomes a pair straddling it: half a step back with half the
                // amplitude to one side, then half a step forward with half the amplitude to the
                // other side.
                double halfFreq = frequency / 2f;
                double halfAmp = amp / 2f;

                for (int i = 0; i < tempBackwp.Count; i++)
                {
                    double[] posi = new double[6];
                    for (int k = 0; k < 6; k++)
                    {
                        posi[k] = tempBackwp[i][k];
                    }

                    // The local frame takes each sample's orientation and the direction from the
                    // start toward the end point, so the end point itself gets a frame too.
                    double[,] morienA = GetRotationMatrix5(new double[] { p1offsetMov[0], p1offsetMov[1], p1offsetMov[2], posi[3], posi[4], posi[5] }, p2offsetMov);
                    double[] waypoint1 = new double[6], waypoint2 = new double[6];
                    // waypoint1 = base - halfFreq·column 0 + halfAmp·column 1 and waypoint2 = base
                    // + halfFreq·column 0 - halfAmp·column 1. Example with frequency 2, amp 4,
                    // column 0 (1,0,0), column 1 (0,1,0) and base (5,0,0): (4,2,0) and then
                    // (6,-2,0).
                    waypoint1[0] = -halfFreq * morienA[0, 0] + halfAmp * morienA[0, 1] + posi[0];
                    waypoint1[1] = -halfFreq * morienA[1, 0] + halfAmp * morienA[1, 1] + posi[1];
                    waypoint1[2] = -halfFreq * morienA[2, 0] + halfAmp * morienA[2, 1] + posi[2];
                    waypoint2[0] = halfFreq * morienA[0, 0] - halfAmp * morienA[0, 1] + posi[0];
                    waypoint2[1] = halfFreq * morienA[1, 0] - halfAmp * morienA[1, 1] + posi[1];
                    waypoint2[2] = halfFreq * morienA[2, 0] - halfAmp * morienA[2, 1] + posi[2];

                    // Both waypoints of a pair keep the base point's interpolated angles.
                    for (int j = 3; j < 6; j++)
                    {
                        waypoint1[j] = posi[j];
                        waypoint2[j] = posi[j];
                    }

                    backlist.Add(waypoint1);
                    backlist.Add(waypoint2);

                }

                // The list ends up with 2·(numberofsample + 1) + 1 poses; 5 samples give 12 pair
                // points plus the end pose, 13 in all.
                backlist.Add(p2offsetMov);

                return backlist;
            }
        }

        /// <summary>
        /// Zigzag line for corners. Two waypoints are placed around each sample point between p1 and p2.
        /// </summary>
        /// <param name="p1">start point</param>
        /// <param name="p2">end point</param>
        /// <param name="amp">amplitude</param>
        /// <param name="freq">frequency</param>
        /// <param name="MLOffset"></param>
        /// <returns></returns>
        public List<double[]> MultiLayer_Zigzag_Line_Corner_2(double[] p1, double[] p2, float amp, float freq, double[] MLOffset)
        {
            double twopointdistance = GetTwoPointDistance(p1, p2);
            // At least two samples, one per step of freq: distance 6 with freq 2 gives 3, and
            // distance 1 gives 2. Poses are used as given, and both line methods pass already
            // shifted ones.
            int numberofsample = (int)Math.Max(Math.Round(twopointdistance / freq), 2);   //at least two samples
            MatrixCS elements_mv = new MatrixCS(6, 1);
            Quaternion q1 = new Quaternion(p1[3], p1[4], p1[5]);
            Quaternion qend = new Quaternion(p2[3], p2[4], p2[5]);
            Quaternion temp0 = new Quaternion();
            Quaternion temp1 = new Quaternion();
            Quaternion tempq0 = new Quaternion();
            double[,] rotationmatrix = new double[3, 3];
            List<double[]> backlist = new List<double[]>();
            List<double[]> tempBackwp = new List<double[]>();

            //sample points along the line from p1 to p2
            for (int i = 0; i < numberofsample; i++)
            {
                double[] wp = new double[6];
                if (numberofsample > 1)
                {
                    // The orientation fraction i/(n-1) ends at 1, while the position fraction
                    // below is i/n, so base points sit at 0, 1/n, ..., (n-1)/n of the segment.
                    tempq0 = SlerpInterp(ref q1, ref qend, Convert.ToDouble(i) / Convert.ToDouble(numberofsample - 1), 1 / Convert.ToDouble(numberofsample - 1), false);
                }
                else
                {
                    tempq0 = SlerpInterp(ref q1, ref qend, Convert.ToDouble(i) / Convert.ToDouble(numberofsample), 1 / Convert.ToDouble(numberofsample), false);
                }

                for (int j = 0; j < 3; j++)
                {
                    wp[j] = p1[j] + ((p2[j] - p1[j]) * i / numberofsample);
                    wp[j + 3] = tempq0.toEulerVec().getElement(j, 0);
                }
                tempBackwp.Add(wp);
            }
            // p2 becomes the last base point, giving n + 1 base points in all.
            tempBackwp.Add(p2);

            double halfFreq = freq / 2f;
            double halfAmp = amp / 2f;

            for (int i = 0; i < tempBackwp.Count; i++)
            {
                double[] posi = new double[6];
                for (int k = 0; k < 6; k++)
                {
                    posi[k] = tempBackwp[i][k];
                }

                // Frame from p1's position with the base point's orientation toward p2, rebuilt
                // for each base point.
                double[,] morienA = GetRotationMatrix5(new double[] { p1[0], p1[1], p1[2], posi[3], posi[4], posi[5] }, p2);
                double[] waypoint1 = new double[6], waypoint2 = new double[6];
                waypoint1[0] = -halfFreq * morienA[0, 0] + halfAmp * morienA[0, 1] + posi[0];
                waypoint1[1] = -halfFreq * morienA[1, 0] + halfAmp * morienA[1, 1] + posi[1];
                waypoint1[2] = -halfFreq * morienA[2, 0] + halfAmp * morienA[2, 1] + posi[2];
                waypoint2[0] = halfFreq * morienA[0, 0] - halfAmp * morienA[0, 1] + posi[0];
                waypoint2[1] = halfFreq * morienA[1, 0] - halfAmp * morienA[1, 1] + posi[1];
                waypoint2[2] = halfFreq * morienA[2, 0] - halfAmp * morienA[2, 1] + posi[2];

                // Pair angles come from a finer slerp over 2·C steps, C being the base point
                // count: waypoint1 takes (2i+1)/(2C) and waypoint2 takes (2i+2)/(2C). Angles
                // therefore rise steadily through the emitted points; with C 4 the fractions are
                // 1/8, 2/8, 3/8 and so on.
                temp0 = SlerpInterp(ref q1, ref qend, Convert.ToDouble(i * 2 + 1) / Convert.ToDouble(tempBackwp.Count * 2), 1 / Convert.ToDouble(tempBackwp.Count * 2), false);
                temp1 = SlerpInterp(ref q1, ref qend, Convert.ToDouble(i * 2 + 2) / Convert.ToDouble(tempBackwp.Count * 2), 1 / Convert.ToDouble(tempBackwp.Count * 2), false);

                for (int j = 0; j < 3; j++)
                {
                    waypoint1[j + 3] = temp0.toEulerVec().getElement(j, 0);
                    waypoint2[j + 3] = temp1.toEulerVec().getElement(j, 0);
                }

                // The first base point drops its backward waypoint and the last drops its forward
                // one, so no waypoint lands half a step before p1 or past p2. For 3 samples this
                // emits waypoint2 of point 0, both waypoints of points 1 and 2, waypoint1 of point
                // 3, then p2: 2n + 1 = 7 poses.
                if (i > 0)
                {
                    backlist.Add(waypoint1);
                }

                if (i < tempBackwp.Count - 1)
                {
                    backlist.Add(waypoint2);
                }
            }

            backlist.Add(p2);

            return backlist;
        }

        /// <summary>
        /// Zigzag between p1 and p2 in a single fixed frame: the frame is built once from the
        /// midway orientation, positions step i·freq/2 along it with the side offset alternating
        /// ±amp/2, and angles are slerped from p1's to p2's. No layer offset is applied to any
        /// pose.
        /// </summary>
        public List<double[]> MultiLayer_Zigzag_Corner_TMCraft(double[] p1, double[] p2, double[] p0, double[] p3, float amp, float freq, double[] MLOffset)
        {
            double twopointdistance = GetTwoPointDistance(p1, p2);
            double amplitude;
            double amplitude2 = amp;
            double frequency = freq;    //HertZ
            // Samples half a step apart, round(2·distance/freq); distance 5 with freq 2 gives 5
            // samples at 0, 1, 2, 3, 4 along the path.
            int numberofsample = (int)Math.Round(twopointdistance * 2 / frequency);
            Quaternion temporientation = new Quaternion();
            Quaternion orientationp1 = new Quaternion(p1[3], p1[4], p1[5]);
            Quaternion orientationp2 = new Quaternion(p2[3], p2[4], p2[5]);
            // Orientation halfway between p1 and p2 (fraction 0.5). Both frame poses below get it,
            // so the frame is the same for the whole segment.
            temporientation = SlerpInterp(ref orientationp1, ref orientationp2, 0.5, 0.5, false);

            double[] p1q = new double[6];
            p1q[0] = p1[0];
            p1q[1] = p1[1];
            p1q[2] = p1[2];
            p1q[3] = temporientation.toEulerVec().getElement(0, 0);
            p1q[4] = temporientation.toEulerVec().getElement(1, 0);
            p1q[5] = temporientation.toEulerVec().getElement(2, 0);
            double[] p2q = new double[6];
            p2q[0] = p2[0];
            p2q[1] = p2[1];
            p2q[2] = p2[2];
            p2q[3] = temporientation.toEulerVec().getElement(0, 0);
            p2q[4] = temporientation.toEulerVec().getElement(1, 0);
            p2q[5] = temporientation.toEulerVec().getElement(2, 0);

            MatrixCS elements_mv = new MatrixCS(6, 1);
            // Computed once, outside the loop, unlike the per-sample frame in
            // MultiLayer_Zigzag_Line.
            double[,] rotationmatrix = GetRotationMatrix4(p1q, p2q);

            double[] index_prepare = new double[numberofsample];  //the x along the path
            double[] sinW = new double[numberofsample];             //store z
            double[] cosW = new double[numberofsample];             //store y

            Quaternion q1 = new Quaternion(p1[3], p1[4], p1[5]);
            Quaternion qend = new Quaternion(p2[3], p2[4], p2[5]);
            Quaternion tempq0 = new Quaternion();
            Quaternion tempq2 = new Quaternion(p1[3], p1[4], p1[5]);
            Quaternion temp_q2end = new Quaternion(p2[3], p2[4], p2[5]);
            Quaternion tempq2a = new Quaternion();

            MatrixCS temp_euler_vec = new MatrixCS(3, 1);

            List<double[]> backlist = new List<double[]>();


            //generate waypoints
            for (int i = 0; i < numberofsample; i++)
            {
                // Even samples sit at +amp/2 and odd ones at -amp/2; sinW is set to 0, so frame
                // column 2 adds nothing.
                index_prepare[i] = i * freq / 2;
                double remain = i % 2.0;

                amplitude = -amplitude2 * remain;
                cosW[i] = amplitude + amplitude2 / 2;
                sinW[i] = 0;

                // Pose angles follow tempq0 from p1's orientation to p2's, reaching p2's on the
                // last sample through the fraction i/max(n-1,1).
                tempq0 = SlerpInterp(ref q1, ref qend, Convert.ToDouble(i) / Convert.ToDouble(Math.Max(numberofsample - 1, 1)), 1 / Convert.ToDouble(Math.Max(numberofsample - 1, 1)), false);
                tempq2a = SlerpInterp(ref tempq2, ref temp_q2end, Convert.ToDouble(i) / Convert.ToDouble(Math.Max(numberofsample - 1, 1)), 1 / Convert.ToDouble(Math.Max(numberofsample - 1, 1)), false);

                // Position is p1 plus the along-path and side offsets in the fixed frame.
                elements_mv.setElement(0, 0, index_prepare[i] * rotationmatrix[0, 0] + cosW[i] * rotationmatrix[0, 1] + sinW[i] * rotationmatrix[0, 2] + p1[0]);     //X
                elements_mv.setElement(1, 0, index_prepare[i] * rotationmatrix[1, 0] + cosW[i] * rotationmatrix[1, 1] + sinW[i] * rotationmatrix[1, 2] + p1[1]);   //Y
                elements_mv.setElement(2, 0, index_prepare[i] * rotationmatrix[2, 0] + cosW[i] * rotationmatrix[2, 1] + sinW[i] * rotationmatrix[2, 2] + p1[2]);   //Z

                for (int j = 0; j < 3; j++)
                {
                    temp_euler_vec.setElement(j, 0, tempq0.toEulerVec().getElement(j, 0));
                }
                elements_mv.setElement(3, 0, temp_euler_vec.getElement(0, 0)); //A
                elements_mv.setElement(4, 0, temp_euler_vec.getElement(1, 0)); //B
                elements_mv.setElement(5, 0, temp_euler_vec.getElement(2, 0)); //C

                double[] temppoint = new double[6];
                for (int j = 0; j < 6; j++)
                {
                    temppoint[j] = elements_mv.getElement(j, 0);
                }

                backlist.Add(temppoint);
            }
            // The caller's p2 array itself is the final entry, so later changes to that array show
            // up in the returned list.
            backlist.Add(p2);

            return backlist;
        }

        /// <summary>
        /// multi-layer trajectory with corner at p1 and p2
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="amp"></param>
        /// <param name="freq"></param>
        /// <param name="MLOffset"></param>
        /// <returns></returns>
        public List<double[]> MultiLayer_Zigzag_Line_Corner(double[] p1, double[] p2, float amp, float freq, double[] MLOffset)
        {
            // Follows the same steps as MultiLayer_Zigzag_Corner_TMCraft: one fixed frame from the
            // midway orientation, half-step samples and alternating side offsets, with no layer
            // offset.
            double twopointdistance = GetTwoPointDistance(p1, p2);
            double amplitude;
            double amplitude2 = amp;
            double frequency = freq;    //HertZ
            // Distance 8 with freq 2 gives 8 samples, at 0, 1, ..., 7 along the path.
            int numberofsample = (int)Math.Round(twopointdistance * 2 / frequency);
            Quaternion temporientation = new Quaternion();
            Quaternion orientationp1 = new Quaternion(p1[3], p1[4], p1[5]);
            Quaternion orientationp2 = new Quaternion(p2[3], p2[4], p2[5]);
            // Midway orientation at fraction 0.5, given to both frame poses so the frame does not
            // change along the segment.
            temporientation = SlerpInterp(ref orientationp1, ref orientationp2, 0.5, 0.5, false);

            double[] p1q = new double[6];
            p1q[0] = p1[0];
            p1q[1] = p1[1];
            p1q[2] = p1[2];
            p1q[3] = temporientation.toEulerVec().getElement(0, 0);
            p1q[4] = temporientation.toEulerVec().getElement(1, 0);
            p1q[5] = temporientation.toEulerVec().getElement(2, 0);
            double[] p2q = new double[6];
            p2q[0] = p2[0];
            p2q[1] = p2[1];
            p2q[2] = p2[2];
            p2q[3] = temporientation.toEulerVec().getElement(0, 0);
            p2q[4] = temporientation.toEulerVec().getElement(1, 0);
            p2q[5] = temporientation.toEulerVec().getElement(2, 0);

            MatrixCS elements_mv = new MatrixCS(6, 1);
            // Frame built once from the two midway poses and used for every sample.
            double[,] rotationmatrix = GetRotationMatrix4(p1q, p2q);
            double[] index_prepare = new double[numberofsample];  //the x along the path
            double[] sinW = new double[numberofsample];             //store z
            double[] cosW = new double[numberofsample];             //store y

            Quaternion q1 = new Quaternion(p1[3], p1[4], p1[5]);
            Quaternion qend = new Quaternion(p2[3], p2[4], p2[5]);
            Quaternion q2 = new Quaternion(p1[3], p1[4], p1[5]);
            Quaternion q2end = new Quaternion(p2[3], p2[4], p2[5]);
            Quaternion tempq0 = new Quaternion();
            Quaternion temp_q2a = new Quaternion();

            MatrixCS temp_euler_vec = new MatrixCS(3, 1);

            List<double[]> backlist = new List<double[]>();


            //generate waypoints
            for (int i = 0; i < numberofsample; i++)
            {
                // Along-path offset i·freq/2, computed in double, with the side offset alternating
                // +amp/2 on even samples and -amp/2 on odd ones.
                index_prepare[i] = i * freq / 2.0;
                double remain = i % 2.0;
                amplitude = -amplitude2 * remain;
                cosW[i] = amplitude + amplitude2 / 2;
                sinW[i] = 0;
                // Pose angles move from p1's orientation to p2's, reaching p2's on the last
                // sample.
                tempq0 = SlerpInterp(ref q1, ref qend, Convert.ToDouble(i) / Convert.ToDouble(Math.Max(numberofsample - 1, 1)), 1 / Convert.ToDouble(Math.Max(numberofsample - 1, 1)), false);
                temp_q2a = SlerpInterp(ref q2, ref q2end, Convert.ToDouble(i) / Convert.ToDouble(Math.Max(numberofsample - 1, 1)), 1 / Convert.ToDouble(Math.Max(numberofsample - 1, 1)), false);

                elements_mv.setElement(0, 0, index_prepare[i] * rotationmatrix[0, 0] + cosW[i] * rotationmatrix[0, 1] + sinW[i] * rotationmatrix[0, 2] + p1[0]);     //X
                elements_mv.setElement(1, 0, index_prepare[i] * rotationmatrix[1, 0] + cosW[i] * rotationmatrix[1, 1] + sinW[i] * rotationmatrix[1, 2] + p1[1]);   //Y
                elements_mv.setElement(2, 0, index_prepare[i] * rotationmatrix[2, 0] + cosW[i] * rotationmatrix[2, 1] + sinW[i] * rotationmatrix[2, 2] + p1[2]);   //Z

                for (int j = 0; j < 3; j++)
                {
                    temp_euler_vec.setElement(j, 0, tempq0.toEulerVec().getElement(j, 0));
                }
                elements_mv.setElement(3, 0, temp_euler_vec.getElement(0, 0)); //A
                elements_mv.setElement(4, 0, temp_euler_vec.getElement(1, 0)); //B
                elements_mv.setElement(5, 0, temp_euler_vec.getElement(2, 0)); //C

                double[] temppoint = new double[6];
                for (int j = 0; j < 6; j++)
                {
                    temppoint[j] = elements_mv.getElement(j, 0);
                }

                backlist.Add(temppoint);
            }
            // The caller's p2 array is appended as is, without any offset.
            backlist.Add(p2);

            return backlist;

        }




        /// <summary>
        /// Multi-layers Weaving. Line with Trapezoid shape. Left - Normal - Right - Normal - Left
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="amp"></param>
        /// <param name="freq"></param>
        /// <param name="upper"></param>
        /// <param name="MLOffset"></param>
        /// <returns></returns>
        public List<double[]> MultiLayer_Trapezoid_Line(double[] p1, double[] p2, int amp, int freq, double upper, double[] MLOffset)
        {
            // MLOffset needs at least four values here (CC, CD, CL, AL); this method applies no
            // extra A rotation.
            double CC = MLOffset[0];
            double CD = MLOffset[1];
            double CL = MLOffset[2];
            double AL = MLOffset[3];
            bool anglefix = false;//if true, the orientation will be fixed to the orientation of p1
            bool zfix = false;    //if true, the height will be fixed to the height of p1
            bool planar = false;
            if (zfix == true)
            {
                p2[2] = p1[2];
            }
            else { }
            if (anglefix == true)
            {
                p2[3] = p1[3];
                p2[4] = p1[4];
                p2[5] = p1[5];
            }
            else { }
            double twopointdistance = GetTwoPointDistance(p1, p2);
            double amplitude;
            double amplitude2 = amp;
            double frequency = freq;    //HertZ
            if (Math.IEEERemainder(frequency, 2) == 0)
            {
                frequency = 1 / (frequency / 2);
            }
            else if (Math.IEEERemainder(frequency, 2) != 0)
            {
                frequency = 1 / ((frequency + 1) / 2);
            }
            // Two waypoints per sample, samples half a freq apart: round(2·distance/freq). amp and
            // freq are ints, but the distance is a double, so the division is not integer;
            // distance 10 with freq 4 gives 5 samples.
            int numberofsample = (int)Math.Round(twopointdistance * 2 / freq);
            //Matrix elements_mv stores 6 elements in total.
            MatrixCS elements_mv = new MatrixCS(6, 1);
            int numberofsampleindex = 0;
            if (freq > 3)
            {
                if (Math.IEEERemainder(freq, 2) != 0)
                {
                    numberofsampleindex = (freq - 1) / 2 + 1;
                }
                else if (Math.IEEERemainder(freq, 2) == 0)
                {
                    numberofsampleindex = freq / 2;
                }
            }
            double[,] rotationmatrix = GetRotationMatrix4(p1, p2);
            // Arrays hold two entries per sample; indexc stays 0, so frame column 2 adds nothing
            // to any waypoint.
            double[] indexa = new double[numberofsample * 2];   //store X for horizontal movement
            double[] indexc = new double[numberofsample * 2];   //store Z, stays zero
            double[] cosW = new double[numberofsample * 2];      //store Y

            Quaternion q1 = new Quaternion(p1[3], p1[4], p1[5]);
            Quaternion qend = new Quaternion(p2[3], p2[4], p2[5]);
            Quaternion q2 = new Quaternion(p1[3], p1[4], p1[5]);
            Quaternion q2end = new Quaternion(p2[3], p2[4], p2[5]);
            // planar is false, so q2 and q2end run from p1's orientation to p2's, the same as q1
            // and qend.
            if (planar)
            {
                q2 = new Quaternion(180, 0, 180);
                q2end = new Quaternion(180, 0, 180);
            }
            else if (!planar)
            {
                q2 = new Quaternion(p1[3], p1[4], p1[5]);
                q2end = new Quaternion(p2[3], p2[4], p2[5]);
            }

            Quaternion tempq0 = new Quaternion();
            MatrixCS temp_euler_vec = new MatrixCS(3, 1);
            Quaternion tempq2 = new Quaternion();
            double[,] tempmatrix = new double[3, 3];
            List<double[]> backlist = new List<double[]>();

            //Initialize an array to store the returned position, but replace A-axis with start point.
            double[] posi = new double[6];
            for (int i = 0; i < 6; i++)
            {
                posi[i] = p1[i];
            }

            //gerenate waypoints
            //From p1 to p2
            double[,] moffsetvec = new double[3, 1];
            double[,] moffsetz = new double[3, 1];
            for (int i = 0; i < numberofsample; i++)
            {
                // Each sample is a flat stretch of length upper centred on i·freq/2 and clamped to
                // [0, distance]. Example with freq 4, upper 1, distance 10: sample 0 spans 0
                // (clamped from -0.5) to 0.5, sample 1 spans 1.5 to 2.5, sample 4 spans 7.5 to
                // 8.5.
                indexa[i * 2] = i * freq / 2.0 - upper / 2;
                indexa[i * 2 + 1] = i * freq / 2.0 + upper / 2;
                if (indexa[i * 2] < 0) { indexa[i * 2] = 0; }
                if (indexa[i * 2] > twopointdistance) { indexa[i * 2] = twopointdistance; }
                if (indexa[i * 2 + 1] < 0) { indexa[i * 2 + 1] = 0; }
                if (indexa[i * 2 + 1] > twopointdistance) { indexa[i * 2 + 1] = twopointdistance; }
                // Both points of a sample share one side, +amp/2 on even samples and -amp/2 on odd
                // ones, so the path holds a side for the length upper before crossing to the
                // other.
                double remain = i % 2.0;
                amplitude = -amplitude2 * remain;
                cosW[i * 2] = amplitude + amplitude2 / 2.0;
                cosW[i * 2 + 1] = amplitude + amplitude2 / 2.0;
                // The first point of the pair uses fraction 2i/(2n) and the second (2i+1)/(2n).
                // The largest is (2n-1)/(2n), so the last waypoint stops short of p2's orientation
                // and the appended end pose completes it.
                tempq0 = SlerpInterp(ref q1, ref qend, Convert.ToDouble(i * 2) / Convert.ToDouble(numberofsample * 2), 1 / Convert.ToDouble(numberofsample * 2), false);
                tempq2 = SlerpInterp(ref q2, ref q2end, Convert.ToDouble(i * 2) / Convert.ToDouble(numberofsample * 2), 1 / Convert.ToDouble(numberofsample * 2), false);
                double[] temporient = new double[6];
                temporient[3] = tempq2.toEulerVec().getElement(0, 0);
                temporient[4] = tempq2.toEulerVec().getElement(1, 0);
                temporient[5] = tempq2.toEulerVec().getElement(2, 0);
                MatrixCS temporientM = MatrixCS.ConvertTSFtoH(temporient);

                posi[0] = p1[0];
                posi[1] = p1[1];
                posi[2] = p1[2];
                posi[3] = tempq2.toEulerVec().getElement(0, 0);
                posi[4] = tempq2.toEulerVec().getElement(1, 0);
                posi[5] = tempq2.toEulerVec().getElement(2, 0);
                // Frame from p1's position with the slerped orientation toward p2; both points of
                // the sample use it.
                tempmatrix = GetRotationMatrix4(posi, p2);

                // The layer offset is computed on the first sample only and then reused for every
                // waypoint and the end pose. Here CC and CD go on components 0 and 2, as (CC -
                // CD)/√2 and -(CC + CD)/√2, and are turned by the 3x3 block of the first sample's
                // orientation. Example: CC 2, CD 0 gives (1.414, 0, -1.414) before rotation.
                if (i == 0)
                {
                    MatrixCS MorientXM = new MatrixCS(rotationmatrix);
                    MatrixCS temporientH = new MatrixCS(3, 3);
                    MatrixCS.extractSUBMatrix(0, 0, temporientH, temporientM);
                    moffsetz[0, 0] = CC / Math.Sqrt(2) - CD / Math.Sqrt(2);
                    moffsetz[1, 0] = 0;
                    moffsetz[2, 0] = -CC / Math.Sqrt(2) - CD / Math.Sqrt(2);
                    MatrixCS moffsetvecM = new MatrixCS(moffsetz);
                    MatrixCS moffsetvecM2 = temporientH * moffsetvecM;
                    moffsetvec = moffsetvecM2.getContent();
                    posi[0] = posi[0] + moffsetz[0, 0];
                    posi[1] = posi[1] + moffsetz[1, 0];
                    posi[2] = posi[2] + moffsetz[2, 0];
                    posi[4] = posi[4] + CL;   //B
                    posi[5] = posi[5] + AL;   //C

                }


                // Position = p1 + along·column 0 + side·column 1 + the layer offset; moffsetvec is
                // set during the first sample before this point, so every sample receives it.
                elements_mv.setElement(0, 0, indexa[i * 2] * tempmatrix[0, 0] + cosW[i * 2] * tempmatrix[0, 1] + indexc[i * 2] * tempmatrix[0, 2] + p1[0] + moffsetvec[0, 0]);     //X
                elements_mv.setElement(1, 0, indexa[i * 2] * tempmatrix[1, 0] + cosW[i * 2] * tempmatrix[1, 1] + indexc[i * 2] * tempmatrix[1, 2] + p1[1] + moffsetvec[1, 0]);   //Y
                elements_mv.setElement(2, 0, indexa[i * 2] * tempmatrix[2, 0] + cosW[i * 2] * tempmatrix[2, 1] + indexc[i * 2] * tempmatrix[2, 2] + p1[2] + moffsetvec[2, 0]);   //Z
                //Auto Angles
                if (anglefix == false)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        temp_euler_vec.setElement(j, 0, tempq0.toEulerVec().getElement(j, 0));
                    }
                    elements_mv.setElement(3, 0, temp_euler_vec.getElement(0, 0)); //A
                    // CL and AL are added straight onto the interpolated B and C angles rather
                    // than applied as a rotation.
                    elements_mv.setElement(4, 0, temp_euler_vec.getElement(1, 0) + CL); //B
                    elements_mv.setElement(5, 0, temp_euler_vec.getElement(2, 0) + AL); //C
                }
                else
                {
                    elements_mv.setElement(3, 0, p1[3]);
                    elements_mv.setElement(4, 0, p1[4]);
                    elements_mv.setElement(5, 0, p1[5]);
                }

                double[] wayp1 = new double[6];
                for (int j = 0; j < 6; j++)
                {
                    wayp1[j] = elements_mv.getElement(j, 0);
                }

                backlist.Add(wayp1);
                //second point of same amplitude
                //same code as above starts from here

                tempq0 = SlerpInterp(ref q1, ref qend, Convert.ToDouble(i * 2 + 1) / Convert.ToDouble(numberofsample * 2), 1 / Convert.ToDouble(numberofsample * 2), false);
                // Both slerps advance to fraction (2i+1)/(2n) for the second point of the pair.
                tempq2 = SlerpInterp(ref q2, ref q2end, Convert.ToDouble(i * 2 + 1) / Convert.ToDouble(numberofsample * 2), 1 / Convert.ToDouble(numberofsample * 2), false);
                double[] temporient2 = new double[6];
                temporient2[0] = p1[0];
                temporient2[1] = p1[1];
                temporient2[2] = p1[2];
                temporient2[3] = tempq2.toEulerVec().getElement(0, 0);
                temporient2[4] = tempq2.toEulerVec().getElement(1, 0);
                temporient2[5] = tempq2.toEulerVec().getElement(2, 0);
                double[,] morientXsame = GetRotationMatrix4(temporient2, p2);


                // The second point reuses the first point's frame tempmatrix and differs only in
                // its along-path offset, which is upper further on unless clamping at 0 or the
                // distance shortened the stretch.
                elements_mv.setElement(0, 0, indexa[i * 2 + 1] * tempmatrix[0, 0] + cosW[i * 2 + 1] * tempmatrix[0, 1] + indexc[i * 2 + 1] * tempmatrix[0, 2] + p1[0] + moffsetvec[0, 0]);     //X
                elements_mv.setElement(1, 0, indexa[i * 2 + 1] * tempmatrix[1, 0] + cosW[i * 2 + 1] * tempmatrix[1, 1] + indexc[i * 2 + 1] * tempmatrix[1, 2] + p1[1] + moffsetvec[1, 0]);   //Y
                elements_mv.setElement(2, 0, indexa[i * 2 + 1] * tempmatrix[2, 0] + cosW[i * 2 + 1] * tempmatrix[2, 1] + indexc[i * 2 + 1] * tempmatrix[2, 2] + p1[2] + moffsetvec[2, 0]);   //Z
                //Auto Angles
                if (anglefix == false)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        temp_euler_vec.setElement(j, 0, tempq0.toEulerVec().getElement(j, 0));
                    }
                    elements_mv.setElement(3, 0, temp_euler_vec.getElement(0, 0)); //A
                    elements_mv.setElement(4, 0, temp_euler_vec.getElement(1, 0) + CL); //B
                    elements_mv.setElement(5, 0, temp_euler_vec.getElement(2, 0) + AL); //C
                }
                else
                {
                    elements_mv.setElement(3, 0, p1[3]);
                    elements_mv.setElement(4, 0, p1[4]);
                    elements_mv.setElement(5, 0, p1[5]);
                }

                double[] wayp2 = new double[6];
                for (int j = 0; j < 6; j++)
                {
                    wayp2[j] = elements_mv.getElement(j, 0);
                }

                backlist.Add(wayp2);
            }

            // A copy of p2 closes the list, so the offsets below never change the caller's array.
            double[] p2temp = new double[6];
            for (int j = 0; j < 6; j++)
            {
                p2temp[j] = p2[j];
            }
            // The end pose is shifted by the same layer offset and angle offsets as the
            // waypoints, and closes the path.
            p2temp[0] = p2temp[0] + moffsetvec[0, 0];
            p2temp[1] = p2temp[1] + moffsetvec[1, 0];
            p2temp[2] = p2temp[2] + moffsetvec[2, 0];
            p2temp[4] = p2temp[4] + CL;
            p2temp[5] = p2temp[5] + AL;
            // The list holds 2·numberofsample + 1 poses. When numberofsample rounds to 0 the loop
            // never runs, moffsetvec stays zero, and the end pose gets only the CL and AL angle
            // offsets.
            backlist.Add(p2temp);
            return backlist;
        }
    }
}
