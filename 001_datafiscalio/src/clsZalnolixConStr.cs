/*
 * Stores database connection profiles (ZalnolixConStrModel) in a JSON file and copies the selected
 * one into the default Configuration. funcLoadZalnolixConfigBuffer reads the file, fills missing
 * defaults and returns profiles with user ID and password decrypted. Save and delete load that
 * list, change it, encrypt those two fields again and rewrite the whole file. ZalnolixConStr stays
 * encrypted both in memory and on disk. The single-profile save and the delete check varLoadFailed
 * right after loading, so they do not write over a file that failed to load. Save errors come back
 * inside clsReturn rather than being thrown.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using System.IO;

using Microsoft.Win32;

using Newtonsoft.Json;

using util.fiscal.io;

namespace data.fiscal.io
{
    /****************************************************************************************************/
    public class ZalnolixConStrModel : ICloneable
    {
        public string ZalnolixGuid { get; set; }
        public string ZalnolixDesc { get; set; }
        public string ZalnolixType { get; set; }
        public string ZalnolixName { get; set; }
        public string ZalnolixServer { get; set; }
        public string ZalnolixPort { get; set; }
        public string ZalnolixService { get; set; }
        public string ZalnolixUserId { get; set; }
        public string ZalnolixPassword { get; set; }
        public string ZalnolixAddStr { get; set; }
        public string ZalnolixConStr { get; set; }
        public string ZalnolixFileStore { get; set; }
        public string ZalnolixFileFolder { get; set; }

        public ZalnolixConStrModel GetClone()
        {
            // MemberwiseClone copies the string references. Because strings are immutable, setting
            // a property on the copy leaves the original untouched.
            return (ZalnolixConStrModel)this.MemberwiseClone();
        }

        Object ICloneable.Clone()
        {
            return (ZalnolixConStrModel)this.MemberwiseClone();
        }
    }

    /**********************************************************************************************************/
    public class clsZalnolixConStr
    {
        /// <summary>
        /// One per instance; encrypts and decrypts the user ID, password and connection string.
        /// </summary>
        private clsSecurity varclsSecurity = new clsSecurity();
        /// <summary>
        /// Static and shared by every instance; supplies the path of the profile file.
        /// </summary>
        private static clsFileManager varclsFileManager = new clsFileManager();
        /// <summary>
        /// Set by each load and read by save and delete right after their own load, so those checks
        /// see the result of that load.
        /// </summary>
        private Boolean varLoadFailed = false;

        /**********************************************************************************************************/
        #region [ Definições ]

        /// <summary>
        /// Função que grava a configuração no registro do usuário.
        /// </summary>
        /// <returns>clsReturn</returns>
        public clsReturn funcSaveZalnolixConfigRegedit(ZalnolixConStrModel pclsModel)
        {
            // Writes each property of the model as a registry value named after the property. It
            // calls funcSetRegisterValue once with true and once with false for every value.
            clsReturn varclsReturn = new clsReturn();
            try
            {
                // aqui grava no regedit do usuario
                foreach (ObjFieldBuffer varObjFieldBuffer in clsObjectBuffer.funcGet(typeof(ZalnolixConStrModel)).Fields)
                {
                    // The cast assumes each listed field is a string, which holds for this model.
                    // A null value is stored as an empty string.
                    String varValue = (String)varObjFieldBuffer.Property.GetValue(pclsModel);
                    if (varValue == null)
                    {
                        varValue = String.Empty;
                    }

                    // Names are compared to lower-case literals with the extra true flag. The two
                    // credential fields are excluded, so they are never written to the registry.
                    if (clsFunction.IsEqual(varObjFieldBuffer.Name, "zalnolixuserid", true)
                        || clsFunction.IsEqual(varObjFieldBuffer.Name, "zalnolixpassword", true)
                        )
                    {
                        continue;
                    }

                    Boolean varResult1 = clsFunction.funcSetRegisterValue(varObjFieldBuffer.Name, varValue, true);
                    Boolean varResult2 = clsFunction.funcSetRegisterValue(varObjFieldBuffer.Name, varValue, false);

                }
            }
            catch (Exception varErr)
            {
                // An exception stops the loop, so values after the one that failed are not
                // written.
                varclsReturn.AddException(varErr);
            }

            return varclsReturn;
        }

        /**********************************************************************************************************/
        public clsReturn funcResetZalnolixConfigBuffer()
        {
            // resetar a leitura do database armazenado...
            clsReturn varclsReturn = new clsReturn();
            try
            {
                List<ZalnolixConStrModel> varclsConfigList = new List<ZalnolixConStrModel>();

                String varFile = varclsFileManager.funcGetZalnolixConfigFile();
                // Serializing an empty list writes the text [], which the loader reads back as
                // zero profiles without marking a failure.
                String varValue = JsonConvert.SerializeObject(varclsConfigList);

                if (File.Exists(varFile))
                {
                    // The old file is removed and a new one created with the serialized text. The
                    // loader treats a missing file as an empty list.
                    File.Delete(varFile);
                }

                using (StreamWriter sw = File.CreateText(varFile))
                {
                    sw.Write(varValue);
                }
            }
            catch (Exception varErr)
            {
                varclsReturn.AddException(varErr);
            }

            return varclsReturn;
        }

        /**********************************************************************************************************/
        public clsReturn funcSaveZalnolixConfigBuffer(Configuration pclsConfig, String pZalnolixConStrPlainText, Boolean pJustIfNotExit)
        {
            // Maps the Configuration onto a new profile; the configuration's ZalnolixConStr goes
            // to ZalnolixAddStr. No ZalnolixGuid is set, so the save below creates a new
            // identifier unless an existing profile matches.
            ZalnolixConStrModel varclsModel = new ZalnolixConStrModel
            {
                ZalnolixServer = pclsConfig.ZalnolixServer,
                ZalnolixPort = pclsConfig.ZalnolixPort,
                ZalnolixDesc = pclsConfig.ZalnolixDesc,
                ZalnolixType = pclsConfig.ZalnolixType,
                ZalnolixName = pclsConfig.ZalnolixName,
                ZalnolixService = pclsConfig.ZalnolixService,
                ZalnolixUserId = pclsConfig.ZalnolixUserId,
                ZalnolixPassword = pclsConfig.ZalnolixPassword,
                ZalnolixAddStr = pclsConfig.ZalnolixConStr
            };

            // The plain connection string is encrypted because profiles hold ZalnolixConStr
            // encrypted. The configuration's password is decrypted because the overload below
            // encrypts every password before writing.
            varclsModel.ZalnolixConStr = varclsSecurity.funcEncryptTextSymetric(pZalnolixConStrPlainText, false);
            varclsModel.ZalnolixPassword = varclsSecurity.funcDecryptSymetric(varclsModel.ZalnolixPassword, false);

            return funcSaveZalnolixConfigBuffer(varclsModel, pJustIfNotExit);
        }

        /**********************************************************************************************************/
        public clsReturn funcSaveZalnolixConfigBuffer(List<ZalnolixConStrModel> pclsConfigList)
        {
            clsReturn varclsReturn = new clsReturn();
            try
            {
                // Cloning keeps the caller's profiles in plain text; only the copies are encrypted
                // and written. The loader relies on this when it saves back the list it is about
                // to return.
                List<ZalnolixConStrModel> varclsConfigList = pclsConfigList.Select(r => r.GetClone()).ToList();
                foreach (ZalnolixConStrModel varclsModel in varclsConfigList)
                {
                    // Only user ID and password are encrypted here. ZalnolixConStr is written as
                    // held, already encrypted.
                    varclsModel.ZalnolixUserId = varclsSecurity.funcEncryptTextSymetric(varclsModel.ZalnolixUserId, false);
                    varclsModel.ZalnolixPassword = varclsSecurity.funcEncryptTextSymetric(varclsModel.ZalnolixPassword, false);
                }

                String varFile = varclsFileManager.funcGetZalnolixConfigFile();
                String varValue = JsonConvert.SerializeObject(varclsConfigList);

                if (File.Exists(varFile))
                {
                    File.Delete(varFile);
                }

                using (StreamWriter sw = File.CreateText(varFile))
                {
                    sw.Write(varValue);
                }
            }
            catch (Exception varErr)
            {
                varclsReturn.AddException(varErr);
            }

            return varclsReturn;
        }

        /**********************************************************************************************************/
        public clsReturn funcSaveZalnolixConfigBuffer(ZalnolixConStrModel pclsModel, Boolean pJustIfNotExit = false)
        {
            clsReturn varclsReturn = new clsReturn();
            Boolean varClearAll = false;

            try
            {
               
                // The loaded list has its credentials decrypted, so the caller's entry and the old
                // ones are in one form before the encryption below.
                List<ZalnolixConStrModel> varclsConfigList = funcLoadZalnolixConfigBuffer();
                if (varLoadFailed)
                {
                    // A failed read aborts the save through the catch below, so no write happens
                    // and the caller sees the error in clsReturn.
                    throw new InvalidDataException("Não foi possível ler o arquivo de configuração.");
                }
                // An empty file forces a write even when the only-if-missing flag is
                // set.
                if (varclsConfigList.Count <= 0) {
                    varClearAll = true;
                }
                // A profile is matched first by ZalnolixGuid and then by the stored, encrypted
                // connection string. A caller passing no GUID but the same encrypted
                // ZalnolixConStr as profile A1 replaces A1 and keeps its GUID.
                ZalnolixConStrModel varclsModelItem = varclsConfigList.FirstOrDefault(r => clsFunction.IsEqual(r.ZalnolixGuid, pclsModel.ZalnolixGuid));
                if (varclsModelItem == null)
                {
                    varclsModelItem = varclsConfigList.FirstOrDefault(r => clsFunction.IsEqual(r.ZalnolixConStr, pclsModel.ZalnolixConStr));
                }

                if (varclsModelItem == null)
                {
                    varclsModelItem = new ZalnolixConStrModel();
                }

                // The identifier kept is the matched profile's own. For a new profile it is the
                // caller's, or a new upper-case GUID when the caller gave none.
                if (clsFunction.IsEmpty(varclsModelItem.ZalnolixGuid))
                {
                    if (!clsFunction.IsEmpty(pclsModel.ZalnolixGuid))
                    {
                        varclsModelItem.ZalnolixGuid = pclsModel.ZalnolixGuid;
                    }
                    else
                    {
                        varclsModelItem.ZalnolixGuid = Guid.NewGuid().ToString().ToUpper();
                    }
                }

                if (clsFunction.IsEmpty(pclsModel.ZalnolixDesc))
                {
                    // This default is set on the caller's own object, not on a copy.
                    pclsModel.ZalnolixDesc = "Conexão Padrão";
                }

                String varZalnolixGuid = varclsModelItem.ZalnolixGuid;
                String varZalnolixDesc = varclsModelItem.ZalnolixDesc;

                // A found profile keeps its place in the list; a new one goes to the end.
                int varIndex = varclsConfigList.IndexOf(varclsModelItem);

                // The caller's values replace the matched profile entirely; only the identifier
                // settled above is carried over.
                varclsModelItem = pclsModel.GetClone();
                varclsModelItem.ZalnolixGuid = varZalnolixGuid;
                if (clsFunction.IsEmpty(varclsModelItem.ZalnolixDesc))
                {
                    varclsModelItem.ZalnolixDesc = varZalnolixDesc;
                }

                if (varIndex >= 0)
                    varclsConfigList[varIndex] = varclsModelItem;
                else
                    varclsConfigList.Add(varclsModelItem);

                // Every profile, loaded or new, has its credentials encrypted again before the
                // list is serialized.
                foreach (ZalnolixConStrModel varclsModel in varclsConfigList)
                {
                    varclsModel.ZalnolixUserId = varclsSecurity.funcEncryptTextSymetric(varclsModel.ZalnolixUserId, false);
                    varclsModel.ZalnolixPassword = varclsSecurity.funcEncryptTextSymetric(varclsModel.ZalnolixPassword, false);
                }

                String varFile = varclsFileManager.funcGetZalnolixConfigFile();

                // With the only-if-missing flag, an existing file is left alone and all the work
                // above is discarded.
                if (pJustIfNotExit && !varClearAll)
                {
                    if (File.Exists(varFile))
                    {
                        return varclsReturn;
                    }
                }

                String varValue = JsonConvert.SerializeObject(varclsConfigList);

                if (File.Exists(varFile))
                {
                    File.Delete(varFile);
                }

                using (StreamWriter sw = File.CreateText(varFile))
                {
                    sw.Write(varValue);
                }
            }
            catch (Exception varErr)
            {
                varclsReturn.AddException(varErr);
            }

            return varclsReturn;
        }

        /**********************************************************************************************************/
        public clsReturn funcDeleteZalnolixConfigBuffer(ZalnolixConStrModel pclsModel)
        {
            clsReturn varclsReturn = new clsReturn();
            try
            {
                // Loaded and decrypted first so the remaining profiles can be encrypted again
                // uniformly. A failed read aborts before any write.
                List<ZalnolixConStrModel> varclsConfigList = funcLoadZalnolixConfigBuffer();
                if (varLoadFailed)
                {
                    throw new InvalidDataException("Não foi possível ler o arquivo de configuração.");
                }
                // Removes every profile with the given identifier. When none matches, the file is
                // still rewritten with the same profiles.
                varclsConfigList.RemoveAll(r => clsFunction.IsEqual(r.ZalnolixGuid, pclsModel.ZalnolixGuid));

                foreach (ZalnolixConStrModel varclsModel in varclsConfigList)
                {
                    varclsModel.ZalnolixUserId = varclsSecurity.funcEncryptTextSymetric(varclsModel.ZalnolixUserId, false);
                    varclsModel.ZalnolixPassword = varclsSecurity.funcEncryptTextSymetric(varclsModel.ZalnolixPassword, false);
                }

                String varFile = varclsFileManager.funcGetZalnolixConfigFile();
                String varValue = JsonConvert.SerializeObject(varclsConfigList);

                if (File.Exists(varFile))
                {
                    File.Delete(varFile);
                }

                using (StreamWriter sw = File.CreateText(varFile))
                {
                    sw.Write(varValue);
                }
            }
            catch (Exception varErr)
            {
                varclsReturn.AddException(varErr);
            }

            return varclsReturn;
        }

        /**********************************************************************************************************/
        public List<ZalnolixConStrModel> funcLoadZalnolixConfigBuffer()
        {
            List<ZalnolixConStrModel> varclsConfigList = new List<ZalnolixConStrModel>();
            // Cleared at the start so the flag reflects only this load.
            varLoadFailed = false;
            try
            {
                Boolean varResetSource = false;

                String varFile = varclsFileManager.funcGetZalnolixConfigFile();

                // A missing or empty file yields an empty list and does not count as a failure.
                if (!File.Exists(varFile))
                {
                    return varclsConfigList;
                }

                String varConStr = File.ReadAllText(varFile);
                if (String.IsNullOrEmpty(varConStr))
                {
                    return varclsConfigList;
                }

                try
                {
                    // The file normally holds a JSON array of profiles.
                    varclsConfigList = JsonConvert.DeserializeObject<List<ZalnolixConStrModel>>(varConStr);
                }
                catch (Exception)
                {

                    if (varclsConfigList == null)
                    {
                        varclsConfigList = new List<ZalnolixConStrModel>();
                    }

                    // If the text is not an array, it is read as one profile object and wrapped in
                    // a list. If that also throws, the outer catch marks the load as failed.
                    ZalnolixConStrModel varclsConfigSourceItem = JsonConvert.DeserializeObject<ZalnolixConStrModel>(varConStr);
                    if (varclsConfigSourceItem != null)
                    {
                        varclsConfigList.Add(varclsConfigSourceItem);
                    }
                }

                // The JSON text null deserializes to null, which becomes an empty list here.
                if (varclsConfigList == null)
                {
                    varclsConfigList = new List<ZalnolixConStrModel>();
                }

                if (varclsConfigList == null)
                {
                    varclsConfigList = new List<ZalnolixConStrModel>();
                }

                foreach (ZalnolixConStrModel varclsModel in varclsConfigList)
                {

                    // A missing description or identifier gets a default, and either one marks the
                    // list to be saved back so a generated GUID stays the same on later loads.
                    if (clsFunction.IsEmpty(varclsModel.ZalnolixDesc))
                    {
                        varclsModel.ZalnolixDesc = "Conexão Padrão";
                        varResetSource = true;
                    }

                    if (clsFunction.IsEmpty(varclsModel.ZalnolixGuid))
                    {
                        varclsModel.ZalnolixGuid = Guid.NewGuid().ToString().ToUpper();
                        varResetSource = true;
                    }

                    try
                    {
                        // If either call throws, the fields keep what they hold at that point, so
                        // a user ID already decrypted stays decrypted.
                        varclsModel.ZalnolixUserId = varclsSecurity.funcDecryptSymetric(varclsModel.ZalnolixUserId, false);
                        varclsModel.ZalnolixPassword = varclsSecurity.funcDecryptSymetric(varclsModel.ZalnolixPassword, false);
                    }
                    catch (Exception)
                    {
                        varclsModel.ZalnolixUserId = varclsModel.ZalnolixUserId;
                        varclsModel.ZalnolixPassword = varclsModel.ZalnolixPassword;
                    }

                    // The connection string is decrypted only into a local upper-cased copy used
                    // for the checks below; the profile keeps the encrypted value. This call is
                    // outside the inner try, so a decryption error fails the whole load.
                    String ZalnolixConStr = varclsSecurity.funcDecryptSymetric(varclsModel.ZalnolixConStr, false);
                    ZalnolixConStr = clsFunction.funcGetValue(ZalnolixConStr, "").ToUpper();

                    // With no connection string and no type, the type becomes SQLLITE on
                    // localhost. A string containing LOCALDB with no type gives SQLSRVLOC. A type
                    // already set is never replaced.
                    if (clsFunction.IsEmpty(ZalnolixConStr) && clsFunction.IsEmpty(varclsModel.ZalnolixType))
                    {
                        varclsModel.ZalnolixType = "SQLLITE";
                        varclsModel.ZalnolixServer = "localhost";
                    }
                    else
                    {
                        if (ZalnolixConStr.Contains("LOCALDB"))
                        {
                            if (clsFunction.IsEmpty(varclsModel.ZalnolixType))
                            {
                                varclsModel.ZalnolixType = "SQLSRVLOC";
                            }
                        }
                    }

                    if (ZalnolixConStr.Contains("LOCALDB"))
                    {
                        // For a LOCALDB string with no server, the server and an
                        // integrated-security addition are filled in. If a server is already set,
                        // both are left as they are.
                        if (clsFunction.IsEmpty(varclsModel.ZalnolixServer))
                        {
                            varclsModel.ZalnolixServer = "Server=(LocalDB)\\MSSQLLocalDB";
                            varclsModel.ZalnolixAddStr = "Integrated Security=true";
                        }
                    }

                    if (clsFunction.IsEmpty(varclsModel.ZalnolixPort))
                    {
                        // The default port depends on the type, so the type must be settled first.
                        varclsModel.ZalnolixPort = clsDataGeral.funcGetZalnolixPort(varclsModel.ZalnolixType);
                    }

                    if (clsFunction.IsEmpty(varclsModel.ZalnolixName))
                    {
                        varclsModel.ZalnolixName = "fiscal_io_monitor";
                    }

                }

                // Profiles still without a type are dropped from the result, such as one with a
                // connection string lacking LOCALDB and no type. They leave the file only if the
                // save-back below runs.
                varclsConfigList.RemoveAll(r => clsFunction.IsEmpty(r.ZalnolixType));


                if (varResetSource)
                {
                    // The list overload clones before encrypting, so the list returned here keeps
                    // its plain credentials.
                    funcSaveZalnolixConfigBuffer(varclsConfigList);
                }
            }
            catch (Exception)
            {
                // Any error marks the load as failed. With clsFunction.IsAdmin set the error is
                // rethrown; otherwise the caller gets an empty list.
                varLoadFailed = true;
                if (clsFunction.IsAdmin)
                {
                    throw;
                }

                varclsConfigList = new List<ZalnolixConStrModel>();
            }
            return varclsConfigList;
        }

        /**********************************************************************************************************/
        public async Task<Boolean> funcSyncConfigZalnolixConStrAsync()
        {
            // Copies the file profile whose GUID equals the factory's current one into the default
            // Configuration. Returns false when no such profile or configuration exists or the
            // handler reports a local database, and true otherwise, even if nothing changed.
            clsDataConfig varclsDataConfig = new clsDataConfig();
            clsZalnolixFactory varclsZalnolixFactory = new clsZalnolixFactory();
            intDatabase varclsZalnolixHandler = await varclsZalnolixFactory.funcGetClassAsync();

            List<ZalnolixConStrModel> varBufferList = funcLoadZalnolixConfigBuffer();
            ZalnolixConStrModel varclsModelItem = varBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.ZalnolixGuid, varclsZalnolixFactory.funcGetZalnolixGuid()));
            if (varclsModelItem == null)
            {
                return false;
            }

            Configuration varclsDefaultConfiguration = await varclsDataConfig.funcGetItemByKeyAsync("", true);
            if (varclsDefaultConfiguration == null)
            {
                return false;
            }

            if (varclsZalnolixHandler.funcIsLocalZalnolix())
            {
                return false;
            }

            // Snapshot for the final comparison, so the database update runs only when some field
            // actually changed.
            Configuration varclsConfigBefor = varclsDefaultConfiguration.GetClone();

            // Each field follows one rule: the profile's value replaces the configuration's only
            // when they differ and the profile's value is not empty. An empty field in the file
            // never clears the configuration.
            if (!clsFunction.IsEqual(varclsDefaultConfiguration.ZalnolixDesc, varclsModelItem.ZalnolixDesc))
            {
                if (!clsFunction.IsEmpty(varclsModelItem.ZalnolixDesc))
                {
                    varclsDefaultConfiguration.ZalnolixDesc = varclsModelItem.ZalnolixDesc;
                }
            }

            if (!clsFunction.IsEqual(varclsDefaultConfiguration.ZalnolixType, varclsModelItem.ZalnolixType))
            {
                if (!clsFunction.IsEmpty(varclsModelItem.ZalnolixType))
                {
                    varclsDefaultConfiguration.ZalnolixType = varclsModelItem.ZalnolixType;
                }
            }

            if (!clsFunction.IsEqual(varclsDefaultConfiguration.ZalnolixName, varclsModelItem.ZalnolixName))
            {
                if (!clsFunction.IsEmpty(varclsModelItem.ZalnolixName))
                {
                    varclsDefaultConfiguration.ZalnolixName = varclsModelItem.ZalnolixName;
                }
            }

            if (!clsFunction.IsEqual(varclsDefaultConfiguration.ZalnolixServer, varclsModelItem.ZalnolixServer))
            {
                if (!clsFunction.IsEmpty(varclsModelItem.ZalnolixServer))
                {
                    varclsDefaultConfiguration.ZalnolixServer = varclsModelItem.ZalnolixServer;
                }
            }

            if (!clsFunction.IsEqual(varclsDefaultConfiguration.ZalnolixPort, varclsModelItem.ZalnolixPort))
            {
                if (!clsFunction.IsEmpty(varclsModelItem.ZalnolixPort))
                {
                    varclsDefaultConfiguration.ZalnolixPort = varclsModelItem.ZalnolixPort;
                }
            }

            if (!clsFunction.IsEqual(varclsDefaultConfiguration.ZalnolixService, varclsModelItem.ZalnolixService))
            {
                if (!clsFunction.IsEmpty(varclsModelItem.ZalnolixService))
                {
                    varclsDefaultConfiguration.ZalnolixService = varclsModelItem.ZalnolixService;
                }
            }

            if (!clsFunction.IsEqual(varclsDefaultConfiguration.ZalnolixUserId, varclsModelItem.ZalnolixUserId))
            {
                if (!clsFunction.IsEmpty(varclsModelItem.ZalnolixUserId))
                {
                    varclsDefaultConfiguration.ZalnolixUserId = varclsModelItem.ZalnolixUserId;
                }
            }

            clsSecurity varclsSecurity = new clsSecurity();
            String varPwdLocal = String.Empty;
            try
            {
                // The configuration holds the password encrypted while the loaded profile holds it
                // plain, so the comparison uses the decrypted value. A decryption error counts as
                // an empty password, so any non-empty profile password then differs.
                varPwdLocal = varclsSecurity.funcDecryptSymetric(varclsDefaultConfiguration.ZalnolixPassword, false);
            }
            catch (Exception)
            {
                varPwdLocal = String.Empty;
            }

            if (!clsFunction.IsEqual(varPwdLocal, varclsModelItem.ZalnolixPassword))
            {
                if (!clsFunction.IsEmpty(varclsModelItem.ZalnolixPassword))
                {
                    // Encrypted again before being stored in the configuration.
                    varclsDefaultConfiguration.ZalnolixPassword = varclsSecurity.funcEncryptTextSymetric(varclsModelItem.ZalnolixPassword, false);
                }
            }

            // The profile's ZalnolixAddStr maps back to the configuration's ZalnolixConStr, the
            // reverse of the mapping used when a profile is built from a Configuration.
            if (!clsFunction.IsEqual(varclsDefaultConfiguration.ZalnolixConStr, varclsModelItem.ZalnolixAddStr))
            {
                if (!clsFunction.IsEmpty(varclsModelItem.ZalnolixAddStr))
                {
                    varclsDefaultConfiguration.ZalnolixConStr = varclsModelItem.ZalnolixAddStr;
                }
            }

            if (!varclsDataConfig.funcIsEqual(varclsConfigBefor, varclsDefaultConfiguration))
            {
                await varclsDataConfig.funcUpdateAsync(varclsDefaultConfiguration);
            }

            return true;
        }

        #endregion
    }
}
