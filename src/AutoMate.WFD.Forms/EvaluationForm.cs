/*
 * A form with one multiline box for the expression of the operation manager's current workflow
 * item, which must be a condition.
 */
using System.Windows.Forms;
using AutoMate.Constructs.v11;

namespace AutoMate.WFD.Forms
{
    // Edits the expression of the current condition item.
    public class EvaluationForm : OperationManagerForm
    {
        protected TextBox m_ExpressionBox;

        public EvaluationForm()
        {
            this.Text = "Condition";
            m_ExpressionBox = AddField("Expression", new TextBox());
            m_ExpressionBox.Multiline = true;
            // About 120 units tall, so several lines of an expression show at once.
            m_ExpressionBox.Height = 120;
        }
        public void BindData()
        {
            // The current item must be a WorkFlowConditionConstruct, or the cast throws
            // InvalidCastException.
            m_ExpressionBox.Text = ((WorkFlowConditionConstruct)m_OperationManager.CurrentWorkflowItem).Expression;
        }
        public void UnbindData()
        {
            ((WorkFlowConditionConstruct)m_OperationManager.CurrentWorkflowItem).Expression = m_ExpressionBox.Text;
        }
    }
}
