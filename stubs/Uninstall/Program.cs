// Stand-in for installutil's uninstall (installutil /u /Key=Value ASSEMBLY). Mono's installutil hands
// the installer no /Key=Value parameters, and Mono's Installer.Uninstall never reaches
// OnBeforeUninstall; like Windows' installutil, this host gives each [RunInstaller(true)] installer
// a Context holding the parameters, then runs its uninstall steps, called by name as Mono's
// installutil calls them.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.Reflection;

namespace Uninstall
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var assembly = Assembly.LoadFrom(args.Last());
            foreach (var type in assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Installer))))
            {
                var runInstaller = type.GetCustomAttribute<RunInstallerAttribute>();
                if (runInstaller == null || !runInstaller.RunInstaller) continue;

                var installer = (Installer)Activator.CreateInstance(type);
                installer.Context = new InstallContext();
                foreach (var parameter in args.Take(args.Length - 1).Select(a => a.TrimStart('/', '-').Split(new[] { '=' }, 2)))
                {
                    installer.Context.Parameters[parameter[0]] = parameter.Length > 1 ? parameter[1] : "";
                }
                var state = new Hashtable();
                foreach (var step in new[] { "OnBeforeUninstall", "OnAfterUninstall" })
                {
                    Console.WriteLine(type.Name + "." + step);
                    typeof(Installer).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, new object[] { state });
                }
            }
        }
    }
}
