/*
 * Reads and writes DocHeadText rows keyed by Chave, with a read cache shared by every instance in
 * the process. The static list and the one-slot semaphore work together: each buffer method takes
 * the semaphore before touching the list and releases it in finally. Entries are stored and handed
 * out as clones, so callers can change what they get without changing the cache. Deletes and
 * releases clear the whole cache afterwards, so later reads go back to the database.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataDocHeadText : clsAbsDataAccess<DocHeadText>
    {
        /// <summary>
        /// Shared by every instance. A reset replaces the list with a new one instead of clearing
        /// it.
        /// </summary>
        static List<DocHeadText> _clsBufferList = new List<DocHeadText>();
        /// <summary>
        /// Initial and maximum count of 1, so it acts as an async lock around the buffer list.
        /// </summary>
        static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        #region Buffer
        public async Task<bool> funcResetBufferAsync()
        {
            try
            {
                await _semaphore.WaitAsync();
                _clsBufferList = new List<DocHeadText>();
            }
            finally
            {
                _semaphore.Release();
            }
            return true;
        }

        private async Task<bool> funcAddToBufferAsync(string pChave, DocHeadText pclsObject)
        {
            try
            {
                await _semaphore.WaitAsync();
                if (pclsObject == null)
                {
                    // A null result is not cached, so a missing record stays null on every lookup.
                    return true;
                }
                _clsBufferList.Add(pclsObject.GetClone());
            }
            finally
            {
                _semaphore.Release();
            }
            return true;
        }

        private async Task<DocHeadText> funcGetFromBufferAsync(string pChave)
        {
            DocHeadText varRetFunc = null;
            try
            {
                // Takes the semaphore first, so the finally always releases a count it holds.
                await _semaphore.WaitAsync();
                if (clsFunction.IsEmpty(pChave))
                {
                    return null;
                }
                // Linear search. If more than one entry has the key, the one added first wins.
                varRetFunc = _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.Chave, pChave))?.GetClone();
            }
            finally
            {
                _semaphore.Release();
            }
            return varRetFunc;
        }
        #endregion Buffer

        /// <summary>
        /// Checks the cache first, then the database. A database hit is cloned into the cache, and
        /// the caller gets the object from the query itself.
        /// </summary>
        public async Task<DocHeadText> funcGetItemByKeyAsync(string pChave)
        {
            DocHeadText varObject = await funcGetFromBufferAsync(pChave);
            if (varObject != null)
            {
                return varObject;
            }

            var varFilterSql = "Chave = '" + funcSqlText(pChave) + "'";
            var varList = await funcGetByFilterAsync(varFilterSql);
            varObject = varList.FirstOrDefault();
           
            // Each miss that finds a row appends a new entry and nothing evicts them, so the
            // cache grows until reset.
            await funcAddToBufferAsync(pChave, varObject);
            return varObject;
        }

        public async Task<int> funcSaveAsync(DocHeadText pObject)
        {
            var varRetFunc = 0;
            // Long text columns are cut to at most 4000, 4000 and 2000 characters before saving.
            pObject.infAdFisco = clsFunction.funcSubString(pObject.infAdFisco, 0, 4000);
            pObject.infCpl = clsFunction.funcSubString(pObject.infCpl, 0, 4000);
            pObject.XObsCont = clsFunction.funcSubString(pObject.XObsCont, 0, 2000);
            // Inserts first, and a result of zero or less falls back to an update of the same
            // object, so the method works as an upsert.
            varRetFunc = await funcInsertByObjectAsync(pObject);
            if (varRetFunc <= 0)
            {
                varRetFunc = await funcUpdateByObjectAsync(pObject);
            }
            return varRetFunc;
        }

        public async Task<int> funcDeleteAsync(DocHeadText pObject)
        {
            var varRetFunc = await funcDeleteByObjectAsync(pObject);
            await funcResetBufferAsync();
            return varRetFunc;
        }

        public async Task<int> funcDeleteByDocAsync(Document pclsDoc)
        {
            string varFilterSql = "Chave = '" + funcSqlText(pclsDoc.Chave) + "'";
            var varRetFunc = await funcDeleteByFilterAsync(varFilterSql);
            await funcResetBufferAsync();
            return varRetFunc;
        }

        /// <summary>
        /// Counts the rows for the distinct keys of the given documents. An empty list returns 0
        /// without a query.
        /// </summary>
        public async Task<long> funcGetTotalAsync(List<Document> pDocList)
        {
            long varRetFunc = 0;
            if (pDocList.Count <= 0)
            {
                return 0;
            }
            var varListStr = pDocList.Select(r => r.Chave).Distinct().ToList();
            string varSqlStr = funcGetSqlIn("Chave", varListStr);
            varRetFunc = await funcGetAbsTotalAsync(varSqlStr);
            return varRetFunc;
        }
        
        public async Task<long> funcReleaseAsync(List<Document> pDocList)
        {
            var varRetFunc = 0;
            if (pDocList.Count <= 0)
            {
                return 0;
            }
            var varListStr = pDocList.Select(r => r.Chave).Distinct().ToList();
            string varSqlStr = funcGetSqlIn("Chave", varListStr);
            varRetFunc = await funcDeleteByFilterAsync(varSqlStr);
            // Clears the cache, because the deleted keys may still be buffered.
            await funcResetBufferAsync();
            return varRetFunc;
        }

        private static string funcSqlText(string pValue)
        {
            return clsFunction.funcGetValue(pValue, "").Replace("'", "''");
        }
    }
}
