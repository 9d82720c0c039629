using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal.io;
using util.fiscal.io;
using Xunit;

namespace tests
{
    /// <summary>
    /// Issue 5: the data jobs on the default SQLite database, through the clsData* classes the way the monitor calls
    /// them. Every test makes its own rows (keys unique to the test) in the run's shared database.
    /// </summary>
    public class DataJobsTests
    {
        private static string funcKey(string pCnpj, string pYyMm, string pModel, int pNum)
        {
            return "35" + pYyMm + pCnpj + pModel + "001" + pNum.ToString("D9") + "1" + "00001234" + "5";
        }

        private static async Task<int> funcSqlAsync(string pSql)
        {
            using (var varDatabase = await new clsZalnolixFactory().funcGetClassAsync())
            {
                await varDatabase.funcOpenAsync();
                return await varDatabase.funcExecuteNonQueryAsync(pSql);
            }
        }

        private static async Task<Document> funcNewDocAsync(string pFilial, string pKey, string pDtAut, string pValor = "10,00")
        {
            var varDataDoc = new clsDataDoc();
            var varDoc = varDataDoc.funcGetDocFromKey(pFilial, pKey);
            varDoc.DtAut = pDtAut;
            varDoc.Valor = pValor;
            await varDataDoc.funcInsertAsync(varDoc);
            return varDoc;
        }

        [Fact]
        public async Task Config_RowOfThisUserIsCreatedWithDefaults_AndBackupAndSyncAreSaved()
        {
            await clsTestData.funcInitializeAsync();
            var varData = new clsDataConfig();
            varData.funcResetBuffer(true);
            var varConfig = await varData.funcGetItemByKeyAsync();
            var varId = clsFingerPrint.Get() + "-" + Environment.UserName;
            Assert.Equal(varId, varConfig.ID);
            Assert.Equal("SQLLITE", varConfig.ZalnolixType);
            Assert.Equal("DBASRV", varConfig.ZalnolixFileStore);
            Assert.Contains(await varData.funcGetListAsync(), r => r.ID == "MONITOR" && r.ZalnolixFileStore == "DBASRV");

            varConfig.UserEmail = "Ana@Example.com ";
            await varData.funcUpdateAsync(varConfig);
            await varData.funcSetDefaultBackupAsync(varConfig);
            var varSynced = await varData.funcSyncZalnolixDataAsync(new Configuration { ZalnolixType = "POSTGRESQL", ZalnolixServer = "db.local" }, true);
            Assert.Equal("SQLLITE", varSynced.ZalnolixType);
            Assert.Equal("db.local", varSynced.ZalnolixServer);

            varData.funcResetBuffer();
            var varStored = (await varData.funcGetListAsync()).Single(r => r.ID == varId);
            Assert.Equal("X", varStored.BackupActive);
            Assert.Equal("CLOUD", varStored.BackupDestin);
            Assert.Equal("db.local", varStored.ZalnolixServer);
            varConfig = await varData.funcGetItemByKeyAsync();
            Assert.Equal("ana@example.com", varConfig.UserEmail);
            Assert.Equal("db.local", varConfig.ZalnolixServer);

            Assert.False(varData.funcIsNewSerial("AB12-CD34-ana", "ab12-cd34-ana"));
            Assert.True(varData.funcIsNewSerial("AB12-CD34-ana", "AB12-CD34-bob"));
            Assert.True(varData.funcIsNewSerial("AB12-CD34-ana", "FF12-CD34-ana"));
        }

        [Fact]
        public async Task Parameter_UserAndGlobalValues_Counters_FilterResets_AndLongValues()
        {
            await clsTestData.funcInitializeAsync();
            var varData = new clsDataParameter();
            await varData.funcSetAsync("P5-THEME", "Dark");
            await varData.funcSetAsync("P5-THEME", "Light", true);
            Assert.Equal(1, await varData.funcAddCounterAsync("P5-COUNT"));
            Assert.Equal(3, await varData.funcAddCounterAsync("P5-COUNT", 2));
            await varData.funcSetAsync("FilterByP5", "35");
            await varData.funcSetAsync("GroupByP5", "Model");
            await varData.funcSetByStartAsync("FilterByP5", "41");
            var varLong = new string('x', 300);
            await varData.funcSetAsync("P5-LONG", varLong);

            varData.funcResetBuffer();
            Assert.Equal("Dark", await varData.funcGetAsync("P5-THEME", false));
            Assert.Equal("Light", await varData.funcGetAsync("P5-THEME", false, true));
            Assert.Equal("3", await varData.funcGetAsync("P5-COUNT", false));
            Assert.Equal("41", await varData.funcGetAsync("FilterByP5", false));
            Assert.Equal(varLong, await varData.funcGetAsync("P5-LONG", false));

            Assert.True(await varData.funcClearFiltersAsync() >= 2);
            varData.funcResetBuffer();
            Assert.Equal("", await varData.funcGetAsync("FilterByP5", false));
            Assert.Equal("", await varData.funcGetAsync("GroupByP5", false));
            Assert.Equal("Dark", await varData.funcGetAsync("P5-THEME", false));
        }

        [Fact]
        public async Task ObjNum_NextIdCountsUpByNameAndByType()
        {
            await clsTestData.funcInitializeAsync();
            var varData = new clsDataObjNum();
            Assert.Equal("1", await varData.funcGetNextIdAsync("P5-Batch"));
            Assert.Equal("2", await varData.funcGetNextIdAsync("p5-batch"));
            var varFirst = long.Parse(await varData.funcGetNextIdAsync(typeof(DataJobsTests)));
            Assert.Equal((varFirst + 1).ToString(), await varData.funcGetNextIdAsync(typeof(DataJobsTests)));
        }

        [Fact]
        public async Task Document_WithItsParts_IsStoredListedTotalledAndHandedToPlugin()
        {
            await clsTestData.funcInitializeAsync();
            var varFilial = "11111111000191";
            var varKey = funcKey("22222222000191", "2403", "55", 4001);
            var varDataDoc = new clsDataDoc();
            var varDoc = await funcNewDocAsync(varFilial, varKey, "2024-03-05", "150,50");
            await new clsDataDocItem().funcInsertAsync(new DocItem { Chave = varKey, nItem = "1", xProd = "Parafuso", infAdProd = new string('a', 600) });
            await new clsDataEvent().funcInsertAsync(new Event { Chave = varKey, tpEvento = "110110", nSeqEvento = "1", xJust = "Correção" });
            await new clsDataDocStatus().funcInsertAsync(new DocStatus { Filial = varFilial, Chave = varKey, Status = "OK" });
            await new clsDataDocLink().funcInsertAsync(new DocLink { DocKey = varKey, RefKey = new string('9', 60) });
            await new clsDataDocHeadText().funcSaveAsync(new DocHeadText { Chave = varKey, infCpl = "Pedido 11" });
            await new clsDataDocHeadText().funcSaveAsync(new DocHeadText { Chave = varKey, infCpl = "Pedido 12" });
            await new clsDataDocDuplicate().funcInsertAsync(new DocDuplicate { Chave = varKey, nDup = "001", vDup = "75,25" });
            await new clsDataEvent790700().funcInsertAsync(new Event790700 { Chave = varKey, tpEvento = "790700", nSeqEvento = "1", nDue = "DUE1", nItem = "1", nItemDue = "1", qItem = "5" });

            var varStored = await new clsDataDoc().funcGetItemByKeyAsync(varFilial, varKey);
            Assert.Equal("4001", varStored.Num);
            varStored.xMotivo = "Autorizado";
            await varDataDoc.funcUpdateAsync(varStored);
            Assert.Equal("Autorizado", (await new clsDataDoc().funcGetListByChaveAsync(varKey)).Single().xMotivo);
            Assert.Equal(1, await varDataDoc.funcGetTotalByFilialDocKeyAsync(varFilial, varKey));
            Assert.True(await varDataDoc.funcGetTotalByModelAsync("55") >= 1);
            Assert.Contains(await varDataDoc.funcGetTotalGroupByModelAsync(), r => r.Item == "55" && r.Quant >= 1);
            var varResume = await varDataDoc.funcGetQuantValueByFullSqlAsync("quant", "total", "SELECT count(*) AS quant, sum(replace(valor, ',', '.')) AS total FROM document WHERE chave = '" + varKey + "'");
            Assert.Equal(1, varResume.Quant);
            Assert.Equal(150.5, varResume.Value);

            Assert.Equal(500, (await new clsDataDocItem().funcGetItemByKeyAsync(varKey, "001")).infAdProd.Length);
            Assert.Equal("Correção", (await new clsDataEvent().funcGetItemByKeyAsync(varKey, "110110", "01")).xJust);
            Assert.NotNull(await new clsDataDocStatus().funcGetItemByKeyAsync(varFilial, varKey, "OK"));
            Assert.Equal(new string('9', 50), (await new clsDataDocLink().funcGetListByDocKeyAsync(varKey)).Single().RefKey);
            Assert.Equal("Pedido 12", (await new clsDataDocHeadText().funcGetItemByKeyAsync(varKey)).infCpl);
            Assert.Equal("75,25", (await new clsDataDocDuplicate().funcGetItemByKeyAsync(varKey, "001")).vDup);
            Assert.Equal("5", (await new clsDataEvent790700().funcGetListByChaveAsync(varKey)).Single().qItem);

            var varPlugin = (await varDataDoc.funcGetListToPluginAsync(new List<Document> { varDoc })).Single();
            Assert.Equal(varKey, varPlugin.Chave);
            Assert.Equal("Parafuso", varPlugin.ItemList.Single().xProd);
        }

        [Fact]
        public async Task AccessKey_IsReadIntoTheDocumentFields()
        {
            var varDoc = new clsDataDoc().funcGetDocFromKey("11111111000191", "35240312345678000195570020000456781000012345");
            Assert.Equal("35", varDoc.cUF);
            Assert.Equal("2024", varDoc.Ano);
            Assert.Equal("03", varDoc.Mes);
            Assert.Equal("2024-03-01", varDoc.DtEmi);
            Assert.Equal("12345678000195", varDoc.EmitID);
            Assert.Equal("57", varDoc.Model);
            Assert.Equal("2", varDoc.Serie);
            Assert.Equal("45678", varDoc.Num);
            Assert.Equal("11111111000191", varDoc.Filial);
        }

        [Fact]
        public async Task Document_ListsByFilterAndFullSql_PageThroughTheRows()
        {
            await clsTestData.funcInitializeAsync();
            var varFilial = "11111111000272";
            for (var varNum = 1; varNum <= 5; varNum++)
            {
                await funcNewDocAsync(varFilial, funcKey("33333333000191", "2402", "55", varNum), "2011-02-0" + varNum);
            }
            var varDataDoc = new clsDataDoc();
            var varPage = await varDataDoc.funcGetByFilterAsync("Filial = '" + varFilial + "'", "Chave", 2, 2);
            Assert.Equal(new[] { "3", "4" }, varPage.Select(r => r.Num));
            var varSql = "SELECT * FROM document WHERE Filial = '" + varFilial + "' ORDER BY Chave DESC";
            Assert.Equal(new[] { "5", "4" }, (await varDataDoc.funcGetListByFullSqlAsync(varSql, 2)).Select(r => r.Num));
            Assert.Equal(new[] { "1" }, (await varDataDoc.funcGetListByFullSqlAsync(varSql, 2, 4)).Select(r => r.Num));
            Assert.Equal(3, (await varDataDoc.funcGetListAsync("2011-02-02", "2011-02-04", 10)).Count(r => r.Filial == varFilial));
        }

        [Fact]
        public async Task Annotations_TagNoteAndFiscalReset_AreSaved_AndTheTagCatalogueKeepsItsRows()
        {
            await clsTestData.funcInitializeAsync();
            var varDataTag = new clsDataTag();
            await varDataTag.funcInsertAsync(new Tag { Code = "P5-TAG", Nome = "Revisar", Color = "Blue" });
            var varTag = await varDataTag.funcGetItemByNameAsync("Revisar");
            varTag.Color = "Green";
            await varDataTag.funcUpdateAsync(varTag);
            Assert.Contains(await new clsDataTag().funcGetListAsync(true), r => r.Code == "P5-TAG" && r.Color == "Green");

            var varFilial = "11111111000434";
            var varKey = funcKey("44444444000191", "2405", "55", 7);
            var varDoc = await funcNewDocAsync(varFilial, varKey, "2024-05-02");
            await funcSqlAsync("UPDATE document SET DtRegFisc = '2024-05-03', UsRegFisc = 'fiscal' WHERE Chave = '" + varKey + "'");
            var varRef = new List<Document> { new Document { Filial = varFilial, Chave = varKey } };
            var varDataDoc = new clsDataDoc();
            Assert.True(await varDataDoc.funcSetTagAsync(varRef, "P5-TAG", true));
            var varStored = await new clsDataDoc().funcGetItemByKeyAsync(varFilial, varKey);
            Assert.Equal("P5-TAG", varStored.Tag);
            Assert.False(string.IsNullOrEmpty(varStored.TagDtHr));
            Assert.Equal("2024-05-03", varStored.DtRegFisc);
            await varDataDoc.funcSetDocNoteAsync(varStored, "Conferir " + new string('n', 1200));
            Assert.Equal(1000, (await new clsDataDoc().funcGetListByChaveAsync(varKey)).Single().DocNote.Length);
            await varDataDoc.funcRemoveDocNoteAsync(varRef, true);
            await varDataDoc.funcResetFiscalAsync(varRef, true);
            varStored = (await new clsDataDoc().funcGetListByChaveAsync(varKey)).Single();
            Assert.True(string.IsNullOrEmpty(varStored.DocNote) && string.IsNullOrEmpty(varStored.DtRegFisc) && string.IsNullOrEmpty(varStored.UsRegFisc));
            Assert.Equal("P5-TAG", varStored.Tag);

            await varDataTag.funcDeleteAsync(varTag);
            Assert.False(await new clsDataTag().funcExistAsync("P5-TAG"));
        }

        [Fact]
        public async Task Views_JoinTheDocumentWithItsEvents_AndTheFullSqlListsMapTheirColumns()
        {
            await clsTestData.funcInitializeAsync();
            var varFilial = "11111111000515";
            var varKey = funcKey("55555555000191", "2406", "57", 8);
            var varDoc = await funcNewDocAsync(varFilial, varKey, "2024-06-02");
            await new clsDataEvent().funcInsertAsync(new Event { Chave = varKey, tpEvento = "110110", nSeqEvento = "1", xJust = "Texto corrigido" });
            await new clsDataEvent790700().funcInsertAsync(new Event790700 { Chave = varKey, tpEvento = "790700", nSeqEvento = "1", nDue = "1", nItem = "1", nItemDue = "1", qItem = "7" });
            await new clsDataDocItem().funcInsertAsync(new DocItem { Chave = varKey, nItem = "1", xProd = "Frete" });
            await new clsDataDocLink().funcInsertAsync(new DocLink { DocKey = varKey, RefKey = "REF-1" });

            var varView = await new clsDataDocView().funcGetItemByKeyAsync(new ObjDocView { FiliaKey = varFilial, DocmtKey = varKey, EventKey = "110110", SequcKey = "1" });
            Assert.Equal("8", varView.Num);
            Assert.Equal("Texto corrigido", varView.EvtxJust);
            varView.xMotivo = "Visto";
            await new clsDataDocView().funcUpdateDocAsync(varView);
            Assert.Equal("Visto", (await new clsDataDoc().funcGetListByChaveAsync(varKey)).Single().xMotivo);
            var var790700 = await new clsDataDocEvent790700().funcGetItemByKeyAsync(new ObjDocView { FiliaKey = varFilial, DocmtKey = varKey, EventKey = "790700", SequcKey = "1" });
            Assert.Equal("7", var790700.qItem);
            Assert.Equal(varFilial, var790700.Filial);

            var varWhere = " WHERE document.Chave = '" + varKey + "'";
            var varEventSql = "SELECT document.*, event.tpEvento AS TpEvento, event.xJust AS EvtxJust FROM document JOIN event ON event.Chave = document.Chave" + varWhere;
            Assert.Equal("Texto corrigido", (await new clsDataDocView().funcGetListByFullSqlAsync(varEventSql, 10)).Single().EvtxJust);
            Assert.Equal("110110", (await new clsDataDocEventCCe().funcGetListByFullSqlAsync(varEventSql, 10)).Single().TpEvento);
            Assert.Equal("Texto corrigido", (await new clsDataDocEventCancel().funcGetListByFullSqlAsync(varEventSql, 10)).Single().EvtxJust);
            Assert.Equal("7", (await new clsDataDocEvent790700().funcGetListByFullSqlAsync("SELECT document.*, event790700.qItem FROM document JOIN event790700 ON event790700.Chave = document.Chave" + varWhere, 10)).Single().qItem);
            Assert.Equal("texto corrigido", (await new clsDataCTeDuplicado().funcGetListByFullSqlAsync("SELECT document.*, event.xJust AS Reason FROM document JOIN event ON event.Chave = document.Chave" + varWhere, 10)).Single().Reason.ToLower());
            Assert.Equal(varKey, (await new clsDataDocCTeError().funcGetListByFullSqlAsync("SELECT document.*, event.xJust AS Reason FROM document JOIN event ON event.Chave = document.Chave" + varWhere, 10)).Single().Chave);
            Assert.Equal("Frete", (await new clsDataDocDocItem().funcGetListByFullSqlAsync("SELECT docitem.*, document.Num FROM docitem JOIN document ON document.Chave = docitem.Chave" + varWhere, 10)).Single().xProd);
            Assert.Equal("REF-1", (await new clsDataDocDocLink().funcGetListByFullSqlAsync("SELECT document.*, doclink.RefKey AS LinkRefKey FROM document JOIN doclink ON doclink.DocKey = document.Chave" + varWhere, 10)).Single().LinkRefKey);
        }

        [Fact]
        public async Task Binary_FilesGoInAndOutOfTheDatabase_AndFollowTheStoreOfTheConfiguration()
        {
            await clsTestData.funcInitializeAsync();
            var varFile = Path.Combine(clsTestData.DataFolder, "P5-Nota.XML");
            File.WriteAllText(varFile, "<nfe>1</nfe>");
            var varData = new clsDataDocBinary();
            Assert.Equal(1, await varData.funcPutAsync(varFile));
            Assert.Equal("<nfe>1</nfe>", System.Text.Encoding.UTF8.GetString((await new clsDataDocBinary().funcGetAsync(varFile)).ToArray()));
            File.Delete(varFile);
            Assert.Equal(varFile, await new clsDataDocBinary().funcGetInLocalAsync(varFile));
            Assert.Equal("<nfe>1</nfe>", File.ReadAllText(varFile));
            await varData.funcDeleteAsync("p5-nota.xml");
            Assert.Equal(0, (await varData.funcGetAsync(varFile)).Length);

            var varFilial = new FilialView { CNPJ = "11111111000606", Nome = "Loja" };
            var varKey = funcKey("66666666000191", "2407", "55", 9);
            var varDoc = new clsDataDoc().funcGetDocFromKey(varFilial.CNPJ, varKey);
            varDoc.HasXml = "X";
            var varDbaSrv = new Configuration { ZalnolixFileStore = "DBASRV" };
            var varFolder = new Configuration { ZalnolixFileStore = "FOLDER" };
            var varPath = clsDataGeral.funcGetFilePath(varDbaSrv, varFilial, varKey, false);
            Assert.Equal(Path.Combine(clsTestData.DataFolder, varFilial.CNPJ) + "\\" + varKey + ".xml", varPath);
            Assert.EndsWith(varKey + "_DFeDist.pdf", clsDataGeral.funcGetFilePath(varDbaSrv, varFilial, varKey, true, "PDF"));
            Assert.Equal(varPath, await clsDataGeral.funcGetBinaryFileAsync(varFolder, varFilial, varKey, varDoc));
            Assert.False(File.Exists(varPath));

            await new clsDataDocBinary().funcPutAsync(varKey + ".xml", new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<cte/>")));
            var varLocal = await clsDataGeral.funcGetBinaryFileAsync(varDbaSrv, varFilial, varKey, varDoc);
            Assert.Equal("<cte/>", File.ReadAllText(varLocal));
            Assert.Equal(varLocal, await clsDataGeral.funcGetBinaryFileAsync(varFolder, varFilial, varKey, varDoc));
            File.WriteAllText(varPath.Replace(".xml", ".pdf"), "%PDF");
            Assert.False(clsDataGeral.funcReleaseBinary(varFolder, varPath));
            Assert.True(File.Exists(varPath));
            Assert.True(clsDataGeral.funcReleaseBinary(varDbaSrv, new List<string> { varPath }));
            Assert.False(File.Exists(varPath) || File.Exists(varPath.Replace(".xml", ".pdf")));
        }

        [Fact]
        public async Task Purge_ReleasesTheOldDocumentsWithTheirRows_AndKeepsTheNewer()
        {
            await clsTestData.funcInitializeAsync();
            var varKeys = new List<string>();
            foreach (var varDtAut in new[] { "2012-01-10", "2012-02-20", "2012-08-15" })
            {
                var varKey = funcKey("77777777000191", "12" + varDtAut.Substring(5, 2), "55", varKeys.Count + 1);
                varKeys.Add(varKey);
                await funcNewDocAsync("11111111000787", varKey, varDtAut);
                await new clsDataDocItem().funcInsertAsync(new DocItem { Chave = varKey, nItem = "1" });
                await new clsDataEvent().funcInsertAsync(new Event { Chave = varKey, tpEvento = "210200", nSeqEvento = "1" });
                await new clsDataDocStatus().funcInsertAsync(new DocStatus { Filial = "11111111000787", Chave = varKey, Status = "OK" });
                await new clsDataDocLink().funcInsertAsync(new DocLink { DocKey = varKey, RefKey = "R" });
                await new clsDataDocHeadText().funcSaveAsync(new DocHeadText { Chave = varKey, infCpl = "T" });
                await new clsDataDocDuplicate().funcInsertAsync(new DocDuplicate { Chave = varKey, nDup = "1" });
                await new clsDataEvent790700().funcInsertAsync(new Event790700 { Chave = varKey, tpEvento = "790700", nSeqEvento = "1", nDue = "D", nItem = "1", nItemDue = "1" });
                await new clsDataDocBinary().funcPutAsync(varKey + "_DFeDist.xml", new MemoryStream(new byte[] { 1 }));
            }
            var varDataDoc = new clsDataDoc();
            Assert.Equal(2, await varDataDoc.funcGetTotalAsync("2012-01-01", "2012-06-30"));
            var varFirst = await varDataDoc.funcGetListAsync("2012-01-01", "2012-06-30", 1);
            Assert.Single(varFirst);
            var varOld = await varDataDoc.funcGetListAsync("2012-01-01", "2012-06-30", 100);
            Assert.Equal(2, await new clsDataEvent().funcGetTotalAsync(varOld));

            await new clsDataDocItem().funcReleaseAsync(varOld);
            await new clsDataEvent().funcReleaseAsync(varOld);
            await new clsDataDocStatus().funcReleaseAsync(varOld);
            await new clsDataDocLink().funcReleaseAsync(varOld);
            await new clsDataDocHeadText().funcReleaseAsync(varOld);
            await new clsDataDocDuplicate().funcReleaseAsync(varOld);
            await new clsDataEvent790700().funcReleaseAsync(varOld);
            Assert.Equal(2, await new clsDataDocBinary().funcReleaseDocFiscalAsync(varOld));
            Assert.Equal(2, await varDataDoc.funcReleaseAsync(varOld));

            var varNew = new List<Document> { new Document { Chave = varKeys[2] } };
            Assert.Equal(0, await varDataDoc.funcGetTotalAsync("2012-01-01", "2012-06-30"));
            Assert.Equal(0, await new clsDataEvent().funcGetTotalAsync(varOld) + await new clsDataDocItem().funcGetTotalAsync(varOld) + await new clsDataDocStatus().funcGetTotalAsync(varOld)
                + await new clsDataDocLink().funcGetTotalAsync(varOld) + await new clsDataDocHeadText().funcGetTotalAsync(varOld) + await new clsDataDocDuplicate().funcGetTotalAsync(varOld)
                + await new clsDataEvent790700().funcGetTotalAsync(varOld));
            Assert.Equal(7, await new clsDataEvent().funcGetTotalAsync(varNew) + await new clsDataDocItem().funcGetTotalAsync(varNew) + await new clsDataDocStatus().funcGetTotalAsync(varNew)
                + await new clsDataDocLink().funcGetTotalAsync(varNew) + await new clsDataDocHeadText().funcGetTotalAsync(varNew) + await new clsDataDocDuplicate().funcGetTotalAsync(varNew)
                + await new clsDataEvent790700().funcGetTotalAsync(varNew));
            Assert.Equal(1, (await new clsDataDocBinary().funcGetAsync(varKeys[2] + "_DFeDist.xml")).Length);
            Assert.Equal(0, (await new clsDataDocBinary().funcGetAsync(varKeys[0] + "_DFeDist.xml")).Length);
        }

        [Fact]
        public async Task Update_WritesOnlyTheFieldsChangedSinceTheRead_SoAnotherMachinesChangesSurvive()
        {
            await clsTestData.funcInitializeAsync();
            var varDataConfig = new clsDataConfig();
            varDataConfig.funcResetBuffer();
            var varConfig = await varDataConfig.funcGetItemByKeyAsync();
            varConfig.UserEmail = "ana@example.com";
            await varDataConfig.funcUpdateAsync(varConfig);
            await funcSqlAsync("UPDATE configuration SET UserName = 'Outro PC', UserPhone = '1' WHERE ID = '" + varConfig.ID + "'");
            varConfig.UserPhone = "2";
            await varDataConfig.funcUpdateAsync(varConfig);
            await funcSqlAsync("UPDATE configuration SET UserPhone = '3' WHERE ID = '" + varConfig.ID + "'");
            await varDataConfig.funcUpdateAsync(varConfig);
            var varStored = (await varDataConfig.funcGetListAsync()).Single(r => r.ID == varConfig.ID);
            Assert.Equal("Outro PC", varStored.UserName);
            Assert.Equal("3", varStored.UserPhone);

            var varKey = funcKey("88888888000191", "2408", "55", 10);
            await funcNewDocAsync("11111111000868", varKey, "2024-08-01");
            var varDataDoc = new clsDataDoc();
            var varDoc = await varDataDoc.funcGetItemByKeyAsync("11111111000868", varKey);
            await funcSqlAsync("UPDATE document SET xMotivo = 'Outro PC' WHERE Chave = '" + varKey + "'");
            varDoc.Protc = "135";
            await varDataDoc.funcUpdateAsync(varDoc);
            varDoc = (await varDataDoc.funcGetListByChaveAsync(varKey)).Single();
            Assert.Equal("Outro PC", varDoc.xMotivo);
            Assert.Equal("135", varDoc.Protc);
        }

        [Fact]
        public void Profile_RegistryCopyHoldsTheProfileButNotItsCredentials()
        {
            var varNames = typeof(ZalnolixConStrModel).GetProperties().Select(r => r.Name).ToList();
            var varOld = varNames.ToDictionary(r => r, r => new[] { clsFunction.funcGetRegisterValue(r, false), clsFunction.funcGetRegisterValue(r, true) });
            try
            {
                var varModel = new ZalnolixConStrModel { ZalnolixGuid = "P5-GUID", ZalnolixType = "MYSQL", ZalnolixServer = "db.local", ZalnolixUserId = "monitor", ZalnolixPassword = "s3cret" };
                Assert.False(new clsZalnolixConStr().funcSaveZalnolixConfigRegedit(varModel).HasError);
                Assert.Equal("MYSQL", clsFunction.funcGetRegisterValue("ZalnolixType", false));
                Assert.Equal("db.local", clsFunction.funcGetRegisterValue("ZalnolixServer", true));
                Assert.Equal("P5-GUID", clsFunction.funcGetRegisterValue("ZalnolixGuid", true));
                Assert.Equal("", clsFunction.funcGetRegisterValue("ZalnolixConStr", true));
                Assert.NotEqual("monitor", clsFunction.funcGetRegisterValue("ZalnolixUserId", false));
                Assert.NotEqual("s3cret", clsFunction.funcGetRegisterValue("ZalnolixPassword", true));
            }
            finally
            {
                foreach (var varItem in varOld)
                {
                    clsFunction.funcSetRegisterValue(varItem.Key, varItem.Value[0] ?? "", false);
                    clsFunction.funcSetRegisterValue(varItem.Key, varItem.Value[1] ?? "", true);
                }
            }
        }

        [Fact]
        public async Task Profile_DeleteAndReset_AndTheLocalProfileIsNotSyncedIntoTheConfiguration()
        {
            await clsTestData.funcInitializeAsync();
            var varFactory = new clsZalnolixFactory();
            (await varFactory.funcGetClassAsync()).Dispose();
            var varConStr = new clsZalnolixConStr();
            var varDefault = new ZalnolixConStrModel { ZalnolixGuid = varFactory.funcGetZalnolixGuid(), ZalnolixType = "SQLLITE", ZalnolixName = varFactory.funcGetZalnolixName() };
            try
            {
                Assert.False(varConStr.funcResetZalnolixConfigBuffer().HasError);
                Assert.Empty(varConStr.funcLoadZalnolixConfigBuffer());
                varConStr.funcSaveZalnolixConfigBuffer(new ZalnolixConStrModel { ZalnolixGuid = varDefault.ZalnolixGuid, ZalnolixType = "SQLLITE", ZalnolixServer = "db.sync" });
                varConStr.funcSaveZalnolixConfigBuffer(new ZalnolixConStrModel { ZalnolixType = "MYSQL", ZalnolixConStr = new clsSecurity().funcEncryptTextSymetric("Server=db", false) });
                var varMySql = varConStr.funcLoadZalnolixConfigBuffer().Single(r => r.ZalnolixType == "MYSQL");
                Assert.False(varConStr.funcDeleteZalnolixConfigBuffer(varMySql).HasError);
                Assert.Equal(varDefault.ZalnolixGuid, varConStr.funcLoadZalnolixConfigBuffer().Single().ZalnolixGuid);

                Assert.False(await varConStr.funcSyncConfigZalnolixConStrAsync());
                Assert.NotEqual("db.sync", (await new clsDataConfig().funcGetItemByKeyAsync()).ZalnolixServer);
            }
            finally
            {
                varConStr.funcResetZalnolixConfigBuffer();
                varConStr.funcSaveZalnolixConfigBuffer(varDefault);
            }
        }

        [Fact]
        public void ConnectionStrings_AreBuiltPerEngine_AndTheServerEnginesHaveImages()
        {
            var varConfig = new Configuration { ZalnolixName = "Fiscal", ZalnolixServer = "db", ZalnolixPort = "5432", ZalnolixUserId = "monitor", ZalnolixPassword = new clsSecurity().funcEncryptTextSymetric("s3cret", false), ZalnolixConStr = "SslMode=Disable;" };
            Assert.Equal("Server=db; Port=5432; Uid=monitor; Pwd =s3cret;Database =fiscal;MaxPoolSize=200;Timeout=120;SslMode=Disable;", clsDataGeral.funcGetZalnolixStrCon("POSTGRESQL", varConfig));
            var varMySql = new ZalnolixConStrModel { ZalnolixType = "MYSQL", ZalnolixServer = "db", ZalnolixPort = "3306", ZalnolixUserId = "root", ZalnolixPassword = "p", ZalnolixName = "Fiscal" };
            Assert.Equal("Server=db; Port=3306; Uid=root; Pwd=p;Database =fiscal;", clsDataGeral.funcGetZalnolixStrCon(varMySql));
            Assert.Equal("Server=(LocalDB)\\MSSQLLocalDB; Integrated Security=true;MultipleActiveResultSets=True;Database=zalsariadba;AttachDbFileName=" + new clsFileManager().funcGetSqlSrvLocZalnolixName() + ";", clsDataGeral.funcGetZalnolixStrCon("SQLSRVLOC", "any"));
            Assert.Equal("Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST=ora)(PORT=1521)))(CONNECT_DATA=(SERVER=DEDICATED)(SID=XE))); User Id=sys;Password=p;", clsDataGeral.funcGetZalnolixStrCon("ORACLE", "ora", "XE", "1521", "sys", "p", "", ""));
            Assert.Equal("", clsDataGeral.funcGetZalnolixStrCon("SQLLITE", "fiscal"));
            foreach (var varType in new[] { "POSTGRESQL", "MYSQL", "SQLSERVER", "SQLSRVLOC", "ORACLE" })
            {
                Assert.True(clsDataGeral.funcGetZalnolixImage(varType).Width > 0);
            }
            Assert.Null(clsDataGeral.funcGetZalnolixImage("SQLLITE"));
        }

        [Fact]
        public async Task Document_OfARealBranchClearsItsPlaceholderCopy()
        {
            await clsTestData.funcInitializeAsync();
            var varDummy = clsDataGeral.funcGetFilialDummnyIdnt();
            await funcSqlAsync("DELETE FROM filial WHERE CNPJ = '" + varDummy + "'");
            await funcSqlAsync("INSERT INTO filial (CNPJ, Nome) VALUES ('" + varDummy + "', 'Sem vínculo')");
            typeof(clsDataGeral).GetField("_HasFilialDummny", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            var varKey = funcKey("99999999000191", "2409", "55", 11);
            await funcNewDocAsync(varDummy, varKey, "2024-09-01");
            await new clsDataDocStatus().funcInsertAsync(new DocStatus { Filial = varDummy, Chave = varKey, Status = "OK" });

            Assert.True(await clsDataGeral.funcClearDummyDocAsync(new Document { Filial = "11111111000949", Chave = varKey }));
            Assert.Equal(0, await new clsDataDoc().funcGetTotalByDocKeyAsync(varKey));
            Assert.Null(await new clsDataDocStatus().funcGetItemByKeyStatAsync(varKey, "OK"));
        }
    }
}
