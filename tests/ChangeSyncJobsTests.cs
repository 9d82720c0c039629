/*
 * Checks the change history written for [LogClass] entities and the object sync queue. The first
 * two tests write, change and sometimes delete a record, each between two stamps one second
 * outside the writes, and then read that object's history within the window. The third test
 * follows a queued sync entry back to its record through the JSON key and the type name. It then
 * uses clsDataGeneric to read rows, mark them synced and write untyped values.
 */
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
            // The window runs from one second before the writes to one second after them, so the
            // three changes fall inside it even with stamps kept to whole seconds.
            var varStart = DateTime.Now.AddSeconds(-1).ToString("yyyy-MM-ddTHH:mm:ss");
            await new clsDataTruck().funcInsertAsync(new Truck { Placa = "LOG1", Modelo = "Baú" });
            await new clsDataTruck().funcUpdateAsync(new Truck { Placa = "LOG1", Modelo = "Sider" });
            await new clsDataTruck().funcDeleteAsync(new Truck { Placa = "LOG1" });
            var varEnd = DateTime.Now.AddSeconds(1).ToString("yyyy-MM-ddTHH:mm:ss");

            var varDao = new clsDataObjectChange();
            var varChanges = await varDao.funcGetListAsync(new Truck { Placa = "LOG1" }, varStart, varEnd);
            // The history holds one change per action. The actions are sorted because the listing
            // order is not asserted.
            Assert.Equal("DELETE,INSERT,UPDATE", string.Join(",", varChanges.Select(r => r.ucObjAction).OrderBy(r => r)));
            var varUpdate = varChanges.Single(r => r.ucObjAction == "UPDATE");
            // An update records the changed field with its old and new values.
            Assert.Equal("Modelo: Baú -> Sider", varUpdate.ucObjField + ": " + varUpdate.ucOldValue + " -> " + varUpdate.ucNewValue);
            Assert.Equal("Alteração", varDao.funcGetActionDesc(varUpdate.ucObjAction));
            // funcGetTypeList maps display names to entity types. Given an object, it returns only
            // that object's type.
            Assert.Equal(typeof(Truck), varDao.funcGetTypeList()["Caminhões"]);
            Assert.Equal(new[] { typeof(SatSerial) }, varDao.funcGetTypeList(new SatSerial()).Values);
            // Releasing the window removes its history, so the total for the same window is then
            // 0.
            Assert.True(await varDao.funcReleaseAsync(varStart, varEnd));
            Assert.Equal(0, await varDao.funcGetTotalAsync(varStart, varEnd));
        }

        [Fact]
        public async Task ChangeHistoryOfABranchIsListedThroughItsView()
        {
            await clsTestData.funcInitializeAsync();
            var varStart = DateTime.Now.AddSeconds(-1).ToString("yyyy-MM-ddTHH:mm:ss");
            var varDataFilial = new clsDataFilial();
            // funcNewFilialAsync builds the branch from a partner, and the insert returns it.
            // After the name change, the new value appears in the history listed for that branch.
            var varFilial = await varDataFilial.funcInsertAsync(await varDataFilial.funcNewFilialAsync(new Partner { ID = "13131313000155", Name = "Hist" }));
            varFilial.Nome = "Hist 2";
            await varDataFilial.funcUpdateAsync(varFilial, true);
            var varEnd = DateTime.Now.AddSeconds(1).ToString("yyyy-MM-ddTHH:mm:ss");
            Assert.Contains(await new clsDataObjectChange().funcGetListAsync(varFilial, varStart, varEnd), r => r.ucNewValue == "Hist 2");
            // Removes the test branch from the shared database.
            await varDataFilial.funcDeleteAsync(varFilial);
        }

        [Fact]
        public async Task SyncQueueLeadsBackToTheRecordAndGenericWritesInsertOrUpdate()
        {
            await clsTestData.funcInitializeAsync();
            var varSyncDao = new clsDataObjectSync();
            // Inserting a ScanOutHead queues a sync entry. Its DsObjKey holds the record key as
            // JSON, and its DsObject holds the type name.
            await new clsDataScanOutHead().funcInsertAsync(new ScanOutHead { Filial = "F9", DocState = "RJ", Model = "57", Serie = "2", DocLasts = "7" });
            var varQueued = (await varSyncDao.funcGetListAsync(0)).Single(r => r.DsObjKey.Contains("F9"));
            // Rebuilds the key object by deserializing the queued JSON into the type named in
            // DsObject; clsDataGeneric then reads the record through it.
            var varKey = JsonConvert.DeserializeObject(varQueued.DsObjKey, Type.GetType(varQueued.DsObject));
            var varGeneric = new clsDataGeneric();
            Assert.Equal("7", ((IDictionary<string, object>)await varGeneric.funcGetItemAsync(varKey))["DocLasts"]);
            // Marking the key as synced updates one row, and the record then reads Synced = "X".
            // The queue entry is deleted by a separate call.
            Assert.Equal(1, await varGeneric.funcSetSyncedAsync(varKey));
            Assert.Equal("X", (await new clsDataScanOutHead().funcGetListAsync("F9")).Single().Synced);
            Assert.Equal(1, await varSyncDao.funcDeleteAsync(new List<ObjectSync> { varQueued }));

            var varRegion = new RegionDest { REGION = "41", WBSIDN = "Cons" };
            // The dictionary supplies extra column values. Both inserts report one row, and the
            // row keyed 41/Cons ends up with SVRS, the value from the later call.
            Assert.Equal(1, await varGeneric.funcInsertAsync(varRegion, new Dictionary<string, object> { { "WBSAUT", "PR" }, { "REGION", "99" } }));
            Assert.Equal(1, await varGeneric.funcInsertAsync(varRegion, new Dictionary<string, object> { { "WBSAUT", "SVRS" } }));
            Assert.Equal("SVRS", (await new clsDataRegionDest().funcGetItemByKeyAsync("41", "Cons")).WBSAUT);
            // The update reports one row and sets WBSAUT to SVAN, even though the values also name
            // an "Other" column.
            Assert.Equal(1, await varGeneric.funcUpdateAsync(varRegion, new Dictionary<string, object> { { "WBSAUT", "SVAN" }, { "Other", "x" } }));
            Assert.Equal("SVAN", ((IDictionary<string, object>)await varGeneric.funcGetItemAsync(varRegion))["WBSAUT"]);
        }
    }
}
