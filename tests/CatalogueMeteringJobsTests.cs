using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal.io;
using Xunit;

namespace tests
{
    /// <summary>Catalogue and licences of the current profile, surveys and usage; metering and prices.</summary>
    public class CatalogueMeteringJobsTests
    {
        [Fact]
        public async Task CatalogueIsKeptPerProfileAndReleaseCheckSeesOnlyThisProfile()
        {
            await clsTestData.funcInitializeAsync();
            var varConfig = await new clsDataConfig().funcGetItemByKeyAsync("", true);
            await new clsDataSoftware().funcInsertAsync(new Software { SoftId = "MON", SoftExtId = "S-1", SoftDesc = "Monitor" });
            Assert.False(await new clsDataSoftware().funcExistAsync("NONE"));
            Assert.Equal("MON", (await new clsDataSoftware().funcGetItemByExtIdAsync("S-1")).SoftId);
            var varProductDao = new clsDataProduct(null);
            await varProductDao.funcInsertAsync(new Product { ProdId = "P1", ProdExtId = "X-1", ProdType = "PLANO", SoftId = "MON" });
            Assert.Equal(varConfig.ID, (await new clsDataProduct(null).funcGetItemByExtIdAsync("X-1")).Profile);
            Assert.Single(await varProductDao.funcGetListBySoftProdTypeAsync("MON", "PLANO"));
            await new clsDataFeatureProduct().funcInsertAsync(new FeatureProduct { FeatId = "NFSE", ProdId = "P1", SoftId = "MON" });
            Assert.Equal("P1", (await new clsDataFeatureProduct().funcGetListBySoftwareAsync("MON")).Single().ProdId);

            await new clsDataFeature(new Configuration { ID = "OUTRO-PERFIL" }).funcInsertAsync(new Feature { FeatId = "NFSE", SoftId = "MON" });
            var varFeatureDao = new clsDataFeature(null);
            Assert.Null(await varFeatureDao.funcIsReleasedAsync("NFSE"));
            Assert.Null(await varFeatureDao.funcIsReleasedAsync(""));
            await varFeatureDao.funcInsertAsync(new Feature { FeatId = "NFSE", FeatExtId = "F-77", SoftId = "MON" });
            Assert.Equal(varConfig.ID, (await new clsDataFeature(null).funcIsReleasedAsync("NFSE")).Profile);
            Assert.True(await varFeatureDao.funcExistByExtIdAsync("F-77"));
            Assert.Null(await varFeatureDao.funcIsReleasedAsync("CTE"));
            Assert.Equal(2, (await varFeatureDao.funcGetFullListAsync()).Count(r => r.FeatId == "NFSE"));

            await new clsDataInvoiceAlert(null).funcInsertAsync(new InvoiceAlert { InvId = "INV1", AlertType = "VENCER" });
            await new clsDataInvoiceAlert(null).funcUpdateAsync(new InvoiceAlert { Profile = varConfig.ID, InvId = "INV1", AlertType = "VENCIDA" });
            await new clsDataInvoiceAlert(null).funcResetBufferAsync();
            Assert.NotNull(await new clsDataInvoiceAlert(null).funcGetItemByKeyAsync("INV1", "VENCIDA"));
            var varAlertDao = new clsDataAlert(null);
            await varAlertDao.funcInsertAsync(new Alert { CndId = "C1", AltPageUrl = "https://alert.example" });
            Assert.True(await varAlertDao.funcExistAsync("C1"));
            Assert.Equal(1, await varAlertDao.funcGetTotalAsync());
            await new clsDataReferralEmail().funcInsertAsync(new ReferralEmail { Email = "ana@example.com" });
            Assert.NotNull(await new clsDataReferralEmail().funcGetItemByKeyAsync("ana@example.com"));
        }

        [Fact]
        public async Task SurveysAreListedUntilAnsweredAndUsageIsKeptPerDay()
        {
            await clsTestData.funcInitializeAsync();
            var varNpsDao = new clsDataNpsSurvey();
            var varToday = DateTime.Now;
            var varSurvey = new NpsSurvey { npID = "NPS-1", nsInstallID = "I1", nsStartDate = varToday.AddDays(-1).ToString("yyyy-MM-dd"), nsEndDate = varToday.AddDays(1).ToString("yyyy-MM-dd") };
            await varNpsDao.funcInsertAsync(varSurvey);
            await varNpsDao.funcInsertAsync(new NpsSurvey { npID = "NPS-0", nsInstallID = "I1", nsStartDate = "2020-01-01", nsEndDate = "2020-01-31" });
            Assert.Equal("NPS-1", (await varNpsDao.funcGetNotAwnserListAsync("I1")).Single().npID);
            varSurvey.nsDtAnswer = varToday.ToString("yyyy-MM-dd");
            await varNpsDao.funcUpdateAsync(varSurvey);
            Assert.Empty(await varNpsDao.funcGetNotAwnserListAsync("I1"));
            Assert.Equal(varSurvey.nsID, (await varNpsDao.funcGetAwnserListAsync()).Single().nsID);
            Assert.Equal(varSurvey.nsID, (await varNpsDao.funcGetItemAsync("NPS-1", "I1")).nsID);

            var varUsageDao = new clsDataUserUsage();
            var varUsage = await varUsageDao.funcInsertAsync(new UserUsage { Profile = "PF", uuDateDay = "2024-06-01", uuDtStart = "08:00" });
            await varUsageDao.funcInsertAsync(new UserUsage { Profile = "PF", uuDateDay = "2024-06-02", uuDtStart = "09:00" });
            var varRead = await new clsDataUserUsage().funcGetItemByKeyAsync("PF", "2024-06-01", varUsage.uuPointer);
            varRead.uuDtEndOf = "18:00";
            await varUsageDao.funcUpdateAsync(varRead);
            Assert.Equal("18:00", (await varUsageDao.funcGetListbyProfileAsync("PF")).Single(r => r.uuDateDay == "2024-06-01").uuDtEndOf);
            Assert.Equal(1, await varUsageDao.funcDeleteByProfileDateAsync("PF", "2024-06-01"));
        }
        [Fact]
        public async Task MeteringKeepsDevicesMeasuresAndDownloadItemsOfTheProfile()
        {
            await clsTestData.funcInitializeAsync();
            var varDeviceDao = new clsDataInstallDevice();
            await varDeviceDao.funcInsertAsync(new InstallDevice { InsId = "I7", DevId = "D1" });
            await varDeviceDao.funcUpdateAsync(new InstallDevice { InsId = "I7", DevId = "D1", DevDesc = "Caixa" });
            Assert.Equal("Caixa", (await varDeviceDao.funcGetItemByKeyAsync("I7")).DevDesc);
            var varMeasureDao = new clsDataInstallMeasure(null);
            await varMeasureDao.funcInsertAsync(new InstallMeasure { InmId = "M1", InsId = "I7", MeaId = "NFE", InmDate = "2024-06", InmReal = "12" });
            Assert.Equal("M1", (await varMeasureDao.funcGetItemByDateAsync("I7", "NFE", "2024-06")).InmId);
            Assert.Single(await varMeasureDao.funcGetListByMeaIdAndDateAsync("NFE", "2024-06"));
            var varObjectDao = new clsDataObjectMeasure(null);
            await varObjectDao.funcInsertAsync(new ObjectMeasure { ObmId = "O1", MeaId = "NFE", MeaExtId = "E-NFE", ObmReal = "12" });
            var varObject = await varObjectDao.funcGetItemByKeyAsync("O1");
            Assert.Equal("QUANT/Qtd", varObject.MeaType + "/" + varObject.MeaUnit);
            Assert.Equal("O1", (await varObjectDao.funcGetListByMeaExtIdAsync("E-NFE")).Single().ObmId);

            var varItemDao = new clsDataMeaDownItem(null);
            await varItemDao.funcInsertByListAsync(new List<MeaDownItem> {
                new MeaDownItem { MdiId = "D1", MdhId = "H1", MdiDcType = "NFE", MdiSource = "SEFAZ", MdiHasVal = "Y" },
                new MeaDownItem { MdiId = "D2", MdhId = "H1", MdiSource = "AN", MdiHasVal = "Y", MdiCertA3 = "X" },
                new MeaDownItem { MdiId = "D3", MdhId = "H2", MdiDcType = "CTE", MdiHasVal = "Y" },
                new MeaDownItem { MdiId = "D4", MdhId = "H2", MdiDcType = "NFE", MdiHasVal = "N", MdiOnScan = "X" } });
            var varScope = new clsDataMeaDownItem.clsEvtEscope { DcType = "NFE", Source = "SEFAZ" };
            Assert.Equal(new[] { "D1", "D2" }, (await varItemDao.funcGetListAsync(varScope)).Select(r => r.MdiId).OrderBy(r => r));
            Assert.Equal("Y", varScope.HasVal);
            Assert.Equal("D2", (await varItemDao.funcGetListAsync(new clsDataMeaDownItem.clsEvtEscope { DcType = "NFE", Source = "SEFAZ", CerType = "A3" })).Single().MdiId);
            Assert.Equal("D4", (await varItemDao.funcGetListAsync(new clsDataMeaDownItem.clsEvtEscope { DcType = "NFE", HasVal = "N", OnScan = true })).Single().MdiId);
            Assert.Equal(2, await varItemDao.funcGetTotalByHeaderAsync("H2"));
        }

        private static async Task<string> funcPriceAsync(long pQuantity, params string[] pHeaders)
        {
            var varInput = new clsDataMeasurePrice.clsPriceInput { MeaId = "CTE", Quantity = pQuantity };
            varInput.MeaDownList.AddRange(pHeaders.Select(r => new MeaDownItem { MdhId = r }));
            return (await new clsDataMeasurePrice(null).funcGetItemByKeyAsync(varInput))?.MepId;
        }

        [Fact]
        public async Task PriceIsTheCheapestTierThatCoversTheQuantityHeaderTiersFirst()
        {
            await clsTestData.funcInitializeAsync();
            await new clsDataMeasurePrice(null).funcInsertByListAsync(new List<MeasurePrice> {
                new MeasurePrice { MepId = "H1-100", MeaId = "CTE", MdhId = "H1", MepMaxPlan = "100", MepPriceByUnit = "0,50" },
                new MeasurePrice { MepId = "H1-1000", MeaId = "CTE", MdhId = "H1", MepMaxPlan = "1000", MepPriceByUnit = "0.30" },
                new MeasurePrice { MepId = "H2-5000", MeaId = "CTE", MdhId = "H2", MepMaxPlan = "5000", MepPriceByUnit = "0,20" },
                new MeasurePrice { MepId = "ANY-10000", MeaId = "CTE", MdhId = "", MepMaxPlan = "10000", MepPriceByUnit = "0,40" },
                new MeasurePrice { MepId = "NULL-100000", MeaId = "CTE", MepMaxPlan = "100000", MepPriceByUnit = "0,45" },
                new MeasurePrice { MepId = "NFE-1", MeaId = "NFE", MdhId = "H1", MepMaxPlan = "100000", MepPriceByUnit = "0,01" } });
            Assert.Equal("H1-1000", await funcPriceAsync(50, "H1"));
            Assert.Equal("H2-5000", await funcPriceAsync(2000, "H1", "H2"));
            Assert.Equal("ANY-10000", await funcPriceAsync(2000, "H1"));
            Assert.Equal("NULL-100000", await funcPriceAsync(50000, "H1"));
            Assert.Equal("ANY-10000", await funcPriceAsync(50));
            Assert.Null(await funcPriceAsync(200000, "H1"));
        }
    }
}
