/*
 * Sets up and tests the welding Modbus mapping of the node's editor control.
 * Initialization_Welding_Modbus fills every mapping combo box with the shared ModbusSetting list
 * and selects, in each box, the entry whose index is stored in the matching variable's Var_Name.
 * The two test click handlers set digital outputs and publish evaluated voltage and current
 * outputs through TMNodeEditor, then start a background thread. The forward thread writes the five
 * wire-forward values to a Modbus TCP server about every 50 ms until bTestModbus goes false or a
 * later click replaces thTestModbus. The mouse handlers swap the point label between the weld
 * point name and its coordinates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Data;
using System.Numerics;
using HslCommunication;
using HslCommunication.ModBus;
using TMcraft;
namespace WeldNode
{
    /// <summary>
    /// UserControl1.xaml 的互動邏輯
    /// </summary>
    public partial class UserControl1 : UserControl, ITMcraftNodeEntry
    {
        /// <summary>
        /// Must run after Variables_ArcA, Variables_ArcB, Variables_WireForward,
        /// Variables_WireBackward, Variables_Gas and ModbusSetting are loaded. The two arc lists
        /// need at least 15 entries and the other three at least 10, or an indexer throws.
        /// </summary>
        private void Initialization_Welding_Modbus()
        {
            // Every combo box shares the one ModbusSetting list, so a selected index in any of
            // them is an index into that list. The Modbus writer thread later uses that same
            // index, stored in Var_Name, to find a setting.
            this.cbSetting_ArcAOn1.ItemsSource = ModbusSetting;
            this.cbSetting_ArcAOn2.ItemsSource = ModbusSetting;
            this.cbSetting_ArcAOn3.ItemsSource = ModbusSetting;
            this.cbSetting_ArcAOn4.ItemsSource = ModbusSetting;
            this.cbSetting_ArcAOn5.ItemsSource = ModbusSetting;

            this.cbSetting_ArcAEnd1.ItemsSource = ModbusSetting;
            this.cbSetting_ArcAEnd2.ItemsSource = ModbusSetting;
            this.cbSetting_ArcAEnd3.ItemsSource = ModbusSetting;
            this.cbSetting_ArcAEnd4.ItemsSource = ModbusSetting;
            this.cbSetting_ArcAEnd5.ItemsSource = ModbusSetting;

            this.cbSetting_ArcAOff1.ItemsSource = ModbusSetting;
            this.cbSetting_ArcAOff2.ItemsSource = ModbusSetting;
            this.cbSetting_ArcAOff3.ItemsSource = ModbusSetting;
            this.cbSetting_ArcAOff4.ItemsSource = ModbusSetting;
            this.cbSetting_ArcAOff5.ItemsSource = ModbusSetting;

            this.cbSetting_ArcBOn1.ItemsSource = ModbusSetting;
            this.cbSetting_ArcBOn2.ItemsSource = ModbusSetting;
            this.cbSetting_ArcBOn3.ItemsSource = ModbusSetting;
            this.cbSetting_ArcBOn4.ItemsSource = ModbusSetting;
            this.cbSetting_ArcBOn5.ItemsSource = ModbusSetting;

            this.cbSetting_ArcBEnd1.ItemsSource = ModbusSetting;
            this.cbSetting_ArcBEnd2.ItemsSource = ModbusSetting;
            this.cbSetting_ArcBEnd3.ItemsSource = ModbusSetting;
            this.cbSetting_ArcBEnd4.ItemsSource = ModbusSetting;
            this.cbSetting_ArcBEnd5.ItemsSource = ModbusSetting;

            this.cbSetting_ArcBOff1.ItemsSource = ModbusSetting;
            this.cbSetting_ArcBOff2.ItemsSource = ModbusSetting;
            this.cbSetting_ArcBOff3.ItemsSource = ModbusSetting;
            this.cbSetting_ArcBOff4.ItemsSource = ModbusSetting;
            this.cbSetting_ArcBOff5.ItemsSource = ModbusSetting;

            this.cbSetting_WFE1.ItemsSource = ModbusSetting;
            this.cbSetting_WFE2.ItemsSource = ModbusSetting;
            this.cbSetting_WFE3.ItemsSource = ModbusSetting;
            this.cbSetting_WFE4.ItemsSource = ModbusSetting;
            this.cbSetting_WFE5.ItemsSource = ModbusSetting;

            this.cbSetting_WFD1.ItemsSource = ModbusSetting;
            this.cbSetting_WFD2.ItemsSource = ModbusSetting;
            this.cbSetting_WFD3.ItemsSource = ModbusSetting;
            this.cbSetting_WFD4.ItemsSource = ModbusSetting;
            this.cbSetting_WFD5.ItemsSource = ModbusSetting;

            this.cbSetting_WBE1.ItemsSource = ModbusSetting;
            this.cbSetting_WBE2.ItemsSource = ModbusSetting;
            this.cbSetting_WBE3.ItemsSource = ModbusSetting;
            this.cbSetting_WBE4.ItemsSource = ModbusSetting;
            this.cbSetting_WBE5.ItemsSource = ModbusSetting;

            this.cbSetting_WBD1.ItemsSource = ModbusSetting;
            this.cbSetting_WBD2.ItemsSource = ModbusSetting;
            this.cbSetting_WBD3.ItemsSource = ModbusSetting;
            this.cbSetting_WBD4.ItemsSource = ModbusSetting;
            this.cbSetting_WBD5.ItemsSource = ModbusSetting;

            this.cbSetting_GasOn1.ItemsSource = ModbusSetting;
            this.cbSetting_GasOn2.ItemsSource = ModbusSetting;
            this.cbSetting_GasOn3.ItemsSource = ModbusSetting;
            this.cbSetting_GasOn4.ItemsSource = ModbusSetting;
            this.cbSetting_GasOn5.ItemsSource = ModbusSetting;

            this.cbSetting_GasOff1.ItemsSource = ModbusSetting;
            this.cbSetting_GasOff2.ItemsSource = ModbusSetting;
            this.cbSetting_GasOff3.ItemsSource = ModbusSetting;
            this.cbSetting_GasOff4.ItemsSource = ModbusSetting;
            this.cbSetting_GasOff5.ItemsSource = ModbusSetting;

            // Var_Name holds the selected index as text. Convert.ToInt16 turns "3" into 3 and "-1"
            // into -1, which leaves the box with no selection. A non-numeric string throws
            // FormatException and stops the method before the later boxes are set. Entries 0–4
            // feed the On boxes, 5–9 the End boxes and 10–14 the Off boxes.
            this.cbSetting_ArcAOn1.SelectedIndex = Convert.ToInt16(Variables_ArcA[0].Var_Name);
            this.cbSetting_ArcAOn2.SelectedIndex = Convert.ToInt16(Variables_ArcA[1].Var_Name);
            this.cbSetting_ArcAOn3.SelectedIndex = Convert.ToInt16(Variables_ArcA[2].Var_Name);
            this.cbSetting_ArcAOn4.SelectedIndex = Convert.ToInt16(Variables_ArcA[3].Var_Name);
            this.cbSetting_ArcAOn5.SelectedIndex = Convert.ToInt16(Variables_ArcA[4].Var_Name);
            this.cbSetting_ArcAEnd1.SelectedIndex = Convert.ToInt16(Variables_ArcA[5].Var_Name);
            this.cbSetting_ArcAEnd2.SelectedIndex = Convert.ToInt16(Variables_ArcA[6].Var_Name);
            this.cbSetting_ArcAEnd3.SelectedIndex = Convert.ToInt16(Variables_ArcA[7].Var_Name);
            this.cbSetting_ArcAEnd4.SelectedIndex = Convert.ToInt16(Variables_ArcA[8].Var_Name);
            this.cbSetting_ArcAEnd5.SelectedIndex = Convert.ToInt16(Variables_ArcA[9].Var_Name);
            this.cbSetting_ArcAOff1.SelectedIndex = Convert.ToInt16(Variables_ArcA[10].Var_Name);
            this.cbSetting_ArcAOff2.SelectedIndex = Convert.ToInt16(Variables_ArcA[11].Var_Name);
            this.cbSetting_ArcAOff3.SelectedIndex = Convert.ToInt16(Variables_ArcA[12].Var_Name);
            this.cbSetting_ArcAOff4.SelectedIndex = Convert.ToInt16(Variables_ArcA[13].Var_Name);
            this.cbSetting_ArcAOff5.SelectedIndex = Convert.ToInt16(Variables_ArcA[14].Var_Name);
            // ArcB uses the same 0–4 On, 5–9 End and 10–14 Off layout as ArcA.
            this.cbSetting_ArcBOn1.SelectedIndex = Convert.ToInt16(Variables_ArcB[0].Var_Name);
            this.cbSetting_ArcBOn2.SelectedIndex = Convert.ToInt16(Variables_ArcB[1].Var_Name);
            this.cbSetting_ArcBOn3.SelectedIndex = Convert.ToInt16(Variables_ArcB[2].Var_Name);
            this.cbSetting_ArcBOn4.SelectedIndex = Convert.ToInt16(Variables_ArcB[3].Var_Name);
            this.cbSetting_ArcBOn5.SelectedIndex = Convert.ToInt16(Variables_ArcB[4].Var_Name);
            this.cbSetting_ArcBEnd1.SelectedIndex = Convert.ToInt16(Variables_ArcB[5].Var_Name);
            this.cbSetting_ArcBEnd2.SelectedIndex = Convert.ToInt16(Variables_ArcB[6].Var_Name);
            this.cbSetting_ArcBEnd3.SelectedIndex = Convert.ToInt16(Variables_ArcB[7].Var_Name);
            this.cbSetting_ArcBEnd4.SelectedIndex = Convert.ToInt16(Variables_ArcB[8].Var_Name);
            this.cbSetting_ArcBEnd5.SelectedIndex = Convert.ToInt16(Variables_ArcB[9].Var_Name);
            this.cbSetting_ArcBOff1.SelectedIndex = Convert.ToInt16(Variables_ArcB[10].Var_Name);
            this.cbSetting_ArcBOff2.SelectedIndex = Convert.ToInt16(Variables_ArcB[11].Var_Name);
            this.cbSetting_ArcBOff3.SelectedIndex = Convert.ToInt16(Variables_ArcB[12].Var_Name);
            this.cbSetting_ArcBOff4.SelectedIndex = Convert.ToInt16(Variables_ArcB[13].Var_Name);
            this.cbSetting_ArcBOff5.SelectedIndex = Convert.ToInt16(Variables_ArcB[14].Var_Name);
            // Each wire list has two blocks of five: entries 0–4 feed the E boxes and entries 5–9
            // the D boxes. TestWireForward_Modbus sends only entries 0–4 of Variables_WireForward.
            this.cbSetting_WFE1.SelectedIndex = Convert.ToInt16(Variables_WireForward[0].Var_Name);
            this.cbSetting_WFE2.SelectedIndex = Convert.ToInt16(Variables_WireForward[1].Var_Name);
            this.cbSetting_WFE3.SelectedIndex = Convert.ToInt16(Variables_WireForward[2].Var_Name);
            this.cbSetting_WFE4.SelectedIndex = Convert.ToInt16(Variables_WireForward[3].Var_Name);
            this.cbSetting_WFE5.SelectedIndex = Convert.ToInt16(Variables_WireForward[4].Var_Name);
            this.cbSetting_WFD1.SelectedIndex = Convert.ToInt16(Variables_WireForward[5].Var_Name);
            this.cbSetting_WFD2.SelectedIndex = Convert.ToInt16(Variables_WireForward[6].Var_Name);
            this.cbSetting_WFD3.SelectedIndex = Convert.ToInt16(Variables_WireForward[7].Var_Name);
            this.cbSetting_WFD4.SelectedIndex = Convert.ToInt16(Variables_WireForward[8].Var_Name);
            this.cbSetting_WFD5.SelectedIndex = Convert.ToInt16(Variables_WireForward[9].Var_Name);
            this.cbSetting_WBE1.SelectedIndex = Convert.ToInt16(Variables_WireBackward[0].Var_Name);
            this.cbSetting_WBE2.SelectedIndex = Convert.ToInt16(Variables_WireBackward[1].Var_Name);
            this.cbSetting_WBE3.SelectedIndex = Convert.ToInt16(Variables_WireBackward[2].Var_Name);
            this.cbSetting_WBE4.SelectedIndex = Convert.ToInt16(Variables_WireBackward[3].Var_Name);
            this.cbSetting_WBE5.SelectedIndex = Convert.ToInt16(Variables_WireBackward[4].Var_Name);
            this.cbSetting_WBD1.SelectedIndex = Convert.ToInt16(Variables_WireBackward[5].Var_Name);
            this.cbSetting_WBD2.SelectedIndex = Convert.ToInt16(Variables_WireBackward[6].Var_Name);
            this.cbSetting_WBD3.SelectedIndex = Convert.ToInt16(Variables_WireBackward[7].Var_Name);
            this.cbSetting_WBD4.SelectedIndex = Convert.ToInt16(Variables_WireBackward[8].Var_Name);
            this.cbSetting_WBD5.SelectedIndex = Convert.ToInt16(Variables_WireBackward[9].Var_Name);
            // Gas entries 0–4 feed the On boxes and entries 5–9 the Off boxes.
            this.cbSetting_GasOn1.SelectedIndex = Convert.ToInt16(Variables_Gas[0].Var_Name);
            this.cbSetting_GasOn2.SelectedIndex = Convert.ToInt16(Variables_Gas[1].Var_Name);
            this.cbSetting_GasOn3.SelectedIndex = Convert.ToInt16(Variables_Gas[2].Var_Name);
            this.cbSetting_GasOn4.SelectedIndex = Convert.ToInt16(Variables_Gas[3].Var_Name);
            this.cbSetting_GasOn5.SelectedIndex = Convert.ToInt16(Variables_Gas[4].Var_Name);
            this.cbSetting_GasOff1.SelectedIndex = Convert.ToInt16(Variables_Gas[5].Var_Name);
            this.cbSetting_GasOff2.SelectedIndex = Convert.ToInt16(Variables_Gas[6].Var_Name);
            this.cbSetting_GasOff3.SelectedIndex = Convert.ToInt16(Variables_Gas[7].Var_Name);
            this.cbSetting_GasOff4.SelectedIndex = Convert.ToInt16(Variables_Gas[8].Var_Name);
            this.cbSetting_GasOff5.SelectedIndex = Convert.ToInt16(Variables_Gas[9].Var_Name);
            // The flag is set only after every selection has succeeded; if any conversion throws,
            // it keeps its previous value.
            bInitialWeldingModbus = true;
        }
        /// <summary>
        /// Puts the weld point's name back on the label, so a point with Index 7 shows "W7". The
        /// bounds check stops an unset or stale curr_Index from throwing.
        /// </summary>
        private void MoveToPoint_MouseLeave(object sender, MouseEventArgs e)
        {
            if (curr_Index >= 0 && curr_Index < this.weldpointCollection.Count)
            {
                WeldPoints weldPoints = this.weldpointCollection[curr_Index];
                this.PointLabel.Text = "W" + weldPoints.Index.ToString();
            }
        }

        /// <summary>
        /// Shows the hovered point's first six coordinates in place of its name until MouseLeave
        /// puts the name back.
        /// </summary>
        private void MoveToPoint_MouseEnter(object sender, MouseEventArgs e)
        {
            if (curr_Index >= 0 && curr_Index < this.weldpointCollection.Count)
            {
                WeldPoints weldPoints = this.weldpointCollection[curr_Index];
                float[] coord = weldPoints.Coord;
                // Each value is rounded to a whole number, so Coord {100.4, -20.6, 5.5, ...} gives
                // text starting "100, -21, 6". Math.Round uses banker's rounding, so 2.5 gives 2.
                // Coord must hold at least six values or the loop throws.
                this.PointLabel.Text = Math.Round((double)coord[0]).ToString();
                for (int i = 1; i < 6; i++)
                {
                    this.PointLabel.Text = this.PointLabel.Text + ", " + Math.Round((double)coord[i]).ToString();
                }
            }
        }

        /// <summary>
        /// Works in two stages. While a node editor is attached, it sets the digital outputs and
        /// publishes the voltage and current outputs as project variables. It then always starts
        /// the Modbus writer thread, even when the first stage failed or was skipped.
        /// </summary>
        private void TestWireForward_Click(object sender, EventArgs e)
        {
            if (this.TMNodeEditor != null)
            {
                try
                {
                    // The list position i is passed as the output index, so the order of
                    // IO_WireForward decides which output each entry drives.
                    for (int i = 0; i < this.IO_WireForward.Count; i++)
                    {
                        bool? iO_Value = this.IO_WireForward[i].IO_Value;
                        // Only a true value writes true. A null value writes false, and a false
                        // value writes nothing, which leaves that output as it was.
                        if (iO_Value.GetValueOrDefault() == true & iO_Value != null)
                        {
                            this.TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.DO, 0, i, true);
                        }
                        else
                        {
                            iO_Value = this.IO_WireForward[i].IO_Value;
                            if (iO_Value == null)
                            {
                                this.TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.DO, 0, i, false);
                            }
                        }
                    }
                    // Var_Data is an arithmetic expression in which var_Weld_VoltageTarget1 is
                    // replaced by the current target before DataTable.Compute evaluates it. With
                    // target 10 and "var_Weld_VoltageTarget1*2", the text becomes "10*2", Compute
                    // returns 20 and float.Parse yields 20. A syntax error or a non-numeric result
                    // throws into the catch below, and then neither output is published.
                    string exprVoltage = this.Variables[20].Var_Data.Replace("var_Weld_VoltageTarget1", fWeld_VoltageTarget1.ToString());
                    string valVoltage = new DataTable().Compute(exprVoltage, null).ToString();
                    fWeld_VoltageOutput1 = float.Parse(valVoltage);
                    // The current output uses the same substitution and evaluation, with
                    // Variables[21] and the current target.
                    string exprCurrent = this.Variables[21].Var_Data.Replace("var_Weld_CurrentTarget1", fWeld_CurrentTarget1.ToString());
                    string valCurrent = new DataTable().Compute(exprCurrent, null).ToString();
                    fWeld_CurrentOutput1 = float.Parse(valCurrent);
                    // Each pair holds a project variable name and its new value as text, and both
                    // pairs go out in one ChangeProjectVariableValue call.
                    List<string[]> outputVars = new List<string[]>();
                    string[] voltageOut = new string[]
                    {
                        "var_Weld_VoltageOutput1",
                        fWeld_VoltageOutput1.ToString()
                    };
                    string[] currentOut = new string[]
                    {
                        "var_Weld_CurrentOutput1",
                        fWeld_CurrentOutput1.ToString()
                    };
                    outputVars.Add(voltageOut);
                    outputVars.Add(currentOut);
                    this.TMNodeEditor.VariableProvider.ChangeProjectVariableValue(outputVars);
                }
                catch (Exception ex)
                {
                    // The error is only shown; the handler still goes on to start the Modbus test.
                    MessageBox.Show("Test WireForward Error: \n" + ex.Message);
                }
            }
            // The IP is read here, on the UI thread, because the worker thread cannot touch WPF
            // controls.
            regIP = this.TB_Modbus.Text;
            Thread thread = new Thread(new ThreadStart(TestWireForward_Modbus));
            // Both fields are set before Start, so the new thread's loop condition is already true
            // on its first check. Assigning thTestModbus also makes an earlier forward writer
            // leave its loop on its next pass.
            bTestModbus = true;
            thTestModbus = thread;
            thread.Start();
        }

        /// <summary>
        /// Runs on its own thread and owns its ModbusTcpNet from connect to close.
        /// </summary>
        private void TestWireForward_Modbus()
        {
            ModbusTcpNet modbusTcpNet = null;
            try
            {
                // Port 502 is the standard Modbus TCP port; the third argument is passed as the
                // station number.
                modbusTcpNet = new ModbusTcpNet(regIP, 502, 1);
                bool connected = modbusTcpNet.ConnectServer().IsSuccess;
                Thread.Sleep(30);
                // If the connect fails, nothing is written and only a message is shown.
                if (connected)
                {
                    // The loop runs until bTestModbus is set false from elsewhere; the click
                    // handler sets it true just before starting the thread, and a second click
                    // ends this loop by making its new writer thread thTestModbus.
                    while (bTestModbus && thTestModbus == Thread.CurrentThread)
                    {
                        // A Var_Name of "-1" means the slot has no Modbus setting, and the slot is
                        // skipped. Any other value is the ModbusSetting index chosen in the combo
                        // box.
                        if (this.Variables_WireForward[0].Var_Name != "-1")
                        {
                            int num = Convert.ToInt16(this.Variables_WireForward[0].Var_Name);
                            // Type 0 writes a scaled register value: Var_Data × ScaleMul +
                            // ScaleAdd, rounded. With Var_Data "5.5", ScaleMul 10 and ScaleAdd 0,
                            // it writes 55. The result must lie in 0–65535 for the ushort cast to
                            // keep it unchanged.
                            if (this.ModbusSetting[num].Modbus_Type == 0)
                            {
                                modbusTcpNet.Write(this.ModbusSetting[num].Modbus_Address.ToString(), (ushort)Math.Round((double)(Convert.ToSingle(this.Variables_WireForward[0].Var_Data) * this.ModbusSetting[num].Modbus_ScaleMul + this.ModbusSetting[num].Modbus_ScaleAdd)));
                            }
                            else if (this.ModbusSetting[num].Modbus_Type == 1)
                            {
                                // Type 1 writes a bool. Var_Data is rounded and any non-zero
                                // result is true, so "0.4" writes false while "0.6" or "2" writes
                                // true. A setting of any other type writes nothing.
                                modbusTcpNet.Write(this.ModbusSetting[num].Modbus_Address.ToString(), Convert.ToBoolean((int)Math.Round((double)Convert.ToSingle(this.Variables_WireForward[0].Var_Data))));
                            }
                        }
                        // Slots 1 to 4 repeat the slot 0 rules for the next four wire-forward
                        // variables.
                        if (this.Variables_WireForward[1].Var_Name != "-1")
                        {
                            int num = Convert.ToInt16(this.Variables_WireForward[1].Var_Name);
                            if (this.ModbusSetting[num].Modbus_Type == 0)
                            {
                                modbusTcpNet.Write(this.ModbusSetting[num].Modbus_Address.ToString(), (ushort)Math.Round((double)(Convert.ToSingle(this.Variables_WireForward[1].Var_Data) * this.ModbusSetting[num].Modbus_ScaleMul + this.ModbusSetting[num].Modbus_ScaleAdd)));
                            }
                            else if (this.ModbusSetting[num].Modbus_Type == 1)
                            {
                                modbusTcpNet.Write(this.ModbusSetting[num].Modbus_Address.ToString(), Convert.ToBoolean((int)Math.Round((double)Convert.ToSingle(this.Variables_WireForward[1].Var_Data))));
                            }
                        }
                        if (this.Variables_WireForward[2].Var_Name != "-1")
                        {
                            int num = Convert.ToInt16(this.Variables_WireForward[2].Var_Name);
                            if (this.ModbusSetting[num].Modbus_Type == 0)
                            {
                                modbusTcpNet.Write(this.ModbusSetting[num].Modbus_Address.ToString(), (ushort)Math.Round((double)(Convert.ToSingle(this.Variables_WireForward[2].Var_Data) * this.ModbusSetting[num].Modbus_ScaleMul + this.ModbusSetting[num].Modbus_ScaleAdd)));
                            }
                            else if (this.ModbusSetting[num].Modbus_Type == 1)
                            {
                                modbusTcpNet.Write(this.ModbusSetting[num].Modbus_Address.ToString(), Convert.ToBoolean((int)Math.Round((double)Convert.ToSingle(this.Variables_WireForward[2].Var_Data))));
                            }
                        }
                        if (this.Variables_WireForward[3].Var_Name != "-1")
                        {
                            int num = Convert.ToInt16(this.Variables_WireForward[3].Var_Name);
                            if (this.ModbusSetting[num].Modbus_Type == 0)
                            {
                                modbusTcpNet.Write(this.ModbusSetting[num].Modbus_Address.ToString(), (ushort)Math.Round((double)(Convert.ToSingle(this.Variables_WireForward[3].Var_Data) * this.ModbusSetting[num].Modbus_ScaleMul + this.ModbusSetting[num].Modbus_ScaleAdd)));
                            }
                            else if (this.ModbusSetting[num].Modbus_Type == 1)
                            {
                                modbusTcpNet.Write(this.ModbusSetting[num].Modbus_Address.ToString(), Convert.ToBoolean((int)Math.Round((double)Convert.ToSingle(this.Variables_WireForward[3].Var_Data))));
                            }
                        }
                        // Slot 4 is the last one written here.
                        if (this.Variables_WireForward[4].Var_Name != "-1")
                        {
                            int num = Convert.ToInt16(this.Variables_WireForward[4].Var_Name);
                            if (this.ModbusSetting[num].Modbus_Type == 0)
                            {
                                modbusTcpNet.Write(this.ModbusSetting[num].Modbus_Address.ToString(), (ushort)Math.Round((double)(Convert.ToSingle(this.Variables_WireForward[4].Var_Data) * this.ModbusSetting[num].Modbus_ScaleMul + this.ModbusSetting[num].Modbus_ScaleAdd)));
                            }
                            else if (this.ModbusSetting[num].Modbus_Type == 1)
                            {
                                modbusTcpNet.Write(this.ModbusSetting[num].Modbus_Address.ToString(), Convert.ToBoolean((int)Math.Round((double)Convert.ToSingle(this.Variables_WireForward[4].Var_Data))));
                            }
                        }
                        // Var_Data and ModbusSetting are read again on each pass, so edits made
                        // while the test runs reach the device within about one cycle of 50 ms
                        // plus write time.
                        Thread.Sleep(50);
                    }
                    // The connection is closed here when the loop ends normally. If a write
                    // throws, the catch closes it and shows the error.
                    modbusTcpNet.ConnectClose();
                }
                else
                {
                    // The message is shown from the worker thread, and the thread then ends
                    // without trying again.
                    MessageBox.Show("Connect Error!");
                }
            }
            catch (Exception ex)
            {
                // The null-conditional covers a constructor failure that happens before
                // modbusTcpNet is assigned.
                modbusTcpNet?.ConnectClose();
                MessageBox.Show("Test WireForward Alive Error: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same two-stage flow as TestWireForward_Click, but it drives IO_WireBackward,
        /// evaluates Variables[4] and Variables[5], and starts TestWireBackward_Modbus.
        /// </summary>
        private void TestWireBackward_Click(object sender, EventArgs e)
        {
            if (this.TMNodeEditor != null)
            {
                try
                {
                    for (int i = 0; i < this.IO_WireBackward.Count; i++)
                    {
                        bool? iO_Value = this.IO_WireBackward[i].IO_Value;
                        // As in the forward test, true writes true, null writes false and false
                        // leaves the output untouched.
                        if (iO_Value.GetValueOrDefault() == true & iO_Value != null)
                        {
                            this.TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.DO, 0, i, true);
                        }
                        else
                        {
                            iO_Value = this.IO_WireBackward[i].IO_Value;
                            if (iO_Value == null)
                            {
                                this.TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.DO, 0, i, false);
                            }
                        }
                    }
                    // The substitution matches the forward test, and these results overwrite the
                    // same fWeld_VoltageOutput1 and fWeld_CurrentOutput1 fields and the same
                    // project variables.
                    string exprVoltage = this.Variables[4].Var_Data.Replace("var_Weld_VoltageTarget1", fWeld_VoltageTarget1.ToString());
                    string valVoltage = new DataTable().Compute(exprVoltage, null).ToString();
                    fWeld_VoltageOutput1 = float.Parse(valVoltage);
                    string exprCurrent = this.Variables[5].Var_Data.Replace("var_Weld_CurrentTarget1", fWeld_CurrentTarget1.ToString());
                    string valCurrent = new DataTable().Compute(exprCurrent, null).ToString();
                    fWeld_CurrentOutput1 = float.Parse(valCurrent);
                    List<string[]> outputVars = new List<string[]>();
                    string[] voltageOut = new string[]
                    {
                        "var_Weld_VoltageOutput1",
                        fWeld_VoltageOutput1.ToString()
                    };
                    string[] currentOut = new string[]
                    {
                        "var_Weld_CurrentOutput1",
                        fWeld_CurrentOutput1.ToString()
                    };
                    outputVars.Add(voltageOut);
                    outputVars.Add(currentOut);
                    this.TMNodeEditor.VariableProvider.ChangeProjectVariableValue(outputVars);
                }
                catch (Exception ex)
                {
                    // The error is only shown, and the Modbus thread below is still started.
                    MessageBox.Show("Test WireBackward Error: \n" + ex.Message);
                }
            }
            // The IP is copied before the thread starts because the worker cannot read the text
            // box.
            regIP = this.TB_Modbus.Text;
            Thread thread = new Thread(new ThreadStart(TestWireBackward_Modbus));
            // These are the same bTestModbus and thTestModbus fields the forward test uses, so
            // starting this thread ends a running forward writer loop on its next pass.
            bTestModbus = true;
            thTestModbus = thread;
            thread.Start();
        }
    }
}
