// Stand-in for the robot host's plug-in API, which no registry serves. Written from the call
// sites in WeldNode and TM_WeldNode_v10062: only the members and values they use.
namespace TMcraft
{
    /// <summary>A project or global variable: its name and its value as text.</summary>
    public class VariableInfo
    {
        public string Name { get; set; }
        public string value { get; set; }
    }

    public enum VariableType
    {
        Int,
        Boolean
    }

    /// <summary>Which axes the arm may be moved along by hand, and in which frame.</summary>
    public class FreeBotInfo
    {
        public bool isBaseMode;
        public bool isFreeX;
        public bool isFreeY;
        public bool isFreeZ;
        public bool isFreeRX;
        public bool isFreeRY;
        public bool isFreeRZ;
    }

    /// <summary>The buttons on the robot's end that raise EndButtonClickEvent.</summary>
    public enum RobotEventType
    {
        Custom1,
        Custom2,
        Cancel
    }

    public enum IO_TYPE
    {
        DO,
        OUTPUT,
        VirtualOut,
        IO_TYPE_CONTROLLER
    }
}
