// Stand-in for the installer host (Windows Installer / .NET Framework's InstallUtil) that runs the monitor's
// custom action: it runs an assembly's [RunInstaller(true)] installers with the calls and the Context that host
// gives them (Install then Commit with its events; /u: Uninstall; /name=value as Context.Parameters["name"]).
// Mono's installutil.exe cannot do this: it rejects /name=value parameters, leaves Installer.Context null, and
// on /u calls Install instead of Uninstall. This is the entry point of stubs.exe.
// Usage: mono stubs.exe [/u] [/name=value ...] Assembly.dll
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;

namespace stubs
{
    public static class clsProgram
    {
        public static int Main(string[] pArgs)
        {
            bool varUninstall = false;
            string varAssembly = null;
            var varContext = new InstallContext(null, new[] { "LogToConsole=true" });
            foreach (string varArg in pArgs)
            {
                string varLower = varArg.ToLowerInvariant();
                if (varLower == "/u" || varLower == "/uninstall" || varLower == "-u") { varUninstall = true; continue; }
                if (varLower.EndsWith(".dll") || varLower.EndsWith(".exe")) { varAssembly = varArg; continue; }
                if (varArg.StartsWith("/") || varArg.StartsWith("-"))
                {
                    int varEqual = varArg.IndexOf('=');
                    if (varEqual < 0) { varContext.Parameters[varArg.Substring(1)] = "true"; }
                    else { varContext.Parameters[varArg.Substring(1, varEqual - 1)] = varArg.Substring(varEqual + 1); }
                    continue;
                }
                Console.Error.WriteLine("Unknown argument " + varArg);
                return 1;
            }
            if (varAssembly == null)
            {
                Console.Error.WriteLine("Usage: stubs.exe [/u] [/name=value ...] Assembly.dll");
                return 1;
            }
            Assembly varLoaded = Assembly.LoadFrom(Path.GetFullPath(varAssembly));
            foreach (Type varType in varLoaded.GetTypes().Where(t => t.IsSubclassOf(typeof(Installer)) && !t.IsAbstract))
            {
                var varRun = (RunInstallerAttribute)Attribute.GetCustomAttribute(varType, typeof(RunInstallerAttribute));
                if (varRun == null || !varRun.RunInstaller) { continue; }
                var varInstaller = (Installer)Activator.CreateInstance(varType);
                varInstaller.Context = varContext;
                var varState = new Hashtable();
                Console.WriteLine((varUninstall ? "Uninstall " : "Install ") + varType.FullName);
                if (varUninstall)
                {
                    funcCall(varInstaller, "OnBeforeUninstall", varState);
                    varInstaller.Uninstall(varState);
                    funcCall(varInstaller, "OnAfterUninstall", varState);
                }
                else
                {
                    funcCall(varInstaller, "OnBeforeInstall", varState);
                    varInstaller.Install(varState);
                    funcCall(varInstaller, "OnAfterInstall", varState);
                    // Mono's Installer.Commit raises no events, so the host raises them as Mono's installutil does.
                    funcCall(varInstaller, "OnCommitting", varState);
                    varInstaller.Commit(varState);
                    funcCall(varInstaller, "OnCommitted", varState);
                }
            }
            return 0;
        }

        private static void funcCall(Installer pInstaller, string pMethod, IDictionary pState)
        {
            typeof(Installer).GetMethod(pMethod, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pInstaller, new object[] { pState });
        }
    }
}
