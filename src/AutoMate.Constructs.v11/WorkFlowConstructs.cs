/*
 * Models a workflow as the designer holds it: a WorkFlowConstruct owns lists of placed items,
 * triggers, links and variables, and each item or link names its workflow through WorkflowID.
 * Items tell their kind by ConstructType, which each subclass's constructor sets, while their
 * inherited Type stays Unknown. Links join two items by storing the items' IDs, along with points
 * used for drawing. WorkflowBreakpoint sits outside the construct hierarchy and has no ID of its
 * own.
 */
using System.Collections.Generic;
using System.Drawing;

namespace AutoMate.Constructs.v11
{
    /// <summary>
    /// Each list starts empty, so a new workflow can be filled with Add at once; Triggers is typed
    /// as WorkFlowItemConstruct, so any item subclass fits in it.
    /// </summary>
    public class WorkFlowConstruct : AutomationConstruct
    {
        #region Variables
        protected List<WorkFlowItemConstruct> m_Items = new List<WorkFlowItemConstruct>();
        public List<WorkFlowItemConstruct> Items
        {
            get { return m_Items; }
            set { m_Items = value; }
        }
        protected List<WorkFlowItemConstruct> m_Triggers = new List<WorkFlowItemConstruct>();
        public List<WorkFlowItemConstruct> Triggers
        {
            get { return m_Triggers; }
            set { m_Triggers = value; }
        }
        protected List<WorkFlowLinkConstruct> m_Links = new List<WorkFlowLinkConstruct>();
        public List<WorkFlowLinkConstruct> Links
        {
            get { return m_Links; }
            set { m_Links = value; }
        }
        protected List<VariableConstruct> m_Variables = new List<VariableConstruct>();
        public List<VariableConstruct> Variables
        {
            get { return m_Variables; }
            set { m_Variables = value; }
        }
        #endregion

        #region Construction
        public WorkFlowConstruct()
        {
            m_Type = ConstructType.Workflow;
        }
        #endregion
    }

    /// <summary>
    /// Derives from ObjectConstruct, so each placed item gets its own fresh ID, and links refer to
    /// the item by that ID; ConstructID is a separate string that starts empty.
    /// </summary>
    public class WorkFlowItemConstruct : ObjectConstruct
    {
        #region Variables
        protected string m_WorkflowID = string.Empty;
        public string WorkflowID
        {
            get { return m_WorkflowID; }
            set { m_WorkflowID = value; }
        }
        protected string m_ConstructID = string.Empty;
        public string ConstructID
        {
            get { return m_ConstructID; }
            set { m_ConstructID = value; }
        }
        /// <summary>
        /// A plain WorkFlowItemConstruct counts as a Task item. Each subclass overwrites this value
        /// in its constructor, which runs after the field initializer.
        /// </summary>
        protected ConstructType m_ConstructType = ConstructType.Task;
        public ConstructType ConstructType
        {
            get { return m_ConstructType; }
            set { m_ConstructType = value; }
        }
        /// <summary>
        /// X and Y start at 0, so an item placed without coordinates sits at the origin.
        /// </summary>
        protected int m_X;
        public int X
        {
            get { return m_X; }
            set { m_X = value; }
        }
        protected int m_Y;
        public int Y
        {
            get { return m_Y; }
            set { m_Y = value; }
        }
        #endregion
    }

    /// <summary>
    /// Carries a TriggerType next to ConstructType Trigger, matching TriggerConstruct; a new one
    /// reads Schedule.
    /// </summary>
    public class WorkFlowTriggerConstruct : WorkFlowItemConstruct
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
        public WorkFlowTriggerConstruct()
        {
            m_ConstructType = ConstructType.Trigger;
        }
        #endregion
    }

    public class WorkFlowConditionConstruct : WorkFlowItemConstruct
    {
        #region Variables
        protected string m_Expression = string.Empty;
        public string Expression
        {
            get { return m_Expression; }
            set { m_Expression = value; }
        }
        #endregion

        #region Construction
        public WorkFlowConditionConstruct()
        {
            m_ConstructType = ConstructType.Condition;
        }
        #endregion
    }

    public class WorkFlowWaitConstruct : WorkFlowItemConstruct
    {

        #region Construction
        public WorkFlowWaitConstruct()
        {
            m_ConstructType = ConstructType.Wait;
        }
        #endregion
    }

    public class WorkFlowJoinerConstruct : WorkFlowItemConstruct
    {

        #region Construction
        public WorkFlowJoinerConstruct()
        {
            m_ConstructType = ConstructType.Joiner;
        }
        #endregion
    }

    public class WorkFlowCommentConstruct : WorkFlowItemConstruct
    {

        #region Construction
        public WorkFlowCommentConstruct()
        {
            m_ConstructType = ConstructType.Comment;
        }
        #endregion
    }

    /// <summary>
    /// Links hold ID strings rather than object references. For example, a link from item A to item
    /// B stores A's ID in SourceID and B's ID in DestinationID. Nothing in this class checks that
    /// either ID names an entry in the workflow's Items.
    /// </summary>
    public class WorkFlowLinkConstruct : ObjectConstruct
    {
        #region Variables
        protected string m_WorkflowID = string.Empty;
        public string WorkflowID
        {
            get { return m_WorkflowID; }
            set { m_WorkflowID = value; }
        }
        protected LinkType m_LinkType;
        public LinkType LinkType
        {
            get { return m_LinkType; }
            set { m_LinkType = value; }
        }
        protected string m_SourceID = string.Empty;
        public string SourceID
        {
            get { return m_SourceID; }
            set { m_SourceID = value; }
        }
        protected string m_DestinationID = string.Empty;
        public string DestinationID
        {
            get { return m_DestinationID; }
            set { m_DestinationID = value; }
        }
        /// <summary>
        /// Point is a struct, so both points start at (0, 0) rather than null.
        /// </summary>
        protected Point m_SourcePoint;
        public Point SourcePoint
        {
            get { return m_SourcePoint; }
            set { m_SourcePoint = value; }
        }
        protected Point m_DestinationPoint;
        public Point DestinationPoint
        {
            get { return m_DestinationPoint; }
            set { m_DestinationPoint = value; }
        }
        protected LinkResultType m_Result;
        public LinkResultType Result
        {
            get { return m_Result; }
            set { m_Result = value; }
        }
        #endregion
    }

    /// <summary>
    /// Derives from AutomationConstruct, so a variable also carries ParentID and ConstructAction.
    /// No constructor sets Type, so it stays Unknown. Its strings start empty, and Parameter and
    /// Private start false.
    /// </summary>
    public class VariableConstruct : AutomationConstruct
    {
        #region Variables
        protected GlobalDataType m_DataType;
        public GlobalDataType DataType
        {
            get { return m_DataType; }
            set { m_DataType = value; }
        }
        protected VariableValueType m_VariableType;
        public VariableValueType VariableType
        {
            get { return m_VariableType; }
            set { m_VariableType = value; }
        }
        protected string m_InitalValue = string.Empty;
        public string InitalValue
        {
            get { return m_InitalValue; }
            set { m_InitalValue = value; }
        }
        protected string m_CurrentValue = string.Empty;
        public string CurrentValue
        {
            get { return m_CurrentValue; }
            set { m_CurrentValue = value; }
        }
        protected string m_Description = string.Empty;
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }
        protected bool m_Parameter;
        public bool Parameter
        {
            get { return m_Parameter; }
            set { m_Parameter = value; }
        }
        protected bool m_Private;
        public bool Private
        {
            get { return m_Private; }
            set { m_Private = value; }
        }
        #endregion
    }

    /// <summary>
    /// Unlike the constructs, its string fields start null, and it is not on the GetKnownTypes
    /// list. It travels as a declared type inside the Breakpoints dictionary of
    /// RunWorkflowRequestMessage.
    /// </summary>
    public class WorkflowBreakpoint
    {
        #region Variables
        protected string m_WorkflowID;
        public string WorkflowID
        {
            get { return m_WorkflowID; }
            set { m_WorkflowID = value; }
        }
        protected string m_WorkflowItemID;
        public string WorkflowItemID
        {
            get { return m_WorkflowItemID; }
            set { m_WorkflowItemID = value; }
        }
        protected BreakpointType m_BreakpointType;
        public BreakpointType BreakpointType
        {
            get { return m_BreakpointType; }
            set { m_BreakpointType = value; }
        }
        #endregion
    }
}
