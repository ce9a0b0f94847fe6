/*
 * Runs the designer's OperationManager against a ManagementService that a Harness hosts on a
 * loopback port. Each test builds its own Harness, whose constructor signs in and, for the right
 * password, waits for two tree reloads before the body runs. Tests seed the server through Hold,
 * call one manager operation, and check the server's dictionaries or the manager's TreeContents.
 * Late replies are awaited with Harness.WaitFor, which pumps WinForms messages. An expected
 * message box is queued with CloseMessageBox before the call that raises it, so its timer is
 * already running when the box opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using AutoMate.AutoMate.WFD.Managers;
using AutoMate.Constructs.v11;
using AutoMate.Messages.WCF;
using AutoMate.Server;
using AutoMate.SMC.Managers;
using Xunit;

namespace AutoMate.WFD.Managers.Tests
{
    public class RepositoryJobTests
    {
        [Fact]
        public void SignInLoadsTreeWithAgentsAndSubscribes()
        {
            // Disposing aborts the service host, so the next test can start its own host on a new
            // port.
            using (Harness harness = new Harness())
            {
                List<string> ids = new List<string>();
                foreach (AutomationObjectInfoConstruct info in harness.Manager.TreeContents)
                    ids.Add(info.ID);
                // The tree holds both repository folders and agents, such as the local agent.
                Assert.Contains(Harness.WorkflowFolderID, ids);
                Assert.Contains(ManagementService.LocalAgentID, ids);
                Assert.Equal(Harness.Username, harness.Manager.ActiveUser.Username);
                // The subscription is waited for rather than read at once, because it may reach
                // the server after the tree loads; the wait needs both event types so a partial
                // list is not compared.
                Harness.WaitFor(() => harness.Server.Subscriptions.Count == 1 && new List<List<EventTypes>>(harness.Server.Subscriptions.Values)[0].Count == 2);
                // The subscription is expected in this order: Diagnostics first, then
                // WorkflowItems.
                Assert.Equal(new List<EventTypes> { EventTypes.Diagnostics, EventTypes.WorkflowItems }, new List<List<EventTypes>>(harness.Server.Subscriptions.Values)[0]);
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedAndLoadsNoTree()
        {
            // Queued before the Harness is built, because the constructor itself signs in and the
            // refusal can appear during that call.
            List<string> box = Harness.CloseMessageBox();
            // With a wrong password the constructor skips its wait for reloads, so construction
            // returns.
            using (Harness harness = new Harness("wrong"))
            {
                Assert.Contains("The username or password is incorrect.", box);
                // Only "not authenticated" is checked; no particular failure state is expected.
                Assert.NotEqual(AuthenticationState.Authenticated, harness.Manager.AuthenticationState);
                Assert.Empty(harness.Manager.TreeContents);
            }
        }
    

        [Fact]
        public void GetRepositoryReloadsTheTreeFromTheServer()
        {
            using (Harness harness = new Harness())
            {
                // Hold adds the task to the server only, so the manager's tree lacks it until a
                // reload.
                TaskConstruct task = harness.Hold(new TaskConstruct { Name = "Backup", ParentID = Harness.TaskFolderID });
                int reloads = harness.Reloads;
                // Each overload is expected to cause exactly one reload, so the wait below is for
                // two more.
                harness.Manager.GetRepository();
                harness.Manager.GetRepository(true);
                Harness.WaitFor(() => harness.Reloads == reloads + 2);
                Assert.Contains(harness.Manager.TreeContents, info => info.ID == task.ID && info.Name == "Backup");
            }
        }

        [Fact]
        public void RenameSendsOnlyANewNameAndShowsARefusal()
        {
            using (Harness harness = new Harness())
            {
                TaskConstruct task = harness.Hold(new TaskConstruct { Name = "Backup", ParentID = Harness.TaskFolderID });
                harness.Hold(new TaskConstruct { Name = "Taken", ParentID = Harness.TaskFolderID });
                int reloads = harness.Reloads;
                // Renaming to the current name should send nothing; the exact count of one extra
                // reload below proves only the "Nightly" rename reached the server.
                harness.Manager.RenameConstruct(new AutomationObjectInfoConstruct(task), "Backup");
                harness.Manager.RenameConstruct(new AutomationObjectInfoConstruct(task), "Nightly");
                Harness.WaitFor(() => harness.Reloads > reloads);
                Assert.Equal(reloads + 1, harness.Reloads);
                Assert.Contains(harness.Manager.TreeContents, info => info.ID == task.ID && info.Name == "Nightly");

                List<string> box = Harness.CloseMessageBox();
                // "Taken" collides with the sibling held above, so the server refuses it.
                harness.Manager.RenameConstruct(new AutomationObjectInfoConstruct(task), "Taken");
                Harness.WaitFor(() => box.Count > 0);
                // CloseMessageBox puts the caption first, so box[0] is the rename error title.
                Assert.Equal(Resources.OPMAN_RENAMINGERRORTITLE, box[0]);
                // The refused rename leaves the server's construct with its last accepted name.
                Assert.Equal("Nightly", task.Name);
            }
        }

        [Fact]
        public void CopyConstructsIntoAFolderOrShowTheRefusal()
        {
            using (Harness harness = new Harness())
            {
                TaskConstruct first = harness.Hold(new TaskConstruct { Name = "First", ParentID = Harness.TaskFolderID });
                TaskConstruct second = harness.Hold(new TaskConstruct { Name = "Second", ParentID = Harness.TaskFolderID });
                // Copies come back in the order of the given IDs, each parented to the destination
                // folder.
                List<AutomationObjectInfoConstruct> copies = harness.Manager.CopyConstructs(new List<string> { first.ID, second.ID }, Harness.WorkflowFolderID);
                Assert.Equal(new[] { "First", "Second" }, copies.ConvertAll(info => info.Name));
                Assert.All(copies, info => Assert.Equal(Harness.WorkflowFolderID, info.ParentID));
                // Two originals plus two copies gives four server constructs.
                Assert.Equal(4, harness.Server.Constructs.Count);

                List<string> box = Harness.CloseMessageBox();
                // An unknown folder gives an empty list and a box titled with the copy error.
                Assert.Empty(harness.Manager.CopyConstructs(new List<string> { first.ID }, "{NO FOLDER}"));
                Assert.Equal(Resources.OPMAN_COPYINGERRORTITLE, box[0]);
                harness.Manager.CopyConstructs(new List<string> { first.ID }, Harness.WorkflowFolderID);
                // After the host is aborted, the copy is expected to return an empty list rather
                // than throw.
                harness.Host.Abort();
                Assert.Empty(harness.Manager.CopyConstructs(new List<string> { first.ID }, Harness.WorkflowFolderID));
            }
        }

        [Fact]
        public void TasksAreCachedAddedFromStepsAndOpenedInTheTaskBuilder()
        {
            using (Harness harness = new Harness())
            {
                // AddTask caches the new task as a file named from its ID and
                // "(TaskConstruct).wfd".
                TaskConstruct cached = harness.Manager.AddTask();
                Assert.True(File.Exists(InfoManager.GetWorkflowDesignerCachePath() + cached.ID + "(TaskConstruct).wfd"));

                // Two rounds check the default naming: the first task is "New Task", the second
                // "New Task 2".
                for (int i = 0; i < 2; i++)
                {
                    string steps = Path.Combine(InfoManager.GetUsersTempPath(), "steps.aml");
                    // The step index in the AML tells the two created tasks apart.
                    File.WriteAllText(steps, "<AMTask step=\"" + i + "\" />");
                    int reloads = harness.Reloads;
                    harness.Manager.CreateNewTaskWithSteps(steps);
                    Harness.WaitFor(() => harness.Reloads > reloads);
                    // The steps file is expected to be deleted once its content is sent.
                    Assert.False(File.Exists(steps));
                }
                List<string> names = new List<string>();
                foreach (TaskConstruct task in harness.Server.Constructs.Values)
                    names.Add(task.Name + " " + task.AML);
                // Only these two tasks are on the server, so the task from AddTask is expected to
                // stay in the local cache.
                Assert.Equal(new[] { "New Task <AMTask step=\"0\" />", "New Task 2 <AMTask step=\"1\" />" }, names);

                harness.Manager.CurrentWorkflow = harness.Manager.CreateWorkflow();
                harness.Manager.CurrentWorkflow.Variables.Add(new VariableConstruct { Name = "Count", InitalValue = "3" });
                // Points Task Builder at a stub script under the repository root, five levels
                // above the test output folder.
                Environment.SetEnvironmentVariable("AUTOMATE_TASKBUILDER", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/TaskBuilder/taskbuilder.sh")));
                harness.Manager.OpenTaskBuilder(cached.ID, ManagementService.LocalAgentID, "{ITEM}", true);
                string[] arguments = null;
                // The search is recursive because the folder under temp is unknown; the lambda
                // keeps the lines it reads, and a first line equal to the task ID picks the right
                // file.
                Harness.WaitFor(() => Array.Exists(Directory.GetFiles(InfoManager.GetUsersTempPath(), "Task Builder arguments.txt", SearchOption.AllDirectories), file => (arguments = File.ReadAllLines(file))[0] == cached.ID));
                string folder = Path.GetDirectoryName(arguments[2]);
                // Expected arguments: the task ID twice, the agent properties file, the shared
                // variables file, and "True" for the flag passed to OpenTaskBuilder.
                Assert.Equal(new[] { cached.ID, cached.ID, Path.Combine(folder, "Agent Properties.xml"), Path.Combine(folder, "Shared Variables.txt"), "True" }, arguments);
                AgentPropertiesConstruct agent = (AgentPropertiesConstruct)new AgentPropertiesConstruct().DeserializeFromXml(File.ReadAllText(arguments[2]));
                Assert.Equal(Harness.Username, agent.Username);
                // The password in the agent file is secured; SecureString with true turns it back
                // into the plain password.
                Assert.Equal(Harness.Password, TransportHelper.SecureString(agent.Password, true));
                // Each variable becomes one line: name, "Variable", "Text", the initial value, two
                // empty fields, then CRLF; Count with 3 gives the line shown.
                Assert.Equal("Count||Variable||Text||3||||\r\n", File.ReadAllText(arguments[3]));
                // The metadata file holds the task ID, the item and the flag, separated by "\n"
                // with no trailing newline.
                Assert.Equal(cached.ID + "\n{ITEM}\nTrue", File.ReadAllText(Path.Combine(folder, "MetaData.txt")));
            }
        }

        [Fact]
        public void TriggersAreSentSecuredAndFetchedBack()
        {
            using (Harness harness = new Harness())
            {
                EmailTriggerConstruct trigger = new EmailTriggerConstruct { Name = "Mail", Password = "mailpass" };
                harness.Manager.CurrentTriggers = new ArrayList { trigger };
                harness.Manager.AcceptChangesToCurrentTriggers();
                harness.Manager.SendCurrentTriggersChanges();
                // Sending leaves the client's trigger object with its plain password.
                Assert.Equal("mailpass", trigger.Password);
                // The tree gains the trigger immediately, before the server copy is awaited.
                Assert.Contains(harness.Manager.TreeContents, info => info.ID == trigger.ID && info.TriggerType == TriggerType.Email);
                Harness.WaitFor(() => harness.Server.Constructs.ContainsKey(trigger.ID));
                // The server copy holds the password in a secured form, not plain.
                Assert.NotEqual("mailpass", ((EmailTriggerConstruct)harness.Server.Constructs[trigger.ID]).Password);

                harness.Manager.GetTrigger(trigger.ID);
                // GetTrigger puts the fetched trigger into CurrentTriggers with its password made
                // plain again.
                Assert.Equal("mailpass", ((EmailTriggerConstruct)harness.Manager.CurrentTriggers[0]).Password);

                List<string> box = Harness.CloseMessageBox();
                harness.Manager.ShowEditTriggerForm("{UNKNOWN}");
                // The first two entries are the caption and the first private string field of the
                // box, here the title and the not-found text.
                Assert.Equal(new[] { Resources.OPMAN_CONDITIONNOTFOUNDTITLE, Resources.OPMAN_CONDITIONNOTFOUND }, box.GetRange(0, 2));
            }
        }

        [Fact]
        public void AnUnknownProcessIsReported()
        {
            using (Harness harness = new Harness())
            {
                List<string> box = Harness.CloseMessageBox();
                harness.Manager.ShowEditProcessForm("{UNKNOWN}");
                Assert.Equal(new[] { Resources.OPMAN_PROCESSNOTFOUNDTITLE, Resources.OPMAN_PROCESSNOTFOUND }, box.GetRange(0, 2));
            }
        }

        [Fact]
        public void LicenceRequestsAreRefused()
        {
            using (Harness harness = new Harness())
            {
                List<string> box = Harness.CloseMessageBox();
                harness.Manager.RequestLicensesSync();
                // The refusal is shown with the server's message, and no licence keys are stored.
                Assert.Contains("This server stand-in grants no licences.", box);
                Assert.Empty(harness.Manager.LicenseKeyInfos);
            }
        }

        [Fact]
        public void DesktopPreferencesAreSavedAndLoadedBack()
        {
            string file = InfoManager.GetDefaultWFDDesktopUserPrefsPathAndName();
            // Deleting the file makes the manager start from default preferences, where ShowGrid
            // is true; no Harness is needed.
            File.Delete(file);
            OperationManager manager = new OperationManager();
            Assert.True(manager.DesktopUserPrefs.ShowGrid);
            manager.DesktopUserPrefs.ShowGrid = false;
            manager.SaveDesktopUserPrefs();
            // A new manager reads the saved file, so the false value must have been written.
            Assert.False(new OperationManager().DesktopUserPrefs.ShowGrid);
            // Deleted again so later tests start from the defaults.
            File.Delete(file);
        }
    }
}
