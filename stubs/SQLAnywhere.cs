// Stand-in for iAnywhere.Data.SQLAnywhere (the SAP SQL Anywhere / Sybase ADO.NET client, not served by any
// registry; no such server runs here). Only what clsZalnolixSyBase calls, plus SADbType, which
// clsZalnolixSapHana also uses: SAConnection, SACommand, SAParameter(Collection), SADataReader, SADbType.
// Everything hands on to System.Data.SQLite, so the engine code and Dapper run over it.
//
// Connection string -> SQLite file: the values of ServerName (or ENG, Host, Server) and DatabaseName (or DBN,
// Database), joined by "_", lower-cased, every character other than a letter, digit, '.', '-' or '_' turned
// into '_', give the file "sybase_<name>.sqlite" (empty -> "sybase_default.sqlite") in the folder named by
// the environment variable STUBS_SQLITE_DIR, else Path.GetTempPath().
// Example: "ServerName=sa01;DatabaseName=Fiscal;UID=dba;PWD=sql" -> <dir>/sybase_sa01_fiscal.sqlite
// Parameters are matched by name with the prefix (@ : $) ignored; their declared SADbType is ignored.
// The wrapper itself is shared with the other database stand-ins: SqliteHandOn.cs.
using System.Data.Common;
using stubs;

namespace iAnywhere.Data.SQLAnywhere
{
    public sealed class SAConnection : clsSqliteHandOnConnection
    {
        public SAConnection() { }

        public SAConnection(string connectionString) : base(connectionString) { }

        protected override DbCommand CreateDbCommand() => new SACommand(null, this);

        protected override string funcGetFilePath(string pConnectionString)
            => funcGetSqlitePath("sybase", funcJoinValues(pConnectionString, new[] { "ServerName", "ENG", "Host", "Server" }, new[] { "DatabaseName", "DBN", "Database" }));
    }

    public sealed class SACommand : clsSqliteHandOnCommand<SAConnection, SAParameter, SAParameterCollection, SADataReader>
    {
        public SACommand() { }

        public SACommand(string commandText, SAConnection connection) : base(commandText, connection) { }
    }

    /// <summary>The members the engines name; SQLite is typeless, so the type is not passed on.</summary>
    public enum SADbType
    {
        NChar,
        VarChar
    }

    public sealed class SAParameter : clsSqliteHandOnParameter { }

    public sealed class SAParameterCollection : clsSqliteHandOnParameterCollection<SAParameter>
    {
        public SAParameter Add(string parameterName, SADbType saDbType) => funcAdd(parameterName, null);

        public SAParameter AddWithValue(string parameterName, object value) => funcAdd(parameterName, value);
    }

    public sealed class SADataReader : clsSqliteHandOnDataReader { }
}
