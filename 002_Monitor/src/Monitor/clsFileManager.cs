/*
 * Registers the monitor executable to launch at logon by writing a .lnk shortcut into the user's
 * Startup folder, and deletes that shortcut again. Both public methods build the same shortcut
 * path and swallow every exception, so callers get no signal of failure.
 */
using System;
using System.IO;
using IWshRuntimeLibrary;

namespace Monitor
{
    public class clsFileManager
    {
        public static void AddApplicationToStartup(string pFilePath)
        {
            try
            {
                AddApplicationToStartupCreatingLink(pFilePath);
            }
            catch { }
        }
        private static bool AddApplicationToStartupCreatingLink(string pFilePath)
        {
            try
            {
                // Returns false before touching the shell when the target does not exist, so no
                // shortcut to a missing file is written.
                if (!System.IO.File.Exists(pFilePath)) { return false; }
                string mShortcutPath = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
                // When no Startup folder path is reported, the shortcut goes into an autostart
                // folder under the roaming application data, which is created if absent; the
                // remove method must use the same fallback to find it.
                if (string.IsNullOrEmpty(mShortcutPath)) { mShortcutPath = Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\autostart").FullName; }
                mShortcutPath += @"\Monitor de Documentos Fiscais.lnk";
                // The icon is expected as favicon.ico beside the executable; for
                // C:\App\Monitor.exe it becomes C:\App\favicon.ico before passing through
                // clsFunction.funcFixFilePath.
                string mIconPath = System.IO.Path.GetDirectoryName(pFilePath);
                mIconPath += @"\favicon.ico";
                mIconPath = clsFunction.funcFixFilePath(mIconPath);
                WshShell mWshShell = new WshShell();
                // Nothing reaches disk until Save, which overwrites an existing link of the same
                // name.
                IWshShortcut mShortcut = (IWshShortcut)mWshShell.CreateShortcut(mShortcutPath);
                mShortcut.TargetPath = pFilePath;
                mShortcut.Description = "Monitor de Documentos Fiscais";
                // The shortcut passes /startup as a separate argument, matching the switch the
                // installer appends to the registry Run value.
                mShortcut.Arguments = "/startup";
                mShortcut.IconLocation = mIconPath;
                mShortcut.WorkingDirectory = System.IO.Path.GetDirectoryName(pFilePath);
                mShortcut.Save();
                return true;
            }
            catch { return false; }
        }

        public static void RemoveApplicationFromStartup()
        {
            try
            {
                string mShortcutPath = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
                // Mirrors the fallback path of the add method but does not create the folder;
                // File.Delete does not throw for a file that does not exist.
                if (string.IsNullOrEmpty(mShortcutPath)) { mShortcutPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\autostart"; }
                mShortcutPath += @"\Monitor de Documentos Fiscais.lnk";
                System.IO.File.Delete(mShortcutPath);
            }
            catch { }
        }
    }
}
