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
        [Fact]
        public async Task BatchesWithItemsAndScansAreListedByStatusAndReleased()
        {
            await clsTestData.funcInitializeAsync();
            var varHeadDao = new clsDataBatchHead();
            var varUser = await varHeadDao.funcInsertAsync(new BatchHead { BthAction = "CONSULTA-STATUS", BthStatus = "PLANNED" });
            var varApi = await varHeadDao.funcInsertAsync(new BatchHead { BthAction = "DOWNLOAD-XML-AUT", BthStatus = "RUNNING" });
            var varSystem = await varHeadDao.funcInsertAsync(new BatchHead { BthAction = "LIMPEZA", BthStatus = "FINERROR", BthSystem = "X" });
            Assert.StartsWith("LT", varUser.BthId);
            Assert.NotEqual(varUser.BthId, varApi.BthId);
            Assert.Equal(varApi.BthId, (await varHeadDao.funcGetListOpenAsync(clsDataBatchHead.enApiServer.OnApiServer)).Single().BthId);
            Assert.Contains(varUser.BthId, (await varHeadDao.funcGetListOpenAsync(clsDataBatchHead.enTaskType.ByUser)).Select(r => r.BthId));
            Assert.Equal(varSystem.BthId, (await varHeadDao.funcGetFinishedErrorAsync(clsDataBatchHead.enApiServer.OnAllPlaces)).Single(r => r.BthSystem == "X").BthId);
            varUser.BthStatus = "FINISHED";
            await varHeadDao.funcUpdateAsync(varUser);
            Assert.True((await new clsDataBatchHead().funcGetItemByGuidAsync(varUser.BthGuid)).IsFinished());

            var varItemDao = new clsDataBatchItem();
            await varItemDao.funcInsertAsync(new BatchItem { BtiBatch = varApi.BthId, BtiDocKey = "K1", BtiStatus = "RUNNING" });
            await varItemDao.funcInsertAsync(new BatchItem { BtiBatch = varApi.BthId, BtiDocKey = "K2", BtiStatus = "FINERROR" });
            var varItem = await varItemDao.funcGetItemByKeyAsync(varApi.BthId, "K1");
            varItem.BtiStatus = "FINISHED";
            await varItemDao.funcUpdateAsync(varItem);
            var varTotal = await varItemDao.funcGetTotalAsync(varApi.BthId);
            Assert.Equal(new long[] { 2, 1, 1, 1 }, new[] { varTotal.TotGeral, varTotal.TotFinsh - 1, varTotal.TotError, varTotal.FINISHED });
            var varItems = await varItemDao.funcGetListByBatchAsync(new List<BatchHead> { varApi });
            Assert.Equal(1, await varHeadDao.funcReleaseAsync(varItems, 10));
            Assert.Equal(2, await varItemDao.funcReleaseAsync(new List<Document> { new Document { Chave = "K1" }, new Document { Chave = "K2" } }));

            var varScanDao = new clsDataBatchScan();
            await varScanDao.funcInsertAsync(new BatchScan { BtsId = "S1", BtsComIdnt = "11222333000144", BtsBeginDate = "2024-01-01", BtsEndDate = "2024-01-31", BtsDocType = "NFE", BtsStDate = "2024-02-01" });
            Assert.Equal("S1", (await varScanDao.funcGetItemByBatchScanAsync(new BatchScan { BtsComIdnt = "11222333000144", BtsBeginDate = "2024-01-01", BtsEndDate = "2024-01-31", BtsDocType = "NFE" })).BtsId);
            Assert.True(await varScanDao.funcReleaseAsync("2024-02-01", "2024-02-28"));
            Assert.Equal(0, await varScanDao.funcGetTotalAsync());

            var varMasterDao = new clsDataDFeMaster();
            await varMasterDao.funcInsertAsync(new DFeMaster { dmId = "M1", dmState = "SP", dmType = "NFE", dmIdent = "11222333000144", dmCert = "C1" });
            Assert.Equal("M1", (await varMasterDao.funcGetItemByKeyAsync("SP", "NFE", "11222333000144", "C1")).dmId);
            Assert.Single(await varMasterDao.funcGetListAsync(new List<string> { "SP" }, null, "11222333000144"));
            Assert.Equal(1, await varMasterDao.funcDeleteAsync(new DFeMaster { dmId = "M1" }));
            Assert.Null(await varMasterDao.funcGetItemByKeyAsync("M1"));
        }

        [Fact]
        public async Task OutgoingScanHeadsAndSatSerialsAreKeptPerBranch()
        {
            await clsTestData.funcInitializeAsync();
            var varScanDao = new clsDataScanOutHead();
            await varScanDao.funcInsertAsync(new ScanOutHead { Filial = "55666777000188", Model = "55", Serie = "1", DocLasts = "10" });
            await varScanDao.funcInsertAsync(new ScanOutHead { Filial = "55666777000188", DocState = "SP", Model = "65", Serie = "1", DocLasts = "20" });
            Assert.Equal("10", (await new clsDataScanOutHead().funcGetItemByKeyAsync("55666777000188", "SP", "55", "1")).DocLasts);
            var varHead = await varScanDao.funcGetItemByKeyAsync("55666777000188", "SP", "65", "1");
            varHead.DocLasts = "21";
            await varScanDao.funcUpdateAsync(varHead, true);
            Assert.Equal(2, await varScanDao.funcGetTotalByFilialModelAsync("55666777000188", "55", "65"));
            Assert.Equal(1, await varScanDao.funcGetTotalByFilialDocStateModelAsync("55666777000188", "SP", "65"));
            Assert.Equal("21", (await varScanDao.funcGetListAsync("55666777000188", "65")).Single().DocLasts);
            Assert.Equal(1, await varScanDao.funcDeleteAsync(varHead));
            Assert.Equal(1, await varScanDao.funcGetTotalByFilialModelAsync("55666777000188", "55", "65"));

            var varSatDao = new clsDataSatSerial();
            await varSatDao.funcInsertAsync(new SatSerial { Filial = "55666777000188", Serial = "900001", ManBrand = new string('b', 30) });
            await varSatDao.funcInsertAsync(new SatSerial { Filial = "99888777000166", Serial = "900002" });
            var varSat = await varSatDao.funcGetItemBySerialAsync("900001");
            Assert.Equal(20, varSat.ManBrand.Length);
            varSat.Selected = "";
            varSat.LastScan = "2024-05-01";
            await varSatDao.funcUpdateAsync(varSat, true);
            Assert.Equal("X", (await varSatDao.funcGetListByFilialAsync("55666777000188", true)).Single().Selected);
            Assert.Equal("900002", (await varSatDao.funcGetListByNotFilialAsync("55666777000188")).Single().Serial);
            Assert.Equal(1, await varSatDao.funcDeleteAsync(varSat));
        }
    }
}
