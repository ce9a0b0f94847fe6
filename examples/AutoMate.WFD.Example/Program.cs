// The designer's part: sign in, print the repository tree, build a workflow of two items and a link,
// save it, open it again from the server and print its items.
// Usage: AutoMate.WFD.Example.exe HOST:PORT USERNAME PASSWORD
using System;
using System.Threading;
using System.Windows.Forms;
using AutoMate.Constructs.v11;
using AutoMate.WFD.Managers;

namespace AutoMate.WFD.Example
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            OperationManager manager = new OperationManager();
            manager.Parent = new Form();
            manager.Init();
            int reloads = 0;
            manager.TreeContentsReloaded += delegate { reloads++; };

            // Signing in loads the tree, then merges the agents into it.
            manager.EstablishConnection(args[0], args[1], args[2]);
            while (reloads < 2)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            lock (manager.TreeContents)
            {
                foreach (AutomationObjectInfoConstruct info in manager.TreeContents)
                    Console.WriteLine("tree: {0} {1} {2}", info.AutomationObjectType, info.Name, info.ID);
            }

            WorkFlowConstruct workflow = manager.CreateWorkflow();
            manager.CurrentWorkflow = workflow;
            WorkFlowItemConstruct first = manager.CreateWorkflowItem();
            WorkFlowItemConstruct second = manager.CreateWorkflowCondition();
            WorkFlowLinkConstruct link = manager.CreateWorkflowLink();
            link.SourceID = first.ID;
            link.DestinationID = second.ID;
            manager.SaveWorkflow(workflow, null);

            WorkFlowConstruct opened = manager.OpenWorkflowFromID(workflow.ID);
            Console.WriteLine("opened: {0} {1}, default agent {2}", opened.Name, opened.ID, manager.DefaultAgentID);
            foreach (WorkFlowItemConstruct item in opened.Items)
                Console.WriteLine("item: {0} {1}", item.ConstructType, item.ID);
            foreach (WorkFlowLinkConstruct item in opened.Links)
                Console.WriteLine("link: {0} -> {1}", item.SourceID, item.DestinationID);
        }
    }
}
