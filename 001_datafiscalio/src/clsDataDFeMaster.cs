/*
 * Keeps one process-wide list of every DFeMaster row loaded by the base class, and answers key
 * lookups and filtered lists from that list instead of querying each time. The list is loaded on
 * the first read that finds it empty, using the default sort. Results go back through GetClone
 * rather than as the cached instances. Every insert, update and delete goes to the base class and
 * then swaps in an empty list, so the next read reloads. A single-slot semaphore makes loading and
 * resetting take turns.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataDFeMaster : clsAbsDataAccess<DFeMaster>
    {
        /// <summary>
        /// Sort order used for the buffer load. FirstOrDefault lookups therefore return the first
        /// match in state, type, ident, cert order.
        /// </summary>
        private String _DefaultSort = "dmState ASC, dmType ASC, dmIdent ASC, dmCert ASC";
        /// <summary>
        /// Static, so all instances share one buffer. An empty list means "not loaded yet", so a
        /// table with no rows is queried again on every read.
        /// </summary>
        private static List<DFeMaster> _clsBufferList = new List<DFeMaster>();
        /// <summary>
        /// Static and limited to one holder, so a load and a reset never run at the same time in
        /// any instance.
        /// </summary>
        private static System.Threading.SemaphoreSlim _semaphore = new System.Threading.SemaphoreSlim(1, 1);

        #region Buffer

        /// <summary>
        /// Readers check the count without the lock. This method checks it again after taking the
        /// semaphore, so callers that all saw an empty list load only once. The return from inside
        /// try still runs the finally, so the semaphore is released on every path. The result is
        /// always true.
        /// </summary>
        private async Task<Boolean> funcLoadBufferList()
        {
            try
            {
                await _semaphore.WaitAsync();

                if (_clsBufferList.Count > 0)
                    return true;

                // Loads with an empty filter and the default sort. The result replaces the field
                // rather than filling the old list.
                _clsBufferList = await funcGetByFilterAsync("", _DefaultSort);
            }
            finally
            {
                _semaphore.Release();
            }
            
            return true;
        }
        /// <summary>
        /// Assigns a fresh list instead of clearing the old one. A lookup already filtering the old
        /// list keeps its own reference and finishes on it.
        /// </summary>
        public async Task<Boolean> funcResetBufferAsync()
        {
            try
            {
                await _semaphore.WaitAsync();
                _clsBufferList = new List<DFeMaster>();
            }
            finally
            {
                _semaphore.Release();
            }            

            return true;
        }

        #endregion


        public async Task<DFeMaster> funcGetItemByKeyAsync(String pdmId)
        {
            // Unlocked fast-path check. A concurrent reset right after it leaves the lookup
            // running on an empty list.
            if (_clsBufferList.Count <= 0)
                await funcLoadBufferList();

            // No match gives null, and funcGetClone passes null through.
            var varResult = _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.dmId, pdmId));

            return funcGetClone(varResult);
        }

        /// <summary>
        /// Matches all four parts of the key. With duplicates, the first row in the default sort
        /// wins.
        /// </summary>
        public async Task<DFeMaster> funcGetItemByKeyAsync(  String pDmState,
                                                             String pDmType,
                                                             String pDmIdent,
                                                             String pDmCert)
        {
            if (_clsBufferList.Count <= 0)
                await funcLoadBufferList();

            var varResult = _clsBufferList.Where(r => 
                                clsFunction.IsEqual(r.dmState, pDmState) 
                             && clsFunction.IsEqual(r.dmType, pDmType) 
                             && clsFunction.IsEqual(r.dmIdent, pDmIdent) 
                             && clsFunction.IsEqual(r.dmCert, pDmCert)).FirstOrDefault();


            return funcGetClone(varResult);
        }


        /// <summary>
        /// A null or empty state or type list means no filter on that field, while ident and cert
        /// must always match. Example: no states, types ["X"], ident "1", cert "C" returns every
        /// type-X row with ident 1 and cert C, in any state.
        /// </summary>
        public async Task<List<DFeMaster>> funcGetListAsync(List<String> pStateList, List<String> pDmTypeList, String pDmIdent, String pDmCert)
        {
            if (_clsBufferList.Count <= 0)
                await funcLoadBufferList();

            Boolean isPStateListEmpty = (pStateList == null || pStateList.Count == 0);
            Boolean isPDmTypeListEmpty = (pDmTypeList == null || pDmTypeList.Count == 0);

            var varResult = _clsBufferList.Where(r =>
                                (isPStateListEmpty   || pStateList.Contains(r.dmState))
                             && (isPDmTypeListEmpty  || pDmTypeList.Contains(r.dmType))
                             && ( clsFunction.IsEqual(r.dmIdent, pDmIdent) )
                             && ( clsFunction.IsEqual(r.dmCert, pDmCert))).ToList();
           

            return funcGetClone(varResult);
        }

        /// <summary>
        /// Same as the four-argument overload, but without the cert condition.
        /// </summary>
        public async Task<List<DFeMaster>> funcGetListAsync(List<String> pStateList, List<String> pDmTypeList, String pDmIdent)
        {
            if (_clsBufferList.Count <= 0)
                await funcLoadBufferList();

            Boolean isPStateListEmpty = (pStateList == null || pStateList.Count == 0);
            Boolean isPDmTypeListEmpty = (pDmTypeList == null || pDmTypeList.Count == 0);

            var varResult = _clsBufferList.Where(r =>
                                (isPStateListEmpty || pStateList.Contains(r.dmState))
                             && (isPDmTypeListEmpty || pDmTypeList.Contains(r.dmType))
                             && (clsFunction.IsEqual(r.dmIdent, pDmIdent))).ToList();


            return funcGetClone(varResult);
        }


        /// <summary>
        /// Returns a cloned copy of the whole buffer, in default sort order.
        /// </summary>
        public async Task<List<DFeMaster>> funcGetListAsync()
        {
            if (_clsBufferList.Count <= 0)
                await funcLoadBufferList();            

            return funcGetClone(_clsBufferList);
        }


        /// <summary>
        /// The buffer is reset only after the base insert returns. The result is a clone of the
        /// caller's object, not a re-read row.
        /// </summary>
        public async Task<DFeMaster> funcInsertAsync(DFeMaster pObject)
        {
            await funcInsertByObjectAsync(pObject);
            await funcResetBufferAsync();

            return pObject.GetClone();
        }

        /// <summary>
        /// Returns the base class's count after the buffer has been reset.
        /// </summary>
        public async Task<Int32> funcInsertByListAsync(List<DFeMaster> pObjList)
        {
            Int32 varResult = await funcInsertByObjectListAsync(pObjList);
            await funcResetBufferAsync();

            return varResult;

        }


        public async Task<DFeMaster> funcUpdateAsync(DFeMaster pObject)
        {
            await funcUpdateByObjectAsync(pObject, null);
            await funcResetBufferAsync();

            return pObject.GetClone();
        }

        public async Task<Int32> funcUpdateByListAsync(List<DFeMaster> pObjList)
        {
            Int32 varResult = await funcUpdateByObjectListAsync(pObjList);
            await funcResetBufferAsync();

            return varResult;

        }

        public async Task<int> funcDeleteAsync(DFeMaster pObject)
        {
            Int32 varResult = await funcDeleteByObjectAsync(pObject);
            await funcResetBufferAsync();

            return varResult;
        }


        public async Task<Int32> funcDeleteByListAsync(List<DFeMaster> pObjList)
        {
            Int32 varResult = await funcDeleteByObjectListAsync(pObjList);
            await funcResetBufferAsync();

            return varResult;

        }


        #region Get Clone

        /// <summary>
        /// Null passes through, so a failed lookup returns null instead of throwing.
        /// </summary>
        private DFeMaster funcGetClone(DFeMaster pObject)
        {
            if (pObject == null)
                return pObject;

            return pObject.GetClone();
        }

        /// <summary>
        /// Builds a new list and leaves out any item whose clone is null. A null list argument
        /// would throw in the foreach.
        /// </summary>
        private List<DFeMaster> funcGetClone(List<DFeMaster> pList)
        {
            List<DFeMaster> varResult = new List<DFeMaster>();

            foreach (DFeMaster varObject in pList)
            {
                DFeMaster varCloneItem = funcGetClone(varObject);
                if (varCloneItem != null)
                    varResult.Add(varCloneItem);
            }

            return varResult;

        }


        #endregion



    }
}
