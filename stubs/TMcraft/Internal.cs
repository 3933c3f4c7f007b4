// Stand-in for the robot host's plug-in API, which no registry serves. Written from the call
// sites in TM_WeldNode_v10062: the shell's link to the host.
namespace TMcraft
{
    /// <summary>The shell's link to the host: opening the editor, and handing back the node's script.</summary>
    public class Internal
    {
        private string script = "";

        /// <summary>
        /// Asks the host to create the editor for the named program; the result is a bool, and
        /// pathError tells why it failed. This stand-in is its own host, so it always succeeds.
        /// </summary>
        public static object Call(string name, ref string pathError)
        {
            pathError = "";
            return true;
        }

        /// <summary>Hands the node's script to the host, which keeps it.</summary>
        public void InternalUse(ref string pathError, object data, string script)
        {
            this.script = script;
            pathError = "";
        }
    }
}
