namespace WeavePath
{
    // A complex number with its real and imaginary parts.
    public class Complex
    {
        public double Re { get; private set; }
        public double Im { get; private set; }

        public Complex(double re, double im)
        {
            Re = re;
            Im = im;
        }
    }
}
