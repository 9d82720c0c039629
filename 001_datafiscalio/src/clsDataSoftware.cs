/*
 * Reads, inserts, updates and deletes Software records, caching the last record touched in one
 * static buffer that all instances share. Lookups by SoftId and by SoftExtId both check and refill
 * that same buffer, so a record fetched by one key is served from memory when next asked for by
 * the other. Inserts and updates store a copy in the buffer, and a delete empties it.
 */
#region Scope
using System.Linq;
using System.Threading.Tasks;
#endregion

namespace data.fiscal.io
{
    public class clsDataSoftware : clsAbsDataAccess<Software>
    {
        #region Variables
        private static Software _clsBuffer = new Software();
        #endregion
        #region Private Functions
        private static string funcEscapeSql(string pValue)
        {
            return pValue?.Replace("'", "''");
        }
        #endregion
        #region Data Access Operations
        /// <summary>
        /// A buffer hit returns a clone, and a database hit is returned as read while the buffer
        /// keeps its own clone, so callers who edit the result cannot change the cached copy.
        /// </summary>
        public async Task<Software> funcGetItemByKeyAsync(string pSoftId)
        {
            var varBuffer = _clsBuffer;
            if (pSoftId.Equals(varBuffer.SoftId))
            {
                return varBuffer.GetClone();
            }

            // The buffer is emptied before the query, so a lookup that finds nothing leaves a
            // blank Software buffered rather than the previous record.
            _clsBuffer = new Software();
            string varFilter = "SoftId = '" + funcEscapeSql(pSoftId) + "'";

            Software varclsItem = (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
            if (varclsItem != null)
            {
                _clsBuffer = varclsItem.GetClone();
            }

            return varclsItem;
        }

        public async Task<Software> funcGetItemByExtIdAsync(string pSoftExtId)
        {
            var varBuffer = _clsBuffer;
            if (pSoftExtId.Equals(varBuffer.SoftExtId))
            {
                return varBuffer.GetClone();
            }

            _clsBuffer = new Software();
            string varFilter = "SoftExtId = '" + funcEscapeSql(pSoftExtId) + "'";

            Software varclsItem = (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
            if (varclsItem != null)
            {
                _clsBuffer = varclsItem.GetClone();
            }

            return varclsItem;
        }

        /// <summary>
        /// Delegates to the key lookup, so a check also loads the found record into the buffer.
        /// </summary>
        public async Task<bool> funcExistAsync(string pCode)
        {
            if (await funcGetItemByKeyAsync(pCode) != null)
            {
                return true;
            }

            return false;
        }

        public async Task<bool> funcExistByExtIdAsync(string pSoftExtId)
        {
            if (await funcGetItemByExtIdAsync(pSoftExtId) != null)
            {
                return true;
            }

            return false;
        }

        public async Task<Software> funcInsertAsync(Software pObject)
        {
            await funcInsertByObjectAsync(pObject);
            _clsBuffer = pObject.GetClone();
            return pObject;
        }

        public async Task<Software> funcUpdateAsync(Software pObject)
        {
            // Objects that funcIsEqual judges the same as the buffer are returned without a
            // database write.
            if (funcIsEqual(_clsBuffer, pObject))
            {
                return pObject;
            }

            await funcUpdateByObjectAsync(pObject);
            _clsBuffer = pObject.GetClone();
            return pObject;
        }

        public async Task<int> funcDeleteAsync(Software pObject)
        {
            int varResult = await funcDeleteByObjectAsync(pObject);
            _clsBuffer = new Software();
            return varResult;
        }


        #endregion
    }
}
