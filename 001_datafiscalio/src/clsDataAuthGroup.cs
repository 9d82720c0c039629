/*
 * Serves AuthGroup rows from one in-memory list shared by the whole process. The list is loaded on
 * first read through the inherited funcGetByFilterAsync and thrown away after every write. Reads
 * filter the list in memory, and the two single-row lookups return clones. Insert, update and
 * delete call funcResetBufferAsync after writing, so the next read reloads. Emails are stored and
 * searched in lower case.
 */
using System.Collections.Generic;
using System.Linq;
using util.fiscal.io;
using System.Threading;
using System.Threading.Tasks;
using data.fiscal.io.Models;

namespace data.fiscal.io
{
    public class clsDataAuthGroup : clsAbsDataAccess<AuthGroup>
    {

        /// <summary>
        /// One slot, so a load and a reset never overlap.
        /// </summary>
        private static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Static, so all instances share it; an empty list counts as not loaded.
        /// </summary>
        private static List<AuthGroup> _clsBufferList = new List<AuthGroup>();

        /// <summary>
        /// Count is checked again after the wait, so callers queued behind a load return without
        /// querying again. A query that finds no rows leaves the list empty, so the next read
        /// queries again. The finally releases the slot even if the query throws.
        /// </summary>
        private async Task<bool> funcLoadBufferListAsync()
        {
            try
            {
                await _semaphore.WaitAsync();

                if (_clsBufferList.Count > 0)
                    return true;

                _clsBufferList = await funcGetByFilterAsync();
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }

        /// <summary>
        /// A new list replaces the old one instead of clearing it, so a read already going through
        /// the old list is left alone.
        /// </summary>
        public async Task<bool> funcResetBufferAsync()
        {
            try
            {
                await _semaphore.WaitAsync();
                _clsBufferList = new List<AuthGroup>();
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }


        public async Task<AuthGroup> funcGetItemByKeyAsync(string pUpfId)
        {
            if (_clsBufferList.Count <= 0)
                await funcLoadBufferListAsync();

            // Returns null when nothing matches; a match is cloned so callers can change it
            // without touching the shared list.
            AuthGroup varResult = _clsBufferList.FirstOrDefault(r => r.upfId.IsEqual(pUpfId));

            if (varResult == null)
                return varResult;

            return varResult.GetClone();
        }

        public async Task<AuthGroup> funcGetItemByProfileAndEmailPathAsync(string pPfProfile,string pPfUserEmail)
        {
            if (_clsBufferList.Count <= 0)
                await funcLoadBufferListAsync();

            // Insert and update store emails in lower case, so the argument is lowered to match; a
            // null email throws here.
            pPfUserEmail = pPfUserEmail.ToLower();

            AuthGroup varResult = _clsBufferList.FirstOrDefault(r => r.upfProfile.IsEqual(pPfProfile) &&
                r.upfUserEmail.IsEqual(pPfUserEmail));

            if (varResult == null)
                return varResult;

            return varResult.GetClone();
        }

        public async Task<List<AuthGroup>> funcGetListByEmailAync(string pPfUserEmail)
        {
            // An email that IsEmpty rejects returns an empty list before any load.
            if (pPfUserEmail.IsEmpty())
                return new List<AuthGroup>();

            if (_clsBufferList.Count <= 0)
                await funcLoadBufferListAsync();

            pPfUserEmail = pPfUserEmail.ToLower();

            var varResult = _clsBufferList.Where(r => r.upfUserEmail.IsEqual(pPfUserEmail));

            if (varResult == null)
                return new List<AuthGroup>();

            return varResult.ToList();
        }

        public async Task<List<AuthGroup>> funcGetListByProfileAsync(string pUpfProfile)
        {
            if (_clsBufferList.Count <= 0)
                await funcLoadBufferListAsync();

            var varResult = _clsBufferList.Where(r => r.upfProfile.IsEqual(pUpfProfile));

            if (varResult == null)
                return new List<AuthGroup>();

            return varResult.ToList();
        }

        public async Task<List<AuthGroup>> funcGetListAsync()
        {
            if (_clsBufferList.Count <= 0)
                await funcLoadBufferListAsync();

            return _clsBufferList.ToList();
        }


        public async Task<AuthGroup> funcInsertAsync(AuthGroup pObject)
        {
            AuthGroup varResult = pObject;

            clsDataObjNum varDataObjNum = new clsDataObjNum();

            // Writing the new id to varResult also changes pObject, since both are the same
            // reference, and pObject is what gets stored and returned.
            string varUpfId = await varDataObjNum.funcGetNextIdAsync(typeof(AuthGroup));

            varResult.upfId = varUpfId;
            pObject.upfUserEmail = pObject.upfUserEmail.funcGetValue("").ToLower();

            await funcInsertByObjectAsync(pObject);

            // Drop the buffer so the next read picks up the new row.
            await funcResetBufferAsync();

            return pObject;
        }

        public async Task<AuthGroup> funcUpdateAsync(AuthGroup pObject)
        {
            pObject.upfUserEmail = pObject.upfUserEmail.funcGetValue("").ToLower();

            await funcUpdateByObjectAsync(pObject);

            await funcResetBufferAsync();

            return pObject;
        }

        public async Task<int> funcDeleteAsync(AuthGroup pObject)
        {
            int varResult = await funcDeleteByObjectAsync(pObject);
            await funcResetBufferAsync();

            return varResult;
        }

        public async Task<bool> funcDeleteByProfileAsync(string pUpfProfile)
        {
            // The list is a copy, so the buffer resets done by each funcDeleteAsync do not disturb
            // this loop.
            List<AuthGroup> varList = await this.funcGetListByProfileAsync(pUpfProfile);

            foreach (var varItem in varList)
                await this.funcDeleteAsync(varItem);

            await funcResetBufferAsync();
            return true;
        }


        public async Task<long> funcGetTotalAsync()
        {
            if (_clsBufferList.Count <= 0)
                await funcLoadBufferListAsync();

            return _clsBufferList.Count();
        }
    }
}
