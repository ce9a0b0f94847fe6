/*
 * Extends SMC.Managers.OperationManager for the workflow designer: it opens modal WPF and WinForms
 * dialogs for triggers, processes, variables and properties, and sends request messages to the
 * management server through m_ManagementProxy, recording each one first. Workflows are opened by
 * ID or from a file, and InitWorkflow snapshots their XML, default agent and breakpoints so that
 * IsWorkflowDirty can later compare the edited workflow against that snapshot. Several calls block
 * the UI thread in DoEvents loops until an asynchronous response handler clears a waiting flag, as
 * CopyConstructs does with CopyConstructsResponseAsync. Breakpoints are kept per workflow ID in
 * m_Breakpoints and mirrored to XML files in the desktop preferences folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml.Serialization;
using AutoMate.AutoMate.WFD.Managers;
using AutoMate.Constructs.v11;
using AutoMate.Messages.WCF;
using AutoMate.SMC.GUI;
using AutoMate.SMC.GUI.TriggerConfigUCs;
using AutoMate.SMC.Managers;
using AutoMate.Utilities.v11;
using AutoMate.Triggers.UI;
using AutoMate.WFD.Forms;
using AM = AutoMate;
using UI = AutoMate.SMC.GUI;
using AutoMate.VariableEngine;
using MessageBox = System.Windows.Forms.MessageBox;
using Application = System.Windows.Forms.Application;

namespace AutoMate.WFD.Managers
{
    public class OperationManager : SMC.Managers.OperationManager, Forms.IOperationManager, UI.IOperationManager
    {
        #region Variables
        /// <summary>
        /// The workflow that the Create*, Add*, Remove* and breakpoint methods act on; each of them
        /// dereferences it, so it must be set before they are called. GetWorkflowSync also
        /// overwrites it as a side effect of fetching.
        /// </summary>
        protected WorkFlowConstruct m_CurrentWorkflow;
        public WorkFlowConstruct CurrentWorkflow
        {
            get { return m_CurrentWorkflow; }
            set { m_CurrentWorkflow = value; }
        }

        /// <summary>
        /// The item that SetBreakpoint and RemoveBreakpoint take the item ID from.
        /// </summary>
        protected WorkFlowItemConstruct m_CurrentWorkflowItem;
        public WorkFlowItemConstruct CurrentWorkflowItem
        {
            get { return m_CurrentWorkflowItem; }
            set { m_CurrentWorkflowItem = value; }
        }

        protected WorkFlowLinkConstruct m_CurrentWorkflowLink;
        public WorkFlowLinkConstruct CurrentWorkflowLink
        {
            get { return m_CurrentWorkflowLink; }
            set { m_CurrentWorkflowLink = value; }
        }

        /// <summary>
        /// Two preference objects: the clean one is what gets loaded and saved, and the getter
        /// hands out the dirty one for editing.
        /// </summary>
        protected WFDDesktopUserPrefsConstruct m_DirtyDesktopUserPrefs;
        protected WFDDesktopUserPrefsConstruct m_CleanDesktopUserPrefs;
        /// <summary>
        /// Assigning a value keeps it as the clean copy and gives callers a clone, so edits made
        /// through the getter do not reach the saved object until a new value is assigned.
        /// Assigning null clears both copies.
        /// </summary>
        public WFDDesktopUserPrefsConstruct DesktopUserPrefs
        {
            get { return m_DirtyDesktopUserPrefs; }
            set
            {
                if (value == null)
                {
                    m_CleanDesktopUserPrefs = null;
                    m_DirtyDesktopUserPrefs = null;
                }
                else
                {
                    m_CleanDesktopUserPrefs = value;
                    m_DirtyDesktopUserPrefs = (WFDDesktopUserPrefsConstruct)CloneConstruct(m_CleanDesktopUserPrefs);
                }
            }
        }

        /// <summary>
        /// The variable that VariableForm binds to; ShowAddVariableForm swaps a new one in and
        /// restores the old one on cancel.
        /// </summary>
        protected VariableConstruct m_CurrentVariable;
        public VariableConstruct CurrentVariable
        {
            get { return m_CurrentVariable; }
            set { m_CurrentVariable = value; }
        }

        /// <summary>
        /// Keyed by workflow ID and filled by InitWorkflow, which falls back to a fixed agent ID
        /// when the workflow has none or the user lacks execute permission on it.
        /// </summary>
        protected Dictionary<string, string> m_DefaultAgentIDs;
        public string DefaultAgentID
        {
            // The dictionary indexer throws KeyNotFoundException if InitWorkflow has not yet run
            // for the current workflow.
            get { return m_DefaultAgentIDs[m_CurrentWorkflow.ID]; }
        }

        /// <summary>
        /// Holds the pending name that RenameConstructPart2 applies and then resets to empty.
        /// </summary>
        protected string m_NewName = string.Empty;

        /// <summary>
        /// Breakpoints per workflow ID. RunLocalWorkflow sends this whole dictionary, not only the
        /// running workflow's list.
        /// </summary>
        protected Dictionary<string, List<WorkflowBreakpoint>> m_Breakpoints;
        public Dictionary<string, List<WorkflowBreakpoint>> Breakpoints
        {
            get { return m_Breakpoints; }
            set { m_Breakpoints = value; }
        }

        /// <summary>
        /// The XML snapshot, per workflow ID, that IsWorkflowDirty deserializes and compares
        /// against; written by InitWorkflow and SaveWorkflow.
        /// </summary>
        protected Dictionary<string, string> m_OriginalWorkflowXml;
        /// <summary>
        /// The workflow object that was current when it was opened or saved, per ID;
        /// IsWorkflowDirty1 compares against it.
        /// </summary>
        protected Dictionary<string, WorkFlowConstruct> m_OriginalWorkflow;

        /// <summary>
        /// Pending task, trigger and workflow changes keyed by ID. While any of these dictionaries
        /// is non-empty, both dirty checks report dirty, and the repository response lists their
        /// entries ahead of the server's.
        /// </summary>
        protected Dictionary<string, AutomationConstruct> m_EditedTasks;
        protected Dictionary<string, AutomationConstruct> m_AddedTasks;

        protected Dictionary<string, AutomationConstruct> m_EditedTriggers;
        protected Dictionary<string, AutomationConstruct> m_AddedTriggers;

        protected Dictionary<string, AutomationConstruct> m_EditedWorkflows;

        /// <summary>
        /// Result slot for CopyConstructs, filled by CopyConstructsResponseAsync.
        /// </summary>
        protected List<AutomationObjectInfoConstruct> m_AutomationObjectsCopies = null;

        /// <summary>
        /// The owning WinForms form; every Show*Form method that builds a PresentationWindow reads
        /// its Height and Handle, so it must be set first.
        /// </summary>
        public Form Parent = null;

        // New Form Controls
        private UI.Triggers m_NewTriggerUC = null;

        /// <summary>
        /// The one current WPF host window; each Show* method replaces it, and the button handlers
        /// close whichever one it holds.
        /// </summary>
        PresentationWindow m_WPFHostWindow = null;
        Form m_WPFHostForm = null;
        protected bool m_WaitingForTriggerEdit;
        protected bool m_WaitingForCopy = false;
        /// <summary>
        /// Written by the process panel's Update and Cancel handlers and read after ShowDialog
        /// returns.
        /// </summary>
        private DialogResult m_ProcessDialogResult = DialogResult.Cancel;
        /// <summary>
        /// Uses Abort to mean that no answer has been given yet; WatcherUCBase_UpdateClicked,
        /// WatcherUCBase_CancelClicked and WPFHostWindow_Closed replace it.
        /// </summary>
        private DialogResult m_TriggerDialogResult = DialogResult.Cancel;

        /// <summary>
        /// When false, WPFHostWindow_Closing cancels the next close request and sets this back to
        /// true.
        /// </summary>
        private bool m_CloseWPFHostWindow = true;
        #endregion

        #region Construction
        /// <summary>
        /// Passes the designer interface type to the base constructor.
        /// </summary>
        public OperationManager()
            : base(UIInterfaceType.WorkflowDesigner)
        {
            // InitVars has to run first because it creates the clean preferences object that the
            // Load call below fills.
            InitVars();

            try
            {
                // A failed load is reported to ExceptionManager, and the object created in
                // InitVars stays in use with whatever values it holds.
                m_CleanDesktopUserPrefs.Load(InfoManager.GetDefaultWFDDesktopUserPrefsPath(), InfoManager.GetDefaultWFDDesktopUserPrefsName());
            }
            catch (Exception exc)
            {
                ExceptionManager.HandleException("Automate WFD 2022", exc);
            }
        }
        #endregion

        #region Initializers
        /// <summary>
        /// The base initialization runs before the handler rewiring, so the handlers that
        /// InitEventHandlers swaps are already in place when it runs.
        /// </summary>
        public override void Init()
        {
            base.Init();
            InitEventHandlers();
        }
        /// <summary>
        /// Every dictionary is created empty here. The dirty preferences start as the same instance
        /// as the clean ones, not as a clone, so until DesktopUserPrefs is assigned, edits go
        /// straight into the object that SaveDesktopUserPrefs writes.
        /// </summary>
        private void InitVars()
        {
            m_ClientType = ClientType.WorkflowDesigner;
            m_Breakpoints = new Dictionary<string, List<WorkflowBreakpoint>>();
            m_CleanDesktopUserPrefs = new WFDDesktopUserPrefsConstruct();
            m_DirtyDesktopUserPrefs = m_CleanDesktopUserPrefs;
            m_OriginalWorkflowXml = new Dictionary<string, string>();
            m_OriginalWorkflow = new Dictionary<string, WorkFlowConstruct>();
            m_EditedTasks = new Dictionary<string, AutomationConstruct>();
            m_AddedTasks = new Dictionary<string, AutomationConstruct>();
            m_EditedTriggers = new Dictionary<string, AutomationConstruct>();
            m_AddedTriggers = new Dictionary<string, AutomationConstruct>();
            m_EditedWorkflows = new Dictionary<string, AutomationConstruct>();
            m_AutomationObjectsCopies = new List<AutomationObjectInfoConstruct>();
            m_DefaultAgentIDs = new Dictionary<string, string>();
        }
        /// <summary>
        /// Takes the base class's UserAuthenticated handler off and puts this class's version in
        /// its place, so the designer-specific steps run after authentication.
        /// </summary>
        private void InitEventHandlers()
        {
            UserAuthenticated -= new OperationManagerBase.UserAuthenticatedDelegate(base.OperationManager_UserAuthenticated);
            UserAuthenticated += new OperationManagerBase.UserAuthenticatedDelegate(OperationManager_UserAuthenticated);
            ListContentsReloaded += new SMC.Managers.OperationManager.ListContentsReloadedDelegate(OperationManager_ListContentsReloaded);
        }
        private void UnloadEventHandlers()
        {
        }
        #endregion

        #region ShowForm Methods
        /// <summary>
        /// Chooses a properties panel from the type of CurrentConstructInfo, shows it in a modal
        /// WPF window owned by Parent, and refreshes the repository once the window closes.
        /// </summary>
        public void ShowPropertiesForm()
        {
            PropertyListUCBase thePanel = null;

            switch (base.CurrentConstructInfo.AutomationObjectType)
            {
                case ConstructType.Workflow:
                    thePanel = new WorkflowPropertiesUC();
                    break;
                case ConstructType.Task:
                    thePanel = new TaskPropertiesUC();
                    break;
                case ConstructType.Process:
                    thePanel = new ProcessPropertiesUC();
                    break;
                case ConstructType.Trigger:
                    thePanel = new TriggerPropertiesUC();
                    break;
            }

            thePanel.OperationManager = this;
            // Edit requests from the panel are passed on as this manager's ConstructEditRequested
            // event.
            thePanel.ConstructEditRequested += new PropertyUCBase.ConstructEditRequestedDelegate(PropertyUCBase_ConstructEditRequested);
            // The handler is attached only while this dialog is open and removed after ShowDialog
            // returns. A new delegate built over the same target and method compares equal, so the
            // -= removes it.
            base.ShowPropertyPanelRequested += new OperationManager.ShowPropertyPanelRequestedDelegate(OperationManager_ShowPropertyPanelRequested);
            m_WPFHostWindow = new PresentationWindow(thePanel);

            m_WPFHostWindow.Title = Resources.OPMAN_PROPERTIESFORMTITLE;
            m_WPFHostWindow.Background = Brushes.White;
            m_WPFHostWindow.ResizeMode = ResizeMode.CanResize;
            m_WPFHostWindow.SizeToContent = SizeToContent.Manual;
            m_WPFHostWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            m_WPFHostWindow.MinHeight = 500;
            // The window may not grow taller than the parent form.
            m_WPFHostWindow.MaxHeight = Parent.Height;
            m_WPFHostWindow.Height = 650;
            m_WPFHostWindow.Width = 600;
            // Closing is hooked so that a detail page's Update or Cancel does not close the whole
            // window.
            m_WPFHostWindow.Closing += new CancelEventHandler(WPFHostWindow_Closing);
            // WindowInteropHelper makes the WinForms form the owner of the WPF window, which
            // CenterOwner then uses for placement.
            WindowInteropHelper window = new WindowInteropHelper(m_WPFHostWindow);
            window.Owner = Parent.Handle;
            m_WPFHostWindow.ShowDialog();
            base.ShowPropertyPanelRequested -= new OperationManager.ShowPropertyPanelRequestedDelegate(OperationManager_ShowPropertyPanelRequested);
            // Refreshes the repository tree after the window closes.
            GetRepository();
        }

        /// <summary>
        /// Same pattern as ShowPropertiesForm, for the selected workflow item: the panel gets the
        /// current workflow ID, and no ConstructEditRequested hookup is made.
        /// </summary>
        public void ShowWorkflowItemPropertiesForm()
        {
            WorkflowItemPropertiesUC thePanel = null;
            thePanel = new WorkflowItemPropertiesUC();
            thePanel.OperationManager = this;
            thePanel.WorkflowID = m_CurrentWorkflow.ID;

            base.ShowPropertyPanelRequested += new OperationManager.ShowPropertyPanelRequestedDelegate(OperationManager_ShowPropertyPanelRequested);

            m_WPFHostWindow = new PresentationWindow(thePanel);

            m_WPFHostWindow.Title = Resources.OPMAN_WORKFLOWITEMPROPERTIESFORMTITLE;
            m_WPFHostWindow.Background = Brushes.White;
            m_WPFHostWindow.ResizeMode = ResizeMode.CanResize;
            m_WPFHostWindow.SizeToContent = SizeToContent.Manual;
            m_WPFHostWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            m_WPFHostWindow.MinHeight = 500;
            m_WPFHostWindow.MaxHeight = Parent.Height;
            m_WPFHostWindow.Height = 650;
            m_WPFHostWindow.Width = 600;
            m_WPFHostWindow.Closing += new CancelEventHandler(WPFHostWindow_Closing);
            WindowInteropHelper window = new WindowInteropHelper(m_WPFHostWindow);
            window.Owner = Parent.Handle;
            m_WPFHostWindow.ShowDialog();
            base.ShowPropertyPanelRequested -= new OperationManager.ShowPropertyPanelRequestedDelegate(OperationManager_ShowPropertyPanelRequested);
            GetRepository();
        }
        /// <summary>
        /// Cancels a single close request after a detail page button was pressed, then re-arms, so
        /// the following close goes through.
        /// </summary>
        void WPFHostWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_CloseWPFHostWindow == false)
            {
                e.Cancel = true;
                m_CloseWPFHostWindow = true;
            }
        }
        /// <summary>
        /// Binds the detail panel's data and hooks its Update and Cancel, each of which protects
        /// the host window from the next close, then shows the page inside the current host window.
        /// </summary>
        void OperationManager_ShowPropertyPanelRequested(PropertyUCBase thePanel)
        {
            thePanel.BindData();

            (thePanel as PropertyDetailUCBase).UpdateClicked += new PropertyDetailUCBase.UpdateClickedDelegate(DetailPage_UpdateClicked);
            (thePanel as PropertyDetailUCBase).CancelClicked += new PropertyDetailUCBase.CancelClickedDelegate(DetailPage_CancelClicked);

            m_WPFHostWindow.ShowDetailPage(thePanel);
        }
        void PropertyUCBase_ConstructEditRequested()
        {
            RaiseConstructEditRequested();
        }
        private void DetailPage_UpdateClicked()
        {
            m_CloseWPFHostWindow = false;
        }
        private void DetailPage_CancelClicked()
        {
            m_CloseWPFHostWindow = false;
        }
        /// <summary>
        /// Shows the trigger editor for CurrentTrigger and, on OK, fills in a default name and
        /// parent ID where they are blank and sends the trigger as an add. The panel is told not to
        /// handle updating triggers itself, so the add below is done only here.
        /// </summary>
        public DialogResult ShowAddTriggerForm(string ParentID)
        {
            DialogResult theResult = DialogResult.Cancel;
            UI.TriggerConfigUCs.WatcherUCPanel theUC = new UI.TriggerConfigUCs.WatcherUCPanel(CurrentTrigger);
            theUC.HandleUpdatingTriggers = false;
            theUC.OperationManager = this;

            theUC.CancelClicked += new WatcherUCBase.CancelClickedDelegate(WatcherUCBase_CancelClicked);
            theUC.UpdateClicked += new WatcherUCBase.UpdateClickedDelegate(WatcherUCBase_UpdateClicked);

            // The edit pane can ask to hide or show the editor together with the main application
            // window.
            theUC.EditPane.ToggleEditorVisibility += new ToggleEditorVisibilityHandler(EditPane_ToggleEditorVisibility);

            m_WPFHostWindow = new PresentationWindow(theUC);

            m_WPFHostWindow.Title = Resources.OPMAN_ADDTRIGGERFORMTITLE;
            m_WPFHostWindow.Background = Brushes.White;
            m_WPFHostWindow.ResizeMode = ResizeMode.CanResize;
            m_WPFHostWindow.SizeToContent = SizeToContent.Manual;
            m_WPFHostWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            m_WPFHostWindow.MinHeight = 500;
            m_WPFHostWindow.MaxHeight = Parent.Height;
            m_WPFHostWindow.Width = 600;

            m_WPFHostWindow.ShowMainWindow += new PresentationWindow.ShowMainWindowDelegate(WPFHostWindow_ShowMainWindow);
            m_WPFHostWindow.HideMainWindow += new PresentationWindow.HideMainWindowDelegate(WPFHostWindow_HideMainWindow);
            m_WPFHostWindow.Activated += new EventHandler(WPFHostWindow_Activated);
            m_WPFHostWindow.Closed += new EventHandler(WPFHostWindow_Closed);

            WindowInteropHelper window = new WindowInteropHelper(m_WPFHostWindow);
            window.Owner = Parent.Handle;
            // Abort marks the answer as not yet given; Update, Cancel or the Closed handler
            // replace it.
            m_TriggerDialogResult = DialogResult.Abort;
            m_WPFHostWindow.ShowDialog();

            // Pumps messages until one of the handlers has recorded an answer. Closing from the
            // title bar is turned into Cancel by WPFHostWindow_Closed, which ends the loop.
            while (m_TriggerDialogResult == DialogResult.Abort)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }

            theResult = m_TriggerDialogResult;

            if (theResult == DialogResult.OK)
            {
                CurrentTrigger.ConstructAction = ActionType.Add;
                // A blank or whitespace-only name is replaced with the default trigger name.
                if (string.IsNullOrWhiteSpace(CurrentTrigger.Name) == true)
                    CurrentTrigger.Name = StringManager.OPMAN_NEWTRIGGER_NAME;
                if (string.IsNullOrWhiteSpace(CurrentTrigger.ParentID) == true)
                    CurrentTrigger.ParentID = "{5B00CA35-3EFB-41ea-95C0-D8B50B9BFA9F}";

                // The trigger is wrapped as a one-element CurrentTriggers list, then the changes
                // are accepted and sent, in that order.
                ArrayList triggers = new ArrayList();
                triggers.Add(CurrentTrigger);
                CurrentTriggers = triggers;
                AcceptChangesToCurrentTriggers();
                SendCurrentTriggersChanges();
            }

            return theResult;
        }
        /// <summary>
        /// Fetches the trigger synchronously by ID, shows an error if the server returns none, and
        /// otherwise makes it the current construct, info, trigger and trigger list before showing
        /// the same editor panel used for adding.
        /// </summary>
        public void ShowEditTriggerForm(string TriggerID)
        {
            TriggerConstruct theTrigger = new TriggerConstruct();

            theTrigger.ID = TriggerID;
            ModifyTriggerRequestMessage request = new ModifyTriggerRequestMessage();
            request.Action = ActionType.Fetch;
            request.Trigger = theTrigger;

            if (request.Trigger is EmailTriggerConstruct)
            {
                SecureEmailTrigger(request.Trigger as EmailTriggerConstruct, false);
            }

            this.RecordSentMessage(request);
            ModifyTriggerResponseMessage response = null;
            // A blocking call; the UI thread waits for the server's reply.
            response = m_ManagementProxy.ModifyTriggerRequest(request, m_SessionID);

            theTrigger = response.Trigger;

            if (theTrigger == null)
            {
                string title = Resources.OPMAN_CONDITIONNOTFOUNDTITLE;
                string msg = Resources.OPMAN_CONDITIONNOTFOUND;
                MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                if (response.Trigger is EmailTriggerConstruct)
                {
                    // The email trigger returned by the server is passed through
                    // SecureEmailTrigger with true before it is edited; the save path in
                    // SaveWorkflow uses false.
                    SecureEmailTrigger(response.Trigger as EmailTriggerConstruct, true);
                }

                CurrentConstruct = theTrigger;
                CurrentConstructInfo = new AutomationObjectInfoConstruct(theTrigger);
                CurrentTrigger = theTrigger;

                ArrayList triggers = new ArrayList();
                triggers.Add(theTrigger);
                CurrentTriggers = triggers;

                UI.TriggerConfigUCs.WatcherUCPanel theUC = new UI.TriggerConfigUCs.WatcherUCPanel(CurrentTrigger);
                theUC.OperationManager = this;

                theUC.CancelClicked += new WatcherUCBase.CancelClickedDelegate(WatcherUCBase_CancelClicked);
                theUC.UpdateClicked += new WatcherUCBase.UpdateClickedDelegate(WatcherUCBase_UpdateClicked);

                theUC.EditPane.ToggleEditorVisibility += new ToggleEditorVisibilityHandler(EditPane_ToggleEditorVisibility);

                m_WPFHostWindow = new PresentationWindow(theUC);


                m_WPFHostWindow.Title = Resources.OPMAN_ADDTRIGGERFORMTITLE;
                m_WPFHostWindow.Background = Brushes.White;
                m_WPFHostWindow.ResizeMode = ResizeMode.CanResize;
                m_WPFHostWindow.SizeToContent = SizeToContent.Manual;
                m_WPFHostWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                m_WPFHostWindow.MinHeight = 500;
                m_WPFHostWindow.MaxHeight = Parent.Height;
                m_WPFHostWindow.Width = 600;

                m_WPFHostWindow.ShowMainWindow += new PresentationWindow.ShowMainWindowDelegate(WPFHostWindow_ShowMainWindow);
                m_WPFHostWindow.HideMainWindow += new PresentationWindow.HideMainWindowDelegate(WPFHostWindow_HideMainWindow);
                m_WPFHostWindow.Activated += new EventHandler(WPFHostWindow_Activated);

                WindowInteropHelper window = new WindowInteropHelper(m_WPFHostWindow);
                window.Owner = Parent.Handle;
                m_WPFHostWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Each time the window is activated, its size is set back to manual.
        /// </summary>
        private void WPFHostWindow_Activated(object sender, EventArgs e)
        {
            m_WPFHostWindow.SizeToContent = SizeToContent.Manual;
        }

        // A window closed by its title bar, without Update or Cancel, answers Cancel.
        private void WPFHostWindow_Closed(object sender, EventArgs e)
        {
            if (m_TriggerDialogResult == DialogResult.Abort)
                m_TriggerDialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Forwards the host window's request to hide the main application.
        /// </summary>
        void WPFHostWindow_HideMainWindow()
        {
            RaiseHideAppRequested();
        }

        void WPFHostWindow_ShowMainWindow()
        {
            RaiseShowAppRequested();
        }

        /// <summary>
        /// On show, the main application is restored before the editor appears; on hide, the editor
        /// is hidden before the application.
        /// </summary>
        private void EditPane_ToggleEditorVisibility(object sender, ToggleEditorVisibilityEventArgs args)
        {
            if (args.ShowWindow)
            {
                WPFHostWindow_ShowMainWindow();
                m_WPFHostWindow.Show();
            }
            else
            {
                m_WPFHostWindow.Hide();
                WPFHostWindow_HideMainWindow();
            }
        }

        /// <summary>
        /// Records OK and closes the window, which returns control to the code after ShowDialog.
        /// </summary>
        private void WatcherUCBase_UpdateClicked()
        {
            m_TriggerDialogResult = DialogResult.OK;
            m_WPFHostWindow.Close();
        }

        private void WatcherUCBase_CancelClicked()
        {
            m_TriggerDialogResult = DialogResult.Cancel;
            m_WPFHostWindow.Close();
        }
        /// <summary>
        /// Makes the given process the current construct, shows the process panel, and on OK sends
        /// the construct as an asynchronous add. The process sent is whatever CurrentConstruct
        /// holds once the dialog has closed.
        /// </summary>
        public DialogResult ShowAddProcessForm(ProcessConstruct Process)
        {
            DialogResult theResult = DialogResult.OK;
            base.CurrentConstruct = Process;
            base.CurrentConstructInfo = new AutomationObjectInfoConstruct(Process);
            ModifyProcessUC theUC = new ModifyProcessUC();

            theUC.OperationManager = this;

            theUC.CancelClicked += new PropertyDetailUCBase.CancelClickedDelegate(PropertyDetailUCBase_CancelClicked);
            theUC.UpdateClicked += new PropertyDetailUCBase.UpdateClickedDelegate(PropertyDetailUCBase_UpdateClicked);

            m_WPFHostWindow = new PresentationWindow(theUC);

            m_WPFHostWindow.Title = Resources.OPMAN_ADDPROCESSFORMTITLE;
            m_WPFHostWindow.Background = Brushes.White;
            m_WPFHostWindow.ResizeMode = ResizeMode.CanResize;
            m_WPFHostWindow.SizeToContent = SizeToContent.Manual;
            m_WPFHostWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            m_WPFHostWindow.MinHeight = 500;
            m_WPFHostWindow.MaxHeight = Parent.Height;
            m_WPFHostWindow.Width = 600;

            WindowInteropHelper window = new WindowInteropHelper(m_WPFHostWindow);
            window.Owner = Parent.Handle;
            // Preset to Cancel so that a window closed without pressing either button counts as
            // cancelled.
            m_ProcessDialogResult = DialogResult.Cancel;
            m_WPFHostWindow.ShowDialog();

            theResult = m_ProcessDialogResult;

            if (theResult == System.Windows.Forms.DialogResult.OK)
            {
                ModifyProcessRequestMessage request = new ModifyProcessRequestMessage();
                request.Action = ActionType.Add;
                request.Process = (ProcessConstruct)CurrentConstruct;
                RecordSentMessage(request);
                // Asynchronous, so this method returns OK before the server has confirmed the add.
                m_ManagementProxy.ModifyProcessRequestAsync(request, m_SessionID);
            }

            return theResult;
        }
        /// <summary>
        /// Fetches the process synchronously by ID, shows an error when none comes back, and
        /// otherwise opens the process panel on it. Saving is left to the panel; this method sends
        /// nothing after the dialog closes.
        /// </summary>
        public void ShowEditProcessForm(string ProcessID)
        {
            ProcessConstruct theProcess = new ProcessConstruct();
            theProcess.ID = ProcessID;
            ModifyProcessRequestMessage request = new ModifyProcessRequestMessage();
            request.Action = ActionType.Fetch;
            request.Process = theProcess;
            RecordSentMessage(request);

            ModifyProcessResponseMessage response = null;
            response = m_ManagementProxy.ModifyProcessRequest(request, m_SessionID);

            theProcess = response.Process;

            if (theProcess == null)
            {
                string title = Resources.OPMAN_PROCESSNOTFOUNDTITLE;
                string msg = Resources.OPMAN_PROCESSNOTFOUND;
                MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                base.CurrentConstruct = theProcess;
                base.CurrentConstructInfo = new AutomationObjectInfoConstruct(theProcess);

                ModifyProcessUC theUC = new ModifyProcessUC();
                theUC.OperationManager = this;

                theUC.CancelClicked += new PropertyDetailUCBase.CancelClickedDelegate(PropertyDetailUCBase_CancelClicked);
                theUC.UpdateClicked += new PropertyDetailUCBase.UpdateClickedDelegate(PropertyDetailUCBase_UpdateClicked);


                m_WPFHostWindow = new PresentationWindow(theUC);

                m_WPFHostWindow.Title = Resources.OPMAN_ADDPROCESSFORMTITLE;
                m_WPFHostWindow.Background = Brushes.White;
                m_WPFHostWindow.ResizeMode = ResizeMode.CanResize;
                m_WPFHostWindow.SizeToContent = SizeToContent.Manual;
                m_WPFHostWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                m_WPFHostWindow.MinHeight = 500;
                m_WPFHostWindow.MaxHeight = Parent.Height;
                m_WPFHostWindow.Width = 600;

                WindowInteropHelper window = new WindowInteropHelper(m_WPFHostWindow);
                window.Owner = Parent.Handle;
                m_WPFHostWindow.ShowDialog();
            }
        }
        /// <summary>
        /// Both handlers set the result that ShowAddProcessForm reads after ShowDialog, then close
        /// the host window.
        /// </summary>
        private void PropertyDetailUCBase_UpdateClicked()
        {
            m_ProcessDialogResult = DialogResult.OK;
            m_WPFHostWindow.Close();
        }
        private void PropertyDetailUCBase_CancelClicked()
        {
            m_ProcessDialogResult = DialogResult.Cancel;
            m_WPFHostWindow.Close();
        }
        /// <summary>
        /// Shows the about panel with an empty description in a fixed-size modal window owned by
        /// Parent.
        /// </summary>
        public void ShowAboutForm()
        {
            string description = string.Empty;

            UI.AboutUC theUC = new UI.AboutUC(description);
            m_WPFHostWindow = new PresentationWindow(theUC);
            m_WPFHostWindow.Title = Resources.OPMAN_ABOUTFORMTITLE;
            m_WPFHostWindow.ResizeMode = ResizeMode.NoResize;
            m_WPFHostWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            WindowInteropHelper window = new WindowInteropHelper(m_WPFHostWindow);
            window.Owner = Parent.Handle;
            m_WPFHostWindow.ShowDialog();
        }
        #endregion

        #region Variables
        /// <summary>
        /// Delegates to the variable engine's static name check.
        /// </summary>
        public bool IsValidVariableName(string VariableName)
        {
            return VariableEngine.VariableEngine.IsValidVariableName(VariableName);
        }
        /// <summary>
        /// Returns true when there is an error and reports it in a message box. An invalid name is
        /// checked first, then the name is compared case-insensitively with every other variable in
        /// the current workflow; for example, renaming to "total" clashes with an existing "Total".
        /// A clash message replaces the invalid-name message, and with several clashes the last one
        /// found decides the text.
        /// </summary>
        public bool CheckForVariableNameConflict(VariableConstruct theVariable, string newName, GlobalDataType DataType)
        {
            bool isError = false;
            string errorMessage = string.Empty;
            bool result = IsValidVariableName(newName);

            if (!result)
            {
                isError = true;
                errorMessage = Resources.OPMAN_NAMECONFLICTERROR;
            }

            foreach (VariableConstruct aVariable in CurrentWorkflow.Variables)
            {
                // Reference inequality skips the variable being edited, so keeping its own name is
                // not a clash.
                if ((aVariable != theVariable) && (aVariable.Name.ToLower() == newName.ToLower()))
                {
                    isError = true;
                    switch (aVariable.DataType)
                    {
                        case GlobalDataType.Variable:
                            errorMessage = Resources.OPMAN_VARIABLENAMECONFLICTERROR;
                            break;
                        case GlobalDataType.Array:
                            errorMessage = Resources.OPMAN_ARRAYNAMECONFLICTERROR;
                            break;
                        case GlobalDataType.Dataset:
                            errorMessage = Resources.OPMAN_DATASETNAMECONFLICTERROR;
                            break;
                    }
                }
            }

            if (isError == true)
            {
                string title = string.Empty;
                // The title follows the type being edited, not the type of the clashing variable;
                // for a DataType outside the three cases, the title stays empty.
                switch (DataType)
                {
                    case GlobalDataType.Variable:
                        title = Resources.OPMAN_VARIABLEFORMTITLE;
                        break;
                    case GlobalDataType.Array:
                        title = Resources.OPMAN_ARRAYFORMTITLE;
                        break;
                    case GlobalDataType.Dataset:
                        title = Resources.OPMAN_DATASETFORMTITLE;
                        break;
                }

                MessageBox.Show(errorMessage, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return isError;
        }
        /// <summary>
        /// Builds a new variable of the given type and makes it CurrentVariable so that
        /// VariableForm binds to it. On OK, the form's values are unbound into it, it is parented
        /// to and added to the current workflow, and VariableAdded is raised.
        /// </summary>
        public DialogResult ShowAddVariableForm(GlobalDataType DataType)
        {
            VariableConstruct theNewVariable = new VariableConstruct();
            theNewVariable.DataType = DataType;
            VariableConstruct previousConstruct = CurrentVariable;
            CurrentVariable = theNewVariable;

            VariableForm frm = new VariableForm();
            frm.OperationManager = this;
            frm.BindData();
            DialogResult result = frm.ShowDialog();

            if (result == DialogResult.OK)
            {
                frm.UnbindData();

                // The parent ID is set after UnbindData, so the form cannot overwrite it.
                theNewVariable.ParentID = CurrentWorkflow.ID;

                CurrentWorkflow.Variables.Add(theNewVariable);

                RaiseVariableAdded();
            }
            else
            {
                // Restore the selected VariableConstruct to what it 
                // previously was before the form was shown.
                CurrentVariable = previousConstruct;
            }
            return result;
        }
        /// <summary>
        /// Edits CurrentVariable in place. Its DataType is set before the form opens, and that
        /// change stays even when the form is cancelled.
        /// </summary>
        public DialogResult ShowEditVariableForm(GlobalDataType DataType)
        {
            CurrentVariable.DataType = DataType;

            VariableForm frm = new VariableForm();
            frm.OperationManager = this;
            frm.BindData();
            DialogResult result = frm.ShowDialog();

            if (result == DialogResult.OK)
            {
                frm.UnbindData();
            }

            return result;
        }
        /// <summary>
        /// Returns the new variable's name on OK and an empty string otherwise; on OK,
        /// CurrentVariable is the added variable.
        /// </summary>
        string ShowAddVariableForm()
        {
            DialogResult result = ShowAddVariableForm(GlobalDataType.Variable);
            if (result == DialogResult.OK)
                return CurrentVariable.Name;
            else
                return string.Empty;
        }
        string ShowAddArrayForm()
        {
            DialogResult result = ShowAddVariableForm(GlobalDataType.Array);
            if (result == DialogResult.OK)
                return CurrentVariable.Name;
            else
                return string.Empty;
        }
        #endregion

        #region Condition Form
        /// <summary>
        /// Opens the condition editor owned by Parent with the manager's system font; UnbindData is
        /// called only when the dialog returns OK.
        /// </summary>
        public void ShowEditConditionForm()
        {
            EvaluationForm frm = new EvaluationForm();
            frm.OperationManager = this;
            frm.Font = this.SystemFont;
            frm.Owner = this.Parent;
            frm.BindData();

            DialogResult result = frm.ShowDialog();

            if (result == DialogResult.OK)
            {
                frm.UnbindData();
            }
        }
        #endregion

        #region Decision Form
        /// <summary>
        /// Same pattern as the condition form, for decisions, without setting a font.
        /// </summary>
        public void ShowEditDecisionForm()
        {
            DecisionForm frm = new DecisionForm();
            frm.OperationManager = this;
            frm.Owner = this.Parent;
            frm.BindData();

            DialogResult result = frm.ShowDialog();

            if (result == DialogResult.OK)
            {
                frm.UnbindData();
            }
        }
        #endregion

        #region Select Existing Form
        /// <summary>
        /// Lets the user pick an existing construct for a workflow item. The tree is cloned so the
        /// wizard works on its own copy of the caller's nodes.
        /// </summary>
        public DialogResult ShowSelectExistingForm(WorkFlowItemConstruct theItem, TreeNode RootNode, ImageList Images16x16)
        {
            Forms.WizardForm frm = new Forms.WizardForm();
            frm.OperationManager = this;
            frm.RootNode = (TreeNode)RootNode.Clone();
            frm.Images = Images16x16;
            frm.BindData();

            DialogResult result = frm.ShowDialog();

            if (result == DialogResult.OK)
            {
                frm.UnbindData();

                if (frm.AssignedConstructInfo != null)
                {
                    string constructID = frm.AssignedConstructInfo.ID;
                    // The chosen construct must grant execute permission to the user; otherwise an
                    // error is shown and the item is left unchanged, although the dialog's OK
                    // result is still returned.
                    bool IsValid = base.ValidateItemOperation(constructID, ItemPermissionType.By_Item_Execute);
                    if (!IsValid)
                    {
                        string title = Resources.OPMAN_SELECTEXISTINGFORMERRORTITLE;
                        string msg = Resources.OPMAN_SELECTEXISTINGFORMERRORMESSAGE;
                        MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return result;
                    }

                    theItem.ConstructID = constructID;
                    // Trigger items also take the trigger type of the selected construct.
                    if (theItem.ConstructType == ConstructType.Trigger)
                        (theItem as WorkFlowTriggerConstruct).TriggerType = frm.AssignedConstructInfo.TriggerType;
                }
            }

            return result;
        }
        #endregion

        #region Expression Builder
        /// <summary>
        /// Returns null for every input.
        /// </summary>
        public string ShowExpressionBuilder(string Expression, Form ParentForm)
        {
            return null;
        }
        #endregion

        #region Comment Form
        public void ShowEditCommentForm()
        {
        }
        #endregion

        #region Joiner Form
        public void ShowEditJoinerForm()
        {
        }
        #endregion

        #region Wait Form
        public void ShowEditWaitForm()
        {
        }
        #endregion

        #region Exclusion Form
        public void ShowEditExclusionForm()
        {
        }
        #endregion

        #region TaskBuilder Form
        /// <summary>
        /// Prepares a fresh temp folder holding the agent properties, the current workflow's shared
        /// variables and a metadata file, then calls OpenTaskBuilderPart1 with the paths. Wait
        /// status is raised first because the agent fetch below is a server round trip.
        /// </summary>
        public void OpenTaskBuilder(string TaskID, string AgentID, string WorkflowItemID, bool IsNew)
        {
            RaiseWaitStatusRequested();

            base.CurrentConstruct = null;

            // The folder name is the number of 100-nanosecond ticks elapsed since a fixed
            // reference time, as a decimal string.
            long ticksAt2010 = new DateTime(2010, 1, 1).Ticks;
            string taskPath = InfoManager.GetUsersTempPath();
            string firstFolder = string.Format("{0}", DateTime.Now.Ticks - ticksAt2010);
            // If a folder with that name already exists, the name is recomputed from the clock
            // until an unused one comes up.
            while (Directory.Exists(Path.Combine(taskPath, firstFolder)))
                firstFolder = string.Format("{0}", DateTime.Now.Ticks - ticksAt2010);
            taskPath = Path.Combine(taskPath, firstFolder);
            Directory.CreateDirectory(taskPath);

            // CurrentConstruct was set to null above, so the cast below reads the result of this
            // fetch.
            base.FetchConstructProperties(ConstructType.Agent, "{F910794D-0969-409d-9096-BB9A5BF3D5FE}", null, AgentID, null, null);

            AgentPropertiesConstruct properties = (AgentPropertiesConstruct)base.CurrentConstruct;
            AddCredentials(properties);
            // Credentials are added and the properties secured for runtime before they are
            // serialized to disk.
            TransportHelper.SecureAgentPropertiesContructForRuntime(properties, false);
            string agentPropertiesFilename = Path.Combine(taskPath, "Agent Properties.xml");
            string xml = properties.SerializeToXml();
            FileUtilities.WriteAllText(agentPropertiesFilename, xml);

            string variablesFilename = Path.Combine(taskPath, "Shared Variables.txt");
            string sharedVariables = string.Empty;

            foreach (VariableConstruct variable in m_CurrentWorkflow.Variables)
            {
                // One line per variable with six fields separated by "||" and ending in CRLF; a
                // variable x of data type Variable with initial and current value 1 and no
                // description gives "x||Variable||<variable type>||1||1||".
                sharedVariables += string.Format("{0}||{1}||{2}||{3}||{4}||{5}\r\n", variable.Name, variable.DataType, variable.VariableType, variable.InitalValue, variable.CurrentValue, variable.Description);
            }


            FileUtilities.WriteAllText(variablesFilename, sharedVariables);

            string metaDataFilename = Path.Combine(taskPath, "MetaData.txt");
            // Three lines joined by LF: task ID, workflow item ID and "True" or "False" for IsNew.
            string metaData = string.Format("{0}\n{1}\n{2}", TaskID, WorkflowItemID, IsNew.ToString());
            FileUtilities.WriteAllText(metaDataFilename, metaData);

            OpenTaskBuilderPart1(TaskID, TaskID,agentPropertiesFilename,variablesFilename, IsNew);
         }
        #endregion

        #region Establish Connection
        /// <summary>
        /// Splits the host string into host name and port, sets up a TCP connection, registers it
        /// under its ID, makes it current and opens it.
        /// </summary>
        public void EstablishConnection(string Host, string Username, string Password)
        {
            string hostName = StringManager.GetHostname(Host);
            int port = StringManager.GetPort(Host);

            Connection theConnection = base.SetupTcpConnection(hostName, port, Username, Password);
            m_Connections.Add(theConnection.ID, theConnection);
            m_CurrentConnection = theConnection;

            base.OpenConnection(theConnection);
        }
        #endregion

        #region CopyConstructs Method
        /// <summary>
        /// Sends an asynchronous copy request and then pumps messages until
        /// CopyConstructsResponseAsync clears m_WaitingForCopy, giving up after 1000 rounds of
        /// about 10 ms each. The list is reset before sending, so on timeout an empty list is
        /// returned.
        /// </summary>
        public List<AutomationObjectInfoConstruct> CopyConstructs(List<string> IDsOfConstructsToCopy, string FolderID)
        {
            m_WaitingForCopy = true;
            m_AutomationObjectsCopies = new List<AutomationObjectInfoConstruct>();
            CopyConstructsRequestMessage request = new CopyConstructsRequestMessage();
            request.DestFolderID = FolderID;
            request.ConstructIDs = IDsOfConstructsToCopy;
            this.RecordSentMessage(request);
            m_ManagementProxy.CopyConstructsRequestAsync(request, m_SessionID);

            int count = 0;
            while (m_WaitingForCopy && count < 1000)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(10);
                count++;
            }

            return m_AutomationObjectsCopies;
        }
        #endregion

        #region RenameConstruct Methods
        /// <summary>
        /// Renaming to the same name is a no-op.
        /// </summary>
        public void RenameConstruct(AutomationObjectInfoConstruct RenamedConstructInfo, string NewName)
        {
            if (RenamedConstructInfo.Name != NewName) RenameConstructPart1(RenamedConstructInfo, NewName);
        }
        /// <summary>
        /// Only Process, Task, Trigger and Workflow are passed on to the base rename; any other
        /// type returns without doing anything.
        /// </summary>
        protected void RenameConstructPart1(AutomationObjectInfoConstruct RenamedConstructInfo, string NewName)
        {
            switch (RenamedConstructInfo.AutomationObjectType)
            {
                case ConstructType.Process:
                    break;
                case ConstructType.Task:
                    break;
                case ConstructType.Trigger:
                    break;
                case ConstructType.Workflow:
                    break;
                default:
                    return;
            }

            base.RenameConstruct(RenamedConstructInfo, NewName);
        }
        /// <summary>
        /// Applies m_NewName to CurrentConstruct, resets it to empty and refreshes the repository.
        /// </summary>
        protected void RenameConstructPart2()
        {
            CurrentConstruct.Name = m_NewName;
            m_NewName = string.Empty;

            switch (CurrentConstruct.Type)
            {
                case ConstructType.Task:
                    break;
                case ConstructType.Trigger:
                    break;
                case ConstructType.Workflow:
                    break;
                case ConstructType.Process:
                    break;
            }

            GetRepository();
        }
        #endregion

        #region File Copy Section
        /// <summary>
        /// Writes the construct's XML to the designer cache as "&lt;ID&gt;(&lt;type name&gt;).wfd";
        /// for example, a TaskConstruct with ID "{A}" becomes "{A}(TaskConstruct).wfd". The cache
        /// path is joined by plain concatenation, so it must end with a separator.
        /// </summary>
        protected void WriteConstructToDisk(ObjectConstruct Construct)
        {
            string filePath = InfoManager.GetWorkflowDesignerCachePath();
            string fileName = Construct.ID + "(" + Construct.GetType().Name + ").wfd";
            string pathAndFilename = filePath + fileName;
            string xml = Construct.SerializeToXml();
            FileUtilities.WriteAllText(pathAndFilename, xml);
        }
        /// <summary>
        /// Returns null for every ID.
        /// </summary>
        protected ObjectConstruct ReadConstructFromDisk(string ConstructID)
        {
            return null;
        }
        #endregion

        #region Task
        /// <summary>
        /// Creates a task whose name starts out equal to its ID, puts it in the user's task folder
        /// or a fixed default folder, and writes it to the designer cache.
        /// </summary>
        public TaskConstruct AddTask()
        {
            TaskConstruct newTask = new TaskConstruct();
            newTask.Name = newTask.ID;
            if (!string.IsNullOrWhiteSpace(ActiveUser.TaskFolderID))
                newTask.ParentID = ActiveUser.TaskFolderID;
            else
                newTask.ParentID = "{E893A7FD-2758-4315-9181-93F8728332E5}";

            WriteConstructToDisk(newTask);
            return newTask;
        }
        #endregion

        #region Workflow
        /// <summary>
        /// Names a new workflow after the current time in the long time format of the current
        /// culture, for example "3:45:10 PM", and places it in the user's workflow folder or a
        /// fixed default folder.
        /// </summary>
        public WorkFlowConstruct CreateWorkflow()
        {
            WorkFlowConstruct theWorkflow = new WorkFlowConstruct();
            theWorkflow.Name = DateTime.Now.ToLongTimeString();
            if (!string.IsNullOrWhiteSpace(ActiveUser.WorkflowFolderID))
                theWorkflow.ParentID = ActiveUser.WorkflowFolderID;
            else
                theWorkflow.ParentID = "{589D12C2-1282-4466-B7E3-FE547509AF31}";

            return theWorkflow;
        }
        #endregion

        #region Workflow Trigger
        /// <summary>
        /// Creates a workflow trigger tied to the current workflow and adds it to that workflow's
        /// Triggers, not Items.
        /// </summary>
        public WorkFlowItemConstruct CreateWorkflowTrigger()
        {
            WorkFlowTriggerConstruct theWorkflowTrigger = new WorkFlowTriggerConstruct();
            theWorkflowTrigger.WorkflowID = m_CurrentWorkflow.ID;

            m_CurrentWorkflow.Triggers.Add(theWorkflowTrigger);

            return theWorkflowTrigger;
        }
        #endregion

        #region Workflow Item
        /// <summary>
        /// Each of the following Create methods stamps the new element with the current workflow's
        /// ID and appends it to that workflow before returning it.
        /// </summary>
        public WorkFlowItemConstruct CreateWorkflowItem()
        {
            WorkFlowItemConstruct theWorkflowItem = new WorkFlowItemConstruct();
            theWorkflowItem.WorkflowID = m_CurrentWorkflow.ID;

            m_CurrentWorkflow.Items.Add(theWorkflowItem);

            return theWorkflowItem;
        }

        #endregion

        #region Link
        public WorkFlowLinkConstruct CreateWorkflowLink()
        {
            WorkFlowLinkConstruct theWorkflowLink = new WorkFlowLinkConstruct();
            theWorkflowLink.WorkflowID = m_CurrentWorkflow.ID;
            // New links start as straight lines.
            theWorkflowLink.LinkType = LinkType.StraightLine;

            m_CurrentWorkflow.Links.Add(theWorkflowLink);

            return theWorkflowLink;
        }
        #endregion

        #region Condition
        public WorkFlowConditionConstruct CreateWorkflowCondition()
        {
            WorkFlowConditionConstruct theWorkflowCondition = new WorkFlowConditionConstruct();
            theWorkflowCondition.WorkflowID = m_CurrentWorkflow.ID;

            m_CurrentWorkflow.Items.Add(theWorkflowCondition);

            return theWorkflowCondition;
        }
        #endregion

        #region Wait
        public WorkFlowWaitConstruct CreateWorkflowWait()
        {
            WorkFlowWaitConstruct theWorkflowWait = new WorkFlowWaitConstruct();
            theWorkflowWait.WorkflowID = m_CurrentWorkflow.ID;

            m_CurrentWorkflow.Items.Add(theWorkflowWait);

            return theWorkflowWait;
        }
        #endregion

        #region Joiner
        public WorkFlowJoinerConstruct CreateWorkflowJoiner()
        {
            WorkFlowJoinerConstruct theWorkflowJoiner = new WorkFlowJoinerConstruct();
            theWorkflowJoiner.WorkflowID = m_CurrentWorkflow.ID;

            m_CurrentWorkflow.Items.Add(theWorkflowJoiner);

            return theWorkflowJoiner;
        }
        #endregion

        #region Comment
        public WorkFlowCommentConstruct CreateWorkflowComment()
        {
            WorkFlowCommentConstruct theWorkflowComment = new WorkFlowCommentConstruct();
            theWorkflowComment.WorkflowID = m_CurrentWorkflow.ID;

            m_CurrentWorkflow.Items.Add(theWorkflowComment);

            return theWorkflowComment;
        }
        #endregion

        #region Make New Task with Steps
        /// <summary>
        /// Builds a new task from an AML file and sends it to the server as an asynchronous add. A
        /// bare file name is looked up in the user's temp folder; a path with a directory is read
        /// from that directory.
        /// </summary>
        public void CreateNewTaskWithSteps(string TaskFilename)
        {
            TaskConstruct theTask = new TaskConstruct();
            if (!string.IsNullOrWhiteSpace(ActiveUser.TaskFolderID))
                theTask.ParentID = ActiveUser.TaskFolderID;
            else
                theTask.ParentID = "{E893A7FD-2758-4315-9181-93F8728332E5}";

            // CurrentFolderID is set before FindUniqueName is called.
            base.CurrentFolderID = theTask.ParentID;

            theTask.Name = FindUniqueName(StringManager.OPMAN_NEWTASK_NAME, ConstructType.Task);

            string folder = InfoManager.GetUsersTempPath();

            string filenameOnly = Path.GetFileName(TaskFilename);
            if (filenameOnly != TaskFilename)
                folder = Path.GetDirectoryName(TaskFilename);

            string pathAndFilename = Path.Combine(folder, filenameOnly);

            string aml = FileUtilities.ReadAllText(pathAndFilename);
            theTask.AML = aml;
            // The source file is deleted once its AML has been read, so the same file cannot be
            // used twice.
            FileUtilities.Delete(pathAndFilename);

            base.CurrentConstruct = theTask;
            ModifyTaskRequestMessage request = new ModifyTaskRequestMessage();
            request.Action = ActionType.Add;
            request.Task = theTask;
            RecordSentMessage(request);
            m_ManagementProxy.ModifyTaskRequestAsync(request, m_SessionID);
        }
        #endregion

        #region Workflow Item and Link Methods
        /// <summary>
        /// Removes the item from Items and from Triggers, whichever holds it.
        /// </summary>
        public void RemoveWorkflowItem(WorkFlowItemConstruct theWorkflowItem)
        {
            if (m_CurrentWorkflow.Items.Contains(theWorkflowItem))
                m_CurrentWorkflow.Items.Remove(theWorkflowItem);
            if (m_CurrentWorkflow.Triggers.Contains(theWorkflowItem))
                m_CurrentWorkflow.Triggers.Remove(theWorkflowItem);
        }
        public void RemoveWorkflowLink(WorkFlowLinkConstruct theWorkflowLink)
        {
            m_CurrentWorkflow.Links.Remove(theWorkflowLink);
        }
        /// <summary>
        /// Adds an item to Triggers if it is a trigger and to Items for Task, Workflow, Condition,
        /// Wait and Process; items already present are not added again, and any other ConstructType
        /// is ignored.
        /// </summary>
        public void AddWorkflowItem(WorkFlowItemConstruct theWorkflowItem)
        {
            switch (theWorkflowItem.ConstructType)
            {
                case ConstructType.Task:
                case ConstructType.Workflow:
                case ConstructType.Condition:
                case ConstructType.Wait:
                case ConstructType.Process:
                    if (!m_CurrentWorkflow.Items.Contains(theWorkflowItem))
                        m_CurrentWorkflow.Items.Add(theWorkflowItem);
                    break;
                case ConstructType.Trigger:
                    if (!m_CurrentWorkflow.Triggers.Contains(theWorkflowItem))
                        m_CurrentWorkflow.Triggers.Add(theWorkflowItem);
                    break;
                default:
                    return;
            }
        }
        public void AddWorkflowLink(WorkFlowLinkConstruct theWorkflowLink)
        {
            if (!m_CurrentWorkflow.Links.Contains(theWorkflowLink))
                m_CurrentWorkflow.Links.Add(theWorkflowLink);
        }
        #endregion

        #region Save Workflow
        /// <summary>
        /// Replaces the matching entry in m_ListContents with info built from the returned
        /// workflow, makes that workflow current and clears m_WaitingForWorkflow.
        /// </summary>
        protected void StoreWorkflow(ModifyWorkflowResponseMessage Response)
        {
            for (int i = 0; i < m_ListContents.Count; i++)
            {
                AutomationObjectInfoConstruct item = m_ListContents[i];
                if (item.ID == Response.Workflow.ID)
                {
                    // Set our item equal to the updated workflow
                    m_ListContents[i] = new AutomationObjectInfoConstruct(Response.Workflow);
                    break;
                }
            }

            CurrentConstruct = Response.Workflow;
            m_WaitingForWorkflow = false;
        }

        /// <summary>
        /// Does the same as StoreWorkflow and then continues with the base class's
        /// OpenWorkflowDesignerPart2.
        /// </summary>
        protected void StoreWorkflow2(ModifyWorkflowResponseMessage Response)
        {
            for (int i = 0; i < m_ListContents.Count; i++)
            {
                AutomationObjectInfoConstruct item = m_ListContents[i];
                if (item.ID == Response.Workflow.ID)
                {
                    // Set our item equal to the updated workflow
                    m_ListContents[i] = new AutomationObjectInfoConstruct(Response.Workflow);
                    break;
                }
            }

            CurrentConstruct = Response.Workflow;
            m_WaitingForWorkflow = false;

            base.OpenWorkflowDesignerPart2();
        }
        #endregion

        #region Save Task
        /// <summary>
        /// Makes the returned task current and clears m_WaitingForTask.
        /// </summary>
        protected void StoreTask(ModifyTaskResponseMessage Response)
        {
            CurrentConstruct = Response.Task;
            m_WaitingForTask = false;
        }
        #endregion

        #region Remove Methods
        public void RemoveVariable(WorkFlowConstruct theWorkflow, VariableConstruct theVariable)
        {
            theWorkflow.Variables.Remove(theVariable);
        }
        /// <summary>
        /// Matching variables are collected first and removed in a second pass, so the collection
        /// is never changed while it is being enumerated.
        /// </summary>
        public void RemoveAllVariables(WorkFlowConstruct theWorkflow, GlobalDataType DataType)
        {
            List<VariableConstruct> variablesToRemove = new List<VariableConstruct>();
            foreach (VariableConstruct aVariable in theWorkflow.Variables)
                if (aVariable.DataType == DataType)
                    variablesToRemove.Add(aVariable);

            foreach (VariableConstruct aVariable in variablesToRemove)
                RemoveVariable(theWorkflow, aVariable);
        }
        #endregion

        #region Licensing Methods
        /// <summary>
        /// Blocks for the license info response and hands its result, key infos and error text to
        /// HandleLicenseKeyInfoChanges.
        /// </summary>
        public void RequestLicensesSync()
        {
            GetLicenseKeyInfoRequestMessage request = new GetLicenseKeyInfoRequestMessage();
            RecordSentMessage(request);
            GetLicenseKeyInfoResponseMessage response = m_ManagementProxy.GetLicenseKeyInfoRequest(request, m_SessionID);
            HandleLicenseKeyInfoChanges(response.ResponseResult, response.LicenseKeyInfos, response.ResponseErrorText);
        }
        #endregion

        #region Desktop User Preferences
        /// <summary>
        /// Writes the clean copy; edits made through the DesktopUserPrefs getter after a set are
        /// not written by this call. Failures go to ExceptionManager.
        /// </summary>
        public override void SaveDesktopUserPrefs()
        {
            try
            {
                m_CleanDesktopUserPrefs.Save(InfoManager.GetDefaultWFDDesktopUserPrefsPathAndName());
            }
            catch (Exception exc)
            {
                ExceptionManager.HandleException("Automate WFD 2022", exc);
            }
        }
        #endregion

        #region Get Repository
        public void GetRepository()
        {
            GetRepository(false);
        }
        /// <summary>
        /// True from sending a repository request until GetAllRepositoryContentsResponseAsync
        /// finishes handling the response.
        /// </summary>
        bool m_ProcessingGetAllRepositoryContentsRequest = false;
        /// <summary>
        /// When a request is already in flight, Wait=false returns at once and Wait=true pumps
        /// messages until that request is done and then sends a new one.
        /// </summary>
        public void GetRepository(bool Wait)
        {
            if (m_ProcessingGetAllRepositoryContentsRequest)
            {
                if (Wait)
                {
                    while (m_ProcessingGetAllRepositoryContentsRequest)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(10);
                    }
                }
                else
                {
                    return;
                }
            }

            m_ProcessingGetAllRepositoryContentsRequest = true;
            GetAllRepositoryContentsRequestMessage request = new GetAllRepositoryContentsRequestMessage();
            RecordSentMessage(request);
            m_ManagementProxy.GetAllRepositoryContentsRequestAsync(request, m_SessionID);
        }
        #endregion

        /// <summary>
        /// Pending local triggers take priority over the server: an added trigger is checked first,
        /// then an edited one, and only when neither holds the ID is the base fetch used.
        /// </summary>
        public void GetTrigger(string TriggerID)
        {
            if (m_AddedTriggers.ContainsKey(TriggerID))
            {
                ArrayList theArray = new ArrayList();
                theArray.Add(m_AddedTriggers[TriggerID]);
                CurrentTriggers = theArray;
            }
            else if (m_EditedTriggers.ContainsKey(TriggerID))
            {
                ArrayList theArray = new ArrayList();
                theArray.Add(m_EditedTriggers[TriggerID]);
                CurrentTriggers = theArray;
            }
            else
                base.GetTrigger(TriggerID);
        }

        /// <summary>
        /// Fetches the workflow synchronously and, as a side effect, makes it m_CurrentWorkflow.
        /// </summary>
        protected WorkFlowConstruct GetWorkflowSync(string WorkflowID)
        {
            WorkFlowConstruct workflow = new WorkFlowConstruct();
            workflow.ID = WorkflowID;
            ModifyWorkflowRequestMessage message = new ModifyWorkflowRequestMessage();
            message.Action = ActionType.Fetch;
            message.Workflow = workflow;

            ModifyWorkflowResponseMessage response = null;

            response = m_ManagementProxy.ModifyWorkflowRequest(message, m_SessionID);
            m_CurrentWorkflow = response.Workflow;
            return response.Workflow;
        }

        #region Save Workflow
        /// <summary>
        /// Sends the pending trigger adds and edits asynchronously and clears both lists, then
        /// saves the workflow as an add or an edit and blocks until the matching waiting flag is
        /// cleared. Afterwards the saved state becomes the new baseline for the dirty checks.
        /// </summary>
        public void SaveWorkflow(WorkFlowConstruct theWorkflow, byte[] ImageOfWorkflow)
        {
            foreach (TriggerConstruct trigger in m_AddedTriggers.Values)
            {
                ModifyTriggerRequestMessage request = new ModifyTriggerRequestMessage();
                request.Action = ActionType.Add;
                request.Trigger = trigger;

                if (request.Trigger is EmailTriggerConstruct)
                {
                    // Email triggers go through SecureEmailTrigger with false before they are
                    // sent.
                    SecureEmailTrigger(request.Trigger as EmailTriggerConstruct, false);
                }              

                RecordSentMessage(request);
                m_ManagementProxy.ModifyTriggerRequestAsync(request, m_SessionID);
            }

            m_AddedTriggers.Clear();

            foreach (TriggerConstruct trigger in m_EditedTriggers.Values)
            {
                ModifyTriggerRequestMessage request = new ModifyTriggerRequestMessage();
                request.Action = ActionType.Edit;
                request.Trigger = trigger;

                if (request.Trigger is EmailTriggerConstruct)
                {
                    SecureEmailTrigger(request.Trigger as EmailTriggerConstruct, false);
                }

                RecordSentMessage(request);
                m_ManagementProxy.ModifyTriggerRequestAsync(request, m_SessionID);
            }

            m_EditedTriggers.Clear();

            if (theWorkflow.ConstructAction == ActionType.Add)
            {
                m_WaitingForWorkflowAdd = true;
                ModifyWorkflowRequestMessage request = new ModifyWorkflowRequestMessage();
                request.Action = ActionType.Add;
                request.Workflow = theWorkflow;
                RecordSentMessage(request);
                m_ManagementProxy.ModifyWorkflowRequestAsync(request, m_SessionID);

                // There is no timeout: the UI thread stays in this loop until
                // m_WaitingForWorkflowAdd is cleared.
                while (m_WaitingForWorkflowAdd)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }

                // Once added, the workflow is marked Edit so that the next save sends an edit.
                theWorkflow.ConstructAction = ActionType.Edit;
            }
            else
            {
                m_WaitingForWorkflowUpdate = true;
                ModifyWorkflowRequestMessage request = new ModifyWorkflowRequestMessage();
                request.Action = ActionType.Edit;
                request.Workflow = theWorkflow;
                RecordSentMessage(request);
                m_ManagementProxy.ModifyWorkflowRequestAsync(request, m_SessionID);

                while (m_WaitingForWorkflowUpdate)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
            }

            // Prepare the original XML for comparison and save it to the local dictionary.
            ArrayList arr = new ArrayList();
            // Item and trigger names are blanked on the saved workflow's own objects, not on a
            // copy, before the baseline XML is taken.
            arr.AddRange(theWorkflow.Items);
            arr.AddRange(theWorkflow.Triggers);
            foreach (WorkFlowItemConstruct item in arr)
                item.Name = string.Empty;

            string XMLConstructOrigin = theWorkflow.SerializeToXml();

            if (m_OriginalWorkflowXml.ContainsKey(theWorkflow.ID))
                m_OriginalWorkflowXml.Remove(theWorkflow.ID);
            m_OriginalWorkflowXml.Add(theWorkflow.ID, XMLConstructOrigin);


            // Keep the original workflow for comparison for any dirty changes
            if (m_OriginalWorkflow.ContainsKey(theWorkflow.ID))
                m_OriginalWorkflow.Remove(theWorkflow.ID);
            // The baseline is a reference to the live object, so later edits to theWorkflow also
            // show up in m_OriginalWorkflow.
            m_OriginalWorkflow.Add(theWorkflow.ID, theWorkflow);

        }
        #endregion Save Workflow

        public WorkFlowConstruct OpenWorkflow()
        {
            // Opens a workflow from a fixed file path.
            return OpenWorkflow(@"C:\testing.xml");
        }

        /// <summary>
        /// Waits up to 1000 rounds of about 20 ms for authentication. If it is still pending after
        /// that, a message is shown and the file is read, deserialized and initialized anyway.
        /// </summary>
        public WorkFlowConstruct OpenWorkflow(string PathAndFilename)
        {
            // Sanity Check: Don't allow workflows to be opened until authentication succeeds. Spinwait for
            // any pending authentication to complete
            int count = 0;
            while (m_AuthenticationState != AuthenticationState.Authenticated && count < 1000)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(20);
                count++;
            }

            if (count >= 1000)
                MessageBox.Show(Resources.OPMAN_AUTHWAITTIMEOUTERROR);

            string xml = FileUtilities.ReadAllText(PathAndFilename);
            WorkFlowConstruct workflow = new WorkFlowConstruct();
            workflow = (WorkFlowConstruct)workflow.DeserializeFromXml(xml);

            InitWorkflow(workflow, xml);
            return workflow;
        }

        /// <summary>
        /// Same authentication wait as OpenWorkflow, then a synchronous fetch by ID; InitWorkflow
        /// serializes the fetched workflow for its baseline because no XML is passed.
        /// </summary>
        public WorkFlowConstruct OpenWorkflowFromID(string WorkflowID)
        {
            // Sanity Check: Don't allow workflows to be opened until authentication succeeds. Spinwait for
            // any pending authentication to complete
            int count = 0;
            while (m_AuthenticationState != AuthenticationState.Authenticated && count < 1000)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(20);
                count++;
            }

            if (count >= 1000)
                MessageBox.Show(Resources.OPMAN_AUTHWAITTIMEOUTERROR);

            WorkFlowConstruct workflow = GetWorkflowSync(WorkflowID);
            InitWorkflow(workflow, null);
            return workflow;
        }
        /// <summary>
        /// Starts three tasks at once: storing the baseline XML and object, choosing the default
        /// agent, and loading breakpoints. It returns only after all three finish; an exception in
        /// any of them is rethrown by Wait wrapped in an AggregateException.
        /// </summary>
        public void InitWorkflow(WorkFlowConstruct theWorkflow, string xml)
        {

            Task storeOriginalTask = Task.Factory.StartNew(() =>
                {
                    // When no XML is supplied, or an empty string, the baseline is the workflow's
                    // own serialization.
                    if (String.IsNullOrEmpty(xml))
                        xml = theWorkflow.SerializeToXml();

                    // Prepare the original XML for comparison and save it to the local dictionary.
                    if (m_OriginalWorkflowXml.ContainsKey(theWorkflow.ID))
                        m_OriginalWorkflowXml.Remove(theWorkflow.ID);
                    m_OriginalWorkflowXml.Add(theWorkflow.ID, xml);

                    // Reference the original workflow for comparison for any dirty changes
                    if (m_OriginalWorkflow.ContainsKey(theWorkflow.ID))
                        m_OriginalWorkflow.Remove(theWorkflow.ID);
                    m_OriginalWorkflow.Add(theWorkflow.ID, theWorkflow);
                }
            );

            // Get the default agent properties for this job so it can be used during design time testing
            Task defaultAgentTask = Task.Factory.StartNew(() =>
                {
                    // CurrentConstruct is cleared first so the cast below reads only what this
                    // fetch returns.
                    CurrentConstruct = null;
                    base.FetchConstructProperties(ConstructType.WFDProperties, "{F910794D-0969-409d-9096-BB9A5BF3D5FE}", theWorkflow.ID, string.Empty, string.Empty, null);
                    WorkflowPropertiesConstruct properties = (WorkflowPropertiesConstruct)CurrentConstruct;
                    if (m_DefaultAgentIDs.ContainsKey(theWorkflow.ID))
                        m_DefaultAgentIDs.Remove(theWorkflow.ID);

                    if (string.IsNullOrEmpty(properties.DefaultAgentID))
                    {
                        // With no default agent configured, a fixed agent ID is used.
                        m_DefaultAgentIDs.Add(theWorkflow.ID, "{CC3AD52F-C1DC-4d24-B6BE-32467159C86C}");
                    }
                    else
                    {
                        // Sanity Check: Ensure that the m_CurrentUser has permissions to access the attached Agent. If not, set
                        // the DefaultAgentID to Local
                        if (base.ValidateItemOperation(properties.DefaultAgentID, ItemPermissionType.By_Item_Execute))
                            m_DefaultAgentIDs.Add(theWorkflow.ID, properties.DefaultAgentID);
                        else
                            m_DefaultAgentIDs.Add(theWorkflow.ID, "{CC3AD52F-C1DC-4d24-B6BE-32467159C86C}");
                    }
                }
            );

            // Load the stored breakpoints of the workflow.
            Task breakpointsTask = Task.Factory.StartNew(() =>
                {
                    LoadBreakpoints(theWorkflow.ID);
                }
            );

            // All three tasks must finish before the workflow is handed back to the caller.
            storeOriginalTask.Wait();
            defaultAgentTask.Wait();
            breakpointsTask.Wait();
        }

        #region Pause, Resume, Stop Workflow
        /// <summary>
        /// Pause and resume are sent asynchronously and, unlike most requests here, without
        /// RecordSentMessage.
        /// </summary>
        public void PauseWorkflow(string WorkflowInstanceID)
        {
            PauseWorkflowRequestMessage request = new PauseWorkflowRequestMessage();
            request.InstanceID = WorkflowInstanceID;
            m_ManagementProxy.PauseWorkflowRequestAsync(request, m_SessionID);
        }

        public void ResumeWorkflow(string WorkflowInstanceID)
        {
            ResumeWorkflowRequestMessage request = new ResumeWorkflowRequestMessage();
            request.InstanceID = WorkflowInstanceID;
            m_ManagementProxy.ResumeWorkflowRequestAsync(request, m_SessionID);
        }

        /// <summary>
        /// The workflow's own ID goes into the list of instance IDs to stop.
        /// </summary>
        public void StopWorkflow(WorkFlowConstruct theWorkflow)
        {
            StopWorkflowsRequestMessage request = new StopWorkflowsRequestMessage();
            request.WorkflowInstanceIDs.Add(theWorkflow.ID);
            this.RecordSentMessage(request);
            m_ManagementProxy.StopWorkflowsRequestAsync(request, m_SessionID);
        }

        /// <summary>
        /// Drops the in-memory breakpoints for the workflow; the breakpoint XML file on disk is
        /// left in place.
        /// </summary>
        public void CloseWorkflow(WorkFlowConstruct theWorkflow)
        {
            // Get rid of breakpoints
            if (m_Breakpoints.ContainsKey(theWorkflow.ID))
            {
                List<WorkflowBreakpoint> breakpoints = m_Breakpoints[theWorkflow.ID];
                breakpoints.Clear();
                breakpoints = null;
                m_Breakpoints.Remove(theWorkflow.ID);
            }
        }
        #endregion

        #region Breakpoints
        /// <summary>
        /// Replaces the workflow's breakpoint list only when the file gave one; if there is no file
        /// or it cannot be read, any existing list is kept.
        /// </summary>
        public void LoadBreakpoints(string WorkflowID)
        {
            List<WorkflowBreakpoint> breakpoints = LoadBreakpointsFromXml(WorkflowID);
            if (breakpoints != null)
            {
                if (m_Breakpoints.ContainsKey(WorkflowID))
                    m_Breakpoints.Remove(WorkflowID);
                m_Breakpoints.Add(WorkflowID, breakpoints);
            }
        }
        public List<WorkflowBreakpoint> LoadBreakpointsFromXml(string WorkflowID)
        {
            List<WorkflowBreakpoint> breakpoints = null;
            // The file is named after the workflow ID with an .xml extension, inside the desktop
            // preferences folder.
            string fileName = string.Format(@"{0}\{1}.xml", InfoManager.GetDefaultWFDDesktopUserPrefsPath(), WorkflowID);
            if (File.Exists(fileName))
            {
                FileStream fs = FileUtilities.Open(fileName, FileMode.Open);
                XmlSerializer serializer = null;
                {
                    bool success = false;

                    if (!success)
                    {
                        try
                        {
                            serializer = new XmlSerializer(typeof(List<WorkflowBreakpoint>));
                            // A file that fails to deserialize is skipped silently, and null is
                            // returned.
                            breakpoints = (List<WorkflowBreakpoint>)serializer.Deserialize(fs);
                            success = true;
                        }
                        catch (Exception)
                        {
                            // Eat the exception and move on to the next loadable type
                        }
                    }
                }
                fs.Flush();
                fs.Close();
            }
            return breakpoints;
        }
        /// <summary>
        /// Writes the workflow's breakpoint list, overwriting any earlier file; nothing is written
        /// when the workflow has no entry.
        /// </summary>
        public void SaveBreakpointsToXml(string WorkflowID)
        {
            if (m_Breakpoints.ContainsKey(WorkflowID))
            {
                List<WorkflowBreakpoint> breakpoints = m_Breakpoints[WorkflowID];

                string fileName = string.Format(@"{0}\{1}.xml", InfoManager.GetDefaultWFDDesktopUserPrefsPath(), WorkflowID);
                XmlSerializer serializer = new XmlSerializer(typeof(List<WorkflowBreakpoint>));
                FileStream fs = FileUtilities.Open(fileName, FileMode.Create, System.Security.AccessControl.FileSystemRights.WriteData, FileShare.Write, 2096, FileOptions.None);

                serializer.Serialize(fs, breakpoints);
                fs.Flush();
                fs.Close();
            }
        }
        /// <summary>
        /// Adds a design-time breakpoint on the current item, creating the workflow's list on first
        /// use, and saves the file. The list is not checked for an existing entry, so setting twice
        /// on one item adds two entries.
        /// </summary>
        public void SetBreakpoint()
        {
            WorkflowBreakpoint breakpoint = new WorkflowBreakpoint();
            breakpoint.WorkflowID = CurrentWorkflow.ID;
            breakpoint.WorkflowItemID = CurrentWorkflowItem.ID;
            breakpoint.BreakpointType = BreakpointType.SetAtDesignTime;

            List<WorkflowBreakpoint> breakpoints = null;
            if (!m_Breakpoints.ContainsKey(CurrentWorkflow.ID))
            {
                breakpoints = new List<WorkflowBreakpoint>();
                m_Breakpoints.Add(CurrentWorkflow.ID, breakpoints);
            }
            breakpoints = m_Breakpoints[CurrentWorkflow.ID];
            breakpoints.Add(breakpoint);
            SaveBreakpointsToXml(CurrentWorkflow.ID);
        }
        /// <summary>
        /// Records the breakpoint locally, then tells the server, with a blocking call, to add it
        /// to the running instance.
        /// </summary>
        public void SetBreakpoint(string WorkflowInstanceID)
        {
            SetBreakpoint();

            AddWorkflowBreakpointRequestMessage request = new AddWorkflowBreakpointRequestMessage();
            request.WorkflowInstanceID = WorkflowInstanceID;
            request.WorkflowItemID = CurrentWorkflowItem.ID;
            request.BreakpointType = BreakpointType.SetAtDesignTime;
            this.m_ManagementProxy.AddWorkflowBreakpointRequest(request, m_SessionID);
        }

        /// <summary>
        /// Removes only the first breakpoint found for the current item and then rewrites the file;
        /// if the item had two entries, one remains.
        /// </summary>
        public void RemoveBreakpoint()
        {
            List<WorkflowBreakpoint> breakpoints = null;
            if (m_Breakpoints.ContainsKey(CurrentWorkflow.ID))
            {
                breakpoints = m_Breakpoints[CurrentWorkflow.ID];

                WorkflowBreakpoint existing = null;
                foreach (WorkflowBreakpoint breakpoint in breakpoints)
                {
                    if (breakpoint.WorkflowItemID == CurrentWorkflowItem.ID)
                    {
                        existing = breakpoint;
                        break;
                    }
                }

                if (existing != null)
                    breakpoints.Remove(existing);
            }
            SaveBreakpointsToXml(CurrentWorkflow.ID);
        }
        /// <summary>
        /// Local removal first, then a blocking request to remove the breakpoint from the running
        /// instance.
        /// </summary>
        public void RemoveBreakpoint(string WorkflowInstanceID)
        {
            RemoveBreakpoint();
            RemoveWorkflowBreakpointRequestMessage request = new RemoveWorkflowBreakpointRequestMessage();
            request.WorkflowInstanceID = WorkflowInstanceID;
            request.WorkflowItemID = CurrentWorkflowItem.ID;
            this.m_ManagementProxy.RemoveWorkflowBreakpointRequest(request, m_SessionID);
        }
        /// <summary>
        /// Sends the designer's in-memory workflow along with every stored breakpoint, and the
        /// server is told to run that copy.
        /// </summary>
        public void RunLocalWorkflow(WorkFlowConstruct Workflow, List<string> StartingItemIDs)
        {
            RunWorkflowRequestMessage messageRequest = new RunWorkflowRequestMessage();
            messageRequest.WorkFlowID = Workflow.ID;// Use local job instead of queried job
            messageRequest.LocalWorkflow = Workflow;
            messageRequest.UseLocalWorkflow = true; // Tell the server to run the local job
            messageRequest.Breakpoints = m_Breakpoints;
            messageRequest.StartingItemIDs = StartingItemIDs;
            this.RecordSentMessage(messageRequest);

            m_ManagementProxy.RunWorkflowRequestAsync(messageRequest, m_SessionID);
        }
        /// <summary>
        /// Linear search of the workflow's breakpoint list; an unknown workflow ID gives false.
        /// </summary>
        public bool IsBreakpointSet(string WorkflowID, string WorkflowItemID)
        {
            bool breakpointFound = false;
            List<WorkflowBreakpoint> breakpoints = null;
            if (m_Breakpoints.ContainsKey(WorkflowID))
            {
                breakpoints = m_Breakpoints[WorkflowID];
                foreach (WorkflowBreakpoint breakpoint in breakpoints)
                {
                    if (breakpoint.WorkflowItemID == WorkflowItemID)
                    {
                        breakpointFound = true;
                        break;
                    }
                }
            }
            return breakpointFound;
        }
        /// <summary>
        /// Each call sends a single pair of workflow instance and item instance, as a blocking
        /// request.
        /// </summary>
        public void PauseWorkflowItem(string WorkflowInstanceID, string WorkflowItemInstanceID)
        {
            PauseWorkflowItemsRequestMessage message = new PauseWorkflowItemsRequestMessage();
            message.WorkflowInstanceIDs.Add(WorkflowInstanceID);
            message.WorkflowItemInstanceIDs.Add(WorkflowItemInstanceID);
            m_ManagementProxy.PauseWorkflowItemsRequest(message, m_SessionID);
        }
        public void ResumeWorkflowItem(string WorkflowInstanceID, string WorkflowItemInstanceID)
        {
            ResumeWorkflowItemsRequestMessage message = new ResumeWorkflowItemsRequestMessage();
            message.WorkflowInstanceIDs.Add(WorkflowInstanceID);
            message.WorkflowItemInstanceIDs.Add(WorkflowItemInstanceID);
            m_ManagementProxy.ResumeWorkflowItemsRequest(message, m_SessionID);
        }
        /// <summary>
        /// The item instance ID is sent in the message's WorkflowItemID field.
        /// </summary>
        public void StepBreakpoint(string WorkflowInstanceID, string WorkflowItemInstanceID)
        {
            StepWorkflowItemRequestMessage message = new StepWorkflowItemRequestMessage();
            message.WorkflowInstanceID = WorkflowInstanceID;
            message.WorkflowItemID = WorkflowItemInstanceID;
            m_ManagementProxy.StepWorkflowItemRequestAsync(message, m_SessionID);
        }
        #endregion

        #region Dirty Checks
        /// <summary>
        /// Compares the serialized workflow with the stored baseline XML. When they differ and all
        /// four collection counts match, items, triggers, links and variables are checked position
        /// by position, with coordinates allowed to differ by one either way, so an X of 100
        /// against 101 passes and against 102 does not. Indexing the baseline dictionaries throws
        /// when the workflow has no baseline.
        /// </summary>
        public bool IsWorkflowDirty1(WorkFlowConstruct theWorkflow)
        {
            if (theWorkflow == null)
                return false;

            string originalWorkflowXml = m_OriginalWorkflowXml[theWorkflow.ID];
            WorkFlowConstruct originalWorkflow = m_OriginalWorkflow[theWorkflow.ID];
            string workflowXml = theWorkflow.SerializeToXml();
            WorkFlowConstruct loadedWorkflow = theWorkflow;

            if (originalWorkflowXml != workflowXml)
            {
                bool isWorkflowDirty = true;

                if (originalWorkflow.Items.Count == loadedWorkflow.Items.Count)
                {
                    if (originalWorkflow.Triggers.Count == loadedWorkflow.Triggers.Count)
                    {
                        if (originalWorkflow.Links.Count == loadedWorkflow.Links.Count)
                        {
                            if (originalWorkflow.Variables.Count == loadedWorkflow.Variables.Count)
                            {
                                for (int i = 0; i < originalWorkflow.Items.Count; i++)
                                {
                                    WorkFlowItemConstruct item = originalWorkflow.Items[i];
                                    WorkFlowItemConstruct item2 = loadedWorkflow.Items[i];
                                    if ((item.ID != item2.ID) || (item.ConstructID != item2.ConstructID))
                                    {
                                        break;
                                    }
                                    if ((item.X - 1 > item2.X) || (item2.X > item.X + 1) || (item.Y - 1 > item2.Y) || (item2.Y > item.Y + 1))
                                    {
                                        break;
                                    }
                                    isWorkflowDirty = false;
                                }
                                if (isWorkflowDirty == true)
                                    return isWorkflowDirty;
                                isWorkflowDirty = true;

                                for (int i = 0; i < originalWorkflow.Triggers.Count; i++)
                                {
                                    WorkFlowItemConstruct item = originalWorkflow.Triggers[i];
                                    WorkFlowItemConstruct item2 = loadedWorkflow.Triggers[i];
                                    if ((item.ID != item2.ID) || (item.ConstructID != item2.ConstructID))
                                    {
                                        break;
                                    }
                                    if ((item.X - 1 > item2.X) || (item2.X > item.X + 1) || (item.Y - 1 > item2.Y) || (item2.Y > item.Y + 1))
                                    {
                                        break;
                                    }
                                    isWorkflowDirty = false;
                                }
                                if (isWorkflowDirty == true)
                                    return isWorkflowDirty;
                                isWorkflowDirty = true;

                                for (int i = 0; i < originalWorkflow.Links.Count; i++)
                                {
                                    WorkFlowLinkConstruct item = originalWorkflow.Links[i];
                                    WorkFlowLinkConstruct item2 = loadedWorkflow.Links[i];
                                    if (item.ID != item2.ID)
                                    {
                                        break;
                                    }
                                    if ((item.SourceID != item2.SourceID) || (item.DestinationID != item2.DestinationID))
                                    {
                                        break;
                                    }
                                    if ((item.SourcePoint.X - 1 > item2.SourcePoint.X) || (item2.SourcePoint.X > item.SourcePoint.X + 1) || (item.SourcePoint.Y - 1 > item2.SourcePoint.Y) || (item2.SourcePoint.Y > item.SourcePoint.Y + 1))
                                    {
                                        break;
                                    }
                                    if ((item.DestinationPoint.X - 1 > item2.DestinationPoint.X) || (item2.DestinationPoint.X > item.DestinationPoint.X + 1) || (item.DestinationPoint.Y - 1 > item2.DestinationPoint.Y) || (item2.DestinationPoint.Y > item.DestinationPoint.Y + 1))
                                    {
                                        break;
                                    }
                                    isWorkflowDirty = false;
                                }
                                if (isWorkflowDirty == true)
                                    return isWorkflowDirty;
                                isWorkflowDirty = true;

                                for (int i = 0; i < originalWorkflow.Variables.Count; i++)
                                {
                                    VariableConstruct item = originalWorkflow.Variables[i];
                                    VariableConstruct item2 = loadedWorkflow.Variables[i];
                                    if (item.DataType != item2.DataType)
                                    {
                                        break;
                                    }
                                    if (item.InitalValue != item2.InitalValue)
                                    {
                                        break;
                                    }
                                    if (item.Name != item2.Name)
                                    {
                                        break;
                                    }
                                    if (item.Parameter != item2.Parameter)
                                    {
                                        break;
                                    }
                                    if (item.Private != item2.Private)
                                    {
                                        break;
                                    }
                                    isWorkflowDirty = false;
                                }
                                if (isWorkflowDirty == true)
                                    return isWorkflowDirty;
                                isWorkflowDirty = true;
                            }
                        }
                    }
                }
                return isWorkflowDirty;
            }
            else if ((m_AddedTriggers.Count > 0) ||
                    (m_EditedTriggers.Count > 0) ||
                    (m_AddedTasks.Count > 0) ||
                    (m_EditedTasks.Count > 0) ||
                    (m_EditedWorkflows.Count > 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reports dirty when the workflow's XML differs from the baseline once item and trigger
        /// names are left out, or when any pending trigger, task or workflow change exists.
        /// Renaming an item alone therefore does not count as a change. The workflow must already
        /// have a baseline from InitWorkflow or SaveWorkflow, otherwise the lookup throws.
        /// </summary>
        public bool IsWorkflowDirty(WorkFlowConstruct theWorkflow)
        {
            if (theWorkflow == null)
                return false;

            // Both sides leave the items' names out, on copies: an opened workflow's original XML still has them.
            WorkFlowConstruct copy = (WorkFlowConstruct)base.CloneConstruct(theWorkflow);
            // Deserializing the baseline gives a separate object whose names can be blanked
            // without touching the stored XML.
            WorkFlowConstruct originalCopy = (WorkFlowConstruct)theWorkflow.DeserializeFromXml(m_OriginalWorkflowXml[theWorkflow.ID]);
            ArrayList arr = new ArrayList();
            arr.AddRange(copy.Items);
            arr.AddRange(copy.Triggers);
            arr.AddRange(originalCopy.Items);
            arr.AddRange(originalCopy.Triggers);
            foreach (WorkFlowItemConstruct item in arr)
                item.Name = string.Empty;

            string originalWorkflowXml = originalCopy.SerializeToXml();
            string workflowXml = copy.SerializeToXml();

            if (originalWorkflowXml != workflowXml)
            {
                return true;
            }
            else if ((m_AddedTriggers.Count > 0) ||
                    (m_EditedTriggers.Count > 0) ||
                    (m_AddedTasks.Count > 0) ||
                    (m_EditedTasks.Count > 0) ||
                    (m_EditedWorkflows.Count > 0))
            {
                return true;
            }

            return false;
        }
        #endregion

        #region UpdateLoggingSubscriptions Methods
        /// <summary>
        /// Subscribes to diagnostics and workflow item events and sends an UnsubscribeForChild
        /// request for variable events; all three go out asynchronously and are recorded first.
        /// </summary>
        public void UpdateLoggingSubscriptions()
        {
            ModifyEventSubscriptionRequestMessage diagnosticsRequest = new ModifyEventSubscriptionRequestMessage();
            diagnosticsRequest.EventType = EventTypes.Diagnostics;
            diagnosticsRequest.SubscriptionType = EventSubscriptionTypes.Subscribe;
            this.RecordSentMessage(diagnosticsRequest);
            m_ManagementProxy.ModifyEventSubscriptionRequestAsync(diagnosticsRequest, m_SessionID);

            ModifyEventSubscriptionRequestMessage workflowItemsRequest = new ModifyEventSubscriptionRequestMessage();
            workflowItemsRequest.EventType = EventTypes.WorkflowItems;
            workflowItemsRequest.SubscriptionType = EventSubscriptionTypes.Subscribe;
            this.RecordSentMessage(workflowItemsRequest);
            m_ManagementProxy.ModifyEventSubscriptionRequestAsync(workflowItemsRequest, m_SessionID);

            ModifyEventSubscriptionRequestMessage variablesRequest = new ModifyEventSubscriptionRequestMessage();
            variablesRequest.EventType = EventTypes.Variables;
            variablesRequest.SubscriptionType = EventSubscriptionTypes.UnsubscribeForChild;
            this.RecordSentMessage(variablesRequest);
            m_ManagementProxy.ModifyEventSubscriptionRequestAsync(variablesRequest, m_SessionID);
        }
        #endregion

        public event VariableAddedDelegate VariableAdded;
        /// <summary>
        /// Each Raise method invokes its event only when it has subscribers.
        /// </summary>
        public void RaiseVariableAdded()
        {
            if (VariableAdded != null)
                VariableAdded();
        }

        public event ConstructEditRequestedDelegate ConstructEditRequested;
        public void RaiseConstructEditRequested()
        {
            if (ConstructEditRequested != null)
                ConstructEditRequested();
        }

        public event VariablesChangedDelegate VariablesChanged;
        protected void RaiseVariablesChanged(List<VariableConstruct> Variables)
        {
            if (VariablesChanged != null)
                VariablesChanged(Variables);
        }

        /// <summary>
        /// Decodes the serialized shared variables with a temporary variable engine and turns each
        /// workflow-scoped variable that is not for internal use into a name and current value
        /// pair. A variable whose value cannot be converted is left out rather than failing the
        /// whole list.
        /// </summary>
        protected override void HandleVariablesChanged(string Base64Serialization)
        {
            List<VariableConstruct> list = new List<VariableConstruct>();
            VariableEngine.VariableEngine engine = new VariableEngine.VariableEngine(true, 1033);
            engine.Initialize();
            engine.LoadSharedVariablesFromString(Base64Serialization);

            foreach (VariableCatalogEntry entry in engine.GetVariablesInScope(AutoMateVariableScopeType.Workflow))
            {
                if (entry.Properties.IsForInternalUse)
                    continue;

                try
                {
                    VariableConstruct newVar = new VariableConstruct { Name = entry.Properties.Name, CurrentValue = engine.ConvertResultObjectToString(entry.Properties.BaseObject) };
                    list.Add(newVar);
                }
                catch { }
            }
            // The engine is shut down before the event is raised, so subscribers get plain
            // VariableConstruct objects only.
            engine.Shutdown();

            RaiseVariablesChanged(list);
        }

        /// <summary>
        /// Rebuilds m_TreeContents under its lock: pending local workflows, triggers and tasks go
        /// in first, then each server entry is added only if no entry with the same ID is already
        /// there. A trigger renamed locally from A to B therefore shows as B. Reporting messages
        /// are ignored.
        /// </summary>
        public override void GetAllRepositoryContentsResponseAsync(GetAllRepositoryContentsResponseMessage Response)
        {
            try
            {
                ValidateIncomingMessage(Response);
                if (IsReportingMessage(Response) == true)
                {
                    return;
                }

                if (Response.ResponseResult)
                {
                    lock (m_TreeContents)
                    {
                        // Blow away the tree contents by clearing the list
                        m_TreeContents.Clear();
                        foreach (WorkFlowConstruct workflow in m_EditedWorkflows.Values)
                        {
                            AutomationObjectInfoConstruct theInfo = new AutomationObjectInfoConstruct();
                            theInfo.ID = workflow.ID;
                            theInfo.ParentID = workflow.ParentID;
                            theInfo.Name = workflow.Name;
                            theInfo.AutomationObjectType = workflow.Type;
                            m_TreeContents.Add(theInfo);
                        }
                        foreach (TriggerConstruct trigger in m_AddedTriggers.Values)
                        {
                            AutomationObjectInfoConstruct theInfo = new AutomationObjectInfoConstruct();
                            theInfo.ID = trigger.ID;
                            theInfo.ParentID = trigger.ParentID;
                            theInfo.Name = trigger.Name;
                            theInfo.AutomationObjectType = trigger.Type;
                            theInfo.TriggerType = trigger.TriggerType;
                            m_TreeContents.Add(theInfo);
                        }
                        foreach (TriggerConstruct trigger in m_EditedTriggers.Values)
                        {
                            AutomationObjectInfoConstruct theInfo = new AutomationObjectInfoConstruct();
                            theInfo.ID = trigger.ID;
                            theInfo.ParentID = trigger.ParentID;
                            theInfo.Name = trigger.Name;
                            theInfo.AutomationObjectType = trigger.Type;
                            theInfo.TriggerType = trigger.TriggerType;
                            m_TreeContents.Add(theInfo);
                        }
                        foreach (AutomationConstruct task in m_AddedTasks.Values)
                        {
                            AutomationObjectInfoConstruct theInfo = new AutomationObjectInfoConstruct();
                            theInfo.ID = task.ID;
                            theInfo.ParentID = task.ParentID;
                            theInfo.Name = task.Name;
                            theInfo.AutomationObjectType = task.Type;
                            m_TreeContents.Add(theInfo);
                        }
                        foreach (AutomationConstruct task in m_EditedTasks.Values)
                        {
                            AutomationObjectInfoConstruct theInfo = new AutomationObjectInfoConstruct();
                            theInfo.ID = task.ID;
                            theInfo.ParentID = task.ParentID;
                            theInfo.Name = task.Name;
                            theInfo.AutomationObjectType = task.Type;
                            m_TreeContents.Add(theInfo);
                        }

                        // Repopulate the tree with a fresh response from the server
                        foreach (AutomationObjectInfoConstruct construct in Response.Contents)
                        {
                            bool found = false;
                            foreach (AutomationObjectInfoConstruct existingConstruct in m_TreeContents)
                            {
                                if (existingConstruct.ID == construct.ID)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                                m_TreeContents.Add(construct);
                        }

                        // Notify the GUI that it is safe to repopulate the tree
                        RaiseTreeContentsReloaded(false);
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionManager.HandleException("Automate WFD 2022", exc);
            }

            // Runs after the try block, so the in-flight flag is also cleared when handling fails
            // with an exception.
            m_ProcessingGetAllRepositoryContentsRequest = false;
        }

        /// <summary>
        /// Whether the rename succeeds or fails, the tree is updated with the construct info the
        /// server returned and reloaded; a failure also shows the server's error text.
        /// </summary>
        public override void RenameConstructResponseAsync(RenameConstructResponseMessage Response)
        {
            try
            {
                ValidateIncomingMessage(Response);
                AutomationObjectInfoConstruct construct = Response.ConstructInfo;

                if (Response.ResponseResult)
                {
                    base.UpdateTreeContents(construct);
                    RaiseTreeContentsReloaded(false);
                }
                else
                {
                    string title = Resources.OPMAN_RENAMINGERRORTITLE;
                    string msg = Response.ResponseErrorText;
                    MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    base.UpdateTreeContents(construct);
                    RaiseTreeContentsReloaded(false);
                }
            }
            catch (Exception exc)
            {
                ExceptionManager.HandleException("Automate WFD 2022", exc);
            }
        }

        /// <summary>
        /// Stores the copies the server reports and clears m_WaitingForCopy, which ends the wait in
        /// CopyConstructs. On failure the error is shown and the returned list is still stored.
        /// </summary>
        public override void CopyConstructsResponseAsync(CopyConstructsResponseMessage Response)
        {
            try
            {
                ValidateIncomingMessage(Response);

                if (Response.ResponseResult)
                {
                }
                else
                {
                    string title = Resources.OPMAN_COPYINGERRORTITLE;
                    string msg = Response.ResponseErrorText;
                    MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                m_AutomationObjectsCopies = Response.ConstructInfosOfCopies;
                m_WaitingForCopy = false;
            }
            catch (Exception exc)
            {
                ExceptionManager.HandleException("Automate WFD 2022", exc);
            }
        }

        public override void ResumeFailedWorkflowResponseAsync(ResumeFailedWorkflowResponseMessage Response)
        {

        }

        #region Delegates
        public delegate void ConstructEditRequestedDelegate();
        public delegate void VariableAddedDelegate();
        public delegate void VariablesChangedDelegate(List<VariableConstruct> Variables);
        #endregion

        #region Event Subscriptions
        /// <summary>
        /// Marks the session authenticated, which ends the waits in OpenWorkflow, then records the
        /// connection's user as the active user for that connection and requests users, repository
        /// contents, agents and logging subscriptions.
        /// </summary>
        protected void OperationManager_UserAuthenticated(string ConnectionID)
        {
            try
            {
                m_AuthenticationState = AuthenticationState.Authenticated;
                Connection theConnection = base.m_Connections[ConnectionID];
                theConnection.Connected = true;

                UserConstruct user = new UserConstruct();
                user.Name = theConnection.Username;
                user.Username = theConnection.Username;
                user.CipherPassword = theConnection.Password;
                // Remove before Add replaces any earlier user for this connection rather than
                // failing on a duplicate key.
                base.m_ActiveUsers.Remove(theConnection.ID);
                base.m_ActiveUsers.Add(theConnection.ID, user);

                base.GetUsersResponseMethod = null;
                base.GetUsers();

                GetRepository();
                base.RefreshAgents();
                UpdateLoggingSubscriptions();
            }
            catch (Exception exc)
            {
                ExceptionManager.HandleException("Automate WFD 2022", exc);
            }
        }

        /// <summary>
        /// Moves list entries into the tree, skipping IDs already present, then empties the list so
        /// the same entries are not merged again on the next reload.
        /// </summary>
        protected void OperationManager_ListContentsReloaded(string ConstructIDToSelect, bool RenameConstruct, ListType theListType)
        {
            try
            {
                lock (base.ListContents)
                {
                    foreach (AutomationObjectInfoConstruct construct in base.ListContents)
                    {
                        bool found = false;
                        foreach (AutomationObjectInfoConstruct existingConstruct in m_TreeContents)
                        {
                            if (existingConstruct.ID == construct.ID)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                            m_TreeContents.Add(construct);
                    }
                    base.ListContents.Clear();
                }

                RaiseTreeContentsReloaded(false);
            }
            catch (Exception exc)
            {
                ExceptionManager.HandleException("Automate WFD 2022", exc);
            }
        }
        #endregion

        #region IOperationManager Members

        /// <summary>
        /// Explicit interface members that forward to the base class.
        /// </summary>
        void Forms.IOperationManager.CreateNewTask(TaskConstruct Task)
        {
            base.CreateNewTask(Task);
        }

        event OperationManager.ShowPropertyPanelRequestedDelegate Forms.IOperationManager.ShowPropertyPanelRequested
        {
            // explicit interface event implementation
            add { base.ShowPropertyPanelRequested += value; }
            remove { base.ShowPropertyPanelRequested -= value; }
        }

        void Forms.IOperationManager.ClearEvent_ShowPropertyPanelRequested()
        {
            base.ClearEvent_ShowPropertyPanelRequested();
        }

        #endregion
    }
}
