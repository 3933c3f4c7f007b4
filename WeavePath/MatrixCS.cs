/*
 * Holds a two-dimensional array of doubles and gives it matrix arithmetic through operators: * is
 * the product (and the cross product for two 3x1 vectors), ^ the elementwise dot product, and ~
 * the inverse. Pose math runs through 4x4 transforms. ConvertTSFtoH builds one from six values,
 * getRfH and getTfH split it into rotation and translation with extractSUBMatrix, mergeRTtoH joins
 * them with assignSUBMatrix, and ConvertHtoTSF returns the six values. The array is cloned when it
 * comes in through the array constructor or setContent and when it goes out through getContent, so
 * callers never hold it. The operators build new matrices and leave their operands unchanged.
 */
using System;

namespace WeavePath
{
    /// <summary>
    /// Dense matrix of doubles for the pose math: 3x1 vectors, 3x3 rotations (RT) and 4x4
    /// homogeneous transforms (HT). A pose is [x, y, z, rx, ry, rz] in mm and degrees, with
    /// R = Rz(rz)*Ry(ry)*Rx(rx).
    /// </summary>
    public class MatrixCS
    {
        /// <summary>
        /// Pivot threshold for the inverse: a best pivot smaller than this in magnitude makes ~
        /// throw.
        /// </summary>
        public const double ZERO_LIMIT = 1e-10;

        /// <summary>
        /// Indexed [row, column]. Its shape is fixed at construction unless setContent(double[,])
        /// replaces it.
        /// </summary>
        private double[,] content;

        /// <summary>
        /// Within this class, only getRfH sets IsRT, and only ConvertTSFtoH and mergeRTtoH set
        /// IsHT; the constructors and operators leave both flags false.
        /// </summary>
        public bool IsRT { get; set; }
        public bool IsHT { get; set; }

        public int ColumnDim
        {
            get { return content.GetLength(1); }
        }

        public MatrixCS(int rows, int cols) : this(rows, cols, false)
        {
        }

        // identity = true starts the matrix as the identity (1 on the diagonal).
        public MatrixCS(int rows, int cols, bool identity)
        {
            // A new double array starts at all zeros, so without identity this is the zero matrix.
            content = new double[rows, cols];
            if (identity)
            {
                // Math.Min makes non-square shapes work too: a 3x4 gets 1 at (0,0), (1,1) and
                // (2,2).
                for (int i = 0; i < Math.Min(rows, cols); i++)
                {
                    content[i, i] = 1;
                }
            }
        }

        public MatrixCS(double[,] values)
        {
            content = (double[,])values.Clone();
        }

        public double getElement(int row, int col)
        {
            return content[row, col];
        }

        public void setElement(int row, int col, double value)
        {
            content[row, col] = value;
        }

        public double[,] getContent()
        {
            return (double[,])content.Clone();
        }

        // Fills the caller's array.
        public void getContent(double[,] dest)
        {
            // Array.Copy walks both arrays in row-major order, so dest needs at least as many
            // elements but not the same shape.
            Array.Copy(content, dest, content.Length);
        }

        // Row by row, so 6 values fill a 6x1.
        public void setContent(double[] values)
        {
            int cols = content.GetLength(1);
            for (int i = 0; i < values.Length; i++)
            {
                // Example: 6 values into a 2x3 matrix; i = 4 gives row 4/3 = 1 and column 4%3 = 1.
                // More values than cells throws; fewer leave the remaining cells unchanged.
                content[i / cols, i % cols] = values[i];
            }
        }

        public void setContent(double[,] values)
        {
            content = (double[,])values.Clone();
        }

        // Matrix product; two 3x1 vectors give the cross product a x b.
        public static MatrixCS operator *(MatrixCS a, MatrixCS b)
        {
            int m = a.content.GetLength(0);
            int n = a.content.GetLength(1);
            int y = b.content.GetLength(1);
            // This branch catches every pair of 3x1 operands, which would otherwise fail the
            // dimension check. Example: (1,0,0) x (0,1,0) gives c[2] = 1*1 - 0*0 = 1, i.e.
            // (0,0,1).
            if (m == 3 && n == 1 && b.content.GetLength(0) == 3 && y == 1)
            {
                MatrixCS c = new MatrixCS(3, 1);
                c.content[0, 0] = a.content[1, 0] * b.content[2, 0] - a.content[2, 0] * b.content[1, 0];
                c.content[1, 0] = a.content[2, 0] * b.content[0, 0] - a.content[0, 0] * b.content[2, 0];
                c.content[2, 0] = a.content[0, 0] * b.content[1, 0] - a.content[1, 0] * b.content[0, 0];
                return c;
            }
            if (n != b.content.GetLength(0))
            {
                throw new MatrixCsException("Matrix dimensions do not agree for multiplication!");
            }
            MatrixCS r = new MatrixCS(m, y);
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < y; j++)
                {
                    double s = 0;
                    for (int k = 0; k < n; k++)
                    {
                        s += a.content[i, k] * b.content[k, j];
                    }
                    r.content[i, j] = s;
                }
            }
            return r;
        }

        public static MatrixCS operator *(double k, MatrixCS a)
        {
            // The constructor clones a.content, so scaling the copy leaves a unchanged.
            MatrixCS r = new MatrixCS(a.content);
            for (int i = 0; i < r.content.GetLength(0); i++)
            {
                for (int j = 0; j < r.content.GetLength(1); j++)
                {
                    r.content[i, j] *= k;
                }
            }
            return r;
        }

        public static MatrixCS operator +(MatrixCS a, MatrixCS b)
        {
            // The result takes a's shape; b must be at least that large, or indexing throws.
            MatrixCS r = new MatrixCS(a.content);
            for (int i = 0; i < r.content.GetLength(0); i++)
            {
                for (int j = 0; j < r.content.GetLength(1); j++)
                {
                    r.content[i, j] += b.content[i, j];
                }
            }
            return r;
        }

        public static MatrixCS operator -(MatrixCS a, MatrixCS b)
        {
            // Subtraction is built from the scalar product and +, so it makes two new matrices.
            return a + (-1 * b);
        }

        // Dot product of the elements.
        public static double operator ^(MatrixCS a, MatrixCS b)
        {
            double s = 0;
            for (int i = 0; i < a.content.GetLength(0); i++)
            {
                for (int j = 0; j < a.content.GetLength(1); j++)
                {
                    s += a.content[i, j] * b.content[i, j];
                }
            }
            return s;
        }

        // General inverse by Gauss-Jordan elimination with partial pivoting.
        public static MatrixCS operator ~(MatrixCS a)
        {
            int n = a.content.GetLength(0);
            if (n != a.content.GetLength(1))
            {
                throw new MatrixCsException("Only a square matrix has an inverse!");
            }
            // The same row operations run on w, a working copy, and on v, which starts as the
            // identity. Once w has become the identity, v holds the inverse.
            double[,] w = (double[,])a.content.Clone();
            MatrixCS inv = new MatrixCS(n, n, true);
            double[,] v = inv.content;
            for (int c = 0; c < n; c++)
            {
                int p = c;
                for (int r = c + 1; r < n; r++)
                {
                    if (Math.Abs(w[r, c]) > Math.Abs(w[p, c])) p = r;
                }
                if (Math.Abs(w[p, c]) < ZERO_LIMIT)
                {
                    throw new MatrixCsException("Matrix is singular!");
                }
                for (int j = 0; j < n; j++)
                {
                    double t = w[c, j]; w[c, j] = w[p, j]; w[p, j] = t;
                    t = v[c, j]; v[c, j] = v[p, j]; v[p, j] = t;
                }
                double d = w[c, c];
                for (int j = 0; j < n; j++)
                {
                    w[c, j] /= d;
                    v[c, j] /= d;
                }
                // Rows above the pivot are cleared as well as those below (Gauss-Jordan), so no
                // back substitution follows. Example: [[0,2],[1,0]] swaps rows, halves row 1, and
                // gives [[0,1],[0.5,0]].
                for (int r = 0; r < n; r++)
                {
                    if (r == c) continue;
                    double f = w[r, c];
                    for (int j = 0; j < n; j++)
                    {
                        w[r, j] -= f * w[c, j];
                        v[r, j] -= f * v[c, j];
                    }
                }
            }
            return inv;
        }

        // p-norm of the elements; p = 2 is the Euclidean length.
        public static double Norm(MatrixCS v, int p)
        {
            double s = 0;
            // foreach over a two-dimensional array visits every element, so the shape does not
            // matter. Example: (3,4) with p = 2 gives sqrt(9+16) = 5.
            foreach (double e in v.content)
            {
                s += Math.Pow(Math.Abs(e), p);
            }
            return Math.Pow(s, 1.0 / p);
        }

        public static MatrixCS normlize_vector(MatrixCS v)
        {
            // A zero vector has norm 0, so the factor is infinity and every element comes out NaN.
            return (1 / Norm(v, 2)) * v;
        }

        // Copies the block the size of dest out of src, starting at (row, col).
        public static void extractSUBMatrix(int row, int col, MatrixCS dest, MatrixCS src)
        {
            // The block size comes from dest, so src must hold rows row..row+dest rows-1 and the
            // matching columns, or indexing throws.
            for (int i = 0; i < dest.content.GetLength(0); i++)
            {
                for (int j = 0; j < dest.content.GetLength(1); j++)
                {
                    dest.content[i, j] = src.content[row + i, col + j];
                }
            }
        }

        // Writes src into dest at (row, col).
        public static void assignSUBMatrix(int row, int col, MatrixCS src, MatrixCS dest)
        {
            // Only the cells covered by src are written; the rest of dest keeps its values.
            for (int i = 0; i < src.content.GetLength(0); i++)
            {
                for (int j = 0; j < src.content.GetLength(1); j++)
                {
                    dest.content[row + i, col + j] = src.content[i, j];
                }
            }
        }

        /// <summary>
        /// Pose [x, y, z, rx, ry, rz] (mm, degrees) to the 4x4 [R t; 0 0 0 1] with
        /// R = Rz(rz)*Ry(ry)*Rx(rx).
        /// </summary>
        public static MatrixCS ConvertTSFtoH(double[] pose)
        {
            // Each angle is converted to radians once, and its sine and cosine are reused in the
            // nine rotation entries below.
            double sx = Math.Sin(ToRadians(pose[3])); double cx = Math.Cos(ToRadians(pose[3]));
            double sy = Math.Sin(ToRadians(pose[4])); double cy = Math.Cos(ToRadians(pose[4]));
            double sz = Math.Sin(ToRadians(pose[5])); double cz = Math.Cos(ToRadians(pose[5]));

            // Starting from the identity leaves the bottom row at 0 0 0 1. Example: rz = 90 with
            // the other angles 0 gives cz = 0 and sz = 1, so the first column is (0,1,0) and x
            // maps onto y.
            MatrixCS H = new MatrixCS(4, 4, true);
            H.content[0, 0] = cy * cz;
            H.content[0, 1] = cz * sx * sy - cx * sz;
            H.content[0, 2] = cx * cz * sy + sx * sz;
            H.content[1, 0] = cy * sz;
            H.content[1, 1] = cx * cz + sx * sy * sz;
            H.content[1, 2] = cx * sy * sz - cz * sx;
            H.content[2, 0] = -sy;
            H.content[2, 1] = cy * sx;
            H.content[2, 2] = cx * cy;
            H.content[0, 3] = pose[0];
            H.content[1, 3] = pose[1];
            H.content[2, 3] = pose[2];
            H.IsHT = true;
            return H;
        }

        /// <summary>
        /// The inverse of ConvertTSFtoH: H into result [x, y, z, rx, ry, rz], the angles in degrees
        /// when inDegrees is true, else in radians. ry stays in [-90, 90]; at ry = ±90 rx and rz
        /// cannot be told apart, so rz is 0 and rx takes their combined angle.
        /// </summary>
        public static void ConvertHtoTSF(MatrixCS H, double[] result, bool inDegrees)
        {
            double[,] h = H.content;
            // This equals |cos ry|. It is never negative, so the atan2 for ry always returns a
            // result in [-90, 90] degrees.
            double sy = Math.Sqrt(h[0, 0] * h[0, 0] + h[1, 0] * h[1, 0]);
            double rx, ry, rz;
            // Below 1e-6, cos ry is taken as zero, which is the gimbal case described above.
            if (sy > 1e-6)
            {
                rx = Math.Atan2(h[2, 1], h[2, 2]);
                ry = Math.Atan2(-h[2, 0], sy);
                rz = Math.Atan2(h[1, 0], h[0, 0]);
            }
            else
            {
                // Example: rx = 30, ry = 90, rz = 10 builds h[1,1] = cos 20 and h[1,2] = -sin 20,
                // so this returns rx = 20 and rz = 0, and that pair rebuilds the same rotation.
                rx = Math.Atan2(-h[1, 2], h[1, 1]);
                ry = Math.Atan2(-h[2, 0], sy);
                rz = 0;
            }
            result[0] = h[0, 3];
            result[1] = h[1, 3];
            result[2] = h[2, 3];
            result[3] = inDegrees ? ToDegrees(rx) : rx;
            result[4] = inDegrees ? ToDegrees(ry) : ry;
            result[5] = inDegrees ? ToDegrees(rz) : rz;
        }

        // The same as ConvertTSFtoH, from a 6x1.
        public static MatrixCS ConvertGeneralCartesianPositiontoH(MatrixCS pose)
        {
            double[] p = new double[6];
            // Only column 0 of the first six rows is read, so pose needs at least six rows.
            for (int i = 0; i < 6; i++)
            {
                p[i] = pose.content[i, 0];
            }
            return ConvertTSFtoH(p);
        }

        // Translation (3x1) of a homogeneous transform.
        public static MatrixCS getTfH(MatrixCS H)
        {
            MatrixCS T = new MatrixCS(3, 1);
            // The translation is column 3, rows 0 to 2, which is where ConvertTSFtoH stores x, y
            // and z.
            extractSUBMatrix(0, 3, T, H);
            return T;
        }

        // Rotation (3x3) of a homogeneous transform.
        public static MatrixCS getRfH(MatrixCS H)
        {
            MatrixCS R = new MatrixCS(3, 3);
            extractSUBMatrix(0, 0, R, H);
            R.IsRT = true;
            return R;
        }

        /// <summary>
        /// Expects R as 3x3 and T as 3x1. The identity start gives the bottom row 0 0 0 1 and the
        /// [R t] layout that getRfH and getTfH read back.
        /// </summary>
        public static MatrixCS mergeRTtoH(MatrixCS R, MatrixCS T)
        {
            MatrixCS H = new MatrixCS(4, 4, true);
            assignSUBMatrix(0, 0, R, H);
            assignSUBMatrix(0, 3, T, H);
            H.IsHT = true;
            return H;
        }

        public static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        public static double ToDegrees(double radians)
        {
            return radians * 180.0 / Math.PI;
        }
    }
}
