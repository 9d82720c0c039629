/*
 * Runs the marketing-banner data class against the shared test database, each test first awaiting
 * clsTestData.funcInitializeAsync. The first test stores banners, an image and four event kinds,
 * then follows the event sync queue through marking sent and deleting. The second drives
 * funcIsToShowAsync through each hold-back rule, with every time set as an offset from one fixed
 * _Now. The third drives funcEvaluateMktIsLockedAsync through the date window, SQL count filter,
 * plan and feature-exclusion rules. The show test changes the profile's FirstAccessDate and the
 * BANNER-LAST-SHOW-DATE parameter and puts both back in a finally block, so later tests see the
 * stored values.
 */
using System;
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
        /// <summary>
        /// Read once, so every stamp built by funcStamp and every moment passed to
        /// funcIsToShowAsync measure their offsets, such as 0.1 day, from the same instant rather
        /// than from a moving clock.
        /// </summary>
        private static readonly DateTime _Now = DateTime.Now;

        /// <summary>
        /// Shifts _Now by pDays, where fractions are allowed (-1.5 is 36 hours earlier), and
        /// formats the result as a local ISO-8601 stamp with its UTC offset; this is the text these
        /// tests put into banner date fields and parameters.
        /// </summary>
        private static string funcStamp(double pDays)
        {
            return _Now.AddDays(pDays).ToString("yyyy-MM-ddTHH:mm:sszzz");
        }

        [Fact]
        public async Task BannersAreListedWithImagesAndTheirEventsQueuedForSync()
        {
            await clsTestData.funcInitializeAsync();
            var varDao = new clsDataMktBanner();
            // B1 and K1 share the BANNER local. K1 is permanent, and the last assertion shows a
            // delete of K1 returns 0. P1 is a popup that is found later through its feature
            // action.
            await varDao.funcInsertAsync(new MktBanner { mbBannerId = "B1", mbLocal = "BANNER", mbPointer = "1", mbImageDocName = "b1.png" });
            await varDao.funcInsertAsync(new MktBanner { mbBannerId = "K1", mbLocal = "BANNER", mbPointer = "2", mbPermanent = "Y" });
            await varDao.funcInsertAsync(new MktBanner { mbBannerId = "P1", mbLocal = "POPUP", mbActionType = "WIN-ACTION", mbFeatureAction = "F-CTE" });
            // Stores the bytes under the name held in B1's mbImageDocName, and funcGetImageAsync
            // later returns them for B1.
            await new clsDataDocBinary().funcPutAsync("b1.png", new MemoryStream(new byte[] { 1, 2 }));
            // Only BANNER rows are returned, so the popup P1 is left out, and the list has B1
            // before K1.
            Assert.Equal("B1,K1", string.Join(",", (await varDao.funcGetListByLocalAsync("BANNER")).Select(r => r.mbBannerId)));
            Assert.Equal("P1", (await varDao.funcGetPopupListByFeatureActionAsync("F-CTE")).Single().mbBannerId);
            var varBanner = await varDao.funcGetItemByBannerIdAsync("B1");
            Assert.Equal(new byte[] { 1, 2 }, (await varDao.funcGetImageAsync(varBanner)).ToArray());

            // Each register call queues one event of its own type for B1. The types are sorted
            // before comparing because the queue order is not asserted.
            await varDao.funcRegisterOpenAsync("B1");
            await varDao.funcRegisterActionAsync("B1");
            await varDao.funcRegisterCloseAsync("B1");
            await varDao.funcRegisterLeadDealAsync("B1");
            var varPending = (await varDao.funcGetPendingEventSyncListAsync()).Where(r => r.mbeBannerId == "B1").ToList();
            Assert.Equal("ACTION,CLOSE,LEADDEAL,OPEN", string.Join(",", varPending.Select(r => r.mbeEventType).OrderBy(r => r)));
            // Marking one event as sent takes it off the pending list, which leaves 3 of the 4.
            await varDao.funcMarkEventSentAsync(varPending[0]);
            Assert.Equal(3, (await varDao.funcGetPendingEventSyncListAsync()).Count(r => r.mbeBannerId == "B1"));
            // Deleting B1 reports one row, and the next assertion shows its still-pending events
            // are gone too.
            Assert.Equal(1, await varDao.funcDeleteAsync(varBanner));
            Assert.DoesNotContain(await varDao.funcGetPendingEventSyncListAsync(), r => r.mbeBannerId == "B1");
            // K1 has mbPermanent = "Y", and the delete returns 0 rows for it.
            Assert.Equal(0, await varDao.funcDeleteAsync(await varDao.funcGetItemByBannerIdAsync("K1")));
        }

        [Fact]
        public async Task ShowRulesHoldBackABannerUntilEveryCoolDownHasPassed()
        {
            await clsTestData.funcInitializeAsync();
            var varConfigDao = new clsDataConfig();
            // Key "" with true loads the current profile's configuration row. Its FirstAccessDate
            // is saved here so the finally block can restore it.
            var varConfig = await varConfigDao.funcGetItemByKeyAsync("", true);
            var varOldFirst = varConfig.FirstAccessDate;
            // A first access 10 days before _Now is what makes mbFirstAppear = "30" hold a banner
            // back below.
            varConfig.FirstAccessDate = funcStamp(-10);
            await varConfigDao.funcUpdateAsync(varConfig);
            var varParam = new clsDataParameter();
            try
            {
                var varDao = new clsDataMktBanner();
                // Evaluates a banner at _Now shifted by pDays, so each cool-down is checked at a
                // chosen moment instead of the wall clock.
                Func<MktBanner, double, Task<bool>> funcShow = (pBanner, pDays) => varDao.funcIsToShowAsync(pBanner, _Now.AddDays(pDays));
                // A banner with no rule set is shown.
                Assert.True(await funcShow(new MktBanner(), 0));
                // Permanent written in lower case ("y") holds the banner back, and so does a lock
                // flag of "Y".
                Assert.False(await funcShow(new MktBanner { mbPermanent = "y" }, 0));
                Assert.False(await funcShow(new MktBanner { mktIsLocked = "Y" }, 0));
                // A 30-day first-appearance wait, with first access only 10 days ago, holds the
                // banner back.
                Assert.False(await funcShow(new MktBanner { mbFirstAppear = "30" }, 0));
                // A next-show time 0.1 day ahead holds the banner back. Once that time is 0.1 day
                // past, the banner shows even when its last show is right now.
                Assert.False(await funcShow(new MktBanner { mbNextShow = funcStamp(0.1) }, 0));
                Assert.True(await funcShow(new MktBanner { mbNextShow = funcStamp(-0.1), mbLastShow = funcStamp(0) }, 0));
                // Last shown 1.5 days ago: with mbNextAppear = "2" days the gap is too short and
                // the banner is held back; without that rule it is shown.
                Assert.False(await funcShow(new MktBanner { mbLastShow = funcStamp(-1.5), mbNextAppear = "2" }, 0));
                Assert.True(await funcShow(new MktBanner { mbLastShow = funcStamp(-1.5) }, 0));

                // A lead deal registered for R2 at about _Now starts the 20-day mbAfterLeadDeal
                // wait. At 19 days the wait is still running; at 21 days it has passed.
                await varDao.funcRegisterLeadDealAsync("R2");
                Assert.False(await funcShow(new MktBanner { mbBannerId = "R2", mbAfterLeadDeal = "20" }, 19));
                Assert.True(await funcShow(new MktBanner { mbBannerId = "R2", mbAfterLeadDeal = "20" }, 21));

                // R3 allows at most 2 displays. After one funcSetLastShowAsync call it still shows
                // at _Now. After the second call it is held back at _Now but shows again 60 days
                // later.
                await varDao.funcInsertAsync(new MktBanner { mbBannerId = "R3", mbLocal = "NOTIFY", mbMaxDisplays = "2" });
                await varDao.funcSetLastShowAsync("R3", funcStamp(-3));
                // This overload takes the banner id and reads the stored R3 row, unlike the
                // in-memory banners checked above.
                Assert.True(await varDao.funcIsToShowAsync("R3", _Now));
                await varDao.funcSetLastShowAsync("R3", funcStamp(-3));
                Assert.False(await varDao.funcIsToShowAsync("R3", _Now));
                Assert.True(await varDao.funcIsToShowAsync("R3", _Now.AddDays(60)));

                // R4 has a not-show-again parameter, a 30-day mbHideAppear and a last show 10 days
                // back. At _Now only 10 days have passed, so it is hidden; at +25 days, 35 days
                // have passed, so it shows.
                await varParam.funcSetAsync(clsMktBannerMetadata.funcGetNotShowAgainParamKey("R4"), "X", true);
                var varPopup = new MktBanner { mbBannerId = "R4", mbLocal = "POPUP", mbHideAppear = "30", mbLastShow = funcStamp(-10) };
                Assert.False(await funcShow(varPopup, 0));
                Assert.True(await funcShow(varPopup, 25));

                // The global last-banner date is set to _Now. With mbAfterLastBanner = "30", a
                // check 0.01 day later (14.4 minutes) is held back and one 0.03 day later (43.2
                // minutes) passes, which fits a 30-minute wait.
                await varParam.funcSetAsync("BANNER-LAST-SHOW-DATE", funcStamp(0), true);
                Assert.False(await funcShow(new MktBanner { mbAfterLastBanner = "30" }, 0.01));
                Assert.True(await funcShow(new MktBanner { mbAfterLastBanner = "30" }, 0.03));
            }
            finally
            {
                // Runs even when an assertion fails: it empties the last-banner date and writes
                // the saved first-access date back to the profile.
                await varParam.funcSetAsync("BANNER-LAST-SHOW-DATE", "", true);
                varConfig.FirstAccessDate = varOldFirst;
                await varConfigDao.funcUpdateAsync(varConfig);
            }
        }

        [Fact]
        public async Task LockRulesCheckCampaignWindowCountFilterPlansAndExcludedFeatures()
        {
            await clsTestData.funcInitializeAsync();
            // Releases feature F-LOCK1 to the current profile through the null configuration, so
            // the exclusion rules below see it as released.
            await new clsDataFeature(null).funcInsertAsync(new Feature { FeatId = "LK1", FeatExtId = "F-LOCK1", FeatType = "LOCK-PLAN" });
            var varDao = new clsDataMktBanner();
            await varDao.funcInsertAsync(new MktBanner { mbBannerId = "L1" });
            // Evaluates each banner as L1 with plans "BASIC;PRO" on 2024-06-15, then reads the
            // stored row: mktIsLocked must be "N" for an open result and "Y" for a locked one, so
            // every evaluation also writes its result back.
            Func<MktBanner, Task<bool>> funcOpen = async pBanner =>
            {
                pBanner.mbBannerId = "L1";
                var varOpen = await varDao.funcEvaluateMktIsLockedAsync(pBanner, "BASIC;PRO", new DateTime(2024, 6, 15));
                Assert.Equal(varOpen ? "N" : "Y", (await varDao.funcGetItemByBannerIdAsync("L1")).mktIsLocked);
                return varOpen;
            };
            // Counts the L1 row. The first case shows this count keeping the banner open; the
            // third shows mbSqlFilterDataGtZero = "N" turning the same count into a lock.
            var varCount = "SELECT COUNT(*) FROM mktbanner WHERE Profile = '{dbid}' AND mbBannerId = 'L1'";
            // Open: the evaluation date equals both window ends, the count filter passes, PRO is
            // among the plans, and the exclusion list names the released F-LOCK1 without
            // mbFeatExcludeAll.
            Assert.True(await funcOpen(new MktBanner { mbStartDate = "2024-06-15", mbEndDate = "2024-06-15", mbSqlFilterData = varCount, mbPlanExt = "PRO", mbFeatExclude = "F-NONE; F-LOCK1" }));
            // An end date one day before the evaluation date locks the banner.
            Assert.False(await funcOpen(new MktBanner { mbEndDate = "2024-06-14" }));
            Assert.False(await funcOpen(new MktBanner { mbSqlFilterData = varCount, mbSqlFilterDataGtZero = "N" }));
            // A DELETE given as the filter leaves the banner open, and the later cases still read
            // L1 back. The validator reports an error when a second statement follows a count
            // query.
            Assert.True(await funcOpen(new MktBanner { mbSqlFilterData = "DELETE FROM mktbanner" }));
            Assert.True(clsMktBannerSqlHelper.funcValidateSqlCountFilter(varCount + "\nDELETE FROM mktbanner").HasError);
            // ENTERPRISE is not among BASIC;PRO, so the banner is locked.
            Assert.False(await funcOpen(new MktBanner { mbPlanExt = "ENTERPRISE" }));
            // With mbFeatExcludeAll = "Y", the listed and released F-LOCK1 locks the banner.
            Assert.False(await funcOpen(new MktBanner { mbFeatExclude = "F-LOCK1;F-NONE", mbFeatExcludeAll = "Y" }));
        }
    }
}
