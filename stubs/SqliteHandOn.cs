// The ADO.NET-over-SQLite wrapper shared by the database stand-ins (SapDataHana.cs, SQLAnywhere.cs,
// OracleManagedDataAccess.cs): connection, command, parameter, parameter collection and data reader hand
// everything on to System.Data.SQLite, so the engine code and Dapper run over them. Each stand-in only says
// how its connection string maps to a SQLite file (funcGetFilePath) and gives the public names.
// The file: "<prefix>_<name>.sqlite", the name lower-cased, every character other than a letter, digit,
// '.', '-' or '_' turned into '_' (empty -> "<prefix>_default.sqlite"), in the folder named by the
// environment variable STUBS_SQLITE_DIR, else Path.GetTempPath().
// Parameters are matched by name with the prefix (@ : $) ignored; their declared type is ignored.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace stubs
{
    public abstract class clsSqliteHandOnConnection : DbConnection
    {
        internal SQLiteConnection _Inner;
        private string _FilePath = string.Empty;

        protected clsSqliteHandOnConnection() { }

        protected clsSqliteHandOnConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString { get; set; } = string.Empty;

        public override string Database => Path.GetFileNameWithoutExtension(_FilePath);

        public override string DataSource => _FilePath;

        public override string ServerVersion => _Inner?.ServerVersion ?? string.Empty;

        public override ConnectionState State => _Inner?.State ?? ConnectionState.Closed;

        /// <summary>The SQLite file the connection string names.</summary>
        protected abstract string funcGetFilePath(string pConnectionString);

        public override void Open()
        {
            if (State == ConnectionState.Open) throw new InvalidOperationException("The connection is already open.");
            // The file path is worked out only here, from the connection string as it stands at
            // Open; the real clients connect to a server instead.
            _FilePath = funcGetFilePath(ConnectionString);
            _Inner?.Dispose();
            _Inner = new SQLiteConnection("Data Source=" + _FilePath);
            _Inner.Open();
        }

        public override void Close() => _Inner?.Close();

        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => _Inner.BeginTransaction(isolationLevel);

        protected override void Dispose(bool disposing)
        {
            if (disposing) { _Inner?.Dispose(); _Inner = null; }
            base.Dispose(disposing);
        }

        /// <summary>The first non-empty value of each group of keys, joined by "_".</summary>
        protected static string funcJoinValues(string pConnectionString, params string[][] pKeyGroups)
        {
            var varBuilder = new DbConnectionStringBuilder { ConnectionString = pConnectionString ?? string.Empty };
            var varParts = new List<string>();
            foreach (var varKeys in pKeyGroups)
            {
                foreach (var varKey in varKeys)
                {
                    if (varBuilder.TryGetValue(varKey, out object varValue) && !string.IsNullOrWhiteSpace(varValue?.ToString()))
                    {
                        varParts.Add(varValue.ToString().Trim());
                        break;
                    }
                }
            }
            return string.Join("_", varParts);
        }

        /// <summary>"&lt;dir&gt;/&lt;prefix&gt;_&lt;name&gt;.sqlite" as the header says; creates the folder.</summary>
        protected static string funcGetSqlitePath(string pPrefix, string pName)
        {
            var varName = Regex.Replace(pName.ToLowerInvariant(), @"[^a-z0-9._-]", "_");
            if (varName.Length == 0) varName = "default";
            var varDir = Environment.GetEnvironmentVariable("STUBS_SQLITE_DIR");
            if (string.IsNullOrEmpty(varDir)) varDir = Path.GetTempPath();
            Directory.CreateDirectory(varDir);
            return Path.Combine(varDir, pPrefix + "_" + varName + ".sqlite");
        }
    }

    /// <summary>Readers are the DbDataReader of System.Data.SQLite; see the subclass below for typed readers.</summary>
    public abstract class clsSqliteHandOnCommand<TConnection, TParameter, TCollection> : DbCommand
        where TConnection : clsSqliteHandOnConnection
        where TParameter : clsSqliteHandOnParameter, new()
        where TCollection : clsSqliteHandOnParameterCollection<TParameter>, new()
    {
        private readonly TCollection _Parameters = new TCollection();

        protected clsSqliteHandOnCommand() { }

        protected clsSqliteHandOnCommand(string commandText, TConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public override string CommandText { get; set; }

        public override int CommandTimeout { get; set; } = 30;

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new TConnection Connection { get; set; }

        public new TCollection Parameters => _Parameters;

        protected override DbConnection DbConnection { get => Connection; set => Connection = (TConnection)value; }

        protected override DbParameterCollection DbParameterCollection => _Parameters;

        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel() { }

        public override void Prepare() { }

        protected override DbParameter CreateDbParameter() => new TParameter();

        public override int ExecuteNonQuery()
        {
            using (var varCommand = funcCreateSqlite()) return varCommand.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            using (var varCommand = funcCreateSqlite()) return varCommand.ExecuteScalar();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // SQLite keeps the statement alive until the reader is closed.
            using (var varCommand = funcCreateSqlite()) return varCommand.ExecuteReader(behavior);
        }

        protected SQLiteCommand funcCreateSqlite()
        {
            if (Connection?._Inner == null || Connection.State != ConnectionState.Open)
                throw new InvalidOperationException("The connection is not open.");
            var varCommand = new SQLiteCommand(CommandText, Connection._Inner)
            {
                CommandTimeout = CommandTimeout,
                CommandType = CommandType,
                Transaction = DbTransaction as SQLiteTransaction
            };
            foreach (TParameter varParam in _Parameters)
            {
                // Every parameter is bound by name with its prefix trimmed. Its DbType, Size and
                // Direction are dropped, so output parameters never receive values. The real
                // clients send the declared type, and Oracle's binds by position unless BindByName
                // is set.
                varCommand.Parameters.Add(new SQLiteParameter((varParam.ParameterName ?? string.Empty).TrimStart('@', ':', '$'), varParam.Value ?? DBNull.Value));
            }
            return varCommand;
        }
    }

    /// <summary>The command whose readers are TReader, which wraps the SQLite reader.</summary>
    public abstract class clsSqliteHandOnCommand<TConnection, TParameter, TCollection, TReader> : clsSqliteHandOnCommand<TConnection, TParameter, TCollection>
        where TConnection : clsSqliteHandOnConnection
        where TParameter : clsSqliteHandOnParameter, new()
        where TCollection : clsSqliteHandOnParameterCollection<TParameter>, new()
        where TReader : clsSqliteHandOnDataReader, new()
    {
        protected clsSqliteHandOnCommand() { }

        protected clsSqliteHandOnCommand(string commandText, TConnection connection) : base(commandText, connection) { }

        public new TReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);

        public new TReader ExecuteReader(CommandBehavior behavior)
        {
            var varCommand = funcCreateSqlite();
            try { return (TReader)new TReader().funcOpen(varCommand.ExecuteReader(behavior), varCommand); }
            catch { varCommand.Dispose(); throw; }
        }

        /// <summary>
        /// The returned task is already completed because the query runs synchronously, unlike the
        /// real clients' asynchronous readers.
        /// </summary>
        public new Task<TReader> ExecuteReaderAsync() => Task.FromResult(ExecuteReader(CommandBehavior.Default));

        public new Task<TReader> ExecuteReaderAsync(CommandBehavior behavior) => Task.FromResult(ExecuteReader(behavior));

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ExecuteReader(behavior);
    }

    public abstract class clsSqliteHandOnParameter : DbParameter
    {
        public override DbType DbType { get; set; } = DbType.String;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override object Value { get; set; }
        public override void ResetDbType() => DbType = DbType.String;
    }

    public abstract class clsSqliteHandOnParameterCollection<TParameter> : DbParameterCollection
        where TParameter : clsSqliteHandOnParameter, new()
    {
        private readonly List<TParameter> _List = new List<TParameter>();

        protected TParameter funcAdd(string pName, object pValue)
        {
            var varParam = new TParameter { ParameterName = pName, Value = pValue };
            _List.Add(varParam);
            return varParam;
        }

        public override int Add(object value) { _List.Add((TParameter)value); return _List.Count - 1; }
        public override void AddRange(Array values) { foreach (var varValue in values) Add(varValue); }
        public override void Clear() => _List.Clear();
        public override bool Contains(object value) => _List.Contains(value as TParameter);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)_List).CopyTo(array, index);
        public override int Count => _List.Count;
        public override IEnumerator GetEnumerator() => _List.GetEnumerator();
        protected override DbParameter GetParameter(int index) => _List[index];
        protected override DbParameter GetParameter(string parameterName) => _List[IndexOf(parameterName)];
        public override int IndexOf(object value) => _List.IndexOf(value as TParameter);
        public override int IndexOf(string parameterName) => _List.FindIndex(p => p.ParameterName == parameterName);
        public override void Insert(int index, object value) => _List.Insert(index, (TParameter)value);
        public override void Remove(object value) => _List.Remove(value as TParameter);
        public override void RemoveAt(int index) => _List.RemoveAt(index);
        public override void RemoveAt(string parameterName) => _List.RemoveAt(IndexOf(parameterName));
        protected override void SetParameter(int index, DbParameter value) => _List[index] = (TParameter)value;
        protected override void SetParameter(string parameterName, DbParameter value) => _List[IndexOf(parameterName)] = (TParameter)value;
        public override object SyncRoot => ((ICollection)_List).SyncRoot;
    }

    /// <summary>Wraps the SQLite reader; closing it also disposes the SQLite command behind it.</summary>
    public abstract class clsSqliteHandOnDataReader : DbDataReader
    {
        private DbDataReader _Reader;
        private IDisposable _Command;

        internal clsSqliteHandOnDataReader funcOpen(DbDataReader pReader, IDisposable pCommand) { _Reader = pReader; _Command = pCommand; return this; }

        public override int Depth => _Reader.Depth;
        public override int FieldCount => _Reader.FieldCount;
        public override bool HasRows => _Reader.HasRows;
        public override bool IsClosed => _Reader.IsClosed;
        public override int RecordsAffected => _Reader.RecordsAffected;
        public override object this[int ordinal] => _Reader[ordinal];
        public override object this[string name] => _Reader[name];
        /// <summary>
        /// Closing also disposes the SQLite command made for this reader; a real provider's reader
        /// leaves its command usable after Close.
        /// </summary>
        public override void Close() { _Reader.Close(); _Command.Dispose(); }
        public override DataTable GetSchemaTable() => _Reader.GetSchemaTable();
        public override bool GetBoolean(int ordinal) => _Reader.GetBoolean(ordinal);
        public override byte GetByte(int ordinal) => _Reader.GetByte(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => _Reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => _Reader.GetChar(ordinal);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => _Reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override string GetDataTypeName(int ordinal) => _Reader.GetDataTypeName(ordinal);
        public override DateTime GetDateTime(int ordinal) => _Reader.GetDateTime(ordinal);
        public override decimal GetDecimal(int ordinal) => _Reader.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => _Reader.GetDouble(ordinal);
        public override IEnumerator GetEnumerator() => ((IEnumerable)_Reader).GetEnumerator();
        public override Type GetFieldType(int ordinal) => _Reader.GetFieldType(ordinal);
        public override float GetFloat(int ordinal) => _Reader.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => _Reader.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => _Reader.GetInt16(ordinal);
        public override int GetInt32(int ordinal) => _Reader.GetInt32(ordinal);
        public override long GetInt64(int ordinal) => _Reader.GetInt64(ordinal);
        public override string GetName(int ordinal) => _Reader.GetName(ordinal);
        public override int GetOrdinal(string name) => _Reader.GetOrdinal(name);
        public override string GetString(int ordinal) => _Reader.GetString(ordinal);
        public override object GetValue(int ordinal) => _Reader.GetValue(ordinal);
        public override int GetValues(object[] values) => _Reader.GetValues(values);
        public override bool IsDBNull(int ordinal) => _Reader.IsDBNull(ordinal);
        public override bool NextResult() => _Reader.NextResult();
        public override bool Read() => _Reader.Read();
    }
}
