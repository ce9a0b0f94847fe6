using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using AutoMate.Constructs.v11;
using AutoMate.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoMate.WFD.Managers.Tests
{
    // A server stand-in on a free loopback port, and the designer's manager signed in to it as the example does.
    public class Harness : IDisposable
    {
        public const string Username = "designer";
        public const string Password = "secret";
        public const string TaskFolderID = "{E893A7FD-2758-4315-9181-93F8728332E5}";
        public const string WorkflowFolderID = "{589D12C2-1282-4466-B7E3-FE547509AF31}";
        public ServiceHost Host;
        public ManagementService Server;
        public OperationManager Manager;
        public int Reloads;

        public Harness() : this(Password)
        {
        }
        public Harness(string SignInPassword)
        {
            // Port 0 makes the system pick a free loopback port. The listener is stopped at once
            // so the host can bind that port itself.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Host = ManagementService.Start(port, Username, Password);
            // This is the ManagementService instance passed to the ServiceHost constructor, so
            // tests can read and seed its in-memory state directly.
            Server = (ManagementService)Host.SingletonInstance;

            Manager = new OperationManager();
            Manager.Parent = new Form();
            Manager.Init();
            // Subscribed before connecting, so a reload raised during sign-in is still counted.
            Manager.TreeContentsReloaded += delegate { Reloads++; };
            Manager.EstablishConnection("127.0.0.1:" + port, Username, SignInPassword);
            // Only the right password waits for the two reloads. Any other password returns
            // straight after the sign-in attempt, without running the ten-second wait.
            if (SignInPassword == Password)
                WaitFor(() => Reloads >= 2);
        }
        // A construct that the server holds from the start.
        public T Hold<T>(T Construct) where T : AutomationConstruct
        {
            Server.Constructs.Add(Construct.ID, Construct);
            return Construct;
        }
        public void Dispose()
        {
            // Abort closes the host at once, without waiting for open sessions to close.
            Host.Abort();
        }

        // Pumps WinForms messages until the condition holds, for ten seconds at most.
        public static void WaitFor(Func<bool> Condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Pumping is what lets the WinForms timers from Answer tick. The check below repeats
            // the condition, so timing out fails the test.
            while (!Condition() && watch.Elapsed.TotalSeconds < 10)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(Condition());
        }

        // From a WinForms timer: hands the newest open form whose type has the name to Answer, once.
        public static void Answer(string FormTypeName, Action<Form> Answer)
        {
            // A WinForms timer ticks on the UI thread whenever messages are pumped, including
            // inside a modal dialog's own loop. This is how a dialog is answered while ShowDialog
            // blocks.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // Searching from the end means the most recently opened match wins, so a dialog
                // opened over another is found before its owner.
                for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
                {
                    Form form = Application.OpenForms[i];
                    if (form.GetType().Name == FormTypeName && form.Visible)
                    {
                        // Stopped before Answer runs, because Answer may open a modal form whose
                        // message loop would otherwise fire this tick again.
                        timer.Stop();
                        Answer(form);
                        return;
                    }
                }
            };
            timer.Start();
        }
        // Closes the next message box; the list gets its caption and the texts it holds.
        public static List<string> CloseMessageBox()
        {
            // Returned empty and filled only when the box closes, so read it only after the call
            // that shows the box.
            List<string> texts = new List<string>();
            Answer("MessageBoxForm", delegate(Form form)
            {
                // The caption always comes first, and the form's private string fields follow.
                texts.Add(form.Text);
                foreach (FieldInfo field in form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                    if (field.FieldType == typeof(string))
                        texts.Add((string)field.GetValue(form));
                form.Close();
            });
            return texts;
        }
        // The controls of a type on a form, in the order they were added.
        public static List<T> Find<T>(Control Parent) where T : Control
        {
            List<T> found = new List<T>();
            foreach (Control control in Parent.Controls)
            {
                if (control is T)
                    found.Add((T)control);
                // Every child is searched, including matches, so controls nested in panels are
                // found, each parent before its children.
                found.AddRange(Find<T>(control));
            }
            return found;
        }
    }
}
