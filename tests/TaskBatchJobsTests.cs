/*
 * Inserts rows through the data classes into the initialized test database, then checks listing
 * filters, totals, stored length limits, lookups by key and deletes. Task due-time checks on
 * funcIsTimeToRun run without the database. Each database test calls
 * clsTestData.funcInitializeAsync first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal.io;
using Xunit;

namespace tests
{
    /// <summary>The task queue and its due time; batches, scans, outgoing scan heads and SAT serials.</summary>
    public class TaskBatchJobsTests
    {
        /// <summary>
        /// Gives a time offset from now, with its zone offset; -5 means five minutes ago.
        /// </summary>
        private static string funcDate(double pMinutes) => DateTime.Now.AddMinutes(pMinutes).ToString("yyyy-MM-ddTHH:mm:sszzz");

        [Fact]
        public async Task TasksAreQueuedListedSetRunningTotalledAndDeleted()
        {
            await clsTestData.funcInitializeAsync();
            var varDao = new clsDataTaskAction();
            // Deletes pending tasks first, so the lists asserted below hold only the three tasks
            // inserted here.
            await varDao.funcDeletePendentAsync();
            await varDao.funcInsertAsync(new TaskAction { Action = "A1", DocType = "NFE", DocKey = "K1", Machine = Environment.MachineName, BatchNum = "B7", NextRun = funcDate(-5) });
            // A2 has no Machine and no NextRun, and its 300-character message tests the stored
            // length limit.
            var varServer = new TaskAction { Action = "A2", DocType = "NFE", DocKey = "K2", BatchNum = "B7", Message = new string('m', 300) };
            await varDao.funcInsertAsync(varServer);
            await varDao.funcInsertAsync(new TaskAction { Action = "A3", DocType = "SYS", SystemAct = "X", BatchNum = "B7", NextRun = funcDate(60) });

            // The 300-character message comes back cut to 245 characters.
            Assert.Equal(245, (await varDao.funcGetItemByKeyAsync("", "A2", "NFE", "K2", "", "")).Message.Length);
            // With the flag false both NFE tasks are listed, K2 first; with true only K1, the task
            // carrying this machine's name, comes back, and the SYS task A3 shows in neither.
            Assert.Equal(new[] { "K2", "K1" }, (await varDao.funcGetPendListLocalAsync(clsDataTaskAction.enProcType.ProcUser, false)).Select(r => r.DocKey));
            Assert.Equal("K1", (await varDao.funcGetPendListLocalAsync(clsDataTaskAction.enProcType.ProcUser, true)).Single().DocKey);
            // The server pending query matches only K2, the task with no machine.
            Assert.Equal("K2", (await varDao.funcGetByFilterAsync(varDao.funcGetSqlPendServer(clsDataTaskAction.enProcType.ProcUser))).Single().DocKey);

            Assert.False((await varDao.funcSetAsRunningAsync(await varDao.funcGetByFilterAsync("BatchNum = 'B7'"))).HasError);
            var varTotal = await varDao.funcGetTotalAsync("B7");
            // After marking the batch running, B7 counts 3 rows: 1 still planned and 2 running.
            Assert.Equal(new long[] { 3, 1, 2 }, new[] { varTotal.TotGeral, varTotal.PLANNED, varTotal.RUNNING });
            Assert.Equal(1, await varDao.funcDeleteByKeyAsync(varServer));
            // Deleting A2 by key removes one row, so the batch delete finds the remaining two.
            Assert.Equal(2, await varDao.funcDeleteByBatchNumAsync("B7"));
        }

        [Fact]
        public void TaskIsDueWhenNextRunIsEmptyOrPast()
        {
            var varEmpty = new TaskAction();
            // An empty NextRun counts as due, and the check fills NextRun in.
            Assert.True(varEmpty.funcIsTimeToRun());
            Assert.NotNull(varEmpty.NextRun);
            Assert.True(new TaskAction { NextRun = funcDate(-1) }.funcIsTimeToRun());
            Assert.False(new TaskAction { NextRun = funcDate(10) }.funcIsTimeToRun());
            // A date-only value for tomorrow is also read as a future time and not due.
            Assert.False(new TaskAction { NextRun = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd") }.funcIsTimeToRun());
        }

        [Fact]
        public async Task BatchesAndScansAreListedByStatusAndReleased()
        {
            await clsTestData.funcInitializeAsync();
            var varHeadDao = new clsDataBatchHead();
            await varHeadDao.funcInsertAsync(new BatchHead { BthAction = "CONSULTA", BthStatus = "PLANNED" });
            var varApi = await varHeadDao.funcInsertAsync(new BatchHead { BthAction = "DOWNLOAD-XML-AUT", BthStatus = "RUNNING" });
            // Only the DOWNLOAD-XML-AUT head is open on the API server; the CONSULTA head is not.
            Assert.Equal(varApi.BthId, (await varHeadDao.funcGetListOpenAsync(clsDataBatchHead.enApiServer.OnApiServer)).Single().BthId);
            var varItemDao = new clsDataBatchItem();
            await varItemDao.funcInsertAsync(new BatchItem { BtiBatch = varApi.BthId, BtiDocKey = "K1", BtiStatus = "FINISHED" });
            await varItemDao.funcInsertAsync(new BatchItem { BtiBatch = varApi.BthId, BtiDocKey = "K2", BtiStatus = "FINERROR" });
            var varTotal = await varItemDao.funcGetTotalAsync(varApi.BthId);
            // Both items count as finished (FINISHED and FINERROR), and one of them as an error.
            Assert.Equal(new long[] { 2, 2, 1 }, new[] { varTotal.TotGeral, varTotal.TotFinsh, varTotal.TotError });
            Assert.DoesNotContain(await varHeadDao.funcGetFinishedErrorAsync(clsDataBatchHead.enApiServer.OnAllPlaces), r => r.BthStatus == "PLANNED");
            Assert.True(await varHeadDao.funcExistAsync(varApi.BthId));
            // Releasing with the batch's items and 10 returns 1 and removes the head.
            Assert.Equal(1, await varHeadDao.funcReleaseAsync(await varItemDao.funcGetListByBatchAsync(varApi.BthId), 10));
            Assert.False(await varHeadDao.funcExistAsync(varApi.BthId));

            var varScanDao = new clsDataBatchScan();
            await varScanDao.funcInsertAsync(new BatchScan { BtsId = "S1", BtsComIdnt = "F1", BtsBeginDate = "B", BtsEndDate = "E", BtsDocType = "NFE", BtsStDate = "2024-02-01" });
            Assert.Equal("S1", (await varScanDao.funcGetItemByBatchScanAsync(new BatchScan { BtsComIdnt = "F1", BtsBeginDate = "B", BtsEndDate = "E", BtsDocType = "NFE" })).BtsId);
            // The scan's start date lies inside the released range, so none are left.
            await varScanDao.funcReleaseAsync("2024-02-01", "2024-02-28");
            Assert.Equal(0, await varScanDao.funcGetTotalAsync());
            var varMasterDao = new clsDataDFeMaster();
            await varMasterDao.funcInsertAsync(new DFeMaster { dmId = "M1", dmState = "SP", dmType = "NFE", dmIdent = "F1", dmCert = "C1" });
            Assert.Equal("M1", (await varMasterDao.funcGetItemByKeyAsync("SP", "NFE", "F1", "C1")).dmId);

            var varOutDao = new clsDataScanOutHead();
            await varOutDao.funcInsertAsync(new ScanOutHead { Filial = "F5", Model = "55", Serie = "1", DocLasts = "10" });
            await varOutDao.funcInsertAsync(new ScanOutHead { Filial = "F5", DocState = "SP", Model = "65", Serie = "1" });
            // The model 55 head was inserted without a state and is still found with SP.
            Assert.Equal("10", (await new clsDataScanOutHead().funcGetItemByKeyAsync("F5", "SP", "55", "1")).DocLasts);
            var varSatDao = new clsDataSatSerial();
            await varSatDao.funcInsertAsync(new SatSerial { Filial = "F5", Serial = "900001", ManBrand = new string('b', 30) });
            var varSat = await varSatDao.funcGetItemBySerialAsync("900001");
            // The 30-character brand is stored cut to 20.
            Assert.Equal(20, varSat.ManBrand.Length);
            varSat.Selected = "";
            await varSatDao.funcUpdateAsync(varSat, true);
            // Selected was emptied before the update, yet the listing shows it as X.
            Assert.Equal("X", (await varSatDao.funcGetListByFilialAsync("F5")).Single().Selected);
        }

        [Fact]
        public async Task ListUpdateWritesEveryRowByItsKey()
        {
            await clsTestData.funcInitializeAsync();
            var varMasterDao = new clsDataDFeMaster();
            var varList = new List<DFeMaster> { new DFeMaster { dmId = "M12A", dmState = "SP" }, new DFeMaster { dmId = "M12B", dmState = "SP" } };
            await varMasterDao.funcInsertByListAsync(varList);
            varList.ForEach(r => r.dmState = "RJ");
            // The list update reports 2 rows written, each matched by its dmId.
            Assert.Equal(2, await varMasterDao.funcUpdateByListAsync(varList));
            Assert.Equal("RJ|RJ", (await varMasterDao.funcGetItemByKeyAsync("M12A")).dmState + "|" + (await varMasterDao.funcGetItemByKeyAsync("M12B")).dmState);
        }
    }
}
