/*
 * Reads and writes MeaDownItem rows scoped by the Profile column. Every read filter and every
 * total includes Profile equal to the configuration ID, and inserts and updates overwrite the
 * object's Profile with that ID before writing. The configuration comes from the constructor or,
 * when it is null, is loaded through clsDataConfig.funcGetItemByKeyAsync("", true) on the first
 * call that needs it and is then reused by this instance. The scoped funcGetListAsync builds its
 * filter from a clsEvtEscope download scope. Deletes pass the object or list straight to the base
 * without touching Profile.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataMeaDownItem:clsAbsDataAccess<MeaDownItem>
    {
        /// <summary>
        /// Holds the profile source for this instance; once set, every later query uses the same
        /// ID.
        /// </summary>
        private Configuration _clsConfig = null;
        /// <summary>
        /// Sort column for the parameterless list and for the per-header list.
        /// </summary>
        private string _DefaultSort = "mdiId";

        private clsDataConfig _clsDataConfig = new clsDataConfig();

        public clsDataMeaDownItem(Configuration pclsConfig)
        {
            _clsConfig = pclsConfig;
        }

        private static string funcSqlText(string pValue)
        {
            return pValue == null ? pValue : pValue.Replace("'", "''");
        }

        public async Task<MeaDownItem> funcGetItemByKeyAsync(string pCode)
        {
            if(_clsConfig == null)
            {
                // Loaded lazily, so a null constructor argument only defers the configuration read
                // to the first call.
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("",true);
            }

            string varSqlFilter = "Profile = '" + _clsConfig.ID + "' AND mdiId = '" + funcSqlText(pCode) + "'";
            return (await this.funcGetByFilterAsync(varSqlFilter)).FirstOrDefault();
        }
        /// <summary>
        /// Retornar os itens conforme escopo de download
        /// </summary>
        public async Task<List<MeaDownItem>> funcGetListAsync(clsEvtEscope pclsInput)
        {
            if(_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);
            }

            // Profile.ID is concatenated as is; only the caller-supplied values go through
            // funcSqlText.
            string varSqlFilter = "Profile = '" + _clsConfig.ID + "' ";
            // A blank or NULL MdiDcType acts as a wildcard that matches every document type.
            varSqlFilter += " AND ( MdiDcType = '" + funcSqlText(pclsInput.DcType) + "' OR MdiDcType = '' OR MdiDcType IS NULL )";
            // Items with source 'AN', blank or NULL match any requested source.
            varSqlFilter += " AND ( MdiSource = '" + funcSqlText(pclsInput.Source) + "' OR MdiSource = 'AN' OR MdiSource = '' OR MdiSource IS NULL )";

            // This writes back into the caller's object: a null CerType becomes empty so that
            // Equals cannot throw.
            if(string.IsNullOrEmpty(pclsInput.CerType))
            {
                pclsInput.CerType = string.Empty;
            }
            // Only "A3" adds a restriction; any other certificate type matches items whatever
            // their MdiCertA3 is.
            if(pclsInput.CerType.Equals("A3"))
            {
                varSqlFilter += " AND MdiCertA3 = 'X'";
            }

            if(clsFunction.IsEmpty(pclsInput.HasVal))
            {
                // Also written back into the input, so after the call the caller's scope reads
                // HasVal = "Y".
                pclsInput.HasVal = "Y";
            }
            varSqlFilter += " AND MdiHasVal = '" + funcSqlText(pclsInput.HasVal) + "'";

            // The flag splits items into two sets: true keeps only items marked 'X', and false
            // keeps only blank or NULL ones. Example scope DcType "D1", Source "S1", CerType null,
            // HasVal null, OnScan false yields Profile, DcType in ("D1", blank), Source in ("S1",
            // "AN", blank), MdiHasVal 'Y' and MdiOnScan blank.
            if(pclsInput.OnScan)
            {
                varSqlFilter += " AND MdiOnScan = 'X'";
            }
            else
            {
                varSqlFilter += " AND ( MdiOnScan = '' OR MdiOnScan IS NULL )";
            }

            return await this.funcGetByFilterAsync(varSqlFilter);
        }

        /// <summary>
        /// Verificar se o registro existe no DB
        /// </summary>
        public async Task<bool> funcExistAsync(string pFeatId)
        {
            // Existence is checked within the current profile only.
            MeaDownItem varObj = await this.funcGetItemByKeyAsync(pFeatId);
            if(varObj != null)
            {
                return true;
            }
            return false;
        }

        public async Task<List<MeaDownItem>> funcGetListAsync()
        {
            if(_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("",true);
            }

            string varSqlFilter = "Profile = '" + _clsConfig.ID + "'";
            // The base already returns MeaDownItem, so the Cast only copies into a new list.
            return (await this.funcGetByFilterAsync(varSqlFilter, _DefaultSort)).Cast<MeaDownItem>().ToList();
        }

        public async Task<List<MeaDownItem>> funcGetListByHeaderAsync(string pCode)
        {
            if(_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("",true);
            }

            // Items of one header (MdhId), sorted by mdiId.
            string varSqlFilter = "Profile = '" + _clsConfig.ID + "' AND MdhId = '" + funcSqlText(pCode) + "'";
            return await this.funcGetByFilterAsync(varSqlFilter, _DefaultSort);
        }
        public async Task<int> funcInsertAsync(MeaDownItem pObject)
        {
            if(_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("",true);
            }
            // The caller's Profile is overwritten, so an item is always stored under this
            // instance's profile.
            pObject.Profile = _clsConfig.ID;
            return await this.funcInsertByObjectAsync(pObject, false);
        }
        public async Task<int> funcInsertByListAsync(List<MeaDownItem> pObjList)
        {
            if(_clsConfig == null)
            {
                // Loads the configuration through a new clsDataConfig instead of the field, using
                // the same arguments.
                _clsConfig = await new clsDataConfig().funcGetItemByKeyAsync("", true);
            }
            foreach(MeaDownItem varobjUpdate in pObjList)
            {
                // Every item in the list is stamped before the single bulk insert.
                varobjUpdate.Profile = _clsConfig.ID;
            }
            return await this.funcInsertByObjectListAsync(pObjList, false);
        }

        public async Task<int> funcUpdateAsync(MeaDownItem pObject)
        {
            if(_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("",true);
            }
            pObject.Profile = _clsConfig.ID;
            return await this.funcUpdateByObjectAsync(pObject, pBuffer: null, pLogUserFields: false);
        }

        public async Task<int> funcUpdateByListAsync(List<MeaDownItem> pObjList)
        {
            if(_clsConfig == null)
            {
                _clsConfig = await new clsDataConfig().funcGetItemByKeyAsync("", true);
            }
            foreach(MeaDownItem varobjUpdate in pObjList)
            {
                // Same stamping as the insert, so updated rows cannot move to another profile.
                varobjUpdate.Profile = _clsConfig.ID;
            }
            return await this.funcUpdateByObjectListAsync(pObjList, false);
        }
        public async Task<int> funcDeleteAsync(MeaDownItem pObject)
        {
            // The row is chosen by the base from the object, not by Profile.
            return await this.funcDeleteByObjectAsync(pObject);
        }
        public async Task<int> funcDeleteByListAsync(List<MeaDownItem> pObjList)
        {
            return await this.funcDeleteByObjectListAsync(pObjList);
        }
        public async Task<long> funcGetTotalAsync()
        {
            if(_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("",true);
            }

            string varSqlFilter = "Profile = '" + _clsConfig.ID + "'";
            // Counts every item of the current profile.
            return await this.funcGetAbsTotalAsync(varSqlFilter ,"");
        }
        public async Task<long> funcGetTotalByHeaderAsync(string pCode)
        {
            if(_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("",true);
            }

            string varSqlFilter = "Profile = '" + _clsConfig.ID + "' AND MdhId = '" + funcSqlText(pCode) + "'";
            // Counts the items of one header within the profile.
            return await this.funcGetAbsTotalAsync(varSqlFilter ,"");
        }

        #region Sub Classes
        /// <summary>
        /// Download scope read by the scoped funcGetListAsync. That method fills in CerType and
        /// HasVal when they are empty, and this class never reads IdxKey or Quantity.
        /// </summary>
        public class clsEvtEscope
        {
            public string IdxKey { get; set; }
            public string DcType { get; set; }
            public string Source { get; set; }
            public string HasVal { get; set; }
            public string CerType { get; set; }

            public bool OnScan { get; set; }
            public long Quantity { get; set; }
        }
        #endregion
    }
}
