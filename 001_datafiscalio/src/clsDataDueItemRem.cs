/*
 * Queries and writes DueItemRem rows, building filter text from Filial, Num, Item, RemNFe and
 * RemNFeItem with single quotes doubled. Item and RemNFeItem each match either the given text or
 * its clsFunction.funcConvStrToInt value. A lookup by Filial and Num falls back to Num alone when
 * it finds nothing. Counting and bulk deletion work from the distinct Num values of a DueHeader
 * list. Nothing is cached.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataDueItemRem : clsAbsDataAccess<DueItemRem>
    {

        /// <summary>
        /// Doubles single quotes for use inside a quoted literal; null stays null.
        /// </summary>
        private static String funcSqlText(String pValue)
        {
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        /// <summary>
        /// Five-part key. Both item fields use the text-or-converted test, and RemNFe must match
        /// exactly. Returns the first row, or null.
        /// </summary>
        public async Task<DueItemRem> funcGetItemByKeyAsync(String pFilial, String pDueNum, String pDueItem, String pRemNFe, String pRemNFeItem)
        {
            String varFilter = "Filial = '" + funcSqlText(pFilial) + "' AND Num = '" + funcSqlText(pDueNum) + "' AND ";
            varFilter += String.Format(" ( Item = '{0}' OR Item = '{1}' ) AND ", funcSqlText(pDueItem), clsFunction.funcConvStrToInt(pDueItem));
            varFilter += " RemNFe = '" + funcSqlText(pRemNFe) + "' AND ";
            varFilter += String.Format(" ( RemNFeItem = '{0}' OR RemNFeItem = '{1}' )", funcSqlText(pRemNFeItem), clsFunction.funcConvStrToInt(pRemNFeItem));

            var varResult = await funcGetByFilterAsync(varFilter);

            return varResult.FirstOrDefault();
        }


        /// <summary>
        /// Uses only the Filial, Num and Item of the given DueItem, so it returns every remittance
        /// row under that item. A null argument throws.
        /// </summary>
        public async Task<List<DueItemRem>> funcGetListByDocDueItemAsync(DueItem pclsDueItem)
        {

            String varFilter = "Filial = '" + funcSqlText(pclsDueItem.Filial) + "' AND Num = '" + funcSqlText(pclsDueItem.Num) + "' AND ";
            varFilter += String.Format(" ( Item = '{0}' OR Item = '{1}' ) ", funcSqlText(pclsDueItem.Item), clsFunction.funcConvStrToInt(pclsDueItem.Item));

            var varResult = await funcGetByFilterAsync(varFilter);

            return varResult;
        }


        /// <summary>
        /// If Filial plus Num matches nothing, it retries with Num alone, so rows under another
        /// Filial can be returned.
        /// </summary>
        public async Task<List<DueItemRem>> funcGetListByKeyAsync(String pFilial, String pDueNum)
        {
            String varFilter = "Filial = '" + funcSqlText(pFilial) + "' AND Num = '" + funcSqlText(pDueNum) + "'";

            List<DueItemRem> varResult = await funcGetByFilterAsync(varFilter);
            if (varResult.Count <= 0)
                varResult = await funcGetListByNumAsync(pDueNum);

            return varResult;
        }


        /// <summary>
        /// An empty number returns an empty list without querying, which also covers the fallback
        /// above.
        /// </summary>
        public async Task<List<DueItemRem>> funcGetListByNumAsync(String pDueNum)
        {
            if (clsFunction.IsEmpty( pDueNum))
                return new List<DueItemRem>();

            String varFilter = "Num = '" + funcSqlText(pDueNum) + "'";
            var varResult = await funcGetByFilterAsync(varFilter);

            return varResult;
        }


        /// <summary>
        /// Exact match on RemNFe, after quote doubling.
        /// </summary>
        public async Task<List<DueItemRem>> funcGetListByRemNFeAsync(String DocKey)
        {

            String varFilter = " RemNFe = '" + funcSqlText(DocKey) + "'";
            var varResult = await funcGetByFilterAsync(varFilter);

            return varResult;
        }


        /// <summary>
        /// Returns the caller's instance unchanged, not a re-read row.
        /// </summary>
        public async Task<DueItemRem> funcInsertAsync(DueItemRem pObject)
        {
            await funcInsertByObjectAsync(pObject);

            return pObject;
        }

        public async Task<DueItemRem> funcUpdateAsync(DueItemRem pObject)
        {
            await funcUpdateByObjectAsync(pObject, null);

            return pObject;
        }

        public async Task<int> funcDeleteAsync(DueItemRem pObject)
        {
            return await funcDeleteByObjectAsync(pObject);
        }


        /// <summary>
        /// When clsDataGeral.funcGetSqlIn yields an empty filter, an empty list is returned without
        /// a query.
        /// </summary>
        public async Task<List<DueItemRem>> funcGetListByRemNFeListAsync(List<String> pDocList)
        {
            String varFilter = clsDataGeral.funcGetSqlIn("RemNFe", pDocList);

            List <DueItemRem> varResult = new List<DueItemRem>();
            if (!clsFunction.IsEmpty(varFilter))
            {
                varResult = await funcGetByFilterAsync(varFilter);
            }

            return varResult;
        }

        /// <summary>
        /// Distinct Num values of the given rows. A null Num is kept as one entry.
        /// </summary>
        public List<String> funcGetNumList (List<DueItemRem> pDocList)
        {
            List<String> varResult = new List<String>();
            foreach (DueItemRem varObject in pDocList){
                varResult.Add(varObject.Num);
            }

            return varResult.Distinct().ToList();
        }

        /// <summary>
        /// An empty list returns 0. Otherwise it counts rows whose Num is among the headers'
        /// distinct numbers.
        /// </summary>
        public async Task<long> funcGetTotalAsync(List<DueHeader> pDocFiscalList)
        {
            if (pDocFiscalList.Count <= 0)
                return 0;

            List<String> varDocList = pDocFiscalList.Select( r => r.Num).Distinct().ToList();
            String varFilter = this.funcGetSqlIn("Num", varDocList);

            return await this.funcGetAbsTotalAsync(varFilter, "");
        }

        /// <summary>
        /// Deletes every row for those Num values, in any Filial, and returns the base class's
        /// count.
        /// </summary>
        public async Task<long> funcReleaseAsync(List<DueHeader> pDocFiscalList)
        {
            if (pDocFiscalList.Count <= 0)
                return 0;

            List<String> varDocList = pDocFiscalList.Select(r => r.Num).Distinct().ToList();
            String varFilter = this.funcGetSqlIn("Num", varDocList);

            return await this.funcDeleteByFilterAsync(varFilter);

        }

    }
}
