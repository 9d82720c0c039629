/*
 * Serves Tag records from two static lists that all instances share: every tag, and the tags for
 * which funcHasAccessAsync grants TAG-SET-ITEM with ASSIGN. A single-record buffer also holds the
 * last tag read or written. The lists are filled lazily under a one-slot semaphore on first need,
 * and cleared after each insert, update or delete so the next read reloads them. Lookups by Code
 * or Nome try the buffer, then the global list, then a database query.
 */
#region Scope
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using util.fiscal.io;
#endregion

namespace data.fiscal.io
{
    public class clsDataTag : clsAbsDataAccess<Tag>
    {
        #region Private Variables
        private static Tag _clsBuffer = new Tag();
        private static clsDataAuthAccess _clsDataAuthAccess = new clsDataAuthAccess();
        private static List<Tag> _clsBufferListGlobal = new List<Tag>();
        private static List<Tag> _clsBufferListAccess = new List<Tag>();
        /// <summary>
        /// One slot, so only one load or reset runs at a time.
        /// </summary>
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        #endregion
        #region Private Functions
        private static string funcEscapeSql(string pValue)
        {
            return pValue?.Replace("'", "''");
        }

        /// <summary>
        /// New empty lists are swapped in rather than the old ones cleared, so code still holding a
        /// previous list keeps it intact; the next read sees a count of zero and reloads.
        /// </summary>
        public async Task<bool> funcResetBufferAsync()
        {
            try
            {
                await _semaphore.WaitAsync();
                _clsBufferListGlobal = new List<Tag>();
                _clsBufferListAccess = new List<Tag>();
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
                // Callers test the count before taking the semaphore, so several may queue here;
                // once the first has filled the access list, the rest return without querying
                // again.
                if (_clsBufferListAccess.Count > 0)
                {
                    return true;
                }

                // Each tag costs one awaited access check while the semaphore is held, so load
                // time grows with the number of tags.
                List<Tag> varListGlobal = await funcGetByFilterAsync();
                List<Tag> varListAccess = new List<Tag>();
                foreach (Tag varclsItem in varListGlobal)
                {
                    if (await _clsDataAuthAccess.funcHasAccessAsync("TAG-SET-ITEM", "ASSIGN", varclsItem.Code))
                    {
                        varListAccess.Add(varclsItem);
                    }
                }

                // Both lists are assigned only after the loop ends, so no reader sees a half-built
                // list.
                _clsBufferListAccess = varListAccess;
                _clsBufferListGlobal = varListGlobal;
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }

        #endregion
        #region CRUD
        public async Task<Tag> funcGetItemByKeyAsync(string pCode)
        {
            if (string.IsNullOrEmpty(pCode))
            {
                return null;
            }

            var varBuffer = _clsBuffer;
            if (pCode.Equals(varBuffer.Code))
            {
                return varBuffer.GetClone();
            }

            if (_clsBufferListGlobal.Count <= 0)
            {
                await funcLoadBufferList();
            }

            // The buffer test above uses exact string Equals, while this search uses
            // clsFunction.IsEqual.
            Tag varItem = _clsBufferListGlobal.FirstOrDefault(r => clsFunction.IsEqual(r.Code, pCode));
            if (varItem != null)
            {
                _clsBuffer = varItem.GetClone();
                return varItem.GetClone();
            }

            // Not in the list: the buffer is emptied and the database queried directly, so a miss
            // leaves a blank Tag buffered.
            _clsBuffer = new Tag();

            string varFilter = "Code = '" + funcEscapeSql(pCode) + "'";

            varItem = (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
            if (varItem != null)
            {
                _clsBuffer = varItem.GetClone();
            }

            return varItem;
        }

        public async Task<bool> funcExistAsync(string pCode)
        {
            if (await funcGetItemByKeyAsync(pCode) != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirrors the Code lookup, matching on Nome instead.
        /// </summary>
        public async Task<Tag> funcGetItemByNameAsync(string pName)
        {
            if (string.IsNullOrEmpty(pName))
            {
                return null;
            }

            var varBuffer = _clsBuffer;
            if (pName.Equals(varBuffer.Nome))
            {
                return varBuffer.GetClone();
            }

            if (_clsBufferListGlobal.Count <= 0)
            {
                await funcLoadBufferList();
            }

            Tag varItem = _clsBufferListGlobal.FirstOrDefault(r => clsFunction.IsEqual(r.Nome, pName));
            if (varItem != null)
            {
                _clsBuffer = varItem.GetClone();
                return varItem.GetClone();
            }

            _clsBuffer = new Tag();

            string varFilter = "Nome = '" + funcEscapeSql(pName) + "'";

            varItem = (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
            if (varItem != null)
            {
                _clsBuffer = varItem.GetClone();
            }

            return varItem;
        }

        /// <summary>
        /// Returns clones sorted by Nome, so callers may change the list or its items without
        /// touching the shared lists; pJustWithAccess picks the access-filtered list.
        /// </summary>
        public async Task<List<Tag>> funcGetListAsync(bool pJustWithAccess = false)
        {
            if (_clsBufferListGlobal.Count <= 0)
            {
                await funcLoadBufferList();
            }

            List<Tag> varList;
            if (pJustWithAccess)
            {
                varList = _clsBufferListAccess.Select(r => r.GetClone()).ToList();
            }
            else
            {
                varList = _clsBufferListGlobal.Select(r => r.GetClone()).ToList();
            }

            return varList.OrderBy(tag => tag.Nome).ToList();
        }

        public async Task<Tag> funcInsertAsync(Tag pObject)
        {
            await funcInsertByObjectAsync(pObject);
            _clsBuffer = pObject.GetClone();

            await funcResetBufferAsync();

            return pObject;
        }

        public async Task<Tag> funcUpdateAsync(Tag pObject)
        {
            // Objects that funcIsEqual judges the same as the buffer are returned without a write;
            // otherwise the buffer is passed to funcUpdateByObjectAsync along with the new object.
            if (funcIsEqual(typeof(Tag), pObject, _clsBuffer))
            {
                return pObject;
            }

            await funcUpdateByObjectAsync(pObject, _clsBuffer);
            _clsBuffer = pObject.GetClone();

            // Resetting makes the next list read reload from the database, so the lists reflect
            // this write.
            await funcResetBufferAsync();

            return pObject;
        }

        public async Task<int> funcDeleteAsync(Tag pObject)
        {
            int varResult = await funcDeleteByObjectAsync(pObject);
            _clsBuffer = new Tag();

            await funcResetBufferAsync();

            return varResult;
        }
        #endregion
    }
}
