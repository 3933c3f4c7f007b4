// Stand-in for the robot host's plug-in API, which no registry serves. Written from the call
// sites in WeldNode and TM_WeldNode_v10062.
using System;
using System.Text;

namespace TMcraft
{
    /// <summary>Collects the script lines a node writes in InscribeScript.</summary>
    public class ScriptWriteProvider
    {
        private readonly StringBuilder script = new StringBuilder();

        public void AppendScript(string line)
        {
            script.Append(line).Append(Environment.NewLine);
        }

        public string GetScript()
        {
            return script.ToString();
        }
    }
}
