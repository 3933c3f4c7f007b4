using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using TMcraft;

namespace TM_WeldNode_v10062
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow 
    {
        
        private ITMcraftNodeEntry instance;
        private TMcraftNodeAPI tMNodeEditor;
        private TMcraft.Internal hiddenEditor;
        string DllNameWithExt;
        string UserCtrlNameWithNameSpace;        
        private string TMcert = "";


        private void Window_Closing(object sender, CancelEventArgs e)
        {

            // The script is handed back only when both the editor and the entry instance exist;
            // otherwise the window just closes.
            if (tMNodeEditor != null)
            {
                ScriptWriteProvider scriptWriteProvider = new ScriptWriteProvider();
                if (instance != null)
                {
                    instance.InscribeScript(scriptWriteProvider);
                    string PathError = "";
                    // Read only after InscribeScript has written into the provider.
                    hiddenEditor.InternalUse(ref PathError, null, scriptWriteProvider.GetScript());
                }                

            }

        }

    }
}
