// Stand-in for the Brivevio web service: answers the SOAP 1.1 operations DeliveryMaster calls
// (namespace http://tempuri.org/) over plain HTTP on 127.0.0.1. SaveFile stores the file under the
// given folder and answers its size; InsertDelivery stores the delivery element and answers its id.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace BrivevioService
{
    public class BrivevioServer
    {
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string ServiceNamespace = "http://tempuri.org/";

        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;
        private int lastDeliveryId;

        public BrivevioServer(int port, string folder)
        {
            this.folder = folder;
            Url = "http://127.0.0.1:" + port + "/Service.asmx";
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public string Url { get; private set; }

        public void Start()
        {
            Directory.CreateDirectory(folder);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string result;
            string operation = "";
            try
            {
                XmlDocument envelope = new XmlDocument();
                envelope.Load(context.Request.InputStream);
                XmlNamespaceManager ns = new XmlNamespaceManager(envelope.NameTable);
                ns.AddNamespace("s", SoapNamespace);
                XmlElement request = (XmlElement)envelope.SelectSingleNode("/s:Envelope/s:Body/*", ns);
                operation = request.LocalName;
                if (operation == "SaveFile")
                {
                    result = SaveFile(Text(request, "userName"), Text(request, "fileName"), Convert.FromBase64String(Text(request, "fileData"))).ToString();
                }
                else if (operation == "InsertDelivery")
                {
                    result = InsertDelivery(request);
                }
                else
                {
                    // Only SaveFile and InsertDelivery are answered here. Every other operation
                    // that the ServiceSoap contract declares, such as GetDeliveryDetails or
                    // CheckSys, gets a SOAP fault with HTTP 500 in this stub instead of the result
                    // that contract declares for it.
                    throw new InvalidOperationException("Unknown operation " + operation);
                }
            }
            catch (Exception ex)
            {
                Write(context, 500, "<s:Fault><faultcode>s:Client</faultcode><faultstring>" + Escape(ex.Message) + "</faultstring></s:Fault>");
                return;
            }
            Write(context, 200, "<" + operation + "Response xmlns=\"" + ServiceNamespace + "\"><" + operation + "Result>" + Escape(result) + "</" + operation + "Result></" + operation + "Response>");
        }

        private int SaveFile(string userName, string fileName, byte[] data)
        {
            string userFolder = Path.Combine(folder, Path.GetFileName(userName));
            Directory.CreateDirectory(userFolder);
            File.WriteAllBytes(Path.Combine(userFolder, Path.GetFileName(fileName)), data);
            return data.Length;
        }

        private string InsertDelivery(XmlElement request)
        {
            XmlElement delivery = null;
            foreach (XmlNode node in request.ChildNodes)
            {
                if (node is XmlElement)
                {
                    delivery = (XmlElement)node;
                }
            }
            if (delivery == null)
            {
                throw new InvalidOperationException("No delivery element");
            }
            string id = Interlocked.Increment(ref lastDeliveryId).ToString();
            string deliveries = Path.Combine(folder, "deliveries");
            Directory.CreateDirectory(deliveries);
            File.WriteAllText(Path.Combine(deliveries, id + ".xml"), delivery.OuterXml);
            return id;
        }

        private static string Text(XmlElement request, string name)
        {
            XmlNode node = request.SelectSingleNode("*[local-name()='" + name + "']");
            return node == null ? "" : node.InnerText;
        }

        private static string Escape(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }

        private static void Write(HttpListenerContext context, int status, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"" + SoapNamespace + "\"><s:Body>" + body + "</s:Body></s:Envelope>");
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
