/*
 * Keeps editor state in static fields, so every instance of this control shares it, and defines
 * the data records the node edits. The records are weld points, weld parameter sets, weave shapes,
 * multi-layer pass tables, Modbus entries, variables and IO states. WeldPoints raises change
 * events through ObservableObject so bound views refresh its display text and selection flags. A
 * new WeldPoints takes its Index label and image from the shared curr_added_index and curr_WeldImg
 * at construction time. WaitForPose polls the robot's pose until it comes within a distance of 1
 * of a target, is cancelled, or runs out of about 301 polls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Formats.Asn1;
using TMcraft;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace WeldNode
{
    public partial class UserControl1 : UserControl, ITMcraftNodeEntry
    {
        /// <summary>
        /// These static fields are shared by every instance of this control, so any state set by
        /// one node is seen by all the others.
        /// </summary>
        /// <summary>
        /// Position in weldpointCollection, which can differ from the point's Index label. A value
        /// outside 0..Count-1 means no current point, and the next add starts a new list.
        /// </summary>
        static int curr_Index = 0;                      // Current Position Index
        /// <summary>
        /// A new WeldPoints takes this value plus one as its Index label, so with curr_added_index
        /// at 4 the next point is labelled 5.
        /// </summary>
        static int curr_added_index = 0;                // Point that just add into the list previously.
        /// <summary>
        /// Copied into each WeldPoints when it is built, so changing it later does not alter points
        /// that already exist.
        /// </summary>
        static string curr_WeldImg = "";

        static float fWeld_VoltageOutput1 = 20; //default weld voltage value.
        static float fWeld_VoltageTarget1 = 20;
        static float fWeld_CurrentOutput1 = 100; //default weld current setting
        static float fWeld_CurrentTarget1 = 100;

        /// <summary>
        /// Ten values, all zero until something assigns them.
        /// </summary>
        static float[] sWDparams_Global = new float[10]; //Set weld Parameters
        static string sWDparams_Local = ""; //Local Set weld Paremeters

        static int cnt_Overwrite = 4;

        static bool bnumpad = false; //Visibility for pad

        static bool pointbutton_pressed = false;
        static bool gripbutton_pressed = false;
        static bool visionbutton_pressed = false;
        static bool endbutton_hold = false;

        /// <summary>
        /// WaitForPose clears this at the start of each wait and sets it only when that wait is
        /// cancelled, so it tells whether the latest wait was cut short.
        /// </summary>
        static bool mtp_change = false;

        /// <summary>
        /// Created once and shared by all instances; a CancellationTokenSource that has been
        /// cancelled stays cancelled, so a fresh one is needed before another cancellable wait.
        /// </summary>
        static CancellationTokenSource cts = new();
        static CancellationTokenSource cts_mtp = new();

        /** Welding Mode Selection: 
        * 0 == P2P
        * 1 == Line
        * 2 == Circle
        * 3 == Spline
        */
        static int current_mode = 1;

        static int curr_lws = 0;
        static float curr_weaveWidth = 0;
        static float curr_weaveStep = 0;

        /** Auto Generate Sign:
         * 0 == Without Auto-Generation
         * 1 == Auto-Generate by inputting new joint into the start of the circle
         * 2 == Auto-Generate by inputting new joint into the middle of the circle
         */
        static int AutoGenerate = 0;

        /// <summary>
        /// Shared registries: every control instance reads and changes the same lists.
        /// </summary>
        static List<WD> regWD = new List<WD>();
        static List<WP> regWP = new List<WP>();
        static List<ML> regML = new List<ML>();
        static List<Modbus> regModbus = new List<Modbus>();

        static int regMLList = 0; //selected Index of weld ML List
        static int regTabSelected = 0; //selected Index of tabcontrol

        static bool bInitialWeldingModbus = false;
        static bool bTestModbus = false;

        static string regIP = "";

        #region Observable Object
        //Use MVVM
        public abstract class ObservableObject : INotifyPropertyChanged
        {
            /// <summary>
            /// Subclasses change a backing field and then call OnPropertyChanged with the property
            /// name; the string overload wraps the name in event args for the virtual overload.
            /// </summary>
            protected ObservableObject() { }
            public event PropertyChangedEventHandler? PropertyChanged;
            protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
            {
                // With no handler attached the null-conditional call does nothing.
                PropertyChanged?.Invoke(this, e);
            }
            protected void OnPropertyChanged(string propertyName)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Weld Point Implementation
        /// <summary>
        /// One entry of the weld list; Function selects what the point does and str_function holds
        /// its display text.
        /// </summary>
        [Serializable]
        public class WeldPoints : ObservableObject
        {
            /// <summary>
            /// Starts at 0, so assigning Function = 0 on a new object is not a change and the
            /// setter leaves str_function unset; the constructor repeats the mapping for that case.
            /// </summary>
            private int _function = 0;
            private bool _isselected = false;
            private bool _isoffsetnode = false;
            private bool _isAutoGenerate = false;

            /// <summary>
            /// Has no notification of its own; the Function setter refreshes it and raises the
            /// change event for it.
            /// </summary>
            public string str_function { get; set; }
            public int Function
            {
                get => _function;
                set
                {
                    // Assigning the same code again does nothing and raises no event. A code
                    // outside 0..6 is stored but leaves the previous text in str_function.
                    if (value != _function)
                    {
                        _function = value;
                        if (_function == 0) str_function = "Move"; //Move Robot
                        else if (_function == 1) str_function = "Weld Line"; //Weld Move L
                        else if (_function == 2) str_function = "Weld Arc"; //Weld Move C
                        else if (_function == 3) str_function = "Weld Arc2"; //Weld Move CP
                        else if (_function == 4) str_function = "Weld Spline"; //Weld Move S
                        else if (_function == 5) str_function = "ML MidPoint"; //Multi-Layer Mid Point
                        else if (_function == 6) str_function = "Offset"; //Offset Only
                        // Only str_function is announced, not Function itself.
                        OnPropertyChanged(nameof(str_function));
                    }
                }
            }
            /// <summary>
            /// Coord and Coord_withoutOffset start as two separate arrays holding the same six
            /// values.
            /// </summary>
            public float[] Coord { get; set; }
            public float[] Coord_withoutOffset { get; set; }
            public int Index { get; set; }
            public int WD { get; set; } //Weld Parameters
            public int WP { get; set; } //Weave Shape
            public int MP { get; set; } //Multi Pass
            public int prev_Index { get; set; }
            public int next_Index { get; set; }

            public bool isSelected
            {
                get => _isselected;
                set
                {
                    // Equal values are ignored, so repeated assignment raises no event.
                    if (value != _isselected)
                    {
                        _isselected = value;
                        OnPropertyChanged(nameof(isSelected));

                        // For an offset node the selection is mirrored into isoffsetnode_selected,
                        // keeping both flags in step.
                        if (_isoffsetnode)
                        {
                            isoffsetnode_selected = value; //offset selection with simultaneous selection
                            OnPropertyChanged(nameof(isoffsetnode_selected));
                        }
                    }
                }
            }

            /// <summary>
            /// A plain property; the isSelected and isOffsetNode setters keep it true only while
            /// the point is both an offset node and selected.
            /// </summary>
            public bool isoffsetnode_selected { get; set; }

            public bool isOffsetNode
            {
                get=> _isoffsetnode;
                set
                {
                    if(value != _isoffsetnode)
                    {
                        _isoffsetnode = value;
                        OnPropertyChanged(nameof(isOffsetNode));

                        // Turning the offset flag off always clears the offset selection. Turning
                        // it on copies the selection only if the point is already selected.
                        if(value == false)
                        {
                            isoffsetnode_selected = value;
                            OnPropertyChanged(nameof(isoffsetnode_selected));
                        }
                        else if(_isselected == true)
                        {
                            isoffsetnode_selected = value;
                            OnPropertyChanged(nameof(isoffsetnode_selected));
                        }
                    }
                }
            }

            /// <summary>
            /// Six zeros after construction.
            /// </summary>
            public float[] Offset { get; set; }

            public string WeldImg { get; set; }

            //211111 Add AutoGenerated Nodes
            public bool isAutoGenerate
            {
                get => _isAutoGenerate;
                set
                {
                    if(value != _isAutoGenerate)
                    {
                        _isAutoGenerate = value;
                        OnPropertyChanged(nameof(isAutoGenerate));
                    }
                }
            }

            /// <summary>
            /// coord must hold at least six values: only the first six are read, a shorter array
            /// throws IndexOutOfRangeException and null throws NullReferenceException.
            /// </summary>
            public WeldPoints(int function, float[] coord)
            {
                Function = function;
                // Repeats the setter's mapping because, for code 0, the setter does not fire on a
                // new object.
                if (_function == 0) str_function = "Move"; //Move Robot
                else if (_function == 1) str_function = "Weld Line"; //Weld Move L
                else if (_function == 2) str_function = "Weld Arc"; //Weld Move C
                else if (_function == 3) str_function = "Weld Arc2"; //Weld Move CP
                else if (_function == 4) str_function = "Weld Spline"; //Weld Move S
                else if (_function == 5) str_function = "ML MidPoint"; //Multi-Layer Mid Point
                else if (_function == 6) str_function = "Offset"; //Offset Only
                WD = 0;
                WP = 0;
                MP = 0;

                // Copied element by element, so later changes to the caller's array do not reach
                // this point.
                Coord = new float[6];
                Coord_withoutOffset = new float[6];
                for (int a = 0; a < 6; a++)
                {
                    Coord[a] = coord[a];
                    Coord_withoutOffset[a] = coord[a];
                }


                // Reads the shared static at construction; the label is not renumbered if the list
                // changes later.
                Index = curr_added_index + 1;
                WeldImg = curr_WeldImg;

                // These match the defaults, so neither setter raises an event;
                // isoffsetnode_selected is therefore set directly below.
                isSelected = false;
                Offset = new float[6];
                isOffsetNode = false;

                isoffsetnode_selected = false;
            }
        }

        /// <summary>
        /// Function codes of WeldPoints that the scripts look for by name.
        /// </summary>
        public static class ToolBox
        {
            /// <summary>
            /// Same code as Function 5, whose display text is "ML MidPoint".
            /// </summary>
            public const int Transition = 5; //Move Line Table: the move between multi-layer passes
        }
        #endregion

        #region Weld Parameters Implementation
        /// <summary>
        /// One numbered weld parameter set of start and end voltage, current and time, plus speeds
        /// and blending.
        /// </summary>
        [Serializable]
        public class WD
        {
            public WD(int num, string title, double svoltage, double scurrent, double stime, 
                double evoltage, double ecurrent, double etime,
                double lwspeed, double rwspeed, int mspeed, int blending, bool edit)
            {
                WD_Num = num;
                WD_Title = title;
                WD_SVoltage = svoltage;
                WD_SCurrent = scurrent;
                WD_STime = stime;
                WD_EVoltage = evoltage;
                WD_ECurrent = ecurrent;
                WD_ETime = etime;
                WD_LWSpeed = lwspeed;
                WD_RWSpeed = rwspeed;
                WD_MSpeed = mspeed;
                WD_Blending = blending;
                WD_Edit = edit;
            }
            /// <summary>
            /// Zeroes every value and clears the edit flag but keeps WD_Num and WD_Title, so the
            /// entry stays in place under its number.
            /// </summary>
            public void Clear_All()
            {
                WD_SVoltage = 0;
                WD_SCurrent = 0;
                WD_STime = 0;
                WD_EVoltage = 0;
                WD_ECurrent = 0;
                WD_ETime = 0;
                WD_LWSpeed = 0;
                WD_RWSpeed = 0;
                WD_MSpeed = 0;
                WD_Blending = 0;
                WD_Edit = false;
            }
            public int WD_Num { get; set; }
            public string WD_Title { get; set; }
            public double WD_SVoltage { get; set; }
            public double WD_SCurrent { get; set; }
            public double WD_STime { get; set; }
            public double WD_EVoltage { get; set; }
            public double WD_ECurrent { get; set; }
            public double WD_ETime { get; set; }
            public double WD_LWSpeed { get; set; }
            public double WD_RWSpeed { get; set; }
            public int WD_MSpeed { get; set; }
            public int WD_Blending { get; set; }
            public bool WD_Edit { get; set; }
        }
        #endregion

        #region Weave Shape Implementaion
        /// <summary>
        /// One numbered weave shape; WP_Step can never be set below 1.
        /// </summary>
        [Serializable]
        public class WP
        {
            /// <summary>
            /// Holds 0 only until the constructor assigns WP_Step through the clamping setter.
            /// </summary>
            private float wpStep;
            public WP(int num, string title, float width, float step, int dmode, float wtime, bool edit)
            {
                WP_Num = num;
                WP_Title = title;
                WP_Width = width;
                WP_Step = step;
                WP_DMode = dmode;
                WP_WTime = wtime;
                WP_Edit = edit;
            }
            public int WP_Num { get; set; }
            public string WP_Title { get; set; }
            public float WP_Width { get; set; }
            public float WP_Step
            {
                get { return wpStep; }
                // Math.Max raises small values, so 0.5 or 0 becomes 1 while 3 stays 3.
                set { wpStep = Math.Max(value, 1); } //211112 WP Step should be over 1
            }
            public int WP_DMode { get; set; }
            public float WP_WTime { get; set; }
            public bool WP_Edit { get; set; }
            /// <summary>
            /// Keeps WP_Num and WP_Title; the step goes back to its minimum of 1, not 0.
            /// </summary>
            public void Clear_All()
            {
                WP_Width = 0;
                WP_Step = 1;
                WP_DMode = 0;
                WP_WTime = 0;
                WP_Edit = false;
            }
        }
        #endregion

        #region Multi Layer Implementation
        /// <summary>
        /// One pass row of a multi-layer table: on/off flag and integer X, Z, Ry, Rz and PRy
        /// values.
        /// </summary>
        [Serializable]
        public class ML
        {
            public ML(int num, bool onoff, int x, int z, int ry, int rz, int pry, bool edit)
            {
                ML_Num = num;
                ML_OnOff = onoff;
                ML_X = x;
                ML_Z = z;
                ML_Ry = ry;
                ML_Rz = rz;
                ML_PRy = pry;
                ML_Edit = edit;
            }
            public int ML_Num { get; set; }
            public bool ML_OnOff { get; set; }
            public int ML_X { get; set; }
            public int ML_Z { get; set; }
            public int ML_Ry { get; set; }
            public int ML_Rz { get; set; }
            public int ML_PRy { get; set; }
            public bool ML_Edit { get; set; }
        }
        /// <summary>
        /// A titled table that is built with 30 passes numbered 1 to 30, with only pass 1 switched
        /// on and all values zero.
        /// </summary>
        public class MLLists
        {
            public MLLists(int num, string title)
            {
                ML_Num = num;
                ML_Title = title;
                // The capacity of 30 matches the 30 rows the loop adds.
                Program = new List<ML>(30);
                for (int i = 1; i < 31; i++)
                {
                    if (i == 1)
                    {
                        Program.Add(new ML(i, true, 0, 0, 0, 0, 0, false));
                    }
                    else
                    {
                        Program.Add(new ML(i, false, 0, 0, 0, 0, 0, false));
                    }
                }
            }
            public int ML_Num { get; set; }
            public string ML_Title { get; set; }
            public List<ML> Program { get; set; }

            /// <summary>
            /// Restores the built state for indexes 0..29, so Program must still hold at least 30
            /// rows. ML_Num and ML_Edit are left as they are.
            /// </summary>
            public void Clear_All()
            {
                for (int i = 1; i < 31; i++)
                {
                    if (i == 1)
                    {
                        Program[i - 1].ML_OnOff = true;
                    }
                    else
                    {
                        Program[i - 1].ML_OnOff = false;
                    }
                    Program[i - 1].ML_X = 0;
                    Program[i - 1].ML_Z = 0;
                    Program[i - 1].ML_Ry = 0;
                    Program[i - 1].ML_Rz = 0;
                    Program[i - 1].ML_PRy = 0;
                }
            }
        }
        #endregion

        #region Modbus Implementation
        /// <summary>
        /// One numbered Modbus entry: address, type code and a multiply and add pair, each stored
        /// as given.
        /// </summary>
        public class Modbus
        {
            public Modbus(int num, string name, int address, int type, float scaleMul, float scaleAdd, bool edit)
            {
                Modbus_Num = num;
                Modbus_Title = name;
                Modbus_Address = address;
                Modbus_Type = type;
                Modbus_ScaleMul = scaleMul;
                Modbus_ScaleAdd = scaleAdd;
                Modbus_Edit = edit;
            }
            public int Modbus_Num { get; set; }
            public string Modbus_Title { get; set; }
            public int Modbus_Address { get; set; }
            public int Modbus_Type { get; set; }
            public float Modbus_ScaleMul { get; set; }
            public float Modbus_ScaleAdd { get; set; }
            public bool Modbus_Edit { get; set; }
        }
        #endregion

        #region Variable Implementation
        /// <summary>
        /// A named variable kept as text, with a boolean read from that text.
        /// </summary>
        [Serializable]
        public class Var
        {
            public Var(string name, string data)
            {
                Var_Name = name;
                Var_Data = data;
                // Only the exact, case-sensitive text "false" gives false; "False", "0", an empty
                // string or null all give true.
                if (data == "false")
                {
                    Var_Bool = false;
                }
                else Var_Bool = true;
            }
            public string Var_Name { get; set; }
            public string Var_Data { get; set; }
            public bool Var_Bool { get; set; }
        }

        /// <summary>
        /// IO_Value is nullable, so an IO can be on, off or have no value, apart from whether it is
        /// shown.
        /// </summary>
        [Serializable]
        public class IO
        {
            public IO(int num, bool? value, bool visibility)
            {
                IO_Num = num;
                IO_Value = value;
                IO_Visibility = visibility;
            }
            public int IO_Num { get; set; }
            public bool? IO_Value { get; set; }
            public bool IO_Visibility { get; set; }
        }
        #endregion


        /// <summary>
        /// Returns true once the pose comes within distance 1 of Point. It returns false if
        /// TMNodeEditor is null, after 301 polls (about 30 seconds), or on cancellation before
        /// arrival, and keeps the result so far when an exception occurs.
        /// </summary>
        public async Task<bool> WaitForPose(float[] Point, CancellationToken token)
        {
            bool arrived = false;
            try
            {
                if (TMNodeEditor != null)
                {
                    float[] Pose = new float[6];
                    float distance = 0;
                    int counter = 0;

                    // Waits 250 ms before the first reading; this delay does not take the token,
                    // so a cancellation is noticed only inside the loop.
                    await Task.Delay(250);
                    mtp_change = false;

                    do
                    {
                        // Pose is refilled by reference on every poll, relative to the current
                        // base.
                        TMNodeEditor.RobotStatusProvider.GetCurrentPoseByCurrentBase(ref Pose);
                        distance = GetTwoPointDistance(Point, Pose);
                        if (distance < 1)
                        {
                            arrived = true;
                        }
                        // Delays even after arrival, so the method returns about 100 ms after the
                        // pose is reached.
                        await Task.Delay(100);

                        // Checked after the delay, so a cancellation on the same pass as arrival
                        // still returns true.
                        if (token.IsCancellationRequested)
                        {
                            mtp_change = true;
                            break;
                        }

                        counter += 1;

                    } while (!arrived && counter <= 300);

                    Pose = null; //Initialize Pose.
                }
            }
            catch (Exception ex)
            {
                // The error is shown to the user and not rethrown; the method then returns
                // whatever arrived holds.
                MessageBox.Show("Async Task Error" + ex.Message);
            }

            return arrived;
        }
    }
}
