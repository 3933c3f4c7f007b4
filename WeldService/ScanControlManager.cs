/*
 * Connects to a line scanner over Ethernet through the MEScanControl.CLLTI calls, trying up to
 * three times, then sizes per-point buffers from the sensor's resolution and starts profile
 * transfer. ConnectAsync drives the sequence: it creates a device handle, picks the first
 * interface found, connects, and reads the name, type and resolutions. It then allocates buffers,
 * starts streaming and, if a settings file exists, imports it, which reconnects and restarts
 * streaming. Every step shares the _hLLT handle, and Cleanup disconnects and deletes it both after
 * a failed attempt and from Dispose. _isConnected becomes true only after all steps, including the
 * import, have succeeded.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace WeldService
{
    internal class ScanControlManager : IDisposable
    {
        string classname;

        public bool IsConnected => _isConnected;

        /// <summary>
        /// Static, so every instance shares it, and each successful GetResolutions call overwrites
        /// it.
        /// </summary>
        public static uint uiResolution;

        /// <summary>
        /// Device handle from CreateLLTDevice; zero means no device, and StartStreaming and Cleanup
        /// check for that before calling the library.
        /// </summary>
        private uint _hLLT = 0;
        private bool _isConnected = false;
        public uint Resolution { get; private set; } = 0;
        public static MEScanControl.TScannerType tscanCONTROLType;

        /// <summary>
        /// Per-point arrays are sized to uiResolution by InitializeProfileResources, while this
        /// byte buffer has the fixed PROFILE_BUFFER_SIZE of 65536 × 4 = 262144 bytes.
        /// </summary>
        private byte[] _profileBuffer;
        private double[] _xValues;
        private double[] _zValues;
        private ushort[] _widths;
        private ushort[] _maximums;
        private ushort[] _thresholds;
        private uint[] _m0;
        private uint[] _m1;

        private const int MAX_INTERFACE_COUNT = 5;
        private const int MAX_RESOULUTIONS = 6;
        private const int PROFILE_BUFFER_SIZE = 65536 * 4;

        public ScanControlManager(bool autoConnect = true)
        {
            classname = GetType().Name;

            Logger.Log(classname, "Setup ScanControlManager");

            if (autoConnect)
            {
                // Connection runs in the background and the constructor returns at once, so
                // IsConnected can still be false right after construction; failures only reach the
                // log, since ConnectAsync catches them.
                Task.Run(async () => await ConnectAsync());
            }
        }

        public async Task ConnectAsync()
        {
            // A failed run leaves the flag false, so calling again starts over from creating a
            // handle.
            if (_isConnected)
                return;

            uint[] auiInterfaces = new uint[MAX_INTERFACE_COUNT];
            uint[] auiResolutions = new uint[MAX_RESOULUTIONS];

            StringBuilder sbDevName = new StringBuilder(100);
            StringBuilder sbVenName = new StringBuilder(100);

            int iInterfaceCount = 0;
            int iRetValue;

            string ipAddress = "";

            await Task.Run(async () =>
            {
                // Attempt to establish a connection.
                for (int attempt = 1; attempt <= 3; attempt++)
                {
                    // Each attempt starts from a fresh handle because the catch block's Cleanup
                    // zeroes _hLLT; after three failures the method returns normally with
                    // _isConnected still false.
                    try
                    {
                        _hLLT = MEScanControl.CLLTI.CreateLLTDevice(MEScanControl.TInterfaceType.INTF_TYPE_ETHERNET);
                        if (_hLLT == 0)
                            throw new Exception("Error during CreateLLTDevice");
                        Logger.Log(classname, "CreateLLTDevice Success");

                        // Fills at most MAX_INTERFACE_COUNT (five) interface ids; a count of zero
                        // or less means no scanner was found.
                        iInterfaceCount = MEScanControl.CLLTI.GetDeviceInterfacesFast(_hLLT, auiInterfaces, auiInterfaces.GetLength(0));
                        if (iInterfaceCount <= 0)
                            throw new Exception("There is no scanCONTROL connected");
                        Logger.Log(classname, "GetDeviceInterfacesFast Success");

                        if (iInterfaceCount >= 1)
                        {
                            uint p4 = auiInterfaces[0] & 0xFF;
                            uint p3 = (auiInterfaces[0] & 0xFF00) >> 8;
                            uint p2 = (auiInterfaces[0] & 0xFF0000) >> 16;
                            uint p1 = (auiInterfaces[0] & 0xFF000000) >> 24;

                            ipAddress = $"{p1}.{p2}.{p3}.{p4}";
                            // These library calls return at least 1 on success, so anything below
                            // 1 becomes an exception carrying the code; only the first interface
                            // found is ever used.
                            if ((iRetValue = MEScanControl.CLLTI.SetDeviceInterface(_hLLT, auiInterfaces[0], 0)) < 1)
                            {
                                throw new Exception("Error during SetDeviceInterface: " + iRetValue);
                            }
                            Logger.Log(classname, $"SetDeviceInterface Success");
                        }


                        if ((iRetValue = MEScanControl.CLLTI.Connect(_hLLT)) < 1)
                        {
                            throw new Exception("Error during Connect: " + iRetValue);
                        }
                        Logger.Log(classname, "Connect Success!");

                        if ((iRetValue = MEScanControl.CLLTI.GetDeviceName(_hLLT, sbDevName, sbDevName.Capacity, sbVenName, sbVenName.Capacity)) < 1)
                            throw new Exception("Error during GetDevName: " + iRetValue);
                        Logger.Log(classname, $"DeviceName : {sbDevName}  Device IP : {ipAddress}");

                        if ((iRetValue = MEScanControl.CLLTI.GetLLTType(_hLLT, ref tscanCONTROLType)) < 1)
                        {
                            throw new Exception("Error during GetLLTType: " + iRetValue);
                        }

                        if ((iRetValue = MEScanControl.CLLTI.GetResolutions(_hLLT, auiResolutions, auiResolutions.GetLength(0))) < 1)
                        {
                            throw new Exception("Error during GetResolutions: " + iRetValue);
                        }
                        // First entry of the resolution list; InitializeProfileResources queries
                        // the list again and assigns the same static field.
                        uiResolution = auiResolutions[0];

                        // Buffers are allocated before streaming starts, and an exception from
                        // here fails the attempt like any other failed call.
                        InitializeProfileResources();

                        StartStreaming();

                        // A relative path, resolved against the process's current directory; when
                        // the file is missing the scanner keeps its present settings.
                        string autoConfigPath = "./scanCONTROL_sc1/000.sc1";
                        if (System.IO.File.Exists(autoConfigPath))
                        {
                            Logger.Log(classname, $"IMPORT sc1 file success...");
                            await PerformImportAsync(autoConfigPath);
                        }
                        else 
                        {
                            Logger.Log(classname, $"IMPORT sc1 file Fail...");
                        }

                        // Set last, so a failed import thrown out of PerformImportAsync keeps the
                        // connection marked as down.
                        _isConnected = true;
                        break; // Exit retry loop upon successful connection
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(classname, "Exception information: " + ex);
                        // Frees the handle so the next attempt can create a new device.
                        Cleanup(); // Centralized cleanup
                        Logger.Log(classname, "MAX_RETRY_ATTEMPTS = "  + attempt);
                        if (attempt == 3) // Last MAX_RETRY_ATTEMPTS failed
                        {
                            Logger.Log(classname, "Max number of retries reached");
                            return;
                        }

                        // Half-second pause between attempts; none follows the third, because of
                        // the return above.
                        await Task.Delay(500);
                    }
                }
            });
        }

        private void InitializeProfileResources()
        {
            try
            {
                uint[] auiResolutions = new uint[MAX_RESOULUTIONS];
                int iRetValue;
                if ((iRetValue = MEScanControl.CLLTI.GetResolutions(_hLLT, auiResolutions, auiResolutions.GetLength(0))) >= 1)
                {
                    uiResolution = auiResolutions[0]; // Get longest profile resolution
                    // A zero resolution skips allocation and leaves the arrays as they were, which
                    // is null on the first connection.
                    if (uiResolution > 0)
                    {
                        _xValues = new double[uiResolution];
                        _zValues = new double[uiResolution];
                        _widths = new ushort[uiResolution];
                        _maximums = new ushort[uiResolution];
                        _thresholds = new ushort[uiResolution];
                        _m0 = new uint[uiResolution];
                        _m1 = new uint[uiResolution];
                        _profileBuffer = new byte[PROFILE_BUFFER_SIZE];
                    }
                }
                else
                {
                    throw new Exception("Error during GetResolutions: " + iRetValue);
                }
            }
            catch (Exception)
            {
                // Errors go on to the connect attempt, which then fails.
                throw;
            }
        }

        /// <summary>
        /// Loads the settings file into the scanner, then disconnects, waits 200 ms and connects
        /// again. After reconnecting it reruns InitializeProfileResources and StartStreaming, so
        /// buffers match the resolution reported under the imported settings and profile transfer
        /// runs again. It works on the same _hLLT that ConnectAsync opened.
        /// </summary>
        private async Task PerformImportAsync(string configFilePath)
        {
            await Task.Run(() =>
            {
                try
                {
                    StringBuilder sbFile = new StringBuilder(configFilePath);
                    int result = MEScanControl.CLLTI.ImportLLTConfig(_hLLT, sbFile, false);
                    if (result >= 1)
                    {
                        MEScanControl.CLLTI.Disconnect(_hLLT);
                        System.Threading.Thread.Sleep(200);
                        // A failed import or reconnect is thrown to ConnectAsync, which counts the
                        // attempt as failed and leaves _isConnected false.
                        if ((result = MEScanControl.CLLTI.Connect(_hLLT)) >= 1)
                        {
                            InitializeProfileResources();
                            StartStreaming();
                        }
                        else
                        {
                            throw new Exception("Error during Connect: " + result);
                        }
                    }
                    else
                    {
                        throw new Exception("Error during ImportLLTConfig: " + result);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            });
        }

        /// <summary>
        /// Selects plain profile data, has the library hold buffers for polling, and starts normal
        /// profile transfer. The results of these calls are not examined, so nothing here can make
        /// ConnectAsync fail.
        /// </summary>
        private void StartStreaming()
        {
            if (_hLLT != 0)
            {
                MEScanControl.CLLTI.SetProfileConfig(_hLLT, MEScanControl.TProfileConfig.PROFILE);
                MEScanControl.CLLTI.SetHoldBuffersForPolling(_hLLT, 1); // Hold Data https://forum.micro-epsilon.com/viewtopic.php?t=1126
                MEScanControl.CLLTI.TransferProfiles(_hLLT, MEScanControl.TTransferProfileType.NORMAL_TRANSFER, 1);
            }
        }

        /// <summary>
        /// Disconnects before deleting the device; since the handle is then zeroed, repeat calls
        /// only reset the flag.
        /// </summary>
        private void Cleanup()
        {
            if (_hLLT != 0)
            {
                MEScanControl.CLLTI.Disconnect(_hLLT);
                MEScanControl.CLLTI.DelDevice(_hLLT);
                _hLLT = 0;
            }
            _isConnected = false;
        }

        /// <summary>
        /// Releases the scanner handle through Cleanup, the same path used after a failed
        /// connection attempt.
        /// </summary>
        public void Dispose()
        {
            Cleanup();
            GC.SuppressFinalize(this);
        }
    }
}
