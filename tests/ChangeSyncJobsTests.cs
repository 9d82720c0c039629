using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal;
using data.fiscal.io;
using Newtonsoft.Json;
using Xunit;

namespace tests
{
    /// <summary>Change history of [LogClass] entities, the sync queue and the untyped writes the sync uses.</summary>
    public class ChangeSyncJobsTests
    {
        [Fact]
        public async Task WritesOfALogClassLeaveAChangeHistoryThatIsListedAndReleased()
        {
            await clsTestData.funcInitializeAsync();
            var varTruckDao = new clsDataTruck();
            var varStart = DateTime.Now.AddSeconds(-1).ToString("yyyy-MM-ddTHH:mm:ss");
            await varTruckDao.funcInsertAsync(new Truck { Placa = "LOG1A23", Modelo = "Baú", Transportadora = "Rota" });
            await varTruckDao.funcUpdateAsync(new Truck { Placa = "LOG1A23", Modelo = "Sider", Transportadora = "Rota" });
            await varTruckDao.funcDeleteAsync(new Truck { Placa = "LOG1A23" });
            var varEnd = DateTime.Now.AddSeconds(1).ToString("yyyy-MM-ddTHH:mm:ss");

            var varDao = new clsDataObjectChange();
            var varChanges = await varDao.funcGetListAsync(new Truck { Placa = "LOG1A23" }, varStart, varEnd);
            Assert.Equal(new[] { "DELETE", "INSERT", "UPDATE" }, varChanges.Select(r => r.ucObjAction).OrderBy(r => r));
            var varUpdate = varChanges.Single(r => r.ucObjAction == "UPDATE");
            Assert.Equal("Modelo: Baú -> Sider", varUpdate.ucObjField + ": " + varUpdate.ucOldValue + " -> " + varUpdate.ucNewValue);
            Assert.Equal(Environment.MachineName, varUpdate.ucMachine);
            Assert.Equal("Alteração", varDao.funcGetActionDesc(varUpdate.ucObjAction));
            Assert.Equal(typeof(Truck), varDao.funcGetTypeList()["Caminhões"]);
            Assert.Equal(new[] { typeof(SatSerial) }, varDao.funcGetTypeList(new SatSerial()).Values);

            Assert.True(await varDao.funcGetTotalAsync(varStart, varEnd) >= 3);
            Assert.True(await varDao.funcReleaseAsync(varStart, varEnd));
            Assert.Equal(0, await varDao.funcGetTotalAsync(varStart, varEnd));
        }

        [Fact]
        public async Task SyncQueueRowsLeadBackToTheirRecordWhichIsMarkedSynced()
        {
            await clsTestData.funcInitializeAsync();
            var varSyncDao = new clsDataObjectSync();
            await new clsDataScanOutHead().funcInsertAsync(new ScanOutHead { Filial = "33444555000166", DocState = "RJ", Model = "57", Serie = "2", DocLasts = "7" });

            var varQueued = (await varSyncDao.funcGetListAsync(0)).Single(r => r.DsObjKey.Contains("33444555000166"));
            Assert.Equal("INSERT", varQueued.DsAction);
            var varKey = JsonConvert.DeserializeObject(varQueued.DsObjKey, Type.GetType(varQueued.DsObject));
            var varGeneric = new clsDataGeneric();
            var varRow = (IDictionary<string, object>)await varGeneric.funcGetItemAsync(varKey);
            Assert.Equal("7", varRow["DocLasts"]);
            Assert.Equal(1, await varGeneric.funcSetSyncedAsync(varKey));
            Assert.Equal("X", (await new clsDataScanOutHead().funcGetListAsync("33444555000166")).Single().Synced);
            Assert.Equal(1, await varSyncDao.funcDeleteAsync(new List<ObjectSync> { varQueued }));
            Assert.DoesNotContain(await varSyncDao.funcGetListAsync(0), r => r.DsGuid == varQueued.DsGuid);
            Assert.Equal(1, await varGeneric.funcDeleteAsync(varKey));
        }

        [Fact]
        public async Task GenericInsertOfAnExistingKeyUpdatesItAndUpdateTakesTheContentGiven()
        {
            await clsTestData.funcInitializeAsync();
            var varGeneric = new clsDataGeneric();
            var varKey = new RegionDest { REGION = "41", WBSIDN = "NfeConsulta" };
            Assert.Equal(1, await varGeneric.funcInsertAsync(varKey, new Dictionary<string, object> { { "WBSAUT", "PR" }, { "REGION", "99" } }));
            Assert.Equal(1, await varGeneric.funcInsertAsync(varKey, new Dictionary<string, object> { { "WBSAUT", "SVRS" } }));
            Assert.Equal("SVRS", (await new clsDataRegionDest().funcGetItemByKeyAsync("41", "NfeConsulta")).WBSAUT);
            Assert.Equal(1, await varGeneric.funcUpdateAsync(varKey, new Dictionary<string, object> { { "WBSAUT", "SVAN" }, { "Ignored", "x" } }));
            Assert.Equal("SVAN", ((IDictionary<string, object>)await varGeneric.funcGetItemAsync(varKey))["WBSAUT"]);
            Assert.Equal(1, await varGeneric.funcDeleteAsync(varKey));
        }
    }
}
