/*
 * Reads, caches and writes Driver records through the inherited data-access base. One static list
 * holds every driver sorted by Nome. It is shared by all instances and guarded by a one-slot
 * semaphore. Lookups by CPF and the full-list read take data from that list and fill it on first
 * use. Insert, update, delete and the sub-process query each empty the list after their database
 * call, so the next cached read loads again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io {
    public class clsDataDriver : clsAbsDataAccess<Driver> {
        #region Operation Methods
        /// <summary>
        /// Lets one caller at a time into the load and reset steps. Because it is static, it is
        /// shared across instances together with the list it protects.
        /// </summary>
        private static System.Threading.SemaphoreSlim _semaphore
            = new System.Threading.SemaphoreSlim(1, 1);
        private static List<Driver> _clsBufferList = new List<Driver>();

        private async Task<bool> funcLoadBufferListAsync() {
            try {
                await _semaphore.WaitAsync();
                // Checked again after the wait, so a caller that queued behind a load that has
                // just finished returns without loading a second time.
                if (_clsBufferList.Count > 0)
                    return true;
                // An empty filter with Nome ascending order; the result replaces the shared list.
                _clsBufferList = await funcGetByFilterAsync("", "Nome ASC", 0, 0);
            } finally {
                _semaphore.Release();
            }

            return true;
        }

        public async Task<bool> funcResetBufferAsync() {
            try {
                await _semaphore.WaitAsync();
                _clsBufferList = new List<Driver>();
            } finally {
                _semaphore.Release();
            }

            return true;
        }

        public async Task<Driver> funcGetItemByKeyAsync(string pCpf) {
            // Copies the reference first, so a reset that swaps in a new list during the call does
            // not change which list is searched.
            List<Driver> varList = _clsBufferList;
            if (varList.Count <= 0) {
                await funcLoadBufferListAsync();
                varList = _clsBufferList;
            }
            // The CPF is matched with clsFunction.IsEqual(..., true); FirstOrDefault gives the
            // default value when no driver matches.
            return varList.FirstOrDefault(r => clsFunction.IsEqual(r.CPF, pCpf, true));
        } //funcGetItemByKeyAsync

        public async Task<List<Driver>> funcGetListBySubProcListAsync(List<SubProc> pSubProcList) {
            // Each sub-process's stepDriver is used as a CPF value in the IN filter built by
            // funcGetSqlIn.
            List<string> varDriverIdList = pSubProcList.Select(r => r.stepDriver).ToList();
            string varWhere = funcGetSqlIn("CPF", varDriverIdList);
            List<Driver> varObjList = await funcGetByFilterAsync(varWhere, "", 0, 0);
            // Clears the shared cache even after this direct query, so the next cached read goes
            // back to the database.
            await funcResetBufferAsync();
            return varObjList;
        } //funcGetListBySubProcListAsync

        public async Task<List<Driver>> funcGetListAsync() {
            List<Driver> varList = _clsBufferList;
            if (varList.Count <= 0) {
                await funcLoadBufferListAsync();
                varList = _clsBufferList;
            }
            // ToList returns a new list, so callers can change the result without touching the
            // shared cache.
            return varList.ToList();
        } //funcGetListAsync

        public async Task<int> funcDeleteAsync(Driver pObject) {
            // The reset runs only after the write returns; if the write throws, the cache is left
            // as it was.
            int varResult = await funcDeleteByObjectAsync(pObject);
            await funcResetBufferAsync();
            return varResult;
        } //funcDeleteAsync

        public async Task<int> funcInsertAsync(Driver pObject) {
            int varResult = await funcInsertByObjectAsync(pObject);
            await funcResetBufferAsync();
            return varResult;
        } //funcInsertAsync

        public async Task<int> funcUpdateAsync(Driver pObject) {
            int varResult = await funcUpdateByObjectAsync(pObject);
            await funcResetBufferAsync();
            return varResult;
        } //funcUpdateAsync
        #endregion
    } //clsDataDriver
}
