/*
 * Holds the plain data the managers keep about a server connection: its address, credentials,
 * connected flag and a fresh ID. It also holds the enums for sign-in state and client kinds, and a
 * helper that writes exceptions to standard error.
 */
using System;

namespace AutoMate.SMC.Managers
{
    /// <summary>
    /// OperationManagerBase moves from NotAuthenticated to Authenticating when opening, then to
    /// Authenticated on a granted sign-in, or back to NotAuthenticated when refused.
    /// </summary>
    public enum AuthenticationState
    {
        NotAuthenticated,
        Authenticating,
        Authenticated
    }
    public enum ClientType
    {
        Console,
        WorkflowDesigner
    }
    public enum UIInterfaceType
    {
        Console,
        WorkflowDesigner
    }
    public enum ListType
    {
        Agents
    }

    public class Connection
    {
        #region Variables
        /// <summary>
        /// Braced, uppercase GUID text, 38 characters, new for each instance. OperationManagerBase
        /// keys its connection and user dictionaries by it.
        /// </summary>
        protected string m_ID = Guid.NewGuid().ToString("B").ToUpper();
        public string ID
        {
            get { return m_ID; }
        }
        protected string m_Address;
        public string Address
        {
            get { return m_Address; }
            set { m_Address = value; }
        }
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
        protected bool m_Connected;
        public bool Connected
        {
            get { return m_Connected; }
            set { m_Connected = value; }
        }
        #endregion
    }

    public static class ExceptionManager
    {
        public static void HandleException(string Source, Exception exc)
        {
            // Writes the source and the exception's full text, including its stack trace, as one
            // line on standard error.
            Console.Error.WriteLine("{0}: {1}", Source, exc);
        }
    }
}
