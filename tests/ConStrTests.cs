using System.IO;
using System.Linq;
using data.fiscal.io;
using util.fiscal.io;
using Xunit;

namespace tests
{
    public class ConStrTests
    {
        public ConStrTests()
        {
            // The shared database is opened first, so the profile this test saves does not become the run's database.
            clsTestData.funcInitializeAsync().Wait();
        }

        [Fact]
        public void SavedProfileLoadsBackEqualAndFileHidesConnectionString()
        {
            var varConStr = new clsZalnolixConStr();
            var varFile = new clsFileManager().funcGetZalnolixConfigFile();
            var varSaved = File.ReadAllText(varFile);
            try
            {
                var varPlain = "Host=db.example;Database=fiscal;Username=monitor;Password=s3cret";
                var varConfig = new Configuration
                {
                    ZalnolixDesc = "Servidor",
                    ZalnolixType = "POSTGRESQL",
                    ZalnolixName = "fiscal",
                    ZalnolixServer = "db.example",
                    ZalnolixPort = "5432",
                    ZalnolixUserId = "monitor",
                    ZalnolixPassword = new clsSecurity().funcEncryptTextSymetric("s3cret", false),
                };
                Assert.False(varConStr.funcResetZalnolixConfigBuffer().HasError);
                Assert.False(varConStr.funcSaveZalnolixConfigBuffer(varConfig, varPlain, false).HasError);

                var varLoaded = varConStr.funcLoadZalnolixConfigBuffer().Single(r => r.ZalnolixName == "fiscal");
                Assert.Equal("POSTGRESQL", varLoaded.ZalnolixType);
                Assert.Equal("db.example", varLoaded.ZalnolixServer);
                Assert.Equal("monitor", varLoaded.ZalnolixUserId);
                Assert.Equal("s3cret", varLoaded.ZalnolixPassword);
                Assert.Equal(varPlain, new clsSecurity().funcDecryptSymetric(varLoaded.ZalnolixConStr, false));

                var varFileText = File.ReadAllText(varFile);
                Assert.DoesNotContain("s3cret", varFileText);
                Assert.DoesNotContain("Host=db.example", varFileText);

                // A file this user cannot read is left as it is, not replaced by the one profile saved.
                File.WriteAllText(varFile, "{" + varFileText);
                Assert.True(varConStr.funcSaveZalnolixConfigBuffer(varConfig, varPlain, false).HasError);
                Assert.Equal("{" + varFileText, File.ReadAllText(varFile));
            }
            finally
            {
                // The run's own SQLite profile comes back for the tests after this one.
                File.WriteAllText(varFile, varSaved);
            }
        }
    }
}
