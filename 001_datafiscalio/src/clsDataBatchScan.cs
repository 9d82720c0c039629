/*
 * Looks up, writes, counts and purges BatchScan rows through the inherited clsAbsDataAccess calls,
 * building WHERE text with single quotes doubled. Single-row lookups match either BtsId or the
 * four columns BtsComIdnt, BtsBeginDate, BtsEndDate and BtsDocType together, and return the first
 * match or null. Range totals and the purge compare BtsStDate between two inclusive bounds. The
 * purge deletes in repeated batches until nothing is left or a delete removes nothing. Nothing is
 * cached, so every call reaches the database.
 */
using System;
using System.Collections.Generic;
using util.fiscal.io;
using System.Linq;
using System.Threading.Tasks;

namespace data.fiscal.io
{
    /// <summary>
    /// Each method builds a filter or passes an object straight to the base class. There are no
    /// fields and no shared state between calls.
    /// </summary>
    public class clsDataBatchScan : clsAbsDataAccess<BatchScan>
    {
        //
        // ----- Métodos que atendem as rotas do Web-Api
        //

        // -----
        // ----- GET - api/BatchScan/{BtsId}
        public async Task<BatchScan> funcGetItemByKeyAsync(string pBtsId)      // -----
        {                                                                      // -----
            // Quotes are doubled in the key; a null key interpolates as nothing, giving BtsId =
            // ''.
            string varSqlStr = $"BtsId = '{pBtsId?.Replace("'", "''")}'";     // -----
            return
                 (await funcGetByFilterAsync(varSqlStr, "", 0, 0))             // -----
                 .FirstOrDefault();                                            // -----
        }                                                                      // -----

        // -----
        // ----- GET - api/BatchScan/{BtsId}
        public async Task<BatchScan>
               funcGetItemByBatchScanAsync(BatchScan pclsBatchScan)            // -----
        {                                                                      // -----
            // All four values come from the given object and must match together. Each one passes
            // through funcSqlText, so non-string values are converted with ToString first.
            string varSqlStr = $"BtsComIdnt = '{funcSqlText(pclsBatchScan.BtsComIdnt)}'";         // -----
            varSqlStr +=
              $"AND BtsBeginDate = '{funcSqlText(pclsBatchScan.BtsBeginDate)}'";                  // -----
            varSqlStr +=
              $"AND BtsEndDate = '{funcSqlText(pclsBatchScan.BtsEndDate)}'";                      // -----
            varSqlStr +=
              $"AND BtsDocType = '{funcSqlText(pclsBatchScan.BtsDocType)}'";                      // -----
            return
                 (await funcGetByFilterAsync(varSqlStr, "", 0, 0))             // -----
                 .FirstOrDefault();                                            // -----
        }                                                                      // -----

        /// <summary>
        /// Converts any value to text with its single quotes doubled: a'b gives a''b. A null value
        /// returns null, which then interpolates as nothing.
        /// </summary>
        private static string funcSqlText(object pValue)                       // -----
        {                                                                      // -----
            return pValue?.ToString().Replace("'", "''");                      // -----
        }                                                                      // -----

        // -----
        // ----- GET - api/BatchScan
        public async Task<List<BatchScan>> funcGetListAsync()                  // -----
        {                                                                      // -----
            // Newest first by start date, then start time within a date.
            string varSqlOrder = "BtsStDate DESC, BtsStTime DESC";           // -----
            return await funcGetByFilterAsync("", varSqlOrder, 0, 0);        // -----
        }                                                                      // -----

        // -----
        public async Task<bool> funcExistAsync(string pBtsId)                  // -----
        {                                                                      // -----
            // Does a fresh query each time, because this class keeps no cache.
            BatchScan clsObj = await funcGetItemByKeyAsync(pBtsId);              // -----
            if ( clsObj != null)                                               // -----
            { return true; }                                                   // -----
            return false;                                                      // -----
        }                                                                      // -----

        // -----
        // ----- POST - api/BatchScan/{Object}
        public async Task<int> funcInsertAsync(BatchScan pObject)              // -----
        {                                                                      // -----
            // Returns the base insert's int result unchanged; no fields are filled here.
            return await funcInsertByObjectAsync(pObject);                     // -----
        }                                                                      // -----

        // -----
        // ----- PUT - api/BatchScan/{Object}
        public async Task<int> funcUpdateAsync(BatchScan pObject)              // -----
        {                                                                      // -----
            return await funcUpdateByObjectAsync(pObject);                     // -----
        }                                                                      // -----

        // -----
        // ----- DELETE - api/BatchScan/{Object}
        public async Task<int> funcDeleteAsync(BatchScan pObject)              // -----
        {                                                                      // -----
            return await funcDeleteByObjectAsync(pObject);                     // -----
        }                                                                      // -----

        public async Task<long> funcGetTotalAsync()                            // -----
        {                                                                      // -----
            string varSqlStr = "";                                             // -----
            // The empty filter counts every scan row.
            return await funcGetAbsTotalAsync(varSqlStr);                      // -----
        }                                                                      // -----

        public async Task<long> funcGetTotalAsync(string pDateStart,
            string pDateEndOf)                                                 // -----
        {                                                                      // -----
            // Both bounds are inclusive and compared as quoted literals. With start 2 and end 5 in
            // the same format, rows dated 2 through 5 are counted.
            string varSqlStr = $"BtsStDate >= '{pDateStart?.Replace("'", "''")}' AND BtsStDate <= '{pDateEndOf?.Replace("'", "''")}' ";
            return await funcGetAbsTotalAsync(varSqlStr);                      // -----
        }                                                                      // -----

        // -----
        // ----- Método de apoio
        public async Task<bool> funcReleaseAsync(string pDateStart,
            string pDateEndOf)                                                 // -----
        {                                                                      // -----
            // Uses the same inclusive BtsStDate range as the range total, so after a full purge
            // that total drops to zero.
            string varSqlStr = $"BtsStDate >= '{pDateStart?.Replace("'", "''")}' AND BtsStDate <= '{pDateEndOf?.Replace("'", "''")}' ";
            bool varExitLoop = false;                                          // -----
            while (!varExitLoop)                                               // -----
            {                                                                  // -----
                // Fetches at most 700 matching rows per pass, so each delete works on a bounded
                // list rather than the whole range.
                List<BatchScan> vList =                                          // -----
                    await funcGetByFilterAsync(varSqlStr, "", 700, 0);       // -----
                // No rows left in the range ends the loop normally.
                if ( vList.Count <= 0)                                         // -----
                { varExitLoop = true; break; }                                 // -----
                // A delete that removes nothing ends the loop, so rows that cannot be deleted do
                // not keep the loop running forever.
                if ( await funcDeleteByObjectListAsync(vList) <= 0)            // -----
                { varExitLoop = true; break; }                                 // -----
            }                                                                  // -----
            // Returns true on either exit path, whether or not any rows remained undeleted.
            return true;                                                       // -----
        }                                                                      // -----
    }
}
