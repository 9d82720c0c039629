/*
 * Caches FeatureProduct links between a FeatId and a ProdId in a static list filled one entry at a
 * time. A keyed lookup checks the list under the semaphore; on a miss it queries the store and
 * appends what it finds. List queries go straight to the store and return clones. Every insert,
 * update or delete clears the whole cache. Each access to the list in this class (add, clear and
 * the keyed search) takes the semaphore.
 */
using data.fiscal.io.Classes;
using Dapper;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataFeatureProduct: clsAbsDataAccess<FeatureProduct>
    {
        /// <summary>
        /// Grows by one entry for each keyed lookup that misses and finds a row, and is shared by
        /// all instances.
        /// </summary>
        static List<FeatureProduct> _clsBufferList = new List<FeatureProduct>();

        static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        private static string funcSqlText(string pValue)
        {
            return pValue?.Replace("'", "''");
        }

        #region [ funcAddBuffer ]
        /// <summary>
        /// Appends under the semaphore, so the append cannot interleave with a lookup or a clear.
        /// </summary>
        public async Task<bool> funcAddToBufferAsync( FeatureProduct pclsObject)
        {
            try
            {
                await _semaphore.WaitAsync();
                _clsBufferList.Add(pclsObject);
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }

        public async Task<bool> funcResetBufferAsync()
        {
            try
            {
                await _semaphore.WaitAsync();
                _clsBufferList.Clear();
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }
        #endregion

        #region [ funcGetClone ]
        /// <summary>
        /// Null-tolerant clone: null in, null out.
        /// </summary>
        private FeatureProduct funcGetClone( FeatureProduct pObject )
        {
            if (pObject == null)
                return pObject;

            return pObject.GetClone();
        }

        /// <summary>
        /// Clones each element and leaves out null entries, so the result can be shorter than the
        /// input.
        /// </summary>
        private List<FeatureProduct> funcGetClone( List<FeatureProduct> pList )
        {
            List<FeatureProduct> varClone = new List<FeatureProduct>();

            foreach (var varObject in pList)
            {
                var varItem = funcGetClone(varObject);
                if (varItem != null)
                    varClone.Add( varItem );
            }

            return varClone;
        }
        #endregion


        #region [ funcGetItem ]
        /// <summary>
        /// An empty FeatId or ProdId returns a new empty FeatureProduct rather than null. The cache
        /// is searched under the semaphore, which is released before the store query so it is not
        /// held during I/O; a hit returns a clone. A miss reads the first row matching both ids,
        /// caches it if one is found, and returns a clone of it, or null.
        /// </summary>
        public async Task<FeatureProduct> funcGetItemByKeyAsync( string pFeatId, string pProdId )
        {
            if (clsFunction.IsEmpty( pFeatId ))
            {
                return new FeatureProduct();
            }

            if (clsFunction.IsEmpty( pProdId ))
            {
                return new FeatureProduct();
            }

            FeatureProduct varObject;
            await _semaphore.WaitAsync();
            try
            {
                varObject = _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.FeatId, pFeatId)
                                                    && clsFunction.IsEqual( r.ProdId, pProdId ));
            }
            finally
            {
                _semaphore.Release();
            }

            if (varObject != null)
                return varObject.GetClone();


            string varSql = $"FeatId = '{funcSqlText(pFeatId)}' AND ProdId = '{funcSqlText(pProdId)}'";
            var varResult = await funcGetByFilterAsync(varSql);
            varObject = varResult.FirstOrDefault();

            if (varObject != null)
                await funcAddToBufferAsync(varObject);
            return funcGetClone(varObject);
        }

        /// <summary>
        /// True whenever funcGetItemByKeyAsync returns an object.
        /// </summary>
        public async Task<bool> funcExistAsync( string pFeatId, string pProdId )
        {
            var varObject = await funcGetItemByKeyAsync( pFeatId, pProdId );
            if (varObject != null)
                return true;

            return false;
        }

        /// <summary>
        /// Reads from the store on every call; the cache is neither consulted nor filled.
        /// </summary>
        public async Task<List<FeatureProduct>> funcGetListByFeatureAsync(string pFeatId)
        {
            string varSql = $"FeatId = '{funcSqlText(pFeatId)}'";
            var varResult = await funcGetByFilterAsync(varSql);

            return funcGetClone(varResult);
        }

        /// <summary>
        /// Same store read, filtered on SoftId.
        /// </summary>
        public async Task<List<FeatureProduct>> funcGetListBySoftwareAsync(string pSoftId)
        {

            string varSql = $"SoftId = '{funcSqlText(pSoftId)}'";
            var varResult = await funcGetByFilterAsync(varSql);

            return funcGetClone(varResult);
        }

        #endregion

        #region [ funcInsert ]

        /// <summary>
        /// Clears the cache after the write so that no stale entry survives.
        /// </summary>
        public async Task<int> funcInsertAsync(FeatureProduct pObject)
        {
             int varResult = await funcInsertByObjectAsync(pObject, false);
            await funcResetBufferAsync();

            return varResult;
        }

        public async Task<int> funcInsertByListAsync(List<FeatureProduct> pObjList)
        {
            int varResult = await funcInsertByObjectListAsync(pObjList, false);
            await funcResetBufferAsync();

            return varResult;
        }

        #endregion

        #region [ funcUpdate ]
        public async Task<int> funcUpdateAsync(FeatureProduct pObject)
        {
            int varResult = await funcUpdateByObjectAsync(pObject, null, false);
            await funcResetBufferAsync();

            return varResult;
        }

        /// <summary>
        /// Updates the whole list in one call, then clears the cache once.
        /// </summary>
        public async Task<int> funcUpdateByListAsync(List<FeatureProduct> pObjList)
        {
            int varResult = await funcUpdateByObjectListAsync(pObjList, false);
            await funcResetBufferAsync();

            return varResult;
        }
        #endregion

        #region [ funcDelete ]

        public async Task<int> funcDeleteAsync(FeatureProduct pObject)
        {
            int varResult = await funcDeleteByObjectAsync(pObject);
            await funcResetBufferAsync();

            return varResult;
        }

        public async Task<int> funcDeleteByListAsync(List<FeatureProduct> pObjList)
        {
            int varResult = await funcDeleteByObjectListAsync(pObjList);
            await funcResetBufferAsync();

            return varResult;
        }
        #endregion

        #region [ funcGetTotal ]
        /// <summary>
        /// Counts rows in the store through funcGetAbsTotalAsync, not the cached entries.
        /// </summary>
        public async Task<long> funcGetTotalAsync()
        {
            return await funcGetAbsTotalAsync("" );
        }
        #endregion

    }
}
