/*
 * Runs the data classes against the run's SQLite database, giving each test keys that no other
 * test uses. funcKey builds 44-digit access keys. funcSqlAsync writes through a separate
 * connection, acting as another machine. funcNewDocAsync stores a document derived from a key, and
 * funcNewDocRowsAsync adds one row to each of seven child tables, which funcDocRowsAsync counts or
 * releases. The tests cover configuration, parameters, counters, documents and their views, binary
 * files, purge, partial updates, the placeholder branch and connection profiles, and restore the
 * profile file and registry values they change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using data.fiscal.io;
using util.fiscal.io;
using Xunit;

namespace tests
{
    /// <summary>
    /// The data jobs on the run's SQLite database, each test on rows (keys) of its own.
    /// </summary>
    public class DataJobsTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this blocking call runs the shared
        /// initialization before every test in the class.
        /// </summary>
        public DataJobsTests()
        {
            clsTestData.funcInitializeAsync().GetAwaiter().GetResult();
        }

        // cUF(2) AAMM(4) CNPJ(14) mod(2) serie(3) nNF(9) tpEmis(1) cNF(8) cDV(1)
        private static string funcKey(string pCnpj, string pYyMm, int pNum)
        {
            // Worked case: funcKey("22222222000191", "2403", 4001) gives 35, 2403, the CNPJ, 55001
            // (model 55, serie 001), 000004001, and 1000012345 (tpEmis 1, cNF 00001234, cDV 5),
            // which is 2+4+14+5+9+10 = 44 digits.
            return "35" + pYyMm + pCnpj + "55001" + pNum.ToString("D9") + "1000012345";
        }

        // Another machine writing to the database.
        private static async Task funcSqlAsync(string pSql)
        {
            // Takes a fresh connection from the factory, opened and disposed on each call, so the
            // SQL runs outside the data classes and whatever they hold in memory.
            using (var varDatabase = await new clsZalnolixFactory().funcGetClassAsync())
            {
                await varDatabase.funcOpenAsync();
                await varDatabase.funcExecuteNonQueryAsync(pSql);
            }
        }

        private static async Task<Document> funcNewDocAsync(string pFilial, string pKey, string pDtAut, string pValor = "10,00")
        {
            // Filial, state, dates, model, serie and number all come from the key. Only DtAut and
            // Valor are set here, and Valor uses a decimal comma.
            var varDoc = new clsDataDoc().funcGetDocFromKey(pFilial, pKey);
            varDoc.DtAut = pDtAut;
            varDoc.Valor = pValor;
            await new clsDataDoc().funcInsertAsync(varDoc);
            return varDoc;
        }

        private static async Task funcNewDocRowsAsync(string pFilial, string pKey)
        {
            // The 600-character infAdProd reads back as 500 characters, and the 60-character
            // RefKey as 50. Two saves of the head text leave the second one.
            await new clsDataDocItem().funcInsertAsync(new DocItem { Chave = pKey, nItem = "1", xProd = "Parafuso", infAdProd = new string('a', 600) });
            await new clsDataEvent().funcInsertAsync(new Event { Chave = pKey, tpEvento = "110110", nSeqEvento = "1", xJust = "Correção" });
            await new clsDataDocStatus().funcInsertAsync(new DocStatus { Filial = pFilial, Chave = pKey, Status = "OK" });
            await new clsDataDocLink().funcInsertAsync(new DocLink { DocKey = pKey, RefKey = new string('9', 60) });
            await new clsDataDocHeadText().funcSaveAsync(new DocHeadText { Chave = pKey, infCpl = "Pedido 11" });
            await new clsDataDocHeadText().funcSaveAsync(new DocHeadText { Chave = pKey, infCpl = "Pedido 12" });
            await new clsDataDocDuplicate().funcInsertAsync(new DocDuplicate { Chave = pKey, nDup = "001", vDup = "75,25" });
            await new clsDataEvent790700().funcInsertAsync(new Event790700 { Chave = pKey, tpEvento = "790700", nSeqEvento = "1", nDue = "24BR0001234567", nItem = "2", nItemDue = "1", qItem = "5" });
        }

        // The rows of the documents in all those tables: counted, or released.
        private static async Task<long> funcDocRowsAsync(List<Document> pDocs, bool pRelease = false)
        {
            long varTotal = 0;
            // dynamic lets one loop call funcReleaseAsync or funcGetTotalAsync on seven unrelated
            // classes. Each call adds its row count, so one document with one row per table counts
            // 7.
            foreach (dynamic varData in new object[] { new clsDataDocItem(), new clsDataEvent(), new clsDataDocStatus(), new clsDataDocLink(), new clsDataDocHeadText(), new clsDataDocDuplicate(), new clsDataEvent790700() })
            {
                varTotal += pRelease ? await varData.funcReleaseAsync(pDocs) : await varData.funcGetTotalAsync(pDocs);
            }
            return varTotal;
        }

        [Fact]
        public async Task Config_RowOfTheUserGetsDefaults_BackupAndSyncAreSaved()
        {
            var varData = new clsDataConfig();
            // Passing true to funcResetBuffer makes the next read come from the database. The row
            // returned is keyed by this machine and user and has type SQLLITE and store DBASRV.
            varData.funcResetBuffer(true);
            var varConfig = await varData.funcGetItemByKeyAsync();
            // The row ID is the machine fingerprint and the OS user name joined by "-".
            Assert.Equal(clsFingerPrint.Get() + "-" + Environment.UserName + "|SQLLITE|DBASRV", string.Join("|", varConfig.ID, varConfig.ZalnolixType, varConfig.ZalnolixFileStore));
            Assert.Contains(await varData.funcGetListAsync(), r => r.ID == "MONITOR" && r.ZalnolixFileStore == "DBASRV");

            // The email is stored trimmed and in lower case, as the read-back below shows.
            varConfig.UserEmail = "Ana@Example.com ";
            await varData.funcUpdateAsync(varConfig);
            await varData.funcSetDefaultBackupAsync(varConfig);
            // Syncing from a POSTGRESQL configuration returns a configuration still typed SQLLITE,
            // but the later read shows that the server db.local was taken over.
            Assert.Equal("SQLLITE", (await varData.funcSyncZalnolixDataAsync(new Configuration { ZalnolixType = "POSTGRESQL", ZalnolixServer = "db.local" }, true)).ZalnolixType);

            varData.funcResetBuffer();
            var varStored = (await varData.funcGetListAsync()).Single(r => r.ID == varConfig.ID);
            // funcSetDefaultBackupAsync leaves backup active as X with destination CLOUD.
            Assert.Equal("X|CLOUD", varStored.BackupActive + "|" + varStored.BackupDestin);
            varConfig = await varData.funcGetItemByKeyAsync();
            Assert.Equal("ana@example.com|db.local", varConfig.UserEmail + "|" + varConfig.ZalnolixServer);

            // A serial that differs only in letter case is not new. A different last part or a
            // different first block is new.
            Assert.Equal(new[] { false, true, true }, new[] { "ab12-cd34-ana", "AB12-CD34-bob", "FF12-CD34-ana" }.Select(r => varData.funcIsNewSerial("AB12-CD34-ana", r)));
        }

        [Fact]
        public async Task Parameter_UserAndGlobalValues_Counters_FilterResets_LongValues()
        {
            var varData = new clsDataParameter();
            // The user value Dark and the global value Light of the same code are kept apart; the
            // third argument of funcGetAsync reads the global one.
            await varData.funcSetAsync("P5-THEME", "Dark");
            await varData.funcSetAsync("P5-THEME", "Light", true);
            // The counter starts at 1 and then adds the given step, 1 + 2 = 3, which reads back as
            // the text "3".
            Assert.Equal(1, await varData.funcAddCounterAsync("P5-COUNT"));
            Assert.Equal(3, await varData.funcAddCounterAsync("P5-COUNT", 2));
            await varData.funcSetAsync("FilterByP5", "35");
            await varData.funcSetAsync("GroupByP5", "Model");
            // Sets FilterByP5 to 41, as the read-back shows.
            await varData.funcSetByStartAsync("FilterByP5", "41");
            // A 300-character value comes back whole.
            await varData.funcSetAsync("P5-LONG", new string('x', 300));
            await varData.funcSetAsync(new List<Parameter> { new Parameter { Code = "P5-LIST-OLD", Value = "1" } });
            // Saving a list updates the codes that exist and adds the new ones, so OLD becomes 2
            // and NEW is 3.
            await varData.funcSetAsync(new List<Parameter> { new Parameter { Code = "P5-LIST-OLD", Value = "2" }, new Parameter { Code = "P5-LIST-NEW", Value = "3" } });

            varData.funcResetBuffer();
            Assert.Equal("Dark", await varData.funcGetAsync("P5-THEME", false));
            Assert.Equal("Light", await varData.funcGetAsync("P5-THEME", false, true));
            Assert.Equal("3|41", await varData.funcGetAsync("P5-COUNT", false) + "|" + await varData.funcGetAsync("FilterByP5", false));
            Assert.Equal(new string('x', 300), await varData.funcGetAsync("P5-LONG", false));
            Assert.Equal("2|3", await varData.funcGetAsync("P5-LIST-OLD", false) + "|" + await varData.funcGetAsync("P5-LIST-NEW", false));

            // Clearing filters empties the FilterBy and GroupBy values, while the theme keeps
            // Dark.
            await varData.funcClearFiltersAsync();
            varData.funcResetBuffer();
            Assert.Equal("", await varData.funcGetAsync("FilterByP5", false) + await varData.funcGetAsync("GroupByP5", false));
            Assert.Equal("Dark", await varData.funcGetAsync("P5-THEME", false));
        }

        [Fact]
        public async Task ObjNum_NextIdCountsUpByNameAndByType()
        {
            var varData = new clsDataObjNum();
            // Names match without regard to case, so p5-batch continues at 2. The type overload
            // continues from wherever the shared database stands, so only the step of 1 is
            // asserted.
            Assert.Equal("1", await varData.funcGetNextIdAsync("P5-Batch"));
            Assert.Equal("2", await varData.funcGetNextIdAsync("p5-batch"));
            var varFirst = long.Parse(await varData.funcGetNextIdAsync(typeof(DataJobsTests)));
            Assert.Equal((varFirst + 1).ToString(), await varData.funcGetNextIdAsync(typeof(DataJobsTests)));
        }

        [Fact]
        public async Task Document_WithItsRows_IsStoredTotalledAndHandedToPlugin()
        {
            var varFilial = "11111111000191";
            var varKey = funcKey("22222222000191", "2403", 4001);
            var varDataDoc = new clsDataDoc();
            // The value is given as 150,50, with a decimal comma.
            var varDoc = await funcNewDocAsync(varFilial, varKey, "2024-03-05", "150,50");
            await funcNewDocRowsAsync(varFilial, varKey);

            var varStored = await new clsDataDoc().funcGetItemByKeyAsync(varFilial, varKey);
            varStored.xMotivo = "Autorizado";
            await varDataDoc.funcUpdateAsync(varStored);
            // Num is read from the key as 4001, without leading zeros.
            Assert.Equal("4001|Autorizado", (await new clsDataDoc().funcGetListByChaveAsync(varKey)).Select(r => r.Num + "|" + r.xMotivo).Single());
            // Reads by Chave twice and updates the object from the second read; the new xMotivo
            // still reaches the stored row.
            await varDataDoc.funcGetItemByChaveAsync(varKey);
            var varCached = await varDataDoc.funcGetItemByChaveAsync(varKey);
            varCached.xMotivo = "Cancelado";
            await varDataDoc.funcUpdateAsync(varCached);
            Assert.Equal("Cancelado", (await new clsDataDoc().funcGetItemByKeyAsync(varFilial, varKey)).xMotivo);
            Assert.Contains(await varDataDoc.funcGetTotalGroupByModelAsync(), r => r.Item == "55" && r.Quant >= 1);
            // The SQL replaces the comma with a dot before summing, which gives quant 1 and total
            // 150.5; the assertion adds them to 151.5.
            var varResume = await varDataDoc.funcGetQuantValueByFullSqlAsync("quant", "total", "SELECT count(*) AS quant, sum(replace(valor, ',', '.')) AS total FROM document WHERE chave = '" + varKey + "'");
            Assert.Equal(1 + 150.5, varResume.Quant + varResume.Value);

            // The item stored as "1" is read with "001", and the event sequence "1" with "01". The
            // duplicate is read with the "001" it was stored with.
            Assert.Equal(500, (await new clsDataDocItem().funcGetItemByKeyAsync(varKey, "001")).infAdProd.Length);
            Assert.Equal("Correção", (await new clsDataEvent().funcGetItemByKeyAsync(varKey, "110110", "01")).xJust);
            Assert.Equal("Pedido 12", (await new clsDataDocHeadText().funcGetItemByKeyAsync(varKey)).infCpl);
            // An empty key and an unknown key both give null. The unknown key is asked twice, and
            // both answers are null.
            Assert.Null(await new clsDataDocHeadText().funcGetItemByKeyAsync(""));
            Assert.Null(await new clsDataDocHeadText().funcGetItemByKeyAsync(varKey + "X"));
            Assert.Null(await new clsDataDocHeadText().funcGetItemByKeyAsync(varKey + "X"));
            // An empty status list deletes nothing, and the OK status is still found.
            Assert.Equal(0, await new clsDataDocStatus().funcDeleteByStatusListAsync(varFilial, varKey, new List<string>()));
            Assert.NotNull(await new clsDataDocStatus().funcGetItemByKeyAsync(varFilial, varKey, "OK"));
            Assert.Equal("75,25", (await new clsDataDocDuplicate().funcGetItemByKeyAsync(varKey, "001")).vDup);

            // The plugin list returns the document together with its items.
            var varPlugin = (await varDataDoc.funcGetListToPluginAsync(new List<Document> { varDoc })).Single();
            Assert.Equal(varKey + "|Parafuso", varPlugin.Chave + "|" + varPlugin.ItemList.Single().xProd);
        }

        [Fact]
        public void AccessKey_IsReadIntoTheDocumentFields()
        {
            // Key 35 2403 12345678000195 57 002 000045678 1000012345 reads as state 35, year 2024,
            // month 03, issue date on the first of the month, issuer 12345678000195, model 57,
            // serie "2" and number "45678", both without leading zeros.
            var varDoc = new clsDataDoc().funcGetDocFromKey("11111111000191", "35240312345678000195570020000456781000012345");
            Assert.Equal("11111111000191|35|2024|03|2024-03-01", string.Join("|", varDoc.Filial, varDoc.cUF, varDoc.Ano, varDoc.Mes, varDoc.DtEmi));
            Assert.Equal("12345678000195|57|2|45678", string.Join("|", varDoc.EmitID, varDoc.Model, varDoc.Serie, varDoc.Num));
            // An empty key gives a document whose Filial is null, even though a branch was passed.
            Assert.Null(new clsDataDoc().funcGetDocFromKey("11111111000191", "").Filial);
        }

        [Fact]
        public void AccessKey_IssueTimeIsOnThe24HourClock()
        {
            // The hour is read before and after the call, so a change of hour in between still
            // passes; HH is the 24-hour form.
            var varBefore = DateTime.Now.ToString("HH");
            var varDoc = new clsDataDoc().funcGetDocFromKey("11111111000191", "35240312345678000195570020000456781000012345");
            Assert.Contains(varDoc.HrEmi.Substring(0, 2), new[] { varBefore, DateTime.Now.ToString("HH") });
        }

        [Fact]
        public async Task Document_TotalOfValuesKeepsTheDecimalComma()
        {
            // 15230,75 + 1010,10 = 16240,85. Summing the stored comma text gives 16240.85 to six
            // decimal places.
            await funcNewDocAsync("11111111001333", funcKey("13131313000191", "2410", 1), "2024-10-01", "15230,75");
            await funcNewDocAsync("11111111001333", funcKey("13131313000191", "2410", 2), "2024-10-01", "1010,10");
            var varResume = await new clsDataDoc().funcGetQuantValueByFullSqlAsync("quant", "total", "select count(chave) as quant, sum(document.valor) as total from document where Filial = '11111111001333'");
            Assert.Equal(16240.85, varResume.Value, 6);
        }

        [Fact]
        public async Task Document_ListsByFullSql_PageThroughTheRows()
        {
            var varFilial = "11111111000272";
            // Stores five documents numbered 1 to 5 under one branch, with authorization dates
            // 2011-02-01 to 2011-02-05.
            for (var varNum = 1; varNum <= 5; varNum++)
            {
                await funcNewDocAsync(varFilial, funcKey("33333333000191", "1102", varNum), "2011-02-0" + varNum);
            }
            var varDataDoc = new clsDataDoc();
            var varSql = "SELECT * FROM document WHERE Filial = '" + varFilial + "' ORDER BY Chave DESC";
            // Sorted by key in descending order, a page of 2 gives 5 and 4. Starting at offset 4,
            // only 1 is left.
            Assert.Equal(new[] { "5", "4" }, (await varDataDoc.funcGetListByFullSqlAsync(varSql, 2)).Select(r => r.Num));
            Assert.Equal(new[] { "1" }, (await varDataDoc.funcGetListByFullSqlAsync(varSql, 2, 4)).Select(r => r.Num));
        }

        [Fact]
        public async Task Annotations_TagNoteAndFiscalReset_AreSaved_AndTheTagCatalogueKeepsItsRows()
        {
            var varDataTag = new clsDataTag();
            await varDataTag.funcInsertAsync(new Tag { Code = "P5-TAG", Nome = "Revisar", Color = "Blue" });
            // The tag is found by its display name Revisar.
            var varTag = await varDataTag.funcGetItemByNameAsync("Revisar");
            varTag.Color = "Green";
            await varDataTag.funcUpdateAsync(varTag);
            Assert.Contains(await new clsDataTag().funcGetListAsync(true), r => r.Code == "P5-TAG" && r.Color == "Green");

            var varFilial = "11111111000434";
            var varKey = funcKey("44444444000191", "2405", 7);
            await funcNewDocAsync(varFilial, varKey, "2024-05-02");
            // Another connection writes the fiscal date and user before the tag is set.
            await funcSqlAsync("UPDATE document SET DtRegFisc = '2024-05-03', UsRegFisc = 'fiscal' WHERE Chave = '" + varKey + "'");
            var varRef = new List<Document> { new Document { Filial = varFilial, Chave = varKey } };
            var varDataDoc = new clsDataDoc();
            // Setting the tag keeps the fiscal date written by the other connection and stamps a
            // 19-character TagDtHr.
            Assert.True(await varDataDoc.funcSetTagAsync(varRef, "P5-TAG", true));
            var varStored = await new clsDataDoc().funcGetItemByKeyAsync(varFilial, varKey);
            Assert.Equal("P5-TAG|2024-05-03|19", varStored.Tag + "|" + varStored.DtRegFisc + "|" + varStored.TagDtHr.Length);
            // The note, at more than 1200 characters, is stored cut to 1000.
            await varDataDoc.funcSetDocNoteAsync(varStored, "Conferir " + new string('n', 1200));
            Assert.Equal(1000, (await new clsDataDoc().funcGetListByChaveAsync(varKey)).Single().DocNote.Length);
            // Removing the note and resetting the fiscal data clear DocNote, DtRegFisc and
            // UsRegFisc, while the tag stays.
            await varDataDoc.funcRemoveDocNoteAsync(varRef, true);
            await varDataDoc.funcResetFiscalAsync(varRef, true);
            varStored = (await new clsDataDoc().funcGetListByChaveAsync(varKey)).Single();
            Assert.Equal("P5-TAG||", varStored.Tag + "|" + varStored.DocNote + varStored.DtRegFisc + "|" + varStored.UsRegFisc);

            await varDataTag.funcDeleteAsync(varTag);
            Assert.False(await new clsDataTag().funcExistAsync("P5-TAG"));
        }

        [Fact]
        public async Task Views_JoinTheDocumentWithItsEvents_AndTheFullSqlListsMapTheirColumns()
        {
            var varFilial = "11111111000515";
            var varKey = funcKey("55555555000191", "2406", 8);
            await funcNewDocAsync(varFilial, varKey, "2024-06-02");
            await funcNewDocRowsAsync(varFilial, varKey);

            // The view row is keyed by branch, document, event type and sequence, and it joins the
            // document number with the event's justification.
            var varView = await new clsDataDocView().funcGetItemByKeyAsync(new ObjDocView { FiliaKey = varFilial, DocmtKey = varKey, EventKey = "110110", SequcKey = "1" });
            Assert.Equal("8|Correção", varView.Num + "|" + varView.EvtxJust);
            varView.xMotivo = "Visto";
            // An update made through the view writes xMotivo to the document row.
            await new clsDataDocView().funcUpdateDocAsync(varView);
            Assert.Equal("Visto", (await new clsDataDoc().funcGetListByChaveAsync(varKey)).Single().xMotivo);
            // The 790700 view takes the item as "02", though "2" was stored, and returns the
            // document's branch as Filial.
            var var790700 = await new clsDataDocEvent790700().funcGetItemByKeyAsync(new ObjDocView { FiliaKey = varFilial, DocmtKey = varKey, EventKey = "790700", SequcKey = "1", NItemKey = "02" });
            Assert.Equal(varFilial + "|24BR0001234567|2|5", var790700.Filial + "|" + var790700.nDue + "|" + var790700.nItem + "|" + var790700.qItem);

            // A single SQL with aliases feeds every full-SQL list below, and each view class reads
            // the alias its own field needs: EvtxJust, TpEvento, Reason, qItem, xProd or
            // LinkRefKey.
            var varSql = "SELECT document.*, event.tpEvento AS TpEvento, event.xJust AS EvtxJust, event.xJust AS Reason, event790700.qItem, docitem.xProd, doclink.RefKey AS LinkRefKey"
                + " FROM document JOIN event ON event.Chave = document.Chave JOIN event790700 ON event790700.Chave = document.Chave JOIN docitem ON docitem.Chave = document.Chave"
                + " JOIN doclink ON doclink.DocKey = document.Chave WHERE document.Chave = '" + varKey + "'";
            Assert.Equal("Correção", (await new clsDataDocView().funcGetListByFullSqlAsync(varSql, 10)).Single().EvtxJust);
            Assert.Equal("110110", (await new clsDataDocEventCCe().funcGetListByFullSqlAsync(varSql, 10)).Single().TpEvento);
            Assert.Equal("Correção", (await new clsDataDocEventCancel().funcGetListByFullSqlAsync(varSql, 10)).Single().EvtxJust);
            Assert.Equal("Correção", (await new clsDataCTeDuplicado().funcGetListByFullSqlAsync(varSql, 10)).Single().Reason);
            Assert.Equal("Correção", (await new clsDataDocCTeError().funcGetListByFullSqlAsync(varSql, 10)).Single().Reason);
            Assert.Equal("5", (await new clsDataDocEvent790700().funcGetListByFullSqlAsync(varSql, 10)).Single().qItem);
            Assert.Equal("Parafuso", (await new clsDataDocDocItem().funcGetListByFullSqlAsync(varSql, 10)).Single().xProd);
            // LinkRefKey returns the 60 nines as the 50 that were stored.
            Assert.Equal(new string('9', 50), (await new clsDataDocDocLink().funcGetListByFullSqlAsync(varSql, 10)).Single().LinkRefKey);
        }

        [Fact]
        public async Task Binary_FilesGoInAndOutOfTheDatabase_AndFollowTheStoreOfTheConfiguration()
        {
            // The file is stored by its path and read back. After the file is deleted,
            // funcGetInLocalAsync writes it back to the same path. Deleting by the lower-case name
            // removes the binary.
            var varFile = Path.Combine(clsTestData.DataFolder, "P5-Nota.XML");
            File.WriteAllText(varFile, "<nfe/>");
            var varData = new clsDataDocBinary();
            Assert.Equal(1, await varData.funcPutAsync(varFile));
            Assert.Equal("<nfe/>", Encoding.UTF8.GetString((await varData.funcGetAsync(varFile)).ToArray()));
            File.Delete(varFile);
            Assert.Equal(varFile, await new clsDataDocBinary().funcGetInLocalAsync(varFile));
            Assert.Equal("<nfe/>", File.ReadAllText(varFile));
            await varData.funcDeleteAsync("p5-nota.xml");
            Assert.Equal(0, (await varData.funcGetAsync(varFile)).Length);

            var varFilial = new FilialView { CNPJ = "11111111000606", Nome = "Loja" };
            var varKey = funcKey("66666666000191", "2407", 9);
            var varDoc = new Document { Filial = varFilial.CNPJ, Chave = varKey, HasXml = "X" };
            var varDbaSrv = new Configuration { ZalnolixFileStore = "DBASRV" };
            var varFolder = new Configuration { ZalnolixFileStore = "FOLDER" };
            // With store DBASRV the path is the data folder, then the CNPJ folder, then a
            // backslash and the key with .xml.
            var varPath = clsDataGeral.funcGetFilePath(varDbaSrv, varFilial, varKey, false);
            Assert.Equal(Path.Combine(clsTestData.DataFolder, varFilial.CNPJ) + "\\" + varKey + ".xml", varPath);
            // With store FOLDER the binary file is returned at that same path.
            Assert.Equal(varPath, await clsDataGeral.funcGetBinaryFileAsync(varFolder, varFilial, varKey, varDoc));

            // With store DBASRV the XML held in the database is written to that path and can then
            // be read.
            await new clsDataDocBinary().funcPutAsync(varKey + ".xml", new MemoryStream(Encoding.UTF8.GetBytes("<cte/>")));
            Assert.Equal("<cte/>", File.ReadAllText(await clsDataGeral.funcGetBinaryFileAsync(varDbaSrv, varFilial, varKey, varDoc)));
            File.WriteAllText(varPath.Replace(".xml", ".pdf"), "%PDF");
            // With store FOLDER the release returns false and the file stays. With DBASRV it
            // deletes both the XML and the PDF of the same name.
            Assert.False(clsDataGeral.funcReleaseBinary(varFolder, varPath));
            Assert.True(File.Exists(varPath));
            Assert.True(clsDataGeral.funcReleaseBinary(varDbaSrv, new List<string> { varPath }));
            Assert.False(File.Exists(varPath) || File.Exists(varPath.Replace(".xml", ".pdf")));
        }

        [Fact]
        public void Binary_ReleasedWithThePathAsGiven()
        {
            // The file name ends in upper-case .XML; the release still removes it and the .pdf
            // beside it, which leaves the folder empty.
            var varFolder = Path.Combine(clsTestData.DataFolder, "Fiscal.io");
            var varPath = Path.Combine(varFolder, "K13_DFeDist.XML");
            Directory.CreateDirectory(varFolder);
            File.WriteAllText(varPath, "<nfe/>");
            File.WriteAllText(Path.Combine(varFolder, "K13_DFeDist.pdf"), "%PDF");
            Assert.True(clsDataGeral.funcReleaseBinary(new Configuration { ZalnolixFileStore = "DBASRV" }, varPath));
            Assert.Empty(Directory.GetFiles(varFolder));
        }

        [Fact]
        public async Task Purge_ReleasesTheOldDocumentsWithTheirRows_AndKeepsTheNewer()
        {
            var varKeys = new List<string>();
            // Three documents: two authorized in the first half of 2012 and one in August 2012.
            // Each has seven child rows and a _DFeDist.xml binary.
            foreach (var varDtAut in new[] { "2012-01-10", "2012-02-20", "2012-08-15" })
            {
                var varKey = funcKey("77777777000191", "1201", varKeys.Count + 1);
                varKeys.Add(varKey);
                await funcNewDocAsync("11111111000787", varKey, varDtAut);
                await funcNewDocRowsAsync("11111111000787", varKey);
                await new clsDataDocBinary().funcPutAsync(varKey + "_DFeDist.xml", new MemoryStream(new byte[] { 1 }));
            }
            var varDataDoc = new clsDataDoc();
            // The DtAut window holds 2 documents, and a limit of 1 lists just one of them.
            Assert.Equal(2, await varDataDoc.funcGetTotalAsync("2012-01-01", "2012-06-30"));
            Assert.Single(await varDataDoc.funcGetListAsync("2012-01-01", "2012-06-30", 1));
            var varOld = await varDataDoc.funcGetListAsync("2012-01-01", "2012-06-30", 100);
            // 2 old documents × 7 tables = 14 rows, both counted and released.
            Assert.Equal(14, await funcDocRowsAsync(varOld));

            Assert.Equal(14, await funcDocRowsAsync(varOld, true));
            // Releases the two old _DFeDist.xml binaries; the August document keeps its own.
            Assert.Equal(2, await new clsDataDocBinary().funcReleaseDocFiscalAsync(varOld));
            Assert.Equal(2, await varDataDoc.funcReleaseAsync(varOld));

            Assert.Equal(0, await varDataDoc.funcGetTotalAsync("2012-01-01", "2012-06-30"));
            Assert.Equal(0, await funcDocRowsAsync(varOld));
            // The newer document keeps all 7 of its rows.
            Assert.Equal(7, await funcDocRowsAsync(new List<Document> { new Document { Chave = varKeys[2] } }));
            Assert.Equal(1, (await new clsDataDocBinary().funcGetAsync(varKeys[2] + "_DFeDist.xml")).Length);
        }

        [Fact]
        public async Task Update_WritesOnlyTheFieldsChangedSinceTheRead_SoAnotherMachinesChangesSurvive()
        {
            var varDataConfig = new clsDataConfig();
            // An update writes only the fields changed since the object was read or last saved.
            // UserName from the other connection survives, and the third update, with nothing
            // changed here, leaves UserPhone 3 as the other connection wrote it.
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
            Assert.Equal("Outro PC|3", varStored.UserName + "|" + varStored.UserPhone);

            var varKey = funcKey("88888888000191", "2408", 10);
            await funcNewDocAsync("11111111000868", varKey, "2024-08-01");
            var varDataDoc = new clsDataDoc();
            var varDoc = await varDataDoc.funcGetItemByKeyAsync("11111111000868", varKey);
            // The same holds for documents: xMotivo from the other connection stays, and the Protc
            // set here is written.
            await funcSqlAsync("UPDATE document SET xMotivo = 'Outro PC' WHERE Chave = '" + varKey + "'");
            varDoc.Protc = "135";
            await varDataDoc.funcUpdateAsync(varDoc);
            varDoc = (await varDataDoc.funcGetListByChaveAsync(varKey)).Single();
            Assert.Equal("Outro PC|135", varDoc.xMotivo + "|" + varDoc.Protc);
        }

        [Fact]
        public async Task Document_OfARealBranchClearsItsPlaceholderCopy()
        {
            // Recreates the placeholder branch, under the id funcGetFilialDummnyIdnt returns,
            // through a direct connection.
            var varDummy = clsDataGeral.funcGetFilialDummnyIdnt();
            await funcSqlAsync("DELETE FROM filial WHERE CNPJ = '" + varDummy + "'");
            await funcSqlAsync("INSERT INTO filial (CNPJ, Nome) VALUES ('" + varDummy + "', 'Sem vínculo')");
            // Whether the placeholder branch exists is kept for the process: this test's branch is looked up anew.
            typeof(clsDataGeral).GetField("_HasFilialDummny", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            var varKey = funcKey("99999999000191", "2409", 11);
            // A document and its OK status stored under the placeholder. Clearing with a real
            // branch for the same key returns true and removes both.
            await funcNewDocAsync(varDummy, varKey, "2024-09-01");
            await new clsDataDocStatus().funcInsertAsync(new DocStatus { Filial = varDummy, Chave = varKey, Status = "OK" });

            Assert.True(await clsDataGeral.funcClearDummyDocAsync(new Document { Filial = "11111111000949", Chave = varKey }));
            Assert.Equal(0, await new clsDataDoc().funcGetTotalByDocKeyAsync(varKey));
            Assert.Null(await new clsDataDocStatus().funcGetItemByKeyStatAsync(varKey, "OK"));
        }

        [Fact]
        public async Task Profile_DeleteResetAndRegistryCopy_AndTheLocalProfileIsNotSyncedIntoTheConfiguration()
        {
            var varFactory = new clsZalnolixFactory();
            (await varFactory.funcGetClassAsync()).Dispose();
            var varConStr = new clsZalnolixConStr();
            var varDefault = new ZalnolixConStrModel { ZalnolixGuid = varFactory.funcGetZalnolixGuid(), ZalnolixType = "SQLLITE", ZalnolixName = varFactory.funcGetZalnolixName() };
            // Saves each ZalnolixConStrModel property's registry value for both settings of the
            // second argument, so the finally block can write them back.
            var varRegistry = typeof(ZalnolixConStrModel).GetProperties().ToDictionary(r => r.Name, r => new[] { clsFunction.funcGetRegisterValue(r.Name, false), clsFunction.funcGetRegisterValue(r.Name, true) });
            try
            {
                Assert.False(varConStr.funcResetZalnolixConfigBuffer().HasError);
                // After the reset, the profile list is empty.
                Assert.Empty(varConStr.funcLoadZalnolixConfigBuffer());
                // Saves the default guid with server db.sync, then a MySQL profile. Deleting the
                // MySQL profile leaves only the default guid.
                varConStr.funcSaveZalnolixConfigBuffer(new ZalnolixConStrModel { ZalnolixGuid = varDefault.ZalnolixGuid, ZalnolixType = "SQLLITE", ZalnolixServer = "db.sync" });
                var varMySql = new ZalnolixConStrModel { ZalnolixGuid = "P5-GUID", ZalnolixType = "MYSQL", ZalnolixServer = "db.local", ZalnolixUserId = "monitor", ZalnolixPassword = "s3cret" };
                varConStr.funcSaveZalnolixConfigBuffer(varMySql);
                Assert.False(varConStr.funcDeleteZalnolixConfigBuffer(varMySql).HasError);
                Assert.Equal(varDefault.ZalnolixGuid, varConStr.funcLoadZalnolixConfigBuffer().Single().ZalnolixGuid);

                // Saving to the registry writes the type under false, and the guid and server
                // under true. The connection string stays empty, and the user and password are not
                // stored as plain text.
                Assert.False(varConStr.funcSaveZalnolixConfigRegedit(varMySql).HasError);
                Assert.Equal("MYSQL", clsFunction.funcGetRegisterValue("ZalnolixType", false));
                Assert.Equal("P5-GUID|db.local|", string.Join("|", new[] { "ZalnolixGuid", "ZalnolixServer", "ZalnolixConStr" }.Select(r => clsFunction.funcGetRegisterValue(r, true))));
                Assert.NotEqual("monitor", clsFunction.funcGetRegisterValue("ZalnolixUserId", false));
                Assert.NotEqual("s3cret", clsFunction.funcGetRegisterValue("ZalnolixPassword", true));

                // The sync returns false, and the configuration server is not db.sync, so the
                // local SQLite profile is not copied in.
                Assert.False(await varConStr.funcSyncConfigZalnolixConStrAsync());
                Assert.NotEqual("db.sync", (await new clsDataConfig().funcGetItemByKeyAsync()).ZalnolixServer);
            }
            finally
            {
                // Writes back a file holding only the default profile, then every saved registry
                // value, with null written as empty.
                varConStr.funcResetZalnolixConfigBuffer();
                varConStr.funcSaveZalnolixConfigBuffer(varDefault);
                foreach (var varItem in varRegistry)
                {
                    clsFunction.funcSetRegisterValue(varItem.Key, varItem.Value[0] ?? "", false);
                    clsFunction.funcSetRegisterValue(varItem.Key, varItem.Value[1] ?? "", true);
                }
            }
        }

        [Fact]
        public void Profile_EditedKeepsItsPlaceBeforeTheProfilesSavedAfterIt()
        {
            var varConStr = new clsZalnolixConStr();
            var varFile = new clsFileManager().funcGetZalnolixConfigFile();
            var varSaved = File.ReadAllText(varFile);
            try
            {
                // The profile in use is listed first. Saving a new profile and then re-saving the
                // edited first one keeps the edited profile ahead of the new one.
                var varInUse = varConStr.funcLoadZalnolixConfigBuffer().First();
                varConStr.funcSaveZalnolixConfigBuffer(new ZalnolixConStrModel { ZalnolixGuid = "P14-GUID", ZalnolixType = "POSTGRESQL", ZalnolixConStr = new clsSecurity().funcEncryptTextSymetric("Host=db.local", false) });
                varInUse.ZalnolixDesc = "Local";
                varConStr.funcSaveZalnolixConfigBuffer(varInUse);
                Assert.Equal(new[] { varInUse.ZalnolixGuid, "P14-GUID" }, varConStr.funcLoadZalnolixConfigBuffer().Select(r => r.ZalnolixGuid));
            }
            finally
            {
                File.WriteAllText(varFile, varSaved);
            }
        }

        [Fact]
        public void ConnectionStrings_AreBuiltPerEngine_AndTheServerEnginesHaveImages()
        {
            var varConfig = new Configuration { ZalnolixName = "Fiscal", ZalnolixServer = "db", ZalnolixPort = "5432", ZalnolixUserId = "monitor", ZalnolixPassword = new clsSecurity().funcEncryptTextSymetric("s3cret", false), ZalnolixConStr = "SslMode=Disable;" };
            // POSTGRESQL: the password is decrypted, the database name is lower-cased, pool and
            // timeout are added, and the extra ZalnolixConStr is appended at the end.
            Assert.Equal("Server=db; Port=5432; Uid=monitor; Pwd =s3cret;Database =fiscal;MaxPoolSize=200;Timeout=120;SslMode=Disable;", clsDataGeral.funcGetZalnolixStrCon("POSTGRESQL", varConfig));
            // SQLSRVLOC attaches the local database file named by clsFileManager.
            Assert.EndsWith("Database=zalsariadba;AttachDbFileName=" + new clsFileManager().funcGetSqlSrvLocZalnolixName() + ";", clsDataGeral.funcGetZalnolixStrCon("SQLSRVLOC", "any"));
            Assert.StartsWith("Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST=ora)(PORT=1521)))", clsDataGeral.funcGetZalnolixStrCon("ORACLE", "ora", "XE", "1521", "sys", "p", "", ""));
            // The server engines have an image, and SQLLITE has none.
            Assert.True(clsDataGeral.funcGetZalnolixImage("POSTGRESQL").Width > 0 && clsDataGeral.funcGetZalnolixImage("ORACLE").Width > 0);
            Assert.Null(clsDataGeral.funcGetZalnolixImage("SQLLITE"));
        }
    }
}
