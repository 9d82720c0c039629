/*
 * Runs Microsoft SQL Server work over one long-lived SqlConnection, for either a server database
 * (type "SQLSERVER") or a database held in a local data file (type "SQLSRVLOC"). funcOpenAsync
 * picks the open routine for the type and then probes once for OFFSET/FETCH support.
 * funcGetConnAsync opens the connection lazily or reopens it, and each command method gets its
 * connection through it; most of them do so inside a delegate handed to the inherited
 * funcRunSqlActionAsync. Results are cached in shared state: the static _HasPagination, the
 * inherited _HasIgnoreDuplicateKey and a per-instance table dictionary. Most failures become
 * clsReturn messages instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections.Concurrent;
using Dapper;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    /// <summary>
    /// The type, name, guid and connection-string fields set here are inherited from
    /// clsAbsEngineer; the constructor opens nothing, so the first funcOpenAsync or
    /// funcGetConnAsync call creates the connection.
    /// </summary>
    public class clsZalnolixSqlServer : clsAbsEngineer, intDatabase, IDisposable
    {

        /// <summary>
        /// The single connection used by every command; null means never opened or disposed, and
        /// funcGetConnAsync replaces it when it is closed or broken.
        /// </summary>
        private SqlConnection _Connection = null;


        #region "Public Functions"

        private object varObjLock = new object();

        /// <summary>
        /// Only used to name the engine inside error message text.
        /// </summary>
        private string _NickName = string.Empty;

        /// <summary>
        /// Supplies the local data-file path and the directory access check used when creating the
        /// local database.
        /// </summary>
        private clsFileManager varclsFileManager = new clsFileManager();
        /// <summary>
        /// The type is upper-cased and the name lower-cased once here; the type comparisons and the
        /// name placeholders in later SQL use these stored values.
        /// </summary>
        public clsZalnolixSqlServer(string pZalnolixType, string pConString, string pZalnolixName, string pZalnolixGuid)
        {

            _ZalnolixType = pZalnolixType.ToUpper();
            _ZalnolixName = pZalnolixName.ToLower();
            _ZalnolixGuid = pZalnolixGuid;
            _ConString = pConString;
            _NickName = "SqlServer";

        }

        /// <summary>
        /// SqlConnection.ClearAllPools empties every SqlClient pool in the process, not only the
        /// pool behind this instance's connection string. The forced collection and finalizer wait
        /// let connection objects that are no longer referenced be finalized right away.
        /// </summary>
        public override void funcClearAllPools()
        {

            SqlConnection.ClearAllPools();

            GC.Collect();

            GC.WaitForPendingFinalizers();
        }
        /// <summary>
        /// Exposes the inherited page-query builder publicly and passes every argument through
        /// unchanged.
        /// </summary>
        public string funcGetSqlPage<T>(string pFilter, string pOrder, int pPageSize = 0, long pStart = 0, Type pObjType = null, string ptableName = null, string pSelect = "*")
        {
            return base.funcGetSqlPage<T>(pFilter, pOrder, pPageSize, pStart, pObjType, ptableName, pSelect);
        }
        /// <summary>
        /// Repeated calls return at the null check, and setting the field to null makes a later
        /// funcGetConnAsync open a fresh connection instead of reusing the disposed one.
        /// </summary>
        public void Dispose()
        {
            if (_Connection == null)
            {
                return;
            }

            _Connection.Close();
            _Connection.Dispose();
            _Connection = null;

        }

        /// <summary>
        /// Closes without disposing or clearing the field, so funcGetConnAsync later sees a Closed
        /// state and opens a new connection. With no connection, Close raises a
        /// NullReferenceException that ends up as a message in the result. The method contains no
        /// await, so it completes synchronously.
        /// </summary>
        public override async Task<clsReturn> funcCloseAsync()
        {

            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                _Connection.Close();
            }
            catch (Exception varExc)
            {
                String varMessageExc = "Erro ao fechar o banco de dados no " + _NickName + ".";
                varMessageExc += Environment.NewLine;

                varMessageExc += "Mensagem: " + clsFunction.funcGetExceptionMessage("", varExc);

                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessageExc, varExc, ""));
            }

            return varclsReturnFunc;

        }

        /// <summary>
        /// For a type other than the two known ones, no connection is opened and the result stays
        /// empty; the pagination probe then records false unless the static flag was already set by
        /// another instance.
        /// </summary>
        public override async Task<clsReturn> funcOpenAsync()
        {

            clsReturn varclsReturnFunc = new clsReturn();
            string varSql = string.Empty;
            try
            {

                if (clsFunction.IsEqual(_ZalnolixType, "SQLSERVER"))
                {
                    varclsReturnFunc = await funcOpenSqlServerZalnolixAsync();
                }
                else if (clsFunction.IsEqual(_ZalnolixType, "SQLSRVLOC"))
                {
                    varclsReturnFunc = await funcOpenSqlSrvLocZalnolixAsync();
                }

                // Any message stops here, including the retry messages from the local open, so the
                // pagination probe runs only after a clean open.
                if (varclsReturnFunc.HasMessage())
                {
                    return varclsReturnFunc;
                }

           
                // Only errors from the probe are merged; the probe's own outcome goes to the
                // static _HasPagination flag.
                var varClsReturn = await funcCheckPaginationAsync();
               

                if (varClsReturn.HasError)
                {
                    varclsReturnFunc.AddRange(varClsReturn);
                }

            }
            catch (Exception varExc)
            {
                String varMessageExc = "Erro ao conectar no banco de dados " + _NickName + ".";
                varMessageExc += Environment.NewLine;


                varMessageExc += "Mensagem: " + clsFunction.funcGetExceptionMessage("", varExc);

                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessageExc, varExc, ""));
            }

            return varclsReturnFunc;
        }

        /// <summary>
        /// Each call builds a new SqlConnection from _ConString. A false result from the 60-second
        /// wait, or a final state other than Open, is reported with the same timeout message.
        /// </summary>
        private async Task<clsReturn> funcOpenSqlServerZalnolixAsync()
        {

            clsReturn varclsReturnFunc = new clsReturn();
            try
            {

                var varUserMessage = new clsMessage("E", "9999", "Tempo para conexão no banco de dados superior a 60 segundos.");

                _Connection = new SqlConnection(_ConString);

                var resultTask = _Connection.OpenAsync().WaitAsync(TimeSpan.FromSeconds(60));

                if (!await resultTask)
                {
                    varclsReturnFunc.AddMessage(varUserMessage);
                    return varclsReturnFunc;
                }

                // Spins on the calling thread without yielding until the connection state leaves
                // Connecting.
                while (_Connection.State.Equals(ConnectionState.Connecting)) { }

                if (_Connection == null)
                {
                    varclsReturnFunc.AddMessage(varUserMessage);
                    return varclsReturnFunc;
                }

                if (_Connection.State != ConnectionState.Open)
                {
                    varclsReturnFunc.AddMessage(varUserMessage);
                    return varclsReturnFunc;
                }

            }
            catch (Exception varExc)
            {
                String varMessageExc = "Erro ao conectar no banco de dados " + _NickName + ".";
                varMessageExc += Environment.NewLine;

                varMessageExc += "Mensagem: " + clsFunction.funcGetExceptionMessage("", varExc);

                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessageExc, varExc, ""));
            }

            return varclsReturnFunc;

        }

        /// <summary>
        /// Static, so one probe result is shared by every instance in the process; once set, no
        /// code here resets it, and later instances skip the probe.
        /// </summary>
        static bool? _HasPagination;

        /// <summary>
        /// The flag is set to false when the connection is missing or not open. Otherwise it is
        /// true when the OFFSET/FETCH query runs and false on any exception, so a failing probe is
        /// never reported as an error.
        /// </summary>
        private async Task<clsReturn> funcCheckPaginationAsync()
        {


            clsReturn varReturnFunc = new clsReturn();
            try
            {

                if (_HasPagination != null)
                {
                    return varReturnFunc;
                }

                if (_Connection == null)
                {
                    _HasPagination = false;
                    return varReturnFunc;
                }

                if (_Connection.State != ConnectionState.Open)
                {
                    _HasPagination = false;
                    return varReturnFunc;
                }

                if (_HasPagination != null)
                {
                    return varReturnFunc;
                }


                /* SQL SERVER ONLY SUPORTS PAGINATION FROM 2012 SERVER */
                var SqlString = "SELECT table_name FROM INFORMATION_SCHEMA.TABLES ORDER BY table_name OFFSET 0 ROWS FETCH NEXT 1 ROWS ONLY";

                // The statement's rows are discarded; only whether the server accepts the OFFSET
                // ... FETCH syntax matters.
                await funcExecuteNonQueryAsync(SqlString);

                _HasPagination = true;


            }
            catch (Exception)
            {

                _HasPagination = false;
            }

            return varReturnFunc;

        }

        /// <summary>
        /// Keyed by the table name exactly as passed, with the default case-sensitive comparer, so
        /// "Nfe" and "nfe" are probed and cached separately.
        /// </summary>
        private ConcurrentDictionary<string, bool> _bufferHasDuplicateKey = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Looks for any ignore_dup_key index on the table by resolving OBJECT_ID from database,
        /// schema and table name. For database "fiscal", schema "dbo" and table "nfe", the argument
        /// becomes 'fiscal.dbo.nfe'. One returned row yields true.
        /// </summary>
        private async Task<bool> funcCheckTableAllowIgnoreDuplicateKeyAsync(string pTableName)
        {

            bool pTableNameValue = false;
            try
            {

                var varZalnolixName = clsFunction.funcGetValue(_ZalnolixName, string.Empty).ToLower();
                var varTableName = clsFunction.funcGetValue(pTableName, string.Empty).ToLower();

                // The lookup uses the raw name, while the query below uses the lower-cased copy.
                if (_bufferHasDuplicateKey.TryGetValue(pTableName, out pTableNameValue))
                {
                    return pTableNameValue;
                }

                // These early returns still pass through the finally block, so a false caused by a
                // missing or closed connection is cached for the table as well.
                if (_Connection == null) return false;
                if (_Connection.State != ConnectionState.Open) return false;
                var SqlString = "select top 1 ignore_dup_key from sys.indexes as i " +
                    "INNER JOIN  INFORMATION_SCHEMA.TABLES AS t on i.object_id = OBJECT_ID(@ZalnolixName + '.' + t.TABLE_SCHEMA + '.' + @TableName)" +
                    "  WHERE ignore_dup_key = 1 AND t.TABLE_NAME = @TableName";

                var varParamList = new Dictionary<string, object> { { "ZalnolixName", varZalnolixName }, { "TableName", varTableName } };

                var varResult = await this.funcQueryAsync<int>(SqlString, varParamList);
                if (varResult.Count() > 0)
                {

                    pTableNameValue = true;
                }


            }
            catch (Exception)
            {

                pTableNameValue = false;
                // In admin mode the exception is rethrown, but the finally block still caches
                // false for the table first.
                if (clsFunction.IsAdmin)
                {
                    throw;
                }
            }
            finally
            {

                // TryAdd keeps the first value stored, so the cache hit above and concurrent
                // callers do not overwrite it.
                _bufferHasDuplicateKey.TryAdd(pTableName, pTableNameValue);
            }

            return pTableNameValue;

        }

        /// <summary>
        /// Fills the inherited _HasIgnoreDuplicateKey. A null connection returns without setting
        /// it, so a later call probes again. A closed connection sets false and stops at the next
        /// check. When the query finds no matching index, the flag stays null and the query reruns
        /// on every call.
        /// </summary>
        private async Task<clsReturn> funcCheckDatabaseAllowIgnoreDuplicateKeyAsync()
        {

            var varReturnFunc = new clsReturn();
            try
            {


                if (_HasIgnoreDuplicateKey != null)
                {
                    return varReturnFunc;
                }

                if (_Connection == null) return varReturnFunc;
                if (_HasIgnoreDuplicateKey != null) return varReturnFunc;


                if (_Connection.State != ConnectionState.Open)
                {
                    _HasIgnoreDuplicateKey = false;
                }

                if (_HasIgnoreDuplicateKey != null) return varReturnFunc;

                var SqlString = "select top 1 ignore_dup_key from sys.indexes WHERE ignore_dup_key = 1";

                var varResult = await this.funcQueryAsync<int>(SqlString);
                if (varResult.Count() > 0)
                {
                    _HasIgnoreDuplicateKey = true;
                }


            }
            catch (Exception)
            {
                // In admin mode the rethrow happens before false is stored, so the flag stays
                // null.
                if (clsFunction.IsAdmin)
                {
                    throw;
                }
                _HasIgnoreDuplicateKey = false;
            }

            return varReturnFunc;

        }

        /// <summary>
        /// Makes up to five attempts, since the counter is incremented before each try while it is
        /// at most 4. Each attempt waits up to 120 seconds, so the worst case is about 600 seconds.
        /// The result is cleared at the start of each attempt, so only the last failure's message
        /// is returned.
        /// </summary>
        public async Task<clsReturn> funcOpenSqlSrvLocZalnolixAsync()
        {

            clsReturn varclsReturnFunc = new clsReturn();

            var varCounter = 0;
            while (varCounter <= 4)
            {
                try
                {
                    varCounter += 1;

                    varclsReturnFunc.Clear();


                    // The timeout suffix is appended to the stored connection string itself, and
                    // the Contains check keeps repeated calls from adding it twice.
                    if (!clsFunction.Contains(_ConString, "Connection Timeout=60;"))
                    {
                        _ConString += "Connection Timeout=60;";
                    }

                    _Connection = new SqlConnection(_ConString);

                    var resultTask = _Connection.OpenAsync().WaitAsync(TimeSpan.FromSeconds(120));

                    if (!await resultTask)
                    {
                        var message = new clsMessage("W", "9999", "Tempo para conexão no banco de dados superior a 120 segundos.");
                        varclsReturnFunc.AddMessage(message);
                        continue;
                    }

                    while (_Connection.State.Equals(ConnectionState.Connecting))
                    {

                    }

                    // Clearing here and forcing the counter past 4 marks success; the break then
                    // leaves the loop with an empty result.
                    varclsReturnFunc.Clear();

                    varCounter = 99;

                    break;


                }
                catch (Exception varExc)
                {
                    String varMessageExc = "Erro ao conectar no banco de dados " + _NickName + ".";
                    varMessageExc += Environment.NewLine;

                    varMessageExc += "Mensagem: " + clsFunction.funcGetExceptionMessage("", varExc);

                    varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessageExc, varExc, ""));

                    continue;
                }

            }


            return varclsReturnFunc;

        }

        /// <summary>
        /// Unknown types fall through and return an empty result without creating anything.
        /// </summary>
        public async Task<clsReturn> funcCreateDataBaseAsync()
        {

            clsReturn varclsReturnFunc = new clsReturn();
            try
            {

                if (clsFunction.IsEqual(_ZalnolixType, "SQLSERVER"))
                {
                    varclsReturnFunc = await funcCreateSqlServerZalnolixAsync();
                }
                else if (clsFunction.IsEqual(_ZalnolixType, "SQLSRVLOC"))
                {
                    varclsReturnFunc = await funcCreateSqlSrvLocZalnolixAsync();
                }

                if (varclsReturnFunc.HasError)
                {
                    return varclsReturnFunc;
                }


            }
            catch (Exception varExc)
            {
                String varMessageExc = "Erro ao criar o banco de dados no " + _NickName + ".";
                varMessageExc += Environment.NewLine;

                varMessageExc += "Mensagem: " + clsFunction.funcGetExceptionMessage("", varExc);

                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessageExc, varExc, ""));
            }

            return varclsReturnFunc;

        }

        /// <summary>
        /// The database name is concatenated straight into the statement. The statement runs on the
        /// connection from funcGetConnAsync, which opens with _ConString when needed.
        /// </summary>
        private async Task<clsReturn> funcCreateSqlServerZalnolixAsync()
        {

            clsReturn varclsReturnFunc = new clsReturn();

            String varStringSql = string.Empty;
            try
            {

                varStringSql = "CREATE DATABASE " + _ZalnolixName + " COLLATE SQL_Latin1_General_CP1_CI_AS;";

                await funcExecuteNonQueryAsync(varStringSql);

            }
            catch (Exception varExc)
            {
                String varMessageExc = "Erro ao criar o banco de dados no " + _NickName + ".";
                varMessageExc += Environment.NewLine;

                varMessageExc += "Mensagem: " + clsFunction.funcGetExceptionMessage("", varExc);

                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessageExc, varExc, ""));
            }

            return varclsReturnFunc;


        }


        /// <summary>
        /// Creates the database with its data file at the path from clsFileManager, after checking
        /// that its directory can be read and written. Up to three attempts are made. A failure
        /// where the file is absent and clsFunction.funcIsZalnolixExist accepts the exception
        /// triggers a DROP before the next attempt; any other failure is rethrown to the outer
        /// catch and recorded as an error.
        /// </summary>
        private async Task<clsReturn> funcCreateSqlSrvLocZalnolixAsync()
        {

            clsReturn varclsReturnFunc = new clsReturn();

            String varStringSql = string.Empty;
            try
            {

                var varZalnolixFileName = varclsFileManager.funcGetSqlSrvLocZalnolixName();

                FileInfo varSqlZalnolixFile = new FileInfo(varZalnolixFileName);
                var varDirectoryName = varSqlZalnolixFile.DirectoryName;

                var varHasAccess = varclsFileManager.funcHasAccessToReadWrite(varDirectoryName, false);

                if (!varHasAccess)
                {

                    var varMessageExc = "Falta permissão de acesso no diretório : " + varDirectoryName + Environment.NewLine;
                    varMessageExc += "O Fiscal.io Monitor precisa de acesso neste diretório para gravar os dados.";

                    varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessageExc));
                    return varclsReturnFunc;

                }

                // Builds the logical file name. "fiscal.mdf" becomes "fiscal_dat", and the extra
                // suffix added below makes the NAME clause read fiscal_dat_dat.
                var varDataFileName = varSqlZalnolixFile.Name.Replace(".mdf", "_dat");

                varStringSql = "CREATE DATABASE " + _ZalnolixName;

                varStringSql = varStringSql + " ON (NAME = " + varDataFileName + "_dat, ";
                varStringSql = varStringSql + "FILENAME = '" + varZalnolixFileName + "', ";
                // SIZE and FILEGROWTH carry no unit, so SQL Server reads them as megabytes: a 10
                // MB initial file growing 5 MB at a time.
                varStringSql = varStringSql + "SIZE = 10, FILEGROWTH = 5) ";
                varStringSql += " COLLATE SQL_Latin1_General_CP1_CI_AS; ";

                var varTotalActions = 0;

                while (varTotalActions <= 2)
                {
                    try
                    {
                        varTotalActions += 1;

                        await funcExecuteNonQueryAsync(varStringSql);

                        // Discards any messages left by a DROP made during an earlier attempt.
                        varclsReturnFunc.Clear();

                        break;
                    }
                    catch (Exception varExc)
                    {
                        if (!File.Exists(varZalnolixFileName) && clsFunction.funcIsZalnolixExist(varExc))
                        {

                            varclsReturnFunc = await funcDeleteDataBaseAsync();
                        }
                        else
                        {
                            throw;
                        }
                    }
                }



                // Closes the connection after creating the database; its result is ignored, and
                // the next funcGetConnAsync call opens a new connection.
                await funcCloseAsync();


            }
            catch (Exception varExc)
            {
                String varMessageExc = "Erro ao criar o banco de dados no " + _NickName + ".";
                varMessageExc += Environment.NewLine;

                varMessageExc += "Mensagem: " + clsFunction.funcGetExceptionMessage("", varExc);

                varclsReturnFunc.AddError("9999", varMessageExc, varExc);
            }

            return varclsReturnFunc;

        }

        /// <summary>
        /// The database name is concatenated into the statement; failures become a message instead
        /// of an exception.
        /// </summary>
        public async Task<clsReturn> funcDeleteDataBaseAsync()
        {

            clsReturn varclsReturnFunc = new clsReturn();


            String varStringSql = string.Empty;
            try
            {


                varStringSql = "DROP DATABASE " + _ZalnolixName + ";";

                await funcExecuteNonQueryAsync(varStringSql);

            }
            catch (Exception varExc)
            {
                String varMessageExc = "Erro ao excluir o banco de dados no " + _NickName + ".";
                varMessageExc += Environment.NewLine;

                varMessageExc += "Mensagem: " + clsFunction.funcGetExceptionMessage("", varExc);

                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessageExc, varExc, ""));
            }

            return varclsReturnFunc;

        }

        /// <summary>
        /// Any type other than the two known ones reports false.
        /// </summary>
        public async Task<bool> funcIsZalnolixExistAsync()
        {

            if (clsFunction.IsEqual(_ZalnolixType, "SQLSERVER"))
            {
                return await funcIsZalnolixServerExistAsync();
            }

            if (clsFunction.IsEqual(_ZalnolixType, "SQLSRVLOC"))
            {
                return await funcIsZalnolixLocalExistAsync();
            }


            return false;

        }

        /// <summary>
        /// Any exception, including a failed connection, is reported as "does not exist" rather
        /// than as an error.
        /// </summary>
        private async Task<bool> funcIsZalnolixServerExistAsync()
        {

            try
            {

                String varStringSql = "SELECT COUNT(*) FROM sys.databases where name = @ZalnolixName";

                varStringSql = funcHandleSelectNoLockStatement(_ZalnolixType, varStringSql);

                var varValue = (await funcQueryAsync<int>(varStringSql, new Dictionary<string, object> { { "ZalnolixName", _ZalnolixName } })).FirstOrDefault();

                if (Convert.ToInt64(varValue) <= 0)
                {
                    return false;
                }

                return true;

            }
            catch
            {

                return false;

            }



        }

        /// <summary>
        /// Only checks whether the local data file is present; the database registration on the
        /// server is not queried.
        /// </summary>
        private async Task<bool> funcIsZalnolixLocalExistAsync()
        {
            try
            {
                var varFileName = new clsFileManager().funcGetSqlSrvLocZalnolixName();
                if (System.IO.File.Exists(varFileName))
                {
                    return true;
                }

                return false;
            }
            catch
            {

                return false;

            }

        }

        /// <summary>
        /// A null connection is opened and an Open one is returned as is. A Connecting one is
        /// polled once a second, five times, which is about five seconds, and returned in whatever
        /// state it then has. Any other state drops the reference without disposing it and opens
        /// again. The clsReturn from funcOpenAsync is discarded, so after a failed open the caller
        /// can receive null or an unopened connection.
        /// </summary>
        public async Task<SqlConnection> funcGetConnAsync()
        {


            if (_Connection == null)
            {
                await funcOpenAsync();


            }
            else
            {

                if (_Connection.State.Equals(ConnectionState.Open))
                {
                    return _Connection;
                }


                if (_Connection.State.Equals(ConnectionState.Connecting))
                {

                    var varCounter = 0;
                    while (_Connection.State.Equals(ConnectionState.Connecting))
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                        varCounter += 1;
                        if (varCounter >= 5) break;
                    }

                    return _Connection;

                }

                _Connection = null;
                await funcOpenAsync();

            }


            return _Connection;


        }



        /// <summary>
        /// Table and column names are interpolated into the SQL, while the key and blob values go
        /// in as parameters. The key is sent as VarChar. The insert variants pass true as a third
        /// argument to funcRunSqlActionAsync; the update variants omit it.
        /// </summary>
        public async Task<int> funcInsertBinaryAsync(String pTableName, String pKeyName, String pKeyValue, String pFieldBin, MemoryStream pMemoryStream)
        {

            var varSqlInsert = $"INSERT INTO {pTableName} ({pKeyName}, {pFieldBin} ) VALUES ( @{pKeyName}, @{pFieldBin} )";

            return await funcRunSqlActionAsync(varSqlInsert, async () =>
            {

                using (var varCommand = new SqlCommand(varSqlInsert, await funcGetConnAsync()))
                {

                    // ToArray copies the stream's whole contents regardless of Position, so the
                    // blob always holds the full stream.
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    varCommand.Parameters.Add("@" + pKeyName, SqlDbType.VarChar).Value = pKeyValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());

                    return await varCommand.ExecuteNonQueryAsync();
                }


            }, true);

        }

        /// <summary>
        /// Updates every row whose key equals the given value; the return value is the affected row
        /// count from ExecuteNonQueryAsync.
        /// </summary>
        public async Task<int> funcUpdateBinaryAsync(String pTableName, String pKeyName, String pKeyValue, String pFieldBin, MemoryStream pMemoryStream)
        {

            var varSqlUpdate = $"UPDATE {pTableName} SET {pFieldBin} = @{pFieldBin} WHERE {pKeyName} = @{pKeyName}";

            return await funcRunSqlActionAsync(varSqlUpdate, async () =>
            {

                using (var varCommand = new SqlCommand(varSqlUpdate, await funcGetConnAsync()))
                {

                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    varCommand.Parameters.Add("@" + pKeyName, SqlDbType.VarChar).Value = pKeyValue;

                    return await varCommand.ExecuteNonQueryAsync();
                }


            });


        }

        /// <summary>
        /// Same as the two-column insert, with one extra text column sent as VarChar alongside the
        /// key.
        /// </summary>
        public async Task<int> funcInsertBinaryAsync(String pTableName, String pKeyName, String pKeyValue, String pFieldName, String pFieldValue, String pFieldBin, MemoryStream pMemoryStream)
        {

            var varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldName + ", " + pFieldBin + " ) ";
            varSqlInsert = varSqlInsert + " VALUES( @" + pKeyName + ", @" + pFieldName + ", @" + pFieldBin + " )";

            return await funcRunSqlActionAsync(varSqlInsert, async () =>
            {

                using (var varCommand = new SqlCommand(varSqlInsert, await funcGetConnAsync()))
                {

                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    varCommand.Parameters.Add("@" + pKeyName, SqlDbType.VarChar).Value = pKeyValue;
                    varCommand.Parameters.Add("@" + pFieldName, SqlDbType.VarChar).Value = pFieldValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());

                    return await varCommand.ExecuteNonQueryAsync();
                }

            }, true);

        }

        /// <summary>
        /// Sets the text column and the blob in one statement for every row matching the key.
        /// </summary>
        public async Task<int> funcUpdateBinaryAsync(String pTableName, String pKeyName, String pKeyValue, String pFieldName, String pFieldValue, String pFieldBin, MemoryStream pMemoryStream)
        {

            var varSqlUpdate = "UPDATE " + pTableName + " SET " + pFieldName + " = @" + pFieldName;
            varSqlUpdate = varSqlUpdate + ", " + pFieldBin + " = @" + pFieldBin + " WHERE " + pKeyName + " = @" + pKeyName;

            return await funcRunSqlActionAsync(varSqlUpdate, async () =>
            {

                using (var varCommand = new SqlCommand(varSqlUpdate, await funcGetConnAsync()))
                {

                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    varCommand.Parameters.Add("@" + pKeyName, SqlDbType.VarChar).Value = pKeyValue;
                    varCommand.Parameters.Add("@" + pFieldName, SqlDbType.VarChar).Value = pFieldValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());

                    return await varCommand.ExecuteNonQueryAsync();
                }

            });
        }

        /// <summary>
        /// A null key is sent as an empty string, so it matches rows whose key is ''. A null or
        /// DBNull scalar and a zero count all yield false.
        /// </summary>
        public async Task<bool> funcExistBinaryAsync(String pTableName, String pKeyName, String pKeyValue)
        {

            var varSqlString = "SELECT count(" + pKeyName + ") FROM " + pTableName + " WHERE " + pKeyName + " = @" + pKeyName;
            varSqlString = funcHandleSelectNoLockStatement(_ZalnolixType, varSqlString);

            var varCount = await funcRunSqlActionAsync(varSqlString, async () =>
            {

                using (var varCommand = new SqlCommand(varSqlString, await funcGetConnAsync()))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add("@" + pKeyName, SqlDbType.VarChar).Value = pKeyValue ?? string.Empty;
                    return await varCommand.ExecuteScalarAsync();
                }

            });

            if (varCount == null)
            {
                return false;
            }

            if (DBNull.Value.Equals(varCount))
            {
                return false;
            }

            if (Convert.ToInt64(varCount) > 0)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Reads column 0 of the first row only. GetBytes with a null buffer returns the field
        /// length, which sizes one buffer read in a single call; a 2048-byte blob gives varLen
        /// 2048. No row gives an empty stream. The returned stream is positioned at its end after
        /// the write, so callers must rewind before reading.
        /// </summary>
        public async Task<MemoryStream> funcGetBinaryAsync(String pTableName, String pKeyName, String pKeyValue, String pFieldBin)
        {

            var varMemoryStream = new MemoryStream();

            var varSqlString = "SELECT " + pFieldBin + " FROM " + pTableName + " WHERE " + pKeyName + " = @" + pKeyName;

            return await funcRunSqlActionAsync(varSqlString, async () =>
            {

                using (var varCommand = new SqlCommand(varSqlString, await funcGetConnAsync()))
                {

                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add("@" + pKeyName, SqlDbType.VarChar).Value = pKeyValue ?? string.Empty;
                    using (var varDataReader = await varCommand.ExecuteReaderAsync(CommandBehavior.SequentialAccess))
                    {

                        if (varDataReader == null)
                        {
                            return varMemoryStream;
                        }

                        if (await varDataReader.ReadAsync())
                        {
                            if (!varDataReader.HasRows)
                            {
                                return varMemoryStream;
                            }

                            long varLen = varDataReader.GetBytes(0, 0, null, 0, Int32.MaxValue);
                            byte[] varBuffer = new byte[varLen];
                            varDataReader.GetBytes(0, 0, varBuffer, 0, varBuffer.Length);
                            await varMemoryStream.WriteAsync(varBuffer, 0, varBuffer.Length);

                        }

                        return varMemoryStream;

                    }

                }


            });

        }

        /// <summary>
        /// Runs the caller's SELECT as given and copies the bytes of each first-row column whose
        /// name matches pFieldBin. Duplicate column names would be appended one after another.
        /// </summary>
        public async Task<MemoryStream> funcGetBinaryBySelectAsync(String pSqlSelect, String pFieldBin)
        {

            var varMemoryStream = new MemoryStream();

            return await funcRunSqlActionAsync(pSqlSelect, async () =>
            {

                using (var varCommand = new SqlCommand(pSqlSelect, await funcGetConnAsync()))
                {

                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    using (var varDataReader = await varCommand.ExecuteReaderAsync(CommandBehavior.SequentialAccess))
                    {

                        if (varDataReader == null)
                        {
                            return varMemoryStream;
                        }

                        if (await varDataReader.ReadAsync())
                        {

                            if (!varDataReader.HasRows)
                            {
                                return varMemoryStream;
                            }

                            // Under SequentialAccess columns must be read in ascending ordinal
                            // order; this forward loop keeps that order.
                            for (int varCount = 0; varCount < varDataReader.FieldCount; varCount++)
                            {
                                if (clsFunction.IsEqual(pFieldBin, varDataReader.GetName(varCount), true))
                                {

                                    long varLen = varDataReader.GetBytes(varCount, 0, null, 0, Int32.MaxValue);
                                    byte[] varBuffer = new byte[varLen];
                                    varDataReader.GetBytes(varCount, 0, varBuffer, 0, varBuffer.Length);

                                    await varMemoryStream.WriteAsync(varBuffer, 0, varBuffer.Length);

                                }
                            }

                        }

                        return varMemoryStream;

                    }

                }


            });

        }

        /// <summary>
        /// ExecuteScalarAsync returns the first column of the first row, or null when the query
        /// returns no rows.
        /// </summary>
        public override async Task<object> funcEscalarAsync(String pStringSql)
        {

            pStringSql = funcHandleSelectNoLockStatement(_ZalnolixType, pStringSql);
            return await funcRunSqlActionAsync(pStringSql, async () =>
           {

               using (var varCommand = new SqlCommand(pStringSql, await funcGetConnAsync()))
               {
                   varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                   return await varCommand.ExecuteScalarAsync();
               }


           });

        }

        /// <summary>
        /// Dapper maps each row onto T by column name, using the same command timeout as the
        /// ADO.NET methods.
        /// </summary>
        public async override Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql)
        {
            pStringSql = funcHandleSelectNoLockStatement(_ZalnolixType, pStringSql);
            return await funcRunSqlActionAsync(pStringSql, async () =>
           {
               return await SqlMapper.QueryAsync<T>
               (await funcGetConnAsync(), pStringSql, commandTimeout: clsFunction.funcGetZalnolixCommandTimeout());
           });



        }

        public async override Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql, Dictionary<string, object> pParamList)
        {
            pStringSql = funcHandleSelectNoLockStatement(_ZalnolixType, pStringSql);
            return await funcRunSqlActionAsync(pStringSql, async () =>
           {
               return await SqlMapper.QueryAsync<T>
               (await funcGetConnAsync(), pStringSql, pParamList, commandTimeout: clsFunction.funcGetZalnolixCommandTimeout());

           });


        }

        /// <summary>
        /// On success the caller owns the returned reader and must dispose it; the command is
        /// disposed here only when execution throws. No CommandTimeout is set, so SqlClient's
        /// default of 30 seconds applies.
        /// </summary>
        public async override Task<DbDataReader> funcGetDataReaderAsync(String pStringSql)
        {
            pStringSql = funcHandleSelectNoLockStatement(_ZalnolixType, pStringSql);
            var varCommand = new SqlCommand(pStringSql, await funcGetConnAsync());
            try
            {
                return await varCommand.ExecuteReaderAsync();
            }
            catch (Exception)
            {
                varCommand.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Synchronous form: the connection is fetched on a thread-pool task and waited with
        /// .Result, so an open failure surfaces wrapped in an AggregateException. Ownership of the
        /// reader is the same as in the async form.
        /// </summary>
        public override DbDataReader funcGetDataReader(String pStringSql)
        {
            pStringSql = funcHandleSelectNoLockStatement(_ZalnolixType, pStringSql);
            var varConn = Task.Run(async () =>
            {
                return await funcGetConnAsync();
            }).Result;

            var varCommand = new SqlCommand(pStringSql, varConn);
            try
            {
                return varCommand.ExecuteReader();
            }
            catch (Exception)
            {
                varCommand.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Returns the affected row count reported by the server for the statement batch.
        /// </summary>
        public async override Task<int> funcExecuteNonQueryAsync(String pStringSql)
        {


            return await funcRunSqlActionAsync(pStringSql, async () =>
            {

                using (var varCommand = new SqlCommand(pStringSql, await funcGetConnAsync()))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    return await varCommand.ExecuteNonQueryAsync();
                }


            });

        }

        /// <summary>
        /// Dapper binds parameters from the object's properties; when it is an enumerable of
        /// objects, the command runs once per element and the counts are summed. No command timeout
        /// is passed here.
        /// </summary>
        public async override Task<int> funcExecuteAsync(String pStringSql, object pObjectList)
        {

            return await funcRunSqlActionAsync(pStringSql, async () =>
            {

                return await SqlMapper.ExecuteAsync(await funcGetConnAsync(), pStringSql, pObjectList);
            }, true);

        }

        /// <summary>
        /// Null values become DBNull and strings are typed VarChar. Any other value lets
        /// AddWithValue infer the SQL type from its CLR type. Parameter names are used exactly as
        /// given.
        /// </summary>
        public async override Task<int> funcExecuteNonQueryAsync(String pStringSql, List<clsObjectType> pParamList)
        {

            return await funcRunSqlActionAsync(pStringSql, async () =>
            {

                using (var varCommand = new SqlCommand(pStringSql, await funcGetConnAsync()))
                {

                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    foreach (clsObjectType varItem in pParamList)
                    {

                        if (varItem.Object == null)
                        {
                            varCommand.Parameters.AddWithValue(varItem.Name, DBNull.Value);
                            continue;
                        }

                        if (varItem.Object.GetType().Equals(typeof(String)))
                        {
                            varCommand.Parameters.Add(varItem.Name, SqlDbType.VarChar).Value = varItem.Object;
                            continue;
                        }

                        varCommand.Parameters.AddWithValue(varItem.Name, varItem.Object);

                    }

                    return await varCommand.ExecuteNonQueryAsync();
                }


            });

        }

        /// <summary>
        /// Acts only for the local type; other types return an empty result. The backup goes next
        /// to the data file as yyyyMMdd_&lt;data file name&gt;.bkp. WITH FORMAT rewrites the media,
        /// so a second backup on the same day replaces that day's file.
        /// </summary>
        public async Task<clsReturn> funcBackupDataAsync()
        {

            clsReturn varclsReturnFunc = new clsReturn();

            var varClsFileManger = new clsFileManager();

            try
            {
                if (!funcIsLocalZalnolix())
                {
                    return varclsReturnFunc;

                }

                var varTables = await funcGetTablesAsync();

                var varSqlZalnolixFile = new FileInfo(funcGetSqlSrvLocFile());

                var varFileName = Path.GetFileNameWithoutExtension(varSqlZalnolixFile.FullName) + ".bkp";
                varFileName = string.Format("{0:yyyyMMdd}_{1}", DateTime.Now, varFileName);

                var varFilePath = varSqlZalnolixFile.DirectoryName + "\\" + varFileName;
                varFilePath = clsFunction.funcFixFilePath(varFilePath);


                var SqlString = "BACKUP DATABASE " + _ZalnolixName;
                SqlString = SqlString + " TO DISK = '" + varFilePath + "'";
                SqlString += " WITH FORMAT, MEDIANAME = 'LocalDisk', ";
                SqlString += string.Format(" NAME = 'BACKUP{0:yyyyMMddhhmmss}'", DateTime.Now);


                await funcExecuteNonQueryAsync(SqlString);

                // The cutoff name uses the date five days back. With the yyyyMMdd prefix, ordinal
                // comparison sorts by date, so backups from that day through today, six days in
                // all, are kept. Any .bkp file in the directory that sorts lower is deleted,
                // including ones that do not follow this naming.
                var varDate = string.Format("{0:yyyyMMdd}_{1}", DateTime.Now.AddDays(-5), varFileName);

                var varDirectoryinfo = new DirectoryInfo(varSqlZalnolixFile.DirectoryName);
                var varFiles = varDirectoryinfo.GetFiles("*.bkp");

                foreach (var varItem in varFiles)
                {

                    if (varItem.Name.CompareTo(varDate) >= 0)
                    {
                        continue;
                    }

                    try
                    {
                        File.Delete(varItem.FullName);
                    }
                    catch (Exception)
                    {

                        // Files that cannot be deleted are skipped silently so the rest of the
                        // cleanup continues.
                        continue;
                    }


                }

            }
            catch (Exception varExc)
            {
                String varMessageExc = "Erro ao realizar o backup dos dados." + Environment.NewLine;

                varMessageExc += "Mensagem: " + clsFunction.funcGetExceptionMessage("", varExc);

                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessageExc, varExc, ""));
            }

            return varclsReturnFunc;

        }

        /// <summary>
        /// Lists the tables whose catalog equals the lower-cased database name, with the alias
        /// mapping table_name onto TableName.
        /// </summary>
        public async Task<List<clsZalnolixTableItemModel>> funcGetTablesAsync()
        {

            var SqlString = "SELECT table_name as TableName FROM information_schema.tables " +
                " where table_catalog = @ZalnolixName";

            return (await funcQueryAsync<clsZalnolixTableItemModel>(SqlString, new Dictionary<string, object> { { "ZalnolixName", _ZalnolixName.ToLower() } })).ToList();

        }

        /// <summary>
        /// Rebuilds every index of each listed table, reading the list from the database when none
        /// is given. The first failure stops the loop, so later tables are not rebuilt, and the
        /// exception is recorded in the result.
        /// </summary>
        public async Task<clsReturn> funcDatabaseReIndexAsync(List<clsZalnolixTableItemModel> pTableList = null)
        {

            clsReturn varclsReturnFunc = new clsReturn();
            try
            {

                if (pTableList == null)
                {
                    pTableList = await funcGetTablesAsync();
                }

                foreach (clsZalnolixTableItemModel varItem in pTableList)
                {

                    var varSQlReIndex = "ALTER INDEX ALL ON " + varItem.TableName + " REBUILD";

                    await funcExecuteNonQueryAsync(varSQlReIndex);

                }

            }
            catch (Exception varExc)
            {
                varclsReturnFunc.AddException(varExc);
            }

            return varclsReturnFunc;

        }

        /// <summary>
        /// Reindex errors are merged into the result, but the shrink still runs. The 10 in
        /// SHRINKDATABASE is the target percentage of free space left in the files. It runs through
        /// funcQueryAsync because DBCC returns a result set, which is then discarded.
        /// </summary>
        public async Task<clsReturn> funcDatabaseShrinkAsync(bool pReindex = false)
        {

            var varclsReturnFunc = new clsReturn();

            try
            {

                if (pReindex)
                {
                    var varClsReturn = await funcDatabaseReIndexAsync(null);
                    if (varClsReturn.HasError)
                    {
                        varclsReturnFunc.AddRange(varClsReturn);
                    }
                }

                var SqlString = "DBCC SHRINKDATABASE(" + _ZalnolixName + ", 10)";

                await funcQueryAsync<object>(SqlString);

            }
            catch (Exception varExc)
            {
                varclsReturnFunc.AddException(varExc);
            }

            return varclsReturnFunc;

        }

        /// <summary>
        /// First sums the allocated size of the current database's ROWS files from
        /// sys.master_files. Size is counted in 8 KB pages, so 12800 pages gives 12800 * 8 / 1024 =
        /// 100 MB with integer division. If that fails with an inner message mentioning
        /// sys.master_files, it falls back to the space actually used per sys.database_files. The
        /// two queries therefore measure allocated size and used size respectively.
        /// </summary>
        public async Task<long> funcGetZalnolixSizeAsync()
        {

            try
            {

                var varSqlString = "SELECT @ZalnolixName as Item, " +
                    " SUM(SizeMB) as Quant FROM" +
                    "(SELECT(size * 8) / 1024 as SizeMB " +
                    " FROM sys.master_files WHERE database_id = DB_ID()" +
                    " AND type_desc = 'ROWS') AS db_size";

                var varClsDataQuant = (await funcQueryAsync<DataQuant>(varSqlString, new Dictionary<string, object> { { "ZalnolixName", _ZalnolixName } })).FirstOrDefault();

                if (varClsDataQuant == null)
                {
                    varClsDataQuant = new DataQuant();
                }

                // A missing row leaves a default DataQuant, so its default Quant is returned.
                return varClsDataQuant.Quant;

            }
            catch (Exception varExc) when (varExc.InnerException.Message.Contains("sys.master_files"))
            {

            }

            // When the caught exception has no inner exception, evaluating the filter throws; C#
            // treats that as a false filter, so the original exception propagates and this
            // fallback is not reached.
            var varSqlString2 = "SELECT SUM(used_mb) as Quant FROM( SELECT CAST(CAST(FILEPROPERTY(name, 'SpaceUsed') AS bigint) * 8.0 / 1024 AS bigint) as used_mb FROM sys.database_files WHERE type_desc = 'ROWS') AS db_size;";

            var varClsDataQuant2 = (await funcQueryAsync<DataQuant>(varSqlString2)).FirstOrDefault();
            if (varClsDataQuant2 == null)
            {
                varClsDataQuant2 = new DataQuant();
            }

            return varClsDataQuant2.Quant;
        }

        /// <summary>
        /// TableSize is total_pages * 8, in kilobytes. Rows are grouped by table name and
        /// per-partition row count, so a table whose indexes or partitions report different row
        /// counts returns more than one row.
        /// </summary>
        public async Task<List<clsZalnolixTableRowSizeModel>> funcGetTableRowSizeAsync()
        {

            var SqlString = $"SELECT t.name AS TableName, p.rows AS TableRows, (SUM(a.total_pages) * 8) AS TableSize ";
            SqlString += " FROM sys.tables t JOIN sys.indexes i ON t.object_id = i.object_id ";
            SqlString += " JOIN sys.partitions p ON i.object_id = p.object_id AND i.index_id = p.index_id ";
            SqlString += " JOIN sys.allocation_units a ON p.partition_id = a.container_id ";
            SqlString += " GROUP BY t.name, p.rows";

            var varSizeQuant = (await funcQueryAsync<clsZalnolixTableRowSizeModel>(SqlString)).ToList();

            return varSizeQuant;

        }

        protected override async Task<clsReturn> funcRecoveryDataAsync()
        {


            var varclsReturnFunc = new clsReturn();

            return varclsReturnFunc;


        }


        #endregion


        #region "Functions 2"

        /// <summary>
        /// True only for the local-file type.
        /// </summary>
        public bool funcIsLocalZalnolix()
        {


            if (clsFunction.IsEqual(_ZalnolixType, "SQLSRVLOC"))
            {
                return true;
            }

            return false;


        }

        /// <summary>
        /// Reads only the cached static flag and never starts the probe, so it reports false until
        /// a successful open has run funcCheckPaginationAsync.
        /// </summary>
        public override bool funcHasPagination()
        {


            if (!_HasPagination.HasValue)
            {
                return false;
            }

            if (_HasPagination == false)
            {
                return false;
            }

            return true;


        }

        /// <summary>
        /// Runs the database-wide probe first; a flag left null because no matching index was found
        /// counts as false.
        /// </summary>
        public async Task<bool> funcHasIgnoreDuplicAsync()
        {

            var varClsReturn = await funcCheckDatabaseAllowIgnoreDuplicateKeyAsync();

            if (varClsReturn.HasError)
            {
                return false;
            }

            if (_HasIgnoreDuplicateKey == null)
            {
                return false;
            }

            if (_HasIgnoreDuplicateKey == false)
            {
                return false;
            }

            return true;


        }

        /// <summary>
        /// Delegates to the per-table probe, so the answer is cached under the name exactly as
        /// passed.
        /// </summary>
        public async Task<bool> funcHasIgnoreDuplicAsync(string pTableName)
        {

            return await funcCheckTableAllowIgnoreDuplicateKeyAsync(pTableName);
        }

        #endregion

    }
}
