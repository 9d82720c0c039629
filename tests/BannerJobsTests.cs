using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal.io;
using Xunit;

namespace tests
{
    /// <summary>Marketing banners: lists, popups, images, events, and the show and lock rules.</summary>
    public class BannerJobsTests
    {
        private static readonly DateTime _Now = DateTime.Now;

        private static string funcStamp(DateTime pDate)
        {
            return pDate.ToString("yyyy-MM-ddTHH:mm:sszzz");
        }

        [Fact]
        public async Task BannersAreListedWithImagesAndTheirEventsQueuedForSync()
        {
            await clsTestData.funcInitializeAsync();
            var varDao = new clsDataMktBanner();
            await varDao.funcInsertAsync(new MktBanner { mbBannerId = "B1", mbLocal = "BANNER", mbPointer = "1", mbImageDocName = "b1.png", mbButtonIcon = "b1-icon.png", mbPopupBannerId = "P1", mbEndDate = "2020-01-31" });
            await varDao.funcInsertAsync(new MktBanner { mbBannerId = "P1", mbLocal = "POPUP", mbPointer = "2", mbActionType = "WIN-ACTION", mbFeatureAction = "F-CTE" });
            await varDao.funcInsertAsync(new MktBanner { mbBannerId = "K1", mbLocal = "BANNER", mbPointer = "3", mbPermanent = "Y" });
            await new clsDataDocBinary().funcPutAsync("b1.png", new MemoryStream(new byte[] { 1, 2, 3 }));
            await new clsDataDocBinary().funcPutAsync("b1-icon.png", new MemoryStream(new byte[] { 9 }));

            Assert.Equal(new[] { "B1", "K1" }, (await varDao.funcGetListByLocalAsync("BANNER")).Select(r => r.mbBannerId));
            Assert.Equal("P1", (await varDao.funcGetPopupListByFeatureActionAsync("F-CTE")).Single().mbBannerId);
            Assert.Equal("B1", (await varDao.funcGetReferencingBannersAsync("P1")).Single().mbBannerId);
            Assert.Equal(2, (await varDao.funcGetItemsByBannerIdsAsync(new[] { "P1", "B1", "" })).Count);
            Assert.Equal("B1", (await varDao.funcGetExpiredListAsync("2024-01-01")).Single().mbBannerId);
            var varBanner = await varDao.funcGetItemByBannerIdAsync("B1");
            Assert.Equal(new byte[] { 1, 2, 3 }, (await varDao.funcGetImageAsync(varBanner)).ToArray());
            Assert.Equal(new byte[] { 9 }, (await varDao.funcGetButtonIconAsync(varBanner)).ToArray());

            foreach (var varRegister in new Func<string, Task<int>>[] { varDao.funcRegisterOpenAsync, varDao.funcRegisterActionAsync, varDao.funcRegisterCloseAsync, varDao.funcRegisterLeadDealAsync })
                Assert.Equal(1, await varRegister("B1"));
            var varPending = (await varDao.funcGetPendingEventSyncListAsync()).Where(r => r.mbeBannerId == "B1").ToList();
            Assert.Equal(new[] { "ACTION", "CLOSE", "LEADDEAL", "OPEN" }, varPending.Select(r => r.mbeEventType).OrderBy(r => r));
            Assert.Equal(1, await varDao.funcMarkEventSentAsync(varPending[0]));
            Assert.Equal(3, (await varDao.funcGetPendingEventSyncListAsync()).Count(r => r.mbeBannerId == "B1"));

            Assert.Equal(1, await varDao.funcSetNextShowAsync("B1", "2030-01-01T00:00:00"));
            Assert.Equal("2030-01-01T00:00:00", (await varDao.funcGetItemByBannerIdAsync("B1")).mbNextShow);
            Assert.Equal(1, await varDao.funcDeleteAsync(varBanner));
            Assert.DoesNotContain(await varDao.funcGetPendingEventSyncListAsync(), r => r.mbeBannerId == "B1");
            Assert.Equal(0, await varDao.funcDeleteAsync(await varDao.funcGetItemByBannerIdAsync("K1")));
            Assert.NotNull(await varDao.funcGetItemByBannerIdAsync("K1"));
        }

        [Fact]
        public async Task ShowRulesHoldBackABannerUntilEveryCoolDownHasPassed()
        {
            await clsTestData.funcInitializeAsync();
            var varConfigDao = new clsDataConfig();
            var varConfig = await varConfigDao.funcGetItemByKeyAsync("", true);
            var varOldFirst = varConfig.FirstAccessDate;
            varConfig.FirstAccessDate = _Now.AddDays(-10).ToString("yyyy-MM-dd");
            await varConfigDao.funcUpdateAsync(varConfig);
            var varParam = new clsDataParameter();
            try
            {
                var varDao = new clsDataMktBanner();
                Func<MktBanner, DateTime, Task<bool>> funcShow = (pBanner, pDate) => varDao.funcIsToShowAsync(pBanner, pDate);
                Assert.False(await funcShow(null, _Now));
                Assert.True(await funcShow(new MktBanner { mbBannerId = "R1", mbLocal = "BANNER" }, _Now));
                Assert.False(await funcShow(new MktBanner { mbBannerId = "R1", mbLocal = "BANNER", mbPermanent = "y" }, _Now));
                Assert.False(await funcShow(new MktBanner { mbBannerId = "R1", mbLocal = "BANNER", mktIsLocked = "Y" }, _Now));
                Assert.False(await funcShow(new MktBanner { mbBannerId = "R1", mbLocal = "BANNER", mbFirstAppear = "30" }, _Now));
                Assert.False(await funcShow(new MktBanner { mbBannerId = "R1", mbLocal = "BANNER", mbNextShow = funcStamp(_Now.AddHours(1)) }, _Now));
                Assert.True(await funcShow(new MktBanner { mbBannerId = "R1", mbLocal = "BANNER", mbNextShow = funcStamp(_Now.AddHours(-1)), mbLastShow = funcStamp(_Now) }, _Now));
                Assert.False(await funcShow(new MktBanner { mbBannerId = "R1", mbLocal = "BANNER", mbLastShow = funcStamp(_Now.AddHours(-36)), mbNextAppear = "2" }, _Now));
                Assert.True(await funcShow(new MktBanner { mbBannerId = "R1", mbLocal = "BANNER", mbLastShow = funcStamp(_Now.AddHours(-36)) }, _Now));

                await varDao.funcRegisterLeadDealAsync("R2");
                var varLead = new MktBanner { mbBannerId = "R2", mbLocal = "BANNER", mbAfterLeadDeal = "20" };
                Assert.False(await funcShow(varLead, _Now.AddDays(19)));
                Assert.True(await funcShow(varLead, _Now.AddDays(21)));

                await varDao.funcInsertAsync(new MktBanner { mbBannerId = "R3", mbLocal = "NOTIFY", mbMaxDisplays = "2" });
                await varDao.funcSetLastShowAsync("R3", funcStamp(_Now.AddDays(-3)));
                Assert.True(await varDao.funcIsToShowAsync("R3", _Now));
                await varDao.funcSetLastShowAsync("R3", funcStamp(_Now.AddDays(-3)));
                Assert.False(await varDao.funcIsToShowAsync("R3", _Now));
                Assert.True(await varDao.funcIsToShowAsync("R3", _Now.AddDays(60)));
                Assert.True(await varDao.funcIsToShowAsync("R3", _Now));

                await varParam.funcSetAsync(clsMktBannerMetadata.funcGetNotShowAgainParamKey("R4"), "X", true);
                var varPopup = new MktBanner { mbBannerId = "R4", mbLocal = "POPUP", mbHideAppear = "30", mbLastShow = funcStamp(_Now.AddDays(-10)) };
                Assert.False(await funcShow(varPopup, _Now));
                Assert.True(await funcShow(varPopup, _Now.AddDays(25)));

                await varParam.funcSetAsync("BANNER-LAST-SHOW-DATE", funcStamp(_Now), true);
                var varTimed = new MktBanner { mbBannerId = "R5", mbLocal = "BANNER", mbAfterLastBanner = "30" };
                Assert.False(await funcShow(varTimed, _Now.AddMinutes(20)));
                Assert.True(await funcShow(varTimed, _Now.AddMinutes(40)));
            }
            finally
            {
                await varParam.funcSetAsync("BANNER-LAST-SHOW-DATE", "", true);
                varConfig.FirstAccessDate = varOldFirst;
                await varConfigDao.funcUpdateAsync(varConfig);
            }
        }

        [Fact]
        public async Task LockRulesCheckCampaignWindowCountFilterPlansAndExcludedFeatures()
        {
            await clsTestData.funcInitializeAsync();
            await new clsDataFeature(null).funcInsertAsync(new Feature { FeatId = "LK1", FeatExtId = "F-LOCK1", FeatType = "LOCK-PLAN" });
            await new clsDataFeature(null).funcInsertAsync(new Feature { FeatId = "LK2", FeatExtId = "F-OPEN2", FeatType = "MODULE" });
            var varDao = new clsDataMktBanner();
            await varDao.funcInsertAsync(new MktBanner { mbBannerId = "L1", mbLocal = "NOTIFY" });
            Func<MktBanner, Task<bool>> funcOpen = async pBanner =>
            {
                pBanner.mbBannerId = "L1";
                var varOpen = await varDao.funcEvaluateMktIsLockedAsync(pBanner, "BASIC;PRO", new DateTime(2024, 6, 15));
                Assert.Equal(varOpen ? "N" : "Y", (await varDao.funcGetItemByBannerIdAsync("L1")).mktIsLocked);
                return varOpen;
            };
            Assert.True(await funcOpen(new MktBanner { mbStartDate = "2024-06-15", mbEndDate = "2024-06-15" }));
            Assert.False(await funcOpen(new MktBanner { mbStartDate = "2024-06-16" }));
            Assert.False(await funcOpen(new MktBanner { mbEndDate = "2024-06-14" }));
            var varCount = "SELECT COUNT(*) FROM mktbanner WHERE Profile = '{dbid}' AND mbBannerId = 'L1'";
            Assert.True(await funcOpen(new MktBanner { mbSqlFilterData = varCount }));
            Assert.False(await funcOpen(new MktBanner { mbSqlFilterData = varCount, mbSqlFilterDataGtZero = "N" }));
            Assert.True(await funcOpen(new MktBanner { mbSqlFilterData = "DELETE FROM mktbanner" }));
            Assert.True(await funcOpen(new MktBanner { mbPlanExt = "PRO" }));
            Assert.False(await funcOpen(new MktBanner { mbPlanExt = "ENTERPRISE" }));
            Assert.True(await funcOpen(new MktBanner { mbFeatExclude = "F-NONE; F-LOCK1" }));
            Assert.False(await funcOpen(new MktBanner { mbFeatExclude = "F-OPEN2" }));
            Assert.False(await funcOpen(new MktBanner { mbFeatExclude = "F-LOCK1;F-NONE", mbFeatExcludeAll = "Y" }));
            Assert.True(await funcOpen(new MktBanner { mbFeatExclude = "F-LOCK1", mbFeatExcludeAll = "Y" }));
        }
    }
}
