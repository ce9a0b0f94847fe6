/*
 * Declares the duplex WCF contract between the designer and the server: the client calls
 * IManagementService, and the server calls back on IManagementServiceCallback over the same
 * channel. SessionMode.Required means the binding must support sessions, which a duplex contract
 * needs in any case. Each operation passes one message type, declared alongside.
 */
using System.ServiceModel;
using AutoMate.Constructs.v11;

namespace AutoMate.Messages.WCF
{
    // The AutoMate server's management contract. A "...Request" is answered at once; a "...RequestAsync"
    // is one-way, and the server answers it, where it answers at all, through the callback contract.
    [ServiceContract(CallbackContract = typeof(IManagementServiceCallback), SessionMode = SessionMode.Required)]
    public interface IManagementService
    {
        #region Requests
        /// <summary>
        /// Login is the only operation without a SessionID parameter; every other operation takes
        /// one, and LoginResponseMessage is where a SessionID comes back.
        /// </summary>
        [OperationContract]
        LoginResponseMessage LoginRequest(LoginRequestMessage Request);
        /// <summary>
        /// The response declares its properties as ObjectConstruct, so the answer may be any
        /// construct subclass on the known-type list.
        /// </summary>
        [OperationContract]
        GetConstructPropertiesResponseMessage GetConstructPropertiesRequest(GetConstructPropertiesRequestMessage Request, string SessionID);
        /// <summary>
        /// Answered by a bare ResponseMessage, so ResponseResult and ResponseErrorText are the
        /// whole answer.
        /// </summary>
        [OperationContract]
        ResponseMessage ValidateItemOperationRequest(ValidateItemOperationRequestMessage Request, string SessionID);
        [OperationContract]
        ModifyTriggerResponseMessage ModifyTriggerRequest(ModifyTriggerRequestMessage Request, string SessionID);
        [OperationContract]
        ModifyProcessResponseMessage ModifyProcessRequest(ModifyProcessRequestMessage Request, string SessionID);
        [OperationContract]
        ModifyTaskResponseMessage ModifyTaskRequest(ModifyTaskRequestMessage Request, string SessionID);
        [OperationContract]
        ModifyWorkflowResponseMessage ModifyWorkflowRequest(ModifyWorkflowRequestMessage Request, string SessionID);
        [OperationContract]
        GetLicenseKeyInfoResponseMessage GetLicenseKeyInfoRequest(GetLicenseKeyInfoRequestMessage Request, string SessionID);
        /// <summary>
        /// The breakpoint calls and the calls that pause and resume items also answer with a bare
        /// ResponseMessage.
        /// </summary>
        [OperationContract]
        ResponseMessage AddWorkflowBreakpointRequest(AddWorkflowBreakpointRequestMessage Request, string SessionID);
        [OperationContract]
        ResponseMessage RemoveWorkflowBreakpointRequest(RemoveWorkflowBreakpointRequestMessage Request, string SessionID);
        [OperationContract]
        ResponseMessage PauseWorkflowItemsRequest(PauseWorkflowItemsRequestMessage Request, string SessionID);
        [OperationContract]
        ResponseMessage ResumeWorkflowItemsRequest(ResumeWorkflowItemsRequestMessage Request, string SessionID);
        #endregion

        #region One-way Requests
        /// <summary>
        /// WCF requires one-way operations to return void. GetUsers, GetAgents and
        /// GetAllRepositoryContents each have a callback of matching name that delivers the list.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void GetUsersRequestAsync(GetUsersRequestMessage Request, string SessionID);
        [OperationContract(IsOneWay = true)]
        void GetAgentsRequestAsync(GetAgentsRequestMessage Request, string SessionID);
        [OperationContract(IsOneWay = true)]
        void GetAllRepositoryContentsRequestAsync(GetAllRepositoryContentsRequestMessage Request, string SessionID);
        [OperationContract(IsOneWay = true)]
        void RenameConstructRequestAsync(RenameConstructRequestMessage Request, string SessionID);
        [OperationContract(IsOneWay = true)]
        void CopyConstructsRequestAsync(CopyConstructsRequestMessage Request, string SessionID);
        /// <summary>
        /// Sends the same message as ModifyTriggerRequest but returns at once, and the result
        /// arrives through ModifyTriggerResponseAsync. Process, task and workflow follow the same
        /// pairing.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ModifyTriggerRequestAsync(ModifyTriggerRequestMessage Request, string SessionID);
        [OperationContract(IsOneWay = true)]
        void ModifyProcessRequestAsync(ModifyProcessRequestMessage Request, string SessionID);
        [OperationContract(IsOneWay = true)]
        void ModifyTaskRequestAsync(ModifyTaskRequestMessage Request, string SessionID);
        [OperationContract(IsOneWay = true)]
        void ModifyWorkflowRequestAsync(ModifyWorkflowRequestMessage Request, string SessionID);
        /// <summary>
        /// This operation, like the run, pause, resume, stop and step requests below it, has no
        /// callback of matching name in IManagementServiceCallback.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ModifyEventSubscriptionRequestAsync(ModifyEventSubscriptionRequestMessage Request, string SessionID);
        [OperationContract(IsOneWay = true)]
        void RunWorkflowRequestAsync(RunWorkflowRequestMessage Request, string SessionID);
        [OperationContract(IsOneWay = true)]
        void PauseWorkflowRequestAsync(PauseWorkflowRequestMessage Request, string SessionID);
        [OperationContract(IsOneWay = true)]
        void ResumeWorkflowRequestAsync(ResumeWorkflowRequestMessage Request, string SessionID);
        [OperationContract(IsOneWay = true)]
        void StopWorkflowsRequestAsync(StopWorkflowsRequestMessage Request, string SessionID);
        [OperationContract(IsOneWay = true)]
        void StepWorkflowItemRequestAsync(StepWorkflowItemRequestMessage Request, string SessionID);
        #endregion
    }

    /// <summary>
    /// The server's side of the duplex channel, and every method in it is one-way.
    /// WorkflowVariablesChangedResponseAsync and ResumeFailedWorkflowResponseAsync have no request
    /// of matching name in IManagementService.
    /// </summary>
    public interface IManagementServiceCallback
    {
        [OperationContract(IsOneWay = true)]
        void GetUsersResponseAsync(GetUsersResponseMessage Response);
        [OperationContract(IsOneWay = true)]
        void GetAgentsResponseAsync(GetAgentsResponseMessage Response);
        [OperationContract(IsOneWay = true)]
        void GetAllRepositoryContentsResponseAsync(GetAllRepositoryContentsResponseMessage Response);
        [OperationContract(IsOneWay = true)]
        void RenameConstructResponseAsync(RenameConstructResponseMessage Response);
        [OperationContract(IsOneWay = true)]
        void CopyConstructsResponseAsync(CopyConstructsResponseMessage Response);
        [OperationContract(IsOneWay = true)]
        void ModifyTriggerResponseAsync(ModifyTriggerResponseMessage Response);
        [OperationContract(IsOneWay = true)]
        void ModifyProcessResponseAsync(ModifyProcessResponseMessage Response);
        [OperationContract(IsOneWay = true)]
        void ModifyTaskResponseAsync(ModifyTaskResponseMessage Response);
        [OperationContract(IsOneWay = true)]
        void ModifyWorkflowResponseAsync(ModifyWorkflowResponseMessage Response);
        [OperationContract(IsOneWay = true)]
        void WorkflowVariablesChangedResponseAsync(WorkflowVariablesChangedMessage Response);
        [OperationContract(IsOneWay = true)]
        void ResumeFailedWorkflowResponseAsync(ResumeFailedWorkflowResponseMessage Response);
    }
}
