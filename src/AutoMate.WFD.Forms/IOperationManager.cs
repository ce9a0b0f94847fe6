/*
 * Declares what the designer's dialogs need from their manager: the current variable, workflow
 * item and link, a name-conflict check for variables, and a property-panel request event.
 */
using AutoMate.Constructs.v11;

namespace AutoMate.WFD.Forms
{
    // What the designer's dialogs ask of the manager.
    public interface IOperationManager
    {
        void CreateNewTask(TaskConstruct Task);
        event SMC.Managers.OperationManager.ShowPropertyPanelRequestedDelegate ShowPropertyPanelRequested;
        void ClearEvent_ShowPropertyPanelRequested();

        VariableConstruct CurrentVariable { get; }
        WorkFlowItemConstruct CurrentWorkflowItem { get; }
        WorkFlowLinkConstruct CurrentWorkflowLink { get; }
        /// <summary>
        /// VariableForm closes with OK only when this returns false.
        /// </summary>
        bool CheckForVariableNameConflict(VariableConstruct theVariable, string newName, GlobalDataType DataType);
    }
}
