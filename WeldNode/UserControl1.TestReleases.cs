/*
 * Four test handlers (wire forward, wire backward, gas and arc A) push one stored set of weld
 * settings to the robot and to a Modbus TCP device. Each handler runs the same steps in order: it
 * clears bTestModbus and pauses, writes virtual digital outputs from its own IO list, evaluates
 * the voltage and current output formulas held in Variables, and publishes the results as project
 * variables. It then opens a fresh Modbus connection to the address in TB_Modbus and writes up to
 * five slots from its own variable list. The robot-side steps run only when TMNodeEditor is set,
 * while the Modbus steps run either way. Slot values are scaled and routed through ModbusSetting,
 * looked up by each slot's Var_Name, and any exception ends the remaining steps, closes the
 * connection if one was created and shows a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection.Emit;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using System.Data;
using HslCommunication.ModBus;

namespace WeldNode
{
    /// <summary>
    /// UserControl1.xaml 的互動邏輯
    /// </summary>
    public partial class UserControl1 : UserControl, TMcraft.ITMcraftNodeEntry
    {
        /// <summary>
        /// Runs the wire-forward test with IO_WireForward_D, formula slots Variables[20] and [21],
        /// and positions 5 to 9 of Variables_WireForward. All steps share one try block, so a
        /// failure in an early step, such as a bad formula, skips every later step, including all
        /// Modbus writes. Outputs already written stay set.
        /// </summary>
        private void TestWireForward_MouseUp(object sender, EventArgs e)
        {
            // bTestModbus is cleared first, and then the calling thread blocks for 80 ms. The flag
            // is already false for that whole pause, before this handler opens its own Modbus
            // connection.
            bTestModbus = false;
            Thread.Sleep(80);
           
            // Declared outside the try so the catch can reach it. It is still null if the
            // exception happens before the client is created, so the catch closes it with a
            // null-conditional call.
            HslCommunication.ModBus.ModbusTcpNet modbus = null;
            try
            {
                // Without a node editor, the virtual outputs and formula results are skipped
                // entirely, but the Modbus part below still runs.
                if (TMNodeEditor != null)
                {
                    // List position i is used directly as the virtual output index on module 0.
                    // IO_Value has three states: true writes true, null writes false, and false
                    // writes nothing, so that output keeps its current state. For example, [true,
                    // false, null] sets output 0, leaves output 1 untouched and clears output 2.
                    for (int i = 0; i < IO_WireForward_D.Count; i++)
                    {
                        if (IO_WireForward_D[i].IO_Value == true)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.VirtualOut, 0, i, true);
                        }
                        else if (IO_WireForward_D[i].IO_Value == null)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.VirtualOut, 0, i, false);
                        }
                    }

                    #region 計算Weld Output 1  

                    // Var_Data holds a formula. Each occurrence of the placeholder text is
                    // replaced by the current voltage target, and DataTable.Compute evaluates the
                    // arithmetic. For example, var_Weld_VoltageTarget1*2+1 with a target of 12.5
                    // becomes 12.5*2+1, computes to 26, and fWeld_VoltageOutput1 becomes 26. A
                    // formula without the placeholder is evaluated as a constant.
                    string expr1 = Variables[20].Var_Data.Replace("var_Weld_VoltageTarget1", fWeld_VoltageTarget1.ToString());
                    // The table has no columns, so after the replacement the formula can hold only
                    // literals and operators. Any other identifier left in it makes Compute throw,
                    // which lands in the catch.
                    DataTable dt1 = new DataTable();
                    String ss1 = dt1.Compute(expr1, null).ToString();
                    // The result goes through its string form and float.Parse. Both the ToString
                    // above and this parse use the current culture's number format.
                    fWeld_VoltageOutput1 = float.Parse(ss1);

                    // Same evaluation for current, using its own placeholder and Variables[21].
                    // Only one placeholder is replaced per formula, so each formula may reference
                    // only its own target.
                    string expr2 = Variables[21].Var_Data.Replace("var_Weld_CurrentTarget1", fWeld_CurrentTarget1.ToString());
                    DataTable dt2 = new DataTable();
                    String ss2 = dt2.Compute(expr2, null).ToString();
                    fWeld_CurrentOutput1 = float.Parse(ss2);

                    // Each entry is a name/value pair of strings. Both outputs are sent in one
                    // ChangeProjectVariableValue call only after both formulas succeed, so a
                    // failing current formula publishes neither value, even though
                    // fWeld_VoltageOutput1 has already been updated in the field.
                    List<string[]> Values = new List<string[]>();

                    string[] value0 = { "var_Weld_VoltageOutput1", fWeld_VoltageOutput1.ToString() };

                    string[] value1 = { "var_Weld_CurrentOutput1", fWeld_CurrentOutput1.ToString() };

                    Values.Add(value0);
                    Values.Add(value1);

                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(Values);

                    #endregion
                }
                // A new client is created on every press, with the text box content as its address
                // and the library's default port and station. Nothing carries over from one press
                // to the next.
                modbus = new ModbusTcpNet(TB_Modbus.Text);
                
                // Only IsSuccess of the connect result is kept. The 30 ms pause after it happens
                // whether or not the connection succeeded.
                bool connected = modbus.ConnectServer().IsSuccess;
                Thread.Sleep(30);

              
                if (connected)
                {
                    #region Weld ON

                    // Var_Name serves as both a switch and a lookup key. Only the exact text -1
                    // disables the slot, and any other value is converted to a 16-bit integer and
                    // used to look up ModbusSetting. A non-numeric or out-of-range value throws,
                    // and the catch then closes the connection after the earlier slots were
                    // already written.
                    if (Variables_WireForward[5].Var_Name != "-1")
                    {
                        int VariablesTmp_5 = Convert.ToInt16(Variables_WireForward[5].Var_Name);
                        // Modbus_Type selects how the slot is written: 0 writes a 16-bit register,
                        // 1 writes a coil, and any other type writes nothing for this slot.
                        if (ModbusSetting[VariablesTmp_5].Modbus_Type == 0)
                        {
                            // Register value = round(Var_Data * Modbus_ScaleMul +
                            // Modbus_ScaleAdd), cast to ushort and written at Modbus_Address,
                            // passed as a string. For example, Var_Data 12.5 with multiplier 10
                            // and offset 0 writes 125. Math.Round rounds halves to even, so 2.5
                            // writes 2 and 3.5 writes 4. The scaled result has to lie within 0 to
                            // 65535 to fit the register.
                            modbus.Write(((ModbusSetting[VariablesTmp_5].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_WireForward[5].Var_Data)) * ModbusSetting[VariablesTmp_5].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_5].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_5].Modbus_Type == 1)
                        {
                            // The coil value is the rounded number converted to bool, so any
                            // nonzero result is true. For example, 0.4 gives false, 0.6 gives
                            // true, 0.5 rounds to 0 and gives false, and -1 gives true. The scale
                            // factors are not applied to coils.
                            modbus.Write(((ModbusSetting[VariablesTmp_5].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_WireForward[5].Var_Data))));
                        }
                    }
                    #endregion

                    #region Weld Voltage
                    // The voltage slot at position 6 follows the same routing and scaling rules as
                    // position 5; only the list position differs.
                    if (Variables_WireForward[6].Var_Name != "-1")
                    {
                        int VariablesTmp_6 = Convert.ToInt16(Variables_WireForward[6].Var_Name);
                        if (ModbusSetting[VariablesTmp_6].Modbus_Type == 0)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_6].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_WireForward[6].Var_Data)) * ModbusSetting[VariablesTmp_6].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_6].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_6].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_6].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_WireForward[6].Var_Data))));
                        }
                    }
                    #endregion

                    #region Weld Current
                    // Slots are written one after another in list order, so the device receives
                    // Weld ON first and Use Curve last.
                    if (Variables_WireForward[7].Var_Name != "-1")
                    {
                        int VariablesTmp_7 = Convert.ToInt16(Variables_WireForward[7].Var_Name);
                        if (ModbusSetting[VariablesTmp_7].Modbus_Type == 0)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_7].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_WireForward[7].Var_Data)) * ModbusSetting[VariablesTmp_7].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_7].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_7].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_7].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_WireForward[7].Var_Data))));
                        }
                    }
                    #endregion

                    #region Weld Power
                    if (Variables_WireForward[8].Var_Name != "-1")
                    {
                        int VariablesTmp_8 = Convert.ToInt16(Variables_WireForward[8].Var_Name);
                        if (ModbusSetting[VariablesTmp_8].Modbus_Type == 0)
                        {
                            // Write returns a result object that is not inspected, so a refused
                            // write that does not throw still lets the remaining slots be
                            // attempted.
                            modbus.Write(((ModbusSetting[VariablesTmp_8].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_WireForward[8].Var_Data)) * ModbusSetting[VariablesTmp_8].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_8].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_8].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_8].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_WireForward[8].Var_Data))));
                        }
                    }
                    #endregion

                    #region Weld Use Curve
                    if (Variables_WireForward[9].Var_Name != "-1")
                    {
                        int VariablesTmp_9 = Convert.ToInt16(Variables_WireForward[9].Var_Name);
                        if (ModbusSetting[VariablesTmp_9].Modbus_Type == 0)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_9].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_WireForward[9].Var_Data)) * ModbusSetting[VariablesTmp_9].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_9].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_9].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_9].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_WireForward[9].Var_Data))));
                        }
                    }
                    #endregion

                    modbus.ConnectClose();
                }
                else
                {
                    // A failed connection only shows this message. The virtual outputs and project
                    // variables written above keep their new values.
                    MessageBox.Show("Connect Error!");
                } 
                

            }
            catch (Exception ex)
            {
                // Reached for any exception from the robot-side steps or the Modbus writes. The
                // message shows the exception text under this test's name.
                modbus?.ConnectClose();
                MessageBox.Show("Test WireForward Error: \n" + ex.Message);
            }
        }
        /// <summary>
        /// Same sequence as TestWireForward_MouseUp, driven by IO_WireBackward_D, formula slots
        /// Variables[24] and [25], and positions 5 to 9 of Variables_WireBackward. Both handlers
        /// write into the same fields and the same project variable names, so whichever test ran
        /// last sets fWeld_VoltageOutput1 and fWeld_CurrentOutput1.
        /// </summary>
        private void TestWireBackward_MouseUp(object sender, EventArgs e)
        {
            bTestModbus = false;
            Thread.Sleep(80);
            HslCommunication.ModBus.ModbusTcpNet modbus = null;
            try
            {
                if (TMNodeEditor != null)
                {
                    // Outputs are written by position, so this list and the forward list address
                    // the same virtual outputs. An output whose entry here is false keeps whatever
                    // the previous test left on it.
                    for (int i = 0; i < IO_WireBackward_D.Count; i++)
                    {
                        if (IO_WireBackward_D[i].IO_Value == true)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.VirtualOut, 0, i, true);
                        }
                        else if (IO_WireBackward_D[i].IO_Value == null)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.VirtualOut, 0, i, false);
                        }
                    }

                    #region 計算Weld Output 1  

                    // The placeholder must match exactly, including case, because string.Replace
                    // with two strings does an ordinal, case-sensitive match.
                    string expr1 = Variables[24].Var_Data.Replace("var_Weld_VoltageTarget1", fWeld_VoltageTarget1.ToString());
                    DataTable dt1 = new DataTable();
                    String ss1 = dt1.Compute(expr1, null).ToString();
                    fWeld_VoltageOutput1 = float.Parse(ss1);

                    string expr2 = Variables[25].Var_Data.Replace("var_Weld_CurrentTarget1", fWeld_CurrentTarget1.ToString());
                    DataTable dt2 = new DataTable();
                    String ss2 = dt2.Compute(expr2, null).ToString();
                    fWeld_CurrentOutput1 = float.Parse(ss2);

                    List<string[]> Values = new List<string[]>();

                    string[] value0 = { "var_Weld_VoltageOutput1", fWeld_VoltageOutput1.ToString() };

                    string[] value1 = { "var_Weld_CurrentOutput1", fWeld_CurrentOutput1.ToString() };

                    Values.Add(value0);
                    Values.Add(value1);

                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(Values);

                    #endregion
                   
                }

                // The connection opens only after the robot-side steps, so a formula error means
                // the device is never contacted.
                modbus = new ModbusTcpNet(TB_Modbus.Text);
                
                bool connected = modbus.ConnectServer().IsSuccess;
                Thread.Sleep(30);

              
                if (connected)
                {
                    #region Weld ON
                    // Positions 5 to 9 map to Weld ON, voltage, current, power and use curve. Each
                    // position looks up the shared ModbusSetting table by its own Var_Name, so two
                    // positions with the same Var_Name write to the same address.
                    if (Variables_WireBackward[5].Var_Name != "-1")
                    {
                        int VariablesTmp_5 = Convert.ToInt16(Variables_WireBackward[5].Var_Name);
                        if (ModbusSetting[VariablesTmp_5].Modbus_Type == 0)
                        {
                            // The offset is added after multiplying. With multiplier 1 and offset
                            // 100, Var_Data 20 writes 120; with multiplier 2 and offset 100, it
                            // writes 140.
                            modbus.Write(((ModbusSetting[VariablesTmp_5].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_WireBackward[5].Var_Data)) * ModbusSetting[VariablesTmp_5].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_5].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_5].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_5].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_WireBackward[5].Var_Data))));
                        }
                    }
                    #endregion

                    #region Weld Voltage
                    if (Variables_WireBackward[6].Var_Name != "-1")
                    {
                        int VariablesTmp_6 = Convert.ToInt16(Variables_WireBackward[6].Var_Name);
                        if (ModbusSetting[VariablesTmp_6].Modbus_Type == 0)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_6].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_WireBackward[6].Var_Data)) * ModbusSetting[VariablesTmp_6].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_6].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_6].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_6].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_WireBackward[6].Var_Data))));
                        }
                    }
                    #endregion

                    #region Weld Current
                    if (Variables_WireBackward[7].Var_Name != "-1")
                    {
                        int VariablesTmp_7 = Convert.ToInt16(Variables_WireBackward[7].Var_Name);
                        if (ModbusSetting[VariablesTmp_7].Modbus_Type == 0)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_7].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_WireBackward[7].Var_Data)) * ModbusSetting[VariablesTmp_7].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_7].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_7].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_7].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_WireBackward[7].Var_Data))));
                        }
                    }
                    #endregion

                    #region Weld Power
                    if (Variables_WireBackward[8].Var_Name != "-1")
                    {
                        int VariablesTmp_8 = Convert.ToInt16(Variables_WireBackward[8].Var_Name);
                        if (ModbusSetting[VariablesTmp_8].Modbus_Type == 0)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_8].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_WireBackward[8].Var_Data)) * ModbusSetting[VariablesTmp_8].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_8].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_8].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_8].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_WireBackward[8].Var_Data))));
                        }
                    }
                    #endregion

                    #region Weld Use Curve
                    if (Variables_WireBackward[9].Var_Name != "-1")
                    {
                        int VariablesTmp_9 = Convert.ToInt16(Variables_WireBackward[9].Var_Name);
                        if (ModbusSetting[VariablesTmp_9].Modbus_Type == 0)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_9].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_WireBackward[9].Var_Data)) * ModbusSetting[VariablesTmp_9].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_9].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_9].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_9].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_WireBackward[9].Var_Data))));
                        }
                    }
                    #endregion

                    modbus.ConnectClose();
                }
                else
                {
                    MessageBox.Show("Connect Error!");
                } 
                

            }
            catch (Exception ex)
            {
                // This also covers conversion errors after connecting, such as a Var_Data that
                // Convert.ToSingle cannot read under the current culture.
                modbus?.ConnectClose();
                MessageBox.Show("Test WireBackward Error: \n" + ex.Message);
            }
        }
        /// <summary>
        /// Same sequence for the gas test, using IO_Gas_D, formula slots Variables[28] and [29],
        /// and positions 5 to 9 of Variables_Gas.
        /// </summary>
        private void TestGas_MouseUp(object sender, EventArgs e)
        {
            bTestModbus = false;
            Thread.Sleep(80);

            HslCommunication.ModBus.ModbusTcpNet modbus = null;
            try
            {
                if (TMNodeEditor != null)
                {
                    // An empty IO_Gas_D writes no outputs, and the handler goes straight to the
                    // formulas.
                    for (int i = 0; i < IO_Gas_D.Count; i++)
                    {
                        if (IO_Gas_D[i].IO_Value == true)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.VirtualOut, 0, i, true);
                        }
                        else if (IO_Gas_D[i].IO_Value == null)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.VirtualOut, 0, i, false);
                        }
                    }

                    #region 計算Weld Output 1  

                    // Variables must hold at least 30 entries for this pair. A shorter list throws
                    // at one of these two lookups, nothing is published, and the Modbus part is
                    // skipped.
                    string expr1 = Variables[28].Var_Data.Replace("var_Weld_VoltageTarget1", fWeld_VoltageTarget1.ToString());
                    DataTable dt1 = new DataTable();
                    String ss1 = dt1.Compute(expr1, null).ToString();
                    fWeld_VoltageOutput1 = float.Parse(ss1);

                    string expr2 = Variables[29].Var_Data.Replace("var_Weld_CurrentTarget1", fWeld_CurrentTarget1.ToString());
                    DataTable dt2 = new DataTable();
                    String ss2 = dt2.Compute(expr2, null).ToString();
                    fWeld_CurrentOutput1 = float.Parse(ss2);

                    List<string[]> Values = new List<string[]>();

                    string[] value0 = { "var_Weld_VoltageOutput1", fWeld_VoltageOutput1.ToString() };

                    string[] value1 = { "var_Weld_CurrentOutput1", fWeld_CurrentOutput1.ToString() };

                    Values.Add(value0);
                    Values.Add(value1);

                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(Values);

                    #endregion
                   
                }
                // The address is read from TB_Modbus at the moment of the press, so an edit to the
                // text box applies to the next test with no other step.
                modbus = new ModbusTcpNet(TB_Modbus.Text);
                
                bool connected = modbus.ConnectServer().IsSuccess;
                Thread.Sleep(30);

              
                if (connected)
                {
                    #region Weld ON
                    // Var_Name is compared as text before conversion. Convert.ToInt16 throws for
                    // numbers outside -32768 to 32767, and that ends the handler in the catch.
                    if (Variables_Gas[5].Var_Name != "-1")
                    {
                        int VariablesTmp_5 = Convert.ToInt16(Variables_Gas[5].Var_Name);
                        if (ModbusSetting[VariablesTmp_5].Modbus_Type == 0)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_5].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_Gas[5].Var_Data)) * ModbusSetting[VariablesTmp_5].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_5].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_5].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_5].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_Gas[5].Var_Data))));
                        }                        
                    }
                    #endregion

                    #region Weld Voltage
                    if (Variables_Gas[6].Var_Name != "-1")
                    {
                        int VariablesTmp_6 = Convert.ToInt16(Variables_Gas[6].Var_Name);
                        if (ModbusSetting[VariablesTmp_6].Modbus_Type == 0)
                        {
                            // Register example for the voltage slot: Var_Data 24.2 with multiplier
                            // 10 and offset 0 scales to 242.
                            modbus.Write(((ModbusSetting[VariablesTmp_6].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_Gas[6].Var_Data)) * ModbusSetting[VariablesTmp_6].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_6].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_6].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_6].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_Gas[6].Var_Data))));
                        }
                    }
                    #endregion

                    #region Weld Current
                    if (Variables_Gas[7].Var_Name != "-1")
                    {
                        int VariablesTmp_7 = Convert.ToInt16(Variables_Gas[7].Var_Name);
                        if (ModbusSetting[VariablesTmp_7].Modbus_Type == 0)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_7].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_Gas[7].Var_Data)) * ModbusSetting[VariablesTmp_7].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_7].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_7].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_7].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_Gas[7].Var_Data))));
                        }
                    }
                    #endregion

                    #region Weld Power
                    if (Variables_Gas[8].Var_Name != "-1")
                    {
                        int VariablesTmp_8 = Convert.ToInt16(Variables_Gas[8].Var_Name);
                        if (ModbusSetting[VariablesTmp_8].Modbus_Type == 0)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_8].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_Gas[8].Var_Data)) * ModbusSetting[VariablesTmp_8].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_8].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_8].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_8].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_Gas[8].Var_Data))));
                        }
                    }
                    #endregion

                    #region Weld Use Curve
                    if (Variables_Gas[9].Var_Name != "-1")
                    {
                        int VariablesTmp_9 = Convert.ToInt16(Variables_Gas[9].Var_Name);
                        if (ModbusSetting[VariablesTmp_9].Modbus_Type == 0)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_9].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_Gas[9].Var_Data)) * ModbusSetting[VariablesTmp_9].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_9].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_9].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_9].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_Gas[9].Var_Data))));
                        }
                    }
                    #endregion

                    modbus.ConnectClose();
                }
                else
                {
                    MessageBox.Show("Connect Error!");
                } 
                

            }
            catch (Exception ex)
            {
                modbus?.ConnectClose();
                // Same error path as the other tests, labelled for gas.
                MessageBox.Show("Test Gas Error: \n" + ex.Message);
            }
        }
        /// <summary>
        /// Arc A test, same sequence, with its own inputs: IO list IO_ArcA_Off, formula slots
        /// Variables[16] and [17], and positions 10 to 14 of Variables_ArcA instead of 5 to 9. The
        /// locals VariablesTmp_5 to VariablesTmp_9 keep the names used in the other handlers and do
        /// not match these positions.
        /// </summary>
        private void TestArcA_MouseUp(object sender, EventArgs e)
        {
            bTestModbus = false;
            Thread.Sleep(80);

            HslCommunication.ModBus.ModbusTcpNet modbus = null;
            try
            {
                if (TMNodeEditor != null)
                {
                    // IO_ArcA_Off drives the outputs here. As in the other tests, false entries
                    // leave their output untouched and null entries clear it.
                    for (int i = 0; i < IO_ArcA_Off.Count; i++)
                    {
                        if (IO_ArcA_Off[i].IO_Value == true)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.VirtualOut, 0, i, true);
                        }
                        else if (IO_ArcA_Off[i].IO_Value == null)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.VirtualOut, 0, i, false);
                        }
                    }

                    #region 計算Weld Output 1  

                    // Variables must hold at least 18 entries for this pair of formulas.
                    string expr1 = Variables[16].Var_Data.Replace("var_Weld_VoltageTarget1", fWeld_VoltageTarget1.ToString());
                    DataTable dt1 = new DataTable();
                    String ss1 = dt1.Compute(expr1, null).ToString();
                    fWeld_VoltageOutput1 = float.Parse(ss1);

                    string expr2 = Variables[17].Var_Data.Replace("var_Weld_CurrentTarget1", fWeld_CurrentTarget1.ToString());
                    DataTable dt2 = new DataTable();
                    String ss2 = dt2.Compute(expr2, null).ToString();
                    fWeld_CurrentOutput1 = float.Parse(ss2);

                    List<string[]> Values = new List<string[]>();

                    string[] value0 = { "var_Weld_VoltageOutput1", fWeld_VoltageOutput1.ToString() };

                    string[] value1 = { "var_Weld_CurrentOutput1", fWeld_CurrentOutput1.ToString() };

                    Values.Add(value0);
                    Values.Add(value1);

                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(Values);

                    #endregion
                   
                }
                modbus = new ModbusTcpNet(TB_Modbus.Text);
                
                bool connected = modbus.ConnectServer().IsSuccess;
                Thread.Sleep(30);

              
                if (connected)
                {
                    #region Weld ON
                    // Position 10 fills the Weld ON role that position 5 has in the other lists,
                    // and positions 11 to 14 follow in the same order.
                    if (Variables_ArcA[10].Var_Name != "-1")
                    {
                        int VariablesTmp_5 = Convert.ToInt16(Variables_ArcA[10].Var_Name);
                        if (ModbusSetting[VariablesTmp_5].Modbus_Type == 0)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_5].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_ArcA[10].Var_Data)) * ModbusSetting[VariablesTmp_5].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_5].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_5].Modbus_Type == 1)
                        {
                            // Coil example: Var_Data 1 writes true and 0 writes false. Any value
                            // that rounds to a nonzero number writes true.
                            modbus.Write(((ModbusSetting[VariablesTmp_5].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcA[10].Var_Data))));
                        }
                    }
                    #endregion

                    #region Weld Voltage
                    if (Variables_ArcA[11].Var_Name != "-1")
                    {
                        int VariablesTmp_6 = Convert.ToInt16(Variables_ArcA[11].Var_Name);
                        if (ModbusSetting[VariablesTmp_6].Modbus_Type == 0)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_6].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_ArcA[11].Var_Data)) * ModbusSetting[VariablesTmp_6].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_6].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_6].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_6].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcA[11].Var_Data))));
                        }
                    }
                    #endregion

                    #region Weld Current
                    if (Variables_ArcA[12].Var_Name != "-1")
                    {
                        int VariablesTmp_7 = Convert.ToInt16(Variables_ArcA[12].Var_Name);
                        if (ModbusSetting[VariablesTmp_7].Modbus_Type == 0)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_7].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_ArcA[12].Var_Data)) * ModbusSetting[VariablesTmp_7].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_7].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_7].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_7].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcA[12].Var_Data))));
                        }
                    }
                    #endregion

                    #region Weld Power
                    if (Variables_ArcA[13].Var_Name != "-1")
                    {
                        int VariablesTmp_8 = Convert.ToInt16(Variables_ArcA[13].Var_Name);
                        if (ModbusSetting[VariablesTmp_8].Modbus_Type == 0)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_8].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_ArcA[13].Var_Data)) * ModbusSetting[VariablesTmp_8].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_8].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_8].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_8].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcA[13].Var_Data))));
                        }
                    }
                    #endregion

                    #region Weld Use Curve
                    if (Variables_ArcA[14].Var_Name != "-1")
                    {
                        int VariablesTmp_9 = Convert.ToInt16(Variables_ArcA[14].Var_Name);
                        if (ModbusSetting[VariablesTmp_9].Modbus_Type == 0)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_9].Modbus_Address).ToString()), (ushort)Math.Round((Convert.ToSingle(Variables_ArcA[14].Var_Data)) * ModbusSetting[VariablesTmp_9].Modbus_ScaleMul + (ModbusSetting[VariablesTmp_9].Modbus_ScaleAdd)));
                        }
                        else if (ModbusSetting[VariablesTmp_9].Modbus_Type == 1)
                        {
                            modbus.Write(((ModbusSetting[VariablesTmp_9].Modbus_Address).ToString()), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcA[14].Var_Data))));
                        }
                    }
                    #endregion

                    // Closed here after all five slots have been processed without an exception;
                    // on an exception the catch closes it.
                    modbus.ConnectClose();
                }
                else
                {
                    MessageBox.Show("Connect Error!");
                } 
                

            }
            catch (Exception ex)
            {
                modbus?.ConnectClose();
                // Same error path as the other tests, labelled for arc A.
                MessageBox.Show("Test ArcA Error: \n" + ex.Message);
            }            
        }
    }
}
