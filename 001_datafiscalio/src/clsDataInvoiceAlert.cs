/*
 * Caches InvoiceAlert records in front of the base class's filter, insert and update calls, in a
 * static list shared by every instance and guarded by a one-slot semaphore. Key lookups check the
 * cache first, then fall back to a filtered query and cache a clone of what they find. Inserts and
 * updates write to storage first, then put a clone in the cache in place of any entry with the
 * same InvId. Lookups match on profile, invoice and alert type, but replacing and comparing match
 * on InvId alone. Writers build a new list and swap it in, so readers that skip the semaphore
 * still enumerate a complete list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using util.fiscal.io;
using System.Threading.Tasks;

namespace data.fiscal.io
{
    public class clsDataInvoiceAlert : clsAbsDataAccess<InvoiceAlert>
    {
        /// <summary>
        /// Entries are never changed in place; every change publishes a new list, which key lookups
        /// read without taking the semaphore.
        /// </summary>
        private static List<InvoiceAlert> _clsBufferList = new List<InvoiceAlert>();
        /// <summary>
        /// One holder at a time; only the reset and buffer writes take it.
        /// </summary>
        private static SemaphoreSlim _semaphore = new SemaphoreSlim(1,1);

        /// <summary>
        /// Source of the profile for inserts; it may be null, and funcInsertAsync then loads it on
        /// first use.
        /// </summary>
        private Configuration _clsConfig;
        private clsDataConfig _clsDataConfig = new clsDataConfig();

        public clsDataInvoiceAlert(Configuration pclsConfig)
        {
            this._clsConfig = pclsConfig;
        }

        public async Task<bool> funcResetBufferAsync()
        {
            try
            {
                await _semaphore.WaitAsync();
                // Replaces the list instead of clearing it, so a lookup already enumerating the
                // old list finishes on that list.
                _clsBufferList = new List<InvoiceAlert>();
            }
            finally
            {
                _semaphore.Release();
            }
            return true;
        }
        
        /// <summary>Returns a clone of the object</summary>
        ///<param name="pObject">Object to be cloned</param>
        private InvoiceAlert funcGetClone(InvoiceAlert pObject)
        {
            // Null passes through, so a missing result can be cloned without a separate check.
            if (pObject == null)
            {
                return pObject;
            }

            return pObject.GetClone();
        }

        /// <summary>Doubles single quotes so the value stays inside its literal</summary>
        private static string funcEscape(string pValue)
        {
            // Example: O'Neil becomes O''Neil, so the value cannot close the filter literal early.
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        /// <summary>Get an entity by key</summary>
        public async Task<InvoiceAlert> funcGetItemByKeyAsync(string pInvId, string pAlertType)
        {
            // An empty invoice id returns null before any configuration load or query.
            if (clsFunction.IsEmpty(pInvId))
            {
                return null;
            }

            // The configuration is reloaded on every call, and its ID is the profile that scopes
            // both the cache match and the query; without a configuration there is no result.
            Configuration varConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);
            if (varConfig == null)
            {
                return null;
            }


            //Checks in buffer first
            InvoiceAlert varObject = _clsBufferList.Where(r => clsFunction.IsEqual(r.InvId, pInvId) && clsFunction.IsEqual(r.Profile, varConfig.ID) && clsFunction.IsEqual(r.AlertType, pAlertType)).FirstOrDefault();
            // A hit needs invoice, profile and alert type to match, and a clone is returned so the
            // caller cannot change the cached entry.
            if (varObject != null)
            {
                return funcGetClone(varObject);
            }

            //If there isn't an item in the buffer, tries to get from base.
            string pFilter = "Profile = '" + funcEscape(varConfig.ID) + "' AND InvId = '" + funcEscape(pInvId) + "' AND AlertType ='" + funcEscape(pAlertType) + "'";

            List<InvoiceAlert> varList = await funcGetByFilterAsync(pFilter, "", 0L, 0L, null);
            // Only the first matching row is used.
            varObject = varList.FirstOrDefault();
            if (varObject == null)
            {
                return null;
            }

            // A clone of the fetched object is cached, so later edits by the caller do not reach
            // the cached copy.
            await funcSetBufferAsync(funcGetClone(varObject), false);

            // The caller gets the fetched object itself, while the cache holds a separate clone.
            return varObject;
        }

        /// <summary>Insert an item</summary>
        /// <param name="pObject">Object to be inserted</param>
        public async Task<InvoiceAlert> funcInsertAsync(InvoiceAlert pObject)
        {
            // The constructor may have received null; the configuration is then loaded once and
            // kept for later inserts.
            if (this._clsConfig == null)
            {
                this._clsConfig = await this._clsDataConfig.funcGetItemByKeyAsync("", true);
            }

            // Overwrites any profile the caller set with the configuration ID before writing.
            pObject.Profile = this._clsConfig.ID;
            await funcInsertByObjectAsync(pObject, false);

            await funcSetBufferAsync(funcGetClone(pObject), false);

            return pObject;
        }

        /// <summary>Update an object in the base</summary>
        /// <param name="pObject">Object to be updated</param>
        public async Task<InvoiceAlert> funcUpdateAsync(InvoiceAlert pObject)
        {
            // The baseline is looked up by InvId alone, ignoring profile and alert type, so when
            // one invoice has several cached alerts the first one is used.
            InvoiceAlert varObject = _clsBufferList.Where(r => clsFunction.IsEqual(r.InvId, pObject.InvId)).FirstOrDefault();
            if (varObject == null)
            {
                // With no cached baseline, an empty alert is compared against, so every field that
                // is set counts as modified.
                varObject = new InvoiceAlert();
            }

            //Checks if anything  has been modified
            if (funcIsEqual(typeof(InvoiceAlert), pObject, varObject))
            {
                // Nothing differs from the baseline, so nothing is written and the buffer is left
                // as it is.
                return pObject;
            }

            //Updates only what was modified
            await funcUpdateByObjectAsync(pObject, varObject, false);

            //Inserts object on buffer
            await funcSetBufferAsync(funcGetClone(pObject), false);

            return pObject;
        }

        /// <summary>Set an object in the buffer</summary>
        /// <param name="pclsObject">Object to be set</param>
        /// <param name="pDelete">Indicates if must delete from buffer</param>
        private async Task<bool> funcSetBufferAsync(InvoiceAlert pclsObject, bool pDelete)
        {
            // Null does nothing and still reports success.
            if (pclsObject == null)
            {
                return true;
            }

            try
            {
                await _semaphore.WaitAsync();

                // The changes go to a copy, so the live list that unlocked readers may be
                // enumerating is never mutated.
                List<InvoiceAlert> varBuffer = _clsBufferList.ToList();

                if (pDelete)
                {
                    // Removes every entry with this InvId, whatever its alert type.
                    varBuffer.RemoveAll(r => clsFunction.IsEqual(r.InvId, pclsObject.InvId));
                }
                else
                {
                    //Gets previous item (if exists)
                    InvoiceAlert varObject = varBuffer.Where(r => clsFunction.IsEqual(r.InvId, pclsObject.InvId)).FirstOrDefault();
                    if (varObject != null)
                    {
                        // The replacement keeps the old position. Example: with 3 entries and the
                        // match at index 2, RemoveAt leaves 2 entries, index equals Count, and Add
                        // puts the new item back in slot 2.
                        int varIndex = varBuffer.IndexOf(varObject);
                        varBuffer.RemoveAt(varIndex);

                        try
                        {
                            if (varIndex == varBuffer.Count)
                            {
                                varBuffer.Add(pclsObject);
                            }
                            else
                            {
                                varBuffer.Insert(varIndex, pclsObject);
                            }
                        }
                        catch
                        {
                            // On failure the item is still appended; when clsFunction.IsAdmin
                            // holds, the exception is then rethrown and the copy is never
                            // published.
                            varBuffer.Add(pclsObject);
                            if (clsFunction.IsAdmin)
                            {
                                throw;
                            }
                        }
                    }
                    else
                    {
                        varBuffer.Add(pclsObject);
                    }
                }

                // Publishes by swapping the reference while the semaphore is still held.
                _clsBufferList = varBuffer.ToList();
            }
            finally
            {
                _semaphore.Release();
            }
            return true;
        }
    }
}
