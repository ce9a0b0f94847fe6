/*
 * Dialog editing the manager's current variable. BindData copies the variable's name, initial
 * value and description into text boxes and titles the form with its data type, and UnbindData
 * writes the boxes back. OK does not close the dialog by itself: its handler asks the manager
 * whether the typed name conflicts.
 */
using System;
using System.Windows.Forms;
using AutoMate.Constructs.v11;

namespace AutoMate.WFD.Forms
{
    // Edits the current variable, array or dataset; OK stays open while the name is invalid or taken.
    public class VariableForm : OperationManagerForm
    {
        protected TextBox m_NameBox;
        protected TextBox m_ValueBox;
        protected TextBox m_DescriptionBox;

        public VariableForm()
        {
            m_NameBox = AddField("Name", new TextBox());
            m_ValueBox = AddField("Initial value", new TextBox());
            m_DescriptionBox = AddField("Description", new TextBox());
            // With no result set here, clicking OK keeps the form open unless the handler sets
            // one.
            m_OKButton.DialogResult = DialogResult.None;
            m_OKButton.Click += new EventHandler(OKButton_Click);
        }
        public void BindData()
        {
            // Needs OperationManager set and CurrentVariable not null.
            VariableConstruct variable = m_OperationManager.CurrentVariable;
            this.Text = variable.DataType.ToString();
            m_NameBox.Text = variable.Name;
            m_ValueBox.Text = variable.InitalValue;
            m_DescriptionBox.Text = variable.Description;
        }
        public void UnbindData()
        {
            // Writes straight into the current construct and does no name check of its own.
            VariableConstruct variable = m_OperationManager.CurrentVariable;
            variable.Name = m_NameBox.Text;
            variable.InitalValue = m_ValueBox.Text;
            variable.Description = m_DescriptionBox.Text;
        }
        private void OKButton_Click(object sender, EventArgs e)
        {
            VariableConstruct variable = m_OperationManager.CurrentVariable;
            // The typed name is checked with the variable's current data type; on a conflict the
            // result stays None and the form stays open.
            if (!m_OperationManager.CheckForVariableNameConflict(variable, m_NameBox.Text, variable.DataType))
                this.DialogResult = DialogResult.OK;
        }
    }
}
