using System;
using System.IO;

namespace util.fiscal.io
{
    /// <summary>
    /// The data folder and the files kept in it. The folder is the environment variable
    /// FISCALIO_DATA_FOLDER when set, else "Fiscal.io" under the user's local application data.
    /// </summary>
    public class clsFileManager
    {
        public const string DATA_FOLDER_VARIABLE = "FISCALIO_DATA_FOLDER";

        /// <summary>
        /// The data folder, or the folder pSubFolder inside it; created when missing.
        /// </summary>
        public string funcGetFolderPath(string pSubFolder)
        {
            var varFolder = Environment.GetEnvironmentVariable(DATA_FOLDER_VARIABLE);
            if (clsFunction.IsEmpty(varFolder))
            {
                varFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Fiscal.io");
            }
            if (!clsFunction.IsEmpty(pSubFolder))
            {
                varFolder = Path.Combine(varFolder, pSubFolder);
            }
            return funcCreateIfNotExist(varFolder);
        }

        public string funcGetSqlLiteZalnolixName()
        {
            return Path.Combine(funcGetFolderPath(""), "zalsariadba.db");
        }

        public string funcGetSqlSrvLocZalnolixName()
        {
            return Path.Combine(funcGetFolderPath(""), "zalsariadba.mdf");
        }

        /// <summary>
        /// The copy of the schema script that a database has run, one folder a database guid. Its
        /// file name is also the code of the parameter row that marks the script as done.
        /// </summary>
        public string funcGetSqlScriptFilePath(string pZalnolixGuid)
        {
            return Path.Combine(funcGetFolderPath(pZalnolixGuid), "SqlScript.xml");
        }

        public string funcGetZalnolixConfigFile()
        {
            return Path.Combine(funcGetFolderPath(""), "ZalnolixConfig.json");
        }

        public string funcCreateIfNotExist(string pFolderPath)
        {
            pFolderPath = clsFunction.funcFixFilePath(pFolderPath);
            if (!clsFunction.IsEmpty(pFolderPath) && !Directory.Exists(pFolderPath))
            {
                Directory.CreateDirectory(pFolderPath);
            }
            return pFolderPath;
        }

        /// <summary>
        /// True when a file can be written to and read back from the folder; with pCreate the
        /// folder is created first when missing.
        /// </summary>
        public bool funcHasAccessToReadWrite(string pFolderPath, bool pCreate)
        {
            try
            {
                if (pCreate)
                {
                    funcCreateIfNotExist(pFolderPath);
                }
                var varFile = Path.Combine(pFolderPath, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(varFile, "ok");
                var varRead = File.ReadAllText(varFile);
                File.Delete(varFile);
                return varRead == "ok";
            }
            catch
            {
                return false;
            }
        }
    }
}
