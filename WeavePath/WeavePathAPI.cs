/*
 * Plans weaving (zigzag) torch paths and measures angles between tool and path directions, working
 * on six-element poses whose first three entries are a position and whose last three are angles
 * passed to Quaternion. The two line planners lay out alternating along-track (iData) and
 * across-track (jData) offsets in a local frame, rotate them into world coordinates and add p1.
 * Orientation is slerped between the endpoint orientations. The arc planner reads two offset arcs
 * from ArcOffset and alternates between their columns, pairing each point with an orientation
 * slerped p1→p2→p3. GetZigzag_Line_Four_Points calls GetLine_and_P2_angle, and when fixedHeight or
 * fixedPosture is set the planners overwrite entries of the caller's arrays in place.
 */
using System;
using System.Collections.Generic;

namespace WeavePath
{
    public partial class WeavePathAPI
    {
        //兩點之間進行折線(之字形)規劃，炬控專用
        public List<double[]> GetZigzag_Line(double[] p1, double[] p2, int amp, int freq, double beta)
        {
            //例如固定工件位置後，一次規劃50mm的折線，如果freq太大，左右兩端的位置可能會跑出50mm
            //如果要固定頻率及振幅的話，就用這個
            bool fixedPosture=false;       //true時代表固定的姿態，F
            bool fixedHeight=false;        //true時代表固定的高度，F
            bool forwardOrBackword=false;  //true時表示機器人點的姿態為前進，F
            // Writes into the caller's p2, so the height change is visible outside this call.
            if(fixedHeight)
            {
                p2[2]=p1[2];
            }
            // Copies p1's three orientation angles into the caller's p2 in place.
            if(fixedPosture)
            {
                p2[3]=p1[3];
                p2[4]=p1[4];
                p2[5]=p1[5];
            }
     
            // The p1–p2 length sets how many zigzag points fit between the ends (see numOfPoints).
            double distance=GetTwoPointDistance(p1,p2);
            double v1;
            double amplitude=amp;

            double frequency=freq;
            // Math.Atan works in radians, so beta must be in radians too. Example: amp 2, freq 8
            // gives atan(8/8) = π/4.
            double theta=Math.Atan((amplitude*4)/frequency);
            double thetaOffset=theta-beta;

            // Shifts each point along the path by amplitude times the difference of the two
            // cotangents. With beta 0 the two cotangents cancel and delta_L is 0, so the zigzag
            // stays symmetric.
            double delta_L=amplitude*(1/Math.Tan(thetaOffset) -1/Math.Tan(theta));


            // Example: an even freq of 8 gives 1/4, and an odd freq of 7 is first rounded up to 8
            // and also gives 1/4.
            if(Math.IEEERemainder(frequency,2)==0)
                frequency=1/(frequency/2);
            else if(Math.IEEERemainder(frequency,2)!=0)
                frequency=1/((frequency+1)/2);
            
            // Two points per freq of path length. Example: distance 50 and freq 10 give round(10)
            // = 10 points. If distance*2/freq rounds to 0, the loop does not run and an empty list
            // is returned.
            int numOfPoints=(int)(Math.Round(distance*2 / freq));
            // q is reused on every pass, so each point is copied into a new array before it is
            // added to the list.
            MatrixCS q = new MatrixCS(6,1);
            
            int num=0;
            // Example: freq 7 gives 4, freq 8 gives 4, and any freq of 3 or less leaves num at 0.
            if(freq>3)
            {
                if(Math.IEEERemainder((double)freq,2)!=0)
                    num=(freq-1)/2+1;
                else if(Math.IEEERemainder((double)freq,2)==0)
                    num=freq/2;
            }

            double[,] rotationMatrix_p1_p2=GetRotationMatrix4(p1,p2);

            // kData is never written, so it stays all zeros and every point lies in the plane of
            // the first two frame axes.
            double[] iData = new double[numOfPoints];
            double[] jData = new double[numOfPoints];
            double[] kData = new double[numOfPoints];

            // These are the slerp ends for the output orientation. The q_p1_p2 pair below is only
            // used to build the per-point frame.
            Quaternion q_p1 = new Quaternion(p1[3],p1[4],p1[5]);
            Quaternion q_p2 = new Quaternion(p2[3],p2[4],p2[5]);

            Quaternion q_p1_p2 = new Quaternion(p1[3],p1[4],p1[5]);
            Quaternion q_p2_p2 = new Quaternion(p2[3],p2[4],p2[5]);

            // With forwardOrBackword set, the frame orientation is pinned to the angles
            // (180,0,180) at both ends instead of following p1 and p2.
            if(forwardOrBackword)
            {
                q_p1_p2=new Quaternion(180,0,180);
                q_p2_p2=new Quaternion(180,0,180);
            }
            else if(!forwardOrBackword)
            {
                q_p1_p2=new Quaternion(p1[3],p1[4],p1[5]);
                q_p2_p2=new Quaternion(p2[3],p2[4],p2[5]);
            }
                
            Quaternion q_tempCalaulate= new Quaternion();
            MatrixCS targetPosDegree_temp= new MatrixCS(3,1);
            
            Quaternion q_p1_p2_tempCalaulate= new Quaternion();

            double[,] rotationMatrix4_temp = new double[3,3];
            List<double[]> dArr = new List<double[]>();

            // temp carries p1's position plus the interpolated frame orientation into
            // GetRotationMatrix4 on each pass.
            double[] temp = new double[6];
            for(int i=0;i<6;i++)
            {
                temp[i]=p1[i];
            }
            //裡面的forloop負責擺動的幅度，一個forloop就做好展開的平面幾何
            for(int i=0; i<numOfPoints;i++)   //之字型的工具座標，X軸不變，Y軸擺動，X座標則是間格1/frequency mm
            {
                // Parity is 0 for even points and 1 for odd points. It picks the side of the weave
                // and the sign of the delta_L shift.
                double theta_judeByOddEven = i % 2;     //偶數點v=0;奇數點v=e

                // Example: freq 10 and delta_L 0 give 0, 5, 10, 15 and so on. Even points move
                // back by delta_L and odd points move forward by it. The float casts limit the
                // precision of i*freq.
                iData[i] = (float)i * (float)freq / 2 + delta_L * (theta_judeByOddEven*2 - 1);//除2的效果:1號點和0號點在同個平面上相同的x,y；2號點以下依此類推
                
                // Clamps a negative shift on point 0 so that no point lands behind p1 along the
                // path.
                if(iData[i] < 0)
                    iData[i] = 0;
     
                // jData alternates between +amplitude/2 on even points and -amplitude/2 on odd
                // points. Example: amp 4 gives +2 and -2, so the peak-to-peak width equals amp.
                v1=-1*amplitude*theta_judeByOddEven;
                jData[i] = v1 + amplitude/2;
                // The fraction is i/numOfPoints, so the last point reaches (n-1)/n of the way to
                // p2's orientation, not p2's orientation itself.
                q_tempCalaulate=SlerpInterp(ref q_p1,ref q_p2,((double)i)/(double)numOfPoints,1.0/numOfPoints,false);
                q_p1_p2_tempCalaulate=SlerpInterp(ref q_p1_p2,ref q_p2_p2,((double)i)/(double)numOfPoints,1.0/numOfPoints,false);
                temp[0]=p1[0];
                temp[1]=p1[1];
                temp[2]=p1[2];
                // The frame quaternion is turned into angles and stored in temp[3..5] alongside
                // p1's position.
                temp[3]=q_p1_p2_tempCalaulate.toEulerVec().getElement(0,0);
                temp[4]=q_p1_p2_tempCalaulate.toEulerVec().getElement(1,0);
                temp[5]=q_p1_p2_tempCalaulate.toEulerVec().getElement(2,0);
                // The frame is rebuilt for every point, so the across-track direction can turn
                // along the path. World position = iData·column0 + jData·column1 + kData·column2 +
                // p1, so column 0 carries the along-path offset and column 1 the swing.
                rotationMatrix4_temp=GetRotationMatrix4(temp,p2);

                //這個for做完p1_p2的XY平面展開變換，經過這個動作X是p1指向p2，Y則是展開折線
                q.setElement(0, 0, (iData[i]*rotationMatrix4_temp[0,0] + jData[i]*rotationMatrix4_temp[0,1] + kData[i]*rotationMatrix4_temp[0,2]+p1[0]));
                q.setElement(1, 0, (iData[i]*rotationMatrix4_temp[1,0] + jData[i]*rotationMatrix4_temp[1,1] + kData[i]*rotationMatrix4_temp[1,2]+p1[1]));
                q.setElement(2, 0, (iData[i]*rotationMatrix4_temp[2,0] + jData[i]*rotationMatrix4_temp[2,1] + kData[i]*rotationMatrix4_temp[2,2]+p1[2]));
                
                // The output orientation comes from the p1→p2 slerp (q_tempCalaulate), not from
                // the frame slerp used for positions.
                if(!fixedPosture)
                {
                    for(int ii=0;ii<3;ii++)
                    {
                        targetPosDegree_temp.setElement(ii,0,q_tempCalaulate.toEulerVec().getElement(ii,0));
                    }
                    q.setElement(3, 0, targetPosDegree_temp.getElement(0,0));
                    q.setElement(4, 0, targetPosDegree_temp.getElement(1,0));
                    q.setElement(5, 0, targetPosDegree_temp.getElement(2,0));
                }
                else
                {
                    // With fixedPosture set, every point keeps p1's orientation unchanged.
                    q.setElement(3, 0, p1[3]);
                    q.setElement(4, 0, p1[4]);
                    q.setElement(5, 0, p1[5]);
                } 

                // A new array is needed for each point because q is overwritten on the next pass.
                double[] tempArr = new double[6];
                for (int m=0; m<6; m++)
                {
                    tempArr[m] = q.getElement(m,0);
                }
                dArr.Add(tempArr);
            }

            // One pose per zigzag point. p1 and p2 themselves are not included.
            return dArr;
        }






        /// <summary>
        /// p1 and p4 are the ends of the weld line, and p2 and p3 are side points that set the
        /// weave width and pitch. All three are projected into a plane whose first axis runs from
        /// p1 to p4. Example used below: p2 projects to (3,2), p3 to (5,-2) and p4 to (10,0).
        /// </summary>
        public List<double[]> GetZigzag_Line_Four_Points(double[] p1, double[] p2, double[] p3, double[] p4)
        {
            bool fixedPosture=false;       //true時代表固定的姿態，F
            bool fixedHeight=false;        //true時代表固定的高度，F
            bool forwardOrBackword=false;  //true時表示機器人點的姿態為前進，F
            // Set to true, so the evenly spaced branch of the loop is the one taken. The
            // start_offset/end_offset branch runs only when this is false.
            bool s_shapeInitiate=true;
            if(fixedHeight)
            {
                p4[2]=p1[2];
            }
            if(fixedPosture)
            {
                p4[3]=p1[3];
                p4[4]=p1[4];
                p4[5]=p1[5];
            }
            
            // p2_temp holds p4 and p3_temp holds p2, so the frame axis comes from p1→p4 and the
            // second axis from p1→p2.
            MatrixCS p1_temp=new MatrixCS(3,1);
            MatrixCS p2_temp=new MatrixCS(3,1);
            MatrixCS p3_temp=new MatrixCS(3,1);
            p1_temp.setElement(0,0,p1[0]);
            p1_temp.setElement(1,0,p1[1]);
            p1_temp.setElement(2,0,p1[2]);
            p2_temp.setElement(0,0,p4[0]);
            p2_temp.setElement(1,0,p4[1]);
            p2_temp.setElement(2,0,p4[2]);
            p3_temp.setElement(0,0,p2[0]);
            p3_temp.setElement(1,0,p2[1]);
            p3_temp.setElement(2,0,p2[2]);

            MatrixCS p1_p2_coord_x_temp=new MatrixCS(3,1);
            MatrixCS p1_p2_coord_y_temp=new MatrixCS(3,1);
            MatrixCS p1_p2_coord_z_temp=new MatrixCS(3,1);

            
            // First axis: the unit vector from p1 to p4.
            p1_p2_coord_x_temp=p2_temp-p1_temp;
            double p1_p2_coordX_temp_norm=MatrixCS.Norm(p1_p2_coord_x_temp,2);
            p1_p2_coord_x_temp=1/p1_p2_coordX_temp_norm*p1_p2_coord_x_temp;

            // Second axis: the p1→p2 vector with x scaled by its ^ product with x subtracted, then
            // normalized. It fails to normalize if p2 lies on the p1–p4 line (zero norm).
            p1_p2_coord_z_temp=p3_temp-p1_temp;
            double p1_p2_coord_z_temp_innerProduct_x_temp=p1_p2_coord_z_temp^p1_p2_coord_x_temp;
            p1_p2_coord_z_temp=p1_p2_coord_z_temp-p1_p2_coord_z_temp_innerProduct_x_temp*p1_p2_coord_x_temp;
            double p1_p2_coord_z_temp_norm=MatrixCS.Norm(p1_p2_coord_z_temp,2);
            p1_p2_coord_z_temp=1/p1_p2_coord_z_temp_norm*p1_p2_coord_z_temp;

            // Third axis: built with * from the first two axes and normalized. It fills column 2
            // of the matrix, while the p2-derived axis fills column 1.
            p1_p2_coord_y_temp=p1_p2_coord_x_temp*p1_p2_coord_z_temp;
            double p1_p2_coord_y_temp_norm=MatrixCS.Norm(p1_p2_coord_y_temp,2);
            p1_p2_coord_y_temp=1/p1_p2_coord_y_temp_norm*p1_p2_coord_y_temp;

            MatrixCS rotationMatrix=new MatrixCS(3,3);
            MatrixCS.assignSUBMatrix(0,0,p1_p2_coord_x_temp,rotationMatrix);
            MatrixCS.assignSUBMatrix(0,1,p1_p2_coord_z_temp,rotationMatrix);
            MatrixCS.assignSUBMatrix(0,2,p1_p2_coord_y_temp,rotationMatrix);
            rotationMatrix.IsRT=true;
            double[,] rotationMatrix_array=new double[1,3];
            double[,] point1_10_Arr=new double[1,3];
            double[,] point4_10_Arr=new double[1,3];
            double[,] point2_10_Arr=new double[1,3];
            double[,] rotationMatrix_array_temp=new double[3,3];

            // The offsets p2-p1, p3-p1 and p4-p1 are multiplied as row vectors by this matrix,
            // which gives each offset's component along every column axis.
            rotationMatrix_array_temp=rotationMatrix.getContent();
            for(int i=0;i<3;i++)
            {
                rotationMatrix_array[0,i]=0;
                point1_10_Arr[0,i]=p2[i]-p1[i];
                point2_10_Arr[0,i]=p3[i]-p1[i];
                point4_10_Arr[0,i]=p4[i]-p1[i];
            }
            point1_10_Arr=MatMultiplication(point1_10_Arr,rotationMatrix_array_temp);
            point2_10_Arr=MatMultiplication(point2_10_Arr,rotationMatrix_array_temp);
            point4_10_Arr=MatMultiplication(point4_10_Arr,rotationMatrix_array_temp);


            // Only the first two components are copied, so each point is flattened onto the plane
            // of the p1→p4 axis and the p2-derived axis.
            double[] point1 = new double[3];
            double[] point2 = new double[3];
            double[] point3 = new double[3];
            double[] point4 = new double[3];
            for(int i=0;i<2;i++)
            {
                point1[i]=0;
                point2[i]=point1_10_Arr[0,i];
                point3[i]=point2_10_Arr[0,i];
                point4[i]=point4_10_Arr[0,i];
            }
            // The names are shifted: point1_2 is |p1p4|, point1_3 is |p1p2|, point1_4 is |p1p3|,
            // point2_4 is |p2p4| and point3_4 is |p3p4|.
            double point1_2_distance=GetTwoPointDistance(point1,point4);
            double point1_3_distance=GetTwoPointDistance(point1,point2);
            double point1_4_distance=GetTwoPointDistance(point1,point3);
            double point2_4_distance=GetTwoPointDistance(point2,point4);
            double point3_4_distance=GetTwoPointDistance(point3,point4);

            // Law of cosines for the angle at p1 between p1→p2 and p1→p4, and on the next line the
            // same for p3. Math.Acos returns NaN if rounding pushes the ratio outside [-1,1].
            double point2_p1_p4_theta=Math.Acos((Math.Pow(point1_3_distance,2)+Math.Pow(point1_2_distance,2)-Math.Pow(point2_4_distance,2))/(2*point1_3_distance*point1_2_distance));
            double point3_p1_p4_theta=Math.Acos((Math.Pow(point1_4_distance,2)+Math.Pow(point1_2_distance,2)-Math.Pow(point3_4_distance,2))/(2*point1_4_distance*point1_2_distance));

            // Sums the perpendicular distances of p2 and p3 from the p1–p4 line. Sin of an Acos
            // result is never negative, so the two distances always add. Example: 2 + 2 = 4.
            double point2_3_distance=point1_3_distance*Math.Sin(point2_p1_p4_theta)+point1_4_distance*Math.Sin(point3_p1_p4_theta);
            
            // Example: 5 (p3 along the line) + 2 / tan(atan(2/3)) = 5 + 3 = 8.
            double pitch=point1_4_distance*Math.Cos(point3_p1_p4_theta)+point1_4_distance*Math.Sin(point3_p1_p4_theta)/Math.Tan(point2_p1_p4_theta);
            // Example: (3 + 3)/2 = 3.
            double start_offset=(point1_3_distance*Math.Cos(point2_p1_p4_theta)+point1_4_distance*Math.Sin(point3_p1_p4_theta)/Math.Tan(point2_p1_p4_theta))/2;
            // Example: (8 - 2·3)/2 = 1.
            double end_offset= (pitch-start_offset*2)/2;
            double p1_4_angle=0;
            double p1_4_ToolAngle=0;
            // Measures the frame built from p1, p4 and p2 against the fixed (0,0,180) orientation
            // and returns degrees.
            double p1_p1_4_p2_angle=GetLine_and_P2_angle(p1,p4,p2);
            // With forwardOrBackword set, the caller's p1 and p4 orientations are overwritten in
            // place.
            if(forwardOrBackword)
            {
                p1[3]=p1_4_angle;
                p1[4]=p1_4_ToolAngle;
                p1[5]=p1_p1_4_p2_angle;
                p4[3]=p1_4_angle;
                p4[4]=p1_4_ToolAngle;
                p4[5]=p1_p1_4_p2_angle;
            }
            double frequency=pitch;
            if(Math.IEEERemainder(frequency,2)==0)
                frequency=1/(frequency/2);
            else if(Math.IEEERemainder(frequency,2)!=0)
                frequency=1/((frequency+1)/2);
            double v1;
            // Math.Round rounds halves to even by default. Example: 20/8 = 2.5 gives 2 points.
            int numOfPoints=(int)(Math.Round(point1_2_distance*2 / pitch));
            MatrixCS q = new MatrixCS(6,1);
            
            int num=0;
            if(pitch>3)
            {
                if(Math.IEEERemainder(pitch,2)!=0)
                    num=(int)(pitch-1)/2+1;
                else if(Math.IEEERemainder(pitch,2)==0)
                    num=(int)pitch/2;
            }

            double[,] rotationMatrix_p1_p4=GetRotationMatrix(p1,p4);

            double[] iData = new double[numOfPoints];
            double[] jData = new double[numOfPoints];
            double[] kData = new double[numOfPoints];

            Quaternion q_p1 = new Quaternion(p1[3],p1[4],p1[5]);
            Quaternion q_p4 = new Quaternion(p4[3],p4[4],p4[5]);

            Quaternion q_p1_p4 = new Quaternion(p1[3],p1[4],p1[5]);
            Quaternion q_p4_p4 = new Quaternion(p4[3],p4[4],p4[5]);


            if(forwardOrBackword)
            {
                q_p1_p4=new Quaternion(p1_4_angle,p1_4_ToolAngle,p1_p1_4_p2_angle);
                q_p4_p4=new Quaternion(p1_4_angle,p1_4_ToolAngle,p1_p1_4_p2_angle);

            }
            else if(!forwardOrBackword)
            {
                q_p1_p4=new Quaternion(p1[3],p1[4],p1[5]);
                q_p4_p4=new Quaternion(p4[3],p4[4],p4[5]);
            }


            Quaternion q_tempCalaulate= new Quaternion();
            MatrixCS targetPosDegree_temp= new MatrixCS(3,1);
            
            Quaternion q_p1_p4_tempCalaulate= new Quaternion();

            List<double[]> dArr = new List<double[]>();

            // Adds the caller's p1 array itself, not a copy, so later changes to that array show
            // up in the list. p4 is added the same way at the end, giving numOfPoints + 2 entries.
            dArr.Add(p1);

                
            //裡面的forloop負責擺動的幅度，一個forloop就做好展開的平面幾何
            for(int i=0; i<numOfPoints;i++)   //之字型的工具座標，X軸不變，Y軸擺動，X座標則是間格1/frequency mm
            {
                // Evenly spaced points at a quarter pitch past each half-pitch mark. Example:
                // pitch 8 gives iData 2 then 6, and width 4 gives jData +2 then -2.
                if(s_shapeInitiate==true)
                {
                    iData[i] = (float)i * pitch / 2 + pitch/4 ;//除2的效果:1號點和0號點在同個平面上相同的x,y；2號點以下依此類推
                    double theta_judeByOddEven = i % 2;     //偶數點v=0;奇數點v=e
                    v1=-1*point2_3_distance*theta_judeByOddEven;
                    jData[i] = v1 + point2_3_distance/2;
                }
                else
                {
                    // Even points sit at start_offset past each half-pitch mark, and odd points at
                    // end_offset instead. Example: 3 and then 4 + 1 = 5.
                    iData[i] = (float)i * pitch / 2 + start_offset;//除2的效果:1號點和0號點在同個平面上相同的x,y；2號點以下依此類推
                    if(i%2==1)
                        iData[i]=iData[i]+(end_offset-start_offset);
                    double theta_judeByOddEven = i % 2;     //偶數點v=0;奇數點v=e
                    v1=-1*point2_3_distance*theta_judeByOddEven;
                    jData[i] = v1 + point2_3_distance/2;
                }
                // The divisor is numOfPoints+1, which leaves room for p1 and p4 at the ends. Point
                // i=0 gets p1's orientation exactly.
                q_tempCalaulate=SlerpInterp(ref q_p1,ref q_p4,((double)i)/(double)(numOfPoints+1),1.0/(numOfPoints+1),false);
                // Positions use rotationMatrix_array_temp, built once from p1, p4 and p2, so the
                // weave stays in one plane with jData along the p2-derived axis.
                q_p1_p4_tempCalaulate=SlerpInterp(ref q_p1_p4,ref q_p4_p4,((double)i)/(double)(numOfPoints+1),1.0/(numOfPoints+1),false);

                //這個for做完p1_p4的XY平面展開變換，經過這個動作X是p1指向p4，Y則是展開折線
                q.setElement(0, 0, (iData[i]*rotationMatrix_array_temp[0,0] + jData[i]*rotationMatrix_array_temp[0,1] + kData[i]*rotationMatrix_array_temp[0,2]+p1[0]));
                q.setElement(1, 0, (iData[i]*rotationMatrix_array_temp[1,0] + jData[i]*rotationMatrix_array_temp[1,1] + kData[i]*rotationMatrix_array_temp[1,2]+p1[1]));
                q.setElement(2, 0, (iData[i]*rotationMatrix_array_temp[2,0] + jData[i]*rotationMatrix_array_temp[2,1] + kData[i]*rotationMatrix_array_temp[2,2]+p1[2]));
                // Without fixedPosture, the orientation follows the p1→p4 slerp.
                if(!fixedPosture)
                {
                    for(int ii=0;ii<3;ii++)
                    {
                        targetPosDegree_temp.setElement(ii,0,q_tempCalaulate.toEulerVec().getElement(ii,0));
                    }
                    q.setElement(3, 0, targetPosDegree_temp.getElement(0,0));
                    q.setElement(4, 0, targetPosDegree_temp.getElement(1,0));
                    q.setElement(5, 0, targetPosDegree_temp.getElement(2,0));
                }
                else
                {
                    q.setElement(3, 0, p1[3]);
                    q.setElement(4, 0, p1[4]);
                    q.setElement(5, 0, p1[5]);
                } 
                // A new array per point, because q is reused on every pass.
                double[] tempArr = new double[6];
                for (int m=0; m<6; m++)
                {
                    tempArr[m] = q.getElement(m,0);
                }
                dArr.Add(tempArr);

            }
            // The caller's p4 array itself closes the list.
            dArr.Add(p4);


            return dArr;
        }


        /// <summary>
        /// Builds the frame from p1, p2 and p3 as in the four-point planner, then returns in
        /// degrees the angle between its third axis and column 2 of p1's tool matrix.
        /// </summary>
        public double GetArc_and_Tool_angle(double[] p1,double[]p2,double[]p3)
        {
            MatrixCS p1_temp=new MatrixCS(3,1);
            MatrixCS p2_temp=new MatrixCS(3,1);
            MatrixCS p3_temp=new MatrixCS(3,1);
            p1_temp.setElement(0,0,p1[0]);
            p1_temp.setElement(1,0,p1[1]);
            p1_temp.setElement(2,0,p1[2]);
            p2_temp.setElement(0,0,p2[0]);
            p2_temp.setElement(1,0,p2[1]);
            p2_temp.setElement(2,0,p2[2]);
            p3_temp.setElement(0,0,p3[0]);
            p3_temp.setElement(1,0,p3[1]);
            p3_temp.setElement(2,0,p3[2]);

            MatrixCS p1_p2_coord_x_temp=new MatrixCS(3,1);
            MatrixCS p1_p2_coord_y_temp=new MatrixCS(3,1);
            MatrixCS p1_p2_coord_z_temp=new MatrixCS(3,1);
            p1_p2_coord_x_temp=p2_temp-p1_temp;
            double p1_p2_coordX_temp_norm=MatrixCS.Norm(p1_p2_coord_x_temp,2);
            p1_p2_coord_x_temp=1/p1_p2_coordX_temp_norm*p1_p2_coord_x_temp;
            p1_p2_coord_z_temp=p3_temp-p1_temp;
            double p1_p2_coord_z_temp_innerProduct_x_temp=p1_p2_coord_z_temp^p1_p2_coord_x_temp;
            p1_p2_coord_z_temp=p1_p2_coord_z_temp-p1_p2_coord_z_temp_innerProduct_x_temp*p1_p2_coord_x_temp;
            double p1_p2_coord_z_temp_norm=MatrixCS.Norm(p1_p2_coord_z_temp,2);
            p1_p2_coord_z_temp=1/p1_p2_coord_z_temp_norm*p1_p2_coord_z_temp;

            p1_p2_coord_y_temp=p1_p2_coord_x_temp*p1_p2_coord_z_temp;
            double p1_p2_coord_y_temp_norm=MatrixCS.Norm(p1_p2_coord_y_temp,2);
            p1_p2_coord_y_temp=1/p1_p2_coord_y_temp_norm*p1_p2_coord_y_temp;

            MatrixCS rotationMatrix=new MatrixCS(3,3);
            MatrixCS.assignSUBMatrix(0,0,p1_p2_coord_x_temp,rotationMatrix);
            MatrixCS.assignSUBMatrix(0,1,p1_p2_coord_z_temp,rotationMatrix);
            MatrixCS.assignSUBMatrix(0,2,p1_p2_coord_y_temp,rotationMatrix);
            rotationMatrix.IsRT=true;
            MatrixCS Trans_Matrix=new MatrixCS(4,4);   //新座標系到原本座標系的矩陣
            Trans_Matrix=MatrixCS.mergeRTtoH(rotationMatrix,p1_temp);


            double angle;
            MatrixCS unit_temp3=new MatrixCS(3,1);

            double[] temp=new double[3];
            double[] p1_p2_line=new double[3];
            double[] dest_vector=new double[3];
            // Only the orientation entries of orientationPose are filled. The position stays zero
            // because only the rotation part is read.
            Quaternion p1_Quat=new Quaternion(p1[3],p1[4],p1[5]);
            double[] orientationPose=new double[6];
            orientationPose[3]=p1_Quat.toEulerVec().getElement(0,0);
            orientationPose[4]=p1_Quat.toEulerVec().getElement(1,0);
            orientationPose[5]=p1_Quat.toEulerVec().getElement(2,0);
            MatrixCS Tool_matrix=MatrixCS.ConvertTSFtoH(orientationPose);
            MatrixCS tool_z=new MatrixCS(3,1);
            MatrixCS.extractSUBMatrix(0,2,tool_z,Tool_matrix);
            // Math.Acos gives 0 to 180 degrees, or NaN if the ^ product drifts outside [-1,1].
            angle=MatrixCS.ToDegrees(Math.Acos(p1_p2_coord_y_temp^tool_z));  //角度
            unit_temp3=MatrixCS.normlize_vector(tool_z*p1_p2_coord_y_temp);           //單位向量
            return angle;
        }
        
        /// <summary>
        /// Takes column 2 of each pose's homogeneous matrix and returns the angle between those
        /// columns in radians, in the range 0 to π.
        /// </summary>
        public double GetToolZ_and_ToolZ_angle(double[] p1,double[] p2)
        {
            MatrixCS Tool_p1_matrix=MatrixCS.ConvertTSFtoH(p1);
            MatrixCS ToolZ_1 = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 2, ToolZ_1, Tool_p1_matrix);
            MatrixCS Tool_p2_matrix=MatrixCS.ConvertTSFtoH(p2);
            MatrixCS ToolZ_2 = new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0, 2, ToolZ_2, Tool_p2_matrix);
            // Math.Acos returns NaN if the ^ product leaves [-1,1], for example through rounding
            // when the two columns are almost equal.
            double radians=Math.Acos(ToolZ_1^ToolZ_2);
            double degrees=MatrixCS.ToDegrees(radians);
            return radians;
        }

        /// <summary>
        /// Same steps as GetArc_and_Tool_angle, but the tool orientation is fixed at (0,0,180)
        /// rather than taken from p1, so only the line and the side point affect the result.
        /// </summary>
        public double GetLine_and_P2_angle(double[] p1,double[]p2,double[]p3)  //p1,p2是線段起點，p3是另一點
        {
            MatrixCS p1_temp=new MatrixCS(3,1);
            MatrixCS p2_temp=new MatrixCS(3,1);
            MatrixCS p3_temp=new MatrixCS(3,1);
            p1_temp.setElement(0,0,p1[0]);
            p1_temp.setElement(1,0,p1[1]);
            p1_temp.setElement(2,0,p1[2]);
            p2_temp.setElement(0,0,p2[0]);
            p2_temp.setElement(1,0,p2[1]);
            p2_temp.setElement(2,0,p2[2]);
            p3_temp.setElement(0,0,p3[0]);
            p3_temp.setElement(1,0,p3[1]);
            p3_temp.setElement(2,0,p3[2]);

            MatrixCS p1_p2_coord_x_temp=new MatrixCS(3,1);
            MatrixCS p1_p2_coord_y_temp=new MatrixCS(3,1);
            MatrixCS p1_p2_coord_z_temp=new MatrixCS(3,1);
            p1_p2_coord_x_temp=p2_temp-p1_temp;
            double p1_p2_coordX_temp_norm=MatrixCS.Norm(p1_p2_coord_x_temp,2);
            p1_p2_coord_x_temp=1/p1_p2_coordX_temp_norm*p1_p2_coord_x_temp;
            p1_p2_coord_z_temp=p3_temp-p1_temp;
            double p1_p2_coord_z_temp_innerProduct_x_temp=p1_p2_coord_z_temp^p1_p2_coord_x_temp;
            p1_p2_coord_z_temp=p1_p2_coord_z_temp-p1_p2_coord_z_temp_innerProduct_x_temp*p1_p2_coord_x_temp;
            double p1_p2_coord_z_temp_norm=MatrixCS.Norm(p1_p2_coord_z_temp,2);
            p1_p2_coord_z_temp=1/p1_p2_coord_z_temp_norm*p1_p2_coord_z_temp;

            p1_p2_coord_y_temp=p1_p2_coord_x_temp*p1_p2_coord_z_temp;
            double p1_p2_coord_y_temp_norm=MatrixCS.Norm(p1_p2_coord_y_temp,2);
            p1_p2_coord_y_temp=1/p1_p2_coord_y_temp_norm*p1_p2_coord_y_temp;

            MatrixCS rotationMatrix=new MatrixCS(3,3);
            MatrixCS.assignSUBMatrix(0,0,p1_p2_coord_x_temp,rotationMatrix);
            MatrixCS.assignSUBMatrix(0,1,p1_p2_coord_z_temp,rotationMatrix);
            MatrixCS.assignSUBMatrix(0,2,p1_p2_coord_y_temp,rotationMatrix);
            rotationMatrix.IsRT=true;
            MatrixCS Trans_Matrix=new MatrixCS(4,4);   //新座標系到原本座標系的矩陣
            Trans_Matrix=MatrixCS.mergeRTtoH(rotationMatrix,p1_temp);


            double angle;
            MatrixCS unit_temp3=new MatrixCS(3,1);

            double[] temp=new double[3];
            double[] p1_p2_line=new double[3];
            double[] dest_vector=new double[3];
            // The fixed angles make the comparison vector independent of any input pose.
            Quaternion p1_Quat=new Quaternion(0, 0, 180);
            double[] orientationPose=new double[6];
            orientationPose[3]=p1_Quat.toEulerVec().getElement(0,0);
            orientationPose[4]=p1_Quat.toEulerVec().getElement(1,0);
            orientationPose[5]=p1_Quat.toEulerVec().getElement(2,0);
            MatrixCS Tool_matrix=MatrixCS.ConvertTSFtoH(orientationPose);
            MatrixCS tool_z=new MatrixCS(3,1);
            MatrixCS.extractSUBMatrix(0,2,tool_z,Tool_matrix);
            // Returns degrees, unlike GetToolZ_and_ToolZ_angle, which returns radians.
            angle=MatrixCS.ToDegrees(Math.Acos(p1_p2_coord_y_temp^tool_z));  //角度
            unit_temp3=MatrixCS.normlize_vector(tool_z*p1_p2_coord_y_temp);           //單位向量
            return angle;
        }





        /// <summary>
        /// p1, p2 and p3 define a circular arc. amp is the full weave width and step the arc length
        /// between zigzag samples. Points alternate between two offset arcs, and orientation is
        /// slerped p1→p2 and then p2→p3.
        /// </summary>
        public List<double[]> GetZigzag_Arc(double[] p1, double[] p2, double[] p3, int amp, int step)
        {
            bool fixedPosture=false;    //true時代表固定的姿態，F
            bool fixedHeight=false;     //true時代表固定的高度，F
            if(fixedHeight)
            {
                p2[2]=p1[2];
                p3[2]=p1[2];
            }
            if(fixedPosture)
            {
                p2[3]=p1[3];
                p2[4]=p1[4];
                p2[5]=p1[5];
                p3[3]=p1[3];
                p3[4]=p1[4];
                p3[5]=p1[5];
            }
            
            // Halved in double, so amp = 5 gives an amplitude of 2.5.
            double amplitude=amp/2.0;
            // Radius, the chord p1–p3, and the chords to and from p2 all feed the central angles
            // below.
            double[] center=GetCircleCenter(p1,p2,p3);
            double centerTopoint1 = GetTwoPointDistance(center, p1);    //半徑
            double point1Topoint3 = GetTwoPointDistance(p1, p3);        //弦長
            double point1Topoint2 = GetTwoPointDistance(p1, p2);
            double point2Topoint3 = GetTwoPointDistance(p2, p3);
            //======================如果要切多份圓弧也可以、給determine一個角度，例如給20度，可以切18份，轉角度也可以，有些答案是不對的，要注意弦長(inner product求出來的緣故)
            double p1Centerp3 = Math.PI;
            // Law of cosines on two radii and a chord. Example: radius 10 and chord 10 give
            // acos(0.5) = 60°. A chord equal to the diameter is set to π directly, which keeps
            // Acos off a ratio that could round below -1.
            if (Math.Abs(point1Topoint3 - centerTopoint1 * 2) > 0.0001)
                p1Centerp3 = Math.Acos((Math.Pow(centerTopoint1, 2) + Math.Pow(centerTopoint1, 2) - Math.Pow(point1Topoint3, 2)) / (2 * centerTopoint1 * centerTopoint1));        //餘弦定理求弦對圓心角，兩個centerTopoint1是圓半徑，point1Topoint3是弦長

            double p1Centerp2 = Math.PI;
            if (Math.Abs(point1Topoint2 - centerTopoint1 * 2) > 0.0001)
                p1Centerp2 = Math.Acos((Math.Pow(centerTopoint1, 2) + Math.Pow(centerTopoint1, 2) - Math.Pow(point1Topoint2, 2)) / (2 * centerTopoint1 * centerTopoint1));

            double p2Centerp3 = Math.PI;             //p23長
            if (Math.Abs(point2Topoint3 - centerTopoint1 * 2) > 0.0001)    //判斷弦長等於直徑(p2在p1與p3連線中心)的情況
                p2Centerp3 = Math.Acos((Math.Pow(centerTopoint1, 2) + Math.Pow(centerTopoint1, 2) - Math.Pow(point2Topoint3, 2)) / (2 * centerTopoint1 * centerTopoint1));

            // Picks the major arc when p2 lies beyond the short way round. Example: parts of 120°
            // and 100° with a chord angle of 140° sum to 220° > 180°, so the arc becomes 360° -
            // 140° = 220°.
            if ((p1Centerp3 < p1Centerp2 || p1Centerp3 < p2Centerp3) || (p1Centerp2 + p2Centerp3 > Math.PI))    //x大於180或是最小角-p1Centerp3結果是錯的就轉角度，大於180就是大圓弧，轉角度就變小圓弧
                p1Centerp3 = 2 * Math.PI - p1Centerp3;
            //=====================================================================
            double stepAngle = step / centerTopoint1;      //想要每隔幾mm內規劃X格，outputPoint應為幾個點，除法的除數就是幾格
            MatrixCS p1_Center_normalize = new MatrixCS(3, 1);
            for (int i = 0; i < 3; i++)  //center指向p1的方向單位向量
            {
                p1_Center_normalize.setElement(i,0,p1[i]-center[i]);
            }
            Quaternion q_temp = new Quaternion(p1[3],p1[4],p1[5]);
            double[] orientationPose=new double[6];
            orientationPose[3]=q_temp.toEulerVec().getElement(0,0);
            orientationPose[4]=q_temp.toEulerVec().getElement(1,0);
            orientationPose[5]=q_temp.toEulerVec().getElement(2,0);
            MatrixCS HT_temp = MatrixCS.ConvertTSFtoH(orientationPose);

            p1_Center_normalize = MatrixCS.normlize_vector(p1_Center_normalize);           //指向p1外的單位向量
            MatrixCS ToolZ_matrix= new MatrixCS(3, 1);
            MatrixCS.extractSUBMatrix(0,2,ToolZ_matrix,HT_temp);
            // Angle in degrees between the outward radial vector at p1 and the tool z column of
            // p1's pose.
            double degree=MatrixCS.ToDegrees(Math.Acos(p1_Center_normalize^ToolZ_matrix));
            
            // Fraction of the whole arc covered by one step. Example: step 2 on radius 10 gives
            // 0.2 rad, and 0.2 / 3.84 rad (220°) ≈ 0.052.
            double p1_Delta_P=Math.Abs(stepAngle/p1Centerp3);               //此向量除以角度計算出sq間距角度
            // Uses p1[4] as degrees. Example: amp 5 gives amplitude 2.5, and p1[4] = 30° gives y_1
            // = -1.25 and y_2 = +1.25.
            double y_1=-1*amplitude*Math.Sin(MatrixCS.ToRadians(p1[4]));       //將rotated p1從切平面投影到XZ平面
            double y_2=1*amplitude*Math.Sin(MatrixCS.ToRadians(p1[4]));
            // Swaps the two sides when the tool z points more than 91° away from the outward
            // radial vector.
            if(degree > 91)  //A90度只是個保險的判斷，確保Tool的z往外
            {
                y_1=1*amplitude*Math.Sin(MatrixCS.ToRadians(p1[4]));
                y_2=-1*amplitude*Math.Sin(MatrixCS.ToRadians(p1[4]));
            }
            // Each (y2, y) pair lies on a circle of radius amplitude, and the two pairs mirror
            // each other. Example: -√(6.25 - 1.5625) ≈ -2.165.
            double y2_1 = -1 * Math.Sqrt(Math.Pow(amplitude, 2) - Math.Pow(y_1, 2));        //單位向量乘半徑=輸出方向與半徑，半徑*cosA可求Y的正負，A90度
            double y2_2 = Math.Sqrt(Math.Pow(amplitude, 2) - Math.Pow(y_2, 2));

            // arc_1 and arc_2 are indexed [row, column]. Rows 0–2 become output positions, and
            // each column is one sample along the arc.
            double[,] arc_1=ArcOffset(p1,p2,p3,y2_1,y_1,false);  //offset為PagePlane
            double[,] arc_2=ArcOffset(p1,p2,p3,y2_2,y_2,false);

            Quaternion q_p1 = new Quaternion(p1[3],p1[4],p1[5]);
            Quaternion q_p2 = new Quaternion(p2[3],p2[4],p2[5]);
            Quaternion q_p3 = new Quaternion(p3[3],p3[4],p3[5]);
            Quaternion q_temp2= new Quaternion();

            MatrixCS targetPosDegree_temp= new MatrixCS(3,arc_1.Length);

            // d splits the orientation samples: the d share is slerped p1→p2 and the 1-d share
            // p2→p3.
            double d=GetCircleRatio(p1, p2, p3);
            double ratio_postPosture=d;

            double ratio_prePosture=1-d;


            // arc_1.Length counts every element of the 2D array, so dividing by 6 gives the column
            // count when arc_1 has six rows. stepSamples must come out at least 1: a zero here makes the
            // integer divisions below throw DivideByZeroException.
            int stepSamples = (int)Math.Floor((arc_1.Length / 6) * (p1_Delta_P));  //切p1Delta_P份


            // (arc_1.Length/3)/stepSamples is integer division before the ratio is applied.
            // Example: a 6×100 arc with stepSamples 5 gives 200/5 = 40, and d = 0.5 gives
            // ceil(20)+1 = 21 here and ceil(20)-2 = 18 on the next line.
            int p1_p2_round_input = (int)Math.Ceiling(((arc_1.Length / 3)) / stepSamples * ratio_postPosture)+1;     //姿態為p1,p2
            int p2_p3_round_input = (int)Math.Ceiling(((arc_1.Length / 3)) / stepSamples*ratio_prePosture)-2;    //姿態為p2,p3




            int round=1;
            // Example with 21 and 18: columns 0–21 slerp p1→p2 with fractions up to 21/21, and
            // columns 22–38 slerp p2→p3 with fractions 1/18 to 17/18.
            for (int i = 0; i < (p1_p2_round_input+p2_p3_round_input); i++)
            {
                if(i <= p1_p2_round_input)
                {
                    q_temp2=SlerpInterp(ref q_p1,ref q_p2,((double)i)/(double)p1_p2_round_input,1.0/p1_p2_round_input,false);
                }
                else if(i>p1_p2_round_input)
                {
                    // round starts at 1, so the p2→p3 segment does not repeat p2's orientation.
                    q_temp2=SlerpInterp(ref q_p2,ref q_p3,((double)round)/(double)p2_p3_round_input,1.0/p2_p3_round_input,false);
                    round++;
                }
                for (int j = 0; j < 3; j++)
                {
                    targetPosDegree_temp.setElement(j,i,q_temp2.toEulerVec().getElement(j,0));
                }
            }
            for (int i = 0; i < 3; i++)
            {
                // The closing column holds p3's raw angles, while the other columns hold
                // toEulerVec output. In the example this is column 39, which matches the last
                // point index.
                targetPosDegree_temp.setElement(i,(p1_p2_round_input+p2_p3_round_input),p3[i+3]);
            }



            // Sized from the element counts of both arcs, which leaves more columns than the two
            // indices per step written below.
            MatrixCS zigZag = new MatrixCS(6, ((arc_1.Length) + (arc_2.Length)) / stepSamples * 2);

            List<double[]> dArr = new List<double[]>();

            // index advances once per output point and pairs each position with the orientation
            // column of the same number.
            int index = 0;
            //得先求切兩份p1,p2，切兩份的中間決定p3方向，然後隔兩份切p1，同樣求兩份,同理求所有...
            for (int i = 0; i < arc_1.Length / 6; i+=stepSamples)
            {
                // arc_1 is sampled half a step ahead of i and arc_2 a full step ahead, so the two
                // sides alternate with staggered peaks. Example: stepSamples 5 reads arc_1 at
                // columns 2, 7, … and arc_2 at columns 5, 10, ….
                if (i < ((arc_1.Length / 6) - (stepSamples/2)))
                {
                    // The point is added once j reaches 5, after all six rows are stored. Only
                    // rows 0–2 go into the output.
                    for (int j = 0; j < 6; j++)
                    {
                        zigZag.setElement(j, index, arc_1[j,(i + (stepSamples / 2))]);
                        if (j == 5)
                        {
                            double[] inList = new double[6];
                            for (int k = 0; k < 3; k++)
                            {
                                inList[k] = zigZag.getElement(k, index);               //位置轉成列dArr矩陣
                                inList[k+3] = targetPosDegree_temp.getElement(k,index);//姿態轉成列dArr矩陣
                            }
                            dArr.Add(inList);
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < 6; j++)
                    {
                        // Near the end, arc_1's last column is used and the loop stops, so the
                        // path ends on the arc_1 side.
                        zigZag.setElement(j, index, arc_1[j,(((arc_1.Length/6)-1))]);
                        if (j == 5)
                        {
                            double[] inList = new double[6];
                            for (int k = 0; k < 3; k++)
                            {
                                inList[k] = zigZag.getElement(k, index);
                                inList[k+3] = targetPosDegree_temp.getElement(k,index);//姿態
                            }
                            dArr.Add(inList);
                        }
                    }
                    break;
                }
                index++;
                // Example: with 100 columns and stepSamples 5, i = 95 fails this test and takes
                // arc_2's last column instead.
                if (i < ((arc_1.Length / 6) - stepSamples))
                {
                    for (int j = 0; j < 6; j++)
                    {
                        zigZag.setElement(j, index, arc_2[j,((i + stepSamples))]);
                        if (j == 5)
                        {
                            double[] inList = new double[6];
                            for (int k = 0; k < 3; k++)
                            {
                                inList[k] = zigZag.getElement(k, index);
                                inList[k+3] = targetPosDegree_temp.getElement(k,index);
                            }
                            dArr.Add(inList);
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < 6; j++)
                    {
                        // The column bound comes from arc_1's size, so arc_2 needs at least as
                        // many columns.
                        zigZag.setElement(j, index, arc_2[j,(((arc_1.Length/6)-1))]);
                        if (j == 5)
                        {
                            double[] inList = new double[6];
                            for (int k = 0; k < 3; k++)
                            {
                                inList[k] = zigZag.getElement(k, index);
                                inList[k+3] = targetPosDegree_temp.getElement(k,index);//姿態
                            }
                            dArr.Add(inList);
                        }
                    }
                }
                index++;
            }
            // Example: 100 columns with stepSamples 5 give 20 passes and 40 poses, at indices
            // 0–39.
            return dArr;
        }
    
    }
}
