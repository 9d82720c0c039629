/*
 * Serves WorkProc records from a static list that holds the whole table, shared by every instance.
 * funcLoadBufferList fills that list on first need. Lookups by Ident or Name and the list and
 * count methods filter it in memory and hand out clones, so callers cannot alter the cache. A
 * SemaphoreSlim serialises loading and resetting, and insert, update and delete each clear the
 * list so the next read reloads it. When clsZalnolixFactory.funcIsLocalZalnolix returns true, the
 * list and count methods return empty results without reading the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataWorkProc : clsAbsDataAccess<WorkProc>
    {
        /// <summary>
        /// An empty list means not loaded, so a table with no rows leaves it empty and each lookup
        /// queries again.
        /// </summary>
        private static List<WorkProc> _clsBufferList = new List<WorkProc>();
        private static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public async Task<bool> funcResetBufferAsync()
        {
            try
            {
                await _semaphore.WaitAsync();

                // Replaced rather than cleared, so a caller still iterating the old list is not
                // affected.
                _clsBufferList = new List<WorkProc>();

            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }

        private async Task<bool> funcLoadBufferList()
        {
            try
            {
                await _semaphore.WaitAsync();

                // Rechecked under the semaphore so concurrent callers that saw an empty list load
                // it only once.
                if (_clsBufferList.Count > 0) { return true; }

                // An empty filter reads the whole table.
                _clsBufferList = (await funcGetByFilterAsync("")).ToList();
            }
            finally
            {
                _semaphore.Release();
            }
            return true;
        }

        private WorkProc funcGetClone(WorkProc pObject)
        {
            // Null passes through, so a lookup miss returns null.
            if(pObject == null) { return pObject; }
            return pObject.GetClone();
        }
        private List<WorkProc> funcGetClone(List<WorkProc> pList)
        {
            List<WorkProc> varList = new List<WorkProc>();

            foreach (WorkProc item in pList)
            {
                WorkProc varLocal = funcGetClone(item);
                // Null entries are dropped from the copy.
                if (varLocal != null) { varList.Add(varLocal); }
            }

            return varList;
        }

        public async Task<WorkProc> funcGetItemByKeyAsync(string pIdent)
        {
            // An empty key returns null without loading the cache.
            if (clsFunction.IsEmpty(pIdent)) { return null; }
            // The count is read outside the semaphore; funcLoadBufferList checks it again before
            // querying.
            if (_clsBufferList.Count <= 0 ) { await funcLoadBufferList(); }

            WorkProc varObject = _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.Ident, pIdent));
            return funcGetClone(varObject);
        }

        public async Task<WorkProc> funcGetItemByNameAsync(string pName)
        {
            if (clsFunction.IsEmpty(pName)) { return null; }
            if (_clsBufferList.Count <= 0) { await funcLoadBufferList(); }

            WorkProc varObject = _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.Name, pName));
            return funcGetClone(varObject);
        }

        public async Task<List<WorkProc>> funcGetListByServerAsync(string pSrvType, string pServerName)
        {
            clsZalnolixFactory varFactory = new clsZalnolixFactory();
            if (varFactory.funcIsLocalZalnolix())
            {
                return new List<WorkProc>();
            }

            if (_clsBufferList.Count <= 0) { await funcLoadBufferList(); }

            List<WorkProc> varList = new List<WorkProc>();

            // pSrvType is compared with Server and the empty string through clsFunction.IsEqual; a
            // match selects server processes, and any other value selects Local ones.
            if (clsFunction.IsEqual(pSrvType, "Server", "", false))
            {
                // Server rows include those whose SrvType is null or empty, and they must also
                // carry the given server name.
                varList = _clsBufferList.Where(r => clsFunction.IsEqual(r.SrvType, "Server", null, "", false) &&
                                                clsFunction.IsEqual(r.SrvName, pServerName)
                                        ).ToList();
            }
            else
            {
                // Local rows must match SrvType exactly and carry the given server name.
                varList = _clsBufferList.Where(r => clsFunction.IsEqual(r.SrvType, "Local") &&
                                                clsFunction.IsEqual(r.SrvName, pServerName)
                                        ).ToList();
            }

            // Sorted by Name before cloning, so callers get the list in name order.
            varList = varList.OrderBy(r => r.Name).ToList();

            varList = funcGetClone(varList);
            return varList;
        }

        public async Task<List<WorkProc>> funcGetListByTypeAsync(string pSrvType)
        {
            clsZalnolixFactory varFactory = new clsZalnolixFactory();
            if (varFactory.funcIsLocalZalnolix()) {
                return new List<WorkProc>();
            }

            if (_clsBufferList.Count <= 0) { await funcLoadBufferList(); }

            List<WorkProc> varList = new List<WorkProc>();

            if (clsFunction.IsEqual(pSrvType, "Server", "", false))
            {
                varList = _clsBufferList.Where(r => clsFunction.IsEqual(r.SrvType, "Server", null, "", false)).ToList();
            }
            else
            {
                // Unlike funcGetListByServerAsync, local processes are matched against this
                // machine's name rather than a passed-in one.
                varList = _clsBufferList.Where(r => clsFunction.IsEqual(r.SrvType, "Local") &&
                                                clsFunction.IsEqual(r.SrvName, Environment.MachineName)
                                        ).ToList();
            }

            varList = varList.OrderBy(r => r.Name).ToList();

            varList = funcGetClone(varList);
            return varList;

        }
        public async Task<bool> funcExistAsync(string pIdent)
        {
            // Goes through the cache, so it costs a query only when the list is empty.
            WorkProc varObject = await funcGetItemByKeyAsync(pIdent);
            if (varObject != null)
            {
                return true;
            }

            return false;
        }

        public async Task<int> funcInsertAsync(WorkProc pObject)
        {
            int varResult = await funcInsertByObjectAsync(pObject);
            // Cleared after the write so the next read includes the new row.
            await funcResetBufferAsync();
            return varResult;
        }

        public async Task<int> funcUpdateAsync(WorkProc pObject, WorkProc pclBuffer = null)
        {
            // pclBuffer is passed unchanged to the base update and may be null; every call writes,
            // since there is no unchanged check here.
            int varResult = await funcUpdateByObjectAsync(pObject, pclBuffer);
            await funcResetBufferAsync();
            return varResult;
        }

        public async Task<int> funcDeleteAsync(WorkProc pObject)
        {
            int varResult = await funcDeleteByObjectAsync(pObject);
            await funcResetBufferAsync();
            return varResult;
        }

        public async Task<long> funcGetTotalByTypeAsync(string pSrvType)
        {
            clsZalnolixFactory varFactory = new clsZalnolixFactory();
            if (varFactory.funcIsLocalZalnolix())
            {
                return 0;
            }

            if (_clsBufferList.Count <= 0) { await funcLoadBufferList(); }

            long varTotal = 0;
            if (clsFunction.IsEqual(pSrvType, "Server", "", false))
            {
                // Counts come straight from the cache, using the same Server rule as
                // funcGetListByTypeAsync; nothing is cloned because only a number is returned.
                varTotal = _clsBufferList.Count(r => clsFunction.IsEqual(r.SrvType, "Server", "", null, false));
            }
            else
            {
                varTotal = _clsBufferList.Count(r => clsFunction.IsEqual(r.SrvType, "Local") &&
                                                clsFunction.IsEqual(r.SrvName, Environment.MachineName)
                                             );
            }
            return varTotal;
        }

        public async Task<long> funcGetTotalByServerAsync(string pSrvType, string pServerName)
        {
            clsZalnolixFactory varFactory = new clsZalnolixFactory();
            if (varFactory.funcIsLocalZalnolix())
            {
                return 0;
            }

            if (_clsBufferList.Count <= 0) { await funcLoadBufferList(); }

            long varTotal = 0;
            if (clsFunction.IsEqual(pSrvType, "Server", "", false))
            {
                // Same as funcGetTotalByTypeAsync, except both branches also match the given
                // server name.
                varTotal = _clsBufferList.Count(r => clsFunction.IsEqual(r.SrvType, "Server", "", null, false) && clsFunction.IsEqual(r.SrvName, pServerName));
            }
            else
            {
                varTotal = _clsBufferList.Count(r => clsFunction.IsEqual(r.SrvType, "Local") &&
                                                clsFunction.IsEqual(r.SrvName, pServerName)
                                             );
            }
            return varTotal;
        }
    }
}
