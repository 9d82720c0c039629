/*
 * Reads and writes DueLink rows through the clsAbsDataAccess base by turning each lookup into a
 * SQL-style filter string. A row can be found by its three-part key, by one due number, or by an
 * IN list built from the Num values of a list of DueHeader objects. Single quotes in values are
 * doubled before they are placed inside quoted literals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataDueLink : clsAbsDataAccess<DueLink>
    {
        public async Task<DueLink> funcGetItemByKeyAsync(string pDueNum, string pDocType, string pDocKey)
        {
            // A null argument becomes an empty literal, so a null pDocType yields DocType = ''.
            // Only the first matching row is returned, or null when none match.
            string varFilter = "Num = '" + pDueNum?.Replace("'", "''") + "' AND DocType = '" + pDocType?.Replace("'", "''") + "' AND DocKey = '" + pDocKey?.Replace("'", "''") + "'";
            return (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
        }

        public async Task<List<DueLink>> funcGetListByNumAsync(string pDueNum)
        {
            // An empty number skips the query entirely and returns an empty list.
            if (clsFunction.IsEmpty(pDueNum))
            {
                return new List<DueLink>();
            }
            string varFilter = "Num = '" + pDueNum.Replace("'", "''") + "'";
            return await funcGetByFilterAsync(varFilter);
        }

        public async Task<DueLink> funcInsertAsync(DueLink pObject)
        {
            await funcInsertByObjectAsync(pObject);
            return pObject;
        }

        public async Task<DueLink> funcUpdateAsync(DueLink pObject)
        {
            await funcUpdateByObjectAsync(pObject);
            return pObject;
        }
        public async Task<long> funcGetTotalAsync(List<DueHeader> pDueHeaderList)
        {
            // Expects a non-null list; an empty one yields 0 without a query.
            if (pDueHeaderList.Count <= 0)
            {
                return 0;
            }
            // Distinct keeps repeated header numbers out of the IN list, so headers numbered A, A
            // and B give an IN list of A and B.
            List<string> varInTagList = pDueHeaderList.Select(r => r.Num).Distinct().ToList();
            string varIn = funcGetSqlIn("Num", varInTagList);
            return await funcGetAbsTotalAsync(varIn);
        }

        public async Task<List<DueLink>> funcGetListAsync(List<DueHeader> pDueHeaderList, long pPageSize = 0)
        {
            if(pDueHeaderList.Count <= 0)
            {
                return new List<DueLink>();
            }
            List<string> varInTagList = pDueHeaderList.Select(r => r.Num).Distinct().ToList();
            string varIn = funcGetSqlIn("Num", varInTagList);
            // Uses the same IN filter as the count and forwards pPageSize to funcGetByFilterAsync,
            // together with an empty second argument and 0.
            return await funcGetByFilterAsync(varIn, "", pPageSize, 0);
        }
    }
}
