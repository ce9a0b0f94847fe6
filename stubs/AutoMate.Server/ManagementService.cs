// STAND-IN for the AutoMate server, an outside program that is not rebuilt here. It keeps the constructs,
// their properties and the repository tree in memory, signs in the one user it was started with, answers
// each request from what it holds, and acknowledges runs by keeping their state. Licence requests are
// always refused.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using AutoMate.Constructs.v11;
using AutoMate.Messages.WCF;
using AutoMate.VariableEngine;

namespace AutoMate.Server
{
    public class WorkflowInstance
    {
        public string WorkflowID;
        public string State = "Running";
        public List<string> StartingItemIDs = new List<string>();
        public List<string> Breakpoints = new List<string>();
        public List<string> PausedItemIDs = new List<string>();
        public List<string> SteppedItemIDs = new List<string>();
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class ManagementService : IManagementService
    {
        public const string LocalAgentID = "{CC3AD52F-C1DC-4d24-B6BE-32467159C86C}";

        private string m_Username;
        private string m_Password;
        private Dictionary<string, IManagementServiceCallback> m_Sessions = new Dictionary<string, IManagementServiceCallback>();
        public List<AutomationObjectInfoConstruct> Folders = new List<AutomationObjectInfoConstruct>();
        public List<AutomationObjectInfoConstruct> Agents = new List<AutomationObjectInfoConstruct>();
        public Dictionary<string, AutomationConstruct> Constructs = new Dictionary<string, AutomationConstruct>();
        public Dictionary<string, ObjectConstruct> Properties = new Dictionary<string, ObjectConstruct>();
        public Dictionary<string, List<EventTypes>> Subscriptions = new Dictionary<string, List<EventTypes>>();
        public Dictionary<string, WorkflowInstance> Instances = new Dictionary<string, WorkflowInstance>();

        public static ServiceHost Start(int Port, string Username, string Password)
        {
            ManagementService service = new ManagementService(Username, Password);
            ServiceHost host = new ServiceHost(service);
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            binding.MaxReceivedMessageSize = 16 * 1024 * 1024;
            host.AddServiceEndpoint(typeof(IManagementService), binding, string.Format("net.tcp://127.0.0.1:{0}/AutoMate", Port));
            host.Open();
            return host;
        }

        public ManagementService(string Username, string Password)
        {
            m_Username = Username;
            m_Password = Password;
            AddInfo(Folders, "{E893A7FD-2758-4315-9181-93F8728332E5}", "Tasks", ConstructType.Folder);
            AddInfo(Folders, "{589D12C2-1282-4466-B7E3-FE547509AF31}", "Workflows", ConstructType.Folder);
            AddInfo(Folders, "{5B00CA35-3EFB-41ea-95C0-D8B50B9BFA9F}", "Triggers", ConstructType.Folder);
            AddInfo(Agents, LocalAgentID, "Local", ConstructType.Agent);
            AgentPropertiesConstruct local = new AgentPropertiesConstruct();
            local.ID = LocalAgentID;
            Properties.Add(LocalAgentID, local);
        }
        private static void AddInfo(List<AutomationObjectInfoConstruct> List, string ID, string Name, ConstructType Type)
        {
            AutomationObjectInfoConstruct info = new AutomationObjectInfoConstruct();
            info.ID = ID;
            info.Name = Name;
            info.AutomationObjectType = Type;
            List.Add(info);
        }

        #region Helpers
        private IManagementServiceCallback Session(string SessionID)
        {
            return SessionID != null && m_Sessions.ContainsKey(SessionID) ? m_Sessions[SessionID] : null;
        }
        private T Answer<T>(RequestMessage Request, T Response, bool Result, string ErrorText) where T : ResponseMessage
        {
            Response.RequestID = Request.ID;
            Response.ResponseResult = Result;
            Response.ResponseErrorText = Result ? string.Empty : ErrorText;
            return Response;
        }
        private bool Holds(string ID)
        {
            if (ID == null)
                return false;
            foreach (AutomationObjectInfoConstruct info in Folders)
                if (info.ID == ID)
                    return true;
            foreach (AutomationObjectInfoConstruct info in Agents)
                if (info.ID == ID)
                    return true;
            return Constructs.ContainsKey(ID);
        }
        // Add stores a construct, Edit replaces a held one, Fetch returns a held one; null where it holds none.
        private AutomationConstruct Modify(ActionType Action, AutomationConstruct Construct)
        {
            if (Construct == null || (Action != ActionType.Add && !Constructs.ContainsKey(Construct.ID)))
                return null;
            if (Action == ActionType.Fetch)
                return Constructs[Construct.ID];

            Construct.ConstructAction = ActionType.Edit;
            Constructs[Construct.ID] = Construct;
            if (Construct is WorkFlowConstruct && !Properties.ContainsKey(Construct.ID))
                Properties.Add(Construct.ID, new WorkflowPropertiesConstruct());
            return Construct;
        }
        private const string NotHeld = "The server holds no such item.";
        private WorkflowInstance Instance(string InstanceID)
        {
            return InstanceID != null && Instances.ContainsKey(InstanceID) ? Instances[InstanceID] : null;
        }
        #endregion

        #region Requests
        public LoginResponseMessage LoginRequest(LoginRequestMessage Request)
        {
            LoginResponseMessage response = new LoginResponseMessage();
            if (Request.Username != m_Username || Request.Password != m_Password)
                return Answer(Request, response, false, "The username or password is incorrect.");

            response.SessionID = Guid.NewGuid().ToString("B").ToUpper();
            m_Sessions.Add(response.SessionID, OperationContext.Current.GetCallbackChannel<IManagementServiceCallback>());
            return Answer(Request, response, true, null);
        }
        public GetConstructPropertiesResponseMessage GetConstructPropertiesRequest(GetConstructPropertiesRequestMessage Request, string SessionID)
        {
            GetConstructPropertiesResponseMessage response = new GetConstructPropertiesResponseMessage();
            string owner = !string.IsNullOrEmpty(Request.AgentID) ? Request.AgentID : !string.IsNullOrEmpty(Request.WorkflowID) ? Request.WorkflowID : Request.ConstructID;
            if (Properties.ContainsKey(owner))
                response.Properties = Properties[owner];
            else if (Request.ConstructType == ConstructType.WFDProperties)
                response.Properties = new WorkflowPropertiesConstruct();
            return Answer(Request, response, Session(SessionID) != null && response.Properties != null, NotHeld);
        }
        public ResponseMessage ValidateItemOperationRequest(ValidateItemOperationRequestMessage Request, string SessionID)
        {
            return Answer(Request, new ResponseMessage(), Session(SessionID) != null && Holds(Request.ItemID), "The operation is not permitted on this item.");
        }
        public ModifyTriggerResponseMessage ModifyTriggerRequest(ModifyTriggerRequestMessage Request, string SessionID)
        {
            ModifyTriggerResponseMessage response = new ModifyTriggerResponseMessage();
            response.Trigger = (TriggerConstruct)Modify(Request.Action, Request.Trigger);
            return Answer(Request, response, response.Trigger != null, NotHeld);
        }
        public ModifyProcessResponseMessage ModifyProcessRequest(ModifyProcessRequestMessage Request, string SessionID)
        {
            ModifyProcessResponseMessage response = new ModifyProcessResponseMessage();
            response.Process = (ProcessConstruct)Modify(Request.Action, Request.Process);
            return Answer(Request, response, response.Process != null, NotHeld);
        }
        public ModifyTaskResponseMessage ModifyTaskRequest(ModifyTaskRequestMessage Request, string SessionID)
        {
            ModifyTaskResponseMessage response = new ModifyTaskResponseMessage();
            response.Task = (TaskConstruct)Modify(Request.Action, Request.Task);
            return Answer(Request, response, response.Task != null, NotHeld);
        }
        public ModifyWorkflowResponseMessage ModifyWorkflowRequest(ModifyWorkflowRequestMessage Request, string SessionID)
        {
            ModifyWorkflowResponseMessage response = new ModifyWorkflowResponseMessage();
            response.Workflow = (WorkFlowConstruct)Modify(Request.Action, Request.Workflow);
            return Answer(Request, response, response.Workflow != null, NotHeld);
        }
        public GetLicenseKeyInfoResponseMessage GetLicenseKeyInfoRequest(GetLicenseKeyInfoRequestMessage Request, string SessionID)
        {
            return Answer(Request, new GetLicenseKeyInfoResponseMessage(), false, "This server stand-in grants no licences.");
        }
        public ResponseMessage AddWorkflowBreakpointRequest(AddWorkflowBreakpointRequestMessage Request, string SessionID)
        {
            WorkflowInstance instance = Instance(Request.WorkflowInstanceID);
            if (instance != null)
                instance.Breakpoints.Add(Request.WorkflowItemID);
            return Answer(Request, new ResponseMessage(), instance != null, NotHeld);
        }
        public ResponseMessage RemoveWorkflowBreakpointRequest(RemoveWorkflowBreakpointRequestMessage Request, string SessionID)
        {
            WorkflowInstance instance = Instance(Request.WorkflowInstanceID);
            return Answer(Request, new ResponseMessage(), instance != null && instance.Breakpoints.Remove(Request.WorkflowItemID), NotHeld);
        }
        public ResponseMessage PauseWorkflowItemsRequest(PauseWorkflowItemsRequestMessage Request, string SessionID)
        {
            bool result = true;
            foreach (string instanceID in Request.WorkflowInstanceIDs)
            {
                WorkflowInstance instance = Instance(instanceID);
                result = result && instance != null;
                if (instance == null)
                    continue;
                foreach (string itemID in Request.WorkflowItemInstanceIDs)
                {
                    instance.PausedItemIDs.Remove(itemID);
                    if (!(Request is ResumeWorkflowItemsRequestMessage))
                        instance.PausedItemIDs.Add(itemID);
                }
            }
            return Answer(Request, new ResponseMessage(), result, NotHeld);
        }
        public ResponseMessage ResumeWorkflowItemsRequest(ResumeWorkflowItemsRequestMessage Request, string SessionID)
        {
            return PauseWorkflowItemsRequest(Request, SessionID);
        }
        #endregion

        #region One-way Requests
        public void GetUsersRequestAsync(GetUsersRequestMessage Request, string SessionID)
        {
            GetUsersResponseMessage response = new GetUsersResponseMessage();
            UserConstruct user = new UserConstruct();
            user.Name = m_Username;
            user.Username = m_Username;
            response.Users.Add(user);
            Session(SessionID).GetUsersResponseAsync(Answer(Request, response, true, null));
        }
        public void GetAgentsRequestAsync(GetAgentsRequestMessage Request, string SessionID)
        {
            GetAgentsResponseMessage response = new GetAgentsResponseMessage();
            response.Agents.AddRange(Agents);
            Session(SessionID).GetAgentsResponseAsync(Answer(Request, response, true, null));
        }
        public void GetAllRepositoryContentsRequestAsync(GetAllRepositoryContentsRequestMessage Request, string SessionID)
        {
            GetAllRepositoryContentsResponseMessage response = new GetAllRepositoryContentsResponseMessage();
            response.Contents.AddRange(Folders);
            foreach (AutomationConstruct construct in Constructs.Values)
                response.Contents.Add(new AutomationObjectInfoConstruct(construct));
            Session(SessionID).GetAllRepositoryContentsResponseAsync(Answer(Request, response, true, null));
        }
        public void RenameConstructRequestAsync(RenameConstructRequestMessage Request, string SessionID)
        {
            RenameConstructResponseMessage response = new RenameConstructResponseMessage();
            response.ConstructInfo = Request.ConstructInfo;
            string error = NotHeld;
            if (Constructs.ContainsKey(Request.ConstructInfo.ID))
            {
                AutomationConstruct construct = Constructs[Request.ConstructInfo.ID];
                error = null;
                foreach (AutomationConstruct other in Constructs.Values)
                    if (other != construct && other.Type == construct.Type && other.ParentID == construct.ParentID && other.Name == Request.NewName)
                        error = string.Format("An item named '{0}' already exists in this folder.", Request.NewName);
                if (error == null)
                    construct.Name = Request.NewName;
                response.ConstructInfo = new AutomationObjectInfoConstruct(construct);
            }
            Session(SessionID).RenameConstructResponseAsync(Answer(Request, response, error == null, error));
        }
        public void CopyConstructsRequestAsync(CopyConstructsRequestMessage Request, string SessionID)
        {
            CopyConstructsResponseMessage response = new CopyConstructsResponseMessage();
            bool result = Holds(Request.DestFolderID);
            foreach (string id in Request.ConstructIDs)
                result = result && Constructs.ContainsKey(id);
            if (result)
            {
                foreach (string id in Request.ConstructIDs)
                {
                    AutomationConstruct copy = (AutomationConstruct)Constructs[id].DeserializeFromXml(Constructs[id].SerializeToXml());
                    copy.ID = Guid.NewGuid().ToString("B").ToUpper();
                    copy.ParentID = Request.DestFolderID;
                    Constructs.Add(copy.ID, copy);
                    response.ConstructInfosOfCopies.Add(new AutomationObjectInfoConstruct(copy));
                }
            }
            Session(SessionID).CopyConstructsResponseAsync(Answer(Request, response, result, "The folder or an item to copy is not held by the server."));
        }
        public void ModifyTriggerRequestAsync(ModifyTriggerRequestMessage Request, string SessionID)
        {
            Session(SessionID).ModifyTriggerResponseAsync(ModifyTriggerRequest(Request, SessionID));
        }
        public void ModifyProcessRequestAsync(ModifyProcessRequestMessage Request, string SessionID)
        {
            Session(SessionID).ModifyProcessResponseAsync(ModifyProcessRequest(Request, SessionID));
        }
        public void ModifyTaskRequestAsync(ModifyTaskRequestMessage Request, string SessionID)
        {
            Session(SessionID).ModifyTaskResponseAsync(ModifyTaskRequest(Request, SessionID));
        }
        public void ModifyWorkflowRequestAsync(ModifyWorkflowRequestMessage Request, string SessionID)
        {
            Session(SessionID).ModifyWorkflowResponseAsync(ModifyWorkflowRequest(Request, SessionID));
        }
        public void ModifyEventSubscriptionRequestAsync(ModifyEventSubscriptionRequestMessage Request, string SessionID)
        {
            if (!Subscriptions.ContainsKey(SessionID))
                Subscriptions.Add(SessionID, new List<EventTypes>());
            Subscriptions[SessionID].Remove(Request.EventType);
            if (Request.SubscriptionType == EventSubscriptionTypes.Subscribe)
                Subscriptions[SessionID].Add(Request.EventType);
        }
        // A design-time run is named by its workflow's ID; its variables go back to the session that ran it.
        public void RunWorkflowRequestAsync(RunWorkflowRequestMessage Request, string SessionID)
        {
            WorkFlowConstruct workflow = Request.UseLocalWorkflow ? Request.LocalWorkflow : Constructs.ContainsKey(Request.WorkFlowID) ? (WorkFlowConstruct)Constructs[Request.WorkFlowID] : null;
            if (workflow == null)
                return;

            WorkflowInstance instance = new WorkflowInstance();
            instance.WorkflowID = workflow.ID;
            if (Request.StartingItemIDs != null)
                instance.StartingItemIDs.AddRange(Request.StartingItemIDs);
            if (Request.Breakpoints != null && Request.Breakpoints.ContainsKey(workflow.ID))
                foreach (WorkflowBreakpoint breakpoint in Request.Breakpoints[workflow.ID])
                    instance.Breakpoints.Add(breakpoint.WorkflowItemID);
            Instances[workflow.ID] = instance;

            VariableEngine.VariableEngine engine = new VariableEngine.VariableEngine(false, 1033);
            engine.Initialize();
            engine.SetVariable("WorkflowInstanceID", workflow.ID, AutoMateVariableScopeType.Workflow, true);
            foreach (VariableConstruct variable in workflow.Variables)
            {
                object value = variable.DataType == GlobalDataType.Array ? (object)variable.InitalValue.Split(',') : variable.InitalValue;
                engine.SetVariable(variable.Name, value, AutoMateVariableScopeType.Workflow, false);
            }
            WorkflowVariablesChangedMessage message = new WorkflowVariablesChangedMessage();
            message.WorkflowInstanceID = workflow.ID;
            message.Variables = engine.SaveSharedVariablesToString();
            engine.Shutdown();
            Session(SessionID).WorkflowVariablesChangedResponseAsync(Answer(Request, message, true, null));
        }
        public void PauseWorkflowRequestAsync(PauseWorkflowRequestMessage Request, string SessionID)
        {
            if (Instance(Request.InstanceID) != null)
                Instance(Request.InstanceID).State = "Paused";
        }
        public void ResumeWorkflowRequestAsync(ResumeWorkflowRequestMessage Request, string SessionID)
        {
            if (Instance(Request.InstanceID) != null)
                Instance(Request.InstanceID).State = "Running";
        }
        public void StopWorkflowsRequestAsync(StopWorkflowsRequestMessage Request, string SessionID)
        {
            foreach (string instanceID in Request.WorkflowInstanceIDs)
                if (Instance(instanceID) != null)
                    Instance(instanceID).State = "Stopped";
        }
        public void StepWorkflowItemRequestAsync(StepWorkflowItemRequestMessage Request, string SessionID)
        {
            if (Instance(Request.WorkflowInstanceID) != null)
                Instance(Request.WorkflowInstanceID).SteppedItemIDs.Add(Request.WorkflowItemID);
        }
        #endregion
    }
}
