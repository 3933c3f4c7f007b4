using System;
using System.Collections.Generic;
using System.Linq;

using WeavePath;

namespace WeldService
{
    internal class TCPCalibration
    {
        string classname;
        LMCalibration lMCalibration;
        public TCPCalibration()
        {
            classname = this.GetType().Name;
            lMCalibration = new LMCalibration();
        }
        public string CaculateTCPCoord(string[] R_Data)
        {
            try
            {
                // Field layout after splitting on "$": [0] is the command name, then pairs of a
                // robot pose "{x,y,z,rx,ry,rz}" (mm, degrees) and the laser point "{x,y,z}" it
                // measured. The last field is the initial TCP "{x,y,z,rx,ry,rz}". A pose without
                // its laser point, or a trailing "$", gives an error.
                int count = R_Data.Length - 1;
                string[] pairs = R_Data[1..count];
                List<MatrixCS> robotPoses = new List<MatrixCS>();
                List<double[]> laserPoints = new List<double[]>();
                for (int i = 0; i < pairs.Length; i += 2)
                {
                    robotPoses.Add(MatrixCS.ConvertTSFtoH(ToValues(pairs[i])));
                    laserPoints.Add(ToValues(pairs[i + 1]));
                }
                double[] initialTCP = ToValues(R_Data[count]);
                MatrixCS initialGuess = MatrixCS.ConvertTSFtoH(initialTCP);

                MatrixCS optimizedTCP = lMCalibration.Optimize(laserPoints, robotPoses, initialGuess);

                double[] result = new double[6];
                MatrixCS.ConvertHtoTSF(optimizedTCP, result, true); // angles in degrees
                string tcp = "{" + string.Join(",", result.Select(x => x.ToString("F3"))) + "}";
                Logger.Log(classname, "CaculateTCPCoord Result = " + tcp);
                return "OK$" + tcp;
            }
            catch (Exception ex)
            {
                Logger.Log(classname, $"{ex.Message}");
                return string.Format("Function CaculateTCPCoord error!");
            }
        }
        private static double[] ToValues(string field)
        {
            string s = field.Replace("{", "").Replace("}", "");
            return Array.ConvertAll(s.Split(","), Convert.ToDouble);
        }
    }
}
