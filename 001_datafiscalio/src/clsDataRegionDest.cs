/*
 * Looks up and updates RegionDest records by their Region and WbsIdn pair, holding a copy of the
 * last record read or written in a static buffer that every instance shares, so a repeated lookup
 * for the same pair skips the database.
 */
#region Scope
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;
#endregion

namespace data.fiscal.io
{
    public class clsDataRegionDest : clsAbsDataAccess<RegionDest>
    {
        #region Variables
        private  static RegionDest _clsBuffer = new RegionDest();
        #endregion
        #region Private Functions
        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null comes back as null.
        /// </summary>
        private static string funcEscapeSql(string pValue)
        {
            return pValue?.Replace("'", "''");
        }
        #endregion
        #region CRUD

        public async Task<RegionDest> funcGetItemByKeyAsync(string pRegion, string pWbsIdn)
        {
            var varBuffer = _clsBuffer;
            if (clsFunction.IsEqual(pRegion, varBuffer.REGION) && clsFunction.IsEqual(pWbsIdn, varBuffer.WBSIDN))
            {
                return varBuffer.GetClone();
            }

            string varFilter = "Region = '" + funcEscapeSql(pRegion) + "' and WbsIdn = '" + funcEscapeSql(pWbsIdn) + "'";

            RegionDest varclsItem = (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
            if (varclsItem!=null)
            {
                _clsBuffer = varclsItem.GetClone();
            }

            return varclsItem;
        }

        public async Task<int> funcUpdateAsync(RegionDest pObject)
        {
            int varUpdValue = await funcUpdateByObjectAsync(pObject);
            // The buffer is refreshed whatever count the write returns, so the next lookup for
            // this pair serves this object.
            _clsBuffer = pObject.GetClone();
            return varUpdValue;
        }

        #endregion
    }

}
