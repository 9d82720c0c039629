/*
 * Checks the catalogue, alert, survey, usage and metering data classes, plus the measure price
 * lookup, on the shared test database. Rows written with a null configuration carry the current
 * profile. A Configuration with another ID writes rows under that ID, and the release check for
 * this profile does not see them. The price test loads six tiers from a pipe-separated table;
 * funcPriceAsync then asks for one measure, a quantity and a list of header ids, and returns the
 * id of the tier chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal.io;
using Xunit;

namespace tests
{
    /// <summary>Catalogue and licences of the current profile, surveys and usage; metering and price tiers.</summary>
    public class CatalogueMeteringJobsTests
    {
        [Fact]
        public async Task CatalogueIsKeptPerProfileAndReleaseCheckSeesOnlyThisProfile()
        {
            await clsTestData.funcInitializeAsync();
            // The current profile's configuration ID, compared below with the Profile stored on
            // rows inserted through a null configuration.
            var varProfile = (await new clsDataConfig().funcGetItemByKeyAsync("", true)).ID;
            await new clsDataSoftware().funcInsertAsync(new Software { SoftId = "MON", SoftExtId = "S-1" });
            // funcExistAsync looks up the software id and funcExistByExtIdAsync the external id;
            // MON is stored with external id S-1.
            Assert.False(await new clsDataSoftware().funcExistAsync("NONE"));
            Assert.True(await new clsDataSoftware().funcExistByExtIdAsync("S-1"));
            await new clsDataProduct(null).funcInsertAsync(new Product { ProdId = "P1", ProdType = "PLANO", SoftId = "MON" });
            // The product inserted with a null configuration is listed by software and type and
            // carries the current profile.
            Assert.Equal(varProfile, (await new clsDataProduct(null).funcGetListBySoftProdTypeAsync("MON", "PLANO")).Single().Profile);
            await new clsDataFeatureProduct().funcInsertAsync(new FeatureProduct { FeatId = "NFSE", ProdId = "P1" });
            Assert.True(await new clsDataFeatureProduct().funcExistAsync("NFSE", "P1"));

            // NFSE is released only under profile OUTRO, so the release check for the current
            // profile still returns null.
            await new clsDataFeature(new Configuration { ID = "OUTRO" }).funcInsertAsync(new Feature { FeatId = "NFSE" });
            var varFeatureDao = new clsDataFeature(null);
            Assert.Null(await varFeatureDao.funcIsReleasedAsync("NFSE"));
            // Once the same feature is inserted for the current profile, the check returns that
            // row with this profile; CTE, never inserted, stays null.
            await varFeatureDao.funcInsertAsync(new Feature { FeatId = "NFSE" });
            Assert.Equal(varProfile, (await new clsDataFeature(null).funcIsReleasedAsync("NFSE")).Profile);
            Assert.Null(await varFeatureDao.funcIsReleasedAsync("CTE"));

            await new clsDataInvoiceAlert(null).funcInsertAsync(new InvoiceAlert { InvId = "I1", AlertType = "VENCIDA" });
            // The invoice alert can still be read by invoice and alert type after
            // funcResetBufferAsync.
            await new clsDataInvoiceAlert(null).funcResetBufferAsync();
            Assert.NotNull(await new clsDataInvoiceAlert(null).funcGetItemByKeyAsync("I1", "VENCIDA"));
            await new clsDataAlert(null).funcInsertAsync(new Alert { CndId = "C1" });
            Assert.True(await new clsDataAlert(null).funcExistAsync("C1"));
            await new clsDataReferralEmail().funcInsertAsync(new ReferralEmail { Email = "ana@example.com" });
            Assert.NotNull(await new clsDataReferralEmail().funcGetItemByKeyAsync("ana@example.com"));

            var varNpsDao = new clsDataNpsSurvey();
            // The survey runs from today to today, so installation I1 gets it in the list from
            // funcGetNotAwnserListAsync.
            var varDay = DateTime.Now.ToString("yyyy-MM-dd");
            var varSurvey = new NpsSurvey { npID = "NPS-1", nsInstallID = "I1", nsStartDate = varDay, nsEndDate = varDay };
            await varNpsDao.funcInsertAsync(varSurvey);
            Assert.Equal("NPS-1", (await varNpsDao.funcGetNotAwnserListAsync("I1")).Single().npID);
            // Finds the same survey row again by survey id and installation.
            Assert.Equal(varSurvey.nsID, (await varNpsDao.funcGetItemAsync("NPS-1", "I1")).nsID);
            await new clsDataUserUsage().funcInsertAsync(new UserUsage { Profile = "PF", uuDateDay = "2024-06-01" });
            // The usage row dated 2024-06-01 for profile PF is deleted by a call given 2024-06-30,
            // and the call counts one row.
            Assert.Equal(1, await new clsDataUserUsage().funcDeleteByProfileDateAsync("PF", "2024-06-30"));
        }

        [Fact]
        public async Task MeteringKeepsDevicesMeasuresAndDownloadItemsOfTheProfile()
        {
            await clsTestData.funcInitializeAsync();
            await new clsDataInstallDevice().funcInsertAsync(new InstallDevice { InsId = "I7", DevId = "D1" });
            Assert.Equal("D1", (await new clsDataInstallDevice().funcGetItemByKeyAsync("I7")).DevId);
            await new clsDataInstallMeasure(null).funcInsertAsync(new InstallMeasure { InmId = "M1", InsId = "I7", MeaId = "NFE", InmDate = "2024-06" });
            Assert.Equal("M1", (await new clsDataInstallMeasure(null).funcGetItemByDateAsync("I7", "NFE", "2024-06")).InmId);
            await new clsDataObjectMeasure(null).funcInsertAsync(new ObjectMeasure { ObmId = "O1", MeaExtId = "E-NFE" });
            // An object measure inserted without MeaType is listed by its external measure id with
            // MeaType QUANT.
            Assert.Equal("QUANT", (await new clsDataObjectMeasure(null).funcGetListByMeaExtIdAsync("E-NFE")).Single().MeaType);

            var varItemDao = new clsDataMeaDownItem(null);
            // D1 is an NFE from SEFAZ. D2 has no document type, source AN and an A3 certificate
            // marker. D3 is a CTE.
            await varItemDao.funcInsertByListAsync(new List<MeaDownItem> { new MeaDownItem { MdiId = "D1", MdiDcType = "NFE", MdiSource = "SEFAZ", MdiHasVal = "Y" },
                new MeaDownItem { MdiId = "D2", MdiSource = "AN", MdiHasVal = "Y", MdiCertA3 = "X" }, new MeaDownItem { MdiId = "D3", MdiDcType = "CTE", MdiHasVal = "Y" } });
            // The NFE/SEFAZ scope yields two of the three items. The NFE/A3 scope yields only D2,
            // the one item with MdiCertA3 set.
            Assert.Equal(2, (await varItemDao.funcGetListAsync(new clsDataMeaDownItem.clsEvtEscope { DcType = "NFE", Source = "SEFAZ" })).Count);
            Assert.Equal("D2", (await varItemDao.funcGetListAsync(new clsDataMeaDownItem.clsEvtEscope { DcType = "NFE", CerType = "A3" })).Single().MdiId);
        }

        /// <summary>
        /// Builds a price input for measure CTE with the quantity and one MeaDownItem per header
        /// id, and returns the MepId of the tier found, or null when the lookup finds none.
        /// </summary>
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
            // Each entry reads id|measure|header|max plan|price per unit. "-" becomes a null
            // header, "" stays an empty header, and prices come with a comma or a dot.
            var varTiers = new[] { "H1-100|CTE|H1|100|0,50", "H1-1000|CTE|H1|1000|0.30", "H2-5000|CTE|H2|5000|0,20", "ANY|CTE||10000|0,40", "NULL|CTE|-|100000|0,45", "NFE|NFE|H1|100000|0,01" };
            await new clsDataMeasurePrice(null).funcInsertByListAsync(varTiers.Select(r => r.Split('|')).Select(r => new MeasurePrice { MepId = r[0], MeaId = r[1], MdhId = r[2] == "-" ? null : r[2], MepMaxPlan = r[3], MepPriceByUnit = r[4] }).ToList());
            // Worked cases: 50 units with H1 are covered by H1-100 at 0,50 and H1-1000 at 0.30,
            // and the cheaper tier wins. 2000 units with H1 and H2 exceed the H1 tiers, so H2-5000
            // at 0,20 is used. 2000 units with H1 only fall to the header-less ANY (up to 10000,
            // at 0,40) ahead of NULL at 0,45.
            Assert.Equal("H1-1000", await funcPriceAsync(50, "H1"));
            Assert.Equal("H2-5000", await funcPriceAsync(2000, "H1", "H2"));
            Assert.Equal("ANY", await funcPriceAsync(2000, "H1"));
            // 50000 units exceed ANY's 10000, so NULL, up to 100000, is the only CTE tier left.
            // With no header, 50 units go to ANY, which is cheaper than NULL. At 200000 no CTE
            // tier covers the quantity and the result is null; the NFE tier is never used for CTE.
            Assert.Equal("NULL", await funcPriceAsync(50000, "H1"));
            Assert.Equal("ANY", await funcPriceAsync(50));
            Assert.Null(await funcPriceAsync(200000, "H1"));
        }
    }
}
