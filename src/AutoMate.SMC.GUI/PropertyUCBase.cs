/*
 * Property panels for the construct the manager has chosen. A list panel reads the construct and
 * shows each writable simple property as "Name: value". A double click builds a detail page for
 * that one property and passes it to the manager through RaiseShowPropertyPanelRequested, which
 * has the host show it. The page's Update writes the typed text back through reflection, sends
 * edited server constructs through ModifyConstruct, and raises UpdateClicked, which rebinds the
 * list. OperationManager must be set before BindData runs, because both panels reach the construct
 * through it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AutoMate.Constructs.v11;

namespace AutoMate.SMC.GUI
{
    public class PropertyUCBase : UserControl
    {
        #region Variables
        /// <summary>
        /// Set by whoever creates the panel; GetConstruct and BindData go through it with no null
        /// check.
        /// </summary>
        protected IOperationManager m_OperationManager;
        public IOperationManager OperationManager
        {
            get { return m_OperationManager; }
            set { m_OperationManager = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Called by PresentationWindow once the panel is its content, so the fields are filled
        /// when the panel first shows.
        /// </summary>
        public virtual void BindData()
        {
        }
        #endregion

        #region Events
        public delegate void ConstructEditRequestedDelegate();
        public event ConstructEditRequestedDelegate ConstructEditRequested;
        /// <summary>
        /// The host decides what an edit request does; with no subscriber the Edit button does
        /// nothing.
        /// </summary>
        protected void RaiseConstructEditRequested()
        {
            if (ConstructEditRequested != null)
                ConstructEditRequested();
        }
        #endregion
    }

    // Lists the writable simple properties of a construct; a double click opens one on a detail page.
    public class PropertyListUCBase : PropertyUCBase
    {
        /// <summary>
        /// Each row's Tag holds the property name, which the double-click handler reads to build
        /// its detail page.
        /// </summary>
        protected ListBox m_PropertyList = new ListBox();

        public PropertyListUCBase()
        {
            m_PropertyList.MouseDoubleClick += new MouseButtonEventHandler(PropertyList_MouseDoubleClick);
            ControlLayout.Arrange(this, m_PropertyList, ControlLayout.CreateButton("Edit", new RoutedEventHandler(EditButton_Click)));
        }
        /// <summary>
        /// Each call is a synchronous server fetch of the construct that CurrentConstructInfo
        /// names. BindData and a double click therefore each work on their own fresh copy.
        /// </summary>
        protected virtual ObjectConstruct GetConstruct()
        {
            return m_OperationManager.FetchCurrentConstruct();
        }
        public override void BindData()
        {
            m_PropertyList.Items.Clear();
            ObjectConstruct construct = GetConstruct();
            foreach (PropertyInfo property in construct.GetType().GetProperties())
            {
                // Only settable strings, primitives and enums are listed. A decimal or DateTime
                // property, for example, is left out, because neither is primitive.
                if (property.CanWrite && (property.PropertyType == typeof(string) || property.PropertyType.IsPrimitive || property.PropertyType.IsEnum))
                {
                    ListBoxItem item = new ListBoxItem();
                    // For example, a Name of "Backup" shows as "Name: Backup"; a null value shows
                    // as "Name: ".
                    item.Content = string.Format("{0}: {1}", property.Name, property.GetValue(construct, null));
                    item.Tag = property.Name;
                    m_PropertyList.Items.Add(item);
                }
            }
        }
        private void PropertyList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Nothing selected, as on a double click over empty space, opens no page.
            ListBoxItem item = m_PropertyList.SelectedItem as ListBoxItem;
            if (item == null)
                return;

            PropertyDetailUCBase detail = new PropertyDetailUCBase();
            detail.OperationManager = m_OperationManager;
            // The detail page gets its own copy through GetConstruct, not the one this list shows.
            detail.Construct = GetConstruct();
            detail.AddField((string)item.Tag);
            // After a successful update the list rebinds, which fetches the construct again and
            // shows the stored values.
            detail.UpdateClicked += new PropertyDetailUCBase.UpdateClickedDelegate(BindData);
            m_OperationManager.RaiseShowPropertyPanelRequested(detail);
        }
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseConstructEditRequested();
        }
    }

    // Edits named properties of a construct (the manager's current one where none is given).
    public class PropertyDetailUCBase : PropertyUCBase
    {
        #region Variables
        protected ObjectConstruct m_Construct;
        public ObjectConstruct Construct
        {
            get { return m_Construct; }
            set { m_Construct = value; }
        }
        protected StackPanel m_Fields = new StackPanel();
        /// <summary>
        /// Keyed by property name, so adding the same name twice makes Dictionary.Add throw.
        /// </summary>
        protected Dictionary<string, TextBox> m_TextBoxes = new Dictionary<string, TextBox>();
        #endregion

        #region Construction
        public PropertyDetailUCBase()
        {
            ControlLayout.Arrange(this, m_Fields, ControlLayout.CreateButton("Update", new RoutedEventHandler(UpdateButton_Click)), ControlLayout.CreateButton("Cancel", new RoutedEventHandler(CancelButton_Click)));
        }
        public void AddField(string PropertyName)
        {
            TextBlock label = new TextBlock();
            label.Text = PropertyName;
            TextBox box = new TextBox();
            m_Fields.Children.Add(label);
            m_Fields.Children.Add(box);
            m_TextBoxes.Add(PropertyName, box);
        }
        #endregion

        #region Binding
        public override void BindData()
        {
            // A page created without a construct edits the manager's CurrentConstruct, as
            // ModifyProcessUC does.
            if (m_Construct == null)
                m_Construct = m_OperationManager.CurrentConstruct;
            foreach (KeyValuePair<string, TextBox> field in m_TextBoxes)
                field.Value.Text = Convert.ToString(m_Construct.GetType().GetProperty(field.Key).GetValue(m_Construct, null));
        }
        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            // Fields are written in dictionary order. When one fails, the fields before it have
            // already been set on the construct.
            foreach (KeyValuePair<string, TextBox> field in m_TextBoxes)
            {
                PropertyInfo property = m_Construct.GetType().GetProperty(field.Key);
                object value;
                // Text that the property's type does not take keeps the page open and says why.
                try
                {
                    // Enums parse by name or number. Other types go through Convert.ChangeType, so
                    // "12" becomes 12 for an Int32, "abc" raises FormatException and "99999999999"
                    // raises OverflowException.
                    value = property.PropertyType.IsEnum ? Enum.Parse(property.PropertyType, field.Value.Text) : Convert.ChangeType(field.Value.Text, property.PropertyType);
                }
                catch (Exception exc) when (exc is FormatException || exc is OverflowException || exc is ArgumentException)
                {
                    MessageBox.Show(exc.Message, field.Key, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                property.SetValue(m_Construct, value, null);
            }
            // A construct that the server holds goes back to it; a new one or a workflow item stays local.
            AutomationConstruct construct = m_Construct as AutomationConstruct;
            // Only constructs marked Edit are sent, synchronously. New constructs and workflow
            // items are left to their owners to save.
            if (construct != null && construct.ConstructAction == ActionType.Edit)
                m_OperationManager.ModifyConstruct(construct, ActionType.Edit);
            if (UpdateClicked != null)
                UpdateClicked();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (CancelClicked != null)
                CancelClicked();
        }
        #endregion

        #region Events
        public delegate void UpdateClickedDelegate();
        public delegate void CancelClickedDelegate();
        public event UpdateClickedDelegate UpdateClicked;
        public event CancelClickedDelegate CancelClicked;
        #endregion
    }

    public class WorkflowPropertiesUC : PropertyListUCBase
    {
    }
    public class TaskPropertiesUC : PropertyListUCBase
    {
    }
    public class ProcessPropertiesUC : PropertyListUCBase
    {
    }
    public class TriggerPropertiesUC : PropertyListUCBase
    {
    }

    // Lists the properties of the workflow's current item.
    public class WorkflowItemPropertiesUC : PropertyListUCBase
    {
        protected string m_WorkflowID;
        public string WorkflowID
        {
            get { return m_WorkflowID; }
            set { m_WorkflowID = value; }
        }
        /// <summary>
        /// Workflow items are not fetched from the server; the panel shows the manager's in-memory
        /// current item.
        /// </summary>
        protected override ObjectConstruct GetConstruct()
        {
            return m_OperationManager.CurrentWorkflowItem;
        }
    }

    // Edits the current process.
    public class ModifyProcessUC : PropertyDetailUCBase
    {
        public ModifyProcessUC()
        {
            // Name is the only field, read from and written to CurrentConstruct when no construct
            // was given.
            AddField("Name");
        }
    }
}
