/*
 * Edits a trigger's name and type through a text box and a combo box filled from the TriggerType
 * values. The edits stay in the boxes until UnbindData writes them back into the trigger. The
 * "Look at the screen" button raises ToggleEditorVisibility with false, starts a three-second
 * timer, and the timer's tick raises it with true. Subscribers do the actual hiding and showing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using AutoMate.Constructs.v11;
using AutoMate.SMC.GUI;

namespace AutoMate.Triggers.UI
{
    /// <summary>
    /// Carries the shown or hidden request: false asks the host to hide the editor, true to show it
    /// again.
    /// </summary>
    public class ToggleEditorVisibilityEventArgs : EventArgs
    {
        protected bool m_ShowWindow;
        public bool ShowWindow
        {
            get { return m_ShowWindow; }
        }
        public ToggleEditorVisibilityEventArgs(bool ShowWindow)
        {
            m_ShowWindow = ShowWindow;
        }
    }

    public delegate void ToggleEditorVisibilityHandler(object sender, ToggleEditorVisibilityEventArgs args);

    // Edits a trigger's name and type. "Look at the screen" hides the editor for a few seconds.
    public class EditPane : UserControl
    {
        #region Variables
        protected TriggerConstruct m_Trigger;
        protected TextBox m_NameBox = new TextBox();
        protected ComboBox m_TypeBox = new ComboBox();
        /// <summary>
        /// Runs on the UI thread's dispatcher, so its Tick handler may touch the controls.
        /// </summary>
        protected DispatcherTimer m_ShowTimer = new DispatcherTimer();
        #endregion

        #region Construction
        public EditPane(TriggerConstruct Trigger)
        {
            m_Trigger = Trigger;
            m_NameBox.Text = Trigger.Name;
            m_TypeBox.ItemsSource = Enum.GetValues(typeof(TriggerType));
            // The trigger's type value matches the equal enum value in the list, so the box opens
            // on it.
            m_TypeBox.SelectedItem = Trigger.TriggerType;
            m_ShowTimer.Interval = TimeSpan.FromSeconds(3);
            m_ShowTimer.Tick += new EventHandler(ShowTimer_Tick);

            StackPanel fields = new StackPanel();
            fields.Children.Add(m_NameBox);
            fields.Children.Add(m_TypeBox);
            ControlLayout.Arrange(this, fields, ControlLayout.CreateButton("Look at the screen", new RoutedEventHandler(LookButton_Click)));
        }
        #endregion

        #region Methods
        public void UnbindData()
        {
            m_Trigger.Name = m_NameBox.Text;
            // The cast throws when nothing is selected, since SelectedItem is then null.
            m_Trigger.TriggerType = (TriggerType)m_TypeBox.SelectedItem;
        }
        private void LookButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseToggleEditorVisibility(false);
            m_ShowTimer.Start();
        }
        private void ShowTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the show request is raised once per click, not every three seconds.
            m_ShowTimer.Stop();
            RaiseToggleEditorVisibility(true);
        }
        #endregion

        #region Events
        public event ToggleEditorVisibilityHandler ToggleEditorVisibility;
        protected void RaiseToggleEditorVisibility(bool ShowWindow)
        {
            // With no subscriber, nothing is hidden or shown.
            if (ToggleEditorVisibility != null)
                ToggleEditorVisibility(this, new ToggleEditorVisibilityEventArgs(ShowWindow));
        }
        #endregion
    }
}
