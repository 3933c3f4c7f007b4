using System;
using System.Collections.Generic;

namespace WeavePath
{
    public partial class WeavePathAPI
    {
        /// <summary>
        /// Multi-layer weaving along a spline through the taught poses, in their order. The curve
        /// is sampled at the pitch along its length, the orientation is blended with SlerpInterp
        /// between the two taught poses around each sample, and each sample is offset and swung
        /// across the curve by Spline_Offset.
        /// </summary>
        /// <param name="PList">taught poses x, y, z, rx, ry, rz</param>
        /// <param name="amp">weave width, 0 for none</param>
        /// <param name="step">pitch along the curve</param>
        /// <param name="MLOffset">multi-layer offset [X, Z, Ry, Rz, PRy]</param>
        /// <returns></returns>
        public List<double[]> MultiLayer_Zigzag_Spline(List<double[]> PList, float amp, float step, double[] MLOffset)
        {
            // The pitch is never taken below 1, as in the siblings.
            float sn_step = 1f;
            if (step > 1f)
            {
                sn_step = step;
            }
            // The node hands over its five offsets, the service only its three-value normal; the
            // slots an array lacks count as 0.
            double[] offset = new double[5];
            Array.Copy(MLOffset, offset, Math.Min(MLOffset.Length, offset.Length));

            List<double[]> backlist = new List<double[]>();
            // Coincident and doubling-back taught points are dropped, so every span has a length.
            List<double[]> pts = Check_Points(PList);
            // With nothing left to weave between, only the raw end point is returned, as in
            // MultiLayer_Zigzag_Line.
            if (pts.Count < 2)
            {
                backlist.Add(pts[pts.Count - 1]);
                return backlist;
            }
            int spans = pts.Count - 1;

            // Control points: the taught positions, with one mirrored point before the first and
            // one after the last so the end spans have neighbours too.
            List<double[]> cp = new List<double[]>();
            cp.Add(VectSubtraction(VectScalarMultiplication(pts[0][..3], 2), pts[1][..3]));
            foreach (double[] p in pts)
            {
                cp.Add(p[..3]);
            }
            cp.Add(VectSubtraction(VectScalarMultiplication(pts[spans][..3], 2), pts[spans - 1][..3]));

            double[] Blend(double[] a, double[] b, double ta, double tb, double t)
            {
                return VectAddition(VectScalarMultiplication(a, (tb - t) / (tb - ta)), VectScalarMultiplication(b, (t - ta) / (tb - ta)));
            }
            // Centripetal Catmull-Rom: g is the span index plus the fraction through the span. The
            // knots are spaced by the square root of the chords, which keeps the curve from
            // looping or overshooting between unevenly spaced points.
            double[] Curve(double g)
            {
                int i = Math.Min((int)g, spans - 1);
                double t0 = 0;
                double t1 = t0 + Math.Sqrt(GetTwoPointDistance(cp[i], cp[i + 1]));
                double t2 = t1 + Math.Sqrt(GetTwoPointDistance(cp[i + 1], cp[i + 2]));
                double t3 = t2 + Math.Sqrt(GetTwoPointDistance(cp[i + 2], cp[i + 3]));
                double t = t1 + (g - i) * (t2 - t1);
                double[] A1 = Blend(cp[i], cp[i + 1], t0, t1, t);
                double[] A2 = Blend(cp[i + 1], cp[i + 2], t1, t2, t);
                double[] A3 = Blend(cp[i + 2], cp[i + 3], t2, t3, t);
                return Blend(Blend(A1, A2, t0, t2, t), Blend(A2, A3, t1, t3, t), t1, t2, t);
            }

            // The curve is walked in pieces of about 0.1 to measure its length; spanStart holds the
            // length up to each taught point.
            List<double> gs = new List<double>() { 0 };
            List<double> ss = new List<double>() { 0 };
            double[] spanStart = new double[spans + 1];
            double[] prev = Curve(0);
            for (int i = 0; i < spans; i++)
            {
                int pieces = (int)Math.Ceiling(GetTwoPointDistance(pts[i], pts[i + 1]) / 0.1) + 10;
                for (int j = 1; j <= pieces; j++)
                {
                    double[] cur = Curve(i + (double)j / pieces);
                    gs.Add(i + (double)j / pieces);
                    ss.Add(ss[ss.Count - 1] + GetTwoPointDistance(prev, cur));
                    prev = cur;
                }
                spanStart[i + 1] = ss[ss.Count - 1];
            }
            double length = spanStart[spans];

            // Without weave the samples are one pitch apart; with weave half a pitch, one swing
            // side each, as in MultiLayer_Zigzag_Line. The spacing is evened out so the last
            // sample lands on the end.
            double spacing = sn_step;
            if (amp != 0)
            {
                spacing = sn_step / 2.0;
            }
            int numberofsample = Math.Max(1, (int)Math.Round(length / spacing));
            List<double[]> centre = new List<double[]>();
            int n = 0;
            for (int k = 0; k <= numberofsample; k++)
            {
                double s = length * k / numberofsample;
                while (n < ss.Count - 2 && ss[n + 1] < s)
                {
                    n++;
                }
                double g = gs[n] + (gs[n + 1] - gs[n]) * (s - ss[n]) / (ss[n + 1] - ss[n]);
                int span = Math.Min((int)g, spans - 1);
                double spanLength = spanStart[span + 1] - spanStart[span];
                Quaternion qa = new Quaternion(pts[span][3], pts[span][4], pts[span][5]);
                Quaternion qb = new Quaternion(pts[span + 1][3], pts[span + 1][4], pts[span + 1][5]);
                MatrixCS euler = SlerpInterp(ref qa, ref qb, (s - spanStart[span]) / spanLength, spacing / spanLength, false).toEulerVec();
                double[] pos = Curve(g);
                centre.Add(new double[6] { pos[0], pos[1], pos[2], euler.getElement(0, 0), euler.getElement(1, 0), euler.getElement(2, 0) });
            }
            // The path starts and ends on the taught poses themselves.
            centre[0] = pts[0];
            centre[numberofsample] = pts[spans];

            for (int k = 0; k < numberofsample; k++)
            {
                // Spline_Offset lays the ML offset in the frame of the chord to the next sample and
                // gives the points amp/2 either side of it; even samples take the first, odd ones
                // the second. With no width both are the offset sample itself.
                (double[] up, double[] down) = Spline_Offset(centre[k], centre[k + 1], amp, offset);
                if (k % 2 == 0)
                {
                    backlist.Add(up);
                }
                else
                {
                    backlist.Add(down);
                }
            }
            // The last point is the offset end pose, laid in the frame of the last chord.
            backlist.Add(Offset_Point_Line(centre[numberofsample - 1], centre[numberofsample], offset).p2);
            return backlist;
        }
    }
}
