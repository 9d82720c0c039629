/*
 * Runs the database engines that clsZalnolixFactory builds against live servers and checks the
 * page SQL each engine type produces. The three server facts share funcRunServerPathAsync: it
 * creates a fresh database from a server-level string, points the factory's profile at it, runs
 * the schema and the data classes, and finally restores the previous profile and drops the
 * database. funcRunQueriesAndBlobsAsync is shared by the Firebird test and the SQLite-backed
 * engine theory. It runs raw SQL, paging and blob calls on tables it creates itself. Tests that
 * change the factory profile or clsObjectBuffer reset those buffers afterwards, so later tests
 * start from the restored profile.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal.io;
using util.fiscal.io;
using Xunit;
using Xunit.Abstractions;

namespace tests
{
    /// <summary>
    /// The server engines through the factory: a new database, the schema, the data classes, blobs and
    /// the maintenance calls. Each server test reads its connection string (server level, no database)
    /// from an environment variable that .ci/servers.sh sets; without it the test passes with a note.
    /// </summary>
    public class EngineTests
    {
        /// <summary>
        /// Receives the notes written when a server test is skipped and the size and table counts a
        /// server run reports.
        /// </summary>
        private readonly ITestOutputHelper _Output;

        public EngineTests(ITestOutputHelper pOutput)
        {
            _Output = pOutput;
            // Fails every test in the class at construction if clsTestData.DataFolder is null; the
            // SQLite theory also uses that folder as its data directory.
            Assert.NotNull(clsTestData.DataFolder);
        }

        [Fact]
        public async Task PostgreSqlRunsTheCorePath()
        {
            // The type string selects the engine in the factory, and the variable holds a
            // server-level connection string.
            await funcRunServerPathAsync("POSTGRESQL", "FISCALIO_PG_CONSTR");
        }

        [Fact]
        public async Task MariaDbRunsTheCorePath()
        {
            // MariaDB runs under the "MYSQL" engine type, so it gets the MySQL insert and paging
            // dialect.
            await funcRunServerPathAsync("MYSQL", "FISCALIO_MYSQL_CONSTR");
        }

        [Fact]
        public async Task OdbcWithThePostgreSqlDriverRunsTheCorePath()
        {
            // Runs the ODBC engine; funcRunServerPathAsync skips the dialect check and the table
            // assertions for this type.
            await funcRunServerPathAsync("ODBCCON", "FISCALIO_ODBC_CONSTR");
        }

        /// <summary>
        /// The page SQL each engine type builds for the same filter, order, size and start; the int
        /// overloads of Oracle, SQL Anywhere and Firebird give the base's text.
        /// </summary>
        [Fact]
        public async Task PageSqlFollowsEachEngineType()
        {
            // One factory builds every engine below. Each key is split on '|' into the type and
            // the connection string, so no connection string here may contain '|'.
            var varFactory = new clsZalnolixFactory();
            var varRest = " * FROM tag WHERE Code LIKE 'E%' ORDER BY Code";
            // With size 2 and start 1, every dialect must skip one row and take two. LIMIT 2
            // OFFSET 1 becomes ROWNUM BETWEEN 2 AND 3 on SQL Server, ROWNUM <= 3 with rnum > 1 on
            // Oracle, TOP 2 START AT 2 on SYBASE and FIRST 2 SKIP 1 on Firebird.
            var varCases = new Dictionary<string, string>
            {
                { "POSTGRESQL|", "SELECT" + varRest + " LIMIT 2 OFFSET 1" },
                { "MYSQL|", "SELECT" + varRest + " LIMIT 2 OFFSET 1" },
                { "SQLLITE|", "SELECT" + varRest + " LIMIT 2 OFFSET 1" },
                { "OLEDCON|", "SELECT" + varRest + " LIMIT 2 OFFSET 1" },
                { "ODBCCON|Driver={PostgreSQL Unicode};Server=db", "SELECT" + varRest + " LIMIT 2 OFFSET 1" },
                { "ODBCCON|Driver={ODBC Driver 17 for SQL Server};Server=db", "SELECT" + varRest + " OFFSET 1 ROWS FETCH NEXT 2 ROWS ONLY " },
                { "SQLSERVER|", " WITH SQLSOURCE AS ( SELECT *, ROW_NUMBER()  OVER ( ORDER BY Code )  AS ROWNUM FROM tag WHERE Code LIKE 'E%' ) SELECT * FROM SQLSOURCE WHERE ROWNUM  BETWEEN 2 AND 3" },
                { "ORACLE|", "SELECT * FROM ( SELECT a.*, ROWNUM rnum  FROM ( SELECT * FROM tag WHERE Code LIKE 'E%' Order By Code) a WHERE ROWNUM <= 3) WHERE rnum > 1" },
                { "SYBASE|", "SELECT TOP 2  START AT 2 " + varRest },
                { "FIREBIRD|", "SELECT FIRST 2  SKIP 1 " + varRest },
                { "SAPHANA|", "SELECT" + varRest + " LIMIT 2 OFFSET 1" },
            };
            // The two ODBC cases show the ODBC engine chooses its dialect from the Driver in the
            // connection string. The PostgreSQL driver gets LIMIT/OFFSET and the SQL Server driver
            // gets OFFSET ... FETCH NEXT.
            foreach (var varCase in varCases)
            {
                var varKey = varCase.Key.Split('|');
                // Each engine is disposed after its single assertion, so no connection built for
                // one case is reused by the next.
                using (var varDatabase = await varFactory.funcGetClassAsync(varKey[0], varKey[1]))
                {
                    Assert.Equal(varCase.Value, varDatabase.funcGetSqlPage<Tag>("Code LIKE 'E%'", "Code", 2, 1));
                }
            }
            // With start 0 and an empty filter and order, SQL Server falls back to a plain TOP 2
            // with no WHERE or ORDER BY.
            Assert.Equal("SELECT TOP 2  * FROM tag", (await varFactory.funcGetClassAsync("SQLSERVER", "")).funcGetSqlPage<Tag>("", "", 2, 0));
            // Casting to the concrete class makes the compiler pick that class's own
            // funcGetSqlPage overload; each result must equal the text from the interface call
            // above.
            Assert.Equal(varCases["ORACLE|"], ((clsZalnolixOracle)await varFactory.funcGetClassAsync("ORACLE", "")).funcGetSqlPage<Tag>("Code LIKE 'E%'", "Code", 2, 1));
            Assert.Equal(varCases["SYBASE|"], ((clsZalnolixSyBase)await varFactory.funcGetClassAsync("SYBASE", "")).funcGetSqlPage<Tag>("Code LIKE 'E%'", "Code", 2, 1));
            Assert.Equal(varCases["FIREBIRD|"], ((data.zalsaria.clsZalnolixFirebird)await varFactory.funcGetClassAsync("FIREBIRD", "")).funcGetSqlPage<Tag>("Code LIKE 'E%'", "Code", 2, 1));
            Assert.Equal(varCases["SQLSERVER|"], ((clsZalnolixSqlServer)await varFactory.funcGetClassAsync("SQLSERVER", "")).funcGetSqlPage<Tag>("Code LIKE 'E%'", "Code", 2, 1));
        }

        /// <summary>
        /// Firebird's server runs, but the schema cannot be created on it (the library names a table
        /// parameter, a reserved word there), so the engine's own calls run on tables made here.
        /// </summary>
        [Fact]
        public async Task FirebirdCreatesTheDatabaseAndRunsQueriesPagingAndBlobs()
        {
            // This test takes its own server string, because Firebird names its database by file
            // path rather than by a database name given to the factory.
            var varServer = Environment.GetEnvironmentVariable("FISCALIO_FB_CONSTR");
            if (string.IsNullOrEmpty(varServer))
            {
                _Output.WriteLine("FISCALIO_FB_CONSTR is not set: FIREBIRD not exercised (see README).");
                return;
            }
            var varBuilder = new DbConnectionStringBuilder { ConnectionString = varServer };
            // The path's directory is kept and the file name is replaced with fiscalio_ plus the
            // first 8 of the GUID's 32 hex digits. Each run therefore gets a new .fdb that cannot
            // exist yet.
            varBuilder["Database"] = Path.GetDirectoryName(varBuilder["Database"].ToString()) + "/fiscalio_" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".fdb";
            var varFactory = new clsZalnolixFactory();
            using (var varDatabase = await varFactory.funcGetClassAsync("FIREBIRD", varBuilder.ConnectionString))
            {
                Assert.False(await varDatabase.funcIsZalnolixExistAsync());
                var varCreate = await varDatabase.funcCreateDataBaseAsync();
                Assert.False(varCreate.HasError, varCreate.funcGetAllMessageResult(true));
                Assert.True(await varDatabase.funcIsZalnolixExistAsync());
                // true: Firebird's own paging SQL is run here, unlike the theory below.
                await funcRunQueriesAndBlobsAsync(varDatabase, true);
            }
            // Clears pooled Firebird connections to the new file before the second engine drops
            // that database.
            FirebirdSql.Data.FirebirdClient.FbConnection.ClearAllPools();
            using (var varDatabase = await varFactory.funcGetClassAsync("FIREBIRD", varBuilder.ConnectionString))
            {
                var varDelete = await varDatabase.funcDeleteDataBaseAsync();
                Assert.False(varDelete.HasError, varDelete.funcGetAllMessageResult(true));
            }
        }

        /// <summary>
        /// No Oracle, SQL Anywhere or HANA server runs here: their clients are stand-ins over SQLite, so
        /// what runs is the engine's own code for open, execute, query and blobs.
        /// </summary>
        [Theory]
        [InlineData("ORACLE", "Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST=db)(PORT=1521)))(CONNECT_DATA=(SERVER=DEDICATED)(SID={0})));User Id=u;Password=p;")]
        [InlineData("SYBASE", "ServerName=sa01;DatabaseName={0};UID=dba;PWD=sql")]
        [InlineData("SAPHANA", "Server=hana01:30015;DatabaseName={0};UserName=u;Password=p")]
        public async Task StandInEnginesRunQueriesAndBlobs(string pType, string pConStr)
        {
            // An existing STUBS_SQLITE_DIR wins; the test data folder is only a default.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("STUBS_SQLITE_DIR")))
            {
                Environment.SetEnvironmentVariable("STUBS_SQLITE_DIR", clsTestData.DataFolder);
            }
            // {0} becomes a new database name per run, "e" followed by 8 hex digits, so separate
            // runs do not share data.
            var varConStr = string.Format(pConStr, "e" + Guid.NewGuid().ToString("N").Substring(0, 8));
            using (var varDatabase = await new clsZalnolixFactory().funcGetClassAsync(pType, varConStr))
            {
                // The engine must report the same type string it was requested with, which
                // funcRunQueriesAndBlobsAsync passes to funcGetInsertSql.
                Assert.Equal(pType, varDatabase.funcGetZalnolixType());
                var varOpen = await varDatabase.funcTestConAsync();
                Assert.False(varOpen.HasError, varOpen.funcGetAllMessageResult(true));
                await funcRunQueriesAndBlobsAsync(varDatabase, false);
            }
        }

        /// <summary>
        /// Tags written by the insert SQL the data classes use, read back (by page where the engine's
        /// paging SQL can run), and a blob inserted, found, read, replaced and read again.
        /// </summary>
        private static async Task funcRunQueriesAndBlobsAsync(intDatabase pDatabase, bool pRunPage)
        {
            // Tables are created with plain SQL so these checks do not depend on the schema
            // scripts; the column lists match Tag and the blob calls below.
            await pDatabase.funcExecuteNonQueryAsync("CREATE TABLE tag (Code VARCHAR(150) NOT NULL, Nome VARCHAR(150), Color VARCHAR(150), Synced VARCHAR(150), PRIMARY KEY (Code))");
            await pDatabase.funcExecuteNonQueryAsync("CREATE TABLE docbinary (DocName VARCHAR(150) NOT NULL, Content BLOB, PRIMARY KEY (DocName))");
            // The insert text depends on whether the engine ignores duplicates and on its type,
            // the same inputs the data classes use.
            var varInsert = clsObjectBuffer.funcGetInsertSql<Tag>(await pDatabase.funcHasIgnoreDuplicAsync(), pDatabase.funcGetZalnolixType());
            var varTags = new[] { "ENG1", "ENG2", "ENG3" }.Select(r => new Tag { Code = r, Nome = "Tag " + r }).ToList();
            // The returned count is 3, one affected row per tag in the list.
            Assert.Equal(3, await pDatabase.funcExecuteAsync(varInsert, varTags));
            // Both queries must yield ENG2 and ENG3. Paging skips ENG1 with size 2 and start 1,
            // and the fallback filters out ENG1 by comparison.
            var varSql = pRunPage ? pDatabase.funcGetSqlPage<Tag>("Code LIKE 'ENG%'", "Code", 2, 1) : "SELECT * FROM tag WHERE Code > 'ENG1' ORDER BY Code";
            var varPage = await pDatabase.funcQueryAsync<Tag>(varSql);
            Assert.Equal(new[] { "ENG2", "ENG3" }, varPage.Select(r => r.Code).ToArray());
            Assert.Equal("Tag ENG3", varPage.Last().Nome);
            // The scalar is converted because engines return COUNT(*) in different numeric types.
            Assert.Equal(3L, Convert.ToInt64(await pDatabase.funcEscalarAsync("SELECT COUNT(*) FROM tag")));

            // The bytes cycle through 0 to 250, so the reversed copy below differs from the
            // original and a replace that did not happen would fail the comparison.
            var varContent = Enumerable.Range(0, 70000).Select(r => (byte)(r % 251)).ToArray();
            Assert.False(await pDatabase.funcExistBinaryAsync("docbinary", "DocName", "nfe1.xml"));
            // Existence is checked before and after, so the insert must both return 1 and leave
            // the row findable by its key.
            Assert.Equal(1, await pDatabase.funcInsertBinaryAsync("docbinary", "DocName", "nfe1.xml", "Content", new MemoryStream(varContent)));
            Assert.True(await pDatabase.funcExistBinaryAsync("docbinary", "DocName", "nfe1.xml"));
            Assert.Equal(varContent, (await pDatabase.funcGetBinaryAsync("docbinary", "DocName", "nfe1.xml", "Content")).ToArray());
            var varChanged = Enumerable.Reverse(varContent).ToArray();
            // The update replaces the whole content; the read that follows must return the
            // reversed bytes in full.
            Assert.Equal(1, await pDatabase.funcUpdateBinaryAsync("docbinary", "DocName", "nfe1.xml", "Content", new MemoryStream(varChanged)));
            Assert.Equal(varChanged, (await pDatabase.funcGetBinaryAsync("docbinary", "DocName", "nfe1.xml", "Content")).ToArray());
        }

        /// <summary>
        /// Creates the database through the engine built from the server-level string, then points the
        /// factory's buffer at it as a chosen profile does, and puts the former buffer back afterwards.
        /// </summary>
        private async Task funcRunServerPathAsync(string pType, string pVariable)
        {
            var varServer = Environment.GetEnvironmentVariable(pVariable);
            if (string.IsNullOrEmpty(varServer))
            {
                _Output.WriteLine(pVariable + " is not set: " + pType + " not exercised (see README).");
                return;
            }
            // A random name keeps parallel or repeated runs from colliding with an existing
            // database.
            var varName = "fiscalio_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The upper-case GUID becomes the profile's identity, and funcRunDialectAsync uses it
            // to locate the profile's script file.
            var varGuid = Guid.NewGuid().ToString().ToUpper();
            var varFactory = new clsZalnolixFactory();
            // The four-argument call builds an engine from the server-level string for the new
            // name, used only to create and, at the end, drop the database.
            using (var varAdmin = await varFactory.funcGetClassAsync(pType, varServer, varName, varGuid))
            {
                Assert.False(await varAdmin.funcIsZalnolixExistAsync());
                var varCreate = await varAdmin.funcCreateDataBaseAsync();
                Assert.False(varCreate.HasError, varCreate.funcGetAllMessageResult(true));
                Assert.True(await varAdmin.funcIsZalnolixExistAsync());
            }
            // ODBC strings go through the ODBC builder so their keys and brace-quoted values such
            // as Driver={...} follow ODBC rules. Either builder then gets a Database key naming
            // the new database.
            var varBuilder = pType == "ODBCCON" ? new System.Data.Odbc.OdbcConnectionStringBuilder(varServer) : new DbConnectionStringBuilder { ConnectionString = varServer };
            varBuilder["Database"] = varName;

            // Captures the factory's current profile. Its connection string is encrypted the same
            // way as the new one so funcSetZalnolixCStr can take it back in the finally block.
            var varSaved = new ZalnolixConStrModel
            {
                ZalnolixGuid = varFactory.funcGetZalnolixGuid(),
                ZalnolixDesc = varFactory.funcGetZalnolixDesc(),
                ZalnolixType = varFactory.funcGetZalnolixType(),
                ZalnolixName = varFactory.funcGetZalnolixName(),
                ZalnolixConStr = varFactory._clsSecurity.funcEncryptTextSymetric(varFactory.funcGetZalnolixCStr(), false),
            };
            // From here the parameterless funcGetClassAsync and the data classes all work on the
            // new database.
            varFactory.funcSetZalnolixCStr(new ZalnolixConStrModel
            {
                ZalnolixGuid = varGuid,
                ZalnolixType = pType,
                ZalnolixName = varName,
                ZalnolixConStr = varFactory._clsSecurity.funcEncryptTextSymetric(varBuilder.ConnectionString, false),
            });
            // Clears clsObjectBuffer after the profile switch so nothing it built for the former
            // profile is reused.
            clsObjectBuffer.funcResetBuffer();
            try
            {
                using (var varDatabase = await varFactory.funcGetClassAsync())
                {
                    Assert.Equal(pType, varDatabase.funcGetZalnolixType());
                    // false runs initialization without the fixer script; ActionDone must be true,
                    // meaning the schema was actually created on the empty database.
                    var varInit = await varDatabase.funcInitializeAsync(false);
                    Assert.False(varInit.HasError, varInit.funcGetAllMessageResult(true));
                    Assert.True(varInit.ActionDone);
                }
                // The data classes take the factory's current profile, so they now read and write
                // the new database.
                await funcRunDataClassesAsync();
                if (pType != "ODBCCON")
                {
                    await funcRunDialectAsync(pType, varGuid);
                }
                else
                {
                    // ODBC binds named parameters by position.
                    using (var varDatabase = await varFactory.funcGetClassAsync())
                    {
                        // Nome is "Changed" because funcRunDataClassesAsync updated ENG2 earlier.
                        var varFound = await varDatabase.funcQueryAsync<Tag>("select * from tag where Code = @Code", new Dictionary<string, object> { { "Code", "ENG2" } });
                        Assert.Equal("Changed", varFound.Single().Nome);
                    }
                }
                using (var varDatabase = await varFactory.funcGetClassAsync())
                {
                    // Table names are lower-cased because engines report them in different cases.
                    var varTables = (await varDatabase.funcGetTablesAsync()).Select(r => r.TableName.ToLower()).ToList();
                    _Output.WriteLine(pType + " tables: " + varTables.Count);
                    var varSize = await varDatabase.funcGetZalnolixSizeAsync();
                    var varRows = await varDatabase.funcGetTableRowSizeAsync();
                    _Output.WriteLine(pType + " size: " + varSize + " MB, row sizes: " + varRows.Count);
                    var varReindex = await varDatabase.funcDatabaseReIndexAsync();
                    Assert.False(varReindex.HasError, varReindex.funcGetAllMessageResult(true));
                    var varShrink = await varDatabase.funcDatabaseShrinkAsync(true);
                    Assert.False(varShrink.HasError, varShrink.funcGetAllMessageResult(true));
                    // For ODBC the tables, size and row sizes are only written to the output, not
                    // asserted.
                    if (pType != "ODBCCON")
                    {
                        // The dialect table exists only because the fixer script in
                        // funcRunDialectAsync created it.
                        Assert.Contains("dialect", varTables);
                        Assert.Contains("tag", varTables);
                        Assert.Contains("docbinary", varTables);
                        Assert.True(varSize > 0);
                        Assert.Contains(varRows, r => r.TableName.ToLower() == "tag");
                    }
                }
            }
            finally
            {
                // An empty saved type means no profile was set before the test, so the buffer is
                // cleared instead of restored.
                if (string.IsNullOrEmpty(varSaved.ZalnolixType))
                {
                    varFactory.funcClearBuffer();
                }
                else
                {
                    varFactory.funcSetZalnolixCStr(varSaved);
                }
                // After the profile is restored, the object, tag and access buffers are reset and
                // access reloaded, so no cached data from the dropped database survives.
                clsObjectBuffer.funcResetBuffer();
                await new clsDataTag().funcResetBufferAsync();
                await new clsDataAuthAccess().funcResetBufferAsync();
                await new clsDataAuthAccess().funcReloadAccessAsync();
            }
            // Clears pooled Npgsql connections before the database is dropped.
            Npgsql.NpgsqlConnection.ClearAllPools();
            using (var varAdmin = await varFactory.funcGetClassAsync(pType, varServer, varName, varGuid))
            {
                // Dropping runs on a new server-level engine, since the profile no longer points
                // at this database. The last assertion checks it is really gone.
                var varDelete = await varAdmin.funcDeleteDataBaseAsync();
                Assert.False(varDelete.HasError, varDelete.funcGetAllMessageResult(true));
                Assert.False(await varAdmin.funcIsZalnolixExistAsync());
            }
        }

        /// <summary>
        /// What each engine rewrites: the script tokens and identifiers of funcReplace (a fixer script in
        /// the profile's folder, run by funcInitializeAsync: the table is made only if the rewritten checks
        /// find tag and no dialect), the insert that ignores duplicates, and on PostgreSQL the sum of the
        /// text column valor that funcSqlReplace casts to a decimal.
        /// </summary>
        private async Task funcRunDialectAsync(string pType, string pGuid)
        {
            // The script is written to the path the file manager gives for this profile's GUID,
            // where funcInitializeAsync(true, true) reads it.
            File.WriteAllText(new clsFileManager().funcGetSqlScriptFilePath(pGuid), "<records><record>"
                + "<check_global type=\"true\">SELECT table_name FROM information_schema.tables WHERE table_schema = '##DBANAME##' and table_name = 'tag'</check_global>"
                + "<check01_global>SELECT table_name FROM information_schema.tables WHERE table_schema = '##DBANAME##' and table_name = 'dialect'</check01_global>"
                + "<check02 type=\"true\">SELECT code FROM tag WHERE 1 #LT# 2 AND 2 #MAIOR_OU_IGUAL# 2</check02>"
                + "<sqlst_global>CREATE TABLE 'Dialect' (Code VARCHAR(10) NOT NULL, PRIMARY KEY (Code))</sqlst_global>"
                + "</record></records>");
            using (var varDatabase = await new clsZalnolixFactory().funcGetClassAsync())
            {
                // The second true runs the fixer script written above against the current
                // profile's database.
                var varFixer = await varDatabase.funcInitializeAsync(true, true);
                Assert.False(varFixer.HasError, varFixer.funcGetAllMessageResult(true));
                // Reset so the insert SQL below is built for this engine rather than taken from an
                // earlier build.
                clsObjectBuffer.funcResetBuffer();
                var varInsert = clsObjectBuffer.funcGetInsertSql<Tag>(await varDatabase.funcHasIgnoreDuplicAsync(), pType);
                // Of these engine types only MYSQL starts with INSERT IGNORE and only POSTGRESQL
                // ends with ON CONFLICT DO NOTHING; MariaDB runs as MYSQL here.
                Assert.Equal(pType == "MYSQL", varInsert.StartsWith("INSERT IGNORE INTO tag"));
                Assert.Equal(pType == "POSTGRESQL", varInsert.EndsWith(" ON CONFLICT DO NOTHING"));
            }
            // The sum over the text column valor is checked on PostgreSQL only.
            if (pType != "POSTGRESQL")
            {
                return;
            }
            var varDataDoc = new clsDataDoc();
            // The values use a comma as decimal separator; 150,00 plus 49,50 must sum to 199.5.
            foreach (var varValue in new[] { "150,00", "49,50" })
            {
                // The key varies with the value's length plus 1000: "150,00" gives 1006 and
                // "49,50" gives 1005, so the two documents get different keys.
                var varDocument = varDataDoc.funcGetDocFromKey("12345678000195", "352401123456780001955500100000" + (varValue.Length + 1000) + "1000012345");
                varDocument.Valor = varValue;
                await varDataDoc.funcInsertAsync(varDocument);
            }
            // Single() requires both documents to fall in one Filial group.
            var varSum = await varDataDoc.funcGetListByFullSqlAsync("SELECT Filial, sum(document.valor) AS Valor FROM document GROUP BY Filial", 0);
            // The summed text is parsed with the invariant culture, so the result must come back
            // with a point separator.
            Assert.Equal(199.5m, decimal.Parse(varSum.Single().Valor, System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A tag written, read, changed, listed by page and deleted, and a document stored as a blob, read
        /// back, replaced and deleted, all through the data classes on the factory's current database.
        /// </summary>
        private async Task funcRunDataClassesAsync()
        {
            var varDataTag = new clsDataTag();
            // Resetting first keeps cached tags from an earlier run or profile from answering the
            // reads below.
            await varDataTag.funcResetBufferAsync();
            foreach (var varCode in new[] { "ENG1", "ENG2", "ENG3" })
            {
                await varDataTag.funcInsertAsync(new Tag { Code = varCode, Nome = "Tag " + varCode, Color = "Blue" });
            }
            var varTag = await varDataTag.funcGetItemByKeyAsync("ENG2");
            Assert.Equal("Tag ENG2", varTag.Nome);
            varTag.Nome = "Changed";
            await varDataTag.funcUpdateAsync(varTag);
            // The cache is reset before the read so the changed name must come from the database.
            await varDataTag.funcResetBufferAsync();
            Assert.Equal("Changed", (await varDataTag.funcGetItemByKeyAsync("ENG2")).Nome);
            // Inserting an existing code must not throw and must keep the stored row; the next
            // line checks Nome is still "Tag ENG3".
            await varDataTag.funcInsertAsync(new Tag { Code = "ENG3", Nome = "Duplicate" });
            Assert.Equal("Tag ENG3", (await varDataTag.funcGetByFilterAsync("Code = 'ENG3'")).Single().Nome);
            // Size 2 from start 1 over ENG1 to ENG3 returns ENG2 and ENG3.
            var varPage = await varDataTag.funcGetByFilterAsync("Code LIKE 'ENG%'", "Code", 2, 1);
            Assert.Equal(new[] { "ENG2", "ENG3" }, varPage.Select(r => r.Code).ToArray());
            // Delete reports one affected row, and the key is then not found, returning null.
            Assert.Equal(1, await varDataTag.funcDeleteAsync(new Tag { Code = "ENG1" }));
            Assert.Null(await varDataTag.funcGetItemByKeyAsync("ENG1"));

            var varDataDocBinary = new clsDataDocBinary();
            var varContent = Enumerable.Range(0, 70000).Select(r => (byte)(r % 251)).ToArray();
            Assert.Equal(1, await varDataDocBinary.funcPutAsync("NFe123.xml", new MemoryStream(varContent)));
            using (var varRead = await varDataDocBinary.funcGetAsync("NFe123.xml"))
            {
                Assert.Equal(varContent, varRead.ToArray());
            }
            var varChanged = Enumerable.Reverse(varContent).ToArray();
            // A new instance puts the same name again; the 1 and the read that follows show the
            // second put replaces the content.
            Assert.Equal(1, await new clsDataDocBinary().funcPutAsync("NFe123.xml", new MemoryStream(varChanged)));
            using (var varRead = await varDataDocBinary.funcGetAsync("NFe123.xml"))
            {
                Assert.Equal(varChanged, varRead.ToArray());
            }
            // The name differs only in case from the stored one, yet one row is deleted, so the
            // lookup matches it regardless of case.
            Assert.Equal(1, await varDataDocBinary.funcDeleteAsync("nfe123.xml"));
            // After deletion funcGetAsync returns an empty stream, length 0, not null.
            Assert.Equal(0, (await varDataDocBinary.funcGetAsync("NFe123.xml")).Length);
        }
    }
}
