using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using WeavePath;
using WeldService;
using Xunit;

namespace Tests
{
    public class WeldServiceTests
    {
        // GetWeavePath writes here, relative to the working directory (the test output folder).
        const string PathFile = "../../../TextFiles/PointList.txt";
        readonly HandleClient handleClient;

        public WeldServiceTests()
        {
            Logger.iniLogger("Log/", "WeldServiceTests.log", "test");
            handleClient = new HandleClient();
        }

        [Fact]
        public void ClearPathFile_EmptiesThePathFile()
        {
            File.WriteAllText(PathFile, "old");
            Assert.Equal("OK$", handleClient.JudgeRecieveData("ClearPathFile"));
            Assert.Equal("", File.ReadAllText(PathFile));
        }

        [Fact]
        public void GetSplinePoint_WritesPoseLinesWithTheZigzagSpeed()
        {
            string request = "GetSplinePoint${0,0,0,180,0,90}${50,20,0,180,0,90}${100,0,0,180,0,90}$2$4$10${0,0,1}";
            Assert.Equal("OK$", handleClient.JudgeRecieveData(request));

            string[] lines = File.ReadAllLines(PathFile);
            Assert.NotEmpty(lines);
            // Width 2 over pitch 4 makes each zigzag leg sqrt(2) times its advance: speed 10 becomes 14.
            Assert.All(lines, l => Assert.Matches(@"^\{(-?[\d.]+,){5}-?[\d.]+\}\$14$", l));
        }

        [Fact]
        public void TCPCalibration_FindsTheToolCentrePoint()
        {
            // Every laser point is the same world point seen through the true TCP from another pose,
            // so the optimised TCP must bring them back together: it is the true TCP.
            double[] trueTCP = { 60, -75, 125, -4, 1, 89 };
            double[][] poses =
            {
                new double[] { 876, -175, -106, -162, 2, 91 },
                new double[] { 860, -160, -100, -150, 10, 80 },
                new double[] { 890, -150, -110, -170, -8, 100 },
                new double[] { 880, -190, -90, -158, 15, 70 },
                new double[] { 850, -140, -120, -175, -5, 110 },
                new double[] { 870, -200, -80, -165, 8, 60 },
            };
            MatrixCS target = new MatrixCS(4, 1);
            target.setContent(new double[,] { { 900 }, { -150 }, { -350 }, { 1 } });
            StringBuilder request = new StringBuilder("TCPCalibration");
            foreach (double[] pose in poses)
            {
                MatrixCS local = ~MatrixCS.ConvertTSFtoH(trueTCP) * ~MatrixCS.ConvertTSFtoH(pose) * target;
                request.Append("${" + string.Join(",", pose) + "}${" + local.getElement(0, 0) + "," + local.getElement(1, 0) + "," + local.getElement(2, 0) + "}");
            }
            request.Append("${55,-70,130,-3,0,92}");

            string reply = handleClient.JudgeRecieveData(request.ToString());

            Assert.StartsWith("OK${", reply);
            double[] tcp = Array.ConvertAll(reply[4..^1].Split(","), Convert.ToDouble);
            for (int i = 0; i < 6; i++)
                Assert.Equal(trueTCP[i], tcp[i], 0.05);
        }

        [Theory]
        [InlineData("GetSplinePoint${0,0,0,180,0,90}${50,x,0,180,0,90}${100,0,0,180,0,90}$2$4$10${0,0,1}", "Function GetSplinePoint error!")]
        // Coincident points leave one, written as it is; without its orientation it cannot be.
        [InlineData("GetSplinePoint${5,0,0}${5,0,0}$2$4$10${0,0,1}", "Function GetSplinePoint error!")]
        [InlineData("TCPCalibration${876,-175,-106,-162,2,91}${7.3,0,26x}${58,-75,127,-3,0,89}", "Function CaculateTCPCoord error!")]
        // A pose without its laser point.
        [InlineData("TCPCalibration${876,-175,-106,-162,2,91}${58,-75,127,-3,0,89}", "Function CaculateTCPCoord error!")]
        [InlineData(" ClearPathFile2", "Request Error!")]
        public void BadRequests_AreAnsweredWithTheirError(string request, string reply)
        {
            Assert.Equal(reply, handleClient.JudgeRecieveData(request));
        }

        [Fact]
        public void Program_ServesClientsOnLoopback()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            File.Delete("Log/WeldService.log");
            // The service never returns; as a background thread it ends with the test run.
            new Thread(() => Program.Main(new[] { port.ToString() })) { IsBackground = true }.Start();

            using TcpClient client = new TcpClient();
            for (int i = 0; !client.Connected; i++)
            {
                try { client.Connect(IPAddress.Loopback, port); }
                catch (SocketException) when (i < 50) { Thread.Sleep(100); }
            }
            client.ReceiveTimeout = 10000;
            NetworkStream stream = client.GetStream();
            byte[] buffer = new byte[1024];
            foreach (var (request, reply) in new[] { ("ClearPathFile", "OK$"), ("Hello", "Request Error!") })
            {
                byte[] data = Encoding.UTF8.GetBytes(request);
                stream.Write(data, 0, data.Length);
                Assert.Equal(reply, Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
            }
            // A request that comes over two reads is answered once, whole.
            string spline = "GetSplinePoint${0,0,0,180,0,90}${50,20,0,180,0,90}${100,0,0,180,0,90}$2$4$10${0,0,1}";
            stream.Write(Encoding.UTF8.GetBytes(spline[..40]));
            Thread.Sleep(200);
            stream.Write(Encoding.UTF8.GetBytes(spline[40..]));
            Assert.Equal("OK$", Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));

            // The scanner manager the program started runs its connect sequence in the background.
            string log = "";
            for (int i = 0; i < 50 && !log.Contains("Connect Success!"); i++, Thread.Sleep(100))
                log = File.ReadAllText("Log/WeldService.log");
            Assert.Contains("Connect Success!", log);
        }
    }
}
