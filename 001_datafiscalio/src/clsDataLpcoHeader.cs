/*
 * Persists LpcoHeader rows keyed by LpcoNum and looks them up from the LPCO numbers held in
 * LpcoDueLink lists. Every write path first derives ModelDesc from BaseLegal and limits the length
 * of BaseLegal. The count and release methods split the distinct numbers into blocks with
 * funcGetListByBlock, issue one query per block and add up the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataLpcoHeader : clsAbsDataAccess<LpcoHeader>
    {
        public async Task<LpcoHeader> funcGetItemByKeyAsync(string pLpcoNum)
        {
            string varFilter = "LpcoNum = '" + pLpcoNum?.Replace("'", "''") + "'";
            return (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
        }

        /// <summary>
        /// Returns the headers referenced by a set of links through a parenthesised chain of OR
        /// comparisons. A null or empty list returns an empty list without a query.
        /// </summary>
        public async Task<List<LpcoHeader>> funcGetListByDueLinkAsync(List<LpcoDueLink> pLpcoDueLinkList)
        {
            List<LpcoHeader> varLpcoHeaderList = new List<LpcoHeader>();
            if (pLpcoDueLinkList == null)
            {
                return varLpcoHeaderList;
            }
            if (pLpcoDueLinkList.Count <= 0)
            {
                return varLpcoHeaderList;
            }
            List<string> varInTagList = new List<string>();
            foreach (LpcoDueLink varItem in pLpcoDueLinkList)
            {
                varInTagList.Add(varItem.LpcoNum);
            }
            // Distinct avoids repeated comparisons: links for L1, L1 and L2 yield " LpcoNum = 'L1'
            // OR LpcoNum = 'L2' OR" before cleanup.
            varInTagList = varInTagList.Distinct().ToList();
            string varFilter = string.Empty;

            foreach (string varTag in varInTagList)
            {
                varFilter = varFilter + " LpcoNum = '" + varTag?.Replace("'", "''") + "' OR";
            }
            // Each term ends in OR, so the text with its trailing connector is handed to
            // funcClearEnd. If the result is empty, no query is made.
            varFilter = clsFunction.funcClearEnd(varFilter, "OR");
            if (clsFunction.IsEmpty(varFilter))
            {
                return varLpcoHeaderList;
            }
            // The empty check runs before wrapping because the wrapped text is never empty.
            varFilter = "( " + varFilter + " )";
            varLpcoHeaderList = await funcGetByFilterAsync(varFilter);
            return varLpcoHeaderList;
        }

        public async Task<LpcoHeader> funcInsertAsync(LpcoHeader pObject)
        {
            // ModelDesc is taken from BaseLegal limited to 500 and is computed before BaseLegal is
            // cut to 4000. The update and save paths run the same two lines first.
            pObject.ModelDesc = clsFunction.funcSubString(pObject.BaseLegal, 500);
            pObject.BaseLegal = clsFunction.funcSubString(pObject.BaseLegal, 4000);
            await funcInsertByObjectAsync(pObject);
            return pObject;
        }

        public async Task<LpcoHeader> funcUpdateAsync(LpcoHeader pObject)
        {
            pObject.ModelDesc = clsFunction.funcSubString(pObject.BaseLegal, 500);
            pObject.BaseLegal = clsFunction.funcSubString(pObject.BaseLegal, 4000);
            await funcUpdateByObjectAsync(pObject);
            return pObject;
        }

        public async Task<LpcoHeader> funcSaveAsync(LpcoHeader pObject)
        {
            pObject.ModelDesc = clsFunction.funcSubString(pObject.BaseLegal, 500);
            pObject.BaseLegal = clsFunction.funcSubString(pObject.BaseLegal, 4000);
            // The limits are applied before the stored row is read, so funcIsEqual compares the
            // already limited values.
            LpcoHeader varItem = await funcGetItemByKeyAsync(pObject.LpcoNum);
            if (varItem == null)
            {
                await funcInsertByObjectAsync(pObject);
            }
            else
            {
                // An equal stored row means no write.
                if (funcIsEqual(pObject, varItem))
                {
                    return pObject;
                }
                await funcUpdateByObjectAsync(pObject, varItem);
            }
            return pObject;
        }

        public async Task<long> funcGetTotalAsync(List<LpcoDueLink> pDueLinkList, int pPageSize)
        {
            if (pDueLinkList.Count <= 0)
            {
                return 0;
            }
            List<string> varInTagList = pDueLinkList.Select(r => r.LpcoNum).Distinct().ToList();
            // Each block produces its own IN filter and count query. Because the numbers were made
            // distinct first, no LPCO number is counted in two blocks.
            List<List<string>> varBlocks = funcGetListByBlock(varInTagList, pPageSize);
            long varTotal = 0;
            foreach (List<string> varInTagListParcial in varBlocks)
            {
                string varIn = funcGetSqlIn("LpcoNum", varInTagListParcial);
                varTotal = varTotal + await funcGetAbsTotalAsync(varIn);
            }
            return varTotal;
        }

        public async Task<long> funcReleaseAsync(List<LpcoDueLink> pDueLinkList, int pPageSize)
        {
            if (pDueLinkList.Count <= 0)
            {
                return 0;
            }
            List<string> varInTagList = pDueLinkList.Select(r => r.LpcoNum).Distinct().ToList();
            List<List<string>> varBlocks = funcGetListByBlock(varInTagList, pPageSize);
            long varTotal = 0;
            foreach (List<string> varInTagListParcial in varBlocks)
            {
                string varIn = funcGetSqlIn("LpcoNum", varInTagListParcial);
                // Deletes block by block and sums the counts reported for each block; an empty
                // link list returns 0 without a query.
                varTotal = varTotal + await funcDeleteByFilterAsync(varIn);
            }
            return varTotal;
        }
    }
}
