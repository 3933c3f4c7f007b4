/*
 * Hosts a node control that is loaded at runtime from an assembly beside the executable and shown
 * in the ITMCustomEntryMain panel. On load, the node is given a TMcraftNodeAPI editor. When the
 * window closes, the node writes its script into a ScriptWriteProvider, and that script is passed
 * to the Internal editor. Window_Loaded must have run first for any script to be written.
 */
using System;
using System.IO;
using System.Reflection;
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
        
        /// <summary>
        /// Stays null until Window_Loaded runs, so the closing handler checks it.
        /// </summary>
        private ITMcraftNodeEntry instance;
        private TMcraftNodeAPI tMNodeEditor;
        private TMcraft.Internal hiddenEditor;
        string DllNameWithExt;
        string UserCtrlNameWithNameSpace;        
        private string TMcert = "";

        /// <summary>
        /// Loads the node from its assembly beside the shell, hands it the editor and shows it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DllNameWithExt = "WeldNode.dll";
            UserCtrlNameWithNameSpace = "WeldNode.UserControl1";
            // The assembly is resolved from the executable's base directory rather than the
            // working directory.
            Assembly assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DllNameWithExt));
            // The type must implement ITMcraftNodeEntry and also be a UIElement, because it is
            // cast to both.
            instance = (ITMcraftNodeEntry)assembly.CreateInstance(UserCtrlNameWithNameSpace);
            tMNodeEditor = new TMcraftNodeAPI();
            hiddenEditor = new TMcraft.Internal();
            // The node receives its editor before it joins the visual tree.
            instance.InitializeNode(tMNodeEditor);
            ITMCustomEntryMain.Children.Add((UIElement)instance);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {

            // This is null if the window closes before loading has finished.
            if (tMNodeEditor != null)
            {
                ScriptWriteProvider scriptWriteProvider = new ScriptWriteProvider();
                if (instance != null)
                {
                    instance.InscribeScript(scriptWriteProvider);
                    string PathError = "";
                    // GetScript is read only after InscribeScript, so it returns what the node
                    // wrote.
                    hiddenEditor.InternalUse(ref PathError, null, scriptWriteProvider.GetScript());
                }                

            }

        }

    }
}
