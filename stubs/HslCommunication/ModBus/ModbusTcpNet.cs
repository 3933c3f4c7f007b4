// Replacement for the PLC communication library the node uses, which no registry serves: a small
// working Modbus TCP client with only what WeldNode calls (connect, close, write one holding
// register, write one coil), written from its call sites.
using System;
using System.IO;
using System.Net.Sockets;

namespace HslCommunication.ModBus
{
    /// <summary>
    /// Modbus TCP client for the welding power source. Addresses are the zero-based register or
    /// coil numbers written as decimal text, e.g. "100".
    /// </summary>
    public class ModbusTcpNet
    {
        private const int TimeOut = 2000;   // ms, for the connect and for each answer

        private readonly string ipAddress;
        private readonly int port;
        private readonly byte station;
        private TcpClient client;
        private NetworkStream stream;
        private ushort transactionId;

        public ModbusTcpNet(string ipAddress) : this(ipAddress, 502)
        {
        }

        public ModbusTcpNet(string ipAddress, int port) : this(ipAddress, port, 1)
        {
        }

        public ModbusTcpNet(string ipAddress, int port, byte station)
        {
            this.ipAddress = ipAddress;
            this.port = port;
            this.station = station;
        }

        /// <summary>Opens the connection; fails when the device does not answer in time.</summary>
        public OperateResult ConnectServer()
        {
            ConnectClose();
            try
            {
                client = new TcpClient();
                if (!client.ConnectAsync(ipAddress, port).Wait(TimeOut))
                {
                    ConnectClose();
                    return new OperateResult(false);
                }
                stream = client.GetStream();
                stream.ReadTimeout = TimeOut;
                stream.WriteTimeout = TimeOut;
                return new OperateResult(true);
            }
            catch (Exception)
            {
                ConnectClose();
                return new OperateResult(false);
            }
        }

        public void ConnectClose()
        {
            if (client != null) client.Close();
            client = null;
            stream = null;
        }

        /// <summary>Writes one holding register (function 06).</summary>
        public OperateResult Write(string address, ushort value)
        {
            return Request(0x06, ushort.Parse(address), value);
        }

        /// <summary>Writes one coil (function 05): on is FF00, off is 0000.</summary>
        public OperateResult Write(string address, bool value)
        {
            return Request(0x05, ushort.Parse(address), value ? (ushort)0xFF00 : (ushort)0x0000);
        }

        /// <summary>
        /// Sends one request whose body is an address and a value, and reads its answer. A write
        /// succeeds when the device echoes the function code; an exception answer sets the code's
        /// high bit.
        /// </summary>
        private OperateResult Request(byte function, ushort address, ushort value)
        {
            if (stream == null) return new OperateResult(false);
            try
            {
                transactionId++;
                byte[] frame =
                {
                    (byte)(transactionId >> 8), (byte)transactionId,    // transaction
                    0, 0,                                               // protocol: Modbus
                    0, 6,                                               // bytes that follow
                    station,
                    function,
                    (byte)(address >> 8), (byte)address,
                    (byte)(value >> 8), (byte)value
                };
                stream.Write(frame, 0, frame.Length);

                byte[] header = ReadExactly(7);
                int length = (header[4] << 8) | header[5];
                if (length < 2) throw new IOException("Modbus answer too short");
                byte[] body = ReadExactly(length - 1);
                bool sameTransaction = header[0] == frame[0] && header[1] == frame[1];
                return new OperateResult(sameTransaction && body[0] == function);
            }
            catch (Exception)
            {
                // A broken or silent connection is closed, so later writes fail at once.
                ConnectClose();
                return new OperateResult(false);
            }
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0) throw new IOException("Modbus connection closed");
                read += n;
            }
            return buffer;
        }
    }
}
