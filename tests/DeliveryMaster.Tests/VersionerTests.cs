/*
 * Tests LoadChecker against a small update server built on HttpListener on a free loopback port.
 * CheckNewVersion reads version.txt under CheckURL and compares it with the version.txt beside the
 * LoadChecker assembly. It keeps the served text in Version, and DownloadNewVersion uses it
 * afterwards to fetch the archive. The second test swaps in a SynchronizationContext that drops
 * posted callbacks, so the download's completion never runs, and it restores the old context
 * afterwards.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using RemoteVersioner;
using Xunit;

namespace DeliveryMaster.Tests
{
    public class VersionerTests
    {
        /// <summary>An update server on 127.0.0.1 that answers version.txt with the served version and any other path with a few bytes.</summary>
        private static HttpListener Serve(int port, string served)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // One background thread answers one request at a time and does not keep the test
            // process alive.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        // GetContext blocks until a request arrives; once the listener is stopped
                        // it throws, and the catch ends the thread.
                        HttpListenerContext context = listener.GetContext();
                        // The trailing "\r\n" makes the checker cope with a line break after the
                        // version.
                        byte[] body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == "/updates/version.txt" ? served + "\r\n" : "PK");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        /// <summary>Keeps the download's completion (the unpacking through the Windows shell) from running.</summary>
        private class HeldContext : SynchronizationContext
        {
            /// <summary>
            /// Every posted callback is dropped, so nothing queued through this context ever runs.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
            }
        }

        [Fact]
        public void CheckNewVersionComparesTheServedVersionWithTheLocalOne()
        {
            int port = RemoteTests.FreePort();
            HttpListener listener = Serve(port, "3.1");

            // LoadChecker reads version.txt beside its own assembly.
            string local = Path.Combine(Path.GetDirectoryName(typeof(LoadChecker).Assembly.Location), "version.txt");
            // 3.0 is below the served 3.1, so an update is expected.
            File.WriteAllText(local, "3.0");
            try
            {
                var checker = new LoadChecker { CheckURL = "http://127.0.0.1:" + port + "/updates" };
                Assert.True(checker.CheckNewVersion());
                // Version holds the served text without its trailing line break.
                Assert.Equal("3.1", checker.Version);

                // Equal versions mean no update.
                File.WriteAllText(local, "3.1");
                Assert.False(new LoadChecker { CheckURL = "http://127.0.0.1:" + port + "/updates" }.CheckNewVersion());
            }
            finally
            {
                listener.Stop();
                File.Delete(local);
            }
        }

        [Fact]
        public void DownloadNewVersionKeepsTheArchiveInItsFolder()
        {
            int port = RemoteTests.FreePort();
            string application = "versioner-" + Guid.NewGuid().ToString("N");
            // The served version contains a "../" step, and the assertions check that the archive
            // still lands inside the application's folder.
            HttpListener listener = Serve(port, "../" + application);
            string folder = Path.Combine(Path.GetTempPath(), application);
            // The current context is kept so it can be restored in finally.
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new HeldContext());
            try
            {
                // ApplicationName names both the folder under the temp path and the archive file.
                var checker = new LoadChecker { CheckURL = "http://127.0.0.1:" + port + "/updates", ApplicationName = application };
                Assert.True(checker.CheckNewVersion());

                checker.DownloadNewVersion();

                Assert.True(File.Exists(Path.Combine(folder, application + ".zip")));
                // folder + ".zip" is where the archive would sit if the "../" step were followed.
                Assert.False(File.Exists(folder + ".zip"));
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
                listener.Stop();
                Directory.Delete(folder, true);
                // File.Delete does not throw when the file is missing, so this cleanup also runs
                // in the normal case.
                File.Delete(folder + ".zip");
            }
        }
    }
}
