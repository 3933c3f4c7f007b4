/*
 * Builds the control's whole visual tree in code and wires its events to the class's handlers.
 * InitializeComponent names each element field after itself and puts a scaling Viewbox around a
 * grid. That grid holds a button wired to Close_Click, a coordinate text and a five-tab
 * TabControl, and InitializeComponent then calls the Build methods that fill the path editor, the
 * data tables and the settings pages. Inside the path, weave, multi-layer and settings grids,
 * panels share one cell, so the order of Children.Add is the order they draw in. Shared helpers
 * give repeated parts one shape: AddNumericBox and AddSettingRow attach the input filters and
 * keypad, and AddEditColumns makes editable table columns by reflection over a row type. Last, the
 * error banners and the mode panel are hidden and given keyed fade storyboards in Resources.
 */
using System;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TMcraft;
using WeavePath;

namespace WeldNode
{
    /// <summary>
    /// UserControl1.xaml 的互動邏輯
    /// </summary>
    public partial class UserControl1 : UserControl, ITMcraftNodeEntry {
        /// <summary>
        /// Root content: it scales Grid_Weld, and every tab inside it, uniformly to the space the
        /// host gives the control.
        /// </summary>
        internal Viewbox UC_Viewbox = new Viewbox();
        /// <summary>
        /// Holds, in drawing order, the close button, TB_Coord and tabControl1, all in its single
        /// cell.
        /// </summary>
        internal Grid Grid_Weld = new Grid();
        internal TextBlock TB_Coord = new TextBlock();
        /// <summary>
        /// Tabs are added as Tab_Path, Tab_WD, Tab_WP, Tab_MP, Tab_Settings, so SelectedIndex 0 to
        /// 4 follows that order. SelectionChanged is a bubbling routed event, so
        /// TabControl_SelectionChanged is also raised by the ComboBoxes, DataGrids and ListBox
        /// inside the tabs; e.Source tells them apart.
        /// </summary>
        internal TabControl tabControl1 = new TabControl();

        internal TabItem Tab_Path = new TabItem();
        /// <summary>
        /// Holds, top to bottom, Add_Button, the three mode radio buttons, Toggle_Path and
        /// Delete_Point.
        /// </summary>
        internal Border Mode_Select_Display_Path = new Border();
        internal Button Add_Button = new Button();
        /// <summary>
        /// Rad_L, Rad_C and Rad_S share one parent and set no GroupName, so WPF groups them:
        /// checking one unchecks the other two.
        /// </summary>
        internal RadioButton Rad_L = new RadioButton();
        internal RadioButton Rad_C = new RadioButton();
        internal RadioButton Rad_S = new RadioButton();
        internal ToggleButton Toggle_Path = new ToggleButton();
        internal Button Delete_Point = new Button();
        /// <summary>
        /// Flashed by DisplayPointGeneration, but it is not among the elements InitializeComponent
        /// hides, so it rests fully visible between flashes.
        /// </summary>
        internal Border Display_Path_Window = new Border();
        internal ScrollViewer SV_WeldPath = new ScrollViewer();
        /// <summary>
        /// Shows the path's points through the template built in BuildPathTab, which binds each
        /// item's WeldImg and Index.
        /// </summary>
        internal ItemsControl WeldPath = new ItemsControl();
        internal Grid Grid_WeldPointData = new Grid();
        internal TextBlock PointLabel = new TextBlock();
        internal TextBlock txtEditWeldPoint = new TextBlock();
        internal TextBox Overwrite_X = new TextBox();
        internal TextBox Overwrite_RX = new TextBox();
        internal TextBox Overwrite_Y = new TextBox();
        internal TextBox Overwrite_RY = new TextBox();
        internal TextBox Overwrite_Z = new TextBox();
        internal TextBox Overwrite_RZ = new TextBox();
        /// <summary>
        /// Its seven items are added in the order of the fields below, so SelectedIndex 0 is
        /// CB_F_ML and 6 is CB_F_ON.
        /// </summary>
        internal ComboBox CB_Functon = new ComboBox();
        internal ComboBoxItem CB_F_ML = new ComboBoxItem();
        internal ComboBoxItem CB_F_WL = new ComboBoxItem();
        /// <summary>
        /// Its content becomes a TextBlock carrying the Weld_Arc_Select handler.
        /// </summary>
        internal ComboBoxItem CB_F_WA = new ComboBoxItem();
        internal ComboBoxItem CB_F_WAP2 = new ComboBoxItem();
        internal ComboBoxItem CB_F_SP = new ComboBoxItem();
        internal ComboBoxItem CB_F_MLT = new ComboBoxItem();
        internal ComboBoxItem CB_F_ON = new ComboBoxItem();
        internal ComboBox CB_WD = new ComboBox();
        internal ComboBox CB_WP = new ComboBox();
        internal ComboBox CB_MP = new ComboBox();
        /// <summary>
        /// The image and the eight labels below are added to one grid cell and overlap.
        /// </summary>
        internal Grid FunctionDisplay = new Grid();
        internal Image FunctionImage = new Image();
        internal Label lbLineImg = new Label();
        internal Label lbCirclePassImg = new Label();
        internal Label lbCircleEndImg = new Label();
        internal Label lbCirInsert1Img = new Label();
        internal Label lbCirInsert1AutoImg = new Label();
        internal Label lbCirInsert2Img = new Label();
        internal Label lbCirInsert2AutoImg = new Label();
        internal Label lbSplineImg = new Label();
        internal Grid Overwrite_Countdown = new Grid();
        internal TextBlock Overwrite_Text = new TextBlock();
        internal Grid Overwrite_Panel = new Grid();
        internal Button Overwrite_CurrentPose = new Button();
        internal Button Overwrite_Confirm = new Button();
        internal Button Overwrite_Cancel = new Button();
        internal Grid Grid_EditPath = new Grid();
        internal Button EditPath_Export = new Button();
        internal Button EditPath_Import = new Button();
        internal RibbonMenuButton EditPath_Offset = new RibbonMenuButton();
        internal RibbonMenuItem EditPath_Offset_Trans = new RibbonMenuItem();
        internal RibbonMenuItem EditPath_Offset_Rad = new RibbonMenuItem();
        internal ToggleButton EditPath_Sync = new ToggleButton();
        internal Border Grid_EditPath_Offset_Trans = new Border();
        internal TextBox OffsetT_X = new TextBox();
        internal TextBox OffsetT_RX = new TextBox();
        internal TextBox OffsetT_Y = new TextBox();
        internal TextBox OffsetT_RY = new TextBox();
        internal TextBox OffsetT_Z = new TextBox();
        internal TextBox OffsetT_RZ = new TextBox();
        internal Button OffsetT_Confirm = new Button();
        internal Button OffsetT_Cancel = new Button();
        internal Border Grid_EditPath_Offset_Rad = new Border();
        internal TextBox OffsetR = new TextBox();
        internal Button OffsetR_Confirm = new Button();
        internal Button OffsetR_Cancel = new Button();
        /// <summary>
        /// Holds the three table pickers CB_EP_WD, CB_EP_WP and CB_EP_MP, top to bottom.
        /// </summary>
        internal Border Grid_EditPath_Sync_Panel = new Border();
        internal ComboBox CB_EP_WD = new ComboBox();
        internal ComboBox CB_EP_WP = new ComboBox();
        internal ComboBox CB_EP_MP = new ComboBox();
        internal Grid Grid_OffsetNode_Data = new Grid();
        internal TextBox OffsetNode_X = new TextBox();
        internal TextBox OffsetNode_RX = new TextBox();
        internal TextBox OffsetNode_Y = new TextBox();
        internal TextBox OffsetNode_RY = new TextBox();
        internal TextBox OffsetNode_Z = new TextBox();
        internal TextBox OffsetNode_RZ = new TextBox();
        /// <summary>
        /// Added empty between Grid_OffsetNode_Data and Display_Control_Tool, so it lies over the
        /// first and under the second.
        /// </summary>
        internal Grid blockMovetoPoint = new Grid();
        internal Border Display_Control_Tool = new Border();
        /// <summary>
        /// Added to the control tools with no handler attached in this view.
        /// </summary>
        internal ToggleButton Toggle_AB = new ToggleButton();
        internal ToggleButton Toggle_FB_XYZ = new ToggleButton();
        internal ToggleButton Toggle_FB_RXYZ = new ToggleButton();
        internal ToggleButton Toggle_Reverse = new ToggleButton();
        /// <summary>
        /// The drawn content of Toggle_Reverse.
        /// </summary>
        internal System.Windows.Shapes.Line lineReverse = new System.Windows.Shapes.Line();
        internal ToggleButton MoveToPoint = new ToggleButton();
        internal TextBlock txtMoveToPoint = new TextBlock();
        internal Image imgMoveToPoint = new Image();
        internal TextBlock txtMoveToPoint2 = new TextBlock();
        internal Button OverwriteWithPose = new Button();
        /// <summary>
        /// Starts transparent and unclickable; only the DisplayModeSelection storyboard makes it
        /// visible, for the length of one flash.
        /// </summary>
        internal Border Mode_Select_Display = new Border();
        internal Border Line_Border = new Border();
        internal TextBlock Line_Block = new TextBlock();
        internal Border Arc_Border = new Border();
        internal TextBlock Arc_Block = new TextBlock();
        internal Border Spline_Border = new Border();
        internal TextBlock Spline_Block = new TextBlock();
        /// <summary>
        /// SetErrorText fills the first four banners, and each of those four has a storyboard keyed
        /// in InitializeComponent.
        /// </summary>
        internal Border MoveLine_Error_Text = new Border();
        internal Border WeldArc_Error_Text = new Border();
        internal Border Spline_Error_Text = new Border();
        internal Border MidPoint_Error_Text = new Border();
        internal Border WEnd_Error_Text = new Border();

        internal TabItem Tab_WD = new TabItem();
        /// <summary>
        /// The whole content of Tab_WD, with no help overlay; its columns come from AddEditColumns
        /// over WD.
        /// </summary>
        internal DataGrid Welding_Device_DataGrid = new DataGrid();

        internal TabItem Tab_WP = new TabItem();
        internal DataGrid Weave_Path_DataGrid = new DataGrid();
        internal Button btnWP_Help = new Button();
        /// <summary>
        /// Help overlay, drawn above Weave_Path_DataGrid and btnWP_Help because it is added after
        /// them.
        /// </summary>
        internal Grid gWP_Help = new Grid();
        internal Button btnWP_HelpCancel = new Button();

        internal TabItem Tab_MP = new TabItem();
        /// <summary>
        /// Read-only list of programs; pressing a row picks what ML_Content_DataGrid shows.
        /// </summary>
        internal DataGrid ML_Group_DataGrid = new DataGrid();
        internal DataGrid ML_Content_DataGrid = new DataGrid();
        internal Button btnML_Help = new Button();
        internal Grid gML_Help = new Grid();
        internal Button btnML_HelpCancel = new Button();

        internal TabItem Tab_Settings = new TabItem();
        /// <summary>
        /// The shortcut page; OtherPage2 is added after it to the same cell and so draws above it.
        /// </summary>
        internal Grid OtherPage = new Grid();
        /// <summary>
        /// Each shortcut grid pairs a settings button with a test button, except gFileManagement,
        /// which holds only a settings button.
        /// </summary>
        internal Grid gModbusShortcut = new Grid();
        internal Button btnSettingModbus = new Button();
        internal Button btnModbus_Test = new Button();
        internal Grid gArcAShortcut = new Grid();
        internal Button btnSettingArcA = new Button();
        internal Button btnArcA_Test = new Button();
        internal Grid gArcBShortcut = new Grid();
        internal Button btnSettingArcB = new Button();
        internal Button btnArcB_Test = new Button();
        internal Grid gWireForwardShortcut = new Grid();
        internal Button btnSettingWF = new Button();
        internal Button btnWF_Test = new Button();
        internal Grid gWireBackwardShortcut = new Grid();
        internal Button btnSettingWB = new Button();
        internal Button btnWB_Test = new Button();
        internal Grid gGasShortcut = new Grid();
        internal Button btnSettingGas = new Button();
        internal Button btnGas_Test = new Button();
        internal Grid gFileManagement = new Grid();
        internal Button btnSettingFile = new Button();
        internal CheckBox Numpad_Check = new CheckBox();
        /// <summary>
        /// Stacks, top to bottom, the back button, lbSettingWelding and every settings group in the
        /// order BuildSettingsTab builds them.
        /// </summary>
        internal StackPanel OtherPage2 = new StackPanel();
        internal Button btnBack2OtherPage = new Button();
        internal Label lbSettingWelding = new Label();

        internal Grid gSystemFile = new Grid();
        internal ListBox listFile = new ListBox();
        internal RibbonMenuButton WD_Save = new RibbonMenuButton();
        internal RibbonMenuItem WD_Save_Global = new RibbonMenuItem();
        internal RibbonMenuItem WD_Save_Local = new RibbonMenuItem();
        internal RibbonMenuButton WD_Load = new RibbonMenuButton();
        internal RibbonMenuItem WD_Load_Global = new RibbonMenuItem();
        internal RibbonMenuItem WD_Load_Local = new RibbonMenuItem();
        internal Button WD_Clear = new Button();
        internal RibbonMenuButton WP_Save = new RibbonMenuButton();
        internal RibbonMenuItem WP_Save_Global = new RibbonMenuItem();
        internal RibbonMenuItem WP_Save_Local = new RibbonMenuItem();
        internal RibbonMenuButton WP_Load = new RibbonMenuButton();
        internal RibbonMenuItem WP_Load_Global = new RibbonMenuItem();
        internal RibbonMenuItem WP_Load_Local = new RibbonMenuItem();
        internal Button WP_Clear = new Button();

        internal Grid gModbus = new Grid();
        internal ComboBox CB_Modbus = new ComboBox();
        internal TextBox TB_Modbus = new TextBox();
        internal CheckBox ckModbusAlive = new CheckBox();
        /// <summary>
        /// Holds the alive-signal address and the three behaviour choices in one StackPanel.
        /// </summary>
        internal ScrollViewer scrollAlive = new ScrollViewer();
        internal Label lbAliveAddress = new Label();
        internal TextBox tbAliveAddress = new TextBox();
        internal Label lbAliveBehavior = new Label();
        internal RadioButton rbAliveFlash = new RadioButton();
        internal RadioButton rbAliveNormalOn = new RadioButton();
        internal RadioButton rbAliveNormalOff = new RadioButton();
        internal DataGrid Modbus_DataGrid = new DataGrid();

        internal Grid gWireFoeward = new Grid();
        internal TextBlock WF_Enable = new TextBlock();
        internal Expander IOWireForward = new Expander();
        internal Expander VarWireForward = new Expander();
        internal Expander ModbusWireForward = new Expander();
        /// <summary>
        /// Each index, 1 to 5, is one row: AddSettingRow adds its ComboBox, Button and TextBox in
        /// that order.
        /// </summary>
        internal ComboBox cbSetting_WFE1 = new ComboBox(), cbSetting_WFE2 = new ComboBox(), cbSetting_WFE3 = new ComboBox(), cbSetting_WFE4 = new ComboBox(), cbSetting_WFE5 = new ComboBox();
        internal Button btnSetting_WFE1 = new Button(), btnSetting_WFE2 = new Button(), btnSetting_WFE3 = new Button(), btnSetting_WFE4 = new Button(), btnSetting_WFE5 = new Button();
        internal TextBox txtSetting_WFE1 = new TextBox(), txtSetting_WFE2 = new TextBox(), txtSetting_WFE3 = new TextBox(), txtSetting_WFE4 = new TextBox(), txtSetting_WFE5 = new TextBox();
        internal Expander IOWireForwardD = new Expander();
        internal Expander VarWireForward_D = new Expander();
        internal Expander ModbusWireForward_D = new Expander();
        internal ComboBox cbSetting_WFD1 = new ComboBox(), cbSetting_WFD2 = new ComboBox(), cbSetting_WFD3 = new ComboBox(), cbSetting_WFD4 = new ComboBox(), cbSetting_WFD5 = new ComboBox();
        internal Button btnSetting_WFD1 = new Button(), btnSetting_WFD2 = new Button(), btnSetting_WFD3 = new Button(), btnSetting_WFD4 = new Button(), btnSetting_WFD5 = new Button();
        internal TextBox txtSetting_WFD1 = new TextBox(), txtSetting_WFD2 = new TextBox(), txtSetting_WFD3 = new TextBox(), txtSetting_WFD4 = new TextBox(), txtSetting_WFD5 = new TextBox();

        internal Grid gWireBackward = new Grid();
        internal Expander IOWireBackward = new Expander();
        internal Expander VarWireBackward = new Expander();
        internal Expander ModbusWireBackward = new Expander();
        internal ComboBox cbSetting_WBE1 = new ComboBox(), cbSetting_WBE2 = new ComboBox(), cbSetting_WBE3 = new ComboBox(), cbSetting_WBE4 = new ComboBox(), cbSetting_WBE5 = new ComboBox();
        internal Button btnSetting_WBE1 = new Button(), btnSetting_WBE2 = new Button(), btnSetting_WBE3 = new Button(), btnSetting_WBE4 = new Button(), btnSetting_WBE5 = new Button();
        internal TextBox txtSetting_WBE1 = new TextBox(), txtSetting_WBE2 = new TextBox(), txtSetting_WBE3 = new TextBox(), txtSetting_WBE4 = new TextBox(), txtSetting_WBE5 = new TextBox();
        internal Expander IOWireBackwardD = new Expander();
        internal Expander VarWireBackward_D = new Expander();
        internal Expander ModbusWireBackward_D = new Expander();
        internal ComboBox cbSetting_WBD1 = new ComboBox(), cbSetting_WBD2 = new ComboBox(), cbSetting_WBD3 = new ComboBox(), cbSetting_WBD4 = new ComboBox(), cbSetting_WBD5 = new ComboBox();
        internal Button btnSetting_WBD1 = new Button(), btnSetting_WBD2 = new Button(), btnSetting_WBD3 = new Button(), btnSetting_WBD4 = new Button(), btnSetting_WBD5 = new Button();
        internal TextBox txtSetting_WBD1 = new TextBox(), txtSetting_WBD2 = new TextBox(), txtSetting_WBD3 = new TextBox(), txtSetting_WBD4 = new TextBox(), txtSetting_WBD5 = new TextBox();

        internal Grid gGas = new Grid();
        internal Expander IOGas = new Expander();
        internal Expander VarGas = new Expander();
        internal Expander ModbusGas = new Expander();
        internal ComboBox cbSetting_GasOn1 = new ComboBox(), cbSetting_GasOn2 = new ComboBox(), cbSetting_GasOn3 = new ComboBox(), cbSetting_GasOn4 = new ComboBox(), cbSetting_GasOn5 = new ComboBox();
        internal Button btnSetting_GasOn1 = new Button(), btnSetting_GasOn2 = new Button(), btnSetting_GasOn3 = new Button(), btnSetting_GasOn4 = new Button(), btnSetting_GasOn5 = new Button();
        internal TextBox txtSetting_GasOn1 = new TextBox(), txtSetting_GasOn2 = new TextBox(), txtSetting_GasOn3 = new TextBox(), txtSetting_GasOn4 = new TextBox(), txtSetting_GasOn5 = new TextBox();
        internal Expander IOGasD = new Expander();
        internal Expander VarGas_D = new Expander();
        internal Expander ModbusGas_D = new Expander();
        internal ComboBox cbSetting_GasOff1 = new ComboBox(), cbSetting_GasOff2 = new ComboBox(), cbSetting_GasOff3 = new ComboBox(), cbSetting_GasOff4 = new ComboBox(), cbSetting_GasOff5 = new ComboBox();
        internal Button btnSetting_GasOff1 = new Button(), btnSetting_GasOff2 = new Button(), btnSetting_GasOff3 = new Button(), btnSetting_GasOff4 = new Button(), btnSetting_GasOff5 = new Button();
        internal TextBox txtSetting_GasOff1 = new TextBox(), txtSetting_GasOff2 = new TextBox(), txtSetting_GasOff3 = new TextBox(), txtSetting_GasOff4 = new TextBox(), txtSetting_GasOff5 = new TextBox();

        internal Grid gArcA = new Grid();
        internal Expander IOArcA = new Expander();
        internal Expander VarArcA_On = new Expander();
        internal Expander ModbusArcA_On = new Expander();
        internal ComboBox cbSetting_ArcAOn1 = new ComboBox(), cbSetting_ArcAOn2 = new ComboBox(), cbSetting_ArcAOn3 = new ComboBox(), cbSetting_ArcAOn4 = new ComboBox(), cbSetting_ArcAOn5 = new ComboBox();
        internal Button btnSetting_ArcAOn1 = new Button(), btnSetting_ArcAOn2 = new Button(), btnSetting_ArcAOn3 = new Button(), btnSetting_ArcAOn4 = new Button(), btnSetting_ArcAOn5 = new Button();
        internal TextBox txtSetting_ArcAOn1 = new TextBox(), txtSetting_ArcAOn2 = new TextBox(), txtSetting_ArcAOn3 = new TextBox(), txtSetting_ArcAOn4 = new TextBox(), txtSetting_ArcAOn5 = new TextBox();
        /// <summary>
        /// Only rows 1 and 2 of each arc phase have a recipe box; it goes right after its row and
        /// gets no filter or keypad.
        /// </summary>
        internal TextBox txtSetting_ArcAOn1_Recipe = new TextBox();
        internal TextBox txtSetting_ArcAOn2_Recipe = new TextBox();
        internal Expander IOArcA_End = new Expander();
        internal Expander VarArcA_End = new Expander();
        internal Expander ModbusArcA_End = new Expander();
        internal ComboBox cbSetting_ArcAEnd1 = new ComboBox(), cbSetting_ArcAEnd2 = new ComboBox(), cbSetting_ArcAEnd3 = new ComboBox(), cbSetting_ArcAEnd4 = new ComboBox(), cbSetting_ArcAEnd5 = new ComboBox();
        internal Button btnSetting_ArcAEnd1 = new Button(), btnSetting_ArcAEnd2 = new Button(), btnSetting_ArcAEnd3 = new Button(), btnSetting_ArcAEnd4 = new Button(), btnSetting_ArcAEnd5 = new Button();
        internal TextBox txtSetting_ArcAEnd1 = new TextBox(), txtSetting_ArcAEnd2 = new TextBox(), txtSetting_ArcAEnd3 = new TextBox(), txtSetting_ArcAEnd4 = new TextBox(), txtSetting_ArcAEnd5 = new TextBox();
        internal TextBox txtSetting_ArcAEnd1_Recipe = new TextBox();
        internal TextBox txtSetting_ArcAEnd2_Recipe = new TextBox();
        internal Expander IOArcA_Off = new Expander();
        internal Expander VarArcA_Off = new Expander();
        internal Expander ModbusArcA_Off = new Expander();
        internal ComboBox cbSetting_ArcAOff1 = new ComboBox(), cbSetting_ArcAOff2 = new ComboBox(), cbSetting_ArcAOff3 = new ComboBox(), cbSetting_ArcAOff4 = new ComboBox(), cbSetting_ArcAOff5 = new ComboBox();
        internal Button btnSetting_ArcAOff1 = new Button(), btnSetting_ArcAOff2 = new Button(), btnSetting_ArcAOff3 = new Button(), btnSetting_ArcAOff4 = new Button(), btnSetting_ArcAOff5 = new Button();
        internal TextBox txtSetting_ArcAOff1 = new TextBox(), txtSetting_ArcAOff2 = new TextBox(), txtSetting_ArcAOff3 = new TextBox(), txtSetting_ArcAOff4 = new TextBox(), txtSetting_ArcAOff5 = new TextBox();
        internal TextBox txtSetting_ArcAOff1_Recipe = new TextBox();
        internal TextBox txtSetting_ArcAOff2_Recipe = new TextBox();

        internal Grid gArcB = new Grid();
        internal Expander IOArcB = new Expander();
        internal Expander VarArcB_On = new Expander();
        internal Expander ModbusArcB_On = new Expander();
        internal ComboBox cbSetting_ArcBOn1 = new ComboBox(), cbSetting_ArcBOn2 = new ComboBox(), cbSetting_ArcBOn3 = new ComboBox(), cbSetting_ArcBOn4 = new ComboBox(), cbSetting_ArcBOn5 = new ComboBox();
        internal Button btnSetting_ArcBOn1 = new Button(), btnSetting_ArcBOn2 = new Button(), btnSetting_ArcBOn3 = new Button(), btnSetting_ArcBOn4 = new Button(), btnSetting_ArcBOn5 = new Button();
        internal TextBox txtSetting_ArcBOn1 = new TextBox(), txtSetting_ArcBOn2 = new TextBox(), txtSetting_ArcBOn3 = new TextBox(), txtSetting_ArcBOn4 = new TextBox(), txtSetting_ArcBOn5 = new TextBox();
        internal TextBox txtSetting_ArcBOn1_Recipe = new TextBox();
        internal TextBox txtSetting_ArcBOn2_Recipe = new TextBox();
        internal Expander IOArcB_End = new Expander();
        internal Expander VarArcB_End = new Expander();
        internal Expander ModbusArcB_End = new Expander();
        internal ComboBox cbSetting_ArcBEnd1 = new ComboBox(), cbSetting_ArcBEnd2 = new ComboBox(), cbSetting_ArcBEnd3 = new ComboBox(), cbSetting_ArcBEnd4 = new ComboBox(), cbSetting_ArcBEnd5 = new ComboBox();
        internal Button btnSetting_ArcBEnd1 = new Button(), btnSetting_ArcBEnd2 = new Button(), btnSetting_ArcBEnd3 = new Button(), btnSetting_ArcBEnd4 = new Button(), btnSetting_ArcBEnd5 = new Button();
        internal TextBox txtSetting_ArcBEnd1 = new TextBox(), txtSetting_ArcBEnd2 = new TextBox(), txtSetting_ArcBEnd3 = new TextBox(), txtSetting_ArcBEnd4 = new TextBox(), txtSetting_ArcBEnd5 = new TextBox();
        internal TextBox txtSetting_ArcBEnd1_Recipe = new TextBox();
        internal TextBox txtSetting_ArcBEnd2_Recipe = new TextBox();
        internal Expander IOArcB_Off = new Expander();
        internal Expander VarArcB_Off = new Expander();
        internal Expander ModbusArcB_Off = new Expander();
        internal ComboBox cbSetting_ArcBOff1 = new ComboBox(), cbSetting_ArcBOff2 = new ComboBox(), cbSetting_ArcBOff3 = new ComboBox(), cbSetting_ArcBOff4 = new ComboBox(), cbSetting_ArcBOff5 = new ComboBox();
        internal Button btnSetting_ArcBOff1 = new Button(), btnSetting_ArcBOff2 = new Button(), btnSetting_ArcBOff3 = new Button(), btnSetting_ArcBOff4 = new Button(), btnSetting_ArcBOff5 = new Button();
        internal TextBox txtSetting_ArcBOff1 = new TextBox(), txtSetting_ArcBOff2 = new TextBox(), txtSetting_ArcBOff3 = new TextBox(), txtSetting_ArcBOff4 = new TextBox(), txtSetting_ArcBOff5 = new TextBox();
        internal TextBox txtSetting_ArcBOff1_Recipe = new TextBox();
        internal TextBox txtSetting_ArcBOff2_Recipe = new TextBox();

        /// <summary>
        /// Wraps the ForceSettings Expander so it can sit in OtherPage2 as one group.
        /// </summary>
        internal Grid gForceSettings = new Grid();
        internal Expander ForceSettings = new Expander();
        /// <summary>
        /// FT_Check and the six FT boxes are added inside ForceSettings without any handlers.
        /// </summary>
        internal CheckBox FT_Check = new CheckBox();
        internal TextBox FT_Fx = new TextBox();
        internal TextBox FT_Fy = new TextBox();
        internal TextBox FT_Fz = new TextBox();
        internal TextBox FT_Rx = new TextBox();
        internal TextBox FT_Ry = new TextBox();
        internal TextBox FT_Rz = new TextBox();

        internal Grid gForce = new Grid();
        internal Expander ForceSensorRegion = new Expander();
        /// <summary>
        /// Each check box is followed by its text box in ForceSensorRegion; none of them get
        /// handlers here.
        /// </summary>
        internal CheckBox Check_Fx = new CheckBox();
        internal TextBox Textbox_Fx = new TextBox();
        internal CheckBox Check_Fy = new CheckBox();
        internal TextBox Textbox_Fy = new TextBox();
        internal CheckBox Check_Fz = new CheckBox();
        internal TextBox Textbox_Fz = new TextBox();
        internal CheckBox Check_Tx = new CheckBox();
        internal TextBox Textbox_Tx = new TextBox();
        internal CheckBox Check_Ty = new CheckBox();
        internal TextBox Textbox_Ty = new TextBox();
        internal CheckBox Check_Tz = new CheckBox();
        internal TextBox Textbox_Tz = new TextBox();

        /// <summary>
        /// Must run once, after the field initializers and before the control is shown: a second
        /// call re-adds elements that already have parents and repeats Resources keys, and both
        /// throw. The naming loop reads every non-public instance field of the class, in all its
        /// parts, so any FrameworkElement field gets its field name as Name; one held by an
        /// auto-property would fail, because its hidden field's name is not a valid Name. The close
        /// button is a local, not a field, and stays unnamed. Panels hidden by Opacity still take
        /// part in layout.
        /// </summary>
        private void InitializeComponent()
        {
            Loaded += UserControl_Loaded;
            Unloaded += UserControl_Unloaded;

            // What a compiled view would set: relative image paths in the templates (a point's
            // WeldImg) resolve inside this assembly's resources, and every control carries its
            // field's name, which btnSettingCancel_Click dispatches on.
            SetValue(BaseUriHelper.BaseUriProperty, new Uri("pack://application:,,,/WeldNode;component/Useruc.xaml"));
            foreach (FieldInfo field in typeof(UserControl1).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (field.GetValue(this) is FrameworkElement element) element.Name = field.Name;
            }

            Content = UC_Viewbox;
            UC_Viewbox.Child = Grid_Weld;

            Button closeButton = new Button();
            closeButton.Click += Close_Click;
            Grid_Weld.Children.Add(closeButton);
            Grid_Weld.Children.Add(TB_Coord);
            Grid_Weld.Children.Add(tabControl1);
            tabControl1.SelectionChanged += TabControl_SelectionChanged;
            tabControl1.Items.Add(Tab_Path);
            tabControl1.Items.Add(Tab_WD);
            tabControl1.Items.Add(Tab_WP);
            tabControl1.Items.Add(Tab_MP);
            tabControl1.Items.Add(Tab_Settings);

            BuildPathTab();
            BuildDataTabs();
            BuildSettingsTab();

            // The animations the code starts by key through FindResource. The banners and the
            // mode panel are shown only while flashed.
            foreach (UIElement flashed in new UIElement[] { Mode_Select_Display, MoveLine_Error_Text, WeldArc_Error_Text, Spline_Error_Text, MidPoint_Error_Text })
            {
                flashed.Opacity = 0;
                flashed.IsHitTestVisible = false;
            }
            AddFlashStoryboard("MoveGenerationError", MoveLine_Error_Text);
            AddFlashStoryboard("ArcGenerationError", WeldArc_Error_Text);
            AddFlashStoryboard("SplineGenerationError", Spline_Error_Text);
            AddFlashStoryboard("MidPointGenerationError", MidPoint_Error_Text);
            AddFlashStoryboard("DisplayModeSelection", Mode_Select_Display);
            AddFlashStoryboard("DisplayPointGeneration", Display_Path_Window);
        }

        /// <summary>
        /// Adds a Storyboard under key that fades target in and out once. It stops at the end, so
        /// target goes back to its own Opacity afterwards.
        /// </summary>
        private void AddFlashStoryboard(string key, UIElement target)
        {
            // Fades from 0 to 1 in one second, and AutoReverse brings it back to 0 in another, so
            // one flash lasts two seconds.
            DoubleAnimation fade = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(1))) { AutoReverse = true };
            // SetTarget ties the animation to the element object itself, so beginning the
            // storyboard needs no name scope to resolve a TargetName.
            Storyboard.SetTarget(fade, target);
            // Only Opacity is animated; IsHitTestVisible stays false, so a flashed banner is seen
            // but lets presses through to the panels beneath it.
            Storyboard.SetTargetProperty(fade, new PropertyPath(UIElement.OpacityProperty));
            // For the hidden banners the base Opacity is 0; Display_Path_Window keeps 1, so its
            // flash starts by jumping to 0, fades up and down, then snaps back to 1.
            Storyboard storyboard = new Storyboard { FillBehavior = FillBehavior.Stop };
            storyboard.Children.Add(fade);
            // ResourceDictionary.Add throws on a key already present, so each key can be
            // registered once per control.
            Resources.Add(key, storyboard);
        }

        /// <summary>
        /// Fills the first tab. Every panel goes into pathGrid, so the sequence of Children.Add
        /// below, from the mode selector to the error banners, is the drawing order: each later
        /// panel covers the ones before it where they overlap.
        /// </summary>
        private void BuildPathTab()
        {
            // No rows or columns are defined, so every child fills the same single cell.
            Grid pathGrid = new Grid();
            Tab_Path.Content = pathGrid;

            StackPanel modeSelectPanel = new StackPanel();
            Mode_Select_Display_Path.Child = modeSelectPanel;
            Add_Button.Click += Add_Click;
            // Click, not Checked: the handler also runs when the user presses the radio button
            // that is already selected, which Checked would not report.
            Rad_L.Click += Rad_L_Click;
            Rad_C.Click += Rad_C_Click;
            Rad_S.Click += Rad_S_Click;
            // Checked and Unchecked fire only when the state changes, so these two handlers
            // alternate.
            Toggle_Path.Checked += Toggle_Path_Checked;
            Toggle_Path.Unchecked += Toggle_Path_UnChecked;
            Delete_Point.Click += Remove_Click;
            modeSelectPanel.Children.Add(Add_Button);
            modeSelectPanel.Children.Add(Rad_L);
            modeSelectPanel.Children.Add(Rad_C);
            modeSelectPanel.Children.Add(Rad_S);
            modeSelectPanel.Children.Add(Toggle_Path);
            modeSelectPanel.Children.Add(Delete_Point);
            pathGrid.Children.Add(Mode_Select_Display_Path);

            Display_Path_Window.Child = SV_WeldPath;
            // An ItemsControl has no scrolling of its own; the ScrollViewer around it supplies it,
            // and the whole scrollable list fades together when Display_Path_Window is flashed.
            SV_WeldPath.Content = WeldPath;
            // Each point of the path shows its icon (WeldImg) and its label, "W" and its Index.
            FrameworkElementFactory pointIcon = new FrameworkElementFactory(typeof(Image));
            // nameof ties the paths to WeldPoints' property names at build time, but each binding
            // is resolved on its item at run time, so any item type with WeldImg and Index works.
            pointIcon.SetBinding(Image.SourceProperty, new Binding(nameof(WeldPoints.WeldImg)));
            FrameworkElementFactory pointLabel = new FrameworkElementFactory(typeof(TextBlock));
            // An item whose Index is 3 shows "W3".
            pointLabel.SetBinding(TextBlock.TextProperty, new Binding(nameof(WeldPoints.Index)) { StringFormat = "W{0}" });
            // A StackPanel is vertical by default, so the icon sits above its label.
            FrameworkElementFactory pointPanel = new FrameworkElementFactory(typeof(StackPanel));
            pointPanel.AppendChild(pointIcon);
            pointPanel.AppendChild(pointLabel);
            // The factory tree is instantiated once per item, so this one template serves every
            // point.
            WeldPath.ItemTemplate = new DataTemplate { VisualTree = pointPanel };
            pathGrid.Children.Add(Display_Path_Window);

            Grid_WeldPointData.Children.Add(PointLabel);
            Grid_WeldPointData.Children.Add(txtEditWeldPoint);
            // These six boxes go in the interleaved order X, RX, Y, RY, Z, RZ. They are wired here
            // rather than through AddNumericBox because they also need a commit handler.
            foreach (TextBox poseBox in new[] { Overwrite_X, Overwrite_RX, Overwrite_Y, Overwrite_RY, Overwrite_Z, Overwrite_RZ })
            {
                // NumericOnly filters each typed character before it reaches Text.
                poseBox.PreviewTextInput += NumericOnly;
                // Opens the keypad on mouse release, as for every numeric box in the view.
                poseBox.PreviewMouseUp += Textbox_Num_PreviewMouseUp;
                // Commits on LostFocus despite the handler's name, so a typed value reaches
                // WeldingPosition_TextChanged once, when focus leaves the box, not on each
                // keystroke.
                poseBox.LostFocus += WeldingPosition_TextChanged;
                Grid_WeldPointData.Children.Add(poseBox);
            }

            // DropDownClosed fires every time the list closes, whether or not the choice changed,
            // so the handler also runs when the list is opened and dismissed without a pick.
            CB_Functon.DropDownClosed += CB_Functon_DropDownClosed;
            TextBlock weldArcText = new TextBlock();
            // Attached to the item's TextBlock, not to the item, so it runs only for presses that
            // land on that text. As a Preview handler it runs before the ComboBox selects the
            // item, and choosing the item by keyboard never raises it.
            weldArcText.PreviewMouseLeftButtonDown += Weld_Arc_Select;
            CB_F_WA.Content = weldArcText;
            CB_Functon.Items.Add(CB_F_ML);
            CB_Functon.Items.Add(CB_F_WL);
            CB_Functon.Items.Add(CB_F_WA);
            CB_Functon.Items.Add(CB_F_WAP2);
            CB_Functon.Items.Add(CB_F_SP);
            CB_Functon.Items.Add(CB_F_MLT);
            CB_Functon.Items.Add(CB_F_ON);
            Grid_WeldPointData.Children.Add(CB_Functon);
            // The three tables are listed by title; their item sources are set on load.
            CB_WD.DisplayMemberPath = nameof(WD.WD_Title);
            CB_WP.DisplayMemberPath = nameof(WP.WP_Title);
            CB_MP.DisplayMemberPath = nameof(MLLists.ML_Title);
            Grid_WeldPointData.Children.Add(CB_WD);
            Grid_WeldPointData.Children.Add(CB_WP);
            Grid_WeldPointData.Children.Add(CB_MP);

            FunctionDisplay.Children.Add(FunctionImage);
            FunctionDisplay.Children.Add(lbLineImg);
            FunctionDisplay.Children.Add(lbCirclePassImg);
            FunctionDisplay.Children.Add(lbCircleEndImg);
            FunctionDisplay.Children.Add(lbCirInsert1Img);
            FunctionDisplay.Children.Add(lbCirInsert1AutoImg);
            FunctionDisplay.Children.Add(lbCirInsert2Img);
            FunctionDisplay.Children.Add(lbCirInsert2AutoImg);
            FunctionDisplay.Children.Add(lbSplineImg);
            Grid_WeldPointData.Children.Add(FunctionDisplay);
            pathGrid.Children.Add(Grid_WeldPointData);

            Overwrite_Countdown.Children.Add(Overwrite_Text);
            pathGrid.Children.Add(Overwrite_Countdown);

            Overwrite_CurrentPose.Click += Overwrite_CurrentPose_Click;
            Overwrite_Confirm.Click += Overwrite_Confirm_Click;
            Overwrite_Cancel.Click += Overwrite_Cancel_Click;
            // Overwrite_Panel is a Grid with no rows or columns set here, so its three buttons
            // share one cell.
            Overwrite_Panel.Children.Add(Overwrite_CurrentPose);
            Overwrite_Panel.Children.Add(Overwrite_Confirm);
            Overwrite_Panel.Children.Add(Overwrite_Cancel);
            pathGrid.Children.Add(Overwrite_Panel);

            EditPath_Export.Click += EditPath_Export_Click;
            EditPath_Import.Click += EditPath_Import_Click;
            // DropDownOpened runs each time the offset menu opens, before either item is picked.
            EditPath_Offset.DropDownOpened += EditPath_Offset_DropDownOpened;
            // Translation and radius offsets each have their own panel below, with its own confirm
            // and cancel pair.
            EditPath_Offset_Trans.Click += EditPath_Offset_Trans_Click;
            EditPath_Offset_Rad.Click += EditPath_Offset_Rad_Click;
            EditPath_Offset.Items.Add(EditPath_Offset_Trans);
            EditPath_Offset.Items.Add(EditPath_Offset_Rad);
            // Checking runs EditPath_Sync_Click and unchecking runs EditPath_Sync_Unchecked; like
            // Toggle_Path, the two alternate.
            EditPath_Sync.Checked += EditPath_Sync_Click;
            EditPath_Sync.Unchecked += EditPath_Sync_Unchecked;
            Grid_EditPath.Children.Add(EditPath_Export);
            Grid_EditPath.Children.Add(EditPath_Import);
            Grid_EditPath.Children.Add(EditPath_Offset);
            Grid_EditPath.Children.Add(EditPath_Sync);
            pathGrid.Children.Add(Grid_EditPath);

            // Same interleaved X, RX, Y, RY, Z, RZ order as the pose boxes. AddNumericBox gives
            // each the filter and keypad but no commit handler, so typing alone triggers nothing
            // beyond the filter.
            StackPanel offsetTransPanel = new StackPanel();
            Grid_EditPath_Offset_Trans.Child = offsetTransPanel;
            AddNumericBox(offsetTransPanel, OffsetT_X);
            AddNumericBox(offsetTransPanel, OffsetT_RX);
            AddNumericBox(offsetTransPanel, OffsetT_Y);
            AddNumericBox(offsetTransPanel, OffsetT_RY);
            AddNumericBox(offsetTransPanel, OffsetT_Z);
            AddNumericBox(offsetTransPanel, OffsetT_RZ);
            OffsetT_Confirm.Click += OffsetT_Confirm_Click;
            OffsetT_Cancel.Click += OffsetT_Cancel_Click;
            offsetTransPanel.Children.Add(OffsetT_Confirm);
            offsetTransPanel.Children.Add(OffsetT_Cancel);
            pathGrid.Children.Add(Grid_EditPath_Offset_Trans);

            StackPanel offsetRadPanel = new StackPanel();
            Grid_EditPath_Offset_Rad.Child = offsetRadPanel;
            // A single box, wired the same way as the translation boxes.
            AddNumericBox(offsetRadPanel, OffsetR);
            OffsetR_Confirm.Click += OffsetR_Confirm_Click;
            OffsetR_Cancel.Click += OffsetR_Cancel_Click;
            offsetRadPanel.Children.Add(OffsetR_Confirm);
            offsetRadPanel.Children.Add(OffsetR_Cancel);
            pathGrid.Children.Add(Grid_EditPath_Offset_Rad);

            StackPanel syncPanel = new StackPanel();
            Grid_EditPath_Sync_Panel.Child = syncPanel;
            // Same DropDownClosed pattern as CB_Functon: each handler runs on every close, changed
            // or not.
            CB_EP_WD.DropDownClosed += CB_EP_WD_DropDownClosed;
            CB_EP_WP.DropDownClosed += CB_EP_WP_DropDownClosed;
            CB_EP_MP.DropDownClosed += CB_EP_MP_DropDownClosed;
            // Listed by title like CB_WD, CB_WP and CB_MP in the point editor.
            CB_EP_WD.DisplayMemberPath = nameof(WD.WD_Title);
            CB_EP_WP.DisplayMemberPath = nameof(WP.WP_Title);
            CB_EP_MP.DisplayMemberPath = nameof(MLLists.ML_Title);
            syncPanel.Children.Add(CB_EP_WD);
            syncPanel.Children.Add(CB_EP_WP);
            syncPanel.Children.Add(CB_EP_MP);
            pathGrid.Children.Add(Grid_EditPath_Sync_Panel);

            // Grid_OffsetNode_Data is a Grid, not a StackPanel, and no row or column is set, so
            // all six boxes sit in its single cell.
            AddNumericBox(Grid_OffsetNode_Data, OffsetNode_X);
            AddNumericBox(Grid_OffsetNode_Data, OffsetNode_RX);
            AddNumericBox(Grid_OffsetNode_Data, OffsetNode_Y);
            AddNumericBox(Grid_OffsetNode_Data, OffsetNode_RY);
            AddNumericBox(Grid_OffsetNode_Data, OffsetNode_Z);
            AddNumericBox(Grid_OffsetNode_Data, OffsetNode_RZ);
            pathGrid.Children.Add(Grid_OffsetNode_Data);

            // Added with no children, handlers or background here.
            pathGrid.Children.Add(blockMovetoPoint);

            StackPanel controlToolPanel = new StackPanel();
            Display_Control_Tool.Child = controlToolPanel;
            // Each axis-group toggle has a Checked and Unchecked pair, so each pair alternates
            // with its toggle's state.
            Toggle_FB_XYZ.Checked += Toggle_FB_XYZ_Checked;
            Toggle_FB_XYZ.Unchecked += Toggle_FB_XYZ_Unchecked;
            Toggle_FB_RXYZ.Checked += Toggle_FB_RXYZ_Checked;
            Toggle_FB_RXYZ.Unchecked += Toggle_FB_RXYZ_Unchecked;
            // The preview mouse-up runs before the ToggleButton's own release handling raises
            // Click and flips IsChecked, so the handler sees the state from before the press. A
            // keyboard toggle does not raise it.
            Toggle_Reverse.PreviewMouseLeftButtonUp += Toggle_Reverse_MouseLeftButtonUp;
            Toggle_Reverse.Content = lineReverse;
            // Checking runs MoveToPoint_Click and unchecking runs MoveToPoint_Unchecked.
            MoveToPoint.Checked += MoveToPoint_Click;
            MoveToPoint.Unchecked += MoveToPoint_Unchecked;
            // Hovering shows the selected point's coordinates in PointLabel instead of its name.
            MoveToPoint.MouseEnter += MoveToPoint_MouseEnter;
            MoveToPoint.MouseLeave += MoveToPoint_MouseLeave;
            // The button's face stacks txtMoveToPoint, imgMoveToPoint and txtMoveToPoint2 top to
            // bottom.
            StackPanel moveToPointContent = new StackPanel();
            moveToPointContent.Children.Add(txtMoveToPoint);
            moveToPointContent.Children.Add(imgMoveToPoint);
            moveToPointContent.Children.Add(txtMoveToPoint2);
            MoveToPoint.Content = moveToPointContent;
            OverwriteWithPose.Click += OverwriteWithPose_Click;
            // The order added is the top-to-bottom order of the tools.
            controlToolPanel.Children.Add(Toggle_AB);
            controlToolPanel.Children.Add(Toggle_FB_XYZ);
            controlToolPanel.Children.Add(Toggle_FB_RXYZ);
            controlToolPanel.Children.Add(Toggle_Reverse);
            controlToolPanel.Children.Add(MoveToPoint);
            controlToolPanel.Children.Add(OverwriteWithPose);
            pathGrid.Children.Add(Display_Control_Tool);

            // The mode display holds the Line, Arc and Spline labels, each a TextBlock in its own
            // Border.
            StackPanel modeDisplayPanel = new StackPanel();
            Mode_Select_Display.Child = modeDisplayPanel;
            Line_Border.Child = Line_Block;
            Arc_Border.Child = Arc_Block;
            Spline_Border.Child = Spline_Block;
            modeDisplayPanel.Children.Add(Line_Border);
            modeDisplayPanel.Children.Add(Arc_Border);
            modeDisplayPanel.Children.Add(Spline_Border);
            // Added after the control tools, so a flash of the mode display draws over them.
            pathGrid.Children.Add(Mode_Select_Display);

            // The five error banners are added last so they draw above every other panel in
            // pathGrid. Each flashed one states the rule behind the check that flashes it.
            SetErrorText(MoveLine_Error_Text, "The first and the last point cannot be weld points (functions 1 to 4).");
            SetErrorText(WeldArc_Error_Text, "A Weld Arc point needs its arc end (Weld Arc2) right after it; an arc end must follow a Weld Arc point.");
            SetErrorText(Spline_Error_Text, "A Weld Spline needs at least two Weld Spline points in a row.");
            SetErrorText(MidPoint_Error_Text, "ML MidPoint points come in pairs.");
            pathGrid.Children.Add(MoveLine_Error_Text);
            pathGrid.Children.Add(WeldArc_Error_Text);
            pathGrid.Children.Add(Spline_Error_Text);
            pathGrid.Children.Add(MidPoint_Error_Text);
            pathGrid.Children.Add(WEnd_Error_Text);
        }

        /// <summary>
        /// Puts one line of warning text, on a plain background, into an error banner.
        /// </summary>
        private static void SetErrorText(Border banner, string text)
        {
            // Replaces the banner's whole Child, so a second call swaps the text instead of adding
            // a line.
            banner.Background = Brushes.White;
            banner.Child = new TextBlock { Text = text, Foreground = Brushes.Red };
        }

        /// <summary>
        /// Builds the three data tabs. The WD, WP and ML content tables share AddEditColumns; the
        /// ML group list and the help overlays are set up here by hand.
        /// </summary>
        private void BuildDataTabs()
        {
            // The WD table is the tab's content by itself, with no help button or overlay.
            Tab_WD.Content = Welding_Device_DataGrid;
            // WD_Num becomes the read-only number column and Tag of the row buttons, while WD_Edit
            // becomes the flag that unlocks a row's cells.
            AddEditColumns(Welding_Device_DataGrid, typeof(WD), nameof(WD.WD_Num), nameof(WD.WD_Edit));
            AddEditColumns(Weave_Path_DataGrid, typeof(WP), nameof(WP.WP_Num), nameof(WP.WP_Edit));
            // Only the content table of the ML tab is editable; its group table is built below as
            // read-only.
            AddEditColumns(ML_Content_DataGrid, typeof(ML), nameof(ML.ML_Num), nameof(ML.ML_Edit));

            // The group list only chooses which program ML_Content_DataGrid shows: a press on a
            // row hands that row (its DataContext, an MLLists) to the handler.
            ML_Group_DataGrid.AutoGenerateColumns = false;
            // Read-only and without row buttons, so this table offers no way to change the program
            // list itself.
            ML_Group_DataGrid.IsReadOnly = true;
            // Headers are the raw property names, as in AddEditColumns.
            ML_Group_DataGrid.Columns.Add(new DataGridTextColumn { Header = nameof(MLLists.ML_Num), Binding = new Binding(nameof(MLLists.ML_Num)) });
            ML_Group_DataGrid.Columns.Add(new DataGridTextColumn { Header = nameof(MLLists.ML_Title), Binding = new Binding(nameof(MLLists.ML_Title)) });
            Style groupRowStyle = new Style(typeof(DataGridRow));
            // Being a Preview handler, it runs before the DataGrid selects the row, so
            // SelectedItem may still be the previous row; the sender is the pressed DataGridRow.
            groupRowStyle.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(MLGroupRow_PreviewMouseLeftButtonDown)));
            // RowStyle applies to every row the grid generates, including rows made later as the
            // list grows.
            ML_Group_DataGrid.RowStyle = groupRowStyle;

            Grid weavePathGrid = new Grid();
            // The help overlay is added after the table and its button, so when shown it covers
            // both.
            Tab_WP.Content = weavePathGrid;
            btnWP_Help.Click += btnWP_Help_Click;
            btnWP_HelpCancel.Click += btnWP_HelpCancel_Click;
            // The overlay's cancel button is its only child here.
            gWP_Help.Children.Add(btnWP_HelpCancel);
            weavePathGrid.Children.Add(Weave_Path_DataGrid);
            weavePathGrid.Children.Add(btnWP_Help);
            weavePathGrid.Children.Add(gWP_Help);

            Grid multiLayerGrid = new Grid();
            Tab_MP.Content = multiLayerGrid;
            btnML_Help.Click += btnML_Help_Click;
            btnML_HelpCancel.Click += btnML_HelpCancel_Click;
            gML_Help.Children.Add(btnML_HelpCancel);
            // Both tables share the grid's single cell; the help overlay, added last, covers them.
            multiLayerGrid.Children.Add(ML_Group_DataGrid);
            multiLayerGrid.Children.Add(ML_Content_DataGrid);
            multiLayerGrid.Children.Add(btnML_Help);
            multiLayerGrid.Children.Add(gML_Help);
        }

        /// <summary>
        /// Builds the settings tab from two pages in one cell: OtherPage with the shortcuts and
        /// OtherPage2 with every detailed settings group.
        /// </summary>
        private void BuildSettingsTab()
        {
            Grid settingsGrid = new Grid();
            Tab_Settings.Content = settingsGrid;
            settingsGrid.Children.Add(OtherPage);
            // Added second, so OtherPage2 draws above OtherPage.
            settingsGrid.Children.Add(OtherPage2);

            btnSettingModbus.Click += btnSettingModbus_Click;
            gModbusShortcut.Children.Add(btnSettingModbus);
            // btnModbus_Test is added without handlers, unlike the other five test buttons.
            gModbusShortcut.Children.Add(btnModbus_Test);
            OtherPage.Children.Add(gModbusShortcut);

            btnSettingArcA.Click += btnSettingArcA_Click;
            // Press and release go to two separate handlers, for mouse and touch alike. Unless the
            // touch handlers mark their events handled, WPF also promotes the touch to mouse
            // events and raises the same pair a second time.
            btnArcA_Test.PreviewMouseLeftButtonDown += TestArcA_Click;
            btnArcA_Test.PreviewMouseLeftButtonUp += TestArcA_MouseUp;
            btnArcA_Test.PreviewTouchDown += TestArcA_Click;
            btnArcA_Test.PreviewTouchUp += TestArcA_MouseUp;
            gArcAShortcut.Children.Add(btnSettingArcA);
            gArcAShortcut.Children.Add(btnArcA_Test);
            OtherPage.Children.Add(gArcAShortcut);

            btnSettingArcB.Click += btnSettingArcB_Click;
            // Same press-and-release wiring as Arc A; the wire and gas test buttons below repeat
            // it.
            btnArcB_Test.PreviewMouseLeftButtonDown += TestArcB_Click;
            btnArcB_Test.PreviewMouseLeftButtonUp += TestArcB_MouseUp;
            btnArcB_Test.PreviewTouchDown += TestArcB_Click;
            btnArcB_Test.PreviewTouchUp += TestArcB_MouseUp;
            gArcBShortcut.Children.Add(btnSettingArcB);
            gArcBShortcut.Children.Add(btnArcB_Test);
            OtherPage.Children.Add(gArcBShortcut);

            btnSettingWF.Click += btnSettingWF_Click;
            btnWF_Test.PreviewMouseLeftButtonDown += TestWireForward_Click;
            btnWF_Test.PreviewMouseLeftButtonUp += TestWireForward_MouseUp;
            btnWF_Test.PreviewTouchDown += TestWireForward_Click;
            btnWF_Test.PreviewTouchUp += TestWireForward_MouseUp;
            gWireForwardShortcut.Children.Add(btnSettingWF);
            gWireForwardShortcut.Children.Add(btnWF_Test);
            OtherPage.Children.Add(gWireForwardShortcut);

            btnSettingWB.Click += btnSettingWB_Click;
            btnWB_Test.PreviewMouseLeftButtonDown += TestWireBackward_Click;
            btnWB_Test.PreviewMouseLeftButtonUp += TestWireBackward_MouseUp;
            btnWB_Test.PreviewTouchDown += TestWireBackward_Click;
            btnWB_Test.PreviewTouchUp += TestWireBackward_MouseUp;
            gWireBackwardShortcut.Children.Add(btnSettingWB);
            gWireBackwardShortcut.Children.Add(btnWB_Test);
            OtherPage.Children.Add(gWireBackwardShortcut);

            btnSettingGas.Click += btnSettingGas_Click;
            btnGas_Test.PreviewMouseLeftButtonDown += TestGas_Click;
            btnGas_Test.PreviewMouseLeftButtonUp += TestGas_MouseUp;
            btnGas_Test.PreviewTouchDown += TestGas_Click;
            btnGas_Test.PreviewTouchUp += TestGas_MouseUp;
            gGasShortcut.Children.Add(btnSettingGas);
            gGasShortcut.Children.Add(btnGas_Test);
            OtherPage.Children.Add(gGasShortcut);

            btnSettingFile.Click += btnSettingFile_Click;
            gFileManagement.Children.Add(btnSettingFile);
            OtherPage.Children.Add(gFileManagement);
            // Numpad_Check has no handler here. On load it is bound to Variables[33], which is read
            // where numeric entry is opened.
            OtherPage.Children.Add(Numpad_Check);

            // The only control wired here that leads back from OtherPage2.
            btnBack2OtherPage.Click += btnBack2OtherPage_Click;
            OtherPage2.Children.Add(btnBack2OtherPage);
            OtherPage2.Children.Add(lbSettingWelding);

            // The call order is the top-to-bottom order of the groups in OtherPage2: files,
            // Modbus, wire forward, wire backward, gas, Arc A, Arc B, force settings, force
            // sensor.
            BuildSystemFileSettings();
            BuildModbusSettings();
            BuildWireForwardSettings();
            BuildWireBackwardSettings();
            BuildGasSettings();
            BuildArcASettings();
            BuildArcBSettings();
            BuildForceSettings();
        }

        /// <summary>
        /// Builds the file group: a file list, then for each of the WD and WP tables Save and Load
        /// menus with global and local items, plus a Clear button.
        /// </summary>
        private void BuildSystemFileSettings()
        {
            // listFile comes first in the group's single cell.
            gSystemFile.Children.Add(listFile);

            // Each menu item has its own handler; the RibbonMenuButtons themselves get none, so
            // only their items act.
            WD_Save_Global.Click += WD_Save_Global_Click;
            WD_Save_Local.Click += WD_Save_Local_Click;
            WD_Save.Items.Add(WD_Save_Global);
            WD_Save.Items.Add(WD_Save_Local);
            WD_Load_Global.Click += WD_Load_Global_Click;
            WD_Load_Local.Click += WD_Load_Local_Click;
            WD_Load.Items.Add(WD_Load_Global);
            WD_Load.Items.Add(WD_Load_Local);
            WD_Clear.Click += WD_Clear_Click;
            gSystemFile.Children.Add(WD_Save);
            gSystemFile.Children.Add(WD_Load);
            gSystemFile.Children.Add(WD_Clear);

            // The WP controls repeat the WD set one for one.
            WP_Save_Global.Click += WP_Save_Global_Click;
            WP_Save_Local.Click += WP_Save_Local_Click;
            WP_Save.Items.Add(WP_Save_Global);
            WP_Save.Items.Add(WP_Save_Local);
            WP_Load_Global.Click += WP_Load_Global_Click;
            WP_Load_Local.Click += WP_Load_Local_Click;
            WP_Load.Items.Add(WP_Load_Global);
            WP_Load.Items.Add(WP_Load_Local);
            WP_Clear.Click += WP_Clear_Click;
            gSystemFile.Children.Add(WP_Save);
            gSystemFile.Children.Add(WP_Load);
            gSystemFile.Children.Add(WP_Clear);

            OtherPage2.Children.Add(gSystemFile);
        }

        /// <summary>
        /// Builds the Modbus group: the device list and value box, the alive-signal options and the
        /// Modbus table.
        /// </summary>
        private void BuildModbusSettings()
        {
            CB_Modbus.DropDownClosed += CB_Modbus_DropDownClosed;
            // TB_Modbus commits on LostFocus and uses PNumericOnly, not the NumericOnly filter of
            // the pose boxes.
            TB_Modbus.LostFocus += TB_Modbus_LostFocus;
            TB_Modbus.PreviewTextInput += PNumericOnly;
            TB_Modbus.PreviewMouseUp += Textbox_Num_PreviewMouseUp;
            // The device names of Variables_Modbus[1..5], in that order: SelectedIndex i-1 is
            // slot i.
            CB_Modbus.DisplayMemberPath = nameof(Var.Var_Name);
            // Checked and Unchecked alternate with the box's state, so the two handlers take
            // turns.
            ckModbusAlive.Checked += ckModbusAlive_Checked;
            ckModbusAlive.Unchecked += ckModbusAlive_Unchecked;
            // gModbus is a Grid with no rows or columns set here; its children share one cell in
            // the order they are added.
            gModbus.Children.Add(CB_Modbus);
            gModbus.Children.Add(TB_Modbus);
            gModbus.Children.Add(ckModbusAlive);

            StackPanel alivePanel = new StackPanel();
            scrollAlive.Content = alivePanel;
            // tbAliveAddress gets the input filter and the keypad. It has no commit handler, so its
            // text is read when needed.
            tbAliveAddress.PreviewTextInput += PNumericOnly;
            tbAliveAddress.PreviewMouseUp += Textbox_Num_PreviewMouseUp;
            // The three radio buttons share alivePanel and set no GroupName, so they form one
            // group. Checked fires only for the newly selected one, and pressing the selected one
            // raises nothing.
            rbAliveFlash.Checked += rbAliveFlash_Checked;
            rbAliveNormalOn.Checked += rbAliveNormalOn_Checked;
            rbAliveNormalOff.Checked += rbAliveNormalOff_Checked;
            alivePanel.Children.Add(lbAliveAddress);
            alivePanel.Children.Add(tbAliveAddress);
            alivePanel.Children.Add(lbAliveBehavior);
            alivePanel.Children.Add(rbAliveFlash);
            alivePanel.Children.Add(rbAliveNormalOn);
            alivePanel.Children.Add(rbAliveNormalOff);
            gModbus.Children.Add(scrollAlive);
            // Same editable columns as the data tabs, over the Modbus type.
            AddEditColumns(Modbus_DataGrid, typeof(Modbus), nameof(Modbus.Modbus_Num), nameof(Modbus.Modbus_Edit));
            gModbus.Children.Add(Modbus_DataGrid);

            OtherPage2.Children.Add(gModbus);
        }

        /// <summary>
        /// Builds the wire-forward group: the WF_Enable text, then for each of the enable and
        /// disable sides three Expanders followed by five setting rows.
        /// </summary>
        private void BuildWireForwardSettings()
        {
            StackPanel panel = new StackPanel();
            // gWireFoeward holds one StackPanel, which lays out every child top to bottom.
            gWireFoeward.Children.Add(panel);
            panel.Children.Add(WF_Enable);
            // The Expanders get no Content here, and the rows are their siblings in the panel, so
            // collapsing an Expander does not hide any row.
            panel.Children.Add(IOWireForward);
            panel.Children.Add(VarWireForward);
            panel.Children.Add(ModbusWireForward);
            // All ten rows share cbSetting_WF_SelectionChanged, so one handler receives changes
            // from every row.
            AddSettingRow(panel, cbSetting_WFE1, btnSetting_WFE1, txtSetting_WFE1, cbSetting_WF_SelectionChanged);
            AddSettingRow(panel, cbSetting_WFE2, btnSetting_WFE2, txtSetting_WFE2, cbSetting_WF_SelectionChanged);
            AddSettingRow(panel, cbSetting_WFE3, btnSetting_WFE3, txtSetting_WFE3, cbSetting_WF_SelectionChanged);
            AddSettingRow(panel, cbSetting_WFE4, btnSetting_WFE4, txtSetting_WFE4, cbSetting_WF_SelectionChanged);
            AddSettingRow(panel, cbSetting_WFE5, btnSetting_WFE5, txtSetting_WFE5, cbSetting_WF_SelectionChanged);
            panel.Children.Add(IOWireForwardD);
            panel.Children.Add(VarWireForward_D);
            panel.Children.Add(ModbusWireForward_D);
            AddSettingRow(panel, cbSetting_WFD1, btnSetting_WFD1, txtSetting_WFD1, cbSetting_WF_SelectionChanged);
            AddSettingRow(panel, cbSetting_WFD2, btnSetting_WFD2, txtSetting_WFD2, cbSetting_WF_SelectionChanged);
            AddSettingRow(panel, cbSetting_WFD3, btnSetting_WFD3, txtSetting_WFD3, cbSetting_WF_SelectionChanged);
            AddSettingRow(panel, cbSetting_WFD4, btnSetting_WFD4, txtSetting_WFD4, cbSetting_WF_SelectionChanged);
            AddSettingRow(panel, cbSetting_WFD5, btnSetting_WFD5, txtSetting_WFD5, cbSetting_WF_SelectionChanged);
            OtherPage2.Children.Add(gWireFoeward);
        }

        /// <summary>
        /// Same layout as the wire-forward group without a leading text; its ten rows share
        /// cbSetting_WB_SelectionChanged.
        /// </summary>
        private void BuildWireBackwardSettings()
        {
            StackPanel panel = new StackPanel();
            gWireBackward.Children.Add(panel);
            panel.Children.Add(IOWireBackward);
            panel.Children.Add(VarWireBackward);
            panel.Children.Add(ModbusWireBackward);
            AddSettingRow(panel, cbSetting_WBE1, btnSetting_WBE1, txtSetting_WBE1, cbSetting_WB_SelectionChanged);
            AddSettingRow(panel, cbSetting_WBE2, btnSetting_WBE2, txtSetting_WBE2, cbSetting_WB_SelectionChanged);
            AddSettingRow(panel, cbSetting_WBE3, btnSetting_WBE3, txtSetting_WBE3, cbSetting_WB_SelectionChanged);
            AddSettingRow(panel, cbSetting_WBE4, btnSetting_WBE4, txtSetting_WBE4, cbSetting_WB_SelectionChanged);
            AddSettingRow(panel, cbSetting_WBE5, btnSetting_WBE5, txtSetting_WBE5, cbSetting_WB_SelectionChanged);
            panel.Children.Add(IOWireBackwardD);
            panel.Children.Add(VarWireBackward_D);
            panel.Children.Add(ModbusWireBackward_D);
            AddSettingRow(panel, cbSetting_WBD1, btnSetting_WBD1, txtSetting_WBD1, cbSetting_WB_SelectionChanged);
            AddSettingRow(panel, cbSetting_WBD2, btnSetting_WBD2, txtSetting_WBD2, cbSetting_WB_SelectionChanged);
            AddSettingRow(panel, cbSetting_WBD3, btnSetting_WBD3, txtSetting_WBD3, cbSetting_WB_SelectionChanged);
            AddSettingRow(panel, cbSetting_WBD4, btnSetting_WBD4, txtSetting_WBD4, cbSetting_WB_SelectionChanged);
            AddSettingRow(panel, cbSetting_WBD5, btnSetting_WBD5, txtSetting_WBD5, cbSetting_WB_SelectionChanged);
            OtherPage2.Children.Add(gWireBackward);
        }

        /// <summary>
        /// Same layout again: gas-on rows, then gas-off rows, all ten sharing
        /// cbSetting_Gas_SelectionChanged.
        /// </summary>
        private void BuildGasSettings()
        {
            StackPanel panel = new StackPanel();
            gGas.Children.Add(panel);
            panel.Children.Add(IOGas);
            panel.Children.Add(VarGas);
            panel.Children.Add(ModbusGas);
            AddSettingRow(panel, cbSetting_GasOn1, btnSetting_GasOn1, txtSetting_GasOn1, cbSetting_Gas_SelectionChanged);
            AddSettingRow(panel, cbSetting_GasOn2, btnSetting_GasOn2, txtSetting_GasOn2, cbSetting_Gas_SelectionChanged);
            AddSettingRow(panel, cbSetting_GasOn3, btnSetting_GasOn3, txtSetting_GasOn3, cbSetting_Gas_SelectionChanged);
            AddSettingRow(panel, cbSetting_GasOn4, btnSetting_GasOn4, txtSetting_GasOn4, cbSetting_Gas_SelectionChanged);
            AddSettingRow(panel, cbSetting_GasOn5, btnSetting_GasOn5, txtSetting_GasOn5, cbSetting_Gas_SelectionChanged);
            panel.Children.Add(IOGasD);
            panel.Children.Add(VarGas_D);
            panel.Children.Add(ModbusGas_D);
            AddSettingRow(panel, cbSetting_GasOff1, btnSetting_GasOff1, txtSetting_GasOff1, cbSetting_Gas_SelectionChanged);
            AddSettingRow(panel, cbSetting_GasOff2, btnSetting_GasOff2, txtSetting_GasOff2, cbSetting_Gas_SelectionChanged);
            AddSettingRow(panel, cbSetting_GasOff3, btnSetting_GasOff3, txtSetting_GasOff3, cbSetting_Gas_SelectionChanged);
            AddSettingRow(panel, cbSetting_GasOff4, btnSetting_GasOff4, txtSetting_GasOff4, cbSetting_Gas_SelectionChanged);
            AddSettingRow(panel, cbSetting_GasOff5, btnSetting_GasOff5, txtSetting_GasOff5, cbSetting_Gas_SelectionChanged);
            OtherPage2.Children.Add(gGas);
        }

        /// <summary>
        /// Builds the Arc A group in three phases, On, End and Off, each with three Expanders and
        /// five rows; all fifteen rows share cbSetting_ArcA_SelectionChanged.
        /// </summary>
        private void BuildArcASettings()
        {
            StackPanel panel = new StackPanel();
            gArcA.Children.Add(panel);
            panel.Children.Add(IOArcA);
            panel.Children.Add(VarArcA_On);
            panel.Children.Add(ModbusArcA_On);
            AddSettingRow(panel, cbSetting_ArcAOn1, btnSetting_ArcAOn1, txtSetting_ArcAOn1, cbSetting_ArcA_SelectionChanged);
            // The recipe box follows row 1 directly, between it and row 2.
            panel.Children.Add(txtSetting_ArcAOn1_Recipe);
            AddSettingRow(panel, cbSetting_ArcAOn2, btnSetting_ArcAOn2, txtSetting_ArcAOn2, cbSetting_ArcA_SelectionChanged);
            panel.Children.Add(txtSetting_ArcAOn2_Recipe);
            AddSettingRow(panel, cbSetting_ArcAOn3, btnSetting_ArcAOn3, txtSetting_ArcAOn3, cbSetting_ArcA_SelectionChanged);
            AddSettingRow(panel, cbSetting_ArcAOn4, btnSetting_ArcAOn4, txtSetting_ArcAOn4, cbSetting_ArcA_SelectionChanged);
            AddSettingRow(panel, cbSetting_ArcAOn5, btnSetting_ArcAOn5, txtSetting_ArcAOn5, cbSetting_ArcA_SelectionChanged);
            panel.Children.Add(IOArcA_End);
            panel.Children.Add(VarArcA_End);
            panel.Children.Add(ModbusArcA_End);
            AddSettingRow(panel, cbSetting_ArcAEnd1, btnSetting_ArcAEnd1, txtSetting_ArcAEnd1, cbSetting_ArcA_SelectionChanged);
            panel.Children.Add(txtSetting_ArcAEnd1_Recipe);
            AddSettingRow(panel, cbSetting_ArcAEnd2, btnSetting_ArcAEnd2, txtSetting_ArcAEnd2, cbSetting_ArcA_SelectionChanged);
            panel.Children.Add(txtSetting_ArcAEnd2_Recipe);
            AddSettingRow(panel, cbSetting_ArcAEnd3, btnSetting_ArcAEnd3, txtSetting_ArcAEnd3, cbSetting_ArcA_SelectionChanged);
            AddSettingRow(panel, cbSetting_ArcAEnd4, btnSetting_ArcAEnd4, txtSetting_ArcAEnd4, cbSetting_ArcA_SelectionChanged);
            AddSettingRow(panel, cbSetting_ArcAEnd5, btnSetting_ArcAEnd5, txtSetting_ArcAEnd5, cbSetting_ArcA_SelectionChanged);
            panel.Children.Add(IOArcA_Off);
            panel.Children.Add(VarArcA_Off);
            panel.Children.Add(ModbusArcA_Off);
            AddSettingRow(panel, cbSetting_ArcAOff1, btnSetting_ArcAOff1, txtSetting_ArcAOff1, cbSetting_ArcA_SelectionChanged);
            panel.Children.Add(txtSetting_ArcAOff1_Recipe);
            AddSettingRow(panel, cbSetting_ArcAOff2, btnSetting_ArcAOff2, txtSetting_ArcAOff2, cbSetting_ArcA_SelectionChanged);
            panel.Children.Add(txtSetting_ArcAOff2_Recipe);
            AddSettingRow(panel, cbSetting_ArcAOff3, btnSetting_ArcAOff3, txtSetting_ArcAOff3, cbSetting_ArcA_SelectionChanged);
            AddSettingRow(panel, cbSetting_ArcAOff4, btnSetting_ArcAOff4, txtSetting_ArcAOff4, cbSetting_ArcA_SelectionChanged);
            AddSettingRow(panel, cbSetting_ArcAOff5, btnSetting_ArcAOff5, txtSetting_ArcAOff5, cbSetting_ArcA_SelectionChanged);
            OtherPage2.Children.Add(gArcA);
        }

        /// <summary>
        /// Mirrors BuildArcASettings for Arc B, with the recipe boxes in the same positions.
        /// </summary>
        private void BuildArcBSettings()
        {
            StackPanel panel = new StackPanel();
            gArcB.Children.Add(panel);
            panel.Children.Add(IOArcB);
            panel.Children.Add(VarArcB_On);
            panel.Children.Add(ModbusArcB_On);
            AddSettingRow(panel, cbSetting_ArcBOn1, btnSetting_ArcBOn1, txtSetting_ArcBOn1, cbSetting_ArcB_SelectionChanged);
            panel.Children.Add(txtSetting_ArcBOn1_Recipe);
            AddSettingRow(panel, cbSetting_ArcBOn2, btnSetting_ArcBOn2, txtSetting_ArcBOn2, cbSetting_ArcB_SelectionChanged);
            panel.Children.Add(txtSetting_ArcBOn2_Recipe);
            AddSettingRow(panel, cbSetting_ArcBOn3, btnSetting_ArcBOn3, txtSetting_ArcBOn3, cbSetting_ArcB_SelectionChanged);
            AddSettingRow(panel, cbSetting_ArcBOn4, btnSetting_ArcBOn4, txtSetting_ArcBOn4, cbSetting_ArcB_SelectionChanged);
            AddSettingRow(panel, cbSetting_ArcBOn5, btnSetting_ArcBOn5, txtSetting_ArcBOn5, cbSetting_ArcB_SelectionChanged);
            panel.Children.Add(IOArcB_End);
            panel.Children.Add(VarArcB_End);
            panel.Children.Add(ModbusArcB_End);
            AddSettingRow(panel, cbSetting_ArcBEnd1, btnSetting_ArcBEnd1, txtSetting_ArcBEnd1, cbSetting_ArcB_SelectionChanged);
            panel.Children.Add(txtSetting_ArcBEnd1_Recipe);
            AddSettingRow(panel, cbSetting_ArcBEnd2, btnSetting_ArcBEnd2, txtSetting_ArcBEnd2, cbSetting_ArcB_SelectionChanged);
            panel.Children.Add(txtSetting_ArcBEnd2_Recipe);
            AddSettingRow(panel, cbSetting_ArcBEnd3, btnSetting_ArcBEnd3, txtSetting_ArcBEnd3, cbSetting_ArcB_SelectionChanged);
            AddSettingRow(panel, cbSetting_ArcBEnd4, btnSetting_ArcBEnd4, txtSetting_ArcBEnd4, cbSetting_ArcB_SelectionChanged);
            AddSettingRow(panel, cbSetting_ArcBEnd5, btnSetting_ArcBEnd5, txtSetting_ArcBEnd5, cbSetting_ArcB_SelectionChanged);
            panel.Children.Add(IOArcB_Off);
            panel.Children.Add(VarArcB_Off);
            panel.Children.Add(ModbusArcB_Off);
            AddSettingRow(panel, cbSetting_ArcBOff1, btnSetting_ArcBOff1, txtSetting_ArcBOff1, cbSetting_ArcB_SelectionChanged);
            panel.Children.Add(txtSetting_ArcBOff1_Recipe);
            AddSettingRow(panel, cbSetting_ArcBOff2, btnSetting_ArcBOff2, txtSetting_ArcBOff2, cbSetting_ArcB_SelectionChanged);
            panel.Children.Add(txtSetting_ArcBOff2_Recipe);
            AddSettingRow(panel, cbSetting_ArcBOff3, btnSetting_ArcBOff3, txtSetting_ArcBOff3, cbSetting_ArcB_SelectionChanged);
            AddSettingRow(panel, cbSetting_ArcBOff4, btnSetting_ArcBOff4, txtSetting_ArcBOff4, cbSetting_ArcB_SelectionChanged);
            AddSettingRow(panel, cbSetting_ArcBOff5, btnSetting_ArcBOff5, txtSetting_ArcBOff5, cbSetting_ArcB_SelectionChanged);
            OtherPage2.Children.Add(gArcB);
        }

        /// <summary>
        /// Builds the two force groups. Unlike the wire, gas and arc Expanders, these two get their
        /// Content here, so their boxes collapse with them.
        /// </summary>
        private void BuildForceSettings()
        {
            StackPanel forceSettingsPanel = new StackPanel();
            ForceSettings.Content = forceSettingsPanel;
            forceSettingsPanel.Children.Add(FT_Check);
            // The FT boxes get neither a filter nor the keypad.
            forceSettingsPanel.Children.Add(FT_Fx);
            forceSettingsPanel.Children.Add(FT_Fy);
            forceSettingsPanel.Children.Add(FT_Fz);
            forceSettingsPanel.Children.Add(FT_Rx);
            forceSettingsPanel.Children.Add(FT_Ry);
            forceSettingsPanel.Children.Add(FT_Rz);
            gForceSettings.Children.Add(ForceSettings);
            OtherPage2.Children.Add(gForceSettings);

            // Each sensor check box is directly followed by its text box, Fx through Tz.
            StackPanel forceSensorPanel = new StackPanel();
            ForceSensorRegion.Content = forceSensorPanel;
            forceSensorPanel.Children.Add(Check_Fx);
            forceSensorPanel.Children.Add(Textbox_Fx);
            forceSensorPanel.Children.Add(Check_Fy);
            forceSensorPanel.Children.Add(Textbox_Fy);
            forceSensorPanel.Children.Add(Check_Fz);
            forceSensorPanel.Children.Add(Textbox_Fz);
            forceSensorPanel.Children.Add(Check_Tx);
            forceSensorPanel.Children.Add(Textbox_Tx);
            forceSensorPanel.Children.Add(Check_Ty);
            forceSensorPanel.Children.Add(Textbox_Ty);
            forceSensorPanel.Children.Add(Check_Tz);
            forceSensorPanel.Children.Add(Textbox_Tz);
            gForce.Children.Add(ForceSensorRegion);
            OtherPage2.Children.Add(gForce);
        }

        /// <summary>
        /// Attaches the same NumericOnly filter and keypad used by the pose boxes, then adds the
        /// box to the panel. Because the handlers are attached by +=, calling this twice for one
        /// box would run the filter twice per keystroke.
        /// </summary>
        private void AddNumericBox(Panel panel, TextBox textBox)
        {
            textBox.PreviewTextInput += NumericOnly;
            textBox.PreviewMouseUp += Textbox_Num_PreviewMouseUp;
            panel.Children.Add(textBox);
        }

        /// <summary>
        /// Builds one setting row and wires it. The ComboBox goes to the group's shared selection
        /// handler, the button to the btnSettingCancel_Click that every row shares, and the box to
        /// the PNumericOnly filter and the keypad.
        /// </summary>
        private void AddSettingRow(Panel panel, ComboBox comboBox, Button cancelButton, TextBox textBox, SelectionChangedEventHandler selectionChanged)
        {
            // The handler is passed in, so one group's rows all share it while other groups keep
            // theirs.
            comboBox.SelectionChanged += selectionChanged;
            // Every row's button runs the same handler; the Name the naming loop gave the button,
            // such as btnSetting_ArcBEnd2, identifies its row.
            cancelButton.Click += btnSettingCancel_Click;
            textBox.PreviewTextInput += PNumericOnly;
            // The text box gets no LostFocus handler, so typing triggers only the filter.
            textBox.PreviewMouseUp += Textbox_Num_PreviewMouseUp;
            // The rows offer the entries of ModbusSetting (their ItemsSource), listed by title.
            comboBox.DisplayMemberPath = nameof(Modbus.Modbus_Title);
            // Children go in as ComboBox, Button, TextBox, one after another in the panel.
            panel.Children.Add(comboBox);
            panel.Children.Add(cancelButton);
            panel.Children.Add(textBox);
        }

        /// <summary>
        /// Columns of an editable table (WD, WP, ML content, Modbus): the row number, one cell per
        /// other property of rowType, enabled only while the row's edit flag is on, and the row's
        /// Edit / Cancel / Confirm buttons, which carry the row number in Tag. Number cells keep
        /// their last valid value on a bad entry and open the keypad.
        /// </summary>
        private void AddEditColumns(DataGrid grid, Type rowType, string numPath, string editPath)
        {
            // With automatic columns on, the DataGrid would add its own column per property next
            // to these.
            grid.AutoGenerateColumns = false;
            // No blank new-item row, so rows come only from the bound collection.
            grid.CanUserAddRows = false;
            // The row number is shown but never editable, and its header is the property name.
            grid.Columns.Add(new DataGridTextColumn { Header = numPath, Binding = new Binding(numPath), IsReadOnly = true });
            // GetProperties returns every public property, static ones included, in an order .NET
            // does not promise; that order sets the order of the columns.
            foreach (PropertyInfo property in rowType.GetProperties())
            {
                // The number and the edit flag are left out: one has its own column, the other
                // drives IsEnabled below.
                if (property.Name == numPath || property.Name == editPath) continue;
                FrameworkElementFactory cell;
                // Only exactly bool gets a CheckBox; a bool? property is a different type and
                // falls through to a TextBox with the double handlers.
                if (property.PropertyType == typeof(bool))
                {
                    cell = new FrameworkElementFactory(typeof(CheckBox));
                    // IsChecked binds two-way and writes back on every change, so a tick reaches
                    // the row at once.
                    cell.SetBinding(ToggleButton.IsCheckedProperty, new Binding(property.Name));
                }
                else
                {
                    cell = new FrameworkElementFactory(typeof(TextBox));
                    // Text binds two-way but writes back only on LostFocus. The bound property
                    // needs a public setter, or the binding fails when the cell loads.
                    cell.SetBinding(TextBox.TextProperty, new Binding(property.Name));
                    // Strings get no numeric handlers and no keypad; every other type reaching
                    // here is treated as a number.
                    if (property.PropertyType != typeof(string))
                    {
                        cell.AddHandler(UIElement.GotFocusEvent, new RoutedEventHandler(TextBox_GotFocus));
                        // int gets TextBox_LostFocus_int; every other numeric type gets
                        // TextBox_LostFocus_double, so a decimal or float property is handled by
                        // the double version.
                        cell.AddHandler(UIElement.LostFocusEvent, property.PropertyType == typeof(int) ? new RoutedEventHandler(TextBox_LostFocus_int) : new RoutedEventHandler(TextBox_LostFocus_double));
                        cell.AddHandler(UIElement.PreviewMouseUpEvent, new MouseButtonEventHandler(Textbox_Num_PreviewMouseUp));
                    }
                }
                // Binds IsEnabled of every cell, check box or text box, to the row's edit flag.
                cell.SetBinding(UIElement.IsEnabledProperty, new Binding(editPath));
                // One template column per property, headed by the property's name.
                grid.Columns.Add(new DataGridTemplateColumn { Header = property.Name, CellTemplate = new DataTemplate { VisualTree = cell } });
            }

            // Horizontal, so the three buttons sit side by side.
            FrameworkElementFactory rowButtons = new FrameworkElementFactory(typeof(StackPanel));
            rowButtons.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            // Tuple order sets the buttons' left-to-right order: Edit, Cancel, Confirm. All four
            // tables share these three handlers.
            foreach ((string text, RoutedEventHandler click) in new (string, RoutedEventHandler)[] { ("Edit", Edit_Click), ("Cancel", Cancel_Click), ("Confirm", Confirm_Click) })
            {
                FrameworkElementFactory rowButton = new FrameworkElementFactory(typeof(Button));
                rowButton.SetValue(ContentControl.ContentProperty, text);
                // Tag is bound one-way to the row number and keeps its type: a row with WD_Num 4
                // gives a Tag of 4 as an int if WD_Num is an int, not the text "4".
                rowButton.SetBinding(FrameworkElement.TagProperty, new Binding(numPath));
                // AddHandler on the factory attaches the handler to every button the template
                // creates.
                rowButton.AddHandler(ButtonBase.ClickEvent, click);
                rowButtons.AppendChild(rowButton);
            }
            // The button column has no header.
            grid.Columns.Add(new DataGridTemplateColumn { CellTemplate = new DataTemplate { VisualTree = rowButtons } });
        }
    }
}
