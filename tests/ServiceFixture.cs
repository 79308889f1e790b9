/*
 * Runs the service for integration tests the way Program assembles it, and sends JSON tasks to it
 * over HTTP. The constructor puts a test certificate with its key in CurrentUser My and in Root,
 * builds the container, licenses "lss.test" for bypass, picks a free port, and opens the host.
 * Dispose closes the host and client and removes the certificate from both stores. Post is Send
 * followed by Read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Web;
using System.Text;
using Lantevan.Lss.Logic;
using Lantevan.Lss.Logic.Authorization.ByPass;
using Lantevan.Lss.Logic.Configuration;
using Lantevan.Lss.Service;

namespace Lss.Tests
{
    /// <summary>
    /// The service as Program joins it, on 127.0.0.1 with a free port; a test certificate with its
    /// key in CurrentUser My and trusted in Root; "lss.test" licensed for bypass.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        /// <summary>
        /// The default Origin header is a host under the "lss.test" domain licensed in the
        /// constructor.
        /// </summary>
        public const string Origin = "https://www.lss.test";

        private readonly HttpClient client = new HttpClient();
        private readonly WebServiceHost host;

        public ServiceFixture()
        {
            Certificate = TestCertificates.Create("Lss Тест");
            TestCertificates.AddToMyWithKey(Certificate);
            TestCertificates.AddToStore(StoreName.Root, Certificate);

            Container = Program.CreateContainer();
            Container.Resolve<IWebsitesBypassBook>().InitializeBypassDomains(new List<LicensedWebsite> { new LicensedWebsite("lss.test", true) });

            // Port 0 lets the system choose a free port. The listener is stopped before the host
            // opens so that the port is released for it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Address = new Uri("http://127.0.0.1:" + port + "/lss/");
            host = Program.CreateHost(Container, Address);
            host.Open();
        }

        public Uri Address { get; private set; }

        public X509Certificate2 Certificate { get; private set; }

        public string CertificateBase64
        {
            get { return Convert.ToBase64String(Certificate.RawData); }
        }

        public DIContainer Container { get; private set; }

        public void Dispose()
        {
            host.Close();
            client.Dispose();
            TestCertificates.Remove(StoreName.My, Certificate);
            TestCertificates.Remove(StoreName.Root, Certificate);
        }

        public TReport Post<TReport>(string operation, object task, string origin = Origin)
        {
            return Read<TReport>(Send(operation, task, origin));
        }

        /// <summary>
        /// The report of a response; an HTTP error becomes InvalidOperationException with its body.
        /// </summary>
        public TReport Read<TReport>(HttpResponseMessage response)
        {
            // The body is read before the status is checked, so an error response can carry the
            // server's text into the exception.
            string body = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
            {
                // Turning the error body into the message lets tests assert on the service's own
                // error text.
                throw new InvalidOperationException(body);
            }
            var serializer = new DataContractJsonSerializer(typeof(TReport));
            return (TReport)serializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(body)));
        }

        public HttpResponseMessage Send(string operation, object task, string origin = Origin)
        {
            var stream = new MemoryStream();
            // The task is serialized with its runtime type, because a serializer for object would
            // not know the task's data contract.
            new DataContractJsonSerializer(task.GetType()).WriteObject(stream, task);
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(Address, operation))
            {
                Content = new ByteArrayContent(stream.ToArray())
            };
            request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            // Tests can pass another origin to see how the service treats a site that is not
            // licensed.
            request.Headers.Add("Origin", origin);
            return client.SendAsync(request).Result;
        }
    }
}
