/*
 * Defines the messages that travel through IManagementService. Requests derive from
 * RequestMessage, which gives each request a fresh braced GUID as its ID. Responses derive from
 * ResponseMessage, which carries RequestID, a success flag and error text. None of these classes
 * has DataContract attributes, so the data contract serializer takes their public read/write
 * properties as they are. The known-type list borrowed from ObjectConstruct lets a member declared
 * as a base construct hold a subclass.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using AutoMate.Constructs.v11;

namespace AutoMate.Messages.WCF
{
    /// <summary>
    /// Used by ModifyEventSubscriptionRequestMessage. With no explicit values, an unset EventType
    /// reads Diagnostics and an unset SubscriptionType reads Subscribe.
    /// </summary>
    public enum EventTypes
    {
        Diagnostics,
        WorkflowItems,
        Variables
    }
    public enum EventSubscriptionTypes
    {
        Subscribe,
        Unsubscribe,
        UnsubscribeForChild
    }

    [KnownType("GetKnownTypes")]
    public class RequestMessage
    {
        /// <summary>
        /// Returns the same array as ObjectConstruct.GetKnownTypes, so any construct that can go
        /// into an XML file can also go into a message, and a subclass added to that list is known
        /// here with no further change.
        /// </summary>
        public static Type[] GetKnownTypes()
        {
            return ObjectConstruct.GetKnownTypes();
        }
        /// <summary>
        /// Uses the same ID scheme as ObjectConstruct: each new request gets a different
        /// 38-character braced, upper-case GUID.
        /// </summary>
        protected string m_ID = Guid.NewGuid().ToString("B").ToUpper();
        public string ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
    }

    [KnownType("GetKnownTypes")]
    public class ResponseMessage
    {
        public static Type[] GetKnownTypes()
        {
            return ObjectConstruct.GetKnownTypes();
        }
        /// <summary>
        /// RequestID starts null and ResponseResult starts false, so a response whose sender sets
        /// neither reads as unsuccessful, with empty error text.
        /// </summary>
        protected string m_RequestID;
        public string RequestID
        {
            get { return m_RequestID; }
            set { m_RequestID = value; }
        }
        protected bool m_ResponseResult;
        public bool ResponseResult
        {
            get { return m_ResponseResult; }
            set { m_ResponseResult = value; }
        }
        protected string m_ResponseErrorText = string.Empty;
        public string ResponseErrorText
        {
            get { return m_ResponseErrorText; }
            set { m_ResponseErrorText = value; }
        }
    }

    /// <summary>
    /// Username and Password start null rather than empty, unlike the strings on the constructs.
    /// </summary>
    public class LoginRequestMessage : RequestMessage
    {
        protected string m_Username;
        public string Username
        {
            get { return m_Username; }
            set { m_Username = value; }
        }
        protected string m_Password;
        public string Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }
    }

    public class LoginResponseMessage : ResponseMessage
    {
        protected string m_SessionID;
        public string SessionID
        {
            get { return m_SessionID; }
            set { m_SessionID = value; }
        }
    }

    /// <summary>
    /// The GetUsers, GetAgents, GetAllRepositoryContents and GetLicenseKeyInfo requests carry only
    /// the inherited ID, and the request type alone says what is asked. The first three are
    /// answered through a callback; the license request gets its answer as the return value.
    /// </summary>
    public class GetUsersRequestMessage : RequestMessage
    {
    }

    public class GetUsersResponseMessage : ResponseMessage
    {
        protected List<UserConstruct> m_Users = new List<UserConstruct>();
        public List<UserConstruct> Users
        {
            get { return m_Users; }
            set { m_Users = value; }
        }
    }

    public class GetAgentsRequestMessage : RequestMessage
    {
    }

    /// <summary>
    /// Agents use AutomationObjectInfoConstruct, the same summary type as the repository Contents,
    /// so both lists can go into one tree list without conversion.
    /// </summary>
    public class GetAgentsResponseMessage : ResponseMessage
    {
        protected List<AutomationObjectInfoConstruct> m_Agents = new List<AutomationObjectInfoConstruct>();
        public List<AutomationObjectInfoConstruct> Agents
        {
            get { return m_Agents; }
            set { m_Agents = value; }
        }
    }

    public class GetAllRepositoryContentsRequestMessage : RequestMessage
    {
    }

    public class GetAllRepositoryContentsResponseMessage : ResponseMessage
    {
        protected List<AutomationObjectInfoConstruct> m_Contents = new List<AutomationObjectInfoConstruct>();
        public List<AutomationObjectInfoConstruct> Contents
        {
            get { return m_Contents; }
            set { m_Contents = value; }
        }
    }

    /// <summary>
    /// Every field starts null except ConstructType, which starts as Unknown.
    /// </summary>
    public class GetConstructPropertiesRequestMessage : RequestMessage
    {
        protected ConstructType m_ConstructType;
        public ConstructType ConstructType
        {
            get { return m_ConstructType; }
            set { m_ConstructType = value; }
        }
        protected string m_ConstructID;
        public string ConstructID
        {
            get { return m_ConstructID; }
            set { m_ConstructID = value; }
        }
        protected string m_WorkflowID;
        public string WorkflowID
        {
            get { return m_WorkflowID; }
            set { m_WorkflowID = value; }
        }
        protected string m_AgentID;
        public string AgentID
        {
            get { return m_AgentID; }
            set { m_AgentID = value; }
        }
    }

    /// <summary>
    /// Properties is declared as ObjectConstruct, so it can hold, for example, an
    /// AgentPropertiesConstruct or a WorkflowPropertiesConstruct, both of them on the known-type
    /// list; the reader has to check the runtime type before casting.
    /// </summary>
    public class GetConstructPropertiesResponseMessage : ResponseMessage
    {
        protected ObjectConstruct m_Properties;
        public ObjectConstruct Properties
        {
            get { return m_Properties; }
            set { m_Properties = value; }
        }
    }

    /// <summary>
    /// The only permission type is By_Item_Execute, and the answer is a plain ResponseMessage.
    /// </summary>
    public class ValidateItemOperationRequestMessage : RequestMessage
    {
        protected string m_ItemID;
        public string ItemID
        {
            get { return m_ItemID; }
            set { m_ItemID = value; }
        }
        protected ItemPermissionType m_PermissionType;
        public ItemPermissionType PermissionType
        {
            get { return m_PermissionType; }
            set { m_PermissionType = value; }
        }
    }

    /// <summary>
    /// Sends the whole summary of the construct to rename, together with NewName; the response
    /// carries an AutomationObjectInfoConstruct of the same shape.
    /// </summary>
    public class RenameConstructRequestMessage : RequestMessage
    {
        protected AutomationObjectInfoConstruct m_ConstructInfo;
        public AutomationObjectInfoConstruct ConstructInfo
        {
            get { return m_ConstructInfo; }
            set { m_ConstructInfo = value; }
        }
        protected string m_NewName;
        public string NewName
        {
            get { return m_NewName; }
            set { m_NewName = value; }
        }
    }

    public class RenameConstructResponseMessage : ResponseMessage
    {
        protected AutomationObjectInfoConstruct m_ConstructInfo;
        public AutomationObjectInfoConstruct ConstructInfo
        {
            get { return m_ConstructInfo; }
            set { m_ConstructInfo = value; }
        }
    }

    /// <summary>
    /// A copy request names its constructs only by ID strings, plus a destination folder ID that
    /// starts null. The response returns one summary per copy in ConstructInfosOfCopies.
    /// </summary>
    public class CopyConstructsRequestMessage : RequestMessage
    {
        protected string m_DestFolderID;
        public string DestFolderID
        {
            get { return m_DestFolderID; }
            set { m_DestFolderID = value; }
        }
        protected List<string> m_ConstructIDs = new List<string>();
        public List<string> ConstructIDs
        {
            get { return m_ConstructIDs; }
            set { m_ConstructIDs = value; }
        }
    }

    public class CopyConstructsResponseMessage : ResponseMessage
    {
        protected List<AutomationObjectInfoConstruct> m_ConstructInfosOfCopies = new List<AutomationObjectInfoConstruct>();
        public List<AutomationObjectInfoConstruct> ConstructInfosOfCopies
        {
            get { return m_ConstructInfosOfCopies; }
            set { m_ConstructInfosOfCopies = value; }
        }
    }

    /// <summary>
    /// Action starts as Add and is one of Add, Edit or Fetch. Trigger is declared as
    /// TriggerConstruct, so an EmailTriggerConstruct can travel here through the known-type list.
    /// The process, task and workflow messages follow the same pattern.
    /// </summary>
    public class ModifyTriggerRequestMessage : RequestMessage
    {
        protected ActionType m_Action;
        public ActionType Action
        {
            get { return m_Action; }
            set { m_Action = value; }
        }
        protected TriggerConstruct m_Trigger;
        public TriggerConstruct Trigger
        {
            get { return m_Trigger; }
            set { m_Trigger = value; }
        }
    }

    public class ModifyTriggerResponseMessage : ResponseMessage
    {
        protected TriggerConstruct m_Trigger;
        public TriggerConstruct Trigger
        {
            get { return m_Trigger; }
            set { m_Trigger = value; }
        }
    }

    public class ModifyProcessRequestMessage : RequestMessage
    {
        protected ActionType m_Action;
        public ActionType Action
        {
            get { return m_Action; }
            set { m_Action = value; }
        }
        protected ProcessConstruct m_Process;
        public ProcessConstruct Process
        {
            get { return m_Process; }
            set { m_Process = value; }
        }
    }

    public class ModifyProcessResponseMessage : ResponseMessage
    {
        protected ProcessConstruct m_Process;
        public ProcessConstruct Process
        {
            get { return m_Process; }
            set { m_Process = value; }
        }
    }

    public class ModifyTaskRequestMessage : RequestMessage
    {
        protected ActionType m_Action;
        public ActionType Action
        {
            get { return m_Action; }
            set { m_Action = value; }
        }
        protected TaskConstruct m_Task;
        public TaskConstruct Task
        {
            get { return m_Task; }
            set { m_Task = value; }
        }
    }

    public class ModifyTaskResponseMessage : ResponseMessage
    {
        protected TaskConstruct m_Task;
        public TaskConstruct Task
        {
            get { return m_Task; }
            set { m_Task = value; }
        }
    }

    /// <summary>
    /// The whole workflow, with its items, triggers, links and variables, travels in one message in
    /// either direction.
    /// </summary>
    public class ModifyWorkflowRequestMessage : RequestMessage
    {
        protected ActionType m_Action;
        public ActionType Action
        {
            get { return m_Action; }
            set { m_Action = value; }
        }
        protected WorkFlowConstruct m_Workflow;
        public WorkFlowConstruct Workflow
        {
            get { return m_Workflow; }
            set { m_Workflow = value; }
        }
    }

    public class ModifyWorkflowResponseMessage : ResponseMessage
    {
        protected WorkFlowConstruct m_Workflow;
        public WorkFlowConstruct Workflow
        {
            get { return m_Workflow; }
            set { m_Workflow = value; }
        }
    }

    public class GetLicenseKeyInfoRequestMessage : RequestMessage
    {
    }

    /// <summary>
    /// LicenseKeyInfoConstruct adds nothing to ObjectConstruct, so each entry carries only ID, Name
    /// and Type.
    /// </summary>
    public class GetLicenseKeyInfoResponseMessage : ResponseMessage
    {
        protected List<LicenseKeyInfoConstruct> m_LicenseKeyInfos = new List<LicenseKeyInfoConstruct>();
        public List<LicenseKeyInfoConstruct> LicenseKeyInfos
        {
            get { return m_LicenseKeyInfos; }
            set { m_LicenseKeyInfos = value; }
        }
    }

    public class ModifyEventSubscriptionRequestMessage : RequestMessage
    {
        protected EventTypes m_EventType;
        public EventTypes EventType
        {
            get { return m_EventType; }
            set { m_EventType = value; }
        }
        protected EventSubscriptionTypes m_SubscriptionType;
        public EventSubscriptionTypes SubscriptionType
        {
            get { return m_SubscriptionType; }
            set { m_SubscriptionType = value; }
        }
    }

    /// <summary>
    /// Carries both a workflow ID and a whole LocalWorkflow, with UseLocalWorkflow starting false.
    /// Breakpoints and StartingItemIDs start null, unlike the lists in other messages, so any code
    /// that reads them must allow for null.
    /// </summary>
    public class RunWorkflowRequestMessage : RequestMessage
    {
        protected string m_WorkFlowID;
        public string WorkFlowID
        {
            get { return m_WorkFlowID; }
            set { m_WorkFlowID = value; }
        }
        protected WorkFlowConstruct m_LocalWorkflow;
        public WorkFlowConstruct LocalWorkflow
        {
            get { return m_LocalWorkflow; }
            set { m_LocalWorkflow = value; }
        }
        protected bool m_UseLocalWorkflow;
        public bool UseLocalWorkflow
        {
            get { return m_UseLocalWorkflow; }
            set { m_UseLocalWorkflow = value; }
        }
        protected Dictionary<string, List<WorkflowBreakpoint>> m_Breakpoints;
        public Dictionary<string, List<WorkflowBreakpoint>> Breakpoints
        {
            get { return m_Breakpoints; }
            set { m_Breakpoints = value; }
        }
        protected List<string> m_StartingItemIDs;
        public List<string> StartingItemIDs
        {
            get { return m_StartingItemIDs; }
            set { m_StartingItemIDs = value; }
        }
    }

    /// <summary>
    /// Pause and resume each name one running instance by InstanceID, while stop takes a list of
    /// instance IDs.
    /// </summary>
    public class PauseWorkflowRequestMessage : RequestMessage
    {
        protected string m_InstanceID;
        public string InstanceID
        {
            get { return m_InstanceID; }
            set { m_InstanceID = value; }
        }
    }

    public class ResumeWorkflowRequestMessage : RequestMessage
    {
        protected string m_InstanceID;
        public string InstanceID
        {
            get { return m_InstanceID; }
            set { m_InstanceID = value; }
        }
    }

    public class StopWorkflowsRequestMessage : RequestMessage
    {
        protected List<string> m_WorkflowInstanceIDs = new List<string>();
        public List<string> WorkflowInstanceIDs
        {
            get { return m_WorkflowInstanceIDs; }
            set { m_WorkflowInstanceIDs = value; }
        }
    }

    /// <summary>
    /// Items to pause are named by instance IDs of workflows and of workflow items, and both lists
    /// start empty.
    /// </summary>
    public class PauseWorkflowItemsRequestMessage : RequestMessage
    {
        protected List<string> m_WorkflowInstanceIDs = new List<string>();
        public List<string> WorkflowInstanceIDs
        {
            get { return m_WorkflowInstanceIDs; }
            set { m_WorkflowInstanceIDs = value; }
        }
        protected List<string> m_WorkflowItemInstanceIDs = new List<string>();
        public List<string> WorkflowItemInstanceIDs
        {
            get { return m_WorkflowItemInstanceIDs; }
            set { m_WorkflowItemInstanceIDs = value; }
        }
    }

    /// <summary>
    /// Adds no fields: resume sends the same two lists as pause, and only the message type tells
    /// the server which one is asked.
    /// </summary>
    public class ResumeWorkflowItemsRequestMessage : PauseWorkflowItemsRequestMessage
    {
    }

    public class StepWorkflowItemRequestMessage : RequestMessage
    {
        protected string m_WorkflowInstanceID;
        public string WorkflowInstanceID
        {
            get { return m_WorkflowInstanceID; }
            set { m_WorkflowInstanceID = value; }
        }
        protected string m_WorkflowItemID;
        public string WorkflowItemID
        {
            get { return m_WorkflowItemID; }
            set { m_WorkflowItemID = value; }
        }
    }

    /// <summary>
    /// Inherits WorkflowInstanceID and WorkflowItemID from the step request and adds
    /// BreakpointType, whose only member is SetAtDesignTime.
    /// </summary>
    public class AddWorkflowBreakpointRequestMessage : StepWorkflowItemRequestMessage
    {
        protected BreakpointType m_BreakpointType;
        public BreakpointType BreakpointType
        {
            get { return m_BreakpointType; }
            set { m_BreakpointType = value; }
        }
    }

    /// <summary>
    /// Has the same fields as the step request, with no BreakpointType.
    /// </summary>
    public class RemoveWorkflowBreakpointRequestMessage : StepWorkflowItemRequestMessage
    {
    }

    /// <summary>
    /// Reaches the client through the callback as a ResponseMessage subclass, so it also carries
    /// RequestID, ResponseResult and error text. The variables arrive as one string, not as
    /// VariableConstruct objects.
    /// </summary>
    public class WorkflowVariablesChangedMessage : ResponseMessage
    {
        protected string m_WorkflowInstanceID;
        public string WorkflowInstanceID
        {
            get { return m_WorkflowInstanceID; }
            set { m_WorkflowInstanceID = value; }
        }
        protected string m_Variables;
        public string Variables
        {
            get { return m_Variables; }
            set { m_Variables = value; }
        }
    }

    /// <summary>
    /// Carries only the instance ID on top of the ResponseMessage fields.
    /// </summary>
    public class ResumeFailedWorkflowResponseMessage : ResponseMessage
    {
        protected string m_WorkflowInstanceID;
        public string WorkflowInstanceID
        {
            get { return m_WorkflowInstanceID; }
            set { m_WorkflowInstanceID = value; }
        }
    }
}
