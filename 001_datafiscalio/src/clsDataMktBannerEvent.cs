/*
 * Records marketing banner interaction events (OPEN, ACTION, CLOSE, LEADDEAL) as rows scoped to
 * the current configuration's Profile and tracks their sync state in mbeSent. All four
 * registration methods go through funcRegisterEventAsync and the private insert, which stamps
 * Profile. The configuration is loaded on first use and cached for filters, inserts and updates.
 * Other calls list unsent events, mark an event as sent, and delete every event for one banner.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{

    public class clsDataMktBannerEvent : clsAbsDataAccess<MktBannerEvent>
    {
        /// <summary>
        /// Sync flag values: new events start at "0" and are set to "1" by funcMarkSentAsync.
        /// </summary>
        private const string SENT_YES   = "1";
        private const string SENT_NO    = "0";
        private const string EVENT_OPEN = "OPEN";
        private const string EVENT_ACTION = "ACTION";
        private const string EVENT_CLOSE = "CLOSE";
        private const string EVENT_LEADDEAL = "LEADDEAL";

        /// <summary>
        /// Loaded lazily and reused; its ID is stamped on every inserted or updated event and
        /// appears in every filter.
        /// </summary>
        private Configuration _clsConfig;
        private clsDataConfig _clsDataConfig = new clsDataConfig();

        /// <summary>
        /// Register OPEN event for a banner.
        /// </summary>
        public async Task<int> funcRegisterOpenAsync(string pBannerId)
        {
            return await funcRegisterEventAsync(pBannerId, EVENT_OPEN);
        }

        /// <summary>
        /// Register ACTION event for a banner.
        /// </summary>
        public async Task<int> funcRegisterActionAsync(string pBannerId)
        {
            return await funcRegisterEventAsync(pBannerId, EVENT_ACTION);
        }

        /// <summary>
        /// Register CLOSE event for a banner.
        /// </summary>
        public async Task<int> funcRegisterCloseAsync(string pBannerId)
        {
            return await funcRegisterEventAsync(pBannerId, EVENT_CLOSE);
        }

        /// <summary>
        /// Register LEADDEAL event for a banner.
        /// </summary>
        public async Task<int> funcRegisterLeadDealAsync(string pBannerId)
        {
            return await funcRegisterEventAsync(pBannerId, EVENT_LEADDEAL);
        }

        /// <summary>
        /// Get events pending sync (mbeSent empty or 0), inside Profile.
        /// </summary>
        public async Task<List<MktBannerEvent>> funcGetPendingSyncListAsync()
        {
            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("");

            // An event counts as pending when mbeSent is null, empty or "0", so rows stored before
            // the flag was set are picked up as well.
            string varFilter =
                "Profile = '" + _clsConfig.ID + "'" +
                " AND ( mbeSent IS NULL OR mbeSent = '' OR mbeSent = '" + SENT_NO + "' )";

            return await funcGetByFilterAsync(varFilter, " mbeDateTime ASC ");
        }

        /// <summary>
        /// Mark banner event as sent (mbeSent = 1).
        /// </summary>
        public async Task<int> funcMarkSentAsync(MktBannerEvent pObject)
        {
            if (pObject == null)
                return 0;

            // A null event returns 0; otherwise the flag is set and the row is updated with
            // Profile stamped again.
            pObject.mbeSent = SENT_YES;

            return await funcUpdateAsync(pObject);
        }

        /// <summary>
        /// Delete all events from a banner (cascade).
        /// </summary>
        public async Task<int> funcDeleteByBannerIdAsync(string pBannerId)
        {
            if (clsFunction.IsEmpty(pBannerId))
                return 0;

            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("");

            string varFilter =
                "Profile = '" + _clsConfig.ID + "'" +
                " AND mbeBannerId = '" + pBannerId.Replace("'", "''") + "'";

            return await funcDeleteByFilterAsync(varFilter);
        }

        private async Task<int> funcRegisterEventAsync(string pBannerId, string pEventType)
        {
            // An empty banner id or event type inserts nothing and returns 0.
            if (clsFunction.IsEmpty(pBannerId))
                return 0;

            if (clsFunction.IsEmpty(pEventType))
                return 0;

            MktBannerEvent varEvent = new MktBannerEvent();
            // Each call creates a new upper-case GUID, so repeated events of the same type for one
            // banner are all kept as separate rows.
            varEvent.mbeId = Guid.NewGuid().ToString().ToUpper();
            varEvent.mbeBannerId = pBannerId;
            varEvent.mbeEventType = pEventType;
            // Stored as local time with no offset, in a text form that sorts chronologically for
            // the pending-list order.
            varEvent.mbeDateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            varEvent.mbeSent = SENT_NO;

            return await funcInsertAsync(varEvent);
        }

        /// <summary>Insert event filling Profile field.</summary>
        private async Task<int> funcInsertAsync(MktBannerEvent pObject)
        {
            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("");

            // Overwrites any Profile already set, so each event belongs to the current
            // configuration.
            pObject.Profile = _clsConfig.ID;

            return await funcInsertByObjectAsync(pObject);
        }

        /// <summary>Update event considering Profile field.</summary>
        private async Task<int> funcUpdateAsync(MktBannerEvent pObject)
        {
            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("");

            pObject.Profile = _clsConfig.ID;

            return await funcUpdateByObjectAsync(pObject);
        }
    }

}
