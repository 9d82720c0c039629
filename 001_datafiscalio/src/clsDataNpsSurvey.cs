/*
 * Reads and writes NpsSurvey rows through the base class's filter, insert and update calls,
 * building the filter text with single quotes doubled. Each insert first takes a new id from
 * clsDataObjNum. The list queries return either unanswered surveys of one installation that are
 * open today, or answered surveys not yet marked as synced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataNpsSurvey : clsAbsDataAccess<NpsSurvey>
    {

        /// <summary>Doubles single quotes so the value stays inside its literal</summary>
        private static string funcEscape(string pValue)
        {
            // Example: O'Neil becomes O''Neil, so the value cannot end the filter literal.
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        /// <summary>Insert an Item</summary>
        public async Task<int> funcInsertAsync(NpsSurvey pObject)
        {
             NpsSurvey varNpsSurvey = pObject;
             // A new id is requested on every insert and overwrites any nsID already set;
             // varNpsSurvey is the same object as pObject, so the id reaches the insert.
             string pId = await new clsDataObjNum().funcGetNextIdAsync(typeof(NpsSurvey));
             varNpsSurvey.nsID = pId;
            
             return await funcInsertByObjectAsync(pObject, false);
        }

           /// <summary>Update an Item</summary>
        public async Task<int> funcUpdateAsync(NpsSurvey pObject)
        {
            // Passes no baseline object, unlike the cached comparison object used by
            // clsDataInvoiceAlert.
            return await funcUpdateByObjectAsync(pObject, null, false);
        }

           /// <summary>Get an item</summary>
           public async Task<NpsSurvey> funcGetItemAsync(string pSurveyId, string pInstallId)
        {
            string pFilter = "nsInstallID = '" + funcEscape(pInstallId) + "' and npID = '" + funcEscape(pSurveyId) + "'";
            
            // Only the first matching row is returned, and null when none match.
            NpsSurvey varObject = (await funcGetByFilterAsync(pFilter, "", 0L, 0L, null)).FirstOrDefault();
            return varObject;
        }

        /// <summary>Returns item list</summary>
        public async Task<List<NpsSurvey>> funcGetListAsync()
       {
            string pFilter = "";
            return await funcGetByFilterAsync(pFilter, "", 0L, 0L, null);
       }

        /// <summary>Returns item list</summary>
        public async Task<List<NpsSurvey>> funcGetNotAwnserListAsync(string pInstallId)
        {
            // Local date as year-month-day text; the range check below is inclusive at both ends,
            // so a survey that starts or ends today is included.
            string pCurrentDate = DateTime.Now.ToString("yyyy-MM-dd");

            // Unanswered means an answer date that is empty or null.
            string pFilter = " ( ( nsDtAnswer = '' ) OR ( nsDtAnswer IS NULL ) ) ";
            pFilter += " AND ( nsInstallID = '" + funcEscape(pInstallId) + "' ) ";
            pFilter += " AND ( nsStartDate <= '" + pCurrentDate + "' ) AND ( nsEndDate >= '" + pCurrentDate + "' ) ";
            return await funcGetByFilterAsync(pFilter, "", 0L, 0L, null);
        }

        /// <summary>Returns item list</summary>
        public async Task<List<NpsSurvey>> funcGetAwnserListAsync()
        {
            // Answered means a non-empty answer date, and unsynced means nsSync is empty or null.
            string pFilter = "( nsDtAnswer <> '' ) AND ( nsDtAnswer IS NOT NULL) AND ( ( nsSync = '' ) OR ( nsSync IS NULL ) ) ";
            return await funcGetByFilterAsync(pFilter, "", 0L, 0L, null);
        }
    }
}
