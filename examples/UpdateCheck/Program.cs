// Example of RemoteVersioner: checks the update server for a new version of DeliveryMaster and
// downloads it. Usage: UpdateCheck.exe <update URL>
using System;
using System.Threading;
using RemoteVersioner;

namespace UpdateCheck
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: UpdateCheck.exe <update URL>");
                return;
            }

            LoadChecker checker = new LoadChecker
            {
                CheckURL = args[0],
                ApplicationName = "DeliveryMaster",
                ApplicationExeName = "DeliveryMaster.exe"
            };
            Console.WriteLine("Current version: " + checker.GetCurrentVersion());

            bool available = checker.CheckNewVersion();
            Console.WriteLine(available ? "New version available: " + checker.Version : "No new version.");
            if (!available)
            {
                return;
            }

            // A failed download and the unpack step (which needs the Windows shell) end on a download thread.
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                Console.WriteLine("Update failed: " + ((Exception)e.ExceptionObject).Message);
                Environment.Exit(1);
            };
            ManualResetEvent finished = new ManualResetEvent(false);
            checker.OnProgress += e => Console.WriteLine("Downloaded " + e.Current + " of " + e.Total + " bytes");
            checker.OnFinish += () =>
            {
                Console.WriteLine("Version " + checker.Version + " installed.");
                finished.Set();
            };
            checker.DownloadNewVersion();
            finished.WaitOne();
        }
    }
}
