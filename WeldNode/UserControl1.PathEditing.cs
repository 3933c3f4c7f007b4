/*
 * Handles the weld node's path-edit and settings controls. Path-edit mode works on the points
 * listed in selectedIndex. It can move them by a relative six-value offset, scale three arc points
 * about their circle's center, copy WD/WP/MP choices onto them, and read or write the whole
 * weldpointCollection as JSON. The data-grid tabs keep reg* copies of their rows: Edit and Cancel
 * restore the rows from those copies through Data_Initial, and Confirm turns the current rows into
 * the new copies. A point's pose changes through SetPointPose, whether it is typed or taken from
 * the robot after a countdown; the raw pose is kept and the offset of the nearest earlier offset
 * point is added.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using TMcraft;
using WeavePath;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;



namespace WeldNode
{
    /// <summary>
    /// UserControl1.xaml 的互動邏輯
    /// </summary>
    public partial class UserControl1 : UserControl, ITMcraftNodeEntry
    {
        /// <summary>
        /// Path-edit mode works on the selected points through Grid_EditPath rather than on the one
        /// point in the editor. The editor's point is saved first, because SaveWeldPointData does
        /// nothing while the toggle is checked, and the offset-node values, which are saved only
        /// outside this mode, are hidden.
        /// </summary>
        private void Toggle_Path_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveWeldPointData();
            }
            catch (Exception Except_)
            {
                // A failed save is only reported, and the path panels below still open, so the
                // mode is entered either way.
                MessageBox.Show("Edit Path Error: \n" + Except_.Message);
            }
            // Hidden rather than collapsed, so the layout keeps the space of both grids.
            Grid_OffsetNode_Data.Visibility = Visibility.Hidden;
            Grid_EditPath.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Leaving path-edit mode closes its panels (unchecking EditPath_Sync hides the sync panel
        /// through EditPath_Sync_Unchecked) and brings the editor back to the current point alone.
        /// </summary>
        private void Toggle_Path_UnChecked(object sender, RoutedEventArgs e)
        {
            EditPath_Sync.IsChecked = false;
            Grid_EditPath_Offset_Trans.Visibility = Visibility.Hidden;
            Grid_EditPath_Offset_Rad.Visibility = Visibility.Hidden;
            Grid_EditPath.Visibility = Visibility.Hidden;
            // Every point loses its selection, not only those in selectedIndex, so no highlight is
            // left behind when the mode is left.
            foreach (WeldPoints wp in weldpointCollection)
            {
                wp.isSelected = false;
            }
            selectedIndex.Clear();
            // Redraws the editor from curr_Index, which path-edit mode leaves unchanged.
            DisplayWeldPointData();
        }

        /// <summary>
        /// Saves the taught path to a file, as the same JSON that SaveDatatoFile stores.
        /// </summary>
        private void EditPath_Export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "Json files (*.json)|*.json";
                // This is only the suggested name; the user can choose another file in the dialog.
                saveFileDialog.FileName = "WeldPoint.json";
                if (saveFileDialog.ShowDialog() == true)
                {
                    // The whole collection is written, including each point's isSelected flag;
                    // EditPath_Import_Click clears that flag again on reading.
                    File.WriteAllText(saveFileDialog.FileName, JsonConvert.SerializeObject(weldpointCollection));
                }
            }
            catch (Exception Except_)
            {
                MessageBox.Show("Export Path Error: \n" + Except_.Message);
            }
        }

        /// <summary>
        /// Reads a path written by EditPath_Export_Click in place of the taught one, and sets the
        /// indexes up as UserControl_Loaded does for a stored path: no point keeps its saved
        /// selection, the last point is the current one, and del_Label holds only labels not in
        /// use.
        /// </summary>
        private void EditPath_Import_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "Json files (*.json)|*.json";
                if (openFileDialog.ShowDialog() == true)
                {
                    // The file is read and parsed before anything is cleared, so a file that
                    // cannot be read or parsed leaves the taught path and indexes as they were.
                    ObservableCollection<WeldPoints> points = JsonConvert.DeserializeObject<ObservableCollection<WeldPoints>>(File.ReadAllText(openFileDialog.FileName));
                    // The points go into the existing collection, which WeldPath is bound to.
                    weldpointCollection.Clear();
                    // Old selection indexes would point into the replaced path, so they are
                    // dropped together with the points.
                    selectedIndex.Clear();
                    foreach (WeldPoints point in points)
                    {
                        point.isSelected = false;
                        weldpointCollection.Add(point);
                    }
                    // With an empty file this is -1, so there is no current point.
                    curr_Index = weldpointCollection.Count - 1;
                    // curr_added_index is the highest label in use, not the count. For example,
                    // labels 1, 2 and 5 give 5 even though there are three points.
                    curr_added_index = weldpointCollection.Count > 0 ? weldpointCollection.Max(x => x.Index) : 0;
                    del_Label.Clear();
                    // The free labels are collected below the larger of 50 and the highest label.
                    // With labels 1, 2 and 5 the loop checks 1 to 49 and frees 3, 4 and 6 to 49.
                    // With a highest label of 60 it checks 1 to 59, so 60, which is in use, is
                    // never freed.
                    for (int i = 1; i < Math.Max(50, curr_added_index); i++)
                    {
                        if (!weldpointCollection.Any(x => x.Index == i)) del_Label.Add(i);
                    }
                    DisplayWeldPointData();
                }
            }
            catch (Exception Except_)
            {
                MessageBox.Show("Import Path Error: \n" + Except_.Message);
            }
        }

        private void EditPath_Offset_Trans_Click(object sender, RoutedEventArgs e)
        {
            // All six fields start at zero, so confirming without typing anything leaves every
            // point where it is.
            Grid_EditPath_Offset_Trans.Visibility = Visibility.Visible;
            OffsetT_X.Text = "0"; OffsetT_Y.Text = "0"; OffsetT_Z.Text = "0";
            OffsetT_RX.Text = "0"; OffsetT_RY.Text = "0"; OffsetT_RZ.Text = "0";
        }

        private void EditPath_Offset_Rad_Click(object sender, RoutedEventArgs e)
        {
            Grid_EditPath_Offset_Rad.Visibility = Visibility.Visible;     
            // Starts at zero, which keeps the radius unchanged if confirmed as is.
            OffsetR.Text = "0";
        }


        private void EditPath_Offset_DropDownOpened(object sender, EventArgs e)
        {
       

            // The radial offset is only offered for exactly three selected points whose first
            // selected point is an arc point (Function 2), because OffsetR_Confirm_Click reads
            // selectedIndex[0] to [2] and fits a circle through them.
            if ( (selectedIndex.Count == 3) && (weldpointCollection[selectedIndex[0]].Function == 2))
            {
                EditPath_Offset_Rad.Visibility = Visibility.Visible;
                
            }
            else
            {
                EditPath_Offset_Rad.Visibility = Visibility.Collapsed;
                   
            }

            // Opening the menu closes any offset panel left open and leaves sync mode, so only one
            // path action is active at a time.
            Grid_EditPath_Offset_Trans.Visibility = Visibility.Hidden;
            Grid_EditPath_Offset_Rad.Visibility = Visibility.Hidden;
            EditPath_Sync.IsChecked = false;

        }


        private void OffsetT_Confirm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All six fields are parsed before any point moves, so a parse error leaves every
                // point unchanged.
                float[] offset = { float.Parse(OffsetT_X.Text), float.Parse(OffsetT_Y.Text), float.Parse(OffsetT_Z.Text),
                    float.Parse(OffsetT_RX.Text), float.Parse(OffsetT_RY.Text), float.Parse(OffsetT_RZ.Text) };
                // selectedIndex holds indexes into weldpointCollection, and each of them gets the
                // same offset.
                foreach (int i in selectedIndex)
                {

                    // Each entered value is added to the current coordinate, so the offset is
                    // relative rather than absolute.
                    for (int j = 0; j < 6; j++) { weldpointCollection[i].Coord[j] += offset[j]; }

                }
                
            }
            catch (Exception Except_)
            {
                MessageBox.Show("Offset Confirm Error: \n" + Except_.Message);
            }
            // The panel closes even after a parse error, and then no point has moved.
            Grid_EditPath_Offset_Trans.Visibility = Visibility.Hidden;
        }

        private void OffsetT_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Grid_EditPath_Offset_Trans.Visibility = Visibility.Hidden;
        }

        private void OffsetR_Confirm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The three points are taken in selection order. CP1 to CP3 are the points' own
                // Coord arrays, so every new value is computed into separate arrays before any of
                // them is written back.
                float[] CP1 = weldpointCollection[selectedIndex[0]].Coord;
                float[] CP2 = weldpointCollection[selectedIndex[1]].Coord;
                float[] CP3 = weldpointCollection[selectedIndex[2]].Coord;
                double[] CP1r = Array.ConvertAll(CP1, x => (double)x);
                double[] CP2r = Array.ConvertAll(CP2, x => (double)x);
                double[] CP3r = Array.ConvertAll(CP3, x => (double)x);
                // The centre is computed in double and then cast back to float for the float
                // geometry below.
                double[] centerR = GetCircleCenter(CP1r, CP2r, CP3r);
                float[] center = Array.ConvertAll(centerR, x => (float)x);

                // The first point's distance to the centre is taken as the radius; the other two
                // points lie on the same circle, so each is at that same distance.
                float DistanceR = GetTwoPointDistance(CP1, center);

                // The entered value is added to the radius. For example, a radius of 10 and an
                // entry of 2 give 12, and an entry of -3 gives 7.
                float NewR = DistanceR + float.Parse(OffsetR.Text);

                float[] NewPoint = new float[6], NewPoint1 = new float[6], NewPoint2 = new float[6];
                for (int j = 0; j < 3; j++)
                {
                    // Each position moves along its own ray from the centre by NewR/DistanceR. A
                    // point 10 units from the centre along X with NewR 12 ends up 12 units out
                    // along the same line. The rotation part (indexes 3 to 5) is copied unchanged.
                    NewPoint[j] = (CP1[j] - center[j]) * NewR / DistanceR + center[j]; NewPoint[j + 3] = CP1[j + 3];
                    NewPoint1[j] = (CP2[j] - center[j]) * NewR / DistanceR + center[j]; NewPoint1[j + 3] = CP2[j + 3];
                    NewPoint2[j] = (CP3[j] - center[j]) * NewR / DistanceR + center[j]; NewPoint2[j + 3] = CP3[j + 3];
                }
                for (int j = 0; j < 6; j++)
                {
                    // Writing into the existing Coord arrays keeps the same array objects on each
                    // point.
                    weldpointCollection[selectedIndex[0]].Coord[j] = NewPoint[j];
                    weldpointCollection[selectedIndex[1]].Coord[j] = NewPoint1[j];
                    weldpointCollection[selectedIndex[2]].Coord[j] = NewPoint2[j];
                }

            }
            catch (Exception Except_)
            {
                // With fewer than three entries in selectedIndex, the indexing above throws and
                // the error is shown here; no point has been written at that stage.
                MessageBox.Show("Offset Confirm Error: \n" + Except_.Message);
            }
            Grid_EditPath_Offset_Rad.Visibility = Visibility.Hidden;
            
        
    }

    /// <summary>
    /// Finds the centre of the circle through three poses as a weighted sum w1*p1 + w2*p2 + w3*p3
    /// whose weights add up to 1, so the centre lies in the plane of the three points. Each input
    /// needs at least six values, because the rotation is taken from p1.
    /// </summary>
    public double[] GetCircleCenter(double[] p1, double[] p2, double[] p3)
        {
            double[] P1 = new double[3];
            double[] P2 = new double[3];
            double[] P3 = new double[3];

            for (int i=0;i<3;i++)
            {
                P1[i] = p1[i];
                P2[i] = p2[i];
                P3[i] = p3[i];


            }
            // a to f are the dot products of the positions with each other. They are all that the
            // equidistance conditions need.
            double a = vecDot(P1, P1);
            double b = vecDot(P1, P2);
            double c = vecDot(P1, P3);
            double d = vecDot(P2, P2);
            double e = vecDot(P2, P3);
            double f = vecDot(P3, P3);
            MatrixCS A = new MatrixCS(3, 3);
            // Row 0 expresses |C-p1|² = |C-p2|², which reduces to C·(p1-p2) = (a-d)/2 once C is
            // written as the weighted sum. Row 1 is the same condition for p3, and row 2 makes the
            // weights add up to 1.
            A.setElement(0, 0, a - b); A.setElement(0, 1, b - d); A.setElement(0, 2, c - e);
            A.setElement(1, 0, a - c); A.setElement(1, 1, b - e); A.setElement(1, 2, c - f);
            A.setElement(2, 0, 1); A.setElement(2, 1, 1); A.setElement(2, 2, 1);
            MatrixCS Y = new MatrixCS(3, 1);
            Y.setElement(0, 0, 0.5 * (a - d));
            Y.setElement(1, 0, 0.5 * (a - f));
            Y.setElement(2, 0, 1);
            MatrixCS Result = new MatrixCS(3, 1);
            // Result, computed from ~A and Y, holds the three weights. For (1,0,0), (0,1,0) and
            // (-1,0,0) the weights that satisfy these rows are 0.5, 0 and 0.5, which give the
            // origin.
            Result = ~A * Y;
            double[] CenterPoint = new double[6];
            // Only the position is blended from the weights; indexes 3 to 5 are filled from p1
            // below.
            CenterPoint[0] = Result.getElement(0, 0) * p1[0] + Result.getElement(1, 0) * p2[0] + Result.getElement(2, 0) * p3[0];
            CenterPoint[1] = Result.getElement(0, 0) * p1[1] + Result.getElement(1, 0) * p2[1] + Result.getElement(2, 0) * p3[1];
            CenterPoint[2] = Result.getElement(0, 0) * p1[2] + Result.getElement(1, 0) * p2[2] + Result.getElement(2, 0) * p3[2];
            // transform
            CenterPoint[3] = p1[3];
            CenterPoint[4] = p1[4];
            CenterPoint[5] = p1[5];
            return CenterPoint;
        }

      public  double vecDot(double[] x, double[] y)
        {
            double ans = 0;
            // Only the first three components, the position, go into the product; any rotation
            // values are ignored.
            for (int i = 0; i < 3; ++i)
            {
                ans += x[i] * y[i];
            }
            return ans;
        }

      /// <summary>
      /// Straight-line distance between the positions (first three components) of two poses, so
      /// the rotation part is ignored.
      /// </summary>
      public float GetTwoPointDistance(float[] p1, float[] p2)
        {
            // The float poses are widened to double for WeavePathAPI, and its result is narrowed
            // back to float.
            return (float)new WeavePathAPI().GetTwoPointDistance(Array.ConvertAll(p1, x => (double)x), Array.ConvertAll(p2, x => (double)x));
        }

        private void OffsetR_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Grid_EditPath_Offset_Rad.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Shows the WD/WP/MP combos that CB_EP_*_DropDownClosed apply to the selected points
        /// while the sync toggle is checked.
        /// </summary>
        private void EditPath_Sync_Click(object sender, RoutedEventArgs e)
        {
            // The panel only shows the combos; the combo handlers below still check that the sync
            // toggle is checked before changing any point.
            Grid_EditPath_Sync_Panel.Visibility = Visibility.Visible;
        }

        private void EditPath_Sync_Unchecked(object sender, RoutedEventArgs e)
        {
            Grid_EditPath_Sync_Panel.Visibility = Visibility.Hidden;
        }

        private void CB_EP_WD_DropDownClosed(object sender, EventArgs e)
        {
            // Both toggles must be checked, so choosing an item outside path mode or without sync
            // changes no point.
            if (Toggle_Path.IsChecked==true && EditPath_Sync.IsChecked==true)
            {
                foreach (int i in selectedIndex)
                {
                     
                    // The combo's item index is stored as the WD number of every selected point.
                    weldpointCollection[i].WD = CB_EP_WD.SelectedIndex;
                        
                }
            }
        }
        private void CB_EP_WP_DropDownClosed(object sender, EventArgs e)
        {
            if (Toggle_Path.IsChecked == true && EditPath_Sync.IsChecked == true)
            {
                foreach (int i in selectedIndex)
                {
                    // As with WD, the item index becomes the WP number of each selected point.
                    weldpointCollection[i].WP = CB_EP_WP.SelectedIndex;
                }
                

                


            }
        }
        private void CB_EP_MP_DropDownClosed(object sender, EventArgs e)
        {
            if (Toggle_Path.IsChecked == true && EditPath_Sync.IsChecked == true)
            {
                foreach (int i in selectedIndex)
                {
                    // As with WD, the item index becomes the MP number of each selected point.
                    weldpointCollection[i].MP = CB_EP_MP.SelectedIndex;
                } 

            }
        }
        private void CB_Modbus_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                // Entry 0 serves as the selector: its Var_Data holds the name of the variable
                // chosen in CB_Modbus, and entries 1 to 5 are the variables themselves.
                Variables_Modbus[0].Var_Data = CB_Modbus.Text;
                for (int i = 1; i < 6; i++)
                {
                    // The first of entries 1 to 5 whose name matches is shown. If none matches,
                    // TB_Modbus keeps its previous text. A list with fewer than six entries
                    // throws, and the error is shown.
                    if (Variables_Modbus[i].Var_Name == Variables_Modbus[0].Var_Data)
                    {
                        TB_Modbus.Text = Variables_Modbus[i].Var_Data;
                        break;
                    }
                }
            }
            catch (Exception Except_)
            {
                MessageBox.Show("Var32 Error: " + Except_.Message);
            }
        }

        private void TB_Modbus_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                for (int i = 1; i < 6; i++)
                {
                    // The edited text goes back to the same entry that CB_Modbus_DropDownClosed
                    // selected by name; if no name matches, nothing is stored.
                    if (Variables_Modbus[i].Var_Name == Variables_Modbus[0].Var_Data)
                    {
                        Variables_Modbus[i].Var_Data = TB_Modbus.Text;
                        break;
                    }
                }
            }
            catch (Exception Except_)
            {
                MessageBox.Show("Var Error: " + Except_.Message);
            }
        }

        #region 修改資料
        /// <summary>
        /// Puts every grid row back to its reg* copy and clears its edit flag, which throws away
        /// any unconfirmed changes. index chooses which MLProgram's Program rows are restored, and
        /// a negative index skips that part. Each reg* list must be at least as long as its grid
        /// collection.
        /// </summary>
        private void Data_Initial(int index)
        {
            for (int i = 0; i < WeldDevice.Count; i++)
            {          
                WeldDevice[i].WD_Title = regWD[i].WD_Title; WeldDevice[i].WD_SVoltage = regWD[i].WD_SVoltage; WeldDevice[i].WD_SCurrent = regWD[i].WD_SCurrent; WeldDevice[i].WD_STime = regWD[i].WD_STime;
                WeldDevice[i].WD_EVoltage = regWD[i].WD_EVoltage; WeldDevice[i].WD_ECurrent = regWD[i].WD_ECurrent; WeldDevice[i].WD_ETime = regWD[i].WD_ETime; WeldDevice[i].WD_LWSpeed = regWD[i].WD_LWSpeed; WeldDevice[i].WD_RWSpeed = regWD[i].WD_RWSpeed; WeldDevice[i].WD_MSpeed = regWD[i].WD_MSpeed; WeldDevice[i].WD_Blending = regWD[i].WD_Blending; WeldDevice[i].WD_Edit = false;
            }
            for (int i = 0; i < WeaveProgram.Count; i++)
            {          
                WeaveProgram[i].WP_Title = regWP[i].WP_Title; WeaveProgram[i].WP_Width = regWP[i].WP_Width; WeaveProgram[i].WP_Step = regWP[i].WP_Step; WeaveProgram[i].WP_DMode = regWP[i].WP_DMode; WeaveProgram[i].WP_WTime = regWP[i].WP_WTime; WeaveProgram[i].WP_Edit = false;
            }
            for (int i = 0; i < MLDisplay.Count; i++)
            {
             
                if(index >= 0 )
                {
                    // The loop runs over MLDisplay's count but writes into
                    // MLProgram[index].Program, so that program must have at least that many rows.
                    MLProgram[index].Program[i].ML_X = regML[i].ML_X; MLProgram[index].Program[i].ML_Z = regML[i].ML_Z; MLProgram[index].Program[i].ML_Ry = regML[i].ML_Ry; MLProgram[index].Program[i].ML_Rz = regML[i].ML_Rz; MLProgram[index].Program[i].ML_PRy = regML[i].ML_PRy; MLProgram[index].Program[i].ML_Edit = false;
                }
            }
            for (int i = 0; i < ModbusSetting.Count; i++)
            {
                ModbusSetting[i].Modbus_Title = regModbus[i].Modbus_Title; ModbusSetting[i].Modbus_Address = regModbus[i].Modbus_Address; ModbusSetting[i].Modbus_Type = regModbus[i].Modbus_Type; ModbusSetting[i].Modbus_ScaleMul = regModbus[i].Modbus_ScaleMul; ModbusSetting[i].Modbus_ScaleAdd = regModbus[i].Modbus_ScaleAdd; ModbusSetting[i].Modbus_Edit = false;
            }
          
        }


        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the row number, starting at 1, so each access below uses
            // index - 1.
            string tag = ((Button)sender).Tag.ToString();
            int index = Convert.ToInt32(tag);
            // Restoring first discards a pending edit in any other row before this row opens, so
            // only one row is in edit mode. A regMLList of 0 passes -1 and leaves the ML rows
            // alone.
            Data_Initial(regMLList - 1);
            if (Tab_WD.IsSelected)
            {
                // CancelEdit drops the grid's pending cell edit, and Refresh redraws the rows so
                // the changed edit flag is shown.
                Welding_Device_DataGrid.CancelEdit();
                WeldDevice[index- 1].WD_Edit = true;
                Welding_Device_DataGrid.Items.Refresh();
            }
            else if (Tab_WP.IsSelected)
            {
                Weave_Path_DataGrid.CancelEdit();
                WeaveProgram[index- 1].WP_Edit = true;
                Weave_Path_DataGrid.Items.Refresh();
            }
            else if (Tab_MP.IsSelected)
            {
                ML_Content_DataGrid.CancelEdit();
                MLDisplay[index- 1].ML_Edit = true;
                ML_Content_DataGrid.Items.Refresh();
            }
            else if (Tab_Settings.IsSelected)
            {
                Modbus_DataGrid.CancelEdit();
                ModbusSetting[index- 1].Modbus_Edit = true;
                Modbus_DataGrid.Items.Refresh();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            string tag = ((Button)sender).Tag.ToString();
            int index = Convert.ToInt32(tag);
            // The same restore as in Edit_Click, so cancelling also returns this row's values to
            // its last confirmed copy.
            Data_Initial(regMLList - 1);
            if (Tab_WD.IsSelected)
            {
                Welding_Device_DataGrid.CancelEdit();
                WeldDevice[index- 1].WD_Edit = false;
                Welding_Device_DataGrid.Items.Refresh();
            }
            else if (Tab_WP.IsSelected)
            {
                Weave_Path_DataGrid.CancelEdit();
                WeaveProgram[index- 1].WP_Edit = false;
                Weave_Path_DataGrid.Items.Refresh();
            }
            else if (Tab_MP.IsSelected)
            {
                ML_Content_DataGrid.CancelEdit();
                MLDisplay[index- 1].ML_Edit = false;
                ML_Content_DataGrid.Items.Refresh();
            }
            else if (Tab_Settings.IsSelected)
            {
                Modbus_DataGrid.CancelEdit();
                ModbusSetting[index- 1].Modbus_Edit = false;
                Modbus_DataGrid.Items.Refresh();
            }
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {

            string tag = ((Button)sender).Tag.ToString();
            int index = Convert.ToInt32(tag);
            if (Tab_WD.IsSelected)
            {
                // Every row, not just the confirmed one, is copied into fresh objects, so later
                // Data_Initial calls restore to these values. Each copy stores false as its edit
                // flag.
                regWD.Clear();
                for (int i = 0; i < WeldDevice.Count; i++)
                {
                    regWD.Add(new WD(WeldDevice[i].WD_Num, WeldDevice[i].WD_Title, WeldDevice[i].WD_SVoltage, WeldDevice[i].WD_SCurrent, WeldDevice[i].WD_STime, WeldDevice[i].WD_EVoltage, WeldDevice[i].WD_ECurrent, WeldDevice[i].WD_ETime, WeldDevice[i].WD_LWSpeed, WeldDevice[i].WD_RWSpeed, WeldDevice[i].WD_MSpeed, WeldDevice[i].WD_Blending, false));
                }
                Welding_Device_DataGrid.CancelEdit();
                WeldDevice[index- 1].WD_Edit = false;
                Welding_Device_DataGrid.Items.Refresh();
            }
            else if (Tab_WP.IsSelected)
            {
                regWP.Clear();
                for (int i = 0; i < WeaveProgram.Count; i++)
                {
                    regWP.Add(new WP(WeaveProgram[i].WP_Num, WeaveProgram[i].WP_Title, WeaveProgram[i].WP_Width, WeaveProgram[i].WP_Step, WeaveProgram[i].WP_DMode, WeaveProgram[i].WP_WTime, false));
                }
                Weave_Path_DataGrid.CancelEdit();
                WeaveProgram[index- 1].WP_Edit = false;
                Weave_Path_DataGrid.Items.Refresh();
            }
            else if (Tab_MP.IsSelected)
            {
                // ML_OnOff is copied into regML here, but Data_Initial does not restore it.
                regML.Clear();
                for (int i = 0; i < MLDisplay.Count; i++)
                {
                    regML.Add(new ML(MLDisplay[i].ML_Num, MLDisplay[i].ML_OnOff, MLDisplay[i].ML_X, MLDisplay[i].ML_Z, MLDisplay[i].ML_Ry, MLDisplay[i].ML_Rz, MLDisplay[i].ML_PRy, false));
                }
                ML_Content_DataGrid.CancelEdit();
                MLDisplay[index- 1].ML_Edit = false;
                ML_Content_DataGrid.Items.Refresh();
            }
            else if (Tab_Settings.IsSelected)
            {
                regModbus.Clear();
                for (int i = 0; i < ModbusSetting.Count; i++)
                {
                    regModbus.Add(new Modbus(ModbusSetting[i].Modbus_Num, ModbusSetting[i].Modbus_Title, ModbusSetting[i].Modbus_Address, ModbusSetting[i].Modbus_Type, ModbusSetting[i].Modbus_ScaleMul, ModbusSetting[i].Modbus_ScaleAdd, false));
                }
                Modbus_DataGrid.CancelEdit();
                ModbusSetting[index- 1].Modbus_Edit = false;
                Modbus_DataGrid.Items.Refresh();
            }
        }
        #endregion

        #region Other Settings
        private void btnWP_HelpCancel_Click(object sender, RoutedEventArgs e)
        {
            gWP_Help.Visibility = Visibility.Hidden;
        }

        private void btnWP_Help_Click(object sender, RoutedEventArgs e)
        {
            gWP_Help.Visibility = Visibility.Visible;
        }

        private void btnML_HelpCancel_Click(object sender, RoutedEventArgs e)
        {
            gML_Help.Visibility = Visibility.Hidden;
        }

        private void btnML_Help_Click(object sender, RoutedEventArgs e)
        {
            gML_Help.Visibility = Visibility.Visible;
        }

        private void btnSettingWF_Click(object sender, RoutedEventArgs e)
        {
            lbSettingWelding.Content = "Wire Forward Settings";
            // Each settings button swaps the list page for the detail page and shows only its own
            // group.
            OtherPage.Visibility = Visibility.Hidden;
            OtherPage2.Visibility = Visibility.Visible;
            gWireFoeward.Visibility = Visibility.Visible;
        }

        private void btnSettingWB_Click(object sender, RoutedEventArgs e)
        {
            lbSettingWelding.Content = "Wire Backward Settings";
            OtherPage.Visibility = Visibility.Hidden;
            OtherPage2.Visibility = Visibility.Visible;
            gWireBackward.Visibility = Visibility.Visible;
        }

        private void btnSettingGas_Click(object sender, RoutedEventArgs e)
        {
            lbSettingWelding.Content = "Gas Settings";
            OtherPage.Visibility = Visibility.Hidden;
            OtherPage2.Visibility = Visibility.Visible;
            gGas.Visibility = Visibility.Visible;
        }

        private void btnSettingModbus_Click(object sender, RoutedEventArgs e)
        {
            lbSettingWelding.Content = "Modbus Settings";
            OtherPage.Visibility = Visibility.Hidden;
            OtherPage2.Visibility = Visibility.Visible;
            gModbus.Visibility = Visibility.Visible;
        }

        private void btnSettingArcA_Click(object sender, RoutedEventArgs e)
        {
            lbSettingWelding.Content = "Arc A Settings";
            OtherPage.Visibility = Visibility.Hidden;
            OtherPage2.Visibility = Visibility.Visible;
            gArcA.Visibility = Visibility.Visible;
        }

        private void btnSettingArcB_Click(object sender, RoutedEventArgs e)
        {
            lbSettingWelding.Content = "Arc B Settings";
            OtherPage.Visibility = Visibility.Hidden;
            OtherPage2.Visibility = Visibility.Visible;
            gArcB.Visibility = Visibility.Visible;
        }

        private void btnSettingFile_Click(object sender, RoutedEventArgs e)
        {
            lbSettingWelding.Content = "File Process Settings";
            OtherPage.Visibility = Visibility.Hidden;
            OtherPage2.Visibility = Visibility.Visible;
            gSystemFile.Visibility = Visibility.Visible;
        }

        private void btnBack2OtherPage_Click(object sender, RoutedEventArgs e)
        {
            // Collapses every group and folds every expander, so the next settings page opens with
            // all its sections closed.
            lbSettingWelding.Content = "";
            OtherPage.Visibility = Visibility.Visible;
            OtherPage2.Visibility = Visibility.Hidden;
            gModbus.Visibility = Visibility.Collapsed;
            gWireFoeward.Visibility = Visibility.Collapsed;
            gWireBackward.Visibility = Visibility.Collapsed;
            gGas.Visibility = Visibility.Collapsed;
            gArcA.Visibility = Visibility.Collapsed;
            gArcB.Visibility = Visibility.Collapsed;
            gForce.Visibility = Visibility.Collapsed;
            gForceSettings.Visibility = Visibility.Collapsed;
            IOWireForward.IsExpanded = false;
            VarWireForward.IsExpanded = false;
            ModbusWireForward.IsExpanded = false;
            IOWireForwardD.IsExpanded = false;
            VarWireForward_D.IsExpanded = false;
            ModbusWireForward_D.IsExpanded = false;
            IOWireBackward.IsExpanded = false;
            VarWireBackward.IsExpanded = false;
            ModbusWireBackward.IsExpanded = false;
            IOWireBackwardD.IsExpanded = false;
            VarWireBackward_D.IsExpanded = false;
            ModbusWireBackward_D.IsExpanded = false;
            IOGas.IsExpanded = false;
            VarGas.IsExpanded = false;
            ModbusGas.IsExpanded = false;
            IOGasD.IsExpanded = false;
            VarGas_D.IsExpanded = false;
            ModbusGas_D.IsExpanded = false;
            IOArcA.IsExpanded = false;
            VarArcA_On.IsExpanded = false;
            ModbusArcA_On.IsExpanded = false;
            IOArcA_End.IsExpanded = false;
            VarArcA_End.IsExpanded = false;
            ModbusArcA_End.IsExpanded = false;
            IOArcA_Off.IsExpanded = false;
            VarArcA_Off.IsExpanded = false;
            ModbusArcA_Off.IsExpanded = false;
            IOArcB.IsExpanded = false;
            VarArcB_On.IsExpanded = false;
            ModbusArcB_On.IsExpanded = false;
            IOArcB_End.IsExpanded = false;
            VarArcB_End.IsExpanded = false;
            ModbusArcB_End.IsExpanded = false;
            IOArcB_Off.IsExpanded = false;
            VarArcB_Off.IsExpanded = false;
            ModbusArcB_Off.IsExpanded = false;
        }

        #endregion

        /// <summary>
        /// Rebuilds the whole pose from the six overwrite fields on every text change. A blank or
        /// partial entry throws, and the error is shown, for each keystroke that fails to parse.
        /// The typed pose is set as the point's new pose through SetPointPose.
        /// </summary>
        private void WeldingPosition_TextChanged(object sender, EventArgs e)
        {
            try
            {
                float[] NewPoint = new float[6];
                // The six text fields are mapped to pose order: X, Y and Z go to indexes 0 to 2,
                // and RX, RY and RZ go to indexes 3 to 5.
                NewPoint[0] = Convert.ToSingle(Overwrite_X.Text); 
                NewPoint[3] = Convert.ToSingle(Overwrite_RX.Text);
                NewPoint[1] = Convert.ToSingle(Overwrite_Y.Text);
                NewPoint[4] = Convert.ToSingle(Overwrite_RY.Text);
                NewPoint[2] = Convert.ToSingle(Overwrite_Z.Text);
                NewPoint[5] = Convert.ToSingle(Overwrite_RZ.Text);
                // The typed values are treated as the raw pose, so the offset of an earlier offset
                // point is added to them.
                SetPointPose(NewPoint);


            }
            catch (Exception Except_)
            {
                MessageBox.Show("Edit Point Error: \n" + Except_.Message);
            }

        }

        /// <summary>
        /// Applies the function chosen in CB_Functon to the point in the editor; the item index is
        /// the function code. Closing without a choice leaves the index that DisplayWeldPointData
        /// set, so the point keeps its function. The editor is saved first; the function is set
        /// here because SaveWeldPointData gives none to offset (6) and arc-end (3) points.
        /// </summary>
        private void CB_Functon_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                int function = CB_Functon.SelectedIndex;
                // Without a chosen item or a valid current point there is nothing to apply, so the
                // handler returns before saving.
                if (function < 0 || curr_Index < 0 || curr_Index >= weldpointCollection.Count)
                {
                    return;
                }
                SaveWeldPointData();
                // The function is set after SaveWeldPointData, so that save cannot overwrite it.
                weldpointCollection[curr_Index].Function = function;
                DisplayWeldPointData();
            }
            catch (Exception Except_)
            {
                MessageBox.Show("Function Select Error: \n" + Except_.Message);
            }
        }

        /// <summary>
        /// Picking Weld Arc also closes the arc, even when the point already is an arc point: the
        /// point after it becomes its end (Function 3) with its WD/WP/MP, unless that is an offset
        /// point. Without a point after it the arc waits for its end, which adding a point in
        /// circle mode creates. The point's own Function 2 is applied by CB_Functon_DropDownClosed.
        /// </summary>
        private void Weld_Arc_Select(object sender, MouseButtonEventArgs e)
        {
            // The guard also returns when the current point is the last one, because then no next
            // point exists.
            if (curr_Index < 0 || curr_Index >= weldpointCollection.Count - 1)
            {
                return;
            }
            WeldPoints curr_point = weldpointCollection[curr_Index];
            WeldPoints next_point = weldpointCollection[curr_Index + 1];
            // An offset point after the arc keeps its function and settings.
            if (next_point.Function != 6)
            {
                next_point.Function = 3;
                next_point.WD = curr_point.WD;
                next_point.WP = curr_point.WP;
                next_point.MP = curr_point.MP;
            }
        }

        /// <summary>
        /// Starts the overwrite step for the point in the editor. The countdown overlay covers the
        /// editor and counts cnt_Overwrite seconds down while Confirm and Cancel, drawn above it,
        /// wait for the answer. Either of them closes the step and so stops the countdown; a
        /// countdown that runs out closes it as cancelled.
        /// </summary>
        private async void Overwrite_CurrentPose_Click(object sender, RoutedEventArgs e)
        {
            if (curr_Index < 0 || curr_Index >= weldpointCollection.Count)
            {
                return;
            }
            // Disabling the button stops a second countdown from starting while this one runs.
            Overwrite_CurrentPose.IsEnabled = false;
            Overwrite_Countdown.Visibility = Visibility.Visible;
            Overwrite_Confirm.Visibility = Visibility.Visible;
            Overwrite_Cancel.Visibility = Visibility.Visible;
            // The overlay's visibility is checked before each one-second wait. When Confirm,
            // Cancel or the end of the count hides it, the loop stops. With cnt_Overwrite 5, the
            // overlay shows 5 down to 1 over about five seconds.
            for (int cnt = cnt_Overwrite; cnt > 0 && Overwrite_Countdown.Visibility == Visibility.Visible; cnt--)
            {
                Overwrite_Text.Text = cnt.ToString();
                await Task.Delay(1000);
            }
            // When the count runs out, nothing is overwritten. If a button already closed the
            // step, closing it again only hides controls that are already hidden.
            Overwrite_Close();
            // The button comes back only after the loop has ended, which can be up to a second
            // after Confirm or Cancel because of the current delay.
            Overwrite_CurrentPose.IsEnabled = true;
        }

        private void Overwrite_Confirm_Click(object sender, RoutedEventArgs e)
        {
            // Only while the step is open, that is while its countdown is shown.
            if (Overwrite_Countdown.Visibility == Visibility.Visible)
            {
                OverwriteWithCurrentPose();
            }
            Overwrite_Close();
        }

        private void Overwrite_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // No pose is taken; the countdown loop notices the hidden overlay and stops.
            Overwrite_Close();
        }

        /// <summary>
        /// Closes the overwrite step. Hiding the overlay also ends the countdown loop.
        /// </summary>
        private void Overwrite_Close()
        {
            Overwrite_Countdown.Visibility = Visibility.Hidden;
            Overwrite_Confirm.Visibility = Visibility.Hidden;
            Overwrite_Cancel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Overwrites the point in the editor with the robot's current pose. As for a new point,
        /// the pose is kept raw in Coord_withoutOffset and shifted in Coord by the Offset of the
        /// nearest earlier offset point (Function 6). Without an editor there is no pose to take.
        /// </summary>
        private void OverwriteWithCurrentPose()
        {
            if (TMNodeEditor == null || curr_Index < 0 || curr_Index >= weldpointCollection.Count)
            {
                return;
            }
            try
            {
                float[] currentPose = new float[6];
                // The pose is filled into currentPose through the ref argument, relative to the
                // robot's current base.
                TMNodeEditor.RobotStatusProvider.GetCurrentPoseByCurrentBase(ref currentPose);
                SetPointPose(currentPose);
            }
            catch (Exception Except_)
            {
                MessageBox.Show("Overwrite Point Error: \n" + Except_.Message);
            }
        }

        /// <summary>
        /// Gives the point in the editor a new raw pose, as for a new point: it is kept in
        /// Coord_withoutOffset and shifted in Coord by the Offset of the nearest earlier offset
        /// point (Function 6), or by nothing when there is none.
        /// </summary>
        private void SetPointPose(float[] rawPose)
        {
            float[] offset = new float[6];
            // The search runs backwards from the point before the current one, so the nearest
            // earlier offset point wins and a point's own Function is never used. Without a match,
            // offset stays all zeros.
            for (int i = curr_Index - 1; i >= 0; i--)
            {
                if (weldpointCollection[i].Function == 6)
                {
                    // The offset point's own array is only read here, never changed.
                    offset = weldpointCollection[i].Offset;
                    break;
                }
            }
            float[] NewPoint = new float[6];
            // Each of the six values is shifted. For example, a raw X of 100 with an offset X of 5
            // gives a Coord X of 105, while Coord_withoutOffset keeps 100.
            for (int j = 0; j < 6; j++) { NewPoint[j] = rawPose[j] + offset[j]; }
            WeldPoints point = weldpointCollection[curr_Index];
            // The caller's array is stored as it is; both callers pass a newly created array.
            point.Coord_withoutOffset = rawPose;
            point.Coord = NewPoint;
            // Redrawing the editor shows the new pose right away.
            DisplayWeldPointData();
        }

    }

}
