/*
 * Base classes for every construct. ObjectConstruct gives each instance a fresh ID, a Name and a
 * Type, plus XML serialization through one XmlSerializer cached per runtime type.
 * AutomationConstruct adds a parent ID and a pending action. The WCF messages reuse the known-type
 * list defined here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace AutoMate.Constructs.v11
{
    [KnownType("GetKnownTypes")]
    public class ObjectConstruct
    {
        #region Variables
        /// <summary>
        /// Each new instance gets its own GUID in braced, upper-case form: 38 characters, made of
        /// 32 hex digits, four hyphens and two braces. On deserialization the setter replaces it
        /// with the stored ID.
        /// </summary>
        protected string m_ID = Guid.NewGuid().ToString("B").ToUpper();
        public string ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
        protected string m_Name = string.Empty;
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        protected ConstructType m_Type;
        public ConstructType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }
        #endregion

        #region Serialization
        private static Dictionary<Type, XmlSerializer> s_Serializers = new Dictionary<Type, XmlSerializer>();

        // Every construct that a member typed as its base may hold, for the XML files and for WCF alike.
        public static Type[] GetKnownTypes()
        {
            return new Type[] { typeof(AutomationConstruct), typeof(WorkFlowConstruct), typeof(WorkFlowItemConstruct), typeof(WorkFlowTriggerConstruct),
                typeof(WorkFlowConditionConstruct), typeof(WorkFlowWaitConstruct), typeof(WorkFlowJoinerConstruct), typeof(WorkFlowCommentConstruct),
                typeof(WorkFlowLinkConstruct), typeof(VariableConstruct), typeof(TaskConstruct), typeof(TriggerConstruct), typeof(EmailTriggerConstruct),
                typeof(ProcessConstruct), typeof(AgentPropertiesConstruct), typeof(WorkflowPropertiesConstruct), typeof(AutomationObjectInfoConstruct),
                typeof(UserConstruct), typeof(WFDDesktopUserPrefsConstruct), typeof(LicenseKeyInfoConstruct) };
        }
        /// <summary>
        /// Building an XmlSerializer is costly, so one is built the first time a runtime type
        /// serializes and is reused after that. The lock keeps two threads from adding the same
        /// key, which Dictionary.Add would reject with an exception.
        /// </summary>
        private XmlSerializer GetSerializer()
        {
            lock (s_Serializers)
            {
                if (!s_Serializers.ContainsKey(this.GetType()))
                    s_Serializers.Add(this.GetType(), new XmlSerializer(this.GetType(), GetKnownTypes()));
                return s_Serializers[this.GetType()];
            }
        }
        public string SerializeToXml()
        {
            using (StringWriter writer = new StringWriter())
            {
                GetSerializer().Serialize(writer, this);
                return writer.ToString();
            }
        }
        /// <summary>
        /// Returns a new object of this instance's runtime type and leaves this instance unchanged;
        /// the caller has to cast the result.
        /// </summary>
        public object DeserializeFromXml(string Xml)
        {
            using (StringReader reader = new StringReader(Xml))
            {
                return GetSerializer().Deserialize(reader);
            }
        }
        #endregion
    }

    public class AutomationConstruct : ObjectConstruct
    {
        #region Variables
        protected string m_ParentID = string.Empty;
        public string ParentID
        {
            get { return m_ParentID; }
            set { m_ParentID = value; }
        }
        protected ActionType m_ConstructAction = ActionType.Add;
        public ActionType ConstructAction
        {
            get { return m_ConstructAction; }
            set { m_ConstructAction = value; }
        }
        #endregion
    }
}
