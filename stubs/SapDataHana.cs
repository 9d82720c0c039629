// Stand-in for Sap.Data.Hana (the SAP HANA ADO.NET client, not served by any registry; no HANA server
// runs here). Only what clsZalnolixSapHana calls: HanaConnection, HanaCommand, HanaParameter(Collection),
// HanaDataReader. Everything hands on to System.Data.SQLite, so the engine code and Dapper run over it.
//
// Connection string -> SQLite file: the values of Server and DatabaseName (or Database), joined by "_",
// lower-cased, every character other than a letter, digit, '.', '-' or '_' turned into '_', give the
// file "hana_<name>.sqlite" (empty -> "hana_default.sqlite") in the folder named by the environment
// variable STUBS_SQLITE_DIR, else Path.GetTempPath().
// Example: "Server=hana01:30015;DatabaseName=HXE;UserName=u;Password=p" -> <dir>/hana_hana01_30015_hxe.sqlite
// Parameters are matched by name with the prefix (@ : $) ignored; their declared type is ignored.
// The wrapper itself is shared with the other database stand-ins: SqliteHandOn.cs.
using System.Data.Common;
using stubs;

namespace Sap.Data.Hana
{
    public sealed class HanaConnection : clsSqliteHandOnConnection
    {
        public HanaConnection() { }

        public HanaConnection(string connectionString) : base(connectionString) { }

        protected override DbCommand CreateDbCommand() => new HanaCommand(null, this);

        protected override string funcGetFilePath(string pConnectionString)
            => funcGetSqlitePath("hana", funcJoinValues(pConnectionString, new[] { "Server" }, new[] { "DatabaseName", "Database" }));
    }

    public sealed class HanaCommand : clsSqliteHandOnCommand<HanaConnection, HanaParameter, HanaParameterCollection, HanaDataReader>
    {
        public HanaCommand() { }

        public HanaCommand(string commandText, HanaConnection connection) : base(commandText, connection) { }
    }

    public sealed class HanaParameter : clsSqliteHandOnParameter { }

    public sealed class HanaParameterCollection : clsSqliteHandOnParameterCollection<HanaParameter>
    {
        public HanaParameter Add(string parameterName, object value) => funcAdd(parameterName, value);

        public HanaParameter AddWithValue(string parameterName, object value) => funcAdd(parameterName, value);
    }

    public sealed class HanaDataReader : clsSqliteHandOnDataReader { }
}
