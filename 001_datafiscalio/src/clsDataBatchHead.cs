/*
 * Reads and writes batch header rows through the inherited clsAbsDataAccess filter, insert,
 * update, delete and total calls. It builds WHERE text from fixed status lists, quote-doubled keys
 * and the ApiServer, BthSystem and BthContact columns. One static BatchHead, shared by every
 * instance, holds a clone of the last row found, inserted or updated. Key and Guid lookups answer
 * from it on a match, and each delete that reaches the database resets it. Inserts fill the id,
 * Guid, date, time, server flag, contact and install before writing, taking contact and install
 * from the configuration read through clsDataConfig. Lists come newest first by date, then time.
 */
using System;
using System.Collections.Generic;
using util.fiscal.io;
using System.Linq;
using System.Threading.Tasks;

namespace data.fiscal.io
{
    /// <summary>
    /// The methods here only compose filter strings, keep the static cache current and fill derived
    /// fields; querying and writing are done by the clsAbsDataAccess&lt;BatchHead&gt; base.
    /// </summary>
    public class clsDataBatchHead : clsAbsDataAccess<BatchHead>
    {
        /// <summary>
        /// Chooses rows by the ApiServer column in funcGetListOpenAsync and
        /// funcGetFinishedErrorAsync. OnApiServer keeps rows flagged 'X', OnLocServer keeps rows
        /// whose flag is empty or NULL, and OnAllPlaces adds no condition.
        /// </summary>
        public enum enApiServer  {OnApiServer,
                                  OnLocServer,
                                  OnAllPlaces };                               // -----
        /// <summary>
        /// Chooses rows by the BthSystem column in funcGetListOpenAsync. BySystem keeps 'X'; ByUser
        /// keeps empty or NULL and also narrows by contact. AllTypes, like any value other than the
        /// first two, adds no condition.
        /// </summary>
        public enum enTaskType   {BySystem,
                                  ByUser,
                                  AllTypes = 9 };                              // -----

        /// <summary>
        /// Static, so one cached row is shared by all instances of this class. It starts as an
        /// empty BatchHead so the lookups always have an object to compare against, and it is only
        /// ever assigned a GetClone result or a new BatchHead.
        /// </summary>
        static private BatchHead _clsBuffer = new BatchHead();                 // -----
        /// <summary>
        /// Newest first: BthDate descending, then BthTime within the same date. funcInsertAsync
        /// writes both as zero-padded yyyy-MM-dd and HH:mm:ss text.
        /// </summary>
        private string varSqlOrder = "BthDate DESC, BthTime DESC";             // -----

        //
        // ----- Métodos
        //
        public clsDataBatchHead()                                              // -----
        {                                                                      // -----
            BatchHead vclsTMP = new BatchHead();                               // -----
        }                                                                      // -----

        //
        // ----- Métodos que atendem as rotas do Web-Api
        //

        // -----
        // ----- GET - api/BatchHead/{BthId}
        public async Task<BatchHead> funcGetItemByKeyAsync(string pBthId)      // -----
        {                                                                      // -----
            // When clsFunction.IsEmpty accepts the id, returns null without querying or touching
            // the cache.
            if ( clsFunction.IsEmpty(pBthId) ) { return null; }              // -----
            // Reads the static reference once, so the comparison and the clone below use the same
            // object even if another call replaces _clsBuffer in between.
            var varBuffer = _clsBuffer;
            if ( clsFunction.IsEqual(pBthId, varBuffer.BthId) )
            { return varBuffer.GetClone(); }                                   // -----
            // Single quotes are doubled, so a key a'b becomes the literal 'a''b'. A null key
            // interpolates as nothing and gives BthId = ''.
            string varSqlStr = $"BthId = '{pBthId?.Replace("'", "''")}'";     // -----
            BatchHead vclsRetObject =
                 (await funcGetByFilterAsync(varSqlStr, "", 0, 0))             // -----
                 .FirstOrDefault();                                            // -----
            // Only a found row replaces the cache; a miss leaves the previous row cached. The
            // caller receives the fetched object, and the cache keeps a clone of it.
            if ( vclsRetObject != null)                                        // -----
            { _clsBuffer = vclsRetObject.GetClone(); }                         // -----
            return vclsRetObject;                                              // -----
        }                                                                      // -----

        // -----
        // ----- GET - api/BatchHead/{BthGuid}
        public async Task<BatchHead>
               funcGetItemByGuidAsync(string pBthGuid)                     // -----
        {                                                                      // -----
            if ( clsFunction.IsEmpty(pBthGuid) ) { return null; }              // -----
            var varBuffer = _clsBuffer;
            // Uses the same cache as the key lookup, so a row cached by funcGetItemByKeyAsync can
            // answer a Guid lookup, and the reverse.
            if ( clsFunction.IsEqual(pBthGuid, varBuffer.BthGuid) )
            { return varBuffer.GetClone(); }                                   // -----
            string varSqlStr =
                 $"BthGuid = '{pBthGuid?.Replace("'", "''")}'";                // -----
            BatchHead vclsRetObject =
                 (await funcGetByFilterAsync(varSqlStr, "", 0, 0))             // -----
                 .FirstOrDefault();                                            // -----
            if ( vclsRetObject != null)                                        // -----
            { _clsBuffer = vclsRetObject.GetClone(); }                         // -----
            return vclsRetObject;                                              // -----
        }                                                                      // -----

        // -----
        // ----- GET - api/BatchHead/OPEN/pApiServer
        public async Task<List<BatchHead>>                                     // -----
                 funcGetListOpenAsync(enTaskType pTaskType)                  // -----
        {                                                                      // -----
          // Open means one of four statuses, including the two error states, so a failed batch
          // stays in this list until its status changes.
          string varSqlStr =
                 $"BthStatus IN ( 'PLANNED', ";                                // -----
          varSqlStr +=
                 $"'PLANERR', ";                                               // -----
          varSqlStr +=
                 $"'RUNNERR', ";                                               // -----
          varSqlStr +=
                 $"'RUNNING' ) ";                                              // -----
          // The order of the branches matters only for BySystem and ByUser; every other enTaskType
          // value leaves just the status filter.
          if ( pTaskType.Equals(enTaskType.BySystem) )                         // -----
          { varSqlStr +=
                 $" AND BthSystem = 'X'";                                      // -----
          }                                                                    // -----
          else if ( pTaskType.Equals(enTaskType.ByUser) )                      // -----
          { varSqlStr +=
                 $" AND ( BthSystem = '' OR BthSystem IS NULL )";              // -----
            // Reads the configuration on every ByUser call. Rows with no contact, or with the
            // configured ContactId, pass: with ContactId C1, rows holding '', NULL or 'C1' are
            // kept and a row holding 'C2' is dropped.
            Configuration vclsConfig = await (new clsDataConfig())
                                           .funcGetItemByKeyAsync("", true);   // -----
            varSqlStr +=
                 $" AND ( BthContact = '' OR BthContact IS NULL OR BthContact = '{vclsConfig.ContactId}' )"; // -----
          }                                                                    // -----
          return await funcGetByFilterAsync(varSqlStr, varSqlOrder, 0, 0);     // -----
        }                                                                      // -----
        /// <summary>
        /// This overload filters by ApiServer instead. Its status list is PLANNED, PLANERR and
        /// RUNNING, leaving out the RUNNERR that the task-type overload includes.
        /// </summary>
        public async Task<List<BatchHead>>                                     // -----
                 funcGetListOpenAsync(enApiServer pApiServer)                  // -----
        {                                                                      // -----
          string varSqlStr =                                                   // -----
                 $"BthStatus IN ( 'PLANNED', ";                                // -----
          varSqlStr +=
                 $"'PLANERR', ";                                               // -----
          varSqlStr +=
                 $"'RUNNING' )";                                               // -----
          // OnAllPlaces, like any value other than the first two, falls through both branches and
          // returns open rows from every server.
          if ( pApiServer.Equals(enApiServer.OnApiServer))                     // -----
          { varSqlStr +=
                 $" AND ApiServer = 'X'";                                      // -----
          }                                                                    // -----
          else if ( pApiServer.Equals(enApiServer.OnLocServer) )               // -----
          { varSqlStr +=
                 $" AND ( ApiServer = '' OR ApiServer IS NULL )";              // -----
          }                                                                    // -----
          return await funcGetByFilterAsync(varSqlStr, varSqlOrder, 0, 0);     // -----
        }                                                                      // -----

        // -----
        // ----- GET - api/BatchHead/ERROR/pApiServer
        public async Task<List<BatchHead>>                                     // -----
                 funcGetFinishedErrorAsync(enApiServer pApiServer)             // -----
        {                                                                      // -----
            // PLANERR rows also appear in both open lists, and RUNNERR rows in the task-type one;
            // only FINERROR rows appear only here.
            string varSqlStr =                                                 // -----
                 $"BthStatus IN ( ";                                           // -----
            varSqlStr +=
                 $"'PLANERR', ";                                               // -----
            varSqlStr +=
                 $"'RUNNERR', ";                                               // -----
            varSqlStr +=
                 $"'FINERROR' )";                                              // -----
            if ( pApiServer.Equals(enApiServer.OnApiServer))                   // -----
            { varSqlStr +=
                 $" AND ApiServer = 'X'";                                      // -----
            }                                                                  // -----
            else if ( pApiServer.Equals(enApiServer.OnLocServer) )             // -----
            { varSqlStr +=
                 $" AND ( ApiServer = '' OR ApiServer IS NULL )";              // -----
            }                                                                  // -----
            // Ordered newest first by the shared varSqlOrder. Neither this method nor the two
            // open-list methods reads or fills the cache.
            return await funcGetByFilterAsync(varSqlStr, varSqlOrder, 0, 0);   // -----
        }                                                                      // -----

        // -----
        // ----- GET - api/BatchHead
        public async Task<List<BatchHead>> funcGetListAsync()                  // -----
        {                                                                      // -----
            // The empty filter returns every row, newest first, without using or filling the
            // cache.
            return await funcGetByFilterAsync("", varSqlOrder, 0, 0);        // -----
        }                                                                      // -----

        public async Task<List<BatchHead>>
                   funcGetListByFullSqlAsync(                                // -----
                                      string pFullSql, long pPageSize)       // -----
        {                                                                      // -----
            // The caller's SQL is passed on unchanged, with no quoting, ordering or caching added
            // here.
            return await funcAbsGetByFullSqlAsync(pFullSql, pPageSize, 0);   // -----
        }                                                                      // -----

        // -----
        public async Task<bool> funcExistAsync(string pBthId)                  // -----
        {                                                                      // -----
            // Goes through funcGetItemByKeyAsync, so a cached match answers without a query, and a
            // found row becomes the new cached row.
            BatchHead clsObj = await funcGetItemByKeyAsync(pBthId);              // -----
            if ( clsObj != null)                                               // -----
            { return true; }                                                   // -----
            return false;                                                      // -----
        }                                                                      // -----

        // -----
        // ----- POST - api/BatchHead/{Object}
        public async Task<BatchHead> funcInsertAsync(BatchHead pObject)        // -----
        {                                                                      // -----
            // -----
            pObject.BthId = await new clsDataObjNum().funcGetNextIdAsync(typeof(BatchHead));
            // Takes the next number for the BatchHead type from clsDataObjNum and left-pads it to
            // six digits. 57 becomes LT000057; a seven-digit 1234567 is not cut and gives
            // LT1234567.
            pObject.BthId = "LT" + pObject.BthId.PadLeft(6, '0');            // -----

            // A Guid the caller already set is kept; otherwise a new upper-case one is generated.
            if ( string.IsNullOrEmpty(pObject.BthGuid) )                     // -----
            { pObject.BthGuid = System.Guid.NewGuid().ToString().ToUpper(); } // -----
            pObject.BthDate = DateTime.Now.ToString("yyyy-MM-dd");           // -----
            pObject.BthTime = DateTime.Now.ToString("HH:mm:ss");             // -----
            // The server flag is derived from the action and overwrites any value the caller set.
            // BthAction must not be null, because funcIsApiServer calls Equals on it.
            pObject.ApiServer = funcIsApiServer(pObject.BthAction);          // -----
            // Contact and install always come from the configuration, replacing whatever the
            // caller put in them.
            Configuration vclsConfig = await (new clsDataConfig())             // -----
                                             .funcGetItemByKeyAsync("", true); // -----
            pObject.BthContact = vclsConfig.ContactId;                         // -----
            pObject.BthInstall = vclsConfig.InstallId;                         // -----
            await funcInsertByObjectAsync(pObject);                            // -----
            // The inserted object becomes the cached row, so an immediate lookup by its new id or
            // Guid needs no query.
            _clsBuffer = pObject.GetClone();                                   // -----
            return pObject;                                                    // -----
        }                                                                      // -----

        // -----
        // ----- PUT - api/BatchHead/{Object}
        public async Task<BatchHead> funcUpdateAsync(BatchHead pObject)        // -----
        {                                                                      // -----
            // Contact and install are refreshed only when either one is empty. Both are then
            // overwritten, so a set contact paired with an empty install is replaced as well.
            if ( clsFunction.IsEmpty(pObject.BthContact) ||                  // -----
                 clsFunction.IsEmpty(pObject.BthInstall) )                   // -----
            {                                                                  // -----
              // ----- Atualiza contact e install
              Configuration vclsConfig =
                            await (new clsDataConfig()).funcGetItemByKeyAsync("", true);               // -----
              pObject.BthContact = vclsConfig.ContactId;                       // -----
              pObject.BthInstall = vclsConfig.InstallId;                       // -----
            }                                                                  // -----
            // -----
            if ( funcIsEqual(typeof(BatchHead), pObject, _clsBuffer) )           // -----
            { return pObject; }                                                // -----
            // Reached only when funcIsEqual finds the object differs from the cached row. An
            // object equal to the cache skips the database write and is returned as is.
            await funcUpdateByObjectAsync(pObject);                            // -----
            _clsBuffer = pObject.GetClone();                                   // -----
            return pObject;                                                    // -----
        }                                                                      // -----

        /// <summary>
        /// Maps an action to the ApiServer flag. The match is exact and case-sensitive, so a
        /// lower-case action yields the empty flag.
        /// </summary>
        private string funcIsApiServer(string pAction)                         // -----
        {                                                                      // -----
          if ( pAction.Equals("DOWNLOAD-XML-AUT") ) { return "X"; }            // -----
          if ( pAction.Equals("CONSULTA-STATUS-COMPLETA") ) { return "X"; }    // -----
          return string.Empty;                                                 // -----
        }                                                                      // -----

        // -----
        // ----- DELETE - api/BatchHead/{bthId}
        public async Task<int> funcDeleteByIdAsync(string pBthId)              // -----
        {                                                                      // -----
          // A null or empty id returns 0. The row is looked up first, so only an existing row is
          // deleted and the cache reset; a missing row returns 0 and leaves the cache as it was.
          if ( string.IsNullOrEmpty(pBthId) ) { return 0; }                    // -----
          BatchHead vclsRow = await funcGetItemByKeyAsync(pBthId);             // -----
          if ( vclsRow == null) { return 0; }                                  // -----
          int vRetVal = await funcDeleteByObjectAsync(vclsRow);                // -----
          // The lookup above may have just cached this row, so the cache is cleared after the
          // delete.
          _clsBuffer = new BatchHead();                                        // -----
          return vRetVal;                                                      // -----
        }                                                                      // -----

        // -----
        // ----- DELETE - api/BatchHead/{Object}
        public async Task<int> funcDeleteAsync(BatchHead pObject)              // -----
        {                                                                      // -----
            int vRetVal = await funcDeleteByObjectAsync(pObject);              // -----
            _clsBuffer = new BatchHead();                                      // -----
            return vRetVal;                                                    // -----
        }                                                                      // -----

        public async Task<bool>funcDeleteRangeAsync(List<BatchHead> pObjectList)// -----
        {                                                                      // -----
          // Deletes one object at a time in list order, and each delete clears the cache. The
          // per-row counts are discarded, so the result is true whenever the loop finishes; a null
          // list throws.
          foreach (BatchHead clsObj in pObjectList )                         // -----
          {                                                                  // -----
            await funcDeleteAsync(clsObj);                                   // -----
          }                                                                  // -----
          _clsBuffer = new BatchHead();                                      // -----
          return true;                                                       // -----
        }                                                                      // -----

        public async Task<long> funcGetTotalAsync()                            // -----
        {                                                                      // -----
            string varSqlStr = "";                                             // -----
            // The empty filter counts every batch header.
            return await funcGetAbsTotalAsync(varSqlStr);                      // -----
        }                                                                      // -----

        /// <summary>
        /// Deletes the headers whose ids appear as BtiBatch in the given items. Duplicates are
        /// removed first, so ten items spread over two batches give two ids.
        /// </summary>
        public async Task<long> funcReleaseAsync(List<BatchItem> pDocList,     // -----
                                                 int pPageSize)                // -----
        {                                                                      // -----
            // An empty list returns 0 without touching the cache; a null list throws on Count.
            if ( pDocList.Count <= 0) { return 0; }                            // -----
            // -----
            List<string> vBthIdList = pDocList.Select( r => r.BtiBatch)       // -----
                                      .Distinct().ToList();                    // -----
            // The distinct ids are grouped using pPageSize. Each group becomes one IN clause on
            // BthId through funcGetSqlIn and one delete, and the counts of the deletes are summed.
            List<List<string>> vBthIdPkgList =                                 // -----
                        funcGetListByBlock(vBthIdList, pPageSize);
            long vTotal = 0;                                                   // -----
            foreach ( List<string> vBthIdPkg in vBthIdPkgList )                // -----
            {                                                                  // -----
                string varSqlIn = funcGetSqlIn("BthId", vBthIdPkg);           // -----
                vTotal += 
                      await funcDeleteByFilterAsync(varSqlIn);               // -----
            }                                                                  // -----
            // Cleared after all groups are deleted, since the cached row may be one of the removed
            // headers.
            _clsBuffer = new BatchHead();                                      // -----
            return vTotal;                                                     // -----
        }                                                                      // -----
    }
}
