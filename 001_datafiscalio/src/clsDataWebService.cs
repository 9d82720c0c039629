/*
 * Caches WebService rows read through the inherited filter query in two static dictionaries shared
 * by every instance. One dictionary is keyed by environment and the other by the idn|env|aut
 * triple. Reads hand out clones so callers cannot alter the cached objects. Updates and deletes go
 * through the inherited methods and then discard both caches, so the next read queries again.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using System.Threading;

namespace data.fiscal.io
{
    public class clsDataWebService : clsAbsDataAccess<WebService>
    {
        /// <summary>
        /// The key is idn|env|aut. The value can be null when the lookup found no row.
        /// </summary>
        private static ConcurrentDictionary<string, WebService> _clsBufferByKey = new ConcurrentDictionary<string, WebService>();
        private static ConcurrentDictionary<string, List<WebService>> _clsBufferByWbsEnv = new ConcurrentDictionary<string, List<WebService>>();
        /// <summary>
        /// Only resets take this; lookups read and write the dictionaries without it.
        /// </summary>
        private static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        public async Task<bool> funcResetBuffersAsync()
        {
            try
            {
                await _semaphore.WaitAsync();
                // Fresh dictionaries replace the old ones instead of clearing them.
                _clsBufferByKey = new ConcurrentDictionary<string, WebService>();
                _clsBufferByWbsEnv = new ConcurrentDictionary<string, List<WebService>>();
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        } //funcResetBuffersAsync

        WebService funcGetClone(WebService pObject)
        {
            if (pObject == null)
            {
                // Null passes through unchanged, so a cached missing row returns null.
                return pObject;
            }
            else
            {
                return pObject.GetClone();
            }
        } //funcGetClone

        List<WebService> funcGetClone(List<WebService> pList)
        {
            var clsCloneList = new List<WebService>();

            // Null entries are skipped, so the copy can be shorter than the source. pList must not
            // be null.
            foreach (var clsObject in pList)
            {
                var pClone = this.funcGetClone(clsObject);

                if (pClone != null)
                {
                    clsCloneList.Add(pClone);
                }
            }

            return clsCloneList;
        } //funcGetClone

        private static string funcEscapeSql(string pValue)
        {
            // Doubles each single quote, so O'Neil becomes O''Neil. Null stays null and
            // concatenates as empty, which gives WbsEnv = ''.
            return pValue == null ? pValue : pValue.Replace("'", "''");
        } //funcEscapeSql

        public async Task<List<WebService>> funcGetListByWbsEnvAsync(string pWbsEnv)
        {
            // Busca no buffer
            if (_clsBufferByWbsEnv.TryGetValue(pWbsEnv, out List<WebService> varBuffer))
            {
                // pWbsEnv must be non-null, because ConcurrentDictionary rejects null keys.
                return this.funcGetClone(varBuffer);
            }

            string varFilter = "WbsEnv = '" + funcEscapeSql(pWbsEnv) + "'";

            var varResult = await this.funcGetByFilterAsync(varFilter);

            // The uncloned list goes into the cache, and only a clone is returned.
            _clsBufferByWbsEnv[pWbsEnv] = varResult;

            return this.funcGetClone(varResult);
        } //funcGetListByWbsEnvAsync

        public async Task<WebService> funcGetItemByKeyAsync(string pWbsIdn, string pWbsEnv, string pWbsAut)
        {

            // Busca no buffer
            string varKey = pWbsIdn + "|" + pWbsEnv + "|" + pWbsAut;
            // For example, ("A","B","C") gives the key A|B|C.
            if (_clsBufferByKey.TryGetValue(varKey, out WebService varBuffer))
            {
                return this.funcGetClone(varBuffer);
            }

            string varFilter = "WbsIdn = '" + funcEscapeSql(pWbsIdn) + "' and WbsEnv = '" + funcEscapeSql(pWbsEnv) + "' and WbsAut = '" + funcEscapeSql(pWbsAut) + "'";

            // FirstOrDefault yields null when no row matches.
            var varResult = (await this.funcGetByFilterAsync(varFilter)).FirstOrDefault();

            // A null result is cached too, so later calls return null without querying until a
            // reset.
            _clsBufferByKey[varKey] = varResult;

            return this.funcGetClone(varResult);
        } //funcGetItemByKeyAsync

        public async Task<int> funcUpdateAsync(WebService pObject)
        {
            int varResult = await this.funcUpdateByObjectAsync(pObject);

            // Both caches are dropped after the write so stale copies are not served.
            await this.funcResetBuffersAsync();

            return varResult;
        } // funcUpdateAsync

        public async Task<int> funcDeleteAsync(WebService pObject)
        {
            int varResult = await this.funcDeleteByObjectAsync(pObject);

            await this.funcResetBuffersAsync();

            return varResult;
        } //funcDeleteAsync

        public async Task funcDeleteRangeAsync(List<WebService> pObjectList)
        {
            foreach (var varObj in pObjectList)
            {
                // Each delete resets the buffers separately, and a null list throws.
                await this.funcDeleteAsync(varObj);
            }
        } //funcDeleteRangeAsync

    } //clsDataWebService

}
