/*
 * Decides which database engine the application uses and with what connection, then builds the
 * matching database class. Its static fields form one process-wide buffer of type, name, GUID and
 * decrypted connection string, shared by every instance. funcFillZalnolixDataAsync fills that
 * buffer from the first saved configuration and falls back to registry values, detecting a local
 * engine (LocalDB or SQLite) when nothing usable is stored. It then saves the result back
 * encrypted. The funcGetClassAsync overloads map a type name to a concrete engine class,
 * defaulting to SQLite, and the parameterless one fills the buffer before using it.
 */
using data.zalsaria;
using data.fiscal.io.Engineer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io {
    public class clsZalnolixFactory {
        /// <summary>
        /// The comparison is case-sensitive, so only the upper-case constant names are recognised
        /// as local.
        /// </summary>
        public bool funcIsLocalZalnolix(string pZalnolixType) {
            string zalnolixType = clsFunction.funcGetValue(pZalnolixType, "");
            if(zalnolixType.Equals(SQLLITE_NAME)) {
                return true;
            } else if(zalnolixType.Equals(LOCALDB_NAME)) {
                return true;
            } else if(string.IsNullOrEmpty(zalnolixType)) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Uses the shared buffered type, so the answer depends on what was last filled or set.
        /// </summary>
        public bool funcIsLocalZalnolix() {
            return funcIsLocalZalnolix(_ZalnolixType);
        }
        /// <summary>
        /// Resets the shared buffer so the next funcFillZalnolixDataAsync reloads from the saved
        /// configuration and registry.
        /// </summary>
        public void funcClearBuffer() {
            _HasBuffer = false;
            string EmptyStr = string.Empty;
            _ZalnolixType    = EmptyStr;
            _ZalnolixDesc    = EmptyStr;
            _ZalnolixGuid    = EmptyStr;
            _ZalnolixCStr    = EmptyStr;
            _ZalnolixPort    = EmptyStr;
            _ZalnolixServer  = EmptyStr;
            _ZalnolixName    = EmptyStr;
        }
        /// <summary>
        /// Loads a chosen configuration straight into the shared buffer and marks it filled, so a
        /// later funcFillZalnolixDataAsync keeps these values and reads nothing stored.
        /// </summary>
        public void funcSetZalnolixCStr(ZalnolixConStrModel pclsModel) {
            _ZalnolixGuid = pclsModel.ZalnolixGuid;
            _ZalnolixDesc = pclsModel.ZalnolixDesc;
            _ZalnolixType = pclsModel.ZalnolixType;
            _ZalnolixName = pclsModel.ZalnolixName;
            _ZalnolixServer = pclsModel.ZalnolixServer;
            _ZalnolixPort = pclsModel.ZalnolixPort;
            // The model holds the connection string encrypted, and the buffer always holds it
            // decrypted.
            _ZalnolixCStr = _clsSecurity.funcDecryptSymetric(pclsModel.ZalnolixConStr, false);
            _HasBuffer = true;
        }
        public string funcGetZalnolixGuid() {
            return _ZalnolixGuid;
        }
        public string funcGetZalnolixDesc() {
            return _ZalnolixDesc;
        }
        public string funcGetZalnolixType() {
            return _ZalnolixType;
        }
        public string funcGetZalnolixName() {
            return _ZalnolixName;
        }
        /// <summary>
        /// Maps the buffered type to the local database file path for LocalDB or SQLite; any other
        /// type, or none, gives an empty string.
        /// </summary>
        public string funcGetLocalDatabasePath() {
            clsFileManager fm = new clsFileManager();
            string localDatabasePath = string.Empty;
            switch((_ZalnolixType ?? string.Empty).ToUpper()) {
                case SQLLITE_NAME:
                    localDatabasePath = fm.funcGetSqlLiteZalnolixName(); break;
                case LOCALDB_NAME:
                    localDatabasePath = fm.funcGetSqlSrvLocZalnolixName(); break;
                default: 
                    localDatabasePath = string.Empty; break;
            }
            return localDatabasePath;
        }
        /// <summary>
        /// Calls funcGetZalnolixCStr and passes the lowercased result, together with the markers
        /// "dbcloud" and ".fiscal.io", to clsFunction.Contains.
        /// </summary>
        public bool IsDbCloud() {
            string connectionString = funcGetZalnolixCStr().ToLower();
            return clsFunction.Contains(connectionString, "dbcloud", ".fiscal.io", false);
        }
        /// <summary>
        /// Stores a default SQLite setup with an empty name and connection string in the registry.
        /// </summary>
        public void funcSetSqlLiteZalnolixType() {
            string zalnolixType = SQLLITE_NAME;
            string zalnolixName = string.Empty;
            string zalnolixCStr = string.Empty;

            // Each key is written twice, once with the flag true and once with it false, and
            // funcGetZalnolixCStr reads back from both.
            clsFunction.funcSetRegisterValue("ZalnolixDesc", "Conexão Padrão"    , true);
            clsFunction.funcSetRegisterValue("ZalnolixDesc", "Conexão Padrão"    , false);
            clsFunction.funcSetRegisterValue("ZalnolixType", zalnolixType             , true);
            clsFunction.funcSetRegisterValue("ZalnolixType", zalnolixType             , false);
            clsFunction.funcSetRegisterValue("ZalnolixName", zalnolixName             , true);
            clsFunction.funcSetRegisterValue("ZalnolixName", zalnolixName             , false);
            clsFunction.funcSetRegisterValue("ZalnolixConStr", zalnolixCStr           , true);
            clsFunction.funcSetRegisterValue("ZalnolixConStr", zalnolixCStr           , false);
        }



        /// <summary>
        /// Reads the connection string without changing the buffer: it uses the buffered value if
        /// present, otherwise the saved configuration, then the registry, and returns it decrypted.
        /// </summary>
        public string funcGetZalnolixCStr() {
            string returnFunc = _ZalnolixCStr;
            if(!clsFunction.IsEmpty(returnFunc)) {
                return returnFunc;
            }
            // A buffered SQLite connection with a GUID legitimately has no connection string, so
            // it returns empty here instead of searching elsewhere.
            if(!clsFunction.IsEmpty(_ZalnolixGuid) && clsFunction.IsEqual(_ZalnolixType, SQLLITE_NAME, true)) {
                return returnFunc;
            }
            // Only the first saved configuration is used, and an empty model stands in when none
            // exists.
            List<ZalnolixConStrModel> listZalnolixCStr = _clsZalnolixConStr.funcLoadZalnolixConfigBuffer();
            ZalnolixConStrModel clsZalnolixCstr = listZalnolixCStr.FirstOrDefault();
            if(clsZalnolixCstr == null) { clsZalnolixCstr = new ZalnolixConStrModel(); }
            returnFunc = clsZalnolixCstr.ZalnolixConStr;
            // The registry is consulted only when the saved configuration has neither a GUID nor a
            // connection string; the flag false source is tried before flag true.
            if(clsFunction.IsEmpty(clsZalnolixCstr.ZalnolixGuid) && clsFunction.IsEmpty(returnFunc)) {
                returnFunc = clsFunction.funcGetRegisterValue("ZalnolixConStr", false, true);
            }
            if(clsFunction.IsEmpty(clsZalnolixCstr.ZalnolixGuid) && clsFunction.IsEmpty(returnFunc)) {
                returnFunc = clsFunction.funcGetRegisterValue("ZalnolixConStr", true, true);
            }
            if(clsFunction.IsEmpty(returnFunc)) {
                return returnFunc;
            }
            // A value that fails to decrypt yields an empty string instead of an exception.
            try {
                returnFunc = _clsSecurity.funcDecryptSymetric(returnFunc, false);
            } catch {
                returnFunc = string.Empty;
            }
            return returnFunc;
        }
        /// <summary>
        /// Buffer, dados em memória de conexões
        /// </summary>
        public async Task<bool> funcFillZalnolixDataAsync() {
            // Each of these early exits keeps an already-filled buffer, so funcClearBuffer must
            // run before the stored data can be reloaded.
            if (_HasBuffer) {
                return true;
            }
            if (!clsFunction.IsEmpty(_ZalnolixCStr)) {
                return true;
            }
            if (!clsFunction.IsEmpty(_ZalnolixGuid) && clsFunction.IsEqual(_ZalnolixType, SQLLITE_NAME, true)) {
                return true;
            }
            // Fields come from the first saved configuration, and the registry (flag true) is only
            // read for those it leaves empty.
            List<ZalnolixConStrModel> listZalnolixCStr = _clsZalnolixConStr.funcLoadZalnolixConfigBuffer();
            ZalnolixConStrModel clsZalnolixCstr = listZalnolixCStr.FirstOrDefault();
            if(clsZalnolixCstr == null) { clsZalnolixCstr = new ZalnolixConStrModel(); }
            _ZalnolixGuid = clsZalnolixCstr.ZalnolixGuid;
            _ZalnolixDesc = clsZalnolixCstr.ZalnolixDesc;
            _ZalnolixType = clsZalnolixCstr.ZalnolixType;
            if (clsFunction.IsEmpty(_ZalnolixType)) {
                _ZalnolixType = clsFunction.funcGetRegisterValue("ZalnolixType", true, true);
            }
            // A configured local type whose database file is missing is replaced by a fresh
            // detection, which also rewrites the registry.
            if(!clsFunction.IsEmpty(_ZalnolixType) && (funcIsLocalZalnolix(_ZalnolixType) && !funcIsLocalZalnolixExist(_ZalnolixType))){
                _ZalnolixType = await funcGetLocalZalnolixTypeAsync();
            }
            if(clsFunction.IsEmpty(_ZalnolixType)) {
                _ZalnolixType = await funcGetLocalZalnolixTypeAsync();
            }
            // Detection always returns a non-empty name, so the type is set at this point, and
            // upper-casing matches it to the constants.
            _ZalnolixType = _ZalnolixType.ToUpper();
            _ZalnolixName = clsZalnolixCstr.ZalnolixName;
            if(clsFunction.IsEmpty(_ZalnolixName)) {
                _ZalnolixName = clsFunction.funcGetRegisterValue("ZalnolixName", true, true);
            }
            // Default name: "zalsariadba" for LocalDB, otherwise the type name itself, e.g.
            // "SQLLITE".
            if(clsFunction.IsEmpty(_ZalnolixName)) {
                if (clsFunction.IsEqual(_ZalnolixType, LOCALDB_NAME)) {
                    _ZalnolixName = "zalsariadba";
                } else {
                    _ZalnolixName = _ZalnolixType;
                }
            }
            // _ZalnolixServer and _ZalnolixPort are not read here and keep whatever
            // funcSetZalnolixCStr last stored, or empty.
            _ZalnolixCStr = clsZalnolixCstr.ZalnolixConStr;
            if(clsFunction.IsEmpty(clsZalnolixCstr.ZalnolixGuid) && clsFunction.IsEmpty(_ZalnolixCStr)) {
                _ZalnolixCStr = clsFunction.funcGetRegisterValue("ZalnolixConStr", true, true);
            }
            if(clsFunction.IsEmpty(_ZalnolixCStr)) {
                _ZalnolixCStr = "";
            }
            if(!clsFunction.IsEmpty(_ZalnolixCStr)) {
                try {
                    _ZalnolixCStr = _clsSecurity.funcDecryptSymetric(_ZalnolixCStr, false);
                } catch {
                    _ZalnolixCStr = string.Empty;
                }
            }
            // A LocalDB setup with no stored GUID or connection string gets one built from the
            // type and name.
            if (clsFunction.IsEmpty(clsZalnolixCstr.ZalnolixGuid) && clsFunction.IsEmpty(_ZalnolixCStr) && clsFunction.IsEqual(_ZalnolixType, LOCALDB_NAME)) {
                _ZalnolixCStr = clsDataGeral.funcGetZalnolixStrCon(_ZalnolixType, _ZalnolixName);
            }
            // Every LocalDB connection string passes through funcFixConStr so it carries the
            // database file, database name and MARS settings.
            if(_ZalnolixType.Equals(LOCALDB_NAME)) {
                _ZalnolixCStr = funcFixConStr(_ZalnolixType, _ZalnolixCStr);
            }
            // A missing GUID is generated in upper case and written into the loaded model, so the
            // saved copy below keeps it.
            if(clsFunction.IsEmpty(_ZalnolixGuid)) {
                clsZalnolixCstr.ZalnolixGuid = _ZalnolixGuid = Guid.NewGuid().ToString().ToUpper();
            }
            var clsNewZalnolixCStr = new ZalnolixConStrModel() {
                ZalnolixServer   = _ZalnolixServer,
                ZalnolixPort     = _ZalnolixPort,
                ZalnolixDesc     = _ZalnolixDesc,
                ZalnolixType     = _ZalnolixType,
                ZalnolixName     = _ZalnolixName,
                ZalnolixService  = clsZalnolixCstr.ZalnolixService,
                ZalnolixGuid     = clsZalnolixCstr.ZalnolixGuid,
                ZalnolixUserId   = clsZalnolixCstr.ZalnolixUserId,
                ZalnolixPassword = clsZalnolixCstr.ZalnolixPassword,
                ZalnolixAddStr   = clsZalnolixCstr.ZalnolixAddStr,
            };
            // The connection string is re-encrypted before saving, so the stored configuration
            // never holds the decrypted form that the buffer keeps.
            clsNewZalnolixCStr.ZalnolixConStr = _clsSecurity.funcEncryptTextSymetric(_ZalnolixCStr, false);
            _clsZalnolixConStr.funcSaveZalnolixConfigBuffer(clsNewZalnolixCStr, true);
            _HasBuffer = true;
            return true;
        }
        private string funcFixConStr(string pZalnolixType, string pConStr) {
            clsFileManager fm = new clsFileManager();
            // Checks the shared _ZalnolixType, not the pZalnolixType argument.
            if(!_ZalnolixType.Equals(LOCALDB_NAME)) {
                return pConStr;
            }
            string returnFunc = clsFunction.funcGetValue(pConStr, "");
            // The matches here are case-sensitive text searches, so a key already present in other
            // casing is added again.
            if(!returnFunc.Contains("AttachDbFileName")) {
                string zalnolixFile = fm.funcGetSqlSrvLocZalnolixName();
                if(!returnFunc.EndsWith(";")) {
                    returnFunc += ";";
                }
                returnFunc = returnFunc + $"AttachDbFileName={zalnolixFile};";
            }
            // An existing segment starting with "Database" is rewritten to name zalsariadba, and
            // Replace changes every occurrence of that segment's text.
            if(!returnFunc.Contains("=zalsariadba")) {
                string[] splitStr = returnFunc.Split(';');
                bool foundit = false;
                foreach (string itm in splitStr) {
                    if(clsFunction.funcGetValue(itm, "").StartsWith("Database")) {
                        returnFunc = returnFunc.Replace(itm, "Database=zalsariadba");
                        foundit = true;
                        break;
                    }
                }
                if(!foundit) {
                    returnFunc += "Database=zalsariadba;";
                }
            }
            if (!returnFunc.Contains("MultipleActiveResultSets=True;")) {
                if (!returnFunc.EndsWith(";")) {
                    returnFunc += ";";
                }
                returnFunc += "MultipleActiveResultSets=True;";
            }
            return returnFunc;
        }
        /// <summary>
        /// Writes the detected local type to the registry; only LocalDB gets a name and an
        /// encrypted default connection string, and SQLite leaves both empty.
        /// </summary>
        private void funcDefineLocalZalnolixData(string pZalnolixType) {
            clsSecurity clsSec = new clsSecurity();
            string zalnolixType = clsFunction.funcGetValue(pZalnolixType, "");
            string zalnolixName = string.Empty;
            string zalnolixCStr = string.Empty;
            if(clsFunction.IsEqual(pZalnolixType, LOCALDB_NAME)) {
                zalnolixName = "zalsariadba";
                zalnolixCStr = clsDataGeral.funcGetZalnolixStrCon(zalnolixType, zalnolixName);
                zalnolixCStr = clsSec.funcEncryptTextSymetric(zalnolixCStr, false);
            }
            clsFunction.funcSetRegisterValue("ZalnolixDesc", "Conexão Padrão"    , true);
            clsFunction.funcSetRegisterValue("ZalnolixDesc", "Conexão Padrão"    , false);
            clsFunction.funcSetRegisterValue("ZalnolixType", zalnolixType             , true);
            clsFunction.funcSetRegisterValue("ZalnolixType", zalnolixType             , false);
            clsFunction.funcSetRegisterValue("ZalnolixName", zalnolixName             , true);
            clsFunction.funcSetRegisterValue("ZalnolixName", zalnolixName             , false);
            clsFunction.funcSetRegisterValue("ZalnolixConStr", zalnolixCStr           , true);
            clsFunction.funcSetRegisterValue("ZalnolixConStr", zalnolixCStr           , false);
        }
        /// <summary>
        /// Upper-cases the type before comparing, and any type other than the two local ones
        /// reports false.
        /// </summary>
        public bool funcIsLocalZalnolixExist(string pZalnolixType) {
            clsFileManager clsFm = new clsFileManager();
            string pathToZalnolixLocal = clsFm.funcGetSqlSrvLocZalnolixName();
            string pathToZalnolixSqlite = clsFm.funcGetSqlLiteZalnolixName();
            string zalnolixType = clsFunction.funcGetValue(pZalnolixType, "").ToUpper();
            if(zalnolixType.Equals(LOCALDB_NAME)) {
                return System.IO.File.Exists(pathToZalnolixLocal);
            } else if(zalnolixType.Equals(SQLLITE_NAME)) {
                return System.IO.File.Exists(pathToZalnolixSqlite);
            }
            return false;
        }
        /// <summary>
        /// Chooses a local engine in a fixed order: an existing LocalDB database file, an existing
        /// SQLite file, a LocalDB instance that connects or starts, and otherwise SQLite. It
        /// therefore never returns empty.
        /// </summary>
        private async Task<string> funcGetLocalZalnolixTypeAsync(bool pSetLocal = true) {
            clsSqlSrvLocUtil clsSqlSrvLocUtil = new clsSqlSrvLocUtil();
            clsFileManager clsFm = new clsFileManager();
            string pathToZalnolixLocal = clsFm.funcGetSqlSrvLocZalnolixName();
            string pathToZalnolixSqlite = clsFm.funcGetSqlLiteZalnolixName();
            string zalnolixType = string.Empty;
            if(System.IO.File.Exists(pathToZalnolixLocal)) {
                zalnolixType = LOCALDB_NAME;
            } else if(System.IO.File.Exists(pathToZalnolixSqlite)) {
                zalnolixType = SQLLITE_NAME;
            } else if((await clsSqlSrvLocUtil.funcIsAvaliableAsync()).ActionDone) {
                zalnolixType = LOCALDB_NAME;
            } else {
                zalnolixType = SQLLITE_NAME;
            }
            // With the default true, every detection overwrites the registry configuration through
            // funcDefineLocalZalnolixData.
            if(pSetLocal) {
                funcDefineLocalZalnolixData(zalnolixType);
            }
            return zalnolixType;
        }
        /// <summary>
        /// Instancia o objeto do banco de dados correspondente a conexão buffer ou global
        /// </summary>
        public async Task<intDatabase> funcGetClassAsync() {
            // Filling first makes the buffered values valid before they are passed on.
            await funcFillZalnolixDataAsync();
            return await funcGetClassAsync(_ZalnolixType, _ZalnolixCStr, _ZalnolixName, _ZalnolixGuid);
        }
        /// <summary>
        /// Instancia a classe com a conexão do sistema externo
        /// </summary>
        /// <param name="pclsExtSys"></param>
        public async Task<intDatabase> funcGetClassAsync(ExtSyst pclsExtSys) {
            // An external system connection carries no name or GUID, so empty strings are passed
            // for both.
            return await funcGetClassAsync(pclsExtSys.ZalnolixType, pclsExtSys.ZalnolixConSTr, string.Empty, string.Empty);
        }
        public async Task<intDatabase> funcGetClassAsync(string pZalnolixType, string pConStr) {
            return await funcGetClassAsync(pZalnolixType, pConStr, string.Empty, string.Empty);
        }
        /// <summary>
        /// An empty type triggers local detection, which also writes the registry. Type names are
        /// upper-cased, and any name not listed falls through to the SQLite class.
        /// </summary>
        public async Task<intDatabase> funcGetClassAsync(string pZalnolixType, string pZalnolixCStr, string pZalnolixName, string pZalnolixGuid) {
            if(clsFunction.IsEmpty(pZalnolixType)) {
                pZalnolixType = await funcGetLocalZalnolixTypeAsync();
            }
            string bufferType = pZalnolixType.ToUpper();
            if (clsFunction.IsEqual(bufferType, "POSTGRESQL")) {
                return new clsZalnolixPostgreSql(pZalnolixCStr, pZalnolixName, pZalnolixGuid);
            } else if (clsFunction.IsEqual(bufferType, "MYSQL")) {
                return new clsZalnolixMySql(pZalnolixCStr, pZalnolixName, pZalnolixGuid);
            } else if (clsFunction.IsEqual(bufferType, "SQLSERVER")) {
                // Both server SQL Server and LocalDB use the same class, which receives the type
                // name to tell them apart.
                return new clsZalnolixSqlServer(pZalnolixType, pZalnolixCStr, pZalnolixName, pZalnolixGuid);
            } else if (clsFunction.IsEqual(bufferType, LOCALDB_NAME)) {
                return new clsZalnolixSqlServer(pZalnolixType, pZalnolixCStr, pZalnolixName, pZalnolixGuid);
            } else if (clsFunction.IsEqual(bufferType, "ORACLE")) {
                return new clsZalnolixOracle(pZalnolixCStr, pZalnolixName, pZalnolixGuid);
            } else if (clsFunction.IsEqual(bufferType, "SYBASE")) {
                return new clsZalnolixSyBase(pZalnolixCStr, pZalnolixName, pZalnolixGuid);
            } else if (clsFunction.IsEqual(bufferType, "FIREBIRD")) {
                return new clsZalnolixFirebird(pZalnolixCStr, pZalnolixName, pZalnolixGuid);
            } else if (clsFunction.IsEqual(bufferType, "OLEDCON")) {
                return new clsZalnolixOleDb(pZalnolixCStr, pZalnolixName, pZalnolixGuid);
            } else if (clsFunction.IsEqual(bufferType, "ODBCCON")) {
                return new clsZalnolixOdbc(pZalnolixCStr, pZalnolixName, pZalnolixGuid);
            } else if (clsFunction.IsEqual(bufferType, "SAPHANA")) {
                return new clsZalnolixSapHana(pZalnolixCStr, pZalnolixName, pZalnolixGuid);
            }
            return new clsZalnolixSqlLite(pZalnolixCStr, pZalnolixName, pZalnolixGuid);
        }
        /// <summary>
        /// A non-empty connection string with no ';' is taken as encrypted and decrypted first,
        /// while one containing ';' is used as plain text.
        /// </summary>
        public async Task<intDatabase> funcGetClassAsync(ZalnolixConStrModel pclsModel) {
            bool concatDone = true;
            string zalnolixConStr = clsFunction.funcGetValue(pclsModel.ZalnolixConStr, "");
            if(zalnolixConStr.Contains(";")) {
                concatDone = false;
            } else if(clsFunction.IsEmpty(zalnolixConStr)) {
                concatDone = false;
            }
            if(concatDone) {
                zalnolixConStr = _clsSecurity.funcDecryptSymetric(zalnolixConStr, false);
            }
            return await funcGetClassAsync(pclsModel.ZalnolixType, zalnolixConStr, pclsModel.ZalnolixName, pclsModel.ZalnolixGuid);
        }

        //OBJS
        public util.fiscal.io.clsSecurity _clsSecurity = new util.fiscal.io.clsSecurity();
        //CONST
        public const string SQLLITE_NAME    = "SQLLITE";
        /// <summary>
        /// Stored in the registry key ZalnolixType and matched as literal text in clsSqlSrvLocUtil.
        /// </summary>
        public const string LOCALDB_NAME    = "SQLSRVLOC";
        //STATIC
        private static string _ZalnolixGuid      = string.Empty;
        /// <summary>
        /// Static, so every factory instance reads and writes the same buffer until funcClearBuffer
        /// resets it.
        /// </summary>
        private static string _ZalnolixDesc      = string.Empty;
        private static string _ZalnolixType      = string.Empty;
        private static string _ZalnolixName      = string.Empty;
        private static string _ZalnolixServer    = string.Empty;
        private static string _ZalnolixPort      = string.Empty;
        private static string _ZalnolixCStr      = string.Empty;
        private static bool   _HasBuffer    = false;
        /// <summary>
        /// Static loader and saver for the saved connection configurations, shared by all
        /// instances.
        /// </summary>
        public static clsZalnolixConStr _clsZalnolixConStr = new clsZalnolixConStr();
    }
}
