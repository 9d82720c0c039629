/*
 * Keeps authorization objects, each with a code, a description and an action list, in a static
 * buffer sorted by description, and serves lookups from it. Updates and deletes reset that buffer.
 * A series of numbered data fixes uses clsDataAuthProfile and clsDataAuthAccess to bring the
 * access rules of every profile into line. The fixes insert missing rules with full actions and
 * "*", fill empty lists with defaults, delete repeated rules and append tokens to object lists.
 * Every fix except the third first looks up the object it needs and returns false when that object
 * is missing. Otherwise each fix returns true.
 */
using data.fiscal.io.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using util.fiscal.io;
using System.Threading;

namespace data.fiscal.io
{
    public class clsDataAuthObject : clsAbsDataAccess<AuthObject>
    {
        /// <summary>
        /// Shared by every instance, as in the access class. An empty buffer means the data has not
        /// been loaded yet.
        /// </summary>
        private static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private static List<AuthObject> _clsBufferList = new List<AuthObject>();

        private async Task<bool> funcLoadBufferListAsync()
        {
            try
            {
                await _semaphore.WaitAsync();

                if (_clsBufferList.Count > 0) return true;

                // Loads with an empty filter, sorted by description. Rows then go through
                // funcFixActionList.
                _clsBufferList = await funcGetByFilterAsync("", "atoDesc ASC");

                _clsBufferList = funcFixActionList(_clsBufferList);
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

                _clsBufferList = new List<AuthObject>();
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }

        public async Task<AuthObject> funcGetItemByKeyAsync(string pAtoCode)
        {
            // An empty code returns null without loading the buffer.
            if (clsFunction.IsEmpty(pAtoCode))
            {
                return null;
            }

            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferListAsync();
            }

            var varResult = _clsBufferList.FirstOrDefault(r =>
                                      clsFunction.IsEqual(r.atoCode, pAtoCode));

            if (varResult == null) return varResult;

            return varResult.GetClone();
        }

        /// <summary>
        /// Returns the buffered items themselves, not clones, for every code that
        /// clsFunction.Contains matches against the given text, so more than one code can match. An
        /// empty code returns null.
        /// </summary>
        public async Task<List<AuthObject>> funcGetListItemByKeyAsync(string pAtoCode)
        {

            if (clsFunction.IsEmpty(pAtoCode))
            {
                return null;
            }

            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferListAsync();
            }

            var varList = _clsBufferList.FindAll(r =>
                                      clsFunction.Contains(r.atoCode, pAtoCode));

            if (varList == null) return null;

            return varList.ToList();
        }

        public async Task<List<AuthObject>> funcGetListAsync()
        {
            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferListAsync();
            }

            return _clsBufferList.ToList();
        }

        public async Task<int> funcDeleteAsync(AuthObject pObject)
        {
            int varResult = await funcDeleteByObjectAsync(pObject);

            await funcResetBufferAsync();

            return varResult;
        }

        /// <summary>
        /// Returns the count from the base update, then resets the buffer so the next lookup reads
        /// the saved data.
        /// </summary>
        public async Task<int> funcUpdateAsync(AuthObject pObject)
        {
            int varResult = await funcUpdateByObjectAsync(pObject);

            await funcResetBufferAsync();

            return varResult;
        }

        private List<AuthObject> funcFixActionList(List<AuthObject> pList)
        {
            if (pList == null) return pList;

            List<AuthObject> varList = new List<AuthObject>();

            foreach (var varItem in pList)
            {
                var varClsItem = varItem.GetClone();

                varClsItem.atoActList = funcFixAuthActListItem(varClsItem.atoActList);

                varList.Add(varClsItem);
            }

            return varList;
        }

        /// <summary>
        /// Sets a fixed description on TAG-ASSIGN and saves it. Then, for each profile that has a
        /// TAG-ASSIGN rule but no TAG-SET-ITEM rule, it inserts a TAG-SET-ITEM rule. If
        /// TAG-SET-ITEM is missing, the description has already been saved when the method returns
        /// false.
        /// </summary>
        public async Task<bool> funcFixAuthObject01Async()
        {
            AuthObject varclsAuthTagAssign = await funcGetItemByKeyAsync("TAG-ASSIGN");

            if (varclsAuthTagAssign == null)
            {
                return false;
            }

            varclsAuthTagAssign.atoDesc = "Atribuição de etiquetas por empresas";

            // The update resets the object buffer, so the lookup of TAG-SET-ITEM that follows
            // reloads it.
            await funcUpdateAsync(varclsAuthTagAssign);

            AuthObject varclsAuthTagSetItem = await funcGetItemByKeyAsync("TAG-SET-ITEM");

            if (varclsAuthTagSetItem == null)
            {
                return false;
            }

            clsDataAuthProfile varclsDataAuthProfile = new clsDataAuthProfile();

            List<AuthProfile> varAuthProfileList = await varclsDataAuthProfile.funcGetListAsync();

            clsDataAuthAccess varclsDataAuthAccess = new clsDataAuthAccess();

            foreach (var varProfile in varAuthProfileList)
            {
                // Each insert resets the access buffer, so the lookup for the next profile reloads
                // the rules and sees the rows just added.
                var varLstAuthAccess = await varclsDataAuthAccess.funcGetListByProfileAndObjectAsync(varProfile.pflId, varclsAuthTagAssign.atoCode);
                if (varLstAuthAccess.Count > 0)
                {
                    var varLstAuthAccessCheck = await varclsDataAuthAccess.funcGetListByProfileAndObjectAsync(varProfile.pflId, varclsAuthTagSetItem.atoCode);
                    if (varLstAuthAccessCheck.Count <= 0)
                    {
                        AuthAccess varInsert = new AuthAccess();
                        varInsert.ahaProfile = varProfile.pflId;
                        varInsert.ahaObject = varclsAuthTagSetItem.atoCode;
                        varInsert.ahaActList = varclsAuthTagSetItem.atoActList;
                        varInsert.ahaObjList = "*";
                        // The new rule gets the object's full action list and "*" as its object
                        // list.
                        await varclsDataAuthAccess.funcInsertAsync(varInsert);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Gives every profile that has no ACCESS-REPORT rule one with the object's full action
        /// list and "*". A second run inserts nothing, because each profile then already has a
        /// rule.
        /// </summary>
        public async Task<bool> funcFixAuthObject02Async()
        {
            AuthObject varclsAuthAccessReport = await funcGetItemByKeyAsync("ACCESS-REPORT");

            if (varclsAuthAccessReport == null)
            {
                return false;
            }

            clsDataAuthProfile varclsDataAuthProfile = new clsDataAuthProfile();

            List<AuthProfile> varAuthProfileList = await varclsDataAuthProfile.funcGetListAsync();

            clsDataAuthAccess varclsDataAuthAccess = new clsDataAuthAccess();

            foreach (var varProfile in varAuthProfileList)
            {
                var varLstAuthAccess = await varclsDataAuthAccess.funcGetListByProfileAndObjectAsync(varProfile.pflId, varclsAuthAccessReport.atoCode);
                if (varLstAuthAccess.Count <= 0)
                {
                    AuthAccess varInsert = new AuthAccess();
                    varInsert.ahaProfile = varProfile.pflId;
                    varInsert.ahaObject = varclsAuthAccessReport.atoCode;
                    varInsert.ahaActList = varclsAuthAccessReport.atoActList;
                    varInsert.ahaObjList = "*";
                    await varclsDataAuthAccess.funcInsertAsync(varInsert);
                }
            }

            return true;
        }

        /// <summary>
        /// Uses fixed object codes and never reads the object records. It makes three passes over
        /// all profiles: two fill empty lists and one deletes repeated rules.
        /// </summary>
        public async Task<bool> funcFixAuthObject03Async()
        {
            clsDataAuthAccess varclsDataAuthAccess = new clsDataAuthAccess();

            clsDataAuthProfile varclsDataAuthProfile = new clsDataAuthProfile();

            List<AuthProfile> varAuthProfileList = await varclsDataAuthProfile.funcGetListAsync();

            foreach (var varProfile in varAuthProfileList)
            {
                var varLstAuthAccess = await varclsDataAuthAccess.funcGetListByProfileAndObjectAsync(varProfile.pflId, "ACCESS-REPORT");
                // These are the buffered objects. They are changed here and then saved, and each
                // save resets the buffer, while the loop keeps using the list it already holds.
                foreach (var varAccess in varLstAuthAccess)
                {
                    bool varSave = false;
                    // An empty action list becomes "VIEW" and an empty object list becomes "*".
                    // The row is saved only when at least one of the two was filled.
                    if (clsFunction.IsEmpty(varAccess.ahaActList))
                    {
                        varAccess.ahaActList = "VIEW";
                        varSave = true;
                    }

                    if (clsFunction.IsEmpty(varAccess.ahaObjList))
                    {
                        varAccess.ahaObjList = "*";
                        varSave = true;
                    }

                    if (varSave)
                    {
                        // Saved with funcUpdateAsync, so the row that was read is changed in place.
                        await varclsDataAuthAccess.funcUpdateAsync(varAccess);
                    }
                }
            }

            foreach (var varProfile in varAuthProfileList)
            {
                var varLstAuthAccess = await varclsDataAuthAccess.funcGetListByProfileAndObjectAsync(varProfile.pflId, "TAG-SET-ITEM");
                foreach (var varAccess in varLstAuthAccess)
                {
                    bool varSave = false;
                    // Same pass for TAG-SET-ITEM, except that the default action is "ASSIGN".
                    if (clsFunction.IsEmpty(varAccess.ahaActList))
                    {
                        varAccess.ahaActList = "ASSIGN";
                        varSave = true;
                    }

                    if (clsFunction.IsEmpty(varAccess.ahaObjList))
                    {
                        varAccess.ahaObjList = "*";
                        varSave = true;
                    }

                    if (varSave)
                    {
                        await varclsDataAuthAccess.funcUpdateAsync(varAccess);
                    }
                }
            }

            foreach (var varProfile in varAuthProfileList)
            {
                // Read again after the passes above, since each save reset the access cache.
                var varLstAuthAccess = await varclsDataAuthAccess.funcGetListByProfileAndObjectAsync(varProfile.pflId, "TAG-SET-ITEM");

                // A new AuthAccess serves as the first "previous" row. Only neighbouring rows in
                // buffer order are compared. Example: object lists "*","*","A" delete the second
                // "*", while "*","A","*" delete nothing.
                AuthAccess varLastObject = new AuthAccess();

                foreach (var varAccess in varLstAuthAccess)
                {
                    if (clsFunction.IsEqual(varAccess.ahaObjList, varLastObject.ahaObjList))
                    {
                        await varclsDataAuthAccess.funcDeleteAsync(varAccess);
                    }
                    else
                    {
                        // Only rows that are kept become the new reference, so a run of three
                        // equal rows deletes the second and the third.
                        varLastObject = varAccess.GetClone();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same steps as the second fix, applied to INSCEST-MANAGER: each profile without such a
        /// rule gets one with full actions and "*".
        /// </summary>
        public async Task<bool> funcFixAuthObject04Async()
        {
            AuthObject varclsAuthAccessReport = await funcGetItemByKeyAsync("INSCEST-MANAGER");

            if (varclsAuthAccessReport == null)
            {
                return false;
            }

            clsDataAuthProfile varclsDataAuthProfile = new clsDataAuthProfile();

            List<AuthProfile> varAuthProfileList = await varclsDataAuthProfile.funcGetListAsync();

            clsDataAuthAccess varclsDataAuthAccess = new clsDataAuthAccess();

            foreach (var varProfile in varAuthProfileList)
            {
                var varLstAuthAccess = await varclsDataAuthAccess.funcGetListByProfileAndObjectAsync(varProfile.pflId, varclsAuthAccessReport.atoCode);
                if (varLstAuthAccess.Count <= 0)
                {
                    AuthAccess varInsert = new AuthAccess();
                    varInsert.ahaProfile = varProfile.pflId;
                    varInsert.ahaObject = varclsAuthAccessReport.atoCode;
                    varInsert.ahaActList = varclsAuthAccessReport.atoActList;
                    varInsert.ahaObjList = "*";
                    await varclsDataAuthAccess.funcInsertAsync(varInsert);
                }
            }

            return true;
        }

        /// <summary>
        /// Same steps as the second fix, applied to ACCESS-DOCMODEL.
        /// </summary>
        public async Task<bool> funcFixAuthObject05Async()
        {
            AuthObject varclsAuthAccessReport = await funcGetItemByKeyAsync("ACCESS-DOCMODEL");

            if (varclsAuthAccessReport == null)
            {
                return false;
            }

            clsDataAuthProfile varclsDataAuthProfile = new clsDataAuthProfile();

            List<AuthProfile> varAuthProfileList = await varclsDataAuthProfile.funcGetListAsync();

            clsDataAuthAccess varclsDataAuthAccess = new clsDataAuthAccess();

            foreach (var varProfile in varAuthProfileList)
            {
                var varLstAuthAccess = await varclsDataAuthAccess.funcGetListByProfileAndObjectAsync(varProfile.pflId, varclsAuthAccessReport.atoCode);
                if (varLstAuthAccess.Count <= 0)
                {
                    AuthAccess varInsert = new AuthAccess();
                    varInsert.ahaProfile = varProfile.pflId;
                    varInsert.ahaObject = varclsAuthAccessReport.atoCode;
                    varInsert.ahaActList = varclsAuthAccessReport.atoActList;
                    varInsert.ahaObjList = "*";
                    await varclsDataAuthAccess.funcInsertAsync(varInsert);
                }
            }

            return true;
        }

        /// <summary>
        /// For ACCESS-REPORT rules whose object list has no "*" and no TabDocJump but does have
        /// TabDocOut, it appends TabDocJump. Example: "TabDocOut" becomes "TabDocOut#TabDocJump".
        /// </summary>
        public async Task<bool> funcFixAuthObject06Async()
        {
            AuthObject varclsAuthDocOut = await funcGetItemByKeyAsync("ACCESS-REPORT");

            if (varclsAuthDocOut == null)
            {
                return false;
            }

            clsDataAuthProfile varclsDataAuthProfile = new clsDataAuthProfile();

            List<AuthProfile> varAuthProfileList = await varclsDataAuthProfile.funcGetListAsync();

            clsDataAuthAccess varclsDataAuthAccess = new clsDataAuthAccess();

            foreach (var varProfile in varAuthProfileList)
            {
                var varLstAuthAccess = await varclsDataAuthAccess.funcGetListByProfileAndObjectAsync(varProfile.pflId, varclsAuthDocOut.atoCode);

                foreach (var varAccess in varLstAuthAccess)
                {
                    if (!clsFunction.Contains(varAccess.ahaObjList, "*") &&
                        !clsFunction.Contains(varAccess.ahaObjList, "TabDocJump", true) &&
                        clsFunction.Contains(varAccess.ahaObjList, "TabDocOut", true)
                        )
                    {
                        varAccess.ahaObjList += "#TabDocJump";
                        // Example: a trailing separator in "TabDocOut#" first gives
                        // "TabDocOut##TabDocJump", and Replace turns it into
                        // "TabDocOut#TabDocJump".
                        varAccess.ahaObjList = varAccess.ahaObjList.Replace("##", "#");
                        await varclsDataAuthAccess.funcUpdateAsync(varAccess);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same pattern for MANIFEST-MANAGER: rules that contain "610110" but neither "*" nor
        /// "610111" get "#610111" appended.
        /// </summary>
        public async Task<bool> funcFixAuthObject07Async()
        {
            AuthObject varclsAuthDocOut = await funcGetItemByKeyAsync("MANIFEST-MANAGER");

            if (varclsAuthDocOut == null)
            {
                return false;
            }

            clsDataAuthProfile varclsDataAuthProfile = new clsDataAuthProfile();

            List<AuthProfile> varAuthProfileList = await varclsDataAuthProfile.funcGetListAsync();

            clsDataAuthAccess varclsDataAuthAccess = new clsDataAuthAccess();

            foreach (var varProfile in varAuthProfileList)
            {
                var varLstAuthAccess = await varclsDataAuthAccess.funcGetListByProfileAndObjectAsync(varProfile.pflId, varclsAuthDocOut.atoCode);

                foreach (var varAccess in varLstAuthAccess)
                {
                    if (!clsFunction.Contains(varAccess.ahaObjList, "*") &&
                        !clsFunction.Contains(varAccess.ahaObjList, "610111", true) &&
                        clsFunction.Contains(varAccess.ahaObjList, "610110", true)
                        )
                    {
                        varAccess.ahaObjList += "#610111";
                        varAccess.ahaObjList = varAccess.ahaObjList.Replace("##", "#");
                        await varclsDataAuthAccess.funcUpdateAsync(varAccess);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Appends ADMIN to every TASK-MANAGER rule whose object list has neither "*" nor "ADMIN".
        /// Rules that already have either one are left alone.
        /// </summary>
        public async Task<bool> funcFixAuthObject08Async()
        {
            AuthObject varclsAuthDocOut = await funcGetItemByKeyAsync("TASK-MANAGER");

            if (varclsAuthDocOut == null)
            {
                return false;
            }

            clsDataAuthProfile varclsDataAuthProfile = new clsDataAuthProfile();

            List<AuthProfile> varAuthProfileList = await varclsDataAuthProfile.funcGetListAsync();

            clsDataAuthAccess varclsDataAuthAccess = new clsDataAuthAccess();

            foreach (var varProfile in varAuthProfileList)
            {
                var varLstAuthAccess = await varclsDataAuthAccess.funcGetListByProfileAndObjectAsync(varProfile.pflId, varclsAuthDocOut.atoCode);

                foreach (var varAccess in varLstAuthAccess)
                {
                    if (!clsFunction.Contains(varAccess.ahaObjList, "*") &&
                        !clsFunction.Contains(varAccess.ahaObjList, "ADMIN", true)
                        )
                    {
                        varAccess.ahaObjList += "#ADMIN";
                        // An empty list becomes "#ADMIN", because Replace only collapses a doubled
                        // "#". The empty token left before it is dropped when funcGetAhaObjList
                        // splits the list.
                        varAccess.ahaObjList = varAccess.ahaObjList.Replace("##", "#");
                        await varclsDataAuthAccess.funcUpdateAsync(varAccess);
                    }
                }
            }

            return true;
        }
    }
}
