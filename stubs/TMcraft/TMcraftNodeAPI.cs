// Stand-in for the robot host's plug-in API, which no registry serves. Written from the call
// sites in WeldNode and TM_WeldNode_v10062; a host is not rebuilt here.
using System.Windows;

namespace TMcraft
{
    /// <summary>
    /// The editor the host hands a node: its providers, and Close for the host window. Everything
    /// handed to it is kept in memory, so what is read back is what was written.
    /// </summary>
    public class TMcraftNodeAPI
    {
        public RobotStatusProvider RobotStatusProvider { get; } = new RobotStatusProvider();
        public IOProvider IOProvider { get; } = new IOProvider();
        public VariableProvider VariableProvider { get; } = new VariableProvider();
        public DataStorageProvider DataStorageProvider { get; } = new DataStorageProvider();
        public RobotJogProvider RobotJogProvider { get; } = new RobotJogProvider();

        /// <summary>Closes the host window, here the shell's main window.</summary>
        public void Close()
        {
            if (Application.Current != null && Application.Current.MainWindow != null)
                Application.Current.MainWindow.Close();
        }
    }
}
