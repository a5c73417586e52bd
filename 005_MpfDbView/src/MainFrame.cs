/*
 * Main window of a desktop viewer that queries batch and action records, shows them in linked
 * lists and detail tabs, and runs execute or delete commands against a chosen transaction server.
 * Main loads Settings before building the frame, because the constructor and restoreSettings read
 * them; closing writes them back. User actions turn the filter or the selected IDs into text
 * through MpfQuery and hand it to a SqlXmlLoader, which reports back through the
 * SqlXmlLoaderEventHandler members. A finished query is kept in MpfQuery.xmlCurrentBMResult, and
 * loadControls fills the batch list from it. Selection changes then update the action list, the
 * detail tabs and setControlState, while a background thread animates an owner-drawn progress
 * panel through iProgressState.
 */
namespace MpfDbView
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Threading;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;
	using System.Xml;

	/// <summary>
	/// Implements SqlXmlLoaderEventHandler so that the loader it owns can report the start, result
	/// and failure of queries and commands back to it.
	/// </summary>
	public class MainFrame : System.Windows.Forms.Form, SqlXmlLoaderEventHandler
	{
		/// <summary>
		/// Runs the queries and commands. When StartQuery or StartCommand returns false, startQuery
		/// and startCommand offer to cancel the running operation and try again.
		/// </summary>
		private SqlXmlLoader loader;

		private System.Windows.Forms.TabControl tabControlMain;
		private System.Windows.Forms.TabPage tabPageBatchManager;
		private System.Windows.Forms.TabPage tabPageAudit;
		private System.Windows.Forms.TabControl tabControlBatchManager;
		private System.Windows.Forms.TabPage tabPageBMQuery;
		private System.Windows.Forms.TabPage tabPageBMBatchDetail;
		private System.Windows.Forms.TabPage tabPageBMActionDetail;
		private System.Windows.Forms.Panel panelBMQueryBase;
		private System.Windows.Forms.Splitter splitterBMQueryBatchesBase;
		private System.Windows.Forms.Panel panelBMBatchesBase;
		private System.Windows.Forms.Splitter splitterBMBatchesActionsBase;
		private System.Windows.Forms.Panel panelBMActionsBase;
		private System.Windows.Forms.Panel panelBMQueryControls;
		private System.Windows.Forms.Panel panelBMQueryFilter;
		private System.Windows.Forms.Panel panelBMBatchesControls;
		private System.Windows.Forms.Panel panelBMBatchesList;
		private System.Windows.Forms.Panel panelBMActionsControls;
		private System.Windows.Forms.Panel panelBMActionsList;
		/// <summary>
		/// Built in the constructor rather than in InitializeComponent, from
		/// MpfQuery.BatchManagerFilterDescription; its Value is the XML filter that
		/// OnBMRetrieveRecords extends and sends.
		/// </summary>
		private Filter filterBM;
		private System.Windows.Forms.Panel panelBMBatchDetailControlsBase;
		private System.Windows.Forms.Splitter splitterBMBatchesResponceBase;
		private System.Windows.Forms.Panel panelBMBatchDetailResponse;
		private System.Windows.Forms.Panel panelBatchDetailControls;
		private System.Windows.Forms.Panel panelBMBatchDetail;
		private System.Windows.Forms.Panel panelBMActionDetailControlsBase;
		private System.Windows.Forms.Splitter splitterBMActionDetailRequestBase;
		private System.Windows.Forms.Panel panelBMActionRequest;
		private System.Windows.Forms.Splitter splitterBMActionRequestResponceBase;
		private System.Windows.Forms.Panel panelBMActionResponse;
		private System.Windows.Forms.Panel panelBMActionDetailControls;
		private System.Windows.Forms.Panel panelBMActionDetail;
		private System.Windows.Forms.Button buttonBMRetrieveRecords;
		private System.Windows.Forms.Button buttonBMClearFilter;
		private System.Windows.Forms.CheckBox checkBoxBMAllRecords;
		private System.Windows.Forms.CheckBox checkBoxBMAllBatches;
		private System.Windows.Forms.TextBox textBoxBMPageSize;
		private System.Windows.Forms.Label labelBMShowFirst;
		private System.Windows.Forms.Button buttonBMExecuteBatches;
		private System.Windows.Forms.Button buttonBMDeleteBatches;
		private System.Windows.Forms.Button buttonBMExecuteActions;
		private System.Windows.Forms.Button buttonBMDeleteActions;
		private System.Windows.Forms.ListView listViewBMBatch;
		private System.Windows.Forms.ListView listViewBMAction;
		private System.Windows.Forms.Button buttonBMPrevBatch;
		private System.Windows.Forms.Button buttonBMNextBatch;
		private System.Windows.Forms.ListView listViewBMBatchDetail;
		private System.Windows.Forms.GroupBox groupBoxBMBatchResponse;
		private System.Windows.Forms.TextBox textBoxBMBatchResponse;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.Panel panelBase;
		private System.Windows.Forms.Button buttonBMPrevAction;
		private System.Windows.Forms.Button buttonBMNextAction;
		private System.Windows.Forms.ListView listViewBMActionDetail;
		private System.Windows.Forms.GroupBox groupBoxBMActionRequest;
		private System.Windows.Forms.GroupBox groupBoxBMActionResponse;
		private System.Windows.Forms.TextBox textBoxBMActionRequest;
		private System.Windows.Forms.TextBox textBoxBMActionResponse;
		private System.Windows.Forms.StatusBarPanel statusBarPanelStatus;
		private System.Windows.Forms.StatusBarPanel statusBarPanelProgress;
		private System.Windows.Forms.StatusBarPanel statusBarPanelEmpty;
		private System.Windows.Forms.GroupBox groupBoxServer;
		private System.Windows.Forms.GroupBox groupBoxConfigurationServer;
		private System.Windows.Forms.TextBox textBoxConfigServer;
		private System.Windows.Forms.Button buttonTranServerList;
		private System.Windows.Forms.GroupBox groupBoxTranServer;
		private System.Windows.Forms.ListBox listBoxTranServer;
		private System.Windows.Forms.Button buttonConnectTranServer;
		private System.Windows.Forms.Label labelBMConnected;
		private System.Windows.Forms.TextBox textBoxBMCurrentTranServer;
		private System.Windows.Forms.GroupBox groupBoxBMColumns;
		private System.Windows.Forms.GroupBox groupBoxBMBatchColumns;
		private System.Windows.Forms.GroupBox groupBoxBMActionColumn;
		private System.Windows.Forms.ListBox listBoxBMBatchAllColumn;
		private System.Windows.Forms.ListBox listBoxBMBatchVisibleColumn;
		private System.Windows.Forms.Button buttonBMBatchAddColumn;
		private System.Windows.Forms.Button buttonBMBatchRemoveColumn;
		private System.Windows.Forms.ListBox listBoxBMActionAllColumn;
		private System.Windows.Forms.ListBox listBoxBMActionVisibleColumn;
		private System.Windows.Forms.Button buttonBMActionAddColumn;
		private System.Windows.Forms.Button buttonBMActionRemoveColumn;
		private System.Windows.Forms.Button buttonBMColumnsApply;
		private System.Windows.Forms.Button buttonBMColumnsCancel;
		private System.Windows.Forms.TabControl tabControlSettings;
		private System.Windows.Forms.TabPage tabPageSettingsConnection;
		private System.Windows.Forms.TabPage tabPageSettingsBMColumns;
		private System.Windows.Forms.Button buttonBMBatchUpColumn;
		private System.Windows.Forms.Button buttonBMBatchDownColumn;
		private System.Windows.Forms.Button buttonBMActionUpColumn;
		private System.Windows.Forms.Button buttonBMActionDownColumn;

		/// <summary>
		/// Designer container, disposed in Dispose; the frame adds no components to it itself.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Edits the Batch List and Action List column sets of Settings.batchManager through the
		/// paired list boxes on the Settings tab; Apply calls Commit and Cancel calls Rollback.
		/// </summary>
		private ColumnEditor columnEditorBMBatch;
		private ColumnEditor columnEditorBMAction;
		private System.Windows.Forms.StatusBarPanel statusBarPanelBMBatch;
		private System.Windows.Forms.StatusBarPanel statusBarPanelBMAction;
		private System.Windows.Forms.ContextMenu contextMenuBMList;
		private System.Windows.Forms.MenuItem menuItemBMListCopy;
		private System.Windows.Forms.Button buttonBMColumnsLoadDefault;
		private System.Windows.Forms.TabPage tabPageSettings;

        /// <summary>
        /// Null whenever no progress animation runs; startRunningProgress creates it only when
        /// null, and stopRunningProgress resets it, so at most one animation thread exists.
        /// </summary>
        private Thread threadProgress = null;
        /// <summary>
        /// Written by the progress thread and read by OnDrawStatusBar as a percentage from 0 to 99
        /// of the panel width to fill.
        /// </summary>
        private int iProgressState = 0;
        /// <summary>
        /// Created on the first run of runProgress; until then OnDrawStatusBar draws nothing.
        /// </summary>
        private SolidBrush brushProgress = null;
		public MainFrame()
		{
			// Must run first: the loader below takes this.Text, which InitializeComponent sets,
			// and every later step uses controls it creates.
			InitializeComponent();
			loader = new SqlXmlLoader(this, this.Text);

			this.SuspendLayout();
			// The filter control is docked to fill its panel and scrolls when its fields do not
			// fit.
			filterBM = new MpfDbView.Filter(MpfQuery.BatchManagerFilterDescription);
			panelBMQueryFilter.Controls.Add(filterBM);
			filterBM.Dock = DockStyle.Fill;
			filterBM.AutoScroll = true;

			// Reads the Settings loaded in Main, so the column layouts are in place before the
			// editors below are built on the same column definitions.
			restoreSettings();
			
			columnEditorBMBatch	= new ColumnEditor(Settings.batchManager.BatchList, listBoxBMBatchAllColumn, listBoxBMBatchVisibleColumn);
			columnEditorBMAction	= new ColumnEditor(Settings.batchManager.ActionList, listBoxBMActionAllColumn, listBoxBMActionVisibleColumn);

			this.ResumeLayout(false);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only a managed dispose releases the designer components; the base class then
			// releases the form itself.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainFrame));
			this.tabControlMain = new System.Windows.Forms.TabControl();
			this.tabPageBatchManager = new System.Windows.Forms.TabPage();
			this.tabControlBatchManager = new System.Windows.Forms.TabControl();
			this.tabPageBMQuery = new System.Windows.Forms.TabPage();
			this.panelBMActionsBase = new System.Windows.Forms.Panel();
			this.panelBMActionsList = new System.Windows.Forms.Panel();
			this.listViewBMAction = new System.Windows.Forms.ListView();
			this.contextMenuBMList = new System.Windows.Forms.ContextMenu();
			this.menuItemBMListCopy = new System.Windows.Forms.MenuItem();
			this.panelBMActionsControls = new System.Windows.Forms.Panel();
			this.buttonBMDeleteActions = new System.Windows.Forms.Button();
			this.buttonBMExecuteActions = new System.Windows.Forms.Button();
			this.splitterBMBatchesActionsBase = new System.Windows.Forms.Splitter();
			this.panelBMBatchesBase = new System.Windows.Forms.Panel();
			this.panelBMBatchesList = new System.Windows.Forms.Panel();
			this.listViewBMBatch = new System.Windows.Forms.ListView();
			this.panelBMBatchesControls = new System.Windows.Forms.Panel();
			this.buttonBMDeleteBatches = new System.Windows.Forms.Button();
			this.buttonBMExecuteBatches = new System.Windows.Forms.Button();
			this.splitterBMQueryBatchesBase = new System.Windows.Forms.Splitter();
			this.panelBMQueryBase = new System.Windows.Forms.Panel();
			this.panelBMQueryFilter = new System.Windows.Forms.Panel();
			this.panelBMQueryControls = new System.Windows.Forms.Panel();
			this.checkBoxBMAllBatches = new System.Windows.Forms.CheckBox();
			this.labelBMShowFirst = new System.Windows.Forms.Label();
			this.textBoxBMPageSize = new System.Windows.Forms.TextBox();
			this.checkBoxBMAllRecords = new System.Windows.Forms.CheckBox();
			this.buttonBMClearFilter = new System.Windows.Forms.Button();
			this.buttonBMRetrieveRecords = new System.Windows.Forms.Button();
			this.tabPageBMBatchDetail = new System.Windows.Forms.TabPage();
			this.panelBMBatchDetailResponse = new System.Windows.Forms.Panel();
			this.groupBoxBMBatchResponse = new System.Windows.Forms.GroupBox();
			this.textBoxBMBatchResponse = new System.Windows.Forms.TextBox();
			this.splitterBMBatchesResponceBase = new System.Windows.Forms.Splitter();
			this.panelBMBatchDetailControlsBase = new System.Windows.Forms.Panel();
			this.panelBMBatchDetail = new System.Windows.Forms.Panel();
			this.listViewBMBatchDetail = new System.Windows.Forms.ListView();
			this.panelBatchDetailControls = new System.Windows.Forms.Panel();
			this.buttonBMNextBatch = new System.Windows.Forms.Button();
			this.buttonBMPrevBatch = new System.Windows.Forms.Button();
			this.tabPageBMActionDetail = new System.Windows.Forms.TabPage();
			this.panelBMActionResponse = new System.Windows.Forms.Panel();
			this.groupBoxBMActionResponse = new System.Windows.Forms.GroupBox();
			this.textBoxBMActionResponse = new System.Windows.Forms.TextBox();
			this.splitterBMActionRequestResponceBase = new System.Windows.Forms.Splitter();
			this.panelBMActionRequest = new System.Windows.Forms.Panel();
			this.groupBoxBMActionRequest = new System.Windows.Forms.GroupBox();
			this.textBoxBMActionRequest = new System.Windows.Forms.TextBox();
			this.splitterBMActionDetailRequestBase = new System.Windows.Forms.Splitter();
			this.panelBMActionDetailControlsBase = new System.Windows.Forms.Panel();
			this.panelBMActionDetail = new System.Windows.Forms.Panel();
			this.listViewBMActionDetail = new System.Windows.Forms.ListView();
			this.panelBMActionDetailControls = new System.Windows.Forms.Panel();
			this.buttonBMNextAction = new System.Windows.Forms.Button();
			this.buttonBMPrevAction = new System.Windows.Forms.Button();
			this.tabPageAudit = new System.Windows.Forms.TabPage();
			this.tabPageSettings = new System.Windows.Forms.TabPage();
			this.tabControlSettings = new System.Windows.Forms.TabControl();
			this.tabPageSettingsConnection = new System.Windows.Forms.TabPage();
			this.groupBoxServer = new System.Windows.Forms.GroupBox();
			this.groupBoxTranServer = new System.Windows.Forms.GroupBox();
			this.textBoxBMCurrentTranServer = new System.Windows.Forms.TextBox();
			this.labelBMConnected = new System.Windows.Forms.Label();
			this.listBoxTranServer = new System.Windows.Forms.ListBox();
			this.buttonConnectTranServer = new System.Windows.Forms.Button();
			this.groupBoxConfigurationServer = new System.Windows.Forms.GroupBox();
			this.buttonTranServerList = new System.Windows.Forms.Button();
			this.textBoxConfigServer = new System.Windows.Forms.TextBox();
			this.tabPageSettingsBMColumns = new System.Windows.Forms.TabPage();
			this.groupBoxBMColumns = new System.Windows.Forms.GroupBox();
			this.buttonBMColumnsLoadDefault = new System.Windows.Forms.Button();
			this.buttonBMColumnsCancel = new System.Windows.Forms.Button();
			this.buttonBMColumnsApply = new System.Windows.Forms.Button();
			this.groupBoxBMBatchColumns = new System.Windows.Forms.GroupBox();
			this.buttonBMBatchDownColumn = new System.Windows.Forms.Button();
			this.buttonBMBatchUpColumn = new System.Windows.Forms.Button();
			this.buttonBMBatchRemoveColumn = new System.Windows.Forms.Button();
			this.buttonBMBatchAddColumn = new System.Windows.Forms.Button();
			this.listBoxBMBatchVisibleColumn = new System.Windows.Forms.ListBox();
			this.listBoxBMBatchAllColumn = new System.Windows.Forms.ListBox();
			this.groupBoxBMActionColumn = new System.Windows.Forms.GroupBox();
			this.buttonBMActionDownColumn = new System.Windows.Forms.Button();
			this.buttonBMActionUpColumn = new System.Windows.Forms.Button();
			this.buttonBMActionRemoveColumn = new System.Windows.Forms.Button();
			this.buttonBMActionAddColumn = new System.Windows.Forms.Button();
			this.listBoxBMActionVisibleColumn = new System.Windows.Forms.ListBox();
			this.listBoxBMActionAllColumn = new System.Windows.Forms.ListBox();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.statusBarPanelStatus = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelBMBatch = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelBMAction = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelProgress = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelEmpty = new System.Windows.Forms.StatusBarPanel();
			this.panelBase = new System.Windows.Forms.Panel();
			this.tabControlMain.SuspendLayout();
			this.tabPageBatchManager.SuspendLayout();
			this.tabControlBatchManager.SuspendLayout();
			this.tabPageBMQuery.SuspendLayout();
			this.panelBMActionsBase.SuspendLayout();
			this.panelBMActionsList.SuspendLayout();
			this.panelBMActionsControls.SuspendLayout();
			this.panelBMBatchesBase.SuspendLayout();
			this.panelBMBatchesList.SuspendLayout();
			this.panelBMBatchesControls.SuspendLayout();
			this.panelBMQueryBase.SuspendLayout();
			this.panelBMQueryControls.SuspendLayout();
			this.tabPageBMBatchDetail.SuspendLayout();
			this.panelBMBatchDetailResponse.SuspendLayout();
			this.groupBoxBMBatchResponse.SuspendLayout();
			this.panelBMBatchDetailControlsBase.SuspendLayout();
			this.panelBMBatchDetail.SuspendLayout();
			this.panelBatchDetailControls.SuspendLayout();
			this.tabPageBMActionDetail.SuspendLayout();
			this.panelBMActionResponse.SuspendLayout();
			this.groupBoxBMActionResponse.SuspendLayout();
			this.panelBMActionRequest.SuspendLayout();
			this.groupBoxBMActionRequest.SuspendLayout();
			this.panelBMActionDetailControlsBase.SuspendLayout();
			this.panelBMActionDetail.SuspendLayout();
			this.panelBMActionDetailControls.SuspendLayout();
			this.tabPageSettings.SuspendLayout();
			this.tabControlSettings.SuspendLayout();
			this.tabPageSettingsConnection.SuspendLayout();
			this.groupBoxServer.SuspendLayout();
			this.groupBoxTranServer.SuspendLayout();
			this.groupBoxConfigurationServer.SuspendLayout();
			this.tabPageSettingsBMColumns.SuspendLayout();
			this.groupBoxBMColumns.SuspendLayout();
			this.groupBoxBMBatchColumns.SuspendLayout();
			this.groupBoxBMActionColumn.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelStatus)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelBMBatch)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelBMAction)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelProgress)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelEmpty)).BeginInit();
			this.panelBase.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControlMain
			// 
			this.tabControlMain.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.tabPageBatchManager,
            this.tabPageAudit,
            this.tabPageSettings});
			this.tabControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControlMain.Name = "tabControlMain";
			this.tabControlMain.SelectedIndex = 0;
			this.tabControlMain.Size = new System.Drawing.Size(696, 480);
			this.tabControlMain.TabIndex = 1;
			// 
			// tabPageBatchManager
			// 
			this.tabPageBatchManager.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.tabControlBatchManager});
			this.tabPageBatchManager.Location = new System.Drawing.Point(4, 22);
			this.tabPageBatchManager.Name = "tabPageBatchManager";
			this.tabPageBatchManager.Size = new System.Drawing.Size(688, 454);
			this.tabPageBatchManager.TabIndex = 0;
			this.tabPageBatchManager.Text = "Batch Manager Database";
			this.tabPageBatchManager.ToolTipText = "Batch Manager Database browser and editor";
			// 
			// tabControlBatchManager
			// 
			this.tabControlBatchManager.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.tabPageBMQuery,
            this.tabPageBMBatchDetail,
            this.tabPageBMActionDetail});
			this.tabControlBatchManager.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControlBatchManager.Name = "tabControlBatchManager";
			this.tabControlBatchManager.SelectedIndex = 0;
			this.tabControlBatchManager.Size = new System.Drawing.Size(688, 454);
			this.tabControlBatchManager.TabIndex = 0;
			// 
			// tabPageBMQuery
			// 
			this.tabPageBMQuery.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.panelBMActionsBase,
            this.splitterBMBatchesActionsBase,
            this.panelBMBatchesBase,
            this.splitterBMQueryBatchesBase,
            this.panelBMQueryBase});
			this.tabPageBMQuery.Location = new System.Drawing.Point(4, 22);
			this.tabPageBMQuery.Name = "tabPageBMQuery";
			this.tabPageBMQuery.Size = new System.Drawing.Size(680, 428);
			this.tabPageBMQuery.TabIndex = 0;
			this.tabPageBMQuery.Text = "Batch Manager Query";
			// 
			// panelBMActionsBase
			// 
			this.panelBMActionsBase.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.panelBMActionsList,
            this.panelBMActionsControls});
			this.panelBMActionsBase.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelBMActionsBase.Location = new System.Drawing.Point(0, 284);
			this.panelBMActionsBase.Name = "panelBMActionsBase";
			this.panelBMActionsBase.Size = new System.Drawing.Size(680, 144);
			this.panelBMActionsBase.TabIndex = 4;
			// 
			// panelBMActionsList
			// 
			this.panelBMActionsList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelBMActionsList.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.listViewBMAction});
			this.panelBMActionsList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelBMActionsList.Name = "panelBMActionsList";
			this.panelBMActionsList.Size = new System.Drawing.Size(520, 144);
			this.panelBMActionsList.TabIndex = 0;
			// 
			// listViewBMAction
			// 
			this.listViewBMAction.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listViewBMAction.ContextMenu = this.contextMenuBMList;
			this.listViewBMAction.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewBMAction.FullRowSelect = true;
			this.listViewBMAction.GridLines = true;
			this.listViewBMAction.HideSelection = false;
			this.listViewBMAction.Name = "listViewBMAction";
			this.listViewBMAction.Size = new System.Drawing.Size(516, 140);
			this.listViewBMAction.TabIndex = 0;
			this.listViewBMAction.View = System.Windows.Forms.View.Details;
			this.listViewBMAction.DoubleClick += new System.EventHandler(this.OnBMActionDoubleClick);
			this.listViewBMAction.SelectedIndexChanged += new System.EventHandler(this.OnBMActionSelected);
			// 
			// contextMenuBMList
			// 
			this.contextMenuBMList.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemBMListCopy});
			this.contextMenuBMList.Popup += new System.EventHandler(this.OnMenuBMListPopup);
			// 
			// menuItemBMListCopy
			// 
			this.menuItemBMListCopy.Index = 0;
			this.menuItemBMListCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.menuItemBMListCopy.Text = "Copy ID";
			this.menuItemBMListCopy.Click += new System.EventHandler(this.OnMenuBMListCopy);
			// 
			// panelBMActionsControls
			// 
			this.panelBMActionsControls.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelBMActionsControls.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.buttonBMDeleteActions,
            this.buttonBMExecuteActions});
			this.panelBMActionsControls.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelBMActionsControls.Location = new System.Drawing.Point(520, 0);
			this.panelBMActionsControls.Name = "panelBMActionsControls";
			this.panelBMActionsControls.Size = new System.Drawing.Size(160, 144);
			this.panelBMActionsControls.TabIndex = 1;
			// 
			// buttonBMDeleteActions
			// 
			this.buttonBMDeleteActions.Enabled = false;
			this.buttonBMDeleteActions.Location = new System.Drawing.Point(16, 40);
			this.buttonBMDeleteActions.Name = "buttonBMDeleteActions";
			this.buttonBMDeleteActions.Size = new System.Drawing.Size(128, 23);
			this.buttonBMDeleteActions.TabIndex = 1;
			this.buttonBMDeleteActions.Text = "Delete";
			this.buttonBMDeleteActions.Click += new System.EventHandler(this.OnBMDeleteActions);
			// 
			// buttonBMExecuteActions
			// 
			this.buttonBMExecuteActions.Enabled = false;
			this.buttonBMExecuteActions.Location = new System.Drawing.Point(16, 8);
			this.buttonBMExecuteActions.Name = "buttonBMExecuteActions";
			this.buttonBMExecuteActions.Size = new System.Drawing.Size(128, 23);
			this.buttonBMExecuteActions.TabIndex = 0;
			this.buttonBMExecuteActions.Text = "Execute Now";
			this.buttonBMExecuteActions.Click += new System.EventHandler(this.OnBMExecuteActions);
			// 
			// splitterBMBatchesActionsBase
			// 
			this.splitterBMBatchesActionsBase.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitterBMBatchesActionsBase.Location = new System.Drawing.Point(0, 280);
			this.splitterBMBatchesActionsBase.Name = "splitterBMBatchesActionsBase";
			this.splitterBMBatchesActionsBase.Size = new System.Drawing.Size(680, 4);
			this.splitterBMBatchesActionsBase.TabIndex = 3;
			this.splitterBMBatchesActionsBase.TabStop = false;
			// 
			// panelBMBatchesBase
			// 
			this.panelBMBatchesBase.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.panelBMBatchesList,
            this.panelBMBatchesControls});
			this.panelBMBatchesBase.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelBMBatchesBase.Location = new System.Drawing.Point(0, 156);
			this.panelBMBatchesBase.Name = "panelBMBatchesBase";
			this.panelBMBatchesBase.Size = new System.Drawing.Size(680, 124);
			this.panelBMBatchesBase.TabIndex = 2;
			// 
			// panelBMBatchesList
			// 
			this.panelBMBatchesList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelBMBatchesList.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.listViewBMBatch});
			this.panelBMBatchesList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelBMBatchesList.Name = "panelBMBatchesList";
			this.panelBMBatchesList.Size = new System.Drawing.Size(520, 124);
			this.panelBMBatchesList.TabIndex = 0;
			// 
			// listViewBMBatch
			// 
			this.listViewBMBatch.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listViewBMBatch.ContextMenu = this.contextMenuBMList;
			this.listViewBMBatch.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewBMBatch.FullRowSelect = true;
			this.listViewBMBatch.GridLines = true;
			this.listViewBMBatch.HideSelection = false;
			this.listViewBMBatch.Name = "listViewBMBatch";
			this.listViewBMBatch.Size = new System.Drawing.Size(516, 120);
			this.listViewBMBatch.TabIndex = 0;
			this.listViewBMBatch.View = System.Windows.Forms.View.Details;
			this.listViewBMBatch.DoubleClick += new System.EventHandler(this.OnBMBatchDoubleClick);
			this.listViewBMBatch.SelectedIndexChanged += new System.EventHandler(this.OnBMBatchSelected);
			// 
			// panelBMBatchesControls
			// 
			this.panelBMBatchesControls.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelBMBatchesControls.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.buttonBMDeleteBatches,
            this.buttonBMExecuteBatches});
			this.panelBMBatchesControls.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelBMBatchesControls.Location = new System.Drawing.Point(520, 0);
			this.panelBMBatchesControls.Name = "panelBMBatchesControls";
			this.panelBMBatchesControls.Size = new System.Drawing.Size(160, 124);
			this.panelBMBatchesControls.TabIndex = 1;
			// 
			// buttonBMDeleteBatches
			// 
			this.buttonBMDeleteBatches.Enabled = false;
			this.buttonBMDeleteBatches.Location = new System.Drawing.Point(16, 40);
			this.buttonBMDeleteBatches.Name = "buttonBMDeleteBatches";
			this.buttonBMDeleteBatches.Size = new System.Drawing.Size(128, 23);
			this.buttonBMDeleteBatches.TabIndex = 1;
			this.buttonBMDeleteBatches.Text = "Delete";
			this.buttonBMDeleteBatches.Click += new System.EventHandler(this.OnBMDeleteBatches);
			// 
			// buttonBMExecuteBatches
			// 
			this.buttonBMExecuteBatches.Enabled = false;
			this.buttonBMExecuteBatches.Location = new System.Drawing.Point(16, 8);
			this.buttonBMExecuteBatches.Name = "buttonBMExecuteBatches";
			this.buttonBMExecuteBatches.Size = new System.Drawing.Size(128, 23);
			this.buttonBMExecuteBatches.TabIndex = 0;
			this.buttonBMExecuteBatches.Text = "Execute Now";
			this.buttonBMExecuteBatches.Click += new System.EventHandler(this.OnBMExecuteBatches);
			// 
			// splitterBMQueryBatchesBase
			// 
			this.splitterBMQueryBatchesBase.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitterBMQueryBatchesBase.Location = new System.Drawing.Point(0, 152);
			this.splitterBMQueryBatchesBase.Name = "splitterBMQueryBatchesBase";
			this.splitterBMQueryBatchesBase.Size = new System.Drawing.Size(680, 4);
			this.splitterBMQueryBatchesBase.TabIndex = 1;
			this.splitterBMQueryBatchesBase.TabStop = false;
			// 
			// panelBMQueryBase
			// 
			this.panelBMQueryBase.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.panelBMQueryFilter,
            this.panelBMQueryControls});
			this.panelBMQueryBase.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelBMQueryBase.Name = "panelBMQueryBase";
			this.panelBMQueryBase.Size = new System.Drawing.Size(680, 152);
			this.panelBMQueryBase.TabIndex = 0;
			// 
			// panelBMQueryFilter
			// 
			this.panelBMQueryFilter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelBMQueryFilter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelBMQueryFilter.Name = "panelBMQueryFilter";
			this.panelBMQueryFilter.Size = new System.Drawing.Size(520, 152);
			this.panelBMQueryFilter.TabIndex = 0;
			// 
			// panelBMQueryControls
			// 
			this.panelBMQueryControls.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelBMQueryControls.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.checkBoxBMAllBatches,
            this.labelBMShowFirst,
            this.textBoxBMPageSize,
            this.checkBoxBMAllRecords,
            this.buttonBMClearFilter,
            this.buttonBMRetrieveRecords});
			this.panelBMQueryControls.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelBMQueryControls.Location = new System.Drawing.Point(520, 0);
			this.panelBMQueryControls.Name = "panelBMQueryControls";
			this.panelBMQueryControls.Size = new System.Drawing.Size(160, 152);
			this.panelBMQueryControls.TabIndex = 1;
			// 
			// checkBoxBMAllBatches
			// 
			this.checkBoxBMAllBatches.Location = new System.Drawing.Point(16, 120);
			this.checkBoxBMAllBatches.Name = "checkBoxBMAllBatches";
			this.checkBoxBMAllBatches.Size = new System.Drawing.Size(104, 32);
			this.checkBoxBMAllBatches.TabIndex = 5;
			this.checkBoxBMAllBatches.Text = "Batches without actions";
			// 
			// labelBMShowFirst
			// 
			this.labelBMShowFirst.Location = new System.Drawing.Point(16, 96);
			this.labelBMShowFirst.Name = "labelBMShowFirst";
			this.labelBMShowFirst.Size = new System.Drawing.Size(88, 16);
			this.labelBMShowFirst.TabIndex = 4;
			this.labelBMShowFirst.Text = "Show first:";
			this.labelBMShowFirst.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBoxBMPageSize
			// 
			this.textBoxBMPageSize.Location = new System.Drawing.Point(104, 96);
			this.textBoxBMPageSize.Name = "textBoxBMPageSize";
			this.textBoxBMPageSize.Size = new System.Drawing.Size(40, 20);
			this.textBoxBMPageSize.TabIndex = 3;
			this.textBoxBMPageSize.Text = "";
			// 
			// checkBoxBMAllRecords
			// 
			this.checkBoxBMAllRecords.Location = new System.Drawing.Point(16, 72);
			this.checkBoxBMAllRecords.Name = "checkBoxBMAllRecords";
			this.checkBoxBMAllRecords.Size = new System.Drawing.Size(104, 16);
			this.checkBoxBMAllRecords.TabIndex = 2;
			this.checkBoxBMAllRecords.Text = "All Records";
			this.checkBoxBMAllRecords.CheckedChanged += new System.EventHandler(this.OnBMAllRecordsChecked);
			// 
			// buttonBMClearFilter
			// 
			this.buttonBMClearFilter.Location = new System.Drawing.Point(16, 40);
			this.buttonBMClearFilter.Name = "buttonBMClearFilter";
			this.buttonBMClearFilter.Size = new System.Drawing.Size(128, 23);
			this.buttonBMClearFilter.TabIndex = 1;
			this.buttonBMClearFilter.Text = "Clear Filter";
			this.buttonBMClearFilter.Click += new System.EventHandler(this.OnBMClearFilter);
			// 
			// buttonBMRetrieveRecords
			// 
			this.buttonBMRetrieveRecords.Location = new System.Drawing.Point(16, 8);
			this.buttonBMRetrieveRecords.Name = "buttonBMRetrieveRecords";
			this.buttonBMRetrieveRecords.Size = new System.Drawing.Size(128, 23);
			this.buttonBMRetrieveRecords.TabIndex = 0;
			this.buttonBMRetrieveRecords.Text = "Retrieve Records";
			this.buttonBMRetrieveRecords.Click += new System.EventHandler(this.OnBMRetrieveRecords);
			// 
			// tabPageBMBatchDetail
			// 
			this.tabPageBMBatchDetail.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.panelBMBatchDetailResponse,
            this.splitterBMBatchesResponceBase,
            this.panelBMBatchDetailControlsBase});
			this.tabPageBMBatchDetail.Location = new System.Drawing.Point(4, 22);
			this.tabPageBMBatchDetail.Name = "tabPageBMBatchDetail";
			this.tabPageBMBatchDetail.Size = new System.Drawing.Size(680, 428);
			this.tabPageBMBatchDetail.TabIndex = 1;
			this.tabPageBMBatchDetail.Text = "Batch Detail";
			// 
			// panelBMBatchDetailResponse
			// 
			this.panelBMBatchDetailResponse.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelBMBatchDetailResponse.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.groupBoxBMBatchResponse});
			this.panelBMBatchDetailResponse.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelBMBatchDetailResponse.Location = new System.Drawing.Point(0, 140);
			this.panelBMBatchDetailResponse.Name = "panelBMBatchDetailResponse";
			this.panelBMBatchDetailResponse.Size = new System.Drawing.Size(680, 288);
			this.panelBMBatchDetailResponse.TabIndex = 2;
			// 
			// groupBoxBMBatchResponse
			// 
			this.groupBoxBMBatchResponse.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.textBoxBMBatchResponse});
			this.groupBoxBMBatchResponse.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBoxBMBatchResponse.Name = "groupBoxBMBatchResponse";
			this.groupBoxBMBatchResponse.Size = new System.Drawing.Size(676, 284);
			this.groupBoxBMBatchResponse.TabIndex = 0;
			this.groupBoxBMBatchResponse.TabStop = false;
			this.groupBoxBMBatchResponse.Text = "Batch Response";
			// 
			// textBoxBMBatchResponse
			// 
			this.textBoxBMBatchResponse.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxBMBatchResponse.HideSelection = false;
			this.textBoxBMBatchResponse.Location = new System.Drawing.Point(3, 16);
			this.textBoxBMBatchResponse.Multiline = true;
			this.textBoxBMBatchResponse.Name = "textBoxBMBatchResponse";
			this.textBoxBMBatchResponse.ReadOnly = true;
			this.textBoxBMBatchResponse.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxBMBatchResponse.Size = new System.Drawing.Size(670, 265);
			this.textBoxBMBatchResponse.TabIndex = 0;
			this.textBoxBMBatchResponse.Text = "";
			this.textBoxBMBatchResponse.WordWrap = false;
			// 
			// splitterBMBatchesResponceBase
			// 
			this.splitterBMBatchesResponceBase.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitterBMBatchesResponceBase.Location = new System.Drawing.Point(0, 136);
			this.splitterBMBatchesResponceBase.Name = "splitterBMBatchesResponceBase";
			this.splitterBMBatchesResponceBase.Size = new System.Drawing.Size(680, 4);
			this.splitterBMBatchesResponceBase.TabIndex = 1;
			this.splitterBMBatchesResponceBase.TabStop = false;
			// 
			// panelBMBatchDetailControlsBase
			// 
			this.panelBMBatchDetailControlsBase.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.panelBMBatchDetail,
            this.panelBatchDetailControls});
			this.panelBMBatchDetailControlsBase.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelBMBatchDetailControlsBase.Name = "panelBMBatchDetailControlsBase";
			this.panelBMBatchDetailControlsBase.Size = new System.Drawing.Size(680, 136);
			this.panelBMBatchDetailControlsBase.TabIndex = 0;
			// 
			// panelBMBatchDetail
			// 
			this.panelBMBatchDetail.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelBMBatchDetail.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.listViewBMBatchDetail});
			this.panelBMBatchDetail.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelBMBatchDetail.Name = "panelBMBatchDetail";
			this.panelBMBatchDetail.Size = new System.Drawing.Size(520, 136);
			this.panelBMBatchDetail.TabIndex = 1;
			// 
			// listViewBMBatchDetail
			// 
			this.listViewBMBatchDetail.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listViewBMBatchDetail.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewBMBatchDetail.FullRowSelect = true;
			this.listViewBMBatchDetail.GridLines = true;
			this.listViewBMBatchDetail.Name = "listViewBMBatchDetail";
			this.listViewBMBatchDetail.Size = new System.Drawing.Size(516, 132);
			this.listViewBMBatchDetail.TabIndex = 0;
			this.listViewBMBatchDetail.View = System.Windows.Forms.View.Details;
			// 
			// panelBatchDetailControls
			// 
			this.panelBatchDetailControls.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelBatchDetailControls.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.buttonBMNextBatch,
            this.buttonBMPrevBatch});
			this.panelBatchDetailControls.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelBatchDetailControls.Location = new System.Drawing.Point(520, 0);
			this.panelBatchDetailControls.Name = "panelBatchDetailControls";
			this.panelBatchDetailControls.Size = new System.Drawing.Size(160, 136);
			this.panelBatchDetailControls.TabIndex = 0;
			// 
			// buttonBMNextBatch
			// 
			this.buttonBMNextBatch.Enabled = false;
			this.buttonBMNextBatch.Location = new System.Drawing.Point(16, 48);
			this.buttonBMNextBatch.Name = "buttonBMNextBatch";
			this.buttonBMNextBatch.Size = new System.Drawing.Size(128, 23);
			this.buttonBMNextBatch.TabIndex = 1;
			this.buttonBMNextBatch.Text = "Next Batch";
			this.buttonBMNextBatch.Click += new System.EventHandler(this.OnBMNextBatch);
			// 
			// buttonBMPrevBatch
			// 
			this.buttonBMPrevBatch.Enabled = false;
			this.buttonBMPrevBatch.Location = new System.Drawing.Point(16, 16);
			this.buttonBMPrevBatch.Name = "buttonBMPrevBatch";
			this.buttonBMPrevBatch.Size = new System.Drawing.Size(128, 23);
			this.buttonBMPrevBatch.TabIndex = 0;
			this.buttonBMPrevBatch.Text = "Previous Batch";
			this.buttonBMPrevBatch.Click += new System.EventHandler(this.OnBMPrevBatch);
			// 
			// tabPageBMActionDetail
			// 
			this.tabPageBMActionDetail.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.panelBMActionResponse,
            this.splitterBMActionRequestResponceBase,
            this.panelBMActionRequest,
            this.splitterBMActionDetailRequestBase,
            this.panelBMActionDetailControlsBase});
			this.tabPageBMActionDetail.Location = new System.Drawing.Point(4, 22);
			this.tabPageBMActionDetail.Name = "tabPageBMActionDetail";
			this.tabPageBMActionDetail.Size = new System.Drawing.Size(680, 428);
			this.tabPageBMActionDetail.TabIndex = 2;
			this.tabPageBMActionDetail.Text = "Action Detail";
			// 
			// panelBMActionResponse
			// 
			this.panelBMActionResponse.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelBMActionResponse.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.groupBoxBMActionResponse});
			this.panelBMActionResponse.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelBMActionResponse.Location = new System.Drawing.Point(0, 268);
			this.panelBMActionResponse.Name = "panelBMActionResponse";
			this.panelBMActionResponse.Size = new System.Drawing.Size(680, 160);
			this.panelBMActionResponse.TabIndex = 4;
			// 
			// groupBoxBMActionResponse
			// 
			this.groupBoxBMActionResponse.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.textBoxBMActionResponse});
			this.groupBoxBMActionResponse.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBoxBMActionResponse.Name = "groupBoxBMActionResponse";
			this.groupBoxBMActionResponse.Size = new System.Drawing.Size(676, 156);
			this.groupBoxBMActionResponse.TabIndex = 0;
			this.groupBoxBMActionResponse.TabStop = false;
			this.groupBoxBMActionResponse.Text = "Action Response";
			// 
			// textBoxBMActionResponse
			// 
			this.textBoxBMActionResponse.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxBMActionResponse.HideSelection = false;
			this.textBoxBMActionResponse.Location = new System.Drawing.Point(3, 16);
			this.textBoxBMActionResponse.Multiline = true;
			this.textBoxBMActionResponse.Name = "textBoxBMActionResponse";
			this.textBoxBMActionResponse.ReadOnly = true;
			this.textBoxBMActionResponse.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxBMActionResponse.Size = new System.Drawing.Size(670, 137);
			this.textBoxBMActionResponse.TabIndex = 0;
			this.textBoxBMActionResponse.Text = "";
			this.textBoxBMActionResponse.WordWrap = false;
			// 
			// splitterBMActionRequestResponceBase
			// 
			this.splitterBMActionRequestResponceBase.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitterBMActionRequestResponceBase.Location = new System.Drawing.Point(0, 264);
			this.splitterBMActionRequestResponceBase.Name = "splitterBMActionRequestResponceBase";
			this.splitterBMActionRequestResponceBase.Size = new System.Drawing.Size(680, 4);
			this.splitterBMActionRequestResponceBase.TabIndex = 3;
			this.splitterBMActionRequestResponceBase.TabStop = false;
			// 
			// panelBMActionRequest
			// 
			this.panelBMActionRequest.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelBMActionRequest.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.groupBoxBMActionRequest});
			this.panelBMActionRequest.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelBMActionRequest.Location = new System.Drawing.Point(0, 140);
			this.panelBMActionRequest.Name = "panelBMActionRequest";
			this.panelBMActionRequest.Size = new System.Drawing.Size(680, 124);
			this.panelBMActionRequest.TabIndex = 2;
			// 
			// groupBoxBMActionRequest
			// 
			this.groupBoxBMActionRequest.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.textBoxBMActionRequest});
			this.groupBoxBMActionRequest.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBoxBMActionRequest.Name = "groupBoxBMActionRequest";
			this.groupBoxBMActionRequest.Size = new System.Drawing.Size(676, 120);
			this.groupBoxBMActionRequest.TabIndex = 0;
			this.groupBoxBMActionRequest.TabStop = false;
			this.groupBoxBMActionRequest.Text = "Action Request";
			// 
			// textBoxBMActionRequest
			// 
			this.textBoxBMActionRequest.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxBMActionRequest.HideSelection = false;
			this.textBoxBMActionRequest.Location = new System.Drawing.Point(3, 16);
			this.textBoxBMActionRequest.Multiline = true;
			this.textBoxBMActionRequest.Name = "textBoxBMActionRequest";
			this.textBoxBMActionRequest.ReadOnly = true;
			this.textBoxBMActionRequest.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxBMActionRequest.Size = new System.Drawing.Size(670, 101);
			this.textBoxBMActionRequest.TabIndex = 0;
			this.textBoxBMActionRequest.Text = "";
			this.textBoxBMActionRequest.WordWrap = false;
			// 
			// splitterBMActionDetailRequestBase
			// 
			this.splitterBMActionDetailRequestBase.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitterBMActionDetailRequestBase.Location = new System.Drawing.Point(0, 136);
			this.splitterBMActionDetailRequestBase.Name = "splitterBMActionDetailRequestBase";
			this.splitterBMActionDetailRequestBase.Size = new System.Drawing.Size(680, 4);
			this.splitterBMActionDetailRequestBase.TabIndex = 1;
			this.splitterBMActionDetailRequestBase.TabStop = false;
			// 
			// panelBMActionDetailControlsBase
			// 
			this.panelBMActionDetailControlsBase.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.panelBMActionDetail,
            this.panelBMActionDetailControls});
			this.panelBMActionDetailControlsBase.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelBMActionDetailControlsBase.Name = "panelBMActionDetailControlsBase";
			this.panelBMActionDetailControlsBase.Size = new System.Drawing.Size(680, 136);
			this.panelBMActionDetailControlsBase.TabIndex = 0;
			// 
			// panelBMActionDetail
			// 
			this.panelBMActionDetail.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelBMActionDetail.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.listViewBMActionDetail});
			this.panelBMActionDetail.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelBMActionDetail.Name = "panelBMActionDetail";
			this.panelBMActionDetail.Size = new System.Drawing.Size(520, 136);
			this.panelBMActionDetail.TabIndex = 0;
			// 
			// listViewBMActionDetail
			// 
			this.listViewBMActionDetail.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listViewBMActionDetail.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewBMActionDetail.FullRowSelect = true;
			this.listViewBMActionDetail.GridLines = true;
			this.listViewBMActionDetail.Name = "listViewBMActionDetail";
			this.listViewBMActionDetail.Size = new System.Drawing.Size(516, 132);
			this.listViewBMActionDetail.TabIndex = 0;
			this.listViewBMActionDetail.View = System.Windows.Forms.View.Details;
			// 
			// panelBMActionDetailControls
			// 
			this.panelBMActionDetailControls.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelBMActionDetailControls.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.buttonBMNextAction,
            this.buttonBMPrevAction});
			this.panelBMActionDetailControls.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelBMActionDetailControls.Location = new System.Drawing.Point(520, 0);
			this.panelBMActionDetailControls.Name = "panelBMActionDetailControls";
			this.panelBMActionDetailControls.Size = new System.Drawing.Size(160, 136);
			this.panelBMActionDetailControls.TabIndex = 1;
			// 
			// buttonBMNextAction
			// 
			this.buttonBMNextAction.Enabled = false;
			this.buttonBMNextAction.Location = new System.Drawing.Point(16, 48);
			this.buttonBMNextAction.Name = "buttonBMNextAction";
			this.buttonBMNextAction.Size = new System.Drawing.Size(128, 23);
			this.buttonBMNextAction.TabIndex = 1;
			this.buttonBMNextAction.Text = "Next Action";
			this.buttonBMNextAction.Click += new System.EventHandler(this.OnBMNextAction);
			// 
			// buttonBMPrevAction
			// 
			this.buttonBMPrevAction.Enabled = false;
			this.buttonBMPrevAction.Location = new System.Drawing.Point(16, 16);
			this.buttonBMPrevAction.Name = "buttonBMPrevAction";
			this.buttonBMPrevAction.Size = new System.Drawing.Size(128, 23);
			this.buttonBMPrevAction.TabIndex = 0;
			this.buttonBMPrevAction.Text = "Previous Action";
			this.buttonBMPrevAction.Click += new System.EventHandler(this.OnBMPrevAction);
			// 
			// tabPageAudit
			// 
			this.tabPageAudit.Location = new System.Drawing.Point(4, 22);
			this.tabPageAudit.Name = "tabPageAudit";
			this.tabPageAudit.Size = new System.Drawing.Size(688, 454);
			this.tabPageAudit.TabIndex = 1;
			this.tabPageAudit.Text = "MFP Audit Database";
			this.tabPageAudit.ToolTipText = "Audit Database browser";
			// 
			// tabPageSettings
			// 
			this.tabPageSettings.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.tabControlSettings});
			this.tabPageSettings.Location = new System.Drawing.Point(4, 22);
			this.tabPageSettings.Name = "tabPageSettings";
			this.tabPageSettings.Size = new System.Drawing.Size(688, 454);
			this.tabPageSettings.TabIndex = 2;
			this.tabPageSettings.Text = "Settings";
			this.tabPageSettings.ToolTipText = "Common settings";
			// 
			// tabControlSettings
			// 
			this.tabControlSettings.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.tabPageSettingsConnection,
            this.tabPageSettingsBMColumns});
			this.tabControlSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControlSettings.Name = "tabControlSettings";
			this.tabControlSettings.SelectedIndex = 0;
			this.tabControlSettings.Size = new System.Drawing.Size(688, 454);
			this.tabControlSettings.TabIndex = 2;
			// 
			// tabPageSettingsConnection
			// 
			this.tabPageSettingsConnection.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.groupBoxServer});
			this.tabPageSettingsConnection.Location = new System.Drawing.Point(4, 22);
			this.tabPageSettingsConnection.Name = "tabPageSettingsConnection";
			this.tabPageSettingsConnection.Size = new System.Drawing.Size(680, 428);
			this.tabPageSettingsConnection.TabIndex = 0;
			this.tabPageSettingsConnection.Text = "Connections";
			// 
			// groupBoxServer
			// 
			this.groupBoxServer.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.groupBoxTranServer,
            this.groupBoxConfigurationServer});
			this.groupBoxServer.Location = new System.Drawing.Point(160, 24);
			this.groupBoxServer.Name = "groupBoxServer";
			this.groupBoxServer.Size = new System.Drawing.Size(384, 376);
			this.groupBoxServer.TabIndex = 0;
			this.groupBoxServer.TabStop = false;
			this.groupBoxServer.Text = "Server";
			// 
			// groupBoxTranServer
			// 
			this.groupBoxTranServer.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.textBoxBMCurrentTranServer,
            this.labelBMConnected,
            this.listBoxTranServer,
            this.buttonConnectTranServer});
			this.groupBoxTranServer.Location = new System.Drawing.Point(8, 112);
			this.groupBoxTranServer.Name = "groupBoxTranServer";
			this.groupBoxTranServer.Size = new System.Drawing.Size(368, 256);
			this.groupBoxTranServer.TabIndex = 1;
			this.groupBoxTranServer.TabStop = false;
			this.groupBoxTranServer.Text = "Transaction Server";
			// 
			// textBoxBMCurrentTranServer
			// 
			this.textBoxBMCurrentTranServer.Location = new System.Drawing.Point(136, 16);
			this.textBoxBMCurrentTranServer.Name = "textBoxBMCurrentTranServer";
			this.textBoxBMCurrentTranServer.ReadOnly = true;
			this.textBoxBMCurrentTranServer.Size = new System.Drawing.Size(224, 20);
			this.textBoxBMCurrentTranServer.TabIndex = 3;
			this.textBoxBMCurrentTranServer.TabStop = false;
			this.textBoxBMCurrentTranServer.Text = "";
			// 
			// labelBMConnected
			// 
			this.labelBMConnected.Location = new System.Drawing.Point(8, 16);
			this.labelBMConnected.Name = "labelBMConnected";
			this.labelBMConnected.Size = new System.Drawing.Size(128, 16);
			this.labelBMConnected.TabIndex = 2;
			this.labelBMConnected.Text = "Currently connected to:";
			this.labelBMConnected.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// listBoxTranServer
			// 
			this.listBoxTranServer.Location = new System.Drawing.Point(8, 40);
			this.listBoxTranServer.Name = "listBoxTranServer";
			this.listBoxTranServer.Size = new System.Drawing.Size(352, 173);
			this.listBoxTranServer.TabIndex = 0;
			// 
			// buttonConnectTranServer
			// 
			this.buttonConnectTranServer.Location = new System.Drawing.Point(96, 224);
			this.buttonConnectTranServer.Name = "buttonConnectTranServer";
			this.buttonConnectTranServer.Size = new System.Drawing.Size(192, 23);
			this.buttonConnectTranServer.TabIndex = 1;
			this.buttonConnectTranServer.Text = "Connect";
			this.buttonConnectTranServer.Click += new System.EventHandler(this.OnConnectTranServer);
			// 
			// groupBoxConfigurationServer
			// 
			this.groupBoxConfigurationServer.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.buttonTranServerList,
            this.textBoxConfigServer});
			this.groupBoxConfigurationServer.Location = new System.Drawing.Point(8, 16);
			this.groupBoxConfigurationServer.Name = "groupBoxConfigurationServer";
			this.groupBoxConfigurationServer.Size = new System.Drawing.Size(368, 88);
			this.groupBoxConfigurationServer.TabIndex = 0;
			this.groupBoxConfigurationServer.TabStop = false;
			this.groupBoxConfigurationServer.Text = "Configuration Server";
			// 
			// buttonTranServerList
			// 
			this.buttonTranServerList.Location = new System.Drawing.Point(88, 56);
			this.buttonTranServerList.Name = "buttonTranServerList";
			this.buttonTranServerList.Size = new System.Drawing.Size(192, 23);
			this.buttonTranServerList.TabIndex = 1;
			this.buttonTranServerList.Text = "Get Tran Server List";
			this.buttonTranServerList.Click += new System.EventHandler(this.OnGetTranServerList);
			// 
			// textBoxConfigServer
			// 
			this.textBoxConfigServer.Location = new System.Drawing.Point(8, 24);
			this.textBoxConfigServer.Name = "textBoxConfigServer";
			this.textBoxConfigServer.Size = new System.Drawing.Size(352, 20);
			this.textBoxConfigServer.TabIndex = 0;
			this.textBoxConfigServer.Text = "";
			// 
			// tabPageSettingsBMColumns
			// 
			this.tabPageSettingsBMColumns.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.groupBoxBMColumns});
			this.tabPageSettingsBMColumns.Location = new System.Drawing.Point(4, 22);
			this.tabPageSettingsBMColumns.Name = "tabPageSettingsBMColumns";
			this.tabPageSettingsBMColumns.Size = new System.Drawing.Size(680, 428);
			this.tabPageSettingsBMColumns.TabIndex = 1;
			this.tabPageSettingsBMColumns.Text = "Batch Manager Columns";
			// 
			// groupBoxBMColumns
			// 
			this.groupBoxBMColumns.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.buttonBMColumnsLoadDefault,
            this.buttonBMColumnsCancel,
            this.buttonBMColumnsApply,
            this.groupBoxBMBatchColumns,
            this.groupBoxBMActionColumn});
			this.groupBoxBMColumns.Location = new System.Drawing.Point(120, 24);
			this.groupBoxBMColumns.Name = "groupBoxBMColumns";
			this.groupBoxBMColumns.Size = new System.Drawing.Size(480, 384);
			this.groupBoxBMColumns.TabIndex = 1;
			this.groupBoxBMColumns.TabStop = false;
			this.groupBoxBMColumns.Text = "Batch Manager Columns";
			// 
			// buttonBMColumnsLoadDefault
			// 
			this.buttonBMColumnsLoadDefault.Location = new System.Drawing.Point(320, 344);
			this.buttonBMColumnsLoadDefault.Name = "buttonBMColumnsLoadDefault";
			this.buttonBMColumnsLoadDefault.Size = new System.Drawing.Size(128, 23);
			this.buttonBMColumnsLoadDefault.TabIndex = 4;
			this.buttonBMColumnsLoadDefault.Text = "Load Defaults";
			this.buttonBMColumnsLoadDefault.Click += new System.EventHandler(this.OnBMColumnsLoadDefault);
			// 
			// buttonBMColumnsCancel
			// 
			this.buttonBMColumnsCancel.Location = new System.Drawing.Point(176, 344);
			this.buttonBMColumnsCancel.Name = "buttonBMColumnsCancel";
			this.buttonBMColumnsCancel.Size = new System.Drawing.Size(128, 23);
			this.buttonBMColumnsCancel.TabIndex = 3;
			this.buttonBMColumnsCancel.Text = "Cancel";
			this.buttonBMColumnsCancel.Click += new System.EventHandler(this.OnBMColumnsCancel);
			// 
			// buttonBMColumnsApply
			// 
			this.buttonBMColumnsApply.Location = new System.Drawing.Point(32, 344);
			this.buttonBMColumnsApply.Name = "buttonBMColumnsApply";
			this.buttonBMColumnsApply.Size = new System.Drawing.Size(128, 23);
			this.buttonBMColumnsApply.TabIndex = 2;
			this.buttonBMColumnsApply.Text = "Apply";
			this.buttonBMColumnsApply.Click += new System.EventHandler(this.OnBMColumnsApply);
			// 
			// groupBoxBMBatchColumns
			// 
			this.groupBoxBMBatchColumns.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.buttonBMBatchDownColumn,
            this.buttonBMBatchUpColumn,
            this.buttonBMBatchRemoveColumn,
            this.buttonBMBatchAddColumn,
            this.listBoxBMBatchVisibleColumn,
            this.listBoxBMBatchAllColumn});
			this.groupBoxBMBatchColumns.Location = new System.Drawing.Point(8, 16);
			this.groupBoxBMBatchColumns.Name = "groupBoxBMBatchColumns";
			this.groupBoxBMBatchColumns.Size = new System.Drawing.Size(464, 160);
			this.groupBoxBMBatchColumns.TabIndex = 0;
			this.groupBoxBMBatchColumns.TabStop = false;
			this.groupBoxBMBatchColumns.Text = "Batch List";
			// 
			// buttonBMBatchDownColumn
			// 
			this.buttonBMBatchDownColumn.Location = new System.Drawing.Point(208, 112);
			this.buttonBMBatchDownColumn.Name = "buttonBMBatchDownColumn";
			this.buttonBMBatchDownColumn.Size = new System.Drawing.Size(48, 23);
			this.buttonBMBatchDownColumn.TabIndex = 4;
			this.buttonBMBatchDownColumn.Text = "Down";
			this.buttonBMBatchDownColumn.Click += new System.EventHandler(this.OnBMBatchDownColumn);
			// 
			// buttonBMBatchUpColumn
			// 
			this.buttonBMBatchUpColumn.Location = new System.Drawing.Point(208, 88);
			this.buttonBMBatchUpColumn.Name = "buttonBMBatchUpColumn";
			this.buttonBMBatchUpColumn.Size = new System.Drawing.Size(48, 23);
			this.buttonBMBatchUpColumn.TabIndex = 3;
			this.buttonBMBatchUpColumn.Text = "Up";
			this.buttonBMBatchUpColumn.Click += new System.EventHandler(this.OnBMBatchUpColumn);
			// 
			// buttonBMBatchRemoveColumn
			// 
			this.buttonBMBatchRemoveColumn.Location = new System.Drawing.Point(208, 48);
			this.buttonBMBatchRemoveColumn.Name = "buttonBMBatchRemoveColumn";
			this.buttonBMBatchRemoveColumn.Size = new System.Drawing.Size(48, 23);
			this.buttonBMBatchRemoveColumn.TabIndex = 2;
			this.buttonBMBatchRemoveColumn.Text = "<<";
			this.buttonBMBatchRemoveColumn.Click += new System.EventHandler(this.OnBMBatchRemoveColumn);
			// 
			// buttonBMBatchAddColumn
			// 
			this.buttonBMBatchAddColumn.Location = new System.Drawing.Point(208, 24);
			this.buttonBMBatchAddColumn.Name = "buttonBMBatchAddColumn";
			this.buttonBMBatchAddColumn.Size = new System.Drawing.Size(48, 23);
			this.buttonBMBatchAddColumn.TabIndex = 1;
			this.buttonBMBatchAddColumn.Text = ">>";
			this.buttonBMBatchAddColumn.Click += new System.EventHandler(this.OnBMBatchAddColumn);
			// 
			// listBoxBMBatchVisibleColumn
			// 
			this.listBoxBMBatchVisibleColumn.Location = new System.Drawing.Point(264, 16);
			this.listBoxBMBatchVisibleColumn.Name = "listBoxBMBatchVisibleColumn";
			this.listBoxBMBatchVisibleColumn.Size = new System.Drawing.Size(192, 134);
			this.listBoxBMBatchVisibleColumn.TabIndex = 5;
			// 
			// listBoxBMBatchAllColumn
			// 
			this.listBoxBMBatchAllColumn.Location = new System.Drawing.Point(8, 16);
			this.listBoxBMBatchAllColumn.Name = "listBoxBMBatchAllColumn";
			this.listBoxBMBatchAllColumn.Size = new System.Drawing.Size(192, 134);
			this.listBoxBMBatchAllColumn.TabIndex = 0;
			// 
			// groupBoxBMActionColumn
			// 
			this.groupBoxBMActionColumn.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.buttonBMActionDownColumn,
            this.buttonBMActionUpColumn,
            this.buttonBMActionRemoveColumn,
            this.buttonBMActionAddColumn,
            this.listBoxBMActionVisibleColumn,
            this.listBoxBMActionAllColumn});
			this.groupBoxBMActionColumn.Location = new System.Drawing.Point(8, 176);
			this.groupBoxBMActionColumn.Name = "groupBoxBMActionColumn";
			this.groupBoxBMActionColumn.Size = new System.Drawing.Size(464, 160);
			this.groupBoxBMActionColumn.TabIndex = 1;
			this.groupBoxBMActionColumn.TabStop = false;
			this.groupBoxBMActionColumn.Text = "Action List";
			// 
			// buttonBMActionDownColumn
			// 
			this.buttonBMActionDownColumn.Location = new System.Drawing.Point(208, 112);
			this.buttonBMActionDownColumn.Name = "buttonBMActionDownColumn";
			this.buttonBMActionDownColumn.Size = new System.Drawing.Size(48, 23);
			this.buttonBMActionDownColumn.TabIndex = 4;
			this.buttonBMActionDownColumn.Text = "Down";
			this.buttonBMActionDownColumn.Click += new System.EventHandler(this.OnBMActionDownColumn);
			// 
			// buttonBMActionUpColumn
			// 
			this.buttonBMActionUpColumn.Location = new System.Drawing.Point(208, 88);
			this.buttonBMActionUpColumn.Name = "buttonBMActionUpColumn";
			this.buttonBMActionUpColumn.Size = new System.Drawing.Size(48, 23);
			this.buttonBMActionUpColumn.TabIndex = 3;
			this.buttonBMActionUpColumn.Text = "Up";
			this.buttonBMActionUpColumn.Click += new System.EventHandler(this.OnBMActionUpColumn);
			// 
			// buttonBMActionRemoveColumn
			// 
			this.buttonBMActionRemoveColumn.Location = new System.Drawing.Point(208, 48);
			this.buttonBMActionRemoveColumn.Name = "buttonBMActionRemoveColumn";
			this.buttonBMActionRemoveColumn.Size = new System.Drawing.Size(48, 23);
			this.buttonBMActionRemoveColumn.TabIndex = 2;
			this.buttonBMActionRemoveColumn.Text = "<<";
			this.buttonBMActionRemoveColumn.Click += new System.EventHandler(this.OnBMActionRemoveColumn);
			// 
			// buttonBMActionAddColumn
			// 
			this.buttonBMActionAddColumn.Location = new System.Drawing.Point(208, 24);
			this.buttonBMActionAddColumn.Name = "buttonBMActionAddColumn";
			this.buttonBMActionAddColumn.Size = new System.Drawing.Size(48, 23);
			this.buttonBMActionAddColumn.TabIndex = 1;
			this.buttonBMActionAddColumn.Text = ">>";
			this.buttonBMActionAddColumn.Click += new System.EventHandler(this.OnBMActionAddColumn);
			// 
			// listBoxBMActionVisibleColumn
			// 
			this.listBoxBMActionVisibleColumn.Location = new System.Drawing.Point(264, 16);
			this.listBoxBMActionVisibleColumn.Name = "listBoxBMActionVisibleColumn";
			this.listBoxBMActionVisibleColumn.Size = new System.Drawing.Size(192, 134);
			this.listBoxBMActionVisibleColumn.TabIndex = 5;
			// 
			// listBoxBMActionAllColumn
			// 
			this.listBoxBMActionAllColumn.Location = new System.Drawing.Point(8, 16);
			this.listBoxBMActionAllColumn.Name = "listBoxBMActionAllColumn";
			this.listBoxBMActionAllColumn.Size = new System.Drawing.Size(192, 134);
			this.listBoxBMActionAllColumn.TabIndex = 0;
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 480);
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanelStatus,
            this.statusBarPanelBMBatch,
            this.statusBarPanelBMAction,
            this.statusBarPanelProgress,
            this.statusBarPanelEmpty});
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(696, 22);
			this.statusBar.TabIndex = 0;
			this.statusBar.DrawItem += new System.Windows.Forms.StatusBarDrawItemEventHandler(this.OnDrawStatusBar);
			// 
			// statusBarPanelStatus
			// 
			this.statusBarPanelStatus.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusBarPanelStatus.Width = 405;
			// 
			// statusBarPanelBMBatch
			// 
			this.statusBarPanelBMBatch.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.statusBarPanelBMBatch.MinWidth = 50;
			this.statusBarPanelBMBatch.ToolTipText = "Number of Batch Manager\'s batch records";
			this.statusBarPanelBMBatch.Width = 50;
			// 
			// statusBarPanelBMAction
			// 
			this.statusBarPanelBMAction.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.statusBarPanelBMAction.MinWidth = 50;
			this.statusBarPanelBMAction.ToolTipText = "Number of Batch Manager\'s action records";
			this.statusBarPanelBMAction.Width = 50;
			// 
			// statusBarPanelProgress
			// 
			this.statusBarPanelProgress.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			this.statusBarPanelProgress.ToolTipText = "Progress Bar";
			this.statusBarPanelProgress.Width = 75;
			// 
			// statusBarPanelEmpty
			// 
			this.statusBarPanelEmpty.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			// 
			// panelBase
			// 
			this.panelBase.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.tabControlMain});
			this.panelBase.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelBase.Name = "panelBase";
			this.panelBase.Size = new System.Drawing.Size(696, 480);
			this.panelBase.TabIndex = 2;
			// 
			// MainFrame
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(696, 502);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.panelBase,
            this.statusBar});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainFrame";
			this.Text = "MPF Database Viewer";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OnCloseMainFrame);
			this.tabControlMain.ResumeLayout(false);
			this.tabPageBatchManager.ResumeLayout(false);
			this.tabControlBatchManager.ResumeLayout(false);
			this.tabPageBMQuery.ResumeLayout(false);
			this.panelBMActionsBase.ResumeLayout(false);
			this.panelBMActionsList.ResumeLayout(false);
			this.panelBMActionsControls.ResumeLayout(false);
			this.panelBMBatchesBase.ResumeLayout(false);
			this.panelBMBatchesList.ResumeLayout(false);
			this.panelBMBatchesControls.ResumeLayout(false);
			this.panelBMQueryBase.ResumeLayout(false);
			this.panelBMQueryControls.ResumeLayout(false);
			this.tabPageBMBatchDetail.ResumeLayout(false);
			this.panelBMBatchDetailResponse.ResumeLayout(false);
			this.groupBoxBMBatchResponse.ResumeLayout(false);
			this.panelBMBatchDetailControlsBase.ResumeLayout(false);
			this.panelBMBatchDetail.ResumeLayout(false);
			this.panelBatchDetailControls.ResumeLayout(false);
			this.tabPageBMActionDetail.ResumeLayout(false);
			this.panelBMActionResponse.ResumeLayout(false);
			this.groupBoxBMActionResponse.ResumeLayout(false);
			this.panelBMActionRequest.ResumeLayout(false);
			this.groupBoxBMActionRequest.ResumeLayout(false);
			this.panelBMActionDetailControlsBase.ResumeLayout(false);
			this.panelBMActionDetail.ResumeLayout(false);
			this.panelBMActionDetailControls.ResumeLayout(false);
			this.tabPageSettings.ResumeLayout(false);
			this.tabControlSettings.ResumeLayout(false);
			this.tabPageSettingsConnection.ResumeLayout(false);
			this.groupBoxServer.ResumeLayout(false);
			this.groupBoxTranServer.ResumeLayout(false);
			this.groupBoxConfigurationServer.ResumeLayout(false);
			this.tabPageSettingsBMColumns.ResumeLayout(false);
			this.groupBoxBMColumns.ResumeLayout(false);
			this.groupBoxBMBatchColumns.ResumeLayout(false);
			this.groupBoxBMActionColumn.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelStatus)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelBMBatch)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelBMAction)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelProgress)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelEmpty)).EndInit();
			this.panelBase.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Settings must be loaded before the frame is constructed, because the constructor
			// reads Settings.ui, Settings.batchManager and Settings.options.
			Settings.Load();
			Application.Run(new MainFrame());
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The frame was just scaled to its font (by AutoScaleBaseSize); the stored size stands.
			this.Size = Settings.ui.FrameSize;
			// Mono lays out no header for a hidden list view whose columns were rebuilt (Apply or Load Defaults on the
			// Settings tab): the headers are laid out again when the list is shown.
			foreach (ListView listView in new ListView[] { this.listViewBMBatch, this.listViewBMAction })
				listView.VisibleChanged += delegate { if (listView.Visible) { listView.BeginUpdate(); listView.EndUpdate(); } };
		}

		/// <summary>
		/// Applies saved state to the controls: window state and size, the heights of the docked
		/// panels that the splitters resize, the column layouts of all four list views, the query
		/// options and the server strings.
		/// </summary>
		private void restoreSettings()
		{
			this.WindowState = Settings.ui.FrameState;
			this.Size = Settings.ui.FrameSize;

			this.panelBMQueryBase.Height = Settings.batchManager.FilterHeight;
			this.panelBMBatchesBase.Height = Settings.batchManager.BatchList.Height;
			this.panelBMBatchDetailControlsBase.Height = Settings.batchManager.BatchDetail.Height;
			this.panelBMActionDetailControlsBase.Height = Settings.batchManager.ActionDetail.Height;
			this.panelBMActionRequest.Height = Settings.batchManager.ActionRequestHeight;

			Settings.batchManager.BatchList.RestoreColumns(this.listViewBMBatch);
			Settings.batchManager.ActionList.RestoreColumns(this.listViewBMAction);
			Settings.batchManager.BatchDetail.RestoreColumns(this.listViewBMBatchDetail);
			Settings.batchManager.ActionDetail.RestoreColumns(this.listViewBMActionDetail);
			
			this.checkBoxBMAllRecords.Checked = Settings.batchManager.AllRecords;
			this.textBoxBMPageSize.Text = Settings.batchManager.PageSize;
			this.checkBoxBMAllBatches.Checked = Settings.batchManager.AllBatches;

			this.textBoxConfigServer.Text = Settings.options.ConfigServer;
			Settings.options.RestoreTranServerList(this.listBoxTranServer);
			this.textBoxBMCurrentTranServer.Text = Settings.options.CurrentTranServer;
		}

		/// <summary>
		/// Mirrors restoreSettings. The size is stored only in the Normal state, so a maximized or
		/// minimized size never replaces the restored size; CurrentTranServer is stored when a
		/// server is connected, not here.
		/// </summary>
		private void saveSettings()
		{
			Settings.ui.FrameState = this.WindowState;
			if (this.WindowState == FormWindowState.Normal)
			{
				Settings.ui.FrameSize = this.Size;
			}

			Settings.batchManager.FilterHeight = this.panelBMQueryBase.Height;
			Settings.batchManager.BatchList.Height = this.panelBMBatchesBase.Height;
			Settings.batchManager.BatchDetail.Height = this.panelBMBatchDetailControlsBase.Height;
			Settings.batchManager.ActionDetail.Height = this.panelBMActionDetailControlsBase.Height;
			Settings.batchManager.ActionRequestHeight = this.panelBMActionRequest.Height;

			Settings.batchManager.BatchList.SaveColumns(this.listViewBMBatch);
			Settings.batchManager.ActionList.SaveColumns(this.listViewBMAction);
			Settings.batchManager.BatchDetail.SaveColumns(this.listViewBMBatchDetail);
			Settings.batchManager.ActionDetail.SaveColumns(this.listViewBMActionDetail);

			Settings.batchManager.AllRecords = this.checkBoxBMAllRecords.Checked;
			Settings.batchManager.PageSize = this.textBoxBMPageSize.Text;
			Settings.batchManager.AllBatches = this.checkBoxBMAllBatches.Checked;

			Settings.options.ConfigServer = this.textBoxConfigServer.Text;
			Settings.options.SaveTranServerList(this.listBoxTranServer);
		}

        /// <summary>
        /// Does nothing if an animation thread already exists, so repeated start events from the
        /// loader share one thread.
        /// </summary>
        private void startRunningProgress()
        {
            if(threadProgress == null)
            {
                threadProgress = new System.Threading.Thread(new System.Threading.ThreadStart(runProgress));
                threadProgress.Name = "MainFrame.runProgress";

                threadProgress.Start();
            }
        }

        /// <summary>
        /// Aborting raises ThreadAbortException inside runProgress, whose finally block clears the
        /// bar; Join waits for that block before the field is cleared so a new thread cannot start
        /// beside the old one.
        /// </summary>
        private void stopRunningProgress()
        {
            if(threadProgress != null)
            {
                if (threadProgress.IsAlive)
                {
                    threadProgress.Abort();
                    threadProgress.Join();
                }
                threadProgress = null;
            }
        }

		/// <summary>
		/// Loops until the thread is aborted. Every 100 ms it advances the counter and posts it to
		/// the progress panel on the UI thread; BeginInvoke does not block, so the loop keeps its
		/// pace.
		/// </summary>
		private void runProgress()
		{
            if (brushProgress == null)
            {
                brushProgress = new SolidBrush(Color.Blue);
            }
            
            try
            {
                for (int i = 0; ; i++)
                {
                    // Once i passes int.MaxValue it wraps to int.MinValue, and int.MinValue % 100
                    // is -48; resetting to zero keeps the state within 0-99.
                    if (i < 0)
                    {
                        i = 0;
                    }

                    // For example, i = 257 gives state 57, so the bar fills 57 percent of the
                    // panel.
                    iProgressState = i % 100;
                    this.BeginInvoke((MethodInvoker) delegate { statusBarPanelProgress.Text = iProgressState.ToString(); });
                    System.Threading.Thread.Sleep(100);
                }
            }
            finally
            {
                // Runs when the thread is aborted: the state returns to zero and the panel text is
                // cleared on the UI thread.
                iProgressState = 0;
                this.BeginInvoke((MethodInvoker) delegate { statusBarPanelProgress.Text = ""; });
            }
		}

		/// <summary>
		/// Only statusBarPanelProgress is owner-drawn, so each call paints that panel. Multiplying
		/// before dividing keeps the width from truncating to zero: state 40 on a 75-pixel panel
		/// gives 3000 / 100 = 30 pixels.
		/// </summary>
		private void OnDrawStatusBar(object sender, StatusBarDrawItemEventArgs sbdevent)
		{
			if (brushProgress != null)
			{
				Rectangle rectangle = sbdevent.Bounds;
				rectangle.Width = iProgressState * rectangle.Width / 100;
                // The bar takes two thirds of the panel height and is moved down by a sixth of
                // that new height; an 18-pixel panel gives a 12-pixel bar offset by 2.
                rectangle.Height = rectangle.Height * 2/3;
                rectangle.Offset(0, rectangle.Height/6);
                
                sbdevent.Graphics.FillRectangle(brushProgress, rectangle);
			}
		}

		// The loader calls these members on its worker thread; each one hands itself to the frame's
		// own thread.
		public void OnQueryStart()
		{
			if (this.InvokeRequired) { this.BeginInvoke(new MethodInvoker(OnQueryStart)); return; }
			this.startRunningProgress();
		}

		public void OnQueryComplete(XmlDocument xmlResult)
		{
			// The result is normalized by MpfQuery before it becomes the current result, and the
			// lists are rebuilt from it before the animation stops.
			if (this.InvokeRequired) { this.BeginInvoke(new Action<XmlDocument>(OnQueryComplete), xmlResult); return; }
			MpfQuery.NormalizeBatches(xmlResult);
			MpfQuery.xmlCurrentBMResult = xmlResult;
			loadControls();

			this.stopRunningProgress();
		}

		public void OnQueryError(Exception exception)
		{
			if (this.InvokeRequired) { this.BeginInvoke(new Action<Exception>(OnQueryError), exception); return; }
			this.reportSqlException(exception);
			this.stopRunningProgress();
		}

		public void OnCommandStart()
		{
			if (this.InvokeRequired) { this.BeginInvoke(new MethodInvoker(OnCommandStart)); return; }
			this.startRunningProgress();
		}

		public void OnCommandComplete(int iResult)
		{
			if (this.InvokeRequired) { this.BeginInvoke(new Action<int>(OnCommandComplete), iResult); return; }
			// The row count comes from the loader's command result and is shown before the
			// progress animation stops.
			MessageBox.Show(
				this, 
				String.Format("Command completed successfuly.\nWas updated {0} row(s)", iResult),
				"Command Complete",
				MessageBoxButtons.OK,
				MessageBoxIcon.Information);
			this.stopRunningProgress();

			// A command that changed rows reruns the last query, so the lists show the changes;
			// this needs a filter stored by an earlier Retrieve Records.
			if (iResult > 0 && MpfQuery.xmlCurrentBMFilter != null)
			{
				this.startQuery(MpfQuery.BatchManagerQuery(MpfQuery.xmlCurrentBMFilter));
			}
		}

		public void OnCommandError(Exception exception)
		{
			if (this.InvokeRequired) { this.BeginInvoke(new Action<Exception>(OnCommandError), exception); return; }
			this.reportSqlException(exception);
			this.stopRunningProgress();
		}

		public void InitProgressbar(int iMin, int iMax)
		{
		}

		public void ShowProgress(int iValue)
		{
		}

		/// <summary>
		/// Callable from any thread; loadBatchList also calls it on the UI thread after each
		/// refill.
		/// </summary>
		public void ShowStatus(string strStatus)
		{
			if (this.InvokeRequired) { this.BeginInvoke(new Action<string>(ShowStatus), strStatus); return; }
			this.statusBarPanelStatus.Text = strStatus;
		}

		private void OnCloseMainFrame(object sender, CancelEventArgs e)
		{
			// Closing is never cancelled. Any pending load is cancelled with its progress, then
			// settings are written.
			if (loader.InProgress == true)
			{
				loader.CancelExecution();
				this.stopRunningProgress();
			}
			this.saveSettings();
			Settings.Save();
		}

		/// <summary>
		/// Requires the filter to pass its own validation. The page size and the
		/// batches-without-actions option are appended as pageSize and allBatches elements under
		/// the filter's root before the query text is built.
		/// </summary>
		private void OnBMRetrieveRecords(object sender, System.EventArgs e)
		{
			if (this.filterBM.Valid())
			{
				XmlDocument xmlFilter = this.filterBM.Value;

				// With All Records checked the page size is disabled and no pageSize element is
				// sent.
				if (this.checkBoxBMAllRecords.Checked != true)
				{
					string strPageSize = this.textBoxBMPageSize.Text;
					// The pattern accepts one to six decimal digits, and the number must lie in
					// 1-65000. Empty text, signs and spaces fail.
					Regex regex = new Regex(@"^[0-9]{1,6}$");
					Match match= regex.Match(strPageSize);
					// The pattern guarantees int.Parse succeeds, since six digits fit an int. For
					// example, "0" and "70000" are rejected, while "500" passes.
					if (match.Success != true || int.Parse(strPageSize) < 1 || int.Parse(strPageSize) > 65000)
					{
						MessageBox.Show(
							Form.ActiveForm,
							@"""Show First"" must be number 1-65000",
							"Filter Error",
							MessageBoxButtons.OK,
							MessageBoxIcon.Error
							);
						this.textBoxBMPageSize.Focus();
						return;
					}

					XmlElement xmlElement = xmlFilter.CreateElement("pageSize");
					xmlFilter.DocumentElement.AppendChild(xmlElement);
					xmlElement.AppendChild(xmlFilter.CreateTextNode(strPageSize));
				}

				if (this.checkBoxBMAllBatches.Checked == true)
				{
					XmlElement xmlElement = xmlFilter.CreateElement("allBatches");
					xmlFilter.DocumentElement.AppendChild(xmlElement);
					xmlElement.AppendChild(xmlFilter.CreateTextNode("1"));
				}

				// Stored before the query starts, so OnCommandComplete can rerun the same filter
				// after a command.
				MpfQuery.xmlCurrentBMFilter = xmlFilter;
				this.startQuery(MpfQuery.BatchManagerQuery(xmlFilter));

			}
		}

		private void OnBMClearFilter(object sender, System.EventArgs e)
		{
			this.filterBM.Clear();
		}

		/// <summary>
		/// The page size only applies when All Records is unchecked, so its box is disabled
		/// otherwise.
		/// </summary>
		private void OnBMAllRecordsChecked(object sender, System.EventArgs e)
		{
			this.textBoxBMPageSize.Enabled = !this.checkBoxBMAllRecords.Checked;
		}

		/// <summary>
		/// Runs on each selection change in the batch list. Actions are loaded for every selected
		/// batch, but the batch detail only fills when exactly one batch is selected.
		/// </summary>
		private void OnBMBatchSelected(object sender, System.EventArgs e)
		{
			this.SuspendLayout();

			// loadActionList selects its first row, which in turn runs OnBMActionSelected and
			// fills the action detail.
			loadActionList(this.listViewBMAction, Settings.batchManager.ActionList.Columns, this.listViewBMBatch.SelectedItems);

			loadBatchDetail(
				this.listViewBMBatchDetail, 
				this.textBoxBMBatchResponse,
				Settings.batchManager.BatchList.Columns,
				this.listViewBMBatch.SelectedItems);
			
			// Called after both loads so the buttons and counters reflect the new action list as
			// well.
			setControlState();

			this.ResumeLayout(false);
		}

		private void OnBMActionSelected(object sender, System.EventArgs e)
		{
  			this.SuspendLayout();

			// The action detail fills only when exactly one action is selected; otherwise its
			// fields are cleared.
			loadActionDetail(
				this.listViewBMActionDetail, 
				this.textBoxBMActionRequest,
				this.textBoxBMActionResponse,
				Settings.batchManager.ActionList.Columns,
				this.listViewBMAction.SelectedItems);

			setControlState();

			this.ResumeLayout(false);
		}

		/// <summary>
		/// A batch with exactly one action opens that action's detail directly; otherwise the batch
		/// detail tab is shown.
		/// </summary>
		private void OnBMBatchDoubleClick(object sender, System.EventArgs e)
		{
			if (this.listViewBMBatch.SelectedItems.Count == 1)
			{
				if (this.listViewBMAction.Items.Count == 1)
				{
					this.listViewBMAction.Items[0].Selected = true;
					this.tabControlBatchManager.SelectedTab = this.tabPageBMActionDetail;
				}
				else
				{
    				this.tabControlBatchManager.SelectedTab = this.tabPageBMBatchDetail;
				}
			}
		}

		private void OnBMActionDoubleClick(object sender, System.EventArgs e)
		{
			if (this.listViewBMAction.SelectedItems.Count == 1)
			{
				this.tabControlBatchManager.SelectedTab = this.tabPageBMActionDetail;
			}
		}

		/// <summary>
		/// An empty list means no selected batch had an ID, so no command is sent.
		/// </summary>
		private void OnBMExecuteBatches(object sender, System.EventArgs e)
		{
			string strBatchId = this.selectedBatchIdList();
			if (strBatchId != "")
			{
				this.startCommand(MpfQuery.ExecuteBatchQuery(strBatchId));
			}
		}

		/// <summary>
		/// The same ID list as Execute, sent only after the user confirms.
		/// </summary>
		private void OnBMDeleteBatches(object sender, System.EventArgs e)
		{
			string strBatchId = this.selectedBatchIdList();
			if (strBatchId != "")
			{
				DialogResult dialogResult= MessageBox.Show(
					this,
					@"Are you sure you want to delete all selected batches?",
					"Deleting batches",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question
					);
				if (dialogResult == DialogResult.Yes)
				{
					this.startCommand(MpfQuery.DeleteBatchQuery(strBatchId));
				}
			}
		}

		private void OnBMExecuteActions(object sender, System.EventArgs e)
		{
			string strActionId = this.selectedActionIdList();
			if (strActionId != "")
			{
				this.startCommand(MpfQuery.ExecuteActionQuery(strActionId));
			}
		}

		/// <summary>
		/// Deletes the selected actions after confirmation; an empty ID list sends nothing.
		/// </summary>
		private void OnBMDeleteActions(object sender, System.EventArgs e)
		{
			string strActionId = this.selectedActionIdList();
			if (strActionId != "")
			{
				DialogResult dialogResult = MessageBox.Show(
					this,
					@"Are you sure you want to delete all selected actions?",
					"Deleting actions",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question
					);
				if (dialogResult == DialogResult.Yes)
				{
					this.startCommand(MpfQuery.DeleteActionQuery(strActionId));
				}
			}
		}

		/// <summary>
		/// Works only with a single selection. Deselecting before selecting the neighbour keeps one
		/// row selected, and each change runs OnBMBatchSelected again, which reloads the actions
		/// and detail.
		/// </summary>
		private void OnBMPrevBatch(object sender, System.EventArgs e)
		{
			if (this.listViewBMBatch.SelectedItems.Count == 1)
			{
				int index = this.listViewBMBatch.SelectedIndices[0];
				if (index > 0)
				{
					this.SuspendLayout();
					this.listViewBMBatch.Items[index].Selected = false;
					this.listViewBMBatch.Items[index - 1].Selected = true;
					this.ResumeLayout(false);
				}
			}
		}

		/// <summary>
		/// The upper bound stops at the last row; setControlState also disables the button there.
		/// </summary>
		private void OnBMNextBatch(object sender, System.EventArgs e)
		{
			if (this.listViewBMBatch.SelectedItems.Count == 1)
			{
				int index = this.listViewBMBatch.SelectedIndices[0];
				if (index < this.listViewBMBatch.Items.Count - 1)
				{
					this.SuspendLayout();
					this.listViewBMBatch.Items[index].Selected = false;
					this.listViewBMBatch.Items[index + 1].Selected = true;
					this.ResumeLayout(false);
				}
			}
		}

		/// <summary>
		/// Moves the single selected action up one row; selection events reload the action detail.
		/// </summary>
		private void OnBMPrevAction(object sender, System.EventArgs e)
		{
			if (this.listViewBMAction.SelectedItems.Count == 1)
			{
				int index = this.listViewBMAction.SelectedIndices[0];
				if (index > 0)
				{
					this.SuspendLayout();
					this.listViewBMAction.Items[index].Selected = false;
					this.listViewBMAction.Items[index - 1].Selected = true;
					this.ResumeLayout(false);
				}
			}
		}

		/// <summary>
		/// Moves the single selected action down one row, stopping at the last one.
		/// </summary>
		private void OnBMNextAction(object sender, System.EventArgs e)
		{
			if (this.listViewBMAction.SelectedItems.Count == 1)
			{
				int index = this.listViewBMAction.SelectedIndices[0];
				if (index < this.listViewBMAction.Items.Count - 1)
				{
					this.SuspendLayout();
					this.listViewBMAction.Items[index].Selected = false;
					this.listViewBMAction.Items[index + 1].Selected = true;
					this.ResumeLayout(false);
				}
			}
		}

		/// <summary>
		/// One context menu serves both lists; the active control tells which list opened it, and
		/// Copy is enabled only for a single selected row.
		/// </summary>
		private void OnMenuBMListPopup(object sender, System.EventArgs e)
		{
			Control controlActive = this.ActiveControl;
			ListView listView;
			if (controlActive == this.listViewBMBatch)
			{
				listView = this.listViewBMBatch;
			}
			else if (controlActive == this.listViewBMAction)
			{
				listView = this.listViewBMAction;
			}
			else
			{
				menuItemBMListCopy.Enabled = false;
				return;
			}

			menuItemBMListCopy.Enabled = listView.SelectedItems.Count == 1;
		}

		/// <summary>
		/// Copies the batch_id or action_id of the record node held in the selected row's Tag; an
		/// empty ID leaves the clipboard unchanged.
		/// </summary>
		private void OnMenuBMListCopy(object sender, System.EventArgs e)
		{
			Control controlActive = this.ActiveControl;
			ListView listView;
			string strId;
			if (controlActive == this.listViewBMBatch)
			{
				listView = this.listViewBMBatch;
				strId = "batch_id";
			}
			else if (controlActive == this.listViewBMAction)
			{
				listView = this.listViewBMAction;
				strId = "action_id";
			}
			else
			{
				return;
			}
			
			if (listView.SelectedItems.Count == 1)
			{
				XmlNode xmlNode = (XmlNode) listView.SelectedItems[0].Tag;
				string strValue = Store.nodeString(xmlNode, strId, "");
				if (strValue != "")
				{
					Clipboard.SetDataObject(strValue);
				}
			}
		}

		/// <summary>
		/// The configuration server text is split into server and database at its last dot. The
		/// list is loaded synchronously under a wait cursor; on success it is stored in Settings
		/// and the frame connects to whatever entry the refilled list box has selected.
		/// </summary>
		private void OnGetTranServerList(object sender, System.EventArgs e)
		{
			string strServer = this.extractServer(this.textBoxConfigServer.Text);
			string strDatabase = this.extractDatabase(this.textBoxConfigServer.Text);
			string strUser = "";
			string strPassword = "";

			Cursor.Current = Cursors.WaitCursor;
			string[] tranServer = MpfQuery.LoadTranServerList(this.loader, strServer, strDatabase, strUser, strPassword);
			if (tranServer != null)
			{
				Settings.options.TranServer = tranServer;
				Settings.options.RestoreTranServerList(this.listBoxTranServer);
				this.OnConnectTranServer(null, null);
			}
			Cursor.Current = Cursors.Default;
		}

        private void OnConnectTranServer(object sender, System.EventArgs e)
        {
            string strServerDatabase = (string)this.listBoxTranServer.SelectedItem;
            // A reconnect happens only when the choice differs from the server connected to. The
            // current result is then dropped and the lists are emptied.
            if (strServerDatabase != this.textBoxBMCurrentTranServer.Text)
            {
                Settings.options.CurrentTranServer = strServerDatabase;
                this.textBoxBMCurrentTranServer.Text = strServerDatabase;
                MpfQuery.xmlCurrentBMResult = null;
                this.loadControls();
            }
        }

		/// <summary>
		/// The column buttons only move entries between the editor's list boxes; Apply commits the
		/// changes and Cancel rolls them back.
		/// </summary>
		private void OnBMBatchAddColumn(object sender, System.EventArgs e)
		{
			columnEditorBMBatch.MoveToVisible();
		}

		private void OnBMBatchRemoveColumn(object sender, System.EventArgs e)
		{
			columnEditorBMBatch.MoveToAll();
		}

		private void OnBMBatchUpColumn(object sender, System.EventArgs e)
		{
			columnEditorBMBatch.MoveUp();
		}

		private void OnBMBatchDownColumn(object sender, System.EventArgs e)
		{
			columnEditorBMBatch.MoveDown();
		}

		private void OnBMActionAddColumn(object sender, System.EventArgs e)
		{
			columnEditorBMAction.MoveToVisible();
		}

		private void OnBMActionRemoveColumn(object sender, System.EventArgs e)
		{
			columnEditorBMAction.MoveToAll();
		}

		private void OnBMActionUpColumn(object sender, System.EventArgs e)
		{
			columnEditorBMAction.MoveUp();
		}

		private void OnBMActionDownColumn(object sender, System.EventArgs e)
		{
			columnEditorBMAction.MoveDown();
		}

		/// <summary>
		/// Old rows are cleared because their subitems follow the previous column order. The
		/// columns are rebuilt from Settings after Commit, then the lists are refilled from the
		/// current result.
		/// </summary>
		private void OnBMColumnsApply(object sender, System.EventArgs e)
		{
			columnEditorBMBatch.Commit();
			columnEditorBMAction.Commit();
			
			this.listViewBMBatch.Items.Clear();
			this.listViewBMAction.Items.Clear();

			Settings.batchManager.BatchList.RestoreColumns(this.listViewBMBatch);
			Settings.batchManager.ActionList.RestoreColumns(this.listViewBMAction);

            this.loadControls();
		}

		private void OnBMColumnsCancel(object sender, System.EventArgs e)
		{
			columnEditorBMBatch.Rollback();
			columnEditorBMAction.Rollback();
		}

		/// <summary>
		/// Resets both column sets to their defaults and rebuilds the list headers. The editors are
		/// rolled back afterwards, so their list boxes are reset along with the lists, and the rows
		/// are then reloaded.
		/// </summary>
		private void OnBMColumnsLoadDefault(object sender, System.EventArgs e)
		{
			Settings.batchManager.BatchList.SetDefault();
			Settings.batchManager.ActionList.SetDefault();
			
			this.listViewBMBatch.Items.Clear();
			this.listViewBMAction.Items.Clear();

			Settings.batchManager.BatchList.RestoreColumns(this.listViewBMBatch);
			Settings.batchManager.ActionList.RestoreColumns(this.listViewBMAction);

			columnEditorBMBatch.Rollback();
			columnEditorBMAction.Rollback();
            
            this.loadControls();
		}

		/// <summary>
		/// Fills the list with one row per child of the result's root element, storing the XML node
		/// in each row's Tag. Subitems follow the sorted column order and skip hidden columns: with
		/// A visible, B hidden and C visible, each row holds A and C. Returns the row count.
		/// </summary>
		private int loadBatchList(ListView listView, Column[] columnDefinition, XmlDocument xmlResult)
		{
			columnDefinition = ColumnComparer.Sort(columnDefinition);

			int iVisibleColumnCount = 0;
			for (int i = 0; i < columnDefinition.Length; i++)
				if (columnDefinition[i].Visible == true)
					iVisibleColumnCount++;

			listView.SuspendLayout();
			listView.Items.Clear();

			// The array is reused across records; each ListViewItem builds its own subitems from
			// it when constructed.
			string[] subItems = new string[iVisibleColumnCount];
			XmlNodeList xmlRecords = xmlResult.DocumentElement.ChildNodes;
			for (int j = 0; j < xmlRecords.Count; j++)
			{
				XmlNode xmlBatch = xmlRecords[j];

				int k = 0;
				for (int i = 0; i < columnDefinition.Length; i++)
					if (columnDefinition[i].Visible == true)
						subItems[k++] = Store.nodeString(xmlBatch, columnDefinition[i].Code, "");

				ListViewItem listViewItem = new ListViewItem(subItems);
				listViewItem.Tag = xmlBatch;
				listView.Items.Add(listViewItem);
			}

			listView.ResumeLayout(false);
			// Runs before any row is selected, so the counters show "Batches: n" until
			// loadControls selects the first row.
			setControlState();
			this.ShowStatus(xmlRecords.Count.ToString() + " batches loaded");
			return xmlRecords.Count;
		}

		/// <summary>
		/// Concatenates the action child nodes of each selected batch, in selection order.
		/// Selecting the first row fills the action detail; with no rows, OnBMActionSelected is
		/// called directly so the detail clears and the buttons update.
		/// </summary>
		private int loadActionList(ListView listView, Column[] columnDefinition, ListView.SelectedListViewItemCollection itemSelected)
		{
			columnDefinition = ColumnComparer.Sort(columnDefinition);

			int iVisibleColumnCount = 0;
			for (int i = 0; i < columnDefinition.Length; i++)
				if (columnDefinition[i].Visible == true)
					iVisibleColumnCount++;

			listView.SuspendLayout();
			listView.Items.Clear();

			string[] subItems = new string[iVisibleColumnCount];
			for (int l = 0; l < itemSelected.Count; l++)
			{
				XmlNode xmlBatch = (XmlNode) itemSelected[l].Tag;
				XmlNodeList xmlActions = xmlBatch.SelectNodes("action");

				for (int j = 0; j < xmlActions.Count; j++)
				{
					XmlNode xmlAction = xmlActions[j];

					int k = 0;
					for (int i = 0; i < columnDefinition.Length; i++)
						if (columnDefinition[i].Visible == true)
							subItems[k++] = Store.nodeString(xmlAction, columnDefinition[i].Code, "");

					ListViewItem listViewItem = new ListViewItem(subItems);
					listViewItem.Tag = xmlAction;
					listView.Items.Add(listViewItem);
				}
			}
			if (listView.Items.Count > 0)
			{
				listView.Items[0].Selected = true;
			}
			else
			{
				this.OnBMActionSelected(null, null);
			}

			listView.ResumeLayout(false);
			return listView.Items.Count;
		}

		/// <summary>
		/// A missing result is replaced by an empty root document, so the lists can be cleared by
		/// the normal path.
		/// </summary>
		private void loadControls()
		{
			if (MpfQuery.xmlCurrentBMResult == null)
			{
				MpfQuery.xmlCurrentBMResult = new XmlDocument();
				MpfQuery.xmlCurrentBMResult.LoadXml("<ROOT/>");
			}
			int iBatchCount = this.loadBatchList(this.listViewBMBatch, Settings.batchManager.BatchList.Columns, MpfQuery.xmlCurrentBMResult);
			// Selecting the first batch runs OnBMBatchSelected, which loads the actions. Without
			// batches, the action list is cleared explicitly, since no selection event fires.
			if (iBatchCount > 0)
			{
				this.listViewBMBatch.Items[0].Selected = true;
			}
			else
			{
				this.loadActionList(this.listViewBMAction, Settings.batchManager.ActionList.Columns, this.listViewBMBatch.SelectedItems);
			}
		}

		/// <summary>
		/// Clears the detail, then, for a single selected batch, lists every column definition
		/// (hidden ones included, unsorted) as a title/value pair. The batch_response value goes
		/// formatted into the response box instead of the list.
		/// </summary>
		private void loadBatchDetail(ListView listViewDetail, TextBox textBoxResponse, Column[] columnDefinition, ListView.SelectedListViewItemCollection itemSelected)
		{
			listViewDetail.SuspendLayout();
			listViewDetail.Items.Clear();
			textBoxResponse.Text = "";

			if (itemSelected.Count == 1)
			{
				XmlNode xmlBatch = (XmlNode) itemSelected[0].Tag;

				for (int i = 0; i < columnDefinition.Length; i++)
					if (columnDefinition[i].Code == "batch_response")
					{
						textBoxResponse.Text = Store.FormatXml(Store.nodeString(xmlBatch, columnDefinition[i].Code, ""));
					}
					else
					{
						string[] subItems = new string[2]
							{
								columnDefinition[i].Title, 
								Store.nodeString(xmlBatch, columnDefinition[i].Code, "")
							};
						ListViewItem listViewItem = new ListViewItem(subItems);
						listViewDetail.Items.Add(listViewItem);
					}
			}
			listViewDetail.ResumeLayout(false);
		}

		/// <summary>
		/// Works like loadBatchDetail, but routes request and response into their own formatted
		/// text boxes, and every other column becomes a title/value row.
		/// </summary>
		private void loadActionDetail(ListView listViewDetail, TextBox textBoxRequest, TextBox textBoxResponse, Column[] columnDefinition, ListView.SelectedListViewItemCollection itemSelected)
		{
			listViewDetail.SuspendLayout();
			listViewDetail.Items.Clear();
			textBoxRequest.Text = "";
			textBoxResponse.Text = "";

			if (itemSelected.Count == 1)
			{
				XmlNode xmlAction = (XmlNode) itemSelected[0].Tag;
				for (int i = 0; i < columnDefinition.Length; i++)
					if (columnDefinition[i].Code == "response")
					{
						textBoxResponse.Text = Store.FormatXml(Store.nodeString(xmlAction, columnDefinition[i].Code, ""));
					}
					else if (columnDefinition[i].Code == "request")
					{
						textBoxRequest.Text = Store.FormatXml(Store.nodeString(xmlAction, columnDefinition[i].Code, ""));
					}
					else
					{
						string[] subItems = new string[2]
							{
								columnDefinition[i].Title, 
								Store.nodeString(xmlAction, columnDefinition[i].Code, "")
							};
						ListViewItem listViewItem = new ListViewItem(subItems);
						listViewDetail.Items.Add(listViewItem);
					}
			}
			listViewDetail.ResumeLayout(false);
		}

		/// <summary>
		/// Derives button states and status counters from the list counts and the first selected
		/// index. Execute and Delete need any selection; Previous and Next need exactly one
		/// selected row that is not at that end of the list.
		/// </summary>
		private void setControlState()
		{
			int iBatchCount = this.listViewBMBatch.Items.Count;
			int iActionCount = this.listViewBMAction.Items.Count;
			int iBatchSelected = listViewBMBatch.SelectedItems.Count;
			int iActionSelected = listViewBMAction.SelectedItems.Count;
			int iBatchIndex = iBatchSelected > 0 ? this.listViewBMBatch.SelectedIndices[0] : -1;
			int iActionIndex = iActionSelected > 0 ? this.listViewBMAction.SelectedIndices[0] : -1;
			
			this.buttonBMDeleteBatches.Enabled = this.buttonBMExecuteBatches.Enabled = iBatchSelected > 0;
			this.buttonBMDeleteActions.Enabled = this.buttonBMExecuteActions.Enabled = iActionSelected > 0;
			this.buttonBMPrevBatch.Enabled = iBatchSelected == 1 && iBatchIndex > 0;
			this.buttonBMNextBatch.Enabled = iBatchSelected == 1 && iBatchIndex < iBatchCount - 1;
			this.buttonBMPrevAction.Enabled = iActionSelected == 1 && iActionIndex > 0;
			this.buttonBMNextAction.Enabled = iActionSelected == 1 && iActionIndex < iActionCount - 1;

			string strCounter;
			// For example, 10 batches with 3 selected show "Batches: 3/10"; a single selection at
			// index 4 shows "Batch: 5/10".
			switch(iBatchSelected)
			{
				case 0: strCounter = @"Batches: " + iBatchCount; break;
				case 1: strCounter = @"Batch: " + (iBatchIndex + 1) + "/" + iBatchCount; break;
				default: strCounter = @"Batches: " + iBatchSelected + "/" + iBatchCount; break;
			}
			this.statusBarPanelBMBatch.Text = strCounter;

			switch(iActionSelected)
			{
				case 0: strCounter = @"Actions: " + iActionCount; break;
				case 1: strCounter = @"Action: " + (iActionIndex + 1) + "/" + iActionCount; break;
				default: strCounter = @"Actions: " + iActionSelected + "/" + iActionCount; break;
			}
			this.statusBarPanelBMAction.Text = strCounter;
		}

		/// <summary>
		/// Joins the IDs of the selected batches as quoted values separated by commas, doubling any
		/// single quote inside an ID: IDs 12 and O'X give '12','O''X'. Rows without an ID are
		/// skipped.
		/// </summary>
		private string selectedBatchIdList()
		{
			ListView.SelectedListViewItemCollection itemSelected = this.listViewBMBatch.SelectedItems;
			string strBatchIdList = "";
			for (int i = 0; i < itemSelected.Count; i++)
			{
				XmlNode xmlBatch = (XmlNode) itemSelected[i].Tag;
				string strBatchId = Store.nodeString(xmlBatch, "batch_id", "");
				if (strBatchId != "")
				{
					strBatchIdList += (strBatchIdList != "" ? "," : "") + "'" + strBatchId.Replace("'", "''") + "'";
				}
			}
			return strBatchIdList;
		}

		/// <summary>
		/// Builds the same quoted, comma-separated list from the action_id of each selected action.
		/// </summary>
		private string selectedActionIdList()
		{
			ListView.SelectedListViewItemCollection itemSelected = this.listViewBMAction.SelectedItems;
			string strActionIdList = "";
			for (int i = 0; i < itemSelected.Count; i++)
			{
				XmlNode xmlAction = (XmlNode) itemSelected[i].Tag;
				string strActionId = Store.nodeString(xmlAction, "action_id", "");
				if (strActionId != "")
				{
					strActionIdList += (strActionIdList != "" ? "," : "") + "'" + strActionId.Replace("'", "''") + "'";
				}
			}
			return strActionIdList;
		}

		/// <summary>
		/// The server and database come from the connected transaction server string. If another
		/// operation blocks the start, the user may cancel it and retry; false is returned only
		/// when that retry does not start.
		/// </summary>
		private bool startCommand(string strCommand)
		{
			string strServer = this.extractServer(Settings.options.CurrentTranServer);
			string strDatabase = this.extractDatabase(Settings.options.CurrentTranServer);
			string strUser = "";
			string strPassword = "";
			if (loader.StartCommand(strCommand, strServer, strDatabase, strUser, strPassword) == false)
			{
				DialogResult dialogResult= MessageBox.Show(
					this,
					@"Previouse database operation is in progress do you want to cancel it?",
					"Command execution",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question
					);

				if (dialogResult == DialogResult.Yes)
				{
					loader.CancelExecution();
					bool bStarted = loader.StartCommand(strCommand, strServer, strDatabase, strUser, strPassword);
					if (bStarted == false)
					{
						MessageBox.Show(
							this,
							@"Command not started",
							"Data Loading",
							MessageBoxButtons.OK,
							MessageBoxIcon.Error
							);
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Follows the same flow as startCommand, but reports "Query started" on the status bar
		/// when the retry succeeds.
		/// </summary>
		private bool startQuery(string strQuery)
		{
			string strServer = this.extractServer(Settings.options.CurrentTranServer);
			string strDatabase = this.extractDatabase(Settings.options.CurrentTranServer);
			string strUser = "";
			string strPassword = "";
			if (loader.StartQuery(strQuery, strServer, strDatabase, strUser, strPassword) == false)
			{
				DialogResult dialogResult= MessageBox.Show(
					this,
					@"Previouse loading is in progress do you want to cancel it?",
					"Data Loading",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question
					);

				if (dialogResult == DialogResult.Yes)
				{
					loader.CancelExecution();
					bool bStarted = loader.StartQuery(strQuery, strServer, strDatabase, strUser, strPassword);
					if (bStarted == true)
					{
						this.ShowStatus("Query started");
					}
					else
					{
						MessageBox.Show(
							this,
							@"Query not started",
							"Data Loading",
							MessageBoxButtons.OK,
							MessageBoxIcon.Error
							);
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Shows the full exception text, stack trace included, for both query and command errors.
		/// </summary>
		private void reportSqlException(Exception exception)
		{
			MessageBox.Show(this, exception.ToString(), "Error execution command");
		}

		/// <summary>
		/// The greedy first group takes everything up to the last dot: "host.domain.db" gives
		/// server "host.domain". Text without a dot gives null.
		/// </summary>
		private string extractServer(string strServerDatabase)
		{
			Regex regex=new Regex(@"^(.+)\.([^.]+)$");
			Match match = regex.Match(strServerDatabase);
			if (match.Success == true && match.Groups.Count > 0)
			{
				return match.Groups[1].ToString();
			}			
			return null;
		}

		private string extractDatabase(string strServerDatabase)
		{
			// Returns the part after the last dot, so "host.domain.db" gives "db"; text without a
			// dot gives null.
			Regex regex=new Regex(@"^.+\.([^.]+)$");
			Match match = regex.Match(strServerDatabase);
			if (match.Success == true && match.Groups.Count > 1)
			{
				return match.Groups[1].ToString();
			}			
			return null;
		}
	}
}
