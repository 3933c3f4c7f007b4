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
using HslCommunication;
using WeavePath;
using Newtonsoft.Json;
using KeyPad;
using static HslCommunication.Profinet.Siemens.SiemensPLCS;
using System.Net.Http;
using System.Globalization;

namespace WeldNode
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : UserControl, ITMcraftNodeEntry
    {
        static Task runningTask;
        Timer timer;
        private TMcraftNodeAPI TMNodeEditor;

        private List<int> del_Label = new List<int>();
        private int temp_ival = 0;
        private double temp_dval = 0;
        private List<int> selectedIndex = new List<int>();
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
    }
}
