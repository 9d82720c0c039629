/*
 * Static helpers that tidy backslashes in file paths and keep string settings in a registry key
 * built from the executing assembly's company and title. Reads prefer the machine-wide hive when
 * asked, then the user hive; global writes go to both hives.
 */
using System;
using System.Reflection;
using Microsoft.Win32;

namespace Monitor
{
    public static class clsFunction
    {
        /// <summary>
        /// Each of the first two passes turns every pair of backslashes into one, so a run of four
        /// backslashes ends as one: four to two, then two to one.
        /// </summary>
        public static string funcFixFilePath(string FilePath)
        {
            string FixedPath;

            FixedPath = FilePath.Replace("\\\\", "\\").Replace("\\\\", "\\").Replace("\\", "\\");

            return FixedPath;
        }

        public static string funcGetRegisterValue(string pParameter, bool pGlobal)
        {
            string registerpath;
            string registergetvalue = string.Empty;

            registerpath = funcGetRegisterPath();

            // If the machine key exists, its value is returned even when that value is absent
            // (null), and the user hive is never read.
            if (pGlobal)
            {
                try
                {
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(registerpath, false);
                    if (key != null)
                    {
                        // A value that is not a string makes the cast throw; the catch then sends
                        // a global read on to the user hive.
                        return (string)key.GetValue(pParameter);
                    }
                }
                catch
                {
                    registergetvalue = string.Empty;
                }
            }

            try
            {
                // Returns null for a missing value, and an empty string for a missing key or any
                // exception.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(registerpath, true);
                if (key != null)
                {
                    return (string)key.GetValue(pParameter);
                }
            }
            catch
            {
                registergetvalue = string.Empty;
            }

            return registergetvalue;
        }

        public static void funcSetRegisterValue(string pParameter, string pValue, bool pGlobal)
        {
            string registerpath = funcGetRegisterPath();

            // A global write also writes the user hive below, so both hives get the same value;
            // failures are swallowed without notice.
            if (pGlobal)
            {
                try
                {
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(registerpath, true);
                    if (key == null) 
                    {
                        key = Registry.LocalMachine.CreateSubKey(registerpath);
                    }
                    key.SetValue(pParameter, pValue);
                }
                catch { }
            }

            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(registerpath, true);
                if (key == null)
                {
                    key = Registry.CurrentUser.CreateSubKey(registerpath);
                }
                key.SetValue(pParameter, pValue);
            }
            catch { }
        }

        private static string funcGetRegisterPath()
        {
            string registerpath = string.Empty;

            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();

                var ascompany = (AssemblyCompanyAttribute)funcGetAttribute(assembly, typeof(AssemblyCompanyAttribute));
                var astitle = (AssemblyTitleAttribute)funcGetAttribute(assembly, typeof(AssemblyTitleAttribute));

                // Without an AssemblyTitle attribute, the assembly's simple name is used.
                string title = astitle != null ? astitle.Title : assembly.GetName().Name;
                string company = ascompany != null ? ascompany.Company : "";

                // A company of "Acme" and a title of "Monitor" give
                // Software\Acme\Monitor\SLFProfile; with no company the company level is left out.
                registerpath = !string.IsNullOrEmpty(company) ? string.Format(@"Software\{0}\{1}\SLFProfile", company, title) : string.Format(@"Software\{0}\SLFProfile", title);
            }
            catch 
            {
                registerpath = @"Software\Northwind Systems\Monitor DFe\SLFProfile";
            }
            return registerpath;
        }

        /// <summary>
        /// Returns the first attribute of the type, ignoring inherited ones, or null when there is
        /// none.
        /// </summary>
        private static Attribute funcGetAttribute(Assembly assembly, Type attributeType)
        {
            Object[] attribs = assembly.GetCustomAttributes(attributeType, false);
            if (attribs.Length == 0)
                return null;

            return (Attribute)attribs[0];
        }
    }
}
