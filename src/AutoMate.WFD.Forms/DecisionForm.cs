/*
 * A form with one drop-down of LinkResultType values, read from and written back to the operation
 * manager's current workflow link.
 */
using System;
using System.Windows.Forms;
using AutoMate.Constructs.v11;

namespace AutoMate.WFD.Forms
{
    // Edits on which result of its source item the current link is followed.
    public class DecisionForm : OperationManagerForm
    {
        protected ComboBox m_ResultBox;

        public DecisionForm()
        {
            this.Text = "Decision";
            m_ResultBox = AddField("Follow this link when the result is", new ComboBox());
            // DropDownList allows only listed values, so a selection is always a LinkResultType.
            m_ResultBox.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (object result in Enum.GetValues(typeof(LinkResultType)))
                m_ResultBox.Items.Add(result);
        }
        public void BindData()
        {
            m_ResultBox.SelectedItem = m_OperationManager.CurrentWorkflowLink.Result;
        }
        public void UnbindData()
        {
            // The cast throws when nothing is selected.
            m_OperationManager.CurrentWorkflowLink.Result = (LinkResultType)m_ResultBox.SelectedItem;
        }
    }
}
