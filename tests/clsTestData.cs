using System;
using System.IO;
using System.Threading.Tasks;
using data.fiscal.io;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// One data folder for the whole run (FISCALIO_DATA_FOLDER, a new temporary folder), and the
    /// default SQLite database created in it the way the monitor does on its first start.
    /// </summary>
    public static class clsTestData
    {
        public static readonly string DataFolder = funcSetDataFolder();
        private static Task<bool> _Initialized;

        private static string funcSetDataFolder()
        {
            var varFolder = Path.Combine(Path.GetTempPath(), "fiscalio-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(varFolder);
            Environment.SetEnvironmentVariable("FISCALIO_DATA_FOLDER", varFolder);
            return varFolder;
        }

        public static Task<bool> funcInitializeAsync()
        {
            lock (DataFolder)
            {
                return _Initialized ?? (_Initialized = funcCreateAsync());
            }
        }

        private static async Task<bool> funcCreateAsync()
        {
            using (var varDatabase = await new clsZalnolixFactory().funcGetClassAsync())
            {
                var varReturn = await varDatabase.funcInitializeAsync(false);
                Assert.False(varReturn.HasError, varReturn.funcGetAllMessageResult(true));
            }
            return true;
        }
    }
}
