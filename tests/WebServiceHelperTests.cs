/*
 * Tests WebServiceHelper. GetClientIp runs in a separate AppDomain three ways: inside a WCF call
 * over loopback, under a hand-built ASP.NET HttpContext, and with neither. Log runs against a
 * python3 script on port 14330, whose temp-file lines must match one stored-procedure call per Log
 * call, in order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Web;
using System.Web.Hosting;
using Xunit;

namespace SMSPanel.WebServiceQueue.Tests
{
    /// <summary>
    /// Contract hosted in the test so GetClientIp runs inside a real WCF operation.
    /// </summary>
    [ServiceContract]
    public interface IClientIpService
    {
        [OperationContract]
        string GetClientIp();
    }

    public class ClientIpService : IClientIpService
    {
        public string GetClientIp() => WebServiceHelper.GetClientIp();
    }

    public class RemoteWorkerRequest : SimpleWorkerRequest
    {
        /// <summary>
        /// Root app path, base directory as physical path, empty page and query, output discarded.
        /// </summary>
        public RemoteWorkerRequest() : base("/", AppDomain.CurrentDomain.BaseDirectory, "", "", TextWriter.Null) { }

        public override string GetRemoteAddress() => "192.0.2.7";
    }

    public class WebServiceHelperTests
    {
        [Fact]
        public void GetClientIpReadsWcfThenAspNetElseEmpty()
        {
            // Mono's WCF leaves a completed TransactionScope and System.Web swaps the config system,
            // so this runs in a domain of its own.
            var domain = AppDomain.CreateDomain("GetClientIp", null, AppDomain.CurrentDomain.SetupInformation);
            // DoCallBack cannot return values, so the callback passes its results back through
            // SetData under "ips".
            domain.DoCallBack(GetClientIpBranches);
            Assert.Equal(new[] { "127.0.0.1", "192.0.2.7", "" }, (string[])domain.GetData("ips"));
            AppDomain.Unload(domain);
        }

        private static void GetClientIpBranches()
        {
            string wcf;
            var address = new Uri("http://127.0.0.1:18080/");
            using (var host = new ServiceHost(typeof(ClientIpService), address))
            {
                host.AddServiceEndpoint(typeof(IClientIpService), new BasicHttpBinding(), "");
                host.Open();
                var factory = new ChannelFactory<IClientIpService>(new BasicHttpBinding(), new EndpointAddress(address));
                // The client calls over loopback, so the service side expects 127.0.0.1.
                wcf = factory.CreateChannel().GetClientIp();
                factory.Close();
            }

            // Installs a request for the second call, then clears it so the third call, outside
            // both WCF and ASP.NET, expects an empty string.
            HttpContext.Current = new HttpContext(new RemoteWorkerRequest());
            var aspNet = WebServiceHelper.GetClientIp();
            HttpContext.Current = null;
            AppDomain.CurrentDomain.SetData("ips", new[] { wcf, aspNet, WebServiceHelper.GetClientIp() });
        }

        [Fact]
        public void LogCallsTheProcedureWithEveryValueOrNull()
        {
            var table = Path.GetTempFileName();
            var stub = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/sqlserver.py");
            // Passes the port and temp file path; output is redirected so its first line can be
            // awaited.
            var start = new ProcessStartInfo("python3", $"\"{stub}\" 14330 \"{table}\"") { UseShellExecute = false, RedirectStandardOutput = true };
            var id = Guid.NewGuid();
            using (var server = Process.Start(start))
            {
                // Blocks until the script prints a line, so Log runs only after that.
                server.StandardOutput.ReadLine();
                try
                {
                    WebServiceHelper.Log("user", "Send", 42, "192.0.2.7", "sent", id);
                    // Omits description and id; the expected second row has ip, globalUniqueId and
                    // description all null.
                    WebServiceHelper.Log("user", "Send", 7, null);
                }
                finally
                {
                    // Kill sits in finally so the script stops even if a Log call throws.
                    server.Kill();
                }
            }

            var call = "{\"proc\": \"dbo.uspWebServiceLog_Insert_New\", \"params\": {\"@username\": \"user\", \"@methodName\": \"Send\", \"@duration\": ";
            Assert.Equal(new[]
            {
                call + "42, \"@ip\": \"192.0.2.7\", \"@globalUniqueId\": \"" + id + "\", \"@description\": \"sent\"}}",
                call + "7, \"@ip\": null, \"@globalUniqueId\": null, \"@description\": null}}"
            }, File.ReadAllLines(table));
        }
    }
}
