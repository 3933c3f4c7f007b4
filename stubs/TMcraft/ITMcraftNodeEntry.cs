// Stand-in for the robot host's plug-in API, which no registry serves. Written from the call
// sites in WeldNode and TM_WeldNode_v10062; a host is not rebuilt here.
namespace TMcraft
{
    /// <summary>
    /// What a node offers its host: it is handed the editor, and it writes its script when the
    /// host asks for it.
    /// </summary>
    public interface ITMcraftNodeEntry
    {
        /// <summary>The host hands the node its editor.</summary>
        void InitializeNode(TMcraftNodeAPI tMNodeEditor);

        /// <summary>The node writes its script lines into the provider.</summary>
        void InscribeScript(ScriptWriteProvider scriptWriteProvider);
    }
}
