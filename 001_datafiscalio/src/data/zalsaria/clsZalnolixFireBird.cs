/*
 * Runs SQL against a Firebird database through one shared FbConnection that is created from the
 * stored connection string and opened on first use. funcGetConnAsync decides whether to reuse,
 * wait for or replace that connection, based on its state. Most query, scalar, non-query and blob
 * methods build SQL text and hand it, with a lambda, to the inherited funcRunSqlActionAsync.
 * Inside the lambda they fetch the connection and run an FbCommand or a Dapper call with the
 * configured command timeout. Open, close, create and drop report failures as error messages in a
 * clsReturn instead of throwing.
 */
using FirebirdSql.Data.FirebirdClient;
using util.fiscal.io;
using data.fiscal.io;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using System.IO;
using Dapper;

namespace data.zalsaria
{
    /// <summary>
    /// Gets its shared fields (_ZalnolixType, _ZalnolixName, _ZalnolixGuid, _ConString) and
    /// funcRunSqlActionAsync from clsAbsEngineer, and overrides that class's open, close, query and
    /// execute members for Firebird.
    /// </summary>
    public class clsZalnolixFirebird : clsAbsEngineer, intDatabase, IDisposable
    {
        /// <summary>
        /// Holds the single connection that every command in this class uses. It is null until the
        /// first open. Dispose sets it back to null, and so does funcGetConnAsync when the
        /// connection is in a state other than Open or Connecting.
        /// </summary>
        private FbConnection _Connection;

        /// <summary>
        /// Only stores the settings and opens nothing. pZalnolixName must not be null, because
        /// ToLower is called on it.
        /// </summary>
        public clsZalnolixFirebird(string pConString, string pZalnolixName, string pZalnolixGuid)
        {
            _ZalnolixType = "FIREBIRD";
            // The name is lower-cased once here, and every SQL built from _ZalnolixName uses this form.
            _ZalnolixName = pZalnolixName.ToLower();
            _ZalnolixGuid = pZalnolixGuid;
            _ConString = pConString;
        }

        #region "Eventos de interface"

        /// <summary>
        /// Closes, disposes and clears the connection, so a second call does nothing. A later
        /// funcGetConnAsync builds a fresh connection.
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
        /// <summary>
        /// Passes every argument, including the defaults, straight to the base implementation, so
        /// paging SQL comes out the same as in clsAbsEngineer.
        /// </summary>
        public string funcGetSqlPage<T>(string pFilter, string pOrder, int pPageSize = 0, long pStart = 0, Type pObjType = null, string ptableName = null, string pSelect = "*")
        {
            return base.funcGetSqlPage<T>(pFilter, pOrder, pPageSize, pStart, pObjType, ptableName, pSelect);
        }

        #endregion "Eventos de interface"

        #region "Funcoes"

        //ONLINE
        public async override Task<clsReturn> funcCloseAsync()
        {
            // Closing does not clear _Connection. A later funcGetConnAsync sees the Closed state
            // and replaces the object with a new one.
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                // If the connection was never opened, _Connection is null. The resulting exception
                // is caught below and comes back as an error message, not thrown.
                _Connection.Close();
            }
            catch (Exception ex)
            {
                string pMensagem = "Erro ao fechar o banco de dados no Firebird." + Environment.NewLine;
                pMensagem += "Mensagem: " + clsFunction.funcGetExceptionMessage("", ex);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", pMensagem, ex, ""));
            }

            return varclsReturnFunc;
        }
        public async override Task<clsReturn> funcOpenAsync()
        {
            // Each call builds a new FbConnection through funcOpenConAsync and replaces whatever
            // object _Connection held before.
            clsReturn varclsReturnFunc = new clsReturn();

            //Action para executar apos somente no Open pois ele pode ficar recursivo
            try
            {
                varclsReturnFunc = await funcOpenConAsync();
                // funcOpenConAsync catches its own exceptions, so failures normally arrive here as
                // HasError on the returned clsReturn and are passed back unchanged.
                if (varclsReturnFunc.HasError == true) { return varclsReturnFunc; }
            }
            catch (Exception ex)
            {
                string pMensagem = "Erro ao abrir o banco de dados no Firebird." + Environment.NewLine;
                pMensagem += "Mensagem: " + clsFunction.funcGetExceptionMessage("", ex);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", pMensagem, ex, ""));
            }

            return varclsReturnFunc;
        }
        /// <summary>
        /// Creates the database named by the connection string through the provider's static
        /// method, without touching _Connection.
        /// </summary>
        public async Task<clsReturn> funcCreateDataBaseAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();
            string varSqlString = string.Empty;
            try
            {
                //Cria o banco de dados
                await FbConnection.CreateDatabaseAsync(_ConString);
            }
            catch (Exception ex)
            {
                string pMensagem = "Erro ao criar o banco de dados no Firebird." + Environment.NewLine;
                pMensagem += "Mensagem: " + clsFunction.funcGetExceptionMessage("", ex);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", pMensagem, ex, ""));
            }
            return varclsReturnFunc;
        }
        /// <summary>
        /// Drops the database named by the connection string through the provider's static method.
        /// _Connection is not closed or cleared here.
        /// </summary>
        public async Task<clsReturn> funcDeleteDataBaseAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                //Apaga o banco de dados
                await FbConnection.DropDatabaseAsync(_ConString);
            }
            catch (Exception ex)
            {
                string pMensagem = "Erro ao excluir o banco de dados no Firebird." + Environment.NewLine;
                pMensagem += "Mensagem: " + clsFunction.funcGetExceptionMessage("", ex);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", pMensagem, ex, ""));
            }
            return varclsReturnFunc;
        }

        /// <summary>
        /// Builds the connection and opens it, storing the object in _Connection before opening.
        /// </summary>
        private async Task<clsReturn> funcOpenConAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();

            try
            {
                // The assignment comes before OpenAsync, so _Connection holds the new object even
                // when opening fails. funcGetConnAsync then returns that unopened object to its
                // caller.
                _Connection = new FbConnection(_ConString);
                await _Connection.OpenAsync();

                ConnectionState varState;
                // Reads State repeatedly until it is no longer Connecting, so the method only
                // returns once the open attempt has settled.
                do
                {
                    varState = _Connection.State;
                }
                while (varState.Equals(ConnectionState.Connecting));
            }
            catch (Exception ex)
            {
                string pMensagem = "Erro ao abrir o banco de dados Firebird." + Environment.NewLine;
                pMensagem += "Mensagem: " + clsFunction.funcGetExceptionMessage("", ex);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", pMensagem, ex, ""));
            }

            return varclsReturnFunc;
        }

        /// <summary>
        /// Tests whether the database can be queried at all. rdb$database is the Firebird system
        /// table with a single row, so a working connection yields a count of 1 and true. A null
        /// result, a zero count or any exception yields false.
        /// </summary>
        public async Task<bool> funcIsZalnolixExistAsync()
        {
            try
            {
                //Testa se a base do cliente existe.
                string varSqlString = "SELECT COUNT(*) FROM rdb$database";
                object varReturn = await funcEscalarAsync(varSqlString);

                if (varReturn == null) { return false; }
                if (Convert.ToInt64(varReturn) <= 0) { return false; }

                return true;
            }
            catch
            {
                return false;
            }
        }

        //ONLINE
        public async Task<FbConnection> funcGetConnAsync()
        {
            //Verifica se a conexao esta nula
            if (_Connection == null)
            {
                // The clsReturn from funcOpenAsync is ignored here, so the caller gets the
                // connection object even when opening failed.
                await funcOpenAsync();
                return _Connection;
            }

            //A conexao ja esta aberta e esta aberta retorna a conexao
            if (_Connection.State.Equals(ConnectionState.Open) == true)
            {
                return _Connection;
            }

            //A conexao esta se conectando (espera 5 segundos)
            if (_Connection.State.Equals(ConnectionState.Connecting) == true)
            {
                // Waits at most five one-second delays. The counter reaches 5 on the fifth pass
                // and breaks. The connection is then returned even if it is still Connecting.
                int varCounter = 0;
                while (_Connection.State.Equals(ConnectionState.Connecting))
                {
                    //Espera 1 segundo
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    varCounter++;

                    if (varCounter >= 5) { break; }
                }
                return _Connection;
            }

            //Se caiu nesse ponto a conexao esta em algum estado que nao responde a operacao
            _Connection = null;
            await funcOpenAsync();

            return _Connection;
        }

        public async Task<int> funcInsertBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            string varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldBin + " ) ";
            varSqlInsert += " VALUES( @" + pKeyName + ", @" + pFieldBin + " )";
            return await funcRunSqlActionAsync(varSqlInsert, async () =>
            {
                string varSqlStr = varSqlInsert;
                FbConnection varConnection = await funcGetConnAsync();
                using (var varCommand = new FbCommand(varSqlStr, varConnection))
                {
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    // The key is bound as VarChar, whatever the column type. The blob is bound
                    // from ToArray, which copies the whole stream content regardless of its
                    // Position.
                    varCommand.Parameters.Add("@" + pKeyName, FbDbType.VarChar).Value = pKeyValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    return await varCommand.ExecuteNonQueryAsync();
                }
            }, true);
        }
        /// <summary>
        /// Replaces the blob of the rows whose key column equals pKeyValue. It returns the affected
        /// row count, which is 0 when no row matches.
        /// </summary>
        public async Task<int> funcUpdateBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            string varSqlUpdate = "UPDATE " + pTableName + " SET " + pFieldBin + " = @" + pFieldBin + " WHERE " + pKeyName + " = @" + pKeyName;
            return await funcRunSqlActionAsync(varSqlUpdate, async () =>
            {
                string varSqlStr = varSqlUpdate;
                FbConnection varConnection = await funcGetConnAsync();
                using (var varCommand = new FbCommand(varSqlStr, varConnection))
                {
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    varCommand.Parameters.Add("@" + pKeyName, FbDbType.VarChar).Value = pKeyValue;
                    return await varCommand.ExecuteNonQueryAsync();
                }
            });

        }

        /// <summary>
        /// Same as the two-column insert, plus one text column. Both the key and the text value are
        /// bound as VarChar.
        /// </summary>
        public async Task<int> funcInsertBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldName, string pFieldValue, string pFieldBin, MemoryStream pMemoryStream)
        {

            string varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldName + ", " + pFieldBin + " ) ";
            varSqlInsert += " VALUES( @" + pKeyName + ", @" + pFieldName + ", @" + pFieldBin + " ) ";
            return await funcRunSqlActionAsync(varSqlInsert, async () =>
            {
                string varSqlStr = varSqlInsert;
                FbConnection varConnection = await funcGetConnAsync();
                using (var varCommand = new FbCommand(varSqlStr, varConnection))
                {
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add("@" + pKeyName, FbDbType.VarChar).Value = pKeyValue;
                    varCommand.Parameters.Add("@" + pFieldName, FbDbType.VarChar).Value = pFieldValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    return await varCommand.ExecuteNonQueryAsync();
                }
            }, true);

        }

        /// <summary>
        /// Updates one text column and the blob together, for rows matched by key. The SET order is
        /// the text field first, then the blob.
        /// </summary>
        public async Task<int> funcUpdateBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldName, string pFieldValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            string varSqlUpdate = "UPDATE " + pTableName + " SET " + pFieldName + " = @" + pFieldName;
            varSqlUpdate += ", " + pFieldBin + " = @" + pFieldBin + " WHERE " + pKeyName + " = @" + pKeyName;

            return await funcRunSqlActionAsync(varSqlUpdate, async () =>
            {
                string varSqlStr = varSqlUpdate;
                FbConnection varConnection = await funcGetConnAsync();
                using (var varCommand = new FbCommand(varSqlStr, varConnection))
                {
                    pMemoryStream.Position = 0;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add("@" + pKeyName, FbDbType.VarChar).Value = pKeyValue;
                    varCommand.Parameters.Add("@" + pFieldName, FbDbType.VarChar).Value = pFieldValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    return await varCommand.ExecuteNonQueryAsync();
                }
            });
        }

        /// <summary>
        /// Counts rows whose key equals pKeyValue. It returns true only for a count above zero, and
        /// false for a null or DBNull scalar.
        /// </summary>
        public async Task<bool> funcExistBinaryAsync(string pTableName, string pKeyName, string pKeyValue)
        {
            string varSqlString = "SELECT count(" + pKeyName + ") FROM " + pTableName + " WHERE " + pKeyName + " = @" + pKeyName;
            object varReturn = await funcRunSqlActionAsync(varSqlString, async () =>
            {
                FbConnection varConnection = await funcGetConnAsync();
                using (var varCommand = new FbCommand(varSqlString, varConnection))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add("@" + pKeyName, FbDbType.VarChar).Value = pKeyValue;
                    return await varCommand.ExecuteScalarAsync();
                }
            });
            if (varReturn == null) { return false; }
            if (varReturn == DBNull.Value) { return false; }
            if (Convert.ToInt64(varReturn) > 0) { return true; } else { return false; }
        }

        /// <summary>
        /// Reads the blob column from the first row matching the key. With no matching row, the
        /// returned stream is empty.
        /// </summary>
        public async Task<MemoryStream> funcGetBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin)
        {
            var varMemoryStream = new MemoryStream();

            string varSqlString = "SELECT " + pFieldBin + " FROM " + pTableName + " WHERE " + pKeyName + " = @" + pKeyName;
            return await funcRunSqlActionAsync(varSqlString, async () =>
            {
                string varSqlStr = varSqlString;
                FbConnection varConnection = await funcGetConnAsync();
                using (var varCommand = new FbCommand(varSqlStr, varConnection))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add("@" + pKeyName, FbDbType.VarChar).Value = pKeyValue;
                    using (DbDataReader varDataReader = await varCommand.ExecuteReaderAsync())
                    {
                        if (varDataReader == null) { return varMemoryStream; }
                        if (await varDataReader.ReadAsync())
                        {
                            if (varDataReader.HasRows == false) { return varMemoryStream; }

                            // Calling GetBytes with a null buffer returns the field's total
                            // length. That length sizes the array, and the second call copies the
                            // bytes into it.
                            var blob = new byte[varDataReader.GetBytes(0, 0, null, 0, int.MaxValue)];
                            varDataReader.GetBytes(0, 0, blob, 0, blob.Length);

                            // Write leaves Position at the end of the data, so a caller must
                            // rewind the returned stream before reading it.
                            varMemoryStream.Write(blob, 0, blob.Length);
                        }
                        return varMemoryStream;
                    }
                }
            });
        }

        /// <summary>
        /// Runs caller-supplied SELECT text and reads only its first row. Every column whose name
        /// matches pFieldBin, as judged by clsFunction.IsEqual, is appended to the stream in column
        /// order. If no column matches, the stream stays empty.
        /// </summary>
        public async Task<MemoryStream> funcGetBinaryBySelectAsync(string pSqlSelect, string pFieldBin)
        {
            var varMemoryStream = new MemoryStream();

            return await funcRunSqlActionAsync(pSqlSelect, async () =>
            {
                string varSqlStr = pSqlSelect;
                FbConnection varConnection = await funcGetConnAsync();

                using (var varCommand = new FbCommand(varSqlStr, varConnection))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    // SequentialAccess requires columns to be read in increasing order. The loop
                    // below only moves forward by index, which meets that rule.
                    using (DbDataReader varDataReader = await varCommand.ExecuteReaderAsync(CommandBehavior.SequentialAccess))
                    {
                        if (varDataReader == null) { return varMemoryStream; }
                        if (await varDataReader.ReadAsync())
                        {
                            if (varDataReader.HasRows == false) { return varMemoryStream; }

                            for (int varCount = 0; varCount < varDataReader.FieldCount; varCount++)
                            {
                                if (clsFunction.IsEqual(pFieldBin, varDataReader.GetName(varCount), true) == true)
                                {
                                    var blob = new byte[varDataReader.GetBytes(varCount, 0, null, 0, int.MaxValue)];
                                    varDataReader.GetBytes(varCount, 0, blob, 0, blob.Length);

                                    // As with funcGetBinaryAsync, the stream's Position ends after
                                    // the written bytes.
                                    await varMemoryStream.WriteAsync(blob, 0, blob.Length);
                                }
                            }
                        }
                        return varMemoryStream;
                    }
                }
            });
        }

        /// <summary>
        /// ExecuteScalarAsync returns the first column of the first row. It gives null when the
        /// query returns no rows.
        /// </summary>
        public override async Task<object> funcEscalarAsync(string pStringSql)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                string varSqlStr = pStringSql;
                FbConnection varConnection = await funcGetConnAsync();
                using (var varCommand = new FbCommand(varSqlStr, varConnection))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    return await varCommand.ExecuteScalarAsync();
                }
            });
        }

        /// <summary>
        /// Uses Dapper to map each result row to T. No parameters are bound, so the SQL must be
        /// complete as given.
        /// </summary>
        public override async Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                FbConnection varConnection = await funcGetConnAsync();
                return await varConnection.QueryAsync<T>(pStringSql, (object)null, null, clsFunction.funcGetZalnolixCommandTimeout());
            });
        }

        /// <summary>
        /// Dapper binds each dictionary key as a parameter name with its value.
        /// </summary>
        public override async Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql, Dictionary<string, object> pParamList)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                FbConnection varConnection = await funcGetConnAsync();
                return await varConnection.QueryAsync<T>(pStringSql, pParamList, null, clsFunction.funcGetZalnolixCommandTimeout());
            });
        }

        /// <summary>
        /// Runs outside funcRunSqlActionAsync and sets no command timeout. On success, neither the
        /// reader nor the command is disposed here, so the caller owns the returned reader. The
        /// command is disposed only when ExecuteReaderAsync throws.
        /// </summary>
        public override async Task<DbDataReader> funcGetDataReaderAsync(string pStringSql)
        {
            string varStringSql = pStringSql;
            FbConnection varConnection = await funcGetConnAsync();
            var varCommand = new FbCommand(varStringSql, varConnection);

            try
            {
                var varDataRe = await varCommand.ExecuteReaderAsync();
                return varDataRe;
            }
            catch (Exception)
            {
                varCommand?.Dispose();
                throw;
            }
        }

        public override DbDataReader funcGetDataReader(string pStringSql)
        {
            string varStringSql = pStringSql;
            // Blocks on the async connection lookup through Task.Run and .Result. Any exception
            // thrown while getting the connection arrives wrapped in an AggregateException.
            FbConnection varConnection = Task.Run(async () => { return await funcGetConnAsync(); }).Result;
            var varCommand = new FbCommand(varStringSql, varConnection);

            try
            {
                var varDataRe = varCommand.ExecuteReader();
                return varDataRe;
            }
            catch (Exception)
            {
                varCommand?.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Returns the rows affected as reported by the provider.
        /// </summary>
        public override async Task<int> funcExecuteNonQueryAsync(string pStringSql)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                string varSqlStr = pStringSql;
                FbConnection varConnection = await funcGetConnAsync();
                using (var varCommand = new FbCommand(varSqlStr, varConnection))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    return await varCommand.ExecuteNonQueryAsync();
                }
            });
        }

        /// <summary>
        /// Dapper runs the statement once per element when pObjectList is a sequence, and returns
        /// the summed row count. No command timeout is passed here.
        /// </summary>
        public override async Task<int> funcExecuteAsync(string pStringSql, object pObjectList)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                var varConnection = await funcGetConnAsync();
                return await varConnection.ExecuteAsync(pStringSql, pObjectList);
            }, true);
        }

        /// <summary>
        /// pParamList must not be null, because the foreach would throw. Each entry's Name is used
        /// exactly as the parameter name.
        /// </summary>
        public override async Task<int> funcExecuteNonQueryAsync(string pStringSql, List<clsObjectType> pParamList)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                string varSqlStr = pStringSql;
                FbConnection varConnection = await funcGetConnAsync();
                using (var varCommand = new FbCommand(varSqlStr, varConnection))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    foreach (clsObjectType varObjectType in pParamList)
                    {
                        // Null values and non-string values go through AddWithValue, so the
                        // provider infers the type. Strings are bound explicitly as VarChar.
                        if (varObjectType.Object == null) { varCommand.Parameters.AddWithValue(varObjectType.Name, varObjectType.Object); }
                        else if (varObjectType.Object.GetType().Equals(typeof(string))) { varCommand.Parameters.Add(varObjectType.Name, FbDbType.VarChar).Value = varObjectType.Object; }
                        else { varCommand.Parameters.AddWithValue(varObjectType.Name, varObjectType.Object); }
                    }
                    return await varCommand.ExecuteNonQueryAsync();
                }
            });
        }

        #endregion "Funcoes"

        #region "Funcoes intDatabase"

        /// <summary>
        /// Always reports the database as not local.
        /// </summary>
        public bool funcIsLocalZalnolix()
        {
            return false;
        }

        /// <summary>
        /// Static, so it is shared by all instances. Nothing shown changes it, so funcHasPagination
        /// always returns true.
        /// </summary>
        private static bool _HasPagination = true;

        public override bool funcHasPagination()
        {
            return _HasPagination;
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public async Task<bool> funcHasIgnoreDuplicAsync()
        {
            return true;
        }

        /// <summary>
        /// The table name is ignored, and the answer is always the same as the parameterless
        /// overload.
        /// </summary>
        public async Task<bool> funcHasIgnoreDuplicAsync(string pTableName)
        {
            return await funcHasIgnoreDuplicAsync();
        }

        #endregion "Funcoes intDatabase"

        #region "Recovery"

        /// <summary>
        /// Returns a new clsReturn with no messages added, so no recovery work is done for
        /// Firebird.
        /// </summary>
        protected async override Task<clsReturn> funcRecoveryDataAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();

            return varclsReturnFunc;
        }

        #endregion "Recovery"
    }
}
