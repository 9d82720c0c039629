using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal.io;
using Xunit;

namespace tests
{
    /// <summary>The task queue and its due time; batches, scans and scanned serials.</summary>
    public class TaskBatchJobsTests
    {
        private static string funcDate(double pMinutes)
        {
            return DateTime.Now.AddMinutes(pMinutes).ToString("yyyy-MM-ddTHH:mm:sszzz");
        }

        [Fact]
        public async Task TasksAreQueuedListedSetRunningTotalledAndDeleted()
        {
            await clsTestData.funcInitializeAsync();
            var varDao = new clsDataTaskAction();
            await varDao.funcDeletePendentAsync();
            var varLocal = new TaskAction { Action = "BAIXAR-XML", DocType = "NFE", DocKey = "K1", Machine = Environment.MachineName, BatchNum = "B7", NextRun = funcDate(-5) };
            var varServer = new TaskAction { Action = "MANIFESTAR", DocType = "NFE", DocKey = "K2", BatchNum = "B7", Message = new string('m', 300) };
            var varSystem = new TaskAction { Action = "LIMPEZA", DocType = "SYS", SystemAct = "X", BatchNum = "B7", NextRun = funcDate(60) };
            foreach (var varTask in new[] { varLocal, varServer, varSystem })
                Assert.Equal(1, await varDao.funcInsertAsync(varTask));

            var varServerRead = await varDao.funcGetItemByKeyAsync("", "MANIFESTAR", "NFE", "K2", "", "");
            Assert.Equal(varServer.TaskId, varServerRead.TaskId);
            Assert.Equal(245, varServerRead.Message.Length);
            Assert.Equal(new[] { "K2", "K1" }, (await varDao.funcGetPendListLocalAsync(clsDataTaskAction.enProcType.ProcUser, false)).Select(r => r.DocKey));
            Assert.Equal("K1", (await varDao.funcGetPendListLocalAsync(clsDataTaskAction.enProcType.ProcUser, true)).Single().DocKey);
            Assert.Equal("K2", (await varDao.funcGetByFilterAsync(varDao.funcGetSqlPendServer(clsDataTaskAction.enProcType.ProcUser))).Single().DocKey);
            Assert.Equal("K2", (await varDao.funcGetByFilterAsync(varDao.funcGetSqlPendServer("MANIFESTAR", "NFE", "K2,K3"))).Single().DocKey);
            var varSystemList = await varDao.funcGetPendListAsync(clsDataTaskAction.enProcType.ProcSyst);
            Assert.Equal("LIMPEZA", varSystemList.Single().Action);

            var varAll = await varDao.funcGetByFilterAsync("BatchNum = 'B7'");
            Assert.False((await varDao.funcSetAsRunningAsync(varAll)).HasError);
            var varTotal = await varDao.funcGetTotalAsync("B7");
            Assert.Equal(new long[] { 3, 1, 2 }, new[] { varTotal.TotGeral, varTotal.PLANNED, varTotal.RUNNING });
            Assert.Equal(2, await varDao.funcIsActiveAsync("NFE"));

            Assert.Equal(1, await varDao.funcDeleteByKeyAsync(varServer));
            Assert.Equal(1, await varDao.funcDeleteAsync("BAIXAR-XML", "NFE", "K1"));
            Assert.Equal(1, await varDao.funcDeleteByBatchNumAsync("B7"));
            Assert.Equal(0, await varDao.funcIsActiveAsync("SYS"));
        }

        [Fact]
        public void TaskIsDueWhenNextRunIsEmptyOrPast()
        {
            var varEmpty = new TaskAction();
            Assert.True(varEmpty.funcIsTimeToRun());
            Assert.False(string.IsNullOrEmpty(varEmpty.NextRun));
            Assert.True(new TaskAction { NextRun = funcDate(-1) }.funcIsTimeToRun());
            Assert.False(new TaskAction { NextRun = funcDate(10) }.funcIsTimeToRun());
            Assert.False(new TaskAction { NextRun = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd") }.funcIsTimeToRun());
        }
    }
}
