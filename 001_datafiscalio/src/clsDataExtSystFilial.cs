/*
 * Reads and writes the rows that link an external system (ExtSystId) to a filial (FilialId). Each
 * lookup builds a SQL filter string, doubles single quotes in the values and hands the filter to
 * the inherited clsAbsDataAccess methods. funcGetActiveListAsync and funcIsActiveByFilialAsync use
 * the same rule for whether a system applies to a filial: a non-empty ForAllCompanies value counts
 * for every filial, and otherwise a link row must exist. The class keeps no state of its own.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataExtSystFilial:clsAbsDataAccess<ExtSystFilial>
    {
        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted literal, e.g. a'b becomes
        /// a''b; null is returned unchanged and concatenates as empty text.
        /// </summary>
        private static string funcSqlText(string pValue)
        {
            return pValue == null ? pValue : pValue.Replace("'", "''");
        }

        public async Task<ExtSystFilial> funcGetItemByKeyAsync(string pExtSyst, string pFilial)
        {
            string varSqlFilter = "ExtSystId = '" + funcSqlText(pExtSyst) + "'";
            varSqlFilter += " and FilialId = '" + funcSqlText(pFilial) + "'";
            // The two columns together act as the key, so FirstOrDefault yields null when no link
            // row matches.
            return (await this.funcGetByFilterAsync(varSqlFilter)).FirstOrDefault();
        }

        public async Task<List<ExtSystFilial>> funcGetListByExtSystAsync(string pExtSyst)
        {
            string varSqlFilter = "ExtSystId = '" + funcSqlText(pExtSyst) + "'";
            return await this.funcGetByFilterAsync(varSqlFilter);
        }

        public async Task<List<ExtSystFilial>> funcGetListByFilialAsync(string pFilial)
        {
            string varSqlFilter = "FilialId = '" + funcSqlText(pFilial) + "'";
            return await this.funcGetByFilterAsync(varSqlFilter);
        }

        public async Task<List<ExtSyst>> funcGetActiveListAsync(string pFilial)
        {
            clsDataExtSyst varclsDataExtSyst = new clsDataExtSyst();
            List<ExtSyst> varExtSyst_Active = new List<ExtSyst>();

            // Every external system is loaded, and the filial rule is then applied to each one in
            // memory.
            List<ExtSyst> varExtSyst_List = await varclsDataExtSyst.funcGetListAsync();
            if(varExtSyst_List == null)
            {
                // A null list from the base gives an empty result, never null.
                return varExtSyst_Active;
            }

            foreach(var varExtSyst in varExtSyst_List)
            {
                if(string.IsNullOrEmpty(varExtSyst.ForAllCompanies) == false)
                {
                    varExtSyst_Active.Add(varExtSyst);
                    continue;
                }

                // A system without the all-companies flag needs a link row for this filial. When
                // the link is found, the system is read again by the link's ExtSystId and that
                // copy is added, so each such system can cost two more queries.
                ExtSystFilial varExtSystFilial = await this.funcGetItemByKeyAsync(varExtSyst.ID, pFilial);
                if(varExtSystFilial != null)
                {
                    ExtSyst varExtSyst_Return = await varclsDataExtSyst.funcGetItemByKeyAsync(varExtSystFilial.ExtSystId);
                    if(varExtSyst_Return != null)
                    {
                        varExtSyst_Active.Add(varExtSyst_Return);
                    }
                }
            }
            return varExtSyst_Active;
        }

        public async Task<bool> funcIsActiveByFilialAsync(ExtSyst pclsExtSyst, string pFilial)
        {
            // Any non-empty value, e.g. "X", makes the system active without reading the link
            // table.
            if(string.IsNullOrEmpty(pclsExtSyst.ForAllCompanies) == false)
            {
                return true;
            }

            // Unlike funcGetActiveListAsync, the system is not read again; only the presence of
            // the link row is checked.
            ExtSystFilial varItemDB = await this.funcGetItemByKeyAsync(pclsExtSyst.ID, pFilial);
            if(varItemDB is null)
            {
                return false;
            }
            return true;
        }

        public async Task<int> funcInsertAsync(ExtSystFilial pObject)
        {
            return await this.funcInsertByObjectAsync(pObject, false);
        }

        public async Task<int> funcUpdateAsync(ExtSystFilial pObject)
        {
            // No buffer is passed and user fields are not logged.
            return await this.funcUpdateByObjectAsync(pObject, pBuffer: null, pLogUserFields: false);
        }

        public async Task<int> funcDeleteAsync(ExtSystFilial pObject)
        {
            return await this.funcDeleteByObjectAsync(pObject);
        }

        public async Task<int> funcDeleteByExtSysAsync(string pExtSyst)
        {
            // Removes the link rows of one external system across every filial; the base returns
            // the count.
            string varSqlFilter = "ExtSystId = '" + funcSqlText(pExtSyst) + "'";
            return await this.funcDeleteByFilterAsync(varSqlFilter);
        }
    }
}
