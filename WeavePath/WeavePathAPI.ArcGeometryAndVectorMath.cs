/*
 * Fits a circle through three 6-element poses and samples it. Positions are in indices 0..2 and
 * three orientation values are in 3..5. The arc methods find the center where the perpendicular
 * bisectors of the two chords meet. They then measure the angle swept from p1 through p2 to p3,
 * build a homogeneous transform whose x axis points from the center to p1 and whose z axis is the
 * plane normal, and map local points (r cos θ, r sin θ, h) through it. Orientation along the arc
 * is blended with SlerpInterp, first from p1 to p2 and then from p2 to p3, and read back with
 * toEulerVec. GetCircleRatio takes its swept angle from GetTotalAngle, and most of the geometry
 * uses vecDot, vecCross and unitVec, which read only the first three entries.
 */
using System;

namespace WeavePath
{
    public partial class WeavePathAPI
    {
        /* 
            p1 :start point
            p2 :middle point
            p3  end point
            tran_offset:z轴偏移
        */
        public double[,] ArcParallelOffset(double[] p1, double[] p2, double[] p3, double tran_offset, double incline)
        {
            // Indices 3..5 of each pose seed the quaternions that orientation is blended between.
            // tran_offset is added to every output z value, while incline lifts the whole sampled
            // circle along the plane normal.
            Quaternion q1 = new Quaternion(p1[3], p1[4], p1[5]);
            Quaternion q2 = new Quaternion(p2[3], p2[4], p2[5]);
            Quaternion q3 = new Quaternion(p3[3], p3[4], p3[5]);
            Quaternion qt = new Quaternion();
            MatrixCS eul = new MatrixCS(3, 1);
            // bz and by are the chords p1→p2 and p2→p3. uyx = bz × by is the unit normal of the
            // arc's plane, and uyzx = uyx × uy lies in the plane at right angles to chord p2→p3,
            // so it runs along that chord's perpendicular bisector.
            double[] bz = new double[] { p2[0] - p1[0], p2[1] - p1[1], p2[2] - p1[2] };//计算两个圆弧间的向量差
            double[] by = new double[] { p3[0] - p2[0], p3[1] - p2[1], p3[2] - p2[2] };
            double[] uz = unitVec(bz);//单位向量
            double[] uy = unitVec(by);
            double[] ux = vecCross(uz, uy);
            double[] uyx = vecCross(bz, by);
            uyx = unitVec(uyx);
            double[] uyzx = vecCross(uyx, uy);
            uyzx = unitVec(uyzx);
            //计算圆心
            double[] mid1;
            double[] mid2;
            double[] ox;
            double l;
            double len;
            double angle1;
            double angle2;
            double angle3;
            double[] d1;
            double[] d2;
            double[] d3;
            mid1 = new double[3];
            mid2 = new double[3];
            ox = new double[3];
            for (int i = 0; i < mid1.Length; i++)
            {
                mid1[i] = (p1[i] + p2[i]) / 2;
                mid2[i] = (p2[i] + p3[i]) / 2;
            }
            len = Math.Sqrt(Math.Pow(by[0], 2) + Math.Pow(by[1], 2) + Math.Pow(by[2], 2));
            // The center is taken on the line mid2 + l·uyzx, the bisector of p2p3. Requiring (ox −
            // mid1)·uz = 0 also puts it on the bisector of p1p2, and that condition solves to this
            // l. Example: p1=(1,0,0), p2=(0,1,0), p3=(−1,0,0) give l = 1/√2 and ox = (0,0,0).
            l = ((vecDot(mid1, uz) - vecDot(mid2, uz)) / (vecDot(uyzx, uz)));
            double r;
            // Pythagoras: |l| is the distance from the center to mid2, and len/2 is half of chord
            // p2p3. In the example, l² = 0.5 and len² = 2, so r = √(0.5 + 0.5) = 1.
            r = Math.Sqrt(Math.Pow(l, 2) + Math.Pow(len, 2) / 4);
            for (int i = 0; i < 3; i++)
            {
                ox[i] = mid2[i] + uyzx[i] * l;
            }
            //向量计算
            d1 = new double[3];
            d2 = new double[3];
            d3 = new double[3];
            for (int i = 0; i < 3; i++)
            {
                d1[i] = p1[i] - ox[i];
                d2[i] = p3[i] - ox[i];
                d3[i] = p2[i] - ox[i];

            }
            //单位向量1

            d1 = unitVec(d1);
            d2 = unitVec(d2);
            d3 = unitVec(d3);
            angle1 = vecDot(d1, d2);
            angle2 = vecDot(d1, d3);
            angle3 = vecDot(d2, d3);
            angle1 = Math.Acos(angle1);
            angle2 = Math.Acos(angle2);
            angle3 = Math.Acos(angle3);
            // Acos only returns 0..π, so a sweep over π has to be detected here. Example: with p1,
            // p2, p3 at 0°, 150° and 300° on the circle, angle1 = 60° and angle2 = angle3 = 150°.
            // Because angle1 < angle2, angle1 becomes 300°.
            if ((angle1 < angle2 || angle1 < angle3) || (angle2 + angle3) > Math.PI)
            {
                angle1 = 2 * Math.PI - angle1;
            }
            //计算投影矩阵
            double[] l1 = new double[] { 1, 0, 0 };
            double[] l2 = new double[] { 0, 1, 0 };
            double[] l3 = new double[] { 0, 0, 1 };
            // px is a rotation whose columns are d1 (local x, toward p1), uyx × d1 (local y) and
            // uyx (local z, the plane normal). The dot products with l1..l3 just read out the
            // components. For the example points px is the identity and θ = π/2 lands on p2, so
            // increasing θ moves from p1 toward p2.
            double[] vecacrossDx = vecCross(uyx, d1);
            vecacrossDx = unitVec(vecacrossDx);
            double[,] px = new double[4, 4];
            px[0, 0] = vecDot(d1, l1);
            px[0, 1] = vecDot(vecacrossDx, l1);
            px[0, 2] = vecDot(uyx, l1);
            px[0, 3] = 0;
            px[1, 0] = vecDot(d1, l2);
            px[1, 1] = vecDot(vecacrossDx, l2);
            px[1, 2] = vecDot(uyx, l2);
            px[1, 3] = 0;
            px[2, 0] = vecDot(d1, l3);
            px[2, 1] = vecDot(vecacrossDx, l3);
            px[2, 2] = vecDot(uyx, l3);
            px[2, 3] = 0;
            px[3, 0] = 0;
            px[3, 1] = 0;
            px[3, 2] = 0;
            px[3, 3] = 1;
            // txl is a pure translation to the center ox, so txl·px places the rotated local frame
            // at the center.
            double[,] txl = new double[4, 4];
            txl[0, 0] = 1;
            txl[1, 1] = 1;
            txl[2, 2] = 1;
            txl[3, 3] = 1;
            txl[0, 3] = ox[0];
            txl[1, 3] = ox[1];
            txl[2, 3] = ox[2];
            double jw1 = 0;
            //角度个数
            for (double dgree = 0; dgree <= angle1; dgree += angle1 / 1000)
            {
                jw1++;
            }
            double[] ZT;
            double[] tx;
            double[] ty;
            double[] tz;
            double[,] px1;
            ZT = new double[(int)jw1];
            tx = new double[ZT.Length];
            ty = new double[ZT.Length];
            tz = new double[ZT.Length];
            px1 = new double[4, ZT.Length];
            for (int i = 0; i < ZT.Length; i++)
            {
                // Dividing by jw1 - 1 puts the last sample on angle1, at p3. For example, with
                // angle1 = π/2 and jw1 = 1001, ZT[1000] = π/2.
                ZT[i] = i * angle1 / (jw1 - 1);
            }
            int k = 0;
            while (k < ZT.Length)
            {
                // Each local point sits at angle ZT[k] from the p1 direction on radius r, at
                // height incline along the plane normal. The fourth row of 1 makes it a
                // homogeneous point for the 4×4 transform.
                tx[k] = r * Math.Cos((ZT[k]));
                ty[k] = r * Math.Sin((ZT[k]));
                tz[k] = incline;
                px1[0, k] = tx[k];
                px1[1, k] = ty[k];
                px1[2, k] = tz[k];
                px1[3, k] = 1;
                k++;
            }
            // last receives the 4×4 product txl·px, so a local point is rotated first and then
            // moved to the center. Only its first four columns are written or read.
            double[,] last = new double[4, ZT.Length];
            //矩阵计算，四个矩阵一起一步(新姿态矩阵)
            for (int yl = 0; yl < 4; yl++)
            {
                for (int yp = 0; yp < 4; yp++)
                {
                    for (int j = 0; j < 4; j++)
                    {

                        last[yl, yp] += txl[yl, j] * px[j, yp];

                    }
                }
            }
            //插补计算
            //中点姿态变化。开始是弧度转化为角度
            //开始为p1->p2;
            double degree1 = MatrixCS.ToDegrees(angle1);
            double degree2 = MatrixCS.ToDegrees(angle2);
            double bl;
            int bp;
            int bq;
            int js = 0;
            MatrixCS sb = new MatrixCS(3, px1.GetLength(1));

            // bp gives the p1→p2 orientation blend a share of the samples in proportion to angle2
            // against angle1. The inversion keeps bl at or below 1, so bp never exceeds the sample
            // count. Example: with 1001 samples, angle2 = 90° and angle1 = 180°, bl is 0.5 and
            // Math.Round(500.5) = 500 because ties go to even. Samples 0..500 then blend q1→q2 and
            // samples 501..1000 blend q2→q3.
            bl = degree2 / degree1;
            if (bl > 1)
            {
                bl = degree1 / degree2;
            }
            bl = px1.GetLength(1) * bl;
            bp = (int)Math.Abs(Math.Round(bl));
            bq = px1.GetLength(1) - bp;
            for (int i = 0; i < px1.GetLength(1); i++)
            {
                if (i <= bp)
                {
                    // At i = bp, t reaches 1 and the blend gives q2. The next sample starts the
                    // second blend at js = 0, so it also begins at q2.
                    qt = SlerpInterp(ref q1, ref q2, (double)i / (double)bp, 1.0 / bp, false);
                }
                if (i > bp)
                {
                    qt = SlerpInterp(ref q2, ref q3, (double)js / (double)bq, 1.0 / bq, false);
                    js = js + 1;
                }
                // The Euler result is read as a 3×1 column, and sb keeps one such column per
                // sample, in the same order as px1.
                var euln = qt.toEulerVec();
                for (int i2 = 0; i2 < 3; i2++)
                {
                    sb.setElement(i2, i, euln.getElement(i2, 0));

                }
            }

            // The output is 6×N with one column per sample. Rows 0..2 are last·px1, the world
            // position, with row 2 also shifted by tran_offset. Rows 3..5 are the blended Euler
            // values from sb.
            double[,] setRes = new double[6, ZT.Length];
            for (int i = 0; i < ZT.Length; i++)
            {
                setRes[0, i] = last[0, 0] * px1[0, i] + last[0, 1] * px1[1, i] + last[0, 2] * px1[2, i] + last[0, 3] * px1[3, i];
                setRes[1, i] = last[1, 0] * px1[0, i] + last[1, 1] * px1[1, i] + last[1, 2] * px1[2, i] + last[1, 3] * px1[3, i];
                setRes[2, i] = last[2, 0] * px1[0, i] + last[2, 1] * px1[1, i] + last[2, 2] * px1[2, i] + last[2, 3] * px1[3, i]+tran_offset;
                setRes[3, i] = sb.getElement(0, i);
                setRes[4, i] = sb.getElement(1, i);
                setRes[5, i] = sb.getElement(2, i);

            }



            return setRes;
        }

        public double[,] ArcOffset(double[] p1, double[] p2, double[] p3, double offset, double incline, bool parallel)
        {
            // The parallel case passes offset through as the world-z shift (tran_offset) and
            // incline as the lift along the plane normal, so the two parameters swap roles between
            // the branches.
            if (parallel)
            {
                return ArcParallelOffset(p1, p2, p3, offset, incline);
            }
            else
            {
                // The same circle fit, frame and sampling as ArcParallelOffset follow. The
                // differences are that offset changes the radius and incline is added to world z.
                Quaternion q1 = new Quaternion(p1[3], p1[4], p1[5]);
                Quaternion q2 = new Quaternion(p2[3], p2[4], p2[5]);
                Quaternion q3 = new Quaternion(p3[3], p3[4], p3[5]);
                Quaternion qt = new Quaternion();
                MatrixCS eul = new MatrixCS(3, 1);
                double[] bz = new double[] { p2[0] - p1[0], p2[1] - p1[1], p2[2] - p1[2] };//计算两个圆弧间的向量差
                double[] by = new double[] { p3[0] - p2[0], p3[1] - p2[1], p3[2] - p2[2] };
                double[] uz = unitVec(bz);//单位向量
                double[] uy = unitVec(by);
                double[] ux = vecCross(uz, uy);
                double[] uyx = vecCross(bz, by);
                uyx = unitVec(uyx);
                double[] uyzx = vecCross(uyx, uy);
                uyzx = unitVec(uyzx);
                //计算圆心
                double[] mid1;
                double[] mid2;
                double[] ox;
                double l;
                double len;
                double angle1;
                double angle2;
                double angle3;
                double[] d1;
                double[] d2;
                double[] d3;
                mid1 = new double[3];
                mid2 = new double[3];
                ox = new double[3];
                for (int i = 0; i < mid1.Length; i++)
                {
                    mid1[i] = (p1[i] + p2[i]) / 2;
                    mid2[i] = (p2[i] + p3[i]) / 2;
                }
                len = Math.Sqrt(Math.Pow(by[0], 2) + Math.Pow(by[1], 2) + Math.Pow(by[2], 2));
                l = ((vecDot(mid1, uz) - vecDot(mid2, uz)) / (vecDot(uyzx, uz)));
                double r;
                // offset changes the sampling radius, not the fitted circle. Angles still come
                // from the original points, so samples stay on the same rays from ox. Example: a
                // fitted r of 1 and offset = 0.2 place every sample 1.2 from the center.
                r = Math.Sqrt(Math.Pow(l, 2) + Math.Pow(len, 2) / 4) + offset;

                for (int i = 0; i < 3; i++)
                {
                    ox[i] = mid2[i] + uyzx[i] * l;
                }
                //向量计算
                d1 = new double[3];
                d2 = new double[3];
                d3 = new double[3];
                for (int i = 0; i < 3; i++)
                {
                    d1[i] = p1[i] - ox[i];
                    d2[i] = p3[i] - ox[i];
                    d3[i] = p2[i] - ox[i];

                }
                //单位向量1

                d1 = unitVec(d1);
                d2 = unitVec(d2);
                d3 = unitVec(d3);
                angle1 = vecDot(d1, d2);
                angle2 = vecDot(d1, d3);
                angle3 = vecDot(d2, d3);
                angle1 = Math.Acos(angle1);
                angle2 = Math.Acos(angle2);
                angle3 = Math.Acos(angle3);
                if ((angle1 < angle2 || angle1 < angle3) || (angle2 + angle3) > Math.PI)
                {
                    angle1 = 2 * Math.PI - angle1;
                }
                //计算投影矩阵
                double[] l1 = new double[] { 1, 0, 0 };
                double[] l2 = new double[] { 0, 1, 0 };
                double[] l3 = new double[] { 0, 0, 1 };
                double[] vecacrossDx = vecCross(uyx, d1);
                vecacrossDx = unitVec(vecacrossDx);
                double[,] px = new double[4, 4];
                px[0, 0] = vecDot(d1, l1);
                px[0, 1] = vecDot(vecacrossDx, l1);
                px[0, 2] = vecDot(uyx, l1);
                px[0, 3] = 0;
                px[1, 0] = vecDot(d1, l2);
                px[1, 1] = vecDot(vecacrossDx, l2);
                px[1, 2] = vecDot(uyx, l2);
                px[1, 3] = 0;
                px[2, 0] = vecDot(d1, l3);
                px[2, 1] = vecDot(vecacrossDx, l3);
                px[2, 2] = vecDot(uyx, l3);
                px[2, 3] = 0;
                px[3, 0] = 0;
                px[3, 1] = 0;
                px[3, 2] = 0;
                px[3, 3] = 1;
                double[,] txl = new double[4, 4];
                txl[0, 0] = 1;
                txl[1, 1] = 1;
                txl[2, 2] = 1;
                txl[3, 3] = 1;
                txl[0, 3] = ox[0];
                txl[1, 3] = ox[1];
                txl[2, 3] = ox[2];
                double jw1 = 0;
                //角度个数
                for (double dgree = 0; dgree <= angle1; dgree += angle1 / 1000)
                {
                    jw1++;
                }
                double[] ZT;
                double[] tx;
                double[] ty;
                double[] tz;
                double[,] px1;
                ZT = new double[(int)jw1];
                tx = new double[ZT.Length];
                ty = new double[ZT.Length];
                tz = new double[ZT.Length];
                px1 = new double[4, ZT.Length];
                for (int i = 0; i < ZT.Length; i++)
                {
                    ZT[i] = i * angle1 / (jw1 - 1);
                }
                int k = 0;
                while (k < ZT.Length)
                {
                    tx[k] = r * Math.Cos((ZT[k]));
                    ty[k] = r * Math.Sin((ZT[k]));
                    // The local height is 0, so samples stay in the arc's plane until row 2 of the
                    // output adds incline.
                    tz[k] = 0;
                    px1[0, k] = tx[k];
                    px1[1, k] = ty[k];
                    px1[2, k] = tz[k];
                    px1[3, k] = 1;
                    k++;
                }
                double[,] last = new double[4, ZT.Length];
                //矩阵计算，四个矩阵一起一步(新姿态矩阵)
                for (int yl = 0; yl < 4; yl++)
                {
                    for (int yp = 0; yp < 4; yp++)
                    {
                        for (int j = 0; j < 4; j++)
                        {

                            last[yl, yp] += txl[yl, j] * px[j, yp];

                        }
                    }
                }
                //插补计算
                //中点姿态变化。开始是弧度转化为角度
                //开始为p1->p2;
                double degree1 = MatrixCS.ToDegrees(angle1);
                double degree2 = MatrixCS.ToDegrees(angle2);
                double bl;
                int bp;
                int bq;
                int js = 0;
                MatrixCS sb = new MatrixCS(3, px1.GetLength(1));

                bl = degree2 / degree1;
                if (bl > 1)
                {
                    bl = degree1 / degree2;
                }
                bl = px1.GetLength(1) * bl;
                bp = (int)Math.Abs(Math.Round(bl));
                bq = px1.GetLength(1) - bp;
                for (int i = 0; i < px1.GetLength(1); i++)
                {
                    if (i <= bp)
                    {
                        qt = SlerpInterp(ref q1, ref q2, (double)i / (double)bp, 1.0 / bp, false);
                    }
                    if (i > bp)
                    {
                        qt = SlerpInterp(ref q2, ref q3, (double)js / (double)bq, 1.0 / bq, false);
                        js = js + 1;
                    }
                    var euln = qt.toEulerVec();
                    for (int i2 = 0; i2 < 3; i2++)
                    {
                        sb.setElement(i2, i, euln.getElement(i2, 0));

                    }
                }

                double[,] setRes = new double[6, ZT.Length];
                for (int i = 0; i < ZT.Length; i++)
                {
                    setRes[0, i] = last[0, 0] * px1[0, i] + last[0, 1] * px1[1, i] + last[0, 2] * px1[2, i] + last[0, 3] * px1[3, i];
                    setRes[1, i] = last[1, 0] * px1[0, i] + last[1, 1] * px1[1, i] + last[1, 2] * px1[2, i] + last[1, 3] * px1[3, i];
                    // In this branch incline acts as a world-z shift on every sample.
                    setRes[2, i] = last[2, 0] * px1[0, i] + last[2, 1] * px1[1, i] + last[2, 2] * px1[2, i] + last[2, 3] * px1[3, i] + incline;
                    setRes[3, i] = sb.getElement(0, i);
                    setRes[4, i] = sb.getElement(1, i);
                    setRes[5, i] = sb.getElement(2, i);

                }



                return setRes;
            }
        }

        public double GetCircleRatio(double[] p1, double[] p2, double[] p3)
        {
            // Returns the part of the total swept angle from p1 to p3 that lies between p1 and p2.
            // Example: points at 0°, 90° and 180° give π/2 / π = 0.5.
            double[] bz = new double[] { p2[0] - p1[0], p2[1] - p1[1], p2[2] - p1[2] };//计算两个圆弧间的向量差
            double[] by = new double[] { p3[0] - p2[0], p3[1] - p2[1], p3[2] - p2[2] };
            double[] uy = new double[bz.Length];
            for (int i = 0; i < bz.Length; i++)
            {
                // uy is bz divided by its squared length rather than its length. Since uy appears
                // in both the numerator and the denominator of l, the scale cancels and the center
                // matches the one found by the arc methods.
                uy[i] = bz[i] / (Math.Pow(bz[0], 2) + Math.Pow(bz[1], 2) + Math.Pow(bz[2], 2));
            }

            double[] uz = unitVec(by);//单位向量1
            double[] ux = vecCross(uy, uz);
            double[] uyx = vecCross(bz, by);//单位向量2
            uyx = unitVec(uyx);
            double[] uyzx = vecCross(uyx, uz);
            uyzx = unitVec(uyzx);
            double[] mid1;
            double[] mid2;
            double l;
            double bc;
            double ac;
            double[] ox;
            double[] ao;
            double[] bo;
            double[] co;
            double cosseta;
            double coscita;
            double angle12, angle23;
            double totalAngle;
            mid1 = new double[3];
            mid2 = new double[3];
            for (int i = 0; i < mid1.Length; i++)
            {
                mid1[i] = (p1[i] + p2[i]) / 2;
                mid2[i] = (p2[i] + p3[i]) / 2;
            }
            bc = Math.Sqrt(Math.Pow(bz[0], 2) + Math.Pow(bz[1], 2) + Math.Pow(bz[2], 2));
            ac = Math.Sqrt(Math.Pow(by[0], 2) + Math.Pow(by[1], 2) + Math.Pow(by[2], 2));
            l = ((vecDot(mid1, uy) - vecDot(mid2, uy)) / (vecDot(uyzx, uy)));
            //圆心：可求可不求
            ox = new double[3];

            for (int i = 0; i < 3; i++)
            {
                ox[i] = mid2[i] + uyzx[i] * l;
            }

            //向量
            ao = new double[3];
            bo = new double[3];
            co = new double[3];
            for (int i = 0; i < 3; i++)
            {
                // ao, bo and co point from each input to the center. The angle between ao and bo
                // is therefore the central angle between p1 and p2, which lies in 0..π.
                ao[i] = ox[i] - p1[i];
                bo[i] = ox[i] - p2[i];
                co[i] = ox[i] - p3[i];
            }
            cosseta = vecDot(ao, bo) / (Math.Sqrt(Math.Pow(ao[0], 2) + Math.Pow(ao[1], 2) + Math.Pow(ao[2], 2)) * Math.Sqrt(Math.Pow(bo[0], 2) + Math.Pow(bo[1], 2) + Math.Pow(bo[2], 2)));
            coscita = vecDot(bo, co) / (Math.Sqrt(Math.Pow(bo[0], 2) + Math.Pow(bo[1], 2) + Math.Pow(bo[2], 2)) * Math.Sqrt(Math.Pow(co[0], 2) + Math.Pow(co[1], 2) + Math.Pow(co[2], 2)));
            angle12 = Math.Acos(cosseta);
            angle23 = Math.Acos(coscita);


            // The total comes from GetTotalAngle, so a reflex arc is handled there and the ratio
            // stays at or below 1 for points in order along the arc.
            totalAngle = GetTotalAngle(p1, p2, p3);
            //前一段姿态占总方位角的比值

            return angle12 / totalAngle;
        }

        public double[] GetCircleCenter(double[] p1, double[] p2, double[] p3)
        {
            //待求圆，及利用三点求圆方程

            double[] a = new double[3];
            double[] b = new double[3];
            double[] c = new double[3];
            for (int i = 0; i < 3; i++)
            {

                a[i] = p1[i];
                b[i] = p2[i];
                c[i] = p3[i];
            }
            double a1 = vecDot(a, a);
            double a2 = vecDot(a, b);
            double a3 = vecDot(a, c);
            double a4 = vecDot(b, b);
            double a5 = vecDot(b, c);
            double a6 = vecDot(c, c);
            MatrixCS A = new MatrixCS(3, 3);

            // Row 0 reads (p1 − p2)·O = (|p1|² − |p2|²)/2, which is the condition that O is
            // equally far from p1 and p2. Row 1 states the same for p1 and p3.
            A.setElement(0, 0, a1 - a2);
            A.setElement(0, 1, a2 - a4);
            A.setElement(0, 2, a3 - a5);
            A.setElement(1, 0, a1 - a3);
            A.setElement(1, 1, a2 - a5);
            A.setElement(1, 2, a3 - a6);
            A.setElement(2, 0, 1);
            A.setElement(2, 1, 1);
            A.setElement(2, 2, 1);
            MatrixCS B = new MatrixCS(3, 1);
            B.setElement(0, 0, 0.5 * (a1 - a4));
            B.setElement(1, 0, 0.5 * (a1 - a6));
            B.setElement(2, 0, 1);
            MatrixCS XY = new MatrixCS(3, 1);
            // The weights come out of (~A)*B. Example: for (1,0,0), (0,1,0) and (−1,0,0), the
            // system is satisfied by α = γ = 0.5 and β = 0, and the weighted sum below gives the
            // center (0,0,0).
            XY = (~A) * B;
            double[] mid_Xyz = new double[6];
            mid_Xyz[0] = (XY.getElement(0, 0)) * p1[0] + (XY.getElement(1, 0)) * p2[0] + (XY.getElement(2, 0)) * p3[0];
            mid_Xyz[1] = (XY.getElement(0, 0)) * p1[1] + (XY.getElement(1, 0)) * p2[1] + (XY.getElement(2, 0)) * p3[1];
            mid_Xyz[2] = (XY.getElement(0, 0)) * p1[2] + (XY.getElement(1, 0)) * p2[2] + (XY.getElement(2, 0)) * p3[2];
            // The returned 6-element pose carries p1's orientation values unchanged beside the
            // computed center.
            mid_Xyz[3] = p1[3];
            mid_Xyz[4] = p1[4];
            mid_Xyz[5] = p1[5];
            return mid_Xyz;

        }


        public double[] GetArcMiddlePoint(double[] p1, double[] p2, double[] p3, bool insertPos)
        {
            // Returns a single pose halfway along one sub-arc. The position comes from the same
            // circle frame as ArcOffset, with no offset, and the orientation is the midway slerp
            // of the matching pair of quaternions.
            Quaternion q1 = new Quaternion(p1[3], p1[4], p1[5]);
            Quaternion q2 = new Quaternion(p2[3], p2[4], p2[5]);
            Quaternion q3 = new Quaternion(p3[3], p3[4], p3[5]);
            Quaternion qt = new Quaternion();
            MatrixCS eul = new MatrixCS(3, 1);
            double[] bz = new double[] { p2[0] - p1[0], p2[1] - p1[1], p2[2] - p1[2] };//计算两个圆弧间的向量差
            double[] by = new double[] { p3[0] - p2[0], p3[1] - p2[1], p3[2] - p2[2] };
            double[] uz = unitVec(bz);//单位向量
            double[] uy = unitVec(by);
            double[] ux = vecCross(uz, uy);
            double[] uyx = vecCross(bz, by);
            uyx = unitVec(uyx);
            double[] uyzx = vecCross(uyx, uy);
            uyzx = unitVec(uyzx);
            //计算圆心
            double[] mid1;
            double[] mid2;
            double[] ox;
            double l;
            double len;
            double angle1;
            double angle2;
            double angle3;
            double[] d1;
            double[] d2;
            double[] d3;
            mid1 = new double[3];
            mid2 = new double[3];
            ox = new double[3];
            for (int i = 0; i < mid1.Length; i++)
            {
                mid1[i] = (p1[i] + p2[i]) / 2;
                mid2[i] = (p2[i] + p3[i]) / 2;
            }
            len = Math.Sqrt(Math.Pow(by[0], 2) + Math.Pow(by[1], 2) + Math.Pow(by[2], 2));
            l = ((vecDot(mid1, uz) - vecDot(mid2, uz)) / (vecDot(uyzx, uz)));
            double r;
            r = Math.Sqrt(Math.Pow(l, 2) + Math.Pow(len, 2) / 4);

            for (int i = 0; i < 3; i++)
            {
                ox[i] = mid2[i] + uyzx[i] * l;
            }
            //向量计算
            d1 = new double[3];
            d2 = new double[3];
            d3 = new double[3];
            for (int i = 0; i < 3; i++)
            {
                d1[i] = p1[i] - ox[i];
                d2[i] = p3[i] - ox[i];
                d3[i] = p2[i] - ox[i];

            }
            //单位向量1

            d1 = unitVec(d1);
            d2 = unitVec(d2);
            d3 = unitVec(d3);
            angle1 = vecDot(d1, d2);
            angle2 = vecDot(d1, d3);
            angle3 = vecDot(d2, d3);
            angle1 = Math.Acos(angle1);
            angle2 = Math.Acos(angle2);
            angle3 = Math.Acos(angle3);
            if ((angle1 < angle2 || angle1 < angle3) || (angle2 + angle3) > Math.PI)
            {
                angle1 = 2 * Math.PI - angle1;
                // On a sweep over π the acos value of angle3 measures the short way, so it is
                // replaced with what remains of the sweep after p2. This keeps angle2 + angle3
                // equal to angle1 for the insertPos case.
                angle3 = angle1 - angle2;
            }
            //计算投影矩阵
            double[] l1 = new double[] { 1, 0, 0 };
            double[] l2 = new double[] { 0, 1, 0 };
            double[] l3 = new double[] { 0, 0, 1 };
            double[] vecacrossDx = vecCross(uyx, d1);
            vecacrossDx = unitVec(vecacrossDx);
            double[,] px = new double[4, 4];
            px[0, 0] = vecDot(d1, l1);
            px[0, 1] = vecDot(vecacrossDx, l1);
            px[0, 2] = vecDot(uyx, l1);
            px[0, 3] = 0;
            px[1, 0] = vecDot(d1, l2);
            px[1, 1] = vecDot(vecacrossDx, l2);
            px[1, 2] = vecDot(uyx, l2);
            px[1, 3] = 0;
            px[2, 0] = vecDot(d1, l3);
            px[2, 1] = vecDot(vecacrossDx, l3);
            px[2, 2] = vecDot(uyx, l3);
            px[2, 3] = 0;
            px[3, 0] = 0;
            px[3, 1] = 0;
            px[3, 2] = 0;
            px[3, 3] = 1;
            double[,] txl = new double[4, 4];
            txl[0, 0] = 1;
            txl[1, 1] = 1;
            txl[2, 2] = 1;
            txl[3, 3] = 1;
            txl[0, 3] = ox[0];
            txl[1, 3] = ox[1];
            txl[2, 3] = ox[2];
            // Only one sample is taken, so ZT, px1 and sb each have a single column.
            double jw1 = 1;
            //角度个数

            double[] ZT;
            double[] tx;
            double[] ty;
            double[] tz;
            double[,] px1;
            ZT = new double[(int)jw1];
            tx = new double[ZT.Length];
            ty = new double[ZT.Length];
            tz = new double[ZT.Length];
            px1 = new double[4, ZT.Length];
            // false picks the midpoint between p1 and p2, and true the midpoint between p2 and p3.
            // Example: points at 0°, 90° and 180° give θ = π/4 (45°) or θ = π/2 + π/4 (135°).
            if (!insertPos)
            {
                ZT[0] = angle2 / 2;
            }
            else
            {
                ZT[0] = angle2 + angle3 / 2;
            }

            tx[0] = r * Math.Cos((ZT[0]));
            ty[0] = r * Math.Sin((ZT[0]));
            tz[0] = 0;
            px1[0, 0] = tx[0];
            px1[1, 0] = ty[0];
            px1[2, 0] = tz[0];
            px1[3, 0] = 1;

            double[,] last = new double[4, 4];
            //矩阵计算，四个矩阵一起一步(新姿态矩阵)
            for (int yl = 0; yl < 4; yl++)
            {
                for (int yp = 0; yp < 4; yp++)
                {
                    for (int j = 0; j < 4; j++)
                    {

                        last[yl, yp] += txl[yl, j] * px[j, yp];

                    }
                }
            }
            //插补计算
            //中点姿态变化。开始是弧度转化为角度
            //开始为p1->p2;

            double radin1 = MatrixCS.ToRadians(angle1);


            double radin2 = MatrixCS.ToRadians(angle2);
            double bl;
            int bp;

            MatrixCS sb = new MatrixCS(3, ZT.Length);

            bl = radin1 / radin2;
            if (bl > 1)
            {
                bl = radin2 / radin1;
            }
            bl = ZT.Length * bl;
            bp = (int)Math.Abs(Math.Round(bl));

            for (int i = 0; i < ZT.Length; i++)
            {

                if (!insertPos)
                {
                    // t = 0.5 gives the orientation halfway between the pair of quaternions that
                    // bounds the chosen sub-arc.
                    qt = SlerpInterp(ref q1, ref q2, 0.5, 0.5, false);
                }
                else
                {
                    qt = SlerpInterp(ref q2, ref q3, 0.5, 0.5, false);
                }

                var euln1 = qt.toEulerVec();
                for (int i2 = 0; i2 < 3; i2++)
                {
                    sb.setElement(i2, i, euln1.getElement(i2, 0));


                }
            }

            double[] setRes = new double[6];

            // This is the position from last·px1 for the single sample. Unlike the arc methods, no
            // offset is added.
            setRes[0] = last[0, 0] * px1[0, 0] + last[0, 1] * px1[1, 0] + last[0, 2] * px1[2, 0] + last[0, 3] * px1[3, 0];
            setRes[1] = last[1, 0] * px1[0, 0] + last[1, 1] * px1[1, 0] + last[1, 2] * px1[2, 0] + last[1, 3] * px1[3, 0];
            setRes[2] = last[2, 0] * px1[0, 0] + last[2, 1] * px1[1, 0] + last[2, 2] * px1[2, 0] + last[2, 3] * px1[3, 0];
            setRes[3] = sb.getElement(0, 0);
            setRes[4] = sb.getElement(1, 0);
            setRes[5] = sb.getElement(2, 0);





            return setRes;





        }

        public double GetTotalAngle(double[] p1, double[] p2, double[] p3)
        {
            // Fits the center the same way as GetCircleRatio, then measures the central angles
            // p1–p2, p2–p3 and p1–p3 from vectors that point at the center.
            double[] bz = new double[] { p2[0] - p1[0], p2[1] - p1[1], p2[2] - p1[2] };//计算两个圆弧间的向量差
            double[] by = new double[] { p3[0] - p2[0], p3[1] - p2[1], p3[2] - p2[2] };
            double[] uy = new double[bz.Length];
            for (int i = 0; i < bz.Length; i++)
            {
                uy[i] = bz[i] / (Math.Pow(bz[0], 2) + Math.Pow(bz[1], 2) + Math.Pow(bz[2], 2));
            }

            double[] uz = unitVec(by);//单位向量1
            double[] ux = vecCross(uy, uz);
            double[] uyx = vecCross(bz, by);//单位向量2
            uyx = unitVec(uyx);
            double[] uyzx = vecCross(uyx, uz);
            uyzx = unitVec(uyzx);
            double[] mid1;
            double[] mid2;
            double l;
            double bc;
            double ac;
            double[] ox;
            double[] ao;
            double[] bo;
            double[] co;
            double cosseta;
            double coscita;
            double cosao;
            double angle12, angle23;
            double totalAngle;
            mid1 = new double[3];
            mid2 = new double[3];
            for (int i = 0; i < mid1.Length; i++)
            {
                mid1[i] = (p1[i] + p2[i]) / 2;
                mid2[i] = (p2[i] + p3[i]) / 2;
            }
            bc = Math.Sqrt(Math.Pow(bz[0], 2) + Math.Pow(bz[1], 2) + Math.Pow(bz[2], 2));
            ac = Math.Sqrt(Math.Pow(by[0], 2) + Math.Pow(by[1], 2) + Math.Pow(by[2], 2));
            l = ((vecDot(mid1, uy) - vecDot(mid2, uy)) / (vecDot(uyzx, uy)));
            //圆心：可求可不求
            ox = new double[3];

            for (int i = 0; i < 3; i++)
            {
                ox[i] = mid2[i] + uyzx[i] * l;
            }

            //向量
            ao = new double[3];
            bo = new double[3];
            co = new double[3];
            for (int i = 0; i < 3; i++)
            {
                ao[i] = ox[i] - p1[i];
                bo[i] = ox[i] - p2[i];
                co[i] = ox[i] - p3[i];
            }
            cosseta = vecDot(ao, bo) / (Math.Sqrt(Math.Pow(ao[0], 2) + Math.Pow(ao[1], 2) + Math.Pow(ao[2], 2)) * Math.Sqrt(Math.Pow(bo[0], 2) + Math.Pow(bo[1], 2) + Math.Pow(bo[2], 2)));
            coscita = vecDot(bo, co) / (Math.Sqrt(Math.Pow(bo[0], 2) + Math.Pow(bo[1], 2) + Math.Pow(bo[2], 2)) * Math.Sqrt(Math.Pow(co[0], 2) + Math.Pow(co[1], 2) + Math.Pow(co[2], 2)));
            cosao = vecDot(ao, co) / (Math.Sqrt(Math.Pow(ao[0], 2) + Math.Pow(ao[1], 2) + Math.Pow(ao[2], 2)) * Math.Sqrt(Math.Pow(co[0], 2) + Math.Pow(co[1], 2) + Math.Pow(co[2], 2)));
            angle12 = Math.Acos(cosseta);
            angle23 = Math.Acos(coscita);
            totalAngle = Math.Acos(cosao);

            //圆弧总角度
            if (angle12 + angle23 - totalAngle > 0.0001)
            {
                totalAngle = 2 * Math.PI - totalAngle;
            }

            return totalAngle;

        }

        public double[,] GetSingleAxisRot(double[] p1, double[] p2)
        {
            // Builds the skew-symmetric cross-product matrix of the unit direction u from p1 to
            // p2, so that multiplying it by v gives u × v. Example: u = (0,0,1) gives rows
            // (0,−1,0), (1,0,0) and (0,0,0), which maps (1,0,0) to (0,1,0).
            double[] pp = new double[]{ p2[0] - p1[0], p2[1] - p1[1], p2[2] - p1[2] };
            double pp1 = GetTwoPointDistance(p1, p2);

            for (int n = 0; n < pp.Length; n++)
            {
                pp[n] = pp[n] / pp1;
            }
            //到直角坐标转换矩阵的公式
            double[,] last = new double[3, 3];

            double[,] last1 = new double[,] { { 0, -pp[2], pp[1] } };
            double[,] last2 = new double[,] { { pp[2], 0, -pp[0] } };
            double[,] last3 = new double[,] { { -pp[1], pp[0], 0 } };

            last[0, 0] = last1[0, 0];
            last[0, 1] = last1[0, 1];
            last[0, 2] = last1[0, 2];

            last[1, 0] = last2[0, 0];
            last[1, 1] = last2[0, 1];
            last[1, 2] = last2[0, 2];

            last[2, 0] = last3[0, 0];
            last[2, 1] = last3[0, 1];
            last[2, 2] = last3[0, 2];
            return last;

        }

        /// <summary>
        /// input:vec
        /// output:unit vec
        /// </summary>
        public double[] unitVec(double[] vec)
        {

            // Every entry is divided by the length of the first three entries only. Example:
            // (3,4,0) becomes (0.6,0.8,0).
            double[] uz = new double[vec.Length];
            for (int i = 0; i < vec.Length; i++)
            {
                uz[i] = vec[i] / Math.Sqrt(Math.Pow(vec[0], 2) + Math.Pow(vec[1], 2) + Math.Pow(vec[2], 2));
            }
            return uz;
        }
        /// <summary>
        ///计算叉积
        /// input:v1,v2
        /// output:v1 x v2
        /// </summary>
        public double[] vecCross(double[] v1, double[] v2)
        {
            double[] vv = new double[3];
            // Only indices 0..2 of each input are read, so 6-element poses can be passed in
            // directly.
            vv[0] = v1[1] * v2[2] - v1[2] * v2[1]; vv[1] = v1[2] * v2[0] - v1[0] * v2[2]; vv[2] = v1[0] * v2[1] - v1[1] * v2[0];
            return vv;
        }
        /// <summary>
        /// 计算点积 x*y
        /// </summary>
        public double vecDot(double[] x, double[] y)
        {
            double z = 0;
            // The sum stops at index 2, so orientation entries in a full pose never enter the dot
            // product.
            for (int i = 0; i < 3; i++)
            {
                z += x[i] * y[i];

            }

            return z;

        }

        /// <summary>
        /// Distance between the positions (x, y, z) of two points; anything past index 2 is
        /// ignored.
        /// </summary>
        public double GetTwoPointDistance(double[] a, double[] b)
        {
            return Math.Sqrt(Math.Pow(a[0] - b[0], 2) + Math.Pow(a[1] - b[1], 2) + Math.Pow(a[2] - b[2], 2));
        }

        /// <summary>
        /// Spherical linear interpolation: the orientation at fraction t (0..1) from a to b. q and
        /// -q are the same rotation, so the sign of b picks which way round the blend turns:
        /// normally the shorter way, and the other way when flip is set. dt is the step between
        /// samples; the blend itself needs only t.
        /// </summary>
        public Quaternion SlerpInterp(ref Quaternion a, ref Quaternion b, double t, double dt, bool flip)
        {
            double dot = a.qw * b.qw + a.qx * b.qx + a.qy * b.qy + a.qz * b.qz;
            // The sign is negated when the dot product is negative, unless flip is set, in which
            // case the choice is inverted.
            double sign = ((dot < 0) != flip) ? -1 : 1;
            // The clamp stops rounding from pushing the value past ±1, where Acos would return
            // NaN.
            dot = Math.Max(-1.0, Math.Min(1.0, sign * dot));
            double theta = Math.Acos(dot);
            double sinTheta = Math.Sin(theta);
            Quaternion q = new Quaternion();
            if (sinTheta < 1e-9)
            {
                // Both ends are the same rotation.
                q.qw = a.qw; q.qx = a.qx; q.qy = a.qy; q.qz = a.qz;
                return q;
            }
            // These are the standard slerp weights, so t = 0 returns a and t = 1 returns sign·b.
            // Example: with theta = π/3 and t = 0.5, both weights are sin(π/6)/sin(π/3) ≈ 0.577.
            double wa = Math.Sin((1 - t) * theta) / sinTheta;
            double wb = sign * Math.Sin(t * theta) / sinTheta;
            q.qw = wa * a.qw + wb * b.qw;
            q.qx = wa * a.qx + wb * b.qx;
            q.qy = wa * a.qy + wb * b.qy;
            q.qz = wa * a.qz + wb * b.qz;
            return q;
        }

        //矩阵乘法
        public double[,] MatMultiplication(double[,] a, double[,] b)
        {
            // The inner length comes from a's column count, so b must have at least that many
            // rows. The result is a's row count by b's column count.
            int n = a.GetLength(1);
            int m = a.GetLength(0);
            int y = b.GetLength(1);
            double[,] C = new double[m, y];
            for (int i = 0; i < m; i++)//遍历A矩阵的行
            {
                for (int j = 0; j < y; j++)//遍历B矩阵的列
                {
                    C[i, j] = 0;
                    for (int k = 0; k < n; k++)//遍历每一个数据
                    {
                        C[i, j] += a[i, k] * b[k, j];
                    }
                }
            }
            return C;
        }

        //矩阵加法
        public double[,] MatAddition(double[,] a, double[,] b)
        {
            double[,] C = new double[a.GetLength(0), a.GetLength(1)];
            for (int i = 0; i < a.GetLength(0); i++)//遍历A矩阵的行
            {
                for (int j = 0; j < a.GetLength(1); j++)//遍历A矩阵的列
                {
                    C[i, j] = a[i, j] + b[i, j];
                }
            }
            return C;
        }

        //向量加法
        public double[] VectAddition(double[] a, double[] b)
        {
            double[] c = new double[a.Length];
            // Unequal lengths throw MatrixCsException. The else-if branch is simply the complement
            // of this test.
            if (a.Length == b.Length)
            {
                for (int i = 0; i < a.Length; i++)
                {
                    c[i] = a[i] + b[i];
                }
            }
            else if (a.Length != b.Length)
            {
                throw new MatrixCsException("Dimension of 2 arrays must be same!");
            }
            return c;
        }

        //向量减法
        public double[] VectSubtraction(double[] a, double[] b)
        {
            double[] c = new double[a.Length];
            // As in VectAddition, unequal lengths throw MatrixCsException rather than returning a
            // partial result.
            if (a.Length == b.Length)
            {
                for (int i = 0; i < a.Length; i++)
                {
                    c[i] = a[i] - b[i];
                }
            }
            else if (a.Length != b.Length)
            {
                throw new MatrixCsException("Dimension of 2 arrays must be same!");
            }
            return c;
        }

        //向量乘以一个数
        public double[] VectScalarMultiplication(double[] a, double k)
        {
            double[] b = new double[a.Length];
            for (int i = 0; i < a.Length; i++)
            {
                b[i] = a[i] * k;
            }
            return b;
        }

        //矩阵乘以一个数
        public double[,] MatScalarMultiplication(double[,] a, double c)
        {
            double[,] B = new double[a.GetLength(0), a.GetLength(1)];
            for (int i = 0; i < a.GetLength(0); i++)//遍历A矩阵的行
            {
                for (int j = 0; j < a.GetLength(1); j++)//遍历A矩阵的列
                {
                    B[i, j] = a[i, j] * c;
                }
            }
            return B;
        }


        /// <summary>
        /// 矩阵数值归零
        /// </summary>
        /// <param name="a">需要归零的矩阵</param>
        /// <param name="ZeroThreshold">需要归零的范围</param>
        /// <returns>数值归零后的矩阵</returns>
        public double[,] MatzeroLization(double[,] a,double ZeroThreshold,Boolean fgEnable=false)
        {
            // When fgEnable is false, the input array itself is returned. When it is true, a new
            // array is built.
            if (fgEnable)
            {
                double[,] B = new double[a.GetLength(0), a.GetLength(1)];
                for (int i = 0; i < a.GetLength(0); i++)//遍历A矩阵的行
                {
                    for (int j = 0; j < a.GetLength(1); j++)//遍历A矩阵的列
                    {
                        // Entries whose magnitude is under the threshold become 0. Example: with a
                        // threshold of 1e-9, 3e-12 becomes 0 while −0.5 is kept.
                        if(Math.Abs(a[i, j]) < ZeroThreshold )
                            B[i, j] = 0 ;
                        else
                            B[i, j] = a[i, j];
                    }
                }
                return B;
            }
            return a;
        }

    }
}
