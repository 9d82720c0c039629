/*
 * Holds one contact record as plain settable properties, with every field typed as a string, plus
 * an untyped object slot and a tag naming the kind of search key. The class has no behavior of its
 * own, so values are only stored and read back.
 */
using System;

namespace Monitor {
    public class MauticContact {
        /// <summary>
        /// Members carry explicit values starting at 1, so a default-initialized SearchType holds
        /// 0, which matches no named member.
        /// </summary>
        public enum enSearchType {
            ByIpAddress = 1,
            ByMauticID = 2,
            ByEmail = 3,
            BySerialNumber = 4
        }

        public String id { get; set; }
        public String firstname { get; set; }
        public String lastname { get; set; }
        public String email { get; set; }
        /// <summary>
        /// Dates and counts below are strings, so callers must parse them; nothing here checks
        /// their format.
        /// </summary>
        public String monitor_first_access { get; set; }
        public String monitor_last_access { get; set; }
        public String monitor_uninstaller_date { get; set; }
		public String monitor_company_recorded { get; set; }
		public String monitor_cnpj_recorded { get; set; }
		public String monitor_nfe_events { get; set; }
		public String monitor_cte_events { get; set; }
		public String monitor_mdfe_events { get; set; }
		public String monitor_nfe_total_docs { get; set; }
		public String monitor_cte_total_docs { get; set; }
		public String monitor_mdfe_total_docs { get; set; }
		public String monitor_software_version { get; set; }
		public String monitor_blocked { get; set; }        
        public String monitor_serial_number { get; set; }
        public String monitor_total_referral { get; set; }        
        public String monitor_updater_link { get; set; }
        public String monitor_email_docs { get; set; }
        public String monitor_email_events { get; set; }

		public String DateModified { get; set; }
        /// <summary>
        /// Declared as Object, so any value can be assigned and readers must cast it to the type
        /// they expect.
        /// </summary>
        public Object MauticJson { get; set; }
        public enSearchType SearchType { get; set; }
    }
}
