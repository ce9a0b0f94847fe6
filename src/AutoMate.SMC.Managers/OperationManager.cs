/*
 * Keeps the console's view of the repository and talks to the management service for it. Requests
 * are logged with RecordSentMessage and sent with the session ID. Fetches and edits made through
 * ModifyConstruct, FetchConstructProperties and ValidateItemOperation wait for their answer. Adds,
 * trigger saves and list requests are sent asynchronously, and their answers come back through the
 * callback methods. Both paths end in StoreResponse, which updates TreeContents and raises
 * TreeContentsReloaded. The tree and agent lists are changed under a lock on the list itself, so
 * readers that enumerate them should lock the same list, as the example program does.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using AutoMate.Constructs.v11;
using AutoMate.Messages.WCF;
using AutoMate.SMC.GUI;

namespace AutoMate.SMC.Managers
{
    // The console's manager: the repository tree, the current constructs and the server's answers.
    public class OperationManager : OperationManagerBase, IManagementServiceCallback
    {
        #region Variables
        protected UIInterfaceType m_UIInterfaceType;

        /// <summary>
        /// Repository entries of every type, replaced as a whole when the repository contents
        /// arrive and updated entry by entry after each stored edit.
        /// </summary>
        protected List<AutomationObjectInfoConstruct> m_TreeContents = new List<AutomationObjectInfoConstruct>();
        public List<AutomationObjectInfoConstruct> TreeContents
        {
            get { return m_TreeContents; }
        }
        /// <summary>
        /// Holds the agents from the last GetAgents answer; only GetAgentsResponseAsync fills it.
        /// </summary>
        protected List<AutomationObjectInfoConstruct> m_ListContents = new List<AutomationObjectInfoConstruct>();
        public List<AutomationObjectInfoConstruct> ListContents
        {
            get { return m_ListContents; }
        }
        /// <summary>
        /// Set by FetchConstructProperties and CreateNewTask, and read by detail pages that are
        /// given no construct.
        /// </summary>
        protected ObjectConstruct m_CurrentConstruct;
        public ObjectConstruct CurrentConstruct
        {
            get { return m_CurrentConstruct; }
            set { m_CurrentConstruct = value; }
        }
        /// <summary>
        /// FetchCurrentConstruct reads it with no null check, so it must be set first.
        /// </summary>
        protected AutomationObjectInfoConstruct m_CurrentConstructInfo;
        public AutomationObjectInfoConstruct CurrentConstructInfo
        {
            get { return m_CurrentConstructInfo; }
            set { m_CurrentConstructInfo = value; }
        }
        /// <summary>
        /// Starts as an empty trigger, so it is not null before anything is assigned.
        /// </summary>
        protected TriggerConstruct m_CurrentTrigger = new TriggerConstruct();
        public TriggerConstruct CurrentTrigger
        {
            get { return m_CurrentTrigger; }
            set { m_CurrentTrigger = value; }
        }
        /// <summary>
        /// The triggers that AcceptChangesToCurrentTriggers and SendCurrentTriggersChanges walk;
        /// each element is cast to TriggerConstruct there.
        /// </summary>
        protected ArrayList m_CurrentTriggers = new ArrayList();
        public ArrayList CurrentTriggers
        {
            get { return m_CurrentTriggers; }
            set { m_CurrentTriggers = value; }
        }
        protected string m_CurrentFolderID;
        public string CurrentFolderID
        {
            get { return m_CurrentFolderID; }
            set { m_CurrentFolderID = value; }
        }
        protected List<LicenseKeyInfoConstruct> m_LicenseKeyInfos = new List<LicenseKeyInfoConstruct>();
        public List<LicenseKeyInfoConstruct> LicenseKeyInfos
        {
            get { return m_LicenseKeyInfos; }
        }
        /// <summary>
        /// When set, it is given the full user list from each GetUsers answer.
        /// </summary>
        protected GetUsersResponseDelegate m_GetUsersResponseMethod;
        public GetUsersResponseDelegate GetUsersResponseMethod
        {
            get { return m_GetUsersResponseMethod; }
            set { m_GetUsersResponseMethod = value; }
        }
        /// <summary>
        /// Taken once, when the manager is created.
        /// </summary>
        protected Font m_SystemFont = SystemFonts.DefaultFont;
        public Font SystemFont
        {
            get { return m_SystemFont; }
        }

        protected bool m_WaitingForWorkflow;
        protected bool m_WaitingForTask;
        protected bool m_WaitingForWorkflowAdd;
        protected bool m_WaitingForWorkflowUpdate;
        #endregion

        #region Construction
        public OperationManager(UIInterfaceType InterfaceType)
        {
            m_UIInterfaceType = InterfaceType;
        }
        #endregion

        #region Tree
        // Replaces the tree's entry for the construct, or adds one.
        public void UpdateTreeContents(AutomationObjectInfoConstruct Info)
        {
            // Entries are matched by ID, and only the first match is replaced. The lock keeps a
            // concurrent reload from clearing the list during the scan.
            lock (m_TreeContents)
            {
                for (int i = 0; i < m_TreeContents.Count; i++)
                {
                    if (m_TreeContents[i].ID == Info.ID)
                    {
                        m_TreeContents[i] = Info;
                        return;
                    }
                }
                m_TreeContents.Add(Info);
            }
        }
        // A name that no construct of the type has in the tree: Name, else "Name 2", "Name 3", ...
        public string FindUniqueName(string Name, ConstructType Type)
        {
            string uniqueName = Name;
            // Starting at 1 makes the first retry "Name 2". For "Task" with "Task" and "Task 2" in
            // the tree, the passes try "Task 2", then "Task 3", and return "Task 3".
            int count = 1;
            bool taken = true;
            while (taken)
            {
                taken = false;
                // The lock is held for one scan at a time, not across the whole search.
                lock (m_TreeContents)
                {
                    foreach (AutomationObjectInfoConstruct info in m_TreeContents)
                        if (info.AutomationObjectType == Type && info.Name == uniqueName)
                            taken = true;
                }
                if (taken)
                    uniqueName = string.Format("{0} {1}", Name, ++count);
            }
            return uniqueName;
        }
        public void RefreshAgents()
        {
            GetAgentsRequestMessage request = new GetAgentsRequestMessage();
            RecordSentMessage(request);
            // The answer comes back through GetAgentsResponseAsync.
            m_ManagementProxy.GetAgentsRequestAsync(request, m_SessionID);
        }
        public void GetUsers()
        {
            GetUsersRequestMessage request = new GetUsersRequestMessage();
            RecordSentMessage(request);
            // The answer comes back through GetUsersResponseAsync.
            m_ManagementProxy.GetUsersRequestAsync(request, m_SessionID);
        }
        public void RenameConstruct(AutomationObjectInfoConstruct Info, string NewName)
        {
            RenameConstructRequestMessage request = new RenameConstructRequestMessage();
            request.ConstructInfo = Info;
            request.NewName = NewName;
            RecordSentMessage(request);
            // RenameConstructResponseAsync gets the answer; here it does nothing with it.
            m_ManagementProxy.RenameConstructRequestAsync(request, m_SessionID);
        }
        #endregion

        #region Constructs
        public ObjectConstruct CloneConstruct(ObjectConstruct Construct)
        {
            // A copy made by writing the construct to XML and reading it back.
            return (ObjectConstruct)Construct.DeserializeFromXml(Construct.SerializeToXml());
        }
        // Synchronous: the properties are in CurrentConstruct when it returns.
        public void FetchConstructProperties(ConstructType Type, string ConstructID, string WorkflowID, string AgentID, string ItemID, ConstructPropertiesFetchedDelegate Callback)
        {
            GetConstructPropertiesRequestMessage request = new GetConstructPropertiesRequestMessage();
            request.ConstructType = Type;
            request.ConstructID = ConstructID;
            request.WorkflowID = WorkflowID;
            request.AgentID = AgentID;
            RecordSentMessage(request);
            // A blocking call. The answer's properties replace CurrentConstruct before the
            // callback runs, and the callback gets that same object.
            GetConstructPropertiesResponseMessage response = m_ManagementProxy.GetConstructPropertiesRequest(request, m_SessionID);
            ValidateIncomingMessage(response);
            CurrentConstruct = response.Properties;
            if (Callback != null)
                Callback(CurrentConstruct);
        }
        // The construct that CurrentConstructInfo names, as the server holds it.
        public AutomationConstruct FetchCurrentConstruct()
        {
            // Any type other than workflow, task or process is fetched as a plain trigger.
            AutomationConstruct construct = new TriggerConstruct();
            if (m_CurrentConstructInfo.AutomationObjectType == ConstructType.Workflow)
                construct = new WorkFlowConstruct();
            else if (m_CurrentConstructInfo.AutomationObjectType == ConstructType.Task)
                construct = new TaskConstruct();
            else if (m_CurrentConstructInfo.AutomationObjectType == ConstructType.Process)
                construct = new ProcessConstruct();
            construct.ID = m_CurrentConstructInfo.ID;
            // A fetch goes through ModifyConstruct, so the tree is not touched.
            return ModifyConstruct(construct, ActionType.Fetch);
        }
        // Fetches a construct, or sends an edited one back, at once with the Modify request of its kind; gives the server's copy.
        public AutomationConstruct ModifyConstruct(AutomationConstruct Construct, ActionType Action)
        {
            ResponseMessage response = null;
            AutomationConstruct result = null;
            // The request kind follows the construct's runtime type. Anything that is not a
            // workflow, task or process must be a TriggerConstruct, or the cast in the last branch
            // throws.
            if (Construct is WorkFlowConstruct)
            {
                ModifyWorkflowRequestMessage request = new ModifyWorkflowRequestMessage();
                request.Action = Action;
                request.Workflow = (WorkFlowConstruct)Construct;
                RecordSentMessage(request);
                ModifyWorkflowResponseMessage workflowResponse = m_ManagementProxy.ModifyWorkflowRequest(request, m_SessionID);
                response = workflowResponse;
                result = workflowResponse.Workflow;
            }
            else if (Construct is TaskConstruct)
            {
                ModifyTaskRequestMessage request = new ModifyTaskRequestMessage();
                request.Action = Action;
                request.Task = (TaskConstruct)Construct;
                RecordSentMessage(request);
                ModifyTaskResponseMessage taskResponse = m_ManagementProxy.ModifyTaskRequest(request, m_SessionID);
                response = taskResponse;
                result = taskResponse.Task;
            }
            else if (Construct is ProcessConstruct)
            {
                ModifyProcessRequestMessage request = new ModifyProcessRequestMessage();
                request.Action = Action;
                request.Process = (ProcessConstruct)Construct;
                RecordSentMessage(request);
                ModifyProcessResponseMessage processResponse = m_ManagementProxy.ModifyProcessRequest(request, m_SessionID);
                response = processResponse;
                result = processResponse.Process;
            }
            else
            {
                ModifyTriggerRequestMessage request = new ModifyTriggerRequestMessage();
                request.Action = Action;
                request.Trigger = (TriggerConstruct)Construct;
                // The request carries the same object, so its password is put in wire form just
                // before the call and restored right after it. The caller's construct keeps its
                // usable password.
                if (Construct is EmailTriggerConstruct)
                    SecureEmailTrigger(Construct as EmailTriggerConstruct, false);
                RecordSentMessage(request);
                ModifyTriggerResponseMessage triggerResponse = m_ManagementProxy.ModifyTriggerRequest(request, m_SessionID);
                if (Construct is EmailTriggerConstruct)
                    SecureEmailTrigger(Construct as EmailTriggerConstruct, true);
                response = triggerResponse;
                result = triggerResponse.Trigger;
            }

            // A fetch changes nothing on the server; an edit shows in the tree, or is reported.
            if (Action == ActionType.Fetch)
                ValidateIncomingMessage(response);
            else
                StoreResponse(response, result);
            // The server's copy of an email trigger has its password restored before it is
            // returned.
            if (result is EmailTriggerConstruct)
                SecureEmailTrigger(result as EmailTriggerConstruct, true);
            return result;
        }
        public bool ValidateItemOperation(string ItemID, ItemPermissionType PermissionType)
        {
            ValidateItemOperationRequestMessage request = new ValidateItemOperationRequestMessage();
            request.ItemID = ItemID;
            request.PermissionType = PermissionType;
            RecordSentMessage(request);
            ResponseMessage response = m_ManagementProxy.ValidateItemOperationRequest(request, m_SessionID);
            ValidateIncomingMessage(response);
            // The permission check's answer is the response's result flag.
            return response.ResponseResult;
        }
        public void CreateNewTask(TaskConstruct Task)
        {
            // The new task becomes CurrentConstruct at once. The add is asynchronous, and
            // ModifyTaskResponseAsync clears the waiting flag when the answer arrives.
            CurrentConstruct = Task;
            m_WaitingForTask = true;
            ModifyTaskRequestMessage request = new ModifyTaskRequestMessage();
            request.Action = ActionType.Add;
            request.Task = Task;
            RecordSentMessage(request);
            m_ManagementProxy.ModifyTaskRequestAsync(request, m_SessionID);
        }
        // The signed-in user's credentials, for an agent that runs on the user's behalf.
        public void AddCredentials(AgentPropertiesConstruct Properties)
        {
            // m_CurrentConnection must be set, as after signing in.
            Properties.Username = m_CurrentConnection.Username;
            Properties.Password = m_CurrentConnection.Password;
        }
        public void OpenTaskBuilderPart1(string TaskID, string TaskName, string AgentPropertiesFilename, string VariablesFilename, bool IsNew)
        {
            ProcessStartInfo info = new ProcessStartInfo(InfoManager.GetTaskBuilderPath());
            // Each text argument is quoted; IsNew is written as True or False.
            info.Arguments = string.Format("\"{0}\" \"{1}\" \"{2}\" \"{3}\" {4}", TaskID, TaskName, AgentPropertiesFilename, VariablesFilename, IsNew);
            info.UseShellExecute = false;
            Process.Start(info);
        }
        // The console opens the designer on the stored workflow here; the designer is open already.
        protected virtual void OpenWorkflowDesignerPart2()
        {
        }
        #endregion

        #region Triggers
        public void GetTrigger(string TriggerID)
        {
            TriggerConstruct theTrigger = new TriggerConstruct();
            theTrigger.ID = TriggerID;
            AutomationConstruct trigger = ModifyConstruct(theTrigger, ActionType.Fetch);

            // A fetch that gives no trigger leaves an empty list. The old list is replaced, not
            // cleared.
            ArrayList triggers = new ArrayList();
            if (trigger != null)
                triggers.Add(trigger);
            CurrentTriggers = triggers;
        }
        // The tree shows the current triggers as they are now.
        public void AcceptChangesToCurrentTriggers()
        {
            // Each trigger's entry is replaced by ID or added, so the tree can show edits before
            // the server has confirmed them.
            foreach (TriggerConstruct trigger in m_CurrentTriggers)
                UpdateTreeContents(new AutomationObjectInfoConstruct(trigger));
        }
        public void SendCurrentTriggersChanges()
        {
            foreach (TriggerConstruct trigger in m_CurrentTriggers)
            {
                ModifyTriggerRequestMessage request = new ModifyTriggerRequestMessage();
                // Each trigger carries its own action, so adds and edits can be sent together.
                // Every answer comes back through ModifyTriggerResponseAsync.
                request.Action = trigger.ConstructAction;
                request.Trigger = trigger;
                if (trigger is EmailTriggerConstruct)
                    SecureEmailTrigger(trigger as EmailTriggerConstruct, false);
                RecordSentMessage(request);
                m_ManagementProxy.ModifyTriggerRequestAsync(request, m_SessionID);
                if (trigger is EmailTriggerConstruct)
                    SecureEmailTrigger(trigger as EmailTriggerConstruct, true);
            }
        }
        // Ciphers the trigger's password for the wire, or with Unsecure brings it back.
        public void SecureEmailTrigger(EmailTriggerConstruct Trigger, bool Unsecure)
        {
            Trigger.Password = TransportHelper.SecureString(Trigger.Password, Unsecure);
        }
        #endregion

        #region Virtual Handlers
        public virtual void SaveDesktopUserPrefs()
        {
        }
        protected virtual void HandleVariablesChanged(string Base64Serialization)
        {
        }
        // A refusal leaves no licences and tells the user why.
        public void HandleLicenseKeyInfoChanges(bool Result, List<LicenseKeyInfoConstruct> LicenseKeyInfos, string ErrorText)
        {
            // On success the given list object is kept as it is; a refusal leaves an empty list,
            // never null.
            m_LicenseKeyInfos = Result ? LicenseKeyInfos : new List<LicenseKeyInfoConstruct>();
            if (!Result)
                MessageBox.Show(ErrorText, "AutoMate", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        #endregion

        #region Callbacks
        public virtual void GetAllRepositoryContentsResponseAsync(GetAllRepositoryContentsResponseMessage Response)
        {
            ValidateIncomingMessage(Response);
            // The whole tree is replaced under the lock, and the event is raised after the lock is
            // released.
            lock (m_TreeContents)
            {
                m_TreeContents.Clear();
                m_TreeContents.AddRange(Response.Contents);
            }
            RaiseTreeContentsReloaded(false);
        }
        public virtual void RenameConstructResponseAsync(RenameConstructResponseMessage Response)
        {
        }
        public virtual void CopyConstructsResponseAsync(CopyConstructsResponseMessage Response)
        {
        }
        public virtual void ResumeFailedWorkflowResponseAsync(ResumeFailedWorkflowResponseMessage Response)
        {
        }
        public void GetUsersResponseAsync(GetUsersResponseMessage Response)
        {
            ValidateIncomingMessage(Response);
            // The signed-in user's record is stored under the connection's ID; if several names
            // match, the last one wins. With no connection, nothing is stored.
            foreach (UserConstruct user in Response.Users)
                if (m_CurrentConnection != null && user.Username == m_CurrentConnection.Username)
                    m_ActiveUsers[m_CurrentConnection.ID] = user;
            // The callback gets every user, not only the matching one.
            if (m_GetUsersResponseMethod != null)
                m_GetUsersResponseMethod(Response.Users);
        }
        public void GetAgentsResponseAsync(GetAgentsResponseMessage Response)
        {
            ValidateIncomingMessage(Response);
            lock (m_ListContents)
            {
                m_ListContents.Clear();
                m_ListContents.AddRange(Response.Agents);
            }
            if (ListContentsReloaded != null)
                ListContentsReloaded(null, false, ListType.Agents);
        }
        public void ModifyTriggerResponseAsync(ModifyTriggerResponseMessage Response)
        {
            StoreResponse(Response, Response.Trigger);
        }
        public void ModifyProcessResponseAsync(ModifyProcessResponseMessage Response)
        {
            StoreResponse(Response, Response.Process);
        }
        public void ModifyTaskResponseAsync(ModifyTaskResponseMessage Response)
        {
            StoreResponse(Response, Response.Task);
            // The flag is cleared after the tree update, whether or not the server accepted the
            // task.
            m_WaitingForTask = false;
        }
        public void ModifyWorkflowResponseAsync(ModifyWorkflowResponseMessage Response)
        {
            StoreResponse(Response, Response.Workflow);
            // One answer clears all three workflow flags, whatever kind of request it answers.
            m_WaitingForWorkflow = false;
            m_WaitingForWorkflowAdd = false;
            m_WaitingForWorkflowUpdate = false;
        }
        public void WorkflowVariablesChangedResponseAsync(WorkflowVariablesChangedMessage Response)
        {
            ValidateIncomingMessage(Response);
            HandleVariablesChanged(Response.Variables);
        }
        // A construct the server stored shows in the tree; a refusal is reported.
        private void StoreResponse(ResponseMessage Response, AutomationConstruct Construct)
        {
            ValidateIncomingMessage(Response);
            // A refused response leaves the tree and its listeners untouched, and ExceptionManager
            // is given the server's error text.
            if (Response.ResponseResult)
            {
                // The entry is built from the server's copy, so names and IDs come from the stored
                // construct.
                UpdateTreeContents(new AutomationObjectInfoConstruct(Construct));
                RaiseTreeContentsReloaded(false);
            }
            else
                ExceptionManager.HandleException("AutoMate", new System.Exception(Response.ResponseErrorText));
        }
        #endregion

        #region Events
        public delegate void GetUsersResponseDelegate(List<UserConstruct> Users);
        public delegate void ConstructPropertiesFetchedDelegate(ObjectConstruct Properties);

        public delegate void ShowPropertyPanelRequestedDelegate(PropertyUCBase Panel);
        public event ShowPropertyPanelRequestedDelegate ShowPropertyPanelRequested;
        public void RaiseShowPropertyPanelRequested(PropertyUCBase Panel)
        {
            if (ShowPropertyPanelRequested != null)
                ShowPropertyPanelRequested(Panel);
        }
        public void ClearEvent_ShowPropertyPanelRequested()
        {
            // Removes every subscriber, not just one handler.
            ShowPropertyPanelRequested = null;
        }

        public delegate void ListContentsReloadedDelegate(string ConstructIDToSelect, bool RenameConstruct, ListType theListType);
        public event ListContentsReloadedDelegate ListContentsReloaded;

        public delegate void TreeContentsReloadedDelegate(bool RenameConstruct);
        public event TreeContentsReloadedDelegate TreeContentsReloaded;
        /// <summary>
        /// RenameConstruct is passed through to listeners; this class always raises it with false.
        /// </summary>
        public void RaiseTreeContentsReloaded(bool RenameConstruct)
        {
            if (TreeContentsReloaded != null)
                TreeContentsReloaded(RenameConstruct);
        }

        public delegate void AppRequestedDelegate();
        public event AppRequestedDelegate HideAppRequested;
        public event AppRequestedDelegate ShowAppRequested;
        public event AppRequestedDelegate WaitStatusRequested;
        public void RaiseHideAppRequested()
        {
            if (HideAppRequested != null)
                HideAppRequested();
        }
        public void RaiseShowAppRequested()
        {
            if (ShowAppRequested != null)
                ShowAppRequested();
        }
        public void RaiseWaitStatusRequested()
        {
            if (WaitStatusRequested != null)
                WaitStatusRequested();
        }
        #endregion
    }
}
