using System.Windows.Forms;
using AutoMate.Constructs.v11;

namespace AutoMate.WFD.Forms
{
    // Picks an existing construct from the tree it is given; each node's Tag is its construct's info.
    public class WizardForm : OperationManagerForm
    {
        #region Variables
        protected TreeView m_TreeView;
        // Mono forgets the tree's selection when the dialog closes: the chosen node is kept as it is chosen.
        protected TreeNode m_ChosenNode;

        protected TreeNode m_RootNode;
        public TreeNode RootNode
        {
            get { return m_RootNode; }
            set { m_RootNode = value; }
        }
        protected ImageList m_Images;
        public ImageList Images
        {
            get { return m_Images; }
            set { m_Images = value; }
        }
        protected AutomationObjectInfoConstruct m_AssignedConstructInfo;
        public AutomationObjectInfoConstruct AssignedConstructInfo
        {
            get { return m_AssignedConstructInfo; }
            set { m_AssignedConstructInfo = value; }
        }
        #endregion

        public WizardForm()
        {
            this.Text = "Select Existing";
            m_TreeView = AddField("Existing items", new TreeView());
            m_TreeView.Height = 180;
            m_TreeView.AfterSelect += new TreeViewEventHandler(TreeView_AfterSelect);
        }
        private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            m_ChosenNode = e.Node;
        }
        public void BindData()
        {
            m_TreeView.ImageList = m_Images;
            m_TreeView.Nodes.Clear();
            m_TreeView.Nodes.Add(m_RootNode);
            m_TreeView.ExpandAll();
        }
        public void UnbindData()
        {
            m_AssignedConstructInfo = m_ChosenNode == null ? null : m_ChosenNode.Tag as AutomationObjectInfoConstruct;
        }
    }
}
