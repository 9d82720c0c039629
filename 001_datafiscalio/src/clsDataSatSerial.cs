/*
 * Reads and writes SatSerial rows by Filial and Serial, with no profile scoping. The list methods
 * sort by LastStat and then Serial. When no returned row has Selected set, they mark every row "X"
 * in memory only, so a caller never gets a list in which nothing is selected. Inserts and updates
 * first pass the object through funcFixObject to default and shorten its text fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataSatSerial:clsAbsDataAccess<SatSerial>
    {
        /// <summary>
        /// Default order for the list methods; funcGetListByFilialAsync can replace it.
        /// </summary>
        private string _SqlSort = "LastStat ASC, Serial ASC";

        private static string funcSqlText(string pValue)
        {
            return pValue == null ? pValue : pValue.Replace("'", "''");
        }

        public async Task<SatSerial> funcGetItemByKeyAsync(string pFilial, string pSerial)
        {
            string varSqlFilter = "Filial = '" + funcSqlText(pFilial) + "' AND ";
            varSqlFilter += " Serial = '" + funcSqlText(pSerial) + "' ";

            return (await this.funcGetByFilterAsync(varSqlFilter)).FirstOrDefault();
        }
        public async Task<SatSerial> funcGetItemBySerialAsync(string pSerial)
        {
            // Matches a serial in any filial and takes the first hit in the base's order.
            string varSqlFilter = "Serial = '" + funcSqlText(pSerial) + "' ";
            return (await this.funcGetByFilterAsync(varSqlFilter)).FirstOrDefault();
        }
        public async Task<List<SatSerial>> funcGetListAsync()
        {
            List<SatSerial> varResult = await this.funcGetByFilterAsync("", pOrder: this._SqlSort);
            // The marking is in memory only and is not saved. If even one row is selected, the
            // others keep their stored value.
            bool varFound = varResult.Any(r => clsFunction.IsEmpty(r.Selected) == false);
            if(!varFound)
            {
                foreach(SatSerial varitem in varResult)
                {
                    varitem.Selected = "X";
                }
            }
            return varResult;
        }
        public async Task<List<SatSerial>> funcGetListByNotFilialAsync(string pFilial)
        {
            // Serials of every other filial.
            string varSqlFilter = "Filial <> '" + funcSqlText(pFilial) + "'";
            List<SatSerial> varResult = await this.funcGetByFilterAsync(varSqlFilter, pOrder: this._SqlSort);
            bool varFound = varResult.Any(r => clsFunction.IsEmpty(r.Selected) == false);
            if(!varFound)
            {
                foreach(SatSerial varitem in varResult)
                {
                    varitem.Selected = "X";
                }
            }
            return varResult;
        }
        public async Task<List<SatSerial>> funcGetListByFilialAsync(string pFilial, bool pSortByScan = false)
        {
            string varSqlSort = this._SqlSort;
            if(pSortByScan)
            {
                // Replaces the whole sort, so LastStat and Serial no longer order the rows.
                varSqlSort = "LastScan ASC";
            }

            string varSqlFilter = "Filial = '" + funcSqlText(pFilial) + "'";
            List<SatSerial> varResult = await this.funcGetByFilterAsync(varSqlFilter, pOrder: varSqlSort);
            bool varFound = varResult.Any(r => clsFunction.IsEmpty(r.Selected) == false);
            if(!varFound)
            {
                foreach(SatSerial varitem in varResult)
                {
                    varitem.Selected = "X";
                }
            }
            return varResult;
        }

        #region FUNCOES PRIVADAS

        /// <summary>
        /// Corrigir tamanhos dos campos se estiverem maior doque o permitido
        /// </summary>
        private SatSerial funcFixObject(SatSerial pObject)
        {
            //ManName
            pObject.ManName = clsFunction.funcGetValue(pObject.ManName, "");
            // Shortened to 200 characters, e.g. a 250-character name keeps its first 200. The
            // first call turns a missing value into "".
            pObject.ManName = clsFunction.funcSubString(pObject.ManName, 0, 200);

            //ManBrand
            pObject.ManBrand = clsFunction.funcGetValue(pObject.ManBrand, "");
            // The brand, model and version fields below are cut to 20 characters each.
            pObject.ManBrand = clsFunction.funcSubString(pObject.ManBrand, 0, 20);

            //ManModel
            pObject.ManModel = clsFunction.funcGetValue(pObject.ManModel, "");
            pObject.ManModel = clsFunction.funcSubString(pObject.ManModel, 0, 20);

            //SoftVers
            pObject.SoftVers = clsFunction.funcGetValue(pObject.SoftVers, "");
            pObject.SoftVers = clsFunction.funcSubString(pObject.SoftVers, 0, 20);

            return pObject;
        }

        #endregion

        public async Task<int> funcInsertAsync(SatSerial pObject)
        {
            // New serials are always stored as selected, whatever the caller set.
            pObject.Selected = "X";
            pObject = this.funcFixObject(pObject);
            return await this.funcInsertByObjectAsync(pObject, false);
        }

        public async Task<int> funcUpdateAsync(SatSerial pObject, bool pLogUserFields)
        {
            pObject = this.funcFixObject(pObject);
            // The caller decides whether user fields are logged, unlike the other classes'
            // updates.
            return await this.funcUpdateByObjectAsync(pObject, pBuffer: null, pLogUserFields: pLogUserFields);
        }

        public async Task<int> funcDeleteAsync(SatSerial pObject)
        {
            return await this.funcDeleteByObjectAsync(pObject);
        }

        public async Task<long> funcGetTotalAsync()
        {
            // Counts every serial across all filials.
            return await this.funcGetAbsTotalAsync("", "");
        }
    }
}
