/*
 * Answers permission questions for the current user from access rules kept in static memory that
 * all instances share. A check passes at once for the service or an admin, and also when no auth
 * group exists at all. Otherwise the user email from the config record selects auth groups, and
 * their profiles are matched against buffered rules by object and action, with an optional
 * parameter. Yes/no results are cached in a static dictionary. Inserts, updates and deletes reset
 * both the rule buffer and that cache. One semaphore guards loading the buffer, resetting it and
 * writing to the cache.
 */
using data.fiscal.io.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using util.fiscal.io;
using System.Threading;

namespace data.fiscal.io
{
    public class clsDataAuthAccess : clsAbsDataAccess<AuthAccess>
    {
        private clsDataAuthGroup _clsDataAuthGroup = new clsDataAuthGroup();
        private clsDataConfig _clsDataConfig = new clsDataConfig();

        /// <summary>
        /// Shared by every instance, so a load, a reset and a cache write never overlap, even when
        /// they come from different instances.
        /// </summary>
        private static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// An empty list means "not loaded yet", so every reader that finds it empty triggers a
        /// load. Loaded rows have their action and object lists passed through
        /// funcFixAuthActListItem.
        /// </summary>
        private static List<AuthAccess> _clsBufferList = new List<AuthAccess>();
        /// <summary>
        /// Caches decisions under the key "object-action-param". Negative results are stored as
        /// well as positive ones.
        /// </summary>
        private static Dictionary<string, bool> _clsAccessList = new Dictionary<string, bool>();

        /// <summary>
        /// Clears the group flag and the decision cache but keeps the rule buffer. The next check
        /// counts the groups again.
        /// </summary>
        public async Task<bool> funcReloadAccessAsync()
        {
            try
            {
                await _semaphore.WaitAsync();

                _HasAccessManager = null;
                
                _clsAccessList.Clear();
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }

        /// <summary>
        /// Holds null when not computed yet, "X" when at least one auth group exists, and an empty
        /// string when none exist. In the empty case every check passes.
        /// </summary>
        private static string _HasAccessManager = null;

        public async Task<bool> funcHasAccessAsync(string pObject, string pAction, string pParam)
        {
            if (clsFunction.IsService)
            {
                return true;
            }

            if (clsFunction.IsAdmin)
            {
                return true;
            }

            if (_HasAccessManager == null)
            {
                // Example: a group count of 0 stores "", and every later call returns true until a
                // reload sets this back to null.
                _HasAccessManager = (await _clsDataAuthGroup.funcGetTotalAsync()) > 0 ? "X" : "";
            }

            if (clsFunction.IsEmpty(_HasAccessManager))
            {
                return true;
            }

            // Example: object "TASK", action "VIEW" and an empty param give the key "TASK-VIEW-".
            var varAccessKey = pObject + "-" + pAction + "-" + pParam;

            bool varResult = false;

            if (_clsAccessList.TryGetValue(varAccessKey, out varResult))
            {
                return varResult;
            }

            // The email on the current user's config record is what selects that user's auth
            // groups.
            var varConfigUser = await _clsDataConfig.funcGetItemByKeyAsync(string.Empty, true);

            var varlstAuthGroup = await _clsDataAuthGroup.funcGetListByEmailAync(varConfigUser.UserEmail);

            // A user in no group is denied before the cache is written, so this case is looked up
            // again on every call.
            if (varlstAuthGroup.Count <= 0)
            {
                return false;
            }

            // This four-argument overload also filters on the parameter when pParam is not empty.
            // Only whether any rule matched matters here.
            var varLstAuthAccess = await funcGetListAsync(varlstAuthGroup, pObject, pAction, pParam);
            
            if (varLstAuthAccess.Count <= 0)
            {
                varResult = false;
            }
            else
            {
                varResult = true;
            }

            try
            {
                await _semaphore.WaitAsync();

                // Another caller may have stored this key while this one waited. The stored value
                // is then kept, and this call still returns its own result.
                if (_clsAccessList.ContainsKey(varAccessKey)) return varResult;

                _clsAccessList.Add(varAccessKey, varResult);
            }
            finally
            {
                _semaphore.Release();
            }

            return varResult;
        }

        /// <summary>
        /// Returns "*" for unrestricted callers, an empty string when nothing is granted, and
        /// otherwise the parameter lists of all matching rules joined with a "#" separator.
        /// </summary>
        public async Task<string> funcGetParListAsync(string pObject, string pAction)
        {
            if (clsFunction.IsService)
            {
                return "*";
            }

            if (clsFunction.IsAdmin)
            {
                return "*";
            }

            if (_HasAccessManager == null)
            {
                _HasAccessManager = (await _clsDataAuthGroup.funcGetTotalAsync()) > 0 ? "X" : "";
            }

            if (clsFunction.IsEmpty(_HasAccessManager))
            {
                return "*";
            }

            var varConfigUser = await _clsDataConfig.funcGetItemByKeyAsync(string.Empty, true);

            var varlstAuthGroup = await _clsDataAuthGroup.funcGetListByEmailAync(varConfigUser.UserEmail);

            if (varlstAuthGroup.Count <= 0)
            {
                return string.Empty;
            }

            // The three-argument overload ignores parameters, so every rule matched on profile,
            // object and action adds its whole ahaObjList.
            var varLstAuthAccess = await funcGetListAsync(varlstAuthGroup, pObject, pAction);

            if (varLstAuthAccess.Count <= 0)
            {
                return string.Empty;
            }
            
            string varResult = string.Empty;

            foreach (var varItem in varLstAuthAccess)
            {
                // Example: "A#B" and "C" give "A#B#C", so B and C stay separate tokens when the
                // result is split.
                if (!clsFunction.IsEmpty(varResult))
                {
                    varResult += "#";
                }
                varResult += varItem.ahaObjList;
            }

            return varResult;
        }

        /// <summary>
        /// Splits the "#"-joined result on any of six separators, drops empty tokens and removes
        /// duplicates. Example: "A,B#A" gives ["A","B"]. "*" gives ["*"], and an empty result gives
        /// an empty list.
        /// </summary>
        public async Task<List<string>> funcGetAhaObjList(string pObject, string pAction)
        {
            char[] varSeparators = new char[] { ',', ';', '-', '/', '|', '#' };

            List<string> varListAhaObjList = (await funcGetParListAsync(pObject, pAction)).Split(varSeparators).ToList();

            varListAhaObjList.RemoveAll((string o) =>
            {
                return clsFunction.IsEmpty(o);
            });

            return varListAhaObjList.Distinct().ToList();
        }

        private async Task<bool> funcLoadBufferListAsync()
        {
            try
            {
                await _semaphore.WaitAsync();

                // Callers check Count before they call, but the check is repeated under the lock
                // so that callers who waited at the same time load only once.
                if (_clsBufferList.Count > 0) return true;

                _clsBufferList = await funcGetByFilterAsync();

                _clsBufferList = funcFixActionList(_clsBufferList);
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }

        /// <summary>
        /// Clears the rule buffer and the decision cache but leaves _HasAccessManager as it is.
        /// </summary>
        public async Task<bool> funcResetBufferAsync()
        {
            try
            {
                await _semaphore.WaitAsync();

                _clsBufferList = new List<AuthAccess>();

                _clsAccessList.Clear();
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }

        public async Task<AuthAccess> funcGetItemByKeyAsync(string pAhaId)
        {
            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferListAsync();
            }

            // Returns the result of GetClone on the match rather than the buffered item; the
            // result is null when no ahaId matches.
            var varResult = _clsBufferList.FirstOrDefault(r =>
                                      clsFunction.IsEqual(r.ahaId, pAhaId));

            if (varResult == null) return varResult;

            return varResult.GetClone();
        }

        public async Task<List<AuthAccess>> funcGetListAsync()
        {
            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferListAsync();
            }

            // ToList gives the caller its own list, but the items in it are the same objects as in
            // the buffer.
            return _clsBufferList.ToList();
        }

        public async Task<List<AuthAccess>> funcGetListByProfileAndObjectAsync(string pAhaProfile, string pObject)
        {
            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferListAsync();
            }

            // Returns the buffered objects themselves, so a caller that changes them and then
            // saves changes the same objects the buffer holds.
            var varList = _clsBufferList.Where(r =>
                                      clsFunction.IsEqual(r.ahaProfile, pAhaProfile) &&
                                      clsFunction.IsEqual(r.ahaObject, pObject));

            if (varList == null) return new List<AuthAccess>();

            return varList.ToList();
        }

        public async Task<List<AuthAccess>> funcGetListByProfileAsync(string pAhaProfile)
        {
            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferListAsync();
            }

            var varList = _clsBufferList.Where(r =>
                                      clsFunction.IsEqual(r.ahaProfile, pAhaProfile));

            if (varList == null) return new List<AuthAccess>();

            return varList.ToList();
        }

        public async Task<List<AuthAccess>> funcGetListByObjectAsync(string pObject)
        {
            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferListAsync();
            }

            var varList = _clsBufferList.Where(r =>
                                      clsFunction.IsEqual(r.ahaObject, pObject));

            if (varList == null) return new List<AuthAccess>();

            return varList.ToList();
        }

        public async Task<List<AuthAccess>> funcGetListAsync(List<AuthGroup> pProfList, string pObject, string pAction, string pParam)
        {
            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferListAsync();
            }

            List<AuthAccess> varList = new List<AuthAccess>();

            foreach (var varclsItem in pProfList)
            {
                // Matches rules of each group's upfProfile on object and on action in ahaActList.
                // The same rule can appear more than once when several groups share a profile.
                var varList2 = _clsBufferList.Where(r =>
                                          clsFunction.IsEqual(r.ahaProfile, varclsItem.upfProfile) &&
                                          clsFunction.IsEqual(r.ahaObject, pObject) &&
                                          clsFunction.Contains(r.ahaActList, pAction));

                if (!clsFunction.IsEmpty(pParam))
                {
                    // Narrows the match further with clsFunction.Contains on ahaObjList, passing
                    // "*" and false as extra arguments.
                    varList2 = varList2.Where(r => clsFunction.Contains(r.ahaObjList, pParam, "*", false));
                }

                varList.AddRange(varList2);
            }

            return varList;
        }

        public async Task<List<AuthAccess>> funcGetListAsync(List<AuthGroup> pProfList, string pObject, string pAction)
        {
            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferListAsync();
            }

            List<AuthAccess> varList = new List<AuthAccess>();

            foreach (var varclsItem in pProfList)
            {
                var varList2 = _clsBufferList.Where(r =>
                                          clsFunction.IsEqual(r.ahaProfile, varclsItem.upfProfile) &&
                                          clsFunction.IsEqual(r.ahaObject, pObject) &&
                                          clsFunction.Contains(r.ahaActList, pAction));

                varList.AddRange(varList2);
            }

            return varList;
        }

        public async Task<AuthAccess> funcInsertAsync(AuthAccess pObject)
        {
            var varResult = pObject;

            // Takes the next id for the AuthAccess type from clsDataObjNum and sets it on the
            // object passed in, which is also the object returned.
            var varNextId = await new clsDataObjNum().funcGetNextIdAsync(typeof(AuthAccess));

            varResult.ahaId = varNextId;

            await funcInsertByObjectAsync(pObject);

            await funcResetBufferAsync();

            return pObject;
        }

        public async Task<AuthAccess> funcUpdateAsync(AuthAccess pObject)
        {
            await funcUpdateByObjectAsync(pObject);

            await funcResetBufferAsync();

            return pObject;
        }

        public async Task<int> funcDeleteAsync(AuthAccess pObject)
        {
            int varResult = await funcDeleteByObjectAsync(pObject);

            await funcResetBufferAsync();

            return varResult;
        }

        public async Task<bool> funcDeleteByProfileAsync(string pAhaProfile)
        {
            // The list is taken before the loop starts, so the resets inside each delete do not
            // disturb this iteration.
            var varList = await funcGetListByProfileAsync(pAhaProfile);
            
            foreach (var item in varList)
            {
                await funcDeleteAsync(item);
            }

            await funcResetBufferAsync();

            return true;
        }

        private List<AuthAccess> funcFixActionList(List<AuthAccess> pList)
        {
            // Builds a new list from GetClone of each row, with both the action list and the
            // object list passed through funcFixAuthActListItem. A null input comes back
            // unchanged.
            if (pList == null) return pList;

            List<AuthAccess> varList = new List<AuthAccess>();

            foreach (var varItem in pList)
            {
                var varClsItem = varItem.GetClone();

                varClsItem.ahaActList = funcFixAuthActListItem(varClsItem.ahaActList);
                varClsItem.ahaObjList = funcFixAuthActListItem(varClsItem.ahaObjList);

                varList.Add(varClsItem);
            }

            return varList;
        }
    }
}
