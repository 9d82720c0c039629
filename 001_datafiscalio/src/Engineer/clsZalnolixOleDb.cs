/*
 * Runs SQL against one OLE DB connection string through a single, lazily opened OleDbConnection.
 * Every query, command and blob method gets that connection from funcGetConnAsync, so all calls on
 * one instance share it and its state. Statements go either through plain OleDbCommand objects or
 * through Dapper's extension methods, and most of them are wrapped in the base class's
 * funcRunSqlActionAsync. The blob helpers build SQL text from table, key and field names, bind the
 * key and the bytes as parameters in placeholder order, and read blobs back into a MemoryStream.
 * Open and close failures come back as messages in a clsReturn rather than as exceptions, and
 * after Dispose the next call opens a new connection.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.Common;
using System.Data;
using System.Threading.Tasks;
using util.fiscal.io;
using System.IO;
using Dapper;

namespace data.fiscal.io.Engineer
{
    public class clsZalnolixOleDb : clsAbsEngineer, intDatabase
    {
        /// <summary>
        /// The one connection shared by every method. It is null until the first open and again
        /// after Dispose, and each funcOpenConAsync call replaces it with a new object.
        /// </summary>
        private OleDbConnection _Connection;
        /// <summary>
        /// Static, so funcHasPagination gives the same value for all instances, and nothing in this
        /// class ever assigns it.
        /// </summary>
        private static bool _HasPagination = true;
        /// <summary>
        /// Only stores settings; no connection is opened until a method needs one.
        /// </summary>
        public clsZalnolixOleDb(string pConString, string pZalnolixName, string pZalnolixGuid)
        {
            _ZalnolixType = "OLEDCON";
            // The name is lower-cased once here, so CREATE DATABASE, DROP DATABASE and the
            // existence check all see the lower-case form, e.g. "FiscalDB" becomes "fiscaldb". A
            // null pZalnolixName throws NullReferenceException at this line.
            _ZalnolixName = pZalnolixName.ToLower();
            _ZalnolixGuid = pZalnolixGuid;
            _ConString = pConString;
        }

        #region Dispose
        /// <summary>
        /// After the first call, later calls do nothing because of the null check. Nulling the
        /// field makes the next funcGetConnAsync build a fresh connection instead of reusing a
        /// disposed one.
        /// </summary>
        public void Dispose()
        {
            if (_Connection != null)
            {
                _Connection.Close();
                _Connection.Dispose();
                _Connection = null;
            }
        }
        #endregion

        /// <summary>
        /// Returns the shared connection, opening it when there is none. An Open connection is
        /// returned as is. A Connecting one is polled once a second for up to five tries, about
        /// five seconds, and then returned in whatever state it reached. Any other state, such as
        /// Closed after funcCloseAsync, drops the reference and opens a new one. Open errors are
        /// not raised here: they stay in the clsReturn from funcOpenAsync, which this method does
        /// not read.
        /// </summary>
        public async Task<OleDbConnection> funcGetConnAsync()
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
                    int varCounter = 0;
                    while (_Connection.State.Equals(ConnectionState.Connecting))
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                        varCounter += 1;
                        if (varCounter >= 5)
                        {
                            break;
                        }
                    }
                    return _Connection;
                }
                _Connection = null;
                await funcOpenAsync();
            }
            return _Connection;
        }

        /// <summary>
        /// Public open entry point. It adds a second catch around funcOpenConAsync, so a failure at
        /// either level ends up as an "E"/"9999" message in the returned clsReturn instead of being
        /// thrown, and callers must check HasError.
        /// </summary>
        public override async Task<clsReturn> funcOpenAsync()
        {
            var varclsReturnFunc = new clsReturn();
            try
            {
                varclsReturnFunc = await funcOpenConAsync();
                // Passes the inner error result through unchanged.
                if (varclsReturnFunc.HasError) return varclsReturnFunc;
            }
            catch (Exception e)
            {
                string varMessage;
                varMessage = "Erro ao abrir o banco de dados no IBM DB2." + Environment.NewLine;
                varMessage = varMessage + "Mensagem: " + clsFunction.funcGetExceptionMessage("", e);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, e));
            }
            return varclsReturnFunc;
        }

        /// <summary>
        /// Builds a new OleDbConnection from _ConString and assigns it to the field before opening,
        /// so even when OpenAsync fails, the field holds the new, unopened object.
        /// </summary>
        private async Task<clsReturn> funcOpenConAsync()
        {
            var varclsReturnFunc = new clsReturn();
            try
            {
                _Connection = new OleDbConnection(_ConString);
                await _Connection.OpenAsync();
                // Blocks the current thread in a tight loop until the state leaves Connecting.
                while (_Connection.State == ConnectionState.Connecting) { }
            }
            catch (Exception e)
            {
                string varMessage;
                varMessage = "Erro ao abrir o banco de dados." + Environment.NewLine;
                varMessage = varMessage + "Mensagem: " + clsFunction.funcGetExceptionMessage("", e);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, e));
            }
            return varclsReturnFunc;
        }

        /// <summary>
        /// Closes the connection but keeps the object, so funcGetConnAsync later sees Closed and
        /// opens a new one. If nothing was ever opened, the NullReferenceException from the null
        /// field is caught and returned as an error message.
        /// </summary>
        public override async Task<clsReturn> funcCloseAsync()
        {
            var varclsReturnFunc = new clsReturn();
            try
            {
                _Connection.Close();
            }
            catch (Exception e)
            {
                string varMessage;
                varMessage = "Erro ao fechar o banco de dados." + Environment.NewLine;
                varMessage = varMessage + "Mensagem: " + clsFunction.funcGetExceptionMessage("", e);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, e));
            }
            return varclsReturnFunc;
        }

        /// <summary>
        /// Inserts the lower-cased name unquoted and runs the statement on the current connection
        /// through funcExecuteNonQueryAsync. The row count is discarded, and only exceptions that
        /// escape that call become an error in the result.
        /// </summary>
        public async Task<clsReturn> funcCreateDataBaseAsync()
        {
            var varclsReturnFunc = new clsReturn();
            var varStringSql = string.Empty;
            try
            {
                varStringSql = "CREATE DATABASE " + _ZalnolixName + " WITH ENCODING = 'UTF8' CONNECTION LIMIT = -1;";
                await funcExecuteNonQueryAsync(varStringSql);
            }
            catch (Exception e)
            {
                string varMessage;
                varMessage = "Erro ao criar o banco de dados no IBM DB2." + Environment.NewLine;
                varMessage = varMessage + "Mensagem: " + clsFunction.funcGetExceptionMessage("", e);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, e));
            }
            return varclsReturnFunc;
        }

        /// <summary>
        /// Same pattern as funcCreateDataBaseAsync: the name is inserted unquoted, and only
        /// exceptions escaping funcExecuteNonQueryAsync are reported.
        /// </summary>
        public async Task<clsReturn> funcDeleteDataBaseAsync()
        {
            var varclsReturnFunc = new clsReturn();
            try
            {
                var varStringSql = "DROP DATABASE IF EXISTS " + _ZalnolixName + ";";
                await funcExecuteNonQueryAsync(varStringSql);
            }
            catch (Exception e)
            {
                string varMessage;
                varMessage = "Erro ao excluir o banco de dados no IBM DB2." + Environment.NewLine;
                varMessage = varMessage + "Mensagem: " + clsFunction.funcGetExceptionMessage("", e);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, e));
            }
            return varclsReturnFunc;
        }

        /// <summary>
        /// Counts matching rows through funcEscalarAsync and returns true only for a count above
        /// zero; a null or DBNull scalar means no match. Only the key value is escaped, by doubling
        /// single quotes, so a'b becomes 'a''b'. Table and key names go into the SQL as given, and
        /// a null key value yields the literal ''.
        /// </summary>
        public async Task<bool> funcExistBinaryAsync(string pTableName, string pKeyName, string pKeyValue)
        {
            var varQuery = "SELECT count(" + pKeyName + ") FROM " + pTableName + " WHERE " + pKeyName + " = '" + pKeyValue?.Replace("'", "''") + "'";
            object varObject = await funcEscalarAsync(varQuery);
            if (varObject == null) return false;
            if (DBNull.Value.Equals(varObject)) return false;
            if (Convert.ToInt64(varObject) > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Selects only pFieldBin, so the blob is column 0 of the first row. GetBytes with a null
        /// buffer returns the field length, which sizes the array, and the second call copies the
        /// bytes. No row gives an empty stream. Write leaves Position at the end, so readers must
        /// seek to 0 first.
        /// </summary>
        public async Task<MemoryStream> funcGetBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin)
        {
            var varMemoryStream = new MemoryStream();
            string varSqlString = "SELECT " + pFieldBin + " FROM " + pTableName;
            varSqlString = varSqlString + " WHERE " + pKeyName + " = '" + pKeyValue?.Replace("'", "''") + "'";
            return await funcRunSqlActionAsync<MemoryStream>(varSqlString, async () =>
            {
                using (var varCommand = new OleDbCommand(varSqlString, await funcGetConnAsync()))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    using (DbDataReader varDataReader = await varCommand.ExecuteReaderAsync())
                    {
                        if (varDataReader == null) return varMemoryStream;
                        if (await varDataReader.ReadAsync())
                        {
                            if (varDataReader.HasRows == false) return varMemoryStream;
                            Byte[] varBlob = new Byte[varDataReader.GetBytes(0, 0, null, 0, Int32.MaxValue)];
                            varDataReader.GetBytes(0, 0, varBlob, 0, varBlob.Length);
                            varMemoryStream.Write(varBlob, 0, varBlob.Length);
                        }
                        return varMemoryStream;
                    }
                }
            }, false);
        }

        /// <summary>
        /// Runs caller-supplied SQL and appends every column of the first row whose name matches
        /// pFieldBin, in column order. Under SequentialAccess, columns must be read in increasing
        /// order, which the ascending loop follows. As in funcGetBinaryAsync, the returned stream
        /// is positioned at its end.
        /// </summary>
        public async Task<MemoryStream> funcGetBinaryBySelectAsync(string pSqlSelect, string pFieldBin)
        {
            var varMemoryStream = new MemoryStream();
            return await funcRunSqlActionAsync<MemoryStream>(pSqlSelect, async () =>
            {
                using (var varCommand = new OleDbCommand(pSqlSelect, await funcGetConnAsync()))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    using (DbDataReader varDataReader = await varCommand.ExecuteReaderAsync(CommandBehavior.SequentialAccess))
                    {
                        if (varDataReader == null) return varMemoryStream;
                        if (await varDataReader.ReadAsync())
                        {
                            if (varDataReader.HasRows == false) return varMemoryStream;
                            for (var varCount = 0; varCount < varDataReader.FieldCount; varCount++)
                            {
                                if (clsFunction.IsEqual(pFieldBin, varDataReader.GetName(varCount), true))
                                {
                                    var varBlob = new byte[varDataReader.GetBytes(varCount, 0, null, 0, Int32.MaxValue)];
                                    varDataReader.GetBytes(varCount, 0, varBlob, 0, varBlob.Length);
                                    await varMemoryStream.WriteAsync(varBlob, 0, varBlob.Length);
                                }
                            }
                        }
                        return varMemoryStream;
                    }
                }
            }, false);
        }

        /// <summary>
        /// Synchronous variant: it runs funcGetConnAsync on the thread pool and blocks on Result.
        /// On success the command is left undisposed and the caller owns the returned reader; on
        /// failure the command is disposed and the exception rethrown.
        /// </summary>
        public override DbDataReader funcGetDataReader(string pStringSql)
        {
            var varConnection = Task.Run(async () => { return await funcGetConnAsync(); }).Result;
            var varCommand = new OleDbCommand(pStringSql, varConnection);
            try
            {
                return varCommand.ExecuteReader();
            }
            catch (Exception)
            {
                varCommand?.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Same ownership rule as funcGetDataReader. Unlike the other command methods, it sets no
        /// command timeout and does not go through funcRunSqlActionAsync, so exceptions reach the
        /// caller directly.
        /// </summary>
        public override async Task<DbDataReader> funcGetDataReaderAsync(string pStringSql)
        {
            var varCommand = new OleDbCommand(pStringSql, await funcGetConnAsync());
            try
            {
                return await varCommand.ExecuteReaderAsync();
            }
            catch (Exception)
            {
                varCommand?.Dispose();
                throw;
            }
        }

        /// <summary>
        /// OLE DB binds parameters by position, so the key is added before the blob to match the
        /// VALUES order; swapping the two AddWithValue lines would store each value in the other's
        /// column.
        /// </summary>
        public async Task<int> funcInsertBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            var varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldBin + " ) ";
            varSqlInsert = varSqlInsert + " VALUES( @" + pKeyName + ", @" + pFieldBin + " )";
            return await funcRunSqlActionAsync<int>(varSqlInsert, async () =>
            {
                using (var varCommand = new OleDbCommand(varSqlInsert, await funcGetConnAsync()))
                {
                    // ToArray copies the whole buffer regardless of Position; the rewind only
                    // leaves the caller's stream at its start.
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    // The OleDbType argument is just an initial value, which the following .Value
                    // assignment replaces with the key string.
                    varCommand.Parameters.AddWithValue("@" + pKeyName, OleDbType.VarChar).Value = pKeyValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    return await varCommand.ExecuteNonQueryAsync();
                }
            }, true);
        }

        /// <summary>
        /// Three-column form of the insert above. Parameters are added key, field, blob, the same
        /// order as the column list and the placeholders.
        /// </summary>
        public async Task<int> funcInsertBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldName, string pFieldValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            var varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldName + ", " + pFieldBin + " ) ";
            varSqlInsert = varSqlInsert + " VALUES( @" + pKeyName + ", @" + pFieldName + ", @" + pFieldBin + " ) ";
            return await funcRunSqlActionAsync<int>(varSqlInsert, async () =>
            {
                using (var varCommand = new OleDbCommand(varSqlInsert, await funcGetConnAsync()))
                {
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.AddWithValue("@" + pKeyName, OleDbType.VarChar).Value = pKeyValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldName, OleDbType.VarChar).Value = pFieldValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    return await varCommand.ExecuteNonQueryAsync();
                }
            }, true);
        }

        /// <summary>
        /// Compares the lower-cased name, with single quotes doubled, against a server catalog
        /// table. Any exception, including a failed connection, is swallowed as false, so false
        /// means either no such database or no answer.
        /// </summary>
        public async Task<bool> funcIsZalnolixExistAsync()
        {
            try
            {
                var varStringSql = "SELECT COUNT(*) FROM pg_database where datname = '" + _ZalnolixName?.Replace("'", "''") + "';";
                var varObject = await funcEscalarAsync(varStringSql);
                if (varObject == null) return false;
                if (Convert.ToInt64(varObject) <= 0) return false;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Dapper runs the query on the shared connection and maps result columns to T; the
        /// configured command timeout is passed through.
        /// </summary>
        public override async Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql)
        {
            return await funcRunSqlActionAsync<IEnumerable<T>>(pStringSql, async () =>
            {
                return await (await funcGetConnAsync()).QueryAsync<T>(pStringSql, commandTimeout: clsFunction.funcGetZalnolixCommandTimeout());
            }, false);
        }

        /// <summary>
        /// The dictionary is handed to Dapper as the parameter object, so its entries become the
        /// command's parameters.
        /// </summary>
        public override async Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql, Dictionary<string, object> pParamList)
        {
            return await funcRunSqlActionAsync<IEnumerable<T>>(pStringSql, async () =>
            {
                return await (await funcGetConnAsync()).QueryAsync<T>(pStringSql, pParamList, commandTimeout: clsFunction.funcGetZalnolixCommandTimeout());
            }, false);
        }

        public async Task<int> funcUpdateBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            // Placeholder order is blob, then key, matching SET before WHERE, and the parameters
            // below are added in that same order.
            var varSqlUpdate = "UPDATE " + pTableName + " SET " + pFieldBin + " = @" + pFieldBin + " WHERE " + pKeyName + " = @" + pKeyName;
            return await funcRunSqlActionAsync<int>(varSqlUpdate, async () =>
            {
                using (var varCommand = new OleDbCommand(varSqlUpdate, await funcGetConnAsync()))
                {
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    varCommand.Parameters.AddWithValue("@" + pKeyName, OleDbType.VarChar).Value = pKeyValue;
                    return await varCommand.ExecuteNonQueryAsync();
                }
            }, false);
        }

        /// <summary>
        /// Parameters are added field, blob, key, the order of the SQL's placeholders,
        /// since binding is positional.
        /// </summary>
        public async Task<int> funcUpdateBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldName, string pFieldValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            // For example, UPDATE docs SET status = @status, file = @file WHERE id = @id gives
            // placeholder order field, blob, key.
            var varSqlUpdate = "UPDATE " + pTableName + " SET " + pFieldName + " = @" + pFieldName;
            varSqlUpdate = varSqlUpdate + ", " + pFieldBin + " = @" + pFieldBin + " WHERE " + pKeyName + " = @" + pKeyName;
            return await funcRunSqlActionAsync<int>(varSqlUpdate, async () =>
            {
                using (var varCommand = new OleDbCommand(varSqlUpdate, await funcGetConnAsync()))
                {
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.AddWithValue("@" + pFieldName, OleDbType.VarChar).Value = pFieldValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    varCommand.Parameters.AddWithValue("@" + pKeyName, OleDbType.VarChar).Value = pKeyValue;
                    return await varCommand.ExecuteNonQueryAsync();
                }
            }, false);
        }

        /// <summary>
        /// Ignores the table name and returns the same fixed true as the parameterless overload.
        /// </summary>
        public async Task<bool> funcHasIgnoreDuplicAsync(string pTableName) => await funcHasIgnoreDuplicAsync();
        
        public async Task<bool> funcHasIgnoreDuplicAsync() => true;

        public override bool funcHasPagination() => _HasPagination;
        
        public bool funcIsLocalZalnolix() => false;
        
        /// <summary>
        /// ExecuteScalarAsync returns the first column of the first row, or null when there are no
        /// rows, which is why funcExistBinaryAsync and funcIsZalnolixExistAsync check for null.
        /// </summary>
        public override async Task<object> funcEscalarAsync(string pStringSql)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                var varSql = pStringSql;
                var varConnection = await funcGetConnAsync();
                using (var varCommand = new OleDbCommand(varSql, varConnection))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    return await varCommand.ExecuteScalarAsync();
                }
            }, false);
        }

        /// <summary>
        /// Dapper binds pObjectList's members as parameters; when it is a list of objects, Dapper
        /// runs the statement once per element and returns the summed affected-row count. No
        /// command timeout is passed here.
        /// </summary>
        public override async Task<int> funcExecuteAsync(string pStringSql, object pObjectList)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                return await (await funcGetConnAsync()).ExecuteAsync(pStringSql, pObjectList);
            }, true);
        }

        public override async Task<int> funcExecuteNonQueryAsync(string pStringSql)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                var varSql = pStringSql;
                var varConnection = await funcGetConnAsync();
                using (var varCommand = new OleDbCommand(varSql, varConnection))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    return await varCommand.ExecuteNonQueryAsync();
                }
            }, false);
        }

        /// <summary>
        /// A null value is passed to AddWithValue as DBNull. Strings are added as VarChar, other types
        /// go by inference. Order in pParamList must match the placeholder order.
        /// </summary>
        public override async Task<int> funcExecuteNonQueryAsync(string pStringSql, List<clsObjectType> pParamList)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                var varSql = pStringSql;
                var varConnection = await funcGetConnAsync();
                using (var varCommand = new OleDbCommand(varSql, varConnection))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    // A null pParamList throws NullReferenceException when the loop starts.
                    foreach (var varObjectType in pParamList)
                    {
                        if (varObjectType.Object == null)
                        {
                            varCommand.Parameters.AddWithValue(varObjectType.Name, DBNull.Value);
                        }
                        else
                        {
                            // Uses an exact type test, e.g. ("@id", 5) goes by inference, while
                            // ("@name", "abc") takes this branch.
                            if (varObjectType.Object.GetType().Equals(typeof(string)))
                                varCommand.Parameters.AddWithValue(varObjectType.Name, OleDbType.VarChar).Value = varObjectType.Object;
                            else
                                varCommand.Parameters.AddWithValue(varObjectType.Name, varObjectType.Object);
                        }
                    }
                    return await varCommand.ExecuteNonQueryAsync();
                }
            }, false);
        }

        /// <summary>
        /// Recovery does nothing here and returns a new, empty clsReturn.
        /// </summary>
        protected override async Task<clsReturn> funcRecoveryDataAsync() => new clsReturn();
    }
}
