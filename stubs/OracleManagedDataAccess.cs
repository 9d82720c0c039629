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
// The wrapper itself is shared with the other database stand-ins: SqliteHandOn.cs.
using System.Data.Common;
using System.Text.RegularExpressions;
using stubs;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleConnection : clsSqliteHandOnConnection
    {
        public OracleConnection() { }

        public OracleConnection(string connectionString) : base(connectionString) { }

        protected override DbCommand CreateDbCommand() => new OracleCommand(null, this);

        protected override string funcGetFilePath(string pConnectionString)
        {
            var varBuilder = new DbConnectionStringBuilder { ConnectionString = pConnectionString ?? string.Empty };
            var varSource = varBuilder.TryGetValue("Data Source", out object varValue) ? (varValue?.ToString() ?? string.Empty).Trim() : string.Empty;
            var varMatch = Regex.Match(varSource, @"\((?:SERVICE_NAME|SID)\s*=\s*([^)]*)\)", RegexOptions.IgnoreCase);
            if (varMatch.Success) varSource = varMatch.Groups[1].Value.Trim();
            else if (varSource.Contains("/")) varSource = varSource.Substring(varSource.LastIndexOf('/') + 1);
            return funcGetSqlitePath("oracle", varSource);
        }
    }

    public sealed class OracleCommand : clsSqliteHandOnCommand<OracleConnection, OracleParameter, OracleParameterCollection>
    {
        public OracleCommand() { }

        public OracleCommand(string commandText, OracleConnection connection) : base(commandText, connection) { }

        public bool BindByName { get; set; }
    }

    public sealed class OracleParameter : clsSqliteHandOnParameter { }

    public sealed class OracleParameterCollection : clsSqliteHandOnParameterCollection<OracleParameter>
    {
        public OracleParameter Add(string parameterName, object value) => funcAdd(parameterName, value);
    }
}
