/*
 * Keeps a process-wide cache of CertAlert records in front of the database and reads and writes
 * them through the base data-access methods. Lookups check the static buffer first and fall back
 * to a filtered query. Inserts and updates write to the database first and then refresh the
 * buffer. Every buffer change builds a new list under a single-slot semaphore and swaps it in, so
 * a reader holding the old list keeps a stable copy. The four property attributes at the top are
 * empty markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Dapper;

using MySql.Data.MySqlClient;

using util.fiscal.io;

namespace data.fiscal.io
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
    sealed class AppFieldAttribute : Attribute
    {
        public AppFieldAttribute() {}
    }

    /***************************************************************************************************/
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
    sealed class EvtFieldAttribute : Attribute
    {
        public EvtFieldAttribute() {}
    }

    /***************************************************************************************************/
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
    sealed class LogFieldAttribute : Attribute
    {
        public LogFieldAttribute() { }
    }

    /***************************************************************************************************/
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
    sealed class LogUserAttribute : Attribute
    {
        public LogUserAttribute() { }
    }

    /***************************************************************************************************/
    public class clsDataCertAlert : clsAbsDataAccess<CertAlert>
    {

        /// <summary>
        /// Static, so every instance shares it. It is replaced as a whole rather than changed in
        /// place, and the lookups in this class enumerate it without taking the semaphore.
        /// </summary>
        private static List<CertAlert> _clsBufferList = new List<CertAlert>();
        /// <summary>
        /// Allows one holder at a time and guards only the copy-and-swap of _clsBufferList, not the
        /// database calls.
        /// </summary>
        private static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// May be null after construction. funcInsertAsync fills it from the default configuration
        /// on first use, while funcGetItemByKeyAsync loads that configuration without storing it.
        /// </summary>
        private Configuration _clsConfig;
        private clsDataObjectSync _clsDataSync = new clsDataObjectSync();
        private clsDataConfig _clsDataConfig = new clsDataConfig();

        /***************************************************************************************************/
        public clsDataCertAlert(Configuration pclsConfig)
        {
            _clsConfig = pclsConfig;
        }

        /**********************************************************************************************************/
        public async Task<Boolean> funcResetBufferAsync()
        {
            try
            {
                await _semaphore.WaitAsync();

                // A new empty list is assigned instead of clearing the old one, so a lookup
                // already enumerating the previous list is not disturbed.
                _clsBufferList = new List<CertAlert>();
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }

        /***************************************************************************************************/
        private CertAlert funcGetClone(CertAlert pObject)
        {
            // A null passes through unchanged, so callers can clone a lookup result without
            // checking it first.
            if (pObject == null)
            {
                return pObject;
            }

            return pObject.GetClone();
        }

        /**********************************************************************************************************/
        public async Task<CertAlert> funcGetItemByKeyAsync(String pCrtSerial, String pAlertType)
        {
            // A missing serial ends the lookup with null before any configuration or database
            // access.
            if (clsFunction.IsEmpty(pCrtSerial))
            {
                return null;
            }

            // The profile ID scopes both the buffer match and the query. With no instance
            // configuration, the default one is loaded on each call.
            Configuration varConfig = _clsConfig ?? await _clsDataConfig.funcGetItemByKeyAsync("", true);
            if (varConfig == null)
            {
                return null;
            }

            // A hit must match serial, profile and alert type. The caller gets a clone, so editing
            // it cannot alter the cached entry.
            CertAlert varObject = _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.CrtSerial, pCrtSerial) && clsFunction.IsEqual(r.Profile, varConfig.ID) && clsFunction.IsEqual(r.AlertType, pAlertType));
            if (varObject != null)
            {
                return funcGetClone(varObject);
            }

            // Single quotes in the serial and alert type are doubled before going into the SQL
            // text; a serial O'1 becomes 'O''1'. A null alert type is matched as an empty string.
            String varFilter = "Profile = '" + varConfig.ID + "' AND CrtSerial = '" + pCrtSerial.Replace("'", "''") + "' AND AlertType ='" + (pAlertType ?? "").Replace("'", "''") + "'";
            List<CertAlert> varObjectList = await funcGetByFilterAsync(varFilter);

            // Only the first row is used if the filter matches several.
            varObject = varObjectList.FirstOrDefault();
            if (varObject == null)
            {
                return null;
            }

            // The buffer receives its own clone, while the caller gets the object read from the
            // database.
            await funcSetBufferAsync(varObject);

            return varObject;
        }

        /**********************************************************************************************************/
        public async Task<CertAlert> funcInsertAsync(CertAlert pObject)
        {
            // Loaded once and kept in the field for later calls.
            if (_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);
            }

            // The profile is always overwritten with the current configuration ID, whatever the
            // caller set.
            pObject.Profile = _clsConfig.ID;

            // The database insert runs before the buffer is touched, so an insert that throws
            // leaves the cache unchanged.
            await funcInsertByObjectAsync(pObject);
            await funcSetBufferAsync(pObject);

            return pObject;
        }

        /**********************************************************************************************************/
        public async Task<CertAlert> funcUpdateAsync(CertAlert pObject)
        {
            // The previous state is looked up only in the buffer, by serial alone, without profile
            // or alert type.
            CertAlert varObjectOld = _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.CrtSerial, pObject.CrtSerial));
            if (varObjectOld == null)
            {
                // With no cached entry, a blank CertAlert stands in as the old state, so any
                // populated object counts as changed and goes to the update.
                varObjectOld = new CertAlert();
            }

            // Verificar se existe alguma alteração
            if (funcIsEqual(typeof(CertAlert), pObject, varObjectOld))
            {
                // When no field differs, nothing is written and the buffer is left as is; the
                // caller's own object is returned.
                return pObject;
            }

            // The old object is passed along with the new one to funcUpdateByObjectAsync. After
            // the write, the buffer gets a clone of the new state.
            await funcUpdateByObjectAsync(pObject, varObjectOld);
            await funcSetBufferAsync(pObject);

            // reseta o objeto que esta no cache
            return pObject;
        }

        /***************************************************************************************************/
        private async Task<Boolean> funcSetBufferAsync(CertAlert pclsObject, Boolean pDelete = false)
        {
            // A null object is a no-op that still reports success.
            if (pclsObject == null)
            {
                return true;
            }
            // Cloning first means later edits to the caller's object never reach the cache.
            pclsObject = funcGetClone(pclsObject);

            try
            {
                await _semaphore.WaitAsync();

                // Working on a copy keeps the shared list unchanged until the swap at the end.
                List<CertAlert> varList = _clsBufferList.ToList();

                if (pDelete)
                {
                    // Delete removes every entry with that serial, whatever its profile or alert
                    // type.
                    varList.RemoveAll(r => clsFunction.IsEqual(r.CrtSerial, pclsObject.CrtSerial));
                }
                else
                {
                    CertAlert varObject = varList.FirstOrDefault(r => clsFunction.IsEqual(r.CrtSerial, pclsObject.CrtSerial));

                    if (varObject != null)
                    {
                        // The replacement keeps the old position. In [A, B, C], replacing B gives
                        // index 1; the list shrinks to [A, C] and the new B is inserted at 1.
                        // Replacing C gives index 2, which equals the new count 2, so C is
                        // appended.
                        int index = varList.IndexOf(varObject);
                        varList.RemoveAt(index);

                        try
                        {
                            if (index == varList.Count)
                            {
                                varList.Add(pclsObject);
                            }
                            else
                            {
                                varList.Insert(index, pclsObject);
                            }
                        }
                        catch
                        {
                            // If the insert throws, the object is appended instead. The error is
                            // rethrown only when clsFunction.IsAdmin is set, and that rethrow
                            // skips the swap, so the buffer keeps its old contents.
                            varList.Add(pclsObject);

                            if (clsFunction.IsAdmin)
                            {
                                throw;
                            }
                        }
                    }
                    else
                    {
                        // Objects whose serial is not yet cached are appended.
                        varList.Add(pclsObject);
                    }
                }

                // Assigning a fresh copy publishes the whole change in one reference write.
                _clsBufferList = varList.ToList();
            }
            finally
            {
                _semaphore.Release();
            }

            // Always true; failures surface only as exceptions.
            return true;
        }

    }
}
