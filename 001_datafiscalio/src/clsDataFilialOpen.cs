/*
 * Keeps the FilialOpen rows of the current configuration profile in a buffer shared by every
 * instance. The buffer loads on first use and is dropped after each insert, update or delete, so
 * the next read reloads it. A single-slot semaphore serialises loading and resetting, while
 * readers take a local reference to the buffer and loop until it is non-null. The profile comes
 * from the Configuration passed in or, when that is null, from clsDataConfig, and it is stamped
 * onto every row written. funcIsOpen is a blocking variant for synchronous callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataFilialOpen : clsAbsDataAccess<FilialOpen>
    {
        /// <summary>
        /// May start null; each method that needs the profile fills it lazily from clsDataConfig
        /// with key "" and true.
        /// </summary>
        private Configuration _clsConfig;
        private clsDataConfig _clsDataConfig = new clsDataConfig();
        /// <summary>
        /// Static, so the lock and the buffer are shared across all instances; a null buffer means
        /// not loaded.
        /// </summary>
        private static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private static List<FilialOpen> _clsBufferList = null;

        public clsDataFilialOpen(Configuration pclsConfig)
        {
            _clsConfig = pclsConfig;
        }

        private async Task<bool> funcLoadBufferListAsync()
        {
            try
            {
                await _semaphore.WaitAsync();
                // Rechecked under the lock. When several callers wait at once, only the first
                // performs the query and the others return with the buffer it filled.
                if (_clsBufferList != null)
                {
                    return true;
                }
                if (_clsConfig == null)
                {
                    _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);
                }
                // Restricts the buffer to rows whose Profile equals the configuration ID.
                string varProfile = "Profile = '" + _clsConfig.ID?.Replace("'", "''") + "'";
                _clsBufferList = await funcGetByFilterAsync(varProfile);
            }
            finally
            {
                // Released in finally so that a failing query or config lookup does not leave the
                // semaphore held.
                _semaphore.Release();
            }
            return true;
        }

        public async Task<bool> funcResetBufferAsync()
        {
            try
            {
                await _semaphore.WaitAsync();
                // Only clears the shared reference. Lists already taken by readers stay intact,
                // and the next reader reloads.
                _clsBufferList = null;
            }
            finally
            {
                _semaphore.Release();
            }
            return true;
        }

        public async Task<FilialOpen> funcGetItemByKeyAsync(string pFilial)
        {
            if (clsFunction.IsEmpty(pFilial))
            {
                return null;
            }
            List<FilialOpen> varList;
            // Copying into varList lets the rest of the method use one list even if another caller
            // resets the shared buffer meanwhile. A reset between the load and this check just
            // loops to load again.
            while ((varList = _clsBufferList) == null)
            {
                await funcLoadBufferListAsync();
            }
            if (_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);
            }
            // The in-memory search matches both profile and filial with clsFunction.IsEqual.
            FilialOpen varItem = varList.FirstOrDefault(r => clsFunction.IsEqual(r.Profile, _clsConfig.ID) && clsFunction.IsEqual(r.Filial, pFilial));
            if (varItem == null)
            {
                return varItem;
            }
            // Hands back the result of GetClone rather than the buffered object, so callers do not
            // hold the shared instance.
            return varItem.GetClone();
        }
        public bool funcIsOpen(string pFilial)
        {
            if (clsFunction.IsEmpty(pFilial))
            {
                return false;
            }

            List<FilialOpen> varList;
            while ((varList = _clsBufferList) == null)
            {
                // Runs the async load on the thread pool and blocks on Result, since this method
                // is synchronous.
                bool varLoaded = Task.Run<bool>(async () =>
                {
                    return await funcLoadBufferListAsync();
                }).Result;
            }

            if (_clsConfig == null)
            {
                _clsConfig = Task.Run<Configuration>(async () =>
                {
                    return await _clsDataConfig.funcGetItemByKeyAsync("", true);
                }).Result;
            }
            // An empty buffer counts as open for every filial. Otherwise a filial is open only
            // when a row for it exists in the current profile: with rows for filials 01 and 02,
            // "01" is open and "03" is not.
            if (varList.Count <= 0)
            {
                return true;
            }
            FilialOpen varItem = varList.FirstOrDefault(r => clsFunction.IsEqual(r.Profile, _clsConfig.ID) && clsFunction.IsEqual(r.Filial, pFilial));
            if (varItem == null)
            {
                return false;
            }
            return true;
        }

        public async Task<bool> funcExistAsync(string pCnpj)
        {
            // The argument is used as the filial key.
            FilialOpen varItem = await funcGetItemByKeyAsync(pCnpj);
            if (varItem != null)
            {
                return true;
            }
            return false;
        }

        public async Task<List<FilialOpen>> funcGetListAsync()
        {
            List<FilialOpen> varList;
            while ((varList = _clsBufferList) == null)
            {
                await funcLoadBufferListAsync();
            }
            // ToList gives the caller a new list, so adding or removing entries does not alter the
            // shared buffer.
            return varList.ToList();
        }

        public async Task<FilialOpen> funcInsertAsync(FilialOpen pObject)
        {
            if (_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);
            }
            // Overwrites the profile from the configuration regardless of what the caller set.
            pObject.Profile = _clsConfig.ID;
            await funcInsertByObjectAsync(pObject);
            // Clearing the buffer after the write makes the next read include the new row.
            await funcResetBufferAsync();
            return pObject;
        }

        public async Task<FilialOpen> funcUpdateAsync(FilialOpen pObject)
        {
            if (_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);
            }
            pObject.Profile = _clsConfig.ID;
            await funcUpdateByObjectAsync(pObject);
            await funcResetBufferAsync();
            return pObject;
        }

        public async Task<int> funcDeleteAsync(FilialOpen pObject)
        {
            int varCount = await funcDeleteByObjectAsync(pObject);
            await funcResetBufferAsync();
            return varCount;
        }

        public async Task<int> funcGetTotalAsync()
        {
            List<FilialOpen> varList;
            while ((varList = _clsBufferList) == null)
            {
                await funcLoadBufferListAsync();
            }
            // Counts the buffered rows, which are those of the loaded profile, without a database
            // count.
            return varList.Count;
        }

        public async Task<List<FilialOpen>> funcGetFullListAsync()
        {
            // Bypasses the buffer and passes an empty filter instead of the Profile filter.
            return await funcGetByFilterAsync("");
        }
    }
}
