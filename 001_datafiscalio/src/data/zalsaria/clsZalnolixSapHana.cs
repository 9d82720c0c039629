/*
 * Wraps one SAP HANA connection per instance behind the intDatabase contract. Callers get row
 * counts, scalars, Dapper-mapped rows, data readers or binary streams. Most query methods build
 * SQL text and hand base.funcRunSqlActionAsync a delegate that fetches the shared connection from
 * funcGetConnAsync and runs a HanaCommand. The two data-reader methods call funcGetConnAsync
 * directly instead. funcGetConnAsync opens the connection lazily through funcOpenAsync and
 * funcOpenConAsync, reuses it while it is open and replaces it when it is closed or broken. The
 * open, close, create-database and delete-database methods catch exceptions and report them as
 * clsMessage entries in a clsReturn instead of throwing.
 */
using Dapper;
using data.zalsaria.Struct.FindByType;
using iAnywhere.Data.SQLAnywhere;
using Sap.Data.Hana;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using util.fiscal.io;
using data.fiscal.io;

namespace data.zalsaria
{
    public class clsZalnolixSapHana : clsAbsEngineer, intDatabase, IDisposable
    {
        /// <summary>
        /// Static, so every instance shares it; only funcHasPagination reads it and nothing in this
        /// class assigns it.
        /// </summary>
        private static bool _HasPagination = true;
        /// <summary>
        /// Null until funcOpenConAsync assigns it; Dispose and funcGetConnAsync set it back to null
        /// so that the next call opens a new connection.
        /// </summary>
        private HanaConnection _Connection;

        /// <summary>
        /// Stored as _ZalnolixType by the constructor.
        /// </summary>
        public const string ZALNOLIX_NAME = "SAPHANA";
        public const string ZALNOLIX_DESCRIPTION = "SAP Hana";

        /// <summary>
        /// Only stores settings and does not connect; the first query opens the connection through
        /// funcGetConnAsync. A null pZalnolixName throws here because of ToLower.
        /// </summary>
        public clsZalnolixSapHana(string pConString, string pZalnolixName, string pZalnolixGuid)
        {
            _ZalnolixType = ZALNOLIX_NAME;
            _ZalnolixName = pZalnolixName.ToLower();
            _ZalnolixGuid = pZalnolixGuid;
            _ConString = pConString;
        }

        /// <summary>
        /// A second call returns at once because the first call left _Connection null.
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
        /// Forwards every argument, with the same defaults, to the base implementation.
        /// </summary>
        public string funcGetSqlPage<T>(string pFilter, string pOrder, int pPageSize = 0, long pStart = 0L, Type pObjType = null, string ptableName = null, string pSelect = "*")
        {
            return base.funcGetSqlPage<T>(pFilter, pOrder, pPageSize, pStart, pObjType, ptableName, pSelect);
        }

        /// <summary>
        /// Closes the connection but keeps the object, so funcGetConnAsync later sees a non-open
        /// state and opens a fresh one. If no connection was ever opened, the
        /// NullReferenceException is caught and returned as an error message.
        /// </summary>
        public override async Task<clsReturn> funcCloseAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                _Connection.Close();
            }
            catch (Exception error)
            {
                string erro = "Erro ao fechar o banco de dados no Hana." + Environment.NewLine;
                erro = erro + "Mensagem: " + clsFunction.funcGetExceptionMessage("", error);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", erro, error));
            }
            return varclsReturnFunc;
        }

        /// <summary>
        /// funcOpenConAsync already catches its own exceptions, so the result normally comes
        /// straight from it. This catch only covers failures outside that method's try block.
        /// </summary>
        public override async Task<clsReturn> funcOpenAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                varclsReturnFunc = await funcOpenConAsync();
                if (varclsReturnFunc.HasError)
                {
                    return varclsReturnFunc;
                }
            }
            catch (Exception error)
            {
                string erro = "Erro ao abrir o banco de dados no Hana." + Environment.NewLine;
                erro = erro + "Mensagem: " + clsFunction.funcGetExceptionMessage("", error);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", erro, error));
            }
            return varclsReturnFunc;
        }

        /// <summary>
        /// The statement runs through funcExecuteNonQueryAsync, which connects with _ConString. The
        /// affected-row count is discarded, and success shows only as a clsReturn with no error
        /// message added.
        /// </summary>
        public async Task<clsReturn> funcCreateDataBaseAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();
            string varSqlString = string.Empty;
            try
            {
                // _ZalnolixName is lower-cased in the constructor and concatenated unquoted, so it must
                // be a valid bare identifier.
                varSqlString = "CREATE DATABASE " + _ZalnolixName + " WITH ENCODING = 'UTF8' CONNECTION LIMIT = -1;";
                await funcExecuteNonQueryAsync(varSqlString);
            }
            catch (Exception error)
            {
                string erro = "Erro ao criar o banco de dados no Hana." + Environment.NewLine;
                erro = erro + "Mensagem: " + clsFunction.funcGetExceptionMessage("", error);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", erro, error));
            }
            return varclsReturnFunc;
        }

        public async Task<clsReturn> funcDeleteDataBaseAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                // Uses the same unquoted, lower-cased _ZalnolixName as funcCreateDataBaseAsync, so
                // both statements name the same database.
                string varSqlString = "DROP DATABASE IF EXISTS " + _ZalnolixName + ";";
                await funcExecuteNonQueryAsync(varSqlString);
            }
            catch (Exception error)
            {
                string erro = "Erro ao excluir o banco de dados no Hana." + Environment.NewLine;
                erro = erro + "Mensagem: " + clsFunction.funcGetExceptionMessage("", error);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", erro, error));
            }
            return varclsReturnFunc;
        }

        /// <summary>
        /// Always builds a new HanaConnection from _ConString and replaces whatever the field held.
        /// After OpenAsync completes, the do/while polls State with no delay until it is no longer
        /// Connecting.
        /// </summary>
        private async Task<clsReturn> funcOpenConAsync()
        {
            clsReturn varclsReturnFunc = new clsReturn();
            try
            {
                // The field is assigned before OpenAsync, so a failed open leaves a non-null
                // connection that is not open. funcGetConnAsync will then replace it on the next
                // call.
                _Connection = new HanaConnection(_ConString);
                await _Connection.OpenAsync();
                ConnectionState varState;
                do
                {
                    varState = _Connection.State;
                }
                while (varState.Equals(ConnectionState.Connecting));
            }
            catch (Exception error)
            {
                string erro = "Erro ao abrir o banco de dados Hana." + Environment.NewLine;
                erro = erro + "Mensagem: " + clsFunction.funcGetExceptionMessage("", error);
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", erro, error));
            }
            return varclsReturnFunc;
        }

        /// <summary>
        /// Any exception or a null scalar gives false, so false does not tell a missing database
        /// apart from an unreachable server.
        /// </summary>
        public async Task<bool> funcIsZalnolixExistAsync()
        {
            bool result;
            try
            {
                // Single quotes are doubled so the name stays inside the literal; for example
                // o'brien becomes 'o''brien'. A null name is compared as an empty string.
                string varSqlString = "SELECT COUNT(*) FROM pg_database where datname = '" + (_ZalnolixName ?? "").Replace("'", "''") + "';";
                object varObject = await funcEscalarAsync(varSqlString);
                if (varObject == null)
                {
                    result = false;
                }
                else
                {
                    long varLong = Convert.ToInt64(varObject);
                    result = varLong > 0;
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// There are three cases: no connection (open one), Open (reuse it), and Connecting (wait
        /// for it). Any other state drops the old object and opens a new one. Because funcOpenAsync
        /// swallows errors, the returned connection can still be closed or broken, and the failure
        /// then surfaces when a command runs on it.
        /// </summary>
        public async Task<HanaConnection> funcGetConnAsync()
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
                    // Waits in one-second steps and gives up after five. A connection that is
                    // still Connecting after about five seconds is returned as it is, not
                    // reopened.
                    int varCounter = 0;
                    while (_Connection.State.Equals(ConnectionState.Connecting))
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1.0));
                        varCounter++;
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

        public async Task<int> funcInsertBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            string varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldBin + ") ";
            varSqlInsert = varSqlInsert + " VALUES( @" + pKeyName + ", @" + pFieldBin + " ) ";
            return await base.funcRunSqlActionAsync(varSqlInsert, async delegate
            {
                string cmd = varSqlInsert;
                HanaConnection conn = await funcGetConnAsync();
                int result;
                using (HanaCommand varCommand = new HanaCommand(cmd, conn))
                {
                    pMemoryStream.Position = 0L;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add("@" + pKeyName, (object)SADbType.VarChar).Value = pKeyValue;
                    // ToArray copies the whole stream buffer into a byte array, which is bound as
                    // the binary value.
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    result = await varCommand.ExecuteNonQueryAsync();
                }
                return result;
            }, true);
        }

        /// <summary>
        /// Returns the affected-row count from ExecuteNonQueryAsync, so 0 means no row had the
        /// given key.
        /// </summary>
        public async Task<int> funcUpdateBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            string varSqlUpdate = "UPDATE " + pTableName + " SET " + pFieldBin + " = @" + pFieldBin + " WHERE " + pKeyName + " = @" + pKeyName;
            return await base.funcRunSqlActionAsync(varSqlUpdate, async delegate
            {
                string cmd = varSqlUpdate;
                HanaConnection conn = await funcGetConnAsync();
                int result;
                using (HanaCommand varCommand = new HanaCommand(cmd, conn))
                {
                    pMemoryStream.Position = 0L;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    varCommand.Parameters.Add("@" + pKeyName, (object)SADbType.VarChar).Value = pKeyValue;
                    result = await varCommand.ExecuteNonQueryAsync();
                }
                return result;
            }, false);
        }

        /// <summary>
        /// Same as the two-column insert, plus one extra string column bound as "@" plus
        /// pFieldName.
        /// </summary>
        public async Task<int> funcInsertBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldName, string pFieldValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            string varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldName + ", " + pFieldBin + " ) ";
            varSqlInsert = varSqlInsert + " VALUES( @" + pKeyName + ", @" + pFieldName + ", @" + pFieldBin + " ) ";
            return await base.funcRunSqlActionAsync(varSqlInsert, async delegate
            {
                string cmd = varSqlInsert;
                HanaConnection conn = await funcGetConnAsync();
                int result;
                using (HanaCommand varCommand = new HanaCommand(cmd, conn))
                {
                    pMemoryStream.Position = 0L;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add("@" + pKeyName, (object)SADbType.VarChar).Value = pKeyValue;
                    varCommand.Parameters.Add("@" + pFieldName, (object)SADbType.VarChar).Value = pFieldValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    result = await varCommand.ExecuteNonQueryAsync();
                }
                return result;
            }, true);
        }

        /// <summary>
        /// Updates both the string column and the binary column in one statement, matching the row
        /// by key.
        /// </summary>
        public async Task<int> funcUpdateBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldName, string pFieldValue, string pFieldBin, MemoryStream pMemoryStream)
        {
            string varSqlUpdate = "UPDATE " + pTableName + " SET " + pFieldName + " = @" + pFieldName;
            varSqlUpdate = varSqlUpdate + ", " + pFieldBin + " = @" + pFieldBin + " WHERE " + pKeyName + " = @" + pKeyName;
            return await base.funcRunSqlActionAsync(varSqlUpdate, async delegate
            {
                string cmd = varSqlUpdate;
                HanaConnection conn = await funcGetConnAsync();
                int result;
                using (HanaCommand varCommand = new HanaCommand(cmd, conn))
                {
                    pMemoryStream.Position = 0L;
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    varCommand.Parameters.Add("@" + pKeyName, (object)SADbType.VarChar).Value = pKeyValue;
                    varCommand.Parameters.Add("@" + pFieldName, (object)SADbType.VarChar).Value = pFieldValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    result = await varCommand.ExecuteNonQueryAsync();
                }
                return result;
            }, false);
        }

        /// <summary>
        /// The key value is embedded as a quoted literal with its single quotes doubled, and a null
        /// key is compared as ''. A null or DBNull scalar counts as no match.
        /// </summary>
        public async Task<bool> funcExistBinaryAsync(string pTableName, string pKeyName, string pKeyValue)
        {
            string varSqlString = "SELECT count(" + pKeyName + ") FROM " + pTableName + " WHERE " + pKeyName + " = '" + (pKeyValue ?? "").Replace("'", "''") + "'";
            object varObject = await funcEscalarAsync(varSqlString);
            if (varObject == null)
            {
                return false;
            }
            if (DBNull.Value.Equals(varObject))
            {
                return false;
            }
            long varLong = Convert.ToInt64(varObject);
            return varLong > 0L;
        }

        /// <summary>
        /// Reads only column 0 of the first row. When no row matches, the stream comes back empty.
        /// </summary>
        public async Task<MemoryStream> funcGetBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin)
        {
            MemoryStream varMemoryStream = new MemoryStream();
            string varSqlString = "SELECT " + pFieldBin + " FROM " + pTableName + " WHERE " + pKeyName + " = '" + (pKeyValue ?? "").Replace("'", "''") + "'";
            return await base.funcRunSqlActionAsync(varSqlString, async delegate
            {
                string cmd = varSqlString;
                HanaConnection conn = await funcGetConnAsync();
                MemoryStream result;
                using (HanaCommand varCommand = new HanaCommand(cmd, conn))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    HanaDataReader varDataReader = await varCommand.ExecuteReaderAsync();
                    using (varDataReader)
                    {
                        if (varDataReader == null)
                        {
                            result = varMemoryStream;
                        }
                        else
                        {
                            if (await varDataReader.ReadAsync())
                            {
                                if (!varDataReader.HasRows)
                                {
                                    return varMemoryStream;
                                }
                                // Calling GetBytes with a null buffer returns the field length
                                // without copying. A 10240-byte value therefore sizes the array to
                                // 10240, and the second call fills it.
                                byte[] varbyte = new byte[varDataReader.GetBytes(0, 0L, null, 0, int.MaxValue)];
                                varDataReader.GetBytes(0, 0L, varbyte, 0, varbyte.Length);
                                // Write leaves the stream Position at the end, so a caller must
                                // rewind it before reading.
                                varMemoryStream.Write(varbyte, 0, varbyte.Length);
                            }
                            result = varMemoryStream;
                        }
                    }
                }
                return result;
            }, false);
        }

        /// <summary>
        /// Runs caller-supplied SQL with SequentialAccess and reads the first row only. Each column
        /// whose name matches pFieldBin by clsFunction.IsEqual is appended to the stream in column
        /// order. The stream's Position is left at its end.
        /// </summary>
        public async Task<MemoryStream> funcGetBinaryBySelectAsync(string pSqlSelect, string pFieldBin)
        {
            MemoryStream varMemoryStream = new MemoryStream();
            return await base.funcRunSqlActionAsync(pSqlSelect, async delegate
            {
                string cmd = pSqlSelect;
                HanaConnection conn = await funcGetConnAsync();
                MemoryStream result;
                using (HanaCommand varCommand = new HanaCommand(cmd, conn))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    HanaDataReader varDataReader = await varCommand.ExecuteReaderAsync(CommandBehavior.SequentialAccess);
                    using (varDataReader)
                    {
                        if (varDataReader == null)
                        {
                            result = varMemoryStream;
                        }
                        else
                        {
                            if (await varDataReader.ReadAsync())
                            {
                                if (!varDataReader.HasRows)
                                {
                                    return varMemoryStream;
                                }
                                // The loop moves through columns in increasing index order, which
                                // is the order SequentialAccess requires for reading values.
                                for (int varCount = 0; varCount < varDataReader.FieldCount; varCount++)
                                {
                                    if (clsFunction.IsEqual(pFieldBin, varDataReader.GetName(varCount), true))
                                    {
                                        byte[] varbyte = new byte[varDataReader.GetBytes(varCount, 0L, null, 0, int.MaxValue)];
                                        varDataReader.GetBytes(varCount, 0L, varbyte, 0, varbyte.Length);
                                        await varMemoryStream.WriteAsync(varbyte, 0, varbyte.Length);
                                    }
                                }
                            }
                            result = varMemoryStream;
                        }
                    }
                }
                return result;
            }, false);
        }

        /// <summary>
        /// ExecuteScalarAsync returns the first column of the first row, or null when the result
        /// has no rows. Callers check for both null and DBNull.
        /// </summary>
        public override async Task<object> funcEscalarAsync(string pStringSql)
        {
            return await base.funcRunSqlActionAsync(pStringSql, async delegate
            {
                string cmd = pStringSql;
                HanaConnection conn = await funcGetConnAsync();
                object result;
                using (HanaCommand varCommand = new HanaCommand(cmd, conn))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    result = await varCommand.ExecuteScalarAsync();
                }
                return result;
            }, false);
        }

        /// <summary>
        /// Dapper maps each result row to T by column name. No parameters are passed.
        /// </summary>
        public override async Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql)
        {
            return await base.funcRunSqlActionAsync(pStringSql, async delegate
            {
                HanaConnection val = await funcGetConnAsync();
                return await SqlMapper.QueryAsync<T>(val, pStringSql, null, null, new int?(clsFunction.funcGetZalnolixCommandTimeout()), null);
            }, false);
        }

        /// <summary>
        /// Dapper takes the dictionary entries as named parameters, so the keys must match the
        /// placeholders in pStringSql.
        /// </summary>
        public override async Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql, Dictionary<string, object> pParamList)
        {
            return await base.funcRunSqlActionAsync(pStringSql, async delegate
            {
                HanaConnection val = await funcGetConnAsync();
                return await SqlMapper.QueryAsync<T>(val, pStringSql, pParamList, null, new int?(clsFunction.funcGetZalnolixCommandTimeout()), null);
            }, false);
        }

        /// <summary>
        /// Not wrapped in funcRunSqlActionAsync and sets no CommandTimeout. The command is disposed
        /// only when execution fails; on success the caller owns the returned reader and must
        /// dispose it.
        /// </summary>
        public override async Task<DbDataReader> funcGetDataReaderAsync(string pStringSql)
        {
            string varSqlString = pStringSql;
            HanaConnection varConn = await funcGetConnAsync();
            HanaCommand varCommand = new HanaCommand(varSqlString, varConn);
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
        /// Blocking form of funcGetDataReaderAsync. It gets the connection by running
        /// funcGetConnAsync on the thread pool and waiting on Result, so exceptions from that step
        /// arrive wrapped in an AggregateException.
        /// </summary>
        public override DbDataReader funcGetDataReader(string pStringSql)
        {
            string varSqlString = pStringSql;
            HanaConnection varConn = Task.Run(async delegate
            {
                return await funcGetConnAsync();
            }).Result;
            HanaCommand varCommand = new HanaCommand(varSqlString, varConn);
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
        /// Returns the affected-row count reported by the provider.
        /// </summary>
        public override async Task<int> funcExecuteNonQueryAsync(string pStringSql)
        {
            return await base.funcRunSqlActionAsync(pStringSql, async delegate
            {
                string cmd = pStringSql;
                HanaConnection conn = await funcGetConnAsync();
                int result;
                using (HanaCommand varCommand = new HanaCommand(cmd, conn))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    result = await varCommand.ExecuteNonQueryAsync();
                }
                return result;
            }, false);
        }

        /// <summary>
        /// When pObjectList is a collection, Dapper runs the statement once per element and returns
        /// the summed affected-row count.
        /// </summary>
        public override async Task<int> funcExecuteAsync(string pStringSql, object pObjectList)
        {
            return await funcRunSqlActionAsync(pStringSql, async delegate
            {
                HanaConnection val = await funcGetConnAsync();
                // No command timeout is passed here, so Dapper and the provider use their default
                // timeout instead of funcGetZalnolixCommandTimeout.
                return await SqlMapper.ExecuteAsync(val, pStringSql, pObjectList, null, null, null);
            }, true);
        }

        public override async Task<int> funcExecuteNonQueryAsync(string pStringSql, List<clsObjectType> pParamList)
        {
            return await base.funcRunSqlActionAsync(pStringSql, async delegate
            {
                string cmd = pStringSql;
                HanaConnection conn = await funcGetConnAsync();
                int result;
                using (HanaCommand varCommand = new HanaCommand(cmd, conn))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();
                    foreach (clsObjectType varParam in pParamList)
                    {
                        // A null value is added with AddWithValue as DBNull, leaving the provider to
                        // choose its type, while strings are bound as VarChar and other values are
                        // inferred from their runtime type.
                        if (varParam.Object == null)
                        {
                            varCommand.Parameters.AddWithValue(varParam.Name, DBNull.Value);
                        }
                        else if (varParam.Object.GetType().Equals(typeof(string)))
                        {
                            varCommand.Parameters.Add(varParam.Name, (object)SADbType.VarChar).Value = varParam.Object;
                        }
                        else
                        {
                            varCommand.Parameters.AddWithValue(varParam.Name, varParam.Object);
                        }
                    }
                    result = await varCommand.ExecuteNonQueryAsync();
                }
                return result;
            }, false);
        }

        /// <summary>
        /// Always reports that the database is not local.
        /// </summary>
        public bool funcIsLocalZalnolix()
        {
            return false;
        }

        /// <summary>
        /// Returns the shared static flag, which is true as initialised.
        /// </summary>
        public override bool funcHasPagination()
        {
            return _HasPagination;
        }

        /// <summary>
        /// Always returns true. The overload below ignores its table name and delegates here.
        /// </summary>
        public async Task<bool> funcHasIgnoreDuplicAsync()
        {
            return true;
        }

        public async Task<bool> funcHasIgnoreDuplicAsync(string pTableName)
        {
            return await funcHasIgnoreDuplicAsync();
        }

        /// <summary>
        /// Does nothing and returns a new clsReturn with no messages added.
        /// </summary>
        protected override async Task<clsReturn> funcRecoveryDataAsync()
        {
            return new clsReturn();
        }
    }
}
