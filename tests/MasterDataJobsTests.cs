/*
 * Walks the master-data classes through insert, lookup, listing, update and delete on the shared
 * test database. The classes covered are branches built from partners, branch extensions,
 * partners, certificates with content and alerts, repeat saves, channels, external systems and the
 * access-control tables. Two helpers reach past the classes: one runs parameterised SQL on a
 * connection from clsZalnolixFactory, the other reads sync journal rows for an object key. Global
 * flags and stored configuration are changed inside try blocks whose finally puts them back, so a
 * failed assert does not leak into later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal.io;
using data.fiscal.io.Handler;
using data.fiscal.io.Models;
using util.fiscal.io;
using Xunit;

namespace tests
{
    /// <summary>
    /// Branches, partners, certificates, channels, external systems and access control, each through its clsData*
    /// classes on the default SQLite database. The tables are shared by the whole run, so every test uses its own
    /// keys and removes the rows that would change what the others see (open branches, groups).
    /// </summary>
    public class MasterDataJobsTests
    {
        public MasterDataJobsTests()
        {
            // Runs the shared setup before every test, blocking, since xUnit creates one instance
            // per test.
            clsTestData.funcInitializeAsync().Wait();
        }

        /// <summary>
        /// pNameValue holds name and value pairs in turn. With an odd count, the last pNameValue[i
        /// + 1] falls outside the array and throws.
        /// </summary>
        private static async Task funcExecuteAsync(string pSql, params string[] pNameValue)
        {
            var varParamList = new List<clsObjectType>();
            for (int i = 0; i < pNameValue.Length; i += 2)
            {
                varParamList.Add(new clsObjectType { Name = pNameValue[i], Object = pNameValue[i + 1] });
            }
            // Opens a new default connection for each call before the statement runs; the using
            // block disposes it.
            using (var varDatabase = await new clsZalnolixFactory().funcGetClassAsync())
            {
                await varDatabase.funcOpenAsync();
                await varDatabase.funcExecuteNonQueryAsync(pSql, varParamList);
            }
        }

        private static async Task<List<ObjectSync>> funcGetSyncAsync(string pObjKey)
        {
            // The key becomes a SQL literal inside the filter text. Doubling each single quote
            // keeps the whole key inside that literal.
            return await new clsDataObjectSync().funcGetByFilterAsync("DsObjKey = '" + pObjKey.Replace("'", "''") + "'");
        }

        [Fact]
        public async Task Branch_FromPartner_IsListedByOpenBranches_UpdatedWithSyncRow_MaskedInDemo_AndDeleted()
        {
            // INSERT OR IGNORE leaves an existing state row in place, so the test can run again.
            // The row lets CodUf SP resolve to Estado 35 below.
            await funcExecuteAsync("INSERT OR IGNORE INTO estado (Code, Sigla, Nome) VALUES (@Code, @Sigla, @Nome)", "@Code", "35", "@Sigla", "SP", "@Nome", "São Paulo");
            var varDataFilial = new clsDataFilial();
            var varFirst = await varDataFilial.funcNewFilialAsync(new Partner { ID = "11222333000181", Name = "ACME", CodUf = "SP" });
            Assert.Equal("35", varFirst.Estado);
            Assert.Equal("CNPJ", varFirst.TipoDoc);
            await varDataFilial.funcInsertAsync(varFirst);
            // The second branch has no CodUf and is kept as the object that funcInsertAsync
            // returns.
            var varSecond = await varDataFilial.funcInsertAsync(await varDataFilial.funcNewFilialAsync(new Partner { ID = "11222333000262", Name = "ACME 2" }));

            var varDataOpen = new clsDataFilialOpen(null);
            var varOpen = await varDataOpen.funcInsertAsync(new FilialOpen { Filial = varSecond.CNPJ });
            try
            {
                // While the second branch has an open row, this list holds it and leaves out the
                // first branch.
                var varAvailable = (await varDataFilial.funcGetListAsync(false, true)).Select(r => r.CNPJ).ToList();
                Assert.Contains(varSecond.CNPJ, varAvailable);
                Assert.DoesNotContain(varFirst.CNPJ, varAvailable);
            }
            finally
            {
                await varDataOpen.funcDeleteAsync(varOpen);
            }
            // Once the open row is gone, the first branch is listed again, so the filter applies
            // only while a branch is open.
            Assert.Contains(varFirst.CNPJ, (await varDataFilial.funcGetListAsync(false, true)).Select(r => r.CNPJ));

            var varItem = await varDataFilial.funcGetItemByKeyAsync(varFirst.CNPJ);
            varItem.Nome = "ACME SP";
            // The cache reset sends the next read to the database, so the new name is checked
            // where it was stored, not in memory.
            await varDataFilial.funcUpdateAsync(varItem, true);
            await varDataFilial.funcResetBufferAsync();
            Assert.Equal("ACME SP", (await varDataFilial.funcGetItemByKeyAsync(varFirst.CNPJ)).Nome);
            // The sync rows for the first branch's JSON key are one INSERT and one UPDATE, sorted
            // so the order they were written does not matter.
            Assert.Equal(new[] { "INSERT", "UPDATE" }, (await funcGetSyncAsync("{\"CNPJ\":\"11222333000181\"}")).Select(r => r.DsAction).OrderBy(r => r));

            // Demo mode is a global flag. The view masks CNPJ and name, and the finally switches
            // the flag off for other tests.
            clsFunction.isDemoMode = true;
            try
            {
                var varDemo = varDataFilial.funcGetFilialView(varItem);
                Assert.Equal("99999999999999", varDemo.CNPJView);
                Assert.Equal("Empresa DEMO 9", varDemo.NomeView);
            }
            finally
            {
                clsFunction.isDemoMode = false;
            }

            // Delete returns the row count. The second branch is removed too, so it does not show
            // in other tests' lists.
            Assert.Equal(1, await varDataFilial.funcDeleteAsync(varItem));
            await varDataFilial.funcDeleteAsync(varSecond);
            Assert.Null(await varDataFilial.funcGetItemByKeyAsync(varFirst.CNPJ));
        }

        [Fact]
        public async Task BranchExtensions_SyncInsertsUpdatesAndDeletesByTypeAndKey()
        {
            var varDataExt = new clsDataFilialExt();
            // The first sync stores IE and Connect rows. The second passes only IE, now with
            // ExtIdent, so one updated row should remain.
            await varDataExt.funcSyncAsync("44555666000177", new List<FilialExt> {
                new FilialExt { Filial = "44555666000177", ObjType = "IE", ObjKey = "123" },
                new FilialExt { Filial = "44555666000177", ObjType = "Connect", ObjKey = "ERP" } });
            await varDataExt.funcSyncAsync("44555666000177", new List<FilialExt> {
                new FilialExt { Filial = "44555666000177", ObjType = "IE", ObjKey = "123", ExtIdent = "E1" } });

            var varRow = Assert.Single(await varDataExt.funcGetListByFilialAsync("44555666000177"));
            // ObjDesc was never supplied; the list fills it in for type IE.
            Assert.Equal("Inscrição Estadual", varRow.ObjDesc);
            Assert.Equal("E1", varRow.ExtIdent);
        }

        [Fact]
        public async Task Partner_SavedWithDistinctEmails_FoundByRootAndIds_UpdatedAndLinkedToBranch()
        {
            var varDataPartner = new clsDataPartner();
            // Insert returns 1 although the email list repeats an address.
            Assert.Equal(1, await varDataPartner.funcInsertAsync(new Partner { ID = "22333444000155", Name = "Fornecedor", Email = "a@x.com;a@x.com;b@x.com" }));

            // Looked up by an ID that shares only its first eight digits with the stored one, so
            // the match is made on that root.
            var varPartner = await varDataPartner.funcGetItemWithEmailAsync("22333444999999");
            // Repeats are dropped and first-seen order is kept: three entries become two.
            Assert.Equal("a@x.com;b@x.com", varPartner.Email);
            varPartner.Name = "Fornecedor SA";
            await varDataPartner.funcUpdateAsync(varPartner);
            Assert.Equal("Fornecedor SA", (await varDataPartner.funcGetItemByKeyAsync("22333444000155")).Name);
            // The unknown ID in the list adds nothing, so one partner comes back.
            Assert.Single(await varDataPartner.funcGetPartnerByIdAsync(new List<string> { "22333444000155", "00000000000000" }));
            var varDataConfig = new clsDataConfig();
            var varConfig = await varDataConfig.funcGetItemByKeyAsync("");
            // The old values are kept so the finally can restore the shared configuration.
            var varOldParallel = new[] { varConfig.ParallelProcess, varConfig.ParallelThreads };
            varConfig.ParallelProcess = "1";
            varConfig.ParallelThreads = "";
            // ParallelProcess 1 with an empty thread count is stored before the lookup, so the
            // lookup below runs with that setting in place.
            await varDataConfig.funcUpdateAsync(varConfig);
            try
            {
                var varFound = varDataPartner.funcGetPartnerByIdAsync(new List<string> { "22333444000155" });
                // The lookup is raced against a 10-second delay. If it never finishes under that
                // setting, WhenAny returns the delay task and the test fails instead of hanging.
                Assert.Same(varFound, await Task.WhenAny(varFound, Task.Delay(10000)));
            }
            finally
            {
                varConfig.ParallelProcess = varOldParallel[0];
                varConfig.ParallelThreads = varOldParallel[1];
                await varDataConfig.funcUpdateAsync(varConfig);
            }

            var varDataLink = new clsDataPartnerFilial();
            var varLink = new PartnerFilial { Partner = "22333444000155", Filial = "11222333000181" };
            await varDataLink.funcInsertAsync(varLink);
            Assert.Single(await varDataLink.funcGetListByPartnerAsync("22333444000155"));
            // The link is removed before the partner; each delete reports one row.
            Assert.Equal(1, await varDataLink.funcDeleteAsync(varLink));
            Assert.Equal(1, await varDataPartner.funcDeleteAsync(varPartner));
        }

        [Fact]
        public async Task Certificate_ToExpireList_ContentSetsMasterKey_AlertByProfile_AndSyncRows()
        {
            // One timestamp anchors every date, so both certificates began 300 days ago and end 10
            // and 100 days from the same instant.
            var varNow = DateTime.Now;
            var varDataFilial = new clsDataFilial();
            var varFilial = await varDataFilial.funcInsertAsync(await varDataFilial.funcNewFilialAsync(new Partner { ID = "55666777000100", Name = "Cert" }));
            var varDataCert = new clsDataCertificate();
            foreach (var varDays in new[] { 10, 100 })
            {
                // Dates are written with the zzz offset, so the stored times carry the local time
                // zone.
                await varDataCert.funcInsertAsync(new Certificate { CrtSerial = "SER" + varDays, CrtType = "A1", CrtIdent = varFilial.CNPJ,
                    CrtDtBegin = varNow.AddDays(-300).ToString("yyyy-MM-ddTHH:mm:sszzz"), CrtDtEndOf = varNow.AddDays(varDays).ToString("yyyy-MM-ddTHH:mm:sszzz") });
            }
            // The test expects the 0 and 30 arguments to take the certificate ending in 10 days
            // and leave out the one ending in 100.
            var varToExpire = (await varDataCert.funcGetListToExpiredAsync(0, 30)).Select(r => r.CrtSerial).ToList();
            Assert.Contains("SER10", varToExpire);
            Assert.DoesNotContain("SER100", varToExpire);

            var varDataContent = new clsDataCertContent();
            // The certificate row is passed in with the content. The read below shows that this
            // insert sets the certificate's CrtMastKey to the password.
            await varDataContent.funcInsertAsync(new CertContent { Serial = "SER10", Password = "pfx-pass", Content = new MemoryStream(new byte[] { 48, 130, 1 }) }, await varDataCert.funcGetItemByKeyAsync("SER10"));
            var varContent = await varDataContent.funcGetItemByKeyAsync("SER10");
            Assert.Equal(new byte[] { 48, 130, 1 }, varContent.Content.ToArray());
            Assert.Equal("pfx-pass", varContent.Password);
            await varDataCert.funcResetBufferAsync();
            // Read after a cache reset, so the master key comes from the stored row.
            Assert.Equal("pfx-pass", (await varDataCert.funcGetItemByKeyAsync("SER10")).CrtMastKey);
            // Between the insert and this check, the only write touching SER10 is the content
            // insert, and it leaves an UPDATE sync row.
            Assert.Equal(new[] { "INSERT", "UPDATE" }, (await funcGetSyncAsync("{\"CrtSerial\":\"SER10\"}")).Select(r => r.DsAction).OrderBy(r => r));

            // With null, the alert's Profile is expected to be the current configuration's ID.
            // With an explicit Configuration, it is that configuration's ID.
            var varDataAlert = new clsDataCertAlert(null);
            await varDataAlert.funcInsertAsync(new CertAlert { CrtSerial = "SER10", AlertType = "EXPIRE-30" });
            await varDataAlert.funcResetBufferAsync();
            var varConfig = await new clsDataConfig().funcGetItemByKeyAsync("", true);
            Assert.Equal(varConfig.ID, (await varDataAlert.funcGetItemByKeyAsync("SER10", "EXPIRE-30")).Profile);
            var varDataOtherAlert = new clsDataCertAlert(new Configuration { ID = "OTHER" });
            await varDataOtherAlert.funcInsertAsync(new CertAlert { CrtSerial = "SER10", AlertType = "EXPIRE-7" });
            Assert.Equal("OTHER", (await varDataOtherAlert.funcGetItemByKeyAsync("SER10", "EXPIRE-7")).Profile);

            await varDataContent.funcDeleteAsync(varContent);
            // Once the content is deleted, no certificate SER10 can be found either.
            Assert.Null(await varDataCert.funcGetItemByKeyAsync("SER10"));
            await varDataFilial.funcDeleteAsync(varFilial);
        }

        [Fact]
        public async Task SecondSaveOfTheSameObject_IsWritten_ForBranchCertificateAlertPluginAndConfig()
        {
            var varDataFilial = new clsDataFilial();
            var varFilial = await varDataFilial.funcInsertAsync(await varDataFilial.funcNewFilialAsync(new Partner { ID = "66777888000112", Name = "Twice" }));
            var varDataCert = new clsDataCertificate();
            var varCert = await varDataCert.funcInsertAsync(new Certificate { CrtSerial = "SER12", CrtType = "A1" });
            var varDataAlert = new clsDataCertAlert(null);
            var varAlert = await varDataAlert.funcInsertAsync(new CertAlert { CrtSerial = "SER12", AlertType = "EXPIRE-30" });
            // Two passes save the same objects twice, so a second save of an object already saved
            // must also be written.
            foreach (var varValue in new[] { "1", "2" })
            {
                varFilial.Nome = "Twice " + varValue;
                await varDataFilial.funcUpdateAsync(varFilial, false);
                varCert.CrtType = "A" + varValue;
                await varDataCert.funcUpdateAsync(varCert);
                varAlert.AlertType = "EXPIRE-" + varValue;
                await varDataAlert.funcUpdateAsync(varAlert);
            }
            // Caches are reset so the reads below come from the database, which must hold the
            // second values.
            await varDataFilial.funcResetBufferAsync();
            await varDataCert.funcResetBufferAsync();
            await varDataAlert.funcResetBufferAsync();
            Assert.Equal("Twice 2", (await varDataFilial.funcGetItemByKeyAsync(varFilial.CNPJ)).Nome);
            Assert.Equal("A2", (await varDataCert.funcGetItemByKeyAsync("SER12")).CrtType);
            // The alert key includes AlertType, so the row is found under its final type,
            // EXPIRE-2.
            Assert.NotNull(await varDataAlert.funcGetItemByKeyAsync("SER12", "EXPIRE-2"));
            varFilial.Nome = "Twice 3";
            // The overload with a null middle argument must write as well.
            await varDataFilial.funcUpdateAsync(varFilial, null, false);
            await varDataFilial.funcResetBufferAsync();
            Assert.Equal("Twice 3", (await varDataFilial.funcGetItemByKeyAsync(varFilial.CNPJ)).Nome);
            await varDataCert.funcDeleteAsync(varCert);
            await varDataFilial.funcDeleteAsync(varFilial);

            var varDataPlugin = new clsDataPlugin();
            var varPlugin = new Plugin { plGuid = "PL12", plVersion = "1.0.0" };
            await varDataPlugin.funcInsertAsync(varPlugin);
            varPlugin.plVersion = "1.1.0";
            await varDataPlugin.funcUpdateAsync(varPlugin);
            // The filter string goes straight into the SQL, so the plugin key is quoted in place.
            Assert.Equal("1.1.0", (await varDataPlugin.funcGetByFilterAsync("plGuid = 'PL12'")).Single().plVersion);

            // A configuration inserted under an ID that is already stored updates that row.
            var varDataConfig = new clsDataConfig();
            var varConfig = await varDataConfig.funcGetItemByKeyAsync();
            varConfig.UserCompany = "P12 Ltda";
            varConfig.NotShowExitConfirm = "X";
            await varDataConfig.funcInsertAsync(varConfig);
            var varStored = (await varDataConfig.funcGetListAsync()).Single(r => r.ID == varConfig.ID);
            // Both fields are compared as one string, so a failure shows which one was lost.
            Assert.Equal("P12 Ltda|X", varStored.UserCompany + "|" + varStored.NotShowExitConfirm);
        }

        [Fact]
        public async Task Channel_NewReceiveAndSender_FoundByBatchMachineFolderEmail_ActiveByBranch_AndSqlQueries()
        {
            var varDataChannel = new clsDataChannel();
            // funcNewChannelAsync returns the channel directly and is not awaited. The RECEIV
            // defaults are then overridden.
            var varReceive = varDataChannel.funcNewChannelAsync("RECEIV");
            varReceive.ID = "CH-IN"; varReceive.TypeInt = "EMAIL"; varReceive.Email_UserId = "in@x.com"; varReceive.BatchNum = "B7"; varReceive.Machine = "PC-7";
            await varDataChannel.funcInsertAsync(varReceive);
            // This SENDER channel is built from a template; its Email_From later reads back as
            // Email_UserId.
            var varSender = varDataChannel.funcNewChannelAsync("SENDER", new Channel { ID = "CH-OUT", TypeInt = "FOLDER", Folder_FolderIn = "/out/in", Email_From = "out@x.com" });
            // ForAllCompanies is cleared, and the asserts below expect the sender to be active
            // only for a linked branch.
            varSender.ForAllCompanies = string.Empty;
            await varDataChannel.funcInsertAsync(varSender);

            Assert.Equal("CH-IN", Assert.Single(await varDataChannel.funcGetListByBatchAsync("B7")).ID);
            Assert.Equal("CH-IN", Assert.Single(await varDataChannel.funcGetListAsync("PC-7")).ID);
            // Found by direction, type and input folder, with an empty last argument.
            Assert.Equal("CH-OUT", (await varDataChannel.funcGetItemByPropTypeFolderIn("SENDER", "FOLDER", "/out/in", "")).ID);
            Assert.Equal("CH-IN", (await varDataChannel.funcGetChannelByDocEmailChannelsAsync("in@x.com")).ID);
            Assert.Equal("out@x.com", (await varDataChannel.funcGetItemByKeyAsync("CH-OUT")).Email_UserId);

            var varDataLink = new clsDataChannelFilial();
            await varDataLink.funcInsertAsync(new ChannelFilial { ChannelId = "CH-OUT", FilialId = "11222333000181" });
            // The sender is active for the branch it is linked to and not for any other.
            Assert.Contains("CH-OUT", (await varDataLink.funcGetActiveSenderListAsync("11222333000181")).Select(r => r.ID));
            Assert.DoesNotContain("CH-OUT", (await varDataLink.funcGetActiveSenderListAsync("99888777000166")).Select(r => r.ID));

            var varDataSql = new clsDataChannelSql();
            await varDataSql.funcInsertAsync(new ChannelSql { ID = "CH-OUT", Tipo = "NFE", SqlStr = "select * from nfe" });
            var varSql = await varDataSql.funcGetItemByKeyAndTypeAsync("CH-OUT", "NFE");
            varSql.Pointer = "42";
            await varDataSql.funcUpdateAsync(varSql);
            // The updated Pointer is on the only SQL row stored for CH-OUT.
            Assert.Equal("42", Assert.Single(await varDataSql.funcGetItemsByIDAsync("CH-OUT")).Pointer);

            // Cleanup removes the SQL rows first, then the branch links, then both channels.
            Assert.Equal(1, await varDataSql.funcDeleteByExtSysChannelSQLAsync("CH-OUT"));
            Assert.Equal(1, await varDataLink.funcDeleteByChannelAsync("CH-OUT"));
            await varDataChannel.funcDeleteAsync(varReceive);
            await varDataChannel.funcDeleteAsync(varSender);
            Assert.Null(await varDataChannel.funcGetItemByKeyAsync("CH-IN"));
        }

        [Fact]
        public async Task ExternalSystem_ActiveByBranch_AndFactoryOpensTheDatabaseItNames()
        {
            var varFile = Path.Combine(clsTestData.DataFolder, "external-erp.db");
            var varDataExt = new clsDataExtSyst();
            // The connection string names a SQLite file under the test data folder; SQLLITE is the
            // type value given to the factory.
            await varDataExt.funcInsertAsync(new ExtSyst { ID = "ERP-1", Description = "ERP", ZalnolixType = "SQLLITE", ZalnolixConSTr = "Data Source=" + varFile });
            var varDataLink = new clsDataExtSystFilial();
            await varDataLink.funcInsertAsync(new ExtSystFilial { ExtSystId = "ERP-1", FilialId = "11222333000181" });
            Assert.Contains("ERP-1", (await varDataLink.funcGetActiveListAsync("11222333000181")).Select(r => r.ID));
            Assert.DoesNotContain("ERP-1", (await varDataLink.funcGetActiveListAsync("99888777000166")).Select(r => r.ID));

            var varExtSyst = await varDataExt.funcGetItemByKeyAsync("ERP-1");
            // Given the external system, the factory opens the database its connection string
            // names instead of the default one.
            using (var varDatabase = await new clsZalnolixFactory().funcGetClassAsync(varExtSyst))
            {
                Assert.False((await varDatabase.funcOpenAsync()).HasError);
                await varDatabase.funcExecuteNonQueryAsync("CREATE TABLE nfe (chave TEXT)");
                await varDatabase.funcExecuteNonQueryAsync("INSERT INTO nfe (chave) VALUES ('K1')");
                // Convert.ToInt64 accepts whichever numeric type the scalar comes back as; exactly
                // one row was inserted.
                Assert.Equal(1L, Convert.ToInt64(await varDatabase.funcEscalarAsync("select count(*) from nfe")));
            }
            // Opening the SQLite connection created the file.
            Assert.True(File.Exists(varFile));

            // The branch link is deleted before the system, and each delete removes one row.
            Assert.Equal(1, await varDataLink.funcDeleteByExtSysAsync("ERP-1"));
            Assert.Equal(1, await varDataExt.funcDeleteAsync(varExtSyst));
        }

        [Fact]
        public async Task Access_AllowsAllWithoutGroups_ElseOnlyWhatTheUsersGroupGrants()
        {
            var varDataAccess = new clsDataAuthAccess();
            var varDataGroup = new clsDataAuthGroup();
            var varDataProfile = new clsDataAuthProfile();
            var varDataConfig = new clsDataConfig();
            var varDataFilial = new clsDataFilial();
            // The stored email is saved so the finally can restore the user that the rest of the
            // run expects.
            var varConfig = await varDataConfig.funcGetItemByKeyAsync("", true);
            var varOldEmail = varConfig.UserEmail;
            var varGranted = await varDataFilial.funcInsertAsync(await varDataFilial.funcNewFilialAsync(new Partner { ID = "33444555000181", Name = "Granted" }));
            var varHidden = await varDataFilial.funcInsertAsync(await varDataFilial.funcNewFilialAsync(new Partner { ID = "66777888000199", Name = "Hidden" }));

            await varDataAccess.funcReloadAccessAsync();
            // Before any profile or group is added here, DELETE on any branch is allowed and the
            // object list is *.
            Assert.True(await varDataAccess.funcHasAccessAsync("FILIAL-MANAGER", "DELETE", varHidden.CNPJ));
            Assert.Equal("*", await varDataAccess.funcGetParListAsync("FILIAL-MANAGER", "VIEW"));

            var varProfile = await varDataProfile.funcInsertAsync(new AuthProfile { pflDesc = "Fiscal" });
            // The group's email is mixed case while the configuration below uses lower case. The
            // asserts passing show that the match ignores case.
            var varGroup = await varDataGroup.funcInsertAsync(new AuthGroup { upfProfile = varProfile.pflId, upfUserEmail = "Fiscal@Example.com" });
            var varRule = await varDataAccess.funcInsertAsync(new AuthAccess { ahaProfile = varProfile.pflId, ahaObject = "FILIAL-MANAGER", ahaActList = "VIEW;EDIT", ahaObjList = varGranted.CNPJ });
            var varEditProfile = await varDataProfile.funcInsertAsync(new AuthProfile { pflDesc = "Edição" });
            var varEditGroup = await varDataGroup.funcInsertAsync(new AuthGroup { upfProfile = varEditProfile.pflId, upfUserEmail = "Fiscal@Example.com" });
            // A second profile for the same user grants only EDIT on the hidden branch.
            var varEditRule = await varDataAccess.funcInsertAsync(new AuthAccess { ahaProfile = varEditProfile.pflId, ahaObject = "FILIAL-MANAGER", ahaActList = "EDIT", ahaObjList = varHidden.CNPJ });
            try
            {
                varConfig.UserEmail = "fiscal@example.com";
                await varDataConfig.funcUpdateAsync(varConfig);
                // Both the access rules and the branch cache are reloaded so they see the new
                // user.
                await varDataAccess.funcReloadAccessAsync();
                await varDataFilial.funcResetBufferAsync();

                Assert.True(await varDataAccess.funcHasAccessAsync("FILIAL-MANAGER", "VIEW", varGranted.CNPJ));
                Assert.False(await varDataAccess.funcHasAccessAsync("FILIAL-MANAGER", "DELETE", varGranted.CNPJ));
                // VIEW was granted only on the first branch; EDIT on the hidden one does not give
                // VIEW.
                Assert.False(await varDataAccess.funcHasAccessAsync("FILIAL-MANAGER", "VIEW", varHidden.CNPJ));
                // The EDIT objects are the union of both profiles: the granted branch from the
                // first, the hidden one from the second.
                Assert.Equal(new[] { varGranted.CNPJ, varHidden.CNPJ }.OrderBy(r => r), (await varDataAccess.funcGetAhaObjList("FILIAL-MANAGER", "EDIT")).OrderBy(r => r));
                // The branch list follows VIEW grants, so the hidden branch is missing.
                var varVisible = (await varDataFilial.funcGetListAsync(false)).Select(r => r.CNPJ).ToList();
                Assert.Contains(varGranted.CNPJ, varVisible);
                Assert.DoesNotContain(varHidden.CNPJ, varVisible);

                // In service mode, DELETE on the hidden branch is allowed though no profile grants
                // it. The finally resets the flag.
                clsFunction.IsService = true;
                try
                {
                    Assert.True(await varDataAccess.funcHasAccessAsync("FILIAL-MANAGER", "DELETE", varHidden.CNPJ));
                }
                finally
                {
                    clsFunction.IsService = false;
                }

                // Groups now exist but none holds this user, so VIEW is denied and the object list
                // is empty, unlike the * at the start.
                varConfig.UserEmail = "outsider@example.com";
                await varDataConfig.funcUpdateAsync(varConfig);
                await varDataAccess.funcReloadAccessAsync();
                Assert.False(await varDataAccess.funcHasAccessAsync("FILIAL-MANAGER", "VIEW", varGranted.CNPJ));
                Assert.Equal(string.Empty, await varDataAccess.funcGetParListAsync("FILIAL-MANAGER", "VIEW"));
            }
            finally
            {
                // Rules, groups and profiles go first. Then the email is restored and both caches
                // are reloaded, so the access state returns to how it was before this test.
                await varDataAccess.funcDeleteAsync(varRule);
                await varDataGroup.funcDeleteAsync(varGroup);
                await varDataProfile.funcDeleteAsync(varProfile);
                await varDataAccess.funcDeleteAsync(varEditRule);
                await varDataGroup.funcDeleteAsync(varEditGroup);
                await varDataProfile.funcDeleteAsync(varEditProfile);
                varConfig.UserEmail = varOldEmail;
                await varDataConfig.funcUpdateAsync(varConfig);
                await varDataAccess.funcReloadAccessAsync();
                await varDataFilial.funcResetBufferAsync();
                await varDataFilial.funcDeleteAsync(varGranted);
                await varDataFilial.funcDeleteAsync(varHidden);
            }
        }

        [Fact]
        public async Task AuthCatalogue_ObjectActionsNormalised_GrantedToEveryProfile_UpdatedAndDeleted()
        {
            // The action list is stored raw, with no separators, straight through SQL.
            await funcExecuteAsync("INSERT INTO authobject (atoCode, atoDesc, atoActList) VALUES (@atoCode, @atoDesc, @atoActList)",
                "@atoCode", "ACCESS-REPORT", "@atoDesc", "Relatórios", "@atoActList", "VIEWINSERTDELETEAUDIT");
            var varDataObject = new clsDataAuthObject();
            var varDataProfile = new clsDataAuthProfile();
            var varDataAccess = new clsDataAuthAccess();
            // The object cache is reset so the raw row is read.
            await varDataObject.funcResetBufferAsync();
            var varObject = await varDataObject.funcGetItemByKeyAsync("ACCESS-REPORT");
            // It reads back split into its four actions, each followed by #.
            Assert.Equal("VIEW#INSERT#DELETE#AUDIT#", varObject.atoActList);

            var varProfile = await varDataProfile.funcInsertAsync(new AuthProfile { pflDesc = "Relatórios" });
            // The fix is expected to return true and give the new profile one rule: ACCESS-REPORT
            // with all its actions and * as the object list.
            Assert.True(await varDataObject.funcFixAuthObject02Async());
            var varRule = Assert.Single(await varDataAccess.funcGetListByProfileAsync(varProfile.pflId));
            Assert.Equal("ACCESS-REPORT", varRule.ahaObject);
            Assert.Equal("VIEW#INSERT#DELETE#AUDIT#", varRule.ahaActList);
            Assert.Equal("*", varRule.ahaObjList);

            varObject.atoDesc = "Relatórios fiscais";
            await varDataObject.funcUpdateAsync(varObject);
            Assert.Equal("Relatórios fiscais", (await varDataObject.funcGetItemByKeyAsync("ACCESS-REPORT")).atoDesc);

            // Access rules are deleted before their profile, and the profile before the object.
            await varDataAccess.funcDeleteByProfileAsync(varProfile.pflId);
            await varDataProfile.funcDeleteAsync(varProfile);
            await varDataObject.funcDeleteAsync(varObject);
            Assert.Null(await varDataProfile.funcGetItemByKeyAsync(varProfile.pflId));
            Assert.Null(await varDataObject.funcGetItemByKeyAsync("ACCESS-REPORT"));
        }
    }
}
