/*
 * Reads and writes marketing banner rows for the current configuration's Profile, and decides
 * whether a banner may be shown. Every query filter starts with the cached configuration ID as
 * Profile, and string arguments have their single quotes doubled before they go into the filter
 * text. Event rows go to clsDataMktBannerEvent, images to clsDataDocBinary, and per-banner
 * timestamps and counters to clsDataParameter. funcEvaluateMktIsLockedAsync computes and saves the
 * lock flag from the campaign window, the SQL count filter, the paid plans and the feature list.
 * funcIsToShowAsync then reads that saved flag along with the parameter-based cool-downs, so the
 * lock should be evaluated before display decisions are made. funcSetLastShowAsync raises the
 * display counter that the max-displays gate later checks and resets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{

    public class clsDataMktBanner: clsAbsDataAccess<MktBanner>
    {
        /// <summary>
        /// Sort clause passed to funcGetByFilterAsync, so lists come back in ascending mbPointer
        /// order.
        /// </summary>
        private const string SQL_ORDER_POINTER = "mbPointer ASC";
        /// <summary>
        /// Descending variant, used only for the popup list that matches a feature action.
        /// </summary>
        private const string SQL_ORDER_POINTER_DESC = "mbPointer DESC";

        /// <summary>
        /// Configuration loaded on first use by whichever method runs first, then reused; its ID is
        /// the Profile value stamped on saved rows and placed in every filter.
        /// </summary>
        private Configuration _clsConfig;
        private clsDataConfig _clsDataConfig = new clsDataConfig();
        private clsDataParameter _clsDataParam = new clsDataParameter();
        private clsDataDocBinary _clsDataDocBinary = new clsDataDocBinary();
        private clsDataMktBannerEvent _clsDataMktBannerEvent = new clsDataMktBannerEvent();
        /// <summary>
        /// Feature lookups used by the mktFeatExclude gate; built with a null constructor argument.
        /// </summary>
        private clsDataFeature _clsDataFeature = new clsDataFeature(null);
        /// <summary>
        /// Produces the database connection on which funcGetSqlFilterCountAsync runs banner count
        /// queries.
        /// </summary>
        private clsZalnolixFactory _clsZalnolixFactory = new clsZalnolixFactory();

        /// <summary>Insert MktBanner filling Profile field.</summary>
        public async Task<int> funcInsertAsync(MktBanner pObject)
        {
            // Lazy load, repeated in each public method so any of them can be the first call on
            // this instance.
            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("");

            // Overwrites any Profile the caller set, so an inserted banner always belongs to the
            // current configuration.
            pObject.Profile = _clsConfig.ID;

            return await funcInsertByObjectAsync(pObject);
        }

        /// <summary>Update MktBanner considering Profile field.</summary>
        public async Task<int> funcUpdateAsync(MktBanner pObject)
        {
            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("");

            // Profile is overwritten before every update as well, including updates made by
            // funcSetLastShowAsync and funcEvaluateMktIsLockedAsync.
            pObject.Profile = _clsConfig.ID;

            return await funcUpdateByObjectAsync(pObject);
        }

        /// <summary>Get banner by mbBannerId inside Profile.</summary>
        public async Task<MktBanner> funcGetItemByBannerIdAsync(string pBannerId)
        {
            // An empty id returns null before the configuration or database is touched.
            if (clsFunction.IsEmpty(pBannerId))
                return null;

            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("");

            // Doubling quotes keeps the value inside the SQL literal: an id containing A'B is
            // written as 'A''B'.
            string varFilter = "Profile = '" + _clsConfig.ID + "' AND mbBannerId = '" + pBannerId.Replace("'", "''") + "'";

            // When several rows match, only the first is returned; when none match, the result is
            // null.
            return (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
        }

        /// <summary>
        /// Load MktBanners by ids in a single query (avoids N+1 when resolving popups from events).
        /// </summary>
        public async Task<List<MktBanner>> funcGetItemsByBannerIdsAsync(IEnumerable<string> pBannerIds)
        {
            // Holds the trimmed, quote-escaped ids that will make up the IN list.
            List<string> varIdList = new List<string>();

            if (pBannerIds == null)
                return new List<MktBanner>();

            foreach (var varId in pBannerIds)
            {
                // Empty ids are skipped; if every id is empty, the check below returns an empty
                // list without running a query.
                if (clsFunction.IsEmpty(varId))
                    continue;

                varIdList.Add(varId.Trim().Replace("'", "''"));
            }

            if (varIdList.Count == 0)
                return new List<MktBanner>();

            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("");

            // Example: ids "A" and "B" join to A','B, which the filter wraps into IN ('A','B').
            string varIds = string.Join("','", varIdList);
            string varFilter = "Profile = '" + _clsConfig.ID + "' AND mbBannerId IN ('" + varIds + "')";
            List<MktBanner> varResult = await funcGetByFilterAsync(varFilter, SQL_ORDER_POINTER);

            // Callers always receive a list, even if the base query returns null.
            return varResult ?? new List<MktBanner>();
        }

        /// <summary>
        /// Banners that reference the given popup banner id (BANNER -> POPUP linkage).
        /// </summary>
        public async Task<List<MktBanner>> funcGetReferencingBannersAsync(string pPopupBannerId)
        {
            if (clsFunction.IsEmpty(pPopupBannerId))
                return new List<MktBanner>();

            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("");

            // The id is trimmed before escaping, so padding around a stored popup id does not stop
            // the match.
            string varFilter = "Profile = '" + _clsConfig.ID + "' AND mbPopupBannerId = '" + pPopupBannerId.Trim().Replace("'", "''") + "'";

            return await funcGetByFilterAsync(varFilter, SQL_ORDER_POINTER);
        }

        /// <summary>Delete banner and cascade its local events (PERMANENT* installed banners are kept locally).</summary>
        public async Task<int> funcDeleteAsync(MktBanner pObject)
        {
            // Permanent banners are never deleted: the method returns 0 and the banner's events
            // stay in place.
            if (pObject != null && clsMktBannerMetadata.funcIsPermanent(pObject))
                return 0;

            // Events are removed by banner id within the Profile before the banner row; a banner
            // with an empty id goes straight to the row delete.
            if (pObject != null && !clsFunction.IsEmpty(pObject.mbBannerId))
                await _clsDataMktBannerEvent.funcDeleteByBannerIdAsync(pObject.mbBannerId);

            return await funcDeleteByObjectAsync(pObject);
        }

        /// <summary>
        /// mbEndDate is set and already in the past relative to pToday.
        /// </summary>
        public async Task<List<MktBanner>> funcGetExpiredListAsync(string pToday)
        {
            if (clsFunction.IsEmpty(pToday))
                return new List<MktBanner>();

            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("");

            // Rows with an empty end date are excluded first; the rest are compared as text, which
            // orders correctly only when pToday and mbEndDate share a sortable format such as
            // yyyy-MM-dd.
            string varFilter = "Profile = '" + _clsConfig.ID + "' AND mbEndDate <> '' AND mbEndDate < '" + pToday.Replace("'", "''") + "'";

            return await funcGetByFilterAsync(varFilter);
        }

        /// <summary>Get all banners inside Profile.</summary>
        public async Task<List<MktBanner>> funcGetListAsync()
        {
            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("");

            string varFilter = "Profile = '" + _clsConfig.ID + "'";

            return await funcGetByFilterAsync(varFilter, SQL_ORDER_POINTER);
        }

        /// <summary>
        /// Get banners by local.
        /// </summary>
        public async Task<List<MktBanner>> funcGetListByLocalAsync(string pLocal)
        {
            //Load Configuraton
            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("");

            // An empty local falls back to every banner in the Profile, still ordered by
            // mbPointer.
            if (clsFunction.IsEmpty(pLocal))
                return await funcGetListAsync();

            string varFilter = "Profile = '" + _clsConfig.ID + "' AND mbLocal = '" + pLocal.Replace("'", "''") + "'";

            return await funcGetByFilterAsync(varFilter, SQL_ORDER_POINTER);
        }

        /// <summary>
        /// Get POPUPs to feature windowAction based in Feature.feaExtId .
        /// </summary>
        public async Task<List<MktBanner>> funcGetPopupListByFeatureActionAsync(string pFeatExtId)
        {
            if (clsFunction.IsEmpty(pFeatExtId))
                return new List<MktBanner>();

            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("");

            string varNormExt = pFeatExtId.Trim().Replace("'", "''");
            // Only the feature ext id varies; the POPUP local and the WIN-ACTION action type are
            // fixed in the filter.
            string varFilter = "Profile = '" + _clsConfig.ID + "' AND mbLocal = 'POPUP' AND mbActionType = 'WIN-ACTION' AND mbFeatureAction = '" + varNormExt + "'";

            // The highest mbPointer comes first in this list.
            List<MktBanner> varResult = await funcGetByFilterAsync(varFilter, SQL_ORDER_POINTER_DESC);

            return varResult ?? new List<MktBanner>();
        }

        /// <summary>
        /// Get banner image from DocName.
        /// </summary>
        public async Task<MemoryStream> funcGetImageAsync(MktBanner pBanner)
        {
            if (pBanner == null)
                return null;

            // A banner with no image document name returns null without a document lookup.
            if (clsFunction.IsEmpty(pBanner.mbImageDocName))
                return null;

            return await _clsDataDocBinary.funcGetAsync(pBanner.mbImageDocName);
        }

        /// <summary>
        /// Get CTA button icon from DocName.
        /// </summary>
        public async Task<MemoryStream> funcGetButtonIconAsync(MktBanner pBanner)
        {
            if (pBanner == null)
                return null;

            if (clsFunction.IsEmpty(pBanner.mbButtonIcon))
                return null;

            return await _clsDataDocBinary.funcGetAsync(pBanner.mbButtonIcon);
        }

        /// <summary>
        /// Register OPEN event when banner is displayed.
        /// </summary>
        public async Task<int> funcRegisterOpenAsync(string pBannerId)
        {
            // The event layer stores each call as a new row with mbeSent "0", so it appears in
            // funcGetPendingEventSyncListAsync until marked sent.
            return await _clsDataMktBannerEvent.funcRegisterOpenAsync(pBannerId);
        }

        /// <summary>
        /// Register ACTION event when banner call to action is triggered.
        /// </summary>
        public async Task<int> funcRegisterActionAsync(string pBannerId)
        {
            return await _clsDataMktBannerEvent.funcRegisterActionAsync(pBannerId);
        }

        /// <summary>
        /// Register CLOSE event when banner is closed.
        /// </summary>
        public async Task<int> funcRegisterCloseAsync(string pBannerId)
        {
            return await _clsDataMktBannerEvent.funcRegisterCloseAsync(pBannerId);
        }

        /// <summary>
        /// Register LEADDEAL event and apply/reset afterLeadDeal cool-down for the banner.
        /// </summary>
        public async Task<int> funcRegisterLeadDealAsync(string pBannerId)
        {
            // The event is inserted first; its insert count is returned whatever happens to the
            // parameter write.
            int varResult = await _clsDataMktBannerEvent.funcRegisterLeadDealAsync(pBannerId);

            // Saves the current local time with offset under a per-banner, non-global parameter,
            // which funcIsLeadDealCooldownOkAsync reads back; an empty id writes nothing.
            if (!clsFunction.IsEmpty(pBannerId))
                await _clsDataParam.funcSetAsync(clsMktBannerMetadata.funcGetLeadDealParamKey(pBannerId), DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz"), pGlobal: false);

            return varResult;
        }

        /// <summary>
        /// Get events pending sync (mbeSent empty or 0) inside Profile.
        /// </summary>
        public async Task<List<MktBannerEvent>> funcGetPendingEventSyncListAsync()
        {
            // Pending events come back oldest first, ordered by their stored timestamp.
            return await _clsDataMktBannerEvent.funcGetPendingSyncListAsync();
        }

        /// <summary>
        /// Mark banner event as sent (mbeSent = 1).
        /// </summary>
        public async Task<int> funcMarkEventSentAsync(MktBannerEvent pObject)
        {
            return await _clsDataMktBannerEvent.funcMarkSentAsync(pObject);
        }

        /// <summary>
        /// Update mbLastShow for a banner identified by mbBannerId. Increments local display counter.
        /// </summary>
        public async Task<int> funcSetLastShowAsync(string pBannerId, string pDateTime)
        {
            // An id that is unknown in this Profile returns 0 and leaves the display counter
            // unchanged.
            MktBanner varBanner = await funcGetItemByBannerIdAsync(pBannerId);
            if (varBanner == null)
                return 0;

            varBanner.mbLastShow = pDateTime;

            // The counter is raised before the row update and independently of its result;
            // funcIsMaxDisplaysOkAsync compares it with mbMaxDisplays.
            await funcIncrementLocalDisplayCountAsync(pBannerId);

            return await funcUpdateAsync(varBanner);
        }

        /// <summary>Update mbNextShow for a banner identified by mbBannerId.</summary>
        public async Task<int> funcSetNextShowAsync(string pBannerId, string pDateTime)
        {
            MktBanner varBanner = await funcGetItemByBannerIdAsync(pBannerId);
            if (varBanner == null)
                return 0;

            varBanner.mbNextShow = pDateTime;

            return await funcUpdateAsync(varBanner);
        }

        /// <summary>
        /// Recompute mktIsLocked (campaign window, SQL filter, license plans, mktFeatExclude).
        /// </summary>
        public async Task<bool> funcEvaluateMktIsLockedAsync(MktBanner pBanner, string pPayedPlans, DateTime pReferenceDate)
        {
            // A null banner returns false without persisting anything.
            if (pBanner == null)
                return false;

            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("");

            // Profile is filled only when empty, because funcIsSqlFilterOkAsync passes it to the
            // count-query preparation before the update below stamps it.
            if (clsFunction.IsEmpty(pBanner.Profile))
                pBanner.Profile = _clsConfig.ID;

            bool blnLocked = false;

            // The checks run in order and stop at the first failure, so a banner outside its
            // campaign window never runs its SQL count or its feature lookups.
            if (!funcIsCampaignPeriodActive(pBanner, pReferenceDate))
                blnLocked = true;
            else if (!await funcIsSqlFilterOkAsync(pBanner))
                blnLocked = true;
            else if (!clsMktBannerMetadata.funcMatchesBannerPlanExtForInstall(pBanner.mbPlanExt, pPayedPlans))
                blnLocked = true;
            else if (!await funcIsFeatExcludeOkAsync(pBanner))
                blnLocked = true;

            // The flag is persisted here; funcIsToShowAsync and
            // funcIsScenarioActiveForFeaturePopupAsync read it back rather than recomputing it.
            // The return value is true when the banner is unlocked.
            pBanner.mktIsLocked = clsMktBannerMetadata.funcFormatMktIsLockedFlag(blnLocked);
            await funcUpdateAsync(pBanner);

            return !blnLocked;
        }

        /// <summary>
        /// True when pReferenceDate is on or after mkt start date and on or before mkt end date (when set).
        /// Empty bounds are treated as open on that side.
        /// </summary>
        private static bool funcIsCampaignPeriodActive(MktBanner pBanner, DateTime pReferenceDate)
        {
            if (pBanner == null)
                return false;

            // The reference is reduced to yyyy-MM-dd so it can be compared ordinally with the
            // stored date strings, which must use the same format for the comparison to order
            // correctly.
            string varDateOnly = pReferenceDate.ToString("yyyy-MM-dd");

            // A start date later than the reference compares greater than zero, so the campaign
            // has not begun yet.
            if (!clsFunction.IsEmpty(pBanner.mbStartDate) &&
                string.Compare(pBanner.mbStartDate, varDateOnly, StringComparison.Ordinal) > 0)
                return false;

            // An end date equal to the reference compares as zero and still counts as active, so
            // both bounds are inclusive.
            if (!clsFunction.IsEmpty(pBanner.mbEndDate) &&
                string.Compare(pBanner.mbEndDate, varDateOnly, StringComparison.Ordinal) < 0)
                return false;

            return true;
        }

        /// <summary>
        /// Determine if a banner should be shown now, considering local events, licence plans and behavior rules.
        /// </summary>
        public async Task<bool> funcIsToShowAsync(string pBannerId, DateTime pReferenceDate)
        {
            // A missing banner yields null, which the overload below turns into false.
            MktBanner varBanner = await funcGetItemByBannerIdAsync(pBannerId);

            return await funcIsToShowAsync(varBanner, pReferenceDate);
        }

        /// <summary>
        /// Determine if a banner should be shown now based on the loaded banner row.
        /// </summary>
        public async Task<bool> funcIsToShowAsync(MktBanner pBanner, DateTime pReferenceDate)
        {
            if (pBanner == null)
                return false;

            // Permanent banners always return false from this check.
            if (clsMktBannerMetadata.funcIsPermanent(pBanner))
                return false;

            // Uses the lock flag stored by the last funcEvaluateMktIsLockedAsync run; a stale flag
            // is not refreshed here.
            if (clsMktBannerMetadata.funcIsMktLocked(pBanner))
                return false;

            DateTime varDtCurrent = pReferenceDate;

            // Gates run in order and any failure stops the check; the max-displays gate can reset
            // the counter as a side effect, so it runs only once all earlier gates have passed.
            if (!await funcIsGlobalBannerTimerOkAsync(pBanner, varDtCurrent))
                return false;

            if (!await funcIsLeadDealCooldownOkAsync(pBanner, varDtCurrent))
                return false;

            if (!await funcIsFirstAppearOkAsync(pBanner, varDtCurrent))
                return false;

            if (!await funcIsHideAppearOkAsync(pBanner, varDtCurrent))
                return false;

            if (!await funcIsMaxDisplaysOkAsync(pBanner, varDtCurrent))
                return false;

            // An explicit mbNextShow overrides the mbNextAppear interval: the banner shows once
            // the reference time has reached it.
            if (!clsFunction.IsEmpty(pBanner.mbNextShow))
                return clsFunction.funcGetDateTime(pBanner.mbNextShow) <= varDtCurrent;

            // A banner that has never been shown passes as soon as the gates above allow it.
            if (clsFunction.IsEmpty(pBanner.mbLastShow))
                return true;

            // Example: with mbNextAppear at 7 days and a last show 6.5 days before the reference,
            // TotalDays is 6.5 and the result is false.
            int varBehaviorDays = clsMktBannerSqlHelper.funcGetBehaviorDays(pBanner.mbNextAppear, clsMktBannerSqlHelper.DEFAULT_NEXT_APPEAR);
            DateTime varDtLast = clsFunction.funcGetDateTime(pBanner.mbLastShow);

            return (varDtCurrent.Subtract(varDtLast).TotalDays >= varBehaviorDays);
        }

        /// <summary>
        /// Active campaign gate for WIN-ACTION popups.
        /// </summary>
        public Task<bool> funcIsScenarioActiveForFeaturePopupAsync(MktBanner pBanner)
        {
            // Completes synchronously and checks only the stored lock flag, none of the time or
            // count gates used by funcIsToShowAsync.
            if (pBanner == null)
                return Task.FromResult(false);

            return Task.FromResult(!clsMktBannerMetadata.funcIsMktLocked(pBanner));
        }

        /// <summary>
        /// Returns true when mbSqlFilterData is empty or when Profile-scoped COUNT(*) matches mbSqlFilterDataGtZero.
        /// </summary>
        private async Task<bool> funcIsSqlFilterOkAsync(MktBanner pBanner)
        {
            if (pBanner == null)
                return false;

            // A banner without filter SQL passes this gate.
            if (clsFunction.IsEmpty(pBanner.mbSqlFilterData))
                return true;

            // Each step returns its result in a clsReturn; an error at any step goes to the
            // fail-open handler instead of locking the banner.
            clsReturn varclsPrepare = clsMktBannerSqlHelper.funcPrepareCountSql(pBanner.mbSqlFilterData, pBanner.Profile);
            if (varclsPrepare.HasError)
                return funcResolveSqlFilterFailOpen(varclsPrepare);

            string varCountSql = varclsPrepare.GetValue("Object");
            // An empty prepared query is treated as a pass.
            if (clsFunction.IsEmpty(varCountSql))
                return true;

            clsReturn varclsValidate = clsMktBannerSqlHelper.funcValidateSqlCountFilter(varCountSql);
            if (varclsValidate.HasError)
                return funcResolveSqlFilterFailOpen(varclsValidate);

            clsReturn varclsCount = await funcGetSqlFilterCountAsync(varCountSql);
            if (varclsCount.HasError)
                return funcResolveSqlFilterFailOpen(varclsCount);

            // The count is matched against the parsed mbSqlFilterDataGtZero flag by
            // funcMatchesSqlFilterCount.
            long varCount = varclsCount.GetObject<long>("Object");
            bool varGtZero = clsMktBannerMetadata.funcParseSqlFilterDataGtZero(pBanner.mbSqlFilterDataGtZero);

            return clsMktBannerMetadata.funcMatchesSqlFilterCount(varCount, varGtZero);
        }

        /// <summary>SQL filter failures are fail-open: admins get an exception, others see the banner.</summary>
        private bool funcResolveSqlFilterFailOpen(clsReturn pclsReturn)
        {
            // For admins the exception leaves funcEvaluateMktIsLockedAsync before the lock flag is
            // saved; every other user passes the gate.
            if (clsFunction.IsAdmin)
                throw new Exception(pclsReturn.funcGetAllMessageResult(true));

            return true;
        }

        /// <summary>
        /// mktFeatExclude gate: without AND-all any eligible listed feature is enough; with AND-all every listed feature must exist and be eligible.
        /// </summary>
        private async Task<bool> funcIsFeatExcludeOkAsync(MktBanner pBanner)
        {
            if (pBanner == null)
                return true;

            if (clsFunction.IsEmpty(pBanner.mbFeatExclude))
                return true;

            // Example: mbFeatExclude "A;B" without AND-all passes if either A or B exists and is
            // eligible; with AND-all, both must exist and be eligible.
            bool varAndAll = clsMktBannerMetadata.funcParseFeatExcludeAll(pBanner.mbFeatExcludeAll);
            List<string> varExtIds = clsMktBannerMetadata.funcSplitSemicolonParts(pBanner.mbFeatExclude);
            // A value that splits into no parts passes the gate.
            if (varExtIds.Count == 0)
                return true;

            if (!varAndAll)
            {
                foreach (string varExt in varExtIds)
                {
                    if (clsFunction.IsEmpty(varExt))
                        continue;

                    Feature varFeature = await _clsDataFeature.funcGetItemByExtIdAsync(varExt.Trim());
                    if (varFeature != null && clsMktBannerMetadata.funcIsFeatExcludeEligible(clsFunction.funcGetValue(varFeature.FeatType, "")))
                        return true;
                }

                // Reached when no listed feature exists with an eligible type, including the case
                // where none of them exist at all.
                return false;
            }

            int varResolvedCount = 0;
            foreach (string varExt in varExtIds)
            {
                if (clsFunction.IsEmpty(varExt))
                    continue;

                Feature varFeature = await _clsDataFeature.funcGetItemByExtIdAsync(varExt.Trim());
                // Under AND-all, a single missing feature fails the gate right away.
                if (varFeature == null)
                    return false;

                varResolvedCount++;
                if (!clsMktBannerMetadata.funcIsFeatExcludeEligible(clsFunction.funcGetValue(varFeature.FeatType, "")))
                    return false;
            }

            // If every part was empty, nothing was resolved and the gate fails.
            return varResolvedCount > 0;
        }

        /// <summary>Respects BANNER-LAST-SHOW-DATE cool-down.</summary>
        private async Task<bool> funcIsGlobalBannerTimerOkAsync(MktBanner pBanner, DateTime pDtCurrent)
        {
            // The BANNER-LAST-SHOW-DATE parameter is global, so any banner's timestamp throttles
            // all of them. Example: a 30-minute gap with the last show 20 minutes ago gives false.
            int varAfterLastBannerMinutes = clsMktBannerSqlHelper.funcGetAfterLastBannerMinutes(pBanner?.mbAfterLastBanner);
            string varStrLast = await _clsDataParam.funcGetAsync("BANNER-LAST-SHOW-DATE", pGlobal: true);
            if (clsFunction.IsEmpty(varStrLast))
                return true;

            DateTime varDtLast = clsFunction.funcGetDateTime(varStrLast);

            return (pDtCurrent.Subtract(varDtLast).TotalMinutes >= varAfterLastBannerMinutes);
        }

        /// <summary>
        /// Respects afterLeadDeal cool-down registered when a LEADDEAL event occurs.
        /// </summary>
        private async Task<bool> funcIsLeadDealCooldownOkAsync(MktBanner pBanner, DateTime pDtCurrent)
        {
            if (pBanner == null)
                return true;

            // mbAfterLeadDeal is read as a day count; the timestamp compared against it is the one
            // funcRegisterLeadDealAsync stores under this banner's key.
            int varAfterLeadDealDays = clsMktBannerSqlHelper.funcGetAfterLeadDealDays(pBanner.mbAfterLeadDeal);
            if (clsFunction.IsEmpty(pBanner.mbBannerId))
                return true;

            string varStrLead = await _clsDataParam.funcGetAsync(clsMktBannerMetadata.funcGetLeadDealParamKey(pBanner.mbBannerId), pGlobal: false);
            if (clsFunction.IsEmpty(varStrLead))
                return true;

            DateTime varDtLead = clsFunction.funcGetDateTime(varStrLead);

            // Example: a 14-day cool-down with a lead deal 10 days ago gives false until 14 full
            // days have passed.
            return (pDtCurrent.Subtract(varDtLead).TotalDays >= varAfterLeadDealDays);
        }

        /// <summary>Respects mbFirstAppear (days after config.FirstAccessDate).</summary>
        private async Task<bool> funcIsFirstAppearOkAsync(MktBanner pBanner, DateTime pDtCurrent)
        {
            // A value of zero or less turns this gate off before the configuration is loaded.
            int varFirstAppearDays = clsMktBannerSqlHelper.funcGetBehaviorDays(pBanner.mbFirstAppear, clsMktBannerSqlHelper.DEFAULT_FIRST_APPEAR);
            if (varFirstAppearDays <= 0)
                return true;

            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("");

            // While the gate is on, a missing first-access date blocks the banner.
            if (clsFunction.IsEmpty(_clsConfig?.FirstAccessDate))
                return false;

            DateTime varFirstAccess = clsFunction.funcGetDate(_clsConfig.FirstAccessDate);

            return (pDtCurrent.Subtract(varFirstAccess).TotalDays >= varFirstAppearDays);
        }

        /// <summary>
        /// POPUP only: once the SHOW-AGAIN flag is set for this banner, respects mbHideAppear (days since
        /// mbLastShow).
        /// </summary>
        private async Task<bool> funcIsHideAppearOkAsync(MktBanner pBanner, DateTime pDtCurrent)
        {
            if (clsFunction.IsEmpty(pBanner.mbBannerId))
                return true;

            // Exact, case-sensitive match, so only banners whose local is POPUP are limited here.
            if (!"POPUP".Equals(pBanner.mbLocal))
                return true;

            // Any non-empty value under this banner's global not-show-again key turns the gate on;
            // without it the popup passes.
            if (clsFunction.IsEmpty(await _clsDataParam.funcGetAsync(clsMktBannerMetadata.funcGetNotShowAgainParamKey(pBanner.mbBannerId), pGlobal: true)))
                return true;

            int varHideAppearDays = clsMktBannerSqlHelper.funcGetBehaviorDays(pBanner.mbHideAppear, clsMktBannerSqlHelper.DEFAULT_HIDE_APPEAR);
            // A popup with no recorded last show passes even when the flag is set.
            if (clsFunction.IsEmpty(pBanner.mbLastShow))
                return true;

            DateTime varDtLast = clsFunction.funcGetDateTime(pBanner.mbLastShow);

            return (pDtCurrent.Subtract(varDtLast).TotalDays >= varHideAppearDays);
        }

        /// <summary>
        /// NOTIFY/BANNER: respects mbMaxDisplays (local count until mbHideAppear resets).
        /// </summary>
        private async Task<bool> funcIsMaxDisplaysOkAsync(MktBanner pBanner, DateTime pDtCurrent)
        {
            // Only the NOTIFY and BANNER locals have a display limit.
            if (!"NOTIFY".Equals(pBanner.mbLocal) && !"BANNER".Equals(pBanner.mbLocal))
                return true;

            int varMax = clsMktBannerSqlHelper.funcGetMaxDisplays(pBanner.mbMaxDisplays);
            // A limit of zero or less means unlimited displays.
            if (varMax <= 0)
                return true;

            if (clsFunction.IsEmpty(pBanner.mbBannerId))
                return true;

            int varCount = await funcGetLocalDisplayCountAsync(pBanner.mbBannerId);
            // Example: with a limit of 3, a count of 2 passes; a count of 3 then depends on the
            // reset period below.
            if (varCount < varMax)
                return true;

            // A banner at its limit with no last show has no reset reference, so it stays blocked.
            if (clsFunction.IsEmpty(pBanner.mbLastShow))
                return false;

            // Reuses mbHideAppear as the reset period, counted in days since mbLastShow.
            int varResetDays = clsMktBannerSqlHelper.funcGetBehaviorDays(pBanner.mbHideAppear, clsMktBannerSqlHelper.DEFAULT_HIDE_APPEAR);
            DateTime varDtLast = clsFunction.funcGetDateTime(pBanner.mbLastShow);
            if (pDtCurrent.Subtract(varDtLast).TotalDays < varResetDays)
                return false;

            // Example: limit 3, count 3, mbHideAppear 10 days and a last show 12 days ago: the
            // counter goes back to 0 and the banner passes, then funcSetLastShowAsync counts up
            // again.
            await funcResetLocalDisplayCountAsync(pBanner.mbBannerId);

            return true;
        }

        /// <summary>
        /// The count is stored as text in a per-banner, non-global parameter and converted to an
        /// int when read.
        /// </summary>
        private async Task<int> funcGetLocalDisplayCountAsync(string pBannerId)
        {
            string varStr = await _clsDataParam.funcGetAsync(clsMktBannerMetadata.funcGetDispCountParamKey(pBannerId), pGlobal: false);

            return clsFunction.funcConvStrToInt(varStr);
        }

        private async Task funcIncrementLocalDisplayCountAsync(string pBannerId)
        {
            if (clsFunction.IsEmpty(pBannerId))
                return;

            int varCount = await funcGetLocalDisplayCountAsync(pBannerId);
            // The counter is stored back as text; its key matches the one
            // funcGetLocalDisplayCountAsync reads.
            await _clsDataParam.funcSetAsync(clsMktBannerMetadata.funcGetDispCountParamKey(pBannerId), (varCount + 1).ToString(), pGlobal: false);
        }

        private async Task funcResetLocalDisplayCountAsync(string pBannerId)
        {
            if (clsFunction.IsEmpty(pBannerId))
                return;

            await _clsDataParam.funcSetAsync(clsMktBannerMetadata.funcGetDispCountParamKey(pBannerId), "0", pGlobal: false);
        }

        /// <summary>
        /// Runs a count query and returns the count as a long under "Object"; errors and exceptions
        /// are added to the returned clsReturn rather than thrown.
        /// </summary>
        private async Task<clsReturn> funcGetSqlFilterCountAsync(string pCountSql)
        {
            clsReturn varclsReturnFunc = new clsReturn();

            try
            {
                if (clsFunction.IsEmpty(pCountSql))
                {
                    // An empty query yields a count of 0 without opening a connection.
                    varclsReturnFunc.AddValue(new clsValue("Object", 0L));
                    return varclsReturnFunc;
                }

                // The using block disposes the connection on every return path.
                using (intDatabase varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
                {
                    clsReturn varclsReturnDatabase = await varclsDatabase.funcOpenAsync();
                    if (varclsReturnDatabase.HasError)
                        return varclsReturnDatabase;

                    System.Threading.Tasks.Task<object> varTaskQuery = varclsDatabase.funcEscalarAsync(pCountSql);
                    // Waits at most SQL_FILTER_TIMEOUT_SECONDS; on timeout the method returns
                    // error 9999 and the query task is not awaited again.
                    bool blnComplete = await varTaskQuery.WaitAsync(TimeSpan.FromSeconds(clsMktBannerMetadata.SQL_FILTER_TIMEOUT_SECONDS));
                    if (!blnComplete)
                    {
                        varclsReturnFunc.AddError("9999", "MktBanner SQL filter timeout");
                        return varclsReturnFunc;
                    }

                    // The task has finished here, so awaiting it returns its result, or rethrows
                    // its exception into the catch below.
                    object varResult = await varTaskQuery;
                    long varCount = 0;
                    // A null or DBNull scalar counts as 0.
                    if (varResult != null && !DBNull.Value.Equals(varResult))
                        varCount = Convert.ToInt64(varResult);

                    varclsReturnFunc.AddValue(new clsValue("Object", varCount));
                }
            }
            catch (Exception varException)
            {
                varclsReturnFunc.AddException(varException);
            }

            return varclsReturnFunc;
        }
    }

}
