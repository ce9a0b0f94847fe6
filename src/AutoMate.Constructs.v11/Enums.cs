/*
 * Enumerations shared by the constructs and the server messages. No member has an explicit value,
 * so each default is the first member: an unset ConstructType reads Unknown, TriggerType reads
 * Schedule, ActionType reads Add and LinkResultType reads Complete.
 */
namespace AutoMate.Constructs.v11
{
    /// <summary>
    /// XmlSerializer writes enum values by member name, so renaming a member changes the stored
    /// XML.
    /// </summary>
    public enum ConstructType
    {
        Unknown,
        Folder,
        Workflow,
        Task,
        Process,
        Trigger,
        Condition,
        Wait,
        Joiner,
        Comment,
        Agent,
        WFDProperties
    }
    public enum ActionType
    {
        Add,
        Edit,
        Fetch
    }
    public enum GlobalDataType
    {
        Variable,
        Array,
        Dataset
    }
    public enum VariableValueType
    {
        Text,
        Number,
        Boolean,
        Date
    }
    public enum LinkType
    {
        StraightLine
    }
    public enum LinkResultType
    {
        Complete,
        Success,
        Failure,
        True,
        False
    }
    public enum ItemPermissionType
    {
        By_Item_Execute
    }
    public enum BreakpointType
    {
        SetAtDesignTime
    }
    public enum TriggerType
    {
        Schedule,
        Window,
        Process,
        File,
        Email
    }
}
