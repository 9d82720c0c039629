/*
 * Stores an audited fiscal file with three findings and two document links, checks how the
 * findings are grouped, titled, padded and counted and how the links are found, then releases the
 * links, the findings and the file in that order. Two further tests save, re-save, read, list,
 * update and delete a work flow and its content. Each test builds its own keys.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal.io;
using Xunit;

namespace tests
{
    /// <summary>
    /// The fiscal auditor's data: an audited file (DocFiscal), its findings (DocAudit) titled from the rule
    /// catalogue (clsDataAuditRole), its links to documents (DocFiscLink), and work flows whose content lies in
    /// docbinary.
    /// </summary>
    public class FiscalAuditJobsTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the shared data setup runs before every
        /// test in this class, blocking on Wait.
        /// </summary>
        public FiscalAuditJobsTests()
        {
            clsTestData.funcInitializeAsync().Wait();
        }

        [Fact]
        public async Task AuditedFile_FindingsGroupedAndTitledByRule_LinksFound_AndAllReleased()
        {
            var varDataFiscal = new clsDataDocFiscal();
            var varFiscal = await varDataFiscal.funcInsertAsync(new DocFiscal { DocType = "EFD-ICMS-IPI", Filial = "11222333000181", DocIdnt = "EFD-2024-01", DocDate = "2024-01-31" });
            Assert.Equal(varFiscal.DocId, (await varDataFiscal.funcGetItemByDocIdntAsync("EFD-2024-01")).DocId);
            // The total covers a date range that contains DocDate, so 1 holds only if no other
            // stored file falls inside that range.
            Assert.Equal(1, await varDataFiscal.funcGetTotalAsync("2024-01-01", "2024-01-31"));

            var varDataAudit = new clsDataDocAudit();
            // Each entry is position:rule. Two entries share FISC-ERROR-DOCNUM, so that group
            // counts 2, and positions 10 then 9 go in out of order to test the sorting below.
            foreach (var varFinding in new[] { "10:FISC-ERROR-DOCNUM", "9:FISC-ERROR-DOCNUM", "11:XML-NOT-FOUND" })
            {
                var varPart = varFinding.Split(':');
                await varDataAudit.funcInsertAsync(new DocAudit { DocId = varFiscal.DocId, DocPart = "C100", AudRole = varPart[1], LinePos = varPart[0], StaType = "E" });
            }
            var varGroups = await varDataAudit.funcGetGroupListByDocAsync(varFiscal);
            var varGroup = varGroups.Single(r => r.AudRole == "FISC-ERROR-DOCNUM");
            Assert.Equal("2", varGroup.StTotal);
            Assert.Equal("Número incorreto", varGroup.AudTitle);
            Assert.Equal("11222333000181", varGroup.Filial);
            Assert.Equal("XML não encontrado", varGroups.Single(r => r.AudRole == "XML-NOT-FOUND").AudTitle);
            var varItems = await varDataAudit.funcGetListByAuditGroupAsync(varGroup);
            // Positions come back left-padded with zeros to ten digits and sorted, so 9 becomes
            // 0000000009 and sorts before 0000000010. As plain strings, 10 would sort first.
            Assert.Equal(new[] { "0000000009", "0000000010" }, varItems.Select(r => r.LinePos));
            Assert.Equal(3, (await varDataAudit.funcGetListByDocAsync(varFiscal.DocId)).Count);

            var varDataLink = new clsDataDocFiscLink();
            await varDataLink.funcInsertAsync(new DocFiscLink { DocKey = "KEY-1", DocFisc = varFiscal.DocId, DocPart = "C100", Filial = varFiscal.Filial, DocType = varFiscal.DocType });
            await varDataLink.funcInsertAsync(new DocFiscLink { DocKey = "KEY-2", DocFisc = varFiscal.DocId, Filial = varFiscal.Filial, DocType = varFiscal.DocType });
            // KEY-1 is stored under part C100. It is found when C100 is passed as the fourth
            // argument, even though C170 comes before it.
            Assert.Equal("C100", (await varDataLink.funcGetItemByDocTypeDocKeyDocPart(varFiscal, "KEY-1", "C170", "C100", "")).DocPart);
            // KEY-2 has no DocPart and is still found with "." in both part arguments.
            Assert.Single(await varDataLink.funcGetListAsync(varFiscal, "KEY-2", ".", "."));

            var varReleased = new List<DocFiscal> { varFiscal };
            // Release runs from children to parent: the two links, then the three findings, then
            // the file. Each call returns the rows it removed.
            Assert.Equal(2, await varDataLink.funcReleaseAsync(varReleased));
            Assert.Equal(3, await varDataAudit.funcReleaseAsync(varReleased));
            Assert.Equal(1, await varDataFiscal.funcReleaseAsync(varReleased));
            Assert.Null(await varDataFiscal.funcGetItemByKeyAsync(varFiscal.DocId));
        }

        [Fact]
        public async Task WorkFlow_ContentKeptInDocBinary_ListedByTypeFamily_UpdatedAndDeleted()
        {
            var varDataFlow = new clsDataWorkFlow();
            var varFlow = await varDataFlow.funcInsertAsync(new WorkFlow { ID = "WF-C100", WorkType = "PROC-EFD-ICMS-IPI-C100", Description = "C100" });
            Assert.Equal(1, await varDataFlow.funcSaveContent(varFlow, "<flow>São Paulo</flow>"));
            // The accented text is expected to round-trip unchanged.
            Assert.Equal("<flow>São Paulo</flow>", await varDataFlow.funcGetContent(varFlow));
            // The list argument is a prefix of WorkType, so PROC-EFD-ICMS-IPI finds a flow of type
            // PROC-EFD-ICMS-IPI-C100.
            Assert.Contains("WF-C100", (await varDataFlow.funcGetListAsync("PROC-EFD-ICMS-IPI")).Select(r => r.ID));
            // The description comes from WorkType. Description is still C100 at this point, yet
            // the expected text ends in Bloco C100.
            Assert.Equal("Auditor ICMS IPI - Bloco C100", varDataFlow.funcGetTypeDesc(varFlow));

            varFlow.Description = "Bloco C100";
            await varDataFlow.funcUpdateAsync(varFlow);
            Assert.Equal("Bloco C100", (await varDataFlow.funcGetItemByKeyAsync("WF-C100")).Description);
            Assert.Equal(1, await varDataFlow.funcDeleteAsync(varFlow));
            Assert.False(await varDataFlow.funcExistAsync("WF-C100"));
        }

        [Fact]
        public async Task WorkFlow_ContentSavedAgain_IsReadBackChanged()
        {
            var varDataFlow = new clsDataWorkFlow();
            var varFlow = await varDataFlow.funcInsertAsync(new WorkFlow { ID = "WF-C190", WorkType = "PROC-EFD-ICMS-IPI-C190" });
            await varDataFlow.funcSaveContent(varFlow, "<flow>1</flow>");
            // The second save must replace the stored content, not leave the first version to be
            // read back.
            await varDataFlow.funcSaveContent(varFlow, "<flow>2</flow>");
            Assert.Equal("<flow>2</flow>", await varDataFlow.funcGetContent(varFlow));
            await varDataFlow.funcDeleteAsync(varFlow);
        }
    }
}
