// Stand-in for Oracle.ManagedDataAccess.Client (Oracle's managed ADO.NET client; no Oracle server runs here).
// Only what clsZalnolixOracle calls: OracleConnection, OracleCommand (with BindByName), OracleParameter,
// OracleParameterCollection.Add(name, value). Readers are the DbDataReader of System.Data.SQLite, to which
// everything hands on, so the engine code and Dapper run over it.
//
// Connection string -> SQLite file: from "Data Source" the database is taken: SERVICE_NAME or SID of a
// (DESCRIPTION=...) descriptor, the part after '/' of host:port/service, else the whole value (a TNS alias);
// lower-cased, every character other than a letter, digit, '.', '-' or '_' turned into '_', it gives the
// file "oracle_<name>.sqlite" (empty -> "oracle_default.sqlite") in the folder named by the environment
// variable STUBS_SQLITE_DIR, else Path.GetTempPath(). User Id and Password are ignored.
// Example: "Data Source=(DESCRIPTION=...(CONNECT_DATA=(SERVER=DEDICATED)(SID=ORCL)));User Id=u;Password=p"
//   -> <dir>/oracle_orcl.sqlite
// Parameters are always matched by name with the prefix (: @ $) ignored, whatever BindByName says.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Text.RegularExpressions;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleConnection : DbConnection
    {
        internal SQLiteConnection _Inner;
        private string _FilePath = string.Empty;

        public OracleConnection() { }

        public OracleConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString { get; set; } = string.Empty;

        public override string Database => Path.GetFileNameWithoutExtension(_FilePath);

        public override string DataSource => _FilePath;

        public override string ServerVersion => _Inner?.ServerVersion ?? string.Empty;

        public override ConnectionState State => _Inner?.State ?? ConnectionState.Closed;

        public override void Open()
        {
            if (State == ConnectionState.Open) throw new InvalidOperationException("The connection is already open.");
            _FilePath = funcGetFilePath(ConnectionString);
            _Inner?.Dispose();
            _Inner = new SQLiteConnection("Data Source=" + _FilePath);
            _Inner.Open();
        }

        public override void Close() => _Inner?.Close();

        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => _Inner.BeginTransaction(isolationLevel);

        protected override DbCommand CreateDbCommand() => new OracleCommand(null, this);

        protected override void Dispose(bool disposing)
        {
            if (disposing) { _Inner?.Dispose(); _Inner = null; }
            base.Dispose(disposing);
        }

        private static string funcGetFilePath(string pConnectionString)
        {
            var varBuilder = new DbConnectionStringBuilder { ConnectionString = pConnectionString ?? string.Empty };
            var varSource = varBuilder.TryGetValue("Data Source", out object varValue) ? (varValue?.ToString() ?? string.Empty).Trim() : string.Empty;
            var varMatch = Regex.Match(varSource, @"\((?:SERVICE_NAME|SID)\s*=\s*([^)]*)\)", RegexOptions.IgnoreCase);
            if (varMatch.Success) varSource = varMatch.Groups[1].Value.Trim();
            else if (varSource.Contains("/")) varSource = varSource.Substring(varSource.LastIndexOf('/') + 1);
            var varName = Regex.Replace(varSource.ToLowerInvariant(), @"[^a-z0-9._-]", "_");
            if (varName.Length == 0) varName = "default";
            var varDir = Environment.GetEnvironmentVariable("STUBS_SQLITE_DIR");
            if (string.IsNullOrEmpty(varDir)) varDir = Path.GetTempPath();
            Directory.CreateDirectory(varDir);
            return Path.Combine(varDir, "oracle_" + varName + ".sqlite");
        }
    }

    public sealed class OracleCommand : DbCommand
    {
        private readonly OracleParameterCollection _Parameters = new OracleParameterCollection();

        public OracleCommand() { }

        public OracleCommand(string commandText, OracleConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public override string CommandText { get; set; }

        public override int CommandTimeout { get; set; } = 30;

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public bool BindByName { get; set; }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new OracleConnection Connection { get; set; }

        public new OracleParameterCollection Parameters => _Parameters;

        protected override DbConnection DbConnection { get => Connection; set => Connection = (OracleConnection)value; }

        protected override DbParameterCollection DbParameterCollection => _Parameters;

        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel() { }

        public override void Prepare() { }

        protected override DbParameter CreateDbParameter() => new OracleParameter();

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

        private SQLiteCommand funcCreateSqlite()
        {
            if (Connection?._Inner == null || Connection.State != ConnectionState.Open)
                throw new InvalidOperationException("The connection is not open.");
            var varCommand = new SQLiteCommand(CommandText, Connection._Inner)
            {
                CommandTimeout = CommandTimeout,
                CommandType = CommandType,
                Transaction = DbTransaction as SQLiteTransaction
            };
            foreach (OracleParameter varParam in _Parameters)
            {
                varCommand.Parameters.Add(new SQLiteParameter((varParam.ParameterName ?? string.Empty).TrimStart('@', ':', '$'), varParam.Value ?? DBNull.Value));
            }
            return varCommand;
        }
    }

    public sealed class OracleParameter : DbParameter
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

    public sealed class OracleParameterCollection : DbParameterCollection
    {
        private readonly List<OracleParameter> _List = new List<OracleParameter>();

        public OracleParameter Add(string parameterName, object value)
        {
            var varParam = new OracleParameter { ParameterName = parameterName, Value = value };
            _List.Add(varParam);
            return varParam;
        }

        public override int Add(object value) { _List.Add((OracleParameter)value); return _List.Count - 1; }
        public override void AddRange(Array values) { foreach (var varValue in values) Add(varValue); }
        public override void Clear() => _List.Clear();
        public override bool Contains(object value) => _List.Contains(value as OracleParameter);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)_List).CopyTo(array, index);
        public override int Count => _List.Count;
        public override IEnumerator GetEnumerator() => _List.GetEnumerator();
        protected override DbParameter GetParameter(int index) => _List[index];
        protected override DbParameter GetParameter(string parameterName) => _List[IndexOf(parameterName)];
        public override int IndexOf(object value) => _List.IndexOf(value as OracleParameter);
        public override int IndexOf(string parameterName) => _List.FindIndex(p => p.ParameterName == parameterName);
        public override void Insert(int index, object value) => _List.Insert(index, (OracleParameter)value);
        public override void Remove(object value) => _List.Remove(value as OracleParameter);
        public override void RemoveAt(int index) => _List.RemoveAt(index);
        public override void RemoveAt(string parameterName) => _List.RemoveAt(IndexOf(parameterName));
        protected override void SetParameter(int index, DbParameter value) => _List[index] = (OracleParameter)value;
        protected override void SetParameter(string parameterName, DbParameter value) => _List[IndexOf(parameterName)] = (OracleParameter)value;
        public override object SyncRoot => ((ICollection)_List).SyncRoot;
    }
}
