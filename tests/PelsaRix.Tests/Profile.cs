using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using PelsaRix.Data.Controller;

namespace PelsaRix.Tests
{
    /// <summary>
    /// Gives each test a fresh application-data folder (Mono reads XDG_CONFIG_HOME for it), so the
    /// database, logs and caches start empty and no real profile is touched. The stand-ins are
    /// started by stubs/standins.sh.
    /// </summary>
    public abstract class Profile : IDisposable
    {
        protected Profile()
        {
            Folder = Path.Combine(Path.GetTempPath(), "pelsarix-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
            Environment.SetEnvironmentVariable("XDG_TEMPLATES_DIR", Path.Combine(Folder, "Templates"));
            Option.SetLimit(null);
        }

        protected string Folder { get; }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        /// <summary>The vendor stand-in's log of the posted log lines.</summary>
        protected static string VendorLog()
        {
            var path = Environment.GetEnvironmentVariable("VENDOR_LOG");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        /// <summary>
        /// Runs the body with the AWS SDK pointed at an S3 endpoint whose one download breaks off
        /// partway, as a dropped connection does.
        /// </summary>
        protected static async Task WithBrokenS3(Func<Task> body)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _ = Task.Run(async () =>
            {
                using (var client = await listener.AcceptTcpClientAsync())
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream);
                    while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
                    var reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 100\r\n\r\nonly a part");
                    await stream.WriteAsync(reply, 0, reply.Length);
                }
            });
            var standin = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3");
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            try
            {
                await body();
            }
            finally
            {
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", standin);
                listener.Stop();
            }
        }

        /// <summary>Gives the account a subscription at the vendor stand-in.</summary>
        protected static void Grant(string login, int id, DateTime until)
        {
            using (var client = new HttpClient())
            {
                var fields = new Dictionary<string, string> { { "login", login }, { "id", id.ToString() }, { "date", until.ToString("yyyy-MM-dd") } };
                var url = Environment.GetEnvironmentVariable("PELSARIX_SERVER") + "/standin/grant";
                client.PostAsync(url, new FormUrlEncodedContent(fields)).Result.EnsureSuccessStatusCode();
            }
        }
    }
}
