/*
 * Serves fiscal document rows from two static caches shared by all instances. One is the whole
 * table ordered by DocDate, loaded lazily and searched in memory by DocId or DocIdnt. The other is
 * the last full-SQL result, reused while the same SQL text and page size are asked for again.
 * Insert, update, delete and release clear both caches, so the next read reloads from the
 * database. Date-range totals and lists go straight to the database and neither use nor fill the
 * caches.
 */
using System;
using System.Collections.Generic;
using util.fiscal.io;
using System.Linq;
using System.Threading.Tasks;

namespace data.fiscal.io
{
    public class clsDataDocFiscal : clsAbsDataAccess<DocFiscal>
    {
        /// <summary>
        /// All DocFiscal rows, loaded in one query. An empty list means "not loaded", so a table
        /// with no rows is queried again on every lookup.
        /// </summary>
        static private List<DocFiscal> _clsBufferList = new List<DocFiscal>(); // -----
        /// <summary>
        /// The SQL text whose result sits in _clsFullList. It is reset to empty on every write, so
        /// the next full-SQL call always misses.
        /// </summary>
        static private string _SqlFullList = string.Empty;                     // -----
        /// <summary>
        /// null means no cached full-SQL result. Writes set it to null.
        /// </summary>
        static private List<DocFiscal> _clsFullList = null;                    // -----
        /// <summary>
        /// The page size paired with _SqlFullList. A different page size for the same SQL counts as
        /// a miss.
        /// </summary>
        static private long _PageSizeFullList = 0;                             // -----
        /// <summary>
        /// Documents are ordered by DocDate ascending, both in the buffer and in the date-range
        /// list.
        /// </summary>
        private string varSqlOrder = "DocDate";                                // -----

        // -----
        private async Task<bool> funcLoadBufferList()                          // -----
        {                                                                      // -----
            // Loads the whole table with no filter and replaces the static buffer.
            _clsBufferList = await funcGetByFilterAsync(
                    "", varSqlOrder, 0, 0);                                  // -----
            return true;                                                       // -----
        }                                                                      // -----

        //
        // ----- Métodos que atendem as rotas do Web-Api
        //

        // -----
        // ----- GET - api/DocFiscal/{DocId}
        // -----
        public async Task<DocFiscal> funcGetItemByKeyAsync(string pDocId)      // -----
        {                                                                      // -----
            // When clsFunction.IsEmpty accepts the id, returns null without loading the buffer.
            if ( clsFunction.IsEmpty(pDocId) ) { return null; }                  // -----

            string varSqlStr =
                     $"DocId = '{pDocId}'";                                    // -----
            // The first lookup after a load or a write pulls the whole table; later lookups search
            // memory only.
            if ( _clsBufferList.Count <= 0) { await funcLoadBufferList(); }    // -----
            // Matching uses clsFunction.IsEqual on DocId, and the first match in DocDate order
            // wins.
            DocFiscal vclsRetObject = _clsBufferList
                                      .FirstOrDefault( r => clsFunction.IsEqual(r.DocId, pDocId));
            // A miss returns null; a hit returns a clone, so the cached row itself is not handed
            // out.
            if ( vclsRetObject == null) { return vclsRetObject; }              // -----
            return vclsRetObject.GetClone();                                   // -----
            
        }                                                                      // -----

        // -----
        public async Task<DocFiscal> funcGetItemByDocIdntAsync(string pDocIdnt)      // -----
        {                                                                      // -----
            if ( clsFunction.IsEmpty(pDocIdnt) ) { return null; }                // -----

            string varSqlStr =
                    $"DocIdnt = '{pDocIdnt}'";                                 // -----
            if ( _clsBufferList.Count <= 0) { await funcLoadBufferList(); }    // -----
            // Same in-memory search as the key lookup, but on DocIdnt. If several rows share a
            // DocIdnt, the earliest by DocDate is returned.
            DocFiscal vclsRetObject = _clsBufferList
                                      .FirstOrDefault( r => clsFunction.IsEqual(r.DocIdnt, pDocIdnt));
            if ( vclsRetObject == null) { return vclsRetObject; }              // -----
            return vclsRetObject.GetClone();                                   // -----
            
        }                                                                      // -----

        // -----
        // ----- GET - api/DocFiscal
        // -----
        public async Task<List<DocFiscal>> funcGetListByFullSqlAsync(
                                               string pFullSql, long pPageSize)// -----
        {                                                                      // -----
            // Queries again when the SQL text or the page size differs from the last call;
            // otherwise it reuses the cached list.
            if ( !clsFunction.IsEqual(pFullSql, _SqlFullList) || pPageSize != _PageSizeFullList) // -----
            { _clsFullList = await funcAbsGetByFullSqlAsync(pFullSql, pPageSize, 0); } // -----
            else
            {                                                                  // -----
              // Same SQL and page size, but the cache was cleared by a write, so it reloads.
              if ( _clsFullList == null)                                       // -----
              { _clsFullList = await funcAbsGetByFullSqlAsync(pFullSql, pPageSize, 0); } // -----
            }                                                                  // -----
            // Records the key for the next call. The cached list itself is returned, not a copy,
            // so callers receive the same list instance.
            _SqlFullList = pFullSql;                                           // -----
            _PageSizeFullList = pPageSize;                                     // -----
            return _clsFullList;                                               // -----
        }                                                                      // -----

        // -----
        // ----- GET - api/DocFiscal
        // -----
        public async Task<List<DocFiscal>> funcGetListAsync()                  // -----
        {                                                                      // -----
            if ( _clsBufferList.Count <= 0) { await funcLoadBufferList(); }    // -----
            // ToList returns a new list, so callers can add or remove items without changing the
            // buffer. The DocFiscal objects inside are the same ones the buffer holds.
            return _clsBufferList.ToList();                                    // -----
        }                                                                      // -----

        // -----
        // ----- POST - api/DocFiscal/{Object}
        // -----
        public async Task<DocFiscal> funcInsertAsync(DocFiscal pObject)        // -----
        {                                                                      // -----
            // A new upper-case Guid always replaces any DocId the caller set.
            pObject.DocId = System.Guid.NewGuid().ToString().ToUpper();        // -----
            await funcInsertByObjectAsync(pObject);                            // -----
            // Clears both caches after the write, so lists and lookups reflect the new row on
            // their next call.
            _clsBufferList = new List<DocFiscal>();                            // -----
            _clsFullList = null;                                               // -----
            _SqlFullList = string.Empty;                                       // -----
            return pObject;                                                    // -----
        }                                                                      // -----

        // -----
        // ----- PUT - api/DocFiscal
        // -----
        public async Task<DocFiscal> funcUpdateAsync(DocFiscal pObject)        // -----
        {                                                                      // -----
            await funcUpdateByObjectAsync(pObject);                            // -----
            _clsBufferList = new List<DocFiscal>();                            // -----
            _clsFullList = null;                                               // -----
            _SqlFullList = string.Empty;                                       // -----
            return pObject;                                                    // -----
        }                                                                      // -----

        // -----
        // ----- DELETE - api/DocFiscal
        // -----
        public async Task<int> funcDeleteAsync(DocFiscal pObject)              // -----
        {                                                                      // -----
            int vRetVal = await funcDeleteByObjectAsync(pObject);              // -----
            _clsBufferList = new List<DocFiscal>();                            // -----
            _clsFullList = null;                                               // -----
            _SqlFullList = string.Empty;                                       // -----
            return vRetVal;                                                    // -----
        }                                                                      // -----

        public async Task<long> funcGetTotalAsync(string pDateStart,
            string pDateEndOf)                                                 // -----
        {                                                                      // -----
            // Counts documents whose DocDate lies between the two inclusive bounds. This query
            // bypasses both caches.
            string varSqlStr = $"DocDate >= '{pDateStart?.Replace("'", "''")}' AND DocDate <= '{pDateEndOf?.Replace("'", "''")}' ";
            return await funcGetAbsTotalAsync(varSqlStr);                      // -----
        }                                                                      // -----

        public async Task<List<DocFiscal>> funcGetListAsync(string pDateStart,
            string pDateEndOf, long pPageSize)                                 // -----
        {                                                                      // -----
            // Same inclusive DocDate range, ordered by DocDate and limited by pPageSize. This
            // query bypasses the caches.
            string varSqlStr = $"DocDate >= '{pDateStart?.Replace("'", "''")}' AND DocDate <= '{pDateEndOf?.Replace("'", "''")}' ";
            return await funcGetByFilterAsync(
                varSqlStr, varSqlOrder, pPageSize, 0);                         // -----
        }                                                                      // -----

        public async Task<int> funcReleaseAsync(List<DocFiscal> pDocFiscalList)// -----
        {                                                                      // -----
            // An empty list returns 0 and leaves the caches in place; a null list throws on Count.
            if ( pDocFiscalList.Count <= 0) { return 0; }                      // -----
            // -----
            List<string> vDocIdList = pDocFiscalList.Select( r => r.DocId)     // -----
                                      .Distinct().ToList();                    // -----
            // -----
            string varSqlIn = funcGetSqlIn("docid", vDocIdList);               // -----
            // All distinct DocIds go into one IN clause and one delete, so a long list produces
            // one long filter.
            int vRet = await funcDeleteByFilterAsync(varSqlIn);                // -----
            _clsBufferList = new List<DocFiscal>();                            // -----
            _clsFullList = null;                                               // -----
            _SqlFullList = string.Empty;                                       // -----
            return vRet;                                                       // -----
        }                                                                      // -----

    }
}
