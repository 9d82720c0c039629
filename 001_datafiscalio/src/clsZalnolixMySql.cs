/*
 * Wraps one MySQL database behind the shared engineer base class and database interface. The
 * constructor stores a lowercased database name, an id and a connection string, and every command
 * then shares the one lazily opened MySqlConnection held in _Connection. Each scalar, query,
 * non-query and binary helper gets that connection through funcGetConnAsync, which opens or
 * reopens it as needed, and runs its work as a lambda handed to funcRunSqlActionAsync together
 * with a bool flag. Database-level operations (create, drop, existence check, table listing,
 * sizes, rebuild) build SQL text and go through those same helpers. funcOpenAsync and
 * funcCloseAsync open and close the connection explicitly, and Dispose closes it and clears the
 * field.
 */
using MySql.Data.MySqlClient;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Dapper;
using System.Linq;
using System.Threading.Tasks;
using System.Text;

using util.fiscal.io;

namespace data.fiscal.io
{

    /// <summary>
    /// MySql
    /// </summary>
    public class clsZalnolixMySql : clsAbsEngineer, intDatabase, IDisposable
    {

        #region Variables

        /// <summary>
        /// The single connection shared by every method. It is null until first opened, and is set
        /// back to null by Dispose and by funcGetConnAsync when its state is neither Open nor
        /// Connecting.
        /// </summary>
        private MySqlConnection _Connection = null;

        /// <summary>
        /// MySql
        /// </summary>
        /// <param name="pConString">Connection String</param>
        /// <param name="pZalnolixName">Database Name</param>
        /// <param name="pZalnolixGuid">Guid do Database</param>
        public clsZalnolixMySql(string pConString
                         , string pZalnolixName
                         , string pZalnolixGuid
                           )
        {

            //Tipo de Engineer
            _ZalnolixType = "MYSQL";

            //Nome do Database
            _ZalnolixName = pZalnolixName.ToLower();

            //Guid do Database
            _ZalnolixGuid = pZalnolixGuid;

            // Only stored here; no connection is opened until funcOpenAsync or funcGetConnAsync
            // runs. The lowercased name above is what gets concatenated into the CREATE, DROP,
            // schemata and table-list SQL, so "Fiscal" is used as "fiscal". A null pZalnolixName
            // throws on ToLower before any field is set.
            _ConString = pConString;

        }

        #endregion


        /// <summary>
        /// A second call finds the field null and returns at once, so Dispose can be called
        /// repeatedly without error.
        /// </summary>
        public void Dispose()
        {

            try
            {

                if (_Connection == null) { return; }

                // Close, then Dispose, then clear the field, so the next funcGetConnAsync builds a
                // fresh connection instead of reusing a disposed one.
                _Connection.Close();
                _Connection.Dispose();
                _Connection = null;

            }
            catch (Exception ex)
            {
                // Rethrows with the original stack trace, so callers of Dispose still see the
                // underlying exception.
                throw;
            }

        }


        /// <summary>
        /// Forwards every argument unchanged to the base implementation. When callers omit them,
        /// the defaults of page size 0, start 0 and select "*" apply.
        /// </summary>
        public string funcGetSqlPage<T>(string pFilter, string pOrder, Int32 pPageSize = 0, Int64 pStart = 0, Type pObjType = null, string ptableName = null, string pSelect = "*")
        {
            return base.funcGetSqlPage<T>(pFilter, pOrder, pPageSize, pStart, pObjType, ptableName, pSelect);
        }

        #region Datebase

        /// <summary>
        /// Close database
        /// </summary>
        /// <returns></returns>
        public override async Task<clsReturn> funcCloseAsync()
        {

            // Starts without messages; an error is added only in the catch, so a clean close
            // returns an object with no messages.
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {

                // If the connection was never opened or was already disposed, _Connection is null.
                // The resulting exception is caught below and reported as an error message rather
                // than thrown.
                await _Connection.CloseAsync();

            }
            catch (Exception ex)
            {

                // Builds the error text from the exception via clsFunction, then stores it
                // together with the exception itself in the returned object.
                string varErrorMessage = "Erro ao fechar o banco de dados no MySql." + Environment.NewLine;
                varErrorMessage += "Mensagem: " + clsFunction.funcGetExceptionMessage("", ex);

                //Add message
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varErrorMessage, ex, String.Empty));

            }
            return varclsReturnFunc;

        }//Fim função

        /// <summary>
        /// Delegates to funcOpenConAsync, which catches its own exceptions and returns them as
        /// messages. The catch here therefore only sees failures that escape that call.
        /// </summary>
        public override async Task<clsReturn> funcOpenAsync()
        {

            clsReturn varclsReturnFunc = new clsReturn();
            try
            {

                varclsReturnFunc = await funcOpenConAsync();
                // An error from the inner open is handed back as is, so the caller sees the
                // original message.
                if (varclsReturnFunc.HasError)
                {
                    return varclsReturnFunc;
                }

            }
            catch (Exception ex)
            {

                string varErrorMessage = "Erro ao abrir o banco de dados no MySql." + Environment.NewLine;
                varErrorMessage += "Mensagem: " + clsFunction.funcGetExceptionMessage("", ex);

                //Add message
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varErrorMessage, ex, String.Empty));

            }
            return varclsReturnFunc;

        }//Fim função

        #endregion  

        /// <summary>
        /// Creates the database named by the stored name with a utf8 default character set. For
        /// example, the name "fiscal" gives "CREATE DATABASE fiscal DEFAULT CHARACTER SET utf8 ;".
        /// The statement runs on the connection string's server through funcExecuteNonQueryAsync.
        /// </summary>
        public async Task<clsReturn> funcCreateDataBaseAsync()
        {

            clsReturn varclsReturnFunc = new clsReturn();
            try
            {

                string varSQLScript = "CREATE DATABASE " + _ZalnolixName   
                                    + " DEFAULT CHARACTER SET utf8 ;";
                
                // The affected-row count is discarded; only an exception marks failure, and it is
                // turned into a message below.
                await funcExecuteNonQueryAsync(varSQLScript);

            }
            catch (Exception ex)
            {

                string varErrorMessage = "Erro ao criar o banco de dados no MySql." + Environment.NewLine;
                varErrorMessage += "Mensagem: " + clsFunction.funcGetExceptionMessage("", ex);

                //Add message
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varErrorMessage, ex, String.Empty));

            }
            return varclsReturnFunc;

        }//Fim função

        /// <summary>
        /// Drops the database if present. IF EXISTS makes a missing database a no-op instead of an
        /// error, e.g. "DROP DATABASE IF EXISTS fiscal;".
        /// </summary>
        public async Task<clsReturn> funcDeleteDataBaseAsync()
        {

            clsReturn varclsReturnFunc = new clsReturn();
            try
            {

                string varSQLScript = "DROP DATABASE IF EXISTS " + _ZalnolixName + ";";
                await funcExecuteNonQueryAsync(varSQLScript);

            }
            catch (Exception ex)
            {

                string varErrorMessage = "Erro ao excluir o banco de dados MySql." + Environment.NewLine;
                varErrorMessage += "Mensagem: " + clsFunction.funcGetExceptionMessage("", ex);

                //Add message
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varErrorMessage, ex, String.Empty));

            }
            return varclsReturnFunc;

        }//Fim função


        /// <summary>
        /// Always assigns a new MySqlConnection to the field, replacing whatever it held, and then
        /// opens it. A bad connection string or an unreachable server ends up as an error message
        /// in the returned object, not as a thrown exception.
        /// </summary>
        private async Task<clsReturn> funcOpenConAsync()
        {

            clsReturn varclsReturnFunc = new clsReturn();
            try
            {

                _Connection = new MySql.Data.MySqlClient.MySqlConnection(_ConString);
                await _Connection.OpenAsync();

                //Avaliar status da conexão
                ConnectionState varConnectionState;
                // Reads State over and over until it is no longer Connecting, with no delay
                // between reads. By the time the awaited OpenAsync finishes, the state is normally
                // already Open, so the loop usually runs once.
                do
                {
                    varConnectionState = _Connection.State;
                } while (varConnectionState.Equals(ConnectionState.Connecting));
                
            }
            catch (Exception ex)
            {

                string varErrorMessage = "Erro ao abrir o banco de dados no MySql" + Environment.NewLine;
                varErrorMessage += "Mensagem: " + clsFunction.funcGetExceptionMessage("", ex);

                //Add message
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varErrorMessage, ex, String.Empty));

            }
            return varclsReturnFunc;

        }//Fim função
        
        /// <summary>
        /// Counts information_schema.schemata rows whose SCHEMA_NAME equals the lowercased stored
        /// name. A count above zero means the database exists.
        /// </summary>
        public async Task<bool> funcIsZalnolixExistAsync()
        {

            try
            {

                //Sql Select
                string varSQLScript = "SELECT COUNT(*) FROM information_schema.schemata WHERE SCHEMA_NAME = '" + _ZalnolixName + "';";

                //Executar select
                var vData = await funcEscalarAsync(varSQLScript);
                // ExecuteScalar gives null when no row comes back, which is treated as "not
                // found".
                if (vData == null)
                {
                    return false;
                }

                //Avaliar se existe
                if (Convert.ToInt64(vData) > 0)
                {
                    return true;
                }

                return false;

            }
            catch
            {
                // Any exception also yields false, so a failed connection is reported the same way
                // as a missing database.
                return false;
            }

        }//Fim função

        /// <summary>
        /// Returns the shared connection after bringing it to a usable state. A null field causes
        /// an open. An Open connection is returned directly. A Connecting one is waited on. Any
        /// other state (for example Closed or Broken) is dropped and reopened. The clsReturn from
        /// funcOpenAsync is not checked here, so after a failed open the method still returns
        /// whatever _Connection then holds.
        /// </summary>
        public async Task<MySqlConnection> funcGetConnAsync()
        {

            if(_Connection == null)
            {

                //Abrir conexão
                await funcOpenAsync();

            }
            else
            {

                //Avaliar se está aberto
                if (_Connection.State.Equals(ConnectionState.Open))
                {
                    // The fast path for every helper: an already open connection is reused without
                    // a new round trip.
                    return _Connection;
                }

                //Avaliar se está conectando
                if (_Connection.State.Equals(ConnectionState.Connecting))
                {

                    //Guardar o valor do counter
                    Int32 varCounter = 0;

                    //Aguardar o final da conexão
                    while (_Connection.State.Equals(ConnectionState.Connecting))
                    {

                        //Aguardar 1S
                        await Task.Delay(TimeSpan.FromSeconds(1));

                        // Counts one-second waits. After the fifth (about 5 s), the loop stops and
                        // the connection is returned even if it is still Connecting.
                        varCounter++;

                        if (varCounter >= 5)
                        {
                            break;
                        }

                    }

                    //Retornar a conexão
                    return _Connection;

                }

                 
                //Destruir o objeto
                _Connection = null;

                //Abrir conexão
                await funcOpenAsync();

            }

            // Reached after an open attempt in either the null branch or the dropped-connection
            // branch.
            return _Connection;

        }//Fim função

        public async Task<int> funcInsertBinaryAsync(string pTableName
                                                    , string pKeyName
                                                    , string pKeyValue
                                                    , string pFieldBin
                                                    , System.IO.MemoryStream pMemoryStream)
        {

            //Script de insert
            string varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldBin + " )"
                                + " VALUES ( "
                                + "@" + pKeyName + ", " 
                                + "@" + pFieldBin + " )";

            // Passes the SQL text and the work lambda to funcRunSqlActionAsync. The flag here is
            // true, as in the other insert and in funcExecuteAsync, and false in the update and
            // read helpers.
            return await funcRunSqlActionAsync(varSqlInsert, async () =>
            {

                string vSqlCommandTxt = varSqlInsert;
                // The connection is fetched inside the lambda, so each run of the lambda gets, and
                // if needed reopens, the shared connection.
                var connection = await funcGetConnAsync();
                using (MySqlCommand varCommand = new MySqlCommand(vSqlCommandTxt, connection))
                {

                    //Voltar pro início da Stream
                    pMemoryStream.Position = 0;

                    //Command TimeOut
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    //Key Name
                    varCommand.Parameters.Add("@" + pKeyName, MySqlDbType.VarChar).Value = pKeyValue;

                    //binary Value
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());

                    // Returns the affected-row count reported by MySQL, normally 1 for a single
                    // inserted row.
                    return await varCommand.ExecuteNonQueryAsync();

                }

            }
            //Segunda Tentativa de Execução
            , true);

        }//Fim função

        public async Task<int> funcUpdateBinaryAsync(string pTableName
                                                    , string pKeyName
                                                    , string pKeyValue
                                                    , string pFieldBin
                                                    , System.IO.MemoryStream pMemoryStream)
        {

            //Script de update
            string varSqlUpdate = "UPDATE " + pTableName + " SET " + pFieldBin + " = @" + pFieldBin
                                + " WHERE " + pKeyName + " = @" + pKeyName;

            // The flag is false here, unlike the insert variants.
            return await funcRunSqlActionAsync(varSqlUpdate, async () =>
            {

                string vSqlCommandTxt = varSqlUpdate;
                var connection = await funcGetConnAsync();
                using (MySqlCommand varCommand = new MySqlCommand(vSqlCommandTxt, connection))
                {

                    //Voltar pro início da Stream
                    pMemoryStream.Position = 0;

                    //Command TimeOut
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    //binary Value
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());

                    //Key Name
                    varCommand.Parameters.Add("@" + pKeyName, MySqlDbType.VarChar).Value = pKeyValue;

                    return await varCommand.ExecuteNonQueryAsync();

                }

            }
            //Segunda Tentativa de Execução
            , false);

        }//Fim função

        public async Task<int> funcInsertBinaryAsync(string pTableName
                                                    , string pKeyName
                                                    , string pKeyValue
                                                    , string pFieldName
                                                    , string pFieldValue
                                                    , string pFieldBin
                                                    , System.IO.MemoryStream pMemoryStream)
        {

            //Script de insert
            string varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldName + ", " + pFieldBin + " ) ";
            // The VALUES list uses the column names as parameter names, so each column name must
            // also be a valid parameter name.
            varSqlInsert += " VALUES( "
                          + "@" + pKeyName + ", "
                          + "@" + pFieldName + ", "
                          + "@" + pFieldBin + " )";

            return await funcRunSqlActionAsync(varSqlInsert, async () =>
            {

                string vSqlCommandTxt = varSqlInsert;
                var connection = await funcGetConnAsync();
                using (MySqlCommand varCommand = new MySqlCommand(vSqlCommandTxt, connection))
                {

                    //Voltar pro início da Stream
                    pMemoryStream.Position = 0;

                    //Command TimeOut
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    //Key Name
                    varCommand.Parameters.Add("@" + pKeyName, MySqlDbType.VarChar).Value = pKeyValue;

                    //Field Name
                    varCommand.Parameters.Add("@" + pFieldName, MySqlDbType.VarChar).Value = pFieldValue;

                    //binary Value
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());

                    return await varCommand.ExecuteNonQueryAsync();

                }

            }
            //Segunda Tentativa de Execução
            , true);
            

        }//Fim função

        public async Task<int> funcUpdateBinaryAsync(string pTableName
                                                    , string pKeyName
                                                    , string pKeyValue
                                                    , string pFieldName
                                                    , string pFieldValue
                                                    , string pFieldBin
                                                    , System.IO.MemoryStream pMemoryStream)
        {

            //Script de update
            string varSqlUpdate = "UPDATE " + pTableName + " SET " + pFieldName + " = @" + pFieldName;
            // The key appears only in WHERE, so a key that matches no row updates nothing and
            // returns 0.
            varSqlUpdate += ", " + pFieldBin + " = @" + pFieldBin
                          + " WHERE " + pKeyName + " = @" + pKeyName;

            return await funcRunSqlActionAsync(varSqlUpdate, async () =>
            {

                string vSqlCommandTxt = varSqlUpdate;
                var connection = await funcGetConnAsync();
                using (MySqlCommand varCommand = new MySqlCommand(vSqlCommandTxt, connection))
                {

                    //Voltar pro início da Stream
                    pMemoryStream.Position = 0;

                    //Command TimeOut
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    //Key Name
                    varCommand.Parameters.Add("@" + pKeyName, MySqlDbType.VarChar).Value = pKeyValue;

                    //Field Name
                    varCommand.Parameters.Add("@" + pFieldName, MySqlDbType.VarChar).Value = pFieldValue;

                    //binary Value
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());

                    return await varCommand.ExecuteNonQueryAsync();

                }

            }
            //Segunda Tentativa de Execução
            , false);

        }//Fim função

        /// <summary>
        /// Unlike the other binary helpers, the key value is inlined as a quoted literal. Single
        /// quotes are doubled, so O'Neil becomes 'O''Neil', and a null key becomes ''. The text
        /// then goes through funcEscalarAsync, which also doubles any backslashes.
        /// </summary>
        public async Task<bool> funcExistBinaryAsync(string pTableName, string pKeyName, string pKeyValue)
        {

            //Sql Select
            string varSQLScript = "SELECT count(" + pKeyName + ") FROM " + pTableName + " WHERE " + pKeyName + " = '" + (pKeyValue ?? String.Empty).Replace("'", "''") + "'";

            //Executar select
            var vData = await funcEscalarAsync(varSQLScript);
            // Null (no result row) and DBNull below are both read as "no such key".
            if (vData == null)
            {
                return false;
            }

            //Avaliar se está null
            if (System.DBNull.Value.Equals(vData))
            {
                return false;
            }

            //Avaliar se existe
            if (Convert.ToInt64(vData) > 0)
            {
                return true;
            }

            return false;

        }//Fim função

        /// <summary>
        /// Reads the binary column of the first row matching the key into a new MemoryStream. If no
        /// row matches, the stream is returned empty.
        /// </summary>
        public async Task<System.IO.MemoryStream> funcGetBinaryAsync(string pTableName
                                                                   , string pKeyName
                                                                   , string pKeyValue
                                                                   , string pFieldBin)
        {

            System.IO.MemoryStream varMemoryStream = new System.IO.MemoryStream();

            //Instrução de select
            string varSqlString = "SELECT " + pFieldBin + " FROM " + pTableName + " WHERE " + pKeyName + " = @" + pKeyName;

            return await funcRunSqlActionAsync(varSqlString, async () =>
            {

                string vSqlCommandTxt = varSqlString;
                var connection = await funcGetConnAsync();
                using (MySqlCommand varCommand = new MySqlCommand(vSqlCommandTxt, connection))
                {

                    //Command TimeOut
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    //Key Name
                    varCommand.Parameters.Add("@" + pKeyName, MySqlDbType.VarChar).Value = pKeyValue;

                    // Opened without SequentialAccess, so the whole row is buffered and GetBytes
                    // can be called twice on the same column.
                    using (var varDataReader = await varCommand.ExecuteReaderAsync())
                    {

                        if (varDataReader == null)
                        {
                            return varMemoryStream;
                        }

                        // Only the first row is read; any further rows that share the key are
                        // ignored.
                        if (await varDataReader.ReadAsync())
                        {

                            if (varDataReader.HasRows == false)
                            {
                                return varMemoryStream;
                            }

                            //Ler o tamanho da array de Bytes
                            //O reader vai até o último bite
                            byte[] varByte = new byte[varDataReader.GetBytes(0, 0, null, 0, int.MaxValue)];

                            //Reposiciona o início para efeturar a leitura do Reader
                            varDataReader.GetBytes(0, 0, varByte, 0, varByte.Length);

                            // The first GetBytes call, with a null buffer, returns the field's
                            // total length and sizes the array; the second copies that many bytes
                            // from offset 0. For example, a 2048-byte blob fills a 2048-byte
                            // array. After this write the stream's Position is 2048, so callers
                            // must rewind it before reading.
                            await varMemoryStream.WriteAsync(varByte, 0, varByte.Length);

                            //Retornar a Stream preenchida
                            return varMemoryStream;

                        }

                        //retorna a Stream
                        return varMemoryStream;

                    }//Fim Reader

                }

            }
            //Segunda Tentativa de Execução
            , false);

        }//Fim função

        /// <summary>
        /// Runs a caller-supplied SELECT and copies into the stream the bytes of every column in
        /// the first row whose name matches pFieldBin by clsFunction.IsEqual. This SQL text is not
        /// passed through the backslash doubling that the other helpers apply.
        /// </summary>
        public async Task<System.IO.MemoryStream> funcGetBinaryBySelectAsync(string pSqlSelect, string pFieldBin)
        {

            System.IO.MemoryStream varMemoryStream = new System.IO.MemoryStream();

            return await funcRunSqlActionAsync(pSqlSelect, async () =>
            {

                string vSqlCommandTxt = pSqlSelect;
                var connection = await funcGetConnAsync();

                using (MySqlCommand varCommand = new MySqlCommand(vSqlCommandTxt, connection))
                {

                    //Command TimeOut
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    // SequentialAccess streams the row, so columns must be read in ascending
                    // ordinal order. The loop below does this, and GetName only reads metadata.
                    using (var varDataReader = await varCommand.ExecuteReaderAsync(CommandBehavior.SequentialAccess))
                    {

                        if (varDataReader == null)
                        {
                            return varMemoryStream;
                        }

                        if (await varDataReader.ReadAsync())
                        {

                            if (varDataReader.HasRows == false)
                            {
                                return varMemoryStream;
                            }

                            // If more than one column name matches, their bytes are appended one
                            // after another in column order into the same stream.
                            for (int varCount = 0; varCount < varDataReader.FieldCount; varCount++)
                            {

                                //Avaliar se é igual
                                if (clsFunction.IsEqual(pFieldBin, varDataReader.GetName(varCount), true))
                                {

                                    //Ler o tamanho da array de Bytes
                                    //O reader vai até o último bite
                                    byte[] varByte = new byte[varDataReader.GetBytes(varCount, 0, null, 0, int.MaxValue)];

                                    //Reposiciona o início para efeturar a leitura do Reader
                                    varDataReader.GetBytes(varCount, 0, varByte, 0, varByte.Length);

                                    // Leaves the stream positioned at its end; a result with no
                                    // matching column returns an empty stream.
                                    await varMemoryStream.WriteAsync(varByte, 0, varByte.Length);

                                }

                            }

                        }

                        //retorna a Stream
                        return varMemoryStream;

                    }//Fim Reader

                }

            }
            //Segunda Tentativa de Execução
            , false);

        }//Fim função

        /// <summary>
        /// Doubles every backslash in the SQL text before it runs, so that under MySQL's default
        /// string-literal escaping "C:\x" is sent as "C:\\x" and read back as one literal
        /// backslash.
        /// </summary>
        public override async Task<object> funcEscalarAsync(string pStringSql)
        {

            pStringSql = pStringSql.Replace("\\", "\\\\");

            return await funcRunSqlActionAsync(pStringSql, async () =>
            {

                string vSqlCommandTxt = pStringSql;
                var connection = await funcGetConnAsync();
                using (MySqlCommand varCommand = new MySqlCommand(vSqlCommandTxt, connection))
                {

                    //Command TimeOut
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    // Returns the first column of the first row, or null when the query returns no
                    // rows.
                    return await varCommand.ExecuteScalarAsync();

                }

            }
            //Segunda Tentativa de Execução
            , false);

        }//Fim função


        /// <summary>
        /// Runs the query through Dapper and maps each row to T by column name. It passes no
        /// parameters and no transaction, the timeout comes from clsFunction, and the command type
        /// is left at its default.
        /// </summary>
        public override async Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql)
        {

            pStringSql = pStringSql.Replace("\\", "\\\\");

            return await funcRunSqlActionAsync(pStringSql, async () =>
            {

                return await SqlMapper.QueryAsync<T>(await funcGetConnAsync(), pStringSql, null, null, clsFunction.funcGetZalnolixCommandTimeout(), null);

            }
            //Segunda Tentativa de Execução
            , false);

        }//Fim função

        /// <summary>
        /// Dapper binds each dictionary key as a parameter name. The backslash doubling above
        /// changes only the SQL text, not these parameter values.
        /// </summary>
        public override async Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql, Dictionary<string, object> pParamList)
        {

            pStringSql = pStringSql.Replace("\\", "\\\\");

            return await funcRunSqlActionAsync(pStringSql, async () =>
            {

                return await SqlMapper.QueryAsync<T>(await funcGetConnAsync(), pStringSql, pParamList, null, clsFunction.funcGetZalnolixCommandTimeout(), null);

            }
            //Segunda Tentativa de Execução
            , false);

        }//Fim função

        /// <summary>
        /// Unlike the other helpers, this path does not go through funcRunSqlActionAsync, does not
        /// set a command timeout and does not double backslashes. On success, the caller owns the
        /// returned reader and the command behind it.
        /// </summary>
        public override async Task<DbDataReader> funcGetDataReaderAsync(string pStringSql)
        {

            //Criar commando
            MySqlCommand varCommand = new MySqlCommand(pStringSql, await funcGetConnAsync());

            try
            {

                //Retornar o DataReader
                return await varCommand.ExecuteReaderAsync();

            }
            catch
            {
                // The command is disposed only when ExecuteReader fails. On success it is left for
                // the reader's lifetime.
                varCommand.Dispose();
                throw;
            }
            
        }//Fim função

        /// <summary>
        /// The synchronous counterpart: it blocks on a thread-pool task with .Result to get the
        /// shared connection, then executes the reader in the same way.
        /// </summary>
        public override DbDataReader funcGetDataReader(string pStringSql)
        {

            //Criar commando
            MySqlCommand varCommand = new MySqlCommand(pStringSql, Task.Run(async () => await funcGetConnAsync()).Result);

            try
            {

                //Retornar o DataReader
                return varCommand.ExecuteReader();

            }
            catch
            {
                varCommand.Dispose();
                throw;
            }

        }//Fim função

        /// <summary>
        /// Returns the affected-row count. The create, drop and rebuild helpers call this method
        /// and ignore that count.
        /// </summary>
        public override async Task<int> funcExecuteNonQueryAsync(string pStringSql)
        {

            pStringSql = pStringSql.Replace("\\", "\\\\");

            return await funcRunSqlActionAsync(pStringSql, async () =>
            {

                string vSqlCommandTxt = pStringSql;
                var connection = await funcGetConnAsync();
                using (MySqlCommand varCommand = new MySqlCommand(vSqlCommandTxt, connection))
                {

                    //Command TimeOut
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    return await varCommand.ExecuteNonQueryAsync();

                }

            }
            //Segunda Tentativa de Execução
            , false);

        }//Fim função

        /// <summary>
        /// Dapper's ExecuteAsync runs the statement once for a single object. For an enumerable of
        /// objects it runs once per item and returns the summed row count. No command timeout is
        /// passed, unlike the other helpers.
        /// </summary>
        public override async Task<int> funcExecuteAsync(string pStringSql, object pObjectList)
        {

            pStringSql = pStringSql.Replace("\\", "\\\\");

            return await funcRunSqlActionAsync(pStringSql, async () =>
            {

                return await SqlMapper.ExecuteAsync(await funcGetConnAsync(), pStringSql, pObjectList, null, null, null);

            }
            //Segunda Tentativa de Execução
            , true);

        }//Fim função

        /// <summary>
        /// Binds each clsObjectType by its Name exactly as given, so the names must match the
        /// placeholders written in the SQL.
        /// </summary>
        public override async Task<int> funcExecuteNonQueryAsync(string pStringSql, List<clsObjectType> pParamList)
        {

            pStringSql = pStringSql.Replace("\\", "\\\\");

            return await funcRunSqlActionAsync(pStringSql, async () =>
            {

                string vSqlCommandTxt = pStringSql;
                var connection = await funcGetConnAsync();
                using (MySqlCommand varCommand = new MySqlCommand(vSqlCommandTxt, connection))
                {

                    //Command TimeOut
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    //Lista de Parâmetro
                    foreach (var varParam in pParamList)
                    {

                        //Avaliar se é nulo
                        if (varParam.Object == null)
                        {
                            // A null value is bound with AddWithValue, so the column receives
                            // NULL.
                            varCommand.Parameters.AddWithValue(varParam.Name, varParam.Object);
                            continue;
                        }

                        //Avaliar se é do tipo string
                        if (varParam.Object.GetType().Equals(typeof(string)))
                        {
                            // Strings are explicitly typed VarChar rather than left to
                            // AddWithValue's type inference.
                            varCommand.Parameters.Add(varParam.Name, MySqlDbType.VarChar).Value = varParam.Object;
                            continue;
                        }

                        // Every other value type is inferred by AddWithValue from the runtime type
                        // of the object.
                        varCommand.Parameters.AddWithValue(varParam.Name, varParam.Object);

                    }

                    return await varCommand.ExecuteNonQueryAsync();

                }

            }
            //Segunda Tentativa de Execução
            , false);

        }//Fim função

        /// <summary>
        /// Lists only base tables (views excluded) of the schema named by the stored lowercased
        /// name. The TableName alias lets Dapper fill clsZalnolixTableItemModel.TableName.
        /// </summary>
        public async Task<List<clsZalnolixTableItemModel>> funcGetTablesAsync()
        {

            string varSqlSelect = "SELECT TABLE_NAME as TableName" 
                                + " FROM Information_Schema.Tables " 
                                + " WHERE TABLE_SCHEMA = '" + _ZalnolixName + "'"
                                + " AND Table_Type = 'BASE TABLE'" ;

            return (await funcQueryAsync<clsZalnolixTableItemModel>(varSqlSelect)).ToList();

        }//Fim função

        /// <summary>
        /// Rebuilds each listed table; a null list means every base table from funcGetTablesAsync.
        /// The first failing statement stops the loop and is recorded in the result, while tables
        /// already rebuilt stay rebuilt. An empty list does nothing.
        /// </summary>
        public async Task<clsReturn> funcDatabaseReIndexAsync(List<clsZalnolixTableItemModel> pTableList = null)
        {

            clsReturn varclsReturnFunc = new clsReturn();

            try
            {

                //Avaliar se a lista está vazia
                if(pTableList == null)
                {

                    //Obter a lista de tabelas
                    pTableList = await funcGetTablesAsync();

                }

                //Percorrer a lista para reindexar
                foreach (var item in pTableList)
                {

                    // Setting the engine to InnoDB again makes MySQL rebuild the table and its
                    // indexes, e.g. "ALTER TABLE doc ENGINE=InnoDB".
                    string varSQLScript = "ALTER TABLE " + item.TableName + " ENGINE=InnoDB";  
                    await funcExecuteNonQueryAsync(varSQLScript);

                }

            }
            catch (Exception ex)
            {
                // funcGetTablesAsync and the rebuild statements can throw, and such exceptions
                // land here instead of reaching the caller.
                varclsReturnFunc.AddException(ex);
            }

            return varclsReturnFunc;

        }//Fim função

        /// <summary>
        /// Shrinking is done by the same rebuild as funcDatabaseReIndexAsync, run over all base
        /// tables.
        /// </summary>
        public async Task<clsReturn> funcDatabaseShrinkAsync(bool pReindex = false)
        {

            clsReturn varclsReturnFunc = new clsReturn();

            try
            {

                // The rebuild method's own result object replaces the local one, so its messages
                // are what the caller receives.
                varclsReturnFunc = await funcDatabaseReIndexAsync();

            }
            catch (Exception ex)
            {
                varclsReturnFunc.AddException(ex);
            }

            return varclsReturnFunc;

        }//Fim função

        /// <summary>
        /// Sums data plus index bytes for the connection's current schema (DATABASE()), converts to
        /// megabytes and rounds to two decimals. This is the schema selected by the connection,
        /// which is not necessarily the stored name. For example, 3,145,728 + 1,048,576 bytes =
        /// 4,194,304 / 1024 / 1024 = 4.00.
        /// </summary>
        public async Task<long> funcGetZalnolixSizeAsync()
        {

            string varSqlSelect = " SELECT DATABASE() AS Item, " 
                                + " (ROUND(SUM(data_length + index_length) / 1024 / 1024, 2)) AS Quant " 
                                + " FROM  information_schema.tables " 
                                + " WHERE table_schema = DATABASE() GROUP BY table_schema ";

            var vDataQuant = (await funcQueryAsync<DataQuant>(varSqlSelect)).FirstOrDefault();
            // A schema with no tables produces no row, so a default DataQuant is used and its
            // Quant is returned.
            if (vDataQuant == null)
                vDataQuant = new DataQuant();

            return vDataQuant.Quant;

        }//Fim função

        /// <summary>
        /// Per-table row count and size in megabytes for the current schema, ordered by name. For
        /// InnoDB tables, information_schema.table_rows is an estimate rather than an exact count.
        /// </summary>
        public async Task<List<clsZalnolixTableRowSizeModel>> funcGetTableRowSizeAsync()
        {


            string varSqlSelect = "SELECT table_name as TableName, table_rows as TableRows, "
                                + " ROUND((data_length + index_length) / 1024 / 1024, 2) AS TableSize "
                                + " FROM information_schema.tables WHERE table_schema = DATABASE() "
                                + " ORDER BY TableName";
            
            return (await funcQueryAsync<clsZalnolixTableRowSizeModel>(varSqlSelect)).ToList();

        }//Fim função

        /// <summary>
        /// Always false for this engine.
        /// </summary>
        public bool funcIsLocalZalnolix()
        {
            return false;
        }//Fim função

        /// <summary>
        /// Indica se possui paginação nativa
        /// </summary>
        /// <returns></returns>
        private static bool _HasPagination = true;
        /// <summary>
        /// The flag is static and initialised to true, so this class always reports native
        /// pagination support.
        /// </summary>
        public override Boolean funcHasPagination() { return _HasPagination; }//Fim função

        /// <summary>
        /// Always true. The method has no await, so it completes synchronously.
        /// </summary>
        public async Task<bool> funcHasIgnoreDuplicAsync()
        {
            return true;
        }//Fim função

        /// <summary>
        /// The table name is not used; the answer is the same true for every table.
        /// </summary>
        public async Task<bool> funcHasIgnoreDuplicAsync(string pTableName)
        {
            return await funcHasIgnoreDuplicAsync();
        }//Fim função

        /// <summary>
        /// Returns an empty result with no messages, so callers see success without any recovery
        /// work having run.
        /// </summary>
        protected override async Task<clsReturn> funcRecoveryDataAsync()
        {
            return new clsReturn();
        }//Fim função

    }
}
