/*
 * Runs SQL against a SQL Anywhere database through one shared SAConnection, which is held in a
 * field and opened on demand. Every query, scalar, non-query and binary method asks
 * funcGetConnAsync for the connection, and all of them except the two data-reader methods run
 * their work inside the base class's funcRunSqlActionAsync. Because the connection opens lazily,
 * callers need not call funcOpenAsync first. Open, close, create and delete return a clsReturn
 * that carries an "E"/"9999" message instead of throwing. The binary helpers bind key and text
 * values as NChar and the blob as a byte array copied from a MemoryStream.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Threading.Tasks;
using Dapper;
using iAnywhere.Data.SQLAnywhere;
using util.fiscal.io;

namespace data.fiscal.io
{
    /// <summary>
    /// Engine adapter for the "SYBASE" type: inherits the shared SQL plumbing from clsAbsEngineer,
    /// exposes it through intDatabase, and owns a single SAConnection that Dispose releases.
    /// </summary>
    public class clsZalnolixSyBase : clsAbsEngineer, intDatabase, IDisposable
    {
        #region Variables

        /// <summary>
        /// Static and read-only, so every instance reports pagination support through
        /// funcHasPagination.
        /// </summary>
        private readonly static bool      _HasPagination = true;
        /// <summary>
        /// The one connection shared by all commands of this instance. It is null until the first
        /// open, and null again after Dispose or after funcGetConnAsync finds it neither open nor
        /// connecting.
        /// </summary>
        private                 SAConnection _Connection;

        #endregion Variables

        #region Construct

        /// <summary>
        /// Only stores settings and opens nothing; the connection is created on first use.
        /// pZalnolixName is lower-cased, so a null name throws NullReferenceException here.
        /// </summary>
        public clsZalnolixSyBase(string pConString, string pZalnolixName, string pZalnolixGuid)
        {
            _ZalnolixType   = "SYBASE";
            _ZalnolixName   = pZalnolixName.ToLower();
            _ZalnolixGuid   = pZalnolixGuid;
            _ConString = pConString;
        }

        #endregion Construct

        #region Funcoes Fundamentais 

        /// <summary>
        /// Libera recursos não gerenciados (recursos nativos do Windows) 
        /// liberando memoria do _Connection (sql Base)
        /// </summary>
        public void Dispose()
        {
            // Returning early when the field is null makes repeated Dispose calls harmless.
            if (_Connection == null) return;
            _Connection.Close();
            _Connection.Dispose();
            // Clearing the field means a later funcGetConnAsync call opens a fresh connection
            // rather than reusing the disposed one.
            _Connection = null;
        }

        #endregion Funcoes Fundamentais

        #region Virtual

        /// <summary>
        /// Hides the base method with the same signature and forwards every argument unchanged, so
        /// the SQL page text is built entirely by clsAbsEngineer.
        /// </summary>
        public string funcGetSqlPage<T>(string pFilter, string pOrder, int pPageSize = 0, long pStart = 0,
                                        Type pObjType = null, string pTableName = null, string pSelect = "*")
        {
            return base.funcGetSqlPage<T>(pFilter, pOrder, pPageSize, pStart, pObjType, pTableName, pSelect);
        }

        /// <summary>
        /// Closes without disposing, so the same SAConnection object stays in the field. The next
        /// funcGetConnAsync sees a non-open state and replaces it. A failure, including a null
        /// field before any open, becomes an error message in the result.
        /// </summary>
        public override async Task<clsReturn> funcCloseAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();

            try
            {
                _Connection.Close();
            }
            catch (Exception varException)
            {
                string varMsgError = "Erro ao fechar o banco de dados no SyBase." + Environment.NewLine;
                varMsgError += "Mensagem: " + clsFunction.funcGetExceptionMessage("", varException);

                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMsgError, varException));
            }

            return varclsReturnFunc;
        }

        /// <summary>
        /// Delegates to funcOpenConAsync, which already turns its own failures into messages. The
        /// catch here only covers exceptions that escape that call.
        /// </summary>
        public override async Task<clsReturn> funcOpenAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();

            try
            {
                varclsReturnFunc = await funcOpenConAsync();
                if (varclsReturnFunc.HasError) return varclsReturnFunc;
            }
            catch (Exception varException)
            {
                string varMsgError = "Erro ao abrir o banco de dados no SyBase." + Environment.NewLine;
                varMsgError += "Mensagem: " + clsFunction.funcGetExceptionMessage("", varException);

                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMsgError, varException));
            }

            return varclsReturnFunc;
        }

        /// <summary>
        /// Builds the statement from the lower-cased name given to the constructor. Any failure
        /// from funcExecuteNonQueryAsync becomes an error message in the returned result.
        /// </summary>
        public async Task<clsReturn> funcCreateDataBaseAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();
            string    varSqlCreateDB   = string.Empty;
            try
            {
                varSqlCreateDB = "CREATE DATABASE " + _ZalnolixName + " WITH ENCODING = 'UTF8' CONNECTION LIMIT = -1;";
                await funcExecuteNonQueryAsync(varSqlCreateDB);
            }
            catch (Exception varException)
            {
                string varMsgError = "Erro ao criar o banco de dados no SyBase." + Environment.NewLine;
                varMsgError += "Mensagem: " + clsFunction.funcGetExceptionMessage("", varException);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMsgError, varException));
            }

            return varclsReturnFunc;
        }

        /// <summary>
        /// Uses IF EXISTS, so dropping a database that is already absent is a normal statement and
        /// not an error path.
        /// </summary>
        public async Task<clsReturn> funcDeleteDataBaseAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();

            try
            {
                string varSqlCreateDB = "DROP DATABASE IF EXISTS " + _ZalnolixName + ";";
                await funcExecuteNonQueryAsync(varSqlCreateDB);
            }
            catch (Exception varException)
            {
                string varMsgError = "Erro ao excluir o banco de dados no SyBase." + Environment.NewLine;
                varMsgError += "Mensagem: " + clsFunction.funcGetExceptionMessage("", varException);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMsgError, varException));
            }

            return varclsReturnFunc;
        }

        /// <summary>
        /// Always creates a new SAConnection and assigns it before opening. If OpenAsync fails, the
        /// field still holds that unopened object, and the error goes only into the returned
        /// clsReturn.
        /// </summary>
        private async Task<clsReturn> funcOpenConAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();

            try
            {
                _Connection = new SAConnection(_ConString);
                await _Connection.OpenAsync();

                // Blocks the calling thread until the state leaves Connecting, so on return the
                // state is Open or a failed state.
                while (_Connection.State.Equals(ConnectionState.Connecting)) {   }
            }
            catch (Exception varException)
            {
                string varMsgError = "Erro ao abrir o banco de dados SyBase." + Environment.NewLine;
                varMsgError += "Mensagem: " + clsFunction.funcGetExceptionMessage("", varException);

                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMsgError, varException));
            }

            return varclsReturnFunc;
        }

        /// <summary>
        /// Treats any failure as "does not exist", so a connection error and a missing database
        /// both give false. The name has single quotes doubled before it is placed in the literal.
        /// </summary>
        public async Task<bool> funcIsZalnolixExistAsync()
        {
            try
            {
                string varSelect = "SELECT COUNT(*) FROM pg_database where datname = '" + _ZalnolixName.Replace("'", "''") + "';";
                object varObjReturn = await funcEscalarAsync(varSelect);

                if (varObjReturn == null) return false;
                // Example: a count of 1 gives true, while 0, or a null scalar, gives false.
                if (Convert.ToInt64(varObjReturn) <= 0) return false;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Single entry point for the shared connection. It opens when there is none, reuses an
        /// open one, waits for one that is still connecting, and rebuilds anything else.
        /// </summary>
        public async Task<SAConnection> funcGetConnAsync()
        {
            int varCounter;

            if (_Connection == null)
            {
                // The clsReturn of funcOpenAsync is discarded here. When the open fails, the
                // caller gets whatever funcOpenConAsync left in the field, and the failure shows
                // up when a command uses it.
                await funcOpenAsync();
                return _Connection;
            }

            if (_Connection.State.Equals(ConnectionState.Open))  return _Connection;

            // Polls once a second for at most five seconds. Example: still Connecting after the
            // fifth delay, the counter reaches 5, the loop breaks and the connection is returned
            // in that state.
            if (_Connection.State.Equals(ConnectionState.Connecting))
            {
                varCounter = 0;
                while (_Connection.State.Equals(ConnectionState.Connecting))
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    varCounter++;
                    if (varCounter >= 5) break;
                }

                return _Connection;
            }

            // Covers Closed, Broken and any other state. The reference is dropped and a new
            // connection is opened in its place.
            _Connection = null;
            await funcOpenAsync();
            return _Connection;

        }

        /// <summary>
        /// Inserts one row holding a key and a blob. Table and column names go into the SQL text,
        /// while values are bound as parameters named "@" plus the column name. The key is bound as
        /// NChar, and the blob is the stream's full content from ToArray.
        /// </summary>
        public async Task<Int32> funcInsertBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            string varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldBin + ") ";
            varSqlInsert += " VALUES( @" + pKeyName + ", @" + pFieldBin + " ) ";

            // The insert variants pass true as the third argument to funcRunSqlActionAsync, while
            // the update variants use its default.
            return await funcRunSqlActionAsync(varSqlInsert, async () =>
            {
                string varSql = varSqlInsert;
                using (SACommand varCommand = new SACommand(varSql, (await funcGetConnAsync())))
                {
                    pMemoryStream.Position                  = 0;
                    varCommand.CommandTimeout               = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add("@" + pKeyName, SADbType.NChar).Value = pKeyValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());

                    return await varCommand.ExecuteNonQueryAsync();
                }
            }, true);
        }

        /// <summary>
        /// Replaces the blob of the rows whose key matches. The affected-row count comes back from
        /// ExecuteNonQueryAsync, so 0 means no row had that key.
        /// </summary>
        public async Task<Int32> funcUpdateBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            string varSqlUpdate = "UPDATE "    + pTableName + " SET " + pFieldBin + " = @" + pFieldBin +
                                  " WHERE " + pKeyName    + " = @" + pKeyName;

            return await funcRunSqlActionAsync(varSqlUpdate, async () =>
            {
                string varSql = varSqlUpdate;
                using (SACommand varCommand = new SACommand(varSql, (await funcGetConnAsync())))
                {
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    varCommand.Parameters.Add("@" + pKeyName, SADbType.NChar).Value = pKeyValue;

                    return await varCommand.ExecuteNonQueryAsync();
                }
            });
        }

        /// <summary>
        /// Same as the two-column insert, with one extra text column that is also bound as NChar.
        /// </summary>
        public async Task<Int32> funcInsertBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldName,
                                                       string pFieldValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            string varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldName + ", " + pFieldBin + " ) ";
            varSqlInsert += " VALUES( @" + pKeyName + ", @" + pFieldName + ", @" + pFieldBin + " ) ";

            return await funcRunSqlActionAsync(varSqlInsert, async () =>
            {
                string varSql = varSqlInsert;
                using (SACommand varCommand = new SACommand(varSql, (await funcGetConnAsync())))
                {
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add("@" + pKeyName, SADbType.NChar).Value = pKeyValue;
                    varCommand.Parameters.Add("@" + pFieldName, SADbType.NChar).Value = pFieldValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());

                    return await varCommand.ExecuteNonQueryAsync();
                }
            }, true);
        }

        /// <summary>
        /// Updates the text column and the blob together in one statement, filtered by key.
        /// Parameter names are derived the same way as in the inserts.
        /// </summary>
        public async Task<Int32> funcUpdateBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldName,
                                                       string pFieldValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            string varSqlUpdate = "UPDATE "    + pTableName + " SET " + pFieldName + " = @" + pFieldName;
            varSqlUpdate += ", " + pFieldBin + " = @" + pFieldBin +
                            " WHERE " + pKeyName    + " = @" + pKeyName;

            return await funcRunSqlActionAsync(varSqlUpdate, async () =>
            {
                string varSql = varSqlUpdate;
                using (SACommand varCommand = new SACommand(varSql, (await funcGetConnAsync())))
                {
                    pMemoryStream.Position                  = 0;
                    varCommand.CommandTimeout               = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add("@" + pKeyName, SADbType.NChar).Value = pKeyValue;
                    varCommand.Parameters.Add("@" + pFieldName, SADbType.NChar).Value = pFieldValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());

                    return await varCommand.ExecuteNonQueryAsync();
                }
            });
        }

        /// <summary>
        /// Counts the matching keys and reports true for a count above zero. With duplicate keys,
        /// for example a count of 3, the result is still just true.
        /// </summary>
        public async Task<Boolean> funcExistBinaryAsync(string pTableName, string pKeyName, string pKeyValue)
        {
            string varSelect = "SELECT count(" + pKeyName + ") FROM " + pTableName + " WHERE " + pKeyName + " = @" + pKeyName;
            object varObjReturn = await funcRunSqlActionAsync(varSelect, async () =>
            {
                using (SACommand varCommand = new SACommand(varSelect, (await funcGetConnAsync())))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    // A null key is bound as an empty string, so it matches rows whose key is
                    // empty and not rows whose key is NULL.
                    varCommand.Parameters.Add("@" + pKeyName, SADbType.NChar).Value = pKeyValue ?? string.Empty;
                    return await varCommand.ExecuteScalarAsync();
                }
            });

            if (varObjReturn == null)       return false;
            // A DBNull scalar is checked before Convert.ToInt64, which would throw on it.
            if (DBNull.Value.Equals(varObjReturn)) return false;
            if (Convert.ToInt64(varObjReturn) > 0) return true;
            return false;
        }

        /// <summary>
        /// Reads the blob of the first row whose key matches into a new MemoryStream. When no row
        /// matches, the stream is empty. Writing leaves Position at the end, so callers reset it
        /// before reading.
        /// </summary>
        public async Task<MemoryStream> funcGetBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin)
        {
            MemoryStream varMemoryStream = new MemoryStream();
            string varSqlString = "SELECT " + pFieldBin + " FROM " + pTableName + " WHERE " + pKeyName + " = @" + pKeyName;

            return await funcRunSqlActionAsync(varSqlString, async () =>
            {
                string varSql = varSqlString;
                using (SACommand varCommand = new SACommand(varSql,  (await funcGetConnAsync())))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add("@" + pKeyName, SADbType.NChar).Value = pKeyValue ?? string.Empty;
                    using (SADataReader varDataReader = await varCommand.ExecuteReaderAsync())
                    {
                        if (varDataReader == null) return varMemoryStream;

                        if (await varDataReader.ReadAsync())
                        {
                            if (!varDataReader.HasRows) return varMemoryStream;

                            // GetBytes with a null buffer returns the field length. Example: for a
                            // 2048-byte blob, the first call returns 2048, a 2048-byte array is
                            // allocated, and the second call fills it from offset 0.
                            var varBuffer = new byte[varDataReader.GetBytes(0, 0, null, 0, Int32.MaxValue)];
                            varDataReader.GetBytes(0, 0, varBuffer, 0, varBuffer.Length);
                            varMemoryStream.Write(varBuffer, 0, varBuffer.Length);
                        }

                        return varMemoryStream;
                    }
                }
            });
        }

        /// <summary>
        /// Runs caller-supplied SQL and reads only its first row. Each column whose name matches
        /// pFieldBin per clsFunction.IsEqual is appended to the stream in column order, so several
        /// matches are concatenated and no match leaves it empty.
        /// </summary>
        public async Task<MemoryStream> funcGetBinaryBySelectAsync(string pSqlSelect, string pFieldBin)
        {
            MemoryStream varMemoryStream = new MemoryStream();

            return await funcRunSqlActionAsync(pSqlSelect, async () =>
            {
                string varSql = pSqlSelect;
                using (SACommand varCommand = new SACommand(varSql, (await funcGetConnAsync())))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    using (SADataReader varDataReader = await varCommand.ExecuteReaderAsync())
                    {
                        if (varDataReader == null) return varMemoryStream;

                        if (await varDataReader.ReadAsync())
                        {
                            if (!varDataReader.HasRows) return varMemoryStream;

                            for (int i = 0; i < varDataReader.FieldCount; i++)
                            {
                                if (!clsFunction.IsEqual(pFieldBin, varDataReader.GetName(i), true)) continue;

                                // Uses the same two-call GetBytes sizing as funcGetBinaryAsync,
                                // but on the matched column index i.
                                var varBuffer = new byte[varDataReader.GetBytes(i, 0, null, 0, Int32.MaxValue)];
                                varDataReader.GetBytes(i, 0, varBuffer, 0, varBuffer.Length);
                                varMemoryStream.Write(varBuffer, 0, varBuffer.Length);
                            }
                        }

                        return varMemoryStream;
                    }
                }
            });
        }

        /// <summary>
        /// Returns the first column of the first row, exactly as ExecuteScalarAsync gives it, so a
        /// null or DBNull result is passed through for the caller to check.
        /// </summary>
        public override async Task<object> funcEscalarAsync(string pStringSql)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                string varSql = pStringSql;
                using (SACommand varCommand = new SACommand(varSql, (await funcGetConnAsync())))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    return await varCommand.ExecuteScalarAsync();
                }
            });
        }

        /// <summary>
        /// Maps rows to T with Dapper's QueryAsync on the shared connection, using the configured
        /// command timeout.
        /// </summary>
        public override async Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql)
        {
            return await funcRunSqlActionAsync(pStringSql, async () => await SqlMapper.QueryAsync<T>((await funcGetConnAsync()),
                                                                                  pStringSql, commandTimeout: clsFunction.funcGetZalnolixCommandTimeout()));
        }

        /// <summary>
        /// Dapper binds each dictionary entry as a parameter by its key, so the keys must match the
        /// parameter names in the SQL.
        /// </summary>
        public override async Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql, Dictionary<string, object> pParamList)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
                await SqlMapper.QueryAsync<T>((await funcGetConnAsync()), pStringSql,
                                              commandTimeout: clsFunction.funcGetZalnolixCommandTimeout(),
                                              param: pParamList));
        }

        /// <summary>
        /// Runs outside funcRunSqlActionAsync. On failure the command is disposed and the exception
        /// is rethrown. On success the open reader is handed to the caller, who must dispose it,
        /// and it holds the shared connection while open.
        /// </summary>
        public override async Task<DbDataReader> funcGetDataReaderAsync(string pStringSql)
        {
            var varCommand = new SACommand(pStringSql, (await funcGetConnAsync()));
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
        /// Synchronous variant: it gets the connection by running funcGetConnAsync on the thread
        /// pool and blocking on Result.
        /// </summary>
        public override DbDataReader funcGetDataReader(string pStringSql)
        {
            var varCon = Task.Run(async () => await funcGetConnAsync()).Result;
            var varCommand = new SACommand(pStringSql, varCon);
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

        public override async Task<int> funcExecuteNonQueryAsync(string pStringSql)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                string varSql = pStringSql;
                using (SACommand varCommand = new SACommand(varSql, (await funcGetConnAsync())))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    return await varCommand.ExecuteNonQueryAsync();
                }
            });
        }

        /// <summary>
        /// Delegates to Dapper's ExecuteAsync. When pObjectList is a sequence of objects, Dapper
        /// runs the statement once per element and sums the affected rows.
        /// </summary>
        public override async Task<int> funcExecuteAsync(string pStringSql, Object pObjectList)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
                await SqlMapper.ExecuteAsync(( await funcGetConnAsync()), pStringSql, pObjectList), true);
        }

        /// <summary>
        /// Binds parameters by their given names, so each name must be exactly as it appears in the
        /// SQL. A null pParamList makes the foreach throw.
        /// </summary>
        public override async Task<int> funcExecuteNonQueryAsync(string pStringSql, List<clsObjectType> pParamList)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                string varSql = pStringSql;
                using (SACommand varCommand = new SACommand(varSql, (await funcGetConnAsync())))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    foreach (var varParam in pParamList)
                    {
                        // Null values go through AddWithValue as DBNull. Strings are bound as
                        // NChar to match the key columns, and every other type is inferred by the
                        // provider.
                        if (varParam.Object == null) varCommand.Parameters.AddWithValue(varParam.Name,  DBNull.Value);
                        else
                        {
                            if (varParam.Object.GetType().Equals(typeof(string)))
                            {
                                varCommand.Parameters.Add(varParam.Name, SADbType.NChar).Value = varParam.Object;
                            }
                            else
                            {
                                varCommand.Parameters.AddWithValue(varParam.Name, varParam.Object);
                            }
                        }
                    }

                    return await varCommand.ExecuteNonQueryAsync();
                }
            });
        }

        /// <summary>
        /// Always reports that the database is not local.
        /// </summary>
        public bool funcIsLocalZalnolix()
        {
            return false;
        }

        public override bool funcHasPagination()
        {
            return _HasPagination;
        }

        /// <summary>
        /// Always true. The Task.Delay(0) only gives the method an await.
        /// </summary>
        public async Task<bool> funcHasIgnoreDuplicAsync()
        {
            await Task.Delay(0);
            return true;
        }

        /// <summary>
        /// Ignores pTableName and returns the same constant as the parameterless overload.
        /// </summary>
        public async Task<bool> funcHasIgnoreDuplicAsync(string pTableName)
        {
            return await funcHasIgnoreDuplicAsync();
        }

        /// <summary>
        /// Nothing to recover for this engine; it returns an empty clsReturn, which carries no
        /// error.
        /// </summary>
        protected override async Task<clsReturn> funcRecoveryDataAsync()
        {
            await Task.Delay(0);
            return new clsReturn();
        }

        #endregion Virtual
    }
}
