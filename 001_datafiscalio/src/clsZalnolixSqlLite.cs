using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;
using Dapper;
using static util.fiscal.io.clsFunction;
using static data.fiscal.io.clsAbsEngineer;

namespace data.fiscal.io
{
    /// <summary>
    /// Gerenciador do SQLite: the local database, one file in the data folder
    /// (clsFileManager.funcGetSqlLiteZalnolixName) unless a connection string names another.
    /// </summary>
    public class clsZalnolixSqlLite : clsAbsEngineer, intDatabase
    {

        /// <summary>
        /// The one connection shared by every call on this instance; it is null before the first
        /// open and again after Dispose.
        /// </summary>
        private SQLiteConnection _Connection;
        /// <summary>
        /// Static and only read here, so funcHasPagination gives true for every instance.
        /// </summary>
        private static bool _HasPagination = true;

        /// <summary>
        /// Constructor; an empty connection string means the local file.
        /// </summary>
        public clsZalnolixSqlLite(string pConString, string pZalnolixName, string pZalnolixGuid)
        {
            _ZalnolixType = "SQLLITE";
            // funcGetValue turns a null argument into an empty string, so the emptiness test below
            // never sees null.
            _ZalnolixName = clsFunction.funcGetValue(pZalnolixName);
            _ZalnolixGuid = clsFunction.funcGetValue(pZalnolixGuid);
            _ConString = clsFunction.funcGetValue(pConString);
            // An empty or blank connection string falls back to the local file: it becomes "Data
            // Source=" followed by the path from funcGetSqlLiteFile and a semicolon.
            if (clsFunction.IsEmpty(_ConString))
            {
                _ConString = "Data Source=" + funcGetSqlLiteFile() + ";";
            }
        }

        #region intDatabase

        /// <summary>
        /// Dispose objetos alocados que não são em memória
        /// </summary>
        public void Dispose()
        {
            // A second call does nothing, because the first one leaves _Connection null.
            if (_Connection != null)
            {
                // Errors from Close or Dispose are swallowed so that the field is still cleared
                // below.
                try
                {
                    _Connection.Close();
                    _Connection.Dispose();
                }
                catch
                {
                }
                _Connection = null;
            }
        }

        /// <summary>
        /// The file that the connection string names.
        /// </summary>
        private string funcGetFilePath()
        {
            // The path is read back out of the connection string, so a custom Data Source is the
            // file that create, delete and the exist check act on.
            return new SQLiteConnectionStringBuilder(_ConString).DataSource;
        }

        public override async Task<clsReturn> funcCloseAsync()
        {
            clsReturn varReturnFunc = new clsReturn();
            try
            {
                // Only closes; the object stays in _Connection, and the next funcGetConnAsync sees
                // the closed state and funcOpenAsync replaces it with a new connection.
                _Connection?.Close();
            }
            catch (Exception ex)
            {
                string varMessage = "Erro ao fechar o banco de dados no SQLite." + Environment.NewLine;
                varMessage = varMessage + "Mensagem: " + funcGetExceptionMessage("", ex);
                varReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, ex));
            }
            return varReturnFunc;
        }

        /// <summary>
        /// Opens the file, creating it when missing.
        /// </summary>
        public override async Task<clsReturn> funcOpenAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                // An already open connection is reused, and the result carries no message.
                if (_Connection != null && _Connection.State == ConnectionState.Open)
                {
                    return varclsReturnFunc;
                }
                // A closed or broken connection is disposed before it is replaced, so at most one
                // connection is held.
                _Connection?.Dispose();
                _Connection = new SQLiteConnection(_ConString);
                await _Connection.OpenAsync();
                // Waits on a locked file instead of failing at once.
                using (var varCommand = new SQLiteCommand("PRAGMA busy_timeout = 30000;", _Connection))
                {
                    varCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                string varMessage = "Erro ao abrir o banco de dados no SQLite." + Environment.NewLine;
                varMessage = varMessage + "Mensagem: " + funcGetExceptionMessage("", ex);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, ex));
            }
            return varclsReturnFunc;
        }

        public async Task<clsReturn> funcCreateDataBaseAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                // An existing file is left as it is, so calling this on a live database does not
                // empty it.
                if (!File.Exists(funcGetFilePath()))
                {
                    SQLiteConnection.CreateFile(funcGetFilePath());
                }
            }
            catch (Exception ex)
            {
                string varMessage = "Erro ao criar o banco de dados no SQLite." + Environment.NewLine;
                varMessage = varMessage + "Mensagem: " + funcGetExceptionMessage("", ex);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, ex));
            }
            return varclsReturnFunc;
        }

        public async Task<clsReturn> funcDeleteDataBaseAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                // Order matters: the instance connection is closed and the pooled connections are
                // released first, because a handle left open can keep the file from being deleted.
                Dispose();
                funcClearAllPools();
                File.Delete(funcGetFilePath());
            }
            catch (Exception ex)
            {
                string varMessage = "Erro ao excluir o banco de dados no SQLite." + Environment.NewLine;
                varMessage = varMessage + "Mensagem: " + funcGetExceptionMessage("", ex);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, ex));
            }
            return varclsReturnFunc;
        }

        public async Task<bool> funcIsZalnolixExistAsync()
        {
            // Tests only that the file is present, not that it holds a readable SQLite database.
            return File.Exists(funcGetFilePath());
        }

        /// <summary>
        /// retorna a conexão aberta
        /// </summary>
        public async Task<SQLiteConnection> funcGetConnAsync()
        {
            if (_Connection == null || _Connection.State != ConnectionState.Open)
            {
                var varReturn = await funcOpenAsync();
                // A failed open is rethrown as an Exception carrying the message text of the
                // clsReturn, so callers see it as an exception rather than as a result.
                if (varReturn.HasError)
                {
                    throw new Exception(varReturn.funcGetMessageResult());
                }
            }
            return _Connection;
        }

        /// <summary>
        /// Runs one command with the key (text), an optional text field and the bytes of the stream.
        /// </summary>
        private async Task<int> funcExecuteBinaryAsync(string pSql, string pKeyName, string pKeyValue, string pFieldName, string pFieldValue, string pFieldBin, MemoryStream pMemoryStream, bool pDealWithDuplicate)
        {
            return await funcRunSqlActionAsync(pSql, async delegate
            {
                SQLiteConnection varZalnolixConn = await funcGetConnAsync();
                using (SQLiteCommand varCommand = new SQLiteCommand(pSql, varZalnolixConn))
                {
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = funcGetZalnolixCommandTimeout();
                    // Each parameter name is the column name with "@" in front, matching the SQL
                    // that the callers build; key column Id is bound as @Id.
                    varCommand.Parameters.AddWithValue("@" + pKeyName, pKeyValue);
                    // A null pFieldName selects the two-column form, in which only the key and the
                    // binary are bound.
                    if (pFieldName != null)
                    {
                        varCommand.Parameters.AddWithValue("@" + pFieldName, pFieldValue);
                    }
                    // The whole buffer is bound as one binary value, so SQLite stores it as a BLOB
                    // and not as text.
                    varCommand.Parameters.Add("@" + pFieldBin, DbType.Binary).Value = pMemoryStream.ToArray();
                    return await varCommand.ExecuteNonQueryAsync();
                }
            }
            , pDealWithDuplicate);
        }

        public async Task<int> funcInsertBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            // For table T, key Id and field Data this gives "INSERT INTO T (Id , Data ) VALUES(
            // @Id, @Data )"; inserts pass true for pDealWithDuplicate and updates pass false.
            string varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldBin + " )";
            varSqlInsert = varSqlInsert + " VALUES( @" + pKeyName + ", @" + pFieldBin + " ) ";
            return await funcExecuteBinaryAsync(varSqlInsert, pKeyName, pKeyValue, null, null, pFieldBin, pMemoryStream, true);
        }

        public async Task<int> funcUpdateBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            // For table T, key Id and field Data this gives "UPDATE T SET Data = @Data WHERE Id =
            // @Id"; a key with no row updates nothing and returns 0.
            string varSqlUpdate = "UPDATE " + pTableName + " SET " + pFieldBin + " = @" + pFieldBin + " WHERE " + pKeyName + " = @" + pKeyName;
            return await funcExecuteBinaryAsync(varSqlUpdate, pKeyName, pKeyValue, null, null, pFieldBin, pMemoryStream, false);
        }

        public async Task<int> funcInsertBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldName, string pFieldValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            // Same as the two-column insert with one more text column bound from pFieldValue.
            string varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldName + ", " + pFieldBin + " ) ";
            varSqlInsert = varSqlInsert + " VALUES( @" + pKeyName + ", @" + pFieldName + ", @" + pFieldBin + " ) ";
            return await funcExecuteBinaryAsync(varSqlInsert, pKeyName, pKeyValue, pFieldName, pFieldValue, pFieldBin, pMemoryStream, true);
        }

        public async Task<int> funcUpdateBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldName, string pFieldValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            // Sets the text column and the binary together in one statement, so the two never get
            // out of step for a key.
            string varSqlUpdate = "UPDATE " + pTableName + " SET " + pFieldName + " = @" + pFieldName;
            varSqlUpdate = varSqlUpdate + ", " + pFieldBin + " = @" + pFieldBin + " WHERE " + pKeyName + " = @" + pKeyName;
            return await funcExecuteBinaryAsync(varSqlUpdate, pKeyName, pKeyValue, pFieldName, pFieldValue, pFieldBin, pMemoryStream, false);
        }

        public async Task<bool> funcExistBinaryAsync(string pTableName, string pKeyName, string pKeyValue)
        {
            string varSqlString = "SELECT count(" + pKeyName + ") FROM " + pTableName + " WHERE " + pKeyName + " = @" + pKeyName;
            object varResult = await funcRunSqlActionAsync(varSqlString, async delegate
            {
                SQLiteConnection varZalnolixConn = await funcGetConnAsync();
                using (SQLiteCommand varCommand = new SQLiteCommand(varSqlString, varZalnolixConn))
                {
                    varCommand.CommandTimeout = funcGetZalnolixCommandTimeout();
                    // A null key is searched as empty text, never as NULL.
                    varCommand.Parameters.AddWithValue("@" + pKeyName, pKeyValue ?? string.Empty);
                    return await varCommand.ExecuteScalarAsync();
                }
            });
            // SQLite returns the count as a 64-bit integer; null or DBNull counts as no row, and
            // any count of 1 or more gives true.
            return varResult != null && !DBNull.Value.Equals(varResult) && Convert.ToInt64(varResult) > 0;
        }

        /// <summary>
        /// Appends to the stream every column of the first row whose name is pFieldBin; a text
        /// value is taken as its UTF-8 bytes.
        /// </summary>
        private static async Task<MemoryStream> funcReadBinaryAsync(DbDataReader pDataReader, string pFieldBin)
        {
            MemoryStream varMemoryStream = new MemoryStream();
            // No matching row gives an empty stream, never null.
            if (!await pDataReader.ReadAsync())
            {
                return varMemoryStream;
            }
            for (var varCount = 0; varCount < pDataReader.FieldCount; varCount++)
            {
                // Names are compared ignoring case, and NULL columns are skipped, so a row whose
                // field is NULL also gives an empty stream; if the select names the column twice,
                // both values are appended.
                if (!IsEqual(pFieldBin, pDataReader.GetName(varCount), true) || pDataReader.IsDBNull(varCount))
                {
                    continue;
                }
                var varValue = pDataReader.GetValue(varCount);
                // Text stored in the column is taken as UTF-8, so "abc" becomes 3 bytes; a BLOB is
                // copied as it is.
                Byte[] varData = varValue as Byte[] ?? System.Text.Encoding.UTF8.GetBytes(varValue.ToString());
                varMemoryStream.Write(varData, 0, varData.Length);
            }
            // The stream is returned positioned after the last byte written, so a reader has to
            // rewind it first.
            return varMemoryStream;
        }

        public async Task<MemoryStream> funcGetBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin)
        {
            string varSqlString = "SELECT " + pFieldBin + " FROM " + pTableName + " WHERE " + pKeyName + " = @" + pKeyName;
            return await funcRunSqlActionAsync(varSqlString, async delegate
            {
                SQLiteConnection varZalnolixConn = await funcGetConnAsync();
                using (SQLiteCommand varCommand = new SQLiteCommand(varSqlString, varZalnolixConn))
                {
                    varCommand.CommandTimeout = funcGetZalnolixCommandTimeout();
                    // A null key is searched as empty text, as in funcExistBinaryAsync.
                    varCommand.Parameters.AddWithValue("@" + pKeyName, pKeyValue ?? string.Empty);
                    using (DbDataReader varDataReader = await varCommand.ExecuteReaderAsync())
                    {
                        return await funcReadBinaryAsync(varDataReader, pFieldBin);
                    }
                }
            });
        }

        public async Task<MemoryStream> funcGetBinaryBySelectAsync(string pSqlSelect, string pFieldBin)
        {
            // pSqlSelect runs exactly as given, with no parameters; only its first row and the
            // columns named pFieldBin are used.
            return await funcRunSqlActionAsync(pSqlSelect, async delegate
            {
                SQLiteConnection varZalnolixConn = await funcGetConnAsync();
                using (SQLiteCommand varCommand = new SQLiteCommand(pSqlSelect, varZalnolixConn))
                {
                    varCommand.CommandTimeout = funcGetZalnolixCommandTimeout();
                    using (DbDataReader varDataReader = await varCommand.ExecuteReaderAsync())
                    {
                        return await funcReadBinaryAsync(varDataReader, pFieldBin);
                    }
                }
            });
        }

        public override async Task<object> funcEscalarAsync(string pStringSql)
        {
            return await funcRunSqlActionAsync(pStringSql, async delegate
            {
                SQLiteConnection varZalnolixConn = await funcGetConnAsync();
                using (SQLiteCommand varCommand = new SQLiteCommand(pStringSql, varZalnolixConn))
                {
                    varCommand.CommandTimeout = funcGetZalnolixCommandTimeout();
                    // Gives the first column of the first row, or null when the statement returns
                    // no rows.
                    return await varCommand.ExecuteScalarAsync();
                }
            });
        }

        public override async Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql)
        {
            return await funcRunSqlActionAsync(pStringSql, async delegate
            {
                SQLiteConnection varZalnolixConn = await funcGetConnAsync();
                // Dapper maps each result column to the property of T with the same name.
                return await varZalnolixConn.QueryAsync<T>(sql: pStringSql, commandTimeout: funcGetZalnolixCommandTimeout());
            });
        }

        public override async Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql, Dictionary<string, object> pParamList)
        {
            return await funcRunSqlActionAsync(pStringSql, async delegate
            {
                SQLiteConnection varZalnolixConn = await funcGetConnAsync();
                // Each dictionary key is bound as a parameter under that name.
                return await varZalnolixConn.QueryAsync<T>(sql: pStringSql, param: pParamList, commandTimeout: funcGetZalnolixCommandTimeout());
            });
        }

        /// <summary>
        /// Runs outside funcRunSqlActionAsync; the reader is open on the shared connection, and the
        /// caller must dispose it.
        /// </summary>
        public override async Task<DbDataReader> funcGetDataReaderAsync(string pStringSql)
        {
            SQLiteConnection varZalnolixConn = await funcGetConnAsync();
            using (SQLiteCommand varCommand = new SQLiteCommand(pStringSql, varZalnolixConn))
            {
                return await varCommand.ExecuteReaderAsync();
            }
        }

        public override DbDataReader funcGetDataReader(string pStringSql)
        {
            // Task.Run runs the asynchronous open on the thread pool and .Result blocks for it, so
            // an open failure reaches the caller wrapped in an AggregateException.
            SQLiteConnection varZalnolixConn = Task.Run(async delegate { return await funcGetConnAsync(); }).Result;
            using (SQLiteCommand varCommand = new SQLiteCommand(pStringSql, varZalnolixConn))
            {
                return varCommand.ExecuteReader();
            }
        }

        public override async Task<int> funcExecuteNonQueryAsync(string pStringSql)
        {
            return await funcRunSqlActionAsync(pStringSql, async delegate
            {
                SQLiteConnection varZalnolixConn = await funcGetConnAsync();
                using (SQLiteCommand varCommand = new SQLiteCommand(pStringSql, varZalnolixConn))
                {
                    varCommand.CommandTimeout = funcGetZalnolixCommandTimeout();
                    return await varCommand.ExecuteNonQueryAsync();
                }
            });
        }

        public override async Task<int> funcExecuteAsync(string pStringSql, object pObjectList)
        {
            return await funcRunSqlActionAsync(pStringSql, async delegate
            {
                SQLiteConnection varZalnolixConn = await funcGetConnAsync();
                // When pObjectList is a sequence, Dapper runs the statement once for each item and
                // returns the sum of the rows affected; true is passed for pDealWithDuplicate, as
                // the inserts do.
                return await varZalnolixConn.ExecuteAsync(pStringSql, pObjectList, null, funcGetZalnolixCommandTimeout());
            }
            , true);
        }

        public override async Task<int> funcExecuteNonQueryAsync(string pStringSql, List<clsObjectType> pParamList)
        {
            return await funcRunSqlActionAsync(pStringSql, async delegate
            {
                SQLiteConnection varZalnolixConn = await funcGetConnAsync();
                using (SQLiteCommand varCommand = new SQLiteCommand(pStringSql, varZalnolixConn))
                {
                    varCommand.CommandTimeout = funcGetZalnolixCommandTimeout();
                    // Each clsObjectType becomes one parameter, with its Name and Object exactly
                    // as given.
                    foreach (clsObjectType varParam in pParamList)
                    {
                        varCommand.Parameters.AddWithValue(varParam.Name, varParam.Object);
                    }
                    return await varCommand.ExecuteNonQueryAsync();
                }
            });
        }

        /// <summary>
        /// Obtêm todas as tabelas do zalnolix local
        /// </summary>
        public async Task<List<clsZalnolixTableItemModel>> funcGetTablesAsync()
        {
            // Skips the internal sqlite_ tables; the alias TableName is the name of the model
            // property that Dapper fills.
            string varSql = "SELECT name AS TableName FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%' ORDER BY name";
            return (await funcQueryAsync<clsZalnolixTableItemModel>(varSql)).ToList();
        }

        /// <summary>
        /// Reindexa Database; a null list means every table.
        /// </summary>
        public async Task<clsReturn> funcDatabaseReIndexAsync(List<clsZalnolixTableItemModel> pTableList = null)
        {
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                // A null list means every table that funcGetTablesAsync finds.
                if (pTableList == null)
                {
                    pTableList = await funcGetTablesAsync();
                }
                // Tables are reindexed one by one; an exception stops the loop at that table and
                // goes into the result, and tables already done stay reindexed.
                foreach (clsZalnolixTableItemModel varTable in pTableList)
                {
                    await funcExecuteNonQueryAsync($"REINDEX {varTable.TableName}");
                }
            }
            catch (Exception ex)
            {
                varclsReturnFunc.AddException(ex);
            }
            return varclsReturnFunc;
        }

        /// <summary>
        /// Desfragmenta o Database (VACUUM)
        /// </summary>
        public async Task<clsReturn> funcDatabaseShrinkAsync(bool pReindex = false)
        {
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                // A reindex error is added to the result, but VACUUM still runs afterwards.
                if (pReindex)
                {
                    var varResultReindex = await funcDatabaseReIndexAsync();
                    if (varResultReindex.HasError)
                    {
                        varclsReturnFunc.AddRange(varResultReindex);
                    }
                }
                // VACUUM rebuilds the whole file to drop free pages; SQLite refuses it while a
                // transaction is open.
                await funcExecuteNonQueryAsync("VACUUM");
            }
            catch (Exception ex)
            {
                varclsReturnFunc.AddException(ex);
            }
            return varclsReturnFunc;
        }

        /// <summary>
        /// Tamanho do zalnolix em mega Bytes (pages times page size), truncated as the other engines do.
        /// </summary>
        public async Task<long> funcGetZalnolixSizeAsync()
        {
            var varPages = Convert.ToInt64(await funcEscalarAsync("PRAGMA page_count"));
            var varPageSize = Convert.ToInt64(await funcEscalarAsync("PRAGMA page_size"));
            // For example, 2560 pages of 4096 bytes make 10,485,760 bytes, which gives 10; integer
            // division truncates, so 1.9 MB is reported as 1.
            return varPages * varPageSize / 1024 / 1024;
        }

        /// <summary>
        /// Rows of each table and its size in megabytes (from dbstat where SQLite offers it, else 0).
        /// </summary>
        public async Task<List<clsZalnolixTableRowSizeModel>> funcGetTableRowSizeAsync()
        {
            var varList = new List<clsZalnolixTableRowSizeModel>();
            foreach (var varTable in await funcGetTablesAsync())
            {
                var varItem = new clsZalnolixTableRowSizeModel { TableName = varTable.TableName };
                // The row count runs for every table, even when the size query below fails.
                varItem.TableRows = Convert.ToInt64(await funcEscalarAsync("SELECT COUNT(*) FROM " + varTable.TableName));
                try
                {
                    // dbstat exists only when SQLite is built with it; without it this query
                    // throws and the catch below reports 0.
                    var varBytes = await funcEscalarAsync("SELECT SUM(pgsize) FROM dbstat WHERE name = '" + varTable.TableName + "'");
                    // SUM over no rows is NULL, which becomes 0; for example, 3,145,728 bytes give
                    // 3.00.
                    varItem.TableSize = Math.Round(Convert.ToDecimal(DBNull.Value.Equals(varBytes) ? 0 : varBytes) / 1024 / 1024, 2);
                }
                catch
                {
                    varItem.TableSize = 0;
                }
                varList.Add(varItem);
            }
            return varList;
        }

        public override void funcClearAllPools()
        {
            // Releases the pooled connections of every SQLiteConnection in the process, not only
            // the one for this file.
            SQLiteConnection.ClearAllPools();
        }

        public Boolean funcIsLocalZalnolix()
        {
            // Always true: this engine works on a file on the local machine.
            return true;
        }

        public override Boolean funcHasPagination()
        {
            return _HasPagination;
        }

        /// <summary>
        /// Inserts stay plain; a duplicate key is caught as an error by the callers.
        /// </summary>
        public async Task<bool> funcHasIgnoreDuplicAsync()
        {
            return false;
        }

        public async Task<bool> funcHasIgnoreDuplicAsync(string pTableName)
        {
            // The table name is ignored; the answer is false for every table.
            return await funcHasIgnoreDuplicAsync();
        }
        #endregion

        /// <summary>
        /// No recovery is done here; this always returns an empty result.
        /// </summary>
        protected override async Task<clsReturn> funcRecoveryDataAsync()
        {
            return new clsReturn();
        }
    }
}
