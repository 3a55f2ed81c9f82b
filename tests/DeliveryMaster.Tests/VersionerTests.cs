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
        [Fact]
        public void CheckNewVersionComparesTheServedVersionWithTheLocalOne()
        {
            string served = "3.1";
            var listener = new HttpListener();
            int port = RemoteTests.FreePort();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = listener.GetContext();
                        byte[] body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == "/updates/version.txt" ? served + "\r\n" : "");
                        context.Response.StatusCode = body.Length > 0 ? 200 : 404;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            }) { IsBackground = true }.Start();

            // LoadChecker reads version.txt beside its own assembly.
            string local = Path.Combine(Path.GetDirectoryName(typeof(LoadChecker).Assembly.Location), "version.txt");
            File.WriteAllText(local, "3.0");
            try
            {
                var checker = new LoadChecker { CheckURL = "http://127.0.0.1:" + port + "/updates" };
                Assert.True(checker.CheckNewVersion());
                Assert.Equal("3.1", checker.Version);

                File.WriteAllText(local, "3.1");
                Assert.False(new LoadChecker { CheckURL = "http://127.0.0.1:" + port + "/updates" }.CheckNewVersion());
            }
            finally
            {
                listener.Stop();
                File.Delete(local);
            }
        }
    }
}
