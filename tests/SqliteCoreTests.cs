/*
 * Each test first runs clsTestData.funcInitializeAsync and then uses the data classes against the
 * local SQLite database. One test collects every mapped entity by reflection and checks each has a
 * table, another stores and reads back a byte array, and the last pages a filtered, ordered query.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal.io;
using Xunit;

namespace tests
{
    /// <summary>
    /// The library's core path on a fresh machine: the factory gives the local SQLite engine, the schema
    /// holds every mapped table, blobs and pages come back as stored.
    /// </summary>
    public class SqliteCoreTests
    {
        [Fact]
        public async Task FactoryGivesSqliteWithATableForEveryMappedEntity()
        {
            await clsTestData.funcInitializeAsync();
            // Takes each concrete class whose direct base is clsAbsDataAccess<T>, keeps T unless
            // it is object, and lower-cases the names to compare with table names.
            var varMapped = typeof(clsDataTag).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && t.BaseType != null && t.BaseType.IsGenericType
                    && t.BaseType.GetGenericTypeDefinition() == typeof(clsAbsDataAccess<>))
                .Select(t => t.BaseType.GetGenericArguments()[0])
                .Where(t => t != typeof(object))
                .Select(t => t.Name.ToLower()).Distinct().ToList();
            using (var varDatabase = await new clsZalnolixFactory().funcGetClassAsync())
            {
                Assert.Equal("SQLLITE", varDatabase.funcGetZalnolixType());
                Assert.True(File.Exists(Path.Combine(clsTestData.DataFolder, "zalsariadba.db")));
                var varTables = (await varDatabase.funcGetTablesAsync()).Select(t => t.TableName.ToLower()).ToList();
                // Except leaves mapped names that have no table, so an empty result means all
                // exist; extra tables are allowed.
                Assert.Empty(varMapped.Except(varTables));
                // A second start finds the script done and runs nothing.
                Assert.False((await varDatabase.funcInitializeAsync(false)).ActionDone);
            }
        }

        [Fact]
        public async Task DocBinaryGivesBackTheBytesStored()
        {
            await clsTestData.funcInitializeAsync();
            // i * 7 wraps when cast to byte (i = 40 gives 280, stored as 24), so the 3000 bytes
            // are not a constant value.
            var varBytes = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
            var varDocBinary = new clsDataDocBinary();
            await varDocBinary.funcPutAsync("nota-binaria.xml", new MemoryStream(varBytes));
            using (var varStream = await varDocBinary.funcGetAsync("nota-binaria.xml"))
            {
                Assert.Equal(varBytes, varStream.ToArray());
            }
        }

        [Fact]
        public async Task FilterWithPageSizeReturnsThatPage()
        {
            await clsTestData.funcInitializeAsync();
            var varDataTag = new clsDataTag();
            foreach (var varCode in new[] { "PG1", "PG2", "PG3", "PG4", "PG5" })
            {
                await varDataTag.funcInsertAsync(new Tag { Code = varCode, Nome = "Tag " + varCode });
            }
            // Five PG rows ordered by Code, with both paging numbers 2, are expected to give rows
            // three and four, PG3 and PG4.
            var varPage = await varDataTag.funcGetByFilterAsync("Code like 'PG%'", "Code", 2, 2);
            Assert.Equal(new[] { "PG3", "PG4" }, varPage.Select(r => r.Code));
        }
    }
}
