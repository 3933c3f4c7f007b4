/*
 * Estimates a tool transform by Levenberg-Marquardt so that every laser point, mapped through its
 * paired robot pose and that transform, lands on one common world point. The cost is the mean
 * squared distance of these mapped points from their centroid; the target's position itself is
 * never an input. The transform is searched as a six-vector [tx, ty, tz, rx, ry, rz] that
 * VectorToMatrix turns into an Rz*Ry*Rx rotation plus translation, and MatrixToVector turns back.
 * Each iteration builds a residual vector and a forward-difference Jacobian, solves damped normal
 * equations and adjusts lambda by whether the error fell. RunRealDataTest and RunTest feed
 * measured and synthetic data through Optimize.
 */
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Generic;
using System.Linq;
using WeavePath;

namespace WeldService
{
    public class LMCalibration
    {
        private string classname;


        public LMCalibration()
        {
            classname = this.GetType().Name;
        }

        /// <summary>
        /// 執行 Levenberg-Marquardt 最佳化
        /// </summary>
        /// <param name="laserPoints">雷射座標 (相機量測值)</param>
        /// <param name="robotPoses">機器人姿態 Base->FlangeT (Robot->World)</param>
        /// <param name="initialGuess">初始猜測的 TCP 矩陣 (FlangeT)</param>
        /// <returns>最佳化後的 TCP 矩陣 (FlangeT) - 3x3 Rotation + Translation</returns>
        public MatrixCS Optimize(List<double[]> laserPoints, List<MatrixCS> robotPoses, MatrixCS initialGuess)
        {
            // laserPoints[i] is paired with robotPoses[i], so robotPoses needs at least as many
            // entries as laserPoints; an empty laserPoints makes every error NaN because the mean
            // divides by zero.
            Logger.Log(classname, "Starting LM Optimization...");

            // 1. 將參數轉換為向量 [tx, ty, tz, rx, ry, rz] (Euler angles)
            var p = MatrixToVector(initialGuess);

            // LM Algorithm parameters
            double lambda = 0.001;
            // Lambda is divided by this factor after an accepted step and multiplied by it after a
            // rejected one; it carries over between outer iterations.
            double lambdaFactor = 10.0;
            int maxIterations = 100;
            // The search stops once an accepted step's length falls below this value.
            double epsilon = 1e-6;

            // prevError is only logged; the loop recomputes the error itself.
            double prevError = CalculateTotalError(p, laserPoints, robotPoses);
            Logger.Log(classname, $"Initial MSE: {prevError:F6}");


            for (int iter = 0; iter < maxIterations; iter++)
            {
                // 2. 計算當前誤差向量 r (Residuals)
                double currentError = CalculateTotalError(p, laserPoints, robotPoses);
                // r has 3N entries ordered x, y, z per point, each measured from the centroid of
                // the current mapped points.
                Vector<double> r = CalculateResidualVector(p, laserPoints, robotPoses);

                // 3. 計算 Jacobian 矩陣 J (N*3 x 6) - 數值微分
                Matrix<double> J = CalculateNumericalJacobian(p, laserPoints, robotPoses, r);

                // 4. 計算 Normal Equation: (J^T * J + lambda * I) * delta = -J^T * r
                Matrix<double> JT = J.Transpose();
                // JTJ is 6x6, one row and column per parameter, whatever the number of points.
                Matrix<double> JTJ = JT * J;

                // Solve for delta
                // A * delta = b
                // A = JTJ + lambda*I
                // b = -JT * r

                bool successStep = false;
                // The same linearization is retried with larger lambda until the error drops. From
                // 0.001, nine rejections in a row take lambda to 1e6 and end the retries.
                while (!successStep && lambda < 1e6)
                {
                    // A small lambda gives a near Gauss-Newton step; a large one shrinks the step
                    // toward a short gradient-descent move.
                    Matrix<double> A = JTJ + (Matrix<double>.Build.DenseIdentity(6) * lambda);
                    Vector<double> b = -(JT * r);

                    Vector<double> delta;
                    try
                    {
                        // If Solve throws, the step is retried with more damping instead of
                        // leaving the method.
                        delta = A.Solve(b);
                    }
                    catch
                    {
                        lambda *= lambdaFactor;
                        continue;
                    }

                    // 試算新的參數
                    Vector<double> newP = p + delta;
                    double newError = CalculateTotalError(newP, laserPoints, robotPoses);
                    Logger.Log(classname, $"MSE = {newError} , iter = {iter}");

                    // Only a strict decrease is accepted; an equal error counts as a rejection.
                    if (newError < currentError)
                    {
                        // 步驟成功
                        p = newP;
                        lambda /= lambdaFactor;
                        currentError = newError;
                        successStep = true;

                        // 檢查收斂
                        if (delta.L2Norm() < epsilon)
                        {
                            Logger.Log(classname, $"Converged at iteration {iter}, delta: {delta.L2Norm():E}");
                            // Setting iter to maxIterations and leaving the inner loop with
                            // successStep true ends the outer loop too, since the for step then
                            // raises iter past the limit.
                            iter = maxIterations; // Break outer loop
                            break;
                        }
                    }
                    else
                    {
                        // 步驟失敗，增加阻尼係數 (往最速下降法靠)
                        lambda *= lambdaFactor;
                    }
                }

                // Reached only when lambda hit 1e6 without any accepted step, meaning no damped
                // step lowered the error.
                if (!successStep)
                {
                    Logger.Log(classname, $"Could not improve further at iteration {iter}.");
                    break;
                }
            }

            double finalError = CalculateTotalError(p, laserPoints, robotPoses);
            Logger.Log(classname, $"Final MSE: {finalError:F6}");

            // The best parameters found are returned as a matrix, so a run with no accepted step
            // returns the initial guess.
            return VectorToMatrix(p);
        }

        /// <summary>
        /// 計算總誤差 (變異數總和)
        /// </summary>
        private double CalculateTotalError(Vector<double> p, List<double[]> laserPoints, List<MatrixCS> robotPoses)
        {
            // Example: mapped points (0,0,0) and (2,0,0) have centroid (1,0,0), squared distances
            // 1 and 1, so the error is 2/2 = 1.
            var worldPoints = ComputeWorldPoints(p, laserPoints, robotPoses);
            var meanPoint = ComputeMeanPoint(worldPoints);

            double sumSqDist = 0;
            foreach (var pt in worldPoints)
            {
                sumSqDist += (pt - meanPoint).L2Norm() * (pt - meanPoint).L2Norm();
            }

            return sumSqDist / worldPoints.Count;
        }

        /// <summary>
        /// 計算殘差向量 (每個點距離平均點的偏移量)
        /// </summary>
        private Vector<double> CalculateResidualVector(Vector<double> p, List<double[]> laserPoints, List<MatrixCS> robotPoses)
        {
            // The sum of squares of this vector equals N times CalculateTotalError, so lowering
            // rᵀr in the solve is the same goal as the error test in Optimize.
            var worldPoints = ComputeWorldPoints(p, laserPoints, robotPoses);
            var meanPoint = ComputeMeanPoint(worldPoints);

            int n = worldPoints.Count;
            var residuals = new DenseVector(3 * n);

            for (int i = 0; i < n; i++)
            {
                var diff = worldPoints[i] - meanPoint;
                residuals[3 * i] = diff[0];
                residuals[3 * i + 1] = diff[1];
                residuals[3 * i + 2] = diff[2];
            }
            return residuals;
        }

        /// <summary>
        /// 數值微分計算 Jacobian (Finite Difference)
        /// </summary>
        private Matrix<double> CalculateNumericalJacobian(Vector<double> p, List<double[]> laserPoints, List<MatrixCS> robotPoses, Vector<double> currentResiduals)
        {
            // The same step is added to translation and angle entries alike.
            double h = 1e-5; // 微分步長
            int numParams = 6;
            int numResiduals = currentResiduals.Count; // 3 * N

            Matrix<double> J = new DenseMatrix(numResiduals, numParams);

            for (int j = 0; j < numParams; j++)
            {
                // p + h
                var pPlusH = p.Clone();
                pPlusH[j] += h;
                // The centroid is recomputed for the perturbed parameters, so each column also
                // includes how the mean point moves.
                var rPlusH = CalculateResidualVector(pPlusH, laserPoints, robotPoses);

                // J[:, j] = (r(p+h) - r(p)) / h
                var col = (rPlusH - currentResiduals) / h;
                J.SetColumn(j, col);
            }
            return J;
        }

        /// <summary>
        /// 輔助函數：計算世界座標
        /// </summary>
        private List<Vector<double>> ComputeWorldPoints(Vector<double> p, List<double[]> laserPoints, List<MatrixCS> robotPoses)
        {
            // The tool matrix is built once per call and shared by all points.
            MatrixCS TCP_Mat = VectorToMatrix(p);
            List<Vector<double>> pts = new List<Vector<double>>();

            for (int i = 0; i < laserPoints.Count; i++)
            {
                // The laser point becomes a homogeneous column [x, y, z, 1] so the translation
                // parts of the transforms apply.
                var Local = new MatrixCS(4, 1);
                Local.setContent(new double[,] {
                    { laserPoints[i][0] },
                    { laserPoints[i][1] },
                    { laserPoints[i][2] },
                    { 1 } });

                // The product order is pose, then tool, then laser point; only the first three
                // rows of the result are kept.
                var World = robotPoses[i] * TCP_Mat * Local;

                var pt = new DenseVector(new double[] {
                    World.getElement(0, 0),
                    World.getElement(1, 0),
                    World.getElement(2, 0)
                });
                pts.Add(pt);
            }
            return pts;
        }

        private Vector<double> ComputeMeanPoint(List<Vector<double>> points)
        {
            Vector<double> sum = new DenseVector(3);
            foreach (var p in points) sum += p;
            // Dividing by the count gives the centroid; with no points this is NaN in every
            // component.
            return sum / (double)points.Count;
        }

        /// <summary>
        /// Matrix (4x4) -> Vector (6) [mx, my, mz, rx, ry, rz]
        /// </summary>
        private Vector<double> MatrixToVector(MatrixCS mat)
        {
            // Translation
            double tx = mat.getElement(0, 3);
            // Translation is read from the last column of the top three rows.
            double ty = mat.getElement(1, 3);
            double tz = mat.getElement(2, 3);

            // Rotation (Matrix to Euler XYZ)
            // R = Rz * Ry * Rx

            double r00 = mat.getElement(0, 0);
            double r01 = mat.getElement(0, 1);
            double r10 = mat.getElement(1, 0);
            double r11 = mat.getElement(1, 1);
            double r12 = mat.getElement(1, 2);
            double r20 = mat.getElement(2, 0);
            double r21 = mat.getElement(2, 1);
            double r22 = mat.getElement(2, 2);

            // sy is |cos ry| for R = Rz*Ry*Rx, so ry from Atan2 with a non-negative second
            // argument stays within [-π/2, π/2].
            double sy = Math.Sqrt(r00 * r00 + r10 * r10);

            double rx, ry, rz;

            // Away from ry = ±90°, each angle comes from two elements; identity gives sy = 1 and
            // all three angles 0.
            if (sy > 1e-6)
            {
                rx = Math.Atan2(r21, r22);
                ry = Math.Atan2(-r20, sy);
                rz = Math.Atan2(r10, r00);
            }
            else
            {
                // Near ry = ±90°, rx and rz cannot be told apart, so rz is fixed at 0 and the
                // whole remaining turn is put into rx.
                rx = Math.Atan2(-r12, r11);
                ry = Math.Atan2(-r20, sy);
                rz = 0;
            }

            return new DenseVector(new double[] { tx, ty, tz, rx, ry, rz });
        }

        /// <summary>
        /// Vector (6) [mx, my, mz, rx, ry, rz] -> Matrix (4x4)
        /// Uses Rz(yaw) * Ry(pitch) * Rx(roll) convention
        /// </summary>
        private MatrixCS VectorToMatrix(Vector<double> p)
        {
            // Angles are in radians, as Math.Sin and Math.Cos expect.
            double tx = p[0];
            double ty = p[1];
            double tz = p[2];
            double rx = p[3];
            double ry = p[4];
            double rz = p[5];

            // Trigonometric values
            double sx = Math.Sin(rx); double cx = Math.Cos(rx);
            double sy = Math.Sin(ry); double cy = Math.Cos(ry);
            double sz = Math.Sin(rz); double cz = Math.Cos(rz);

            // Rotation Matrix Elements (Rz * Ry * Rx)
            // R[0,0] = cy * cz
            // R[0,1] = cz * sx * sy - cx * sz
            // R[0,2] = cx * cz * sy + sx * sz

            // R[1,0] = cy * sz
            // R[1,1] = cx * cz + sx * sy * sz
            // R[1,2] = cx * sy * sz - cz * sx

            // R[2,0] = -sy
            // R[2,1] = cy * sx
            // R[2,2] = cx * cy

            double r00 = cy * cz;
            double r01 = cz * sx * sy - cx * sz;
            double r02 = cx * cz * sy + sx * sz;

            double r10 = cy * sz;
            double r11 = cx * cz + sx * sy * sz;
            double r12 = cx * sy * sz - cz * sx;

            double r20 = -sy;
            double r21 = cy * sx;
            double r22 = cx * cy;

            // Only the top three rows are set below.
            MatrixCS outMat = new MatrixCS(4, 4, true);
            outMat.setElement(0, 0, r00);
            outMat.setElement(0, 1, r01);
            outMat.setElement(0, 2, r02);
            outMat.setElement(0, 3, tx);

            outMat.setElement(1, 0, r10);
            outMat.setElement(1, 1, r11);
            outMat.setElement(1, 2, r12);
            outMat.setElement(1, 3, ty);

            outMat.setElement(2, 0, r20);
            outMat.setElement(2, 1, r21);
            outMat.setElement(2, 2, r22);
            outMat.setElement(2, 3, tz);

            outMat.IsHT = true;
            return outMat;
        }

        /// <summary>
        /// Eight laser points are paired by index with eight robot poses given as six-value arrays
        /// and converted by MatrixCS.ConvertTSFtoH. The optimized transform is converted back with
        /// ConvertHtoTSF and logged next to the initial guess; nothing is checked.
        /// </summary>
        public void RunRealDataTest()
        {
            Logger.Log("LMCalibration_RealTest", "Running Test with Real Data...");
            var laserPoints = new List<double[]>
            {
                new double[] { 7.31, 0.000, 261.895 },
                new double[] { 25.605, 0.000, 262.165 },
                new double[] { -11.365, 0.000, 261.785 },
                new double[] { -9.590, 0.000, 273.730 },
                new double[] { -4.215, 0.000, 300.965 },
                new double[] { 13.395, 0.000, 326.475 },
                new double[] { 0.740, 0.000, 328.965 },
                new double[] { 23.375, 0.000, 296.120 }
            };

            // 1. 建立機器人姿態 (需為MatrixCS格式)
            var robotPosesTSF = new List<double[]>
            {
              new double[] { 876.2309, -175.2499, -106.63951, -161.94884,  2.2939627, 90.87632 },
        new double[] { 859.0732, -175.2865, -101.051956, -161.94894,  2.2947068, 90.875534 },
        new double[] { 894.0872, -174.84496, -112.47391, -161.9488,  2.2940311, 90.87627 },
        new double[] { 895.5845, -173.62163, -100.27934, -161.94984,  2.2940776, 90.87601 },
        new double[] { 887.4789, -149.38252, -66.02864, -165.56499,  15.971551, 68.85805 },
        new double[] { 892.75757, -87.89307, -48.712433, -160.17554,  6.533029, 106.14083 },
        new double[] { 845.72766, -294.1155, -44.641724, -162.83261,  -2.1505177, 61.529152 },
        new double[] { 837.90137, -298.87006, -83.66581, -169.18501,  -17.917093, 96.43366 },
            };

            // Order must match laserPoints, since Optimize pairs them by index.
            var robotPoses = new List<MatrixCS>();
            foreach (var pose in robotPosesTSF)
                robotPoses.Add(MatrixCS.ConvertTSFtoH(pose));


            // 2. 建立初始猜測 (參考 CheckNozzleApp.cs)
            double[] initialTCP_TSF = new double[] { 58.949, -75.972, 127.142, -3.761, 0.939, 89.372 };
            var initialGuess = MatrixCS.ConvertTSFtoH(initialTCP_TSF);

            // 3. 執行優化
            LMCalibration optimizer = new LMCalibration();
            var optimizedTCP = optimizer.Optimize(laserPoints, robotPoses, initialGuess);

            // 4. 輸出結果
            double[] result = new double[6];
            MatrixCS.ConvertHtoTSF(optimizedTCP, result, true); // bool -> tool ref

            Logger.Log("LMCalibration_RealTest", "--------------------------------");
            Logger.Log("LMCalibration_RealTest", "Initial Guess: " + string.Join(",", initialTCP_TSF));
            Logger.Log("LMCalibration_RealTest", "Optimized Result: " + string.Join(",", result.Select(x => x.ToString("F3"))));
            Logger.Log("LMCalibration_RealTest", "--------------------------------");
        }
        /// <summary>
        /// 靜態測試方法：用於驗證 LM 演算法是否正常運作
        /// </summary>
        public static void RunTest()
        {
            // Builds ten random poses and matching laser points from a known transform, runs
            // Optimize from a perturbed guess and logs the parameter difference. The result is
            // logged, not asserted.
            Logger.Log("LMCalibration_Test", "Running Synthetic Data Test...");

            // 1. 設定真實 TCP (Ground Truth)
            LMCalibration solver = new LMCalibration();
            // The true transform has a 90° turn about z and no other rotation.
            var trueParams = new DenseVector(new double[] { 100.0, -50.0, 20.0, 0.0, 0.0, Math.PI / 2 }); // tx, ty, tz, rx, ry, rz
            var trueTCP = solver.VectorToMatrix(trueParams);

            // 2. 設定一個固定的世界座標目標點
            var targetPoint = new DenseVector(new double[] { 500.0, 200.0, 300.0 });

            // 3. 模擬生成數據
            var robotPoses = new List<MatrixCS>();
            var laserPoints = new List<double[]>();

            // Random has no seed, so poses, noise and the logged difference change on each run.
            Random rand = new Random();

            // Each pose has positions in [0, 100) and each angle in [0, 1) radians.
            for (int i = 0; i < 10; i++)
            {
                // 隨機生成 Robot Pose
                // 邏輯上: P_world = T_robot * T_tcp * P_local

                var randomPoseVec = new DenseVector(new double[] {
                    rand.NextDouble() * 100, rand.NextDouble() * 100, rand.NextDouble() * 100, // pos
                    rand.NextDouble(), rand.NextDouble(), rand.NextDouble() // rot
                });

                // 生成 Pose Matrix
                var truePoseMat = solver.VectorToMatrix(randomPoseVec);
                robotPoses.Add(truePoseMat);

                // 反向計算：雷射座標 = TCP^-1 * Pose^-1 * 目標點
                var invPose = ~truePoseMat;
                // The laser point is made by applying invTCP then invPose to the fixed target, the
                // reverse order of ComputeWorldPoints' pose * tool * point, so every pose should
                // map back near targetPoint.
                var invTCP = ~trueTCP;
                var target = new MatrixCS(4, 1);
                target.setContent(new double[,] { { targetPoint[0] }, { targetPoint[1] }, { targetPoint[2] }, { 1 } });
                var localPoint = invTCP * invPose * target;

                // 模擬觀察到的雷射數據 (加上小雜訊)
                double noiseLevel = 0.5; // mm
                // Noise is uniform in [-0.25, 0.25), half of noiseLevel on each side.
                double lx = localPoint.getElement(0, 0) + (rand.NextDouble() - 0.5) * noiseLevel;
                double ly = localPoint.getElement(1, 0) + (rand.NextDouble() - 0.5) * noiseLevel;
                double lz = localPoint.getElement(2, 0) + (rand.NextDouble() - 0.5) * noiseLevel;

                laserPoints.Add(new double[] { lx, ly, lz });
            }

            // 4. 設定初始猜測 (與真實值有偏差)
            var guessParams = trueParams + new DenseVector(new double[] { 5.0, -5.0, 2.0, 0.1, -0.1, 0.1 }); // 稍微偏離
            var initialGuess = solver.VectorToMatrix(guessParams);

            // 5. 執行優化
            var result = solver.Optimize(laserPoints, robotPoses, initialGuess);
            var resultParams = solver.MatrixToVector(result);

            // 6. 檢查結果
            var diff = resultParams - trueParams;
            Logger.Log("LMCalibration_Test", $"True Params: {trueParams}");
            Logger.Log("LMCalibration_Test", $"Optimized Params: {resultParams}");
            // The norm mixes translation units and radians in one number.
            Logger.Log("LMCalibration_Test", $"Difference: {diff.L2Norm()}");
        }
    }
}
