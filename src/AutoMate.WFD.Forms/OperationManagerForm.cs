/*
 * Base dialog that subclasses fill with labelled input controls. The constructor builds a top-down
 * field panel filling the form and a button strip along the bottom, and AddField appends a caption
 * and its control to that panel in call order. OK and Cancel close the dialog with their own
 * DialogResult unless a subclass changes it. OperationManager must be set before subclass code
 * that reads it runs.
 */
using System.Drawing;
using System.Windows.Forms;

namespace AutoMate.WFD.Forms
{
    // A dialog of labelled fields over OK and Cancel.
    public class OperationManagerForm : Form
    {
        #region Variables
        protected IOperationManager m_OperationManager;
        public IOperationManager OperationManager
        {
            get { return m_OperationManager; }
            set { m_OperationManager = value; }
        }
        protected FlowLayoutPanel m_Fields = new FlowLayoutPanel();
        protected Button m_OKButton = new Button();
        protected Button m_CancelButton = new Button();
        #endregion

        #region Construction
        public OperationManagerForm()
        {
            m_Fields.Dock = DockStyle.Fill;
            m_Fields.FlowDirection = FlowDirection.TopDown;
            // No wrapping keeps every field in one column.
            m_Fields.WrapContents = false;
            m_OKButton.Text = "OK";
            m_OKButton.DialogResult = DialogResult.OK;
            m_CancelButton.Text = "Cancel";
            m_CancelButton.DialogResult = DialogResult.Cancel;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 36;
            // In a right-to-left flow the first control added sits rightmost, so Cancel ends up to
            // the right of OK.
            buttons.Controls.Add(m_CancelButton);
            buttons.Controls.Add(m_OKButton);

            // WinForms docks later-added controls first, so the button strip claims the bottom
            // edge and the fill panel takes what remains.
            this.Controls.Add(m_Fields);
            this.Controls.Add(buttons);
            // Enter clicks OK and Escape clicks Cancel.
            this.AcceptButton = m_OKButton;
            this.CancelButton = m_CancelButton;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ClientSize = new Size(380, 260);
        }
        /// <summary>
        /// Adds the caption and then the control at a fixed width of 350 inside the 380-wide client
        /// area. It returns the same control so callers keep a typed reference.
        /// </summary>
        protected T AddField<T>(string Text, T Field) where T : Control
        {
            Label label = new Label();
            label.Text = Text;
            label.AutoSize = true;
            Field.Width = 350;
            m_Fields.Controls.Add(label);
            m_Fields.Controls.Add(Field);
            return Field;
        }
        #endregion
    }
}
