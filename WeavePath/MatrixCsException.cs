using System;

namespace WeavePath
{
    // Thrown by the matrix and vector math on bad dimensions or a singular matrix.
    public class MatrixCsException : Exception
    {
        public MatrixCsException(string message) : base(message)
        {
        }
    }
}
