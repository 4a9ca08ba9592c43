using System;
using System.IO;
using PelsaRix.Data.Controller;

namespace PelsaRix.Tests
{
    /// <summary>
    /// Gives each test a fresh application-data folder (Mono reads XDG_CONFIG_HOME for it), so the
    /// database, logs and caches start empty and no real profile is touched.
    /// </summary>
    public abstract class Profile
    {
        protected Profile()
        {
            var folder = Path.Combine(Path.GetTempPath(), "pelsarix-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            Environment.SetEnvironmentVariable("XDG_TEMPLATES_DIR", Path.Combine(folder, "Templates"));
            Option.SetLimit(null);
        }
    }
}
