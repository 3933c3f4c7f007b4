/*
 * Handles the weld node editor's mode buttons, its close and remove-point buttons, the saving of
 * its settings, and the building of robot script text from the weld point list. The mode handlers
 * cycle current_mode and restyle three labels. Remove_Click edits weldpointCollection in place: it
 * relinks neighbours, re-applies offsets and moves the current index. The script builders read the
 * shared collections (weldpointCollection, WeldDevice, WeaveProgram, the IO arrays, the Variables
 * lists and ModbusSetting) by index and return command strings for Display, Line, QueueTag,
 * WaitFor, IO and modbus_write. Close_Click saves those collections through SaveDatatoFile and
 * then rebuilds UserSaveData before the editor closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

//Thread 管理
using System.Runtime.CompilerServices;

//引用 TMcraft命名空間
using TMcraft;
using System.Windows.Shapes;
using Newtonsoft.Json;
using WeavePath;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Win32;

namespace WeldNode
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class UserControl1 : UserControl, ITMcraftNodeEntry
    {
        /// <summary>
        /// Steps current_mode through the cycle 1 → 2 → 3 → 1, restyles the three mode labels and
        /// checks the matching radio button, so the labels, the radio buttons and current_mode stay
        /// in agreement.
        /// </summary>
        private void SelectModeChange()
        {
            // The chosen mode gets a YellowGreen border and text and its full word, and the other
            // two show a single black letter. Any value other than 1 or 2, including 0 and 3,
            // falls to the last branch and selects Line.
            if (current_mode == 1)
            {
                Line_Border.BorderBrush = Brushes.Transparent;
                Line_Block.Foreground = Brushes.Black;
                Line_Block.Text = "L";

                Arc_Border.BorderBrush = Brushes.YellowGreen;
                Arc_Block.Foreground = Brushes.YellowGreen;
                Arc_Block.Text = "Circle";

                Spline_Border.BorderBrush = Brushes.Transparent;
                Spline_Block.Foreground = Brushes.Black;
                Spline_Block.Text = "S";
                // Checking the radio button here keeps it in step with the label even when the
                // cycle was started from somewhere other than that button.
                Rad_C.IsChecked = true;
                current_mode = 2;
            }
            else if (current_mode == 2)
            {
                Line_Border.BorderBrush = Brushes.Transparent;
                Line_Block.Foreground = Brushes.Black;
                Line_Block.Text = "L";

                Arc_Border.BorderBrush = Brushes.Transparent;
                Arc_Block.Foreground = Brushes.Black;
                Arc_Block.Text = "C";

                Spline_Border.BorderBrush = Brushes.YellowGreen;
                Spline_Block.Foreground = Brushes.YellowGreen;
                Spline_Block.Text = "Spline";
                current_mode = 3;
                Rad_S.IsChecked = true;
            }
            else
            {
                Line_Border.BorderBrush = Brushes.YellowGreen;
                Line_Block.Foreground = Brushes.YellowGreen;
                Line_Block.Text = "Line";

                Arc_Border.BorderBrush = Brushes.Transparent;
                Arc_Block.Foreground = Brushes.Black;
                Arc_Block.Text = "C";

                Spline_Border.BorderBrush = Brushes.Transparent;
                Spline_Block.Foreground = Brushes.Black;
                Spline_Block.Text = "S";
                current_mode = 1;
                Rad_L.IsChecked = true;
            }
        }

        /// <summary>
        /// The three mode buttons pick a mode directly. SelectModeChange steps to the mode after
        /// current_mode, so each handler sets the mode before the one it wants and lets
        /// SelectModeChange restyle the display (0 falls into its last branch and gives Line).
        /// </summary>
        private void Rad_L_Click(object sender, RoutedEventArgs e)
        {
            current_mode = 0;
            SelectModeChange();
        }

        /// <summary>
        /// With current_mode set to 1, SelectModeChange takes its first branch and ends on mode 2
        /// (Circle).
        /// </summary>
        private void Rad_C_Click(object sender, RoutedEventArgs e)
        {
            current_mode = 1;
            SelectModeChange();
        }

        /// <summary>
        /// With current_mode set to 2, SelectModeChange takes its second branch and ends on mode 3
        /// (Spline).
        /// </summary>
        private void Rad_S_Click(object sender, RoutedEventArgs e)
        {
            current_mode = 2;
            SelectModeChange();
        }

        /* Button functions */
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Order matters here. The path is validated first, then data is saved, then the script
            // is rebuilt, and only then is the editor closed. If validation fails, nothing is
            // saved and the window stays open; if the script cannot be built, the error is shown
            // and the window stays open as well.
            int check_Result = 0;
            try
            {
                // A nonzero result from the path check leaves through the return below, before any
                // data is saved or the editor is closed.
                check_Result = Check_Weld_Path();
                if (check_Result != 0)
                {
                    return;
                }
                Check_MTP_Status(); //Print state message

                SaveDatatoFile();

                // Clearing first means UserSaveData holds only the script built from the data just
                // saved, not the script from an earlier close.
                UserSaveData.Clear();
                UserSaveData.AddRange(ScriptCommand()); //儲存user編輯的程式

                fgSave = true;
                if (TMNodeEditor != null)
                {
                    List<string[]> varlist = new List<string[]>();

                    // Toggle_AB.IsChecked is a nullable bool, so ToString gives "True" or "False",
                    // or an empty string when the toggle is indeterminate. The value is written to
                    // the project variable var_Arc_Mode.
                    string[] arcMode = new string[2] { "var_Arc_Mode", Toggle_AB.IsChecked.ToString() };
                    varlist.Add(arcMode);
                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(varlist);

                    // The editor is closed only once the data is saved, UserSaveData is rebuilt
                    // and the arc-mode variable is pushed. When TMNodeEditor is null the data is
                    // still saved, but nothing closes.
                    TMNodeEditor.Close();
                }
            }
            catch (Exception ex)
            {
                // Any exception in the steps above ends here. The editor stays open, and steps
                // that had already finished are not undone.
                MessageBox.Show("CloseClick Error: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Removes one weld point. It then patches the neighbouring points so that offsets, the
        /// prev/next links and the current-point index still agree with the shortened list.
        /// </summary>
        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            // The row whose button was clicked is the default target. The loop below replaces it
            // with the first point marked isSelected, if there is one.
            WeldPoints remove_wp = ((FrameworkElement)sender).DataContext as WeldPoints;
            if (weldpointCollection.Count != 0)
            {
                foreach (WeldPoints wp in weldpointCollection)
                {
                    if (wp.isSelected == true) //選中銲接點
                    {
                        remove_wp = wp;
                        break;
                    }
                }
                // IndexOf returns -1 if remove_wp is not in the collection. Every index computed below
                // relies on this value.
                int remove_index = weldpointCollection.IndexOf(remove_wp);

                // The following point is patched only when the removed point is not the last one
                // in the list.
                if (remove_index < weldpointCollection.Count - 1)
                {
                    WeldPoints next_wp = weldpointCollection[remove_index + 1];
                    // Function 6 marks an offset (translation) point. Removing one means the
                    // points after it take the offset of the nearest earlier offset point instead.
                    if (remove_wp.Function == 6) //是平移點
                    {
                        // This stays all zeros when no earlier offset point exists, so the points
                        // that follow go back to their raw coordinates.
                        float[] Offset_replace = new float[6];
                        for (int i = remove_index - 1; i >= 0; i--)
                        {
                            if (weldpointCollection[i].Function == 6)
                            {
                                for (int j = 0; j < 6; j++)
                                {
                                    Offset_replace[j]  = weldpointCollection[i].Offset[j];
                                }
                                break;
                            }
                        }

                        // The new offset is applied from the removed point onward and stops at the
                        // next offset point, which begins its own offset segment. For example, an
                        // earlier Offset[0] of 5 and a Coord_withoutOffset[0] of 100 give a
                        // Coord[0] of 105.
                        for (int i = remove_index + 1; i < weldpointCollection.Count; i++)
                        {
                            if (weldpointCollection[i].Function == 6) //是平移點
                                break;
                            for (int j = 0; j < 6; j++)
                            {
                                weldpointCollection[i].Coord[j] = weldpointCollection[i].Coord_withoutOffset[j] + Offset_replace[j];
                            }
                        }
                    }
                    // When the point after the removed one is itself an offset point, its base
                    // pose has to come from somewhere else.
                    if (next_wp.Function == 6) //下一個是平移點
                    {
                        // With nothing before it, the offset point goes back to its own raw pose.
                        // Clone gives it a separate array rather than sharing Coord_withoutOffset.
                        if (remove_index == 0)
                            next_wp.Coord = (float[])next_wp.Coord_withoutOffset.Clone();
                        else //前一個點資料改成下一個平移點資料
                        {
                            for (int i = 0; i < 6; i++)
                            {
                                // Otherwise it copies the pose, and then WD, WP and MP, from the
                                // point just before the removed one, so it starts where that point
                                // left off.
                                next_wp.Coord[i] = weldpointCollection[remove_index - 1].Coord[i];
                            }
                            next_wp.WD = weldpointCollection[remove_index - 1].WD;
                            next_wp.WP = weldpointCollection[remove_index - 1].WP;
                            next_wp.MP = weldpointCollection[remove_index - 1].MP;
                        }
                    }
                    // Together with the next_Index update below, this links the removed point's
                    // neighbours to each other, in the way a node is removed from a doubly linked
                    // list.
                    next_wp.prev_Index = remove_wp.prev_Index;
                }

                if (remove_index > 0)
                {
                    WeldPoints prev_wp = weldpointCollection[remove_index - 1];
                    prev_wp.next_Index = remove_wp.next_Index;
                }
                // All selection is cleared before the removal. Only the current-point step below
                // may select a point again.
                foreach (WeldPoints wp in weldpointCollection)
                {
                    wp.isSelected = false;
                }
                selectedIndex.Clear();
                // The removed point's Index label is recorded in del_Label before the point leaves
                // the collection.
                del_Label.Add(remove_wp.Index);
                weldpointCollection.Remove(remove_wp);
                // curr_Index moves back by one when the removed point was at or before it. For
                // example, with curr_Index 3, removing index 3 gives curr_Index 2 and selects
                // point 2, while removing index 1 gives curr_Index 2 and changes no selection.
                if (curr_Index > 0)
                {
                    if (remove_index <= curr_Index) //刪到前面的點
                    {
                        
                        curr_Index = curr_Index - 1;
                        
                        if (remove_index == curr_Index + 1) //刪最後一個點
                        {
                            weldpointCollection[curr_Index].isSelected = true;
                        }
                    }
                }
                else
                {
                    // When curr_Index is 0 or less it is not changed, and curr_added_index is
                    // reset to 0 instead.
                    curr_added_index = 0;
                }
                // The display is refreshed only while points remain.
                if (weldpointCollection.Count > 0)
                { DisplayWeldPointData(); }
            }
        }

        /// <summary>
        /// Serializes every settings collection to JSON with Newtonsoft. The result goes to the
        /// node's data storage when an editor is attached, and otherwise to JSON files under a path
        /// relative to the working directory.
        /// </summary>
        private void SaveDatatoFile()
        {
            string WeldPoint = JsonConvert.SerializeObject(weldpointCollection);
            string WeldDevice_replace = JsonConvert.SerializeObject(WeldDevice);
            string WeaveProgram_replace = JsonConvert.SerializeObject(WeaveProgram);
            string MLProgram_replace = JsonConvert.SerializeObject(MLProgram);
            string ModbusSetting_replace = JsonConvert.SerializeObject(ModbusSetting);
            string Variables_replace = JsonConvert.SerializeObject(Variables);
            string Variables_Modbus_replace = JsonConvert.SerializeObject(Variables_Modbus);
            string Variables_ArcA_replace = JsonConvert.SerializeObject(Variables_ArcA);
            string Variables_ArcB_replace = JsonConvert.SerializeObject(Variables_ArcB);
            string Variables_WireForward_replace = JsonConvert.SerializeObject(Variables_WireForward);
            string Variables_WireBackward_replace = JsonConvert.SerializeObject(Variables_WireBackward);
            string Variables_Gas_replace = JsonConvert.SerializeObject(Variables_Gas);
            // The twelve IO arrays are saved as one list, with no names attached. Position is the
            // only thing that identifies each group in the saved IOSettings, so this order must
            // not change.
            IO_List.Clear();
            IO_List.Add(IO_WireForward);
            IO_List.Add(IO_WireBackward);
            IO_List.Add(IO_Gas);
            IO_List.Add(IO_ArcA_On);
            IO_List.Add(IO_ArcA_End);
            IO_List.Add(IO_ArcA_Off);
            IO_List.Add(IO_ArcB_On);
            IO_List.Add(IO_ArcB_End);
            IO_List.Add(IO_ArcB_Off);
            IO_List.Add(IO_WireForward_D);
            IO_List.Add(IO_WireBackward_D);
            IO_List.Add(IO_Gas_D);
            string IOSetting_replace = JsonConvert.SerializeObject(IO_List);

            // CreateDirectory does nothing if the folder already exists. It runs whether or not
            // the files below are written.
            System.IO.Directory.CreateDirectory("../WeldNodeResources/jsonfiles");
            if (TMNodeEditor != null) //local test時為空
            {
                // With an editor attached, each JSON string is stored under a fixed key. Some keys
                // differ from the file names in the local branch, for example "WeldPoints" here
                // against WeldPoint.json there.
                TMNodeEditor.DataStorageProvider.SaveData("WeldPoints", WeldPoint);
                TMNodeEditor.DataStorageProvider.SaveData("WeldDevices", WeldDevice_replace);
                TMNodeEditor.DataStorageProvider.SaveData("WeavePrograms", WeaveProgram_replace);
                TMNodeEditor.DataStorageProvider.SaveData("MLPrograms", MLProgram_replace);
                TMNodeEditor.DataStorageProvider.SaveData("ModbusSettings", ModbusSetting_replace);
                TMNodeEditor.DataStorageProvider.SaveData("VariableList", Variables_replace);
                TMNodeEditor.DataStorageProvider.SaveData("VariableList_Modbus", Variables_Modbus_replace);
                TMNodeEditor.DataStorageProvider.SaveData("VariableList_ArcA", Variables_ArcA_replace);
                TMNodeEditor.DataStorageProvider.SaveData("VariableList_ArcB", Variables_ArcB_replace);
                TMNodeEditor.DataStorageProvider.SaveData("VariableList_WireForward", Variables_WireForward_replace);
                TMNodeEditor.DataStorageProvider.SaveData("VariableList_WireBackward", Variables_WireBackward_replace);
                TMNodeEditor.DataStorageProvider.SaveData("VariableList_Gas", Variables_Gas_replace);
                TMNodeEditor.DataStorageProvider.SaveData("IOSettings", IOSetting_replace);
            }
            else
            {
                // WriteAllText replaces each file's whole contents, so every save overwrites the
                // previous local copy.
                File.WriteAllText("../WeldNodeResources/jsonfiles/WeldPoint.json", WeldPoint);
                File.WriteAllText("../WeldNodeResources/jsonfiles/WeldDevice.json", WeldDevice_replace);
                File.WriteAllText("../WeldNodeResources/jsonfiles/WeaveProgram.json", WeaveProgram_replace);
                File.WriteAllText("../WeldNodeResources/jsonfiles/MLProgram.json", MLProgram_replace);
                File.WriteAllText("../WeldNodeResources/jsonfiles/ModbusSetting.json", ModbusSetting_replace);
                File.WriteAllText("../WeldNodeResources/jsonfiles/Variables.json", Variables_replace);
                File.WriteAllText("../WeldNodeResources/jsonfiles/Variables_Modbus.json", Variables_Modbus_replace);
                File.WriteAllText("../WeldNodeResources/jsonfiles/Variables_ArcA.json", Variables_ArcA_replace);
                File.WriteAllText("../WeldNodeResources/jsonfiles/Variables_ArcB.json", Variables_ArcB_replace);
                File.WriteAllText("../WeldNodeResources/jsonfiles/Variables_WireForward.json", Variables_WireForward_replace);
                File.WriteAllText("../WeldNodeResources/jsonfiles/Variables_WireBackward.json", Variables_WireBackward_replace);
                File.WriteAllText("../WeldNodeResources/jsonfiles/Variables_Gas.json", Variables_Gas_replace);
                File.WriteAllText("../WeldNodeResources/jsonfiles/IOSettings.json", IOSetting_replace);
            }
        }

        /// <summary>
        /// Builds a Display(...) script expression that lists the point labels one per line, with
        /// the point at index_display boxed in dashes, and then adds a QueueTag(1, 1) command.
        /// </summary>
        public List<string> WeldPointViewDisplay(int index_display)
        {
            string user_command = "Display(";
            List<string> final_result = new List<string>();

            for (int i = 0; i < weldpointCollection.Count; i++)
            {
                // Offset points (function 6) are never listed themselves. When index_display lands
                // on one, the box shows the label of the point that follows it, and i++ skips that
                // point so it is not listed a second time.
                if (weldpointCollection[i].Function == 6) //是平移點
                {
                    if (i == index_display)
                    {
                        if (user_command != "Display(")
                            user_command += " + newline + ";
                        user_command += "\" --------\" + newline + \"|    P" + weldpointCollection[i + 1].Index.ToString() + "    |\" + newline + \" --------\"";
                        i++;
                    }
                    continue;
                }
                else if (weldpointCollection[i].Function == 5) //是中心線銲接點
                    continue;
                
                // A newline joiner goes before every entry but the first, so none is left after
                // the last entry when points 5 or 6 end the list.
                if (user_command != "Display(")
                    user_command += " + newline + ";
                // For example, P1 followed by P2 with P2 on display gives: Display("     P1     "
                // + newline + " --------" + newline + "|    P2    |" + newline + " --------").
                if (i != index_display)
                {
                    user_command += "\"     P" + weldpointCollection[i].Index.ToString() + "     \"";
                }
                else
                {
                    user_command += "\" --------\" + newline + \"|    P" + weldpointCollection[i].Index.ToString() + "    |\" + newline + \" --------\"";
                }
            }
            user_command += ")";

            final_result.Add(user_command);
            final_result.Add("QueueTag(1, 1)");
            return final_result;
        }
        /// <summary>
        /// Builds a Line("CPP", …) move to the point's own pose, with x, y, z, rx, ry and rz taken
        /// from Coord. Speed (WD_MSpeed) and blending come from the point's weld device.
        /// </summary>
        public string MoveLineScript(int index)
        {
            string str = "";
            try
            {
                
                int wd = weldpointCollection[index].WD;
                
                str = "Line(\"CPP\", " + weldpointCollection[index].Coord[0].ToString() + ", " + weldpointCollection[index].Coord[1].ToString() + ", " + weldpointCollection[index].Coord[2].ToString() + ", " +
                              weldpointCollection[index].Coord[3].ToString() + ", " + weldpointCollection[index].Coord[4].ToString() + ", " + weldpointCollection[index].Coord[5].ToString() + ", " +
                              WeldDevice[wd].WD_MSpeed.ToString() + ", 100, " + WeldDevice[wd].WD_Blending.ToString() + ", false)";
            }
            catch(Exception ex)
            {
                // On any error the user is shown a message and an empty string is returned, so
                // callers get "" rather than an exception.
                MessageBox.Show("MoveLine Error: \n" + ex.Message);
            }
            return str;
        }
        /// <summary>
        /// Builds a Line move to a point shifted by the multi-layer offset MLArray. With a negative
        /// index the move is built for the next point, whose weld device it takes.
        /// </summary>
        public string MoveLineScript_Offset(int index, double[] MLArray)
        {
            string str = "";
            int index_next = index + 1;
            int wd;
            // A negative index is treated as a request for point 0. For example, -1 gives index 0,
            // index_next 1, and the weld device of point 0.
            if (index < 0)
            {
                wd = weldpointCollection[index_next].WD;
                index = index_next;
                index_next = index + 1;
            }
            else
                wd = weldpointCollection[index].WD;
            WeavePath.WeavePathAPI weaveAPI = new WeavePathAPI();
            double[] cpp_offset = new double[6];
            double[] cpp_rep = new double[6];
            double[] dir_rep = new double[6];
            try
            {
                // When the next point is an arc centre (function 2), the offset is worked out from
                // three points: this one, the centre and the point after it. Otherwise only this
                // point and the next are used, along a line.
                if (weldpointCollection[index_next].Function == 2)//圓弧中心
                {
                    double[] prev_pp = Array.ConvertAll(weldpointCollection[index].Coord, x => (double)x);
                    double[] pp = Array.ConvertAll(weldpointCollection[index_next].Coord, x => (double)x);
                    double[] next_pp = Array.ConvertAll(weldpointCollection[index_next + 1].Coord, x => (double)x);
                    (cpp_offset, cpp_rep, dir_rep) = weaveAPI.Offset_Point_Arc(prev_pp, pp, next_pp, MLArray);
                }
                else
                {
                    double[] pp = Array.ConvertAll(weldpointCollection[index].Coord, x => (double)x);
                    double[] next_pp = Array.ConvertAll(weldpointCollection[index_next].Coord, x => (double)x);
                    (cpp_offset, cpp_rep) = weaveAPI.Offset_Point_Line(pp, next_pp, MLArray);
                }
                // Only the offset pose goes into the command. The other values returned by the
                // WeavePath calls are not used here.
                str = "Line(\"CPP\", " + cpp_offset[0].ToString() + ", " + cpp_offset[1].ToString() + ", " + cpp_offset[2].ToString() + ", " +
                              cpp_offset[3].ToString() + ", " + cpp_offset[4].ToString() + ", " + cpp_offset[5].ToString() + ", " +
                              WeldDevice[wd].WD_MSpeed.ToString() + ", 100, " + WeldDevice[wd].WD_Blending.ToString() + ", false)";
            }
            catch(Exception ex)
            {
                // As in MoveLineScript, a failure shows a message and gives an empty string.
                MessageBox.Show("MoveLine_Offset Error: \n" + ex.Message);
            }
            return str;
        }
        /// <summary>
        /// Builds the weld moves that reach point index. Point 0 gets one plain CDP line to its
        /// pose. Any later point gets the zigzag weave from the previous point, with each weave
        /// pose as its own CDP line at the weld speed WD_LWSpeed.
        /// </summary>
        public List<string> WeldLineScript(int index, double[] MLArray)
        {
            List<string> cmd_list = new List<string>();

            int index_prev = index - 1;
            // WD and WP are read before the try block, so an index error here is not wrapped in
            // the InvalidOperationException below.
            int wd = weldpointCollection[index].WD;
            int wp = weldpointCollection[index].WP;
            try
            {
                // The first point has no segment leading into it, so no weave is built and MLArray
                // is ignored.
                if(index_prev < 0)
                {
                    cmd_list.Add("Line(\"CDP\", " + weldpointCollection[index].Coord[0].ToString() + ", " + weldpointCollection[index].Coord[1].ToString() + ", " + weldpointCollection[index].Coord[2].ToString() + ", " +
                              weldpointCollection[index].Coord[3].ToString() + ", " + weldpointCollection[index].Coord[4].ToString() + ", " + weldpointCollection[index].Coord[5].ToString() + ", " +
                              WeldDevice[wd].WD_LWSpeed.ToString() + ", 100, " + WeldDevice[wd].WD_Blending.ToString() + ", false)");
                    return cmd_list;
                }
                WeavePathAPI weaveAPI = new WeavePathAPI();
                List<double[]> front_pp = new List<double[]>();
                double[] pp1 = Array.ConvertAll(weldpointCollection[index_prev].Coord, x => (double)x);
                double[] pp2 = Array.ConvertAll(weldpointCollection[index].Coord, x => (double)x);
                // MultiLayer_Zigzag_Line gets the segment from the previous point to this one,
                // with the weave width and step of the point's weave program and the multi-layer
                // offset.
                front_pp.AddRange(weaveAPI.MultiLayer_Zigzag_Line(pp1, pp2, WeaveProgram[wp].WP_Width, WeaveProgram[wp].WP_Step, MLArray));
                float pp_1, pp_2, pp_3, pp_4, pp_5, pp_6;
                for (int i = 0; i < front_pp.Count; i++)
                {
                    // Each coordinate is rounded to two decimals before conversion to float, so
                    // the script carries values such as 123.46 rather than long fractions.
                    pp_1 = (float)Math.Round(front_pp[i][0], 2);
                    pp_2 = (float)Math.Round(front_pp[i][1], 2);
                    pp_3 = (float)Math.Round(front_pp[i][2], 2);
                    pp_4 = (float)Math.Round(front_pp[i][3], 2);
                    pp_5 = (float)Math.Round(front_pp[i][4], 2);
                    pp_6 = (float)Math.Round(front_pp[i][5], 2);
                    cmd_list.Add("Line(\"CDP\", " + pp_1.ToString() + ", " + pp_2.ToString() + ", " + pp_3.ToString() + ", " +
                              pp_4.ToString() + ", " + pp_5.ToString() + ", " + pp_6.ToString() + ", " +
                              WeldDevice[wd].WD_LWSpeed.ToString() + ", 100, " + WeldDevice[wd].WD_Blending.ToString() + ", false)");
                    // A positive dwell time adds a QueueTag and a WaitFor after every weave pose.
                    // WP_WTime is multiplied by 1000, so 0.2 gives WaitFor(200).
                    if(WeaveProgram[wp].WP_WTime > 0)
                    {
                        cmd_list.Add("QueueTag(1,1)");
                        cmd_list.Add("WaitFor(" + (WeaveProgram[wp].WP_WTime * 1000).ToString() + ")");
                    }
                }
            }
            catch(Exception ex)
            {
                // Errors are rethrown with the original exception kept as the inner exception. The
                // caller never gets a partial list.
                throw new InvalidOperationException("WeldLine Error: \n" + ex.Message, ex);
            }
            return cmd_list;
        }

        /// <summary>
        /// Builds the arc-start sequence for the point at index: a QueueTag, the output states from
        /// the arc-on IO table, the start voltage and current and the Modbus presets, and then an
        /// optional start dwell.
        /// </summary>
        public List<string> WeldStartIO(int index)
        {
            List<string> cmd_list = new List<string>();
            try
            {
                cmd_list.Add("QueueTag(1,1)");
                // Only an explicit false selects arc A. A checked or indeterminate (null) toggle
                // takes the arc B branch.
                if (Toggle_AB.IsChecked == false)
                {
                    int wd = weldpointCollection[index].WD;
                    // Entries 0–15 are control-box digital outputs. True writes 1 and null writes
                    // 0, while false writes nothing, so that output is left as it is.
                    for (int i = 0; i < 16; i++)
                    {
                        if (IO_ArcA_On[i].IO_Value == true) //HIGH
                        {
                            cmd_list.Add("IO[\"ControlBox\"].DO[" + i.ToString() + "] = 1");
                        }
                        else if (IO_ArcA_On[i].IO_Value == null)
                        {
                            cmd_list.Add("IO[\"ControlBox\"].DO[" + i.ToString() + "] = 0");
                        }
                    }
                    //tool --------------------------
                    if (IO_ArcA_On[16].IO_Value == true) //HIGH
                    {
                        cmd_list.Add("modbus_write(\"localhost\",1,\"DO\", 7206, 1)");
                    }
                    else if (IO_ArcA_On[16].IO_Value == null)
                    {
                        cmd_list.Add("modbus_write(\"localhost\",1,\"DO\", 7206, 0)");
                    }
                    //Variable
                    if (!string.IsNullOrEmpty(Variables_Modbus[0].Var_Data) && Variables_Modbus[0].Var_Data != "N/A")
                    {
                        cmd_list.Add("var_Weld_VoltageOutput1 = " + WeldDevice[wd].WD_SVoltage.ToString());
                        cmd_list.Add("var_Weld_CurrentOutput1 = " + WeldDevice[wd].WD_SCurrent.ToString());
                        // Each of the five arc variables holds, as Var_Name, an index into
                        // ModbusSetting, or "-1" when it is unused. Index n writes
                        // preset_UserDefine(n+1).
                        if (Variables_ArcA[0].Var_Name != "-1")
                        {
                            int index_add = Convert.ToInt16(Variables_ArcA[0].Var_Name);
                            // The written value is round(value × Modbus_ScaleMul +
                            // Modbus_ScaleAdd) cast to ushort. For example, a start voltage of 20
                            // with ScaleMul 10 and ScaleAdd 0 writes 200.
                            cmd_list.Add("modbus_write(\"" + Variables_Modbus[0].Var_Data + "\",\"preset_UserDefine" + (index_add + 1).ToString() + "\", " + 
                                ((ushort)Math.Round((WeldDevice[wd].WD_SVoltage * ModbusSetting[index_add].Modbus_ScaleMul + ModbusSetting[index_add].Modbus_ScaleAdd))).ToString() + ")");
                        }
                        if (Variables_ArcA[1].Var_Name != "-1")
                        {
                            int index_add = Convert.ToInt16(Variables_ArcA[1].Var_Name);
                            cmd_list.Add("modbus_write(\"" + Variables_Modbus[0].Var_Data + "\",\"preset_UserDefine" + (index_add + 1).ToString() + "\", " + 
                                ((ushort)Math.Round((WeldDevice[wd].WD_SCurrent * ModbusSetting[index_add].Modbus_ScaleMul + ModbusSetting[index_add].Modbus_ScaleAdd))).ToString() + ")");
                        }
                        if (Variables_ArcA[2].Var_Name != "-1")
                        {
                            int index_add = Convert.ToInt16(Variables_ArcA[2].Var_Name);
                            // Slots 0 and 1 take the weld device's start voltage and current.
                            // Slots 2 to 4 parse their own Var_Data as a double instead.
                            cmd_list.Add("modbus_write(\"" + Variables_Modbus[0].Var_Data + "\",\"preset_UserDefine" + (index_add + 1).ToString() + "\", " + 
                                ((ushort)Math.Round((Convert.ToDouble(Variables_ArcA[2].Var_Data) * ModbusSetting[index_add].Modbus_ScaleMul + ModbusSetting[index_add].Modbus_ScaleAdd))).ToString() + ")");
                        }
                        if (Variables_ArcA[3].Var_Name != "-1")
                        {
                            int index_add = Convert.ToInt16(Variables_ArcA[3].Var_Name);
                            cmd_list.Add("modbus_write(\"" + Variables_Modbus[0].Var_Data + "\",\"preset_UserDefine" + (index_add + 1).ToString() + "\", " + 
                                ((ushort)Math.Round((Convert.ToDouble(Variables_ArcA[3].Var_Data) * ModbusSetting[index_add].Modbus_ScaleMul + ModbusSetting[index_add].Modbus_ScaleAdd))).ToString() + ")");
                        }
                        if (Variables_ArcA[4].Var_Name != "-1")
                        {
                            int index_add = Convert.ToInt16(Variables_ArcA[4].Var_Name);
                            cmd_list.Add("modbus_write(\"" + Variables_Modbus[0].Var_Data + "\",\"preset_UserDefine" + (index_add + 1).ToString() + "\", " + 
                                ((ushort)Math.Round((Convert.ToDouble(Variables_ArcA[4].Var_Data) * ModbusSetting[index_add].Modbus_ScaleMul + ModbusSetting[index_add].Modbus_ScaleAdd))).ToString() + ")");
                        }
                    }
                    // A positive start time adds a dwell, given in milliseconds after multiplying
                    // by 1000, before the weld moves that follow.
                    if (WeldDevice[wd].WD_STime > 0d)
                    {
                        cmd_list.Add("WaitFor(" + (WeldDevice[wd].WD_STime * 1000).ToString() + ")");
                    }
                }
                else  //arc B
                {
                    // The arc B branch mirrors arc A step for step but reads IO_ArcB_On and
                    // Variables_ArcB. A change to one branch usually needs the same change in the
                    // other.
                    int wd = weldpointCollection[index].WD;
                    for (int i = 0; i < 16; i++)
                    {
                        if (IO_ArcB_On[i].IO_Value == true) //HIGH
                        {
                            cmd_list.Add("IO[\"ControlBox\"].DO[" + i.ToString() + "] = 1");
                        }
                        else if (IO_ArcB_On[i].IO_Value == null)
                        {
                            cmd_list.Add("IO[\"ControlBox\"].DO[" + i.ToString() + "] = 0");
                        }
                    }
                    //tool --------------------------
                    if (IO_ArcB_On[16].IO_Value == true) //HIGH
                    {
                        cmd_list.Add("modbus_write(\"localhost\",1,\"DO\", 7206, 1)");
                    }
                    else if (IO_ArcB_On[16].IO_Value == null)
                    {
                        cmd_list.Add("modbus_write(\"localhost\",1,\"DO\", 7206, 0)");
                    }
                    //Variable
                    if (!string.IsNullOrEmpty(Variables_Modbus[0].Var_Data) && Variables_Modbus[0].Var_Data != "N/A")
                    {
                        cmd_list.Add("var_Weld_VoltageOutput1 = " + WeldDevice[wd].WD_SVoltage.ToString());
                        cmd_list.Add("var_Weld_CurrentOutput1 = " + WeldDevice[wd].WD_SCurrent.ToString());
                        if (Variables_ArcB[0].Var_Name != "-1")
                        {
                            int index_add = Convert.ToInt16(Variables_ArcB[0].Var_Name);
                            cmd_list.Add("modbus_write(\"" + Variables_Modbus[0].Var_Data + "\",\"preset_UserDefine" + (index_add + 1).ToString() + "\", " +
                                ((ushort)Math.Round((WeldDevice[wd].WD_SVoltage * ModbusSetting[index_add].Modbus_ScaleMul + ModbusSetting[index_add].Modbus_ScaleAdd))).ToString() + ")");
                        }
                        if (Variables_ArcB[1].Var_Name != "-1")
                        {
                            int index_add = Convert.ToInt16(Variables_ArcB[1].Var_Name);
                            cmd_list.Add("modbus_write(\"" + Variables_Modbus[0].Var_Data + "\",\"preset_UserDefine" + (index_add + 1).ToString() + "\", " +
                                ((ushort)Math.Round((WeldDevice[wd].WD_SCurrent * ModbusSetting[index_add].Modbus_ScaleMul + ModbusSetting[index_add].Modbus_ScaleAdd))).ToString() + ")");
                        }
                        if (Variables_ArcB[2].Var_Name != "-1")
                        {
                            int index_add = Convert.ToInt16(Variables_ArcB[2].Var_Name);
                            cmd_list.Add("modbus_write(\"" + Variables_Modbus[0].Var_Data + "\",\"preset_UserDefine" + (index_add + 1).ToString() + "\", " +
                                ((ushort)Math.Round((Convert.ToDouble(Variables_ArcB[2].Var_Data) * ModbusSetting[index_add].Modbus_ScaleMul + ModbusSetting[index_add].Modbus_ScaleAdd))).ToString() + ")");
                        }
                        if (Variables_ArcB[3].Var_Name != "-1")
                        {
                            int index_add = Convert.ToInt16(Variables_ArcB[3].Var_Name);
                            cmd_list.Add("modbus_write(\"" + Variables_Modbus[0].Var_Data + "\",\"preset_UserDefine" + (index_add + 1).ToString() + "\", " +
                                ((ushort)Math.Round((Convert.ToDouble(Variables_ArcB[3].Var_Data) * ModbusSetting[index_add].Modbus_ScaleMul + ModbusSetting[index_add].Modbus_ScaleAdd))).ToString() + ")");
                        }
                        if (Variables_ArcB[4].Var_Name != "-1")
                        {
                            int index_add = Convert.ToInt16(Variables_ArcB[4].Var_Name);
                            cmd_list.Add("modbus_write(\"" + Variables_Modbus[0].Var_Data + "\",\"preset_UserDefine" + (index_add + 1).ToString() + "\", " +
                                ((ushort)Math.Round((Convert.ToDouble(Variables_ArcB[4].Var_Data) * ModbusSetting[index_add].Modbus_ScaleMul + ModbusSetting[index_add].Modbus_ScaleAdd))).ToString() + ")");
                        }
                    }
                    if (WeldDevice[wd].WD_STime > 0d)
                    {
                        cmd_list.Add("WaitFor(" + (WeldDevice[wd].WD_STime * 1000).ToString() + ")");
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Any error is passed on, so no partial arc-on sequence is returned.
                throw new InvalidOperationException("WeldStart Error: \n" + ex.Message, ex);
            }
            // The list always starts with QueueTag(1,1), even when no output, variable or dwell
            // command follows.
            return cmd_list;
        }
    }
}
