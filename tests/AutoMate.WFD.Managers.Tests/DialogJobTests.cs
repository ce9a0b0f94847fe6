/*
 * Drives the operation manager's dialogs through Harness. Each test first registers, with
 * Harness.Answer, what to do with a form of a given type name. It then calls the manager method
 * that shows the form and checks the returned DialogResult and the constructs that changed. The
 * answer comes first because the call returns a dialog result, so it returns only after the dialog
 * has closed. Harness.CloseMessageBox is likewise set up before a call expected to raise a message
 * box, and its list is read only after that call returns.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using AutoMate.AutoMate.WFD.Managers;
using AutoMate.Constructs.v11;
using Xunit;

namespace AutoMate.WFD.Managers.Tests
{
    public class DialogJobTests
    {
        // Fills the open dialog's text boxes in order, presses OK, and Cancel if the dialog is still open.
        private static void Fill(string FormTypeName, params string[] Texts)
        {
            Harness.Answer(FormTypeName, delegate(Form form)
            {
                List<TextBox> boxes = Harness.Find<TextBox>(form);
                // Texts fill the boxes from the first one on, so fewer texts leave the later boxes
                // as they were.
                for (int i = 0; i < Texts.Length; i++)
                    boxes[i].Text = Texts[i];
                form.AcceptButton.PerformClick();
                if (form.DialogResult == DialogResult.None)
                    form.CancelButton.PerformClick();
            });
        }

        [Fact]
        public void VariablesAreAddedCheckedEditedAndRemoved()
        {
            using (Harness harness = new Harness())
            {
                OperationManager manager = harness.Manager;
                WorkFlowConstruct workflow = manager.CreateWorkflow();
                manager.CurrentWorkflow = workflow;
                string[] names = { "Total", "Items", "Table" };
                for (int i = 0; i < 3; i++)
                {
                    Fill("VariableForm", names[i], "1", "kept");
                    // The casts of 0, 1 and 2 give Variable, Array and Dataset, as the expected
                    // strings below show. The three texts land in the name, initial value and
                    // description.
                    Assert.Equal(DialogResult.OK, manager.ShowAddVariableForm((GlobalDataType)i));
                }
                Assert.Equal(new[] { "Total Variable 1 kept", "Items Array 1 kept", "Table Dataset 1 kept" }, workflow.Variables.ConvertAll(v => v.Name + " " + v.DataType + " " + v.InitalValue + " " + v.Description));
                Assert.All(workflow.Variables, v => Assert.Equal(workflow.ID, v.ParentID));

                // Each row holds a refused name, the title expected first in the message box, an
                // error expected among its texts, and the name then accepted. "total" is refused
                // although only "Total" is held. The second row expects the Array form's title
                // because it runs with type Array.
                string[,] refused = { { "1st", Resources.OPMAN_VARIABLEFORMTITLE, Resources.OPMAN_NAMECONFLICTERROR, "First" }, { "total", Resources.OPMAN_ARRAYFORMTITLE, Resources.OPMAN_VARIABLENAMECONFLICTERROR, "Second" } };
                for (int i = 0; i < 2; i++)
                {
                    List<string> box = Harness.CloseMessageBox();
                    // The form stays open after a refused name, and takes the corrected one.
                    Harness.Answer("VariableForm", delegate(Form form)
                    {
                        Harness.Find<TextBox>(form)[0].Text = refused[i, 0];
                        form.AcceptButton.PerformClick();
                        Fill("VariableForm", refused[i, 3]);
                    });
                    Assert.Equal(DialogResult.OK, manager.ShowAddVariableForm((GlobalDataType)i));
                    Assert.Equal(refused[i, 1], box[0]);
                    Assert.Contains(refused[i, 2], box);
                    // Accepted names follow the three added above, at indexes 3 and 4.
                    Assert.Equal(refused[i, 3], workflow.Variables[3 + i].Name);
                }
                VariableConstruct current = manager.CurrentVariable;
                Harness.Answer("VariableForm", form => form.CancelButton.PerformClick());
                Assert.Equal(DialogResult.Cancel, manager.ShowAddVariableForm(GlobalDataType.Variable));
                Assert.Equal(5, workflow.Variables.Count);
                // Cancel adds nothing and leaves the current variable as the same object.
                Assert.Same(current, manager.CurrentVariable);

                manager.CurrentVariable = workflow.Variables[0];
                Fill("VariableForm", "Sum");
                manager.ShowEditVariableForm(GlobalDataType.Variable);
                Assert.Equal("Sum", workflow.Variables[0].Name);
                // Before removal the list is Sum, Items, Table, First, Second. Removing every
                // Array takes Items and Second, and removing the first entry then takes Sum.
                manager.RemoveAllVariables(workflow, GlobalDataType.Array);
                manager.RemoveVariable(workflow, workflow.Variables[0]);
                Assert.Equal(new[] { "Table", "First" }, workflow.Variables.ConvertAll(v => v.Name));
            }
        }

        [Fact]
        public void AConditionsExpressionIsEdited()
        {
            using (Harness harness = new Harness())
            {
                harness.Manager.CurrentWorkflow = harness.Manager.CreateWorkflow();
                WorkFlowConditionConstruct condition = harness.Manager.CreateWorkflowCondition();
                harness.Manager.CurrentWorkflowItem = condition;
                Fill("EvaluationForm", "%Count% > 2");
                harness.Manager.ShowEditConditionForm();
                Assert.Equal("%Count% > 2", condition.Expression);
            }
        }

        [Fact]
        public void ALinksDecisionIsEditedAndCancelLeavesIt()
        {
            using (Harness harness = new Harness())
            {
                harness.Manager.CurrentWorkflow = harness.Manager.CreateWorkflow();
                WorkFlowLinkConstruct link = harness.Manager.CreateWorkflowLink();
                harness.Manager.CurrentWorkflowLink = link;
                // The first pass picks Failure and accepts. The second picks Success and cancels,
                // so Failure must survive it.
                foreach (bool ok in new[] { true, false })
                {
                    Harness.Answer("DecisionForm", delegate(Form form)
                    {
                        Harness.Find<ComboBox>(form)[0].SelectedItem = ok ? LinkResultType.Failure : LinkResultType.Success;
                        (ok ? form.AcceptButton : form.CancelButton).PerformClick();
                    });
                    harness.Manager.ShowEditDecisionForm();
                    Assert.Equal(LinkResultType.Failure, link.Result);
                }
            }
        }

        [Fact]
        public void AnExistingConstructIsChosenForAnItem()
        {
            using (Harness harness = new Harness())
            {
                harness.Manager.CurrentWorkflow = harness.Manager.CreateWorkflow();
                TaskConstruct task = harness.Hold(new TaskConstruct { Name = "Backup" });
                TriggerConstruct trigger = harness.Hold(new TriggerConstruct { Name = "Window", TriggerType = TriggerType.Window });
                TreeNode root = new TreeNode("Repository");
                // The third node's construct is not passed to harness.Hold, and choosing it is
                // expected to raise an error and leave the item's ID unchanged.
                foreach (AutomationConstruct construct in new AutomationConstruct[] { task, trigger, new TaskConstruct() })
                    root.Nodes.Add(new TreeNode(construct.Name) { Tag = new AutomationObjectInfoConstruct(construct) });

                WorkFlowItemConstruct[] items = { harness.Manager.CreateWorkflowItem(), harness.Manager.CreateWorkflowTrigger(), harness.Manager.CreateWorkflowItem() };
                List<string> box = null;
                for (int i = 0; i < 3; i++)
                {
                    if (i == 2)
                        box = Harness.CloseMessageBox();
                    TreeNode chosen = root.Nodes[i];
                    // For the refused choice, the expected ID is the item's own, read before the
                    // call.
                    string expected = i == 2 ? items[i].ConstructID : ((AutomationObjectInfoConstruct)chosen.Tag).ID;
                    Harness.Answer("WizardForm", delegate(Form form)
                    {
                        TreeView tree = Harness.Find<TreeView>(form)[0];
                        // tree.Nodes[0] stands for root, so the chosen child's index picks the
                        // same entry inside the dialog. Selecting it raises AfterSelect, which
                        // WizardForm records as the choice whose Tag UnbindData reads.
                        tree.SelectedNode = tree.Nodes[0].Nodes[chosen.Index];
                        form.AcceptButton.PerformClick();
                    });
                    // The dialog result is OK even for the refused third choice; only the
                    // construct ID and the message box tell the cases apart.
                    Assert.Equal(DialogResult.OK, harness.Manager.ShowSelectExistingForm(items[i], root, new ImageList()));
                    Assert.Equal(expected, items[i].ConstructID);
                }
                Assert.Equal(TriggerType.Window, ((WorkFlowTriggerConstruct)items[1]).TriggerType);
                Assert.Equal(new[] { Resources.OPMAN_SELECTEXISTINGFORMERRORTITLE, Resources.OPMAN_SELECTEXISTINGFORMERRORMESSAGE }, box.GetRange(0, 2));
            }
        }
    }
}
