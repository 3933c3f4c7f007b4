/*
 * Builds and edits the ordered weld path in weldpointCollection, from the on-screen menu and from
 * the robot's end buttons, taking each new pose from TMNodeEditor.RobotStatusProvider. Add_Click
 * and EB_CreatePoint pick a function code for the new point from current_mode and the current
 * point's function, refuse some combinations by playing an error storyboard, then insert the point
 * after curr_Index. Each insert takes the smallest label from del_Label when one is free, links
 * prev_Index/next_Index on both neighbours, copies WD, WP and MP from a neighbour and moves
 * curr_Index onto the new point. In circle mode WeldCircleAutoInsert may first add a computed arc
 * midpoint, and Add_ArcPoint closes an arc with a function 3 point. End-button presses are told
 * apart as short press or hold through the shared pointbutton_pressed, gripbutton_pressed and
 * endbutton_hold flags and a one-second cancellable countdown, while GetRobotPose loops forever,
 * writing the live pose to TB_Coord.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Mail;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Linq;
using System.Windows.Automation.Peers;
using TMcraft;
using System.Text.Json;

namespace WeldNode
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : UserControl, ITMcraftNodeEntry
    {
        /// <summary>
        /// Public getters with private setters: outside code can read these lists and change their
        /// items, but only UserControl1's own code can replace a list.
        /// </summary>
        public List<WD> WeldDevice { get; private set; }
        public List<WP> WeaveProgram { get; private set; }
        public List<ML> MLDisplay { get; private set; }
        public List<MLLists> MLProgram { get; private set; }
        public List<Modbus> ModbusSetting { get; private set; }
        public List<Var> Variables { get; private set; }
        public List<Var> Variables_Modbus { get; private set; }
        public List<Var> Variables_ArcA { get; private set; }
        public List<Var> Variables_ArcB { get; private set; }
        public List<Var> Variables_WireForward { get; private set; }
        public List<Var> Variables_WireBackward { get; private set; }
        public List<Var> Variables_Gas { get; private set; }
        /// <summary>
        /// A list of IO lists, unlike the flat per-signal IO lists that follow it.
        /// </summary>
        public List<List<IO>> IO_List { get; private set; }
        public List<IO> IO_WireForward { get; private set; }
        public List<IO> IO_WireBackward { get; private set; }
        public List<IO> IO_Gas { get; private set; }
        public List<IO> IO_WireForward_D { get; private set; }
        public List<IO> IO_WireBackward_D { get; private set; }
        public List<IO> IO_Gas_D { get; private set; }
        public List<IO> IO_ArcA_On { get; private set; }
        public List<IO> IO_ArcA_End { get; private set; }
        public List<IO> IO_ArcA_Off { get; private set; }
        public List<IO> IO_ArcB_On { get; private set; }
        public List<IO> IO_ArcB_End { get; private set; }
        public List<IO> IO_ArcB_Off { get; private set; }

        /// <summary>
        /// Polls the pose every 100 ms without end and writes it to TB_Coord as six values, each
        /// rounded to two decimals, joined by ", ", so a first value of 12.3456 starts the text as
        /// "12.35". The endless loop and Thread.Sleep never return, so this must run on a worker
        /// thread; TB_Coord is only touched inside Dispatcher.BeginInvoke, which queues the update
        /// onto the UI thread.
        /// </summary>
        public void GetRobotPose()
        {
            try
            {
                // Each poll gets its own buffer, since BeginInvoke reads it later on the UI thread
                // while the next poll is already being taken.
                while (true)
                {
                    float[] Point = new float[6];
                    // The inner catch keeps one failed poll from ending the loop. MessageBox.Show
                    // blocks this thread until the box is closed, so polling pauses meanwhile and
                    // then resumes after the sleep.
                    try
                    {
                        // With no node editor the display is filled with six zeros instead of a
                        // pose.
                        if (TMNodeEditor != null)
                        {
                            TMNodeEditor.RobotStatusProvider.GetCurrentPoseByCurrentBase(ref Point);
                            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                TB_Coord.Text = Math.Round(Point[0], 2).ToString();
                                for (int i = 1; i < 6; i++)
                                {
                                    TB_Coord.Text += ", " + Math.Round(Point[i], 2).ToString();
                                }
                            }));
                        }
                        else
                        {
                            for (int i = 0; i < 6; i++) { Point[i] = 0; }
                            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                TB_Coord.Text = Math.Round(Point[0], 2).ToString();
                                for (int i = 1; i < 6; i++)
                                {
                                    TB_Coord.Text += ", " + Math.Round(Point[i], 2).ToString();
                                }
                            }));
                        }

                    }
                    catch (Exception e) { MessageBox.Show("GetRobotPose Error: \n" + e.Message); }
                    Thread.Sleep(100);
                }
            }
            catch (Exception e) { MessageBox.Show("GetRobotPose Error: \n" + e.Message); }
        }

        //---------- Menu Functions ----------
        /// <summary>
        /// Adds a point after the current one. Its function is chosen from the current point's
        /// function and current_mode. Circle mode may first insert an arc midpoint. An empty list
        /// starts with a point of function 0 and label 1; an out-of-range curr_Index with points
        /// appends a function 0 point.
        /// </summary>
        void Add_Click(object sender, RoutedEventArgs e)
        {
            // func_type stays 0 unless one of the branches below picks another code.
            int func_type = 0;
            try
            {
                // Holds the new point's pose; if the editor call throws, the message is shown and
                // the array keeps its initial values.
                float[] Coord_temp = new float[6];
                if (TMNodeEditor != null)
                {
                    try
                    {
                        TMNodeEditor.RobotStatusProvider.GetCurrentPoseByCurrentBase(ref Coord_temp);
                    }
                    catch (Exception ee) { MessageBox.Show(ee.Message); }
                }
                else
                {
                    // Synthetic pose built from the last added label n: every axis is n*10+0.5,
                    // then axis 1 becomes +n*10 for even n and -n*10 for odd n. E.g. n=3 gives
                    // 30.5 on all axes except axis 1 = -30; n=2 gives 20.5 except axis 1 = 20.
                    for (int i = 0; i < 6; i++) Coord_temp[i] = curr_added_index * 10 + 0.5f;
                    Coord_temp[1] = (1 - 2 * (curr_added_index % 2)) * curr_added_index * 10;
                }

                // A valid curr_Index means there is a point to add after; otherwise the else
                // branch starts or extends the list.
                if (curr_Index >= 0 && curr_Index < weldpointCollection.Count)
                {
                    WeldPoints curr_point = weldpointCollection[curr_Index];
                    // SaveWeldPointData is called while curr_Index still points at the point being
                    // left, before any insert shifts the positions.
                    SaveWeldPointData();

                    // Deselection goes through selectedIndex and the list is then cleared, so no
                    // stale positions outlive the inserts below.
                    foreach (int index in selectedIndex)
                    {
                        weldpointCollection[index].isSelected = false;

                    }
                    selectedIndex.Clear();

                    if (curr_Index < weldpointCollection.Count - 1)
                    {
                        WeldPoints next_point = weldpointCollection[curr_Index + 1];
                        // Circle mode only, and only where the next point's function differs from
                        // the current one: an arc around the current point may get a computed
                        // midpoint first.
                        if (current_mode == 2 && next_point.Function != curr_point.Function)
                        {
                            // Case: the next two points are 2 then 3 (current C, next N=2, then
                            // E=3). A type 2 midpoint M goes between N and E and N becomes 3,
                            // giving C, N(3), M(2), E(3); curr_Index still points at C.
                            if (next_point.Function == 2 && curr_Index < weldpointCollection.Count - 2)
                            {
                                WeldPoints next_next_point = weldpointCollection[curr_Index + 2];
                                if (next_next_point.Function == 3)
                                {
                                    double[] p1 = Array.ConvertAll(weldpointCollection[curr_Index].Coord, c => (double)c);
                                    double[] p2 = Array.ConvertAll(weldpointCollection[curr_Index + 1].Coord, c => (double)c);
                                    double[] p3 = Array.ConvertAll(weldpointCollection[curr_Index + 2].Coord, c => (double)c);
                                    WeldCircleAutoInsert(p1, p2, p3, true);
                                    weldpointCollection[curr_Index + 1].Function = 3;
                                    // AutoGenerate records which insert case ran: 1 for a midpoint
                                    // after the next point, 2 for one before the current point.
                                    AutoGenerate = 1;
                                }
                            }
                            else if (curr_point.Function == 2 && next_point.Function == 3)
                            {
                                if (curr_point.Function == 2)
                                {
                                    double[] p1 = Array.ConvertAll(weldpointCollection[curr_Index - 1].Coord, c => (double)c);
                                    double[] p2 = Array.ConvertAll(weldpointCollection[curr_Index].Coord, c => (double)c);
                                    double[] p3 = Array.ConvertAll(weldpointCollection[curr_Index + 1].Coord, c => (double)c);
                                    WeldCircleAutoInsert(p1, p2, p3, false);

                                    weldpointCollection[curr_Index].Function = 3;
                                    AutoGenerate = 2;
                                }
                            }
                        }
                    }


                    // A current point of function 2 opens an arc that needs a function 3 end. In
                    // circle mode Add_ArcPoint adds it; in any other mode ArcGenerationError plays
                    // and the current point is reselected.
                    if (curr_point.Function == 2)
                    {
                        if (current_mode == 2)
                        {
                            Add_ArcPoint();
                            curr_WeldImg = "resources/icon_WeldingNode_Circle.png";
                        }
                        else
                        {

                            Storyboard curr_storyboard = (Storyboard)FindResource("ArcGenerationError");
                            curr_storyboard.Begin();
                            curr_point.isSelected = true;
                            selectedIndex.Add(weldpointCollection.IndexOf(curr_point));
                            // Returning inside the try skips the DisplayWeldPointData call at the
                            // end of the method.
                            return;

                        }
                    }
                    else
                    {
                        WeldPoints temp_point;
                        double[] offset;
                        // After a point of function ToolBox.Transition or 6, the new point gets
                        // function 0 and no image, whatever the mode.
                        if (curr_point.Function == ToolBox.Transition || curr_point.Function == 6)
                        {
                            func_type = 0;
                            curr_WeldImg = "";
                        }
                        else if (curr_point.Function == 4)
                        {
                            // After a function 4 point: if the one before is also 4, the mode
                            // picks the function as below. If not, only mode 3 may continue with
                            // function 4; other modes play SplineGenerationError and return
                            // without a redraw. As the first point of the list it simply becomes
                            // 4, and curr_WeldImg is left as it was.
                            if (curr_Index > 0)
                            {
                                WeldPoints prev_point = weldpointCollection[curr_Index - 1];
                                if (prev_point.Function == 4)
                                {
                                    if (current_mode == 1)
                                    {
                                        func_type = 1;
                                        curr_WeldImg = "resources/icon_WeldingNode_Line.png";
                                    }
                                    else if (current_mode == 2)
                                    {
                                        func_type = 2;
                                        curr_WeldImg = "resources/icon_WeldingNode_Circle.png";
                                    }
                                    else
                                    {
                                        func_type = 4;
                                        curr_WeldImg = "resources/icon_WeldingNode_Spline.png";
                                    }
                                }
                                else
                                {
                                    if (current_mode == 3)
                                    {
                                        func_type = 4;
                                        curr_WeldImg = "resources/icon_WeldingNode_Spline.png";
                                    }
                                    else
                                    {

                                        Storyboard curr_storyboard = (Storyboard)FindResource("SplineGenerationError");
                                        curr_storyboard.Begin();
                                        curr_point.isSelected = true;
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                func_type = 4;
                            }
                        }
                        else
                        {
                            // Any other function: mode 1 gives a line point (1), mode 2 an arc
                            // start (2), and any other mode a spline point (4).
                            if (current_mode == 1)
                            {
                                func_type = 1;
                                curr_WeldImg = "resources/icon_WeldingNode_Line.png";
                            }
                            else if (current_mode == 2)
                            {
                                func_type = 2;
                                curr_WeldImg = "resources/icon_WeldingNode_Circle.png";
                            }
                            else
                            {
                                func_type = 4;
                                curr_WeldImg = "resources/icon_WeldingNode_Spline.png";
                            }

                        }


                        temp_point = weldpointCollection[weldpointCollection.Count - 1];
                        // Appending at the end: the label is the smallest one in del_Label if any,
                        // otherwise the new point keeps its Index as constructed. curr_Index and
                        // curr_added_index then follow the new point.
                        if (curr_Index == weldpointCollection.Count - 1)
                        {
                            weldpointCollection.Add(new WeldPoints(func_type, Coord_temp));
                            temp_point = weldpointCollection[weldpointCollection.Count - 1];
                            if (del_Label.Count > 0)
                            {
                                temp_point.Index = del_Label.Min();
                                // RemoveAll drops every copy of the label, so a label listed twice
                                // in del_Label is still handed out only once.
                                del_Label.RemoveAll(dp => dp == temp_point.Index);
                                curr_Index = weldpointCollection.Count - 1;
                                curr_added_index = temp_point.Index;
                            }
                            else
                            {
                                curr_Index = weldpointCollection.Count - 1;
                                curr_added_index = temp_point.Index;
                            }
                            // Links the new last point back to curr_point and curr_point forward
                            // to it, then copies WD, WP and MP.
                            if (weldpointCollection.Count > 1)
                            {
                                curr_point.next_Index = temp_point.Index;
                                temp_point.prev_Index = curr_point.Index;
                                // Since curr_Index now names the new point, curr_Index - 1 is
                                // curr_point's position, so both branches copy settings from
                                // curr_point.
                                if (curr_point.Function == 3)
                                {
                                    temp_point.WD = weldpointCollection[curr_Index - 1].WD;
                                    temp_point.WP = weldpointCollection[curr_Index - 1].WP;
                                    temp_point.MP = weldpointCollection[curr_Index - 1].MP;
                                }
                                else
                                {
                                    temp_point.WD = curr_point.WD;
                                    temp_point.WP = curr_point.WP;
                                    temp_point.MP = curr_point.MP;
                                }
                                SV_WeldPath.ScrollToBottom();
                            }
                        }
                        else
                        {
                            // Inserting in the middle: the new point goes right after curr_point
                            // and is linked on both sides.
                            weldpointCollection.Insert(curr_Index + 1, new WeldPoints(func_type, Coord_temp));
                            temp_point = weldpointCollection[curr_Index + 1];
                            if (del_Label.Count > 0)
                            {
                                temp_point.Index = del_Label.Min();
                                del_Label.RemoveAll(dq => dq == temp_point.Index);
                                // IndexOf finds the new object's position, which is the old
                                // curr_Index + 1.
                                curr_Index = weldpointCollection.IndexOf(temp_point);
                                curr_added_index = temp_point.Index;
                            }
                            else
                            {
                                curr_Index = weldpointCollection.IndexOf(temp_point);
                                curr_added_index = temp_point.Index;
                            }
                            curr_point.next_Index = temp_point.Index;
                            temp_point.prev_Index = curr_point.Index;
                            if (curr_point.Function == 3)
                            {
                                temp_point.WD = weldpointCollection[curr_Index - 1].WD;
                                temp_point.WP = weldpointCollection[curr_Index - 1].WP;
                                temp_point.MP = weldpointCollection[curr_Index - 1].MP;
                            }
                            else
                            {
                                temp_point.WD = curr_point.WD;
                                temp_point.WP = curr_point.WP;
                                temp_point.MP = curr_point.MP;
                            }
                            // curr_Index + 1 is now the point that used to follow curr_point; it
                            // is relinked to the new point so the prev_Index/next_Index chain
                            // stays unbroken.
                            WeldPoints next_point = weldpointCollection[curr_Index + 1];
                            next_point.prev_Index = temp_point.Index;
                            temp_point.next_Index = next_point.Index;

                            SV_WeldPath.ScrollToVerticalOffset(SV_WeldPath.VerticalOffset + 67.8);

                        }
                        // The new point takes the Offset of the nearest function 6 point,
                        // searching back from the point it follows. E.g. an Offset of
                        // {0,0,5,0,0,0} and a Coord_withoutOffset z of 100 give a Coord z of 105;
                        // with no function 6 point before it, Coord equals Coord_withoutOffset.
                        offset = new double[6] { 0, 0, 0, 0, 0, 0 };
                        for (int i = curr_Index - 1; i >= 0; i--)
                        {
                            if (weldpointCollection[i].Function == 6)
                            {
                                for (int j = 0; j < 6; j++) { offset[j] = weldpointCollection[i].Offset[j]; }
                                break;
                            }
                        }
                        for (int j = 0; j < 6; j++) { temp_point.Coord[j] = temp_point.Coord_withoutOffset[j] + (float)offset[j]; }
                    }
                }
                else
                {
                    // First point of a list always gets function 0 and label 1. Label 1 is removed
                    // from del_Label so it is not handed out twice. With points but no current one,
                    // the new point goes last and takes the smallest free label, as an appended one.
                    func_type = 0;
                    weldpointCollection.Add(new WeldPoints(func_type, Coord_temp));
                    curr_Index = weldpointCollection.Count - 1;
                    WeldPoints temp_point = weldpointCollection[curr_Index];
                    if (curr_Index == 0) temp_point.Index = 1;
                    else if (del_Label.Count > 0) temp_point.Index = del_Label.Min();
                    del_Label.RemoveAll(x => x == temp_point.Index);
                    curr_WeldImg = "";
                    curr_added_index = temp_point.Index;

                }
            }
            catch (Exception ee) { MessageBox.Show("Create Point Error: \n" + ee.Message); }
            // Runs after the try/catch, so the list is redrawn even after a caught error; only the
            // early returns skip it.
            DisplayWeldPointData();
        }

        /// <summary>
        /// Closes the arc begun by the current function 2 point: a Function 3 point at the robot's
        /// pose goes right after it, linked into the prev_Index/next_Index chain and taking its
        /// settings. The callers have saved the current point and cleared the selection.
        /// </summary>
        void Add_ArcPoint()
        {
            try
            {
                // Unlike in Add_Click, an exception from GetCurrentPoseByCurrentBase is not caught
                // on its own here; it goes to the outer catch and nothing is inserted.
                float[] Coord_temp = new float[6];
                if (TMNodeEditor != null)
                {
                    TMNodeEditor.RobotStatusProvider.GetCurrentPoseByCurrentBase(ref Coord_temp);
                }
                else
                {
                    // Same synthetic pose as Add_Click.
                    for (int i = 0; i < 6; i++) Coord_temp[i] = curr_added_index * 10 + 0.5f;
                    Coord_temp[1] = (1 - 2 * (curr_added_index % 2)) * curr_added_index * 10;
                }

                // curr_Index must be valid on entry; both callers reach this only when the current
                // point is function 2.
                WeldPoints curr_point = weldpointCollection[curr_Index];
                curr_WeldImg = "resources/icon_WeldingNode_Circle.png";
                // The arc end always gets function 3 and goes right after the current point.
                weldpointCollection.Insert(curr_Index + 1, new WeldPoints(3, Coord_temp));
                WeldPoints temp_point = weldpointCollection[curr_Index + 1];
                if (del_Label.Count > 0)
                {
                    temp_point.Index = del_Label.Min();
                    del_Label.RemoveAll(x => x == temp_point.Index);
                }
                // curr_Index moves to the arc end, so a further add continues after it.
                curr_Index = curr_Index + 1;
                curr_added_index = temp_point.Index;

                curr_point.next_Index = temp_point.Index;
                temp_point.prev_Index = curr_point.Index;
                temp_point.WD = curr_point.WD;
                temp_point.WP = curr_point.WP;
                temp_point.MP = curr_point.MP;
                // If points follow, the one after is relinked to the arc end; otherwise the arc
                // end is last and the view scrolls to the bottom.
                if (curr_Index < weldpointCollection.Count - 1)
                {
                    WeldPoints next_point = weldpointCollection[curr_Index + 1];
                    next_point.prev_Index = temp_point.Index;
                    temp_point.next_Index = next_point.Index;
                    SV_WeldPath.ScrollToVerticalOffset(SV_WeldPath.VerticalOffset + 67.8);
                }
                else
                {
                    SV_WeldPath.ScrollToBottom();
                }

                // The arc end takes the Offset of the nearest earlier function 6 point, as in
                // Add_Click; SetPointPose also shows it.
                SetPointPose(temp_point.Coord_withoutOffset);
            }
            catch (Exception ee)
            {
                // Only the failure path redraws here; on success SetPointPose is the last step of
                // this method.
                MessageBox.Show("Create Arc Point Error: \n" + ee.Message);
                DisplayWeldPointData();
            }
        }

        /// <summary>
        /// Inserts one function 2 point, flagged isAutoGenerate, at the midpoint that
        /// WeavePathAPI.GetArcMiddlePoint returns for the poses p1, p2, p3 of three consecutive
        /// points. With insertPos false it goes before the point at curr_Index, and curr_Index
        /// moves up by one so it still names that point. With insertPos true it goes after the
        /// point at curr_Index + 1, and curr_Index is unchanged. Callers then set one of the
        /// original points to function 3 themselves.
        /// </summary>
        void WeldCircleAutoInsert(double[] p1, double[] p2, double[] p3, bool insertPos)
        {
            int func_type = 0;
            try
            {
                float[] Coord_temp = new float[6];
                WeavePath.WeavePathAPI WeavePathAPI = new WeavePath.WeavePathAPI();
                double[] center = WeavePathAPI.GetCircleCenter(p1, p2, p3);
                double[] middlepoint = WeavePathAPI.GetArcMiddlePoint(p1, p2, p3, insertPos);
                // Only the first six values of middlepoint are read; they are narrowed to float to
                // match a stored pose.
                Coord_temp[0] = Convert.ToSingle(middlepoint[0]);
                Coord_temp[1] = Convert.ToSingle(middlepoint[1]);
                Coord_temp[2] = Convert.ToSingle(middlepoint[2]);
                Coord_temp[3] = Convert.ToSingle(middlepoint[3]);
                Coord_temp[4] = Convert.ToSingle(middlepoint[4]);
                Coord_temp[5] = Convert.ToSingle(middlepoint[5]);
                // With an out-of-range curr_Index nothing is inserted.
                if (curr_Index >= 0 && curr_Index < weldpointCollection.Count)
                {
                    SaveWeldPointData();
                    foreach (int index in selectedIndex)
                    {
                        weldpointCollection[index].isSelected = false;
                    }
                    selectedIndex.Clear();
                    curr_WeldImg = "resources/icon_WeldingNode_Circle.png";
                    func_type = 2;
                    if (!insertPos)
                    {
                        WeldPoints curr = weldpointCollection[curr_Index];
                        // Inserting at curr_Index puts the midpoint between the previous point
                        // (now curr_Index - 1) and curr (now curr_Index + 1). This path needs a
                        // point before the current one.
                        weldpointCollection.Insert(curr_Index, new WeldPoints(func_type, Coord_temp));
                        WeldPoints weldPoint = weldpointCollection[curr_Index];
                        if (del_Label.Count > 0)
                        {
                            weldPoint.Index = del_Label.Min();
                            del_Label.RemoveAll(x => x == weldPoint.Index);
                        }
                        curr.prev_Index = weldPoint.Index;
                        weldPoint.next_Index = curr.Index;
                        weldPoint.WD = curr.WD;
                        weldPoint.WP = curr.WP;
                        weldPoint.MP = curr.MP;
                        WeldPoints prev = weldpointCollection[curr_Index - 1];
                        prev.next_Index = weldPoint.Index;
                        weldPoint.prev_Index = prev.Index;
                        weldPoint.isAutoGenerate = true;
                        curr_Index = curr_Index + 1;
                        SV_WeldPath.ScrollToVerticalOffset(SV_WeldPath.VerticalOffset + 67.8);
                    }
                    else
                    {
                        // This path needs two points after curr_Index; the caller has checked that
                        // the one at curr_Index + 2 exists.
                        WeldPoints next = weldpointCollection[curr_Index + 1];
                        weldpointCollection.Insert(curr_Index + 2, new WeldPoints(func_type, Coord_temp));
                        WeldPoints weldPoint = weldpointCollection[curr_Index + 2];
                        if (del_Label.Count > 0)
                        {
                            weldPoint.Index = del_Label.Min();
                            del_Label.RemoveAll(x => x == weldPoint.Index);
                        }
                        next.next_Index = weldPoint.Index;
                        weldPoint.prev_Index = next.Index;
                        weldPoint.WD = next.WD;
                        weldPoint.WP = next.WP;
                        weldPoint.MP = next.MP;
                        // future is the point that used to be at curr_Index + 2, pushed down one
                        // place by the insert.
                        WeldPoints future = weldpointCollection[curr_Index + 3];
                        future.prev_Index = weldPoint.Index;
                        weldPoint.next_Index = future.Index;
                        weldPoint.isAutoGenerate = true;
                        SV_WeldPath.ScrollToVerticalOffset(SV_WeldPath.VerticalOffset + 67.8);
                    }
                }
            }
            catch (Exception ee) { MessageBox.Show("Circle Insert Error: \n" + ee.Message); }

        }

        //---------- Event Button Functions ----------
        void RobotStatusProvider_EndButtonClickEvent(RobotEventType type, object data)
        {
            // data is compared as text with "True": a match is a press, anything else is a
            // release. Custom1, Cancel and Custom2 act as three buttons, and a press is ignored
            // while pointbutton_pressed, gripbutton_pressed or visionbutton_pressed is set.
            string pressedText = "True";
            int function = 0;
            if (type == RobotEventType.Custom1)
            {
                if (string.Equals(data.ToString(), pressedText))
                {
                    // A point-button press only starts the one-second countdown; what it does is
                    // decided on release.
                    if (!pointbutton_pressed && !gripbutton_pressed && !visionbutton_pressed)
                    {
                        pointbutton_pressed = true;
                        EB_Point_AsyncCountdown();
                    }
                }
                else
                {
                    // Releasing before the countdown fires (endbutton_hold still false) makes a
                    // function 0 point with no image. If the countdown already fired, the hold has
                    // opened mode selection and the flag is only reset. cts.Cancel stops a
                    // countdown that is still waiting.
                    if (pointbutton_pressed)
                    {
                        pointbutton_pressed = false;
                        cts.Cancel();
                        if (!endbutton_hold)
                        {
                            curr_WeldImg = "";
                            function = 0;
                            EB_CreatePoint(function);
                            // Blocks the thread running this handler for 100 ms after a point is
                            // made.
                            Thread.Sleep(100);
                        }
                        else
                        {
                            endbutton_hold = false;
                        }
                    }
                }

            }
            else if (type == RobotEventType.Cancel)
            {
                if (string.Equals(data.ToString(), pressedText))
                {
                    // A grip press creates a point at once, with no countdown; nothing is created
                    // while endbutton_hold is set.
                    if (!pointbutton_pressed && !gripbutton_pressed && !visionbutton_pressed)
                    {
                        gripbutton_pressed = true;
                        if (!endbutton_hold)
                        {
                            if (weldpointCollection.Count > 0)
                            {
                                // curr_Index is clamped into range first, so that 7 with 5 points
                                // becomes 4 and -1 becomes 0, and a current point can always be
                                // read.
                                if (curr_Index >= weldpointCollection.Count) curr_Index = weldpointCollection.Count - 1;
                                else if (curr_Index < 0) curr_Index = 0;
                                WeldPoints curr_point = weldpointCollection[curr_Index];
                                if (curr_Index < weldpointCollection.Count - 1)
                                {
                                    WeldPoints next_point = weldpointCollection[curr_Index + 1];
                                    // The same circle midpoint insert as in Add_Click, without
                                    // setting AutoGenerate.
                                    if (current_mode == 2 && next_point.Function != curr_point.Function)
                                    {
                                        if (next_point.Function == 2 && curr_Index < weldpointCollection.Count - 2)
                                        {
                                            WeldPoints next_next_point = weldpointCollection[curr_Index + 2];
                                            if (next_next_point.Function == 3)
                                            {
                                                double[] p1 = Array.ConvertAll(weldpointCollection[curr_Index].Coord, c => (double)c);
                                                double[] p2 = Array.ConvertAll(weldpointCollection[curr_Index + 1].Coord, c => (double)c);
                                                double[] p3 = Array.ConvertAll(weldpointCollection[curr_Index + 2].Coord, c => (double)c);
                                                WeldCircleAutoInsert(p1, p2, p3, true);
                                                weldpointCollection[curr_Index + 1].Function = 3;
                                            }
                                        }
                                        else if (curr_point.Function == 2 && next_point.Function == 3)
                                        {
                                            if (curr_point.Function == 2)
                                            {
                                                double[] p1 = Array.ConvertAll(weldpointCollection[curr_Index - 1].Coord, c => (double)c);
                                                double[] p2 = Array.ConvertAll(weldpointCollection[curr_Index].Coord, c => (double)c);
                                                double[] p3 = Array.ConvertAll(weldpointCollection[curr_Index + 1].Coord, c => (double)c);
                                                WeldCircleAutoInsert(p1, p2, p3, false);
                                                weldpointCollection[curr_Index].Function = 3;
                                            }
                                        }
                                    }
                                }
                                // The function comes from the mode: 1 for line, 4 for spline, and
                                // in circle mode 3 to close an arc started by a function 2 point,
                                // else 2. It is read after the midpoint insert, which may already
                                // have turned curr_point into 3.
                                if (current_mode == 1)
                                {
                                    curr_WeldImg = "resources/icon_WeldingNode_Line.png";
                                    function = 1;
                                }
                                else if (current_mode == 2)
                                {
                                    curr_WeldImg = "resources/icon_WeldingNode_Circle.png";
                                    if (curr_point.Function == 2)
                                    {
                                        function = 3;
                                    }
                                    else
                                    {
                                        function = 2;
                                    }
                                }
                                else
                                {
                                    curr_WeldImg = "resources/icon_WeldingNode_Spline.png";
                                    function = 4;
                                }
                            }
                            else
                            {
                                // Empty list: the function depends on the mode alone.
                                if (current_mode == 1)
                                {
                                    curr_WeldImg = "resources/icon_WeldingNode_Line.png";
                                    function = 1;
                                }
                                else if (current_mode == 2)
                                {
                                    curr_WeldImg = "resources/icon_WeldingNode_Circle.png";
                                    function = 2;
                                }
                                else
                                {
                                    curr_WeldImg = "resources/icon_WeldingNode_Spline.png";
                                    function = 4;
                                }
                            }

                            // Function 3 goes through Add_ArcPoint, which relies on the current
                            // point being saved and the selection cleared first; other functions
                            // go to EB_CreatePoint.
                            if (function == 3)
                            {
                                SaveWeldPointData();
                                foreach (WeldPoints point in weldpointCollection)
                                {
                                    point.isSelected = false;

                                }
                                selectedIndex.Clear();
                                Add_ArcPoint();
                            }
                            else
                            {
                                SaveWeldPointData();
                                EB_CreatePoint(function);
                            }
                            Thread.Sleep(100);
                        }
                    }
                }
                else
                {
                    // A grip release only clears its flag.
                    if (gripbutton_pressed)
                    {
                        gripbutton_pressed = false;
                    }
                }

            }
            else if (type == RobotEventType.Custom2)
            {
                // A third-button press switches the mode at once and plays DisplayModeSelection;
                // its release is not handled.
                if (string.Equals(data.ToString(), pressedText))
                {
                    if (!pointbutton_pressed && !gripbutton_pressed && !visionbutton_pressed)
                    {
                        SelectModeChange();
                        Storyboard curr_storyboard = (Storyboard)FindResource("DisplayModeSelection");
                        curr_storyboard.Begin();
                    }
                }
            }        
        }

        //-----------------------------------
        public void EB_CreatePoint(int function)
        {
            try
            {
                int func_type = 0;
                if (curr_Index >= 0 && curr_Index < weldpointCollection.Count)
                {
                    WeldPoints curr_point = weldpointCollection[curr_Index];
                    SaveWeldPointData();
                    if (curr_point.Function == 4)
                    {
                        if (curr_Index > 0)
                        {
                            WeldPoints prev_point = weldpointCollection[curr_Index - 1];
                            if (prev_point.Function == 4)
                            {
                                func_type = function;
                            }
                            else
                            {
                                if (function == 4)
                                {
                                    func_type = function;
                                }
                                else
                                {

                                    Storyboard curr_storyboard = (Storyboard)FindResource("SplineGenerationError");
                                    curr_storyboard.Begin();
                                    return;

                                }
                            }
                        }
                        else
                        {
                            func_type = function;
                        }
                    }
                    else if (curr_point.Function == 2)
                    {

                        Storyboard curr_storyboard = (Storyboard)FindResource("ArcGenerationError");
                        curr_storyboard.Begin();
                        return;

                    }
                    else if (curr_point.Function == 1)
                    {
                        func_type = function;
                    }
                    else
                    {
                        func_type = function;
                    }
                }
                else
                {
                    func_type = function;
                }

                // DisplayPointGeneration plays only once the function has passed the checks above.
                Storyboard curr_storyboard_temp = (Storyboard)FindResource("DisplayPointGeneration");
                curr_storyboard_temp.Begin();

                float[] Coord_temp = new float[6];

                // There is no synthetic pose here: with TMNodeEditor null this call throws, the
                // catch shows the message and no point is added.
                TMNodeEditor.RobotStatusProvider.GetCurrentPoseByCurrentBase(ref Coord_temp);

                if (curr_Index >= 0 && curr_Index < weldpointCollection.Count)
                {
                    // Clears isSelected on every point, not only on those listed in selectedIndex.
                    foreach (var point in weldpointCollection)
                    {
                        point.isSelected = false;
                        
                    }
                    selectedIndex.Clear();
                    if (curr_Index == weldpointCollection.Count - 1)
                    {
                        weldpointCollection.Add(new WeldPoints(func_type, Coord_temp));
                        WeldPoints temp_point = weldpointCollection[weldpointCollection.Count - 1];
                        if (del_Label.Count > 0)
                        {
                            temp_point.Index = del_Label.Min();
                            del_Label.RemoveAll(x => x == temp_point.Index);
                            curr_Index = weldpointCollection.Count - 1;
                            curr_added_index = temp_point.Index;
                        }
                        else
                        {
                            curr_Index = weldpointCollection.Count - 1;
                            curr_added_index = temp_point.Index;
                        }
                        // The new last point links to its predecessor and takes its WD, WP and MP,
                        // whatever that point's function.
                        if (weldpointCollection.Count > 1 && curr_Index > 0)
                        {
                            WeldPoints prev_point = weldpointCollection[curr_Index - 1];
                            prev_point.next_Index = temp_point.Index;
                            temp_point.prev_Index = prev_point.Index;
                            temp_point.WD = prev_point.WD;
                            temp_point.WP = prev_point.WP;
                            temp_point.MP = prev_point.MP;
                            SV_WeldPath.ScrollToBottom();
                        }
                    }
                    else
                    {
                        weldpointCollection.Insert(curr_Index + 1, new WeldPoints(func_type, Coord_temp));
                        WeldPoints temp_point = weldpointCollection[curr_Index + 1];
                        if (del_Label.Count > 0)
                        {
                            temp_point.Index = del_Label.Min();
                            del_Label.RemoveAll(x => x == temp_point.Index);
                            curr_Index = weldpointCollection.IndexOf(temp_point);
                            curr_added_index = temp_point.Index;
                        }
                        else
                        {
                            curr_Index = weldpointCollection.IndexOf(temp_point);
                            curr_added_index = temp_point.Index;
                        }
                        if (curr_Index > 0)
                        {
                            WeldPoints prev_point = weldpointCollection[curr_Index - 1];
                            prev_point.next_Index = temp_point.Index;
                            temp_point.prev_Index = prev_point.Index;
                            temp_point.WD = prev_point.WD;
                            temp_point.WP = prev_point.WP;
                            temp_point.MP = prev_point.MP;
                        }
                        // The point that followed the insert position is relinked to the new point
                        // so the chain stays unbroken.
                        WeldPoints next_point = weldpointCollection[curr_Index + 1];
                        next_point.prev_Index = temp_point.Index;
                        temp_point.next_Index = next_point.Index;

                        SV_WeldPath.ScrollToVerticalOffset(SV_WeldPath.VerticalOffset + 67.8);
                    }

                }
                else
                {
                    // Empty list: the list restarts with this point labelled 1. Out-of-range index
                    // with points: the point goes last with the smallest free label, as in Add_Click.
                    weldpointCollection.Add(new WeldPoints(func_type, Coord_temp));
                    curr_Index = weldpointCollection.Count - 1;
                    WeldPoints temp_point = weldpointCollection[curr_Index];
                    if (curr_Index == 0) temp_point.Index = 1;
                    else if (del_Label.Count > 0) temp_point.Index = del_Label.Min();
                    del_Label.RemoveAll(x => x == temp_point.Index);
                    curr_WeldImg = "";
                    curr_added_index = temp_point.Index;

                }

                // Inside the try, so a thrown error or an early return leaves the list not
                // redrawn.
                DisplayWeldPointData();
            }
            catch (Exception ee) { MessageBox.Show("End Button Create Point Error: " + ee.Message); }

        }



        /** 
         * End Button Asynchronous Setting Functions
         **/

        // Checking Async Function
        // When pointbutton get pressed -> Call this function to do timing of 1000 ms for judging VERSUS mode selection or creating point.
        private void EB_Point_AsyncCountdown()
        {
            // A fresh CancellationTokenSource is made on each press and replaces the field, so the
            // release handler's cts.Cancel reaches the latest countdown.
            cts = new CancellationTokenSource();
            CancellationToken ct = cts.Token;
            // endbutton_hold is cleared so that the release counts as a short press until the
            // countdown fires.
            endbutton_hold = false;

            TimeSpan delayTime = TimeSpan.FromMilliseconds(1000);
            // runningTask keeps the started task; it is not awaited here, so the event handler
            // returns at once.
            runningTask = DoActionAfter_Point(delayTime, ct);

        }

        // Which will CALL after hitting time of 1000 ms from previous setting when pointbutton is pressed.
        // From while TIMEOUT -> MODE SELECTION display
        private async Task DoActionAfter_Point(TimeSpan delay, CancellationToken ct)
        {
            try
            {
                // Task.Delay is not given ct, so it always waits the full delay and cancellation
                // is only checked afterwards. A release at 400 ms still lets the task wake at 1000
                // ms and then do nothing.
                await Task.Delay(delay);
                if (!ct.IsCancellationRequested)
                {
                    // endbutton_hold is set before the mode change so the later release does not
                    // create a point.
                    endbutton_hold = true;
                    SelectModeChange();
                    Storyboard curr_storyboard = (Storyboard)FindResource("DisplayModeSelection");
                    curr_storyboard.Begin();
                }
            }
            catch (Exception ee) { MessageBox.Show("Async Task Error" + ee.Message); }
        }

        // Checking Async Function For GRIP BUTTON
        // When gripbutton get pressed -> Call this function to do timing of 1000 ms for judging VERSUS mode selection or creating point.
        private void EB_Grip_AsyncCountdown(int function)
        {
            // Uses the same pattern as the point countdown and shares cts and endbutton_hold with
            // it, so starting one replaces the other's token source.
            cts = new CancellationTokenSource();
            CancellationToken ct = cts.Token;
            endbutton_hold = false;

            TimeSpan delayTime = TimeSpan.FromMilliseconds(1000);
            runningTask = DoActionAfter_Grip(delayTime, function, ct);

        }

        // Which will CALL after hitting time of 1000 ms from previous setting when gripbutton is pressed.
        // From while TIMEOUT -> CREATE POINT called to create welding or moving point
        private async Task DoActionAfter_Grip(TimeSpan delay, int function, CancellationToken ct)
        {
            try
            {
                await Task.Delay(delay);
                // If not cancelled, the point is created with the function chosen at press time.
                if (!ct.IsCancellationRequested)
                {
                    EB_CreatePoint(function);
                }
            }
            catch (Exception ee) { MessageBox.Show("Async Task Error" + ee.Message); }

        }

    }


}
