/*
 * Wraps one Npgsql connection per instance for a named PostgreSQL database, and opens it lazily
 * through funcGetConnAsync, which every query helper calls before it builds its command. Most
 * operations hand their SQL and a delegate to the inherited funcRunSqlActionAsync. The delegate
 * fetches the connection, creates an NpgsqlCommand or calls Dapper with the timeout from
 * funcGetZalnolixCommandTimeout, and executes it. Binary helpers store and read bytea columns
 * addressed by a varchar key, metadata helpers query pg_database, information_schema and pg_class,
 * and maintenance helpers issue REINDEX and VACUUM FULL. Support for ignoring duplicate keys is
 * decided once from the server's version() text and cached in _HasIgnoreDuplicateKey. Open, close,
 * create and drop failures come back as clsReturn messages rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using util.fiscal.io;
using Dapper;
using Npgsql;
using NpgsqlTypes;
using System.IO;
using static util.fiscal.io.clsFunction;
using System.Runtime.ExceptionServices;
using System.Dynamic;
using static data.fiscal.io.clsAbsEngineer;

namespace data.fiscal.io
{
    /// <summary>
    /// Gerenciador do Postgress
    /// </summary>
    public class clsZalnolixPostgreSql : clsAbsEngineer, intDatabase
    {

        /// <summary>
        /// The one connection every operation of this instance runs on. It is null until the first
        /// open, replaced by each funcOpenConAsync call, and set back to null by Dispose and before
        /// a reconnect in funcGetConnAsync.
        /// </summary>
        private NpgsqlConnection _Connection;
        /// <summary>
        /// Static, so all instances share it, and nothing here assigns it, so funcHasPagination
        /// reports true for every instance.
        /// </summary>
        private static bool _HasPagination = true;
        /// <summary>
        /// Used to write admin-level trace entries around opening, closing and reconnecting, with
        /// the database name in each message.
        /// </summary>
        private clsTraceService _clsTracer = new clsTraceService();
        private string varSource = "PostgreSQL Connection Pool";


        /// <summary>
        /// Constructor // method with same name as class
        /// </summary>
        public clsZalnolixPostgreSql(string pConString, string pZalnolixName, string pZalnolixGuid)
        {
            // The name is lowercased before it is stored because it is later concatenated unquoted
            // into CREATE DATABASE, DROP DATABASE and the pg_database lookup. PostgreSQL folds
            // unquoted identifiers to lowercase, so "Fiscal" is kept as "fiscal" and the datname
            // comparison matches what CREATE created.
            _ZalnolixType = "POSTGRESQL";
            _ZalnolixName = pZalnolixName.ToLower();
            _ZalnolixGuid = pZalnolixGuid;
            // Only stored here. No connection is opened until funcGetConnAsync or funcOpenAsync is
            // called.
            _ConString = pConString;

        }

        #region intDatabase

        /// <summary>
        /// Dispose objetos alocados que não são em memória
        /// </summary>
        public void Dispose()
        {
            // Acts only when a connection exists, and the field is nulled at the end, so a second
            // Dispose call does nothing.
            if (_Connection != null)
            {
                // Close and Dispose sit in separate try blocks so that an exception from Close
                // still lets Dispose run. Exceptions from both are swallowed, so Dispose never
                // throws from here.
                try
                {
                    // Log antes de fechar
                    _clsTracer.funcTraceIsAdmin($"Fechando conexão. Estado: {_Connection.State}, Database: {_ZalnolixName}", "Dispose", true);
                    _Connection.Close();
                }
                catch
                {

                }
                try
                {
                    _Connection.Dispose();
                }
                catch
                {

                }
                // With the field cleared, the next funcGetConnAsync call takes the null branch and
                // opens a brand-new connection instead of touching the disposed one.
                _Connection = null;
            }
        }
        /// <summary>
        /// Passes every argument unchanged to the base class's funcGetSqlPage and returns its SQL
        /// text.
        /// </summary>
        public string funcGetSqlPage<T>(string pFilter, string pOrder, int pPageSize = 0, long pStart = 0, Type pObjType = null, string ptableName = null, String pSelect = "*")
        {

            return base.funcGetSqlPage<T>(pFilter, pOrder, pPageSize, pStart, pObjType, ptableName, pSelect);
        }

        /// <summary>
        /// Permite ignorar chave duplicada em comando insert
        /// </summary>
        /// <returns></returns>
        private async Task<clsReturn> funcCheckDatabaseAllowIgnoreDuplicateKeyAsync()
        {
            // No path adds a message to this object, so callers always receive an empty clsReturn.
            // The real result is written to the shared _HasIgnoreDuplicateKey flag.
            clsReturn varReturnFunc = new clsReturn();
            try
            {
                string varDatabaseName = _ZalnolixName.ToLower();
                // Once the flag holds true or false, the decision is reused and version() is not
                // queried again for this instance.
                if (_HasIgnoreDuplicateKey != null)
                {
                    return varReturnFunc;
                }
                // Without a connection the flag stays null, so a later call, made after a
                // connection exists, can still make the decision.
                if (_Connection == null)
                {
                    return varReturnFunc;
                }
                // A connection that exists but is not Open fixes the flag at false, and the check
                // just below then returns without querying the version. A later reopen does not
                // revisit this.
                if (_Connection.State != ConnectionState.Open)
                {
                    _HasIgnoreDuplicateKey = false;
                }
                if (_HasIgnoreDuplicateKey != null)
                {
                    return varReturnFunc;
                }
                // version() returns text such as "PostgreSQL 13.2 on x86_64 ...". For example,
                // "PostgreSQL 9.4.26 ..." makes funcIsMinorThan95 return true and the flag false,
                // while "PostgreSQL 13.2 ..." matches none of its patterns and sets the flag to
                // true.
                string varSql = "SELECT version()";
                object varVersion = await funcEscalarAsync(varSql);
                if (funcIsMinorThan95(varVersion.ToString()))
                {
                    _HasIgnoreDuplicateKey = false;
                }
                else
                {
                    _HasIgnoreDuplicateKey = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a failed version query, marks the feature unavailable.
                // The exception is rethrown only when clsFunction.IsAdmin is set; otherwise it is
                // swallowed and the empty result is returned.
                _HasIgnoreDuplicateKey = false;
                if (clsFunction.IsAdmin)
                {
                    throw;
                }

            }
            return varReturnFunc;
        }
        /// <summary>
        /// Função que valida se versão é superior a 9.5
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        private bool funcIsMinorThan95(string version)
        {
            // Plain substring tests against the version() text. 9.0 through 9.4 and every 6.x, 7.x
            // and 8.x release return true, and any text matching none of these patterns returns
            // false.
            if (version.Contains("PostgreSQL 9.4")) return true;
            if (version.Contains("PostgreSQL 9.3")) return true;
            if (version.Contains("PostgreSQL 9.2")) return true;
            if (version.Contains("PostgreSQL 9.1")) return true;
            if (version.Contains("PostgreSQL 9.0")) return true;
            if (version.Contains("PostgreSQL 8.")) return true;
            if (version.Contains("PostgreSQL 7.")) return true;
            if (version.Contains("PostgreSQL 6.")) return true;
            return false;
        }

        /// <summary>
        /// Close
        /// </summary>
        /// <returns></returns>
        public override async Task<clsReturn> funcCloseAsync()
        {
            clsReturn varReturnFunc = new clsReturn();
            try
            {
                // Any exception raised here, including the one thrown when no connection was ever
                // opened, is caught and returned as an "E"/"9999" message instead of propagating.
                _Connection.Close();
            }
            catch (Exception ex)
            {
                string varMessage = "Erro ao fechar o banco de dados no PostgreSql." + Environment.NewLine;
                varMessage = varMessage + "Mensagem: " + funcGetExceptionMessage("", ex);
                varReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, ex));
            }
            return varReturnFunc;
        }


        /// <summary>
        /// Open
        /// </summary>
        /// <returns></returns>
        public override async Task<clsReturn> funcOpenAsync()
        {
            // Delegates the actual open to funcOpenConAsync and only adds tracing. Callers must
            // inspect HasError, because a failed open does not throw.
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                _clsTracer.funcTraceIsAdmin("Tentando abrir conexão. Database: " + _ZalnolixName, "funcOpenAsync");
                
                // funcOpenConAsync always builds a new NpgsqlConnection from _ConString and
                // assigns it to _Connection, replacing whatever object was there.
                varclsReturnFunc = await funcOpenConAsync(true);
                
                // funcOpenConAsync reports failures as messages, not exceptions, so the error is
                // detected and logged here and then returned unchanged.
                if (varclsReturnFunc.HasError)
                {
                    string varMessage = varclsReturnFunc.funcGetMessageResult();
                    _clsTracer.funcTraceIsAdmin(NLog.LogLevel.Error, "PostgreSQL", "Connection Error", "ERRO AO ABRIR CONEXÃO - Database: " + _ZalnolixName + " - Erro: " + varMessage, "funcOpenAsync");
                    return varclsReturnFunc;
                }
                
                _clsTracer.funcTraceIsAdmin($"Conexão aberta com sucesso. Database: {_ZalnolixName}, Estado: {_Connection?.State}", "funcOpenAsync");
            }
            catch (Exception ex)
            {
                string varMessage = "Erro ao abrir o banco de dados no PostgreSql." + Environment.NewLine;
                varMessage = varMessage + "Mensagem: " + funcGetExceptionMessage("", ex);
                _clsTracer.funcTraceIsAdmin(NLog.LogLevel.Error, "PostgreSQL", "Connection Exception", "EXCEÇÃO - Database: " + _ZalnolixName + " - " + varMessage, "funcOpenAsync");
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, ex));
            }
            return varclsReturnFunc;
        }

        /// <summary>
        /// CreateDataBase
        /// </summary>
        /// <returns></returns>
        public async Task<clsReturn> funcCreateDataBaseAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();
            string varSql = string.Empty;
            try
            {
                // Runs over this instance's own connection opened from _ConString. That string
                // therefore has to name a database that already exists, not the one being created.
                // CONNECTION LIMIT -1 removes the per-database connection cap.
                varSql = "CREATE DATABASE " + _ZalnolixName + " WITH ENCODING = 'UTF8' CONNECTION LIMIT = -1;";
                await funcExecuteNonQueryAsync(varSql);
            }
            catch (Exception ex)
            {
                string varMessage = "Erro ao criar o banco de dados no PostgreSql." + Environment.NewLine;
                varMessage = varMessage + "Mensagem: " + funcGetExceptionMessage("", ex);

                // A failure such as an already-existing database is returned as an "E"/"9999"
                // message, not thrown.
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, ex));
            }
            return varclsReturnFunc;
        }


        /// <summary>
        /// DeleteDataBase
        /// </summary>
        /// <returns></returns>
        public async Task<clsReturn> funcDeleteDataBaseAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                // IF EXISTS lets a drop of a missing database succeed silently. PostgreSQL refuses
                // to drop the database a session is connected to, so _ConString must point at a
                // different database.
                string varSql = "DROP DATABASE IF EXISTS " + _ZalnolixName + ";";
                await funcExecuteNonQueryAsync(varSql);
            }
            catch (Exception ex)
            {
                string varMessage = "Erro ao excluir o banco de dados no PostgreSql." + Environment.NewLine;
                varMessage = varMessage + "Mensagem: " + funcGetExceptionMessage("", ex);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, ex));
            }
            return varclsReturnFunc;
        }


        /// <summary>
        /// Abre conexão
        /// </summary>
        /// <returns></returns>
        private async Task<clsReturn> funcOpenConAsync(bool pRetry = true)
        {
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                // The Info-level trace is written before the connection object is created, so a
                // log entry appears even when the constructor or OpenAsync fails.
                _clsTracer.funcTraceIsAdmin(NLog.LogLevel.Info, "PostgreSQL", "Opening Connection", "Criando NpgsqlConnection. Database: " + _ZalnolixName, "funcOpenConAsync");
                
                // The new object is assigned before OpenAsync is awaited. After a failed open,
                // _Connection therefore holds an unopened connection, which funcGetConnAsync later
                // sees as neither Open nor Connecting and replaces.
                _Connection = new NpgsqlConnection(_ConString);
                await _Connection.OpenAsync();
                
                // Re-reads State until it is no longer Connecting before the success trace is
                // written.
                do
                {
                    var varState = _Connection.State;
                } while (_Connection.State.Equals(ConnectionState.Connecting));
                
                _clsTracer.funcTraceIsAdmin(NLog.LogLevel.Info, "PostgreSQL", "Connection Opened", $"Conexão estabelecida! Database: {_ZalnolixName}, Estado: {_Connection.State}", "funcOpenConAsync");
            }
            catch (Exception ex)
            {
                // Exceptions from building or opening the connection become an "E"/"9999" message,
                // which funcOpenAsync then checks through HasError.
                string varMessage = "Erro ao abrir o banco de dados PostgreSql." + Environment.NewLine;
                varMessage = varMessage + "Mensagem: " + funcGetExceptionMessage("", ex);
                _clsTracer.funcTraceIsAdmin(NLog.LogLevel.Error, "PostgreSQL", "Connection Exception", "EXCEÇÃO - Database: " + _ZalnolixName + " - " + varMessage, "funcOpenConAsync");
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, ex));
            }
            return varclsReturnFunc;

        }

        /// <summary>
        /// Este metodo verifica e retorna se existe o banco de dados
        /// </summary>
        /// <returns></returns>
        public async Task<bool> funcIsZalnolixExistAsync()
        {
            try
            {
                // Counts pg_database rows whose datname equals the lowercased name. A count of 1
                // gives true and 0 gives false.
                string varSql = "SELECT COUNT(*) FROM pg_database where datname = '" + _ZalnolixName + "';";
                object varCount = await funcEscalarAsync(varSql);
                // The null and non-positive checks both map to false, and the catch below also
                // returns false. False can therefore mean either an absent database or an
                // unreachable server.
                if (varCount == null)
                {
                    return false;
                }
                if (Convert.ToInt64(varCount) <= 0)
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
        /// retorna a conexão aberta
        /// </summary>
        /// <returns></returns>
        public async Task<NpgsqlConnection> funcGetConnAsync()
        {
            // Connection lifecycle: when null, it opens one. When Open, it reuses it. When
            // Connecting, it polls for up to five seconds. In any other state, such as Closed or
            // Broken, it discards the reference and opens a new connection. The clsReturn from
            // funcOpenAsync is not checked, so after a failed open the method returns an unopened
            // connection and the caller's command is the one that fails.
            if (_Connection == null)
            {
                _clsTracer.funcTraceIsAdmin(NLog.LogLevel.Debug, "PostgreSQL", "Get Connection", "Solicitando conexão. _Connection é null. Database: " + _ZalnolixName, "funcGetConnAsync");
                await funcOpenAsync();
            }
            else
            {
                if (_Connection.State.Equals(ConnectionState.Open))
                {
                    return _Connection;
                }
                else
                {
                    if (_Connection.State.Equals(ConnectionState.Connecting))
                    {
                        // Polls once per second; the counter reaches 5 after about five seconds,
                        // the loop breaks, and the connection is returned in whatever state it has
                        // reached.
                        int varCounter = 0;
                        _clsTracer.funcTraceIsAdmin(NLog.LogLevel.Warn, "PostgreSQL", "Connection Waiting", "Conexão em estado Connecting. Aguardando... Database: " + _ZalnolixName, "funcGetConnAsync");
                        while (_Connection.State.Equals(ConnectionState.Connecting))
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                            varCounter = varCounter + 1;
                            if (varCounter >= 5)
                            {
                                _clsTracer.funcTraceIsAdmin(NLog.LogLevel.Error, "PostgreSQL", "Connection Timeout", "TIMEOUT aguardando conexão após 5 segundos! Database: " + _ZalnolixName, "funcGetConnAsync");
                                break;
                            }
                        }
                        return _Connection;
                    }
                    else
                    {
                        _clsTracer.funcTraceIsAdmin(NLog.LogLevel.Info, "PostgreSQL", "Reconnection", $"Reconectando. Estado anterior: {_Connection.State}, Database: {_ZalnolixName}", "funcGetConnAsync");
                        // The old reference is dropped before funcOpenAsync so that a new
                        // NpgsqlConnection is created. The previous object is not closed or
                        // disposed here.
                        _Connection = null;
                        await funcOpenAsync();
                    }
                }
            }
            return _Connection;
        }
        public async Task<int> funcInsertBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            string varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldBin + " )";
            varSqlInsert = varSqlInsert + " VALUES( @" + pKeyName + ", @" + pFieldBin + " ) ";
            return await funcRunSqlActionAsync(varSqlInsert, async delegate
            {
                string varSqlStringLocal = varSqlInsert;
                NpgsqlConnection varZalnolixConn = await funcGetConnAsync();
                using (NpgsqlCommand varCommand = new NpgsqlCommand(varSqlStringLocal, varZalnolixConn))
                {
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = funcGetZalnolixCommandTimeout();
                    // The key is always bound as varchar, whatever the column type, and the
                    // stream's full contents are copied into a byte array bound as bytea.
                    varCommand.Parameters.Add("@" + pKeyName, NpgsqlDbType.Varchar).Value = pKeyValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, NpgsqlDbType.Bytea, pMemoryStream.ToArray());
                    return await varCommand.ExecuteNonQueryAsync();
                }
            }
            , true);

        }
        public async Task<int> funcUpdateBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            // Example: table "docs", key "id" and field "data" give "UPDATE docs SET data = @data
            // WHERE id = @id". Zero rows are returned when no row has the key, and nothing is
            // inserted in that case.
            string varSqlUpdate = "UPDATE " + pTableName + " SET " + pFieldBin + " = @" + pFieldBin + " WHERE " + pKeyName + " = @" + pKeyName;
            return await funcRunSqlActionAsync(varSqlUpdate, async delegate
            {
                string varSqlStringLocal = varSqlUpdate;
                NpgsqlConnection varZalnolixConn = await funcGetConnAsync();
                using (NpgsqlCommand varCommand = new NpgsqlCommand(varSqlStringLocal, varZalnolixConn))
                {
                    pMemoryStream.Position = 0;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, NpgsqlDbType.Bytea, pMemoryStream.ToArray());
                    varCommand.Parameters.Add("@" + pKeyName, NpgsqlDbType.Varchar).Value = pKeyValue;
                    varCommand.CommandTimeout = funcGetZalnolixCommandTimeout();
                    return await varCommand.ExecuteNonQueryAsync();
                }
            }
            );

        }
        public async Task<int> funcInsertBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldName, string pFieldValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            string varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldName + ", " + pFieldBin + " ) ";
            varSqlInsert = varSqlInsert + " VALUES( @" + pKeyName + ", @" + pFieldName + ", @" + pFieldBin + " ) ";

            return await funcRunSqlActionAsync(varSqlInsert, async delegate
            {
                string varSqlStringLocal = varSqlInsert;
                NpgsqlConnection varZalnolixConn = await funcGetConnAsync();
                using (NpgsqlCommand varCommand = new NpgsqlCommand(varSqlStringLocal, varZalnolixConn))
                {
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add("@" + pKeyName, NpgsqlDbType.Varchar).Value = pKeyValue;
                    varCommand.Parameters.Add("@" + pFieldName, NpgsqlDbType.Varchar).Value = pFieldValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, NpgsqlDbType.Bytea, pMemoryStream.ToArray());
                    return await varCommand.ExecuteNonQueryAsync();

                }
            }
            , true);
        }
        /// <summary>
        /// Updates the text column and the bytea column together in one statement, for the row
        /// matched by the varchar key.
        /// </summary>
        public async Task<int> funcUpdateBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldName, string pFieldValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            string varSqlUpdate = "UPDATE " + pTableName + " SET " + pFieldName + " = @" + pFieldName;
            varSqlUpdate = varSqlUpdate + ", " + pFieldBin + " = @" + pFieldBin + " WHERE " + pKeyName + " = @" + pKeyName;

            return await funcRunSqlActionAsync(varSqlUpdate, async delegate
            {
                string varSqlStringLocal = varSqlUpdate;
                NpgsqlConnection varZalnolixConn = await funcGetConnAsync();
                using (NpgsqlCommand varCommand = new NpgsqlCommand(varSqlStringLocal, varZalnolixConn))
                {
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add("@" + pKeyName, NpgsqlDbType.Varchar).Value = pKeyValue;
                    varCommand.Parameters.Add("@" + pFieldName, NpgsqlDbType.Varchar).Value = pFieldValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, NpgsqlDbType.Bytea, pMemoryStream.ToArray());
                    return await varCommand.ExecuteNonQueryAsync();
                }
            }
             );
        }
        public async Task<bool> funcExistBinaryAsync(string pTableName, string pKeyName, string pKeyValue)
        {
            string varSqlString = "SELECT count(" + pKeyName + ") FROM " + pTableName + " WHERE " + pKeyName + " = @" + pKeyName;
            object varResult = await funcRunSqlActionAsync(varSqlString, async delegate
            {
                NpgsqlConnection varZalnolixConn = await funcGetConnAsync();
                using (NpgsqlCommand varCommand = new NpgsqlCommand(varSqlString, varZalnolixConn))
                {
                    varCommand.CommandTimeout = funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add("@" + pKeyName, NpgsqlDbType.Varchar).Value = pKeyValue ?? string.Empty;
                    return await varCommand.ExecuteScalarAsync();
                }
            });
            // A null or DBNull scalar is treated as "not found" before the Int64 conversion, so
            // that conversion only ever sees a real count.
            if (varResult == null)
            {
                return false;
            }
            if (DBNull.Value.Equals(varResult))
            {
                return false;
            }
            if (Convert.ToInt64(varResult) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reads the first column of the first row matching the key. No matching row gives an empty
        /// stream. Bytes are written with Write, so the returned stream's Position sits at the end
        /// of the data and callers must rewind it before reading.
        /// </summary>
        public async Task<MemoryStream> funcGetBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin)
        {
            MemoryStream varMemoryStream = new MemoryStream();
            string varSqlString = "SELECT " + pFieldBin + " FROM " + pTableName + " WHERE " + pKeyName + " = @" + pKeyName;
            return await funcRunSqlActionAsync(varSqlString, async delegate
            {
                string varSqlStringLocal = varSqlString;
                NpgsqlConnection varZalnolixConn = await funcGetConnAsync();
                using (NpgsqlCommand varCommand = new NpgsqlCommand(varSqlStringLocal, varZalnolixConn))
                {
                    varCommand.CommandTimeout = funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add("@" + pKeyName, NpgsqlDbType.Varchar).Value = pKeyValue ?? string.Empty;
                    using (DbDataReader varDataReader = await varCommand.ExecuteReaderAsync())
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
                            // The first GetBytes call passes a null buffer, which returns the
                            // total byte length of the field. The array is sized with it, and the
                            // second call copies the whole value from offset 0.
                            Byte[] varData = new Byte[varDataReader.GetBytes(0, 0, null, 0, Int32.MaxValue)];
                            varDataReader.GetBytes(0, 0, varData, 0, varData.Length);
                            varMemoryStream.Write(varData, 0, varData.Length);
                        }
                        return varMemoryStream;
                    }
                }
            }
            );
        }

        /// <summary>
        /// Este metodo retorna MemoryStream
        /// </summary>
        /// <param name="pSqlSelect"></param>
        /// <param name="pFieldBin"></param>
        /// <returns></returns>
        public async Task<MemoryStream> funcGetBinaryBySelectAsync(string pSqlSelect, string pFieldBin)
        {
            // Runs caller-supplied SQL and, in the first row only, copies the bytes of each column
            // whose name matches pFieldBin according to IsEqual. If several columns match, their
            // bytes are appended in column order. The stream is returned positioned at its end.
            MemoryStream varMemoryStream = new MemoryStream();
            return await funcRunSqlActionAsync(pSqlSelect, async delegate
            {
                string varSqlStringLocal = pSqlSelect;
                NpgsqlConnection varZalnolixConn = await funcGetConnAsync();
                using (NpgsqlCommand varCommand = new NpgsqlCommand(varSqlStringLocal, varZalnolixConn))
                {
                    varCommand.CommandTimeout = funcGetZalnolixCommandTimeout();
                    // SequentialAccess makes the reader stream column data in order instead of
                    // buffering the whole row. The loop below walks columns in ascending index
                    // order, as that mode requires.
                    using (DbDataReader varDataReader = await varCommand.ExecuteReaderAsync(CommandBehavior.SequentialAccess))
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
                            for (var varCount = 0; varCount < varDataReader.FieldCount; varCount++)
                            {
                                var varColumnName = varDataReader.GetName(varCount);
                                if (IsEqual(pFieldBin, varColumnName, true))
                                {
                                    Byte[] varData = new Byte[varDataReader.GetBytes(varCount, 0, null, 0, Int32.MaxValue)];
                                    varDataReader.GetBytes(varCount, 0, varData, 0, varData.Length);
                                    await varMemoryStream.WriteAsync(varData, 0, varData.Length);
                                }
                            }
                        }
                        return varMemoryStream;
                    }
                }
            }
            );
        }


        /// <summary>
        /// Método específico que retorna um escalar com o parametro string passado!
        /// </summary>
        /// <param name="pSelect"></param>
        /// <returns></returns>
        public override async Task<object> funcEscalarAsync(string pStringSql)
        {
            // Returns the first column of the first row, or null when the statement returns no
            // rows. funcIsZalnolixExistAsync and the version check both depend on this.
            return await funcRunSqlActionAsync(pStringSql, async delegate
            {
                string varSqlStringLocal = pStringSql;
                NpgsqlConnection varZalnolixConn = await funcGetConnAsync();
                using (NpgsqlCommand varCommand = new NpgsqlCommand(varSqlStringLocal, varZalnolixConn))
                {
                    varCommand.CommandTimeout = funcGetZalnolixCommandTimeout();
                    return await varCommand.ExecuteScalarAsync();
                }
            });
        }

        /// <summary>
        /// Método específico que retorna um list<> com o parametro string passado!
        /// </summary>
        /// <param name="pSelect"></param>
        /// <returns></returns>
        public override async Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql)
        {
            // Dapper maps each result column to a property of T with the same name, as with
            // TableName in clsZalnolixTableItemModel and Quant in DataQuant.
            return await funcRunSqlActionAsync(pStringSql, async delegate
            {
                string varSqlStringLocal = pStringSql;
                NpgsqlConnection varZalnolixConn = await funcGetConnAsync();
                return await varZalnolixConn.QueryAsync<T>(sql: varSqlStringLocal, commandTimeout: funcGetZalnolixCommandTimeout());
            });
        }
        /// <summary>
        /// Método específico que retorna um list<> com o parametro string passado!
        /// </summary>
        /// <param name="pSelect"></param>
        /// <returns></returns>
        public override async Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql, Dictionary<string, object> pParamList)
        {
            // The dictionary is passed as Dapper's parameter object, so each key must match a
            // placeholder in the SQL, for example key "id" for "@id".
            return await funcRunSqlActionAsync(pStringSql, async delegate
            {
                string varSqlStringLocal = pStringSql;
                NpgsqlConnection varDbaaConn = await funcGetConnAsync();
                return await varDbaaConn.QueryAsync<T>(sql: varSqlStringLocal, param: pParamList, commandTimeout: funcGetZalnolixCommandTimeout());
            }
            );
        }

        /// <summary>
        /// método específico que retorna um datareader.
        /// </summary>
        /// <returns></returns>
        public override async Task<DbDataReader> funcGetDataReaderAsync(string pStringSql)
        {
            // The reader is returned while the command's using block disposes the command. The
            // connection stays open and owned by this instance. No CommandTimeout is set here, so
            // Npgsql's default applies. Npgsql allows only one open reader per connection, so the
            // caller must dispose this reader before any other call on this instance runs a
            // command.
            string varSqlStringLocal = pStringSql;
            NpgsqlConnection varZalnolixConn = await funcGetConnAsync();
            using (NpgsqlCommand varCommand = new NpgsqlCommand(varSqlStringLocal, varZalnolixConn))
            {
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
        }
        /// <summary>
        /// Retorna DataReader
        /// </summary>
        /// <param name="pStringSql"></param>
        /// <returns></returns>
        public override DbDataReader funcGetDataReader(string pStringSql)
        {
            // Synchronous counterpart: the connection is obtained on a thread-pool task and the
            // caller blocks on Result, so a failure while getting the connection surfaces wrapped
            // in an AggregateException.
            var varTask = Task.Run(async delegate
            {
                return await funcGetConnAsync();
            });
            NpgsqlConnection varZalnolixConn = varTask.Result;
            using (NpgsqlCommand varCommand = new NpgsqlCommand(pStringSql, varZalnolixConn))
            {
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
        }

        /// <summary>
        /// método específico que retorna o número de inserções ou alterações em um banco de dados!
        /// </summary>
        /// <param name="pStringSql"></param>
        /// <returns></returns>
        public override async Task<int> funcExecuteNonQueryAsync(string pStringSql)
        {
            // Returns the affected-row count reported by Npgsql. funcCreateDataBaseAsync,
            // funcDeleteDataBaseAsync and funcDatabaseReIndexAsync all run their statements
            // through this method.
            return await funcRunSqlActionAsync(pStringSql, async delegate
            {
                string varSqlStringLocal = pStringSql;
                NpgsqlConnection varZalnolixConn = await funcGetConnAsync();
                using (NpgsqlCommand varCommand = new NpgsqlCommand(varSqlStringLocal, varZalnolixConn))
                {
                    varCommand.CommandTimeout = funcGetZalnolixCommandTimeout();
                    return await varCommand.ExecuteNonQueryAsync();
                }
            }
            );
        }
        /// <summary>
        /// método específico que retorna o número de inserções ou alterações em um banco de dados, usando a tecnica de EntityLite
        /// </summary>
        /// <param name="pStringSql"></param>
        /// <param name="pObjectList"></param>
        /// <returns></returns>
        public override async Task<int> funcExecuteAsync(string pStringSql, object pObjectList)
        {
            // Dapper binds the properties of pObjectList as parameters. When it is an enumerable
            // of objects, Dapper runs the statement once per element and sums the affected rows.
            // No command timeout is passed here.
            return await funcRunSqlActionAsync(pStringSql, async delegate
            {
                string varSqlStringLocal = pStringSql;
                NpgsqlConnection varZalnolixConn = await funcGetConnAsync();
                return await varZalnolixConn.ExecuteAsync(varSqlStringLocal, pObjectList);
            }
            , true);
        }

        /// <summary>
        /// método específico que retorna o número de inserções ou alterações em um banco de dados, usando a tecnica de EntityLite
        /// </summary>
        /// <param name="pStringSql"></param>
        /// <param name="pParamList"></param>
        /// <returns></returns>
        public override async Task<int> funcExecuteNonQueryAsync(string pStringSql, List<clsObjectType> pParamList)
        {
            return await funcRunSqlActionAsync(pStringSql, async delegate
            {
                await funcGetConnAsync();
                string varSqlStringLocal = pStringSql;
                NpgsqlConnection varZalnolixConn = await funcGetConnAsync();
                using (NpgsqlCommand varCommand = new NpgsqlCommand(varSqlStringLocal, varZalnolixConn))
                {
                    // Parameter names are used exactly as given in clsObjectType.Name, so they
                    // must match the placeholders in pStringSql.
                    varCommand.CommandTimeout = funcGetZalnolixCommandTimeout();
                    foreach (clsObjectType varParam in pParamList)
                    {
                        // A null value is added as DBNull without a type, so Npgsql has to infer
                        // the type for the NULL.
                        if (varParam.Object is null)
                        {
                            varCommand.Parameters.AddWithValue(varParam.Name, DBNull.Value);
                        }
                        else if (varParam.Object.GetType().Equals(typeof(string)))
                        {
                            // Strings are forced to varchar. Every other non-null value goes
                            // through AddWithValue, so Npgsql infers the database type from the
                            // value's CLR type, for example int to integer and DateTime to
                            // timestamp.
                            varCommand.Parameters.Add(varParam.Name, NpgsqlTypes.NpgsqlDbType.Varchar).Value = varParam.Object;
                        }
                        else
                        {
                            varCommand.Parameters.AddWithValue(varParam.Name, varParam.Object);
                        }
                    }
                    return await varCommand.ExecuteNonQueryAsync();
                }
            });
        }

        /// <summary>
        /// Obtêm todas as tabelas do zalnolix local
        /// </summary>
        /// <returns></returns>
        public async Task<List<clsZalnolixTableItemModel>> funcGetTablesAsync()
        {
            // The tables are created in the current schema (public), not in one named after the
            // database, so the current schema is listed.
            string varSql = " SELECT TABLE_NAME as TableName FROM Information_Schema.Tables " +
                " WHERE TABLE_SCHEMA = current_schema() AND Table_Type = 'BASE TABLE'";
            // The result can be passed straight to funcDatabaseReIndexAsync, and only base tables
            // are listed, not views.
            return (await funcQueryAsync<clsZalnolixTableItemModel>(varSql)).ToList();
        }

        /// <summary>
        /// Reindexa Database
        /// </summary>
        /// <returns></returns>
        public async Task<clsReturn> funcDatabaseReIndexAsync(List<clsZalnolixTableItemModel> pTableList = null)
        {
            // When no list is given, every base table in the current schema is reindexed. Tables
            // are processed one statement each, so the first failure stops the loop and is
            // recorded as an exception, and tables already reindexed stay reindexed.
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                if (pTableList == null)
                {
                    pTableList = await funcGetTablesAsync();
                }
                foreach (clsZalnolixTableItemModel varTable in pTableList)
                {
                    string varSql = $"REINDEX TABLE {varTable.TableName}";
                    await funcExecuteNonQueryAsync(varSql);
                }
            }
            catch (Exception ex)
            {
                varclsReturnFunc.AddException(ex);
            }
            return varclsReturnFunc;
        }

        /// <summary>
        /// Desfragmenta o Database
        /// </summary>
        /// <returns></returns>
        public async Task<clsReturn> funcDatabaseShrinkAsync(bool pReindex = false)
        {
            // Errors from the optional reindex are copied into the result, but VACUUM FULL still
            // runs afterwards. A failed reindex therefore does not prevent the vacuum.
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                if (pReindex)
                {
                    var varResultReindex = await funcDatabaseReIndexAsync();
                    if (varResultReindex.HasError)
                    {
                        varclsReturnFunc.AddRange(varResultReindex);
                    }
                }
                // VACUUM FULL rewrites every table in the connected database to reclaim space and
                // holds exclusive locks while it runs. It is issued through
                // funcQueryAsync<object>, and the empty result set is discarded.
                string varSql = $"VACUUM FULL";
                await funcQueryAsync<object>(varSql);
            }
            catch (Exception ex)
            {
                varclsReturnFunc.AddException(ex);
            }
            return varclsReturnFunc;
        }

        /// <summary>
        ///Este metodo obtm o tamanho do zalnolix em mega Bytes
        /// </summary>
        /// <returns></returns>
        public async Task<long> funcGetZalnolixSizeAsync()
        {
            // pg_database_size returns bytes as bigint, and each division by 1024 is integer
            // division, so the result is truncated to whole megabytes. For example, 15,728,639
            // bytes gives 15,359 after the first division and 14 after the second.
            string varSql = "SELECT current_database() AS Item,  (pg_database_size(current_database()) / 1024 / 1024) AS Quant ";
            var varResult = await funcQueryAsync<DataQuant>(varSql);
            var varFirst = varResult.FirstOrDefault();
            // If the query returns no row, a new DataQuant is used, so the method returns its
            // default Quant instead of throwing.
            if (varFirst == null)
            {
                varFirst = new DataQuant();
            }
            return varFirst.Quant;
        }
        /// <summary>
        /// Estatistica do banco de dados em mega Bytes
        /// </summary>
        /// <returns></returns>
        public async Task<List<clsZalnolixTableRowSizeModel>> funcGetTableRowSizeAsync()
        {
            // reltuples is the planner's row estimate, not an exact count. pg_total_relation_size
            // includes indexes and TOAST, and it is shown in megabytes rounded to two decimals.
            // There is no schema filter, so system catalog tables are listed alongside user
            // tables.
            string varSql = "SELECT c.relname AS TableName, c.reltuples::bigint AS TableRows, " +
                " ROUND(pg_total_relation_size(c.oid) / 1024.0 / 1024.0, 2) AS TableSize " +
                " FROM pg_class c" +
                " JOIN pg_namespace n ON n.oid = c.relnamespace " +
                " WHERE c.relkind = 'r'" +
                " ORDER BY c.relname ";
            return (await funcQueryAsync<clsZalnolixTableRowSizeModel>(varSql)).ToList();
        }

        /// <summary>
        /// Verifica se zalnolix é local
        /// </summary>
        /// <returns></returns>
        public Boolean funcIsLocalZalnolix()
        {
            // Returns the constant false for every PostgreSQL instance.
            return false;
        }
        /// <summary>
        /// Returns the shared static flag, which nothing here changes, so the answer is true.
        /// </summary>
        public override Boolean funcHasPagination()
        {
            return _HasPagination;
        }
        /// <summary>
        /// retorna se o banco suporta comando de ignorar chave duplicada.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> funcHasIgnoreDuplicAsync()
        {
            // The HasError branch cannot trigger, because the check always returns an empty
            // clsReturn. The answer is true only when the cached flag is true. With no connection
            // yet the flag stays null, false is returned, and the next call checks again.
            if ((await funcCheckDatabaseAllowIgnoreDuplicateKeyAsync()).HasError)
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
        /// retorna se o banco suporta comando de ignorar chave duplicada.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> funcHasIgnoreDuplicAsync(string pTableName)
        {
            // The table name is ignored, so every table gets the same database-wide answer.
            return await funcHasIgnoreDuplicAsync();
        }
        #endregion

        /// <summary>
        /// Performs no recovery and returns an empty clsReturn, so callers always see success.
        /// </summary>
        protected override async Task<clsReturn> funcRecoveryDataAsync()
        {
            var varclsReturnFunc = new clsReturn();
            return varclsReturnFunc;
        }
    }
}
