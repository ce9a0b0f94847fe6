/*
 * Gives trigger editors an Update/Cancel answer that is reported exactly once per answer. Update
 * can first have the operation manager accept and send the current triggers. The m_Answered flag
 * is shared by both answers and by Unloaded, so a control removed without an answer raises Cancel
 * on its own. WatcherUCPanel wraps an EditPane with the two buttons. Its Update copies the edited
 * fields into the trigger before the answer is raised.
 */
using System.Windows;
using System.Windows.Controls;
using AutoMate.Constructs.v11;
using AutoMate.Triggers.UI;

namespace AutoMate.SMC.GUI.TriggerConfigUCs
{
    public class WatcherUCBase : UserControl
    {
        #region Variables
        /// <summary>
        /// Must be set before Update is raised while HandleUpdatingTriggers is true, since
        /// RaiseUpdateClicked calls it directly.
        /// </summary>
        protected IOperationManager m_OperationManager;
        public IOperationManager OperationManager
        {
            get { return m_OperationManager; }
            set { m_OperationManager = value; }
        }
        // Where true, Update sends the current triggers through the manager itself.
        protected bool m_HandleUpdatingTriggers = true;
        public bool HandleUpdatingTriggers
        {
            get { return m_HandleUpdatingTriggers; }
            set { m_HandleUpdatingTriggers = value; }
        }
        /// <summary>
        /// Set by either answer, so the Unloaded handler does not add a Cancel after an Update or
        /// Cancel already given.
        /// </summary>
        protected bool m_Answered = false;
        #endregion

        #region Construction
        public WatcherUCBase()
        {
            this.Unloaded += new RoutedEventHandler(WatcherUCBase_Unloaded);
        }
        #endregion

        #region Events
        public delegate void UpdateClickedDelegate();
        public delegate void CancelClickedDelegate();
        public event UpdateClickedDelegate UpdateClicked;
        public event CancelClickedDelegate CancelClicked;

        protected void RaiseUpdateClicked()
        {
            // Set before any handler runs, so a handler that unloads this control does not trigger
            // a second, Cancel answer.
            m_Answered = true;
            if (m_HandleUpdatingTriggers)
            {
                // The changes are accepted first and sent second, and both steps happen before
                // UpdateClicked subscribers are told.
                m_OperationManager.AcceptChangesToCurrentTriggers();
                m_OperationManager.SendCurrentTriggersChanges();
            }
            if (UpdateClicked != null)
                UpdateClicked();
        }
        protected void RaiseCancelClicked()
        {
            m_Answered = true;
            if (CancelClicked != null)
                CancelClicked();
        }
        // A window closed without an answer counts as Cancel.
        private void WatcherUCBase_Unloaded(object sender, RoutedEventArgs e)
        {
            if (!m_Answered)
                RaiseCancelClicked();
        }
        #endregion
    }

    /// <summary>
    /// A ready-made editor: an EditPane above a right-aligned Update and Cancel button row.
    /// </summary>
    public class WatcherUCPanel : WatcherUCBase
    {
        protected EditPane m_EditPane;
        public EditPane EditPane
        {
            get { return m_EditPane; }
        }

        public WatcherUCPanel(TriggerConstruct Trigger)
        {
            m_EditPane = new EditPane(Trigger);
            ControlLayout.Arrange(this, m_EditPane, ControlLayout.CreateButton("Update", new RoutedEventHandler(UpdateButton_Click)), ControlLayout.CreateButton("Cancel", new RoutedEventHandler(CancelButton_Click)));
        }
        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            // Writes the name and type boxes back into the trigger before the answer is raised, so
            // handlers and the manager see the edited values. Cancel skips this, so the trigger
            // keeps its old values.
            m_EditPane.UnbindData();
            RaiseUpdateClicked();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseCancelClicked();
        }
    }
}
