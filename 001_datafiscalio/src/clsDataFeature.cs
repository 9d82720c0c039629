/*
 * Serves Feature records of the current configuration profile from a static list shared by every
 * instance. The list is loaded from the store on first use and cleared after each insert, update
 * or delete, so the next read reloads it. The profile comes from the Configuration passed in, or
 * from clsDataConfig when that is null. Loading and clearing take the semaphore; lookups read the
 * list without it and return clones of matches. Writes stamp Profile with the current
 * configuration ID before storing, which makes them the rows the cache loads back.
 */
using data.fiscal.io.Classes;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataFeature: clsAbsDataAccess<Feature>
    {

        /// <summary>
        /// Guards loading and clearing of the static cache. The reads do not take it.
        /// </summary>
        static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Holds the features of the profile that was current when the list was loaded. An empty
        /// list counts as not loaded, so a profile with no features is queried again on every read.
        /// </summary>
        static List<Feature> _clsBufferList = new List<Feature>(); 
        /// <summary>
        /// May be null from the constructor. Each method that needs it fetches it through
        /// _clsDataConfig on first use and keeps it.
        /// </summary>
        private Configuration _clsConfig;
        private clsDataConfig _clsDataConfig = new clsDataConfig();

        public clsDataFeature( Configuration pclsConfig )
        {
            _clsConfig = pclsConfig;
        }

        #region [ funcBuffer ]
        /// <summary>
        /// The count is checked again after the semaphore is acquired, so concurrent callers that
        /// both saw an empty list load it only once. The release in finally runs on the early
        /// return and on exceptions.
        /// </summary>
        private async Task<bool> funcLoadBufferListAsync()
        {
            try
            {
                await _semaphore.WaitAsync();
                if (_clsBufferList.Count > 0)
                    return true;

                if (_clsConfig == null)
                    _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);

                // Only rows whose Profile equals the configuration ID are loaded.
                string varSql = $"Profile = '{_clsConfig.ID}'";

                _clsBufferList = await funcGetByFilterAsync(varSql);
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }

        /// <summary>
        /// Replaces the list instead of clearing it, so a caller still enumerating the old list
        /// object is unaffected.
        /// </summary>
        public async Task<bool> funcResetBufferAsync()
        {
            try
            {
                await _semaphore.WaitAsync();
                _clsBufferList = new List<Feature>();
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }
        #endregion

        #region [ funcGetItem ]
        /// <summary>
        /// Empty ids return null without touching the cache. Matches are also filtered on Profile,
        /// because the static list may have been loaded under another instance's configuration. A
        /// clone of the cached entry is returned.
        /// </summary>
        public async Task<Feature> funcGetItemByKeyAsync( string pFeatId )
        {

            if (clsFunction.IsEmpty(pFeatId))
                return null;

            if(_clsBufferList.Count <= 0)
                await funcLoadBufferListAsync();

            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);

            var varObject = _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual( r.Profile, _clsConfig.ID )
                                                            && clsFunction.IsEqual( r.FeatId, pFeatId) );

            if (varObject == null)
                return varObject;

            return varObject.GetClone();
        }

        /// <summary>
        /// Performs the same profile-and-FeatId lookup as funcGetItemByKeyAsync and returns the
        /// clone of the match, or null.
        /// </summary>
        public async Task<Feature> funcIsReleasedAsync(string pFeatId)
        {

            if (clsFunction.IsEmpty(pFeatId))
                return null;

            if (_clsBufferList.Count <= 0)
                await funcLoadBufferListAsync();

            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);

            var varObject = _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.Profile, _clsConfig.ID)
                                                            && clsFunction.IsEqual(r.FeatId, pFeatId));

            if (varObject == null)
                return varObject;

            return varObject.GetClone();
        }

        /// <summary>
        /// Same lookup, keyed on FeatExtId instead of FeatId.
        /// </summary>
        public async Task<Feature> funcGetItemByExtIdAsync(string pFeatExtId)
        {
            if (clsFunction.IsEmpty(pFeatExtId))
                return null;

            if (_clsBufferList.Count <= 0)
                await funcLoadBufferListAsync();

            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);

            var varObject = _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.Profile, _clsConfig.ID)
                                                        && clsFunction.IsEqual(r.FeatExtId, pFeatExtId));

            if (varObject == null)
                return varObject;

            return varObject.GetClone();
        }

        /// <summary>
        /// True when the cached lookup finds the feature; an empty id gives false.
        /// </summary>
        public async Task<bool> funcExistAsync(string pFeatId)
        {
            var varObject = await funcGetItemByKeyAsync(pFeatId);
            if (varObject != null)
                return true;

            return false;
        }

        public async Task<bool> funcExistByExtIdAsync(string pFeatExtId)
        {
            var varObject = await funcGetItemByExtIdAsync(pFeatExtId);
            if (varObject != null)
                return true;

            return false;
        }

        /// <summary>
        /// Returns the cached Feature objects themselves, not clones, filtered on profile and
        /// SoftId; the result is an empty list when nothing matches.
        /// </summary>
        public async Task<List<Feature>> funcGetListBySoftwareAsync(string pSoftId)
        {
            if (_clsBufferList.Count <= 0)
                await funcLoadBufferListAsync();

            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);

            return _clsBufferList.Where(r => clsFunction.IsEqual(r.Profile, _clsConfig.ID)
                                    && clsFunction.IsEqual(r.SoftId, pSoftId)).ToList();
        }
        #endregion

        #region [ funcInsert ]

        /// <summary>
        /// Profile is overwritten with the current configuration ID before the insert. The cache is
        /// cleared afterwards, so the next read includes the new row. Returns the same object it
        /// was given.
        /// </summary>
        public async Task<Feature> funcInsertAsync(Feature pObject)
        {
            if(_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);

            pObject.Profile = _clsConfig.ID;

            await funcInsertByObjectAsync(pObject, false);

            await funcResetBufferAsync();

            return pObject;
        }

        /// <summary>
        /// Stamps every item, inserts them in one list call, and then clears the cache once.
        /// </summary>
        public async Task<int> funcInsertByListAsync(List<Feature> pObjList)
        {   
            if (_clsConfig == null)
                _clsConfig = await new clsDataConfig().funcGetItemByKeyAsync("", true);

            foreach (var item in pObjList)
            {
                item.Profile = _clsConfig.ID;
            }

            int varResult = await funcInsertByObjectListAsync(pObjList, false);

            await funcResetBufferAsync();

            return varResult;
        }

        #endregion

        #region [ funcUpdate ]
        /// <summary>
        /// Uses the same Profile stamping and cache reset as insert, passing null as the prior
        /// state.
        /// </summary>
        public async Task<Feature> funcUpdateAsync(Feature pObject)
        {
            if (_clsConfig == null)
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);

            pObject.Profile = _clsConfig.ID;

            await funcUpdateByObjectAsync(pObject, null, false);

            await funcResetBufferAsync();

            return pObject;
        }

        public async Task<int> funcUpdateByListAsync(List<Feature> pObjList)
        {
            if (_clsConfig == null)
                _clsConfig = await new clsDataConfig().funcGetItemByKeyAsync("", true);

            foreach (var item in pObjList)
                item.Profile = _clsConfig.ID;

            int varResult = await funcUpdateByObjectListAsync(pObjList, false);

            await funcResetBufferAsync();

            return varResult;
        }
        #endregion

        #region [ funcDelete ]

        /// <summary>
        /// The cache is cleared after the delete, whatever count is returned.
        /// </summary>
        public async Task<int> funcDeleteAsync(Feature pObject)
        {
            int varResult = await funcDeleteByObjectAsync(pObject);

            await funcResetBufferAsync();

            return varResult;
        }

        public async Task<int> funcDeleteByListAsync(List<Feature> pObjList)
        {
            int varResult = await funcDeleteByObjectListAsync(pObjList);

            await funcResetBufferAsync();

            return varResult;
        }
        #endregion

        #region [ funcGetTotal ]
        /// <summary>
        /// Counts the cached list, which holds features loaded for the profile at load time, rather
        /// than querying the database.
        /// </summary>
        public async Task<int> funcGetTotalAsync()
        {
            if (_clsBufferList.Count <= 0)
                await funcLoadBufferListAsync();

            return _clsBufferList.Count;
        }
        #endregion

        #region [ funcGetFullList ]
        /// <summary>
        /// Reads through funcGetByFilterAsync, bypassing the cache, and applies no Profile
        /// condition.
        /// </summary>
        public async Task<List<Feature>> funcGetFullListAsync()
        {
            return await funcGetByFilterAsync("");
        }

        #endregion
    }
}
