using AutoMate.Constructs.v11;

namespace AutoMate.SMC.GUI
{
    // What the property panels ask of the manager that hosts them.
    public interface IOperationManager
    {
        ObjectConstruct CurrentConstruct { get; }
        WorkFlowItemConstruct CurrentWorkflowItem { get; }
        void RaiseShowPropertyPanelRequested(PropertyUCBase Panel);
        void AcceptChangesToCurrentTriggers();
        void SendCurrentTriggersChanges();
    }
}
