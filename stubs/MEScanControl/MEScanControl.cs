// Stand-in for the laser line scanner's vendor SDK (a device library),
// which no registry serves. It holds only the members ScanControlManager uses and stands for one
// scanner found on this machine at 127.0.0.1, so the connect sequence runs through. It measures
// nothing: no profile data is produced.
using System.Text;

namespace MEScanControl
{
    public enum TInterfaceType
    {
        INTF_TYPE_ETHERNET = 1,
    }

    public enum TScannerType
    {
        StandInScanner = 0,
    }

    public enum TProfileConfig
    {
        PROFILE = 1,
    }

    public enum TTransferProfileType
    {
        NORMAL_TRANSFER = 0,
    }

    /// <summary>
    /// The SDK's static call interface. As ScanControlManager reads it, a device is a non-zero
    /// handle and a return value of 1 or more means success.
    /// </summary>
    public static class CLLTI
    {
        // The one scanner: 127.0.0.1 packed as ScanControlManager unpacks an interface (first octet highest).
        private const uint LoopbackInterface = 0x7F000001;
        private static uint _lastHandle = 0;

        public static uint CreateLLTDevice(TInterfaceType interfaceType)
        {
            return ++_lastHandle;
        }

        public static int GetDeviceInterfacesFast(uint hLLT, uint[] interfaces, int size)
        {
            if (size < 1)
                return 0;
            interfaces[0] = LoopbackInterface;
            return 1;
        }

        public static int SetDeviceInterface(uint hLLT, uint interfaceValue, int additional)
        {
            return 1;
        }

        public static int Connect(uint hLLT)
        {
            return 1;
        }

        public static int Disconnect(uint hLLT)
        {
            return 1;
        }

        public static int DelDevice(uint hLLT)
        {
            return 1;
        }

        public static int GetDeviceName(uint hLLT, StringBuilder devName, int devNameSize, StringBuilder venName, int venNameSize)
        {
            devName.Clear().Append("Laser line scanner (stand-in)");
            venName.Clear().Append("Stand-in");
            return 1;
        }

        public static int GetLLTType(uint hLLT, ref TScannerType scannerType)
        {
            scannerType = TScannerType.StandInScanner;
            return 1;
        }

        public static int GetResolutions(uint hLLT, uint[] resolutions, int size)
        {
            if (size < 1)
                return 0;
            resolutions[0] = 640;
            return 1;
        }

        public static int ImportLLTConfig(uint hLLT, StringBuilder fileName, bool ignoreCalibration)
        {
            return 1;
        }

        public static int SetProfileConfig(uint hLLT, TProfileConfig profileConfig)
        {
            return 1;
        }

        public static int SetHoldBuffersForPolling(uint hLLT, uint holdBuffersForPolling)
        {
            return 1;
        }

        public static int TransferProfiles(uint hLLT, TTransferProfileType transferProfileType, int enable)
        {
            return 1;
        }
    }
}
