using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace WeldService
{
    public class Program
    {
        // Used when no port is given on the command line.
        const int DefaultPort = 5000;

        public static void Main(string[] args)
        {
            string classname = typeof(Program).Name;
            // The log path must end with a separator, since Logger joins it to the name as is.
            Logger.iniLogger("Log/", "WeldService.log", "1.0.0");

            HandleClient handleClient = new HandleClient();
            // Connects to the scanner in the background by itself.
            ScanControlManager scanControlManager = new ScanControlManager();

            int port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
            TcpListener listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            Logger.Log(classname, "Listen on port " + port);
            Logger.Log(classname, "Wait Connect...");

            // Each client is served on its own thread by the one handler.
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread thread = new Thread(handleClient.handler);
                thread.Start(client);
            }
        }
    }
}
