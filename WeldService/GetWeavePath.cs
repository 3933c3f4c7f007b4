/*
 * Parses a GetSplinePoint request (already split on "$") into ring points, weave width, weave
 * length, speed and a normal vector. It asks WeavePathAPI.MultiLayer_Zigzag_Spline for the weave
 * path and overwrites PointList.txt with one pose and speed per line. The constructor creates the
 * folder and file that GetSplinePoint and ClearPathFile both write through filePath. Both methods
 * return "OK$" or an error string, which HandleClient sends back unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Text;

using WeavePath;

namespace WeldService
{
    internal class GetWeavePath
    {
        WeavePathAPI weavePathAPI;
        string classname;
        string folderPath;
        string filePath;
        public GetWeavePath()
        {

            classname = this.GetType().Name;
            weavePathAPI = new WeavePathAPI();
            folderPath = @"../../../TextFiles/";
            filePath = string.Format(folderPath + "PointList.txt");
            if (!File.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            if (!File.Exists(filePath))
            {
                // File.Create returns an open stream; disposing it at once leaves an empty file
                // and frees the handle for the StreamWriters below.
                File.Create(filePath).Dispose();
            }

        }
        public string GetSplinePoint(string[] R_Data)
        {
            try
            {
                List<double[]> trapezoidalRing = new List<double[]>();
                // Field 0 is the request name and the last four are width, length, speed and
                // normal, so the ring points are fields 1 to count-1. With 7 fields, count is 3,
                // the points are fields 1 and 2, width is field 3 and the normal is field 6.
                int count = R_Data.Length - 4;
                string[] criticalPoints = R_Data[1..count];
                float weavingWidth = float.Parse(R_Data[count]);
                float weavingLength = float.Parse(R_Data[count + 1]);
                double wdSpeed = float.Parse(R_Data[count + 2]);
                // Braces are stripped and the rest split on commas, so "{0,0,1}" becomes {0, 0,
                // 1}; each ring point is parsed the same way below.
                double[] normal = Array.ConvertAll(R_Data[count + 3].Replace("{", "").Replace("}", "").Split(","), Convert.ToDouble);
                foreach (var rp in criticalPoints)
                {
                    string s = rp.Replace("{", "").Replace("}", "");
                    trapezoidalRing.Add(Array.ConvertAll(s.Split(","), Convert.ToDouble));
                }

                List<double[]> weavingPathPoint = new List<double[]>();
				// Only with zero width is a length below 3 raised to 3; zero width with length 5
				// passes 5 unchanged.
				if (weavingWidth == 0f && weavingLength < 3)
				{
					weavingPathPoint.AddRange(weavePathAPI.MultiLayer_Zigzag_Spline(trapezoidalRing, weavingWidth, 3, normal));
				}
				else
				{
					weavingPathPoint.AddRange(weavePathAPI.MultiLayer_Zigzag_Spline(trapezoidalRing, weavingWidth, weavingLength, normal));
				}

                //計算單圈鋸齒路徑長度
                if (weavingWidth != 0)
                {
                    // The speed is scaled by 1/cos(atan(2w/l)) and rounded to a whole number:
                    // width 2, length 4 gives atan(1) = 45°, a factor of about 1.414, so speed 10
                    // becomes 14.
                    wdSpeed = Math.Round((1 / Math.Cos(Math.Atan(2 * weavingWidth / weavingLength))) * wdSpeed);
                }

                //寫入Path List txt
                string result = WritePathFile(weavingPathPoint, wdSpeed);
                Logger.Log(classname, "GetSplinePoint Result = " + result);
                // Only this exact error text from WritePathFile counts as failure; on success the
                // written text is only logged.
                if (result == "Function WritePathFile error!")
                {
                    return string.Format("Function GetSplinePoint error!");
                }
                return "OK$";
            }
            catch (Exception ex)
            {
                Logger.Log(classname, $"{ex.Message}");
                return string.Format("Function GetSplinePoint error!");
            }
        }
        private string WritePathFile(List<double[]> PLine, double _WdSpeed)
        {
            try
            {
                string result = string.Empty;
                using (StreamWriter writer = new StreamWriter(filePath, false, Encoding.UTF8))
                {
                    foreach (var pose in PLine)
                    {
                        // Each pose needs at least six values, each rounded to two decimals, so
                        // 1.236 is written as 1.24.
                        string x = Math.Round(pose[0], 2).ToString();
                        string y = Math.Round(pose[1], 2).ToString();
                        string z = Math.Round(pose[2], 2).ToString();
                        string a = Math.Round(pose[3], 2).ToString();
                        string b = Math.Round(pose[4], 2).ToString();
                        string c = Math.Round(pose[5], 2).ToString();
                        // Every line reads {x,y,z,a,b,c}$speed with the same speed; result gathers
                        // the same text without line breaks.
                        result += "{" + x + "," + y + "," + z + "," + a + "," + b + "," + c + "}" + "$" + _WdSpeed.ToString();
                        writer.WriteLine("{" + x + "," + y + "," + z + "," + a + "," + b + "," + c + "}" + "$" + _WdSpeed.ToString());
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Log(classname, $"{ex.Message}");
                return string.Format("Function WritePathFile error!");
            }

        }
        public string ClearPathFile()
        {
            try
            {
                // Opening with append false truncates the file and nothing is written, so it is
                // left empty.
                using (StreamWriter writer = new StreamWriter(filePath, false, Encoding.UTF8))
                {

                }
                return "OK$";
            }
            catch (Exception ex)
            {
                Logger.Log(classname, $"{ex.Message}");
                return string.Format("Function ClearPathFile error!");
            }
        }
    }
}
