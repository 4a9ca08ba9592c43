using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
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
