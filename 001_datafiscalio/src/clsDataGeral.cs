/*
 * Gathers shared helpers for the fiscal data layer: status-code tests and labels, the SQL
 * parameter cap, IN-clause building, the Dummny filial used for unlinked documents, type lookup by
 * name, and per-type defaults and connection strings. Document files are located by joining the
 * configured store and folder with the filial's CNPJ and the document key, so funcGetFilePath,
 * funcGetBinaryFileAsync and funcReleaseBinary all depend on funcGetZalnolixFileStore and
 * funcGetZalnolixFileFolder. Several static fields keep results for the life of the process: the
 * data-access instances, whether the Dummny filial exists, this assembly's class list and the last
 * IN list built.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using data.fiscal.io.Properties;
using util.fiscal.io;

namespace data.fiscal.io
{
    public static class clsDataGeral
    {

        #region Inicialização de Variáveis

        /// <summary>
        /// Shared data-access instances created once with the class and reused by every static
        /// method below; the static varclsFileManager is read only by the SQLSRVLOC connection
        /// branch, while funcGetZalnolixFileFolder creates its own.
        /// </summary>
        static clsDataDocBinary varclsDataDocBinary = new clsDataDocBinary();
        static clsFileManager varclsFileManager = new clsFileManager();
        static clsDataDoc varclsDataDoc = new clsDataDoc();
        static clsDataDocStatus varclsDataDocStat = new clsDataDocStatus();
        static clsDataFilial varclsDataFilial = new clsDataFilial();
        /// <summary>
        /// Public instance, read here by funcGetQueryLimitAsync for MAX_SQL_PARAM.
        /// </summary>
        public static clsDataParameter _clsDataParam = new clsDataParameter();

        /// <summary>
        /// Identifier and display name of the Dummny filial; funcClearDummyDocAsync moves a copy of
        /// a document onto this identifier to find the matching row.
        /// </summary>
        private const string _FilialDummnyIdnt = "99999999999999";
        private const string _FilialDummnyName = "9999 : DOCUMENTOS SEM VÍNCULO";

        /// <summary>
        /// Three-state cache of whether the Dummny filial exists: null means not yet checked, "X"
        /// found, empty not found. It is set once by funcClearDummyDocAsync and never reset, so a
        /// filial created later is not seen until the process restarts.
        /// </summary>
        private static string _HasFilialDummny = null;

        /// <summary>
        /// Filled on the first fallback lookup in funcGetType.
        /// </summary>
        private static IEnumerable<Type> _TypeList = null;


        #endregion

        #region Define Status de Averbação

        /// <summary>
        /// Each of these four tests compares the status code with one letter through
        /// clsFunction.IsEqual; GetAverbStatus maps the same letters to labels.
        /// </summary>
        public static bool IsAverbNotRegister(string pComexAverbStat)
        {
            return clsFunction.IsEqual(pComexAverbStat, "S");
        }
        public static bool IsAverbParcial(string pComexAverbStat)
        {
            return clsFunction.IsEqual(pComexAverbStat, "P");
        }
        public static bool IsAverbCompleted(string pComexAverbStat)
        {
            return clsFunction.IsEqual(pComexAverbStat, "C");
        }
        public static bool IsAverbExceeded(string pComexAverbStat)
        {
            return clsFunction.IsEqual(pComexAverbStat, "E");
        }

        #endregion

        #region Query

        /// <summary>
        /// Reads MAX_SQL_PARAM and caps it at 900: an empty value gives 900, "1500" gives 900,
        /// "500" gives 500.
        /// </summary>
        public static async Task<int> funcGetQueryLimitAsync()
        {
            //Quantidade máxima de parametros similar SQLite
            string varQuantityLimit = await _clsDataParam.funcGetAsync("MAX_SQL_PARAM", true, true, false);
            if (clsFunction.IsEmpty(varQuantityLimit))
            {
                varQuantityLimit = "900";
            }
            else
            {
                //Se nao colocar um valor, nao permite nao tem limite, como padrao deixaremos 900;
                if (clsFunction.funcConvStrToInt(varQuantityLimit) > 900)
                {
                    varQuantityLimit = "900";
                }
            }
            // Values of 900 or less, zero included, are returned as converted, with no lower bound
            // applied.
            return clsFunction.funcConvStrToInt(varQuantityLimit);
        }



        /// <summary>
        /// Maps each status letter to a label; any other code yields an empty string.
        /// </summary>
        public static string GetAverbStatus(string pComexAverbStat)
        {
            if (clsFunction.IsEqual(pComexAverbStat, "E"))
            {
                return "Superior : Excesso de Averbação";
            }
            else if (clsFunction.IsEqual(pComexAverbStat, "C"))
            {
                return "Concluída : Completamente averbada";
            }
            else if (clsFunction.IsEqual(pComexAverbStat, "P"))
            {
                return "Parcialmente : Parcialmente Averbada";
            }
            else if (clsFunction.IsEqual(pComexAverbStat, "S"))
            {
                return "Sem averbação : Sem registro de averbação";
            }
            else
            {
                return string.Empty;
            }
        }

        #endregion

        #region Dummny

        /// <summary>
        /// True only for the Dummny identifier.
        /// </summary>
        public static bool funcIsFilialDummny(string pIdent)
        {
            return clsFunction.IsEqual(pIdent, _FilialDummnyIdnt);

        }
        public static string funcGetFilialDummnyIdnt()
        {
            return _FilialDummnyIdnt;
        }
        public static string funcGetFilialDummnyName()
        {
            return _FilialDummnyName;
        }

        #endregion

        #region SQL

        /// <summary>
        /// Builds "pField IN ( ... )" from the distinct non-empty values, doubling single quotes
        /// inside each. Example: field Chave and list a, a, b'c give key "2|1:a|3:b'c" and "Chave
        /// IN ( 'a','b''c' ) ". A null list, an empty list, or one holding only null or empty
        /// strings returns an empty string.
        /// </summary>
        public static string funcGetSqlIn(string pField, List<string> pList)
        {
            string varReturn = string.Empty;
            string varValueToAdd = string.Empty;
            if (pList != null)
            {

                // Duplicates are dropped first, so both the cache key and the clause list each
                // value once.
                var varDisctinctNameList = pList.Distinct().ToList();
                // The key is built from the list contents, so two separate lists with the same
                // values match.
                var varListKey = varDisctinctNameList.Count + "|" + string.Join("|", varDisctinctNameList.Select(r => (r == null ? "-1" : r.Length.ToString()) + ":" + r));
                // A key match reuses the last built value list but joins it with the field passed
                // now, so one value list can serve different fields. Key and value list are kept
                // in one object, so another thread cannot pair one list's key with another's values.
                var varLast = _SqlDocInLast;
                // The count and per-value length prefixes stop values that contain '|' from
                // producing the same key as a different list.
                if (clsFunction.IsEqual(varListKey, varLast.Item1, false))
                {
                    return pField + " IN ( " + varLast.Item2 + " ) ";
                }

                if (varDisctinctNameList.Count > 0)
                {
                    foreach (var varStr in varDisctinctNameList)
                    {
                        if (!string.IsNullOrEmpty(varStr))
                        {
                            varValueToAdd = "'" + varStr.Replace("'", "''") + "',";
                            varReturn += varValueToAdd;
                        }
                    }

                    // Strips the trailing comma left by the loop.
                    varReturn = clsFunction.funcClearEnd(varReturn, ",").Trim();

                    // Lists with no usable value stop here without touching the cache, so the
                    // previous entry stays.
                    if (string.IsNullOrEmpty(varReturn))
                    {
                        return varReturn;
                    }


                    string varSqlIn = pField + " IN ( " + varReturn + " ) ";

                    // Stored as one new tuple; only non-empty results reach this point and are
                    // cached.
                    _SqlDocInLast = Tuple.Create(varListKey, varReturn);
                    return varSqlIn;
                }
            }
            return varReturn;
        }
        /// <summary>
        /// One-entry cache of the last list key and its quoted values. Real keys always start with
        /// a count and '|', so the initial empty key never matches.
        /// </summary>
        private static Tuple<string, string> _SqlDocInLast = Tuple.Create("", "");
        /// <summary>
        /// Given a document on a real filial, deletes the document with the same Chave under the
        /// Dummny filial. Returns true only when such a row was counted and deleted; a null
        /// document, a document already on the Dummny filial, a missing Dummny filial or a zero
        /// count give false.
        /// </summary>
        public static async Task<bool> funcClearDummyDocAsync(Document pclsDoc)
        {
            if (pclsDoc == null)
            {
                return false;
            }
            if (pclsDoc.Filial.Equals(_FilialDummnyIdnt))
            {
                return false;
            }
            //Caso tenha algum Documento Dummny
            //Deletar
            var varclsDummny = pclsDoc.GetClone();
            varclsDummny.Filial = _FilialDummnyIdnt;
            // The filial lookup runs only on the first call; later calls read the cached answer.
            if (_HasFilialDummny == null)
            {
                var FilialDUmmny = await varclsDataFilial.funcGetItemByKeyAsync(_FilialDummnyIdnt, false);
                if (FilialDUmmny != null)
                {
                    _HasFilialDummny = "X";
                }
                else
                {
                    _HasFilialDummny = "";
                }
            }

            if (string.IsNullOrEmpty(_HasFilialDummny))
            {
                return false;
            }

            var varTotal = await varclsDataDoc.funcGetTotalByFilialDocKeyAsync(varclsDummny.Filial, varclsDummny.Chave);
            if (varTotal <= 0)
            {
                return false;
            }

            // The document row is removed before its status rows, and both calls receive the same
            // clone.
            await varclsDataDoc.funcDeleteAsync(varclsDummny);
            await varclsDataDocStat.funcDeleteByDocAsync(varclsDummny);
            return true;
        }

        #endregion

        #region Type

        /// <summary>
        /// Resolves a type first by passing the name as given to Type.GetType, then by plain class
        /// name among this assembly's classes. Example: "data.fiscal.io.Document, data.fiscal.io"
        /// failing the first step becomes "document" before it is compared with each class Name.
        /// Returns null when neither step finds one; exceptions in both steps are swallowed.
        /// </summary>
        public static Type funcGetType(string pObjName)
        {
            Type varInvoice = null;
            try
            {
                varInvoice = Type.GetType(pObjName);
            }
            catch
            {
                varInvoice = null;
            }
            if (varInvoice != null)
            {
                return varInvoice;
            }
            // The prefix is checked against the lowercased name, so the namespace is stripped
            // whatever its casing.
            string varObjPrefix = "data.fiscal.io";
            string varObjName = pObjName.ToLower();
            if (varObjName.StartsWith(varObjPrefix))
            {
                varObjName = varObjName.Replace(varObjPrefix + ".", "");
            }
            // Cuts an assembly-qualified name at the first comma, keeping only the type part; a
            // comma at index 0 is left in place.
            int varPos = varObjName.IndexOf(",");
            if (varPos > 0)
            {
                varObjName = varObjName.Substring(0, varPos);
            }
            try
            {
                if (_TypeList == null)
                {
                    // GetTypes runs once here; Where stays deferred, so each lookup re-filters the
                    // cached type array.
                    _TypeList = typeof(clsDataGeral).Assembly.GetTypes().Where(r => r.IsClass);
                }
                varInvoice = _TypeList.FirstOrDefault(r => r.Name.IsEqual(varObjName, true));
            }
            catch
            {
                varInvoice = null;
            }
            return varInvoice;
        }

        #endregion

        #region ZALNOLIX

        /// <summary>
        /// Picks an embedded resource image for a type code, compared case-sensitively; SQLSERVER
        /// and SQLSRVLOC share one image, and any other code, FIREBIRD included, gives null.
        /// </summary>
        public static Bitmap funcGetZalnolixImage(string pZalnolixType)
        {
            string varZalnolixType = clsFunction.funcGetValue(pZalnolixType, "");


            if (varZalnolixType.Equals("POSTGRESQL"))
            {
                return Resources.image_postgresql;
            }
            else if (varZalnolixType.Equals("MYSQL"))
            {
                return Resources.image_mysql;
            }
            else if (varZalnolixType.Equals("SQLSERVER"))
            {
                return Resources.image_sqlserver;
            } else if (varZalnolixType.Equals("SQLSRVLOC"))
            {
                return Resources.image_sqlserver;
            }
            else if (varZalnolixType.Equals("ORACLE"))
            {
                return Resources.image_oracle;
            } else
            {
                return null;
            }
        }


        /// <summary>
        /// Builds folder\key.type with the type lowercased: key 123 and XML give ...\123.xml, or
        /// ...\123_DFeDist.xml when pIsDFe is set. The folder comes from funcGetZalnolixFileFolder,
        /// which runs it through funcCreateIfNotExist.
        /// </summary>
        public static string funcGetFilePath(Configuration pclsConfig, FilialView pclsFilial, string pChave, bool pIsDFe, string pType = "XML")
        {

            string varFolder = funcGetZalnolixFileFolder(pclsConfig, pclsFilial);
            string varFileType = clsFunction.funcGetValue(pType, "").ToLower();
            string varFilePath = varFolder + @"\" + pChave + "." + varFileType;
            if (pIsDFe)
            {
                varFilePath = varFilePath.Replace("." + varFileType, @"_DFeDist." + varFileType);
            }
            varFilePath = clsFunction.funcFixFilePath(varFilePath);
            return varFilePath;
        }

        /// <summary>
        /// Releases each path in turn and returns only the last file's result; an empty list
        /// returns false.
        /// </summary>
        public static bool funcReleaseBinary(Configuration pclsConfig, List<string> pFileList)
        {
            bool varIsOk = false;
            foreach (var varFilePath in pFileList)
            {
                varIsOk = funcReleaseBinary(pclsConfig, varFilePath);
            }
            return varIsOk;
        }
        /// <summary>
        /// Deletes a stored XML and the PDF beside it, only when the file store is DBASRV; any
        /// other store, or an empty path, returns false without touching the disk. Returns true
        /// once the checks and deletes pass, even if neither file existed.
        /// </summary>
        public static bool funcReleaseBinary(Configuration pclsConfig, string pFilePath)
        {
            bool varIsOk = false;
            try
            {
                if (clsFunction.IsEmpty(pFilePath))
                {
                    return varIsOk;
                }
                if (!clsFunction.IsEqual(funcGetZalnolixFileStore(pclsConfig), "DBASRV"))
                {
                    return varIsOk;
                }

                //Deletando XML
                var varArrivefilePath = pFilePath;
                if (File.Exists(varArrivefilePath))
                {
                    File.Delete(varArrivefilePath);
                }

                //Deletando PDF
                var varDANFEfilePath = System.Text.RegularExpressions.Regex.Replace(varArrivefilePath, @"\.xml$", ".pdf", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // The regex swaps only a trailing .xml, in any casing; a path without it stays the
                // same, so this second check finds the file just deleted gone.
                if (File.Exists(varDANFEfilePath))
                {
                    File.Delete(varDANFEfilePath);
                }
                varIsOk = true;

            }
            catch
            {
                // Errors are reported as false, except when clsFunction.IsAdmin is set, in which
                // case the exception propagates.
                if (clsFunction.IsAdmin)
                {
                    throw;
                }
            }
            return varIsOk;
        }



        /// <summary>
        /// Returns a local path when the document file already exists; otherwise asks the binary
        /// store for it. A key containing '-' skips the document lookup, so only the plain file
        /// name is tried.
        /// </summary>
        public static async Task<string> funcGetBinaryFileAsync(Configuration pclsConfig, FilialView pclsFilial, string pDocKey, Document pclsDoc, string pType = "XML")
        {
            string varFileText = string.Empty;
            string varFileType = clsFunction.funcGetValue(pType, "").ToLower();
            bool varIsDFe = false;

            if (!clsFunction.Contains(pDocKey, "-")) //Pode ser um mock, mas nao da para cair aqui
            {

                Document varclsDoc = pclsDoc;
                if (varclsDoc == null)
                {
                    varclsDoc = await varclsDataDoc.funcGetItemByKeyAsync(pclsFilial.CNPJ, pDocKey);
                }
                if (varclsDoc == null)
                {
                    varclsDoc = new Document();
                }
                // A document with an empty HasXml, including the blank one made when no document
                // is found, allows the _DFeDist file name as a second choice.
                if (clsFunction.IsEmpty(varclsDoc.HasXml))
                {
                    varIsDFe = true;
                }
            }

            // The plain name is tried first; the DFe name is tried only when the plain file is
            // missing.
            var varFilePath = funcGetFilePath(pclsConfig, pclsFilial, pDocKey, false, varFileType);

            if (!File.Exists(varFilePath))
            {
                if (varIsDFe)
                {
                    varFilePath = funcGetFilePath(pclsConfig, pclsFilial, pDocKey, varIsDFe, varFileType);
                }
            }

            if (File.Exists(varFilePath))
            {
                return varFilePath;
            }

            // When no file exists, varFilePath still holds the last name tried, plain or DFe. The
            // DBASRV store and non-local setups pass it to funcGetInLocalAsync; a local setup
            // returns the path as is.
            string varZalnolixType = funcGetZalnolixFileStore(pclsConfig);

            var varclsZalnolixFactory = new clsZalnolixFactory();
            if (varZalnolixType.IsEqual("DBASRV"))
            {
                varFileText = await varclsDataDocBinary.funcGetInLocalAsync(varFilePath);
            }
            else
            if (!varclsZalnolixFactory.funcIsLocalZalnolix())
            {
                varFileText = await varclsDataDocBinary.funcGetInLocalAsync(varFilePath);
            }
            else
            {
                varFileText = varFilePath;
            }
            return varFileText;

        }



       

        /// <summary>
        /// Returns the configured store code; when that is empty and funcIsLocalZalnolix is true it
        /// becomes FOLDER, otherwise it stays empty.
        /// </summary>
        public static string funcGetZalnolixFileStore(Configuration pclsConfig)
        {
            var varclsZalnolixFactory = new clsZalnolixFactory();
            string varFileStore = @"" + clsFunction.funcGetValue(pclsConfig.ZalnolixFileStore, "");
            if (clsFunction.IsEmpty(varFileStore))
            {
                if (varclsZalnolixFactory.funcIsLocalZalnolix())
                {
                    varFileStore = "FOLDER";
                }
            }
            return varFileStore;
        }


        /// <summary>
        /// Chooses the folder for a filial's files: local setups use the file manager folder for
        /// the CNPJ, others the configured folder joined with the CNPJ, falling back to the file
        /// manager when no folder is configured. Example: folder D:\Fiscal and CNPJ 123 give
        /// D:\Fiscal\123.
        /// </summary>
        public static string funcGetZalnolixFileFolder(Configuration pclsConfig, Filial pclsFilial)
        {

            var varclsFileManager = new clsFileManager();
            var varclsZalnolixFactory = new clsZalnolixFactory();

            //Pegando Path
            string varZalnolixFileFolder = string.Empty;
            if (varclsZalnolixFactory.funcIsLocalZalnolix())
            {
                varZalnolixFileFolder = varclsFileManager.funcGetFolderPath(pclsFilial.CNPJ);
            }
            else if (!string.IsNullOrEmpty(pclsConfig.ZalnolixFileFolder))
            {
                varZalnolixFileFolder = @"" + clsFunction.funcGetValue(pclsConfig.ZalnolixFileFolder, "") + "\\" + pclsFilial.CNPJ;
            }
            if (string.IsNullOrEmpty(varZalnolixFileFolder))
            {
                varZalnolixFileFolder = varclsFileManager.funcGetFolderPath(pclsFilial.CNPJ);
            }
            varZalnolixFileFolder = clsFunction.funcFixFilePath(varZalnolixFileFolder);
            // The value returned by funcCreateIfNotExist, not the fixed path, is what callers join
            // file names onto.
            varZalnolixFileFolder = varclsFileManager.funcCreateIfNotExist(varZalnolixFileFolder);
            return varZalnolixFileFolder;
        }

        /// <summary>
        /// Default port per type code; FIREBIRD appears here and in funcGetZalnolixUserId but not
        /// in the image, description, article or connection string methods. Unknown codes give an
        /// empty string.
        /// </summary>
        public static string funcGetZalnolixPort(string pZalnolixType)
        {
            string varZalnolixType = clsFunction.funcGetValue(pZalnolixType, "");

            if (varZalnolixType.Equals("POSTGRESQL"))
            {
                return "5432";
            }
            else if (varZalnolixType.Equals("MYSQL"))
            {
                return "3306";
            }
            else if (varZalnolixType.Equals("SQLSERVER"))
            {
                return "1433";
            }
            else if (varZalnolixType.Equals("SQLSRVLOC"))
            {
                return "1433";
            }
            else if (varZalnolixType.Equals("ORACLE"))
            {
                //Porta 'Default'
                return "1521";
            }
            else if (varZalnolixType.Equals("FIREBIRD"))
            {
                return "3050";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Display name per code; any unmatched code, FIREBIRD included, falls to the SqlLite label
        /// rather than an empty string.
        /// </summary>
        public static string funcGetZalnolixDescrpt(string pZalnolixType)
        {
            string varZalnolixType = clsFunction.funcGetValue(pZalnolixType, "");

            if (varZalnolixType.Equals("POSTGRESQL"))
            {
                return "PostgreSQL";
            }
            else if (varZalnolixType.Equals("MYSQL"))
            {
                return "MySql";
            }
            else if (varZalnolixType.Equals("SQLSERVER"))
            {
                return "SqlServer";
            }
            else if (varZalnolixType.Equals("SQLSRVLOC"))
            {
                return "SqlServer LocalDb";
            }
            else if (varZalnolixType.Equals("ORACLE"))
            {
                return "Oracle";
            }
            else
            {
                return "SqlLite";
            }
        }
        /// <summary>
        /// Default administrator user per code; unknown codes give an empty string.
        /// </summary>
        public static string funcGetZalnolixUserId(string pZalnolixType)
        {
            string varZalnolixType = clsFunction.funcGetValue(pZalnolixType, "");
            if (varZalnolixType.Equals("POSTGRESQL"))
            {
                return "postgres";
            }
            else if (varZalnolixType.Equals("MYSQL"))
            {
                return "root";
            }
            else if (varZalnolixType.Equals("SQLSERVER"))
            {
                return "sa";
            }
            else if (varZalnolixType.Equals("SQLSRVLOC"))
            {
                return "sa";
            }
            else if (varZalnolixType.Equals("ORACLE"))
            {
                return "system";
            }
            else if (varZalnolixType.Equals("FIREBIRD"))
            {
                return "sysdba";
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Help article address per code, with SQLSERVER and SQLSRVLOC sharing one; other codes
        /// give an empty string.
        /// </summary>
        public static string funcGetZalnolixArticle(string pZalnolixType)
        {
            string varZalnolixType = clsFunction.funcGetValue(pZalnolixType, "");

            if (varZalnolixType.Equals("POSTGRESQL"))
            {
                return "https://support.example/portal/pt/kb/articles/como-instalar-postgresql";
            }
            else if (varZalnolixType.Equals("MYSQL"))
            {
                return "https://support.example/portal/pt/kb/articles/como-instalar-mysql";
            }
            else if (varZalnolixType.Equals("SQLSERVER"))
            {
                return "https://support.example/portal/pt/kb/articles/como-instalar-sql-server";
            }
            else if (varZalnolixType.Equals("SQLSRVLOC"))
            {
                return "https://support.example/portal/pt/kb/articles/como-instalar-sql-server";
            }
            else if (varZalnolixType.Equals("ORACLE"))
            {
                return "https://support.example/portal/pt/kb/articles/como-instalar-oracle";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Unpacks the model into the full builder, passing its fields in the builder's parameter
        /// order.
        /// </summary>
        public static string funcGetZalnolixStrCon(ZalnolixConStrModel pclsModel)
        {
            return funcGetZalnolixStrCon(pclsModel.ZalnolixType, pclsModel.ZalnolixServer, pclsModel.ZalnolixService, pclsModel.ZalnolixPort, pclsModel.ZalnolixUserId, pclsModel.ZalnolixPassword, pclsModel.ZalnolixName, pclsModel.ZalnolixAddStr);
        }


        /// <summary>
        /// Calls the builder with only type and name; server, port, user, password, service and
        /// extra string are empty, so apart from SQLSRVLOC the result carries blank connection
        /// values.
        /// </summary>
        public static string funcGetZalnolixStrCon(string pZalnolixType, string pZalnolixName)
        {

            string varZalnolixServer = "";
            string varZalnolixPort = "";
            string varZalnolixUserId = "";
            string varZalnolixPassword = "";
            string varZalnolixService = "";
            string varZalnolixConStr = "";

            return funcGetZalnolixStrCon(pZalnolixType, varZalnolixServer, varZalnolixService, varZalnolixPort, varZalnolixUserId, varZalnolixPassword, pZalnolixName, varZalnolixConStr);
        }

        public static string funcGetZalnolixStrCon(string pZalnolixType, Configuration pclsConfig)
        {

            string varZalnolixUserId = pclsConfig.ZalnolixUserId;
            // The stored password is decrypted with clsSecurity before it goes into the string;
            // the other fields pass through as stored.
            string varZalnolixPassword = new clsSecurity().funcDecryptSymetric(pclsConfig.ZalnolixPassword, false);

            string varZalnolixName = pclsConfig.ZalnolixName;
            string varZalnolixServer = pclsConfig.ZalnolixServer;
            string varZalnolixPort = pclsConfig.ZalnolixPort;
            string varZalnolixService = pclsConfig.ZalnolixService;
            string varZalnolixConStr = pclsConfig.ZalnolixConStr;

            return funcGetZalnolixStrCon(pZalnolixType, varZalnolixServer, varZalnolixService, varZalnolixPort, varZalnolixUserId, varZalnolixPassword, varZalnolixName, varZalnolixConStr);
        }

        /// <summary>
        /// Composes a connection string for a type code; the name is lowercased and added as
        /// Database only when given. Example: POSTGRESQL, server db, port 5432, user u, password p,
        /// name Fiscal give "Server=db; Port=5432; Uid=u; Pwd =p;Database
        /// =fiscal;MaxPoolSize=200;Timeout=120;". Unmatched codes, FIREBIRD included, give an empty
        /// string.
        /// </summary>
        public static string funcGetZalnolixStrCon(
            string pZalnolixType,
            string pZalnolixServer,
            string pZalnolixService,
            string pZalnolixPort,
            string pZalnolixUserId,
            string pZalnolixPassword,
            string pZalnolixName,
            string pZalnolixConStr
            )
        {
            string varZalnolixName = clsFunction.funcGetValue(pZalnolixName, "").ToLower();

            string varZalnolixStrCon = string.Empty;
            if (pZalnolixType.Equals("POSTGRESQL"))
            {
                varZalnolixStrCon += "Server=" + pZalnolixServer + "; Port=" + pZalnolixPort + "; Uid=" + pZalnolixUserId + "; Pwd =" + pZalnolixPassword + ";";
                if (!string.IsNullOrEmpty(pZalnolixName))
                {
                    varZalnolixStrCon += "Database =" + varZalnolixName + ";";
                }
                // MaxPoolSize and Timeout are searched for in the text built so far, before
                // pZalnolixConStr is appended, so they are added unless server, user or password
                // happen to contain those words.
                if (!varZalnolixStrCon.Contains("MaxPoolSize"))
                {
                    varZalnolixStrCon += "MaxPoolSize=200;";
                }
                if (!varZalnolixStrCon.Contains("Timeout"))
                {
                    varZalnolixStrCon += "Timeout=120;";
                }
                // The extra string is appended as is, with no separator, and skipped when the
                // built text already contains it.
                if (!string.IsNullOrEmpty(pZalnolixConStr))
                {
                    if (!varZalnolixStrCon.Contains(pZalnolixConStr))
                    {
                        varZalnolixStrCon += pZalnolixConStr;
                    }
                }
            }
            else if (pZalnolixType.Equals("SQLSERVER"))
            {
                varZalnolixStrCon += "Server=" + pZalnolixServer + "; Uid=" + pZalnolixUserId + "; Pwd=" + pZalnolixPassword + ";";
                if (!string.IsNullOrEmpty(pZalnolixName))
                {
                    varZalnolixStrCon += "Database =" + varZalnolixName + ";";
                }
                if (!string.IsNullOrEmpty(pZalnolixConStr))
                {
                    if (!varZalnolixStrCon.Contains(pZalnolixConStr))
                    {
                        varZalnolixStrCon += pZalnolixConStr;
                    }
                }
            }
            else if (pZalnolixType.Equals("SQLSRVLOC"))
            {
                // Uses a fixed LocalDB server and integrated security, ignoring server, port, user
                // and password.
                varZalnolixStrCon += "Server=(LocalDB)\\MSSQLLocalDB; Integrated Security=true;MultipleActiveResultSets=True;";
                // Any non-empty name switches on a fixed database name and the attach file from
                // the shared file manager; the name's own value is not used.
                if (!string.IsNullOrEmpty(pZalnolixName))
                {
                    varZalnolixStrCon += "Database=zalsariadba;";
                    string varAttachDbFileName = varclsFileManager.funcGetSqlSrvLocZalnolixName();
                    varZalnolixStrCon += "AttachDbFileName=" + varAttachDbFileName + ";";
                }
                if (!string.IsNullOrEmpty(pZalnolixConStr))
                {
                    if (!varZalnolixStrCon.Contains(pZalnolixConStr))
                    {
                        varZalnolixStrCon += pZalnolixConStr;
                    }
                }
            }
            else if (pZalnolixType.Equals("MYSQL"))
            {
                varZalnolixStrCon += "Server=" + pZalnolixServer + "; Port=" + pZalnolixPort + "; Uid=" + pZalnolixUserId + "; Pwd=" + pZalnolixPassword + ";";
                if (!string.IsNullOrEmpty(pZalnolixName))
                {
                    varZalnolixStrCon += "Database =" + varZalnolixName + ";";
                }
                if (!string.IsNullOrEmpty(pZalnolixConStr))
                {
                    if (!varZalnolixStrCon.Contains(pZalnolixConStr))
                    {
                        varZalnolixStrCon += pZalnolixConStr;
                    }
                }
            }
            else if (pZalnolixType.Equals("ORACLE"))
            {
                // A given extra string replaces the whole Data Source descriptor; otherwise one is
                // built from server, port and the service as SID.
                if (!string.IsNullOrEmpty(pZalnolixConStr))
                {
                    varZalnolixStrCon += pZalnolixConStr;
                }
                else
                {
                    varZalnolixStrCon += "Data Source=(DESCRIPTION=";
                    varZalnolixStrCon += "(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST=" + pZalnolixServer + ")(PORT=" + pZalnolixPort + ")))";
                    varZalnolixStrCon += "(CONNECT_DATA=(SERVER=DEDICATED)(SID=" + pZalnolixService + "))); ";
                }
                // User and password are always appended, directly after the extra string when one
                // was given, with no separator added.
                varZalnolixStrCon += "User Id=" + pZalnolixUserId + ";Password=" + pZalnolixPassword + ";";
            }
            else
            {
                varZalnolixStrCon = string.Empty;
            }
            return varZalnolixStrCon;
        }


        #endregion

    }
}
