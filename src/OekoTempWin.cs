/*
 * Windows Forms window for an OekoTempControl: it shows its data tables in a grid and sends per-HK
 * settings back to the controller. Only the start tab is visible at first; btnStart_Click opens
 * the chosen serial port, starts the controller, reveals the other tabs and requests the
 * parameters. Each OnOekoTempEvent syncs the data, refreshes the grid and reloads the HK tab for
 * the index in selectedHK. User changes become Task objects from oekoTempCtrl, and most of them
 * disable the tab control until ParamSendDone runs. Diagnostic messages from the FileDiagnoseRq
 * singleton are appended to rtxtDiag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Brarador;                       

namespace OekoTempWin
{
	public class FrmOekoTempWin : System.Windows.Forms.Form
	{
        #region Attributs

        /// <summary>
        /// Container owning designer components such as bdsOekoTemp; it is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
		/// <summary>
		/// Controller created in the constructor; every handler reads and writes data through it,
		/// and ShutDown disposes it.
		/// </summary>
		private OekoTempControl oekoTempCtrl;
        /// <summary>
        /// Grid styles built once by InitTableStyles; ShowTable reuses them and rewrites their
        /// MappingName each time a table is shown.
        /// </summary>
        private DataGridTableStyle tsOekoTemp, tsDigiOut, tsParams;
        private int selectedHK;
        /// <summary>
        /// Every tab except tbpgStart, in TabControl order; btnStart_Click adds them back after the
        /// start tab.
        /// </summary>
        protected List<TabPage> tbpgList;
		#endregion

		#region GUI Komponenten

        private TabControl tbCtrlMain;
        private TabPage tbpgSettings;
        private TabPage tbpgDiag;
        private RichTextBox rtxtDiag;
        private TabPage tbpgDataSet;
        private TabPage tbpgHK;
        private Panel pnkHK;
        private Panel pnlVacation;
        private CheckBox cbVacOnOf;
        private Label lblVacation;
        private Panel pnlOnOff;
        private Label lblLevelMin;
        private Label lblLevelVal;
        private Label lblLevelMax;
        private TrackBar trbLevel;
        private RadioButton rbOnOff_Level;
        private RadioButton rbOnOff_AlwaysOn;
        private RadioButton rbOnOff_OverPlus;
        private RadioButton rbOnOff_AntiFreez;
        private RadioButton rbOnOff_Off;
        private Label lblOnOff;
        private Panel pnlParty;
        private RadioButton rbParty_NightWindow;
        private RadioButton rbParty_DayWindow;
        private RadioButton rbParty_Night;
        private RadioButton rbParty_Day;
        private RadioButton rbParty_Off;
        private Label label11;
        private Panel pnlOffset;
        private Label lblOffset_Night0;
        private Label lblOffset_Day0;
        private Label lblOffset_NightPlus;
        private Label lblOffset_DayPlus;
        private Label lblOffset_NightMinus;
        private Label lblOffset_DayMinus;
        private Label lblOffset_NightValue;
        private Label lblOffset_DayValue;
        private TrackBar trbOffsetNight;
        private Label lblOffset_Night;
        private TrackBar trbOffsetDay;
        private Label lblOffset;
        private Label lblOffset_Day;
        private Panel pnlHkSelect;
        private Label lblHkCommon;
        private MenuStrip mainMenu;
        private ToolStripMenuItem mnuExit;
        private ToolStripMenuItem mnuSelect;
        private ToolStripMenuItem mnuParam;
        private ToolStripMenuItem mnuDigiOut;
        private ToolStripMenuItem mnuTemperatures;
        private DataGrid dgOekoTemp;
        private BindingSource bdsOekoTemp;
        private Panel pnlDiag;
        private RadioButton rbDiagErrorWarningInfo;
        private RadioButton rbDiagErrorWarning;
        private RadioButton rbDiagError;
        private RadioButton rbDiagOff;
        private Label lblDiagTitle;
        private TabPage tbpgStart;
        private Button btnStart;
        private ComboBox cbxComPort;
        private ToolStripMenuItem mnuLifeSign;
        private Button btnSetTime;
        private SaveFileDialog saveFileDialog;
        private OpenFileDialog openFileDialog;
        private ToolStripMenuItem mnuParameter;
        private ToolStripMenuItem mnuFile;
        private ToolStripMenuItem mnuWriteParamsToCtrl;
        private ToolStripMenuItem mnuReadParamsFromCtrl;
        private ToolStripMenuItem mnuSaveParameter;
        private ToolStripMenuItem mnuLoadParameter;
        private Button btnReq24hData;
        private GroupBox gbKesselanforderung;
        private RadioButton rbKesselWWHK;
        private RadioButton rbKesselWW;
        private RadioButton rbKesselHK;
        private RadioButton rbKesselSperre;
        private RadioButton rbKesselAus;
        private GroupBox gbHkSelect;
        private RadioButton rbHk3;
        private RadioButton rbHk2;
        private RadioButton rbHk1;
		#endregion

        #region Vom Designer generierter Code

        /// <summary>
        /// Standard designer disposal: managed components are released only when called with
        /// disposing true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, positions and sizes come from the resource file. The Tag strings set here are
        /// parsed by the shared handlers: 0 to 2 on the trackbars and HK buttons, 0 to 3 on the
        /// diagnosis buttons. Mode buttons react to Click, so setting Checked in code does not send
        /// anything.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmOekoTempWin));
            this.tbCtrlMain = new TabControl();
            this.tbpgDataSet = new TabPage();
            this.dgOekoTemp = new DataGrid();
            this.bdsOekoTemp = new BindingSource(this.components);
            this.tbpgHK = new TabPage();
            this.pnkHK = new Panel();
            this.pnlVacation = new Panel();
            this.cbVacOnOf = new CheckBox();
            this.lblVacation = new Label();
            this.pnlOnOff = new Panel();
            this.lblLevelMin = new Label();
            this.lblLevelVal = new Label();
            this.lblLevelMax = new Label();
            this.trbLevel = new TrackBar();
            this.rbOnOff_Level = new RadioButton();
            this.rbOnOff_AlwaysOn = new RadioButton();
            this.rbOnOff_OverPlus = new RadioButton();
            this.rbOnOff_AntiFreez = new RadioButton();
            this.rbOnOff_Off = new RadioButton();
            this.lblOnOff = new Label();
            this.pnlParty = new Panel();
            this.rbParty_NightWindow = new RadioButton();
            this.rbParty_DayWindow = new RadioButton();
            this.rbParty_Night = new RadioButton();
            this.rbParty_Day = new RadioButton();
            this.rbParty_Off = new RadioButton();
            this.label11 = new Label();
            this.pnlOffset = new Panel();
            this.lblOffset_Night0 = new Label();
            this.lblOffset_Day0 = new Label();
            this.lblOffset_NightPlus = new Label();
            this.lblOffset_DayPlus = new Label();
            this.lblOffset_NightMinus = new Label();
            this.lblOffset_DayMinus = new Label();
            this.lblOffset_NightValue = new Label();
            this.lblOffset_DayValue = new Label();
            this.trbOffsetNight = new TrackBar();
            this.lblOffset_Night = new Label();
            this.trbOffsetDay = new TrackBar();
            this.lblOffset = new Label();
            this.lblOffset_Day = new Label();
            this.pnlHkSelect = new Panel();
            this.gbHkSelect = new GroupBox();
            this.rbHk3 = new RadioButton();
            this.rbHk2 = new RadioButton();
            this.rbHk1 = new RadioButton();
            this.gbKesselanforderung = new GroupBox();
            this.rbKesselWWHK = new RadioButton();
            this.rbKesselWW = new RadioButton();
            this.rbKesselHK = new RadioButton();
            this.rbKesselSperre = new RadioButton();
            this.rbKesselAus = new RadioButton();
            this.lblHkCommon = new Label();
            this.tbpgSettings = new TabPage();
            this.btnReq24hData = new Button();
            this.btnSetTime = new Button();
            this.pnlDiag = new Panel();
            this.rbDiagErrorWarningInfo = new RadioButton();
            this.rbDiagErrorWarning = new RadioButton();
            this.rbDiagError = new RadioButton();
            this.rbDiagOff = new RadioButton();
            this.lblDiagTitle = new Label();
            this.tbpgDiag = new TabPage();
            this.rtxtDiag = new RichTextBox();
            this.tbpgStart = new TabPage();
            this.btnStart = new Button();
            this.cbxComPort = new ComboBox();
            this.mainMenu = new MenuStrip();
            this.mnuExit = new ToolStripMenuItem();
            this.mnuSelect = new ToolStripMenuItem();
            this.mnuParam = new ToolStripMenuItem();
            this.mnuDigiOut = new ToolStripMenuItem();
            this.mnuTemperatures = new ToolStripMenuItem();
            this.mnuLifeSign = new ToolStripMenuItem();
            this.mnuParameter = new ToolStripMenuItem();
            this.mnuWriteParamsToCtrl = new ToolStripMenuItem();
            this.mnuReadParamsFromCtrl = new ToolStripMenuItem();
            this.mnuFile = new ToolStripMenuItem();
            this.mnuSaveParameter = new ToolStripMenuItem();
            this.mnuLoadParameter = new ToolStripMenuItem();
            this.saveFileDialog = new SaveFileDialog();
            this.openFileDialog = new OpenFileDialog();
            this.tbCtrlMain.SuspendLayout();
            this.tbpgDataSet.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgOekoTemp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bdsOekoTemp)).BeginInit();
            this.tbpgHK.SuspendLayout();
            this.pnkHK.SuspendLayout();
            this.pnlVacation.SuspendLayout();
            this.pnlOnOff.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbLevel)).BeginInit();
            this.pnlParty.SuspendLayout();
            this.pnlOffset.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOffsetNight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trbOffsetDay)).BeginInit();
            this.pnlHkSelect.SuspendLayout();
            this.gbHkSelect.SuspendLayout();
            this.gbKesselanforderung.SuspendLayout();
            this.tbpgSettings.SuspendLayout();
            this.pnlDiag.SuspendLayout();
            this.tbpgDiag.SuspendLayout();
            this.tbpgStart.SuspendLayout();
            this.mainMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbCtrlMain
            // 
            this.tbCtrlMain.Controls.Add(this.tbpgDataSet);
            this.tbCtrlMain.Controls.Add(this.tbpgHK);
            this.tbCtrlMain.Controls.Add(this.tbpgSettings);
            this.tbCtrlMain.Controls.Add(this.tbpgDiag);
            this.tbCtrlMain.Controls.Add(this.tbpgStart);
            resources.ApplyResources(this.tbCtrlMain, "tbCtrlMain");
            this.tbCtrlMain.Name = "tbCtrlMain";
            this.tbCtrlMain.SelectedIndex = 0;
            // 
            // tbpgDataSet
            // 
            this.tbpgDataSet.BorderStyle = BorderStyle.Fixed3D;
            this.tbpgDataSet.Controls.Add(this.dgOekoTemp);
            resources.ApplyResources(this.tbpgDataSet, "tbpgDataSet");
            this.tbpgDataSet.Name = "tbpgDataSet";
            this.tbpgDataSet.UseVisualStyleBackColor = true;
            // 
            // dgOekoTemp
            // 
            this.dgOekoTemp.CaptionVisible = false;
            this.dgOekoTemp.DataMember = "";
            this.dgOekoTemp.DataSource = this.bdsOekoTemp;
            resources.ApplyResources(this.dgOekoTemp, "dgOekoTemp");
            this.dgOekoTemp.HeaderForeColor = SystemColors.ControlText;
            this.dgOekoTemp.Name = "dgOekoTemp";
            // 
            // bdsOekoTemp
            // 
            this.bdsOekoTemp.AllowNew = false;
            // 
            // tbpgHK
            // 
            resources.ApplyResources(this.tbpgHK, "tbpgHK");
            this.tbpgHK.Controls.Add(this.pnkHK);
            this.tbpgHK.Name = "tbpgHK";
            this.tbpgHK.UseVisualStyleBackColor = true;
            // 
            // pnkHK
            // 
            this.pnkHK.BackColor = SystemColors.Control;
            this.pnkHK.Controls.Add(this.pnlVacation);
            this.pnkHK.Controls.Add(this.pnlOnOff);
            this.pnkHK.Controls.Add(this.pnlParty);
            this.pnkHK.Controls.Add(this.pnlOffset);
            this.pnkHK.Controls.Add(this.pnlHkSelect);
            resources.ApplyResources(this.pnkHK, "pnkHK");
            this.pnkHK.Name = "pnkHK";
            // 
            // pnlVacation
            // 
            this.pnlVacation.BackColor = SystemColors.ActiveCaptionText;
            this.pnlVacation.Controls.Add(this.cbVacOnOf);
            this.pnlVacation.Controls.Add(this.lblVacation);
            resources.ApplyResources(this.pnlVacation, "pnlVacation");
            this.pnlVacation.Name = "pnlVacation";
            // 
            // cbVacOnOf
            // 
            resources.ApplyResources(this.cbVacOnOf, "cbVacOnOf");
            this.cbVacOnOf.Name = "cbVacOnOf";
            this.cbVacOnOf.CheckedChanged += new EventHandler(this.VacationOnOffClicked);
            // 
            // lblVacation
            // 
            resources.ApplyResources(this.lblVacation, "lblVacation");
            this.lblVacation.Name = "lblVacation";
            // 
            // pnlOnOff
            // 
            this.pnlOnOff.BackColor = SystemColors.ActiveCaptionText;
            this.pnlOnOff.Controls.Add(this.lblLevelMin);
            this.pnlOnOff.Controls.Add(this.lblLevelVal);
            this.pnlOnOff.Controls.Add(this.lblLevelMax);
            this.pnlOnOff.Controls.Add(this.trbLevel);
            this.pnlOnOff.Controls.Add(this.rbOnOff_Level);
            this.pnlOnOff.Controls.Add(this.rbOnOff_AlwaysOn);
            this.pnlOnOff.Controls.Add(this.rbOnOff_OverPlus);
            this.pnlOnOff.Controls.Add(this.rbOnOff_AntiFreez);
            this.pnlOnOff.Controls.Add(this.rbOnOff_Off);
            this.pnlOnOff.Controls.Add(this.lblOnOff);
            resources.ApplyResources(this.pnlOnOff, "pnlOnOff");
            this.pnlOnOff.Name = "pnlOnOff";
            // 
            // lblLevelMin
            // 
            resources.ApplyResources(this.lblLevelMin, "lblLevelMin");
            this.lblLevelMin.Name = "lblLevelMin";
            // 
            // lblLevelVal
            // 
            resources.ApplyResources(this.lblLevelVal, "lblLevelVal");
            this.lblLevelVal.Name = "lblLevelVal";
            // 
            // lblLevelMax
            // 
            resources.ApplyResources(this.lblLevelMax, "lblLevelMax");
            this.lblLevelMax.Name = "lblLevelMax";
            // 
            // trbLevel
            // 
            resources.ApplyResources(this.trbLevel, "trbLevel");
            this.trbLevel.Maximum = 30;
            this.trbLevel.Minimum = 4;
            this.trbLevel.Name = "trbLevel";
            this.trbLevel.Tag = "2";
            this.trbLevel.TickFrequency = 2;
            this.trbLevel.TickStyle = TickStyle.Both;
            this.trbLevel.Value = 4;
            this.trbLevel.ValueChanged += new EventHandler(this.trb_ValueChanged);
            // 
            // rbOnOff_Level
            // 
            resources.ApplyResources(this.rbOnOff_Level, "rbOnOff_Level");
            this.rbOnOff_Level.Name = "rbOnOff_Level";
            this.rbOnOff_Level.Click += new EventHandler(this.rbOnOffClicked);
            // 
            // rbOnOff_AlwaysOn
            // 
            resources.ApplyResources(this.rbOnOff_AlwaysOn, "rbOnOff_AlwaysOn");
            this.rbOnOff_AlwaysOn.Name = "rbOnOff_AlwaysOn";
            this.rbOnOff_AlwaysOn.Click += new EventHandler(this.rbOnOffClicked);
            // 
            // rbOnOff_OverPlus
            // 
            resources.ApplyResources(this.rbOnOff_OverPlus, "rbOnOff_OverPlus");
            this.rbOnOff_OverPlus.Name = "rbOnOff_OverPlus";
            this.rbOnOff_OverPlus.Click += new EventHandler(this.rbOnOffClicked);
            // 
            // rbOnOff_AntiFreez
            // 
            resources.ApplyResources(this.rbOnOff_AntiFreez, "rbOnOff_AntiFreez");
            this.rbOnOff_AntiFreez.Name = "rbOnOff_AntiFreez";
            this.rbOnOff_AntiFreez.Click += new EventHandler(this.rbOnOffClicked);
            // 
            // rbOnOff_Off
            // 
            this.rbOnOff_Off.Checked = true;
            resources.ApplyResources(this.rbOnOff_Off, "rbOnOff_Off");
            this.rbOnOff_Off.Name = "rbOnOff_Off";
            this.rbOnOff_Off.TabStop = true;
            this.rbOnOff_Off.Click += new EventHandler(this.rbOnOffClicked);
            // 
            // lblOnOff
            // 
            resources.ApplyResources(this.lblOnOff, "lblOnOff");
            this.lblOnOff.Name = "lblOnOff";
            // 
            // pnlParty
            // 
            this.pnlParty.BackColor = SystemColors.ActiveCaptionText;
            this.pnlParty.Controls.Add(this.rbParty_NightWindow);
            this.pnlParty.Controls.Add(this.rbParty_DayWindow);
            this.pnlParty.Controls.Add(this.rbParty_Night);
            this.pnlParty.Controls.Add(this.rbParty_Day);
            this.pnlParty.Controls.Add(this.rbParty_Off);
            this.pnlParty.Controls.Add(this.label11);
            resources.ApplyResources(this.pnlParty, "pnlParty");
            this.pnlParty.Name = "pnlParty";
            // 
            // rbParty_NightWindow
            // 
            resources.ApplyResources(this.rbParty_NightWindow, "rbParty_NightWindow");
            this.rbParty_NightWindow.Name = "rbParty_NightWindow";
            this.rbParty_NightWindow.Click += new EventHandler(this.rbPartyClicked);
            // 
            // rbParty_DayWindow
            // 
            resources.ApplyResources(this.rbParty_DayWindow, "rbParty_DayWindow");
            this.rbParty_DayWindow.Name = "rbParty_DayWindow";
            this.rbParty_DayWindow.Click += new EventHandler(this.rbPartyClicked);
            // 
            // rbParty_Night
            // 
            resources.ApplyResources(this.rbParty_Night, "rbParty_Night");
            this.rbParty_Night.Name = "rbParty_Night";
            this.rbParty_Night.Click += new EventHandler(this.rbPartyClicked);
            // 
            // rbParty_Day
            // 
            resources.ApplyResources(this.rbParty_Day, "rbParty_Day");
            this.rbParty_Day.Name = "rbParty_Day";
            this.rbParty_Day.Click += new EventHandler(this.rbPartyClicked);
            // 
            // rbParty_Off
            // 
            this.rbParty_Off.Checked = true;
            resources.ApplyResources(this.rbParty_Off, "rbParty_Off");
            this.rbParty_Off.Name = "rbParty_Off";
            this.rbParty_Off.TabStop = true;
            this.rbParty_Off.Click += new EventHandler(this.rbPartyClicked);
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // pnlOffset
            // 
            this.pnlOffset.BackColor = SystemColors.ActiveCaptionText;
            this.pnlOffset.Controls.Add(this.lblOffset_Night0);
            this.pnlOffset.Controls.Add(this.lblOffset_Day0);
            this.pnlOffset.Controls.Add(this.lblOffset_NightPlus);
            this.pnlOffset.Controls.Add(this.lblOffset_DayPlus);
            this.pnlOffset.Controls.Add(this.lblOffset_NightMinus);
            this.pnlOffset.Controls.Add(this.lblOffset_DayMinus);
            this.pnlOffset.Controls.Add(this.lblOffset_NightValue);
            this.pnlOffset.Controls.Add(this.lblOffset_DayValue);
            this.pnlOffset.Controls.Add(this.trbOffsetNight);
            this.pnlOffset.Controls.Add(this.lblOffset_Night);
            this.pnlOffset.Controls.Add(this.trbOffsetDay);
            this.pnlOffset.Controls.Add(this.lblOffset);
            this.pnlOffset.Controls.Add(this.lblOffset_Day);
            resources.ApplyResources(this.pnlOffset, "pnlOffset");
            this.pnlOffset.Name = "pnlOffset";
            // 
            // lblOffset_Night0
            // 
            resources.ApplyResources(this.lblOffset_Night0, "lblOffset_Night0");
            this.lblOffset_Night0.Name = "lblOffset_Night0";
            // 
            // lblOffset_Day0
            // 
            resources.ApplyResources(this.lblOffset_Day0, "lblOffset_Day0");
            this.lblOffset_Day0.Name = "lblOffset_Day0";
            // 
            // lblOffset_NightPlus
            // 
            resources.ApplyResources(this.lblOffset_NightPlus, "lblOffset_NightPlus");
            this.lblOffset_NightPlus.Name = "lblOffset_NightPlus";
            // 
            // lblOffset_DayPlus
            // 
            resources.ApplyResources(this.lblOffset_DayPlus, "lblOffset_DayPlus");
            this.lblOffset_DayPlus.Name = "lblOffset_DayPlus";
            // 
            // lblOffset_NightMinus
            // 
            resources.ApplyResources(this.lblOffset_NightMinus, "lblOffset_NightMinus");
            this.lblOffset_NightMinus.Name = "lblOffset_NightMinus";
            // 
            // lblOffset_DayMinus
            // 
            resources.ApplyResources(this.lblOffset_DayMinus, "lblOffset_DayMinus");
            this.lblOffset_DayMinus.Name = "lblOffset_DayMinus";
            // 
            // lblOffset_NightValue
            // 
            resources.ApplyResources(this.lblOffset_NightValue, "lblOffset_NightValue");
            this.lblOffset_NightValue.Name = "lblOffset_NightValue";
            // 
            // lblOffset_DayValue
            // 
            resources.ApplyResources(this.lblOffset_DayValue, "lblOffset_DayValue");
            this.lblOffset_DayValue.Name = "lblOffset_DayValue";
            // 
            // trbOffsetNight
            // 
            resources.ApplyResources(this.trbOffsetNight, "trbOffsetNight");
            this.trbOffsetNight.Minimum = -10;
            this.trbOffsetNight.Name = "trbOffsetNight";
            this.trbOffsetNight.Tag = "1";
            this.trbOffsetNight.TickFrequency = 2;
            this.trbOffsetNight.TickStyle = TickStyle.Both;
            this.trbOffsetNight.ValueChanged += new EventHandler(this.trb_ValueChanged);
            // 
            // lblOffset_Night
            // 
            resources.ApplyResources(this.lblOffset_Night, "lblOffset_Night");
            this.lblOffset_Night.Name = "lblOffset_Night";
            // 
            // trbOffsetDay
            // 
            resources.ApplyResources(this.trbOffsetDay, "trbOffsetDay");
            this.trbOffsetDay.Minimum = -10;
            this.trbOffsetDay.Name = "trbOffsetDay";
            this.trbOffsetDay.Tag = "0";
            this.trbOffsetDay.TickFrequency = 2;
            this.trbOffsetDay.TickStyle = TickStyle.Both;
            this.trbOffsetDay.ValueChanged += new EventHandler(this.trb_ValueChanged);
            // 
            // lblOffset
            // 
            resources.ApplyResources(this.lblOffset, "lblOffset");
            this.lblOffset.Name = "lblOffset";
            // 
            // lblOffset_Day
            // 
            resources.ApplyResources(this.lblOffset_Day, "lblOffset_Day");
            this.lblOffset_Day.Name = "lblOffset_Day";
            // 
            // pnlHkSelect
            // 
            this.pnlHkSelect.BackColor = SystemColors.ActiveCaptionText;
            this.pnlHkSelect.Controls.Add(this.gbHkSelect);
            this.pnlHkSelect.Controls.Add(this.gbKesselanforderung);
            this.pnlHkSelect.Controls.Add(this.lblHkCommon);
            resources.ApplyResources(this.pnlHkSelect, "pnlHkSelect");
            this.pnlHkSelect.Name = "pnlHkSelect";
            // 
            // gbHkSelect
            // 
            this.gbHkSelect.Controls.Add(this.rbHk3);
            this.gbHkSelect.Controls.Add(this.rbHk2);
            this.gbHkSelect.Controls.Add(this.rbHk1);
            resources.ApplyResources(this.gbHkSelect, "gbHkSelect");
            this.gbHkSelect.Name = "gbHkSelect";
            this.gbHkSelect.TabStop = false;
            // 
            // rbHk3
            // 
            resources.ApplyResources(this.rbHk3, "rbHk3");
            this.rbHk3.Name = "rbHk3";
            this.rbHk3.Tag = "2";
            this.rbHk3.CheckedChanged += new EventHandler(this.rbHk_CheckedChanged);
            // 
            // rbHk2
            // 
            resources.ApplyResources(this.rbHk2, "rbHk2");
            this.rbHk2.Name = "rbHk2";
            this.rbHk2.Tag = "1";
            this.rbHk2.CheckedChanged += new EventHandler(this.rbHk_CheckedChanged);
            // 
            // rbHk1
            // 
            resources.ApplyResources(this.rbHk1, "rbHk1");
            this.rbHk1.Checked = true;
            this.rbHk1.Name = "rbHk1";
            this.rbHk1.TabStop = true;
            this.rbHk1.Tag = "0";
            this.rbHk1.CheckedChanged += new EventHandler(this.rbHk_CheckedChanged);
            // 
            // gbKesselanforderung
            // 
            this.gbKesselanforderung.Controls.Add(this.rbKesselWWHK);
            this.gbKesselanforderung.Controls.Add(this.rbKesselWW);
            this.gbKesselanforderung.Controls.Add(this.rbKesselHK);
            this.gbKesselanforderung.Controls.Add(this.rbKesselSperre);
            this.gbKesselanforderung.Controls.Add(this.rbKesselAus);
            resources.ApplyResources(this.gbKesselanforderung, "gbKesselanforderung");
            this.gbKesselanforderung.Name = "gbKesselanforderung";
            this.gbKesselanforderung.TabStop = false;
            // 
            // rbKesselWWHK
            // 
            resources.ApplyResources(this.rbKesselWWHK, "rbKesselWWHK");
            this.rbKesselWWHK.Name = "rbKesselWWHK";
            this.rbKesselWWHK.TabStop = true;
            this.rbKesselWWHK.UseVisualStyleBackColor = true;
            this.rbKesselWWHK.Click += new EventHandler(this.rbBoilerClicked);
            // 
            // rbKesselWW
            // 
            resources.ApplyResources(this.rbKesselWW, "rbKesselWW");
            this.rbKesselWW.Name = "rbKesselWW";
            this.rbKesselWW.TabStop = true;
            this.rbKesselWW.UseVisualStyleBackColor = true;
            this.rbKesselWW.Click += new EventHandler(this.rbBoilerClicked);
            // 
            // rbKesselHK
            // 
            resources.ApplyResources(this.rbKesselHK, "rbKesselHK");
            this.rbKesselHK.Name = "rbKesselHK";
            this.rbKesselHK.TabStop = true;
            this.rbKesselHK.UseVisualStyleBackColor = true;
            this.rbKesselHK.Click += new EventHandler(this.rbBoilerClicked);
            // 
            // rbKesselSperre
            // 
            resources.ApplyResources(this.rbKesselSperre, "rbKesselSperre");
            this.rbKesselSperre.Name = "rbKesselSperre";
            this.rbKesselSperre.TabStop = true;
            this.rbKesselSperre.UseVisualStyleBackColor = true;
            this.rbKesselSperre.Click += new EventHandler(this.rbBoilerClicked);
            // 
            // rbKesselAus
            // 
            resources.ApplyResources(this.rbKesselAus, "rbKesselAus");
            this.rbKesselAus.Checked = true;
            this.rbKesselAus.Name = "rbKesselAus";
            this.rbKesselAus.TabStop = true;
            this.rbKesselAus.UseVisualStyleBackColor = true;
            this.rbKesselAus.Click += new EventHandler(this.rbBoilerClicked);
            // 
            // lblHkCommon
            // 
            resources.ApplyResources(this.lblHkCommon, "lblHkCommon");
            this.lblHkCommon.Name = "lblHkCommon";
            // 
            // tbpgSettings
            // 
            this.tbpgSettings.BorderStyle = BorderStyle.Fixed3D;
            this.tbpgSettings.Controls.Add(this.btnReq24hData);
            this.tbpgSettings.Controls.Add(this.btnSetTime);
            this.tbpgSettings.Controls.Add(this.pnlDiag);
            resources.ApplyResources(this.tbpgSettings, "tbpgSettings");
            this.tbpgSettings.Name = "tbpgSettings";
            this.tbpgSettings.UseVisualStyleBackColor = true;
            // 
            // btnReq24hData
            // 
            resources.ApplyResources(this.btnReq24hData, "btnReq24hData");
            this.btnReq24hData.Name = "btnReq24hData";
            this.btnReq24hData.UseVisualStyleBackColor = true;
            this.btnReq24hData.Click += new EventHandler(this.btnReq24hData_Click);
            // 
            // btnSetTime
            // 
            resources.ApplyResources(this.btnSetTime, "btnSetTime");
            this.btnSetTime.Name = "btnSetTime";
            this.btnSetTime.UseVisualStyleBackColor = true;
            this.btnSetTime.Click += new EventHandler(this.SetOekoTempTime);
            // 
            // pnlDiag
            // 
            this.pnlDiag.Controls.Add(this.rbDiagErrorWarningInfo);
            this.pnlDiag.Controls.Add(this.rbDiagErrorWarning);
            this.pnlDiag.Controls.Add(this.rbDiagError);
            this.pnlDiag.Controls.Add(this.rbDiagOff);
            this.pnlDiag.Controls.Add(this.lblDiagTitle);
            resources.ApplyResources(this.pnlDiag, "pnlDiag");
            this.pnlDiag.Name = "pnlDiag";
            // 
            // rbDiagErrorWarningInfo
            // 
            resources.ApplyResources(this.rbDiagErrorWarningInfo, "rbDiagErrorWarningInfo");
            this.rbDiagErrorWarningInfo.Name = "rbDiagErrorWarningInfo";
            this.rbDiagErrorWarningInfo.Tag = "3";
            this.rbDiagErrorWarningInfo.Click += new EventHandler(this.OnDiagLevelClick);
            // 
            // rbDiagErrorWarning
            // 
            resources.ApplyResources(this.rbDiagErrorWarning, "rbDiagErrorWarning");
            this.rbDiagErrorWarning.Name = "rbDiagErrorWarning";
            this.rbDiagErrorWarning.Tag = "2";
            this.rbDiagErrorWarning.Click += new EventHandler(this.OnDiagLevelClick);
            // 
            // rbDiagError
            // 
            resources.ApplyResources(this.rbDiagError, "rbDiagError");
            this.rbDiagError.Name = "rbDiagError";
            this.rbDiagError.Tag = "1";
            this.rbDiagError.Click += new EventHandler(this.OnDiagLevelClick);
            // 
            // rbDiagOff
            // 
            this.rbDiagOff.Checked = true;
            resources.ApplyResources(this.rbDiagOff, "rbDiagOff");
            this.rbDiagOff.Name = "rbDiagOff";
            this.rbDiagOff.TabStop = true;
            this.rbDiagOff.Tag = "0";
            this.rbDiagOff.Click += new EventHandler(this.OnDiagLevelClick);
            // 
            // lblDiagTitle
            // 
            resources.ApplyResources(this.lblDiagTitle, "lblDiagTitle");
            this.lblDiagTitle.Name = "lblDiagTitle";
            // 
            // tbpgDiag
            // 
            this.tbpgDiag.Controls.Add(this.rtxtDiag);
            resources.ApplyResources(this.tbpgDiag, "tbpgDiag");
            this.tbpgDiag.Name = "tbpgDiag";
            this.tbpgDiag.UseVisualStyleBackColor = true;
            // 
            // rtxtDiag
            // 
            resources.ApplyResources(this.rtxtDiag, "rtxtDiag");
            this.rtxtDiag.Name = "rtxtDiag";
            // 
            // tbpgStart
            // 
            this.tbpgStart.Controls.Add(this.btnStart);
            this.tbpgStart.Controls.Add(this.cbxComPort);
            resources.ApplyResources(this.tbpgStart, "tbpgStart");
            this.tbpgStart.Name = "tbpgStart";
            this.tbpgStart.UseVisualStyleBackColor = true;
            // 
            // btnStart
            // 
            this.btnStart.BackColor = Color.Cyan;
            resources.ApplyResources(this.btnStart, "btnStart");
            this.btnStart.Name = "btnStart";
            this.btnStart.UseVisualStyleBackColor = false;
            this.btnStart.Click += new EventHandler(this.btnStart_Click);
            // 
            // cbxComPort
            // 
            this.cbxComPort.FormattingEnabled = true;
            resources.ApplyResources(this.cbxComPort, "cbxComPort");
            this.cbxComPort.Name = "cbxComPort";
            // 
            // mainMenu
            // 
            this.mainMenu.Items.AddRange(new ToolStripItem[] {
            this.mnuExit,
            this.mnuSelect,
            this.mnuLifeSign,
            this.mnuParameter,
            this.mnuFile});
            resources.ApplyResources(this.mainMenu, "mainMenu");
            this.mainMenu.Name = "mainMenu";
            // 
            // mnuExit
            // 
            this.mnuExit.Name = "mnuExit";
            resources.ApplyResources(this.mnuExit, "mnuExit");
            this.mnuExit.Click += new EventHandler(this.mnuExitClicked);
            // 
            // mnuSelect
            // 
            this.mnuSelect.DropDownItems.AddRange(new ToolStripItem[] {
            this.mnuParam,
            this.mnuDigiOut,
            this.mnuTemperatures});
            this.mnuSelect.Name = "mnuSelect";
            resources.ApplyResources(this.mnuSelect, "mnuSelect");
            // 
            // mnuParam
            // 
            this.mnuParam.Name = "mnuParam";
            resources.ApplyResources(this.mnuParam, "mnuParam");
            this.mnuParam.Click += new EventHandler(this.mnuParam_Click);
            // 
            // mnuDigiOut
            // 
            this.mnuDigiOut.Name = "mnuDigiOut";
            resources.ApplyResources(this.mnuDigiOut, "mnuDigiOut");
            this.mnuDigiOut.Click += new EventHandler(this.mnuDigiOut_Click);
            // 
            // mnuTemperatures
            // 
            this.mnuTemperatures.Name = "mnuTemperatures";
            resources.ApplyResources(this.mnuTemperatures, "mnuTemperatures");
            this.mnuTemperatures.Click += new EventHandler(this.mnuTemperatures_Click);
            // 
            // mnuLifeSign
            // 
            this.mnuLifeSign.BackColor = SystemColors.Control;
            this.mnuLifeSign.Name = "mnuLifeSign";
            resources.ApplyResources(this.mnuLifeSign, "mnuLifeSign");
            // 
            // mnuParameter
            // 
            this.mnuParameter.BackColor = SystemColors.Control;
            this.mnuParameter.DropDownItems.AddRange(new ToolStripItem[] {
            this.mnuWriteParamsToCtrl,
            this.mnuReadParamsFromCtrl});
            this.mnuParameter.Name = "mnuParameter";
            resources.ApplyResources(this.mnuParameter, "mnuParameter");
            // 
            // mnuWriteParamsToCtrl
            // 
            this.mnuWriteParamsToCtrl.Name = "mnuWriteParamsToCtrl";
            resources.ApplyResources(this.mnuWriteParamsToCtrl, "mnuWriteParamsToCtrl");
            this.mnuWriteParamsToCtrl.Click += new EventHandler(this.mnuSendParams_Click);
            // 
            // mnuReadParamsFromCtrl
            // 
            this.mnuReadParamsFromCtrl.Name = "mnuReadParamsFromCtrl";
            resources.ApplyResources(this.mnuReadParamsFromCtrl, "mnuReadParamsFromCtrl");
            this.mnuReadParamsFromCtrl.Click += new EventHandler(this.mnuReadParams_Click);
            // 
            // mnuFile
            // 
            this.mnuFile.DropDownItems.AddRange(new ToolStripItem[] {
            this.mnuSaveParameter,
            this.mnuLoadParameter});
            this.mnuFile.Name = "mnuFile";
            resources.ApplyResources(this.mnuFile, "mnuFile");
            // 
            // mnuSaveParameter
            // 
            this.mnuSaveParameter.Name = "mnuSaveParameter";
            resources.ApplyResources(this.mnuSaveParameter, "mnuSaveParameter");
            this.mnuSaveParameter.Click += new EventHandler(this.mnuSaveParamFile_Click);
            // 
            // mnuLoadParameter
            // 
            this.mnuLoadParameter.Name = "mnuLoadParameter";
            resources.ApplyResources(this.mnuLoadParameter, "mnuLoadParameter");
            this.mnuLoadParameter.Click += new EventHandler(this.mnuLoadParamFile_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.FileName = "openFileDialog1";
            // 
            // FrmOekoTempWin
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tbCtrlMain);
            this.Controls.Add(this.mainMenu);
            this.MainMenuStrip = this.mainMenu;
            this.Name = "FrmOekoTempWin";
            this.FormClosing += new FormClosingEventHandler(this.FrmOekoTempWin_FormClosing);
            this.Load += new EventHandler(this.FrmOekoTempWin_Load);
            this.tbCtrlMain.ResumeLayout(false);
            this.tbpgDataSet.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgOekoTemp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bdsOekoTemp)).EndInit();
            this.tbpgHK.ResumeLayout(false);
            this.pnkHK.ResumeLayout(false);
            this.pnlVacation.ResumeLayout(false);
            this.pnlOnOff.ResumeLayout(false);
            this.pnlOnOff.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbLevel)).EndInit();
            this.pnlParty.ResumeLayout(false);
            this.pnlOffset.ResumeLayout(false);
            this.pnlOffset.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOffsetNight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trbOffsetDay)).EndInit();
            this.pnlHkSelect.ResumeLayout(false);
            this.gbHkSelect.ResumeLayout(false);
            this.gbHkSelect.PerformLayout();
            this.gbKesselanforderung.ResumeLayout(false);
            this.gbKesselanforderung.PerformLayout();
            this.tbpgSettings.ResumeLayout(false);
            this.pnlDiag.ResumeLayout(false);
            this.tbpgDiag.ResumeLayout(false);
            this.tbpgStart.ResumeLayout(false);
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

		#region Methoden

		public FrmOekoTempWin()
		{
			// Support for the Windows Forms Designer
			InitializeComponent();
            // Both menus act on the Parameter table, so they stay disabled until mnuParam_Click
            // shows that table.
            mnuParameter.Enabled = false;
            mnuFile.Enabled = false;
            // Binding von Informationsbalken unter Schiebereglern 
            lblOffset_DayValue.DataBindings.Add("Text", trbOffsetDay, "Value");
            // The value labels follow their sliders through data binding; trb_ValueChanged also
            // writes the same text directly.
            lblOffset_NightValue.DataBindings.Add("Text", trbOffsetNight, "Value");
            lblLevelVal.DataBindings.Add("Text", trbLevel, "Value");

            #region Registrieren für das Control-Event
            // jetzt Objekt erzeugen und Delegate registrieren
			oekoTempCtrl = new Brarador.OekoTempControl();
            // The handler touches controls, so after btnStart_Click sets SyncControl to this form,
            // the controller is handed the form to run it through.
            oekoTempCtrl.OnOekoTempEvent += new EventHandler(oekoTempControl_OnOekoTempEvent);
			#endregion

            // The pages are removed from the TabControl but kept in tbpgList, so the user can only
            // choose a port until Start is pressed.
            tbpgList = new List<TabPage>();
            foreach (TabPage tbpg in tbCtrlMain.TabPages)
            {
                tbpgList.Add(tbpg);
            }
            tbpgList.Remove(tbpgStart);
            tbCtrlMain.TabPages.Remove(tbpgDataSet);
            tbCtrlMain.TabPages.Remove(tbpgDiag);
            tbCtrlMain.TabPages.Remove(tbpgHK);
            tbCtrlMain.TabPages.Remove(tbpgSettings);
        
            // Controls setzen
            #region Einstellungen
            // verfügbare Ports in die ComboBox eintragen
            string[] ports = oekoTempCtrl.SerialPort.GetPortNames();
			foreach(string port in ports)
			{
				cbxComPort.Items.Add(port);
			}
            // Requires a Settings table with at least one row; Rows[0] throws on an empty table.
            cbxComPort.Text = oekoTempCtrl.OekoTempDataSet.Tables["Settings"].Rows[0]["ComPort"].ToString();
            dgOekoTemp.DataSource = null;
            bdsOekoTemp.DataSource = oekoTempCtrl.OekoTempDataSet;
            dgOekoTemp.DataSource = bdsOekoTemp;
            // Bind the whole DataSet first; ShowTable later picks one table through
            // bdsOekoTemp.DataMember.
            InitTableStyles();
            // VerboseLevel einstellen
            if(oekoTempCtrl.OekoTempDataSet.Tables["Settings"].Rows[0]["VerboseLevel"] != DBNull.Value)
                FileDiagnoseRq.Instance.VerboseLevel = (VerboseLevel)oekoTempCtrl.OekoTempDataSet.Tables["Settings"].Rows[0]["VerboseLevel"];
            // Diagnoselevel entsprechend darstellen
            switch (FileDiagnoseRq.Instance.VerboseLevel)
            {
                // Mirror the restored level on the radio buttons; Checked set in code raises no
                // Click, so OnDiagLevelClick does not start or stop the diagnosis here.
                case VerboseLevel.Off:
                    rbDiagOff.Checked = true;
                    break;
                case VerboseLevel.Error:
                    rbDiagError.Checked = true;
                    break;
                case VerboseLevel.Warning:
                    rbDiagErrorWarning.Checked = true;
                    break;
                case VerboseLevel.Info:
                    rbDiagErrorWarningInfo.Checked = true;
                    break;
            }
            // Shows the Temperatures table at start; sender is the form and e is null, which the
            // handler does not use.
            mnuTemperatures_Click(this, null);
            #endregion

            rbHk1.Checked = true;
		}
        /// <summary>
        /// Builds one style per table with columns ID, Name and Value. In Temperatures the ID
        /// column gets width 0, so it is hidden, and the values are headed in degrees Celsius.
        /// Column headers are the German texts set here.
        /// </summary>
        protected void InitTableStyles()
        {
            #region Temperatures
            tsOekoTemp = new DataGridTableStyle();
            tsOekoTemp.MappingName = "Temperatures";

            DataGridColumnStyle cs = new DataGridTextBoxColumn();
            cs.MappingName = "ID";
            cs.Width = 0;
            tsOekoTemp.GridColumnStyles.Add(cs);

            cs = new DataGridTextBoxColumn();
            cs.MappingName = "Name";
            cs.HeaderText = "Bezeichnung";
            cs.Width = 155;
            tsOekoTemp.GridColumnStyles.Add(cs);

            cs = new DataGridTextBoxColumn();
            cs.MappingName = "Value";
            cs.HeaderText = "[°C]";
            tsOekoTemp.GridColumnStyles.Add(cs);

            dgOekoTemp.TableStyles.Add(tsOekoTemp);
            #endregion

            #region DigiOut
            tsDigiOut = new DataGridTableStyle();
            tsDigiOut.MappingName = "DigiOut";

            cs = new DataGridTextBoxColumn();
            cs.MappingName = "ID";
            cs.Width = 20;
            cs.HeaderText = "Nr.";
            tsDigiOut.GridColumnStyles.Add(cs);

            cs = new DataGridTextBoxColumn();
            cs.MappingName = "Name";
            cs.HeaderText = "Bezeichnung";
            cs.Width = 130;
            tsDigiOut.GridColumnStyles.Add(cs);

            cs = new DataGridTextBoxColumn();
            cs.MappingName = "Value";
            cs.Width = 60;
            cs.HeaderText = "An";
            tsDigiOut.GridColumnStyles.Add(cs);

            dgOekoTemp.TableStyles.Add(tsDigiOut);
            #endregion

            #region Parameter
            tsParams   = new DataGridTableStyle();
            tsParams.MappingName = "Parameter";

            cs = new DataGridTextBoxColumn();
            cs.MappingName = "ID";
            cs.HeaderText = "Nr.";
            cs.Width = 30;
            tsParams.GridColumnStyles.Add(cs);

            cs = new DataGridTextBoxColumn();
            cs.MappingName = "Name";
            cs.HeaderText = "Bezeichnung";
            cs.Width = 140;
            tsParams.GridColumnStyles.Add(cs);

            cs = new DataGridTextBoxColumn();
            cs.MappingName = "Value";
            cs.HeaderText = "Wert";
            cs.Width = 60;
            tsParams.GridColumnStyles.Add(cs);

            dgOekoTemp.TableStyles.Add(tsParams);
            #endregion
        }
        /// <summary>
        /// Shared exit path for mnuExitClicked and FormClosing. The FormClosing handler is removed
        /// first, because Application.Exit closes the form again and would otherwise call ShutDown
        /// a second time. The controller is detached from the form before Dispose. The current
        /// VerboseLevel is stored in the Settings row that the constructor reads it from.
        /// </summary>
        protected void ShutDown()
		{
            this.FormClosing -= new FormClosingEventHandler(this.FrmOekoTempWin_FormClosing);
            Application.DoEvents();
            oekoTempCtrl.SyncControl = null;
            oekoTempCtrl.OnOekoTempEvent -= oekoTempControl_OnOekoTempEvent;
            oekoTempCtrl.OekoTempDataSet.Tables["Settings"].Rows[0]["VerboseLevel"] = FileDiagnoseRq.Instance.VerboseLevel;
            oekoTempCtrl.Dispose();
            FileDiagnoseRq.Instance.Stop();
            
            Application.Exit();
		}
        /// <summary>
        /// Copies the controller's values for selectedHK into the HK tab. Setting a slider to a
        /// different Value raises ValueChanged, so trb_ValueChanged also sends that offset. Setting
        /// cbVacOnOf.Checked to a new state raises CheckedChanged and runs VacationOnOffClicked.
        /// Radio buttons only raise CheckedChanged, not Click, so mode changes are not sent back.
        /// </summary>
        protected void UpdateHKControls()
        {
            trbOffsetDay.Value = oekoTempCtrl.GetDayOffset(selectedHK);
            trbOffsetNight.Value = oekoTempCtrl.GetNightOffset(selectedHK);

            int j;
            // The boiler setting is one global parameter at cBoilerIdx, not per HK; values 0 to 4
            // select a button, and any other value leaves the buttons unchanged.
            switch(oekoTempCtrl.Parameter[OekoTempValues.cBoilerIdx])
            {
                case 0:
                    rbKesselAus.Checked = true;
                    break;
                case 1:
                    rbKesselHK.Checked = true;
                    break;
                case 2:
                    rbKesselWW.Checked = true;
                    break;
                case 3:
                    rbKesselWWHK.Checked = true;
                    break;
                case 4:
                    rbKesselSperre.Checked = true;
                    break;
            }

            j = oekoTempCtrl.GetPartySetting(selectedHK);
            switch (j)
            {
                case 0:
                    rbParty_Off.Checked = true;
                    break;
                case 1:
                    rbParty_Day.Checked = true;
                    break;
                case 2:
                    rbParty_Night.Checked = true;
                    break;
                case 3:
                    rbParty_DayWindow.Checked = true;
                    break;
                case 4:
                    rbParty_NightWindow.Checked = true;
                    break;
            }
            // Values 0 to 3 are fixed modes, and anything higher is the level itself. For example,
            // 12 checks rbOnOff_Level and moves trbLevel to 12. The value must lie within
            // trbLevel's range of 4 to 30, or setting Value throws.
            j = oekoTempCtrl.GetOnOffSetting(selectedHK);
            switch (j)
            {
                case 0:
                    rbOnOff_Off.Checked = true;
                    break;
                case 1:
                    rbOnOff_AntiFreez.Checked = true;
                    break;
                case 2:
                    rbOnOff_OverPlus.Checked = true;
                    break;
                case 3:
                    rbOnOff_AlwaysOn.Checked = true;
                    break;
                case 4:
                    rbOnOff_Level.Checked = true;
                    trbLevel.Value = 4;
                    break;
                default:
                    rbOnOff_Level.Checked = true;
                    trbLevel.Value = j;
                    break;
            }
            cbVacOnOf.Checked = oekoTempCtrl.GetVacationSetting(selectedHK);
        }
        #endregion

        #region Eventhandler
        /// <summary>
        /// Called for each controller event. A wait cursor set by mnuReadParams_Click is reset here
        /// once data arrives. Data is synced into the DataSet before the grid refresh and
        /// UpdateHKControls, so both show the new values.
        /// </summary>
        private void oekoTempControl_OnOekoTempEvent(object sender, EventArgs e)
        {
            if (Cursor.Current == Cursors.WaitCursor)
                Cursor.Current = Cursors.Default;

            oekoTempCtrl.DoSyncWork();
            dgOekoTemp.Refresh();

            #region Statusanzeige
            // Time encoded as HHMM; 9:07 gives 907, which is padded once to "0907".
            int iTime = 100 * oekoTempCtrl.ActualData.Uhrzeit.Hours
                + oekoTempCtrl.ActualData.Uhrzeit.Minutes;
            string s = iTime.ToString();
            if (s.Length < 4)
                s = "0" + s;
            #endregion

            UpdateHKControls();

            // Life sign: the first event turns the default color LightPink, then each event
            // toggles between LightPink and LightGreen.
            if (mnuLifeSign.BackColor == Color.LightPink)
                mnuLifeSign.BackColor = Color.LightGreen;
            else
                mnuLifeSign.BackColor = Color.LightPink;

        }
        /// <summary>
        /// Each message becomes its own line in the diagnosis box.
        /// </summary>
        private void FDiagnose_OnDiagMessage(object sender, string message)
        {
            rtxtDiag.AppendText(message + "\r\n");
        }
        private void FrmOekoTempWin_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			ShutDown();
		}
        /// <summary>
        /// SyncControl is set before Start so messages can be delivered through this form as soon
        /// as the diagnosis runs.
        /// </summary>
        private void FrmOekoTempWin_Load(object sender, EventArgs e)
        {
            FileDiagnoseRq.Instance.SyncControl = this;
            FileDiagnoseRq.Instance.OnDiagMessage += new MessageHandler(FDiagnose_OnDiagMessage);
            FileDiagnoseRq.Instance.Start();
        }
        private void OnDiagLevelClick(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            // Tag 0 stops the diagnosis; 1 to 3 start it and set Error, Warning or Info. Any other
            // Tag is ignored.
            int i = Convert.ToInt32(rb.Tag);
            switch (i)
            {
                case 0:
                    FileDiagnoseRq.Instance.Stop();
                    FileDiagnoseRq.Instance.VerboseLevel = VerboseLevel.Off;
                    break;
                case 1:
                    FileDiagnoseRq.Instance.Start();
                    FileDiagnoseRq.Instance.VerboseLevel = VerboseLevel.Error;
                    break;
                case 2:
                    FileDiagnoseRq.Instance.Start();
                    FileDiagnoseRq.Instance.VerboseLevel = VerboseLevel.Warning;
                    break;
                case 3:
                    FileDiagnoseRq.Instance.Start();
                    FileDiagnoseRq.Instance.VerboseLevel = VerboseLevel.Info;
                    break;
                default:
                    break;
            }
        }
        private void SetOekoTempTime(object sender, EventArgs e)
        {
            // Parameter 0 holds the PC time as HHMM; at 14:05 it becomes 1405. The whole parameter
            // set is then written.
            oekoTempCtrl.Parameter[0] = 100 * DateTime.Now.Hour + DateTime.Now.Minute;
            Task tWrPm = oekoTempCtrl.WriteParameter();
            tWrPm.OnDoneEvent += ParamSendDone;
            tbCtrlMain.Enabled = false;
        }
        private void VacationOnOffClicked(object sender, EventArgs e)
        {
            // Also runs when UpdateHKControls changes the box, since it is wired to
            // CheckedChanged.
            Task task = oekoTempCtrl.SetVacationSetting(selectedHK, cbVacOnOf.Checked);
            task.OnDoneEvent += ParamSendDone;
            tbCtrlMain.Enabled = false;
        }
        private void rbHk_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            // CheckedChanged fires for the button being cleared as well; only the newly checked
            // one changes the selection. Tag 1 makes the tab "Heizkreis 2".
            if (rb.Checked)
            {
                selectedHK = Convert.ToInt32(rb.Tag);
                tbpgHK.Text = "Heizkreis " + (selectedHK + 1).ToString();
                UpdateHKControls();
            }
        }
        private void trb_ValueChanged(object sender, EventArgs e)
        {
            TrackBar trb = sender as TrackBar;
            // The Tag selects the target: 0 is the day offset, 1 the night offset, 2 the level.
            // The level is only sent while rbOnOff_Level is checked; otherwise only the label
            // changes. These sends do not disable the tabs.
            int i = Convert.ToInt32(trb.Tag);
            Task task = null;
            switch (i)
            {
                case 0:
                    lblOffset_DayValue.Text = trb.Value.ToString();
                    task = oekoTempCtrl.SetDayOffset(selectedHK, trb.Value);
                    break;
                case 1:
                    lblOffset_NightValue.Text = trb.Value.ToString();
                    task = oekoTempCtrl.SetNightOffset(selectedHK, trb.Value);
                    break;
                case 2:
                    lblLevelVal.Text = trb.Value.ToString();
                    if (rbOnOff_Level.Checked)
                        task = oekoTempCtrl.SetOnOffSetting(selectedHK, trb.Value);
                    break;
            }
            if (task != null)
                task.OnDoneEvent += ParamSendDone;
        }
        private void btnReadParams_Click(object sender, System.EventArgs e)
        {
            oekoTempCtrl.ReadParameter();
        }
        private void btnWriteParams_Click(object sender, System.EventArgs e)
        {
            Task tWrPm = oekoTempCtrl.WriteParameter();
            tWrPm.OnDoneEvent += ParamSendDone;
            tbCtrlMain.Enabled = false;
        }
        // Mono's DataGrid can't follow a DataMember change while bound and names every BindingSource list
        // "DataRowView": rebind the grid and give the table's style the list name the grid looks for
        private void ShowTable(string dataMember, DataGridTableStyle tableStyle)
        {
            dgOekoTemp.DataSource = null;
            bdsOekoTemp.DataMember = dataMember;
            dgOekoTemp.DataSource = bdsOekoTemp;
            dgOekoTemp.TableStyles.Clear();
            tableStyle.MappingName = ((ITypedList)bdsOekoTemp).GetListName(null);
            dgOekoTemp.TableStyles.Add(tableStyle);
        }
        /// <summary>
        /// Output table; the parameter menus are disabled because they only apply to the Parameter
        /// table.
        /// </summary>
        private void mnuDigiOut_Click(object sender, System.EventArgs e)
        {
            ShowTable("DigiOut", tsDigiOut);
            tbpgDataSet.Text = "Ausgänge";
            dgOekoTemp.ContextMenu = null;
            mnuParameter.Enabled = false;
            mnuFile.Enabled = false;
            dgOekoTemp.Refresh();
        }
        /// <summary>
        /// The only view that enables the parameter transfer and file menus.
        /// </summary>
        private void mnuParam_Click(object sender, System.EventArgs e)
        {
            ShowTable("Parameter", tsParams);
            tbpgDataSet.Text = "Parameter";
            dgOekoTemp.ContextMenu = null;
            mnuParameter.Enabled = true;
            mnuFile.Enabled = true;
            dgOekoTemp.Refresh();
        }
        private void mnuTemperatures_Click(object sender, System.EventArgs e)
        {
            ShowTable("Temperatures", tsOekoTemp);
            tbpgDataSet.Text = "Temperaturen";
            dgOekoTemp.ContextMenu = null;
            mnuParameter.Enabled = false;
            mnuFile.Enabled = false;
            dgOekoTemp.Refresh();
        }
        /// <summary>
        /// Maps the checked button to the controller code: 0 to 3 for fixed modes, or the trbLevel
        /// value of 4 to 30 for level mode. For example, level mode with the slider at 20 sends 20.
        /// If no button is checked, i stays -1 and nothing is sent.
        /// </summary>
        private void rbOnOffClicked(object sender, System.EventArgs e)
        {
            int i = -1;

            if (rbOnOff_Off.Checked)
                i = 0;
            else if (rbOnOff_AntiFreez.Checked)
                i = 1;
            else if (rbOnOff_OverPlus.Checked)
                i = 2;
            else if (rbOnOff_AlwaysOn.Checked)
                i = 3;
            else if (rbOnOff_Level.Checked)
                i = trbLevel.Value;

            if (i >= 0)
            {
                Task task = oekoTempCtrl.SetOnOffSetting(selectedHK, i);
                task.OnDoneEvent += ParamSendDone;
                tbCtrlMain.Enabled = false;
            }
        }
        /// <summary>
        /// Party codes run 0 to 4 in button order, the same mapping UpdateHKControls reads back.
        /// </summary>
        private void rbPartyClicked(object sender, System.EventArgs e)
        {
            int i = -1;

            if (rbParty_Off.Checked)
                i = 0;
            else if (rbParty_Day.Checked)
                i = 1;
            else if (rbParty_Night.Checked)
                i = 2;
            else if (rbParty_DayWindow.Checked)
                i = 3;
            else if (rbParty_NightWindow.Checked)
                i = 4;

            if (i >= 0)
            {
                Task task = oekoTempCtrl.SetPartySetting(selectedHK, i);
                task.OnDoneEvent += ParamSendDone;
                tbCtrlMain.Enabled = false;
            }
        }
        private void mnuExitClicked(object sender, System.EventArgs e)
        {
            ShutDown();
        }
        /// <summary>
        /// Port name is stored in the Settings row so the next constructor run preselects it. Pages
        /// are added back in tbpgList order, the data page is selected, and then the start page is
        /// removed so it cannot be used again.
        /// </summary>
        private void btnStart_Click(object sender, System.EventArgs e)
        {
            oekoTempCtrl.SerialPort.PortName = cbxComPort.Text;
            oekoTempCtrl.OekoTempDataSet.Tables["Settings"].Rows[0]["ComPort"] = cbxComPort.Text;
            oekoTempCtrl.SyncControl = this;
            oekoTempCtrl.Start();
            foreach (TabPage tbpg in tbpgList)
            {
                tbCtrlMain.TabPages.Add(tbpg);
            }
            tbCtrlMain.SelectedTab = tbpgDataSet;
            tbCtrlMain.TabPages.Remove(tbpgStart);
            oekoTempCtrl.ReadParameter();
        }
        private void cMnuWriteParamFile_Click(object sender, System.EventArgs e)
        {
            saveFileDialog.DefaultExt = ".xml";
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                oekoTempCtrl.OekoTempDataSet.Tables["Parameter"].WriteXml(saveFileDialog.FileName);
            }
        }
        private void cMnuReadParamFile_Click(object sender, System.EventArgs e)
        {
            openFileDialog.DefaultExt = ".xml";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                oekoTempCtrl.OekoTempDataSet.Tables["Parameter"].Clear();
                oekoTempCtrl.OekoTempDataSet.Tables["Parameter"].ReadXml(openFileDialog.FileName);
            }
        }
        private void cMnuLWriteParamsToOekotemp_Click(object sender, System.EventArgs e)
        {
            Task tWrPm = oekoTempCtrl.WriteParameter();
            tWrPm.OnDoneEvent += ParamSendDone;
            tbCtrlMain.Enabled = false;
        }

        private void cMnuReadParamsFromOekotemp_Click(object sender, System.EventArgs e)
        {
            oekoTempCtrl.ReadParameter();
        }

        /// <summary>
        /// Saves only the Parameter table as XML to the chosen file; DoEvents lets the closed
        /// dialog repaint before the wait cursor appears.
        /// </summary>
        private void mnuSaveParamFile_Click(object sender, System.EventArgs e)
        {
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                Application.DoEvents();
                Cursor.Current = Cursors.WaitCursor;
                oekoTempCtrl.OekoTempDataSet.Tables["Parameter"].WriteXml(saveFileDialog.FileName);
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The table is cleared first so it holds only the rows read from the file.
        /// </summary>
        private void mnuLoadParamFile_Click(object sender, System.EventArgs e)
        {
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                Cursor.Current = Cursors.WaitCursor;
                Application.DoEvents();
                oekoTempCtrl.OekoTempDataSet.Tables["Parameter"].Clear();
                oekoTempCtrl.OekoTempDataSet.Tables["Parameter"].ReadXml(openFileDialog.FileName);
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The wait cursor stays until the next OnOekoTempEvent restores it.
        /// </summary>
        private void mnuReadParams_Click(object sender, System.EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
            oekoTempCtrl.ReadParameter();
        }

        private void mnuSendParams_Click(object sender, System.EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            Task tWrPm = oekoTempCtrl.WriteParameter();
            tWrPm.OnDoneEvent += ParamSendDone;
            tbCtrlMain.Enabled = false;
        }
        /// <summary>
        /// Shared completion handler for sent settings: it re-enables the tabs disabled while the
        /// task was pending.
        /// </summary>
        private void ParamSendDone(object sender, EventArgs e)
        {
            tbCtrlMain.Enabled = true;
        }
        /// <summary>
        /// Queued directly with AddTask; the tabs stay enabled, and the result goes to
        /// Process24hData.
        /// </summary>
        private void btnReq24hData_Click(object sender, EventArgs e)
        {
            Task tGet24h = new Task(TaskType.Read24hData);
            tGet24h.OnDoneEvent += Process24hData;
            oekoTempCtrl.AddTask(tGet24h);
        }
        private void Process24hData(object sender, EventArgs e)
        {
            Task tDone = sender as Task;
            OekoTempCmd c = tDone.Cmd;
            double dt = (tDone.DoneTime - tDone.TimeStamp).TotalSeconds;
            int i = (int)tDone.Cmd.Length;
            byte[] buffer = tDone.Cmd.GetBuffer();
        }

        /// <summary>
        /// Writes the boiler code 0 to 4 into the shared parameter array, then queues a write task
        /// followed by a read task. Only the read task re-enables the tabs, so the UI unlocks after
        /// the values have been read back.
        /// </summary>
        private void rbBoilerClicked(object sender, EventArgs e)
        {
            int i = -1;

            if (rbKesselAus.Checked)
            {
                i = 0;
            }
            else if (rbKesselHK.Checked)
            {
                i = 1;
            }
            else if (rbKesselWW.Checked)
            {
                i = 2;
            }
            else if (rbKesselWWHK.Checked)
            {
                i = 3;
            }
            else if (rbKesselSperre.Checked)
            {
                i = 4;
            }

            if (i >= 0)
            {
                oekoTempCtrl.Parameter[OekoTempValues.cBoilerIdx] = i;
                Task task = new Task(TaskType.WriteParameter);
                oekoTempCtrl.AddTask(task);
                task = new Task(TaskType.ReadParameter);
                task.OnDoneEvent += ParamSendDone;
                oekoTempCtrl.AddTask(task);
                tbCtrlMain.Enabled = false;
            }
        }
        #endregion
	}
}
