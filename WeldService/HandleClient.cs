using System;
using System.Net.Sockets;
using System.Text;

namespace WeldService
{
    public class HandleClient
    {
        string classname;
        TCPCalibration tCPCalibration = new TCPCalibration();
        GetWeavePath GetWeavePath = new GetWeavePath();

        public HandleClient()
        {
            classname = this.GetType().Name;
            Logger.Log(classname, "Setup gRPC_Handler");
        }

        public void handler(object acceptedClient)
        {

            TcpClient client = (TcpClient)acceptedClient;
            NetworkStream stream = client.GetStream();

            byte[] bytes = new byte[65535];
            try
            {
                int length;
                // A request has no terminator: the client sends one and waits for its reply, so
                // what comes in before the reply belongs to it. A request split over reads is
                // joined from what has already come in and, while it has fields but not yet the
                // "}" that closes the last one, from what comes within a second. Nothing
                // separates two requests sent together. The loop ends when the peer closes and
                // Read returns 0.
                while ((length = stream.Read(bytes, 0, bytes.Length)) > 0)
                {
                    string s = Encoding.UTF8.GetString(bytes, 0, length);
                    while ((stream.DataAvailable || (s.Contains('$') && !s.TrimEnd().EndsWith('}') && client.Client.Poll(1000000, SelectMode.SelectRead)))
                        && (length = stream.Read(bytes, 0, bytes.Length)) > 0)
                    {
                        s += Encoding.UTF8.GetString(bytes, 0, length);
                    }
                    string response = JudgeRecieveData(s);
                    Logger.Log(classname, "tcp recieve request is " + response);
                    byte[] responseData = Encoding.UTF8.GetBytes(response);
                    stream.Write(responseData, 0, responseData.Length);

                }
            }
            catch (Exception ex)
            {
                // Errors here reach only the console. The finally block still closes the
                // connection.
                Console.WriteLine("Error: " + ex.Message);
            }
            finally
            {
                Logger.Log(classname, "Client disconnected.");
                stream.Close();
                client.Close();
                client.Dispose();
                Logger.Log(classname, "Wait Connect...");
            }
        }
        public string JudgeRecieveData(string request)
        {
            // The whole split array, name included, goes to the handler, so handler fields start
            // at index 1. Names must match exactly after trimming.
            string[] fields = request.Split("$");
            string name = fields[0].Trim();
            string response = string.Empty;
            Logger.Log(classname, "tcp recieve request is " + name);
            if (name == "TCPCalibration")
            {
                response = tCPCalibration.CaculateTCPCoord(fields);
            }
            else if (name == "GetSplinePoint")
            {
                response = GetWeavePath.GetSplinePoint(fields);
            }
            else if (name == "ClearPathFile")
            {
                response = GetWeavePath.ClearPathFile();
            }
            else
            {
                response = "Request Error!";
            }
            return response;
        }
    }
}
