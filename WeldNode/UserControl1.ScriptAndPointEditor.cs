/*
 * Turns the control's weld point list into robot script lines, and moves values between the
 * editing panel and the point at curr_Index. ScriptCommand walks the list with an index that move
 * line table loops can reset. For each point it picks speed, weld start and end I/O and motion
 * lines from that point's function and the functions of its neighbours. SaveWeldPointData writes
 * the panel back into the selected point and copies settings to linked neighbours: a following
 * circular end, a following offset node, and the points after an offset node. DisplayWeldPointData
 * does the reverse and limits which functions can be chosen, based on the previous point. Both
 * editor methods clamp curr_Index into the list before indexing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;

using TMcraft;
using WeldNode;

namespace WeldNode
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : UserControl, ITMcraftNodeEntry
    {
        /// <summary>
        /// Builds the robot script for the whole weld point list in list order and writes it to
        /// SavedLists.txt one folder up. Any exception stops generation and is passed on to the
        /// caller, so no partial script is written or returned.
        /// </summary>
        public List<string> ScriptCommand()
        {
            // Lines are added in the order they must run; the same list is returned and written to
            // the file.
            var scriptCommand = new List<string>();

            try {
                // For an empty list nothing is generated, so an empty file is written and an empty
                // list is returned.
                if (weldpointCollection.Count > 0) {
                    WeldPoints point = weldpointCollection[0];
                    int Next_Code = 0;
                    int Before_Code;
                    int After_Code;
                    int Before_WD;
                    // MLT_Index is the table point that opens the loop now running, or -1 when no
                    // loop is open. MLT_End_Index is the table point that closed the last pass.
                    // MLT_Program_No is the MP program read for the current pass, or -1 before it
                    // is read. MLT_Index_switch is the table row in use, from 0 to 29.
                    // MLTON_switch records whether that row is switched on.
                    int MLT_Index = -1;
                    int MLT_End_Index = -1;
                    int MLT_Program_No = -1;
                    int MLT_Index_switch = 0;
                    bool MLTON_switch = false;
                    // Holds X, Z, Ry, Rz and PRy from the current table row, in that order. It
                    // starts at zero and is not cleared when a pass or a loop ends, so later weld
                    // lines still receive the last loaded row.
                    double[] ML_Offset = new double[5] { 0, 0, 0, 0, 0 };

                    // ########################################## ModbusTCP(Service Program) commands
                    if (!string.IsNullOrEmpty(Variables_Modbus[0].Var_Data) && Variables_Modbus[0].Var_Data != "N/A") {
                        // Variables_Modbus[0].Var_Data names the Modbus device variable. Entries 1
                        // to 5 are searched for a variable with that name, and its data becomes
                        // the IP. If no entry matches, modbusIP stays empty. Variables_Modbus
                        // needs at least six entries.
                        string modbusIP = "";
                        for (int v = 1; v < 6; v++) {
                            if (Variables_Modbus[v].Var_Name == Variables_Modbus[0].Var_Data) {
                                modbusIP = Variables_Modbus[v].Var_Data;
                                break;
                            }
                        }
                        // Settings 0 to 9 become presets 1 to 10, so ModbusSetting needs at least
                        // ten entries.
                        string address1 = ModbusSetting[0].Modbus_Address.ToString();
                        string address2 = ModbusSetting[1].Modbus_Address.ToString();
                        string address3 = ModbusSetting[2].Modbus_Address.ToString();
                        string address4 = ModbusSetting[3].Modbus_Address.ToString();
                        string address5 = ModbusSetting[4].Modbus_Address.ToString();
                        string address6 = ModbusSetting[5].Modbus_Address.ToString();
                        string address7 = ModbusSetting[6].Modbus_Address.ToString();
                        string address8 = ModbusSetting[7].Modbus_Address.ToString();
                        string address9 = ModbusSetting[8].Modbus_Address.ToString();
                        string address10 = ModbusSetting[9].Modbus_Address.ToString();

                        // A Modbus_Type that prints as "0" gives an int16 preset; any other value
                        // gives bool.
                        string dataType1 = ModbusSetting[0].Modbus_Type.ToString() == "0" ? "int16" : "bool";
                        string dataType2 = ModbusSetting[1].Modbus_Type.ToString() == "0" ? "int16" : "bool";
                        string dataType3 = ModbusSetting[2].Modbus_Type.ToString() == "0" ? "int16" : "bool";
                        string dataType4 = ModbusSetting[3].Modbus_Type.ToString() == "0" ? "int16" : "bool";
                        string dataType5 = ModbusSetting[4].Modbus_Type.ToString() == "0" ? "int16" : "bool";
                        string dataType6 = ModbusSetting[5].Modbus_Type.ToString() == "0" ? "int16" : "bool";
                        string dataType7 = ModbusSetting[6].Modbus_Type.ToString() == "0" ? "int16" : "bool";
                        string dataType8 = ModbusSetting[7].Modbus_Type.ToString() == "0" ? "int16" : "bool";
                        string dataType9 = ModbusSetting[8].Modbus_Type.ToString() == "0" ? "int16" : "bool";
                        string dataType10 = ModbusSetting[9].Modbus_Type.ToString() == "0" ? "int16" : "bool";

                        // This uses the same test as the data type, so the pairs always match: "0"
                        // gives "RO" with "int16", and anything else gives "DO" with "bool".
                        string ioType1 = ModbusSetting[0].Modbus_Type.ToString() == "0" ? "RO" : "DO";
                        string ioType2 = ModbusSetting[1].Modbus_Type.ToString() == "0" ? "RO" : "DO";
                        string ioType3 = ModbusSetting[2].Modbus_Type.ToString() == "0" ? "RO" : "DO";
                        string ioType4 = ModbusSetting[3].Modbus_Type.ToString() == "0" ? "RO" : "DO";
                        string ioType5 = ModbusSetting[4].Modbus_Type.ToString() == "0" ? "RO" : "DO";
                        string ioType6 = ModbusSetting[5].Modbus_Type.ToString() == "0" ? "RO" : "DO";
                        string ioType7 = ModbusSetting[6].Modbus_Type.ToString() == "0" ? "RO" : "DO";
                        string ioType8 = ModbusSetting[7].Modbus_Type.ToString() == "0" ? "RO" : "DO";
                        string ioType9 = ModbusSetting[8].Modbus_Type.ToString() == "0" ? "RO" : "DO";
                        string ioType10 = ModbusSetting[9].Modbus_Type.ToString() == "0" ? "RO" : "DO";

                        // For "localhost" no device declaration is written, but the preset lines
                        // below still use that name.
                        if (Variables_Modbus[0].Var_Data != "localhost") {
                            scriptCommand.Add("ModbusTCP " + Variables_Modbus[0].Var_Data + " = \"" + modbusIP + "\"");
                        }

                        // Example: device name mb, address 9000 and type 0 produce
                        // mb.Preset("preset_UserDefine1", 1, "RO", 9000, "int16").
                        scriptCommand.Add(Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine1\", 1, \"" + ioType1 + "\", " + address1 + ", \"" + dataType1 + "\")");
                        scriptCommand.Add(Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine2\", 1, \"" + ioType2 + "\", " + address2 + ", \"" + dataType2 + "\")");
                        scriptCommand.Add(Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine3\", 1, \"" + ioType3 + "\", " + address3 + ", \"" + dataType3 + "\")");
                        scriptCommand.Add(Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine4\", 1, \"" + ioType4 + "\", " + address4 + ", \"" + dataType4 + "\")");
                        scriptCommand.Add(Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine5\", 1, \"" + ioType5 + "\", " + address5 + ", \"" + dataType5 + "\")");
                        scriptCommand.Add(Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine6\", 1, \"" + ioType6 + "\", " + address6 + ", \"" + dataType6 + "\")");
                        scriptCommand.Add(Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine7\", 1, \"" + ioType7 + "\", " + address7 + ", \"" + dataType7 + "\")");
                        scriptCommand.Add(Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine8\", 1, \"" + ioType8 + "\", " + address8 + ", \"" + dataType8 + "\")");
                        scriptCommand.Add(Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine9\", 1, \"" + ioType9 + "\", " + address9 + ", \"" + dataType9 + "\")");
                        scriptCommand.Add(Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine10\", 1, \"" + ioType10 + "\", " + address10 + ", \"" + dataType10 + "\")");
                    }


                    // ########################################## Weld Point setting commands
                    double Last_Speed = 0;
                    double Next_Speed = 0;
                    int Next_WD_num = 0;
                    bool MLT_OnOff = false;
                    int SplinePosB_Index = 0;
                    int SplinePos_Index = 0;
                    // m does not only count up: the end of a table pass sets it back to the
                    // opening table point, so the points between two table points are visited once
                    // per pass.
                    for (int m = 0; m < weldpointCollection.Count; m++) {
                        point = weldpointCollection[m];
                        // Function 0=MoveL, 1=WeldL, 2=Weld Circular, 3=Weld Circular End, 4 = Weld Spline, 5 = Move Line Table, 6 = Path Offset
                        Next_Code = point.Function;
                        // point.WD indexes WeldDevice, and the device's WD_RWSpeed is the speed
                        // compared below.
                        Next_Speed = WeldDevice[point.WD].WD_RWSpeed;
                        Next_WD_num = point.WD;
                        // A SetTCPSpeed command is emitted only when the weld device speed changes
                        // from the last one emitted. Last_Speed starts at 0, so a speed of 0 never
                        // produces a command.
                        if (Next_Speed != Last_Speed) {
                            Last_Speed = Next_Speed;
                            scriptCommand.Add("SetTCPSpeed(" + Next_Speed.ToString() + ")");
                        }

                        // Before_Code and After_Code start as indexes and then hold the Function
                        // of the neighbouring point, or -1 at the list ends. A neighbour of 6
                        // (path offset), looking back or ahead, is skipped one step, so an offset
                        // node does not break a weld run. For example, with functions [1,6,1],
                        // After_Code at index 0 and Before_Code at index 2 are 1, not 6.
                        Before_Code = m - 1;
                        After_Code = m + 1;
                        if (Before_Code >= 0) {
                            Before_Code = weldpointCollection[Before_Code].Function;
                            // When m is 1, an offset node at index 0 has no point before it, so
                            // Before_Code stays 6 and is not treated as a weld.
                            if (Before_Code == 6 && m > 1) {
                                Before_Code = weldpointCollection[m - 2].Function;
                            }
                        } else {
                            Before_Code = -1;
                        }

                        if (After_Code < weldpointCollection.Count) {
                            // The skip needs a point after the offset node; an offset node that is
                            // last in the list leaves After_Code at 6.
                            if (weldpointCollection[After_Code].Function == 6 && After_Code < weldpointCollection.Count - 1) {
                                After_Code = weldpointCollection[After_Code + 1].Function;
                            } else {
                                After_Code = weldpointCollection[After_Code].Function;
                            }
                        } else {
                            After_Code = -1;
                        }
                        

                        // Move Line Table before Move Line
                        if (Before_Code == ToolBox.Transition && MLT_Index == -1) { // if MLT - ML - WL
                            // The previous point is a table point and no loop is open. If that
                            // table point closed the loop just finished (MLT_End_Index + 1 == m),
                            // the marker is cleared and no new loop opens. Otherwise m - 1 becomes
                            // the opening point of a new loop.
                            if (MLT_End_Index + 1 == m) {
                                MLT_End_Index = -1;
                            } else {
                                MLT_Index = m - 1;
                            }
                        }

                        // Runs on the first point of each pass, because MLT_Program_No is -1
                        // there. It also runs whenever a point's MP differs from the program being
                        // applied.
                        if (MLT_Program_No != weldpointCollection[m].MP && MLT_Index != -1) { // if MP has been converted and find the first MLT
                            // The last point of the list and table points do not read a row; a
                            // table point here can only add a plain move, and only for two table
                            // points in a row.
                            if (Next_Code != ToolBox.Transition && After_Code != -1) { // if normal point or not first MLT and not last point
                                MLT_Program_No = weldpointCollection[m].MP;
                                // Row MLT_Index_switch of program MP decides whether this pass
                                // adds anything.
                                MLT_OnOff = MLProgram[MLT_Program_No].Program[MLT_Index_switch].ML_OnOff;
                                if (MLT_OnOff == true) {
                                    if (Before_Code == ToolBox.Transition) {
                                        // When the opening table point comes directly before this
                                        // point, it is sent as a plain move before the pass's
                                        // first point.
                                        scriptCommand.Add(MoveLineScript(m - 1));
                                    }
                                        ML_Offset[0] = MLProgram[MLT_Program_No].Program[MLT_Index_switch].ML_X;
                                        ML_Offset[1] = MLProgram[MLT_Program_No].Program[MLT_Index_switch].ML_Z;
                                        ML_Offset[2] = MLProgram[MLT_Program_No].Program[MLT_Index_switch].ML_Ry;
                                        ML_Offset[3] = MLProgram[MLT_Program_No].Program[MLT_Index_switch].ML_Rz;
                                        ML_Offset[4] = MLProgram[MLT_Program_No].Program[MLT_Index_switch].ML_PRy;
                                    // Marks the pass as on, so the closing table point also gets
                                    // its move.
                                    MLTON_switch = true;
                                } else {
                                    // MLT_Index_switch never goes above 29, so a switched-off row
                                    // resets the program and skips this point. Each following
                                    // point of the pass then repeats the check and is skipped as
                                    // well, so the pass produces no lines.
                                    if (MLT_Index_switch < 30) {
                                        MLT_Program_No = -1;
                                        continue;
                                    }
                                }
                            } else {
                                // Two table points back to back: the earlier one gets a plain move
                                // here.
                                if (Before_Code == ToolBox.Transition && Next_Code == ToolBox.Transition) {
                                    scriptCommand.Add(MoveLineScript(m - 1));
                                }
                            }
                        }

                        // Normal Point (Line, Circular, Spline)
                        if (Next_Code > 0 && Next_Code < 5) {
                            // A weld run begins when the previous neighbour is not a weld function
                            // (1 to 4). This covers -1 at the list start, MoveL and table points.
                            // Example: for functions [0,1,1], start I/O goes out at index 1 only.
                            if (Before_Code < 1 || Before_Code > 4) {
                                scriptCommand.AddRange(WeldStartIO(m));
                            }

                            if (Before_Code > 0 && Before_Code < 5) { // When Selecting Weld Point
                                // A change of weld device inside a run sends start I/O for the new
                                // device with no end I/O in between. m - 1 is read directly; when
                                // it is an offset node, SaveWeldPointData has copied onto it the
                                // WD of the point before it.
                                Before_WD = weldpointCollection[m - 1].WD;
                                if (Before_WD != Next_WD_num) {
                                    scriptCommand.AddRange(WeldStartIO(m));
                                }
                            }
                        }
                        
                        switch (Next_Code){
                            case 0: // MoveL
                                // MoveL outside an open loop is plain; inside a loop it takes the
                                // current row's offsets.
                                if (MLT_Index == -1) {
                                    scriptCommand.Add(MoveLineScript(m));
                                } else if(MLT_Index != -1) {
                                    scriptCommand.Add(MoveLineScript_Offset(m, ML_Offset));
                                }
                                break;
                            case 1: // WeldL
                                // ML_Offset is passed even when no loop is open, so it holds zeros
                                // or the last loaded row.
                                scriptCommand.AddRange(WeldLineScript(m, ML_Offset));
                                break;
                            case 2: // Circular
                                scriptCommand.AddRange(WeldArcScript(m, ML_Offset));
                                break;
                            // A circular end adds no line of its own here.
                            case 3: //Circular End
                                break;
                            case 4: // Spline
                                // Entering a spline run from any point other than the list start
                                // records the point before the run as the spline's first point.
                                if (Before_Code != 4 && Before_Code != -1) {
                                    SplinePosB_Index = m - 1;
                                } else {
                                    // On the last spline point of a run, the whole spline from
                                    // SplinePosB_Index to m is sent. Example: functions
                                    // [0,4,4,4,0] set SplinePosB_Index to 0 at m = 1, add nothing
                                    // at m = 2, and call WeldSplineScript(0, 3, ...) at m = 3.
                                    if (Before_Code == 4 && After_Code != 4) {
                                        if (m > 1 && SplinePosB_Index < m - 1) {
                                            SplinePos_Index = m;
                                            scriptCommand.AddRange(WeldSplineScript(SplinePosB_Index, SplinePos_Index, ML_Offset));
                                        }
                                        // This is recorded even when no spline was sent, for
                                        // example for the runs [4,4,0] at m = 1, where m > 1
                                        // fails.
                                        SplinePos_Index = m;
                                    }
                                }
                                break;
                            case ToolBox.Transition: // Move Line Table
                                break;
                            case 6: //Path Offset
                                break;
                        }

                        if (Next_Code > 0 && Next_Code < 5) { // When the next point is a general weld point
                            // End I/O follows the last weld point of a run, judged by the next
                            // neighbour after skipping an offset node. The end of the list
                            // (After_Code -1) also ends a run.
                            if (!(After_Code > 0 && After_Code < 5)) {
                                scriptCommand.AddRange(WeldEndIO(m));
                            }
                        }

                        // Loop to MLT Start Function
                        if (Next_Code == ToolBox.Transition && MLT_Index != -1) {
                            // Remembering the closing point lets the point after it see
                            // MLT_End_Index + 1 == m and leave the loop instead of reopening it.
                            MLT_End_Index = m;
                            if (Before_Code == ToolBox.Transition) {
                                // Back-to-back table points send the second one as a plain move
                                // and close any loop without running passes.
                                scriptCommand.Add(MoveLineScript(m));
                                MLT_Index = -1;
                                continue;
                            } else {
                                if (MLTON_switch == true) {
                                    // The closing table point moves only when this pass's row was
                                    // on.
                                    scriptCommand.Add(MoveLineScript(m));
                                }
                                MLT_Program_No = -1;
                                MLTON_switch = false;
                                // Moves to the next row and jumps back. Example: with the loop
                                // opened at 2 and closed at 6, m becomes 2 and the loop's m++
                                // makes it 3. The point before m = 3 is a table point, and 6 + 1 ≠
                                // 3, so MLT_Index is 2 again. Rows 0 to 29 give thirty passes.
                                if (MLT_Index_switch < 29) {
                                    MLT_Index_switch++;
                                    m = MLT_Index;
                                    MLT_Index = -1;
                                } else {
                                    // After row 29, m carries on past the closing point, and the
                                    // row resets to 0 for the next table.
                                    MLT_Index = -1;
                                    MLT_Index_switch = 0;
                                }
                            }
                            continue;
                        }
                    }
                }
            } catch(Exception e) {
                // The original message is appended to the new one, and the original exception is
                // kept as the inner exception.
                throw new InvalidOperationException("ScriptCommand Error: \n" + e.Message, e);
            }
            // The relative path resolves against the process working directory, and any existing
            // file is overwritten.
            File.WriteAllLines("..\\SavedLists.txt", scriptCommand);

            return scriptCommand;
        }

        /// <summary>
        /// Writes the panel values into the point at curr_Index and copies them on to linked
        /// points. Nothing happens when the list is empty or when Toggle_Path is checked.
        /// </summary>
        private void SaveWeldPointData()
        {
            if (weldpointCollection.Count == 0) {
                return;
            }

            // Clamps a stale index into the list; for example, curr_Index 5 with three points
            // becomes 2.
            if (curr_Index >= weldpointCollection.Count) {
                curr_Index = weldpointCollection.Count - 1;
            } else {
                if (curr_Index < 0)
                    curr_Index = 0;
            }

            var selectWeldPoint = weldpointCollection[curr_Index];

            if (Toggle_Path.IsChecked != true) {
                if (selectWeldPoint != null) {
                    if (selectWeldPoint.Function == 6) {
                        // All six fields are parsed before the Offset changes, so a parse error
                        // leaves it as the points after it were built from.
                        float[] offset = { float.Parse(OffsetNode_X.Text), float.Parse(OffsetNode_Y.Text), float.Parse(OffsetNode_Z.Text),
                            float.Parse(OffsetNode_RX.Text), float.Parse(OffsetNode_RY.Text), float.Parse(OffsetNode_RZ.Text) };
                        // Writes the six values into the point's existing Offset array in place.
                        offset.CopyTo(selectWeldPoint.Offset, 0);

                        // Recalculation runs only when the offset node is not the last point; a
                        // last offset node keeps its Coord.
                        if (curr_Index < weldpointCollection.Count - 1) {
                            // Recalculate
                            // Append Next Weld Points
                            var OffsetNode_Next = weldpointCollection[curr_Index + 1];
                            var NextIndex = weldpointCollection.IndexOf(OffsetNode_Next);
                            // Each point from the next one up to the next offset node gets Coord =
                            // Coord_withoutOffset + this node's offset, axis by axis. For example,
                            // a base X of 100 with an offset X of 5 gives 105. Offsets from
                            // earlier nodes are not added in.
                            for (int i = NextIndex; i < weldpointCollection.Count; i++) {
                                if (weldpointCollection[i].Function == 6) {
                                    break;
                                } else {
                                    for (int x = 0; x < 6; x++) {
                                        weldpointCollection[i].Coord[x] = weldpointCollection[i].Coord_withoutOffset[x] + selectWeldPoint.Offset[x];
                                    }
                                }
                            }

                            // Append Previous Weld Points
                            if (curr_Index > 0) {
                                // The node takes the previous point's pose and settings, so it
                                // sits where that point is.
                                for (int i = 0; i < 6; i++) {
                                    selectWeldPoint.Coord[i] = weldpointCollection[curr_Index - 1].Coord[i];
                                }
                                selectWeldPoint.WD = weldpointCollection[curr_Index - 1].WD;
                                selectWeldPoint.WP = weldpointCollection[curr_Index - 1].WP;
                                selectWeldPoint.MP = weldpointCollection[curr_Index - 1].MP;
                            } else {
                                // An offset node first in the list falls back to its own base
                                // pose.
                                for (int i = 0; i < 6; i++) {
                                    selectWeldPoint.Coord[i] = selectWeldPoint.Coord_withoutOffset[i];
                                }
                            }
                        }
                    } else if (selectWeldPoint.Function == 3) {
                        // Circular End can't choose function
                    } else {
                        // Function and settings come from the combo indexes; a combo with no
                        // selection writes -1.
                        selectWeldPoint.Function = CB_Functon.SelectedIndex;
                        selectWeldPoint.WD = CB_WD.SelectedIndex;
                        selectWeldPoint.WP = CB_WP.SelectedIndex;
                        selectWeldPoint.MP = CB_MP.SelectedIndex;
                    }

                    if (selectWeldPoint.Function == 2) {
                        // Change End of Circular
                        if (curr_Index < weldpointCollection.Count - 1) {
                            var nextWeldPoint = weldpointCollection[curr_Index + 1];

                            // A circular end that directly follows a circular point gets that
                            // point's WD, WP and MP, so the pair shares settings.
                            if (nextWeldPoint.Function == 3) {
                                nextWeldPoint.WD = selectWeldPoint.WD;
                                nextWeldPoint.WP = selectWeldPoint.WP;
                                nextWeldPoint.MP = selectWeldPoint.MP;
                            }
                        }
                    }

                    if (curr_Index < weldpointCollection.Count - 1) {
                        var weldPoint_yet = weldpointCollection[curr_Index + 1];
                        // An offset node directly after the edited point takes its Coord and
                        // settings; its own offset only changes the points after it.
                        if (weldPoint_yet.Function == 6) {
                            // Offset Node Coord = Weld Pose Coord + OffsetNode Coord
                            for (int i = 0; i < 6; i++) {
                                weldPoint_yet.Coord[i] = selectWeldPoint.Coord[i];
                            }

                            weldPoint_yet.WD = selectWeldPoint.WD;
                            weldPoint_yet.WP = selectWeldPoint.WP;
                            weldPoint_yet.MP = selectWeldPoint.MP;
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Fills the panel for the selected point: it resets the diagram labels, then sets the
        /// combo boxes, pose fields and the function choices allowed after the previous point. It
        /// also adds curr_Index to selectedIndex when it is not there yet.
        /// </summary>
        private void DisplayWeldPointData()
        {
            if (weldpointCollection.Count == 0) {
                return;
            }

            // Clamps curr_Index in the same way as SaveWeldPointData.
            if (curr_Index >= weldpointCollection.Count) {
                curr_Index = weldpointCollection.Count - 1;
            } else {
                if (curr_Index < 0)
                    curr_Index = 0;
            }

            var selectWeldPoint = weldpointCollection[curr_Index];

            if (selectWeldPoint != null) {
                // Every diagram label is hidden first, so only the one for the current function is
                // shown again below.
                lbLineImg.Visibility = Visibility.Hidden;
                lbCirclePassImg.Visibility = Visibility.Hidden;
                lbCircleEndImg.Visibility = Visibility.Hidden;
                lbCirInsert1Img.Visibility = Visibility.Hidden;
                lbCirInsert1AutoImg.Visibility = Visibility.Hidden;
                lbCirInsert2Img.Visibility = Visibility.Hidden;
                lbCirInsert2AutoImg.Visibility = Visibility.Hidden;
                lbSplineImg.Visibility = Visibility.Hidden;
                FunctionImage.Source = null;

                // Only sets isSelected to true; nothing here sets it back to false.
                selectWeldPoint.isSelected = true;
                // Added once however often the point is shown, so an offset applied to the
                // selection moves the point once.
                if (!selectedIndex.Contains(curr_Index)) selectedIndex.Add(curr_Index);

                // Combos are filled from the point first, and some branches below overwrite them.
                CB_Functon.SelectedIndex = selectWeldPoint.Function;
                CB_WD.SelectedIndex = selectWeldPoint.WD;
                CB_WP.SelectedIndex = selectWeldPoint.WP;
                CB_MP.SelectedIndex = selectWeldPoint.MP;

                PointLabel.Text = "W" + selectWeldPoint.Index.ToString();

                if (curr_Index >= 0 && curr_Index < weldpointCollection.Count) {
                    // The fields show the base pose, without any offset node's shift, rounded to
                    // two decimals; for example, 100.456 shows as 100.46.
                    var arrCoord = selectWeldPoint.Coord_withoutOffset;

                    Overwrite_X.Text = Math.Round(arrCoord[0], 2).ToString();
                    Overwrite_Y.Text = Math.Round(arrCoord[1], 2).ToString();
                    Overwrite_Z.Text = Math.Round(arrCoord[2], 2).ToString();
                    Overwrite_RX.Text = Math.Round(arrCoord[3], 2).ToString();
                    Overwrite_RY.Text = Math.Round(arrCoord[4], 2).ToString();
                    Overwrite_RZ.Text = Math.Round(arrCoord[5], 2).ToString();
                }

                CB_WD.IsEnabled = true;
                CB_WP.IsEnabled = true;
                CB_MP.IsEnabled = true;
                MoveToPoint.Visibility = Visibility.Visible;
                OverwriteWithPose.Visibility = Visibility.Visible;
                // An offset node gets its own view only while Toggle_Path is unchecked. With
                // Toggle_Path checked it falls into the last branch and gets no diagram.
                if (selectWeldPoint.Function == 6 && Toggle_Path.IsChecked == false) {
                    Grid_OffsetNode_Data.Visibility = Visibility.Visible;
                    CB_Functon.IsHitTestVisible = true;
                    CB_Functon.Focusable = true;
                    CB_WD.IsEnabled = false;
                    CB_WP.IsEnabled = false;
                    CB_MP.IsEnabled = false;
                    CB_WD.SelectedIndex = -1;
                    CB_WP.SelectedIndex = -1;
                    CB_MP.SelectedIndex = -1;
                    FunctionImage.Source = null;
                    PointLabel.Text = "Offset";
                    txtEditWeldPoint.Text = "Edit Offset Value";
                    MoveToPoint.Visibility = Visibility.Hidden;
                    OverwriteWithPose.Visibility = Visibility.Hidden;

                    // Offsets are shown with default formatting, not rounded like the pose fields.
                    OffsetNode_X.Text = selectWeldPoint.Offset[0].ToString();
                    OffsetNode_Y.Text = selectWeldPoint.Offset[1].ToString();
                    OffsetNode_Z.Text = selectWeldPoint.Offset[2].ToString();
                    OffsetNode_RX.Text = selectWeldPoint.Offset[3].ToString();
                    OffsetNode_RY.Text = selectWeldPoint.Offset[4].ToString();
                    OffsetNode_RZ.Text = selectWeldPoint.Offset[5].ToString();
                } else if (selectWeldPoint.Function == 3) {
                    Grid_OffsetNode_Data.Visibility = Visibility.Hidden;
                    // CirBefore WeldTool Won't be Changed
                    // WeldTool Index will be Same as CirBefore WeldTool
                    CB_Functon.SelectedIndex = 3;
                    CB_WD.SelectedIndex = -1;
                    CB_WP.SelectedIndex = -1;
                    CB_MP.SelectedIndex = -1;
                    FunctionImage.Source = new BitmapImage(new Uri("resources/img_weld_arc2.png", UriKind.RelativeOrAbsolute));
                    lbCircleEndImg.Content = "W" + selectWeldPoint.Index.ToString();;
                    lbCircleEndImg.Visibility = Visibility.Visible;
                    CB_F_WAP2.Visibility = Visibility.Visible;
                    // Showing a circular end also changes the model: it takes the previous point's
                    // WD, WP and MP.
                    if (curr_Index > 0) {
                        selectWeldPoint.WD = weldpointCollection[curr_Index - 1].WD;
                        selectWeldPoint.WP = weldpointCollection[curr_Index - 1].WP;
                        selectWeldPoint.MP = weldpointCollection[curr_Index - 1].MP;

                        // A circular end paired with a circular point before it cannot change its
                        // function.
                        if (weldpointCollection[curr_Index - 1].Function == 2) {
                            CB_Functon.IsHitTestVisible = false;
                            CB_Functon.Focusable = false;
                        } else {
                            CB_Functon.IsHitTestVisible = true;
                            CB_Functon.Focusable = true;
                        }
                    } else {
                        CB_Functon.IsHitTestVisible = true;
                        CB_Functon.Focusable = true;
                    }

                    //WD, WP, MP will not Change
                    CB_WD.IsHitTestVisible = false;
                    CB_WD.Focusable = false;
                    CB_WP.IsHitTestVisible = false;
                    CB_WP.Focusable = false;
                    CB_MP.IsHitTestVisible = false;
                    CB_MP.Focusable = false;
                } else {
                    // Any other function unlocks every combo that the two branches above may have
                    // locked.
                    Grid_OffsetNode_Data.Visibility = Visibility.Hidden;
                    CB_F_WAP2.Visibility = Visibility.Collapsed;
                    CB_Functon.IsHitTestVisible = true;
                    CB_Functon.Focusable = true;
                    CB_WD.IsHitTestVisible = true;
                    CB_WD.Focusable = true;
                    CB_WP.IsHitTestVisible = true;
                    CB_WP.Focusable = true;
                    CB_MP.IsHitTestVisible = true;
                    CB_MP.Focusable = true;
                    // MoveL, weld line and the table function share the line diagram.
                    if (selectWeldPoint.Function <= 1 || selectWeldPoint.Function == ToolBox.Transition) {
                        FunctionImage.Source = new BitmapImage(new Uri("resources/img_weld_line.png", UriKind.RelativeOrAbsolute));
                        lbLineImg.Content = "W" + selectWeldPoint.Index.ToString();
                        lbLineImg.Visibility = Visibility.Visible;
                    } else if (selectWeldPoint.Function == 2) {
                        // AutoGenerate chooses the inserted-point diagram. Value 1 reads the point
                        // two ahead, and value 2 reads the point two behind. Both reset it to 0,
                        // so the insert diagram shows once.
                        if (AutoGenerate == 0) {
                            FunctionImage.Source = new BitmapImage(new Uri("resources/img_weld_arc.png", UriKind.RelativeOrAbsolute));
                            lbCirclePassImg.Content = "W" + selectWeldPoint.Index.ToString();
                            lbCirclePassImg.Visibility = Visibility.Visible;
                        } else if (AutoGenerate == 1) {
                            var yetWeldPoint = weldpointCollection[curr_Index + 2];
                            FunctionImage.Source = new BitmapImage(new Uri("resources/img_weld_arc2_insert.png", UriKind.RelativeOrAbsolute));
                            lbCirInsert2Img.Content = "W" + selectWeldPoint.Index.ToString();;
                            lbCirInsert2Img.Visibility = Visibility.Visible;
                            lbCirInsert2AutoImg.Content = "W" + yetWeldPoint.Index.ToString();
                            lbCirInsert2AutoImg.Visibility = Visibility.Visible;
                            AutoGenerate = 0;
                        } else if (AutoGenerate == 2) {
                            var beforeWeldPoint = weldpointCollection[curr_Index - 2];
                            FunctionImage.Source = new BitmapImage(new Uri("resources/img_weld_arc_insert.png", UriKind.RelativeOrAbsolute));
                            lbCirInsert1Img.Content = "W" + selectWeldPoint.Index.ToString();
                            lbCirInsert1Img.Visibility = Visibility.Visible;
                            lbCirInsert1AutoImg.Content = "W" + beforeWeldPoint.Index.ToString();
                            lbCirInsert1AutoImg.Visibility = Visibility.Visible;
                            AutoGenerate = 0;
                        }

                    } else if (selectWeldPoint.Function == 4) {
                        FunctionImage.Source = new BitmapImage(new Uri("resources/img_weld_spline.png", UriKind.RelativeOrAbsolute));
                        lbSplineImg.Content = "W" + selectWeldPoint.Index.ToString();
                        lbSplineImg.Visibility = Visibility.Visible;
                    }
                }

                if (curr_Index <= 0) {
                    // The first point may take any function; CB_F_WAP2 keeps the visibility set
                    // above.
                    CB_F_ML.Visibility = Visibility.Visible;
                    CB_F_WL.Visibility = Visibility.Visible;
                    CB_F_WA.Visibility = Visibility.Visible;
                    CB_F_MLT.Visibility = Visibility.Visible;
                    CB_F_SP.Visibility = Visibility.Visible;
                } else {
                    var beforeWeldPoint = weldpointCollection[curr_Index - 1];
                    if (beforeWeldPoint != null) {
                        // The options offered depend on the previous point's function. For
                        // functions with no case here, the previous visibility stays.
                        switch(beforeWeldPoint.Function) {
                            case 0:
                                CB_F_ML.Visibility = Visibility.Visible;
                                CB_F_WL.Visibility = Visibility.Visible;
                                CB_F_WA.Visibility = Visibility.Visible;
                                CB_F_WAP2.Visibility = Visibility.Collapsed;
                                CB_F_MLT.Visibility = Visibility.Visible;
                                CB_F_SP.Visibility = Visibility.Visible;
                                break;
                            case 1:
                            case 3:
                                CB_F_ML.Visibility = Visibility.Visible;
                                CB_F_WL.Visibility = Visibility.Visible;
                                CB_F_WA.Visibility = Visibility.Visible;
                                CB_F_WAP2.Visibility = Visibility.Collapsed;
                                CB_F_MLT.Visibility = Visibility.Collapsed;
                                CB_F_SP.Visibility = Visibility.Visible;
                                break;
                            case 2:
                                // After a circular point, only the circular end is offered.
                                CB_F_ML.Visibility = Visibility.Collapsed;
                                CB_F_WL.Visibility = Visibility.Collapsed;
                                CB_F_WA.Visibility = Visibility.Collapsed;
                                CB_F_WAP2.Visibility = Visibility.Visible;
                                CB_F_MLT.Visibility = Visibility.Collapsed;
                                CB_F_SP.Visibility = Visibility.Collapsed;
                                break;
                            case 4:
                                // A previous spline point that starts a run (its own previous
                                // point is not a spline, or it is first in the list) leaves only
                                // spline to choose, so a spline always has at least two points.
                                if (curr_Index > 1) {
                                    var beforeWeldPoint2 = weldpointCollection[curr_Index - 2];

                                    if (beforeWeldPoint2.Function != 4) {
                                        CB_F_ML.Visibility = Visibility.Collapsed;
                                        CB_F_WL.Visibility = Visibility.Collapsed;
                                        CB_F_WA.Visibility = Visibility.Collapsed;
                                        CB_F_WAP2.Visibility = Visibility.Collapsed;
                                        CB_F_MLT.Visibility = Visibility.Collapsed;
                                        CB_F_SP.Visibility = Visibility.Visible;
                                    }
                                    else {
                                        CB_F_ML.Visibility = Visibility.Visible;
                                        CB_F_WL.Visibility = Visibility.Visible;
                                        CB_F_WA.Visibility = Visibility.Visible;
                                        CB_F_WAP2.Visibility = Visibility.Collapsed;
                                        CB_F_MLT.Visibility = Visibility.Visible;
                                        CB_F_SP.Visibility = Visibility.Visible;
                                    } 
                                } else {
                                    CB_F_ML.Visibility = Visibility.Collapsed;
                                    CB_F_WL.Visibility = Visibility.Collapsed;
                                    CB_F_WA.Visibility = Visibility.Collapsed;
                                    CB_F_WAP2.Visibility = Visibility.Collapsed;
                                    CB_F_MLT.Visibility = Visibility.Collapsed;
                                    CB_F_SP.Visibility = Visibility.Visible;
                                }
                                break;
                        }

                    } else {
                        // A null previous point offers the same choices as after a weld line.
                        CB_F_ML.Visibility = Visibility.Visible;
                        CB_F_WL.Visibility = Visibility.Visible;
                        CB_F_WA.Visibility = Visibility.Visible;
                        CB_F_WAP2.Visibility = Visibility.Collapsed;
                        CB_F_MLT.Visibility = Visibility.Collapsed;
                        CB_F_SP.Visibility = Visibility.Visible;
                    }

                    // For every point after the first, the table option depends only on whether
                    // the selected point itself is MoveL, and this overrides the switch above.
                    if (selectWeldPoint.Function == 0) {
                        CB_F_MLT.Visibility = Visibility.Visible;
                    }  else {
                        CB_F_MLT.Visibility = Visibility.Collapsed;
                    }
                }

            }

        }
    }
}
