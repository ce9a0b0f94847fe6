/*
 * Exercises editing, saving, opening, dirty tracking, breakpoints and run control of workflows
 * through OperationManager against a ManagementService hosted by Harness. Each test starts with
 * Build, which leaves the task as the current item, so item-level calls such as SetBreakpoint have
 * a target. Tests then change the workflow or the server and read the result back from
 * Server.Constructs, from WorkflowInstance entries in Server.Instances, from files under the user
 * preference path, or from manager properties. Calls answered asynchronously are awaited with
 * Harness.WaitFor; the others are checked at once.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using AutoMate.Constructs.v11;
using AutoMate.Server;
using AutoMate.SMC.Managers;
using AutoMate.VariableEngine;
using Xunit;

namespace AutoMate.WFD.Managers.Tests
{
    public class WorkflowJobTests
    {
        // The current workflow: a trigger linked to a task linked to a condition, and two variables.
        private static WorkFlowConstruct Build(OperationManager Manager)
        {
            WorkFlowConstruct workflow = Manager.CreateWorkflow();
            // Set before any item is created, because the Create calls add their items to the
            // current workflow.
            Manager.CurrentWorkflow = workflow;
            WorkFlowItemConstruct trigger = Manager.CreateWorkflowTrigger();
            WorkFlowItemConstruct task = Manager.CreateWorkflowItem();
            task.X = 100;
            WorkFlowItemConstruct condition = Manager.CreateWorkflowCondition();
            WorkFlowItemConstruct[] chain = { trigger, task, condition };
            // Round 0 links the trigger to the task and round 1 links the task to the condition,
            // so the workflow ends up with two links.
            for (int i = 0; i < 2; i++)
            {
                WorkFlowLinkConstruct link = Manager.CreateWorkflowLink();
                link.SourceID = chain[i].ID;
                link.DestinationID = chain[i + 1].ID;
            }
            workflow.Variables.Add(new VariableConstruct { Name = "Count", InitalValue = "3" });
            workflow.Variables.Add(new VariableConstruct { Name = "Names", InitalValue = "a,b", DataType = GlobalDataType.Array });
            // The task becomes the current item that SetBreakpoint and item run controls act on.
            Manager.CurrentWorkflowItem = task;
            return workflow;
        }

        [Fact]
        public void ADiagramIsBuiltAndPruned()
        {
            using (Harness harness = new Harness())
            {
                OperationManager manager = harness.Manager;
                WorkFlowConstruct workflow = Build(manager);
                manager.CreateWorkflowWait();
                manager.CreateWorkflowJoiner();
                manager.CreateWorkflowComment();
                // The trigger is kept in Triggers, so Items holds the task, the condition and the
                // three new items, in creation order.
                Assert.Equal(new List<ConstructType> { ConstructType.Task, ConstructType.Condition, ConstructType.Wait, ConstructType.Joiner, ConstructType.Comment }, workflow.Items.ConvertAll(item => item.ConstructType));

                WorkFlowJoinerConstruct joiner = new WorkFlowJoinerConstruct();
                WorkFlowTriggerConstruct trigger = new WorkFlowTriggerConstruct();
                // A joiner built outside the manager is expected to be kept out of Items.
                manager.AddWorkflowItem(joiner);
                manager.AddWorkflowItem(trigger);
                // Adding the same trigger twice counts once: the built trigger plus this one gives
                // two.
                manager.AddWorkflowItem(trigger);
                Assert.DoesNotContain(joiner, workflow.Items);
                Assert.Equal(2, workflow.Triggers.Count);
                manager.RemoveWorkflowItem(trigger);
                // Items[0] is the task, so the condition moves to the front.
                manager.RemoveWorkflowItem(workflow.Items[0]);
                // Removing the task leaves both links in place, so after removing one link a
                // single link remains.
                manager.RemoveWorkflowLink(workflow.Links[0]);
                Assert.Single(workflow.Triggers);
                Assert.Equal(ConstructType.Condition, workflow.Items[0].ConstructType);
                Assert.Single(workflow.Links);
            }
        }

        [Fact]
        public void ANewWorkflowIsAddedThenEdited()
        {
            using (Harness harness = new Harness())
            {
                WorkFlowConstruct workflow = Build(harness.Manager);
                // The first save of a new workflow is expected to switch it to Edit, so later
                // saves update it.
                harness.Manager.SaveWorkflow(workflow, null);
                Assert.Equal(ActionType.Edit, workflow.ConstructAction);
                // Triggers are kept apart, so the server copy holds the task and the condition as
                // its two items.
                Assert.Equal(2, ((WorkFlowConstruct)harness.Server.Constructs[workflow.ID]).Items.Count);

                workflow.Name = "Nightly";
                // This second save goes as an edit; the new name reaches both the server and the
                // tree.
                harness.Manager.SaveWorkflow(workflow, null);
                Assert.Equal("Nightly", harness.Server.Constructs[workflow.ID].Name);
                Assert.Contains(harness.Manager.TreeContents, info => info.ID == workflow.ID && info.Name == "Nightly");
            }
        }

        [Fact]
        public void AWorkflowOpensFromAFile()
        {
            using (Harness harness = new Harness())
            {
                WorkFlowConstruct workflow = Build(harness.Manager);
                workflow.Items[0].Name = "Backup";
                string file = Path.Combine(InfoManager.GetUsersTempPath(), "workflow.xml");
                File.WriteAllText(file, workflow.SerializeToXml());
                // Opening from a file keeps item IDs and names, sets the local agent as default,
                // and gives a workflow that is not yet dirty.
                WorkFlowConstruct opened = harness.Manager.OpenWorkflow(file);
                Assert.Equal(workflow.ID, opened.ID);
                Assert.Equal(workflow.Items.ConvertAll(item => item.ID), opened.Items.ConvertAll(item => item.ID));
                Assert.Equal(ManagementService.LocalAgentID, harness.Manager.DefaultAgentID);
                Assert.False(harness.Manager.IsWorkflowDirty(opened));
                Assert.Equal("Backup", opened.Items[0].Name);
            }
        }

        [Fact]
        public void AWorkflowOpensFromTheServerWithItsDefaultAgentIfPermitted()
        {
            using (Harness harness = new Harness())
            {
                // Hold stores the built workflow on the server, so it can be opened by ID.
                WorkFlowConstruct workflow = harness.Hold(Build(harness.Manager));
                Assert.Equal(2, harness.Manager.OpenWorkflowFromID(workflow.ID).Items.Count);
                Assert.Equal(ManagementService.LocalAgentID, harness.Manager.DefaultAgentID);

                // Only "{AGENT 2}" is a known agent; "{AGENT 3}" is not.
                harness.Server.Agents.Add(new AutomationObjectInfoConstruct { ID = "{AGENT 2}" });
                foreach (string agentID in new[] { "{AGENT 2}", "{AGENT 3}" })
                {
                    harness.Server.Properties[workflow.ID] = new WorkflowPropertiesConstruct { DefaultAgentID = agentID };
                    harness.Manager.OpenWorkflowFromID(workflow.ID);
                    // A default agent is taken from the properties only when the server lists it:
                    // "{AGENT 2}" stays, while "{AGENT 3}" falls back to the local agent.
                    Assert.Equal(agentID == "{AGENT 2}" ? agentID : ManagementService.LocalAgentID, harness.Manager.DefaultAgentID);
                }
            }
        }

        [Fact]
        public void AWorkflowIsDirtyAfterAMoveOrANewVariable()
        {
            using (Harness harness = new Harness())
            {
                WorkFlowConstruct workflow = Build(harness.Manager);
                harness.Manager.SaveWorkflow(workflow, null);
                // Saving resets both dirty checks.
                Assert.False(harness.Manager.IsWorkflowDirty(workflow));
                Assert.False(harness.Manager.IsWorkflowDirty1(workflow));

                workflow.Items[0].X += 5;
                Assert.True(harness.Manager.IsWorkflowDirty(workflow));
                Assert.True(harness.Manager.IsWorkflowDirty1(workflow));
                // The move is undone before the variable is added, so the dirty result after it
                // can come only from the new variable.
                workflow.Items[0].X -= 5;
                workflow.Variables.Add(new VariableConstruct { Name = "Total" });
                Assert.True(harness.Manager.IsWorkflowDirty(workflow));
                Assert.True(harness.Manager.IsWorkflowDirty1(workflow));
            }
        }

        [Fact]
        public void BreakpointsAreKeptInTheirFileAndReachARun()
        {
            using (Harness harness = new Harness())
            {
                OperationManager manager = harness.Manager;
                WorkFlowConstruct workflow = harness.Hold(Build(manager));
                string itemID = manager.CurrentWorkflowItem.ID;
                manager.SetBreakpoint();
                // SetBreakpoint writes a file named by the workflow ID under the desktop
                // preference folder.
                Assert.True(File.Exists(string.Format(@"{0}\{1}.xml", InfoManager.GetDefaultWFDDesktopUserPrefsPath(), workflow.ID)));
                manager.CloseWorkflow(workflow);
                // Closing the workflow forgets its breakpoints in memory, but the file stays.
                Assert.False(manager.IsBreakpointSet(workflow.ID, itemID));
                manager.OpenWorkflowFromID(workflow.ID);
                // Opening from the server reads the breakpoint back from that file.
                Assert.True(manager.IsBreakpointSet(workflow.ID, itemID));
                manager.RemoveBreakpoint();
                // Reloading after RemoveBreakpoint shows the removal was written to the file too.
                manager.LoadBreakpoints(workflow.ID);
                Assert.False(manager.IsBreakpointSet(workflow.ID, itemID));

                manager.RunLocalWorkflow(workflow, null);
                Harness.WaitFor(() => harness.Server.Instances.ContainsKey(workflow.ID));
                // With an instance running, the overload with a workflow ID sends the current
                // item's breakpoint to that instance.
                manager.SetBreakpoint(workflow.ID);
                Assert.Equal(new[] { itemID }, harness.Server.Instances[workflow.ID].Breakpoints);
                manager.RemoveBreakpoint(workflow.ID);
                Assert.Empty(harness.Server.Instances[workflow.ID].Breakpoints);
            }
        }

        [Fact]
        public void ARunRaisesTheVariablesTheServerPushesBack()
        {
            using (Harness harness = new Harness())
            {
                WorkFlowConstruct workflow = Build(harness.Manager);
                // Set before the run, so the breakpoint starts with the run.
                harness.Manager.SetBreakpoint();
                List<VariableConstruct> variables = null;
                harness.Manager.VariablesChanged += delegate(List<VariableConstruct> Variables) { variables = Variables; };
                harness.Manager.RunLocalWorkflow(workflow, new List<string> { workflow.Triggers[0].ID });
                Harness.WaitFor(() => variables != null);
                // The values come from the variables' initial values: Count gives "Count=3" and
                // Names gives "Names=a,b".
                Assert.Equal(new[] { "Count=3", "Names=a,b" }, variables.ConvertAll(variable => variable.Name + "=" + variable.CurrentValue));

                WorkflowInstance instance = harness.Server.Instances[workflow.ID];
                // The instance starts from exactly the trigger IDs passed to RunLocalWorkflow.
                Assert.Equal(new[] { workflow.Triggers[0].ID }, instance.StartingItemIDs);
                Assert.Equal(new[] { harness.Manager.CurrentWorkflowItem.ID }, instance.Breakpoints);

                // The engine brings back its own types and plain values, and refuses any other type that a string names.
                VariableEngine.VariableEngine engine = new VariableEngine.VariableEngine(true, 1033);
                engine.Initialize();
                engine.SetVariable("Version", "1.0", AutoMateVariableScopeType.Workflow, false);
                // The second set of the same name replaces the first, so the scope holds one
                // variable.
                engine.SetVariable("Version", new System.Version(1, 0), AutoMateVariableScopeType.Workflow, false);
                Assert.Single(engine.GetVariablesInScope(AutoMateVariableScopeType.Workflow));
                string foreign = engine.SaveSharedVariablesToString();
                // The saved string holds the System.Version value, so loading it back is expected
                // to throw.
                Assert.Throws<SerializationException>(() => engine.LoadSharedVariablesFromString(foreign));
            }
        }

        [Fact]
        public void RunControlsReachTheServer()
        {
            using (Harness harness = new Harness())
            {
                WorkFlowConstruct workflow = Build(harness.Manager);
                string itemID = harness.Manager.CurrentWorkflowItem.ID;
                harness.Manager.RunLocalWorkflow(workflow, null);
                Harness.WaitFor(() => harness.Server.Instances.ContainsKey(workflow.ID));
                WorkflowInstance instance = harness.Server.Instances[workflow.ID];

                harness.Manager.PauseWorkflow(workflow.ID);
                // Pause and resume of the whole workflow reach the instance late, so they are
                // awaited.
                Harness.WaitFor(() => instance.State == "Paused");
                harness.Manager.ResumeWorkflow(workflow.ID);
                Harness.WaitFor(() => instance.State == "Running");
                harness.Manager.PauseWorkflowItem(workflow.ID, itemID);
                // Pausing and resuming one item takes effect by the time the call returns, so it
                // is asserted at once.
                Assert.Equal(new[] { itemID }, instance.PausedItemIDs);
                harness.Manager.ResumeWorkflowItem(workflow.ID, itemID);
                Assert.Empty(instance.PausedItemIDs);
                harness.Manager.StepBreakpoint(workflow.ID, itemID);
                // A step reaches the instance late, so it is awaited.
                Harness.WaitFor(() => instance.SteppedItemIDs.Contains(itemID));
                harness.Manager.StopWorkflow(workflow);
                Harness.WaitFor(() => instance.State == "Stopped");
            }
        }
    }
}
