/*
 * Reads and writes DocDuplicate rows by Chave and nDup, building filter text with single quotes
 * doubled. One static last-seen record lets a repeated key lookup skip the query and lets an
 * update identical to it skip the write. Insert, update and a successful key lookup store a copy
 * in it. List reads, deletes and release reset it to an empty record.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataDocDuplicate : clsAbsDataAccess<DocDuplicate>
    {
        /// <summary>
        /// Static, so shared by every instance. A new empty DocDuplicate stands for "no cached
        /// record".
        /// </summary>
        static DocDuplicate _clsBuffer = new DocDuplicate();

        /// <summary>
        /// Doubles single quotes so the value fits inside a quoted literal: a'b becomes a''b. Null
        /// stays null.
        /// </summary>
        private static String funcSqlText(String pValue)
        {
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        #region Dados

        public async Task<int> funcInsertAsync(DocDuplicate pObject)
        {
            // Only nDup values longer than 20 characters lose their leading zeros. Example: 21
            // zeros followed by 123 becomes 123, while a 20-character value keeps its zeros.
            if (!clsFunction.IsEmpty(pObject.nDup) && pObject.nDup.Length > 20)
            {
                pObject.nDup = pObject.nDup.TrimStart('0');
            }

            int varResult = await funcInsertByObjectAsync(pObject);
            // Cached as a clone, so later changes to the caller's object don't alter the
            // comparison base used by update.
            _clsBuffer = pObject.GetClone();

            return varResult;
        }


        public async Task<int> funcUpdateAsync(DocDuplicate pObject)
        {
            int varResult = 0;

            // Returns 0 without writing when the object matches the last cached record.
            if (funcIsEqual(typeof(DocDuplicate), _clsBuffer, pObject))
                return varResult;

            if (!clsFunction.IsEmpty(pObject.nDup) && pObject.nDup.Length > 20)
            {
                pObject.nDup = pObject.nDup.TrimStart('0');
            }


            varResult = await funcUpdateByObjectAsync(pObject, null);

            _clsBuffer = pObject.GetClone();

            return varResult;
        }


        public async Task<int> funcDeleteAsync(DocDuplicate pObject)
        {
            int varResult = await funcDeleteByObjectAsync(pObject);
            _clsBuffer = new DocDuplicate();

            return varResult;
        }

        #endregion


        public async Task<List<DocDuplicate>> funcGetListByChaveAsync(String pChave)
        {
            // Clears the cache before the list query.
            _clsBuffer = new DocDuplicate();

            String varFilter = "Chave = '" + funcSqlText(pChave) + "'";

            return await funcGetByFilterAsync(varFilter);
        }


        public async Task<DocDuplicate> funcGetItemByKeyAsync(String pChave, String pNDup)
        {
            var varCached = _clsBuffer;
            if (clsFunction.IsEqual(varCached.Chave, pChave) && clsFunction.IsEqual(varCached.nDup, pNDup))
                return varCached.GetClone();


            // Cleared before querying, so an empty result leaves no stale record.
            _clsBuffer = new DocDuplicate();

            String varFilter = "Chave = '" + funcSqlText(pChave) + "'";
            varFilter += " and nDup = '" + funcSqlText(pNDup) + "'";

            var varResult = await funcGetByFilterAsync(varFilter);
            DocDuplicate varBuffer = varResult.FirstOrDefault();
            if (varBuffer != null)
                _clsBuffer = varBuffer.GetClone();

            // Returns the fetched row itself, or null when none matched; the cache holds a
            // separate clone.
            return varBuffer;
        }


        /// <summary>
        /// An empty list returns 0 without querying. Duplicate keys are dropped before the IN
        /// filter is built.
        /// </summary>
        public async Task<long> funcGetTotalAsync(List<Document> pDocList)
        {

            if (pDocList.Count <= 0)
                return 0;

            List<String> varChaveList = pDocList.Select(r => r.Chave).Distinct().ToList();
            String varFilter = funcGetSqlIn("Chave", varChaveList);

            return await funcGetAbsTotalAsync(varFilter, "");
        }

        /// <summary>
        /// Deletes every row whose Chave appears in the documents and returns the base class's
        /// count.
        /// </summary>
        public async Task<long> funcReleaseAsync(List<Document> pDocList)
        {

            if (pDocList.Count <= 0)
                return 0;

            List<String> varChaveList = pDocList.Select(r => r.Chave).Distinct().ToList();
            String varFilter = funcGetSqlIn("Chave", varChaveList);

            long varResult = await funcDeleteByFilterAsync(varFilter);
            _clsBuffer = new DocDuplicate();

            return varResult;
        }


    }
}
