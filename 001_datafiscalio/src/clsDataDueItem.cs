/*
 * Queries and writes DueItem rows, building filter text from Filial, Num, Item and ExpNFe with
 * single quotes doubled. Item lookups accept the item either as the given text or as the value
 * returned by clsFunction.funcConvStrToInt. A lookup by Filial and Num falls back to Num alone
 * when it finds nothing. Counting and bulk deletion work from the distinct Num values of a
 * DueHeader list. There is no caching here: every read goes to the base class query.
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
    public class clsDataDueItem : clsAbsDataAccess<DueItem>
    {

        /// <summary>
        /// Doubles single quotes for use inside a quoted literal; null stays null.
        /// </summary>
        private static String funcSqlText(String pValue)
        {
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        /// <summary>
        /// Returns the first matching row, or null when there is none.
        /// </summary>
        public async Task<DueItem> funcGetItemByKeyAsync(String pFilial, String pDueNum, String pDueItem)
        {
            String varFilter = "Filial = '"+funcSqlText(pFilial)+"' AND Num = '"+funcSqlText(pDueNum)+"' AND ";
            // The item test is an OR of the raw text and its converted integer form, so either
            // stored form of the item number matches.
            varFilter += String.Format(" ( Item = '{0}' OR Item = '{1}' )", funcSqlText(pDueItem), clsFunction.funcConvStrToInt(pDueItem));

            var varResult = await funcGetByFilterAsync(varFilter);

            return varResult.FirstOrDefault();
        }

        /// <summary>
        /// Same filter as the single-item lookup, but returns every match.
        /// </summary>
        public async Task<List<DueItem>> funcGetListItemByKeyAsync(String pFilial, String pDueNum, String pDueItem)
        {
            String varFilter = "Filial = '" + funcSqlText(pFilial) + "' AND Num = '" + funcSqlText(pDueNum) + "' AND ";
            varFilter += String.Format(" ( Item = '{0}' OR Item = '{1}' )", funcSqlText(pDueItem), clsFunction.funcConvStrToInt(pDueItem));

            var varResult = await funcGetByFilterAsync(varFilter);

            return varResult;
        }


        /// <summary>
        /// If Filial plus Num matches nothing, it retries with Num alone, so rows stored under
        /// another Filial can be returned.
        /// </summary>
        public async Task<List<DueItem>> funcGetListByKeyAsync(String pFilial, String pDueNum)
        {
            String varFilter = "Filial = '" + funcSqlText(pFilial) + "' AND Num = '" + funcSqlText(pDueNum) + "'";

            List<DueItem> varResult = await funcGetByFilterAsync(varFilter);
            if (varResult.Count <= 0)
                varResult = await funcGetListByNumAsync(pDueNum);

            return varResult;
        }



        /// <summary>
        /// Exact match on ExpNFe, after quote doubling.
        /// </summary>
        public async Task<List<DueItem>> funcGetListByExpNFeAsync(String DocKey)
        {
             
            String varFilter = " ExpNFe = '" + funcSqlText(DocKey) + "'";
            var varResult = await funcGetByFilterAsync(varFilter);

            return varResult;
        }


        /// <summary>
        /// Returns the same instance that was passed in, not a copy.
        /// </summary>
        public async Task<DueItem> funcInsertAsync(DueItem pObject)
        {
            await funcInsertByObjectAsync(pObject);

            return pObject;
        }

        public async Task<DueItem> funcUpdateAsync(DueItem pObject)
        {
            await funcUpdateByObjectAsync(pObject, null);

            return pObject;
        }

        public async Task<int> funcDeleteAsync(DueItem pObject)
        {
            return await funcDeleteByObjectAsync(pObject);
        }


        /// <summary>
        /// When clsDataGeral.funcGetSqlIn returns an empty filter, an empty list comes back without
        /// a query.
        /// </summary>
        public async Task<List<DueItem>> funcGetListByExpNFeListAsync(List<String> pDocList)
        {
            String varFilter = clsDataGeral.funcGetSqlIn("ExpNFe", pDocList);

            List <DueItem> varResult = new List<DueItem>();
            if (!clsFunction.IsEmpty(varFilter))
            {
                varResult = await funcGetByFilterAsync(varFilter);
            }

            return varResult;
        }


        /// <summary>
        /// An empty number returns an empty list. This keeps the Filial+Num fallback from running a
        /// query with an empty Num.
        /// </summary>
        public async Task<List<DueItem>> funcGetListByNumAsync(String pDueNum)
        {
            if (clsFunction.IsEmpty(pDueNum))
                return new List<DueItem>();

            String varFilter = "Num = '" + funcSqlText(pDueNum) + "'";
            var varResult = await funcGetByFilterAsync(varFilter);

            return varResult;
        }

        public async Task<List<DueItem>> funcGetListByNumListAsync(List<String> pNumList)
        {
            String varFilter = clsDataGeral.funcGetSqlIn("Num", pNumList);

            List<DueItem> varResult = new List<DueItem>();
            if (!clsFunction.IsEmpty(varFilter))
            {
                varResult = await funcGetByFilterAsync(varFilter);
            }

            return varResult;
        }
        /// <summary>
        /// Collects ExpNFe from each item and removes duplicates. A null ExpNFe is kept as one
        /// entry.
        /// </summary>
        public List<String> funcGetExpNFeKeyList (List<DueItem> pDueList)
        {
            List <String> varResult = new List<String>();
            foreach (DueItem varObject in pDueList){
                varResult.Add(varObject.ExpNFe);
            }

            return varResult.Distinct().ToList();
        }


        /// <summary>
        /// An empty list returns 0. Otherwise it counts rows whose Num is among the headers'
        /// distinct Num values.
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
        /// Deletes every item row for those Num values, in any Filial, and returns the base class's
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
