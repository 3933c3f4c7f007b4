using System;

namespace WeavePath
{
    /// <summary>
    /// Unit quaternion for blending tool orientations. Built from Euler angles in degrees in the
    /// same convention as MatrixCS.ConvertTSFtoH, R = Rz(rz)*Ry(ry)*Rx(rx).
    /// </summary>
    public class Quaternion
    {
        public double qw, qx, qy, qz;

        // The identity rotation.
        public Quaternion()
        {
            qw = 1;
        }

        public Quaternion(double rx, double ry, double rz)
        {
            double hx = MatrixCS.ToRadians(rx) / 2, hy = MatrixCS.ToRadians(ry) / 2, hz = MatrixCS.ToRadians(rz) / 2;
            double cx = Math.Cos(hx), sx = Math.Sin(hx);
            double cy = Math.Cos(hy), sy = Math.Sin(hy);
            double cz = Math.Cos(hz), sz = Math.Sin(hz);
            // q = qz * qy * qx
            qw = cz * cy * cx + sz * sy * sx;
            qx = cz * cy * sx - sz * sy * cx;
            qy = cz * sy * cx + sz * cy * sx;
            qz = sz * cy * cx - cz * sy * sx;
        }

        // Euler angles [rx, ry, rz] in degrees as a 3x1, ready for ConvertTSFtoH.
        public MatrixCS toEulerVec()
        {
            double n = Math.Sqrt(qw * qw + qx * qx + qy * qy + qz * qz);
            double w = qw / n, x = qx / n, y = qy / n, z = qz / n;
            MatrixCS H = new MatrixCS(4, 4, true);
            H.setElement(0, 0, 1 - 2 * (y * y + z * z));
            H.setElement(0, 1, 2 * (x * y - w * z));
            H.setElement(0, 2, 2 * (x * z + w * y));
            H.setElement(1, 0, 2 * (x * y + w * z));
            H.setElement(1, 1, 1 - 2 * (x * x + z * z));
            H.setElement(1, 2, 2 * (y * z - w * x));
            H.setElement(2, 0, 2 * (x * z - w * y));
            H.setElement(2, 1, 2 * (y * z + w * x));
            H.setElement(2, 2, 1 - 2 * (x * x + y * y));
            double[] tsf = new double[6];
            MatrixCS.ConvertHtoTSF(H, tsf, true);
            MatrixCS e = new MatrixCS(3, 1);
            e.setElement(0, 0, tsf[3]);
            e.setElement(1, 0, tsf[4]);
            e.setElement(2, 0, tsf[5]);
            return e;
        }
    }
}
