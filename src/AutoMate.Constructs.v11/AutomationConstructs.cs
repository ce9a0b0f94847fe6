/*
 * Defines the concrete constructs that the server messages and the designer pass around. Each is a
 * thin subclass that only adds fields and, in its constructor, stamps its kind into Type, or into
 * TriggerType for triggers. AutomationObjectInfoConstruct is the light summary used for tree
 * listings, and its second constructor condenses any full construct into that form.
 * WFDDesktopUserPrefsConstruct is the one type here with behavior: it round-trips itself through
 * an XML file using the serializer inherited from ObjectConstruct. UserConstruct and
 * LicenseKeyInfoConstruct have no constructor, so their Type keeps its default,
 * ConstructType.Unknown.
 */
using System;
using System.IO;
using AutoMate.Utilities.v11;

namespace AutoMate.Constructs.v11
{
    public class TaskConstruct : AutomationConstruct
    {
        #region Variables
        protected string m_AML = string.Empty;
        public string AML
        {
            get { return m_AML; }
            set { m_AML = value; }
        }
        #endregion

        #region Construction
        public TaskConstruct()
        {
            m_Type = ConstructType.Task;
        }
        #endregion
    }

    public class TriggerConstruct : AutomationConstruct
    {
        #region Variables
        protected TriggerType m_TriggerType;
        public TriggerType TriggerType
        {
            get { return m_TriggerType; }
            set { m_TriggerType = value; }
        }
        #endregion

        #region Construction
        public TriggerConstruct()
        {
            m_Type = ConstructType.Trigger;
        }
        #endregion
    }

    /// <summary>
    /// The base constructor runs first and sets Type to Trigger, and this one then sets TriggerType
    /// to Email, so an email trigger reports Type Trigger and TriggerType Email.
    /// </summary>
    public class EmailTriggerConstruct : TriggerConstruct
    {
        #region Variables
        protected string m_Password = string.Empty;
        public string Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }
        #endregion

        #region Construction
        public EmailTriggerConstruct()
        {
            m_TriggerType = TriggerType.Email;
        }
        #endregion
    }

    public class ProcessConstruct : AutomationConstruct
    {

        #region Construction
        public ProcessConstruct()
        {
            m_Type = ConstructType.Process;
        }
        #endregion
    }

    /// <summary>
    /// Derives from ObjectConstruct rather than AutomationConstruct, so it has no ParentID, and a
    /// summary made from it by AutomationObjectInfoConstruct keeps an empty ParentID.
    /// </summary>
    public class AgentPropertiesConstruct : ObjectConstruct
    {
        #region Variables
        protected string m_Username = string.Empty;
        public string Username
        {
            get { return m_Username; }
            set { m_Username = value; }
        }
        protected string m_Password = string.Empty;
        public string Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }
        #endregion

        #region Construction
        public AgentPropertiesConstruct()
        {
            m_Type = ConstructType.Agent;
        }
        #endregion
    }

    public class WorkflowPropertiesConstruct : ObjectConstruct
    {
        #region Variables
        protected string m_DefaultAgentID = string.Empty;
        public string DefaultAgentID
        {
            get { return m_DefaultAgentID; }
            set { m_DefaultAgentID = value; }
        }
        #endregion

        #region Construction
        public WorkflowPropertiesConstruct()
        {
            m_Type = ConstructType.WFDProperties;
        }
        #endregion
    }

    public class UserConstruct : ObjectConstruct
    {
        #region Variables
        protected string m_Username = string.Empty;
        public string Username
        {
            get { return m_Username; }
            set { m_Username = value; }
        }
        protected string m_CipherPassword = string.Empty;
        public string CipherPassword
        {
            get { return m_CipherPassword; }
            set { m_CipherPassword = value; }
        }
        protected string m_TaskFolderID = string.Empty;
        public string TaskFolderID
        {
            get { return m_TaskFolderID; }
            set { m_TaskFolderID = value; }
        }
        protected string m_WorkflowFolderID = string.Empty;
        public string WorkflowFolderID
        {
            get { return m_WorkflowFolderID; }
            set { m_WorkflowFolderID = value; }
        }
        #endregion
    }

    public class LicenseKeyInfoConstruct : ObjectConstruct
    {
    }

    /// <summary>
    /// Derives from ObjectConstruct, so it declares its own ParentID and TriggerType; its inherited
    /// Type stays Unknown, and the kind of the summarized construct is kept in AutomationObjectType
    /// instead.
    /// </summary>
    public class AutomationObjectInfoConstruct : ObjectConstruct
    {
        #region Variables
        protected string m_ParentID = string.Empty;
        public string ParentID
        {
            get { return m_ParentID; }
            set { m_ParentID = value; }
        }
        protected ConstructType m_AutomationObjectType;
        public ConstructType AutomationObjectType
        {
            get { return m_AutomationObjectType; }
            set { m_AutomationObjectType = value; }
        }
        protected TriggerType m_TriggerType;
        public TriggerType TriggerType
        {
            get { return m_TriggerType; }
            set { m_TriggerType = value; }
        }
        #endregion

        #region Construction
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild a summary; the fresh
        /// ID from the field initializer is then overwritten by the stored one.
        /// </summary>
        public AutomationObjectInfoConstruct()
        {
        }
        /// <summary>
        /// Copies ID and Name, so the summary shares the construct's ID. For example, a
        /// TaskConstruct with ParentID "F1" gives AutomationObjectType Task and ParentID "F1", and
        /// TriggerType stays Schedule; an EmailTriggerConstruct gives Trigger and TriggerType
        /// Email. A null Construct throws on the first line.
        /// </summary>
        public AutomationObjectInfoConstruct(ObjectConstruct Construct)
        {
            m_ID = Construct.ID;
            m_Name = Construct.Name;
            m_AutomationObjectType = Construct.Type;
            if (Construct is AutomationConstruct)
                m_ParentID = ((AutomationConstruct)Construct).ParentID;
            if (Construct is TriggerConstruct)
                m_TriggerType = ((TriggerConstruct)Construct).TriggerType;
        }
        #endregion
    }

    public class WFDDesktopUserPrefsConstruct : ObjectConstruct
    {
        #region Variables
        protected bool m_ShowGrid = true;
        public bool ShowGrid
        {
            get { return m_ShowGrid; }
            set { m_ShowGrid = value; }
        }
        #endregion

        #region Load and Save
        // A missing file leaves the defaults.
        public void Load(string Path, string Name)
        {
            // Load takes folder and file name separately while Save takes the full path, so saving
            // back to the loaded file means passing Path.Combine(Path, Name) to Save.
            string pathAndName = System.IO.Path.Combine(Path, Name);
            if (!File.Exists(pathAndName))
                return;

            // DeserializeFromXml returns a new object rather than filling this one, so fields are
            // copied across one by one. Type is not among them, and any field added to the class
            // must be added here or it is lost on load. Malformed XML makes the serializer throw,
            // and Load does not catch it.
            WFDDesktopUserPrefsConstruct prefs = (WFDDesktopUserPrefsConstruct)DeserializeFromXml(FileUtilities.ReadAllText(pathAndName));
            m_ID = prefs.ID;
            m_Name = prefs.Name;
            m_ShowGrid = prefs.ShowGrid;
        }
        public void Save(string PathAndName)
        {
            // XmlSerializer writes every public read/write property, so new fields are saved
            // without changes here, unlike in Load.
            FileUtilities.WriteAllText(PathAndName, SerializeToXml());
        }
        #endregion
    }
}
