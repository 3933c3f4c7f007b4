/*
 * Resets single welding I/O settings and records ArcA combo-box choices on this node's settings
 * page. One click handler serves many cancel buttons and picks its target from the clicking
 * button's Name. It clears the paired combo box, writes "0" into one entry of one of five lists
 * (wire forward, wire backward, ArcA, ArcB, gas), and shows that value in the paired text box. The
 * selection handler copies the selected index of all fifteen ArcA combo boxes into Var_Name of the
 * matching Variables_ArcA entries. Both handlers use the same ArcA index layout, so changing it in
 * one means changing it in the other.
 */
using Newtonsoft.Json;
using System.Data.Common;
using System.IO.Ports;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Dynamic;
using System.Windows.Media.Animation;
using System.Runtime.CompilerServices;
using TMcraft;

namespace WeldNode
{
    /// <summary>
    /// UserControl1.xaml 的互動邏輯
    /// </summary>
    public partial class UserControl1 : UserControl, ITMcraftNodeEntry
    {

        /// <summary>
        /// Shared Click handler: each cancel button maps by exact Name to one combo box, one list
        /// entry and one text box. The handler clears the combo selection, sets Var_Data to "0",
        /// then reads Var_Data back into the text box so the box shows the stored value. A Name
        /// that matches no branch changes nothing.
        /// </summary>
        private void btnSettingCancel_Click(object sender, RoutedEventArgs e)
        {
            // The sender is cast with "as" and its Name read at once, so the handler must only be
            // attached to Buttons; any other sender gives null here and throws. Names are compared
            // exactly and case-sensitively, and the first match wins.
            if ((sender as Button).Name == "btnSetting_WFE1")
            {
                // SelectedIndex -1 leaves the combo box with no item chosen. In WPF, changing the
                // index raises SelectionChanged right away, before the two lines below run.
                cbSetting_WFE1.SelectedIndex = -1;
                // Wire-forward layout: WFE1..WFE5 use indices 0..4 and WFD1..WFD5 use 5..9, so
                // Variables_WireForward must hold at least ten entries.
                Variables_WireForward[0].Var_Data = "0";
                // The text box is filled from the list entry, not from a literal, so it always
                // matches what was stored ("0" here).
                txtSetting_WFE1.Text = Variables_WireForward[0].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WFE2")
            {
                cbSetting_WFE2.SelectedIndex = -1;
                Variables_WireForward[1].Var_Data = "0";
                txtSetting_WFE2.Text = Variables_WireForward[1].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WFE3")
            {
                cbSetting_WFE3.SelectedIndex = -1;
                Variables_WireForward[2].Var_Data = "0";
                txtSetting_WFE3.Text = Variables_WireForward[2].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WFE4")
            {
                cbSetting_WFE4.SelectedIndex = -1;
                Variables_WireForward[3].Var_Data = "0";
                txtSetting_WFE4.Text = Variables_WireForward[3].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WFE5")
            {
                cbSetting_WFE5.SelectedIndex = -1;
                Variables_WireForward[4].Var_Data = "0";
                txtSetting_WFE5.Text = Variables_WireForward[4].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WFD1")
            {
                // The second wire-forward group starts at offset 5. WFD1 is index 5, and WFD3
                // works out as 5 + 3 - 1 = 7, as in the branch below.
                cbSetting_WFD1.SelectedIndex = -1;
                Variables_WireForward[5].Var_Data = "0";
                txtSetting_WFD1.Text = Variables_WireForward[5].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WFD2")
            {
                cbSetting_WFD2.SelectedIndex = -1;
                Variables_WireForward[6].Var_Data = "0";
                txtSetting_WFD2.Text = Variables_WireForward[6].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WFD3")
            {
                cbSetting_WFD3.SelectedIndex = -1;
                Variables_WireForward[7].Var_Data = "0";
                txtSetting_WFD3.Text = Variables_WireForward[7].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WFD4")
            {
                cbSetting_WFD4.SelectedIndex = -1;
                Variables_WireForward[8].Var_Data = "0";
                txtSetting_WFD4.Text = Variables_WireForward[8].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WFD5")
            {
                cbSetting_WFD5.SelectedIndex = -1;
                Variables_WireForward[9].Var_Data = "0";
                // WFD5 is the last wire-forward slot, index 9; the backward group below starts
                // again at 0 in its own list.
                txtSetting_WFD5.Text = Variables_WireForward[9].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WBE1")
            {
                // Wire-backward uses the same ten-slot layout as wire-forward: WBE1..WBE5 are 0..4
                // and WBD1..WBD5 are 5..9, all in Variables_WireBackward.
                cbSetting_WBE1.SelectedIndex = -1;
                Variables_WireBackward[0].Var_Data = "0";
                txtSetting_WBE1.Text = Variables_WireBackward[0].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WBE2")
            {
                cbSetting_WBE2.SelectedIndex = -1;
                Variables_WireBackward[1].Var_Data = "0";
                txtSetting_WBE2.Text = Variables_WireBackward[1].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WBE3")
            {
                cbSetting_WBE3.SelectedIndex = -1;
                Variables_WireBackward[2].Var_Data = "0";
                txtSetting_WBE3.Text = Variables_WireBackward[2].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WBE4")
            {
                cbSetting_WBE4.SelectedIndex = -1;
                Variables_WireBackward[3].Var_Data = "0";
                txtSetting_WBE4.Text = Variables_WireBackward[3].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WBE5")
            {
                cbSetting_WBE5.SelectedIndex = -1;
                Variables_WireBackward[4].Var_Data = "0";
                txtSetting_WBE5.Text = Variables_WireBackward[4].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WBD1")
            {
                // WBD1 maps to index 5, the first slot after the five WBE entries.
                cbSetting_WBD1.SelectedIndex = -1;
                Variables_WireBackward[5].Var_Data = "0";
                txtSetting_WBD1.Text = Variables_WireBackward[5].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WBD2")
            {
                cbSetting_WBD2.SelectedIndex = -1;
                Variables_WireBackward[6].Var_Data = "0";
                txtSetting_WBD2.Text = Variables_WireBackward[6].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WBD3")
            {
                cbSetting_WBD3.SelectedIndex = -1;
                Variables_WireBackward[7].Var_Data = "0";
                txtSetting_WBD3.Text = Variables_WireBackward[7].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WBD4")
            {
                cbSetting_WBD4.SelectedIndex = -1;
                Variables_WireBackward[8].Var_Data = "0";
                txtSetting_WBD4.Text = Variables_WireBackward[8].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_WBD5")
            {
                cbSetting_WBD5.SelectedIndex = -1;
                Variables_WireBackward[9].Var_Data = "0";
                // WBD5 is index 9, the highest index used in Variables_WireBackward.
                txtSetting_WBD5.Text = Variables_WireBackward[9].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcAOn1")
            {
                // ArcA has fifteen slots in three groups of five: On1..On5 are 0..4, End1..End5
                // are 5..9 and Off1..Off5 are 10..14. cbSetting_ArcA_SelectionChanged uses the
                // same order when it writes Var_Name.
                cbSetting_ArcAOn1.SelectedIndex = -1;
                Variables_ArcA[0].Var_Data = "0";
                // Only Var_Data is reset here. Var_Name of this entry changes only if the combo
                // box above raises cbSetting_ArcA_SelectionChanged while bInitialWeldingModbus is
                // true, and then it becomes "-1".
                txtSetting_ArcAOn1.Text = Variables_ArcA[0].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcAOn2")
            {
                cbSetting_ArcAOn2.SelectedIndex = -1;
                Variables_ArcA[1].Var_Data = "0";
                txtSetting_ArcAOn2.Text = Variables_ArcA[1].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcAOn3")
            {
                cbSetting_ArcAOn3.SelectedIndex = -1;
                Variables_ArcA[2].Var_Data = "0";
                txtSetting_ArcAOn3.Text = Variables_ArcA[2].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcAOn4")
            {
                cbSetting_ArcAOn4.SelectedIndex = -1;
                Variables_ArcA[3].Var_Data = "0";
                txtSetting_ArcAOn4.Text = Variables_ArcA[3].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcAOn5")
            {
                cbSetting_ArcAOn5.SelectedIndex = -1;
                Variables_ArcA[4].Var_Data = "0";
                txtSetting_ArcAOn5.Text = Variables_ArcA[4].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcAEnd1")
            {
                // End group offset is 5: End1 is index 5, so EndN is index N + 4.
                cbSetting_ArcAEnd1.SelectedIndex = -1;
                Variables_ArcA[5].Var_Data = "0";
                txtSetting_ArcAEnd1.Text = Variables_ArcA[5].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcAEnd2")
            {
                cbSetting_ArcAEnd2.SelectedIndex = -1;
                Variables_ArcA[6].Var_Data = "0";
                txtSetting_ArcAEnd2.Text = Variables_ArcA[6].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcAEnd3")
            {
                cbSetting_ArcAEnd3.SelectedIndex = -1;
                Variables_ArcA[7].Var_Data = "0";
                txtSetting_ArcAEnd3.Text = Variables_ArcA[7].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcAEnd4")
            {
                cbSetting_ArcAEnd4.SelectedIndex = -1;
                Variables_ArcA[8].Var_Data = "0";
                txtSetting_ArcAEnd4.Text = Variables_ArcA[8].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcAEnd5")
            {
                cbSetting_ArcAEnd5.SelectedIndex = -1;
                Variables_ArcA[9].Var_Data = "0";
                txtSetting_ArcAEnd5.Text = Variables_ArcA[9].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcAOff1")
            {
                // Off group offset is 10: Off1 is index 10, so OffN is index N + 9, and Off5 gives
                // 14.
                cbSetting_ArcAOff1.SelectedIndex = -1;
                Variables_ArcA[10].Var_Data = "0";
                txtSetting_ArcAOff1.Text = Variables_ArcA[10].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcAOff2")
            {
                cbSetting_ArcAOff2.SelectedIndex = -1;
                Variables_ArcA[11].Var_Data = "0";
                txtSetting_ArcAOff2.Text = Variables_ArcA[11].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcAOff3")
            {
                cbSetting_ArcAOff3.SelectedIndex = -1;
                Variables_ArcA[12].Var_Data = "0";
                txtSetting_ArcAOff3.Text = Variables_ArcA[12].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcAOff4")
            {
                cbSetting_ArcAOff4.SelectedIndex = -1;
                Variables_ArcA[13].Var_Data = "0";
                txtSetting_ArcAOff4.Text = Variables_ArcA[13].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcAOff5")
            {
                cbSetting_ArcAOff5.SelectedIndex = -1;
                Variables_ArcA[14].Var_Data = "0";
                // ArcAOff5 uses index 14, so Variables_ArcA must hold at least fifteen entries.
                txtSetting_ArcAOff5.Text = Variables_ArcA[14].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcBOn1")
            {
                // ArcB repeats the ArcA layout in Variables_ArcB: On1..On5 are 0..4, End1..End5
                // are 5..9 and Off1..Off5 are 10..14.
                cbSetting_ArcBOn1.SelectedIndex = -1;
                Variables_ArcB[0].Var_Data = "0";
                txtSetting_ArcBOn1.Text = Variables_ArcB[0].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcBOn2")
            {
                cbSetting_ArcBOn2.SelectedIndex = -1;
                Variables_ArcB[1].Var_Data = "0";
                txtSetting_ArcBOn2.Text = Variables_ArcB[1].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcBOn3")
            {
                cbSetting_ArcBOn3.SelectedIndex = -1;
                Variables_ArcB[2].Var_Data = "0";
                txtSetting_ArcBOn3.Text = Variables_ArcB[2].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcBOn4")
            {
                cbSetting_ArcBOn4.SelectedIndex = -1;
                Variables_ArcB[3].Var_Data = "0";
                txtSetting_ArcBOn4.Text = Variables_ArcB[3].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcBOn5")
            {
                cbSetting_ArcBOn5.SelectedIndex = -1;
                Variables_ArcB[4].Var_Data = "0";
                txtSetting_ArcBOn5.Text = Variables_ArcB[4].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcBEnd1")
            {
                cbSetting_ArcBEnd1.SelectedIndex = -1;
                
                // ArcBEnd1 is index 5, the first slot after the five On entries.
                Variables_ArcB[5].Var_Data = "0";
                txtSetting_ArcBEnd1.Text = Variables_ArcB[5].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcBEnd2")
            {
                cbSetting_ArcBEnd2.SelectedIndex = -1;
                Variables_ArcB[6].Var_Data = "0";
                txtSetting_ArcBEnd2.Text = Variables_ArcB[6].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcBEnd3")
            {
                cbSetting_ArcBEnd3.SelectedIndex = -1;
                Variables_ArcB[7].Var_Data = "0";
                txtSetting_ArcBEnd3.Text = Variables_ArcB[7].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcBEnd4")
            {
                cbSetting_ArcBEnd4.SelectedIndex = -1;
                Variables_ArcB[8].Var_Data = "0";
                txtSetting_ArcBEnd4.Text = Variables_ArcB[8].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcBEnd5")
            {
                cbSetting_ArcBEnd5.SelectedIndex = -1;
                Variables_ArcB[9].Var_Data = "0";
                txtSetting_ArcBEnd5.Text = Variables_ArcB[9].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcBOff1")
            {
                // ArcBOff1 is index 10. OffN is N + 9, so Off3 below is 12.
                cbSetting_ArcBOff1.SelectedIndex = -1;
                Variables_ArcB[10].Var_Data = "0";
                txtSetting_ArcBOff1.Text = Variables_ArcB[10].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcBOff2")
            {
                cbSetting_ArcBOff2.SelectedIndex = -1;
                Variables_ArcB[11].Var_Data = "0";
                txtSetting_ArcBOff2.Text = Variables_ArcB[11].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcBOff3")
            {
                cbSetting_ArcBOff3.SelectedIndex = -1;
                Variables_ArcB[12].Var_Data = "0";
                txtSetting_ArcBOff3.Text = Variables_ArcB[12].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcBOff4")
            {
                cbSetting_ArcBOff4.SelectedIndex = -1;
                Variables_ArcB[13].Var_Data = "0";
                txtSetting_ArcBOff4.Text = Variables_ArcB[13].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_ArcBOff5")
            {
                cbSetting_ArcBOff5.SelectedIndex = -1;
                Variables_ArcB[14].Var_Data = "0";
                // ArcBOff5 uses index 14, so Variables_ArcB must hold at least fifteen entries.
                txtSetting_ArcBOff5.Text = Variables_ArcB[14].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_GasOn1")
            {
                // Gas uses ten slots in Variables_Gas: On1..On5 are 0..4 and Off1..Off5 are 5..9.
                cbSetting_GasOn1.SelectedIndex = -1;
                Variables_Gas[0].Var_Data = "0";
                txtSetting_GasOn1.Text = Variables_Gas[0].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_GasOn2")
            {
                cbSetting_GasOn2.SelectedIndex = -1;
                Variables_Gas[1].Var_Data = "0";
                txtSetting_GasOn2.Text = Variables_Gas[1].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_GasOn3")
            {
                cbSetting_GasOn3.SelectedIndex = -1;
                Variables_Gas[2].Var_Data = "0";
                txtSetting_GasOn3.Text = Variables_Gas[2].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_GasOn4")
            {
                cbSetting_GasOn4.SelectedIndex = -1;
                Variables_Gas[3].Var_Data = "0";
                txtSetting_GasOn4.Text = Variables_Gas[3].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_GasOn5")
            {
                cbSetting_GasOn5.SelectedIndex = -1;
                Variables_Gas[4].Var_Data = "0";
                txtSetting_GasOn5.Text = Variables_Gas[4].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_GasOff1")
            {
                // GasOff1 is index 5, the first slot after the five On entries.
                cbSetting_GasOff1.SelectedIndex = -1;
                Variables_Gas[5].Var_Data = "0";
                txtSetting_GasOff1.Text = Variables_Gas[5].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_GasOff2")
            {
                cbSetting_GasOff2.SelectedIndex = -1;
                Variables_Gas[6].Var_Data = "0";
                txtSetting_GasOff2.Text = Variables_Gas[6].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_GasOff3")
            {
                cbSetting_GasOff3.SelectedIndex = -1;
                Variables_Gas[7].Var_Data = "0";
                txtSetting_GasOff3.Text = Variables_Gas[7].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_GasOff4")
            {
                cbSetting_GasOff4.SelectedIndex = -1;
                Variables_Gas[8].Var_Data = "0";
                txtSetting_GasOff4.Text = Variables_Gas[8].Var_Data;
            }
            else if ((sender as Button).Name == "btnSetting_GasOff5")
            {
                // The last branch is GasOff5 at index 9. After it, an unmatched Name leaves every
                // control and list unchanged.
                cbSetting_GasOff5.SelectedIndex = -1;
                Variables_Gas[9].Var_Data = "0";
                txtSetting_GasOff5.Text = Variables_Gas[9].Var_Data;
            }
        }
        /// <summary>
        /// Rebuilds Var_Name for all fifteen ArcA entries from the current combo selections,
        /// whichever box raised the event, so sender and e are not used. The stored text is the
        /// selected index as a decimal string: choosing the third item gives "2", and no selection
        /// gives "-1".
        /// </summary>
        private void cbSetting_ArcA_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing is written while bInitialWeldingModbus is false, so selection changes at
            // that time leave every Var_Name as it was.
            if (bInitialWeldingModbus)
            {
                // On group, entries 0..4: the condition only picks how "-1" is produced. When
                // SelectedIndex is -1, ToString would give the same "-1", so both branches store
                // the index text.
                Variables_ArcA[0].Var_Name = cbSetting_ArcAOn1.SelectedIndex != -1 ? cbSetting_ArcAOn1.SelectedIndex.ToString() : "-1";
                Variables_ArcA[1].Var_Name = cbSetting_ArcAOn2.SelectedIndex != -1 ? cbSetting_ArcAOn2.SelectedIndex.ToString() : "-1";
                Variables_ArcA[2].Var_Name = cbSetting_ArcAOn3.SelectedIndex != -1 ? cbSetting_ArcAOn3.SelectedIndex.ToString() : "-1";
                Variables_ArcA[3].Var_Name = cbSetting_ArcAOn4.SelectedIndex != -1 ? cbSetting_ArcAOn4.SelectedIndex.ToString() : "-1";
                Variables_ArcA[4].Var_Name = cbSetting_ArcAOn5.SelectedIndex != -1 ? cbSetting_ArcAOn5.SelectedIndex.ToString() : "-1";
                // End group, entries 5..9, matching the End offset used by the cancel handler.
                Variables_ArcA[5].Var_Name = cbSetting_ArcAEnd1.SelectedIndex != -1 ? cbSetting_ArcAEnd1.SelectedIndex.ToString() : "-1";
                Variables_ArcA[6].Var_Name = cbSetting_ArcAEnd2.SelectedIndex != -1 ? cbSetting_ArcAEnd2.SelectedIndex.ToString() : "-1";
                Variables_ArcA[7].Var_Name = cbSetting_ArcAEnd3.SelectedIndex != -1 ? cbSetting_ArcAEnd3.SelectedIndex.ToString() : "-1";
                Variables_ArcA[8].Var_Name = cbSetting_ArcAEnd4.SelectedIndex != -1 ? cbSetting_ArcAEnd4.SelectedIndex.ToString() : "-1";
                Variables_ArcA[9].Var_Name = cbSetting_ArcAEnd5.SelectedIndex != -1 ? cbSetting_ArcAEnd5.SelectedIndex.ToString() : "-1";
                // Off group, entries 10..14. Off1 maps to index 10, the same as in
                // btnSettingCancel_Click.
                Variables_ArcA[10].Var_Name = cbSetting_ArcAOff1.SelectedIndex != -1 ? cbSetting_ArcAOff1.SelectedIndex.ToString() : "-1";
                Variables_ArcA[11].Var_Name = cbSetting_ArcAOff2.SelectedIndex != -1 ? cbSetting_ArcAOff2.SelectedIndex.ToString() : "-1";
                Variables_ArcA[12].Var_Name = cbSetting_ArcAOff3.SelectedIndex != -1 ? cbSetting_ArcAOff3.SelectedIndex.ToString() : "-1";
                Variables_ArcA[13].Var_Name = cbSetting_ArcAOff4.SelectedIndex != -1 ? cbSetting_ArcAOff4.SelectedIndex.ToString() : "-1";
                // The highest index written is 14, so Variables_ArcA must hold at least fifteen
                // entries or this assignment throws.
                Variables_ArcA[14].Var_Name = cbSetting_ArcAOff5.SelectedIndex != -1 ? cbSetting_ArcAOff5.SelectedIndex.ToString() : "-1";
            }
        }
    }
}
