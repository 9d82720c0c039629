/*
 * Provides the Oracle implementation of the engine contract. Each instance holds one
 * OracleConnection that opens lazily, and the query, command, binary and schema methods all obtain
 * it through funcGetConnAsync, which opens or reopens it as needed. Most SQL runs inside the base
 * funcRunSqlActionAsync with a command timeout taken from clsFunction, and the parameterised query
 * and execute methods rewrite '@' markers to Oracle's ':' form first. Each open alternates between
 * two variants of the connection string through a flag shared by every instance. Open, close and
 * schema operations report errors as clsReturn messages instead of throwing them, and Dispose
 * closes and releases the connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using Oracle.ManagedDataAccess.Client;
using util.fiscal.io;
using Dapper;

namespace data.fiscal.io
{
    public class clsZalnolixOracle : clsAbsEngineer, intDatabase, IDisposable
    {

        /// <summary>
        /// Static, so every instance reports the same value through funcHasPagination.
        /// </summary>
        private static bool _HasPagination = true;
        /// <summary>
        /// The single connection this instance works on. It is created by funcOpenConAsync, handed
        /// out by funcGetConnAsync and released by Dispose.
        /// </summary>
        private OracleConnection _Connection;

        /// <summary>
        /// Shared by every instance and every thread. Each open flips it, so successive opens
        /// anywhere in the process alternate between the plain connection string and its swapped
        /// form.
        /// </summary>
        private static bool _SwitchBalance = false;
        /// <summary>
        /// Guards only the flip of _SwitchBalance; the read that picks the string variant happens
        /// before the lock is taken.
        /// </summary>
        private static object _ObjLock = new object();

        public clsZalnolixOracle(string pConString, string pZalnolixName, string pZalnolixGuid)
        {
            _ZalnolixType = "ORACLE";
            // The name is lowercased here and reused as an identifier in the user-creation, drop
            // and size SQL. funcIsZalnolixExistAsync uppercases it again for its lookup.
            _ZalnolixName = pZalnolixName.ToLower();
            _ZalnolixGuid = pZalnolixGuid;
            _ConString = pConString;
        }

        /// <summary>
        /// Once the connection has been closed and disposed, the field is set to null, so a second
        /// call returns at once.
        /// </summary>
        public void Dispose()
        {
            if (_Connection == null) { return; }

            _Connection.Close();
            _Connection.Dispose();
            _Connection = null;
        }

       
        /// <summary>
        /// Passes every argument through unchanged to the base implementation.
        /// </summary>
        public string funcGetSqlPage<T>(string pFilter, string pOrder, int pPageSize = 0, Int64 pStart = 0, System.Type pObjType = null, string ptableName = null,string pSelect = "*")
        {
            return base.funcGetSqlPage<T>(pFilter, pOrder, pPageSize,  pStart,  pObjType,  ptableName, pSelect);
        }

         public override async Task<clsReturn> funcCloseAsync()
        {
            var varclsReturnFunc = new clsReturn();

            try
            {
                // Only closes the connection. The object stays in _Connection, so a later
                // funcGetConnAsync sees a non-open state and replaces it.
                _Connection.Close();
            }
            catch (Exception varErro)
            {
                var varMessage = "Erro ao fechar o banco de dados no Oracle." + System.Environment.NewLine;
                varMessage += "Mensagem: " + clsFunction.funcGetExceptionMessage("", varErro);

                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, varErro));
            }

            return varclsReturnFunc;
        }

        public override async Task<clsReturn> funcOpenAsync()
        {
            var varclsReturnFunc = new clsReturn();

            try
            {

                // The inner method already turns its own exceptions into messages, so this catch
                // handles only failures that happen outside it.
                varclsReturnFunc = await funcOpenConAsync();
                if (varclsReturnFunc.HasError)
                {
                    return varclsReturnFunc;
                }

            }
            catch (Exception varErro)
            {
                var varMessage = "Erro ao abrir o banco de dados no Oracle." + System.Environment.NewLine;
                varMessage += "Mensagem: " + clsFunction.funcGetExceptionMessage("", varErro);

                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, varErro));
            }

            return varclsReturnFunc;
        }

        private async Task<clsReturn> funcOpenConAsync()
        {
            var varclsReturnFunc = new clsReturn();

            try
            { 
                // Works on a copy of the configured string, so the swap below never changes
                // _ConString itself.
                string varConString = _ConString.Clone().ToString();

                if (_SwitchBalance)
                {
                    // Swaps every "ORACLE1" with "ORACLE2", using "ORACLEXX" as a temporary name
                    // so the first replacement is not undone by the second. For example
                    // "…ORACLE1…ORACLE2…" becomes "…ORACLE2…ORACLE1…".
                    varConString = varConString.Replace("ORACLE1", "ORACLEXX").Replace("ORACLE2", "ORACLE1").Replace("ORACLEXX", "ORACLE2");
                }

                lock (_ObjLock)
                {
                    // Example: with the flag false, this call uses the string as configured and
                    // sets the flag to true, so the next open by any instance uses the swapped
                    // string.
                    _SwitchBalance = !_SwitchBalance;
                }

                _Connection = new OracleConnection(varConString);
                await _Connection.OpenAsync();

                ConnectionState varConnectionState;

                // Spins without delay until the state leaves Connecting, so the method returns
                // only after the connection has settled.
                do
                {
                    varConnectionState = _Connection.State;
                } while (varConnectionState.Equals(ConnectionState.Connecting));

            }
            catch (Exception varErro)
            {
                var varMessage = "Erro ao abrir o banco de dados Oracle." + System.Environment.NewLine;
                varMessage += "Mensagem: " + clsFunction.funcGetExceptionMessage("", varErro);

                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, varErro));
            }

            return varclsReturnFunc;
        }

        /// <summary>
        /// Chooses by state. A null field triggers an open. Open is returned as is. Connecting is
        /// polled once a second for at most five tries, and the connection is then returned in
        /// whatever state it has reached. Any other state (Closed or Broken) drops the field and
        /// opens a new connection.
        /// </summary>
        public async Task<OracleConnection> funcGetConnAsync()
        {
            if(_Connection == null)
            {
                // The clsReturn from the open is not checked here, so the caller receives the
                // field as it stands after the attempt.
                await funcOpenAsync();
            }
            else if (_Connection.State.Equals(ConnectionState.Open))
            {
                return _Connection;
            }
            else if (_Connection.State.Equals(ConnectionState.Connecting))
            {
                int varCounter = 0;
                while (_Connection.State.Equals(ConnectionState.Connecting))
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));

                    varCounter += 1;
                    if(varCounter >= 5)
                    {
                        break;
                    }
                }

                return _Connection;
            }
            else
            {
                _Connection = null;
                await funcOpenAsync();
            }

            return _Connection;
        }

        public async Task<int> funcInsertBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            // The key and binary columns are bound as ':'-prefixed parameters named after the
            // columns themselves, while the table and column names are placed directly into the
            // SQL text.
            var varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + ", " + pFieldBin + " ) VALUES ( :" + pKeyName + ", :" + pFieldBin + " )";

            // This insert, the other binary insert and funcExecuteAsync are the only calls that
            // pass true as the third argument to funcRunSqlActionAsync.
            return await funcRunSqlActionAsync(varSqlInsert, async () =>
            {
                var varCommandSql = varSqlInsert;

                using (var varCommand = new OracleCommand(varCommandSql, await funcGetConnAsync()))
                {
                    // Rewinds the stream before it is copied. ToArray copies the whole buffer
                    // regardless of position, so the rewind does not change what is sent.
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    // The parameters are added in the same order as their placeholders appear in
                    // the SQL, so they bind correctly under ODP.NET's default positional binding.
                    varCommand.Parameters.Add(":" + pKeyName, pKeyValue);
                    varCommand.Parameters.Add(":" + pFieldBin, pMemoryStream.ToArray());

                    return await varCommand.ExecuteNonQueryAsync();
                }
            }, true);
        }

        public async Task<int> funcUpdateBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            var varSqlUpdate = "UPDATE " + pTableName + " SET " + pFieldBin + " = :" + pFieldBin + " WHERE " + pKeyName + " = :" + pKeyName;

            return await funcRunSqlActionAsync(varSqlUpdate, async () =>
            {
                var varCommandSql = varSqlUpdate;

                using (var varCommand = new OracleCommand(varCommandSql, await funcGetConnAsync()))
                {
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    // The parameters follow the SQL order (binary value first, key second) because
                    // this command keeps positional binding.
                    varCommand.Parameters.Add(":" + pFieldBin, pMemoryStream.ToArray());
                    varCommand.Parameters.Add(":" + pKeyName, pKeyValue);

                    return await varCommand.ExecuteNonQueryAsync();
                }
            });
        }

        public async Task<int> funcInsertBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldName, string pFieldValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            var varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldName + ", " + pFieldBin + " ) ";

            varSqlInsert += " VALUES( :" + pKeyName + ", :" + pFieldName + ", :" + pFieldBin + " )";

            return await funcRunSqlActionAsync(varSqlInsert, async () =>
            {
                var varCommandSql = varSqlInsert;

                using (var varCommand = new OracleCommand(varCommandSql, await funcGetConnAsync()))
                {
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add(":" + pKeyName, pKeyValue);
                    varCommand.Parameters.Add(":" + pFieldName, pFieldValue);
                    varCommand.Parameters.Add(":" + pFieldBin, pMemoryStream.ToArray());

                    return await varCommand.ExecuteNonQueryAsync();
                }
            }, true);
        }

        public async Task<int> funcUpdateBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldName, string pFieldValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            var varSqlUpdate = "UPDATE " + pTableName + " SET " + pFieldName + " = :" + pFieldName;

            varSqlUpdate += ", " + pFieldBin + " = :" + pFieldBin + " WHERE " + pKeyName + " = :" + pKeyName;

            return await funcRunSqlActionAsync(varSqlUpdate, async () =>
            {
                var varCommandSql = varSqlUpdate;

                using (var varCommand = new OracleCommand(varCommandSql, await funcGetConnAsync()))
                {
                    pMemoryStream.Position = 0;
                    // The parameters are added as key, field, binary, while the SQL uses them in
                    // the order field, binary, key. Binding by name is what makes each value land
                    // on the right placeholder.
                    varCommand.BindByName = true;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add(":" + pKeyName, pKeyValue);
                    varCommand.Parameters.Add(":" + pFieldName, pFieldValue);
                    varCommand.Parameters.Add(":" + pFieldBin, pMemoryStream.ToArray());

                    return await varCommand.ExecuteNonQueryAsync();
                }
            });
        }

        public async Task<bool> funcExistBinaryAsync(string pTableName, string pKeyName, string pKeyValue)
        {
            // Counts rows whose key equals the given value. Any count above zero means the record
            // exists.
            var varSqlString = "SELECT count(" + pKeyName + ") FROM " + pTableName  +  " WHERE " + pKeyName + " = :" + pKeyName;

            var varReturnQtd = await funcRunSqlActionAsync(varSqlString, async () =>
            {
                using (var varCommand = new OracleCommand(varSqlString, await funcGetConnAsync()))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add(":" + pKeyName, pKeyValue);

                    return await varCommand.ExecuteScalarAsync();
                }
            });
            // A null or DBNull scalar is treated as "not found", the same as a count of 0.
            if(varReturnQtd == null) { return false; }

            if (DBNull.Value.Equals(varReturnQtd)) { return false; }
            if (Convert.ToInt64(varReturnQtd) > 0) { return true; };

            return false;
        }

        public async Task<MemoryStream> funcGetBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin)
        {
            // Created outside the lambda and returned empty when no row matches. After a write its
            // position is left at the end, not at zero.
            var varMemoryStream = new MemoryStream();
            var varSqlString = "SELECT " + pFieldBin + " FROM " + pTableName + " WHERE " + pKeyName + " = :" + pKeyName;

            return await funcRunSqlActionAsync(varSqlString, async () =>
            {
                var varCommandSql = varSqlString;

                using (var varCommand = new OracleCommand(varCommandSql, await funcGetConnAsync()))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add(":" + pKeyName, pKeyValue);

                    using (var varDataReader = await varCommand.ExecuteReaderAsync())
                    {
                        // Only the first row returned by the query is read; any further rows are
                        // ignored.
                        if (varDataReader == null) { return varMemoryStream; }

                        if (await varDataReader.ReadAsync())
                        {
                            if (varDataReader.HasRows == false) { return varMemoryStream; }

                            // ADO.NET's GetBytes with a null buffer returns the field's total
                            // length. For example, a 2,048-byte BLOB gives a 2,048-byte array,
                            // which the second call then fills from offset 0.
                            var varBuffer = new byte[varDataReader.GetBytes(0, 0, null, 0, int.MaxValue)];
                            varDataReader.GetBytes(0, 0, varBuffer, 0, varBuffer.Length);

                            await varMemoryStream.WriteAsync(varBuffer, 0, varBuffer.Length);
                        }

                        return varMemoryStream;
                    }
                }
            });
        }
         
        /// <summary>
        /// Runs caller-supplied SQL and collects the first row's bytes from every column whose name
        /// matches pFieldBin. With more than one matching column, their bytes are appended in
        /// column order.
        /// </summary>
        public async Task<MemoryStream> funcGetBinaryBySelectAsync(string pSqlSelect, string pFieldBin)
        {
            var varMemoryStream = new MemoryStream();

            return await funcRunSqlActionAsync(pSqlSelect, async () =>
            {
                var varCommandSql = pSqlSelect;

                using (var varCommand = new OracleCommand(varCommandSql, await funcGetConnAsync()))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    // SequentialAccess requires columns to be read in increasing order, which the
                    // ascending loop below keeps. Each column is also read once, by a length query
                    // followed by a copy from offset 0.
                    using (var varDataReader = await varCommand.ExecuteReaderAsync(CommandBehavior.SequentialAccess))
                    {
                        if (varDataReader == null) { return varMemoryStream; }

                        if (await varDataReader.ReadAsync())
                        {
                            if (varDataReader.HasRows == false) { return varMemoryStream; }

                            for (int varCount = 0; varCount < varDataReader.FieldCount; varCount++)
                            {
                                if (clsFunction.IsEqual(pFieldBin, varDataReader.GetName(varCount), true))
                                {
                                    var varBuffer = new byte[varDataReader.GetBytes(varCount, 0, null, 0, int.MaxValue)];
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
        /// Returns the raw first-column value of the first row, which can be null or DBNull;
        /// callers must handle both.
        /// </summary>
        public override async Task<object> funcEscalarAsync(string pStringSql)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                var varCommandSql = pStringSql;

                using (var varCommand = new OracleCommand(varCommandSql, await funcGetConnAsync()))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    return await varCommand.ExecuteScalarAsync();
                }
            });
        }

        public override async Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                // Dapper maps the result columns to T's members by name, using the engine's
                // command timeout and no transaction.
                return await SqlMapper.QueryAsync<T>(await funcGetConnAsync(), pStringSql, (object)null, null, clsFunction.funcGetZalnolixCommandTimeout());
            });
        }

        public override async Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql, Dictionary<string, object> pParamList)
        {
            // Each '@' anywhere in the text becomes ':', so SQL written with SQL Server-style
            // markers works; the dictionary keys are given without the prefix.
            pStringSql = pStringSql.Replace("@", ":");

            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                return await SqlMapper.QueryAsync<T>(await funcGetConnAsync(), pStringSql, (object)pParamList, null, clsFunction.funcGetZalnolixCommandTimeout());
            });
        }

        /// <summary>
        /// The reader is returned open and the caller owns it. The command is disposed here only if
        /// execution throws, and no command timeout is set on this path.
        /// </summary>
        public override async Task<DbDataReader> funcGetDataReaderAsync(string pStringSql)
        {
            var varCommandSql = pStringSql;

            var varCommand = new OracleCommand(varCommandSql, await funcGetConnAsync());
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

        public override DbDataReader funcGetDataReader(string pStringSql)
        {
            var varCommandSql = pStringSql;

            // Blocks the calling thread until the connection task finishes. A failure there
            // surfaces wrapped in an AggregateException from Result.
            var varConn = Task.Run(async () =>
            {
                return await funcGetConnAsync();
            }).Result;

            var varCommand = new OracleCommand(varCommandSql, varConn);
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

            // Rewrites '@' to ':' even though this overload binds no parameters.
            pStringSql = pStringSql.Replace("@", ":");

            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                var varCommandSql = pStringSql;

                using (var varCommand = new OracleCommand(varCommandSql, await funcGetConnAsync()))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    return await varCommand.ExecuteNonQueryAsync();
                }
            });
        }

        public override async Task<int> funcExecuteAsync(string pStringSql, object pObjectList)
        {
            pStringSql = pStringSql.Replace("@", ":");

            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                // Dapper binds the members of pObjectList by name, or runs the statement once per
                // element when it is a sequence. Both the transaction and the timeout are left
                // null.
                return await SqlMapper.ExecuteAsync(await funcGetConnAsync(), pStringSql, pObjectList, null, null);
            }, true);
        }

        public override async Task<int> funcExecuteNonQueryAsync(string pStringSql, List<clsObjectType> pParamList)
        {
            pStringSql = pStringSql.Replace("@", ":");

            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                var varCommandSql = pStringSql;

                using (var varCommand = new OracleCommand(varCommandSql, await funcGetConnAsync()))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    // A null value is passed as DBNull; other values are added as they stand.
                    foreach (var varItem in pParamList)
                    {
                        if (varItem.Object == null)
                        {
                            varCommand.Parameters.Add(varItem.Name, DBNull.Value);
                        }
                        else
                        {
                            varCommand.Parameters.Add(varItem.Name, varItem.Object);
                        }
                    }

                    return await varCommand.ExecuteNonQueryAsync();
                }
            });
        }

        public async Task<List<clsZalnolixTableItemModel>> funcGetTablesAsync()
        {
            string varSql = string.Empty;

            // Lists only the tables owned by the connected user, and aliases the column to match
            // clsZalnolixTableItemModel.TableName.
            varSql = "SELECT TABLE_NAME as TableName FROM USER_TABLES";

            var varReturn = (await funcQueryAsync<clsZalnolixTableItemModel>(varSql)).ToList();
            return varReturn;
        }

        public async Task<clsReturn> funcDatabaseReIndexAsync(List<clsAbsEngineer.clsZalnolixTableItemModel> pTableList = null)
        {
            var varclsReturnFunc = new clsReturn();

            try
            { 

                // With no list given, every table of the current user is processed.
                if (pTableList == null)
                {
                    pTableList = await funcGetTablesAsync();
                }


                foreach (var varItem in pTableList)
                {

                    // The '@TableName' marker is turned into ':TableName' by funcQueryAsync. The
                    // Oracle dictionary stores unquoted names in uppercase, so the name must match
                    // that case.
                    var varSqlString = "SELECT index_name as IndexName FROM user_indexes  WHERE table_name = @TableName";
                    var varParamList = new Dictionary<string, object> { { "TableName", varItem.TableName } };

                    var varIdxList = await funcQueryAsync<clsZalnolixIndexItemModel>(varSqlString, varParamList);
                    foreach (var intItemIdx in varIdxList)
                    {
                        // Quotes the index name and doubles any embedded quote, so names with
                        // mixed case or special characters are rebuilt exactly as stored.
                        varSqlString = "ALTER INDEX \"" + intItemIdx.IndexName.Replace("\"", "\"\"") + "\" REBUILD";
                        await funcExecuteNonQueryAsync(varSqlString);
                    }
                }
            }
            catch (Exception varErro)
            {
                // The first exception ends the whole loop. Indexes rebuilt before it stay rebuilt,
                // and the exception is returned instead of thrown.
                varclsReturnFunc.AddException(varErro);
            }

            return varclsReturnFunc;
        }

        public async Task<Int64> funcGetZalnolixSizeAsync()
        {
            // Sums every segment of the current user and divides by 1024 twice, rounding to two
            // decimals. For example, 5,242,880 bytes gives 5.00 MB. The Item column just echoes
            // the lowercased name.
            var varSql = "SELECT '" + _ZalnolixName + "' as Item,  ROUND(SUM(bytes) / 1024 / 1024, 2) AS Quant  FROM user_segments ";

            var varDataQuant = (await funcQueryAsync<DataQuant>(varSql)).FirstOrDefault();
            // With no row, a fresh DataQuant is used, so the result is its default Quant instead
            // of a null reference.
            if (varDataQuant == null) { varDataQuant = new DataQuant(); };

            return varDataQuant.Quant;
        }

        public async Task<List<clsZalnolixTableRowSizeModel>> funcGetTableRowSizeAsync()
        {
            // The LEFT JOIN keeps tables that have no segment, and NVL turns their size into 0.
            // For example, 1,572,864 bytes gives 1.5 MB. num_rows comes from gathered statistics,
            // not from a live count.
            string varSql = "SELECT t.table_name as TableName, t.num_rows as TableRows,  ROUND((NVL(s.bytes,0) / 1024 / 1024), 2) AS TableSize  FROM user_tables t LEFT JOIN  user_segments s ON s.segment_name = t.table_name  ORDER BY t.table_name ";

            var varReturn = (await funcQueryAsync<clsZalnolixTableRowSizeModel>(varSql)).ToList();

            return varReturn;
        }
        /// <summary>
        /// Always false for this engine.
        /// </summary>
        public bool funcIsLocalZalnolix()
        {
            return false;
        }

        /// <summary>
        /// In Oracle the database is a user (schema) of the instance.
        /// </summary>
        public async Task<bool> funcIsZalnolixExistAsync()
        {
            try
            {
                // Oracle stores unquoted user names in uppercase, so the lowercased name is
                // uppercased again and its single quotes are doubled before it goes into the
                // literal.
                string varSql = "SELECT COUNT(*) FROM all_users WHERE username = '" + _ZalnolixName.ToUpper().Replace("'", "''") + "'";
                object varCount = await funcEscalarAsync(varSql);
                return varCount != null && Convert.ToInt64(varCount) > 0;
            }
            catch
            {
                // Any failure, including a missing privilege to read all_users, is reported as
                // "does not exist".
                return false;
            }
        }

        public async Task<clsReturn> funcCreateDataBaseAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                // The schema user gets its name as password and the rights to create its tables.
                await funcExecuteNonQueryAsync("CREATE USER " + _ZalnolixName + " IDENTIFIED BY " + _ZalnolixName + " QUOTA UNLIMITED ON USERS");
                // Runs only after CREATE USER has completed. If that statement throws, the grant
                // is skipped and the error is returned as a message.
                await funcExecuteNonQueryAsync("GRANT CONNECT, RESOURCE TO " + _ZalnolixName);
            }
            catch (Exception ex)
            {
                string varMessage = "Erro ao criar o banco de dados no Oracle." + Environment.NewLine;
                varMessage = varMessage + "Mensagem: " + clsFunction.funcGetExceptionMessage("", ex);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, ex));
            }
            return varclsReturnFunc;
        }

        public async Task<clsReturn> funcDeleteDataBaseAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                // CASCADE also drops every object the user owns, so the whole schema goes with it.
                await funcExecuteNonQueryAsync("DROP USER " + _ZalnolixName + " CASCADE");
            }
            catch (Exception ex)
            {
                string varMessage = "Erro ao excluir o banco de dados no Oracle." + Environment.NewLine;
                varMessage = varMessage + "Mensagem: " + clsFunction.funcGetExceptionMessage("", ex);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, ex));
            }
            return varclsReturnFunc;
        }

        /// <summary>
        /// Returns the static flag, which is always true in this class.
        /// </summary>
        public override bool funcHasPagination()
        {
            return _HasPagination;
        }

        /// <summary>
        /// Always false, so callers cannot rely on duplicate-key errors being ignored on Oracle.
        /// </summary>
        public async Task<bool> funcHasIgnoreDuplicAsync()
        {
            return false;
        }

        public async Task<bool> funcHasIgnoreDuplicAsync(string pTableName)
        {
            //Por enquanto não há como ignorar o erro de chave duplicada
            //Pois o procedimento atual para isso está alterando a estrutura
            //da tabela - está removendo as tags foreign key.

            return await funcHasIgnoreDuplicAsync();
        }

        /// <summary>
        /// Does nothing for this engine and returns a new clsReturn with nothing added to it.
        /// </summary>
        protected override async Task<clsReturn> funcRecoveryDataAsync()
        {
            return new clsReturn();
        }
    }
}
