using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Threading;

using TMcraft;
using WeavePath;
using Newtonsoft.Json;
using System.Net.Http;
using System.Globalization;

namespace WeldNode
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : UserControl, ITMcraftNodeEntry
    {
        //--- Asynchronous Countdown Bar Setting -----
        static Task runningTask;
        //---------------------------------------------
        Timer timer;
        /// <summary>
        /// Editor handle for the running node. When it is null, the code takes the branches that
        /// need no live robot: the pose display shows zeros and Add_Click builds a synthetic pose.
        /// </summary>
        private TMcraftNodeAPI TMNodeEditor;

        private List<int> del_Label = new List<int>();                  // Store deleted label number for future use.
        private int focusIntValue = 0;
        private double focusDoubleValue = 0;
        /// <summary>
        /// Holds positions in weldpointCollection, not point labels. It must be cleared whenever
        /// points are unselected or the list is re-indexed.
        /// </summary>
        private List<int> selectedIndex = new List<int>();              // Store all the index of selected items.
        private int multiselect_first = -1;

        public ObservableCollection<WeldPoints> weldpointCollection = new ObservableCollection<WeldPoints>();
        public int count = 0;

        private List<string> UserSaveData = new List<string>();

        bool fgSave = false;



        public UserControl1()
        {
            InitializeComponent();

            // The pose poller runs as a background thread so it never keeps the process alive on
            // exit. It starts before the culture settings below run.
            Thread t = new Thread(GetRobotPose);
            t.IsBackground = true;
            t.Start();

            // 將目前 Thread 的文化特性固定為 InvariantCulture
            try
            {
                // Invariant culture keeps number text the same on every system locale, with '.' as
                // the decimal separator and no group separators.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            }
            catch { }

            // CultureInfo.CurrentCulture also refers to the current thread's culture. Each setting
            // sits in its own empty catch, so a failure in one group never stops the groups after
            // it.
            try
            {
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
            }
            catch { }

            // 新建 Thread 的預設文化特性
            try
            {
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
                CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            }
            catch { }
        }

        /// <summary>
        /// The host hands the node its editor. Every TMNodeEditor != null branch depends on it.
        /// </summary>
        public void InitializeNode(TMcraftNodeAPI tMNodeEditor)
        {
            TMNodeEditor = tMNodeEditor;
        }

        /// <summary>
        /// Writes the script that Close_Click saved into UserSaveData, one line at a time.
        /// </summary>
        public void InscribeScript(ScriptWriteProvider scriptWriteProvider)
        {
            foreach (string line in UserSaveData)
            {
                scriptWriteProvider.AppendScript(line);
            }
        }
    }
}
