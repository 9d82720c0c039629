/*
 * Reads and writes alert rows for one configuration profile through the generic base access class.
 * Every method except delete first makes sure a configuration is present, loading the default one
 * when the constructor was given null. It then either builds a filter on that configuration's ID
 * or stamps the ID onto the object, so lookups, lists and totals only see rows of that profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataAlert : clsAbsDataAccess<Alert>
    {
        #region variable

        private Configuration _clsConfig;

        private clsDataConfig _clsDataConfig = new clsDataConfig();
        #endregion

        #region const
        /// <summary>
        /// A null configuration is allowed here; the first call that needs one loads it and keeps
        /// it in the field for later calls.
        /// </summary>
        public clsDataAlert(Configuration pclsConfig) : base()
        {
            _clsConfig = pclsConfig;
        }

        #endregion

        #region functions zalnolix public

        public async Task<Alert> funcGetItemByKeyAsync(string pCndId)
        {
            if(_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);
            }

            // Single quotes in the key are doubled, so a key like a'b becomes a''b inside the
            // quoted literal.
            string varFilter = "Profile = '" + _clsConfig.ID + "' AND CndId = '" + (pCndId ?? string.Empty).Replace("'", "''") + "'";

            var varResul = await funcGetByFilterAsync(varFilter);

            return varResul.FirstOrDefault();
        }

        public async Task<List<Alert>> funcGetListAsync()
        {
            if (_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);
            }

            string varFilter = "Profile = '" + _clsConfig.ID + "'";

            var varResul = await funcGetByFilterAsync(varFilter);

            return varResul;
        }

        public async Task<bool> funcExistAsync(string pCndId)
        {
            if (await funcGetItemByKeyAsync(pCndId) != null)
            {
                return true;
            }

            return false;
        }

        public async Task<int> funcInsertAsync(Alert pObject)
        {
            if (_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);
            }

            // The profile is overwritten before the insert, so a Profile value set by the caller
            // is never stored.
            pObject.Profile = _clsConfig.ID;

            return await funcInsertByObjectAsync(pObject, false);
        }

        public async Task<int> funcUpdateAsync(Alert pObject)
        {
            if (_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);
            }

            pObject.Profile = _clsConfig.ID;

            return await funcUpdateByObjectAsync(pObject, null, false);
        }

        public async Task<int> funcDeleteAsync(Alert pObject)
        {
            // Delete needs no configuration; the row is chosen from the object passed in.
            return await funcDeleteByObjectAsync(pObject);
        }

        public async Task<long> funcGetTotalAsync()
        {
            if (_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);
            }

            string varFilter = "Profile = '" + _clsConfig.ID + "'";

            return await funcGetAbsTotalAsync(varFilter);
        }

        #endregion

    }
}
