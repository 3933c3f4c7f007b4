/*
 * Turns the taught weld points into lists of robot script lines, one list per kind of segment.
 * Every method reads the shared point list weldpointCollection and uses each point's WD and WP
 * values as indexes into the WeldDevice and WeaveProgram tables for speeds, blending and times.
 * WeldEndIO uses the ArcA or ArcB IO tables, Variables_Modbus, Variables_ArcA/B and ModbusSetting
 * to build the crater-fill and arc-off commands. WeldArcScript and WeldSplineScript pass point
 * coordinates to WeavePathAPI and turn the returned path points into Line, Circle or PLine
 * commands. MoveMLTransScript emits plain moves starting from the first Transition point.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using TMcraft;
using WeavePath;
using static WeavePath.WeavePathAPI;

namespace WeldNode
{
    public partial class UserControl1 : UserControl, ITMcraftNodeEntry
    {
        /// <summary>
        /// Builds the arc-end sequence for one weld point. The crater-fill stage runs only when the
        /// point's device has an end time above zero. The arc-off stage always runs. Toggle_AB
        /// picks the ArcA or ArcB tables, and both branches follow the same steps. Any exception is
        /// passed on to the caller, as a partial sequence could leave the arc on.
        /// </summary>
        public List<string> WeldEndIO(int index)
        {
            // The returned list is never empty, because the QueueTag line below is always added
            // first.
            List<string> script = new List<string>();
            // This lookup sits outside the try block, so a bad index fails here with its own
            // exception and is not wrapped in an InvalidOperationException.
            int weldDevice = weldpointCollection[index].WD;
            try
            {
                script.Add($"QueueTag(1,1)");
                // IsChecked is a bool?, so only the unchecked state selects ArcA; both checked and
                // indeterminate (null) fall through to the ArcB branch.
                if (Toggle_AB.IsChecked == false)//Weld Output
                {
                    // With an end time of zero or less, the whole crater-fill stage is skipped,
                    // including its IO writes, Modbus presets and wait, and the script goes
                    // straight to arc-off.
                    if (WeldDevice[weldDevice].WD_ETime > 0)
                    {
                        // Each IO entry has three states. True writes 1, null writes 0, and false
                        // writes nothing, so that output keeps whatever value it already had. For
                        // example, entries {true, false, null} give DO[0] = 1 and DO[2] = 0, and
                        // DO[1] is left alone.
                        for (int i = 0; i < 16; i++)//digit output
                        {
                            if (IO_ArcA_End[i].IO_Value == true)
                            {
                                script.Add($"IO[\"ControlBox\"].DO[" + $"{i}" + $"] = 1");
                            }
                            else if (IO_ArcA_End[i].IO_Value == null)
                            {
                                script.Add($"IO[\"ControlBox\"].DO[" + $"{i}" + $"] = 0");
                            }
                        }
                        // Entry 16 is not a ControlBox output: it goes out as a Modbus write to
                        // address 7206 on localhost, using the same three-state rule.
                        if (IO_ArcA_End[16].IO_Value == true)//TCP
                        {
                            script.Add($"modbus_write(\"localhost\",1,\"DO\", 7206, 1)");
                        }
                        else if (IO_ArcA_End[16].IO_Value == null)
                        {
                            script.Add($"modbus_write(\"localhost\",1,\"DO\", 7206, 0)");
                        }

                        // The Modbus block runs only when a Modbus device is configured. Its
                        // Var_Data is passed as the first argument of every modbus_write below.
                        if (!string.IsNullOrEmpty(Variables_Modbus[0].Var_Data) && Variables_Modbus[0].Var_Data != "N/A")
                        {
                            // These two script variables get the device's raw end voltage and
                            // current, unscaled, while the preset writes below send the scaled
                            // values.
                            script.Add($"var_Weld_VoltageOutput1 = " + $"{WeldDevice[weldDevice].WD_EVoltage}");
                            script.Add($"var_Weld_CurrentOutput1 = " + $"{WeldDevice[weldDevice].WD_ECurrent}");
                            // A Var_Name of "-1" means the entry has no preset. Any other value is
                            // parsed as a zero-based index into ModbusSetting and written as the
                            // one-based preset_UserDefine number. Example: Var_Name "2",
                            // WD_EVoltage 18.5, ScaleMul 10, ScaleAdd 0 gives preset_UserDefine3
                            // with 185. A Var_Name that doesn't parse, or one past the end of
                            // ModbusSetting, throws, and the catch wraps it.
                            if (Variables_ArcA[5].Var_Name != "-1")
                            {
                                // Math.Round rounds halves to even, so a scaled 184.5 becomes 184.
                                // The scaled value must fall in 0 to 65535 to fit the ushort cast.
                                int set_m = Convert.ToInt16(Variables_ArcA[5].Var_Name);
                                script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"{(ushort)Math.Round(WeldDevice[weldDevice].WD_EVoltage * ModbusSetting[set_m].Modbus_ScaleMul + ModbusSetting[set_m].Modbus_ScaleAdd)})");
                            }
                            // Same mapping as entry 5, but it scales the device's end current
                            // instead of its voltage.
                            if (Variables_ArcA[6].Var_Name != "-1")
                            {
                                int set_m = Convert.ToInt16(Variables_ArcA[6].Var_Name);
                                script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"{(ushort)Math.Round(WeldDevice[weldDevice].WD_ECurrent * ModbusSetting[set_m].Modbus_ScaleMul + ModbusSetting[set_m].Modbus_ScaleAdd)})");
                            }
                            if (Variables_ArcA[7].Var_Name != "-1")
                            {
                                int set_m = Convert.ToInt16(Variables_ArcA[7].Var_Name);
                                // Entries 7 to 9 take their value from the entry's own Var_Data,
                                // not from the weld device. Var_Data must parse as a number, or
                                // the conversion throws and no script is built.
                                script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"{(ushort)Math.Round(Convert.ToDouble(Variables_ArcA[7].Var_Data) * ModbusSetting[set_m].Modbus_ScaleMul + ModbusSetting[set_m].Modbus_ScaleAdd)})");
                            }
                            // Scaled from this entry's own Var_Data, like entry 7.
                            if (Variables_ArcA[8].Var_Name != "-1")
                            {
                                int set_m = Convert.ToInt16(Variables_ArcA[8].Var_Name);
                                script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"{(ushort)Math.Round(Convert.ToDouble(Variables_ArcA[8].Var_Data) * ModbusSetting[set_m].Modbus_ScaleMul + ModbusSetting[set_m].Modbus_ScaleAdd)})");
                            }
                            // Scaled from this entry's own Var_Data, like entry 7.
                            if (Variables_ArcA[9].Var_Name != "-1")
                            {
                                int set_m = Convert.ToInt16(Variables_ArcA[9].Var_Name);
                                script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"{(ushort)Math.Round(Convert.ToDouble(Variables_ArcA[9].Var_Data) * ModbusSetting[set_m].Modbus_ScaleMul + ModbusSetting[set_m].Modbus_ScaleAdd)})");
                            }
                        }

                        // The end time is multiplied by 1000 for WaitFor, so an end time of 0.5
                        // gives WaitFor(500). The wait sits after the end outputs and presets, so
                        // they hold for that long before arc-off.
                        script.Add($"WaitFor({WeldDevice[weldDevice].WD_ETime * 1000})");
                    }

                    // The arc-off stage runs whatever the end time is, using the Off table with
                    // the same three-state rule.
                    for (int i = 0; i < 16; i++)//digit output
                    {
                        if (IO_ArcA_Off[i].IO_Value == true)
                        {
                            script.Add($"IO[\"ControlBox\"].DO[" + $"{i}" + $"] = 1");
                        }
                        else if (IO_ArcA_Off[i].IO_Value == null)
                        {
                            script.Add($"IO[\"ControlBox\"].DO[" + $"{i}" + $"] = 0");
                        }
                    }
                    if (IO_ArcA_Off[16].IO_Value == true)//TCP
                    {
                        script.Add($"modbus_write(\"localhost\",1,\"DO\", 7206, 1)");
                    }
                    else if (IO_ArcA_Off[16].IO_Value == null)
                    {
                        script.Add($"modbus_write(\"localhost\",1,\"DO\", 7206, 0)");
                    }
                    // Same Modbus-configured check as the crater-fill stage, but here the device's
                    // values are not used.
                    if (!string.IsNullOrEmpty(Variables_Modbus[0].Var_Data) && Variables_Modbus[0].Var_Data != "N/A")
                    {
                        // Both script variables are cleared to 0 at arc-off.
                        script.Add($"var_Weld_VoltageOutput1 = 0");
                        script.Add($"var_Weld_CurrentOutput1 = 0");
                        // Entries 10 and 11 write a plain 0. ScaleMul and ScaleAdd are not
                        // applied, so set_m only picks the preset name.
                        if (Variables_ArcA[10].Var_Name != "-1")
                        {
                            int set_m = Convert.ToInt16(Variables_ArcA[10].Var_Name);
                            script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"0)");
                        }
                        if (Variables_ArcA[11].Var_Name != "-1")
                        {
                            int set_m = Convert.ToInt16(Variables_ArcA[11].Var_Name);
                            script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"0)");
                        }
                        // Entries 12 to 14 scale their own Var_Data, in the same way as entries 7
                        // to 9.
                        if (Variables_ArcA[12].Var_Name != "-1")
                        {
                            int set_m = Convert.ToInt16(Variables_ArcA[12].Var_Name);
                            script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"{(ushort)Math.Round(Convert.ToDouble(Variables_ArcA[12].Var_Data) * ModbusSetting[set_m].Modbus_ScaleMul + ModbusSetting[set_m].Modbus_ScaleAdd)})");
                        }
                        if (Variables_ArcA[13].Var_Name != "-1")
                        {
                            int set_m = Convert.ToInt16(Variables_ArcA[13].Var_Name);
                            script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"{(ushort)Math.Round(Convert.ToDouble(Variables_ArcA[13].Var_Data) * ModbusSetting[set_m].Modbus_ScaleMul + ModbusSetting[set_m].Modbus_ScaleAdd)})");
                        }
                        if (Variables_ArcA[14].Var_Name != "-1")
                        {
                            int set_m = Convert.ToInt16(Variables_ArcA[14].Var_Name);
                            script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"{(ushort)Math.Round(Convert.ToDouble(Variables_ArcA[14].Var_Data) * ModbusSetting[set_m].Modbus_ScaleMul + ModbusSetting[set_m].Modbus_ScaleAdd)})");
                        }
                    }
                }
                else //ArcB
                {
                    // The ArcB branch repeats the ArcA steps with the same entry numbers (0 to 16
                    // for IO, 5 to 14 for variables), reading the ArcB tables. A change to one
                    // branch needs the same change in the other.
                    if (WeldDevice[weldDevice].WD_ETime > 0)
                    {
                        for (int i = 0; i < 16; i++)//digit output
                        {
                            if (IO_ArcB_End[i].IO_Value == true)
                            {
                                script.Add($"IO[\"ControlBox\"].DO[" + $"{i}" + $"] = 1");
                            }
                            else if (IO_ArcB_End[i].IO_Value == null)
                            {
                                script.Add($"IO[\"ControlBox\"].DO[" + $"{i}" + $"] = 0");
                            }
                        }
                        if (IO_ArcB_End[16].IO_Value == true)//TCP
                        {
                            script.Add($"modbus_write(\"localhost\",1,\"DO\", 7206, 1)");
                        }
                        else if (IO_ArcB_End[16].IO_Value == null)
                        {
                            script.Add($"modbus_write(\"localhost\",1,\"DO\", 7206, 0)");
                        }

                        if (!string.IsNullOrEmpty(Variables_Modbus[0].Var_Data) && Variables_Modbus[0].Var_Data != "N/A")
                        {
                            script.Add($"var_Weld_VoltageOutput1 = " + $"{WeldDevice[weldDevice].WD_EVoltage}");
                            script.Add($"var_Weld_CurrentOutput1 = " + $"{WeldDevice[weldDevice].WD_ECurrent}");
                            if (Variables_ArcB[5].Var_Name != "-1")
                            {
                                int set_m = Convert.ToInt16(Variables_ArcB[5].Var_Name);
                                script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"{(ushort)Math.Round(WeldDevice[weldDevice].WD_EVoltage * ModbusSetting[set_m].Modbus_ScaleMul + ModbusSetting[set_m].Modbus_ScaleAdd)})");
                            }
                            if (Variables_ArcB[6].Var_Name != "-1")
                            {
                                int set_m = Convert.ToInt16(Variables_ArcB[6].Var_Name);
                                script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"{(ushort)Math.Round(WeldDevice[weldDevice].WD_ECurrent * ModbusSetting[set_m].Modbus_ScaleMul + ModbusSetting[set_m].Modbus_ScaleAdd)})");
                            }
                            if (Variables_ArcB[7].Var_Name != "-1")
                            {
                                int set_m = Convert.ToInt16(Variables_ArcB[7].Var_Name);
                                script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"{(ushort)Math.Round(Convert.ToDouble(Variables_ArcB[7].Var_Data) * ModbusSetting[set_m].Modbus_ScaleMul + ModbusSetting[set_m].Modbus_ScaleAdd)})");
                            }
                            if (Variables_ArcB[8].Var_Name != "-1")
                            {
                                int set_m = Convert.ToInt16(Variables_ArcB[8].Var_Name);
                                script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"{(ushort)Math.Round(Convert.ToDouble(Variables_ArcB[8].Var_Data) * ModbusSetting[set_m].Modbus_ScaleMul + ModbusSetting[set_m].Modbus_ScaleAdd)})");
                            }
                            if (Variables_ArcB[9].Var_Name != "-1")
                            {
                                int set_m = Convert.ToInt16(Variables_ArcB[9].Var_Name);
                                script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"{(ushort)Math.Round(Convert.ToDouble(Variables_ArcB[9].Var_Data) * ModbusSetting[set_m].Modbus_ScaleMul + ModbusSetting[set_m].Modbus_ScaleAdd)})");
                            }
                        }

                        // Same wait as in ArcA: WD_ETime times 1000.
                        script.Add($"WaitFor({WeldDevice[weldDevice].WD_ETime * 1000})");
                    }

                    for (int i = 0; i < 16; i++)//digit output
                    {
                        if (IO_ArcB_Off[i].IO_Value == true)
                        {
                            script.Add($"IO[\"ControlBox\"].DO[" + $"{i}" + $"] = 1");
                        }
                        else if (IO_ArcB_Off[i].IO_Value == null)
                        {
                            script.Add($"IO[\"ControlBox\"].DO[" + $"{i}" + $"] = 0");
                        }
                    }
                    if (IO_ArcB_Off[16].IO_Value == true)//TCP
                    {
                        script.Add($"modbus_write(\"localhost\",1,\"DO\", 7206, 1)");
                    }
                    else if (IO_ArcB_Off[16].IO_Value == null)
                    {
                        script.Add($"modbus_write(\"localhost\",1,\"DO\", 7206, 0)");
                    }
                    // The arc-off Modbus block for ArcB: entries 10 and 11 write a plain 0, and
                    // entries 12 to 14 scale their own Var_Data.
                    if (!string.IsNullOrEmpty(Variables_Modbus[0].Var_Data) && Variables_Modbus[0].Var_Data != "N/A")
                    {
                        script.Add($"var_Weld_VoltageOutput1 = 0");
                        script.Add($"var_Weld_CurrentOutput1 = 0");
                        if (Variables_ArcB[10].Var_Name != "-1")
                        {
                            int set_m = Convert.ToInt16(Variables_ArcB[10].Var_Name);
                            script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"0)");
                        }
                        if (Variables_ArcB[11].Var_Name != "-1")
                        {
                            int set_m = Convert.ToInt16(Variables_ArcB[11].Var_Name);
                            script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"0)");
                        }
                        if (Variables_ArcB[12].Var_Name != "-1")
                        {
                            int set_m = Convert.ToInt16(Variables_ArcB[12].Var_Name);
                            script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"{(ushort)Math.Round(Convert.ToDouble(Variables_ArcB[12].Var_Data) * ModbusSetting[set_m].Modbus_ScaleMul + ModbusSetting[set_m].Modbus_ScaleAdd)})");
                        }
                        if (Variables_ArcB[13].Var_Name != "-1")
                        {
                            int set_m = Convert.ToInt16(Variables_ArcB[13].Var_Name);
                            script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"{(ushort)Math.Round(Convert.ToDouble(Variables_ArcB[13].Var_Data) * ModbusSetting[set_m].Modbus_ScaleMul + ModbusSetting[set_m].Modbus_ScaleAdd)})");
                        }
                        if (Variables_ArcB[14].Var_Name != "-1")
                        {
                            int set_m = Convert.ToInt16(Variables_ArcB[14].Var_Name);
                            script.Add($"modbus_write(" + $"\"{Variables_Modbus[0].Var_Data}\"," + $"\"preset_UserDefine" + $"{set_m + 1}" + $"\", " + $"{(ushort)Math.Round(Convert.ToDouble(Variables_ArcB[14].Var_Data) * ModbusSetting[set_m].Modbus_ScaleMul + ModbusSetting[set_m].Modbus_ScaleAdd)})");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The inner exception is kept, so the original stack trace stays available, and
                // the message gets a prefix naming this stage.
                throw new InvalidOperationException("WeldEnd Error: \n" + ex.Message, ex);
            }
            return script;
        }

        /// <summary>
        /// Builds the motion for an arc point from its previous, own and next points. Points with
        /// no neighbour on one side get a plain Line instead. Example: with five points, indexes 0
        /// and 4 give a Line, while 1 to 3 give a Circle or weave.
        /// </summary>
        public List<string> WeldArcScript(int index, double[] MLArray)
        {
            List<string> script = new List<string>();
            // The previous point. At index 0 this is -1, which the check below routes to the Line
            // fallback before any lookup uses it.
            int last_index = index-1;
            // These lookups are outside the try block, so their exceptions reach the caller
            // unwrapped.
            int weldDevice = weldpointCollection[index].WD;
            int weaveProgram = weldpointCollection[index].WP;
            try
            {
                // Index at or past Count - 1 also takes this path, so the last point never reads a
                // non-existent next point.
                if (last_index < 0 || index >= weldpointCollection.Count - 1)
                {
                    // A straight move to the point itself at the device's LWSpeed and blending,
                    // with no offset from MLArray applied.
                    script.Add($"Line(\"CDP\", {weldpointCollection[index].Coord[0]}, {weldpointCollection[index].Coord[1]}, {weldpointCollection[index].Coord[2]}, {weldpointCollection[index].Coord[3]}, {weldpointCollection[index].Coord[4]}, {weldpointCollection[index].Coord[5]}, {WeldDevice[weldDevice].WD_LWSpeed}, 100, {WeldDevice[weldDevice].WD_Blending}, false)");
                }
                else
                {
                    // A width of zero means no weave: the arc is offset by MLArray and sent as one
                    // Circle command.
                    if (WeaveProgram[weaveProgram].WP_Width == 0f)
                    {
                        var weaveAPI = new WeavePathAPI();
                        double[] new_startPt = new double[6];
                        double[] new_halfPt = new double[6];
                        double[] new_endPt = new double[6];

                        // Coordinates are converted element by element to double arrays, the type
                        // the WeavePathAPI calls take.
                        double[] startPt = Array.ConvertAll(weldpointCollection[last_index].Coord, x => (double)x);
                        double[] halfPt = Array.ConvertAll(weldpointCollection[index].Coord, x => (double)x);
                        double[] endPt = Array.ConvertAll(weldpointCollection[index + 1].Coord, x => (double)x);

                        (new_startPt, new_halfPt, new_endPt) = weaveAPI.Offset_Point_Arc(startPt, halfPt, endPt, MLArray);
                        // Only the offset half point and end point are emitted, at full precision
                        // and unrounded, unlike the PLine values further down.
                        script.Add($"Circle(\"CDP\", " + new_halfPt[0] + "," + new_halfPt[1] + "," + new_halfPt[2] + "," + new_halfPt[3] + "," + new_halfPt[4] + "," + new_halfPt[5] + "," + new_endPt[0] + "," + new_endPt[1] + "," + new_endPt[2] + "," + new_endPt[3] + "," + new_endPt[4] + "," + new_endPt[5] + "," + WeldDevice[weldDevice].WD_LWSpeed + ", 100," + WeldDevice[weldDevice].WD_Blending + ",0,false)");
                    }
                    else
                    {
                        var weaveAPI = new WeavePathAPI();

                        double[] startPt = Array.ConvertAll(weldpointCollection[last_index].Coord, x => (double)x);
                        double[] centerPt = Array.ConvertAll(weldpointCollection[index].Coord, x => (double)x);
                        double[] endPt = Array.ConvertAll(weldpointCollection[index + 1].Coord, x => (double)x);

                        List<double[]> PointList = new List<double[]>();
                        // With a non-zero width, MultiLayer_Zigzag_Arc returns the weave points
                        // along the arc, built from width, step and the MLArray offsets.
                        PointList.AddRange(weaveAPI.MultiLayer_Zigzag_Arc(startPt, centerPt, endPt, WeaveProgram[weaveProgram].WP_Width, WeaveProgram[weaveProgram].WP_Step, MLArray));

                        for (int i = 0; i < PointList.Count; i++)
                        {
                            // Each value is rounded to two decimals, so 123.456 becomes 123.46.
                            float x = (float)Math.Round(PointList[i][0], 2);
                            float y = (float)Math.Round(PointList[i][1], 2);
                            float z = (float)Math.Round(PointList[i][2], 2);
                            float rx = (float)Math.Round(PointList[i][3], 2);
                            float ry = (float)Math.Round(PointList[i][4], 2);
                            float rz = (float)Math.Round(PointList[i][5], 2);

                            // Each weave point becomes one PLine command; its fourth number is 50,
                            // where the other motion commands here use 100.
                            script.Add($"PLine(\"CDP\", {x}, {y}, {z}, {rx}, {ry}, {rz}, {WeldDevice[weldDevice].WD_LWSpeed}, 50, {WeldDevice[weldDevice].WD_Blending})");
                            // A positive weave time adds a dwell after every point. Example: 20
                            // points with WP_WTime 0.2 give 20 PLines, each followed by
                            // QueueTag(1,1) and WaitFor(200), which is 60 lines in all.
                            if(WeaveProgram[weaveProgram].WP_WTime > 0)
                            {
								script.Add($"QueueTag(1,1)");
								script.Add($"WaitFor({WeaveProgram[weaveProgram].WP_WTime * 1000})");
							}
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Wraps only errors from inside the try block, keeping the original exception as
                // the inner exception.
                throw new InvalidOperationException("WeldArc Script Error: \n" + ex.Message, ex);
            }

            return script;
        }

        /// <summary>
        /// Builds one spline through the points from sindex to eindex, both included. The device
        /// and weave program come only from the first point, so settings on later points in the
        /// range are ignored.
        /// </summary>
        public List<string> WeldSplineScript(int sindex, int eindex, double[] MLArray)
        {
            List<string> script = new List<string>();
            int weldDevice = weldpointCollection[sindex].WD;
            int weaveProgram = weldpointCollection[sindex].WP;
            List<double[]> PointCollection = new List<double[]>();
            // If eindex is below sindex, no points are collected and an empty collection is passed
            // to the spline call.
            for (int i = sindex; i <= eindex; i++)
            {
                PointCollection.Add(Array.ConvertAll(weldpointCollection[i].Coord, x => (double)x));
            }
            try
            {
                var weaveAPI = new WeavePathAPI();
                List<double[]> PointList = new List<double[]>();
                // With no weave and a step under 3, a step of 3 is passed instead. For example,
                // step 1 becomes 3, while any non-zero width keeps its own step.
                if(WeaveProgram[weaveProgram].WP_Width == 0 && WeaveProgram[weaveProgram].WP_Step < 3)
                {
					PointList.AddRange(weaveAPI.MultiLayer_Zigzag_Spline(PointCollection, WeaveProgram[weaveProgram].WP_Width, 3, MLArray));
				}
                else
                {
					PointList.AddRange(weaveAPI.MultiLayer_Zigzag_Spline(PointCollection, WeaveProgram[weaveProgram].WP_Width, WeaveProgram[weaveProgram].WP_Step, MLArray));
				}
                
                // PointList.txt sits in the process's working directory and is truncated on every
                // call, so it only ever holds the latest spline's points.
                System.IO.File.Create("PointList.txt").Close();
                using (System.IO.StreamWriter file = new System.IO.StreamWriter("PointList.txt"))
                {
                    string writeline = "";
                    for (int i = 0; i < PointList.Count; i++)
                    {
                        writeline = "";
                        // The first five values are each followed by a comma and the sixth is not,
                        // giving one line of six unrounded values per point.
                        for (int j = 0; j < 5; j++)
                        {
                            writeline = writeline + PointList[i][j] + ",";
                        }
                        writeline = writeline + PointList[i][5];

                        file.WriteLine(writeline);

                        // Rounded to two decimals for the script, while the file above keeps full
                        // precision.
                        float x = (float)Math.Round(PointList[i][0], 2);
                        float y = (float)Math.Round(PointList[i][1], 2);
                        float z = (float)Math.Round(PointList[i][2], 2);
                        float rx = (float)Math.Round(PointList[i][3], 2);
                        float ry = (float)Math.Round(PointList[i][4], 2);
                        float rz = (float)Math.Round(PointList[i][5], 2);

                        // Without weave each point becomes a Line with a final argument of true;
                        // with weave it becomes a PLine.
                        if(WeaveProgram[weaveProgram].WP_Width == 0)
                        {
							script.Add($"Line(\"CDP\", {x}, {y}, {z}, {rx}, {ry}, {rz}, {WeldDevice[weldDevice].WD_LWSpeed}, 100, {WeldDevice[weldDevice].WD_Blending}, true)");
						}
                        else
                        {
							script.Add($"PLine(\"CDP\", {x}, {y}, {z}, {rx}, {ry}, {rz}, {WeldDevice[weldDevice].WD_LWSpeed}, 100, {WeldDevice[weldDevice].WD_Blending})");
						}
                        // Same dwell rule as in WeldArcScript: when the weave time is positive,
                        // every point gets QueueTag(1,1) followed by WaitFor(time × 1000).
                        if (WeaveProgram[weaveProgram].WP_WTime > 0)
                        {
                            script.Add($"QueueTag(1,1)");
                            script.Add($"WaitFor({WeaveProgram[weaveProgram].WP_WTime * 1000})");
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The point collection is built before the try block, so an out-of-range index
                // there reaches the caller unwrapped.
                throw new InvalidOperationException("WeldSpline Script Error: \n" + ex.Message, ex);
            }

            return script;
        }

        /// <summary>
        /// Emits moves from the first point marked Transition through up to 20 points after it.
        /// Unlike the other builders it does not rethrow: any error is shown in a message box and
        /// the lines built so far are returned.
        /// </summary>
        public List<string> MoveMLTransScript(int wsindex)
        {
            List<string> script = new List<string>();
            try
            {
                //check for moveml transition action
                WeldPoints transitionPoint = weldpointCollection.Where(x => x.Function == ToolBox.Transition).FirstOrDefault();
                // Counts the moves after the transition point, up to the limit of 20 below.
                int transitionMoveCount = 0;
                // wsindex only supplies starting values. When a transition point exists, both are
                // replaced before use, and an out-of-range wsindex lands in the catch below.
                int weldDevice = weldpointCollection[wsindex].WD;
                int weaveProgram = weldpointCollection[wsindex].WP;

                // With no Transition point the method returns an empty list.
                if (transitionPoint != null)
                {
                    weldDevice = transitionPoint.WD;
                    weaveProgram = transitionPoint.WP;

                    // The first move goes to the transition point at the device's MSpeed, using
                    // coordinate type "CPP" where the weld builders use "CDP".
                    script.Add($"Line(\"CPP\", {transitionPoint.Coord[0]}, {transitionPoint.Coord[1]}, {transitionPoint.Coord[2]}, {transitionPoint.Coord[3]}, {transitionPoint.Coord[4]}, {transitionPoint.Coord[5]}, {WeldDevice[weldDevice].WD_MSpeed}, 100, {WeldDevice[weldDevice].WD_Blending}, false)");
                    // When the transition point is last in the list, only that one move is
                    // emitted.
                    if (weldpointCollection.IndexOf(transitionPoint) < weldpointCollection.Count - 1)
                    {
                        // IndexOf returns the first match, which is the same point FirstOrDefault
                        // found.
                        int loopIterator = weldpointCollection.IndexOf(transitionPoint) + 1;
                        WeldPoints secondpoint = weldpointCollection[loopIterator];

                        // Points after the transition are taken in order whatever their Function
                        // is. Example: a transition at index 3 of 10 points gives moves to points
                        // 4 to 9, six in all; with 30 points after it, only the first 20 are used.
                        while (transitionMoveCount < 20)
                        {
                            if (loopIterator <= weldpointCollection.Count - 1)
                            {

                                secondpoint = weldpointCollection[loopIterator];
                                // Speed and blending come from the device of the point before this
                                // one, because weldDevice is updated only after the line is added;
                                // the first move after the transition uses the transition point's
                                // device.
                                script.Add($"Line(\"CPP\", {secondpoint.Coord[0]}, {secondpoint.Coord[1]}, {secondpoint.Coord[2]}, {secondpoint.Coord[3]}, {secondpoint.Coord[4]}, {secondpoint.Coord[5]}, {WeldDevice[weldDevice].WD_MSpeed}, 100, {WeldDevice[weldDevice].WD_Blending}, false)");
                                transitionMoveCount += 1;

                                weldDevice = secondpoint.WD;
                                weaveProgram = secondpoint.WP;

                                loopIterator += 1;
                            }
                            else
                            {
                                // The loop ends at the end of the list even if fewer than 20 moves
                                // were made.
                                break;
                            }
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                // The error is shown to the user instead of thrown, so the caller gets a possibly
                // partial list with no error signal.
                MessageBox.Show("MultiLayer Script Error: \n" + ex.Message);
            }

            return script;
        }

    }

}
