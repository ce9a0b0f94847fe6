// STAND-IN for the AutoMate server, an outside program: hosts the management contract on loopback.
// Usage: AutoMate.Server.exe PORT USERNAME PASSWORD
using System;
using System.ServiceModel;
using System.Threading;

namespace AutoMate.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            ServiceHost host = ManagementService.Start(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("AutoMate server stand-in listening on {0}", host.Description.Endpoints[0].Address);
            Console.WriteLine("Runs until it is stopped (kill %1).");
            Thread.Sleep(Timeout.Infinite);
            GC.KeepAlive(host);
        }
    }
}
