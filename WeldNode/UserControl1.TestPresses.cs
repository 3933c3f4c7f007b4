/*
 * Test buttons for gas, arc A and arc B in a TMcraft node control, plus a worker loop that keeps
 * resending wire-backward values. Each click handler first sets robot digital outputs from an IO
 * list. It then evaluates two expression strings from Variables into the voltage and current
 * output fields and pushes both into project variables. Last, it starts a worker thread that opens
 * a Modbus TCP connection to the address typed in TB_Modbus on port 502. That thread rewrites up
 * to five mapped values every 50 ms. The handlers and workers share regIP, bTestModbus and
 * thTestModbus, which must be set in that order before the thread starts.
 */
using HslCommunication;
using HslCommunication.ModBus;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Data;

namespace WeldNode
{
    public partial class UserControl1 : UserControl, TMcraft.ITMcraftNodeEntry
    {
        /// <summary>
        /// The resend thread started last. A resend loop runs only while it is this thread, so a
        /// new test press ends the loop of the one before.
        /// </summary>
        static volatile Thread thTestModbus;

        /// <summary>
        /// Runs on a worker thread. It rewrites up to five wire-backward values to the welder every
        /// 50 ms until bTestModbus is cleared or another resend thread starts.
        /// </summary>
        private void TestWireBackward_Modbus()
        {
            // Declared outside the try so the catch can close a connection opened before a later
            // failure; it stays null if the constructor throws, hence the null-conditional close
            // in the catch.
            ModbusTcpNet modbusTcpNet = null;
            try
            {
                // regIP is read once here, so a later press that changes it affects only the
                // thread that press starts, not this one.
                modbusTcpNet = new ModbusTcpNet(regIP, 502);
                bool connected = modbusTcpNet.ConnectServer().IsSuccess;
                // The 30 ms pause happens whether or not the connection succeeded.
                Thread.Sleep(30);
                if (connected)
                {
                    // The loop runs until other code sets bTestModbus to false or a later press
                    // starts another resend thread; the connection is closed on that exit or in
                    // the catch.
                    while (bTestModbus && thTestModbus == Thread.CurrentThread)
                    {
                        // A Var_Name of "-1" marks an unused slot. Any other value is, as text, an
                        // index into ModbusSetting. All five slots are read again on each pass, so
                        // a change made elsewhere to Variables_WireBackward reaches the device
                        // within one cycle.
                        if (Variables_WireBackward[0].Var_Name != "-1")
                        {
                            // Convert.ToInt16 throws on text that is not a whole number in short
                            // range; that ends up in the catch and stops the loop.
                            int v = Convert.ToInt16(Variables_WireBackward[0].Var_Name);
                            // Type 0 writes a register: Var_Data times Modbus_ScaleMul plus
                            // Modbus_ScaleAdd, rounded and cast to ushort. For example, "12.5"
                            // with ScaleMul 10 and ScaleAdd 0 gives 125. Type 1 writes a coil:
                            // Var_Data rounded, with 0 giving false and anything else true. Any
                            // other type writes nothing for this slot.
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_WireBackward[0].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_WireBackward[0].Var_Data))));
                        }
                        // Same steps as slot 0. Math.Round rounds halves to even, so a coil value
                        // of "0.5" becomes 0 and writes false, while "1.5" becomes 2 and writes
                        // true.
                        if (Variables_WireBackward[1].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_WireBackward[1].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_WireBackward[1].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_WireBackward[1].Var_Data))));
                        }
                        // Slot 2 follows the same skip, index and scaling rules.
                        if (Variables_WireBackward[2].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_WireBackward[2].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_WireBackward[2].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_WireBackward[2].Var_Data))));
                        }
                        // Slot 3 follows the same skip, index and scaling rules.
                        if (Variables_WireBackward[3].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_WireBackward[3].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_WireBackward[3].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_WireBackward[3].Var_Data))));
                        }
                        // Slot 4 is the last slot read; the Variables_WireBackward list must hold
                        // at least five entries or indexing throws into the catch.
                        if (Variables_WireBackward[4].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_WireBackward[4].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_WireBackward[4].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_WireBackward[4].Var_Data))));
                        }
                        // With no pause the loop would send writes back to back. At 50 ms plus
                        // write time, each mapped address is rewritten somewhat under 20 times a
                        // second.
                        Thread.Sleep(50);
                    }
                    // Reached only when the loop condition turns false, that is, when the flag is
                    // cleared or a newer resend thread has been recorded.
                    modbusTcpNet.ConnectClose();
                }
                else
                {
                    // A failed connect ends this thread with no retry; a new press starts a fresh
                    // attempt.
                    MessageBox.Show("Connect Error!");
                }
            }
            catch (Exception ex)
            {
                // Any failure in a write or a conversion ends the resend loop for good and closes
                // its connection. Pressing the test button again starts a new thread and a new
                // connection.
                modbusTcpNet?.ConnectClose();
                // The message is shown from the worker thread, after the connection has been
                // closed.
                MessageBox.Show("Test WireBackward Alive Error: \n" + ex.Message);
            }
        }
        /// <summary>
        /// Handles the gas test press. It sets gas outputs, computes the voltage and current
        /// outputs from the gas expressions and publishes them, then starts the gas resend thread.
        /// </summary>
        private void TestGas_Click(object sender, EventArgs e)
        {
            Thread th;
            // Without a node editor the IO and variable steps are skipped, but the Modbus resend
            // thread below still starts.
            if(TMNodeEditor != null)
            {
                try
                {
                    // Entry i of IO_Gas drives digital output i on module 0. A value of true
                    // switches it on and null switches it off. A value of false writes nothing and
                    // leaves the output as it was.
                    for (int i = 0; i < IO_Gas.Count; i++)
                    {
                        if (IO_Gas[i].IO_Value == true)
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.OUTPUT, 0, i, true);
                        else if (IO_Gas[i].IO_Value == null)
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.OUTPUT, 0, i, false);
                    }
                    // Variables[8].Var_Data is expression text. Its placeholder is replaced by the
                    // voltage target's text, then DataTable.Compute evaluates it. For example,
                    // "var_Weld_VoltageTarget1 * 1.1" with a target of 20 becomes "20 * 1.1" and
                    // yields 22. Text Compute cannot evaluate, or a result float.Parse rejects,
                    // throws into the catch below.
                    string voltageExpr = Variables[8].Var_Data.Replace("var_Weld_VoltageTarget1", fWeld_VoltageTarget1.ToString());
                    var voltageResult = new DataTable().Compute(voltageExpr, null);
                    fWeld_VoltageOutput1 = float.Parse(voltageResult.ToString());
                    // Variables[9] holds the current expression; the same placeholder scheme
                    // applies, using the current target.
                    string currentExpr = Variables[9].Var_Data.Replace("var_Weld_CurrentTarget1", fWeld_CurrentTarget1.ToString());
                    var currentResult = new DataTable().Compute(currentExpr, null);
                    fWeld_CurrentOutput1 = float.Parse(currentResult.ToString());

                    // Each array is a name and value-text pair; both pairs are sent in one call.
                    List<string[]> outputValues = new List<string[]>();
                    string[] voltageOut = { "var_Weld_VoltageOutput1", fWeld_VoltageOutput1.ToString() };
                    string[] currentOut = { "var_Weld_CurrentOutput1", fWeld_CurrentOutput1.ToString() };
                    outputValues.Add(voltageOut);
                    outputValues.Add(currentOut);
                    // This call comes after both computations, so if either one throws, neither
                    // project variable is changed.
                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(outputValues);
                }
                catch (Exception ex)
                {
                    // A failure here only shows a message. The handler still goes on to start the
                    // Modbus thread with whatever IO writes already happened.
                    MessageBox.Show("Test Gas Error: \n" + ex.Message);
                }
            }
            // Copied before the thread is created so the new thread connects to the address shown
            // at the time of this press.
            regIP = TB_Modbus.Text;
            th = new Thread(TestGas_Modbus);
            // The flag must be true before Start; otherwise the loop could see false and exit at
            // once. Each press starts another thread with its own connection; recording it in
            // thTestModbus ends the loop of any thread started before.
            bTestModbus = true;
            thTestModbus = th;
            th.Start();
        }

        /// <summary>
        /// Resends the five Variables_Gas slots. Connection, loop exit, scaling and error handling
        /// follow the same rules as the wire-backward worker.
        /// </summary>
        private void TestGas_Modbus()
        {
            ModbusTcpNet modbusTcpNet = null;
            try
            {
                modbusTcpNet = new ModbusTcpNet(regIP, 502);
                bool connected = modbusTcpNet.ConnectServer().IsSuccess;
                Thread.Sleep(30);
                if (connected)
                {
                    // Exits when bTestModbus is cleared or a later press of any test button
                    // records its own thread in thTestModbus.
                    while (bTestModbus && thTestModbus == Thread.CurrentThread)
                    {
                        // Skip rule and slot-to-ModbusSetting mapping are as for the wire-backward
                        // slots. A register value outside 0 to 65535 after scaling does not fit
                        // the ushort cast.
                        if (Variables_Gas[0].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_Gas[0].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_Gas[0].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_Gas[0].Var_Data))));
                        }
                        // Slot 1 uses the same skip, index and scaling rules.
                        if (Variables_Gas[1].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_Gas[1].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_Gas[1].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_Gas[1].Var_Data))));
                        }
                        // Slot 2 uses the same skip, index and scaling rules.
                        if (Variables_Gas[2].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_Gas[2].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_Gas[2].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_Gas[2].Var_Data))));
                        }
                        // Slot 3 uses the same skip, index and scaling rules.
                        if (Variables_Gas[3].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_Gas[3].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_Gas[3].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_Gas[3].Var_Data))));
                        }
                        // Slot 4 is the last; Variables_Gas must hold at least five entries.
                        if (Variables_Gas[4].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_Gas[4].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_Gas[4].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_Gas[4].Var_Data))));
                        }
                        // The 50 ms wait sets the resend period.
                        Thread.Sleep(50);
                    }
                    // Closed here on a normal exit; the catch covers exits by exception.
                    modbusTcpNet.ConnectClose();
                }
                else
                {
                    // No loop runs and no retry follows when the connect fails.
                    MessageBox.Show("Connect Error!");
                }
            }
            catch (Exception ex)
            {
                // The connection may be null if the constructor threw before assignment.
                modbusTcpNet?.ConnectClose();
                // The message names the gas loop so it can be told apart from the click handler's
                // own error message.
                MessageBox.Show("Test Gas Alive Error: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Handles the arc A test press. It works like the gas handler, but uses IO_ArcA_On and the
        /// expressions in Variables[12] and Variables[13].
        /// </summary>
        private void TestArcA_Click(object sender, EventArgs e)
        {
            Thread th;
            if (TMNodeEditor != null)
            {
                try
                {
                    // Entry i drives output i on module 0: true switches it on, null switches it
                    // off, and false leaves it unchanged.
                    for (int i = 0; i < IO_ArcA_On.Count; i++)
                    {
                        if (IO_ArcA_On[i].IO_Value == true)
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.OUTPUT, 0, i, true);
                        else if (IO_ArcA_On[i].IO_Value == null)
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.OUTPUT, 0, i, false);
                    }
                    // Results land in the same fVoltage and fCurrent output fields and project
                    // variables used by the gas and arc B handlers, so the most recent press
                    // decides their values.
                    string voltageExpr = Variables[12].Var_Data.Replace("var_Weld_VoltageTarget1", fWeld_VoltageTarget1.ToString());
                    var voltageResult = new DataTable().Compute(voltageExpr, null);
                    fWeld_VoltageOutput1 = float.Parse(voltageResult.ToString());
                    // The placeholder is replaced by fWeld_CurrentTarget1 as read at the time of
                    // this press.
                    string currentExpr = Variables[13].Var_Data.Replace("var_Weld_CurrentTarget1", fWeld_CurrentTarget1.ToString());
                    var currentResult = new DataTable().Compute(currentExpr, null);
                    fWeld_CurrentOutput1 = float.Parse(currentResult.ToString());


                    List<string[]> outputValues = new List<string[]>();
                    string[] voltageOut = { "var_Weld_VoltageOutput1", fWeld_VoltageOutput1.ToString() };
                    string[] currentOut = { "var_Weld_CurrentOutput1", fWeld_CurrentOutput1.ToString() };
                    outputValues.Add(voltageOut);
                    outputValues.Add(currentOut);
                    // Both values go out together only if both expressions evaluated without
                    // throwing.
                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(outputValues);
                }
                catch (Exception ex)
                {
                    // After this message the handler still starts the Modbus thread below.
                    MessageBox.Show("Test ArcA Error: \n" + ex.Message);
                }
            }
            // regIP is shared by all test buttons; this press overwrites it for the thread it is
            // about to start.
            regIP = TB_Modbus.Text;
            th = new Thread(TestArcA_Modbus);
            // Same ordering as in the gas handler: the flag and thread record are set before
            // Start, so the older loop stops on its next check.
            bTestModbus = true;
            thTestModbus = th;
            th.Start();
        }

        /// <summary>
        /// Resends the five Variables_ArcA slots every 50 ms until bTestModbus is cleared or a
        /// newer resend thread is recorded.
        /// </summary>
        private void TestArcA_Modbus()
        {
            ModbusTcpNet modbusTcpNet = null;
            try
            {
                modbusTcpNet = new ModbusTcpNet(regIP, 502);
                bool connected = modbusTcpNet.ConnectServer().IsSuccess;
                Thread.Sleep(30);
                if (connected)
                {
                    // Both conditions are checked once per pass, so an older loop can finish one
                    // more full round of writes after a new press.
                    while (bTestModbus && thTestModbus == Thread.CurrentThread)
                    {
                        // A slot with Var_Name "-1" is skipped; otherwise Var_Name is the
                        // ModbusSetting index as text.
                        if (Variables_ArcA[0].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_ArcA[0].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_ArcA[0].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcA[0].Var_Data))));
                        }
                        if (Variables_ArcA[1].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_ArcA[1].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_ArcA[1].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcA[1].Var_Data))));
                        }
                        if (Variables_ArcA[2].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_ArcA[2].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_ArcA[2].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcA[2].Var_Data))));
                        }
                        if (Variables_ArcA[3].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_ArcA[3].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_ArcA[3].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcA[3].Var_Data))));
                        }
                        if (Variables_ArcA[4].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_ArcA[4].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_ArcA[4].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcA[4].Var_Data))));
                        }
                        // The pause between full rounds of up to five writes.
                        Thread.Sleep(50);
                    }
                    // Closed only after the loop ends normally.
                    modbusTcpNet.ConnectClose();
                }
                else
                {
                    // Shown from the worker thread; the thread then ends.
                    MessageBox.Show("Connect Error!");
                }
            }
            catch (Exception ex)
            {
                // Any exception stops this thread's resend loop and closes its connection.
                modbusTcpNet?.ConnectClose();
                MessageBox.Show("Test ArcA Alive Error: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Handles the arc B test press. It works like the gas handler, but uses IO_ArcB_On and the
        /// expressions in Variables[38] and Variables[39].
        /// </summary>
        private void TestArcB_Click(object sender, EventArgs e)
        {
            Thread th;
            if (TMNodeEditor != null)
            {
                try
                {
                    // Entry i drives output i on module 0. True switches it on, null switches it
                    // off, and false leaves it as it was.
                    for (int i = 0; i < IO_ArcB_On.Count; i++)
                    {
                        if (IO_ArcB_On[i].IO_Value == true)
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.OUTPUT, 0, i, true);
                        else if (IO_ArcB_On[i].IO_Value == null)
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.OUTPUT, 0, i, false);
                    }
                    // The voltage placeholder is replaced with the target's text before
                    // evaluation. A target of 18 and the text "var_Weld_VoltageTarget1 + 2" give
                    // "18 + 2", which computes to 20.
                    string voltageExpr = Variables[38].Var_Data.Replace("var_Weld_VoltageTarget1", fWeld_VoltageTarget1.ToString());
                    var voltageResult = new DataTable().Compute(voltageExpr, null);
                    fWeld_VoltageOutput1 = float.Parse(voltageResult.ToString());
                    string currentExpr = Variables[39].Var_Data.Replace("var_Weld_CurrentTarget1", fWeld_CurrentTarget1.ToString());
                    var currentResult = new DataTable().Compute(currentExpr, null);
                    fWeld_CurrentOutput1 = float.Parse(currentResult.ToString());
                    
                    List<string[]> outputValues = new List<string[]>();
                    string[] voltageOut = { "var_Weld_VoltageOutput1", fWeld_VoltageOutput1.ToString() };
                    string[] currentOut = { "var_Weld_CurrentOutput1", fWeld_CurrentOutput1.ToString() };
                    outputValues.Add(voltageOut);
                    outputValues.Add(currentOut);
                    // Both values are published together after both expressions have evaluated.
                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(outputValues);
                }
                catch (Exception ex)
                {
                    // A failure here does not stop the Modbus thread from starting below.
                    MessageBox.Show("Test ArcB Error: \n" + ex.Message);
                }
            }
            regIP = TB_Modbus.Text;
            th = new Thread(TestArcB_Modbus);
            // Setting the flag and the thread record before Start keeps the new loop from exiting
            // at once and ends the previous one.
            bTestModbus = true;
            thTestModbus = th;
            th.Start();
        }
        /// <summary>
        /// Resends the five Variables_ArcB slots, using the same connection, loop-exit, scaling and
        /// error rules as the other resend workers.
        /// </summary>
        private void TestArcB_Modbus()
        {
            ModbusTcpNet modbusTcpNet = null;
            try
            {
                modbusTcpNet = new ModbusTcpNet(regIP, 502);
                bool connected = modbusTcpNet.ConnectServer().IsSuccess;
                Thread.Sleep(30);
                if (connected)
                {
                    // Exits when bTestModbus is false or a later press has stored a different
                    // thread in thTestModbus.
                    while (bTestModbus && thTestModbus == Thread.CurrentThread)
                    {
                        // Var_Name "-1" skips the slot; any other value must parse as a short
                        // index into ModbusSetting.
                        if (Variables_ArcB[0].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_ArcB[0].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_ArcB[0].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcB[0].Var_Data))));
                        }
                        if (Variables_ArcB[1].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_ArcB[1].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_ArcB[1].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcB[1].Var_Data))));
                        }
                        if (Variables_ArcB[2].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_ArcB[2].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_ArcB[2].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcB[2].Var_Data))));
                        }
                        if (Variables_ArcB[3].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_ArcB[3].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_ArcB[3].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcB[3].Var_Data))));
                        }
                        if (Variables_ArcB[4].Var_Name != "-1")
                        {
                            int v = Convert.ToInt16(Variables_ArcB[4].Var_Name);
                            if (ModbusSetting[v].Modbus_Type == 0)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), (ushort)Math.Round(Convert.ToSingle(Variables_ArcB[4].Var_Data) * ModbusSetting[v].Modbus_ScaleMul + ModbusSetting[v].Modbus_ScaleAdd));
                            else if (ModbusSetting[v].Modbus_Type == 1)
                                modbusTcpNet.Write(ModbusSetting[v].Modbus_Address.ToString(), Convert.ToBoolean(Math.Round(Convert.ToSingle(Variables_ArcB[4].Var_Data))));
                        }
                        // The 50 ms wait between rounds.
                        Thread.Sleep(50);
                    }
                    // Closed on a normal exit from the loop.
                    modbusTcpNet.ConnectClose();
                }
                else
                {
                    // Connect failure ends this thread without entering the loop.
                    MessageBox.Show("Connect Error!");
                }
            }
            catch (Exception ex)
            {
                modbusTcpNet?.ConnectClose();
                // Any exception in a conversion or a write ends the loop; it is not retried until
                // the next press.
                MessageBox.Show("Test ArcB Alive Error: \n" + ex.Message);
            }
        }
    }
}
