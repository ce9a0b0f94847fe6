/*
 * Drives one session with the server. SetupTcpConnection builds a net.tcp address and credentials,
 * and OpenConnection opens a duplex channel whose callbacks arrive on this object, then signs in
 * synchronously. A granted sign-in raises UserAuthenticated, whose handler (hooked by Init) marks
 * the state and connection and asks asynchronously for all repository contents. Each request is
 * recorded by ID until a response naming it is validated, and responses with no request ID count
 * as reports. Because callbacks do not use the UI synchronization context, the record of sent
 * messages is locked.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Windows.Forms;
using AutoMate.Constructs.v11;
using AutoMate.Messages.WCF;

namespace AutoMate.SMC.Managers
{
    // The connection to the AutoMate server: the channel, the sign-in and the requests awaiting an answer.
    [CallbackBehavior(UseSynchronizationContext = false)]
    public abstract class OperationManagerBase
    {
        #region Variables
        /// <summary>
        /// Keyed by Connection.ID. OperationManager_UserAuthenticated looks the opened connection
        /// up here, so it must be added under its ID before OpenConnection.
        /// </summary>
        protected Dictionary<string, Connection> m_Connections = new Dictionary<string, Connection>();
        protected Connection m_CurrentConnection;
        /// <summary>
        /// Also keyed by Connection.ID. ActiveUser throws when the current connection has no entry.
        /// </summary>
        protected Dictionary<string, UserConstruct> m_ActiveUsers = new Dictionary<string, UserConstruct>();
        protected AuthenticationState m_AuthenticationState = AuthenticationState.NotAuthenticated;
        protected string m_SessionID;
        protected IManagementService m_ManagementProxy;
        protected ClientType m_ClientType = ClientType.Console;
        /// <summary>
        /// Requests awaiting an answer, keyed by request ID. A callback thread and the caller both
        /// touch it, hence the locks.
        /// </summary>
        protected Dictionary<string, RequestMessage> m_SentMessages = new Dictionary<string, RequestMessage>();

        public AuthenticationState AuthenticationState
        {
            get { return m_AuthenticationState; }
        }
        public UserConstruct ActiveUser
        {
            get { return m_ActiveUsers[m_CurrentConnection.ID]; }
        }
        #endregion

        #region Initializers
        /// <summary>
        /// Must run before OpenConnection. Without it nothing handles UserAuthenticated, and a
        /// granted sign-in leaves the state at Authenticating.
        /// </summary>
        public virtual void Init()
        {
            UserAuthenticated += new UserAuthenticatedDelegate(OperationManager_UserAuthenticated);
        }
        #endregion

        #region Connection
        public Connection SetupTcpConnection(string Host, int Port, string Username, string Password)
        {
            Connection theConnection = new Connection();
            theConnection.Address = string.Format("net.tcp://{0}:{1}/AutoMate", Host, Port);
            theConnection.Username = Username;
            theConnection.Password = Password;
            return theConnection;
        }
        // Opens the channel and signs in; a refused sign-in leaves the manager unauthenticated.
        public void OpenConnection(Connection theConnection)
        {
            m_AuthenticationState = AuthenticationState.Authenticating;
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            // 16 MiB (16,777,216 bytes). Larger messages are refused by the binding.
            binding.MaxReceivedMessageSize = 16 * 1024 * 1024;
            // The InstanceContext wraps this manager, so server callbacks on the duplex channel
            // are delivered to it.
            DuplexChannelFactory<IManagementService> factory = new DuplexChannelFactory<IManagementService>(new InstanceContext(this), binding, new EndpointAddress(theConnection.Address));
            m_ManagementProxy = factory.CreateChannel();

            LoginRequestMessage request = new LoginRequestMessage();
            request.Username = theConnection.Username;
            request.Password = theConnection.Password;
            // Recorded before sending, so the response's RequestID finds and removes it in
            // ValidateIncomingMessage.
            RecordSentMessage(request);
            LoginResponseMessage response = m_ManagementProxy.LoginRequest(request);
            ValidateIncomingMessage(response);

            if (!response.ResponseResult)
            {
                m_AuthenticationState = AuthenticationState.NotAuthenticated;
                ((ICommunicationObject)m_ManagementProxy).Abort();
                MessageBox.Show(response.ResponseErrorText, theConnection.Address, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            m_SessionID = response.SessionID;
            if (UserAuthenticated != null)
                UserAuthenticated(theConnection.ID);
        }
        #endregion

        #region Messages
        public void RecordSentMessage(RequestMessage Request)
        {
            lock (m_SentMessages)
            {
                // The indexer overwrites, so a request sent again with the same ID holds one
                // entry.
                m_SentMessages[Request.ID] = Request;
            }
        }
        // The request that the response answers is no longer awaited.
        public void ValidateIncomingMessage(ResponseMessage Response)
        {
            lock (m_SentMessages)
            {
                // A response without a request ID removes nothing. Removing an ID that is not
                // present returns false and does not throw.
                if (Response.RequestID != null)
                    m_SentMessages.Remove(Response.RequestID);
            }
        }
        // A report is a message the server sends on its own, answering no request.
        public bool IsReportingMessage(ResponseMessage Response)
        {
            // Null and empty request IDs both count as reports.
            return string.IsNullOrEmpty(Response.RequestID);
        }
        #endregion

        #region Events
        public delegate void UserAuthenticatedDelegate(string ConnectionID);
        public event UserAuthenticatedDelegate UserAuthenticated;

        protected void OperationManager_UserAuthenticated(string ConnectionID)
        {
            m_AuthenticationState = AuthenticationState.Authenticated;
            // Throws KeyNotFoundException unless the connection was added to m_Connections under
            // this ID.
            m_Connections[ConnectionID].Connected = true;
            GetAllRepositoryContentsRequestMessage request = new GetAllRepositoryContentsRequestMessage();
            RecordSentMessage(request);
            // The answer is not awaited here. The request stays in m_SentMessages until a response
            // with its ID is validated.
            m_ManagementProxy.GetAllRepositoryContentsRequestAsync(request, m_SessionID);
        }
        #endregion
    }
}
