/*
 * Checks the DU-E export declaration classes and the comex deadline rules. The first test builds a
 * declaration with its JSON, items, remittance items, document links and licence links, then
 * releases them children first and the header last, and each call returns its row count. Deadline
 * rules are loaded by funcSyncAsync from NCM|state|scope|deadline strings. funcCheckAsync turns
 * each NCM list|cUF|UFIni|scope|expected case into a lookup, with SP (35) and MG (31) as the known
 * states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal.io;
using data.fiscal.io.Models.Comex;
using Xunit;

namespace tests
{
    /// <summary>Export declarations (DU-E) with items, links and licences; comex deadline rules.</summary>
    public class ComexJobsTests
    {
        [Fact]
        public async Task DeclarationIsStoredWithJsonListedPendingAndReleased()
        {
            await clsTestData.funcInitializeAsync();
            var varDao = new clsDataDueHeader();
            // D1 is still loading and was last synced on 2024-03-01. D2 is Averbada with the same
            // sync date.
            var varDue = new DueHeader { Filial = "F1", Num = "D1", Status = "em carga", DataDue = "2024-03-10", DtLastSync = "2024-03-01", GuidJsonBin = "G-D1" };
            await varDao.funcInsertAsync(varDue);
            await varDao.funcInsertAsync(new DueHeader { Filial = "F1", Num = "D2", Status = "Averbada", DtLastSync = "2024-03-01" });
            await varDao.funcSetJsonAsync("G-D1", "{\"n\":1}");
            Assert.Equal("{\"n\":1}", await varDao.funcGetJsonAsync(varDue));
            // Status comes back in upper case. With reference date 2024-03-02 only D1 is pending,
            // not the Averbada D2. With 2024-02-02 nothing is pending.
            Assert.Equal("EM CARGA", (await varDao.funcGetPendListAsync("F1", new DateTime(2024, 3, 2))).Single().Status);
            Assert.Empty(await varDao.funcGetPendListAsync("F1", new DateTime(2024, 2, 2)));

            await new clsDataDueItem().funcInsertAsync(new DueItem { Filial = "F1", Num = "D1", Item = "1", ExpNFe = "N1" });
            await new clsDataDueItemRem().funcInsertAsync(new DueItemRem { Filial = "F1", Num = "D1", Item = "1", RemNFe = "R1", RemNFeItem = "1" });
            await new clsDataDueLink().funcInsertAsync(new DueLink { Num = "D1", DocType = "NFE", DocKey = "N1" });
            await new clsDataLpcoDueLink().funcSaveAsync(new LpcoDueLink { LpcoNum = "L1", DueNum = "D1", DueItem = "1" });
            await new clsDataLpcoHeader().funcSaveAsync(new LpcoHeader { LpcoNum = "L1", BaseLegal = "Portaria" });
            // The item stored as "1" is found with the key "001".
            Assert.Equal("N1", (await new clsDataDueItem().funcGetItemByKeyAsync("F1", "D1", "001")).ExpNFe);
            var varList = new List<DueHeader> { varDue };
            var varLinks = await new clsDataLpcoDueLink().funcGetListAsync(varList);
            // Listed through the DU-E licence links, the licence header returns its BaseLegal text
            // in ModelDesc.
            Assert.Equal("Portaria", (await new clsDataLpcoHeader().funcGetListByDueLinkAsync(varLinks)).Single().ModelDesc);

            // Release order: licence headers (in blocks of 100), licence links, remittance items,
            // items, and finally the header. The DU-E link row is still counted before the header
            // is released.
            Assert.Equal(1, await new clsDataLpcoHeader().funcReleaseAsync(varLinks, 100));
            Assert.Equal(1, await new clsDataLpcoDueLink().funcReleaseAsync(varList));
            Assert.Equal(1, await new clsDataDueLink().funcGetTotalAsync(varList));
            Assert.Equal(1, await new clsDataDueItemRem().funcReleaseAsync(varList));
            Assert.Equal(1, await new clsDataDueItem().funcReleaseAsync(varList));
            Assert.Equal("D1", (await varDao.funcGetItemByKeyAsync("F1", "D1")).Num);
            Assert.Equal(1, await varDao.funcReleaseAsync(varList));
            // After its release, the header is no longer found.
            Assert.Null(await varDao.funcGetItemByKeyAsync("F1", "D1"));
        }

        [Fact]
        public async Task LicencesAreCountedAndReleasedInBlocksThatFitTheirNumberExactly()
        {
            await clsTestData.funcInitializeAsync();
            var varDao = new clsDataLpcoHeader();
            foreach (var varNum in new[] { "L12A", "L12B", "L12C" })
            {
                await varDao.funcSaveAsync(new LpcoHeader { LpcoNum = varNum });
            }
            var varLinks = new List<LpcoDueLink> { new LpcoDueLink { LpcoNum = "L12A" }, new LpcoDueLink { LpcoNum = "L12B" } };
            // Only L12A and L12B are linked, so the count is 2 even with a block size of 1, and a
            // release with a block of 2 removes exactly those two. L12C stays.
            Assert.Equal(2, await varDao.funcGetTotalAsync(varLinks, 1));
            Assert.Equal(2, await varDao.funcReleaseAsync(varLinks, 2));
        }

        private static async Task funcSyncAsync(params string[] pRules)
        {
            // Splits each rule into NCM, state, scope and deadline and passes the whole list in
            // one call. The second call in the test shows that a sync replaces the earlier rules.
            await new clsDataComexDeadLine().funcSyncAsync(pRules.Select(r => r.Split('|')).Select(r => new ComexDeadLine { NCM = r[0], State = r[1], Scope = r[2], DeadLine = r[3] }).ToList());
        }

        private static async Task funcCheckAsync(params string[] pCases)
        {
            var varStates = new List<Estado> { new Estado { Code = "35", Sigla = "SP" }, new Estado { Code = "31", Sigla = "MG" } };
            foreach (var varCase in pCases.Select(r => r.Split('|')))
            {
                // The document supplies NCMList, the numeric state code cUF and UFIni. The
                // expected text is deadline/warning.
                var varRule = await new clsDataComexDeadLine().funcGetAsync(new Document { NCMList = varCase[0], cUF = varCase[1], UFIni = varCase[2] }, varCase[3], varStates);
                Assert.Equal(varCase[4], varRule.DeadLine + "/" + varRule.Warning);
            }
        }

        [Fact]
        public async Task DeadLineMatchesFromMostToLeastSpecificThenDefaults()
        {
            await clsTestData.funcInitializeAsync();
            // Rules run from specific to general: NCM with state, NCM alone written with a space
            // ("84 71"), state alone, any with any, a two-NCM list for any scope, NCM alone for
            // any scope, and state alone for any scope.
            await funcSyncAsync("8471|SP|DirRem|10", "84 71||DirRem|11", "|SP|DirRem|12", "*|*|DirRem|13", "8471,8473|SP|*|14", "8471|*|*|15", "*|MG|*|16");
            // DirRem: 0101, 8471 in SP matches 8471|SP (10); 8471 in MG matches "84 71" (11); 0101
            // in SP falls to |SP (12), in MG to *|* (13). IndRem: 8473 in SP hits the list (14);
            // 8471 in MG hits the NCM rule (15); 0101 in MG hits the state rule (16); RJ has no
            // rule and gets 180. ExpBalance defaults to 30 with warning 10, other scopes warn at
            // 20, and an unknown scope gives empty values. A trailing comma still gives 12, and
            // with UFIni empty, cUF 31 finds MG.
            await funcCheckAsync("0101, 8471|35|SP|DirRem|10/20", "8471|31|MG|DirRem|11/20", "0101|35|SP|DirRem|12/20", "0101|31|MG|DirRem|13/20",
                "8473|35|SP|IndRem|14/20", "8471|31|MG|IndRem|15/20", "0101|31|MG|IndRem|16/20", "0101|33|RJ|IndRem|180/20",
                "0101|33|RJ|ExpBalance|30/10", "0101|33|RJ|Other|/", "0101,|35|SP|DirRem|12/20", "0102|31||IndRem|16/20");
            // After this sync only two rules remain. The catch-all ||* at 45 now answers RJ
            // instead of the 180 default, and 8471|SP|DirRem gives 5.
            await funcSyncAsync("||*|45", "8471|SP|DirRem|5");
            Assert.Equal(2, (await new clsDataComexDeadLine().funcGetListAsync()).Count);
            await funcCheckAsync("8471|35|SP|DirRem|5/20", "0101|33|RJ|IndRem|45/20");
        }
    }
}
