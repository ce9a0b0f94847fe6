using AutoMate.Constructs.v11;

namespace AutoMate.SMC.GUI
{
    // What the property panels ask of the manager that hosts them.
    public interface IOperationManager
    {
        ObjectConstruct CurrentConstruct { get; }
        WorkFlowItemConstruct CurrentWorkflowItem { get; }
        AutomationConstruct FetchCurrentConstruct();
        AutomationConstruct ModifyConstruct(AutomationConstruct Construct, ActionType Action);
        void RaiseShowPropertyPanelRequested(PropertyUCBase Panel);
        void AcceptChangesToCurrentTriggers();
        void SendCurrentTriggersChanges();
    }
}
