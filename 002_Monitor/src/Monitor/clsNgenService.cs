/*
 * Asks the .NET Native Image Generator to precompile two executables in the application folder. It
 * uses the ngen.exe that sits beside the running runtime and starts it without waiting. The two
 * installs may therefore overlap, and their outcome is never checked.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Monitor
{
    public class clsNgenService
    {
        public static void funcExecuteNgenProcess(string pAppFolder)
        {
            if (string.IsNullOrEmpty(pAppFolder)) { return; }

            funcExecuteNgenItem(pAppFolder, "monitor.exe");
            funcExecuteNgenItem(pAppFolder, "fiscal_io_service.exe");
        }

        private static void funcExecuteNgenItem(string pAppFolder, string pFileName)
        {
            string mRuntimeFolder = RuntimeEnvironment.GetRuntimeDirectory();
            mRuntimeFolder = clsFunction.funcFixFilePath(mRuntimeFolder + "\\ngen.exe");
            // Returns quietly when this runtime has no ngen.exe, and also when the named
            // executable is absent from the folder.
            if (!File.Exists(mRuntimeFolder)) { return; }

            string mExePath = clsFunction.funcFixFilePath(pAppFolder + "\\" + pFileName);
            if (!File.Exists(mExePath)) { return; }

            Process.Start(new ProcessStartInfo
            {
                FileName = mRuntimeFolder,
                Arguments = "Install \"" + mExePath + "\"",
                UseShellExecute = false,
                CreateNoWindow = true
            });
        }
    }
}
