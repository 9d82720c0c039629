/*
 * Maintains a "MonitorDFe" value under the Windows Run key so the given command line starts at
 * logon, and removes it again. funcGetRegisterKey chooses the key on each call from the caller's
 * role, so add and remove reach the same value only when both run under the same role. All
 * failures are swallowed.
 */
using Microsoft.Win32;
using System;
using System.Security.Principal;

namespace Monitor
{
    public class clsStartUpManager
    {
        private const string _RegtrPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        public static void RemoveApplicationFromStartup()
        {
            try
            {
                RegistryKey mRegister = funcGetRegisterKey(_RegtrPath);
                // DeleteValue throws when the value is absent, and the catch absorbs that.
                mRegister.DeleteValue("MonitorDFe");
            }
            catch { }
        }

        public static void AddApplicationToStartup(string pFilePath)
        {
            try
            {
                RegistryKey mRegisterPath = funcGetRegisterKey(_RegtrPath);
                if (mRegisterPath == null) { return; }

                // The value is written only when it is missing or differs from pFilePath; a stored
                // "C:\Old\Monitor.exe" is replaced, while an identical string is left untouched.
                object mRegKey = mRegisterPath.GetValue("MonitorDFe");
                if (mRegKey == null)
                {
                    mRegisterPath.SetValue("MonitorDFe", pFilePath);
                    return;
                }
                if (!mRegKey.Equals(pFilePath))
                {
                    mRegisterPath.SetValue("MonitorDFe", pFilePath);
                    return;
                }
            }
            catch { }
        }

        private static RegistryKey funcGetRegisterKey(string pRegisterPath)
        {
            RegistryKey mRegPath = null;
            try
            {
                // Administrators get the machine-wide Run key in HKLM and other users the per-user
                // key in HKCU; both are opened writable.
                if (IsUserAdministrator())
                {
                    mRegPath = Registry.LocalMachine.OpenSubKey(pRegisterPath, true);
                }
                else
                {
                    mRegPath = Registry.CurrentUser.OpenSubKey(pRegisterPath, true);
                }
            }
            catch
            {
                mRegPath = null;
            }
            if (mRegPath != null) { return mRegPath; }

            // If opening failed or yielded null, the per-user key is created or opened, so a
            // non-null result from this fallback lies under HKCU.
            try
            {
                mRegPath = Registry.CurrentUser.CreateSubKey(pRegisterPath);
            }
            catch
            {
                mRegPath = null;
            }

            return mRegPath;
        }

        /// <summary>
        /// Any failure to read the current identity counts as not administrator, which sends
        /// funcGetRegisterKey to HKCU.
        /// </summary>
        private static bool IsUserAdministrator()
        {
            try
            {
                WindowsIdentity mIdentity = WindowsIdentity.GetCurrent();
                WindowsPrincipal mPrincipal = new WindowsPrincipal(mIdentity);
                return mPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException) { return false; }
            catch (Exception) { return false; }
        }
    }
}
