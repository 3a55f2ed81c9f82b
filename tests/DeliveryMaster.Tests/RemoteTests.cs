/*
 * Runs the generated SOAP client ServiceSoapClient against a BrivevioServer hosted in the test on
 * a loopback port. It checks that SaveFile stores the bytes under a subfolder named by the first
 * argument and returns their count. It also checks that calling an address with no listener throws
 * a CommunicationException. FreePort is also used by VersionerTests.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using BrivevioService;
using DeliveryMaster.Remote.BrivevioServiceReference;
using Xunit;

namespace DeliveryMaster.Tests
{
    public class RemoteTests
    {
        internal static int FreePort()
        {
            // Port 0 lets the operating system pick an unused port, which is only known after
            // Start.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener is stopped so that the caller can bind the same port.
            listener.Stop();
            return port;
        }

        [Fact]
        public void SaveFileUploadsTheWholeFile()
        {
            // A new GUID folder per run keeps runs from sharing files.
            string folder = Path.Combine(Path.GetTempPath(), "brivevio-" + Guid.NewGuid().ToString("N"));
            var server = new BrivevioServer(FreePort(), folder);
            server.Start();
            try
            {
                // 70000 random bytes, with seed 1 so every run sends the same data.
                byte[] data = new byte[70000];
                new Random(1).NextBytes(data);
                // Built as the Orders tab builds it.
                var client = new ServiceSoapClient(new BasicHttpBinding(), new EndpointAddress(server.Url));

                int result = client.SaveFile("branch1", "secret", "10000123.pdf", data);

                // SaveFile answers with the number of bytes it stored.
                Assert.Equal(data.Length, result);
                // The file is written as folder/branch1/10000123.pdf, byte for byte.
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(folder, "branch1", "10000123.pdf")));
            }
            finally
            {
                server.Stop();
                // The recursive delete also removes the branch1 subfolder.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SaveFileToAWrongAddressFails()
        {
            // A freshly picked free port has no server, so the call cannot connect.
            var client = new ServiceSoapClient(new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1:" + FreePort() + "/Service.asmx"));

            Assert.ThrowsAny<CommunicationException>(() => client.SaveFile("branch1", "secret", "a.pdf", new byte[] { 1 }));
        }
    }
}
