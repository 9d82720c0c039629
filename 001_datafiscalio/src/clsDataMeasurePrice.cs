/*
 * Reads and writes MeasurePrice rows scoped by the Profile column. The configuration comes from
 * the constructor or is loaded lazily through clsDataConfig on the first call that needs it and is
 * then cached. The clsPriceInput lookup picks one price row for a measure: it tries rows of the
 * given download headers, falls back to rows without a header, keeps rows whose plan ceiling
 * covers the quantity and returns the cheapest unit price. Single inserts and updates return the
 * stamped object instead of a row count.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataMeasurePrice:clsAbsDataAccess<MeasurePrice>
    {
        private Configuration _clsConfig = null;

        private clsDataConfig _clsDataConfig = new clsDataConfig();

        public clsDataMeasurePrice(Configuration pclsConfig)
        {
            _clsConfig = pclsConfig;
        }

        private static string funcSqlText(string pValue)
        {
            return pValue == null ? pValue : pValue.Replace("'", "''");
        }

        public async Task<MeasurePrice> funcGetItemByKeyAsync(string pMepId)
        {
            if(_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("",true);
            }

            // Looks up one price row by MepId within the current profile; null when it is missing.
            string varSqlFilter = "Profile = '" + _clsConfig.ID + "' AND MepId = '" + funcSqlText(pMepId) + "'";
            return (await this.funcGetByFilterAsync(varSqlFilter)).FirstOrDefault();
        }
        /// <summary>
        /// Returns null when no row passes both the header step and the fallback step.
        /// </summary>
        public async Task<MeasurePrice> funcGetItemByKeyAsync(clsPriceInput pInput)
        {
            if(_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);
            }

            string varSqlHead = string.Empty;
            foreach(MeaDownItem varMeaDownItem in pInput.MeaDownList)
            {
                // Builds a quoted, comma-separated id list, e.g. headers H1 and H2 give 'H1','H2',
                // with a trailing comma after the last id.
                varSqlHead += "'" + funcSqlText(varMeaDownItem.MdhId) + "',";
            }
            // The result is used inside IN ( ... ), and an empty list is handled separately below.
            varSqlHead = clsFunction.funcClearEnd(varSqlHead, ",");
            
            //buscar com MdhId
            string varSqlFilter = "Profile = '" + _clsConfig.ID + "' AND MeaId = '" + funcSqlText(pInput.MeaId) + "'";
            // Rows come back with the smallest plan ceiling first, which decides ties after the
            // price sort.
            string varSqlOrder = "MepMaxPlan ASC";

            string varSqlMeaPrice = string.Empty;
            List<MeasurePrice> varMeasurePrice_List = new List<MeasurePrice>();
            if(!clsFunction.IsEmpty(varSqlHead))
            {
                varSqlMeaPrice = varSqlFilter + " AND MdhId IN ( " + varSqlHead + " ) ";
            }
            else
            {
                // With no headers the first query matches only rows whose MdhId is exactly '', not
                // NULL ones.
                varSqlMeaPrice = varSqlFilter + " AND MdhId = '' ";
            }

            varMeasurePrice_List = await this.funcGetByFilterAsync(varSqlMeaPrice, varSqlOrder);
            // MepMaxPlan is stored as text and is compared in memory after the fetch. Example:
            // Quantity 150 with ceilings 100, 200 and 500 drops only the 100 row.
            varMeasurePrice_List = varMeasurePrice_List.Where(r => clsFunction.funcConvStrToLong(r.MepMaxPlan) >= pInput.Quantity).ToList();
            if(varMeasurePrice_List.Count <= 0)
            {
                // If no header-specific row covers the quantity, rows with a blank or NULL header
                // are tried under the same quantity rule.
                varSqlMeaPrice = varSqlFilter + " AND ( MdhId = '' OR MdhId IS NULL ) ";
                varMeasurePrice_List = await this.funcGetByFilterAsync(varSqlMeaPrice, varSqlOrder);
                varMeasurePrice_List = varMeasurePrice_List.Where(r => clsFunction.funcConvStrToLong(r.MepMaxPlan) >= pInput.Quantity).ToList();
            }

            //ordernar por menor valor unitario
            varMeasurePrice_List = varMeasurePrice_List.OrderBy(r => clsFunction.funcConvStrToDec(r.MepPriceByUnit)).ToList();
            // OrderBy is stable, so among equal unit prices the row with the smaller MepMaxPlan
            // wins. Example: prices 0.4 at ceiling 200 and 0.3 at ceiling 500 return the 500 row.
            return varMeasurePrice_List.FirstOrDefault();
        }
        public async Task<List<MeasurePrice>> funcGetListAsync()
        {
            if(_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("",true);
            }

            string varSqlFilter = "Profile = '" + _clsConfig.ID + "'";
            return await this.funcGetByFilterAsync(varSqlFilter);
        }
        public async Task<MeasurePrice> funcInsertAsync(MeasurePrice pObject)
        {
            if(_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("",true);
            }
            pObject.Profile = _clsConfig.ID;
            // The base's result is discarded; the caller gets the same object with Profile set.
            await this.funcInsertByObjectAsync(pObject, pLogUserFields: false);
            return pObject;
        }
        public async Task<int> funcInsertByListAsync(List<MeasurePrice> pObjList)
        {
            if(_clsConfig == null)
            {
                _clsConfig = await new clsDataConfig().funcGetItemByKeyAsync("", true);
            }
            foreach(MeasurePrice varobjUpdate in pObjList)
            {
                // Each item gets the profile before the bulk insert.
                varobjUpdate.Profile = _clsConfig.ID;
            }
            return await this.funcInsertByObjectListAsync(pObjList, false);
        }
        public async Task<MeasurePrice> funcUpdateAsync(MeasurePrice pObject)
        {
            if(_clsConfig == null)
            {
                _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("",true);
            }
            pObject.Profile = _clsConfig.ID;
            // Returns the stamped object rather than the affected-row count.
            await this.funcUpdateByObjectAsync(pObject, pBuffer: null, pLogUserFields: false);
            return pObject;
        }
        public async Task<int> funcUpdateByListAsync(List<MeasurePrice> pObjList)
        {
            if(_clsConfig == null)
            {
                _clsConfig = await new clsDataConfig().funcGetItemByKeyAsync("", true);
            }
            foreach(MeasurePrice varobjUpdate in pObjList)
            {
                varobjUpdate.Profile = _clsConfig.ID;
            }
            return await this.funcUpdateByObjectListAsync(pObjList, false);
        }
        public async Task<int> funcDeleteAsync(MeasurePrice pObject)
        {
            // Deletion is by object, without a profile check.
            return await this.funcDeleteByObjectAsync(pObject);
        }
        public async Task<int> funcDeleteByListAsync(List<MeasurePrice> pObjList)
        {
            return await this.funcDeleteByObjectListAsync(pObjList);
        }
        #region Sub Classes
        /// <summary>
        /// Input for the price lookup. MeaDownList starts empty, so the header loop only fails if a
        /// caller assigns null.
        /// </summary>
        public class clsPriceInput
        {
            public string MeaId { get; set; }
            public List<MeaDownItem> MeaDownList { get; set; }
            public long Quantity { get; set; }

            public clsPriceInput()
            {
                this.MeaDownList = new List<MeaDownItem>();
            }
        }
        #endregion
    }
}
