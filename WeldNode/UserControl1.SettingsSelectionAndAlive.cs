/*
 * Handlers for the settings page copy combo box choices into shared variable arrays and drive the
 * alive option's visibility and mode code. Each of the four SelectionChanged handlers recomputes a
 * whole array group from its combo boxes, writing each SelectedIndex as text into Var_Name, and
 * does nothing unless bInitialWeldingModbus is true. The alive handlers show or collapse
 * scrollAlive, and the three radio handlers write a mode code into Variables_Modbus[7].Var_Data.
 */
using System.Windows;
using System.Windows.Controls;
using TMcraft;

namespace WeldNode
{
    public partial class UserControl1 : UserControl, ITMcraftNodeEntry
    {
        /// <summary>
        /// The sender is not read: every ArcB slot is recomputed from its own combo box on each
        /// call, so which box raised the event makes no difference to the result.
        /// </summary>
        private void cbSetting_ArcB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While bInitialWeldingModbus is false, selection changes leave Variables_ArcB holding
            // whatever it already had.
            if (bInitialWeldingModbus)
            {
                // Slots 0–4 come from the On boxes, 5–9 from End and 10–14 from Off, so
                // Variables_ArcB needs at least 15 entries or indexing throws. For example,
                // picking the third item in cbSetting_ArcBOn1 gives SelectedIndex 2 and Var_Name
                // "2"; with nothing selected SelectedIndex is -1 and Var_Name becomes "-1".
                Variables_ArcB[0].Var_Name = cbSetting_ArcBOn1.SelectedIndex != -1 ? cbSetting_ArcBOn1.SelectedIndex.ToString() : "-1";
                Variables_ArcB[1].Var_Name = cbSetting_ArcBOn2.SelectedIndex != -1 ? cbSetting_ArcBOn2.SelectedIndex.ToString() : "-1";
                Variables_ArcB[2].Var_Name = cbSetting_ArcBOn3.SelectedIndex != -1 ? cbSetting_ArcBOn3.SelectedIndex.ToString() : "-1";
                Variables_ArcB[3].Var_Name = cbSetting_ArcBOn4.SelectedIndex != -1 ? cbSetting_ArcBOn4.SelectedIndex.ToString() : "-1";
                Variables_ArcB[4].Var_Name = cbSetting_ArcBOn5.SelectedIndex != -1 ? cbSetting_ArcBOn5.SelectedIndex.ToString() : "-1";
                Variables_ArcB[5].Var_Name = cbSetting_ArcBEnd1.SelectedIndex != -1 ? cbSetting_ArcBEnd1.SelectedIndex.ToString() : "-1";
                Variables_ArcB[6].Var_Name = cbSetting_ArcBEnd2.SelectedIndex != -1 ? cbSetting_ArcBEnd2.SelectedIndex.ToString() : "-1";
                Variables_ArcB[7].Var_Name = cbSetting_ArcBEnd3.SelectedIndex != -1 ? cbSetting_ArcBEnd3.SelectedIndex.ToString() : "-1";
                Variables_ArcB[8].Var_Name = cbSetting_ArcBEnd4.SelectedIndex != -1 ? cbSetting_ArcBEnd4.SelectedIndex.ToString() : "-1";
                Variables_ArcB[9].Var_Name = cbSetting_ArcBEnd5.SelectedIndex != -1 ? cbSetting_ArcBEnd5.SelectedIndex.ToString() : "-1";
                Variables_ArcB[10].Var_Name = cbSetting_ArcBOff1.SelectedIndex != -1 ? cbSetting_ArcBOff1.SelectedIndex.ToString() : "-1";
                Variables_ArcB[11].Var_Name = cbSetting_ArcBOff2.SelectedIndex != -1 ? cbSetting_ArcBOff2.SelectedIndex.ToString() : "-1";
                Variables_ArcB[12].Var_Name = cbSetting_ArcBOff3.SelectedIndex != -1 ? cbSetting_ArcBOff3.SelectedIndex.ToString() : "-1";
                Variables_ArcB[13].Var_Name = cbSetting_ArcBOff4.SelectedIndex != -1 ? cbSetting_ArcBOff4.SelectedIndex.ToString() : "-1";
                Variables_ArcB[14].Var_Name = cbSetting_ArcBOff5.SelectedIndex != -1 ? cbSetting_ArcBOff5.SelectedIndex.ToString() : "-1";
            }
        }

        /// <summary>
        /// Same pattern as the ArcB handler: slots 0–4 take the WFE boxes and 5–9 the WFD boxes, so
        /// Variables_WireForward needs at least 10 entries.
        /// </summary>
        private void cbSetting_WF_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Without the bInitialWeldingModbus flag set, Variables_WireForward is left unchanged.
            if (bInitialWeldingModbus)
            {
                Variables_WireForward[0].Var_Name = cbSetting_WFE1.SelectedIndex != -1 ? cbSetting_WFE1.SelectedIndex.ToString() : "-1";
                Variables_WireForward[1].Var_Name = cbSetting_WFE2.SelectedIndex != -1 ? cbSetting_WFE2.SelectedIndex.ToString() : "-1";
                Variables_WireForward[2].Var_Name = cbSetting_WFE3.SelectedIndex != -1 ? cbSetting_WFE3.SelectedIndex.ToString() : "-1";
                Variables_WireForward[3].Var_Name = cbSetting_WFE4.SelectedIndex != -1 ? cbSetting_WFE4.SelectedIndex.ToString() : "-1";
                Variables_WireForward[4].Var_Name = cbSetting_WFE5.SelectedIndex != -1 ? cbSetting_WFE5.SelectedIndex.ToString() : "-1";
                Variables_WireForward[5].Var_Name = cbSetting_WFD1.SelectedIndex != -1 ? cbSetting_WFD1.SelectedIndex.ToString() : "-1";
                Variables_WireForward[6].Var_Name = cbSetting_WFD2.SelectedIndex != -1 ? cbSetting_WFD2.SelectedIndex.ToString() : "-1";
                Variables_WireForward[7].Var_Name = cbSetting_WFD3.SelectedIndex != -1 ? cbSetting_WFD3.SelectedIndex.ToString() : "-1";
                Variables_WireForward[8].Var_Name = cbSetting_WFD4.SelectedIndex != -1 ? cbSetting_WFD4.SelectedIndex.ToString() : "-1";
                Variables_WireForward[9].Var_Name = cbSetting_WFD5.SelectedIndex != -1 ? cbSetting_WFD5.SelectedIndex.ToString() : "-1";
            }
        }

        /// <summary>
        /// Slots 0–4 take the WBE boxes and 5–9 the WBD boxes; Variables_WireBackward needs at
        /// least 10 entries, and an empty selection is stored as "-1".
        /// </summary>
        private void cbSetting_WB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Without the bInitialWeldingModbus flag set, Variables_WireBackward is left
            // unchanged.
            if (bInitialWeldingModbus)
            {
                Variables_WireBackward[0].Var_Name = cbSetting_WBE1.SelectedIndex != -1 ? cbSetting_WBE1.SelectedIndex.ToString() : "-1";
                Variables_WireBackward[1].Var_Name = cbSetting_WBE2.SelectedIndex != -1 ? cbSetting_WBE2.SelectedIndex.ToString() : "-1";
                Variables_WireBackward[2].Var_Name = cbSetting_WBE3.SelectedIndex != -1 ? cbSetting_WBE3.SelectedIndex.ToString() : "-1";
                Variables_WireBackward[3].Var_Name = cbSetting_WBE4.SelectedIndex != -1 ? cbSetting_WBE4.SelectedIndex.ToString() : "-1";
                Variables_WireBackward[4].Var_Name = cbSetting_WBE5.SelectedIndex != -1 ? cbSetting_WBE5.SelectedIndex.ToString() : "-1";
                Variables_WireBackward[5].Var_Name = cbSetting_WBD1.SelectedIndex != -1 ? cbSetting_WBD1.SelectedIndex.ToString() : "-1";
                Variables_WireBackward[6].Var_Name = cbSetting_WBD2.SelectedIndex != -1 ? cbSetting_WBD2.SelectedIndex.ToString() : "-1";
                Variables_WireBackward[7].Var_Name = cbSetting_WBD3.SelectedIndex != -1 ? cbSetting_WBD3.SelectedIndex.ToString() : "-1";
                Variables_WireBackward[8].Var_Name = cbSetting_WBD4.SelectedIndex != -1 ? cbSetting_WBD4.SelectedIndex.ToString() : "-1";
                Variables_WireBackward[9].Var_Name = cbSetting_WBD5.SelectedIndex != -1 ? cbSetting_WBD5.SelectedIndex.ToString() : "-1";
            }
        }

        /// <summary>
        /// Slots 0–4 take the GasOn boxes and 5–9 the GasOff boxes; Variables_Gas needs at least 10
        /// entries, and every slot is rewritten on each call.
        /// </summary>
        private void cbSetting_Gas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Without the bInitialWeldingModbus flag set, Variables_Gas is left unchanged.
            if (bInitialWeldingModbus)
            {
                Variables_Gas[0].Var_Name = cbSetting_GasOn1.SelectedIndex != -1 ? cbSetting_GasOn1.SelectedIndex.ToString() : "-1";
                Variables_Gas[1].Var_Name = cbSetting_GasOn2.SelectedIndex != -1 ? cbSetting_GasOn2.SelectedIndex.ToString() : "-1";
                Variables_Gas[2].Var_Name = cbSetting_GasOn3.SelectedIndex != -1 ? cbSetting_GasOn3.SelectedIndex.ToString() : "-1";
                Variables_Gas[3].Var_Name = cbSetting_GasOn4.SelectedIndex != -1 ? cbSetting_GasOn4.SelectedIndex.ToString() : "-1";
                Variables_Gas[4].Var_Name = cbSetting_GasOn5.SelectedIndex != -1 ? cbSetting_GasOn5.SelectedIndex.ToString() : "-1";
                Variables_Gas[5].Var_Name = cbSetting_GasOff1.SelectedIndex != -1 ? cbSetting_GasOff1.SelectedIndex.ToString() : "-1";
                Variables_Gas[6].Var_Name = cbSetting_GasOff2.SelectedIndex != -1 ? cbSetting_GasOff2.SelectedIndex.ToString() : "-1";
                Variables_Gas[7].Var_Name = cbSetting_GasOff3.SelectedIndex != -1 ? cbSetting_GasOff3.SelectedIndex.ToString() : "-1";
                Variables_Gas[8].Var_Name = cbSetting_GasOff4.SelectedIndex != -1 ? cbSetting_GasOff4.SelectedIndex.ToString() : "-1";
                Variables_Gas[9].Var_Name = cbSetting_GasOff5.SelectedIndex != -1 ? cbSetting_GasOff5.SelectedIndex.ToString() : "-1";
            }
        }

        /// <summary>
        /// Only the panel's visibility changes here; Variables_Modbus is not touched, so the alive
        /// mode code keeps its last value whether the box is checked or not.
        /// </summary>
        private void ckModbusAlive_Checked(object sender, RoutedEventArgs e)
        {
            scrollAlive.Visibility = Visibility.Visible;
        }

        private void ckModbusAlive_Unchecked(object sender, RoutedEventArgs e)
        {
            // Collapsed, unlike Hidden, also removes the panel from layout, so the space it used
            // is given back.
            scrollAlive.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Mode codes written to Variables_Modbus[7].Var_Data are "0" for flash, "1" for normal on
        /// and "2" for normal off, stored as text. None of the three handlers checks
        /// bInitialWeldingModbus, so the code is written as soon as a button is checked.
        /// </summary>
        private void rbAliveFlash_Checked(object sender, RoutedEventArgs e)
        {
            Variables_Modbus[7].Var_Data = "0";
        }

        /// <summary>
        /// Writes mode "1"; the slot holds whichever mode handler ran last.
        /// </summary>
        private void rbAliveNormalOn_Checked(object sender, RoutedEventArgs e)
        {
            Variables_Modbus[7].Var_Data = "1";
        }

        private void rbAliveNormalOff_Checked(object sender, RoutedEventArgs e)
        {
            // Writes mode "2", overwriting any earlier "0" or "1".
            Variables_Modbus[7].Var_Data = "2";
        }
    }
}
