/*
 * Backs part of the weld node's editor screen: it test-fires the weld device, jogs the robot to a
 * selected weld point, sets free-drive axes, checks the weld path, handles keypad and text-box
 * entry, and saves or loads the weld-device and weave tables. A test fire sets controller outputs,
 * evaluates two output formulas into project variables, then writes up to five values over Modbus
 * TCP. Move-to-point shares cts_mtp, mtp_change and curr_Index between the toggle handlers,
 * MoveToWeldPoint and Check_MTP_Status. The cancellation token and the mtp_change flag decide
 * which handler ends a move and unchecks the toggle. The save and load pairs use one layout: 30
 * brace-wrapped, comma-joined value lists plus one quoted title list, stored in robot global
 * variables or project variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using TMcraft;
using WeavePath;
using Newtonsoft.Json;
using HslCommunication.ModBus;
using KeyPad;

namespace WeldNode
{
    public partial class UserControl1 : UserControl, ITMcraftNodeEntry
    {
        #region Test Weld Device!
        /// <summary>
        /// Test-fire handler: sets the off-state controller outputs, computes and publishes the
        /// voltage and current outputs, then opens a new Modbus TCP connection and writes the
        /// values of Variables_ArcB slots 10 to 14 to the registers or coils their Modbus settings
        /// point to. Each step runs only after the one before it succeeds; any exception stops the
        /// rest and is shown in a message box.
        /// </summary>
        private void TestArcB_MouseUp(object sender, EventArgs e) //試焊按鈕控制
        {
            // bTestModbus is cleared and the method waits 80 ms before opening its own connection
            // below.
            bTestModbus = false;
            Thread.Sleep(80);

            ModbusTcpNet modbusTcp = null;
            try
            {
                /*  Set OFF IO  */
                if (TMNodeEditor != null)
                {
                    // IO_Value has three states, and entry i drives controller digital output i.
                    // True writes true, null writes false, and false leaves that output as it is.
                    for (int i = 0; i < IO_ArcB_Off.Count; i++)
                    {
                        if (IO_ArcB_Off[i].IO_Value == true)
                            TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.IO_TYPE_CONTROLLER, 0, i, true);
                        else if (IO_ArcB_Off[i].IO_Value == null)
                            TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.IO_TYPE_CONTROLLER, 0, i, false);
                    }


                    // Variables[46] holds a formula text with the token var_Weld_VoltageTarget1 in
                    // it. The token is replaced by the current target and the text is evaluated by
                    // DataTable.Compute. For example, a formula "var_Weld_VoltageTarget1*2+1" with
                    // a target of 20 becomes "20*2+1" and gives 41. Variables[47] does the same
                    // for the current.
                    string voltage_compute = Variables[46].Var_Data.Replace("var_Weld_VoltageTarget1", fWeld_VoltageTarget1.ToString());
                    var voltage_result = new DataTable().Compute(voltage_compute, null);
                    // The computed object is turned back into text and parsed, so the result must
                    // be numeric; a non-numeric result or an invalid formula throws into the
                    // catch.
                    fWeld_VoltageOutput1 = float.Parse(voltage_result.ToString());
                    string current_compute = Variables[47].Var_Data.Replace("var_Weld_CurrentTarget1", fWeld_CurrentTarget1.ToString());
                    var current_result = new DataTable().Compute(current_compute, null);
                    fWeld_CurrentOutput1 = float.Parse(current_result.ToString());

                    // Both computed outputs go to the project variables in one call, as name/value
                    // pairs.
                    List<string[]> arg_list = new List<string[]>();
                    string[] arg1 = new string[] { "var_Weld_VoltageOutput1", fWeld_VoltageOutput1.ToString() };
                    string[] arg2 = new string[] { "var_Weld_CurrentOutput1", fWeld_CurrentOutput1.ToString() };
                    arg_list.Add(arg1);
                    arg_list.Add(arg2);
                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(arg_list);
                }

                // 502 is the standard Modbus TCP port and 1 is the station number. The device
                // address comes from the TB_Modbus text box, and every press opens a fresh
                // connection.
                modbusTcp = new ModbusTcpNet(TB_Modbus.Text, 502, 1);
                // Only a successful ConnectServer leads to the writes; a failed one shows "Connect
                // Error!" instead.
                bool connflag = modbusTcp.ConnectServer().IsSuccess;
                Thread.Sleep(30);

                if (connflag)
                {
                    // Var_Name holds either "-1", which skips the slot, or an index into
                    // ModbusSetting that gives the address, type and scaling for this slot's
                    // Var_Data value.
                    if (Variables_ArcB[10].Var_Name != "-1")
                    {
                        // Convert.ToInt16 throws on text that is not an integer or lies outside
                        // -32768..32767. Either failure lands in the catch, which skips the
                        // remaining writes and closes the connection.
                        int temp = Convert.ToInt16(Variables_ArcB[10].Var_Name);
                        // Type 0 writes a 16-bit register from value * Modbus_ScaleMul +
                        // Modbus_ScaleAdd, rounded. For example, Var_Data 12.5 with multiplier 10
                        // and offset 0 writes 125.
                        if (ModbusSetting[temp].Modbus_Type == 0)
                        {
                            modbusTcp.Write(ModbusSetting[temp].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_ArcB[10].Var_Data) * ModbusSetting[temp].Modbus_ScaleMul + ModbusSetting[temp].Modbus_ScaleAdd));
                        }
                        else if (ModbusSetting[temp].Modbus_Type == 1)
                        {
                            // Type 1 writes a coil. The value is rounded and any non-zero result
                            // means true. Math.Round rounds halves to even by default, so 0.4 and
                            // 0.5 both give false, while 1.5 gives true.
                            modbusTcp.Write(ModbusSetting[temp].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcB[10].Var_Data))));
                        }
                    }
                    // Slots 11 to 14 repeat slot 10's steps in order, each with its own entry in
                    // ModbusSetting.
                    if (Variables_ArcB[11].Var_Name != "-1")
                    {
                        int temp = Convert.ToInt16(Variables_ArcB[11].Var_Name);
                        if (ModbusSetting[temp].Modbus_Type == 0)
                        {
                            modbusTcp.Write(ModbusSetting[temp].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_ArcB[11].Var_Data) * ModbusSetting[temp].Modbus_ScaleMul + ModbusSetting[temp].Modbus_ScaleAdd));
                        }
                        else if (ModbusSetting[temp].Modbus_Type == 1)
                        {
                            modbusTcp.Write(ModbusSetting[temp].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcB[11].Var_Data))));
                        }
                    }
                    if (Variables_ArcB[12].Var_Name != "-1")
                    {
                        int temp = Convert.ToInt16(Variables_ArcB[12].Var_Name);
                        if (ModbusSetting[temp].Modbus_Type == 0)
                        {
                            modbusTcp.Write(ModbusSetting[temp].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_ArcB[12].Var_Data) * ModbusSetting[temp].Modbus_ScaleMul + ModbusSetting[temp].Modbus_ScaleAdd));
                        }
                        else if (ModbusSetting[temp].Modbus_Type == 1)
                        {
                            modbusTcp.Write(ModbusSetting[temp].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcB[12].Var_Data))));
                        }
                    }
                    if (Variables_ArcB[13].Var_Name != "-1")
                    {
                        int temp = Convert.ToInt16(Variables_ArcB[13].Var_Name);
                        if (ModbusSetting[temp].Modbus_Type == 0)
                        {
                            modbusTcp.Write(ModbusSetting[temp].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_ArcB[13].Var_Data) * ModbusSetting[temp].Modbus_ScaleMul + ModbusSetting[temp].Modbus_ScaleAdd));
                        }
                        else if (ModbusSetting[temp].Modbus_Type == 1)
                        {
                            modbusTcp.Write(ModbusSetting[temp].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcB[13].Var_Data))));
                        }
                    }
                    if (Variables_ArcB[14].Var_Name != "-1")
                    {
                        int temp = Convert.ToInt16(Variables_ArcB[14].Var_Name);
                        if (ModbusSetting[temp].Modbus_Type == 0)
                        {
                            modbusTcp.Write(ModbusSetting[temp].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_ArcB[14].Var_Data) * ModbusSetting[temp].Modbus_ScaleMul + ModbusSetting[temp].Modbus_ScaleAdd));
                        }
                        else if (ModbusSetting[temp].Modbus_Type == 1)
                        {
                            modbusTcp.Write(ModbusSetting[temp].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcB[14].Var_Data))));
                        }
                    }
                    // The connection is closed here on the success path. An exception in any write
                    // skips this line, and the catch closes it instead.
                    modbusTcp.ConnectClose();

                }
                else
                {
                    // No Modbus write happens here, but the controller outputs and project
                    // variables set above keep their new values.
                    MessageBox.Show("Connect Error!");
                }

            }
            catch (Exception ex)
            {
                // modbusTcp is still null when the failure happens before the connection object is
                // created, for example in the formula evaluation. The null-conditional call covers
                // that case.
                modbusTcp?.ConnectClose();
                MessageBox.Show("Test ArcB Error: \n" + ex.Message);
            }


        }
        #endregion

        #region Move to point True/False
        /// <summary>
        /// Starts move-to-point mode for the selected point. It locks the controls that
        /// MoveToPoint_Unchecked re-enables, covers the editing panels with blockMovetoPoint and
        /// shows the Reverse toggle, heading forward. With no selected point the toggle springs
        /// back at once.
        /// </summary>
        private async void MoveToPoint_Click(object sender, RoutedEventArgs e)
        {
            // curr_Index must point into weldpointCollection; -1 or a stale index after a removal
            // counts as no selection.
            if (curr_Index < 0 || curr_Index >= weldpointCollection.Count)
            {
                // The click has already checked the toggle, so setting it false here springs it
                // back.
                MoveToPoint.IsChecked = false;
                return;
            }

            txtMoveToPoint.Text = "Moving to";
            imgMoveToPoint.Visibility = Visibility.Visible;
            txtMoveToPoint2.Visibility = Visibility.Visible;

            Toggle_Reverse.IsChecked = false;
            Toggle_Reverse.Visibility = Visibility.Visible;
            lineReverse.Visibility = Visibility.Visible;

            blockMovetoPoint.Visibility = Visibility.Visible;

            OverwriteWithPose.IsEnabled = false;
            Add_Button.IsEnabled = false;
            CB_Functon.IsEnabled = false;
            CB_WD.IsEnabled = false;
            CB_WP.IsEnabled = false;
            CB_MP.IsEnabled = false;
            Tab_WD.IsEnabled = false;
            Tab_WP.IsEnabled = false;
            Tab_MP.IsEnabled = false;
            Tab_Settings.IsEnabled = false;

            await MoveToWeldPoint(weldpointCollection[curr_Index]);
        }

        /// <summary>
        /// Turns a running move round. The handler runs before the toggle flips, so Reverse still
        /// unchecked means the move now heads back along the path to the point before the
        /// selected one (the first point has none and keeps its own), and Reverse checked means it
        /// heads for the selected point again.
        /// </summary>
        private async void Toggle_Reverse_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Reverse only acts while a move is running and a valid point is selected.
            if (MoveToPoint.IsChecked != true || curr_Index < 0 || curr_Index >= weldpointCollection.Count)
            {
                return;
            }
            // Example: with curr_Index 3, an unchecked Reverse targets point 2 and a checked one
            // targets 3. With curr_Index 0, Math.Max keeps the target at 0.
            int target = Toggle_Reverse.IsChecked == true ? curr_Index : Math.Max(curr_Index - 1, 0);
            // The jog toward the old target is stopped before the new one starts.
            if (TMNodeEditor != null) TMNodeEditor.RobotJogProvider.StopJog();
            // Stops the wait on the old target; WaitForPose then sets mtp_change, so that wait
            // leaves the toggle alone.
            cts_mtp.Cancel();
            await MoveToWeldPoint(weldpointCollection[target]);
        }

        /// <summary>
        /// Jogs the arm toward the point's pose (Coord, the pose the script moves to) and waits in
        /// WaitForPose until it is there. Arrival, and the timeout, end move-to-point by
        /// unchecking MoveToPoint. A wait stopped through cts_mtp (MoveToPoint_Unchecked, or
        /// Reverse turning the move round) comes back with mtp_change set and changes nothing.
        /// </summary>
        private async Task MoveToWeldPoint(WeldPoints point)
        {
            // The label shows the Index property of the target point, so after Reverse it names
            // the point the arm is now heading for.
            txtMoveToPoint2.Text = "W" + point.Index.ToString();
            // Each move gets its own token source. Reverse cancels the previous one before this
            // line replaces it, so the old wait ends before the new one starts.
            cts_mtp = new CancellationTokenSource();
            try
            {
                // If the jog call throws, the error is shown but the wait below still runs.
                if (TMNodeEditor != null) TMNodeEditor.RobotJogProvider.JogToPoint(point.Coord);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Move to Point Error: \n" + ex.Message);
            }
            // Control returns to the UI here until WaitForPose finishes, either because the pose
            // is reached, the wait times out, or the token is cancelled.
            await WaitForPose(point.Coord, cts_mtp.Token);
            if (!mtp_change)
            {
                MoveToPoint.IsChecked = false;
            }
        }

        /// <summary>
        /// Overwrites the selected point with the robot's current pose at once, for example after
        /// moving to it and adjusting the arm.
        /// </summary>
        private void OverwriteWithPose_Click(object sender, RoutedEventArgs e)
        {
            OverwriteWithCurrentPose();
        }

        /// <summary>
        /// Ends move-to-point mode. It undoes everything MoveToPoint_Click set up: it stops the
        /// jog, restores the label and hides the Reverse toggle and blocking panel. It then cancels
        /// the pending wait and re-enables the controls the click disabled.
        /// </summary>
        private void MoveToPoint_Unchecked(object sender, RoutedEventArgs e)
        {
            // The jog is stopped before the token is cancelled, so the arm halts even while the
            // wait is still winding down.
            if (TMNodeEditor != null) TMNodeEditor.RobotJogProvider.StopJog();

            txtMoveToPoint.Text = "Move to Point";
            imgMoveToPoint.Visibility = Visibility.Collapsed;
            txtMoveToPoint2.Visibility = Visibility.Collapsed;

            Toggle_Reverse.Visibility = Visibility.Hidden;
            lineReverse.Visibility = Visibility.Hidden;

            blockMovetoPoint.Visibility = Visibility.Hidden;

            // Cancelling here makes the pending WaitForPose return. WaitForPose sets mtp_change,
            // so MoveToWeldPoint does not uncheck the toggle a second time.
            cts_mtp.Cancel();

            // These are the same ten controls MoveToPoint_Click disables, so the two lists must be
            // kept in step.
            OverwriteWithPose.IsEnabled = true;
            Add_Button.IsEnabled = true;
            CB_Functon.IsEnabled = true;
            CB_WD.IsEnabled = true;
            CB_WP.IsEnabled = true;
            CB_MP.IsEnabled = true;
            Tab_WD.IsEnabled = true;
            Tab_WP.IsEnabled = true;
            Tab_MP.IsEnabled = true;
            Tab_Settings.IsEnabled = true;
        }
        #endregion

        #region Free Bot
        /// <summary>
        /// The two free-drive toggles let the arm be moved by hand by translation only (XYZ) or by
        /// rotation only (RXYZ). They share the robot's one free-drive setting, so checking one
        /// unchecks the other; unchecking gives back all six axes, as UserControl_Unloaded does.
        /// </summary>
        private void Toggle_FB_XYZ_Checked(object sender, RoutedEventArgs e)
        {
            // Unchecking the other toggle fires its Unchecked handler first, which frees all six
            // axes. The next line then narrows the setting, so the final state is XYZ only.
            Toggle_FB_RXYZ.IsChecked = false;
            SetFreeBotAxes(true, false);
        }

        private void Toggle_FB_XYZ_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking this toggle while the other stays unchecked returns the arm to full
            // six-axis free drive.
            SetFreeBotAxes(true, true);
        }

        private void Toggle_FB_RXYZ_Checked(object sender, RoutedEventArgs e)
        {
            // Same order as the XYZ handler: the XYZ Unchecked handler frees all axes, and then
            // rotation-only is applied.
            Toggle_FB_XYZ.IsChecked = false;
            SetFreeBotAxes(false, true);
        }

        private void Toggle_FB_RXYZ_Unchecked(object sender, RoutedEventArgs e)
        {
            SetFreeBotAxes(true, true);
        }

        /// <summary>
        /// Frees X, Y, Z when translation is true and RX, RY, RZ when rotation is true, in the
        /// base frame.
        /// </summary>
        private void SetFreeBotAxes(bool translation, bool rotation)
        {
            // Without a node editor nothing is sent and the toggles only change on screen.
            if (TMNodeEditor != null)
            {
                try
                {
                    FreeBotInfo freeBotInfo = new FreeBotInfo();
                    // Freed axes are measured in the base frame, not the tool frame.
                    freeBotInfo.isBaseMode = true;
                    freeBotInfo.isFreeX = translation;
                    freeBotInfo.isFreeY = translation;
                    freeBotInfo.isFreeZ = translation;
                    freeBotInfo.isFreeRX = rotation;
                    freeBotInfo.isFreeRY = rotation;
                    freeBotInfo.isFreeRZ = rotation;
                    TMNodeEditor.RobotStatusProvider.SetFreeBot(freeBotInfo);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("FreeBot Error: \n" + ex.Message);
                }
            }
        }
        #endregion

        #region Weld Path List Check
        /// <summary>
        /// Checks the weld path's function sequence before generation. It returns 1 and plays the
        /// matching error storyboard at the first broken rule, or returns 0 when all rules hold.
        /// The rules are: neither the first nor the last point may have a function from 1 to 4; a 2
        /// must be directly followed by a 3; a 3 must directly follow a 2; a run of 4s must be at
        /// least two points long; and the Transition points must be even in number. An empty list
        /// returns 0.
        /// </summary>
        private int Check_Weld_Path()
        {
            int move_count = 0;
            for (int i = 0; i < weldpointCollection.Count; i++)
            {
                // This first-point check runs on every pass, but it can only fail on the first. It
                // also guarantees that when a point with function 3 or 4 is reached, i is at least
                // 1, so the i - 1 reads below stay in range.
                if (weldpointCollection[0].Function > 0 && weldpointCollection[0].Function < 5)
                {
                    Storyboard sb = FindResource("MoveGenerationError") as Storyboard;
                    sb.Begin();
                    return 1;
                }
                // The last point may not have a function from 1 to 4. So, for example, a path
                // ending on 3 fails here with MoveGenerationError.
                if (i == weldpointCollection.Count - 1)
                {
                    if (weldpointCollection[i].Function > 0 && weldpointCollection[i].Function < 5)
                    {
                        Storyboard sb = FindResource("MoveGenerationError") as Storyboard;
                        sb.Begin();
                        return 1;
                    }
                }
                // Example: functions 0,2,3,0 pass. Functions 0,2,0,3,0 fail at the 2 with
                // ArcGenerationError, because the next point is 0.
                if (weldpointCollection[i].Function == 2)
                {
                    if (i >= weldpointCollection.Count - 1)
                    {
                        Storyboard sb = FindResource("ArcGenerationError") as Storyboard;
                        sb.Begin();
                        return 1;
                    }
                    if (weldpointCollection[i + 1].Function != 3)
                    {
                        Storyboard sb = FindResource("ArcGenerationError") as Storyboard;
                        sb.Begin();
                        return 1;
                    }
                }
                // A 3 that does not directly follow a 2 is rejected even if some earlier 2 had a 3
                // after it.
                if (weldpointCollection[i].Function == 3)
                {
                    if (weldpointCollection[i - 1].Function != 2)
                    {
                        Storyboard sb = FindResource("ArcGenerationError") as Storyboard;
                        sb.Begin();
                        return 1;
                    }
                }
                // Only the first 4 of a run is checked, and it needs another 4 after it. So
                // 0,4,4,4,0 passes, while 0,4,0 fails with SplineGenerationError.
                if (weldpointCollection[i].Function == 4)
                {
                    if (weldpointCollection[i - 1].Function != 4)
                    {
                        if (i >= weldpointCollection.Count - 1)
                        {
                            Storyboard sb = FindResource("SplineGenerationError") as Storyboard;
                            sb.Begin();
                            return 1;
                        }
                        if (weldpointCollection[i + 1].Function != 4)
                        {
                            Storyboard sb = FindResource("SplineGenerationError") as Storyboard;
                            sb.Begin();
                            return 1;
                        }
                    }
                }
                // Points with the ToolBox.Transition function are counted across the whole path.
                if (weldpointCollection[i].Function == ToolBox.Transition)
                {
                    move_count++;
                }
                // The count is tested only on the last pass, after that point has been counted. An
                // odd total, such as three transitions, gives MidPointGenerationError.
                if (i + 1 == weldpointCollection.Count && move_count % 2 == 1)
                {
                    Storyboard sb = FindResource("MidPointGenerationError") as Storyboard;
                    sb.Begin();
                    return 1;
                }

            }
            return 0;
        }
        #endregion

        #region Check MTP Status
        /// <summary>
        /// Cancels a running move-to-point from outside the toggle. The jog is stopped first, then
        /// the toggle is unchecked, which runs MoveToPoint_Unchecked. After that, the combo boxes
        /// and the WeldPath list are made clickable and focusable again.
        /// </summary>
        private void Check_MTP_Status()
        {
            if (MoveToPoint.IsChecked == true)
            {
                if (TMNodeEditor != null) TMNodeEditor.RobotJogProvider.StopJog();
                // mtp_change is set before the uncheck, so the MoveToWeldPoint call still awaiting
                // its wait sees it and leaves the toggle alone.
                mtp_change = true;
                MoveToPoint.IsChecked = false;
                CB_Functon.IsHitTestVisible = true;
                CB_Functon.Focusable = true;
                CB_WD.IsHitTestVisible = true;
                CB_WD.Focusable = true;
                CB_WP.IsHitTestVisible = true;
                CB_WP.Focusable = true;
                CB_MP.IsHitTestVisible = true;
                CB_MP.Focusable = true;
                WeldPath.IsEnabled = true;
            }
        }
        #endregion

        #region Tab Selection Changed
        /// <summary>
        /// SelectionChanged is a routed event that also bubbles up from combo boxes and data grids
        /// inside the tabs. Comparing against regTabSelected limits the reset to real tab switches.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tabControl1.SelectedIndex != regTabSelected)
            {
                regTabSelected = tabControl1.SelectedIndex;
                // The reset runs only once all four tables exist.
                if (WeldDevice != null && WeaveProgram != null && MLDisplay != null && ModbusSetting != null)
                {
                    // Data_Initial(-1) is called, and then every row of the four tables leaves
                    // edit mode, so a half-edited row does not carry over to the next tab.
                    Data_Initial(-1);
                    for (int i = 0; i < WeldDevice.Count; i++)
                    {
                        WeldDevice[i].WD_Edit = false;
                    }
                    for (int i = 0; i < WeaveProgram.Count; i++)
                    {
                        WeaveProgram[i].WP_Edit = false;
                    }
                    for (int i = 0; i < MLDisplay.Count; i++)
                    {
                        MLDisplay[i].ML_Edit = false;
                    }
                    for (int i = 0; i < ModbusSetting.Count; i++)
                    {
                        ModbusSetting[i].Modbus_Edit = false;
                    }
                    // regMLList is the 1-based number of the ML list last clicked, and 0 means
                    // none. It is passed to Data_Initial 0-based.
                    if (regMLList != 0)
                    {
                        Data_Initial(regMLList - 1);
                    }
                    // Pending grid edits are cancelled before the refresh, so the grids show the
                    // table values rather than uncommitted cell text.
                    Welding_Device_DataGrid.CancelEdit();
                    Weave_Path_DataGrid.CancelEdit();
                    ML_Content_DataGrid.CancelEdit();
                    Modbus_DataGrid.CancelEdit();
                    Welding_Device_DataGrid.Items.Refresh();
                    Weave_Path_DataGrid.Items.Refresh();
                    ML_Content_DataGrid.Items.Refresh();
                    Modbus_DataGrid.Items.Refresh();                  
                    
                }
            }
        }
        #endregion

        #region Display MLProgram
        /// <summary>
        /// Fills MLDisplay with the first 30 program rows of ML list number index. index is used as
        /// a 1-based position in MLProgram, so ML_Num 1 must sit at position 0, and each Program
        /// must hold at least 30 rows.
        /// </summary>
        private void Display_MLProgram(int index)
        {
            MLLists tempvalue = MLProgram.Where(x => x.ML_Num == index).FirstOrDefault();
            // MLDisplay is emptied first, so rows from the previous list are not kept.
            MLDisplay.Clear();
            for (int i = 0; i < 30; i++)
            {
                MLDisplay.Add(MLProgram[index-1].Program[i]);
            }
            ML_Content_DataGrid.Items.Refresh();
        }
        #endregion

        #region Listview Click
        private void MLGroupRow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked row's DataContext is the MLLists it shows; a row bound to anything else
            // is ignored.
            MLLists mlList = (sender as FrameworkElement).DataContext as MLLists;
            if (mlList != null)
            {
                Display_MLProgram(mlList.ML_Num);
                // regML gets new ML objects built from the displayed rows' values, so it keeps the
                // values as they were when the list was opened, even if the displayed rows are
                // edited later.
                regML.Clear();
                for (int i = 0; i < MLDisplay.Count; i++)
                {
                    regML.Add(new ML(MLDisplay[i].ML_Num, MLDisplay[i].ML_OnOff, MLDisplay[i].ML_X, MLDisplay[i].ML_Z, MLDisplay[i].ML_Ry, MLDisplay[i].ML_Rz, MLDisplay[i].ML_PRy, false));
                }
                // Recorded so that TabControl_SelectionChanged can reload this list after a tab
                // switch.
                regMLList = mlList.ML_Num;
            }
        }
        #endregion

        #region Keypad
        /// <summary>
        /// Opens the on-screen numeric keypad next to the tapped text box when the setting in
        /// Variables[33] is on. The keypad is modal, and the text box gets the keypad's result only
        /// when it is confirmed.
        /// </summary>
        private void Textbox_Num_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Variables[33].Var_Bool)
            {
                try
                {
                    bnumpad = true;
                    // Any keypad already open is closed first, so only one is ever shown.
                    var numpad = Application.Current.Windows.OfType<Keypad>().FirstOrDefault();
                    if (numpad != null)
                    {
                        numpad.Close();
                    }
                    var window = Window.GetWindow(this);
                    var window_numpad = new Keypad(window);
                    window_numpad.WindowStartupLocation = WindowStartupLocation.Manual;
                    var textBox = sender as TextBox;
                    // The text box's top-left corner in window coordinates; adding the window's
                    // Left and Top turns it into a screen position.
                    var p = textBox.TransformToAncestor(window).Transform(new Point(0, 0));
                    var posx = p.X;
                    var posy = p.Y;
                    // Example: window.Left 100, box at x 50 and 80 wide gives Left = 100 + 50 + 88
                    // = 238. The keypad opens just right of and below the box.
                    window_numpad.Left = window.Left + posx + textBox.ActualWidth * 1.1;
                    window_numpad.Top = window.Top + posy + textBox.ActualHeight * 1.55;
                    // When less than 313 pixels remain below the box, the keypad is moved up by
                    // 343 so it opens above the box instead.
                    if ((SystemParameters.FullPrimaryScreenHeight - window.Top - posy) < 313) //15+281+17
                    {
                        window_numpad.Top = window.Top + posy + textBox.ActualHeight * 1.5 - 343;
                    }
                    // When less than 300 pixels remain to the right, the keypad is moved 400
                    // pixels left.
                    if (SystemParameters.FullPrimaryScreenWidth - window.Left - posx < 300)
                    {
                        window_numpad.Left = window.Left + posx + textBox.ActualWidth * 1.1 - 400;
                    }
                    window_numpad.ResizeMode = ResizeMode.NoResize;
                    window_numpad.AllowsTransparency = true;
                    window_numpad.WindowStyle = WindowStyle.None;
                    // ShowDialog blocks until the keypad closes, so the lines below see its final
                    // result.
                    var result = window_numpad.ShowDialog();

                    // bnumpad is cleared only when a result comes back, and the text changes only
                    // on true, so a cancelled keypad leaves the box as it was.
                    if (result != null)
                    {
                        bnumpad = false;
                        if (result == true) textBox.Text = window_numpad.Result;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Textbox Num Error: \n" + ex.Message);
                }
            }
        }
        #endregion

        #region Validation
        /// <summary>
        /// On leaving an integer box, text that is not a whole number, such as "12.5" or an empty
        /// box, is replaced by the value saved on focus.
        /// </summary>
        private void TextBox_LostFocus_int(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            int result = 0;
            if (!int.TryParse(textBox.Text, out result))
            {
                textBox.Text = focusIntValue.ToString();
            }
        }

        /// <summary>
        /// Same for decimal boxes, but the restored text is also pushed to the bound property at
        /// once through UpdateSource.
        /// </summary>
        private void TextBox_LostFocus_double(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            double result = 0;
            if (!double.TryParse(textBox.Text, out result))
            {
                textBox.Text = focusDoubleValue.ToString();
                textBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        /// <summary>
        /// Saves the last valid value for the LostFocus handlers to restore. A value that parses
        /// only as a double leaves focusIntValue unchanged.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // "3" parses as both types and updates both saved values. "3.5" updates only
            // focusDoubleValue.
            TextBox textBox = sender as TextBox;
            double result_d = 0;
            int result_i = 0;
            if (double.TryParse(textBox.Text, out result_d))
            {
                focusDoubleValue = result_d;
            }
            if (int.TryParse(textBox.Text, out result_i))
            {
                focusIntValue = result_i;
            }
        }

        /// <summary>
        /// Typed-character filter of the pose and offset boxes. These values may be signed
        /// decimals, so digits, the decimal point and the minus sign get through.
        /// </summary>
        private void NumericOnly(object sender, TextCompositionEventArgs e)
        {
            // The filter checks each typed chunk on its own, not the resulting text, so "1-2.3.4"
            // can still be typed. The LostFocus handlers revert such text.
            e.Handled = !e.Text.All(c => (c >= '0' && c <= '9') || c == '.' || c == '-');
        }

        /// <summary>
        /// Typed-character filter of the Modbus boxes (device IP, alive address, signal values).
        /// They take plain non-negative numbers, so only digits and the point get through; the
        /// point may repeat, as in an IP address.
        /// </summary>
        private void PNumericOnly(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !e.Text.All(c => (c >= '0' && c <= '9') || c == '.');
        }
        #endregion

        #region Weld Device - Clear / Save / Load
        /* Weld Device */
        private void WD_Clear_Click(object sender, RoutedEventArgs e)
        {
            // Every weld device is reset, and its title becomes WD_1, WD_2 and so on by 1-based
            // position.
            int i = 1;
            for (i = 0; i < WeldDevice.Count; i++)
            {
                int num = i + 1;
                WeldDevice[i].Clear_All();
                WeldDevice[i].WD_Title = "WD_" + num.ToString();
            }
            // The view is refreshed so the grid shows the cleared values.
            ICollectionView cv = CollectionViewSource.GetDefaultView(WeldDevice);
            cv.Refresh();
        }

        /// <summary>
        /// Stores all 30 weld devices in robot global variables g_WD_Parameters_Global_1..30, plus
        /// their titles in g_WD_Name, in one call. WD_Load_Global_Click reads them back by
        /// position, so WeldDevice must hold at least 30 entries.
        /// </summary>
        private void WD_Save_Global_Click(object sender, RoutedEventArgs e)
        {
            if (TMNodeEditor != null)
            {
                try
                {
                    List<VariableInfo> Varlist = new List<VariableInfo>();
                    TMNodeEditor.VariableProvider.GetGlobalVariableList(ref Varlist);
                    // The ten fields keep a fixed order: start voltage, start current, start time,
                    // end voltage, end current, end time, the two wire speeds, move speed,
                    // blending. The load handlers rely on this order.
                    double[] paramValues = new double[10];
                    List<string[]> arg_list = new List<string[]>();
                    int i = 0;
                    // The title list is built as a brace-wrapped, quoted, comma-separated array;
                    // for three devices it would read {"WD_1","WD_2","WD_3"}.
                    string Save_WD_Title = "{\"" + WeldDevice[0].WD_Title + "\"";
                    for (int index = 0; index < 30; index++)
                    {
                        i = index + 1;
                        paramValues[0] = WeldDevice[index].WD_SVoltage;
                        paramValues[1] = WeldDevice[index].WD_SCurrent;
                        paramValues[2] = WeldDevice[index].WD_STime;
                        paramValues[3] = WeldDevice[index].WD_EVoltage;
                        paramValues[4] = WeldDevice[index].WD_ECurrent;
                        paramValues[5] = WeldDevice[index].WD_ETime;
                        paramValues[6] = WeldDevice[index].WD_LWSpeed;
                        paramValues[7] = WeldDevice[index].WD_RWSpeed;
                        paramValues[8] = WeldDevice[index].WD_MSpeed;
                        paramValues[9] = WeldDevice[index].WD_Blending;

                        string str_Name = "g_WD_Parameters_Global_" + i.ToString();
                        // Each device becomes one brace-wrapped value list, for example
                        // {20,150,0.5,18,120,0.3,5,5,10,0}.
                        string str_Value = "{" + String.Join(",", paramValues) + "}";
                        string[] arg = new string[] { str_Name, str_Value };
                        arg_list.Add(arg);
                        if (index > 0) Save_WD_Title = Save_WD_Title + ",\"" + WeldDevice[index].WD_Title + "\"";
                    }
                    // The title array is added as the last pair, so one ChangeGlobalVariableValue
                    // call writes all 31 variables.
                    Save_WD_Title = Save_WD_Title + "}";
                    string[] WD_Title = new string[] { "g_WD_Name", Save_WD_Title };
                    arg_list.Add(WD_Title);
                    TMNodeEditor.VariableProvider.ChangeGlobalVariableValue(arg_list);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("GlobalSave Error: \n" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Project-variable twin of WD_Save_Global_Click: the same layout under
        /// var_WD_Parameters_Local_1..30 and var_WD_Name.
        /// </summary>
        private void WD_Save_Local_Click(object sender, RoutedEventArgs e)
        {
            if (TMNodeEditor != null)
            {
                try
                {
                    List<VariableInfo> Varlist = new List<VariableInfo>();
                    TMNodeEditor.VariableProvider.GetProjectVariableList(ref Varlist);
                    double[] paramValues = new double[10];
                    List<string[]> arg_list = new List<string[]>();
                    int i = 0;
                    string Save_WD_Title = "{\"" + WeldDevice[0].WD_Title + "\"";
                    for (int index = 0; index < 30; index++)
                    {
                        i = index + 1;
                        paramValues[0] = WeldDevice[index].WD_SVoltage;
                        paramValues[1] = WeldDevice[index].WD_SCurrent;
                        paramValues[2] = WeldDevice[index].WD_STime;
                        paramValues[3] = WeldDevice[index].WD_EVoltage;
                        paramValues[4] = WeldDevice[index].WD_ECurrent;
                        paramValues[5] = WeldDevice[index].WD_ETime;
                        paramValues[6] = WeldDevice[index].WD_LWSpeed;
                        paramValues[7] = WeldDevice[index].WD_RWSpeed;
                        paramValues[8] = WeldDevice[index].WD_MSpeed;
                        paramValues[9] = WeldDevice[index].WD_Blending;

                        string str_Name = "var_WD_Parameters_Local_" + i.ToString();
                        string str_Value = "{" + String.Join(",", paramValues) + "}";
                        string[] arg = new string[] { str_Name, str_Value };
                        arg_list.Add(arg);
                        if (index > 0) Save_WD_Title = Save_WD_Title + ",\"" + WeldDevice[index].WD_Title + "\"";
                    }

                    Save_WD_Title = Save_WD_Title + "}";
                    string[] WD_Title = new string[] { "var_WD_Name", Save_WD_Title };
                    arg_list.Add(WD_Title);
                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(arg_list);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("LocalSave Error: \n" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads the g_WD_* global variables back into WeldDevice. Titles come first, then each
        /// device's ten fields; a missing parameter variable leaves that device unchanged. Any
        /// parse or index failure stops the load with an error message, and the entries already
        /// written keep their new values.
        /// </summary>
        private void WD_Load_Global_Click(object sender, RoutedEventArgs e)
        {
            if (TMNodeEditor != null)
            {
                try
                {
                    List<VariableInfo> Varlist = new List<VariableInfo>();
                    TMNodeEditor.VariableProvider.GetGlobalVariableList(ref Varlist);
                    int i = 0;

                    VariableInfo titleVar = Varlist.Where(x => x.Name == "g_WD_Name").FirstOrDefault();
                    if (titleVar != null)
                    {
                        // The first and last characters, the braces, are cut off, and the rest is
                        // split on commas.
                        var s1 = titleVar.value.Substring(1, titleVar.value.Length - 2);
                        var data = s1.Split(',');
                        for (int j = 0; j < 30; j++)
                        {
                            // Each piece loses its surrounding quotes. The split must yield at
                            // least 30 pieces; fewer throw into the catch.
                            var s2 = data[j].Substring(1, data[j].Length - 2);
                            WeldDevice[j].WD_Title = s2;
                        }
                    }

                    for (int index = 0; index < 30; index++)
                    {
                        i = index + 1;
                        string str_Name = "g_WD_Parameters_Global_" + i.ToString();
                        // Variables are looked up by name, so a device whose variable is missing
                        // keeps its current values.
                        VariableInfo paramVar = Varlist.Where(x => x.Name == str_Name).FirstOrDefault();
                        if (paramVar != null)
                        {
                            var s3 = paramVar.value.Substring(1, paramVar.value.Length - 2);
                            // The values are parsed as floats, and every field except the two
                            // times is cut to an int by truncation, so 12.7 becomes 12. A list
                            // with fewer than ten values throws partway through the device.
                            float[] paramValues = Array.ConvertAll<string, float>(s3.Split(','), float.Parse);
                            WeldDevice[index].WD_SVoltage = (int)paramValues[0];
                            WeldDevice[index].WD_SCurrent = (int)paramValues[1];
                            WeldDevice[index].WD_STime = paramValues[2];
                            WeldDevice[index].WD_EVoltage = (int)paramValues[3];
                            WeldDevice[index].WD_ECurrent = (int)paramValues[4];
                            WeldDevice[index].WD_ETime = paramValues[5];
                            WeldDevice[index].WD_LWSpeed = (int)paramValues[6];
                            WeldDevice[index].WD_RWSpeed = (int)paramValues[7];
                            WeldDevice[index].WD_MSpeed = (int)paramValues[8];
                            WeldDevice[index].WD_Blending = (int)paramValues[9];
                        }

                    }
                    // The view refresh makes the grid show the loaded values; the message is shown
                    // only after a load that did not throw.
                    ICollectionView cv = CollectionViewSource.GetDefaultView(WeldDevice);
                    cv.Refresh();
                    MessageBox.Show("Imported from Global Variables");
                }
                catch (Exception ex)
                {
                    MessageBox.Show("GlobalLoad Error: \n" + ex.Message);
                }
            }
        }
        /// <summary>
        /// Project-variable twin of WD_Load_Global_Click, reading var_WD_Name and
        /// var_WD_Parameters_Local_1..30.
        /// </summary>
        private void WD_Load_Local_Click(object sender, RoutedEventArgs e)
        {
            if (TMNodeEditor != null)
            {
                try
                {
                    List<VariableInfo> Varlist = new List<VariableInfo>();
                    TMNodeEditor.VariableProvider.GetProjectVariableList(ref Varlist);
                    int i = 0;
                    
                    VariableInfo titleVar = Varlist.Where(x => x.Name == "var_WD_Name").FirstOrDefault();
                    if (titleVar != null)
                    {
                        var s1 = titleVar.value.Substring(1, titleVar.value.Length - 2);
                        var data = s1.Split(',');
                        for (int j = 0; j < 30; j++)
                        {
                            var s2 = data[j].Substring(1, data[j].Length - 2);
                            WeldDevice[j].WD_Title = s2;
                        }
                    }

                    for (int index = 0; index < 30; index++)
                    {
                        i = index + 1;
                        string str_Name = "var_WD_Parameters_Local_" + i.ToString();
                        VariableInfo paramVar = Varlist.Where(x => x.Name == str_Name).FirstOrDefault();
                        if (paramVar != null)
                        {
                            var s3 = paramVar.value.Substring(1, paramVar.value.Length - 2);
                            float[] paramValues = Array.ConvertAll<string, float>(s3.Split(','), float.Parse);
                            WeldDevice[index].WD_SVoltage = (int)paramValues[0];
                            WeldDevice[index].WD_SCurrent = (int)paramValues[1];
                            WeldDevice[index].WD_STime = paramValues[2];
                            WeldDevice[index].WD_EVoltage = (int)paramValues[3];
                            WeldDevice[index].WD_ECurrent = (int)paramValues[4];
                            WeldDevice[index].WD_ETime = paramValues[5];
                            WeldDevice[index].WD_LWSpeed = (int)paramValues[6];
                            WeldDevice[index].WD_RWSpeed = (int)paramValues[7];
                            WeldDevice[index].WD_MSpeed = (int)paramValues[8];
                            WeldDevice[index].WD_Blending = (int)paramValues[9];
                        }

                    }
                    ICollectionView cv = CollectionViewSource.GetDefaultView(WeldDevice);
                    cv.Refresh();
                    MessageBox.Show("Imported from Local Variables");
                }
                catch (Exception ex)
                {
                    MessageBox.Show("LocalLoad Error: \n" + ex.Message);
                }
            }
        }
        #endregion

        #region Weave Path - Clear / Save / Load
        /* Weave Path */
        private void WP_Clear_Click(object sender, RoutedEventArgs e)
        {
            // Every weave program is reset and renamed WP_1, WP_2 and so on by 1-based position.
            int i = 1;
            for (i = 0; i < WeaveProgram.Count; i++)
            {
                int num = i + 1;
                WeaveProgram[i].Clear_All();
                WeaveProgram[i].WP_Title = "WP_" + num.ToString();
            }
            ICollectionView cv = CollectionViewSource.GetDefaultView(WeaveProgram);
            cv.Refresh();
        }

        /// <summary>
        /// The weave-program twins of the WD saves and loads: g_WP_* global variables or var_WP_*
        /// project variables, in the same layout.
        /// </summary>
        private void WP_Save_Global_Click(object sender, RoutedEventArgs e)
        {
            WP_Save_Variables("g_WP_Parameters_Global_", "g_WP_Name", true);
        }

        private void WP_Save_Local_Click(object sender, RoutedEventArgs e)
        {
            WP_Save_Variables("var_WP_Parameters_Local_", "var_WP_Name", false);
        }

        private void WP_Load_Global_Click(object sender, RoutedEventArgs e)
        {
            WP_Load_Variables("g_WP_Parameters_Global_", "g_WP_Name", true);
        }

        private void WP_Load_Local_Click(object sender, RoutedEventArgs e)
        {
            WP_Load_Variables("var_WP_Parameters_Local_", "var_WP_Name", false);
        }

        /// <summary>
        /// Writes all 30 weave programs into str_Param1..30 as "{width,step,dmode,wtime}", plus
        /// str_Title as a quoted, comma-separated title array, into the global variables or the
        /// project variables. WP_Load_Variables reads the fields back by these positions.
        /// WeaveProgram must hold at least 30 entries.
        /// </summary>
        private void WP_Save_Variables(string str_Param, string str_Title, bool global)
        {
            if (TMNodeEditor != null)
            {
                try
                {
                    // Field order is width, step, dwell mode, wait time; WP_Load_Variables reads
                    // the fields back in this order.
                    float[] paramValues = new float[4];
                    List<string[]> arg_list = new List<string[]>();
                    // As with the WD titles, a title that contains a comma or a quote breaks the
                    // split when it is loaded back.
                    string Save_WP_Title = "{\"" + WeaveProgram[0].WP_Title + "\"";
                    // Exactly 30 programs are written, whatever the collection's size.
                    for (int index = 0; index < 30; index++)
                    {
                        paramValues[0] = WeaveProgram[index].WP_Width;
                        paramValues[1] = WeaveProgram[index].WP_Step;
                        paramValues[2] = WeaveProgram[index].WP_DMode;
                        paramValues[3] = WeaveProgram[index].WP_WTime;

                        string str_Name = str_Param + (index + 1).ToString();
                        string str_Value = "{" + String.Join(",", paramValues) + "}";
                        arg_list.Add(new string[] { str_Name, str_Value });
                        if (index > 0) Save_WP_Title = Save_WP_Title + ",\"" + WeaveProgram[index].WP_Title + "\"";
                    }
                    Save_WP_Title = Save_WP_Title + "}";
                    arg_list.Add(new string[] { str_Title, Save_WP_Title });
                    if (global) TMNodeEditor.VariableProvider.ChangeGlobalVariableValue(arg_list);
                    else TMNodeEditor.VariableProvider.ChangeProjectVariableValue(arg_list);
                }
                catch (Exception ex)
                {
                    MessageBox.Show((global ? "GlobalSave" : "LocalSave") + " Error: \n" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Restores WeaveProgram from the variables WP_Save_Variables wrote. A missing variable is
        /// skipped and its program is left as it was; a step below 1 is raised to 1 by WP_Step.
        /// </summary>
        private void WP_Load_Variables(string str_Param, string str_Title, bool global)
        {
            if (TMNodeEditor != null)
            {
                try
                {
                    List<VariableInfo> Varlist = new List<VariableInfo>();
                    if (global) TMNodeEditor.VariableProvider.GetGlobalVariableList(ref Varlist);
                    else TMNodeEditor.VariableProvider.GetProjectVariableList(ref Varlist);

                    VariableInfo titleVar = Varlist.Where(x => x.Name == str_Title).FirstOrDefault();
                    if (titleVar != null)
                    {
                        // Braces are stripped and the titles split on commas. At least 30 pieces
                        // are needed, each losing its surrounding quotes.
                        var s1 = titleVar.value.Substring(1, titleVar.value.Length - 2);
                        var data = s1.Split(',');
                        for (int j = 0; j < 30; j++)
                        {
                            WeaveProgram[j].WP_Title = data[j].Substring(1, data[j].Length - 2);
                        }
                    }

                    for (int index = 0; index < 30; index++)
                    {
                        string str_Name = str_Param + (index + 1).ToString();
                        VariableInfo paramVar = Varlist.Where(x => x.Name == str_Name).FirstOrDefault();
                        if (paramVar != null)
                        {
                            var s3 = paramVar.value.Substring(1, paramVar.value.Length - 2);
                            // A list with fewer than four values, or a value that is not a number,
                            // throws and stops the load with the programs before it already
                            // updated.
                            float[] paramValues = Array.ConvertAll<string, float>(s3.Split(','), float.Parse);
                            WeaveProgram[index].WP_Width = paramValues[0];
                            WeaveProgram[index].WP_Step = paramValues[1];
                            // The dwell mode is stored as a float and cut back to an int, so 1.9
                            // becomes 1.
                            WeaveProgram[index].WP_DMode = (int)paramValues[2];
                            WeaveProgram[index].WP_WTime = paramValues[3];
                        }
                    }
                    // The refresh and the success message follow only a load that did not throw.
                    ICollectionView cv = CollectionViewSource.GetDefaultView(WeaveProgram);
                    cv.Refresh();
                    MessageBox.Show(global ? "Imported from Global Variables" : "Imported from Local Variables");
                }
                catch (Exception ex)
                {
                    MessageBox.Show((global ? "GlobalLoad" : "LocalLoad") + " Error: \n" + ex.Message);
                }
            }
        }
        #endregion
    }
}
