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

        public void handler(object obj)
        {

            TcpClient client = (TcpClient)obj;
            NetworkStream stream = client.GetStream();

            byte[] bytes = new byte[65535];
            try
            {
                int length;
                // Each Read is handled as one complete request. Nothing joins a request split over
                // reads or separates two requests sent together. The loop ends when the peer
                // closes and Read returns 0.
                while ((length = stream.Read(bytes, 0, bytes.Length)) > 0)
                {
                    string s = Encoding.UTF8.GetString(bytes, 0, length);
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
        public string JudgeRecieveData(string _Recieve)
        {
            // The whole split array, name included, goes to the handler, so handler fields start
            // at index 1. Names must match exactly after trimming.
            string[] result = _Recieve.Split("$");
            string name = result[0].Trim();
            string response = string.Empty;
            Logger.Log(classname, "tcp recieve request is " + name);
            if (name == "TCPCalibration")
            {
                response = tCPCalibration.CaculateTCPCoord(result);
            }
            else if (name == "GetSplinePoint")
            {
                response = GetWeavePath.GetSplinePoint(result);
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
