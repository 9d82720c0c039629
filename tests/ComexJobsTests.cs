using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal.io;
using data.fiscal.io.Models.Comex;
using Xunit;

namespace tests
{
    /// <summary>Export declarations (DU-E), their items, links and licences, and the comex deadline rules.</summary>
    public class ComexJobsTests
    {
        [Fact]
        public async Task DeclarationWithJsonItemsLinksAndLicencesIsStoredListedAndReleased()
        {
            await clsTestData.funcInitializeAsync();
            var varHeaderDao = new clsDataDueHeader();
            var varHeader = new DueHeader { Filial = "11222333000144", Num = "24BR0000000011", Status = "em carga", DataDue = "2024-03-10", DtLastSync = "2024-03-01T00:00:00-03:00", GuidJsonBin = Guid.NewGuid().ToString() };
            await varHeaderDao.funcInsertAsync(varHeader);
            await varHeaderDao.funcInsertAsync(new DueHeader { Filial = "11222333000144", Num = "24BR0000000012", Status = "Averbada", DtLastSync = "2024-03-01" });
            Assert.True(await varHeaderDao.funcSetJsonAsync(varHeader.GuidJsonBin, "{\"numero\":\"24BR0000000011\"}"));
            Assert.Equal("{\"numero\":\"24BR0000000011\"}", await varHeaderDao.funcGetJsonAsync(varHeader));
            var varPend = await varHeaderDao.funcGetPendListAsync("11222333000144", new DateTime(2024, 3, 2));
            Assert.Equal("EM CARGA", varPend.Single().Status);
            Assert.Empty(await varHeaderDao.funcGetPendListAsync("11222333000144", new DateTime(2024, 2, 2)));

            await new clsDataDueItem().funcInsertAsync(new DueItem { Filial = varHeader.Filial, Num = varHeader.Num, Item = "1", ExpNFe = "NFE1" });
            await new clsDataDueItemRem().funcInsertAsync(new DueItemRem { Filial = varHeader.Filial, Num = varHeader.Num, Item = "1", RemNFe = "REM1", RemNFeItem = "1" });
            await new clsDataDueLink().funcInsertAsync(new DueLink { Num = varHeader.Num, DocType = "NFE", DocKey = "NFE1" });
            await new clsDataLpcoDueLink().funcSaveAsync(new LpcoDueLink { LpcoNum = "E2400001", DueNum = varHeader.Num, DueItem = "1" });
            await new clsDataLpcoHeader().funcSaveAsync(new LpcoHeader { LpcoNum = "E2400001", BaseLegal = "Portaria 23" });

            Assert.Equal("NFE1", (await new clsDataDueItem().funcGetItemByKeyAsync(varHeader.Filial, varHeader.Num, "001")).ExpNFe);
            Assert.NotNull(await new clsDataDueItemRem().funcGetItemByKeyAsync(varHeader.Filial, varHeader.Num, "01", "REM1", "001"));
            Assert.Single(await new clsDataDueLink().funcGetListAsync(new List<DueHeader> { varHeader }));
            var varLinks = await new clsDataLpcoDueLink().funcGetListAsync(new List<DueHeader> { varHeader });
            Assert.Equal("Portaria 23", (await new clsDataLpcoHeader().funcGetListByDueLinkAsync(varLinks)).Single().ModelDesc);
            Assert.Equal(varHeader.Num, (await varHeaderDao.funcGetItemByDueNumListAsync(new List<DueItemRem> { new DueItemRem { Num = varHeader.Num } })).Single().Num);

            var varList = new List<DueHeader> { varHeader };
            Assert.Equal(1, await new clsDataLpcoHeader().funcReleaseAsync(varLinks, 100));
            Assert.Equal(1, await new clsDataLpcoDueLink().funcReleaseAsync(varList));
            Assert.Equal(1, await new clsDataDueItemRem().funcReleaseAsync(varList));
            Assert.Equal(1, await new clsDataDueItem().funcReleaseAsync(varList));
            Assert.Equal(1, await varHeaderDao.funcReleaseAsync(varList));
            Assert.Equal(0, await varHeaderDao.funcGetTotalAsync("2024-03-01", "2024-03-31"));
        }

        private static ComexDeadLine funcRule(string pNcm, string pState, string pScope, string pDeadLine)
        {
            return new ComexDeadLine { NCM = pNcm, State = pState, Scope = pScope, DeadLine = pDeadLine };
        }

        private static async Task<string> funcDeadLineAsync(string pNcmList, string pUF, string pUFIni, string pReport)
        {
            var varStates = new List<Estado> { new Estado { Code = "35", Sigla = "SP" }, new Estado { Code = "31", Sigla = "MG" } };
            var varDocument = new Document { NCMList = pNcmList, cUF = pUF, UFIni = pUFIni };
            var varRule = await new clsDataComexDeadLine().funcGetAsync(varDocument, pReport, varStates);
            return varRule.DeadLine + "/" + varRule.Warning;
        }

        [Fact]
        public async Task DeadLineMatchesFromMostToLeastSpecificThenDefaults()
        {
            await clsTestData.funcInitializeAsync();
            var varDao = new clsDataComexDeadLine();
            await varDao.funcSyncAsync(new List<ComexDeadLine> { funcRule("8471", "SP", "DirRem", "10"), funcRule("84 71", "", "DirRem", "11"),
                funcRule(null, "SP", "DirRem", "12"), funcRule("*", "*", "DirRem", "13"), funcRule("8471,8473", "SP", "*", "14"),
                funcRule("8471", "*", "*", "15"), funcRule("*", "MG", "*", "16") });
            Assert.Equal("10/20", await funcDeadLineAsync("0101, 8471", "35", "SP", "DirRem"));
            Assert.Equal("11/20", await funcDeadLineAsync("8471", "31", "MG", "DirRem"));
            Assert.Equal("12/20", await funcDeadLineAsync("0101", "35", "SP", "DirRem"));
            Assert.Equal("13/20", await funcDeadLineAsync("0101", "31", "MG", "DirRem"));
            Assert.Equal("14/20", await funcDeadLineAsync("8473", "35", "SP", "IndRem"));
            Assert.Equal("15/20", await funcDeadLineAsync("8471", "31", "MG", "IndRem"));
            Assert.Equal("16/20", await funcDeadLineAsync("0101", "31", "MG", "IndRem"));
            Assert.Equal("180/20", await funcDeadLineAsync("0101", "33", "RJ", "IndRem"));
            Assert.Equal("30/10", await funcDeadLineAsync("0101", "33", "RJ", "ExpBalance"));
            Assert.Equal("/", await funcDeadLineAsync("0101", "33", "RJ", "Other"));

            await varDao.funcSyncAsync(new List<ComexDeadLine> { funcRule("", "", "*", "45"), funcRule("8471", "SP", "DirRem", "5") });
            Assert.Equal(2, (await varDao.funcGetListAsync()).Count);
            Assert.Equal("5/20", await funcDeadLineAsync("8471", "35", "SP", "DirRem"));
            Assert.Equal("45/20", await funcDeadLineAsync("0101", "33", "RJ", "IndRem"));
        }
    }
}
